/*
 * Renders the top half of the source image flipped upside down onto the bottom half of the
 * destination. Destination rows above the middle are not written here. Each row at or past the
 * midline reads the source row at the same distance from the bottom edge.
 */
using System.Drawing;

namespace PaintDotNet.Effects
{
    class MirrorTopOverBottom : Effect
    {
        public MirrorTopOverBottom()
            : base("Mirror top half over bottom half", null, "Mirror", EffectFlags.None)
        {

        }

        public unsafe override void Render(EffectConfigToken parameters, PaintDotNet.RenderArgs dstArgs, PaintDotNet.RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            // With a height of 5, mirrorLine is 2, so destination rows 2, 3 and 4 read source rows
            // 2, 1 and 0.
            int mirrorLine = srcArgs.Height / 2;
            for (; 0 < length; --length)
            {
                Rectangle roi = rois[startIndex];
                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    if (y >= mirrorLine)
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
            }
        }
    }
}
