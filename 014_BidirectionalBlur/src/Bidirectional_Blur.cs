/*
 * Paint.NET blur effect that blurs an image horizontally and vertically with separate radii.
 * OnSetRenderInfo stores the two radii and marks the cached result stale. On the first OnRender
 * call after that, the whole source is blurred once into a shared cached surface under a lock.
 * Every call then copies its requested rectangles from that cache to the destination. Blur copies
 * the source, then runs a row pass and a column pass, each feeding one line of pixels at a time
 * through BlurArrayBgra, a tent filter built from running sums with the edge pixels repeated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace Bidirectional_Blur
{
    /// <summary>
    /// Config token that adds no fields of its own, so copying it only copies what the base token
    /// holds.
    /// </summary>
    public class EffectPluginConfigToken : PaintDotNet.Effects.EffectConfigToken
    {
        public EffectPluginConfigToken()
            : base()
        {
        }

        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
        }

        /// <summary>
        /// Returns a new token built through the protected copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }

    public class Bidirectional_Blur :
        PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Bidirectional Blur";
            }
        }

        /// <summary>
        /// Loads the embedded icon resource located relative to this type, and builds a new Bitmap
        /// on every read.
        /// </summary>
        public static System.Drawing.Bitmap StaticImage
        {
            get
            {
                return new Bitmap(typeof(Bidirectional_Blur), "EffectPluginIcon.png");
            }
        }

        public Bidirectional_Blur()
            : base(Bidirectional_Blur.StaticName, Bidirectional_Blur.StaticImage, SubmenuNames.Blurs, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            RadiusH,
            RadiusV,
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Both radii are limited to 0 through 200 pixels, with defaults of 50 horizontal and
            // 10 vertical.
            props.Add(new Int32Property(PropertyNames.RadiusH, 50, 0, 200));
            props.Add(new Int32Property(PropertyNames.RadiusV, 10, 0, 200));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.RadiusH, ControlInfoPropertyNames.DisplayName, "Horizontal");
            configUI.SetPropertyControlValue(PropertyNames.RadiusV, ControlInfoPropertyNames.DisplayName, "Vertical");

            return configUI;
        }

        /// <summary>
        /// Set when new settings arrive and cleared once the cached blur has been rebuilt with
        /// them.
        /// </summary>
        bool changed;
        int radiusH;
        int radiusV;

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            changed = true;
            radiusH = newToken.GetProperty<Int32Property>(PropertyNames.RadiusH).Value;
            radiusV = newToken.GetProperty<Int32Property>(PropertyNames.RadiusV).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Whole-image blur result shared by all OnRender calls until the settings change.
        /// </summary>
        Surface tempSurface;
        /// <summary>
        /// Lets only one render call dispose or rebuild tempSurface, while other calls wait until
        /// it is ready.
        /// </summary>
        private readonly object blurLock = new object();

        protected override void OnDispose (bool disposing)
        {
            if (disposing)
            {
                if (tempSurface != null)
                {
                    tempSurface.Dispose();
                }
            }
            base.OnDispose(disposing);
        }

        /// <summary>
        /// The full blur runs at most once per settings change, and later calls only copy pixels,
        /// so the cost of the blur does not grow with the number of rectangles.
        /// </summary>
        protected unsafe override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface dst = DstArgs.Surface;
            Surface src = SrcArgs.Surface;
            Rectangle selection = EnvironmentParameters.GetSelection(SrcArgs.Bounds).GetBoundsInt();

            // Without this lock, concurrent render calls could each rebuild the cache, or read it
            // while another call was disposing it.
            lock (blurLock)
            {
                if (changed && tempSurface != null)
                {
                    tempSurface.Dispose();
                    tempSurface = null;
                }

                if (tempSurface == null)
                {
                    tempSurface = new Surface(SrcArgs.Size);
                    Blur(radiusH, radiusV, tempSurface, src);
                    changed = false;
                }
            }

            // Copies each requested rectangle row by row from the cached blur into the destination
            // surface at the same coordinates.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    ColorBgra* srcPtr = tempSurface.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);

                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        *dstPtr = *srcPtr;
                        ++srcPtr;
                        ++dstPtr;
                    }
                }
            }
        }

        /// <summary>
        /// The horizontal pass runs first on the copy, and the vertical pass then blurs its output
        /// in place, which gives a separable two-dimensional blur.
        /// </summary>
        public void Blur(int H, int V, Surface dst, Surface src)
        {
            dst.CopySurface(src);

            // With both radii zero, the result is a plain copy. When only one radius is zero, its
            // pass still runs, and a radius of 0 reproduces the line unchanged.
            if (H > 0 || V > 0)
            {
                BlurH(H, dst);
                BlurV(V, dst);
            }
        }

        /// <summary>
        /// Processes each row in turn: packs its pixels into a uint array, blurs the array, and
        /// writes the result back over the same row. The buffer is reused for every row.
        /// </summary>
        private unsafe void BlurH(int baseradius, Surface surface)
        {
            uint[] pseudoSurfaceV = new uint[surface.Width];
            int i, j;

            for (j = 0; j < surface.Height; j++)
            {
                ColorBgra* psrc = surface.GetPointAddressUnchecked(0, j);
                for (i = 0; i < surface.Width; i++)
                {
                    ColorBgra src = *psrc;
                    pseudoSurfaceV[i] = src.Bgra;
                    psrc++;
                }

                uint[] destpixels;
                BlurArrayBgra(pseudoSurfaceV, baseradius, out destpixels);

                psrc = surface.GetPointAddressUnchecked(0, j);
                for (i = 0; i < surface.Width; i++)
                {
                    psrc[0].Bgra = destpixels[i];
                    psrc++;
                }
            }
        }

        /// <summary>
        /// Column counterpart of BlurH: gathers each column top to bottom, blurs it, and writes it
        /// back in place.
        /// </summary>
        private unsafe void BlurV(int baseradius, Surface surface)
        {
            uint[] pseudoSurfaceH = new uint[surface.Height];
            int i, j;
            int wi = surface.Width;

            for (i = 0; i < wi; i++)
            {
                ColorBgra* psrc = surface.GetPointAddressUnchecked(i, 0);
                for (j = 0; j < surface.Height; j++)
                {
                    ColorBgra src = *psrc;
                    pseudoSurfaceH[j] = src.Bgra;
                    // Advances wi pixels to reach the same column on the next row.
                    psrc += wi;
                }

                uint[] destpixels;
                BlurArrayBgra(pseudoSurfaceH, baseradius, out destpixels);

                psrc = surface.GetPointAddressUnchecked(i, 0);

                for (j = 0; j < surface.Height; j++)
                {
                    psrc[0].Bgra = destpixels[j];
                    psrc += wi;
                }
            }
        }

        /// <summary>
        /// Computes, for every index, a tent-weighted average of the neighbours within BlurRadius
        /// on each side. A pixel at distance d gets weight BlurRadius+1-d, and indices outside the
        /// array take the value of the nearest end pixel.
        /// </summary>
        private static void BlurArrayBgra(uint[] Bgra, int BlurRadius, out uint[] Bgra2)
        {
            /***************************************************
                    Optimize Note:
                    1.  For loop invariant code motion, assign the size
            of boundary checked array to a variant.
                    2.  Don't specify ColorBgra stuff if a DWORD variant is 
            enough.
                    3.  DO NOT use Math.Min and Math.Max for boundary checking.
            Instead, use if (var > max) var = max; if (var < min) var = min.
            ***************************************************/
           
            Bgra2 = new uint[Bgra.Length];

            // Sum of the tent weights 1..r+1..1 equals (r+1)^2; for r=2 this is 1+2+3+2+1 = 9.
            int iFactor = (BlurRadius + 1) * (BlurRadius + 1);
            int side = 2 * BlurRadius + 1;
            int i = 0;
            int bgra_sumR = 0, bgra_sumG = 0, bgra_sumB = 0, bgra_sumA = 0;

            // Half the divisor is added in advance so that the integer divisions below round to
            // nearest; for r=2 this is 4.
            int halfVal = (BlurRadius + 1) * (BlurRadius + 1) / 2;
            int total_sum_A = halfVal, total_sum_R = halfVal,
                total_sum_G = halfVal, total_sum_B = halfVal;

            int b_len = Bgra.Length;

            // Starts 2(r+1) steps before index 0 so that the running sums are already primed with
            // the repeated first pixel when the first output is written.
            for (i = -(BlurRadius + 1) * 2; i < b_len; i++)
            {
                ColorBgra pixel, pixel_old, pixel_new;
                int tmpi;
                tmpi = i;
                if (tmpi < 0)
                    tmpi = 0;
                pixel = default(ColorBgra);
                pixel.Bgra = Bgra[tmpi];

                tmpi = i + (BlurRadius + 1);
                if (tmpi < 0)
                    tmpi = 0;
                if (tmpi > b_len - 1)
                    tmpi = b_len - 1;
                pixel_new = default(ColorBgra);
                pixel_new.Bgra = Bgra[tmpi];

                tmpi = i - (BlurRadius + 1);
                if (tmpi < 0)
                    tmpi = 0;
                pixel_old = default(ColorBgra);
                pixel_old.Bgra = Bgra[tmpi];

                // The totals already hold the weighted sum centred on i, so the output is written
                // before the sums advance to i+1.
                if (i >= 0)
                {
                    Bgra2[i] = ColorBgra.BgraToUInt32(
                            total_sum_B / iFactor,
                            total_sum_G / iFactor,
                            total_sum_R / iFactor,
                            total_sum_A / iFactor
                        );

                    // bgra_sum tracks the slope of the tent. Each step it adds the pixel r+1 ahead
                    // and the one r+1 behind, and subtracts twice the pixel at the peak.
                    bgra_sumR += pixel_old.R - 2 * pixel.R;
                    bgra_sumG += pixel_old.G - 2 * pixel.G;
                    bgra_sumB += pixel_old.B - 2 * pixel.B;
                    bgra_sumA += pixel_old.A - 2 * pixel.A;

                }
                else if (i + (BlurRadius + 1) >= 0)
                {
                    bgra_sumR -= 2 * pixel.R;
                    bgra_sumG -= 2 * pixel.G;
                    bgra_sumB -= 2 * pixel.B;
                    bgra_sumA -= 2 * pixel.A;
                }
                // Trace for r=0 with values B0, B1: after warm-up the total is B0, so index 0
                // outputs B0; the slope then becomes B1-B0, the total becomes B1, and index 1
                // outputs B1, leaving the line unchanged.
                total_sum_R += bgra_sumR += pixel_new.R;
                total_sum_G += bgra_sumG += pixel_new.G;
                total_sum_B += bgra_sumB += pixel_new.B;
                total_sum_A += bgra_sumA += pixel_new.A;
            }
        }
    }
}
