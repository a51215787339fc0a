using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platform.Core;
using FenleVik.Client.Core.ViewModels.Base;

namespace FenleVik.Client.Droid.Helpers
{
    /// <summary>
    /// Wraps a ProgressDialog whose lifetime follows Visible, so a view model bool can show and
    /// hide it through data binding.
    /// </summary>
    public class BindableProgress
    {
        private readonly Context context;
        private readonly bool cancelable;
        private ProgressDialog dialog;

        private string title;
        private string message;

        public BindableProgress(Context context, bool cancelable = true)
        {
            this.context = context;
            this.cancelable = cancelable;
        }

        public event EventHandler Canceled;

        /// <summary>
        /// Visible is true exactly while a dialog instance is held. Setting true creates and shows
        /// a new dialog; setting false dismisses it and drops the reference.
        /// </summary>
        public bool Visible
        {
            get { return dialog != null;}
            set
            {
                // Return if not changed
                if (Visible == value)
                {
                    return;
                }

                if (value)
                {
                    // Title and Message are read only when the dialog is shown. Changing Message
                    // later does not update a dialog already on screen.
                    dialog = new ProgressDialog(context);

                    // Set Title & Message
                    dialog.SetTitle(Title);
                    dialog.SetMessage(Message);

                    // Set Cancelable
                    dialog.SetCanceledOnTouchOutside(cancelable);
                    dialog.SetCancelable(cancelable);
                    // A cancel raises Canceled but keeps the dialog reference, so Visible still
                    // reads true until something sets it to false.
                    dialog.CancelEvent += (s, e) => OnCanceled();

                    // Show Dialog
                    dialog.Show();
                }
                else
                {
                    // Dismiss Dialog
                    dialog.Dismiss();
                    dialog = null;
                }
            }
        }

        public string Message
        {
            // Falls back to PleaseWait on every read while no message is set. Title instead caches
            // Loading on first use.
            get { return message ?? context.GetString(Resource.String.PleaseWait); }
            set { message = value; }
        }

        private string Title => title ?? (title = context.GetString(Resource.String.Loading));

        /// <summary>
        /// Factory method to create a BindableProgress from an activity
        /// </summary>
        /// <typeparam name="TActivity">Type of the Activity</typeparam>
        /// <typeparam name="TViewModel">Type of the linked ViewModel</typeparam>
        /// <param name="activity">The activity to which this BindableProgress should be bound</param>
        /// <param name="sourceProperty">Source property of the ViewModel to which this BindableProgress should be bound</param>
        /// <returns>BindableProgress instance</returns>
        public static BindableProgress Create<TActivity, TViewModel>(TActivity activity,
            Expression<Func<TViewModel, object>> sourceProperty)
            where TActivity : MvxAppCompatActivity
            where TViewModel : class, IMvxViewModel
        {
            // Factory-made instances pass cancelable false, so the back key and outside taps do
            // not cancel the dialog.
            var progress = new BindableProgress(activity, false);

            var set = activity.CreateBindingSet<TActivity, TViewModel>();
            // Visible follows the view model property given by sourceProperty.
            set.Bind(progress).For(v => v.Visible).To(sourceProperty);
            set.Apply();

            return progress;
        }

        /// <summary>
        /// Factory method to create a BindableProgress from an activity with automatic canceling
        /// </summary>
        /// <typeparam name="TActivity">Type of the Activity</typeparam>
        /// <typeparam name="TViewModel">Type of the linked ViewModel</typeparam>
        /// <param name="activity">The activity to which this BindableProgress should be bound</param>
        /// <param name="viewModel">The viewModel instance to which this BindableProgress should be bound</param>
        /// <param name="sourceProperty">Source property of the ViewModel to which this BindableProgress should be bound</param>
        /// <returns>BindableProgress instance</returns>
        public static BindableProgress CreateAutoCancelable<TActivity, TViewModel>(TActivity activity, TViewModel viewModel,
            Expression<Func<TViewModel, object>> sourceProperty)
            where TActivity : MvxAppCompatActivity
            where TViewModel : class, IMvxViewModel
        {
            var progress = Create(activity, sourceProperty);

            // View models that do not implement ICancelable get no Canceled handler.
            if (viewModel is ICancelable cancelableViewModel)
            {
                progress.Canceled += (s, e) => cancelableViewModel.CancelCommands();
            }

            return progress;
        }

        /// <summary>
        /// Factory method to create a BindableProgress from a fragment
        /// </summary>
        /// <typeparam name="TFragment">Type of the Fragment</typeparam>
        /// <typeparam name="TViewModel">Type of the linked ViewModel</typeparam>
        /// <param name="fragment">The fragment to which this BindableProgress should be bound</param>
        /// <param name="sourceProperty">Source property of the ViewModel to which this BindableProgress should be bound</param>
        /// <returns>BindableProgress instance</returns>
        public static BindableProgress CreateFromFragment<TFragment, TViewModel>(TFragment fragment, Expression<Func<TViewModel, object>> sourceProperty)
            where TFragment : MvxFragment
            where TViewModel : class, IMvxViewModel
        {
            var progress = new BindableProgress(fragment.Context, false);

            var set = fragment.CreateBindingSet<TFragment, TViewModel>();
            set.Bind(progress).For(v => v.Visible).To(sourceProperty);
            set.Apply();

            return progress;
        }

        /// <summary>
        /// Factory method to create a BindableProgress from a fragment with automatic canceling
        /// </summary>
        /// <typeparam name="TFragment">Type of the Fragment</typeparam>
        /// <typeparam name="TViewModel">Type of the linked ViewModel</typeparam>
        /// <param name="fragment">The fragment to which this BindableProgress should be bound</param>
        /// <param name="viewModel">The viewModel instance to which this BindableProgress should be bound</param>
        /// <param name="sourceProperty">Source property of the ViewModel to which this BindableProgress should be bound</param>
        /// <returns>BindableProgress instance</returns>
        public static BindableProgress CreateAutoCancelableFromFragment<TFragment, TViewModel>(TFragment fragment, TViewModel viewModel,
            Expression<Func<TViewModel, object>> sourceProperty)
            where TFragment : MvxFragment
            where TViewModel : class, IMvxViewModel
        {
            var progress = CreateFromFragment(fragment, sourceProperty);

            if (viewModel is ICancelable cancelableViewModel)
            {
                progress.Canceled += (s, e) => cancelableViewModel.CancelCommands();
            }

            return progress;
        }

        /// <summary>
        /// Sets the message used the next time the dialog is shown, and returns this for chaining.
        /// </summary>
        public BindableProgress SetMessage(int resId)
        {
            Message = context.GetString(resId);
            return this;
        }

        private void OnCanceled()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
        }
    }
}
