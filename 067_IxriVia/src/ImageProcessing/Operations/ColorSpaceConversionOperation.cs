/*
 * Converts the pixels of the destination bitmap, rows in parallel, through ConvertRow. When a
 * separate source is set, the source is first assigned into the destination, so the conversion
 * always runs on the destination's own data.
 */
using System.Threading.Tasks;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
    internal partial class ColorSpaceConversionOperation : BitmapOperation
    {
        /// <summary>
        /// Rows give Y, Cb and Cr from R, G and B. The Y row sums to 1. The Cb and Cr rows sum to 0
        /// within rounding, so gray input gives zero chroma.
        /// </summary>
        public static Matrix3x3f YCbCrTransform = new Matrix3x3f()
        {
            M11 = +0.299000f,
            M12 = +0.587000f,
            M13 = +0.114000f,
            M21 = -0.168750f,
            M22 = -0.331260f,
            M23 = +0.500000f,
            M31 = +0.500000f,
            M32 = -0.418690f,
            M33 = -0.081310f,
        };

        public Matrix3x3f Trans;

        public override void Apply()
        {
            // With no source, or with source and destination the same bitmap, the conversion runs
            // in place.
            if (SrcBitmap != null && SrcBitmap != DstBitmap)
            {
                DstBitmap.Assign(SrcBitmap);
            }

            Parallel.For(0, DstBitmap.Height, ConvertRow);
        }
    }
}
