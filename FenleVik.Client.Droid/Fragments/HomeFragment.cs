/*
 * Home page shown first in MainViewModel's pager. It supplies its layout, menu index 0 and its
 * title to FragmentBase.
 */
using System;
using Android.App;
using MvvmCross.Droid.Shared.Attributes;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Droid.Fragments;

namespace FenleVik.Client.Droid.Fragments
{
    /// <summary>
    /// Unlike the cart and catalog pages, this one passes false, so it is not added to the back
    /// stack.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.pages, false)]
    [global::Android.Runtime.Register ("fenlevik.client.droid.fragments.HomeFragment")]
    public class HomeFragment : FragmentBase<HomeViewModel>
    {
        public HomeFragment()
        {
            // Repeats the retain setting that FragmentBase's constructor already applies.
            RetainInstance = true;
        }

        protected override int FragmentId { get { return Resource.Layout.HomeFragment; } }

        protected override int MenuPosition { get { return 0; } }

        protected override int TitleId { get { return Resource.String.lbl_home_title; } }
    }
}
