/*
 * Paint.NET effect that builds multi-octave gradient noise per pixel and turns it into rainbow
 * colours, a grey level, or a displacement that resamples the source, then blends the result with
 * the source. Property values flow from the token into the Amount fields in OnSetRenderInfo, and
 * OnRender hands each rectangle to Render. Render calls PerlinNoise2D for every pixel, which calls
 * noise2 once per octave. Under a lock, noise2 rebuilds the shared tables p, g2 and B through init
 * whenever start is set or any Amount field differs from its sa snapshot. init also sets angle,
 * echelle, rad1 and rad2, which the colour mappers read.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Reflection;


namespace PerlinTextureEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "2010 Plugin Author";
            }
        }

        public string Copyright
        {
            get
            {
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

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "PerlinTexture")]
    public class PerlinTextureEffectPlugin : PropertyBasedEffect
    {
        public const double FULL_PI = Math.PI;
        public const double HALF_PI = Math.PI * 0.5;
        /// <summary>
        /// Multiplying degrees by this gives radians; init uses it to turn the Angle property into
        /// angle.
        /// </summary>
        public const double DEGR_PI = Math.PI / 180.0;
        /// <summary>
        /// A nonzero value makes noise2 rebuild the tables. It starts at 1 so the first call builds
        /// them, is set to 2 when a property change is detected, and is reset to 0 just before init
        /// runs.
        /// </summary>
        public int start = 1;

        private double Amount1 = 300;
        private double Amount2 = 50;
        private int Amount3 = 3;
        private int Amount4 = 1;
        private byte Amount5 = 0;
        private int Amount6 = 128;
        private double Amount7 = 0;
        private byte Amount8 = 0;
        private double Amount9 = 1;
        private double Amount10 = 100;
        /// <summary>
        /// B is the table length, twice Range. p holds a permutation of 0..B-1 and g2 holds one
        /// unit gradient per entry; init rebuilds both.
        /// </summary>
        public int B;
        public int[] p;
        public double[,] g2;
        public double angle;

        /// <summary>
        /// The divisor applied to the first octave, taken from Scale.
        /// </summary>
        public double echelle;
        /// <summary>
        /// A snapshot of the Amount values taken by init; noise2 compares it with the live fields
        /// to detect a change.
        /// </summary>
        public double sa1;
        public double sa2;
        public double sa7;
        public double sa9;
        public double sa10;
        public int sa3;
        public int sa4;
        public int sa5;
        public int sa6;
        public int sa8;
        /// <summary>
        /// A seed picked once while it is still 0. Because it stays nonzero afterwards, later
        /// rebuilds with Reseed 0 reuse it for this instance.
        /// </summary>
        public int randgen;
        /// <summary>
        /// Both rad1 and rad2 take Range: rad1 centres each sine and rad2 sets its swing, so raw
        /// channel values span 0 to 2×Range before clamping.
        /// </summary>
        public int rad1;
        public int rad2;

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10
        }

        /// <summary>
        /// The order of these options fixes the byte that Render tests: 0 for Rainbow, 1 for Grey
        /// and 2 for Distort.
        /// </summary>
        public enum Amount5Options
        {
            Amount5Option1,
            Amount5Option2,
            Amount5Option3
        }

        /// <summary>
        /// Option 1 keeps x on noise2's first axis, and option 2 swaps x and y.
        /// </summary>
        public enum Amount8Options
        {
            Amount8Option1,
            Amount8Option2
        }

        public static string StaticName
        {
            get
            {
                return "Perlin Texture";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(PerlinTextureEffectPlugin), "perlintex.png");
            }
        }
        /// <summary>
        /// init reseeds this generator before drawing the gradients.
        /// </summary>
        [ThreadStatic]
        public static Random Rand = new Random();

        public PerlinTextureEffectPlugin()
            : base(StaticName, StaticIcon, "Texture", EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// These ranges bound what init derives. Range 1..255 gives B from 2 to 510, and Scale may
        /// be 0, which init raises to 0.001.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new DoubleProperty(PropertyNames.Amount1, 300, 0, 1000));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 50, 0, 1000));
            props.Add(new Int32Property(PropertyNames.Amount3, 3, 1, 15));
            props.Add(new Int32Property(PropertyNames.Amount4, 1, 0, 100000));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount5Options>(PropertyNames.Amount5,Amount5Options.Amount5Option1 ,false));
            props.Add(new Int32Property(PropertyNames.Amount6, 128, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.Amount7, 0, -180, 180));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8,Amount8Options.Amount8Option1,false));
            props.Add(new DoubleProperty(PropertyNames.Amount9, 1, 0, 100));
            props.Add(new DoubleProperty(PropertyNames.Amount10, 100, 0, 100));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Alpha level");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Beta level");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Harmonics");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Reseed (0=random)");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Mode");
            {
                PropertyControlInfo control5 = configUI.FindControlForPropertyName(PropertyNames.Amount5);
                control5.SetValueDisplayName(Amount5Options.Amount5Option1, "Rainbow");
                control5.SetValueDisplayName(Amount5Options.Amount5Option2, "Grey");
                control5.SetValueDisplayName(Amount5Options.Amount5Option3, "Distort");
            }

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Range");

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Orientation");
            {
                PropertyControlInfo control8 = configUI.FindControlForPropertyName(PropertyNames.Amount8);
                control8.SetValueDisplayName(Amount8Options.Amount8Option1, "Normal");
                control8.SetValueDisplayName(Amount8Options.Amount8Option2, "Switched");
            }

            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Scale");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.SliderSmallChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Effect mix");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderSmallChange, 0.01);

            return configUI;
        }

        /// <summary>
        /// After these values change, the next noise2 call sees that they differ from the sa
        /// snapshot and rebuilds the tables.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7).Value;
            Amount8 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount10).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Perlin Texture";
            base.OnCustomizeConfigUIWindowProperties(props);
        }


        /// <summary>
        /// Renders rois[startIndex] through rois[startIndex + length - 1], each one independently.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Scales v in place to length 1.
        /// </summary>
        private void normalize2(ref double[] v)
        {
            double n = Math.Sqrt(v[0] * v[0] + v[1] * v[1]);
            v[0] = v[0] / n;
            v[1] = v[1] / n;
        }

        /// <summary>
        /// Folds a non-negative val into [0, max), reflecting on alternate passes, and returns 0
        /// for a negative val. With max 256, 300 falls in pass 1 (odd) with remainder 44 and gives
        /// 211, while 520 falls in pass 2 (even) and gives 8.
        /// </summary>
        private int MClamp(int val, int max)
        {
            int valr, valq;

            if (val >= max)
            {
                valr = (val % max);
                valq = (val / max);

                if ((valq % 2) != 0)
                {
                    return ((max - 1) - valr);
                }
                else
                {
                    return (valr);
                }
            }
            else
            {
                if (val < 0.0)
                {
                    return (0);
                }
                else
                {
                    valr = (val % max);
                    valq = (val / max);

                    if ((valq % 2) != 0)
                    {
                        return (((max - 1) - valr));
                    }
                    else
                    {
                        return (valr);
                    }

                }
            }

        }

        /// <summary>
        /// Computes a raised cosine of (w + angle)·π. noise2 passes offset minus one, so with Angle
        /// 0 the weight falls from 1 at offset 0 to 0 at offset 1 and is 0.5 midway. A nonzero
        /// Angle shifts this curve.
        /// </summary>
        private double s_curve(double w)
        {
            double angw = w + angle;

            return 0.5 - 0.5 * Math.Cos(angw * FULL_PI);
        }

        /// <summary>
        /// Returns a when t is 0 and b when t is 1.
        /// </summary>
        private double lerp(double t, double a, double b)
        {
            return (a + t * (b - a));
        }

        /// <summary>
        /// The dot product of the offset (rx, ry) with the gradient (q0, q1).
        /// </summary>
        private double at2(double rx, double ry, double q0, double q1)
        {
            return (rx * q0 + ry * q1);
        }

        /// <summary>
        /// Rebuilds the noise tables from the current properties and records those properties in
        /// the sa fields. noise2 calls it under its lock.
        /// </summary>
        private void init()
        {
            sa1 = Amount1;
            sa2 = Amount2;
            sa3 = Amount3;
            sa4 = Amount4;
            sa5 = Amount5;
            sa6 = Amount6;
            sa7 = Amount7;
            sa8 = Amount8;
            sa9 = Amount9;
            sa10 = Amount10;

            rad1 = Amount6;
            rad2 = Amount6;

            echelle = Amount9;
            if (echelle <= 0.0)
                echelle = 0.001;


            angle = Amount7 * DEGR_PI;

            // A Range of 128 gives 256 entries in p and g2.
            B = 2 * Amount6;
            p = new int[B];
            g2 = new double[B, 2];

            int i, j, ti;
            double[] v = new double[2];

            Random rr = new Random();
            if (randgen == 0)
            {
                randgen = rr.Next(1 + Math.Abs(Thread.CurrentThread.GetHashCode() ^ (int)System.DateTime.Now.Ticks));
            }

            // A nonzero Reseed becomes the seed directly, so the same value yields the same
            // gradients; 0 uses randgen instead.
            if (Amount4 == 0)
            {
                Rand = new Random(randgen);
            }
            else
            {
                Rand = new Random(Amount4);
            }
            // Each entry starts as its own index. Its gradient components are drawn from [-1, 1)
            // and then scaled to unit length.
            for (i = 0; i < B; ++i)
            {
                p[i] = i;
                g2[i, 0] = (Rand.NextDouble() * 2 - 1);
                v[0] = g2[i, 0];
                g2[i, 1] = (Rand.NextDouble() * 2 - 1);
                v[1] = g2[i, 1];
                normalize2(ref v);
                g2[i, 0] = v[0];
                g2[i, 1] = v[1];
            }

            // A fixed sequence of swaps, not a random shuffle: i runs from B-1 down to 1, swapping
            // p[i] with p[0] for even i and with p[1] for odd i. Swaps keep p a permutation. With
            // B 4, [0,1,2,3] becomes [0,3,2,1], then [2,3,0,1], and i 1 swaps p[1] with itself.
            while (--i > 0)
            {
                ti = p[i];
                if (i % 2 == 0)
                {
                    j = 0;
                }
                else { j = 1; }
                p[i] = p[j];
                p[j] = ti;
            }

        }

        /// <summary>
        /// Gradient noise at vec. It finds the lattice cell and fractional offsets, hashes the four
        /// corners through p, dots each corner's gradient with its offset, and blends the four dots
        /// using s_curve weights.
        /// </summary>
        double noise2(double[] vec)
        {
            // Render threads check and rebuild the tables one at a time, so none reads them half
            // built.
            lock (this)
            {
            // Any property change since the last init flags a rebuild.
            if ((sa1 != Amount1) || (sa2 != Amount2) || (sa3 != Amount3) || (sa4 != Amount4) || (sa5 != Amount5) || (sa6 != Amount6) || (sa7 != Amount7) || (sa8 != Amount8) || (sa9 != Amount9) || (sa10 != Amount10))
            {
                start = 2;
            }

            if (start != 0)
            {
                start = 0;
                init();
            }
            }

            int bx0, bx1, by0, by1, b00, b10, b01, b11;
            double sy, sx, u, v, q, vvv;

            // Orientation picks which coordinate drives the first axis (bx, v) and which drives
            // the second (by, u).
            if (Amount8 == 0)
            { vvv = vec[0]; }
            else
            { vvv = vec[1]; }

            // q is the fractional part of the coordinate and (int)vvv its lattice cell.
            q = vvv - (int)(vvv);
            // MClamp folds the cell and its neighbour into p's range. For a cell of B-1, the
            // neighbour B reflects back to B-1.
            bx0 = (int)MClamp((int)vvv, B);
            bx1 = MClamp((int)vvv + 1, B);
            v = q;
            sy = v - 1;



            if (Amount8 == 0)
            { vvv = vec[1]; }
            else
            { vvv = vec[0]; }


            q = vvv - (int)(vvv);
            by0 = (int)MClamp((int)vvv, B);
            by1 = MClamp((int)vvv + 1, B);
            u = q;
            sx = u - 1;


            double a, b, rx0, ry0, rx1, ry1, sx1, sy1, qq0, qq1;



            // Each corner index comes from p at a first-axis cell, plus a second-axis cell, folded
            // by MClamp and looked up in p again. Both terms are below B, so the sum stays under
            // 2B.
            int i = p[bx0];
            int j = p[bx1];


            b00 = p[MClamp(i + by0, B)];
            b10 = p[MClamp(j + by0, B)];
            b01 = p[MClamp(i + by1, B)];
            b11 = p[MClamp(j + by1, B)];

            // sy1 weights the blend along the first axis, and sx1 weights the blend along the
            // second.
            sy1 = s_curve(sy);
            sx1 = s_curve(sx);

            // Each corner's gradient meets its own offset: b00 at (v, u), b10 at (v - 1, u), b01
            // at (v, u - 1) and b11 at (v - 1, u - 1), so neighbouring cells agree on their edges.
            qq0 = g2[b11, 0]; qq1 = g2[b11, 1]; rx0 = at2(sy, sx, qq0, qq1);
            qq0 = g2[b01, 0]; qq1 = g2[b01, 1]; rx1 = at2(v, sx, qq0, qq1);
            a = lerp(sy1, rx0, rx1);

            qq0 = g2[b10, 0]; qq1 = g2[b10, 1]; ry0 = at2(sy, u, qq0, qq1);
            qq0 = g2[b00, 0]; qq1 = g2[b00, 1]; ry1 = at2(v, u, qq0, qq1);
            b = lerp(sy1, ry0, ry1);
            return (lerp(sx1, a, b));


        }

        /// <summary>
        /// Sums n octaves. Each octave samples noise2 at coordinates scaled once more by beta and
        /// divides by a size that starts at echelle and is multiplied by alpha each time. With the
        /// defaults (alpha 0.03, beta 0.005, Scale 1), octave 0 samples (x, y) with divisor 1.
        /// Octave 1 samples (0.005x, 0.005y) with divisor 0.03, so it counts about 33 times as
        /// much.
        /// </summary>
        double PerlinNoise2D(double x, double y, double alpha, double beta, int n)
        {
            int i;
            double val, sum = 0;
            // Read after the first noise2, whose init() sets echelle; init() replaces any Scale of 0
            // or less with 0.001, so size is never zero.
            double size = 0;

            // This local p holds the sample point and hides the permutation field of the same name
            // within this method.
            double[] p = new double[2];
            p[0] = x;
            p[1] = y;
            for (i = 0; i < n; i++)
            {

                val = noise2(p);
                if (i == 0) size = echelle;
                sum += val / size;
                size *= alpha;
                p[0] *= beta;
                p[1] *= beta;
            }
            return sum;
        }

        /// <summary>
        /// Rainbow mapping: three sines a quarter turn and a half turn apart. With Range 128 and w
        /// + angle 0, r is 128, g is 256 clamped to 255, and b is 128.
        /// </summary>
        ColorBgra DoubleToColorSin(double w)
        {
            double wang = w + angle;
            int r = (int)(rad1 + rad2 * Math.Sin(wang));
            int g = (int)(rad1 + rad2 * Math.Sin(HALF_PI + wang));
            int b = (int)(rad1 + rad2 * Math.Sin(FULL_PI + wang));
            return ColorBgra.FromBgr(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r));
        }

        /// <summary>
        /// Distort mapping: an offset c between 0 and 2×Range is added to both coordinates. A sine
        /// of −1 samples the pixel itself. A sine of 1 with Range 128 samples 256 pixels down and
        /// to the right, bilinearly and clamped at the edges.
        /// </summary>
        ColorBgra DoubleToColorMove(double w, int x, int y, Surface src)
        {

            double wang = w + angle;
            double c = rad1 + rad2 * Math.Sin(wang);


            return (src.GetBilinearSampleClamped((float)((float)x + c), (float)(y + c)));
        }





        /// <summary>
        /// The three phase-shifted sines sum to cos(w + angle), so the average is about Range +
        /// Range·cos(w + angle)/3. Greys therefore stay between roughly 2/3 and 4/3 of Range before
        /// clamping.
        /// </summary>
        ColorBgra DoubleToColorGrey(double w)
        {
            double wang = w + angle;
            int r = (int)(rad1 + rad2 * Math.Sin(wang));
            int g = (int)(rad1 + rad2 * Math.Sin(HALF_PI + wang));
            int b = (int)(rad1 + rad2 * Math.Sin(FULL_PI + wang));
            int rgb;
            rgb = (int)((r + g + b) / 3.0);
            return ColorBgra.FromBgr(Int32Util.ClampToByte(rgb), Int32Util.ClampToByte(rgb), Int32Util.ClampToByte(rgb));

        }



        /// <summary>
        /// Derives alpha, beta and mix once per rectangle, then computes and writes every pixel in
        /// it.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {

            double alpha;
            double beta;
            int iter;
            double d;


            // An Alpha level of 300 becomes 0.03. Values at or below 0 become 0.000001 so the
            // octave divisor never reaches 0; beta gets the same floor.
            alpha = Amount1 / 10000.0;
            if (alpha <= 0.0)
                alpha = 0.000001;
            beta = Amount2 / 10000.0;
            if (beta <= 0.0)
                beta = 0.000001;
            iter = Amount3;

            double mix;
            // An Effect mix of 100 gives 1, a pure effect. At 0, pixels are copied from the source
            // without computing any noise.
            mix = (Amount10 / 100.0);

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    ColorBgra col, src_col;
                    if (mix <= 0.0)
                    {
                        col = src[x, y];
                    }
                    else
                    {
                        d = PerlinNoise2D(x, y, alpha, beta, iter);
                        if (Amount5 == 0)
                            col = DoubleToColorSin(d);
                        else if (Amount5 == 1)
                            col = DoubleToColorGrey(d);
                        else
                        {
                            col = DoubleToColorMove(d, x, y, src);
                        }

                        // Blends each colour channel; alpha is left as the effect produced it.
                        // With mix 0.25, an effect R of 200 and a source R of 100 give 50 + 75 =
                        // 125, and the byte cast truncates any fraction.
                        if (mix < 1.0)
                        {
                            src_col = src[x, y];
                            col.R = (byte)(col.R * mix + (1.0 - mix) * src_col.R);
                            col.G = (byte)(col.G * mix + (1.0 - mix) * src_col.G);
                            col.B = (byte)(col.B * mix + (1.0 - mix) * src_col.B);
                        }

                    }
                    dst[x, y] = col;

                }

            }
        }

    }
}
