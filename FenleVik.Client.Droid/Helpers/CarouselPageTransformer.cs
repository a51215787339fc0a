/*
 * Scales ViewPager pages by their distance from a reference position, taken from the first
 * in-range call, so pages shrink as they move away from it.
 */
using Android.Support.V4.View;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace FenleVik.Client.Droid.Helpers
{
    public class CarouselPageTransformer : Object, ViewPager.IPageTransformer
    {
        private const float MaxScale = 1;
        private const float MinScale = 0.5f;
        private const float PositionStep = 1f;
        private float defaultPosition = 0;

        public CarouselPageTransformer()
        {
            defaultPosition = -1f;
        }

        public void TransformPage(View page, float position)
        {
            // The -1 set in the constructor marks the reference as unset; the first position in
            // [0, 1) becomes the reference and is kept from then on.
            if (defaultPosition.Equals(-1f) && position >= 0 && position < PositionStep)
            {
                defaultPosition = position;
            }

            // With reference 0: position 0 gives scale 1, position 0.5 gives 0.75, position 1
            // gives 0.5.
            float newPosition = 1 - Math.Abs(position - defaultPosition) / PositionStep;

            // Scale views by distance from the default position
            float scale = MinScale + (MinScale * newPosition);
            page.ScaleX = scale;
            page.ScaleY = scale;
        }
    }
}
