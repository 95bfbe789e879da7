/*
 * Fills transparent gaps in a layer with colours taken from nearby opaque pixels. Paint.NET copies
 * the four slider values from the config token into fields in OnSetRenderInfo and then calls
 * OnRender for batches of rectangles. For each pixel whose alpha is below a threshold, Render
 * casts evenly spaced rays outward in growing rings. It samples each ray point through AAColor,
 * which blends the four surrounding pixels. The gap pixel is painted opaque with the mean of all
 * successful samples, and every other pixel is copied unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace fendeDor
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "elnelia")]
    public class fendeDorPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Fill Gaps";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(fendeDorPlugin), "Logo.png");
            }
        }

        public enum PropertyNames
        {
            Amount1 = 0,
            Amount2 = 1,
            Amount3 = 2,
            Amount4 = 3
        }

        /// <summary>
        /// Working copies of the slider values, overwritten in OnSetRenderInfo before any
        /// rendering; the initial values match the property defaults.
        /// </summary>
        int Amount1 = 10;
        int Amount2 = 10;
        int Amount3 = 1;
        int Amount4 = 0;

        public fendeDorPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Amount1 sets the number of ray directions and Amount2 the number of rings sampled
            // once colour is found; both range from 1 to 100.
            props.Add(new Int32Property(PropertyNames.Amount1, 10, 1, 100));
            props.Add(new Int32Property(PropertyNames.Amount2, 10, 1, 100));
            // A pixel counts as a gap when its alpha is below Amount3, so the default of 1 treats
            // only fully transparent pixels as gaps.
            props.Add(new Int32Property(PropertyNames.Amount3, 1, 1, 255));
            // A neighbour is used for colour only when its alpha exceeds Amount4, so 0 accepts any
            // pixel that is not fully transparent.
            props.Add(new Int32Property(PropertyNames.Amount4, 0, 0, 254));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Precision");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Boarder Overlap");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Alpha Threshold for Gap");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Alpha Threshold for Reconstruction");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Render and AAColor read these fields while OnRender runs, so they must be set here
            // first.
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;

            // Each rectangle in the requested slice is rendered independently from the unmodified
            // source surface.
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            int ImgWidth = src.Bounds.Width;
            int ImgHeight = src.Bounds.Height;
            // Step between ray directions; the loop below uses 2 * Amount1 steps of this size, so
            // Amount1 = 10 gives 20 rays 18 degrees apart covering the full circle.
            double Angle = Math.PI / (double)Amount1;
            // Image diagonal, the largest radius searched; a 300 by 400 image gives 500.
            int bb = (int)Math.Sqrt(Math.Pow((double)ImgWidth,2) + Math.Pow((double)ImgHeight,2));

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    ColorBgra px = src[x, y];

                    // Only gap pixels are reconstructed; the rest fall through and are copied as
                    // they are.
                    if (px.A < Amount3)
                    {
                        int NumHits = 0;
                        int i;
                        long Suma;
                        long Sumr;
                        long Sumg;
                        long Sumb;

                        Sumb = Sumg = Sumr = Suma = 0L;

                        i = 0;

                        // k is the ring radius in pixels, starting at 0, the pixel itself. The
                        // search stops at the image diagonal or once Amount2 rings have been
                        // counted in i.
                        for (int k = 0; k < bb && i < Amount2; k ++)
                        {
                            for (int a = 0; a < Amount1 * 2; a++)
                            {
                                ColorBgra tmp = AAColor((double)x + (double)k * Math.Cos(Angle * (double)a),
                                                        (double)y + (double)k * Math.Sin(Angle * (double)a),
                                                        src);

                                // AAColor returns alpha 255 only when it found usable neighbours,
                                // so a nonzero alpha marks a successful sample.
                                if (tmp.A != 0)
                                {
                                    NumHits ++;
                                    Sumr += (long)tmp.R;
                                    Sumg += (long)tmp.G;
                                    Sumb += (long)tmp.B;
                                }
                            }

                            // NumHits accumulates across rings, so once any ring has found colour,
                            // every later ring also advances i. The search therefore covers the
                            // first ring with a hit and up to Amount2 - 1 rings beyond it.
                            if (NumHits > 0)
                                i ++;
                        }
                        
                        // With no hits anywhere, px keeps its original colour and alpha.
                        if (NumHits > 0)
                        {
                            px.A = 255;
                            // Integer mean of all hits; for example, red sums of 500 over 4 hits
                            // give 125.
                            px.R = (byte)Math.Min(255L, Math.Max(0L, Sumr / NumHits));
                            px.G = (byte)Math.Min(255L, Math.Max(0L, Sumg / NumHits));
                            px.B = (byte)Math.Min(255L, Math.Max(0L, Sumb / NumHits));
                        }
                    }

                    dst[x, y] = px;
                }
            }
        }

        private ColorBgra AAColor(double x, double y, Surface src)
        {
            /* returns the weighted average of the surrounding pixels above the alpha threshold,
             * or color(0,0,0,0) if none of them lies inside the image and above the threshold */

            int ImgWidth = src.Bounds.Width;
            int ImgHeight = src.Bounds.Height;

            double posx, posy;

            posx = x + 0.5;
            posy = y + 0.5;

            ColorBgra tmpl = default(ColorBgra);     // to hold one temporary pixel

            tmpl.A = 0;

            int hits = 0; // number of hits
            double rRed, rGreen, rBlue;   // real red, green and blue

            rBlue = rGreen = rRed = 0.0;

            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                {
                    int cptx = (int)i + (int)Math.Truncate(posx);
                    // Bilinear-style weight for the column: one less the distance from the sample
                    // point, giving 0.7 for the nearer column when the fraction is 0.3.
                    double cwx = 1 - Math.Abs((double)i - (posx - Math.Truncate(posx)));
                    int cpty = (int)j + (int)Math.Truncate(posy);
                    double cwy = 1 - Math.Abs((double)j - (posy - Math.Truncate(posy)));
                    // Each neighbour's weight averages its column and row weights. Over all four
                    // neighbours these weights sum to 2, because each pair of column weights and
                    // each pair of row weights sums to 1.
                    double weight = (cwx + cwy) * 0.5;

                    if (cptx >= 0
                        && cptx < ImgWidth
                        && cpty >= 0
                        && cpty < ImgHeight
                        && src[cptx,cpty].A > Amount4)
                    {
                        hits++;
                        rRed += (double)src[cptx, cpty].R * weight;
                        rGreen += (double)src[cptx, cpty].G * weight;
                        rBlue += (double)src[cptx, cpty].B * weight;
                    }
                }

            if (hits > 0)
            {
                // Because the weights total 2, multiplying by 2 and dividing by hits gives the
                // weighted average when all four neighbours qualify: rRed * 2 / 4 = rRed / 2.
                tmpl.R = (byte)Math.Max(0.0, Math.Min(255.0, rRed * 2 / hits));
                tmpl.G = (byte)Math.Max(0.0, Math.Min(255.0, rGreen * 2 / hits));
                tmpl.B = (byte)Math.Max(0.0, Math.Min(255.0, rBlue * 2 / hits));
                tmpl.A = 255;
            }

            return tmpl;
        }
        
    }
}
