using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class ResizeBilinearOperation
    {
        /// <summary>
        /// Resizes the top-left srcWidth x srcHeight pixels of srcPlane to NewWidth x NewHeight,
        /// corner pixels on corner pixels (the mapping of GetSourceROI). The source needs at
        /// least 2 x 2 pixels.
        /// </summary>
        public void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane, int srcWidth, int srcHeight)
        {
            float kx = NewWidth > 1 ? (srcWidth - 1f) / (NewWidth - 1) : 0;
            float ky = NewHeight > 1 ? (srcHeight - 1f) / (NewHeight - 1) : 0;
            dstPlane.New(NewWidth, NewHeight);
            Parallel.For(0, NewHeight, y =>
            {
                for (int x = 0; x < NewWidth; x++)
                    dstPlane[x, y] = srcPlane.GetPixelInterpolate(x * kx, y * ky);
            });
        }
    }

    partial class ResizeHalfOperation
    {
        /// <summary>
        /// Halves both sides, rounding up: every pixel is the mean of a 2 x 2 block, where a
        /// last odd row or column repeats itself.
        /// </summary>
        public void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New((srcPlane.Width + 1) / 2, (srcPlane.Height + 1) / 2);
            Parallel.For(0, dstPlane.Height, y =>
            {
                for (int x = 0; x < dstPlane.Width; x++)
                {
                    dstPlane[x, y] = 0.25f * (srcPlane.GetPixelSafe(2 * x, 2 * y) + srcPlane.GetPixelSafe(2 * x + 1, 2 * y)
                        + srcPlane.GetPixelSafe(2 * x, 2 * y + 1) + srcPlane.GetPixelSafe(2 * x + 1, 2 * y + 1));
                }
            });
        }
    }
}
