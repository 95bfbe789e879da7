/*
 * Defines a Paint.NET effect that blurs each region and then maps it onto eight fixed earth-tone
 * colors chosen by brightness. The host builds the settings and dialog from
 * OnCreatePropertyCollection and OnCreateConfigUI. It then calls OnSetRenderInfo, which copies the
 * blur radius and seven gray thresholds into fields. OnRender passes each rectangle to Render,
 * which blurs source into destination and recolors the blurred pixels in place, keeping their
 * alpha.
 */
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace myEarths1Effect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "myEarths1")]
    public class myEarths1EffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "myEarths1";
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
        /// These fields are what Render reads. Their starting values mirror the property defaults,
        /// and OnSetRenderInfo overwrites all eight before rendering.
        /// </summary>
        private int Amount1 = 5;
        private int Amount2 = 220;
        private int Amount3 = 190;
        private int Amount4 = 160;
        private int Amount5 = 130;
        private int Amount6 = 100;
        private int Amount7 = 70;
        private int Amount8 = 40;

        public myEarths1EffectPlugin()
            : base(StaticName, StaticIcon, "Advanced", EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8
        }

        /// <summary>
        /// The first property is the blur radius, limited to 0–100. The other seven are gray levels
        /// from 0 to 255 whose defaults fall in steps of 30 from 220 to 40, so the bands they mark
        /// touch without overlapping.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.Amount1, 5, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount2, 220, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount3, 190, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount4, 160, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount5, 130, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount6, 100, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount7, 70, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount8, 40, 0, 255));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Starts from the generated dialog and only relabels each slider with a readable name.
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "blur radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Flake white threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Naples yellow threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Yellow ochre threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Raw Sienna threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "English red ochre threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Burnt Umber threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Raw Umber threshold");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Render reads only these fields, so copying the token's values here makes each render
            // use the current dialog settings. The base call is kept so the base class's own
            // handling still runs.
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Handles the slice rois[startIndex] through rois[startIndex + length - 1], one
            // rectangle at a time.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Limits an int to a byte: -5 gives 0, 300 gives 255, and 128 passes through.
        /// </summary>
        private byte Clamp2Byte(int iValue)
        {
            if (iValue < 0) return 0;
            else if (iValue > 255) return 255;
            return (byte)(iValue);
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // A fresh blur effect is set up for each rectangle, with only its radius taken from
            // Amount1. Rendering it over just this rectangle writes the blurred pixels into dst,
            // and the loop below then recolors them in place.
            GaussianBlurEffect gb = new GaussianBlurEffect();
            var properties = gb.CreatePropertyCollection();
            PropertyBasedEffectConfigToken parameters = new PropertyBasedEffectConfigToken(properties);
            parameters.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1);
            gb.SetRenderInfo(parameters, new RenderArgs(dst), new RenderArgs(src));
            gb.Render(new Rectangle[] { rect }, 0, 1);
            int iBlue, iGreen, iRed, iAlpha;
            int iI;
            int iJ;
            for (iI = rect.Top; iI < rect.Bottom; ++iI)
            {
                for (iJ = rect.Left; iJ < rect.Right; ++iJ)
                {
                    // Reads the blurred value left by the blur step, not the original source
                    // pixel.
                    ColorBgra cbPixel = dst[iJ, iI];

                    iRed = cbPixel.R;
                    iGreen = cbPixel.G;
                    iBlue = cbPixel.B;
                    iAlpha = cbPixel.A;

                    // Integer mean of the three channels, truncated: R 200, G 100 and B 51 sum to
                    // 351, giving 117.
                    int Gray = ((iRed + iGreen + iBlue) / 3);
                    // Each band test is independent, and a later match overwrites an earlier one.
                    // With the default thresholds, 117 passes only Gray >= 100 && Gray < 130 and
                    // becomes R 200, G 80, B 25. If the thresholds are not strictly falling, some
                    // bands become empty, and a gray value can match several bands; the last match
                    // wins.
                    if (Gray >= Amount2)
                    {
                        iBlue = 210;
                        iGreen = 250;
                        iRed = 250;
                    }
                    //SO white;
                    if (Gray >= Amount3  && Gray < Amount2)
                    {
                        iBlue = 130;
                        iGreen = 220;
                        iRed = 240;
                    }
                    //Naples yellow
                    if (Gray >= Amount4 && Gray < Amount3 )
                    {
                        iBlue = 40;
                        iGreen = 180;
                        iRed = 240;
                    }
                    //yellow ochre
                    if (Gray >= Amount5 && Gray < Amount4)
                    {
                        iBlue = 30;
                        iGreen = 125;
                        iRed = 190;
                    }
                    //rawed sienna
                    if (Gray >= Amount6 && Gray < Amount5)
                    {
                        iBlue = 25;
                        iGreen = 80;
                        iRed = 200;
                    }
                    // english red ochre dark red value
                    if (Gray >= Amount7 && Gray < Amount6)
                    {
                        iBlue = 10;
                        iGreen = 40;
                        iRed = 130;
                    }
                    // burnt umber
                    if (Gray >= Amount8 && Gray < Amount7)
                    {
                        iBlue = 10;
                        iGreen = 40;
                        iRed = 70;
                    }
                    //raw Umber
                    if (Gray < Amount8)
                    {
                        iBlue = 10;
                        iGreen = 20;
                        iRed = 20;
                    }                  
                    
                    // Alpha is carried over from the blurred pixel, so transparency follows the
                    // blur while only the color is replaced.
                    cbPixel = ColorBgra.FromBgra(Clamp2Byte(iBlue), Clamp2Byte(iGreen), Clamp2Byte(iRed), Clamp2Byte(iAlpha));
                    dst[iJ, iI] = cbPixel;
                }
            }
        }
    }
}
