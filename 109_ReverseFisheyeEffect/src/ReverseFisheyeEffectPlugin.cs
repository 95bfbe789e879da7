/*
 * Registers a configurable Distort effect with a single radio-button choice between two remappings
 * of the selection. OnSetRenderInfo stores the chosen option as a byte before rendering. OnRender
 * passes each region of interest to Render, which works out the selection's centre and half
 * extents and fills each destination pixel with a bilinear source sample taken at a remapped
 * position.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ReverseFisheyeEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ReverseFisheye")]
    public class ReverseFisheyeEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "ReverseFishEye35";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return null;
            }
        }

        public enum PropertyNames
        {
            Amount1
        }

        /// <summary>
        /// Holds the chosen option's enum value: 0 for the option shown as Linear, 1 for Circular.
        /// Render reads it to pick a branch.
        /// </summary>
        private Byte Amount1 = 0;

        public enum Amount1Options
        {
            Amount1Option1,
            Amount1Option2
        }

        public ReverseFisheyeEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Distort, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Reverse Type");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.RadioButton);

            // Amount1Option1 (value 0) is labelled Linear and Amount1Option2 (value 1) is labelled
            // Circular, so the check Amount1 == 1 in Render selects the Circular branch.
            PropertyControlInfo Amount1Control = configUI.FindControlForPropertyName(PropertyNames.Amount1);
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option1, "Linear");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option2, "Circular");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The property value is the boxed enum, so it is unboxed to int before it is narrowed
            // to a byte.
            Amount1 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount1).Value;
           
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "ReverseFishEye35 - v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;

            // Renders only the rectangles rois[startIndex] through rois[startIndex + length - 1].
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // The selection's bounding box, not the whole image, sets the centre and scale of the
            // distortion.
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // The absolute x of the selection centre. The division is integer, so a selection from
            // 10 to 111 gives 50 + 10 = 60.
            double centerX = ((selection.Right - selection.Left) / 2) + selection.Left;
            double centerY = ((selection.Bottom - selection.Top) / 2) + selection.Top;
            // Half width and half height of the selection, used for normalising and scaling.
            double halfWidth = centerX - selection.Left;
            double halfHeight = centerY - selection.Top;

            double dx, dy, xd, yd;
            ColorBgra sample;

            // Circular: only x is remapped and each row keeps its y.
            if (Amount1 == 1)
            {
                for (float y = rect.Top; y < rect.Bottom; y++)
                {
                    for (float x = rect.Left; x < rect.Right; x++)
                    {
                        // Normalised by the half width and half height, so these reach -1..1
                        // across the selection.
                        xd = (x - centerX) / halfWidth;
                        yd = (y - centerY) / halfHeight;
                        // For the selection 0..100 with a centre of 50, a pixel at x = 75 on a row
                        // with yd = 0.6 gives sqrt(1 - 0.36) = 0.8. Then 0.8 * 0.5 * 50 = 20, so
                        // it samples x = 70. Rows farther from the centre sample closer to
                        // centerX, and the centre row (yd = 0) is unchanged.
                        double R_u = Math.Sqrt(1.0 - yd * yd);

                        R_u = R_u * xd * halfWidth;

                        dx = R_u + centerX;
                        dy = y;

                        sample = src.GetBilinearSample((float)dx, (float)dy);
                        // The float loop coordinates are truncated to int to address the
                        // destination pixel.
                        dst[(int)x, (int)y] = sample;
                    }
                }
            }
            else
            {
                for (float y = rect.Top; y < rect.Bottom; y++) //Loop through Pixels
                {
                    for (float x = rect.Left; x < rect.Right; x+=0.5f)
                    {
                        double X = x - centerX;
                        double Y = y - centerY;

                        // R_d is the pixel's distance from the centre, and theta is its angle.
                        double R_d = Math.Sqrt((X * X) + (Y * Y));
                        double theta = Math.Atan2(Y, X);
                        // When X is nonzero, tan(atan2(Y, X)) = Y / X, so k equals Y.
                        double k = X * Math.Tan(theta);
                        // R_u becomes sqrt(halfWidth² + Y²).
                        double R_u = Math.Sqrt(halfWidth * halfWidth + k * k);
                        // With a centre of (50,50) and half extents of 50, the offset (30,40)
                        // gives R_d = 50 and R_u = sqrt(2500 + 1600) ≈ 64.03, so ratio ≈ 0.781. At
                        // the offset (50,0), ratio = 1.
                        double ratio = R_d / R_u;

                        dx = (float)(centerX + Math.Cos(theta) * halfWidth * ratio);
                        // The y axis is scaled by halfHeight and the x axis by halfWidth. In the
                        // (30,40) case this samples about (73.4, 81.2), closer to the centre than
                        // the pixel (80, 90).
                        dy = (float)(centerY + Math.Sin(theta) * halfHeight * ratio);

                        sample = src.GetBilinearSample((float)dx, (float)dy);
                        dst[(int)x, (int)y] = sample;
                    }
                }
            }
        }
    }
}
