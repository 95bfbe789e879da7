/*
 * Copies the right half of the source onto the left half of the destination, flipped horizontally,
 * for each region of interest. Columns at or past the split are not written.
 */
using PaintDotNet;
using System.Drawing;

namespace PaintDotNet.Effects
{
    internal class MirrorRightOverLeft : Effect
    {
        public MirrorRightOverLeft()
            :base("Mirror right half over left half", null, "Mirror")
        {
        }

        public unsafe override void Render(EffectConfigToken parameters,
            RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            int splitOver2 = srcArgs.Width / 2;

            Surface dst = dstArgs.Surface;
            Surface src = srcArgs.Surface;
            while (length > 0)
            {
                Rectangle roi = rois[startIndex];

                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(roi.Left, y);
                    // The source pointer starts at the mirrored column and walks left as the
                    // destination walks right. With width 10 and roi.Left 0 it starts at column 9,
                    // so x=3 reads column 6.
                    ColorBgra* srcPtr = src.GetPointAddressUnchecked(srcArgs.Width - roi.Left - 1, y);
                    for (int x = roi.Left; x < roi.Right; ++x)
                    {
                        if (x < splitOver2)
                        {
                            *dstPtr = *srcPtr;
                        }

                        dstPtr++;
                        // Both pointers step even when nothing is written, so they stay paired
                        // with x.
                        srcPtr--;
                    }
                }

                ++startIndex;
                --length;
            }
        }
    }
}
