using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Droid.Activities.Base;
using MvvmCross.Platform.WeakSubscription;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductDetailActivity : ActivityBase<ProductDetailViewModel>
    {
        /// <summary>
        /// The weak subscription lasts only while its token is referenced. Keeping it in a field
        /// keeps title updates coming.
        /// </summary>
        private IDisposable productToken;

        protected override bool IsActionBarButtonEnable => true;

        protected override int LayoutResource
        {
            get { return Resource.Layout.product_detail; }
        }

        /// <summary>
        /// Every options item, including the action-bar Up button, closes the screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            productToken = ViewModel.WeakSubscribe(() => ViewModel.Product, (sender, e) => OnProductChanged());
        }

        private void OnProductChanged()
        {
            // The title becomes empty while Product is null.
            Title = ViewModel.Product?.Name;
        }
    }
}
