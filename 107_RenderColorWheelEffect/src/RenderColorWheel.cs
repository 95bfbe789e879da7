/*
 * Paint.NET render effect that paints an HSV color wheel into the largest circle centered in the
 * selection's bounding box. The host builds the five slider properties and calls OnSetRenderInfo,
 * which copies their values into the Amount fields. It then calls OnRender with batches of
 * rectangles, each handed to Render. Render turns each pixel's distance from the center into
 * saturation and value by linear interpolation, and its angle into hue. HSVtoRGB converts those to
 * bytes, with HueConstrain wrapping hue into [0,1); pixels outside the circle are copied from the
 * source, and alpha always comes from the source.
 */
namespace RenderColorWheelEffect
{
    using PaintDotNet;
    using PaintDotNet.Effects;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Reflection;
    using PaintDotNet.PropertySystem;
    using PaintDotNet.IndirectUI;

    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Example Author";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes the first AssemblyCopyrightAttribute on the assembly; indexing [0] throws
                // if the assembly carries none.
                AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];
                return copyrightAttribute.Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
                return productAttribute.Product;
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

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "RenderColorWheel")]
    public class RenderColorWheelEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Color Wheel";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(RenderColorWheelEffectPlugin), "RenderColorWheel.png");
            }
        }
        /// <summary>
        /// Settings overwritten from the token in OnSetRenderInfo before rendering; the
        /// initializers match the property defaults. Amount1 and Amount2 are saturation at boundary
        /// and center, Amount3 and Amount4 value at boundary and center, Amount5 rotation in
        /// degrees.
        /// </summary>
        private double Amount1 = 1.0;
        private double Amount2;
        private double Amount3 = 1.0;
        private double Amount4 = 1.0;
        private double Amount5;
        
        public RenderColorWheelEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Saturation and value accept ±10 even though Render clamps the interpolated result to
            // [0,1], so such values move where clamping starts along the radius; e.g. center 0 and
            // boundary 2 reach full saturation at r = 0.5.
            props.Add(new DoubleProperty(PropertyNames.Amount1, 1, -10, 10));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 0, -10, 10));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 1, -10, 10));
            props.Add(new DoubleProperty(PropertyNames.Amount4, 1, -10, 10));
            props.Add(new DoubleProperty(PropertyNames.Amount5, 0, -180, 180));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Saturation on Boundary");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Saturation at Center");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Value on Boundary");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Value at Center");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Rotation Angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Copies the token's values into fields so Render, called once per rectangle, reads
            // plain doubles.
            Amount1 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
                return;
            for(int i = startIndex; i < startIndex + length; ++i)
            {
                // Rectangles are rendered independently, and Render recomputes the selection
                // geometry on every call.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Geometry comes from the selection's bounding box, not from the rectangle being
            // rendered, so every rectangle agrees on one center and radius.
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            double Saturation1 = Amount1;
            double Saturation2 = Amount2;
            double Value1 = Amount3;
            double Value2 = Amount4;
            double Hue = Amount5;
            // Degrees become a fraction of a full turn, matching the hue scale HSVtoRGB uses; e.g.
            // 90 becomes 0.25.
            Hue /= 360;
            double SaturationDelta = Saturation1 - Saturation2;
            double ValueDelta = Value1 - Value2;
            // Integer arithmetic, so for Left 0 and Right 101 the center column is 101 / 2 + 0 =
            // 50.
            long cx = (selection.Right - selection.Left) / 2 + selection.Left;
            long cy = (selection.Bottom - selection.Top) / 2 + selection.Top;
            // Division is done on ints before widening, so half-sizes are whole numbers. The
            // radius is the smaller one, giving a circle inscribed in the box: 200×100 gives
            // radius 50. A side under 2 pixels gives radius 0, which makes r NaN or infinity, so
            // no pixel passes r <= 1.
            double ax = (selection.Right - selection.Left) / 2;
            double ay = (selection.Bottom - selection.Top) / 2;
            double radius = ax < ay ? ax : ay;
            ColorBgra color;

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
               for (int x = rect.Left; x < rect.Right; ++x)
                {
                        color = src[x, y];
                        double xInt = x - cx;
                        double yInt = y - cy;
                        // Distance scaled by the radius: 0 at the center, 1 on the rim.
                        double r = Math.Sqrt(xInt * xInt + yInt * yInt) / radius;
                        if (r <= 1)
                        {
                            // Linear from the center setting at r = 0 to the boundary setting at r
                            // = 1, then clamped; with defaults 0 and 1, r = 0.5 gives saturation
                            // 0.5.
                            double saturation = Saturation2 + (SaturationDelta * r);
                            if (saturation < 0)
                                saturation = 0;
                            else if (saturation > 1)
                                saturation = 1;
                            double value = Value2 + (ValueDelta * r);
                            if (value < 0)
                                value = 0;
                            else if (value > 1)
                                value = 1;
                            // Atan2 gives radians in [-π, π], and dividing by 2π maps that to
                            // [-0.5, 0.5] turns before the rotation is added. The sum therefore
                            // stays in [-1, 1]. Image y grows downward, so hue increases clockwise
                            // on screen, and the exact center is given angle 0.
                            double angle = r == 0 ? 0 : (Math.Atan2(yInt, xInt) / Math.PI) / 2 + Hue;
                            // Only R, G and B of the copied source pixel are replaced, keeping its
                            // alpha.
                            HSVtoRGB(angle, (double)saturation, (double)value, ref color);
                        }
                        // Pixels outside the circle reach here unchanged from the source.
                        dst[x, y] = color;
                }
            }
        }
        /// <summary>
        /// Writes straight into the R, G and B fields of the caller's pixel struct, leaving its
        /// alpha alone.
        /// </summary>
        public void HSVtoRGB(double H, double S, double V, ref ColorBgra color)
        {
            HSVtoRGB(H, S, V, out color.R, out color.G, out color.B);
        }
        /// <summary>
        /// Expects S and V in [0,1], which Render guarantees by clamping; the byte casts below do
        /// no clamping. Any H is accepted because it is wrapped first.
        /// </summary>
        public void HSVtoRGB(double H, double S, double V, out byte bR, out byte bG, out byte bB)
        {
            // Zero saturation or zero value yields pure gray V*255 truncated, ignoring hue; e.g. V
            // = 0.5 gives 127.
            if ((S == 0) || (V == 0))
            {
                byte Temp = (byte)(int)((V * 255));
                bR = Temp;
                bG = Temp;
                bB = Temp;
            }
            else
            {
                //Constrain here
                H = HueConstrain(H);
                double s = S;
                double v = V;

                //Make a grayscale color to start with
                double r = v;
                double g = v;
                double b = v;

                //Calculate our temporary values
                double X = System.Math.Floor((double)H * 6);
                double Y = ((double)H * 6) - X;
                double W = v * (1 - s);
                double Z = v * (1 - (Y * s));
                double U = v * (1 - ((1 - Y) * s));
                // Each sextant pins one channel at v and one at W and moves the third along Z or
                // U: sextant 0 runs red to yellow, 2 green to cyan, 4 blue to magenta. The final
                // else takes sextant 5.
                if ((int)X == 0)
                {
                    r = v;
                    g = U;
                    b = W;
                }
                else if ((int)X == 1)
                {
                    r = Z;
                    g = v;
                    b = W;
                }
                else if ((int)X == 2)
                {
                    r = W;
                    g = v;
                    b = U;
                }
                else if ((int)X == 3)
                {
                    r = W;
                    g = Z;
                    b = v;
                }
                else if ((int)X == 4)
                {
                    r = U;
                    g = W;
                    b = v;
                }
                else
                {
                    r = v;
                    g = W;
                    b = Z;
                }
                // Truncates rather than rounds, so 0.999 becomes 254.
                int nOutR = (int)(r * 255);
                int nOutG = (int)(g * 255);
                int nOutB = (int)(b * 255);
                bR = (byte)nOutR;
                bG = (byte)nOutG;
                bB = (byte)nOutB;
            }
        }
        public double HueConstrain(double MyHue)
        {
            // Wraps by whole turns into [0,1): 1.3 becomes 0.3 and -0.25 becomes 0.75. Render's
            // angles lie in [-1, 1], so at most one step runs for them.
            while (MyHue >= 1) //just removes as many times that the hue has gone over one
                MyHue -= (1);
            while (MyHue < 0)
                MyHue += (1);

            return MyHue;
        }
    }
}
