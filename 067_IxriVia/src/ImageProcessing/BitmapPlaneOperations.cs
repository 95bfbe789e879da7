using System;
using System.Drawing;
using System.Threading.Tasks;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing
{
    /// <summary>
    /// The element-wise arithmetic of a plane and its output to byte pixels.
    /// </summary>
    public partial class BitmapPlane
    {
        /// <summary>
        /// Byte value of a sample: through the float-to-byte gamma table when one is given,
        /// otherwise the sample scaled by 255. Both are clamped to the byte range.
        /// </summary>
        private static byte ToByte(float value, byte[] gammaLUT)
        {
            if (gammaLUT == null)
                return (byte)Math.Round(Math.Min(Math.Max(value, 0f), 1f) * 255);
            int index = (int)(value * BitmapGammaLookup.FloatGammaLUTMax);
            if (index < 0) index = 0;
            if (index > BitmapGammaLookup.FloatGammaLUTMax) index = BitmapGammaLookup.FloatGammaLUTMax;
            return gammaLUT[index];
        }

        /// <summary>
        /// Writes the pixels of roi into one channel of a locked bitmap whose first pixel is the
        /// roi's top-left pixel.
        /// </summary>
        public unsafe void GetPixels(byte* dest, int dstOffset, int dstBytesPerPixel, int dstBytesPerLine, Rectangle roi)
        {
            GetPixels(dest, dstOffset, dstBytesPerPixel, dstBytesPerLine, roi, null);
        }

        public unsafe void GetPixels(byte* dest, int dstOffset, int dstBytesPerPixel, int dstBytesPerLine, Rectangle roi, byte[] gammaLUT)
        {
            for (int y = 0; y < roi.Height; y++)
            {
                byte* line = dest + dstOffset + y * dstBytesPerLine;
                for (int x = 0; x < roi.Width; x++)
                {
                    line[x * dstBytesPerPixel] = ToByte(_elements[roi.Top + y, roi.Left + x], gammaLUT);
                }
            }
        }

        /// <summary>
        /// Zoomed in: every pixel of roi becomes a block of factor x factor output pixels.
        /// </summary>
        public unsafe void GetPixelsIncrease(byte* dest, int dstOffset, int dstBytesPerPixel, int dstBytesPerLine, Rectangle roi, int factor, byte[] gammaLUT)
        {
            for (int y = 0; y < roi.Height * factor; y++)
            {
                byte* line = dest + dstOffset + y * dstBytesPerLine;
                for (int x = 0; x < roi.Width * factor; x++)
                {
                    line[x * dstBytesPerPixel] = ToByte(_elements[roi.Top + y / factor, roi.Left + x / factor], gammaLUT);
                }
            }
        }

        /// <summary>
        /// Zoomed out: every output pixel is the mean of a block of denominator x denominator
        /// pixels of roi; a part block left over at the right or bottom is not drawn.
        /// </summary>
        public unsafe void GetPixelsReduce(byte* dest, int dstOffset, int dstBytesPerPixel, int dstBytesPerLine, Rectangle roi, int denominator, byte[] gammaLUT)
        {
            float scale = 1f / (denominator * denominator);
            for (int y = 0; y < roi.Height / denominator; y++)
            {
                byte* line = dest + dstOffset + y * dstBytesPerLine;
                for (int x = 0; x < roi.Width / denominator; x++)
                {
                    float sum = 0;
                    for (int j = 0; j < denominator; j++)
                        for (int i = 0; i < denominator; i++)
                            sum += _elements[roi.Top + y * denominator + j, roi.Left + x * denominator + i];
                    line[x * dstBytesPerPixel] = ToByte(sum * scale, gammaLUT);
                }
            }
        }

        /// <summary>
        /// Sets every pixel of rect that lies inside the plane.
        /// </summary>
        public void FillRect(Rectangle rect, float value)
        {
            rect.Intersect(new Rectangle(0, 0, Width, Height));
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    _elements[y, x] = value;
        }

        /// <summary>
        /// Replaces every element by operation(element, x, y), rows in parallel.
        /// </summary>
        private void ForEach(Func<float, int, int, float> operation)
        {
            Parallel.For(0, Height, y =>
            {
                for (int x = 0; x < Width; x++)
                    _elements[y, x] = operation(_elements[y, x], x, y);
            });
        }

        public void Fill(float value) { ForEach((v, x, y) => value); }

        public void Mult(float factor) { ForEach((v, x, y) => v * factor); }

        public void Add(float value) { ForEach((v, x, y) => v + value); }

        public void Add(MatrixFloat plane) { ForEach((v, x, y) => v + plane[y, x]); }

        public void Abs() { ForEach((v, x, y) => Math.Abs(v)); }

        /// <summary>
        /// Each element becomes its reciprocal.
        /// </summary>
        public void ElementInvert() { ForEach((v, x, y) => 1f / v); }

        /// <summary>
        /// Each element becomes value minus itself.
        /// </summary>
        public void SubtractFrom(float value) { ForEach((v, x, y) => value - v); }

        public void EnsureRange(float min, float max) { ForEach((v, x, y) => v < min ? min : (v > max ? max : v)); }

        /// <summary>
        /// Element-wise minimum with another plane of the same size.
        /// </summary>
        public void Min(MatrixFloat plane) { ForEach((v, x, y) => Math.Min(v, plane[y, x])); }

        public void Max(MatrixFloat plane) { ForEach((v, x, y) => Math.Max(v, plane[y, x])); }

        /// <summary>
        /// Forward difference along a row: pixel x holds pixel x+1 minus pixel x, and the last
        /// column is 0.
        /// </summary>
        public void DiffHorz()
        {
            Parallel.For(0, Height, y =>
            {
                for (int x = 0; x < Width - 1; x++)
                    _elements[y, x] = _elements[y, x + 1] - _elements[y, x];
                _elements[y, Width - 1] = 0;
            });
        }

        /// <summary>
        /// Forward difference along a column: pixel y holds pixel y+1 minus pixel y, and the
        /// last row is 0.
        /// </summary>
        public void DiffVert()
        {
            for (int y = 0; y < Height - 1; y++)
                for (int x = 0; x < Width; x++)
                    _elements[y, x] = _elements[y + 1, x] - _elements[y, x];
            for (int x = 0; x < Width; x++)
                _elements[Height - 1, x] = 0;
        }

        /// <summary>
        /// Smallest value inside rect.
        /// </summary>
        public float Min(Rectangle rect)
        {
            float min = float.PositiveInfinity;
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    min = Math.Min(min, _elements[y, x]);
            return min;
        }

        public float Max(Rectangle rect)
        {
            float max = float.NegativeInfinity;
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    max = Math.Max(max, _elements[y, x]);
            return max;
        }
    }
}
