/*
 * Blurs an image by copying the source into the destination, then running a one-dimensional tent
 * filter over every row and then every column of the destination in place. Each pass copies a row
 * or column of packed BGRA values into an array, filters it with BlurArrayBgra and writes the
 * result back. A radius of zero or less leaves a plain copy.
 */
using PaintDotNet;

namespace ShadowHighlight
{
    public class Fastblur
    {
        /// <summary>
        /// Both passes work on dst, so the vertical pass filters the horizontally blurred result,
        /// and together they give a two-dimensional blur.
        /// </summary>
        public void Blur( int baseradius, Surface dst, Surface src ) {
            dst.CopySurface(src);
            if (baseradius > 0)
            {
                BlurH(baseradius, dst);
                BlurV(baseradius, dst);
            }
        }

        unsafe private void BlurH( int baseradius, Surface surface )
        {
            // One buffer is reused for every row, while BlurArrayBgra allocates a fresh output
            // array on each call.
            uint[] bSrc = new uint[surface.Width];
            for (int y = 0; y < surface.Height; ++y)
            {
                ColorBgra* pix = surface.GetPointAddressUnchecked(0, y);
                for (int x = 0; x < surface.Width; ++x)
                {
                    ColorBgra pxl = *pix;
                    bSrc[x] = pxl.Bgra;
                    ++pix;
                }
                uint[] bDst;
                BlurArrayBgra(bSrc, baseradius, out bDst);
                pix = surface.GetPointAddressUnchecked(0, y);
                for (int x = 0; x < surface.Width; ++x)
                {
                    pix->Bgra = bDst[x];
                    ++pix;
                }
            }
        }

        unsafe private void BlurV( int baseradius, Surface surface )
        {
            uint[] bSrc = new uint[surface.Height];
            int w = surface.Width;
            for (int x = 0; x < w; ++x)
            {
                ColorBgra* pix = surface.GetPointAddressUnchecked(x, 0);
                for (int y = 0; y < surface.Height; ++y)
                {
                    ColorBgra pxl = *pix;
                    bSrc[y] = pxl.Bgra;
                    // Advancing by the width in pixels moves the pointer down one row in the same
                    // column.
                    pix += w;
                }
                uint[] bDst;
                BlurArrayBgra(bSrc, baseradius, out bDst);
                pix = surface.GetPointAddressUnchecked(x, 0);
                for (int y = 0; y < surface.Height; ++y)
                {
                    pix->Bgra = bDst[y];
                    pix += w;
                }
            }
        }

        /// <summary>
        /// Filters each of the four channels, alpha included, separately with a triangular kernel
        /// of weights WindowSize minus distance. Ra tracks a running slope and Re the weighted sum,
        /// so each pixel costs the same work whatever the radius.
        /// </summary>
        private static void BlurArrayBgra( uint[] Bgra, int BlurRadius, out uint[] Bgra2 )
        {
            Bgra2 = new uint[Bgra.Length];
            /// Pre-calculate average for the first pixel in the row
            int WindowSize = BlurRadius + 1;
            // Tent weights sum to WindowSize squared; radius 2 gives WindowSize 3 and weights
            // 1,2,3,2,1, total 9, so a flat region divided by 9 is unchanged.
            int WindowSizeSquared = WindowSize*WindowSize;
            int Aa = 0, Ba = 0, Ga = 0, Ra = 0;
            // Starting the sums at half the divisor makes the later integer division round to
            // nearest; for divisor 9 that offset is 4.
            int Ae = (WindowSizeSquared) >> 1, Be = Ae, Ge = Ae, Re = Ae;
            int ArraySize = Bgra.Length;
            // Starting 2*WindowSize before the array warms the sums up on clamped copies of the
            // first pixel before the first output.
            for(int i=(-WindowSize * 2); i<ArraySize; i++)
            {
                int p1 = i;
                if(p1 < 0) p1 = 0;
                ColorBgra cx1 = new ColorBgra();
                cx1.Bgra = Bgra[p1];

                // Clamping repeats the edge pixels beyond both ends of the array.
                int p2 = i + WindowSize;
                if(p2 < 0) p2 = 0;
                if(p2 > ArraySize - 1) p2 = ArraySize - 1;
                ColorBgra cx2 = new ColorBgra();
                cx2.Bgra = Bgra[p2];

                int p3 = i - WindowSize;
                if(p3 < 0) p3 = 0;
                ColorBgra cx3 = new ColorBgra();
                cx3.Bgra = Bgra[p3];

                // Each output is read from the sums built in earlier steps, before this step's
                // samples are folded in.
                if(i>=0)
                {
                    // Copy Preview pixel...
                    Bgra2[i] = (uint)ColorBgra.BgraToUInt32(Be / WindowSizeSquared, Ge / WindowSizeSquared,
                                                            Re / WindowSizeSquared, Ae / WindowSizeSquared);
                    // remove trailing edge of summing window from sum of pixels.
                    Ra += cx3.R - 2 * cx1.R;
                    Ga += cx3.G - 2 * cx1.G;
                    Ba += cx3.B - 2 * cx1.B;
                    Aa += cx3.A - 2 * cx1.A;
                }
                else if(i + WindowSize >= 0)
                {
                    /// remove trailing edge of summing window, but not the
                    /// leading edge, from the sum of pixels
                    Ra -= 2 * cx1.R;
                    Ga -= 2 * cx1.G;
                    Ba -= 2 * cx1.B;
                    Aa -= 2 * cx1.A;
                }
                // add leading edge of summing window from sum of pixels
                Re += Ra += cx2.R;
                Ge += Ga += cx2.G;
                Be += Ba += cx2.B;
                Ae += Aa += cx2.A;
            }
        }
    }
}
