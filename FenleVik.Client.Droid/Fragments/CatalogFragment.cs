/*
 * Catalog page hosted in MainViewModel's pager. It only supplies its layout, its menu index and
 * its title, which FragmentBase uses on inflate and on resume.
 */
using System;
using Android.Views;
using FenleVik.Client.Core.ViewModels.Catalog;
using Android.Widget;
using FenleVik.Client.Droid.Adapters;
using FenleVik.Client.Droid.Activities;
using MvvmCross.Droid.Shared.Attributes;
using Android.Views.InputMethods;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Binding.BindingContext;
using FenleVik.Core;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.pages, true)]
    [global::Android.Runtime.Register ("fenlevik.client.droid.fragments.CatalogFragment")]
    public class CatalogFragment : FragmentBase<CatalogViewModel>
    {
        protected override int FragmentId { get { return Resource.Layout.CatalogFragment; } }

        /// <summary>
        /// Index of the catalog entry in the main activity's menu, applied when the page resumes.
        /// </summary>
        protected override int MenuPosition { get { return 2; } }

        protected override int TitleId { get { return Resource.String.lbl_catalog_title; } }
    }
}
