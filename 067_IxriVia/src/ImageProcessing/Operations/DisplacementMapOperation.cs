/*
 * Warps each plane through two displacement maps: output pixel (x, y) is the source sampled by
 * interpolation at (x + horizontal map value, y + vertical map value). Rows run in parallel, and
 * each pins its row of the output and of both maps. Both maps must be set and have at least as
 * many rows and columns as the source plane.
 */
using System.Threading.Tasks;
using PaintDotNet;
using IxriVia.Mathematics.LinearAlgebra;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    public class DisplacementMapOperation : BitmapOperation
    {
        public BitmapPlane HorzDisplacementMap = null;
        public BitmapPlane VertDisplacementMap = null;

        unsafe protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            Parallel.For(0, dstPlane.Height, delegate(int y)
            {
                fixed (float* dstLine = &dstPlane.Elements[y, 0])
                fixed (float* vmapLine = &VertDisplacementMap.Elements[y, 0])
                fixed (float* hmapLine = &HorzDisplacementMap.Elements[y, 0])
                {
                    // Example: at x=3, y=5 with horizontal value 1.5 and vertical value -0.5, the
                    // source is sampled at (4.5, 4.5).
                    for (int x = 0; x < dstPlane.Width; x++)
                        dstLine[x] = srcPlane.GetPixelInterpolate(x + hmapLine[x], y + vmapLine[x]);
                }
            });
        }
    }
}
