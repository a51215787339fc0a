/*
 * ViewPager that sizes its height to its tallest currently attached page instead of filling the
 * height offered by its parent.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace FenleVik.Client.Droid.Widget
{
    public class AutoHeightViewPager : ViewPager
    {
        public AutoHeightViewPager(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public AutoHeightViewPager(Context context)
            : base(context)
        {
        }

        public AutoHeightViewPager(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {
        }

        /// <summary>
        /// Each child is measured at the offered width with an unspecified height, so it reports
        /// its natural height. The pager is then measured at exactly the largest height. For
        /// example, children of 120 and 300 px give a pager 300 px tall. With no children, the
        /// height is 0.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int maxChildHeight = 0;

            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                child.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                if (child.MeasuredHeight > maxChildHeight)
                    maxChildHeight = child.MeasuredHeight;
            }

            // Exactly forces the base pager to take the tallest child's height regardless of the
            // parent's constraint.
            var maxChildHeightSpec = MeasureSpec.MakeMeasureSpec(maxChildHeight, MeasureSpecMode.Exactly);
            base.OnMeasure(widthMeasureSpec, maxChildHeightSpec);
        }
    }
}
