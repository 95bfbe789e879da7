/*
 * Shrinks an image to half its width by packing subpixels: each output pixel takes red, green and
 * blue from three neighbouring source columns. The public Render forwards each listed region to
 * the private per-surface Render.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime;
using PaintDotNet;
using PaintDotNet.Effects;


namespace PaintDotNet.Effects
{
    public class UserScript : PaintDotNet.Effects.Effect
    {
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            for(int i = startIndex; i < startIndex + length; ++i)    
                Render(dstArgs.Surface, srcArgs.Surface, rois[i]);
        }

		/// <summary>
		/// The effect's icon is read from an embedded resource named sublcd.png.
		/// </summary>
		public UserScript()
			: base("SubLCD resize", new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("sublcd.png")), false)
        {
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra col = new ColorBgra();
            // Rows are independent; dest_place advances once per source pair, so row y of dst
            // fills columns 0 to about half the width.
            for (int y = 0; y < src.Height; ++y)
            {
                int dest_place = 0;
                for (int x = 0; x < (src.Width - 1); x += 2)
                {
                    if (x % 2 == 0)
                    {
                        col.R = src[x, y].R;
                        col.G = src[x + 1, y].G;
                        // On the last pair of an even-width row x+2 would be out of range, so blue
                        // averages the final two pixels: width 6 gives x=4 and B=(B5+B4)>>1.
                        if (x != (src.Width - 2))
                            col.B = src[x + 2, y].B;
                        else
                            col.B = (Byte)((src[src.Width - 1, y].B + (src[src.Width - 2, y].B) >> 1));
                        dst[dest_place, y] = ColorBgra.FromBgr(col.B, col.G, col.R);
                        dest_place++;
                    }
                }
            }
        }
    }
}
