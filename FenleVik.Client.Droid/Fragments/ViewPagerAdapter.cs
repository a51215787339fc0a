using System;
using System.Collections.Generic;
using MvvmCross.Droid.Support.V4;
using FenleVik.Client.Core.ViewModels.Base;
using Java.Lang;
using Android.Support.V4.App;

namespace FenleVik.Client.Droid.Adapters
{
    public class ViewPagerAdapter : MvxCachingFragmentStatePagerAdapter
    {
        /// <summary>
        /// The runtime uses this constructor to wrap an existing Java instance.
        /// </summary>
        public ViewPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ViewPagerAdapter(Android.Content.Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments) : base(context, fragmentManager, fragments)
        {
        }

        public override void DestroyItem(Android.Views.ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            try
            {
                // Only IllegalStateException is swallowed, and the item is then left as is; any
                // other exception still propagates.
                base.DestroyItem(container, position, objectValue);
            }
            catch (IllegalStateException)
            {
                // Sometimes, view pager adapter fail to destroy items (assert fail on it's inner business)
                // It really seem to be a framework bug : https://code.google.com/p/android/issues/detail?id=33443#makechanges
            }
        }
    }
}
