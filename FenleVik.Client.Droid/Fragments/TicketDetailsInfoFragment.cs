/*
 * Ticket details page. On view creation it starts an endless pulsing animation on its loader view
 * and subscribes to the view model's Error event. That subscription is removed when the view is
 * destroyed. Each ErrorType maps to a localized message that ShowError displays in a simple OK
 * dialog.
 */
using System;
using System.Text;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Binding.BindingContext;
using FenleVik.Client.Core.ViewModels.Tickets;
using Android.Views.Animations;
using Android.App;

namespace FenleVik.Client.Droid.Fragments
{
    public class TicketDetailsInfoFragment : FragmentBase<TicketDetailsInfoViewModel>
    {
        protected override int FragmentId { get { return Resource.Layout.TicketDetailsInfoFragment; } }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Paired with the unsubscribe in OnDestroyView, so a retained instance keeps one
            // handler per created view.
            ViewModel.Error += OnViewModelError;

            var constLoader = view.FindViewById<View>(Resource.Id.loader);

            // Both animations use this duration, so they stay in step: each pulse lasts 500 ms.
            int durrationCollorAnim = 500;
            // Fades the loader from fully opaque to invisible during each pulse.
            AlphaAnimation alphaAnim = new AlphaAnimation(1f, 0f)
            {
                Duration = durrationCollorAnim,
                RepeatCount = Animation.Infinite,
                Interpolator = new DecelerateInterpolator(),

            };
            // Grows the loader from nothing to full size around its own center, since both pivots
            // are 0.5 relative to itself.
            ScaleAnimation scaleAnim = new ScaleAnimation(0f, 1.0f, 0f, 1.0f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
            {
                Duration = durrationCollorAnim,
                RepeatCount = Animation.Infinite,
                Interpolator = new DecelerateInterpolator()
            };
            // The fade and the growth play together, so the loader appears to expand and vanish
            // together on every cycle.
            AnimationSet set = new AnimationSet(true) { };
            set.AddAnimation(alphaAnim);
            set.AddAnimation(scaleAnim);
            constLoader.StartAnimation(set);
            return view;
        }

        public override void OnDestroyView()
        {
            ViewModel.Error -= OnViewModelError;
            base.OnDestroyView();
        }

        private void OnViewModelError(object sender, TicketDetailsInfoViewModel.ErrorType error)
        {
            // The id starts at 0; only the listed error kinds replace it with a message resource.
            int id = 0;
            switch (error)
            {
                case TicketDetailsInfoViewModel.ErrorType.InvalidBarcode:
                    id = Resource.String.error_invalidTicketProductSelected;
                    break;
                case TicketDetailsInfoViewModel.ErrorType.ProductValidationEnded:
                    id = Resource.String.error_productValidationEnded;
                    break;
                case TicketDetailsInfoViewModel.ErrorType.TicketValidationEnded:
                    id = Resource.String.error_ticketValidationEnded;
                    break;
                case TicketDetailsInfoViewModel.ErrorType.TicketValidationDenied:
                    id = Resource.String.error_ticketValidationDenied;
                    break;
                case TicketDetailsInfoViewModel.ErrorType.RFIDValidationFailed:
                    id = Resource.String.error_RFIDValidation;
                    break;
                case TicketDetailsInfoViewModel.ErrorType.Unknown:
                    id = Resource.String.error_unknown;
                    break;
            }
            ShowError(id);
        }

        /// <summary>
        /// Shows a dialog titled with the app name and the given message resource.
        /// </summary>
        private void ShowError(int stringid)
        {
            var builder = new AlertDialog.Builder(Context);
            var title = Resources.GetString(Resource.String.app_name);
            builder.SetTitle(title);
            builder.SetMessage(stringid);
            // The empty handler only gives the dialog an OK button; tapping it just closes the
            // dialog.
            builder.SetPositiveButton("OK", (s, e) => 
            {

            });
            builder.Show();
        }

    }
}
