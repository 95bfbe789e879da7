/*
 * Builds the blurred surface for the effect: Blur copies the source into dst, then smooths it in
 * place row by row and then column by column. Each pass copies a line of packed BGRA values into
 * an array, smooths it with BlurArrayBgra and writes it back. A radius of 0 or less leaves a plain
 * copy.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using PaintDotNet;

namespace LocalContrast
{
    public class Fastblur
    {
        public void Blur(int baseradius, Surface dst, Surface src)
        {
			
                dst.CopySurface(src);
                if(baseradius > 0)
                {
                    BlurH(baseradius, dst);
                    BlurV(baseradius, dst);    
                }
			
        }
        unsafe void BlurH(int baseradius, Surface surface) //Blur Horizontally
        {
                uint[] rowdata = new uint[surface.Width];
               
                    for (int y = 0; y < surface.Height; ++y)
                    {
                    ColorBgra* dstPtr = surface.GetPointAddressUnchecked(0,y);
                    for(int x = 0; x < surface.Width; ++x)
                    {
                     ColorBgra source = *dstPtr;
                     rowdata[x] = (uint)source.Bgra;
                     ++dstPtr;
                    }
                     // BlurArrayBgra returns a new array of the same length, which replaces
                     // rowdata for the write-back.
                     BlurArrayBgra(rowdata, baseradius, out rowdata);//processes a row of pixels
                     dstPtr = surface.GetPointAddressUnchecked(0, y);
                     for(int x = 0; x < surface.Width; ++x)
                     {
                    (*dstPtr).Bgra = rowdata[x];
                    ++dstPtr;
                     }
                } 
        }
        unsafe void BlurV(int baseradius, Surface surface)
        {
                uint[] columndata = new uint[surface.Height];
                int component_width = surface.Width;
                int component_height = surface.Height;
                    for (int idx = 0; idx < component_width; ++idx)
                    {
                        ColorBgra* dstPtr = surface.GetPointAddressUnchecked(idx, 0);
                        for (int idxidx = 0; idxidx < component_height; ++idxidx)
                        {
                        {
                    ColorBgra source = *dstPtr;
                    columndata[idxidx] = source.Bgra;
                    dstPtr += component_width;
                        }
                        }
					
                        BlurArrayBgra(columndata, baseradius, out columndata);
						dstPtr = surface.GetPointAddressUnchecked(idx, 0);
						for(int idxidx = 0; idxidx < component_height; ++idxidx)
						{
						{
						(*dstPtr).Bgra = columndata[idxidx];
						dstPtr += component_width;
						}
						}
                        

                    }
        }
        /// <summary>
        /// Computes a tent filter with running sums. With k = radius+1, the weights k-|d| for |d|
        /// &lt; k total k*k, which is the divider. RSum and its siblings track the slope, updated
        /// by +1, -2, +1 at offsets -k, 0 and +k, and asum and its siblings accumulate it. Radius 1
        /// gives weights 1, 2, 1 and a divider of 4.
        /// </summary>
        static private void BlurArrayBgra(uint[] Bgra, int BlurRadius, out uint[] Bgra2)
        {
			
			Bgra2 = new uint[Bgra.Length];
			int kernelSize = BlurRadius + 1;
			int divider = kernelSize*kernelSize;
			int RSum = 0;
			int GSum = 0;
			int BSum = 0;
			int ASum = 0;
			// Starting at k*k/2 makes the division round to nearest. asum holds red, bsum green,
			// bbsum blue and aasum alpha, matching the argument order of BgraToUInt32.
			int asum = (kernelSize*kernelSize) >> 1;
			int aasum = asum;
			int bsum = asum;
			int bbsum = asum;
			int ArLength = Bgra.Length;
			ColorBgra sourcePixel = default(ColorBgra);
			ColorBgra nextPixel = default(ColorBgra);
			ColorBgra previousPixel = default(ColorBgra);
			// Negative i only builds up the sums and writes nothing. Reads before 0 use the first
			// element and reads past the end use the last.
			for(int i = -kernelSize*2; i < ArLength; ++i)
			{
				int p = i;
				if(p < 0){p = 0;}
				sourcePixel.Bgra = Bgra[p];
				p = i + kernelSize;
				if(p < 0) {p = 0;}
				if(p > ArLength-1){ p = ArLength-1;}
				nextPixel.Bgra = Bgra[p];
				p = i - kernelSize;
				if(p < 0){p = 0;}
				previousPixel.Bgra = Bgra[p];
				if(i >= 0)
				{
					// Output for i is written before the sums are advanced to i+1.
					Bgra2[i] = ColorBgra.BgraToUInt32((bbsum/divider), (bsum/divider), (asum/divider), (aasum/divider));
					RSum = RSum + previousPixel.R - 2 * sourcePixel.R;	
					GSum = GSum + previousPixel.G - 2 * sourcePixel.G;
					BSum = BSum + previousPixel.B - 2 * sourcePixel.B;
					ASum = ASum + previousPixel.A - 2 * sourcePixel.A;	
					
				}
				else if(i+kernelSize >= 0)
				{
					RSum = RSum - 2 * sourcePixel.R;	
					GSum = GSum - 2 * sourcePixel.G;
					BSum = BSum - 2 * sourcePixel.B;
					ASum = ASum - 2 * sourcePixel.A;							
				}
				asum += RSum = RSum + nextPixel.R;
				bsum += GSum = GSum + nextPixel.G;
				bbsum += BSum = BSum + nextPixel.B;
				aasum += ASum = ASum + nextPixel.A;
			}
		}
    }
}
