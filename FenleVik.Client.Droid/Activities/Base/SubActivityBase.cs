using Android.Content.PM;
using Android.Views;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Droid.Helpers;

namespace FenleVik.Client.Droid.Activities.Base
{
    /// <summary>
    /// Both the hardware back key and the action bar icon go through the view model's Back command
    /// instead of finishing the activity directly.
    /// </summary>
    public abstract class SubActivityBase<TViewModel> : ActivityBase<TViewModel> where TViewModel : ViewModelBase, IBackViewModel
    {
        protected override bool IsActionBarButtonEnable => true;

        public override void OnBackPressed()
        {
            this.Back();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // When the icon in the action bar is clicked go back to the last Screen
            this.Back();
            return true;
        }

        /// <summary>
        /// This method navigates to the last visited view
        /// </summary>
        private void Back()
        {
            // When Back cannot execute, the press is swallowed and the activity stays open.
            if (ViewModel.Back.CanExecute())
            {
                ViewModel.Back.Execute();
            }
        }
    }
}
