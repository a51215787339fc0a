/*
 * Startup screen bound to AppInitializationViewModel. It inflates its layout through the base
 * activity and tints the loading spinner white. It then listens for the view model's
 * CatalogNotFound event, which shows an error dialog whose button closes the activity.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Graphics;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Core.ViewModels;

namespace FenleVik.Client.Droid.Activities
{
    /// <summary>
    /// NoHistory keeps this screen out of the back stack once the user leaves it, and SingleTop
    /// reuses an instance that is already on top.
    /// </summary>
    [Activity(Theme = "@style/FenleVikicketingTheme.Splash", NoHistory = true, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AppInitializationActivity : ActivityBase<AppInitializationViewModel>
    {
        private ProgressBar progressBar;

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.AppInitializationActivity;
            }
        }

        protected override bool CanBeClearedFromHistory { get { return true; } }
        
        private ProgressBar ProgressBar
        {
            // The view is looked up on first access and cached in the field, so later reads skip
            // FindViewById.
            get { return progressBar ?? (progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar)); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // fix progress indeterminate drawable color (color set in xml doesn't seem to work)
            ProgressBar.IndeterminateDrawable.SetColorFilter(Color.White, PorterDuff.Mode.Multiply);

            ViewModel.CatalogNotFound += OnCatalogNotFound;
        }

        private void OnCatalogNotFound(object sender, EventArgs e)
        {
            // The dialog's button closes this activity; because it is NoHistory, there is no
            // screen of it to return to.
            Helpers.ErrorNotifier.ShowErrorDialog(this, Resource.String.lbl_no_catalog, Resource.String.lbl_no_catalog_message, (s, args) =>
            {
                Finish();
            });
        }
    }
}
