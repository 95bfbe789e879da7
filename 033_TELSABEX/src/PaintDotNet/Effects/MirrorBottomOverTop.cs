/*
 * Copies the bottom half of the source onto the top half of the destination, flipped vertically,
 * for each region of interest. Rows at or below the split are never written by this effect.
 */
using PaintDotNet;
using System.Drawing;

namespace PaintDotNet.Effects
{
    internal class MirrorBottomOverTop : Effect
    {
        public MirrorBottomOverTop()
            :base("Mirror bottom half over top half", null, "Mirror")
        {
        }

        public unsafe override void Render(EffectConfigToken parameters, 
            RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            // With height 10 the split is 5, so rows 0–4 are filled from rows 9–5. With odd height
            // 11, the middle row 5 is left alone.
            int splitOver2 = srcArgs.Height / 2;

            while (length > 0)
            {
                Rectangle roi = rois[startIndex];

                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    if (y < splitOver2)    // other half of the image
		            {
			            ColorBgra* dstPtr = dstArgs.Surface.GetPointAddressUnchecked(roi.Left, y);
			            for (int x = roi.Left; x < roi.Right; ++x)
	                    {
                            *dstPtr = *srcArgs.Surface.GetPointAddressUnchecked(x, srcArgs.Height - y - 1);
				            ++dstPtr;
			            }
                    }
                }

                ++startIndex;
                --length;
            }
        }
    }
}
