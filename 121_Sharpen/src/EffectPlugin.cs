/*
 * Sharpens an image by comparing each pixel's mean brightness with the brightness of a blurred
 * copy, then scaling the pixel's channels so that difference grows. Render builds or reuses the
 * blurred copy in tempSurface under cacheLock, so overlapping calls share one surface. It then
 * weights each pixel's difference by threshold, dark/bright, highlight and shadow factors taken
 * from EffectPluginConfigToken. AmplifiedColor applies the resulting gain and clamps the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace Sharpen_ {
    public class EffectPlugin : Effect {
        public static string StaticName {
            get {
                return "Sharpen+";
            }
        }

        public static Bitmap StaticImage {
            get {
                // Each read creates a new Bitmap from the EffectPluginIcon.png resource, looked up
                // under EffectPlugin's namespace.
                return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png");
            }
        }

        public static string StaticSubMenuName {
            get {
                return SubmenuNames.Photo;
            }
        }
        UnaryPixelOps.Identity Nop = new UnaryPixelOps.Identity();
        /// <summary>
        /// Blurred copy of the whole source, reused across Render calls while the radius equals
        /// Xrad; this instance disposes it when the radius changes and in OnDispose.
        /// </summary>
        Surface tempSurface;
        int Xrad;
        /// <summary>
        /// Guards tempSurface and Xrad so that checking, rebuilding and storing the blurred copy
        /// happen as one step.
        /// </summary>
        readonly object cacheLock = new object();

        public EffectPlugin() : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable) {
        }

        public override EffectConfigDialog CreateConfigDialog() {
            return new EffectPluginConfigDialog();
        }

        protected override void OnDispose(bool disposing) {
            if(disposing) {
                if(tempSurface != null) {
                    tempSurface.Dispose();
                }
            }

            base.OnDispose(disposing);
        }

        unsafe public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length) {
            EffectPluginConfigToken token = (EffectPluginConfigToken)parameters;
            Surface dst = dstArgs.Surface;
            Surface src = srcArgs.Surface;

            int Radius = token.Radius;

            Surface blur;
            // The blur is built into a local and stored only after Blur returns, so if Blur
            // throws, tempSurface stays null and the next call retries; Xrad changes in the same
            // step, so the pair always matches.
            lock(cacheLock) {
                if(Xrad != Radius) {
                    if(tempSurface != null) {
                        tempSurface.Dispose();
                        tempSurface = null;
                    }
                }
                if(tempSurface == null) {
                    Surface built = new Surface(srcArgs.Size);
                    Fastblur BlurToken = new Fastblur();
                    BlurToken.Blur(Radius, built, src);
                    Xrad = Radius;
                    tempSurface = built;
                }
                blur = tempSurface;
            }
            int redval = token.Redvalue;
            int greenval = token.Greenvalue;
            int blueval = token.Bluevalue;
            // The three percentages are used only through their mean oldM, a single overall gain:
            // 100,100,100 gives 1.0 and 100,50,0 gives 0.5.
            float redf = redval / 100.0f;
            float greenf = greenval / 100.0f;
            float bluef = blueval / 100.0f;

            var Amount1 = token.Amount;
            var Threshold1 = token.Threshold;
            var Dark1 = token.Dark;
            var Bright1 = token.Bright;
            var Highlights1 = token.Highlights;
            int High_T = token.High_T;
            var Shadows1 = token.Shadows;
            int Shadows_T = token.Shadows_T;
            var Plusflag = token.checkBox1;
            // Threshold is the width of a soft ramp above T, which is the token's Threshold
            // divided by 10 (5 gives 0.5 levels).
            float Threshold = 1;
            float Amount = Amount1 / 100.0f;
            float T = Threshold1 / 10.0f;
            float D = Dark1 / 100.0f;
            float Bri = Bright1 / 100.0f;
            float A = Highlights1 / 100.0f;
            float C = Shadows1 / 100.0f;

            if(!Plusflag) {
                Nop.Apply(dst, src, rois, startIndex, length);
                return;
            }
            for(int ri = startIndex; ri < startIndex + length; ri++) {
                Rectangle rect = rois[ri];
                for(int y = rect.Top; y < rect.Bottom; y++) {
                    // The source, blur and destination pointers move in step, which relies on the
                    // blur having the source's size.
                    ColorBgra* srcPtr = src.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* srcPtr1 = blur.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);

                    for(int x = rect.Left; x < rect.Right; x++) {
                        ColorBgra tempColor = *srcPtr1;
                        float tempR = tempColor.R;
                        float tempG = tempColor.G;
                        float tempB = tempColor.B;
                        float tempBlur = (tempR + tempG + tempB) / 3.0f;
                        ColorBgra srcColor = *srcPtr;
                        float R = srcColor.R;
                        float G = srcColor.G;
                        float B = srcColor.B;
                        byte a = srcColor.A;

                        float oldM = (redf + greenf + bluef) / 3.0f;

                        float newM = (R + G + B) / 3.0f;
                        // M is the pixel's detail: it is positive where the pixel is brighter than
                        // its blurred surroundings.
                        float M = newM - tempBlur;

                        // A zero T also zeroes the ramp width for the rest of this call; T never
                        // changes inside the loop.
                        if(T == 0)
                            Threshold = 0;

                        float normUTMP1 = Math.Abs(M) - Threshold - T;
                        float normUThreshold = 0;
                        if(normUTMP1 > 0)
                            normUThreshold = 1;

                        // Inside the ramp, the weight rises from 0 at |M| = T. For example, T =
                        // 0.5 and |M| = 1.0 give 0.5/0.999 ≈ 0.5. With both T and the ramp width
                        // at 0, the divisor is -0.001, so this term is never positive, and any
                        // nonzero |M| gets full weight from normUThreshold.
                        float normTTMP1 = (Math.Abs(M) - T) / (Threshold - 0.001f);
                        float normTThreshold = 0;
                        if(normTTMP1 > 0)
                            normTThreshold = normTTMP1;

                        float normT = normUThreshold + normTThreshold * (1 - normUThreshold);

                        // Bright scales positive detail and Dark scales negative detail; M = 0
                        // gets 0.
                        float diffMPlus = 0;
                        if(M > 0)
                            diffMPlus = Bri;
                        float diffMMinus = 0;
                        if(M < 0)
                            diffMMinus = D;
                        float diffM = diffMPlus + diffMMinus;

                        //***color amplification above highlights

                        float Atmp = 255 - High_T;
                        // Highlight factor, with Atmp = 255 - High_T: blurred brightness below
                        // Atmp - 50 gets 1, above Atmp gets A, and in between it falls linearly
                        // from 1 to A. Brightness exactly at Atmp matches no branch and gets 0.
                        float Highlightstmp = tempBlur - Atmp;
                        float Highlightstmp1 = tempBlur + 50 - Atmp;

                        float alphaPlus = 0;
                        if(Highlightstmp > 0)
                            alphaPlus = A;

                        float alphaMinus1 = 0;
                        if(Highlightstmp1 < 0)
                            alphaMinus1 = 1;

                        float alphaMinus2 = 0;
                        if(Highlightstmp < 0)
                            alphaMinus2 = 1;

                        float workingalphaMinus1 = 1 - alphaMinus1;
                        float workingalphaMinus2 = 1 - Highlightstmp1 / 50 * (1 - A);
                        // For example, High_T 30 and Highlights 50 (A = 0.5) at blurred brightness
                        // 200 give 1 - 25/50 × 0.5 = 0.75.
                        float alphaMinus3 = workingalphaMinus2 * workingalphaMinus1 * alphaMinus2;
                        float alphaMinus = alphaMinus1 + alphaPlus + alphaMinus3;

                        //***color amplification  below shadows

                        float Highlightstmp2 = Shadows_T - tempBlur;
                        // The shadow factor mirrors this: below Shadows_T gets C, above Shadows_T
                        // + 50 gets 1, it rises from C to 1 in between, and exactly Shadows_T gets
                        // 0.
                        float Highlightstmp3 = Shadows_T + 50 - tempBlur;


                        float cPlus = 0;
                        if(Highlightstmp2 > 0)
                            cPlus = C;

                        float cMinus1 = 0;
                        if(Highlightstmp3 < 0)
                            cMinus1 = 1;

                        float cMinus2 = 0;
                        if(Highlightstmp2 < 0)
                            cMinus2 = 1;

                        float workingcMinus1 = 1 - cMinus1;
                        float workingcMinus2 = 1 - Highlightstmp3 / 50 * (1 - C);
                        float cMinus3 = workingcMinus2 * workingcMinus1 * cMinus2;
                        float cMinus = cMinus1 + cPlus + cMinus3;

                        // With the defaults every factor is 1, so newM 100 against a blur of 90
                        // gives M = 10 and AmountN = 10.
                        float AmountN = M * normT * Amount * diffM * alphaMinus * cMinus * oldM;
                        float W1 = newM;
                        // Prevents a zero divisor for black pixels, whose zero channels stay zero
                        // whatever the gain.
                        if(W1 == 0)
                            W1 = 0.001f;
                        // This gain moves the mean from newM to newM + AmountN; in the example it
                        // is 110/100 = 1.1.
                        float tempcoef = (newM + AmountN) / W1;

                        AmplifiedColor(R, G, B, tempcoef, out R, out G, out B);

                        dstPtr->Bgra = ColorBgra.FromBgra((byte)Math.Round(B), (byte)Math.Round(G), (byte)Math.Round(R), a).Bgra;

                        ++srcPtr;
                        ++srcPtr1;
                        ++dstPtr;
                    }
                }
            }
        }

        /// <summary>
        /// Scales all channels by one gain. If a gain above 1 would push the brightest channel past
        /// 255, that channel is capped and the excess is spread over the others toward white,
        /// keeping the channel sum equal to the plain scaled sum.
        /// </summary>
        private static void AmplifiedColor(float r, float g, float b, float Amount, out float r1, out float g1, out float b1) {
            r1 = r * Amount;
            g1 = g * Amount;
            b1 = b * Amount;

            if(Amount > 1.0) {
                float max = Math.Max(r, Math.Max(g, b));
                float min = Math.Min(r, Math.Min(g, b));
                float GrayLimit = 255.0f / max;

                // For example, 200,100,50 at gain 1.5 sums to 525. The limit 1.275 gives
                // 255,127.5,63.75, so k = 78.75/318.75 ≈ 0.247, and 255,159,111 again sums to 525.
                // The max > min test skips pure grays, where 765 - normal_grey would be 0.
                if(Amount > GrayLimit && (max > min)) {
                    float r2 = r * GrayLimit;
                    float g2 = g * GrayLimit;
                    float b2 = b * GrayLimit;
                    float normal_grey = r2 + g2 + b2;
                    float sat_grey = r1 + g1 + b1 - r2 - g2 - b2;
                    float k = sat_grey / (765.0f - normal_grey);
                    r1 = r2 + (255.0f - r2) * k;
                    g1 = g2 + (255.0f - g2) * k;
                    b1 = b2 + (255.0f - b2) * k;
                }
            }

            // This catches negative gains and sums above 765.
            if(r1 < 0)
                r1 = 0;
            if(g1 < 0)
                g1 = 0;
            if(b1 < 0)
                b1 = 0;
            if(r1 > 255)
                r1 = 255;
            if(g1 > 255)
                g1 = 255;
            if(b1 > 255)
                b1 = 255;
        }
    }
}
