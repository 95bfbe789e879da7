/*
 * Registers a Paint.NET distortion effect that moves each pixel along sine and cosine waves and
 * fills it with a bilinear sample of the source image. OnCreatePropertyCollection declares three
 * numeric settings, and OnCreateConfigUI labels them in French or English. OnSetRenderInfo copies
 * the settings into the vR, vX and vY fields, which OnRender reads, so OnSetRenderInfo must run
 * before any render call. The language choice rests on the static CICC field, which is set when
 * the class is initialized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Globalization;

namespace WavesEffect
{
    public sealed class WavesFx : PropertyBasedEffect
    {
        /// <summary>
        /// Holds the English name of the UI culture. Both language branches compare it exactly to
        /// French, so a name that carries a region, such as French (France), gets the English text.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        //** PDN's method to display name of Effect
        public static string StaticName
        {
            get
            {
                if (CICC == "French")
                    return "Vagues et Remous";
                else
                    return "Waves";
            }
            
        }

        //** PDN's method to display icon of Effect
        public static Bitmap StaticImage
        {
            get
            {
                return Waves.Resource.Waves;
            }
        }

        //** PDN's method to display a submenu name for the Effect
        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Distort;
            }
        }

        /// <summary>
        /// The Configurable flag makes Paint.NET show the settings dialog built by OnCreateConfigUI
        /// before rendering.
        /// </summary>
        public WavesFx()

            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// These keys tie each property to its dialog control and to the value read back in
        /// OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            aRadius = 0,
            aXCoef = 1,
            aYCoef = 2
        }

        /// <summary>
        /// Effect on-screen limits and initial values
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();
            {
                double MinValue;
                double MaxValue;
                double InitialValue;
                MinValue = 0.1;
                MaxValue = 50000;
                InitialValue = 600;
                props.Add(new DoubleProperty(PropertyNames.aRadius, InitialValue, MinValue, MaxValue));
            }
            {
                double MinValue;
                double MaxValue;
                double InitialValue;
                // The 0.1 floor on the X and Y settings keeps B2 and C2 in OnRender above zero,
                // since both are used as divisors there.
                MinValue = 0.1;
                MaxValue = 50000;
                InitialValue = 400;
                props.Add(new DoubleProperty(PropertyNames.aXCoef, InitialValue, MinValue, MaxValue));
            }
            {
                double MinValue;
                double MaxValue;
                double InitialValue;
                MinValue = 0.1;
                MaxValue = 50000;
                InitialValue = 400;
                props.Add(new DoubleProperty(PropertyNames.aYCoef, InitialValue, MinValue, MaxValue));
            }

            return new PropertyCollection(props);

        }

        /// <summary>
        /// Effect Names
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // The default controls are built from the property collection first. The calls below
            // only replace their labels and add up/down spinners.
            ControlInfo configUI = CreateDefaultConfigUI(props);
            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.aRadius, ControlInfoPropertyNames.DisplayName, "Rayon");
                configUI.SetPropertyControlValue(PropertyNames.aXCoef, ControlInfoPropertyNames.DisplayName, "Effet en X");
                configUI.SetPropertyControlValue(PropertyNames.aYCoef, ControlInfoPropertyNames.DisplayName, "Effet en Y");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.aRadius, ControlInfoPropertyNames.DisplayName, "Radius");
                configUI.SetPropertyControlValue(PropertyNames.aXCoef, ControlInfoPropertyNames.DisplayName, "X Effect");
                configUI.SetPropertyControlValue(PropertyNames.aYCoef, ControlInfoPropertyNames.DisplayName, "Y Effect");
            }
            configUI.SetPropertyControlValue(PropertyNames.aRadius, ControlInfoPropertyNames.ShowUpDown, true);
            configUI.SetPropertyControlValue(PropertyNames.aXCoef, ControlInfoPropertyNames.ShowUpDown, true);
            configUI.SetPropertyControlValue(PropertyNames.aYCoef, ControlInfoPropertyNames.ShowUpDown, true);
            return configUI;
        }

        /// <summary>
        /// These render settings are shared: OnSetRenderInfo writes them and OnRender reads them.
        /// </summary>
        double vR;
        double vX;
        double vY;

        /// <summary>
        /// Called whenever the user changes the value of any option on the config dialog
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The values are copied into fields because OnRender receives no token and can only
            // read them from here.
            vR = newToken.GetProperty<DoubleProperty>(PropertyNames.aRadius).Value;
            vX = newToken.GetProperty<DoubleProperty>(PropertyNames.aXCoef).Value;
            vY = newToken.GetProperty<DoubleProperty>(PropertyNames.aYCoef).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Perform the effect on the source surface given the output rendering rectangles.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            double A2;
            double B2;
            double C2;
            // Dividing by 100 turns the defaults 600, 400 and 400 into A2 = 6, B2 = 4 and C2 = 4.
            A2 = vR / 100;
            B2 = vX / 100;
            C2 = vY / 100;


            // Each call handles only rois[startIndex] through rois[startIndex + length - 1]. It
            // writes dst pixels inside those rectangles and may read src anywhere.
            for (int Index = startIndex; Index < startIndex + length; Index++)
            {
                Rectangle roi = rois[Index];
                Surface dst = DstArgs.Surface;
                Surface src = SrcArgs.Surface;

                for (int y = roi.Top; y < roi.Bottom; y++)
                {
                    for (int x = roi.Left; x < roi.Right; x++)
                    {
                        // Only the sine term is scaled by A2, so the cosine term shifts the sample
                        // by at most one pixel. With the defaults, the sine argument is (x +
                        // y/4)/40, giving up to 6 pixels of sway with a period of about 251 pixels
                        // along x. At (0,0), sin is 0 and cos is 1, so the pixel is sampled from
                        // (-1,-1), and the wrapped sampler handles that out-of-range point.
                        dst[x, y] = src.GetBilinearSampleWrapped(x + (float)(A2 * Math.Sin((x + y / C2) / (C2 * 10)) - System.Math.Cos((y - x / B2) / (B2 * 10)))
                                                               , y - (float)(A2 * Math.Sin((x + y / C2) / (C2 * 10)) + System.Math.Cos((y - x / B2) / (B2 * 10))));
                    }
                }
            }
        }
    }
}
