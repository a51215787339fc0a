/*
 * Extension methods that show an error dialog, a toast or a snackbar from a Context or a View. The
 * dialog overloads take the message either as a resource id or as a string; the title is always
 * the error string resource. A null button handler is replaced with a no-op, so the button just
 * dismisses the dialog. Toasts and snackbars default to the long duration.
 */
using System;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace FenleVik.Client.Droid.Helpers
{
	public static class ErrorNotifier
	{
		public static void ShowErrorDialog(this Context context, int messageId, int buttonTextId, EventHandler<DialogClickEventArgs> handler = null)
		{
			// Replaces a null handler with a no-op, so callers can leave it out and the button
			// still dismisses the dialog.
			handler = handler ?? ((s, e) => { });

			var builder = new AlertDialog.Builder(context);
			builder.SetTitle(Resource.String.error);
			builder.SetMessage(messageId);
			builder.SetPositiveButton(buttonTextId, handler);
			builder.Show();
		}

		public static void ShowErrorDialog(this Context context, string message, int buttonTextId,
			EventHandler<DialogClickEventArgs> handler = null)
		{
			handler = handler ?? ((s, e) => { });

			var builder = new AlertDialog.Builder(context);
			builder.SetTitle(Resource.String.error);
			builder.SetMessage(message);
			builder.SetPositiveButton(buttonTextId, handler);
			builder.Show();
		}

		public static void ShowToast(this Context context, string text, ToastLength length = ToastLength.Long)
		{
			Toast.MakeText(context, text, length).Show();
		}

		public static void ShowToast(this Context context, int textId, ToastLength length = ToastLength.Long)
		{
			Toast.MakeText(context, textId, length).Show();
		}

        /// <summary>
        /// The given view is the anchor from which Snackbar finds a parent to show in.
        /// </summary>
        public static void ShowSnackbar(this View view, int textId, int duration = Snackbar.LengthLong)
        {
            Snackbar.Make(view, textId, duration).Show();
        }

        public static void ShowSnackbar(this View view, string text, int duration = Snackbar.LengthLong)
        {
            Snackbar.Make(view, text, duration).Show();
        }
    }
}
