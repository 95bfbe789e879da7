/*
 * Paint.NET adjustment effect with no settings that recolours each pixel relative to the current
 * primary colour. Paint.NET calls OnRender with batches of rectangles, and Render handles one
 * rectangle at a time. Render turns the primary colour into linear light, derives per-channel
 * multipliers and a blend factor t from it, then maps each pixel in linear light and restores its
 * original luma before converting back to bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;

namespace WhitepointEffect
{
    [EffectCategory(EffectCategory.Adjustment)]
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Whitepoint")]
    public class WhitepointEffectPlugin : PaintDotNet.Effects.PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Whitepoint";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return null;
            }
        }

        public WhitepointEffectPlugin()
            : base(StaticName, StaticIcon, null, EffectFlags.None)
        {
        }

        /// <summary>
        /// An empty list gives the effect no user-adjustable properties.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> list = new List<Property>();
            return new PropertyCollection(list);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) {
                return;
            }
            // Handles rois[startIndex] up to rois[startIndex + length - 1], each one
            // independently.
            for (int i = startIndex; i < startIndex + length; i++) {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private class MathUtil {
            private MathUtil() {}
            
            /// <summary>
            /// t = 0 gives v_min and t = 1 gives v_max.
            /// </summary>
            public static float Lerp(float t, float v_min, float v_max) {
                return (1-t)*v_min + t*v_max;
            }
        }

        private class Gamma {
            float[] toLinear;
            byte[] fromLinear;

            /// <summary>
            /// toLinear raises i/255 to g, and fromLinear inverts it with 1/g over 65536 steps.
            /// With g = 2.2, byte 128 maps to about 0.22.
            /// </summary>
            public Gamma(double g) {
                toLinear = new float[256];
                for (int i = 0; i < 256; i++) {
                    toLinear[i] = (float)Math.Pow(i / (double)255, g);
                }
                
                fromLinear = new byte[65536];
                for (int i = 0; i < 65536; i++) {
                    fromLinear[i] = (byte)(255*Math.Pow(i / (double)65535, 1/g));
                }
            }

            public byte FromLinear(float v) {
                // The cast truncates, and the clamp keeps negative or above-1 inputs at byte 0 or
                // 255 instead of indexing outside the table.
                var u = Math.Max(0, Math.Min((int)(v*65535), 65535));
                return fromLinear[u];
            }

            public float ToLinear(byte v) {
                return toLinear[(int)v];
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            var c = EnvironmentParameters.PrimaryColor;
            // Both tables are rebuilt on every call, so once per rectangle.
            var gamma = new Gamma(2.2);

            float inR, inG, inB;
            inR = gamma.ToLinear(c.R);
            inG = gamma.ToLinear(c.G);
            inB = gamma.ToLinear(c.B);

            // A black primary colour would make every sum below zero, so it is treated as white.
            if (inR <= 0 && inG <= 0 && inB <= 0) {
                inR = 1;
                inG = 1;
                inB = 1;
            }

            float red = (inR + inG) / 2;
            float green = (inG + inB) / 2;
            float blue = (inR + inB) / 2;

            // These shares of the primary colour sum to 1, so mulRc = G + B equals 1 - R. White
            // gives 2/3 for each multiplier.
            float R = inR / (inR + inG + inB);
            float G = inG / (inR + inG + inB);
            float B = inB / (inR + inG + inB);

            float R_2 = green / (green + blue + red);
            float B_2 = blue / (green + blue + red);
            float G_2 = red / (green + blue + red);

            float mulRc = G + B;
            float mulGc = B + R;
            float mulBc = R + G;
            float mulRo = B_2 + G_2;
            float mulGo = G_2 + R_2;
            float mulBo = R_2 + B_2;

            float t;
            // The smallest channel picks the pair compared. Because the pair's average is positive
            // and the max exceeds it by at most that average, t stays within 0 to 1. White gives 1
            // - (1 - 1)/1 = 1, and pure red goes to the last branch with 1 - (1 - 0.5)/0.5 = 0.
            if (inR < inG && inR < inB) {
                t = 1 - (Math.Max(inG, inB) - green) / green;
            } else if (inG < inB) {
                t = 1 - (Math.Max(inR, inB) - blue) / blue;
            } else {
                t = 1 - (Math.Max(inR, inG) - red) / red;
            }

            for (int y = rect.Top; y < rect.Bottom; ++y) {
                for (int x = rect.Left; x < rect.Right; ++x) {
                    ColorBgra pix = src[x, y];
                    float r = gamma.ToLinear(pix.R), g = gamma.ToLinear(pix.G), b = gamma.ToLinear(pix.B);

                    // Rec. 601 luma weights applied to the linear values.
                    float pixE = 0.299f * r + 0.587f * g + 0.114f * b;

                    // Pixels with zero luminance are written as black with their own alpha and skip
                    // the rest, so the division by pixE's ratio below never starts from zero brightness.
                    if (pixE <= 0) { dst[x, y] = ColorBgra.FromBgra(0, 0, 0, pix.A); continue; }

                    float pixRC  = (r + g) * 0.5f;
                    float pixGC  = (g + b) * 0.5f;
                    float pixBC  = (r + b) * 0.5f;

                    r *= mulRc;
                    g *= mulGc;
                    b *= mulBc;

                    // Each pair average is scaled by a multiplier from a different channel's pair.
                    pixRC *= mulBo;
                    pixGC *= mulRo;
                    pixBC *= mulGo;

                    // When t = 1 the channel becomes the blended combination of pair averages, and
                    // when t = 0 it keeps its scaled value.
                    r = MathUtil.Lerp(t, r, pixRC - pixGC + pixBC);
                    g = MathUtil.Lerp(t, g, pixGC - pixBC + pixRC);
                    b = MathUtil.Lerp(t, b, pixBC - pixRC + pixGC);

                    float pixOE  = 0.299f * r + 0.587f * g + 0.114f * b;
                    // Rescales the pixel back to its original luma. For example, pixE 0.4 with
                    // pixOE 0.2 doubles each channel.
                    float scale = pixE / pixOE;
                    r *= scale;
                    g *= scale;
                    b *= scale;

                    // FromBgra takes its channels in blue, green, red order, and the source alpha
                    // is kept.
                    dst[x, y] = ColorBgra.FromBgra(gamma.FromLinear(b), gamma.FromLinear(g), gamma.FromLinear(r), pix.A);
                }
            }
        }
    }
}
