/*
 * Renders an extrusion along a chosen angle. For each destination pixel it samples the source at
 * offsets 0 to Depth-1 along that direction, then keeps the first fully opaque sample, or else the
 * earliest sample with the highest alpha. OnSetRenderInfo copies the dialog values into fields
 * before OnRender runs. Render stores the selection bounds in shared fields that GetTransPixel
 * reads for its bounds test, so GetTransPixel depends on Render having set them first. High
 * quality mode blends four neighbouring source pixels bilinearly instead of taking the nearest
 * one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace AddDepthEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "example_author";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexes element 0 of the attribute array, so the assembly must declare an
                // AssemblyCopyrightAttribute or this getter throws.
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

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Add Depth")]
    public class AddDepthEffectPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Add Depth";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // The Bitmap(Type, string) constructor loads a manifest resource scoped to this
                // type's namespace, so the icon must be embedded under that name.
                return new Bitmap(typeof(AddDepthEffectPlugin), "Add Depth icon.png");
            }
        }

        /// <summary>
        /// These are the keys shared by the property collection, the config UI and the render
        /// token. Amount1 is the depth, Amount2 is the angle in degrees and Amount3 is the high
        /// quality flag.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3
        }

        private bool Amount3;
        private int Amount1 = 10;
        private double Amount2 = 45.0;
        /// <summary>
        /// Holds the selection bounding box, written on each Render call and read by GetTransPixel.
        /// maxX and maxY are exclusive (Right and Bottom).
        /// </summary>
        private int maxX, maxY, minX, minY;

        public AddDepthEffectPlugin()
            : base(AddDepthEffectPlugin.StaticName, AddDepthEffectPlugin.StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Depth also sets the number of samples per pixel and the size of the alpha buffer in
            // Render. With depth 1 only offset 0, the pixel itself, is sampled.
            props.Add(new Int32Property(AddDepthEffectPlugin.PropertyNames.Amount1, 10, 1, 100));
            props.Add(new DoubleProperty(AddDepthEffectPlugin.PropertyNames.Amount2, 45.0, -180.0, 180.0));
            props.Add(new BooleanProperty(AddDepthEffectPlugin.PropertyNames.Amount3, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(AddDepthEffectPlugin.PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Depth");
            configUI.SetPropertyControlValue(AddDepthEffectPlugin.PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Angle");
            configUI.SetPropertyControlType(AddDepthEffectPlugin.PropertyNames.Amount2, PropertyControlType.AngleChooser);
            // The name is blank so the checkbox is labelled only by its Description text.
            configUI.SetPropertyControlValue(AddDepthEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(AddDepthEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.Description, "High Quality Mode");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // OnRender reads only these fields, so the token values must be copied here before
            // rendering starts.
            Amount1 = newToken.GetProperty<Int32Property>(AddDepthEffectPlugin.PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(AddDepthEffectPlugin.PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<BooleanProperty>(AddDepthEffectPlugin.PropertyNames.Amount3).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Set the effect window's title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Add Depth";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch of rectangles leaves nothing to render.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private byte Clamp2Byte(int iValue)
        {
            if (iValue < 0)
                return 0;
            if (iValue > 255)
                return 255;
            return (byte)iValue;
        }

        /// <summary>
        /// The value is clamped first, then rounded to nearest. For example, 254.6 becomes 255 and
        /// -0.2 becomes 0.
        /// </summary>
        private byte Clamp2Byte(double dValue)
        {
            if (dValue < 0)
                return 0;
            if (dValue > 255)
                return 255;
            return (byte)Math.Round(dValue);
        }


        private ColorBgra GetTransPixel(Surface src, int x, int y, int depth, double angle)
        {
            ColorBgra trans = ColorBgra.FromBgra(255, 255, 255, 0); // set alpha to 0 for storage

            // The angle is in radians. With depth 3 and angle 0, dX=-3 and dY=0, so the pixel
            // takes its colour from three pixels to its left. At 90 degrees the sample lies below
            // instead.
            double dX = -(double)depth * Math.Cos(angle);
            double dY = (double)depth * Math.Sin(angle);

            // Samples whose offset lands outside the selection bounds return transparent white.
            // In high quality mode the -1 neighbour reads are held at the left and top edges,
            // where their weight is 0.
            if (x + dX > (maxX - 1) || x + dX < minX || y + dY > (maxY - 1) || y + dY < minY) return trans;

            // Rounds half up to the nearest whole pixel. For example, dX=-2.5 gives iDX=-2 and
            // dX=2.3 gives iDX=2.
            int iDX = (int)Math.Floor(dX + 0.5);
            int iDY = (int)Math.Floor(dY + 0.5);

            ColorBgra retVal = src[x + iDX, y + iDY];
            
            // no interpolation
            if (!Amount3) return retVal;

            ColorBgra p2, p3, p4; // extra source pixels for interpolation 
            double dW, dH; // interpolation weights
            bool bPositive;

            // The sign of the fractional offset picks the neighbour side, and the fraction is
            // never above 0.5 in size, so dW ranges from 0.5 to 1. For dX=2.3 the neighbour is at
            // +1 with dW=0.7. For dX=-2.3 the neighbour is at -1, also with dW=0.7. An exact
            // integer offset takes the else branch with dW=1, which gives the neighbour zero
            // weight.
            if (dX - iDX > 0)
            {
                // Because x+dX is at most maxX-1 and iDX is strictly less than dX, this column
                // stays inside the selection.
                p2 = src[x + iDX + 1, y + iDY];
                dW = 1 - (dX - iDX);
                bPositive = true;
            }
            else
            {
                p2 = src[Math.Max(x + iDX - 1, minX), y + iDY];
                dW = 1 + (dX - iDX);
                bPositive = false;
            }
            // The vertical direction repeats the horizontal logic with dH. p4 is the diagonal
            // neighbour, combining both chosen sides.
            if (dY - iDY > 0)
            {
                p3 = src[x + iDX, y + iDY + 1];
                dH = 1 - (dY - iDY);
                if (bPositive)
                {
                    p4 = src[x + iDX + 1, y + iDY + 1];
                }
                else
                {
                    p4 = src[Math.Max(x + iDX - 1, minX), y + iDY + 1];
                }
            }
            else
            {
                p3 = src[x + iDX, Math.Max(y + iDY - 1, minY)];
                dH = 1 + (dY - iDY);
                if (bPositive)
                {
                    p4 = src[x + iDX + 1, Math.Max(y + iDY - 1, minY)];
                }
                else
                {
                    p4 = src[Math.Max(x + iDX - 1, minX), Math.Max(y + iDY - 1, minY)];
                }
            }

            byte B, G, R, A;

            // The four weights always sum to 1, so each channel is a weighted average. The clamp
            // only absorbs floating-point drift.
            B = Clamp2Byte(dW * dH * retVal.B + (1 - dW) * dH * p2.B + dW * (1 - dH) * p3.B + (1 - dW) * (1 - dH) * p4.B);
            G = Clamp2Byte(dW * dH * retVal.G + (1 - dW) * dH * p2.G + dW * (1 - dH) * p3.G + (1 - dW) * (1 - dH) * p4.G);
            R = Clamp2Byte(dW * dH * retVal.R + (1 - dW) * dH * p2.R + dW * (1 - dH) * p3.R + (1 - dW) * (1 - dH) * p4.R);
            A = Clamp2Byte(dW * dH * retVal.A + (1 - dW) * dH * p2.A + dW * (1 - dH) * p3.A + (1 - dW) * (1 - dH) * p4.A);

            return ColorBgra.FromBgra(B, G, R, A);
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // The selection bounding box is recomputed for every rectangle and overwrites the
            // shared bound fields.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            minX = selection.Left;
            maxX = selection.Right;
            minY = selection.Top;
            maxY = selection.Bottom;

            // Converts degrees to radians, so 45 becomes π/4.
            double dAngle = (System.Math.PI * 2) * (Amount2 / 360);

            ColorBgra cbResult;

            // One alpha slot per depth step, reused for every pixel in this rectangle.
            byte[] bAlpha = new byte[Amount1]; // for transparency test
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    for (int i = 0; i < Amount1; i++) bAlpha[i] = 0;
                    byte bMaxAlpha = 0;
                    // Acts as a transparent fallback; any depth of at least 1 overwrites it in the
                    // loop below.
                    cbResult = ColorBgra.FromBgra(255, 255, 255, 0); // set alpha to 0 for storage

                    // Walks outward from offset 0 and stops at the first fully opaque sample,
                    // which is then kept as the result.
                    for (int i = 0; i < Amount1; i++) // get opaque (or most opaque) pixel and get alpha values
                    {
                        cbResult = GetTransPixel(src, x, y, i, dAngle);
                        bAlpha[i] = cbResult.A;

                        if (bAlpha[i] > bMaxAlpha) bMaxAlpha = bAlpha[i];
                        if (bMaxAlpha == 255) break; // short-circuit
                    }
                    // cbResult holds the last sample taken, so it is sampled again at the earliest
                    // offset reaching the maximum alpha. For alphas [0, 120, 200, 200], offset 2
                    // wins. If every sample is transparent, offset 0 is used.
                    if (bMaxAlpha != 255) // look for opaquest pixel (first = opaquest)
                    {
                        for (int i = 0; i < Amount1; i++)
                        {
                            if (bAlpha[i] == bMaxAlpha)
                            {
                                cbResult = GetTransPixel(src, x, y, i, dAngle);
                                // Setting i to Amount1 ends the search after the first match.
                                i = Amount1; // short-circuit
                            }
                        }
                    }

                    dst[x, y] = cbResult;
                }
            }
        }

    }
}
