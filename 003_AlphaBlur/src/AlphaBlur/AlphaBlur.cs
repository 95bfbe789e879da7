/*
 * Blurs only the alpha channel of the whole source image into a cached surface, then copies that
 * surface to each destination region. When both radius and shift are nonzero, alpha is also
 * remapped through a lookup table. OnSetRenderInfo stores the settings and flags a change, and the
 * next OnRender rebuilds the cache under a lock; all regions then read from it. Blur widens the
 * radius with the shift and runs a horizontal then a vertical pass, each handing a line of packed
 * pixels to Bgra2Bgra. Bgra2Bgra averages alpha with a running sum and leaves colour untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using PaintDotNet.Threading;
using PaintDotNet.Rendering;

namespace AlphaBlur
{
    public class AlphaBlur: PropertyBasedEffect
    {
        [Obfuscation(Exclude = true)]
        public enum PropertyNames
        {
            Radius,
            Shift,
        }
        private int radius;
        private int shift;

        /// <summary>
        /// Whole-image copy of the source with blurred alpha, shared by all render calls until the
        /// settings change; owned here and released in OnDispose.
        /// </summary>
        private Surface tempSurface;
        /// <summary>
        /// Set by every OnSetRenderInfo so the next OnRender discards and rebuilds tempSurface;
        /// cleared once the rebuild is done.
        /// </summary>
        private bool changed;
        /// <summary>
        /// Serialises the cache check and rebuild, since render calls for different regions can run
        /// at the same time.
        /// </summary>
        private readonly object renderLock = new object();

        public static string StaticName
        {
            get { return "Alpha Blur"; }
        }

        public static Bitmap StaticImage
        {
            get { return new Bitmap(typeof(AlphaBlur), "EffectPluginIcon.png"); }
        }

        public AlphaBlur()
            : base(StaticName, StaticImage, SubmenuNames.Blurs, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Radius defaults to 30 within 0..200; Shift defaults to 0 within -127..127, and its
            // sign picks the direction of the alpha remap in OnRender.
            props.Add(new Int32Property(PropertyNames.Radius, 30, 0, 200));
            props.Add(new Int32Property(PropertyNames.Shift, 0, -127, 127));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Radius, ControlInfoPropertyNames.DisplayName, "Radius");

            // A negative shift erodes the alpha edge (in) and a positive shift expands it (out),
            // matching the lookup table built in OnRender.
            configUI.SetPropertyControlValue(PropertyNames.Shift, ControlInfoPropertyNames.DisplayName, "Shift   in <-   -> out");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Marks the cache stale before the new values are stored, so the first OnRender
            // afterwards rebuilds it with them.
            changed = true;

            radius = newToken.GetProperty<Int32Property>(PropertyNames.Radius).Value;
            shift = newToken.GetProperty<Int32Property>(PropertyNames.Shift).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }


        protected override void OnDispose(bool disposing)
        {
            if (disposing && (this.tempSurface != null))
            {
                this.tempSurface.Dispose();
            }
            base.OnDispose(disposing);
        }


        protected override unsafe void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface dst = DstArgs.Surface;
            Surface src = SrcArgs.Surface;
            Rectangle selection = EnvironmentParameters.GetSelection(SrcArgs.Bounds).GetBoundsInt();

            // The first thread to enter rebuilds the cache; threads waiting on the lock then find
            // it present and unchanged, and the pixel reads below happen outside the lock.
            lock (renderLock)
            {
                if (changed && (tempSurface != null))
                {
                    tempSurface.Dispose();
                    tempSurface = null;
                }

                if (tempSurface == null)
                {
                    tempSurface = new Surface(SrcArgs.Size);
                    // The whole source is blurred, not just the current regions, so every region
                    // reads from one consistent result.
                    Blur(radius, shift, tempSurface, src);
                    changed = false;
                }
            }


            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                // The table depends only on shift, so each region builds the same 256 entries. A
                // gamma 0.5 curve pulls alpha toward 127.5, a linear stretch moves it, then a
                // gamma 2 curve undoes the first; with shift 0 every entry equals its index.
                int[] lut = new int[256];
                for (int blar = 0; blar < 256; blar++)
                {
                    double d = (double)blar;
                    double s = (double)shift;
                    double g = 1.0 / 2.0; // shaping gamma
                    // pre-shaping curve
                    if (d < 127.5)
                    {
                        d = 127.5d * Math.Pow(d / 127.5d, g);
                    }
                    else
                    {
                        d = 255.0d - 127.5d * Math.Pow((255.0d - d) / 127.5d, g);
                    }
                    // t is the stretch amount from |shift|: after the next two lines it equals
                    // 127.5 * sqrt(|s| / 127.5), for example 63.9 at shift 32 and about 127.25 at
                    // shift 127.
                    double t = 255.0d - Math.Abs(s);
                    t = 255.0d - 127.5d * Math.Pow((255.0d - t) / 127.5, g);
                    t = 255.0d - t;

                    double outputOffset = 0;
                    if (s > 0)
                    {
                        outputOffset = t;
                    }
                    double negativeValue = 0;
                    if (s < 0)
                    {
                        negativeValue = t;
                    }
                    double inputOffset = 0;
                    if (negativeValue > 0)
                    {
                        inputOffset = negativeValue;
                    }
                    double inputMax = 255;
                    if (outputOffset > 0)
                    {
                        inputMax = 255.0d - outputOffset;
                    }
                    double outputMax = 255;
                    if (outputOffset < 0)
                    {
                        outputMax = 255.0d + outputOffset;
                    }
                    if (negativeValue < 0)
                    {
                        outputMax = outputMax + negativeValue;
                    }

                    // A positive shift divides by 255 - t, so the upper part of the range
                    // saturates at 255; a negative shift subtracts t first, so the lower part
                    // clamps to 0. With shift 127, alpha 64 becomes 90.3 after the first curve,
                    // 180.3 here and 211 after the second.
                    double value = (d - inputOffset) * outputMax / (inputMax - inputOffset);
                    if (value > 255)
                    {
                        value = 255;
                    }
                    if (value < 0)
                    {
                        value = 0;
                    }
                    d = value;

                    // post-shaping curve
                    g = 2; // shaping gamma
                    if (d < 127.5)
                    {
                        d = 127.5d * Math.Pow(d / 127.5d, g);
                    }
                    else
                    {
                        d = 255.0d - 127.5d * Math.Pow((255.0d - d) / 127.5d, g);
                    }
                    lut[blar] = (int)Math.Round(d);
                }

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    ColorBgra* pixelPixel = tempSurface.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* pixelDst = dst.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* pixelSrc = src.GetPointAddressUnchecked(rect.Left, y);

                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        ColorBgra tmpBgra = *pixelPixel;
                        ColorBgra preBgra = *pixelSrc;
                        // Zero radius leaves alpha unblurred and zero shift gives an identity
                        // table, so either case copies the cached pixel unchanged.
                        if ((radius != 0) && (shift != 0))
                        {
                            int a = tmpBgra.A;
                            tmpBgra.A = (byte)lut[a];
                        }
                        *pixelDst = tmpBgra;


                        ++pixelPixel;

                        ++pixelDst;

                        ++pixelSrc;

                    }
                }

            }
        }

        #region Blur
        public void Blur (int R, int S, Surface dst, Surface src)
        {
            dst.CopySurface(src);
            // The effective radius grows with |S| by integer math: R 30 with S 64 gives 30 +
            // 1920/127 = 45, and S of ±127 doubles it to 60.
            int radius = R + R * Math.Abs(S) / 127;
            if (radius > 0)
            {
                // Horizontal then vertical passes over the same surface combine into a
                // two-dimensional blur.
                BlurH(radius, dst);
                BlurV(radius, dst);
            }
        }

        unsafe void BlurH(int baseradius, Surface surface)
        {
            var Bgra = new uint[surface.Width];
            for (int y = 0; y < surface.Height; y++)
            {
                ColorBgra* pixel = surface.GetPointAddressUnchecked(0, y);
                for (int x = 0; x < surface.Width; x++)
                {
                    var bgra = *pixel;
                    Bgra[x] = bgra.Bgra;
                    pixel++;
                }
                // Bgra2Bgra returns a new array, which replaces the line buffer and is filled
                // again by the next row.
                Bgra2Bgra(baseradius, Bgra, out Bgra);
                pixel = surface.GetPointAddressUnchecked(0, y);
                for (int x = 0; x < surface.Width; x++)
                {
                    var bgra = pixel;
                    bgra->Bgra = (Bgra[x]);
                    pixel++;
                }
            }
        }

        unsafe void BlurV(int baseradius, Surface surface)
        {
            var Bgra = new uint[surface.Height];
            var w = surface.Width;
            for (int x = 0; x < w; x++)
            {
                ColorBgra* pixel = surface.GetPointAddressUnchecked(x, 0);
                for (int y = 0; y < surface.Height; y++)
                {
                    var bgra = *pixel;
                    Bgra[y] = bgra.Bgra;
                    pixel += w;
                }
                Bgra2Bgra(baseradius, Bgra, out Bgra);
                pixel = surface.GetPointAddressUnchecked(x, 0);
                for (int y = 0; y < surface.Height; y++)
                {
                    var bgra = pixel;
                    bgra->Bgra = (Bgra[y]);
                    pixel += w;
                }
            }
        }

        /// <summary>
        /// Second-order running sum: sum holds the per-step change (pre - 2*center + post) and
        /// randomaccess accumulates it. This gives a triangular window of half-width edgeFX whose
        /// weights total edgeFX squared, hence the division by radsum.
        /// </summary>
        static void Bgra2Bgra(int BlurRadius, uint[] Bgra, out uint[] Bgra2)
        {
            Bgra2 = new uint[Bgra.Length];
            int edgeFX = BlurRadius + 1; // effective radius for edge pixels
            int radsum = edgeFX * edgeFX;
            int factor;
            int sum = 0;
            // Starting at half of radsum makes the later division round to nearest instead of
            // truncating.
            int randomaccess = edgeFX * edgeFX >> 1; // need half of max value
            ColorBgra bgraPixel = default(ColorBgra), prePixel = default(ColorBgra), postPixel = default(ColorBgra);
            int l = Bgra.Length;
            // calculate edge values first in cheap scan
            for (int x = -edgeFX * 2; x < l; x++)
            {

                factor = x;
                if (factor < 0) factor = 0;
                bgraPixel.Bgra = Bgra[factor];

                factor = x + edgeFX;
                if (factor < 0) factor = 0;
                if (factor > l - 1) factor = l - 1;
                prePixel.Bgra = Bgra[factor];

                factor = x - edgeFX;
                if (factor < 0) factor = 0;
                postPixel.Bgra = Bgra[factor];

                if (x >= 0)
                {
                    // Only alpha is averaged; blue, green and red come unchanged from the pixel at
                    // x.
                    Bgra2[x] = ColorBgra.BgraToUInt32(bgraPixel.B, bgraPixel.G, bgraPixel.R, (randomaccess) / (int)(radsum));
                    sum += (postPixel.A - 2 * bgraPixel.A);
                }
                else if (x + edgeFX >= 0)
                {
                    sum -= 2 * bgraPixel.A;
                }
                // At the largest setting, R 200 with S 127, edgeFX is 401 and randomaccess stays
                // near 255 * 401² ≈ 41 million, well within int range.
                randomaccess += (sum += prePixel.A);

            }
        }
        #endregion

    }
}
