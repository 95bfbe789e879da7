/*
 * Implements a Paint.NET configurable effect that reads each source pixel's red and green channels
 * as tilt angles of a surface normal and shades the pixel against a user-set light.
 * OnCreatePropertyCollection and OnCreateConfigUI define the five settings and their controls.
 * OnSetRenderInfo copies the chosen values into instance fields, and it must run before OnRender
 * because Render reads only those fields. OnRender passes each rectangle of its slice to Render,
 * which writes one gray level to red, green and blue.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Norm_RenderEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Norm_Render")]
    public class Norm_RenderEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Norm Render";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(Norm_RenderEffectPlugin), "Norm Render Icon.png");
            }
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5
        }

        /// <summary>
        /// These defaults match the property defaults in OnCreatePropertyCollection, and
        /// OnSetRenderInfo overwrites them.
        /// </summary>
        double Amount1 = 45;
        double Amount2 = 45;
        int Amount3 = 2;
        int Amount4 = 1;
        double Amount5 = 90;

        public Norm_RenderEffectPlugin():
            base(StaticName, StaticIcon, "Texture", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new DoubleProperty(PropertyNames.Amount1, 45, -180, 180));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 45, -180, 180));
            props.Add(new Int32Property(PropertyNames.Amount3, 2, 0, 5));
            props.Add(new Int32Property(PropertyNames.Amount4, 1, 0, 5));
            props.Add(new DoubleProperty(PropertyNames.Amount5, 90, -180, 180));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Light Direction");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Light Height");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Increase (Exponent)");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Decrease (Exponent)");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Light Spread");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Each typed GetProperty call must match the type declared in
            // OnCreatePropertyCollection: Amount3 and Amount4 are Int32Property and the rest are
            // DoubleProperty.
            Amount1 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Normal Map Render";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); i++)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, System.Drawing.Rectangle rect)
        {
            System.Drawing.Rectangle Selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            ColorBgra Pixel;
            double lpha, lphb, lphc, lphd, lphe, lphh, lphi, lphj, lphk, lphl, lphm, lphn, lpho;
            // Converts the settings from degrees to radians, using 3.1415 for pi. lphq is the
            // light's polar angle measured back from pi, and the spread limit lphr runs from about
            // 6.283 at -180 down to 0 at 180.
            double lphp = (1.5707 + (Amount1 / 180 * 3.1415));
            double lphq = (3.1415 - (Amount2 / 180 * 3.1415));
            double lphr = (3.1415 - (Amount5 / 180 * 3.1415));
            
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    Pixel = src[x, y];
                    // R and G map linearly onto about -1.5707 to 1.5584 radians, and 128 means no
                    // tilt.
                    lpha = (Pixel.R - 128.0) / 128.0 * 1.5707; //X
                    lphb = (Pixel.G - 128.0) / 128.0 * 1.5707; //Y

                    lphh = Math.Cos(lphb);
                    lphi = Math.Sin(lphb);
                    lphj = Math.Cos(lpha);
                    lphk = Math.Sin(lpha);

                    // With R and G both at 128, the normal is (0, 0, -1).
                    lphc = (lphh * lphk); //X
                    lphd = (lphi * lphj); //Y
                    lphe = (0 - lphh * lphj); //Z


                    // The light vector depends only on the settings, so it is the same for every
                    // pixel.
                    double Pst1 = Math.Cos(lphp) * Math.Sin(lphq);
                    double Pst2 = Math.Sin(lphp) * Math.Sin(lphq);
                    double Pst3 = Math.Cos(lphq);
                    

                    // Worked example with defaults: for a flat pixel, Amount2 = 45 gives cos(lphq)
                    // of about -0.707, so the dot product is about 0.707 and lphl is about 0.785.
                    lphl = Math.Acos(lphc * Pst1 + lphd * Pst2 + lphe * Pst3); //Angle from normal

                    // Clamping keeps the ratio lphl / lphr at most 1, so pixels beyond the spread
                    // come out black unless Amount4 is 0.
                    if (lphl > lphr) lphl = lphr; //Don't want to deal with ^ / 0.

                    // At Amount5 = 180, lphr is 0, and the ratio is forced to 1 instead of
                    // dividing by zero.
                    double lphs = lphr > 0 ? lphl / lphr : 1;
                    // Brightness is (1 - s^Amount3)^Amount4 × 255, which stays within 0..255
                    // because s lies in 0..1. Continuing the example, s is about 0.5, 0.5^2 =
                    // 0.25, and 0.75 × 255 = 191.25, stored as 191. With Amount3 at 0, every pixel
                    // is 0^Amount4, which is black, or white when Amount4 is also 0, since
                    // Math.Pow(0, 0) is 1.
                    lphm = Math.Pow((1 - Math.Pow(lphs, Amount3)), Amount4) * 255;
                    lphn = Math.Pow((1 - Math.Pow(lphs, Amount3)), Amount4) * 255;
                    lpho = Math.Pow((1 - Math.Pow(lphs, Amount3)), Amount4) * 255;

                    // All three channels get the same value, which gives gray, and alpha keeps the
                    // value read from src.
                    Pixel.R = (byte)lphm;
                    Pixel.G = (byte)lphn;
                    Pixel.B = (byte)lpho;

                    dst[x, y] = Pixel;
                }
            }

        }
    }
}
