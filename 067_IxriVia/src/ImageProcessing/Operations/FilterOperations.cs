using System;
using System.Drawing;
using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    /// <summary>
    /// The recursive (one-pole) pass all IIR filters are built of. Along each line it runs
    /// forwards and then backwards, y = y' + k (v - y') with k = 1 / (1 + filterSize), so size 0
    /// keeps the plane and an infinite size holds the first value of the line. The min and max
    /// kinds take a new value at once when it is lower (higher) and only relax towards higher
    /// (lower) ones, so an infinite size gives the minimum (maximum) of the line. A weight plane
    /// (1 in flat areas, near 0 on edges) lets the pass relax fully at edges.
    /// </summary>
    internal static class IIRPass
    {
        public enum Kind { Smooth, Min, Max }

        public static void Apply(BitmapPlane plane, BitmapPlane weights, float filterSize, Kind kind, bool horizontal)
        {
            float k = 1f / (1f + filterSize);
            float[,] e = plane.Elements;
            int lines = horizontal ? plane.Height : plane.Width;
            int length = horizontal ? plane.Width : plane.Height;
            Parallel.For(0, lines, line =>
            {
                for (int step = 1; step >= -1; step -= 2)
                {
                    int i = step > 0 ? 0 : length - 1;
                    float y = horizontal ? e[line, i] : e[i, line];
                    for (int n = 1; n < length; n++)
                    {
                        i += step;
                        float v = horizontal ? e[line, i] : e[i, line];
                        if ((kind == Kind.Min && v < y) || (kind == Kind.Max && v > y))
                            y = v;
                        else if (weights == null)
                            y += k * (v - y);
                        else
                            y += (1 - (1 - k) * (horizontal ? weights[i, line] : weights[line, i])) * (v - y);
                        if (horizontal) e[line, i] = y; else e[i, line] = y;
                    }
                }
            });
        }
    }

    public partial class IIRSmoothOperation
    {
        /// <summary>
        /// Smooths the plane in place, rows then columns.
        /// </summary>
        public void Apply(BitmapPlane plane, float filterSize)
        {
            IIRPass.Apply(plane, null, filterSize, IIRPass.Kind.Smooth, true);
            IIRPass.Apply(plane, null, filterSize, IIRPass.Kind.Smooth, false);
        }
    }

    public partial class IIRHighpassOperation
    {
        /// <summary>
        /// Leaves what the row-wise smoothing takes away: the plane minus its smoothed copy.
        /// </summary>
        private static void ApplyHorizontal(BitmapPlane plane, float filterSize)
        {
            Highpass(plane, filterSize, true);
        }

        private static void ApplyVertical(BitmapPlane plane, float filterSize)
        {
            Highpass(plane, filterSize, false);
        }

        private static void Highpass(BitmapPlane plane, float filterSize, bool horizontal)
        {
            BitmapPlane lowpass = new BitmapPlane(plane);
            IIRPass.Apply(lowpass, null, filterSize, IIRPass.Kind.Smooth, horizontal);
            lowpass.Mult(-1);
            plane.Add(lowpass);
        }
    }

    public partial class IIRMinMaxOperation
    {
        public static void MinFilter(BitmapPlane plane, float filterSize)
        {
            MinFilter(plane, null, filterSize);
        }

        public static void MaxFilter(BitmapPlane plane, float filterSize)
        {
            MaxFilter(plane, null, filterSize);
        }

        /// <summary>
        /// Local minimum in place, rows then columns; edgePlane may be null.
        /// </summary>
        public static void MinFilter(BitmapPlane plane, BitmapPlane edgePlane, float filterSize)
        {
            IIRPass.Apply(plane, edgePlane, filterSize, IIRPass.Kind.Min, true);
            IIRPass.Apply(plane, edgePlane, filterSize, IIRPass.Kind.Min, false);
        }

        public static void MaxFilter(BitmapPlane plane, BitmapPlane edgePlane, float filterSize)
        {
            IIRPass.Apply(plane, edgePlane, filterSize, IIRPass.Kind.Max, true);
            IIRPass.Apply(plane, edgePlane, filterSize, IIRPass.Kind.Max, false);
        }

        public static void MinFilterVertical(BitmapPlane plane, float filterSize)
        {
            IIRPass.Apply(plane, null, filterSize, IIRPass.Kind.Min, false);
        }

        public static void MaxFilterVertical(BitmapPlane plane, float filterSize)
        {
            IIRPass.Apply(plane, null, filterSize, IIRPass.Kind.Max, false);
        }
    }

    public partial class FIRFilterOperation
    {
        /// <summary>
        /// Correlates the pixels of rect with Kernel (centred on the pixel); samples outside the
        /// plane repeat the nearest edge pixel.
        /// </summary>
        private void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane, Rectangle rect)
        {
            int halfRows = Kernel.NRows / 2;
            int halfCols = Kernel.NCols / 2;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    float sum = 0;
                    for (int r = 0; r < Kernel.NRows; r++)
                        for (int c = 0; c < Kernel.NCols; c++)
                            sum += Kernel[r, c] * srcPlane.GetPixelSafe(x + c - halfCols, y + r - halfRows);
                    dstPlane[x, y] = sum;
                }
            }
        }
    }

    public partial class EdgeDetectFilter
    {
        /// <summary>
        /// Absolute forward difference along the rows of the plane smoothed by FilterSize.
        /// </summary>
        private void ApplyHorizontal(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.Assign(srcPlane);
            IIRPass.Apply(dstPlane, null, FilterSize, IIRPass.Kind.Smooth, true);
            dstPlane.DiffHorz();
            dstPlane.Abs();
        }

        private void ApplyVertical(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.Assign(srcPlane);
            IIRPass.Apply(dstPlane, null, FilterSize, IIRPass.Kind.Smooth, false);
            dstPlane.DiffVert();
            dstPlane.Abs();
        }
    }

    public partial class AdaptiveMedianFilterOperation
    {
        /// <summary>
        /// dst = w * src + (1 - w) * median: flat areas (weight 1) keep the source, busy ones
        /// lean towards the median.
        /// </summary>
        private static void WeightedAverage(BitmapPlane srcPlane, BitmapPlane medianPlane, BitmapPlane weightPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            Parallel.For(0, srcPlane.Height, y =>
            {
                for (int x = 0; x < srcPlane.Width; x++)
                {
                    float w = weightPlane[x, y];
                    dstPlane[x, y] = w * srcPlane[x, y] + (1 - w) * medianPlane[x, y];
                }
            });
        }
    }
}
