/*
 * A Paint.NET Photo-menu effect that adjusts each pixel through color balance, a brightness, black
 * level, tone and contrast curve, and saturation. OnCreatePropertyCollection defines the eleven
 * settings and OnCreateConfigUI labels them. OnSetRenderInfo copies them into fields, and it must
 * run before OnRender because Render reads only those fields. Render rebuilds a 2561-entry
 * brightness table for every rectangle. It then maps each pixel's scaled channel mean through that
 * table, rescales the channels with AmplifiedColor, and applies either a luma blend or
 * HSVSaturate.
 */
using System;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Drawing;

namespace BasicPhotoAdjustmentsEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "BasicPhotoAdjustments")]
    public class BasicPhotoAdjustmentsEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Basic Adjustments";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Builds a new Bitmap from the embedded resource "logo31.png" in this assembly on
                // every call.
                return new Bitmap(typeof(BasicPhotoAdjustmentsEffectPlugin), "logo31.png");
            }
        }

        /// <summary>
        /// These values are the keys for the properties, the UI settings and the token reads, so
        /// the three places must stay in step. Their meanings come from the display names set in
        /// OnCreateConfigUI.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10,
            Amount11
        }



        /// <summary>
        /// Every field below is overwritten in OnSetRenderInfo before rendering, so these initial
        /// values only matter before the first call.
        /// </summary>
        ColorBgra Amount1 = ColorBgra.FromBgr(0, 0, 0);
        bool Amount2;
        bool Amount3;
        bool Amount4;
        int Amount5;
        int Amount6;
        int Amount7;
        int Amount8;
        int Amount9 = 100;
        bool Amount10;
        bool Amount11;
        /// <summary>
        /// Copies the source pixels to the destination unchanged; Render uses it for the "Review"
        /// mode.
        /// </summary>
        UnaryPixelOps.Identity Nop = new UnaryPixelOps.Identity();

        public BasicPhotoAdjustmentsEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Photo, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // The default color comes from the primary color with alpha forced to 255. It is
            // stored as a 24-bit RGB integer, so the range stops at 0xffffff.
            props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, (0xffffff)));
            props.Add(new BooleanProperty(PropertyNames.Amount2, false));
            props.Add(new BooleanProperty(PropertyNames.Amount3, false));
            props.Add(new BooleanProperty(PropertyNames.Amount4, false));
            props.Add(new Int32Property(PropertyNames.Amount5, 0, -127, +127));
            props.Add(new Int32Property(PropertyNames.Amount6, 0, -127, +127));
            props.Add(new Int32Property(PropertyNames.Amount7, 0, -90, +90));
            props.Add(new Int32Property(PropertyNames.Amount8, 0, -90, +90));
            // Saturation runs from 0 to 200 in percent, and 100 means unchanged.
            props.Add(new Int32Property(PropertyNames.Amount9, 100, 0, 200));
            props.Add(new BooleanProperty(PropertyNames.Amount10, false));
            props.Add(new BooleanProperty(PropertyNames.Amount11, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Color Balance");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.ColorWheel);
            // An empty display name with a description makes the checkbox show only its
            // description text.
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "Enable");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Color as Gray Target");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Preserve Highlights");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Brightness");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Black Level");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Tone (Dark / Bright)");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Contrast");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Saturation");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.Description, "HSV Saturation");
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.Description, "Review");
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // FromOpaqueInt32 restores the color with alpha 255, which matches how the default was
            // stored.
            Amount1 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value);
            Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount10).Value;
            Amount11 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount11).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Each rectangle in the given slice is rendered on its own, and each one rebuilds its own
        /// lookup table.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Amount11 = "Review" 
            bool review = Amount11;
            if (review) // no changes, out = in
            {
                Nop.Apply(dst, src, rect);
                return;
            }

            // Amount1 = Color Balance
            // Amount2 = Enable
            // Amount3 = Color as Gray Target
            // Amount4 = Preserve Highlights

            ColorBgra cb = Amount1;
            bool boolean_adjust = Amount2;
            bool boolean_adjust2 = Amount3;
            bool boolean_adjust3 = Amount4;

            // Amount5 = Brightness; Amount6 = Black Level; 
            // Amount7 = Tone (Dark / Bright); Amount8 = Contrast; Amount9 = Saturation 

            double brightness = Amount5;
            double blackLevel = Amount6;
            double tone = Amount7;
            double contrast = Amount8;

            double saturation = Amount9;
            
            if (saturation > 100)
            {
                // Values above 100 are stretched threefold, so 0 to 100 becomes 0 to 1 and 100 to
                // 200 becomes 1 to 4. For example, 150 gives (50 * 3 + 100) / 100 = 2.5.
                saturation = (saturation - 100) * 3 + 100;
            }

            saturation = saturation / 100;

            // The HSV amount runs from -1 up to 0 below 100, and from 0 up to 3 above it. For
            // example, 150 gives 0.5 * 3 = 1.5, and 0 gives -1, which means fully gray.
            double hsvAmount = Amount9 / 100.0 - 1; // amount for HSV saturation
            if (hsvAmount > 0)
            {
                hsvAmount = hsvAmount * 3;
            }

            bool hsvSaturation = Amount10;

            byte bc_R_byte = cb.R;
            byte bc_G_byte = cb.G;
            byte bc_B_byte = cb.B;

            // Add 0.001 for Division by Zero fix (color balance to very dark corner)

            double bc_R = (double)bc_R_byte + 0.001;
            double bc_G = (double)bc_G_byte + 0.001;
            double bc_B = (double)bc_B_byte + 0.001;

            double bc_Avg = (bc_R + bc_G + bc_B) / 3;

            // Each factor is a channel divided by the mean of the chosen color, so the three
            // factors average 1. Pure red gives factors of about 3, 0 and 0.
            double bc_Rfactor = bc_R / bc_Avg;
            double bc_Gfactor = bc_G / bc_Avg;
            double bc_Bfactor = bc_B / bc_Avg;

            // The table is indexed by the channel mean times ten: a channel sum of 0 to 765
            // divided by 0.3 gives 0 to 2550. Brightness and black level are scaled by ten to the
            // same units.
            int[] brightnessMap = new int[256 * 10 + 1];

            for (int i = 0; i < 256 * 10 + 1; i++)
            {
                // normal color shift from 0 to 2550
                double brightnessAdj = i;

                double bl = brightness * 10;
                double cont = blackLevel * 10;

                // y1 is the input level pushed down to black by a positive black level. x1 is the
                // input level pushed up to the top by a positive brightness. x2 is the output
                // ceiling, which negative brightness or negative black level lowers.
                double y1 = 0;
                if (cont > 0)
                {
                    y1 = cont;
                }

                double x1 = 2550;
                if (bl > 0)
                {
                    x1 = 2550 - bl;
                }

                double x2 = 2550;
                if (bl < 0)
                {
                    x2 = 2550 + bl;
                }
                if (cont < 0)
                {
                    x2 = x2 + cont;
                }

                double half = x2 * 0.5;

                double addX = 0;
                if (cont < 0)
                {
                    // A negative black level lifts the floor instead. The curve is built in 0 to
                    // x2 and then shifted up by addX, so the output spans addX up to x2 + addX.
                    addX = -cont;
                }

                // This maps y1..x1 linearly onto 0..x2 and clamps the result. For example,
                // brightness 50 gives x1 = 2050, so i = 1025 maps to 1025 * 2550 / 2050 = 1275.
                double newX = ((brightnessAdj - y1) * x2) / (x1 - y1);
                if (newX > x2)
                {
                    newX = x2;
                }
                if (newX < 0)
                {
                    newX = 0;
                }

                brightnessAdj = newX;

                // gamma nonlinear force
                double gamma1 = 1 - (tone / 100);
                if (tone < 0)
                {
                    gamma1 = 1 / (1 - (-tone / 100));
                }
                if (tone != 0)
                {
                    brightnessAdj = x2 * Math.Pow(brightnessAdj / x2, gamma1);
                }

                // Contrast bends each half of 0..x2 around its midpoint. Positive contrast gives a
                // gamma above 1, which pushes values away from the middle: 50 gives 2. Negative
                // contrast gives a gamma below 1, which pulls values toward the middle: -50 gives
                // 0.5.
                double gamma2 = 1 / (1 - (contrast / 100));
                if (contrast < 0)
                {
                    gamma2 = 1 - (-contrast / 100);
                }
                if (contrast != 0)
                {
                    if (brightnessAdj < half)
                    {
                        brightnessAdj = half * Math.Pow(brightnessAdj / half, gamma2);
                    }
                    else
                    {
                        brightnessAdj = x2 - half * Math.Pow((x2 - brightnessAdj) / half, gamma2);
                    }
                }

                brightnessAdj = brightnessAdj + addX;

                // The value is truncated to int, so each table entry is a whole number in tenths
                // of a channel level.
                brightnessMap[i] = (int)brightnessAdj;
            }

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    ColorBgra c = src[x, y];

                    // Source color
                    double r = c.R + 0.01;
                    // Adding 0.01 to each channel keeps the sum above zero, so a black pixel gives
                    // a mean of 0.1 rather than 0 when the table ratio is divided.
                    double g = c.G + 0.01;
                    double b = c.B + 0.01;

                    byte ca = c.A;

                    // These keep the unbalanced channels for the highlight blend, and they are
                    // reused later for rounding.
                    double r1 = r;
                    double g1 = g;
                    double b1 = b;

                    if (boolean_adjust) // Enable
                    {
                        double avg3 = (r + g + b) / 3;

                        // Multiplying tints the pixel toward the chosen color. Dividing instead
                        // makes the chosen color neutral: a pixel equal to it becomes its own mean
                        // gray, because r / (r / avg) = avg.
                        if (!boolean_adjust2) // Color as Gray Target
                        {
                            r = r * bc_Rfactor;
                            g = g * bc_Gfactor;
                            b = b * bc_Bfactor;
                        }
                        else
                        {
                            r = r / bc_Rfactor;
                            g = g / bc_Gfactor;
                            b = b / bc_Bfactor;
                        }

                        if (boolean_adjust3 && avg3 > 155) // Preserve Highlights
                        {
                            // The factor goes from 0 at a mean of 155 to about 1 at a mean of 255.
                            // For example, a mean of 205 gives 0.5, which moves halfway back to
                            // the unbalanced color.
                            double grayFactor = (avg3 - 155) * 0.01;
                            r = Utility.Lerp(r, r1, grayFactor);
                            g = Utility.Lerp(g, g1, grayFactor);
                            b = Utility.Lerp(b, b1, grayFactor);
                        }

                        if (r < 0) { r = 0; };
                        if (g < 0) { g = 0; };
                        if (b < 0) { b = 0; };
                        if (r > 255) { r = 255; };
                        if (g > 255) { g = 255; };
                        if (b > 255) { b = 255; };

                    }

                    // Brightness / Black Level & Tone / Contrast
                    if (brightness != 0 || blackLevel != 0 || tone != 0 || contrast != 0)
                    {
                        double avg = (b + g + r) / 0.3; // 765

                        if (avg < 0) { avg = 0; };
                        if (avg > 2550) { avg = 2550; };

                        // The ratio of the curve output to the input mean scales every channel by
                        // the same amount, which keeps the hue. For example, gray 100 gives index
                        // 1000, and the divider is then table[1000] / 1000.1.
                        double divider = brightnessMap[(int)avg] / avg;

                        AmplifiedColor(r, g, b, divider, out r, out g, out b);
                    }

                    // Saturation

                    if (saturation != 1) // unchanged  
                    {
                        // The HSV path uses hsvAmount. The other path blends each channel with the
                        // weighted luma by the stretched factor, so 0 gives gray and 4 pushes the
                        // channels far from the luma.
                        if (hsvSaturation) // HSV Saturation
                        {

                            HSVSaturate(r, g, b, hsvAmount, out r, out g, out b);

                        }
                        else
                        {
                            // Luminosity as weighted sum of the rgb color intensities.
                            double l = (0.114 * b) + (0.587 * g) + (0.299 * r);

                            // replace r, g, and b with these values
                            r = l + ((r - l) * saturation);
                            // The blended values can leave 0..255; they are clamped only when they
                            // are stored below.
                            g = l + ((g - l) * saturation);
                            b = l + ((b - l) * saturation);
                        }
                    }

                    // Set and Assign
                    r1 = Math.Round(r, 0);
                    // Rounding comes before clamping to a byte, and the source alpha is carried
                    // over unchanged.
                    g1 = Math.Round(g, 0);
                    b1 = Math.Round(b, 0);

                    c.R = Utility.ClampToByte(r1);
                    c.G = Utility.ClampToByte(g1);
                    c.B = Utility.ClampToByte(b1);
                    c.A = ca;

                    dst[x, y] = c;
                }
            }
        }

        // AmplifiedColor scales the color by Amount; when the brightest component would pass 255,
        // the remaining brightness is spread over the other components.

        public static void AmplifiedColor(double r, double g, double b, double Amount, out double r1, out double g1, out double b1)
        {
            r1 = r * Amount;
            g1 = g * Amount;
            b1 = b * Amount;

            // Only a factor above 1 can push a channel past 255, so darkening needs no
            // redistribution.
            if (Amount > 1)
            {
                // Biggest and smallest original color component
                double vMax = Math.Max(r, Math.Max(g, b));
                double vMin = Math.Min(r, Math.Min(g, b));

                // Maximum allowed Factor value for biggest original color component to reach 255
                double maxAllowedFactor = (double)255 / (double)vMax;

                // maxAllowedFactor is the factor that brings the largest channel exactly to 255.
                if (Amount > maxAllowedFactor)
                {
                    // A gray pixel has no other channel to receive the excess; its values are left
                    // over 255 here and are clamped later by ClampToByte.
                    if (vMax > vMin)
                    {
                        // r2 g2 and b2 are at or lower 255
                        double r2 = r * maxAllowedFactor;
                        double g2 = g * maxAllowedFactor;
                        double b2 = b * maxAllowedFactor;

                        // input is the channel sum at the capped factor, and output is the
                        // brightness beyond that sum which the cap would otherwise lose.
                        double input = r2 + g2 + b2; 
                        double output = r1 + g1 + b1 - r2 - g2 - b2;

                        // ratio is the share of the remaining headroom up to white (765 - input)
                        // that the excess fills. For example, (200, 100, 0) at factor 2 caps to
                        // (255, 127.5, 0) with 217.5 left over, which gives a ratio of about 0.569
                        // and a result of (255, 200, 145). The sum of 600 is kept.
                        double ratio = (double)output / (double)(765 - input);

                        r1 = r2 + (255 - r2) * ratio;
                        g1 = g2 + (255 - g2) * ratio;
                        b1 = b2 + (255 - b2) * ratio;

                        // A ratio above 1, meaning more excess than headroom, would overshoot 255,
                        // so each channel is capped.
                        if (r1 > 255) { r1 = 255; };
                        if (g1 > 255) { g1 = 255; };
                        if (b1 > 255) { b1 = 255; };
                    }
                }
            }
        }

        /// <summary>
        /// The channels are rebuilt by rank. The largest keeps its value, while the smallest and
        /// the second largest get new values from a scaled HSV-style saturation.
        /// </summary>
        public static void HSVSaturate(double r, double g, double b, double Amount, out double r1, out double g1, out double b1)
        {
            r1 = r;
            g1 = g;
            b1 = b;

            double max = Math.Max(Math.Max(r, g), b);
            double min = Math.Min(Math.Min(r, g), b);
            // This chooses the second-brightest channel. When r or g is the largest, a later test
            // replaces the initial max(r, g).
            double principal = Math.Max(r, g);
            
            // second brightest component

            if (r == max)
            {
                principal = Math.Max(g, b);
            }
            if (g == max)
            {
                principal = Math.Max(r, b);
            }

            double maxChroma = max - min;

            double satvol = 0;
            if (max > 0)
            {
                satvol = maxChroma / max;
            }

            // Saturation is scaled by (1 + Amount), so -1 gives 0 (gray) and 3 gives four times
            // the saturation.
            satvol = satvol + (satvol * Amount);

            if (min == 0 && Amount > 0)
            {
                satvol = 1;
            }

            if (satvol > 1)  
            {
                satvol = 1;
                // When the result would exceed 1, Amount is reduced to the value that brings the
                // smallest channel exactly to 0. The second channel below is then scaled by the
                // same reduced amount.
                Amount = (max/(max - min)) - 1;
            }

            double minChromaMax = max - (max * satvol);

            // Principal component

            maxChroma = max - principal;

            satvol = 0;
            if (max > 0)
            {
                satvol = maxChroma / max;
            }

            satvol = satvol + (satvol * Amount);

            if (principal == 0 && Amount > 0)
            {
                satvol = 1;
            }

            // For example, (200, 100, 50) with Amount 0.5 hits the cap. Amount becomes 1/3, the
            // smallest channel becomes 0, and 100 becomes 200 - 200 * 0.5 * 4/3 ≈ 66.7, which
            // gives (200, 66.7, 0).
            double minChromaPurple = max - (max * satvol);

            r1 = max; // reproduce brightest
            if (r == principal) { r1 = minChromaPurple; }
            // The test for the smallest channel comes last, so a channel that ties as both second
            // largest and smallest gets the smallest channel's value.
            if (r == min) { r1 = minChromaMax; }

            g1 = max; // reproduce brightest
            if (g == principal) { g1 = minChromaPurple; }
            if (g == min) { g1 = minChromaMax; }

            b1 = max; // reproduce brightest
            if (b == principal) { b1 = minChromaPurple; }
            if (b == min) { b1 = minChromaMax; }

        }
    }
}
