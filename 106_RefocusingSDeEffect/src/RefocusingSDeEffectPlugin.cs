/*
 * Sharpens an image by repeatedly pushing each pixel's red, green and blue values away from the
 * weighted mean of its similar-coloured neighbours, as a Paint.NET configurable effect. The host
 * builds the single integer setting from the property collection, OnSetRenderInfo copies it into a
 * field, and OnRender passes each region of interest to Render. Render copies the whole source
 * into float buffers, builds a disc-shaped kernel from the setting, runs four passes over the
 * region and clamps the results back into bytes. A separate class supplies the plugin's metadata,
 * mostly from assembly attributes.
 */
#region Using directives
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
#endregion

[assembly: AssemblyTitle("RefocusingSDe")]

namespace RefocusingSDeEffect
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
                // Reads the first AssemblyCopyrightAttribute declared on the assembly that
                // contains this class.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }
        public string DisplayName
        {
            get
            {
                // The display name comes from the assembly's first AssemblyProductAttribute.
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
        public Version Version
        {
            get
            {
                // The version reported is the assembly's own version.
                return this.GetType().Assembly.GetName().Version;
            }
        }
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.plugin-maker.example");
            }
        }
    }

    /// <summary>
    /// Ties the effect to the metadata class above.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "RefocusingSDe")]
    public class RefocusingSDeEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Refocusing Simple Deconvolution";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from a resource embedded in the assembly, looked up relative to
                // this type's namespace.
                return new Bitmap(typeof(RefocusingSDeEffectPlugin), "Refocusing_blue.png");
            }
        }
        public enum PropertyNames
        {
            Amount1
        }

        /// <summary>
        /// Kernel diameter in pixels, read by Render; the default matches the property default and
        /// is replaced in OnSetRenderInfo before any rendering.
        /// </summary>
        int Amount1 = 4;

        /// <summary>
        /// Configurable makes the host open the settings dialog, and the effect is listed in the
        /// Photo submenu.
        /// </summary>
        public RefocusingSDeEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Photo, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // The diameter may be 2 to 10 pixels and starts at 4.
            props.Add(new Int32Property(PropertyNames.Amount1, 4, 2, 10));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            // Only the slider's label is changed; the default control is kept.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Debluring value");

            return configUI;
        }
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Render reads the field rather than the token, so the field has to be updated here
            // before rendering starts.
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }


        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch needs no work.
            if (length == 0)
            {
                return;
            }

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Each rectangle is processed on its own, so one call to Render touches only
                // rois[i] in the destination.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // This starting colour never reaches the output, because all four channels are
            // overwritten before each write.
            ColorBgra CurrentPixel = EnvironmentParameters.PrimaryColor;
            int l_Diameter = Amount1;
            // The radius is rounded up for the kernel's extent: diameter 4 gives radius 2.0, round
            // radius 2 and a 5×5 kernel, while diameter 5 gives radius 2.5, round radius 3 and a
            // 7×7 kernel.
            float l_Radius = l_Diameter / 2.0F;
            int l_RoundRadius = l_Diameter / 2;
            if (l_RoundRadius * 2 < l_Diameter)
            {
                l_RoundRadius++;
            }
            int l_RoundDiameter = l_RoundRadius * 2 + 1;
            int k;
            int j;
            int i;
            float l_StrictDistance;
            float l_sR;             //differ from central for Red component
            float l_sG;             //differ from central for Green component
            float l_sB;             //differ from central for Blue component
            float l_ss_R;           //kernel weight for Red component
            float l_ss_G;           //kernel weight for Green component
            float l_ss_B;           //kernel weight for Blue component
            // Kernel cells farther than this from the centre get weight zero.
            double l_MaxDistance = l_Radius + 0.5f;
            double l_Distance;
            float l_Weight;
            // A neighbour whose channel differs from the centre by 50 or more in either direction
            // adds nothing to that channel's sums.
            float l_ColorDistanceMaximum = 50.0F;
            // Also used as a divisor, so each pass applies a quarter of the full correction.
            int l_Iterations = 4;
            float Red;
            float Green;
            float Blue;

            // Both buffers are sized to the image, so absolute image coordinates index them
            // directly. The whole image is copied, so neighbours lying outside rect, on any side,
            // still read their source values.
            float[,,] toFloat = new float[src.Width, src.Height, 4];
            float[,,] afterWork = new float[src.Width, src.Height, 4];
            float[] FloatKernel = new float[l_RoundDiameter * l_RoundDiameter];
            // Every pixel of the source is copied, not only rect, so the cost of each call grows
            // with the image size.
            for (int y = 0; y < src.Height; y++)
            {
                for (int x = 0; x < src.Width; x++)
                {
                    CurrentPixel = src[x, y];
                    toFloat[x, y, 0] = CurrentPixel.R;
                    toFloat[x, y, 1] = CurrentPixel.G;
                    toFloat[x, y, 2] = CurrentPixel.B;
                    toFloat[x, y, 3] = CurrentPixel.A;
                    afterWork[x, y, 0] = toFloat[x, y, 0];
                    afterWork[x, y, 1] = toFloat[x, y, 1];
                    afterWork[x, y, 2] = toFloat[x, y, 2];
                    afterWork[x, y, 3] = toFloat[x, y, 3];
                }
            }
            // Kernel weights for diameter 4: a cell at distance ≤ 1.5 gets 1, offset (2,0) at
            // distance 2 gets 2.5 − 2 = 0.5, and corner (2,2) at about 2.83 gets 0.
            for (double y = -l_RoundRadius; y <= l_RoundRadius; y++)
            {
                for (double x = -l_RoundRadius; x <= l_RoundRadius; x++)
                {
                    l_Distance = Math.Sqrt(x * x + y * y);
                    k = ((int)y + l_RoundRadius) * l_RoundDiameter + (int)x + l_RoundRadius;
                    if (l_Distance > l_MaxDistance)
                    {
                        FloatKernel[k] = 0.0f;
                    }
                    else if (l_Distance > l_Radius - 0.5f)
                    {
                        FloatKernel[k] = l_Radius - ((float)l_Distance - 0.5f);
                    }
                    else
                    {
                        FloatKernel[k] = 1.0f;
                    }
                }
            }
            // Each pass reads only toFloat and writes only afterWork, then copies the results
            // back, so every pixel in a pass sees its neighbours as the previous pass left them;
            // pixels outside rect keep their source values for all passes.
            for (int iter = 0; iter < l_Iterations; iter++)
            {
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        l_sR = 0; l_sG = 0; l_sB = 0;
                        l_ss_R = 0; l_ss_G = 0; l_ss_B = 0;
                        j = 0;
                        Red = toFloat[x, y, 0];
                        Green = toFloat[x, y, 1];
                        Blue = toFloat[x, y, 2];
                        // j is the kernel row and goes up for every yy, including rows outside the
                        // image, so kernel indices stay aligned with the offsets.
                        for (int yy = y - l_RoundRadius; yy <= y + l_RoundRadius; yy++)
                        {
                            if (yy > -1 && yy < src.Height)
                            {
                                // i is the kernel column and restarts for each row that is inside
                                // the image.
                                i = 0;
                                for (int xx = x - l_RoundRadius; xx <= x + l_RoundRadius; xx++)
                                {
                                    // The centre pixel is left out, and neighbours beyond the
                                    // image edge are skipped.
                                    if (xx > -1 && xx < src.Width && (xx != x || yy != y))
                                    {
                                        l_Weight = FloatKernel[l_RoundDiameter * j + i];
                                        l_StrictDistance = (Red - toFloat[xx, yy, 0]);
                                        // Sums center − neighbour, so a positive total means the
                                        // pixel is brighter than its near-alike neighbours and is
                                        // pushed brighter still.
                                        if (l_StrictDistance > -l_ColorDistanceMaximum && l_StrictDistance < l_ColorDistanceMaximum)
                                        {
                                            l_sR += l_StrictDistance * l_Weight; //calculating deltas for Red component
                                            l_ss_R += l_Weight;                  //and its total weight
                                        }
                                        l_StrictDistance = (Green - toFloat[xx, yy, 1]);
                                        if (l_StrictDistance > -l_ColorDistanceMaximum && l_StrictDistance < l_ColorDistanceMaximum)
                                        {
                                            l_sG += l_StrictDistance * l_Weight;  //another bunch for G...
                                            l_ss_G += l_Weight;
                                        }
                                        l_StrictDistance = (Blue - toFloat[xx, yy, 2]);
                                        if (l_StrictDistance > -l_ColorDistanceMaximum && l_StrictDistance < l_ColorDistanceMaximum)
                                        {
                                            l_sB += l_StrictDistance * l_Weight;  //another one for B...
                                            l_ss_B += l_Weight;
                                        }
                                    }
                                    i++;
                                }
                            }
                            j++;
                        }
                        // A nonzero sum implies at least one positive weight, so the division is
                        // safe; with a zero sum the previous value stays. Example: center 100, all
                        // counted neighbours at 90 with total weight W, gives 100 + 10W/(4W) =
                        // 102.5.
                        if (l_sR != 0)
                        {
                            afterWork[x, y, 0] = Red + l_sR / (l_ss_R * l_Iterations);
                        }
                        if (l_sG != 0)
                        {
                            afterWork[x, y, 1] = Green + l_sG / (l_ss_G * l_Iterations);
                        }
                        if (l_sB != 0)
                        {
                            afterWork[x, y, 2] = Blue + l_sB / (l_ss_B * l_Iterations);
                        }
                    }
                }
                // Only red, green and blue are copied back; alpha is never changed by the passes.
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        toFloat[x, y, 0] = afterWork[x, y, 0];
                        toFloat[x, y, 1] = afterWork[x, y, 1];
                        toFloat[x, y, 2] = afterWork[x, y, 2];
                    }
                }
            }
            // Each channel is clamped to 0–255 and then truncated, so 257.3 becomes 255 and 102.5
            // becomes 102.
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    CurrentPixel.R = (byte)Math.Min(255, Math.Max(0, afterWork[x, y, 0]));
                    CurrentPixel.G = (byte)Math.Min(255, Math.Max(0, afterWork[x, y, 1]));
                    CurrentPixel.B = (byte)Math.Min(255, Math.Max(0, afterWork[x, y, 2]));
                    // Alpha is still the source value, so it passes through unchanged.
                    CurrentPixel.A = (byte)Math.Min(255, Math.Max(0, afterWork[x, y, 3]));
                    dst[x, y] = CurrentPixel;
                }
            }
        }
    }
}
