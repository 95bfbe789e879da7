/*
 * Fills each opaque region of the image with concentric contour bands, shading from a border color
 * at the region's edge toward a center color inside, then optionally box-blurs the result.
 * OnSetRenderInfo copies the settings from the property token into private fields and then renders
 * everything at once through CountourFiller, so OnRender does nothing. CountourFiller builds an
 * opacity map, peels away the outer ring of opaque pixels in repeated passes while a fill fraction
 * rises, and writes colors straight into the locked destination bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Reflection;

namespace SyvaTix
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "JalriTra")]
    public class SyvaTixPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "VallaRex Contour Filler";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return Properties.Resources.icon;
            }
        }

        /// <summary>
        /// The render reads these fields, and OnSetRenderInfo overwrites them from the token first.
        /// Amount1 sets the number of passes, Amount2 and Amount3 the center and border colors,
        /// Amount4 the band count (0 means smooth shading) and Amount5 the number of blur passes.
        /// </summary>
        private double Amount1 = 30;
        private ColorBgra Amount2 = ColorBgra.FromBgr(0, 0, 0);
        private ColorBgra Amount3 = ColorBgra.FromBgr(0, 0, 0);
        private int Amount4 = 0;
        private int Amount5;

        /// <summary>
        /// Registers the effect in the "Color" submenu and marks it configurable, so the host shows
        /// the dialog built below.
        /// </summary>
        public SyvaTixPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {            
        }

        /// <summary>
        /// The same keys are used in OnCreatePropertyCollection, OnCreateConfigUI and
        /// OnSetRenderInfo, so they must stay in step in all three places.
        /// </summary>
        public enum PropertyNames
        {
            Amount1 = 0,
            Amount2 = 1,
            Amount3 = 2,
            Amount4 = 3,
            Amount5 = 4
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Amount1 runs from 1 to 300, so SliceInterval stays between about 0.0033 and 1. The
            // colors are stored as opaque 24-bit integers, with the center defaulting to white and
            // the border to black.
            props.Add(new DoubleProperty(PropertyNames.Amount1, 30, 1, 300));
            props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.White), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount3, ColorBgra.ToOpaqueInt32(ColorBgra.Black), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount4, 0, 0, 30));
            props.Add(new Int32Property(PropertyNames.Amount5, 3, 0, 10));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Mix");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Center");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Border");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Slices ");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Smoothing");

            return configUI;
        }

        /// <summary>
        /// Converts the color integers back to ColorBgra and then renders the whole destination
        /// surface right away, which is why OnRender is empty.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1).Value;
            Amount2 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value);
            Amount3 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value);
            Amount4 = (newToken.GetProperty<Int32Property>(PropertyNames.Amount4)).Value;
            Amount5 = (newToken.GetProperty<Int32Property>(PropertyNames.Amount5)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);

            CountourFiller(dstArgs.Surface, srcArgs.Surface);           
        }
        
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            // Produces a title of the form "ver. Major.Minor.Build" after the effect name, taken
            // from the executing assembly's version.
            String version = "ver. " + ver.Major + "." + ver.Minor + "." + ver.Build;
            props[ControlInfoPropertyNames.WindowTitle].Value = StaticName + " " + version;
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
        }

        private unsafe void CountourFiller(Surface dst, Surface src)
        {
            try
            {
                Random r = new Random(Guid.NewGuid().GetHashCode());
                // The offsets below assume 4 bytes per pixel, ordered blue, green, red, alpha.
                Bitmap bitmap = new RenderArgs(dst).Bitmap;
                Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                int[][] neighbourhood = new int[8][];
                neighbourhood[0] = new int[2] { -1, -1 };  //Top left
                neighbourhood[1] = new int[2] { 0, -1 };   //Top middle
                neighbourhood[2] = new int[2] { 1, -1 };   //Top right 
                neighbourhood[3] = new int[2] { -1, 0 };   //Middle left
                neighbourhood[4] = new int[2] { 1, 0 };    //Middle right
                neighbourhood[5] = new int[2] { -1, 1 };   //Bottom left
                neighbourhood[6] = new int[2] { 0, 1 };    //Bottom middle
                neighbourhood[7] = new int[2] { 1, 1 };    //Bottom right
                // Both maps are indexed [x, y]. A value of 255 marks a pixel that is still opaque
                // and not yet colored as a contour; 0 marks a pixel that is transparent or already
                // peeled. Map is the snapshot a pass reads, and tmpMap collects what that pass
                // clears.
                byte[,] Map = new byte[rect.Width, rect.Height];
                byte[,] tmpMap = new byte[rect.Width, rect.Height];
                int Value = 0;
                // Sets the pass count: with Amount1 = 4 this is 0.25, and passes run at fill 0,
                // 0.25, 0.5 and 0.75.
                double SliceInterval = (1 / Amount1);
                BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
                byte* Pixel = (byte*)(void*)data.Scan0;
                for (int j = rect.Top; j < rect.Bottom; ++j)
                {
                    for (int k = rect.Left; k < rect.Right; ++k)
                    {
                        Value = j * data.Stride + k * 4 + 3;

                        Map[k, j] = (byte)(Pixel[Value] == 0 ? 0 : 255);
                    }
                }
                Array.Copy(Map, tmpMap, Map.Length);
                double fillPercentage = 0;               
                while (fillPercentage < 1)
                {
                    // Starting from tmpMap gives each pass a stable snapshot. Pixels cleared
                    // during the pass go only to tmpMap, so a pixel next to one peeled earlier in
                    // the same scan is not mistaken for contour, and exactly one ring is removed
                    // per pass.
                    Array.Copy(tmpMap, Map, Map.Length);

                    for (int j = rect.Top; j < rect.Bottom; ++j)
                    {
                        for (int k = rect.Left; k < rect.Right; ++k)
                        {
                            if (Map[k, j] != 0)
                            {
                                int min = 255;
                                for (int i = 0; i < 8; i++)
                                {
                                    // Out-of-range neighbours fold back onto the edge row or
                                    // column, so the image border does not count as transparent. A
                                    // region touching the edge is peeled only from its transparent
                                    // sides.
                                    int x = Int32Util.Clamp(neighbourhood[i][0] + k, 0, rect.Width - 1);
                                    int y = Int32Util.Clamp(neighbourhood[i][1] + j, 0, rect.Height - 1);

                                    min = Math.Min(Map[x, y], min);

                                }
                                if (min == 0)
                                {
                                    double intensity;
                                    if (Amount4 != 0)
                                    {
                                        // Quantises the intensity into Amount4 bands. The inner
                                        // 300.0 / Amount4 is floating-point division. For Amount4 = 4:
                                        // 300/4 = 75. At fill 0.3, 90/75 truncates to 1, giving
                                        // 0.25. At fill 0.5, 150/75 = 2, giving 0.5.
                                        intensity = Math.Truncate((fillPercentage) * 300 / (300.0 / Amount4)) / Amount4;
                                    }
                                    else
                                    {
                                        intensity = fillPercentage;
                                    }
                                    int offset = j * data.Stride + k * 4;
                                    // Linear blend in which intensity 0 gives the border color and
                                    // larger values move toward the center color. At 0.25, with a
                                    // white center and a black border, each channel is 255 * 0.25
                                    // = 63 after truncation. Alpha is left untouched.
                                    Pixel[offset + 2] = (byte)(Amount2.R * intensity + Amount3.R - Amount3.R * intensity);
                                    Pixel[offset + 1] = (byte)(Amount2.G * intensity + Amount3.G - Amount3.G * intensity);
                                    Pixel[offset] = (byte)(Amount2.B * intensity + Amount3.B - Amount3.B * intensity);

                                    // The pixel drops out of the region from the next pass on and
                                    // is never recolored, because Map then holds 0 for it.
                                    tmpMap[k, j] = 0;
                                }
                                else
                                {
                                    // Interior pixels get the center color for now. A later pass
                                    // overwrites them once they reach the outer ring, so only
                                    // pixels that no pass reaches keep it.
                                    int offset = j * data.Stride + k * 4;
                                    Pixel[offset + 2] = Amount2.R;
                                    Pixel[offset + 1] = Amount2.G;
                                    Pixel[offset] = Amount2.B;
                                }
                            }
                        }                        
                    }
                    fillPercentage += SliceInterval;
                }

                int smoothingLoop;
                int posY;
                int posX;
                int[] Pixels; 
                // Each smoothing pass is an in-place 3x3 box blur over every pixel except the
                // one-pixel image border. Pixels to the left of and above the current one have
                // therefore already been blurred in the same pass. Color bytes of transparent
                // pixels are blurred as well.
                for (smoothingLoop = 0; smoothingLoop < Amount5; smoothingLoop++)
                {
                    for (posY = 1; posY < rect.Height - 1; posY++)
                    {
                        for (posX = 1; posX < rect.Width - 1; posX++)
                        {
                            // Running sums for blue, green and red; nine bytes add up to at most
                            // 2295.
                            Pixels = new int[3];

                            for (int i = 0; i < 8; i++)
                            {                                
                                int x = Int32Util.Clamp(neighbourhood[i][0] + posX, 0, rect.Width - 1);
                                int y = Int32Util.Clamp(neighbourhood[i][1] + posY, 0, rect.Height - 1);

                                Value = y * data.Stride + x * 4;
                                Pixels[0] += Pixel[Value];
                                Pixels[1] += Pixel[Value + 1];
                                Pixels[2] += Pixel[Value + 2];
                            }

                            Value = posY * data.Stride + posX * 4;
                            Pixels[0] += Pixel[Value];
                            Pixels[1] += Pixel[Value + 1];
                            Pixels[2] += Pixel[Value + 2];
                            // Integer division truncates: eight neighbours at 0 and a center at
                            // 255 give 255 / 9 = 28.
                            Pixel[Value] = (byte)(Pixels[0] / 9);
                            Pixel[Value + 1] = (byte)(Pixels[1] / 9);
                            Pixel[Value + 2] = (byte)(Pixels[2] / 9);
                        }
                    }
                }
                bitmap.UnlockBits(data);
                bitmap.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
