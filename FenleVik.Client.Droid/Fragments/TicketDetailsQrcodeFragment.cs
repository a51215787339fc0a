/*
 * Draws the ticket's QrCodeContent as a black-on-white QR code bitmap, square and sized to the
 * shorter side of the screen. The code is drawn once when the view is created and again each time
 * the view model reports a change to QrCodeContent. The PropertyChanged handler is attached in
 * OnCreateView and removed in OnDestroyView.
 */
using System;
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.Tickets;
using ZXing.Mobile;
using ZXing.QrCode;
using Color = Android.Graphics.Color;

namespace FenleVik.Client.Droid.Fragments
{
    [Register("fenlevik.client.droid.fragments.TicketDetailsQrcodeFragment")]
    public class TicketDetailsQrcodeFragment : FragmentBase<TicketDetailsQrcodeViewModel>
    {
        /// <summary>
        /// Cached when the view is created so the property-change handler can replace its bitmap.
        /// </summary>
        private ImageView imageView;

        protected override int FragmentId => Resource.Layout.fragment_ticket_details_qrcode;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            imageView = view.FindViewById<ImageView>(Resource.Id.imageView1);

            // Listen to property changes
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Generate the initial code
            GenerateQrCode();

            return view;
        }

        public override void OnDestroyView()
        {
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDestroyView();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == nameof(ViewModel.QrCodeContent))
            {
                GenerateQrCode();
            }
        }

        private void GenerateQrCode()
        {
            // Null or empty content leaves the image view showing its previous bitmap or layout
            // default.
            if (string.IsNullOrEmpty(ViewModel.QrCodeContent)) {
                return;
            }

            var metrics = Resources.DisplayMetrics;
            // A 1080×1920 display gives a 1080×1080 bitmap; using the shorter side keeps the
            // square inside the screen's width and height.
            var size = Math.Min(metrics.WidthPixels, metrics.HeightPixels);

            var qrCodeEncodingOptions = new QrCodeEncodingOptions {Height = size, Width = size};
            var barcodeRenderer = new BitmapRenderer {Background = Color.White, Foreground = Color.Black};
            var barcodeWriter = new BarcodeWriter {Format = ZXing.BarcodeFormat.QR_CODE, Options = qrCodeEncodingOptions, Renderer = barcodeRenderer};
            var imageBitmap = barcodeWriter.Write(ViewModel.QrCodeContent);

            imageView.SetImageBitmap(imageBitmap);
        }

    }
}
