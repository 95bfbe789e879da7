/*
 * Blurs a surface in place with a tent filter, first along each row and then along each column.
 * Each pass copies one line of packed BGRA values into an array, lets BlurArrayBgra return a
 * blurred array built from double running sums, and writes it back.
 */
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace Sharpen_ {
    public class Fastblur {
        public void Blur(int baseradius, Surface dst, Surface src) {
            // dst becomes a copy of src, which is then blurred; a radius of 0 or less leaves the
            // plain copy.
            dst.CopySurface(src);
            if(baseradius > 0) {
                BlurH(baseradius, dst);
                BlurV(baseradius, dst);
            }
        }

        unsafe private void BlurH(int baseradius, Surface surface) {
            uint[] bgra = new uint[surface.Width];
            unsafe {
                int i;
                for(int y = 0; y < surface.Height; y++) {
                    ColorBgra* srcptr = surface.GetPointAddressUnchecked(0, y);
                    i = 0;
                    while(i < surface.Width) {
                        ColorBgra srccolor = *srcptr;
                        bgra[i] = srccolor.Bgra;
                        srcptr++;
                        i++;
                    }
                    // The out argument replaces bgra with a new array while the method still reads
                    // the old one, so reads never see blurred values.
                    BlurArrayBgra(bgra, baseradius, out bgra);
                    srcptr = surface.GetPointAddressUnchecked(0, y);
                    i = 0;
                    while(i < surface.Width) {
                        (*srcptr).Bgra = bgra[i];
                        srcptr++;
                        i++;
                    }
                }
            }
        }

        unsafe private void BlurV(int baseradius, Surface surface) {
            uint[] bgra = new uint[surface.Height];
            unsafe {
                int y;
                int width = surface.Width;
                for(int x = 0; x < width; x++) {
                    ColorBgra* srcptr = surface.GetPointAddressUnchecked(x, 0);
                    y = 0;
                    while(y < surface.Height) {
                        ColorBgra srccolor = *srcptr;
                        bgra[y] = srccolor.Bgra;
                        srcptr += width;
                        y++;
                    }
                    BlurArrayBgra(bgra, baseradius, out bgra);
                    srcptr = surface.GetPointAddressUnchecked(x, 0);
                    y = 0;
                    while(y < surface.Height) {
                        (*srcptr).Bgra = bgra[y];
                        srcptr += width;
                        y++;
                    }
                }
            }
        }

        /// <summary>
        /// sum keeps a running second difference of samples diam apart and avg integrates it again.
        /// This yields weights that fall from diam at the centre to 1 at distance diam - 1 and
        /// total diam squared.
        /// </summary>
        static void BlurArrayBgra(uint[] Bgra, int BlurRadius, out uint[] Bgra2) {
            Bgra2 = new uint[Bgra.Length];

            int diam = BlurRadius + 1;
            int n = diam * diam;

            int sumR = 0, sumG = 0, sumB = 0, sumA = 0;
            // avg starts at n/2, so integer division by n rounds to nearest. At radius 1, diam is
            // 2, n is 4, the weights are 1,2,1, and each channel becomes (weighted sum + 2) / 4.
            int avgR = (diam * diam) >> 1;
            int avgG = (diam * diam) >> 1;
            int avgB = (diam * diam) >> 1;
            int avgA = (diam * diam) >> 1;
            int N = Bgra.Length;

            ColorBgra centercolor, lastcolor, nextcolor;
            centercolor = new ColorBgra();
            lastcolor = new ColorBgra();
            nextcolor = new ColorBgra();

            // Starting 2 × diam early primes the sums: negative indices read element 0, and
            // indices past the end read the last element.
            for(int i = -diam * 2; i < N; i++) {
                int itonext = i;
                if(itonext < 0) { itonext = 0; }

                centercolor.Bgra = Bgra[itonext];

                itonext = i + diam;

                if(itonext < 0) { itonext = 0; }
                if(itonext > (N - 1)) { itonext = N - 1; }

                nextcolor.Bgra = Bgra[itonext];

                int itolast = i - diam;
                if(itolast < 0) { itolast = 0; }

                lastcolor.Bgra = Bgra[itolast];

                // Each output comes from the sums of earlier steps and is written before this
                // step's samples are added.
                if(i >= 0) {
                    Bgra2[i] = ColorBgra.BgraToUInt32(avgB / n, avgG / n, avgR / n, avgA / n);
                    sumR += lastcolor.R - 2 * centercolor.R;
                    sumG += lastcolor.G - 2 * centercolor.G;
                    sumB += lastcolor.B - 2 * centercolor.B;
                    sumA += lastcolor.A - 2 * centercolor.A;
                }
                else if(i + diam >= 0) {
                    sumR -= 2 * centercolor.R;
                    sumG -= 2 * centercolor.G;
                    sumB -= 2 * centercolor.B;
                    sumA -= 2 * centercolor.A;
                }

                avgR += sumR += nextcolor.R;
                avgG += sumG += nextcolor.G;
                avgB += sumB += nextcolor.B;
                avgA += sumA += nextcolor.A;
            }
        }
    }
}
