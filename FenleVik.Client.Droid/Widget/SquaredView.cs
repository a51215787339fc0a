/*
 * View that always measures as a square whose side is the smaller of the width and height sizes
 * given by its parent.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace FenleVik.Client.Droid.Widget
{
    public class SquaredView : View
    {
        // needed for c#/java generation
        public SquaredView(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The context-only and attribute-set constructors allow creation from code and from XML
        /// layouts.
        /// </summary>
        public SquaredView(Context context)
            : base(context)
        {
        }

        public SquaredView(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {
        }

        public SquaredView(Context context, IAttributeSet attributeSet, int defStyleAttr)
            : base(context, attributeSet, defStyleAttr)
        {
        }

        public SquaredView(Context context, IAttributeSet attributeSet, int defStyleAttr, int defStyleRes)
            : base(context, attributeSet, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Only the sizes of the specs are used, never their modes. For example, 400 wide by 300
        /// high gives 300x300. A spec with an unspecified height of size 0 gives 0x0.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetSize(heightMeasureSpec);
            // Picks the smaller side, so the square always fits inside both of the parent's
            // offered sizes.
            int size = width > height ? height : width;
            base.SetMeasuredDimension(size, size);
        }
    }
}
