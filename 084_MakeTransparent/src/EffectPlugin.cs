/*
 * Removes a chosen background color from each pixel, turning the pixel into a partly transparent
 * color that, composited over that background, gives back roughly the original color. The
 * background color is an integer property that defaults to the primary color and is edited with a
 * color wheel. OnSetRenderInfo copies it into the backgroundColor field before rendering. OnRender
 * then runs TransformColor on every pixel of the given rectangles, reading the source surface and
 * writing the destination.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.IndirectUI;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;

namespace MakeTransparent
{
    public class EffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Make Transparent";
            }
        }


        public static Bitmap StaticIcon
        {
            get
            {
                return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png");
            }
        }


        public static string StaticSubMenuName
        {
            get
            {
                return "Color";
            }
        }

        public EffectPlugin()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            BackgroundColor
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // The default drops the primary color's alpha, so the value fits the 0 to 0xffffff
            // range of a 24-bit RGB color.
            props.Add(new Int32Property(PropertyNames.BackgroundColor, ColorBgra.ToOpaqueInt32(EnvironmentParameters.PrimaryColor), 0, 0xffffff));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlType(PropertyNames.BackgroundColor, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.BackgroundColor, ControlInfoPropertyNames.DisplayName, "Background Color");
            configUI.SetPropertyControlValue(PropertyNames.BackgroundColor, ControlInfoPropertyNames.Description, "Color that will be made 100% transparent");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // FromOpaqueInt32 gives the stored color full alpha, and TransformColor reads this
            // field for every pixel.
            backgroundColor = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.BackgroundColor).Value);
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        private ColorBgra backgroundColor;

        /// <summary>
        /// The source alpha is never read. The new alpha is the largest channel distance from the
        /// background, and each channel is scaled by 255/alpha so that blending back over the
        /// background restores the color.
        /// </summary>
        private ColorBgra TransformColor(ColorBgra color)
        {
            int deltaR = backgroundColor.R - color.R;
            int deltaG = backgroundColor.G - color.G;
            int deltaB = backgroundColor.B - color.B;
            int max = (deltaR > deltaG) ? ((deltaR > deltaB) ? deltaR : deltaB) : ((deltaG > deltaB) ? deltaG : deltaB);
            int min = (deltaR < deltaG) ? ((deltaR < deltaB) ? deltaR : deltaB) : ((deltaG < deltaB) ? deltaG : deltaB);
            // The largest absolute delta is 0..255, so it is a valid alpha. Example: background
            // white and color (255,128,128) give deltas 0,127,127 and range 127, so R stays 255, G
            // and B become 255+255*(-127)/127=0, and alpha is 127.
            int range = Math.Max(Math.Abs(max), Math.Abs(min));

            if (range > 0)
            {
                return ColorBgra.FromBgraClamped(
                    backgroundColor.B + ((255 * (color.B - backgroundColor.B)) / range),
                    backgroundColor.G + ((255 * (color.G - backgroundColor.G)) / range),
                    backgroundColor.R + ((255 * (color.R - backgroundColor.R)) / range),
                    range);
            }
            else
            {
                // A pixel exactly equal to the background becomes fully transparent.
                return ColorBgra.FromBgra(255, 255, 255, 0);
            }
        }


        protected override unsafe void OnRender(Rectangle[] renderRects, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = renderRects[i];
                int ymax = rect.Top + rect.Height;
                for (int y = rect.Top; y < ymax; y++)
                {
                    // Each row gets fresh pointers, which the inner loop then advances one pixel
                    // at a time.
                    ColorBgra* srcRowPointer = SrcArgs.Surface.GetPointAddress(rect.Left, y);
                    ColorBgra* dstRowPointer = DstArgs.Surface.GetPointAddress(rect.Left, y);

                    int xmax = rect.Right;
                    for (int x = rect.Left; x < xmax; x++)
                    {
                        *dstRowPointer = TransformColor(*srcRowPointer);
                        ++dstRowPointer;
                        ++srcRowPointer;
                    }
                }
            }
        }
    }
}
