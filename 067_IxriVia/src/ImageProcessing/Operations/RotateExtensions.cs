/*
 * Rotates a bitmap in place by angleRad through a WarpOperation. DstBitmapSize is left at its
 * default, so the result is resized to hold the whole rotated image.
 */
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
    public static class RotateExtensions
    {
        public static void Rotate(this PlanarBitmap bitmap, float angleRad)
        {
            var operation = new WarpOperation
            {
                DstBitmap = bitmap,
                Transformation = new Matrix3x3f(angleRad, 1.0f, 1.0f, 0.0f, 0.0f)
            };

            operation.Apply();
        }
    }
}
