/*
 * Replaces each pixel with the median of a FilterSize by FilterSize window, clipped at the image
 * edges. FilterExtensions.MedianFilter sets only DstBitmap, so the operation runs on that bitmap
 * itself. ApplyToPlane sizes the output and runs the rows in parallel. Each row task owns one
 * scratch buffer, which LocalMedian fills and QuickSelect reorders.
 */
using IxriVia.Data.Sorting;

namespace IxriVia.ImageProcessing.Operations
{
    internal static class FilterExtensions
    {
        public static void MedianFilter(this PlanarBitmap bitmap, int filterSize)
        {
            var operation = new MedianFilterOperation
            {
                DstBitmap = bitmap,
                FilterSize = filterSize,
            };

            operation.Apply();
        }
    }

    public class MedianFilterOperation : BitmapOperation
    {
        /// <summary>
        /// Side length of the square window.
        /// </summary>
        public int FilterSize = 3;

        public unsafe float LocalMedian(BitmapPlane SrcPlane, int x, int y, float* neighborhood)
        {
            // For odd sizes the window is centred: size 3 gives r = l = 1, so x-1..x+1. Size 4
            // gives r = 2 and l = 1, so x-2..x+1, still 4 wide.
            int r = FilterSize / 2;
            int l = (FilterSize - 1) / 2;
            int left = x - r;
            // Near the edges the window shrinks: at (0,0) with size 3 it is 2 by 2, so k = 4 and
            // the rank is 3, the upper of the two middle values.
            if (left < 0) left = 0;
            int right = x + l;
            if (right >= SrcPlane.Width) right = SrcPlane.Width - 1;
            int bottom = y - r;
            if (bottom < 0) bottom = 0;
            int top = y + l;
            if (top >= SrcPlane.Height) top = SrcPlane.Height - 1;

            int k = 0;
            for (int i2 = bottom; i2 <= top; i2++)
            {
                for (int j2 = left; j2 <= right; j2++)
                {
                    neighborhood[k] = SrcPlane[j2, i2];
                    k++;
                }
            }

            // neighborhood must hold FilterSize² floats. QuickSelect's rank is 1-based, so of k
            // samples the median is rank k/2+1: the 5th of 9.
            return SortUtils.QuickSelect(neighborhood, k - 1, k / 2 + 1);
        }

        protected override unsafe void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            System.Threading.Tasks.Parallel.For(0, srcPlane.Height, y =>
            {
                // Allocated once per row, so every pixel in the row reuses it; its contents are
                // overwritten before each use.
                float* neighborhood = stackalloc float[FilterSize * FilterSize];
                for (int x = 0; x < srcPlane.Width; x++)
                    dstPlane[x, y] = LocalMedian(srcPlane, x, y, neighborhood);
            });
        }

        /// <summary>
        /// Public entry for single planes, used by AdaptiveMedianFilterOperation for its cached
        /// median planes.
        /// </summary>
        public void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            ApplyToPlane(srcPlane, dstPlane);
        }
    }
}
