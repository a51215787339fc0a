/*
 * Shows the products screen for a ProductsViewModel and keeps the window title equal to the view
 * model's CategoryName, updating it whenever that property changes. Any options-menu item,
 * including the action bar button, closes the screen.
 */
using System;
using System.Linq.Expressions;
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
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductsActivity : ActivityBase<ProductsViewModel>
    {
        /// <summary>
        /// Token from the weak subscription to CategoryName, held in a field so the subscription
        /// stays alive as long as the activity does.
        /// </summary>
        private IDisposable categoryNameToken;

        protected override bool IsActionBarButtonEnable => true;

        protected override int LayoutResource
        {
            get { return Resource.Layout.Products; }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            categoryNameToken = ViewModel.WeakSubscribe(() => ViewModel.CategoryName, (sender, e) => OnCategoryNameChanged());
        }

        private void OnCategoryNameChanged()
        {
            Title = ViewModel.CategoryName;
        }
    }
}
