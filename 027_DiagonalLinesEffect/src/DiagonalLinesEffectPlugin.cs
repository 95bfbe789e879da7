using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace DiagonalLinesEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "Plugin Author"; }
        }

        public System.Version Version
        {
            // Uses the assembly of the runtime type, so a subclass in another assembly would
            // report that assembly's version.
            get { return base.GetType().Assembly.GetName().Version; }
        }

        public Uri WebsiteUri
        {
            get { return new Uri("http://forum.example/viewtopic.php?t=6483"); }
        }
        public string Copyright
        {
            // Takes the first AssemblyCopyrightAttribute, so the assembly must declare one or
            // indexing the empty array throws; DisplayName below has the same requirement for
            // AssemblyProductAttribute.
            get { return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }
        public string DisplayName
        {
            get { return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Diagonal Lines")]
    public class DiagonalLinesEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Diagonal Lines";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the PNG as an embedded resource looked up in this type's assembly under
                // its namespace.
                return new Bitmap(typeof(DiagonalLinesEffectPlugin), "EffectPluginIcon.png");
            }
        }

        /// <summary>
        /// Each name keys one property created in OnCreatePropertyCollection and read back in
        /// OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7
        }

        /// <summary>
        /// Last values taken from the config token; Render reads them, so they must be set by
        /// OnSetRenderInfo before rendering.
        /// </summary>
        int Amount1 = 60;
        int Amount2 = 1;
        int Amount3 = 6;
        int Amount4 = 45;
        bool Amount5 = true;
        ColorBgra Amount6 = ColorBgra.FromBgr(0, 0, 0);
        int Amount7 = 255;


        public DiagonalLinesEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(new Int32Property(PropertyNames.Amount1, 60, 0, 500));
            props.Add(new Int32Property(PropertyNames.Amount2, 1, 0, 500));
            props.Add(new Int32Property(PropertyNames.Amount3, 6, 0, 10));
            props.Add(new Int32Property(PropertyNames.Amount4, 45, 0, 360));
            props.Add(new BooleanProperty(PropertyNames.Amount5, true));
            // The color is stored as an RGB integer limited to 0xffffff, defaulting to the current
            // primary color; its alpha is kept separately in Amount7.
            props.Add(new Int32Property(PropertyNames.Amount6, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(this.EnvironmentParameters.PrimaryColor.B, this.EnvironmentParameters.PrimaryColor.G, this.EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount7, 255, 0, 255));


            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Interval");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Brush Width");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Anti-alias Level");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Angle");
            // An empty name plus a description labels the checkbox with the description text
            // alone.
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Use Primary Color");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Color");
            // Shows the integer color as a color wheel instead of a slider.
            configUI.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Alpha");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            // FromOpaqueInt32 gives alpha 255; Render replaces it with Amount7.
            Amount6 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value);
            Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {

            // Covers only the slice rois[startIndex] to rois[startIndex + length - 1] assigned to
            // this call.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Blends RGB toward PrimaryColor with weight mul/div, leaving CurrentPixel's alpha alone.
        /// E.g. mul 128, div 255, primary R 255, pixel R 0 gives (255*128 + 0*127)/255 = 128.
        /// </summary>
        ColorBgra multiplyRGB(ColorBgra CurrentPixel, ColorBgra PrimaryColor, double mul, double div)
        {
            double divSubMul = div - mul;

            // A transparent pixel shows none of its own color, and a weight that rounds to full is
            // a plain copy, so both take the primary RGB outright.
            if (CurrentPixel.A == 0 || Math.Round(255 * mul / div) == 255)
            {
                CurrentPixel.R = PrimaryColor.R;
                CurrentPixel.G = PrimaryColor.G;
                CurrentPixel.B = PrimaryColor.B;
            }
            else
            {
                CurrentPixel.R = (byte)(((PrimaryColor.R * (mul)) + (CurrentPixel.R * (divSubMul))) / (div));
                CurrentPixel.G = (byte)(((PrimaryColor.G * (mul)) + (CurrentPixel.G * (divSubMul))) / (div));
                CurrentPixel.B = (byte)(((PrimaryColor.B * (mul)) + (CurrentPixel.B * (divSubMul))) / (div));
            }

            return CurrentPixel;
        }

        /// <summary>
        /// Composites alpha like painting one layer over another, in integer math. E.g. current
        /// 100, new 128: 100 + 128*155/255 = 100 + 77 = 177.
        /// </summary>
        int multiplyAlpha(int currentA, int newA)
        {
            if (newA == 0 || currentA == 255)
            {
                return currentA;
            }
            else if (currentA == 0 || newA == 255)
            {
                return newA;
            }
            else if (currentA < 255)
            {
                currentA += newA * (255 - currentA) / 255;
                return currentA;
            }
            else
            {
                return 0;
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // With "Use Primary Color" checked, the primary color's own alpha is used as is.
            ColorBgra PrimaryColor = this.EnvironmentParameters.PrimaryColor;

            ColorBgra CurrentPixel;

            int interval = Amount1;
            int brushWidth = Amount2;
            int aa = Amount3;
            int angle = Amount4;


            if (!Amount5)
            {
                PrimaryColor = Amount6;
                PrimaryColor.A = (byte)Amount7;
            }

            //Calculate Gradient Multipliers
            double xmult = 1;
            double ymult = 1;

            // Puts the tangent on whichever axis keeps it at or below 1 in size, so it never grows
            // near 90 and 270 degrees. Lines follow constant values of pos = x*xmult + y*ymult.
            if (angle <= 45 || (angle>135 && angle<225) || angle > 315)
            {
                ymult = Math.Tan(angle * (3.14159 / 180));
            }
            else
            {
                xmult = 1 / Math.Tan(angle * (3.14159 / 180));
            }

            //Render Diagonal Lines
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    CurrentPixel = src[x, y];

                    double pos = (x * xmult) + (y * ymult);
                    
                    // C# % keeps the sign of the dividend, so a large multiple of interval is
                    // added to keep mod non-negative. If interval is 0, mod is NaN, every
                    // comparison below fails and the pixel is copied unchanged.
                    if (pos < 0)
                    {
                        pos += (interval * 1000000);
                    }                   
                    
                    double mod = pos % interval;

                    //Physically render the pixel (simple)
                    if (mod < brushWidth)
                    {
                        // An opaque color replaces the pixel outright, alpha included.
                        if (PrimaryColor.A == 255)
                        {
                            CurrentPixel.R = PrimaryColor.R;
                            CurrentPixel.G = PrimaryColor.G;
                            CurrentPixel.B = PrimaryColor.B;
                            CurrentPixel.A = PrimaryColor.A;
                        }
                        else
                        {
                            double a1 = PrimaryColor.A;
                            CurrentPixel = multiplyRGB(CurrentPixel, PrimaryColor, a1, 255);

                            CurrentPixel.A = (byte)multiplyAlpha(CurrentPixel.A, (int)a1);
                        }
                    }
                    else if (aa > 0)
                    {
                        // Only the one-unit strips just after the line (mod from brushWidth to
                        // brushWidth + 1) and just before the next one (mod at least interval - 1)
                        // are softened; if both hold, the strip before the next line wins.
                        if (mod <= (brushWidth + 1) || mod >= (interval - 1))
                        {
                            double dist = 0;
                            if (mod >= (interval - 1))
                            {
                                // Distance still to go to the next line: interval 60, mod 59.3
                                // gives 0.7.
                                dist = (1 - (mod - interval + 1));
                            }
                            else
                            { 
                                // Distance past the line's edge: brushWidth 1, mod 1.4 gives 0.4.
                                dist = (1 - (brushWidth - mod + 1));
                            }

                            //Fix Rendering offset issues with certain multiplier count and angle
                            if (angle == 45)
                            {
                                dist = dist + 0.8;
                            }
                            else if (angle == 90)
                            {
                                dist = 0;
                            }
                            else if (angle == 135)
                            {
                                dist = Math.Max(0, dist - 0.7);
                            }


                            //Calculate Antialias Multiplier
                            double aaMultiplier = (10 - aa) * dist;
                            // Level 10 makes mult 1 and paints edges at full color; lower levels
                            // fade faster with distance. E.g. level 6, dist 0.5: 4*0.5 + 1 = 3.
                            double mult  = aaMultiplier+1;

                            double a1 = PrimaryColor.A;
                            ColorBgra PrimaryColorAntiAlised = new ColorBgra();
                            // Moves the pixel one third of the way toward the color when mult is
                            // 3, or copies the color when mult is 1 or the pixel is transparent.
                            PrimaryColorAntiAlised = multiplyRGB(CurrentPixel, PrimaryColor, (1), (mult));

                            // Then applies the line color's alpha as a second blend weight.
                            CurrentPixel = multiplyRGB(CurrentPixel, PrimaryColorAntiAlised, PrimaryColor.A, 255);

                            // Alpha is composited with the color's alpha reduced by mult, e.g.
                            // 255/3 = 85.
                            CurrentPixel.A = (byte)multiplyAlpha(CurrentPixel.A, (int)(a1/(mult)));
                        }

                    }

                    // Pixels outside the line and its edge strips keep their source value.
                    dst[x, y] = CurrentPixel;
                }
            }
        }
    }
}
