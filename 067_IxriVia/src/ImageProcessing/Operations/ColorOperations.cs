using System.Threading.Tasks;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class ConvertToGrayscaleOperation
    {
        /// <summary>
        /// The luma of the first three planes with the weights of the YCbCr transform; a bitmap
        /// of fewer planes is taken as grey already and its first plane is copied.
        /// </summary>
        public static BitmapPlane ConvertToGrayscale(PlanarBitmap bitmap)
        {
            if (bitmap.PlaneCount < 3)
                return new BitmapPlane(bitmap[0]);

            Matrix3x3f weights = ColorSpaceConversionOperation.YCbCrTransform;
            BitmapPlane result = new BitmapPlane(bitmap.Width, bitmap.Height);
            Parallel.For(0, bitmap.Height, y =>
            {
                for (int x = 0; x < bitmap.Width; x++)
                    result[x, y] = weights.M11 * bitmap[0][x, y] + weights.M12 * bitmap[1][x, y] + weights.M13 * bitmap[2][x, y];
            });
            return result;
        }
    }

    internal partial class ColorSpaceConversionOperation
    {
        /// <summary>
        /// Transforms the colour of every pixel of row y of DstBitmap by Trans.
        /// </summary>
        private void ConvertRow(int y)
        {
            for (int x = 0; x < DstBitmap.Width; x++)
            {
                Vector3f color = Trans.Transform(new Vector3f { X = DstBitmap[0][x, y], Y = DstBitmap[1][x, y], Z = DstBitmap[2][x, y] });
                DstBitmap[0][x, y] = color.X;
                DstBitmap[1][x, y] = color.Y;
                DstBitmap[2][x, y] = color.Z;
            }
        }
    }

    public partial class SetGammaOperation
    {
        /// <summary>
        /// dst = src ^ (1 / gamma), the convention of BitmapGammaLookup; negative samples count
        /// as 0.
        /// </summary>
        public static void GammaAdjust(BitmapPlane srcPlane, BitmapPlane dstPlane, float gamma)
        {
            float power = 1 / gamma;
            BitmapPixelOperation.ApplyToPlane(srcPlane, dstPlane, v => v > 0 ? RealMath.Pow(v, power) : 0f);
        }
    }

    public partial class ContrastOperation
    {
        /// <summary>
        /// Blends each sample towards the S-curve 3v² - 2v³ by contrast (1 gives the full curve,
        /// 0 leaves the plane as it is); samples outside 0..1 are kept.
        /// </summary>
        public static void ApplyContrast(BitmapPlane plane, float contrast)
        {
            BitmapPixelOperation.ApplyToPlane(plane, plane, v =>
            {
                float t = RealMath.EnsureRange(v, 0, 1);
                return v + contrast * (t * t * (3 - 2 * t) - t);
            });
        }
    }
}
