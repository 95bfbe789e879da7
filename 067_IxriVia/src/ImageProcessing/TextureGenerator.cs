/*
 * Static builders for small procedural planes: a two-by-two checkerboard, a Gaussian blob, a
 * normalised 5×5 smoothing kernel, two 3×3 Sobel kernels, and a wrapper that turns a plane into a
 * planar bitmap.
 */
using System;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;
using System.Drawing;

namespace IxriVia.ImageProcessing
{
    ///<summary>Various procedural 2D texture generators</summary>
    public class TextureGenerator
    {
        public static BitmapPlane CreatePixelTexture(int xPixSize, int yPixSize)
        {
            // Both sizes are doubled so the plane holds four cells; the top-left and bottom-right
            // cells are 0 and the other two are 1.
            BitmapPlane result = new BitmapPlane(xPixSize << 1, yPixSize << 1);

            result.FillRect(new Rectangle(0, 0, xPixSize, yPixSize), 0f);
            result.FillRect(new Rectangle(xPixSize, 0, xPixSize, yPixSize), 1f);
            result.FillRect(new Rectangle(0, yPixSize, xPixSize, yPixSize), 1f);
            result.FillRect(new Rectangle(xPixSize, yPixSize, xPixSize, yPixSize), 0f);

            return result;
        }

        public static BitmapPlane CreateGaussTexture(int size, float spread)
        {
            BitmapPlane result = new BitmapPlane(size, size);

            // Integer division: for even sizes the peak sits half a pixel right of and below the
            // true middle, e.g. size 4 peaks at (2, 2). Values are exp(-r²/spread²), so the peak
            // is 1 and a pixel at distance spread is about 0.368.
            var center = size / 2;
            // Used as a divisor; a spread of 0 divides by zero.
            var spreadSquared = spread * spread;
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    result[y, x] = (float)Math.Exp((-(RealMath.Sqr(y - center) + RealMath.Sqr(x - center))) / spreadSquared);
                }
            }
            return result;
        }

        public static BitmapPlane GetGauss5Kernel()
        {
            float[,] gauss5I =
        {
            {2, 4,  5,  4,  2},
            {4, 9,  12, 9,  4},
            {5, 12, 15, 12, 5},
            {4, 9,  12, 9,  4},
            {2, 4,  5,  4,  2}
        };
            BitmapPlane gauss5 = new BitmapPlane();
            gauss5.Assign(gauss5I);
            // The entries sum to 159 (rows 17, 38, 49, 38, 17), so dividing by 159 makes the
            // kernel sum to 1 and keeps brightness unchanged.
            gauss5.Mult(1.0f / 159);
            return gauss5;
        }

        public static BitmapPlane SobelOperatorVert()
        {
            float[,] sobelx =
        {
            {-1, -2, -1},
            {0, 0, 0},
            {1, 2, 1},
        };
            BitmapPlane ret = new BitmapPlane();
            ret.Assign(sobelx);
            return ret;
        }

        public static BitmapPlane SobelOperatorHorz()
        {
            float[,] sobely =
        {
            {-1, 0, 1},
            {-2, 0, 2},
            {-1, 0, 1},
        };

            BitmapPlane ret = new BitmapPlane();
            ret.Assign(sobely);
            return ret;
        }


        public static PlanarBitmap TextureBitmap(BitmapPlane plane)
        {
            return plane.ToPlanarBitmap(3);
        }
    }
}
