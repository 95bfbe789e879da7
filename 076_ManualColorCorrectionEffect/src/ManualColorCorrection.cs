/*
 * Implements a Paint.NET adjustment effect that remaps each pixel's red, green and blue through
 * per-channel tone curves built from a "from" color and a "to" color. OnCreatePropertyCollection
 * and OnCreateConfigUI define the settings, OnSetRenderInfo copies the chosen values into the
 * Amount fields, and OnRender passes each region to Render, which reads those fields. Render picks
 * the two colors, blends and shifts them in HSV space, builds a 256-entry lookup table per channel
 * with curve, and writes the looked-up pixels to the destination. OnSetRenderInfo must fill the
 * shared Amount fields before any rendering.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using PaintDotNet.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace ManualColorCorrectionEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Jordan Sample";
            }
        }

        public string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    [EffectCategory(EffectCategory.Adjustment)]
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Manual Color Correction")]
    public class ManualColorCorrectionEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Manual Color Correction";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each field matches the property of the same name and is overwritten in OnSetRenderInfo,
        /// so these initial values apply only before the first call. Amount2 and Amount3 hold
        /// colors, and Amount4 to Amount8 are percentages from 0 to 100.
        /// </summary>
        private bool Amount1 = true;
        private ColorBgra Amount2 = ColorBgra.FromBgr(128, 128, 128);
        private ColorBgra Amount3 = ColorBgra.FromBgr(128, 128, 128);
        private int Amount4 = 0;
        private int Amount5 = 0;
        private int Amount6 = 0;
        private int Amount7 = 0;
        private int Amount8 = 0;
        private bool Amount9 = false;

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
            Amount9
        }

        /// <summary>
        /// The Configurable flag makes the host show the settings dialog before applying the
        /// effect.
        /// </summary>
        public ManualColorCorrectionEffectPlugin() : base(StaticName, StaticIcon, null, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new BooleanProperty(PropertyNames.Amount1, true));
            // The color is stored as an opaque RGB integer limited to 0..0xffffff and defaults to
            // the current primary color with alpha forced to 255. The next property does the same
            // with the secondary color.
            props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.PrimaryColor.B, base.EnvironmentParameters.PrimaryColor.G, base.EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount3, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount4, 0, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount5, 0, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount7, 0, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount8, 0, 0, 100));
            props.Add(new BooleanProperty(PropertyNames.Amount9, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo info = CreateDefaultConfigUI(props);

            info.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, string.Empty);
            info.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.Description, "Foreground To Background");
            info.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "From");
            // The color wheel edits the packed integer as a color.
            info.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.ColorWheel);
            info.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "To");
            info.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.ColorWheel);
            info.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Keep Hue");
            info.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Keep Saturation");
            info.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Keep Value");
            info.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Fix Value Discontinuity");
            info.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Fix Saturation Discontinuity");
            info.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
            info.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "Review");

            return info;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            this.Amount1 = (bool)((BooleanProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
            // Turns the packed RGB integer back into an opaque ColorBgra for Render.
            this.Amount2 = ColorBgra.FromOpaqueInt32((int)((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value);
            this.Amount3 = ColorBgra.FromOpaqueInt32((int)((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value);
            this.Amount4 = (int)((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
            this.Amount5 = (int)((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value;
            this.Amount6 = (int)((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value;
            this.Amount7 = (int)((Int32Property)newToken.GetProperty(PropertyNames.Amount7)).Value;
            this.Amount8 = (int)((Int32Property)newToken.GetProperty(PropertyNames.Amount8)).Value;
            this.Amount9 = (bool)((BooleanProperty)newToken.GetProperty(PropertyNames.Amount9)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;

            // Only the slice rois[startIndex] through rois[startIndex + length - 1] is drawn.
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
            }
        }

        // our curve function
        private double curve(double Old, double New, double X)
        {
            // conceptual start, end, multiplier values
            double CurveStart = -1;
            double CurveEnd = 256;
            double CurveMul = CurveStart - New + 2 * New * ((Old - New) / 255);
            double CurveMul2 = CurveEnd + (CurveEnd - New) - 4 * (CurveEnd - New) * ((New - Old) / 255);

            // actual start, end, multiplier values
            double S;
            double E;
            double M;
            double M2;
            double M3;

            // Below Old the segment runs from CurveStart up to New; at or above Old it runs from
            // New toward CurveEnd. S is the position within the segment, 0 at its start, so
            // curve(128, 128, 128) returns exactly 128 and X = 0 gives -1.
            if (X < Old)
            {
                S = X / Old;
                M = CurveMul;
                E = CurveStart;
                M2 = New;
                // Adding 0.0001 keeps the divisor nonzero when Old is 255.
                M3 = New + Old * (CurveEnd - New) / (255 - Old + 0.0001);
            }
            else
            {
                S = (X - Old) / (CurveEnd - Old); 
                // Adding 0.0001 keeps the divisor nonzero when Old is 0, the only case in which X
                // can never fall below Old.
                M = New - (CurveEnd - Old) * (New - CurveStart) / (Old + 0.0001); ;
                E = New;
                M2 = CurveEnd;
                M3 = CurveMul2;
            }

            // return the curve as a cubic spline
            return (double)E + 0.5 * S * (M2 - M + S * (2 * M - 5 * E + 4 * M2 - M3 + S * (3.0 * (E - M2) + M3 - M)));
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra colBgra0;
            ColorBgra colBgra255;
            // When Amount1 is set, the palette colors are read at render time and Amount2 and
            // Amount3 are ignored.
            if (Amount1)
            {
                colBgra0 = ColorBgra.FromColor(base.EnvironmentParameters.PrimaryColor.ToColor());
                colBgra255 = ColorBgra.FromColor(base.EnvironmentParameters.SecondaryColor.ToColor());
            }
            else
            {
                colBgra0 = Amount2;
                colBgra255 = Amount3;
            }
            
            HsvColor hsvCol0 = HsvColor.FromColor(colBgra0.ToColor());
            HsvColor hsvCol255 = HsvColor.FromColor(colBgra255.ToColor());

            int Hue0;
            int Hue255;
            // Blending the long way round is avoided. With a from hue of 350, a to hue of 10 and
            // Amount4 at 50, the hues swap to 10 and 350, Hue0 becomes 370, and the result is 370
            // - 20 * 50 / 100 = 360, which wraps to 0. At Amount4 0 it stays at 10.
            if (Math.Abs(hsvCol0.Hue - hsvCol255.Hue) > 180)
            {
                Hue0 = hsvCol255.Hue;
                Hue255 = hsvCol0.Hue;
                if (Hue255 < Hue0)
                    Hue255 += 360;
                else
                    Hue0 += 360;

                // The result may exceed 359 here, so it is wrapped back into 0..359 before the
                // HSV to RGB conversion.
                hsvCol255.Hue = (Hue0 + (Hue255 - Hue0) * Amount4 / 100) % 360;
            }
            else
            {
                hsvCol255.Hue = hsvCol255.Hue + (hsvCol0.Hue - hsvCol255.Hue) * Amount4 / 100;
            }

            // Integer math truncates toward zero. With a to saturation of 20, a from saturation of
            // 80 and Amount5 at 50, the result is 20 + 60 * 50 / 100 = 50. Amount6 blends Value
            // the same way.
            hsvCol255.Saturation = hsvCol255.Saturation + (hsvCol0.Saturation - hsvCol255.Saturation) * Amount5 / 100;
            hsvCol255.Value = hsvCol255.Value + (hsvCol0.Value - hsvCol255.Value) * Amount6 / 100;

            if (Amount7 > 0)
            {
                // Both values are lowered by up to 25 when the pair counts as bright, then checked
                // again and raised by up to 25 when the pair counts as dark. With both values at
                // 40 and Amount7 at 100, the first test fails, and the second matches 40 < 50 and
                // 40 < 65, so both become 65.
                if ((hsvCol255.Value > 65 && hsvCol0.Value > 65) || (hsvCol255.Value > 50 && hsvCol0.Value > 35) || (hsvCol0.Value > 50 && hsvCol255.Value > 35))
                {
                    hsvCol255.Value = hsvCol255.Value - 25 * Amount7 / 100;
                    hsvCol0.Value = hsvCol0.Value - 25 * Amount7 / 100;
                }

                if ((hsvCol255.Value < 35 && hsvCol0.Value < 35) || (hsvCol255.Value < 50 && hsvCol0.Value < 65) || (hsvCol0.Value < 50 && hsvCol255.Value < 65))
                {
                    hsvCol255.Value = hsvCol255.Value + 25 * Amount7 / 100;
                    hsvCol0.Value = hsvCol0.Value + 25 * Amount7 / 100;
                }
            }

            // Applies the same two-step bright and dark shift to Saturation, scaled by Amount8.
            if (Amount8 > 0)
            {
                if ((hsvCol255.Saturation > 65 && hsvCol0.Saturation > 65) || (hsvCol255.Saturation > 50 && hsvCol0.Saturation > 35) || (hsvCol0.Saturation > 50 && hsvCol255.Saturation > 35))
                {
                    hsvCol255.Saturation = hsvCol255.Saturation - 25 * Amount8 / 100;
                    hsvCol0.Saturation = hsvCol0.Saturation - 25 * Amount8 / 100;
                }

                if ((hsvCol255.Saturation < 35 && hsvCol0.Saturation < 35) || (hsvCol255.Saturation < 50 && hsvCol0.Saturation < 65) || (hsvCol0.Saturation < 50 && hsvCol255.Saturation < 65))
                {
                    hsvCol255.Saturation = hsvCol255.Saturation + 25 * Amount8 / 100;
                    hsvCol0.Saturation = hsvCol0.Saturation + 25 * Amount8 / 100;
                }
            }

            colBgra255 = ColorBgra.FromColor(hsvCol255.ToColor());
            colBgra0 = ColorBgra.FromColor(hsvCol0.ToColor());
            // The table is indexed by input level and then channel, with 0 for red, 1 for green
            // and 2 for blue. Each entry maps that level through a curve that takes the from
            // color's channel to the to color's channel.
            byte[,] FgBgCurve = new byte[256, 3];

            for (int i = 0; i < 256; i++)
            {
                // The cast to int truncates, and ClampToByte keeps negative values such as the -1
                // at level 0, and values above 255, inside the byte range.
                FgBgCurve[i, 0] = Int32Util.ClampToByte((int)curve(colBgra0.R, colBgra255.R, i));
                FgBgCurve[i, 1] = Int32Util.ClampToByte((int)curve(colBgra0.G, colBgra255.G, i));
                FgBgCurve[i, 2] = Int32Util.ClampToByte((int)curve(colBgra0.B, colBgra255.B, i));
                
                // Raising any entry that falls below its predecessor keeps each channel's table
                // non-decreasing, so a brighter input never maps to a darker output.
                if (i > 0)
                {
                    if (FgBgCurve[i, 0] < FgBgCurve[i - 1, 0])
                        FgBgCurve[i, 0] = FgBgCurve[i - 1, 0];
                    if (FgBgCurve[i, 1] < FgBgCurve[i - 1, 1])
                        FgBgCurve[i, 1] = FgBgCurve[i - 1, 1];
                    if (FgBgCurve[i, 2] < FgBgCurve[i - 1, 2])
                        FgBgCurve[i, 2] = FgBgCurve[i - 1, 2];
                }
            }
            
            ColorBgra col;

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    col = src[x, y];
                    // When Amount9 is set, pixels are copied unchanged. Alpha is always taken from
                    // the source, because only R, G and B are replaced.
                    if (!Amount9)
                    {
                        col.R = FgBgCurve[col.R, 0];
                        col.G = FgBgCurve[col.G, 1];
                        col.B = FgBgCurve[col.B, 2];
                    }
                    
                    dst[x, y] = col;
                }
            }
        }
    }
}
