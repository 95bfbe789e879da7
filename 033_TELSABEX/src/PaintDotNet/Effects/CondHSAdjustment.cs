/*
 * Adjusts hue, saturation and lightness only for pixels whose hue and saturation fall inside
 * ranges held in a CondHSConfigToken, and copies all other pixels unchanged. Render converts each
 * source pixel to HSV with ObnozoRGBtoHSV and tests it with IsInWrapRange and the saturation
 * bounds. A matching pixel then goes through the hue action, a saturation pass through the
 * HueSaturationLightness pixel op, and the lightness action, in that order, and each stage reads
 * what the previous stage wrote to the destination pixel. The HSV helpers use hue in degrees and S
 * and V in 0..1, with a sentinel hue for gray and black.
 */
using TELSABEX;

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace PaintDotNet.Effects
{
    [EffectCategory(EffectCategory.Adjustment)]
    internal class CondHSAdjustment
        : Effect
    {
        /// <summary>
        /// The Configurable flag marks the effect as taking its settings from the dialog built by
        /// CreateConfigDialog.
        /// </summary>
        public CondHSAdjustment()
            : base(
                "Conditional Hue/Saturation",
                MelreRa.Properties.Resources.wheel,
                EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            // The dialog is seeded with the host's current primary and secondary colors.
            return new CondHSConfigDialog(EnvironmentParameters.PrimaryColor, EnvironmentParameters.SecondaryColor);
        }

        const double HSV_UNDEFINED = -999.0; // hue is undefined when saturation is zero

        public override unsafe void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            CondHSConfigToken token = (CondHSConfigToken)parameters;
            Surface dst = dstArgs.Surface;
            Surface src = srcArgs.Surface;

            // The size is reduced by one so the last column or row reaches the full 360-degree
            // span in the gradient hue modes; for a 101-pixel-tall image, y = 100 gives
            // 100/100*360-180 = +180.
            double src_w_double = src.Width - 1;
            double src_h_double = src.Height - 1;

            // With no action configured, the selected rectangles are copied straight from source
            // to destination and no HSV work is done.
            if (!token.HaveAction())
            {
                for (int i = startIndex; i < startIndex + length; ++i)
                {
                    Rectangle roi = rois[i];
                    for (int y = roi.Top; y < roi.Bottom; ++y)
                    {
                        // dstPtr walks the row in step with x, so it must advance exactly once per
                        // pixel at the end of the inner loop.
                        ColorBgra* dstPtr = dst.GetPointAddress(roi.Left, y);
                        for (int x = roi.Left; x < roi.Right; ++x)
                        {
                            *dstPtr = src.GetPoint(x, y);
                            ++dstPtr;
                        }
                    }
                }

                return;
            }

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle roi = rois[i];
                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    ColorBgra* dstPtr = dst.GetPointAddress(roi.Left, y);
                    for (int x = roi.Left; x < roi.Right; ++x)
                    {
                        ColorBgra srcPixel = src.GetPoint(x, y);

                        double H = 0.0;
                        double S = 0.0;
                        double V = 0.0;
                        byte A = srcPixel.A;

                        // Gray and black pixels come back with H set to HSV_UNDEFINED, which lies
                        // below 0 and so normally fails the hue range test below.
                        ObnozoRGBtoHSV(srcPixel.R, srcPixel.G, srcPixel.B, ref H, ref S, ref V);

                        // Both hue bounds and both saturation bounds are inclusive; the hue test
                        // wraps through 360 when the lower bound is not less than the upper one.
                        if (IsInWrapRange(H, token.LHueRange, token.UHueRange, 0, 360) == true &&
                            S >= token.LSatRange && S <= token.USatRange)
                        {
                            if (token.HueAction == CondHSConfigToken.HueTypes.Increment)
                            {
                                // A pixel with no defined hue cannot be rotated, so it passes
                                // through this stage unchanged; the same guard appears in every
                                // hue mode.
                                if (H == HSV_UNDEFINED || S == 0.0)
                                {
                                    *dstPtr = srcPixel;
                                }
                                else
                                {
                                    H += token.HueParam;
                                    // AngleConstrain folds the sum back into 0..360; for example,
                                    // H = 350 with HueParam 30 gives 380, which becomes 20.
                                    H = AngleConstrain(H);
                                    if (H >= 360)
                                    {
                                        H = AngleConstrain(H);
                                    }
                                    *dstPtr = ObnozoHSVtoRGB(H, S, V, A);
                                }

                            }
                            else if (token.HueAction == CondHSConfigToken.HueTypes.Absolute)
                            {
                                if (H == HSV_UNDEFINED || S == 0.0)
                                {
                                    *dstPtr = srcPixel;
                                }
                                else
                                {
                                    // Absolute mode replaces the hue outright but keeps the
                                    // pixel's own S and V.
                                    H = token.HueParam;
                                    H = AngleConstrain(H);
                                    if (H >= 360)
                                    {
                                        H = AngleConstrain(H);
                                    }
                                    *dstPtr = ObnozoHSVtoRGB(H, S, V, A);
                                }
                            }
                            else if (token.HueAction == CondHSConfigToken.HueTypes.IncrementY)
                            {
                                if (H == HSV_UNDEFINED || S == 0.0)
                                {
                                    *dstPtr = srcPixel;
                                }
                                else
                                {
                                    // Adds a vertical hue gradient on top of HueParam: the offset
                                    // runs from -180 at the top row to +180 at the bottom and
                                    // passes 0 at mid-height.
                                    H += token.HueParam + ((((double)y) / src_h_double) * 360.0 - 180.0);
                                    H = AngleConstrain(H);
                                    *dstPtr = ObnozoHSVtoRGB(H, S, V, A);
                                }
                            }
                            else if (token.HueAction == CondHSConfigToken.HueTypes.IncrementX)
                            {
                                if (H == HSV_UNDEFINED || S == 0.0)
                                {
                                    *dstPtr = srcPixel;
                                }
                                else
                                {
                                    // Works like the vertical mode, but the -180..+180 offset runs
                                    // left to right across the source width.
                                    H += token.HueParam + ((((double)x) / src_w_double) * 360.0 - 180.0);
                                    H = AngleConstrain(H);
                                    *dstPtr = ObnozoHSVtoRGB(H, S, V, A);
                                }
                            }

                            // A value of 100 means saturation is left unchanged, so the pixel op
                            // is skipped.
                            if (token.SatParam != 100)
                            {
                                int SatVal = 0;
                                if (token.SatParam > 100)
                                {
                                    // Values above 100 are stretched threefold before they reach
                                    // HueSaturationLightness; 150 becomes (150-100)*3+100 = 250,
                                    // while 50 stays 50.
                                    SatVal = ((token.SatParam - 100) * 3) + 100;
                                }
                                else
                                    SatVal = (int)token.SatParam;

                                // A new pixel op is built for every matching pixel, with hue and
                                // lightness offsets of zero so that only saturation changes.
                                UnaryPixelOp SatAdjustment = new UnaryPixelOps.HueSaturationLightness(0, SatVal, 0);

                                // In DontAdjust mode no hue branch has written *dstPtr for this
                                // pixel, so the source pixel is the input; otherwise the
                                // hue-shifted result is used.
                                if (token.HueAction == CondHSConfigToken.HueTypes.DontAdjust)
                                {
                                    *dstPtr = SatAdjustment.Apply(srcPixel);
                                }
                                else
                                {
                                    *dstPtr = SatAdjustment.Apply(*dstPtr);
                                }

                            }

                            if (token.LAction == CondHSConfigToken.LightTypes.Increment)
                            {
                                // When neither the hue stage nor the saturation stage ran, *dstPtr
                                // has not been written for this pixel yet, so the source is copied
                                // in first to give the lightness step a valid input.
                                if (token.HueAction == CondHSConfigToken.HueTypes.DontAdjust && token.SatParam == 100)
                                {
                                    *dstPtr = srcPixel;
                                }
                                int R = (*dstPtr).R;
                                int G = (*dstPtr).G;
                                int B = (*dstPtr).B;
                                byte AA = (*dstPtr).A;
                                // LParam is scaled to a channel offset and truncated, so 0.5 gives
                                // 127 added to R, G and B alike; each sum is clamped to 0..255,
                                // and the alpha of the current destination pixel is kept.
                                int LightVal = (int)(token.LParam * 255.0);
                                R += LightVal;
                                G += LightVal;
                                B += LightVal;
                                if (R < 0)
                                {
                                    R = 0;
                                }
                                if (R > 255)
                                {
                                    R = 255;
                                }
                                if (G < 0)
                                {
                                    G = 0;
                                }
                                if (G > 255)
                                {
                                    G = 255;
                                }
                                if (B < 0)
                                {
                                    B = 0;
                                }
                                if (B > 255)
                                {
                                    B = 255;
                                }
                                *dstPtr = ColorBgra.FromBgra((byte)B, (byte)G, (byte)R, AA);
                            }
                            else if (token.LAction == CondHSConfigToken.LightTypes.Absolute)
                            {
                                // Absolute lightness rebuilds the pixel from the current H,
                                // including any hue change, and the S read from the source, with V
                                // set to LParam. The output of the saturation pixel op therefore
                                // does not carry into this result, and alpha comes from the
                                // source.
                                V = token.LParam;
                                *dstPtr = ObnozoHSVtoRGB(H, S, V, A);
                            }
                        }
                        else
                        {
                            *dstPtr = srcPixel;
                        }
                        ++dstPtr;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps an angle in degrees by subtracting whole turns from large values and adding a
        /// single 360 to negatives, so inputs from -360 upward land in [0, 360); 725 gives 5 and
        /// -90 gives 270.
        /// </summary>
        public static double AngleConstrain(double MyAngle)
        {
            if (MyAngle >= 360)
            {
                MyAngle -= (Math.Floor(MyAngle / 360) * 360);
            }

            if (MyAngle < 0)
            {
                MyAngle += 360;
            }

            return MyAngle;
        }
        /// <summary>
        /// Returns true when R, G and B are equal; alpha is not considered.
        /// </summary>
        public bool IsGrayscale(ColorBgra clr)
        {
            if (clr.R == clr.G && clr.R == clr.B)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Performs an inclusive range test on a circular scale from RangeMin to RangeMax. When
        /// minimum &lt; maximum the range is a plain interval; otherwise it wraps, so minimum 330
        /// and maximum 30 accept 350 and 10 but reject 180. Equal bounds take the wrap branch and
        /// accept every value from RangeMin to RangeMax.
        /// </summary>
        public bool IsInWrapRange(double val, double minimum, double maximum, double RangeMin, double RangeMax)
        {
            if (minimum < maximum)
            {
                if (val >= minimum && val <= maximum)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if ((val >= minimum && val <= RangeMax) || (val >= RangeMin && val <= maximum))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// This is the inverse of ObnozoRGBtoHSV: H is in degrees, S and V are 0..1. Channels are
        /// truncated, not rounded, when scaled to 0..255.
        /// </summary>
        public static ColorBgra ObnozoHSVtoRGB(double H, double S, double V, byte A)
        {
            // The channels start at V, so a hue below 0, which matches none of the six sectors,
            // yields a gray pixel of brightness V.
            double varR = V;
            double varG = V;
            double varB = V;

            // achromatic (gray) case
            if (S == 0.0 || H == HSV_UNDEFINED)
            {
                // Scaling truncates, so V = 0.5 gives 127.
                byte result = (byte)(V * 255.0);
                return ColorBgra.FromBgra(result, result, result, A);
            }

            if (H >= 360.0)
            {
                H = AngleConstrain(H);
            }

            double L = V;
            double var_1 = L * (1.0 - S);
            // f is the fractional part of H/60: var_2 is the channel falling across the 60-degree
            // sector, var_3 the channel rising across it, and var_1 the floor V*(1-S).
            double var_2 = L * (1.0 - (S * (H / 60.0 - (int)(H / 60.0))));
            double var_3 = L * (1.0 - (S * (1.0 - (H / 60.0 - (int)(H / 60.0)))));

            // The sector index floor(H/60) decides which channel sits at V; H = 90, S = 1, V = 1
            // is sector 1 with f = 0.5, giving R = 0.5, G = 1 and B = 0, stored as 127, 255 and 0.
            if (Math.Floor(H / 60.0) == 0.0)
            {
                varR = L;
                varG = var_3;
                varB = var_1;
            }
            else if (Math.Floor(H / 60.0) == 1.0)
            {
                varR = var_2;
                varG = L;
                varB = var_1;
            }
            else if (Math.Floor(H / 60.0) == 2.0)
            {
                varR = var_1;
                varG = L;
                varB = var_3;
            }
            else if (Math.Floor(H / 60.0) == 3.0)
            {
                varR = var_1;
                varG = var_2;
                varB = L;
            }
            else if (Math.Floor(H / 60.0) == 4.0)
            {
                varR = var_3;
                varG = var_1;
                varB = L;
            }
            else if (Math.Floor(H / 60.0) == 5.0)
            {
                varR = L;
                varG = var_1;
                varB = var_2;
            }

            int R = (int)(varR * 255.0);
            int G = (int)(varG * 255.0);
            int B = (int)(varB * 255.0);

            return ColorBgra.FromBgra((byte)B, (byte)G, (byte)R, A);
        }

        // H is 0 to 360 or undefined, S and V 0.0 to 1.0
        public static void ObnozoRGBtoHSV(int R, int G, int B, ref double outH, ref double outS, ref double outV)
        {
            double var_R = (R / 255.0);
            double var_G = (G / 255.0);
            double var_B = (B / 255.0);
            double var_Min = ObnozoMin3(var_R, var_G, var_B);
            double var_Max = ObnozoMax3(var_R, var_G, var_B);
            double del_Max = var_Max - var_Min;
            double V = var_Max;
            outV = V;

            // For black, S is set to 0 and H to the sentinel; V is already 0.
            if (var_Max == 0.0)
            {
                outH = HSV_UNDEFINED;
                outS = 0;
                return; // leave function with undefined, because we have black
            }

            // Gray pixels get S = 0 here because del_Max is 0, then leave just below with an
            // undefined hue.
            double S = del_Max / var_Max;
            outS = S;

            if (var_Max == var_Min)
            {
                outH = HSV_UNDEFINED;
                return; // leave function with undefined, because we have greyscale entirely
            }

            double H;

            // The hue is measured from whichever channel is largest, at bases 0, 120 and 240
            // degrees; R = 255, G = 128, B = 0 gives (0.502 - 0) / 1 * 60, about 30.1.
            if (var_R == var_Max)
            {
                H = (var_G - var_B) / del_Max * 60.0;
            }
            else if (var_G == var_Max)
            {
                H = (2.0 + (var_B - var_R) / del_Max) * 60.0;
            }
            else
            {
                H = (4.0 + (var_R - var_G) / del_Max) * 60.0;
            }

            // Only the red-max case can go negative, when B > G; R = 255, G = 0, B = 128 gives
            // about -30.1, which is stored as 329.9.
            if (H < 0.0) { H = H + 360.0; }

            outH = H;
        }

        /// <summary>
        /// Returns the largest of three values; on a tie it returns the later argument, which has
        /// the same value.
        /// </summary>
        public static double ObnozoMax3(double x, double y, double z)
        {
            if (x > y)
            {
                if (x > z)
                {
                    return x;
                }
                else
                { // x <= z
                    return z;
                }
            }
            else // x <= y
            {
                if (y > z)
                {
                    return y;
                }
                else // y <= z
                {
                    return z;
                }
            }
        }
        /// <summary>
        /// Returns the smallest of three values; on a tie it returns the later argument, which has
        /// the same value.
        /// </summary>
        public static double ObnozoMin3(double x, double y, double z)
        {
            if (x < y)
            {
                if (x < z)
                {
                    return x;
                }
                else
                { // x >= z
                    return z;
                }
            }
            else // x >= y
            {
                if (y < z)
                {
                    return y;
                }
                else // y >= z
                {
                    return z;
                }
            }
        }
    }
}
