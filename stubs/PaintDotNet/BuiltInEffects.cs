// Stand-in for the host's own built-in effects and adjustments that parts create and drive:
// plain working versions with the property names the parts set.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    /// <summary>Base of the built-in property effects: reads the token, then runs a per-rectangle step.</summary>
    public abstract class BuiltInPropertyEffect : PropertyBasedEffect
    {
        private PropertyBasedEffectConfigToken token;

        protected BuiltInPropertyEffect(string name, string subMenuName)
            : base(name, null, subMenuName, EffectFlags.Configurable)
        {
        }

        protected T Get<T>(object name)
        {
            return (T)token.GetProperty(name).Value;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            token = newToken ?? new PropertyBasedEffectConfigToken(CreatePropertyCollection());
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle rect = Rectangle.Intersect(rois[i], DstArgs.Surface.Bounds);
                if (!rect.IsEmpty) RenderRect(DstArgs.Surface, SrcArgs.Surface, rect);
            }
        }

        protected abstract void RenderRect(Surface dst, Surface src, Rectangle rect);

        /// <summary>Applies a per-pixel function; works in place (dst == src) too.</summary>
        protected static void Map(Surface dst, Surface src, Rectangle rect, Func<ColorBgra, ColorBgra> f)
        {
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++) dst[x, y] = f(src[x, y]);
            }
        }
    }

    /// <summary>Gaussian blur of the given radius, alpha-weighted.</summary>
    public sealed class GaussianBlurEffect : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            Radius,
        }

        public GaussianBlurEffect()
            : base("Gaussian Blur", SubmenuNames.Blurs)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[] { new Int32Property(PropertyNames.Radius, 2, 0, 200) });
        }

        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            Blur(dst, src, rect, Get<int>(PropertyNames.Radius));
        }

        /// <summary>Separable Gaussian with sigma = radius / 2, reading src clamped to its edges.</summary>
        internal static void Blur(Surface dst, Surface src, Rectangle rect, int radius)
        {
            if (radius <= 0)
            {
                if (dst != src) dst.CopySurface(src, rect.Location, rect);
                return;
            }
            double sigma = radius / 2.0;
            double[] w = new double[radius + 1];
            for (int i = 0; i <= radius; i++) w[i] = Math.Exp(-(i * i) / (2 * sigma * sigma));

            int top = Math.Max(0, rect.Top - radius), bottom = Math.Min(src.Height, rect.Bottom + radius);
            int rows = bottom - top;
            // Horizontal pass over the rows the vertical pass needs: premultiplied b, g, r and a.
            double[,,] h = new double[rows, rect.Width, 4];
            for (int y = top; y < bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    double sb = 0, sg = 0, sr = 0, sa = 0, sw = 0;
                    for (int k = -radius; k <= radius; k++)
                    {
                        ColorBgra c = src[Utility.Clamp(x + k, 0, src.Width - 1), y];
                        double wk = w[Math.Abs(k)];
                        sb += wk * c.B * c.A; sg += wk * c.G * c.A; sr += wk * c.R * c.A; sa += wk * c.A; sw += wk;
                    }
                    int row = y - top, col = x - rect.Left;
                    h[row, col, 0] = sb / sw; h[row, col, 1] = sg / sw; h[row, col, 2] = sr / sw; h[row, col, 3] = sa / sw;
                }
            }
            ColorBgra[] result = new ColorBgra[rect.Width * rect.Height];
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    double sb = 0, sg = 0, sr = 0, sa = 0, sw = 0;
                    for (int k = -radius; k <= radius; k++)
                    {
                        int row = Utility.Clamp(y + k, top, bottom - 1) - top, col = x - rect.Left;
                        double wk = w[Math.Abs(k)];
                        sb += wk * h[row, col, 0]; sg += wk * h[row, col, 1]; sr += wk * h[row, col, 2]; sa += wk * h[row, col, 3]; sw += wk;
                    }
                    result[(y - rect.Top) * rect.Width + x - rect.Left] = sa <= 0 ? ColorBgra.TransparentBlack
                        : ColorBgra.FromBgra(Utility.ClampToByte(sb / sa + 0.5), Utility.ClampToByte(sg / sa + 0.5), Utility.ClampToByte(sr / sa + 0.5), Utility.ClampToByte(sa / sw + 0.5));
                }
            }
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++) dst[x, y] = result[(y - rect.Top) * rect.Width + x - rect.Left];
            }
        }
    }

    /// <summary>Averages the pixels along a line at the angle, of the distance (centred on the pixel, or behind it).</summary>
    public sealed class MotionBlurEffect : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            Angle,
            Centered,
            Distance,
        }

        public MotionBlurEffect()
            : base("Motion Blur", SubmenuNames.Blurs)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[]
            {
                new DoubleProperty(PropertyNames.Angle, 25, -180, 180),
                new BooleanProperty(PropertyNames.Centered, true),
                new Int32Property(PropertyNames.Distance, 10, 1, 200),
            });
        }

        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            double angle = Get<double>(PropertyNames.Angle) * Math.PI / 180;
            bool centered = Get<bool>(PropertyNames.Centered);
            int distance = Get<int>(PropertyNames.Distance);
            double dx = Math.Cos(angle), dy = -Math.Sin(angle);
            double start = centered ? -distance / 2.0 : 0, end = centered ? distance / 2.0 : distance;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    double sb = 0, sg = 0, sr = 0, sa = 0;
                    int n = 0;
                    for (double t = start; t <= end; t += 1)
                    {
                        ColorBgra c = src.GetBilinearSampleClamped((float)(x + dx * t), (float)(y + dy * t));
                        sb += c.B * c.A; sg += c.G * c.A; sr += c.R * c.A; sa += c.A;
                        n++;
                    }
                    dst[x, y] = sa <= 0 ? ColorBgra.TransparentBlack
                        : ColorBgra.FromBgra(Utility.ClampToByte(sb / sa), Utility.ClampToByte(sg / sa), Utility.ClampToByte(sr / sa), Utility.ClampToByte(sa / n));
                }
            }
        }
    }

    /// <summary>Fractal noise from the primary to the secondary colour.</summary>
    public sealed class CloudsEffect : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            Scale,
            Power,
            Seed,
        }

        public CloudsEffect()
            : base("Clouds", SubmenuNames.Render)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[]
            {
                new Int32Property(PropertyNames.Scale, 250, 2, 1000),
                new DoubleProperty(PropertyNames.Power, 0.5, 0, 1),
                new Int32Property(PropertyNames.Seed, 0, int.MinValue, int.MaxValue),
            });
        }

        /// <summary>
        /// This stub has no blend mode and never reads src, so each pixel is replaced by the noise
        /// colour blended from primary to secondary. Paint.NET's own Clouds effect also offers a
        /// blend mode for combining the clouds with the existing pixels.
        /// </summary>
        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            int scale = Get<int>(PropertyNames.Scale);
            double power = Get<double>(PropertyNames.Power);
            int[] perm = Permutation(Get<int>(PropertyNames.Seed));
            ColorBgra from = EnvironmentParameters.PrimaryColor, to = EnvironmentParameters.SecondaryColor;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    double sum = 0, amplitude = 1, total = 0, frequency = 1.0 / scale;
                    for (int octave = 0; octave < 8; octave++)
                    {
                        sum += amplitude * Noise(perm, x * frequency, y * frequency);
                        total += amplitude;
                        amplitude *= power;
                        frequency *= 2;
                    }
                    double v = Utility.Clamp((sum / total + 1) / 2, 0, 1);
                    dst[x, y] = ColorBgra.Lerp(from, to, (float)v);
                }
            }
        }

        private static int[] Permutation(int seed)
        {
            Random random = new Random(seed);
            int[] p = new int[512];
            int[] basis = new int[256];
            for (int i = 0; i < 256; i++) basis[i] = i;
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int t = basis[i]; basis[i] = basis[j]; basis[j] = t;
            }
            for (int i = 0; i < 512; i++) p[i] = basis[i & 255];
            return p;
        }

        /// <summary>Gradient noise in -1..1.</summary>
        private static double Noise(int[] p, double x, double y)
        {
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            double xf = x - Math.Floor(x), yf = y - Math.Floor(y);
            double u = Fade(xf), v = Fade(yf);
            int aa = p[p[xi] + yi], ab = p[p[xi] + yi + 1], ba = p[p[xi + 1] + yi], bb = p[p[xi + 1] + yi + 1];
            double x1 = Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1, yf), u);
            double x2 = Lerp(Grad(ab, xf, yf - 1), Grad(bb, xf - 1, yf - 1), u);
            return Lerp(x1, x2, v);
        }

        private static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }
        private static double Lerp(double a, double b, double t) { return a + t * (b - a); }

        private static double Grad(int hash, double x, double y)
        {
            switch (hash & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }
    }

    /// <summary>Inverts red, green and blue.</summary>
    public sealed class InvertColorsEffect : Effect
    {
        public InvertColorsEffect()
            : base("Invert Colors", null, null, EffectFlags.None)
        {
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            new UnaryPixelOps.Invert().Apply(dstArgs.Surface, srcArgs.Surface, rois, startIndex, length);
        }
    }

    /// <summary>Grey by intensity, toned brown.</summary>
    public sealed class SepiaEffect : Effect
    {
        public SepiaEffect()
            : base("Sepia", null, null, EffectFlags.None)
        {
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            new SepiaOp().Apply(dstArgs.Surface, srcArgs.Surface, rois, startIndex, length);
        }

        private sealed class SepiaOp : UnaryPixelOp
        {
            public override ColorBgra Apply(ColorBgra color)
            {
                int i = color.GetIntensityByte();
                return ColorBgra.FromBgra(Utility.ClampToByte(i * 0.82), Utility.ClampToByte(i * 0.95 + 8), Utility.ClampToByte(i * 1.07 + 16), color.A);
            }
        }
    }

    /// <summary>Brightness -100..100 shifts the levels; contrast -100..100 spreads them about the middle.</summary>
    public sealed class BrightnessAndContrastAdjustment : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            Brightness,
            Contrast,
        }

        public BrightnessAndContrastAdjustment()
            : base("Brightness / Contrast", null)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[]
            {
                new Int32Property(PropertyNames.Brightness, 0, -100, 100),
                new Int32Property(PropertyNames.Contrast, 0, -100, 100),
            });
        }

        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            int brightness = Get<int>(PropertyNames.Brightness), contrast = Get<int>(PropertyNames.Contrast);
            double factor = contrast >= 0 ? 100.0 / Math.Max(1, 100 - contrast) : (100.0 + contrast) / 100.0;
            double shift = brightness * 255 / 100.0;
            Func<int, byte> level = v => Utility.ClampToByte((v - 127.5) * factor + 127.5 + shift + 0.5);
            Map(dst, src, rect, c => ColorBgra.FromBgra(level(c.B), level(c.G), level(c.R), c.A));
        }
    }

    /// <summary>Hue -180..180 degrees, saturation 0..200 percent, lightness -100..100.</summary>
    public sealed class HueAndSaturationAdjustment : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            Hue,
            Saturation,
            Lightness,
        }

        public HueAndSaturationAdjustment()
            : base("Hue / Saturation", null)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[]
            {
                new Int32Property(PropertyNames.Hue, 0, -180, 180),
                new Int32Property(PropertyNames.Saturation, 100, 0, 200),
                new Int32Property(PropertyNames.Lightness, 0, -100, 100),
            });
        }

        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            UnaryPixelOp op = new UnaryPixelOps.HueSaturationLightness(Get<int>(PropertyNames.Hue), Get<int>(PropertyNames.Saturation), Get<int>(PropertyNames.Lightness));
            op.Apply(dst, src, rect);
        }
    }

    /// <summary>Unsharp mask: each pixel pushed away from the mean of its neighbourhood of the amount's radius.</summary>
    public sealed class SharpenEffect : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            Amount,
        }

        public SharpenEffect()
            : base("Sharpen", SubmenuNames.Photo)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[] { new Int32Property(PropertyNames.Amount, 10, 1, 20) });
        }

        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            int radius = Get<int>(PropertyNames.Amount);
            using (Surface blurred = new Surface(src.Size))
            {
                GaussianBlurEffect.Blur(blurred, src, rect, radius);
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        ColorBgra c = src[x, y], b = blurred[x, y];
                        dst[x, y] = ColorBgra.FromBgra(Utility.ClampToByte(2 * c.B - b.B), Utility.ClampToByte(2 * c.G - b.G), Utility.ClampToByte(2 * c.R - b.R), c.A);
                    }
                }
            }
        }
    }

    /// <summary>Each pixel takes the mean colour of the most common intensity level around it.</summary>
    public sealed class OilPaintingEffect : BuiltInPropertyEffect
    {
        public enum PropertyNames
        {
            BrushSize,
            Coarseness,
        }

        public OilPaintingEffect()
            : base("Oil Painting", SubmenuNames.Artistic)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[]
            {
                new Int32Property(PropertyNames.BrushSize, 3, 1, 8),
                new Int32Property(PropertyNames.Coarseness, 50, 3, 255),
            });
        }

        protected override void RenderRect(Surface dst, Surface src, Rectangle rect)
        {
            int size = Get<int>(PropertyNames.BrushSize), levels = Get<int>(PropertyNames.Coarseness);
            int[] count = new int[levels];
            int[] sumB = new int[levels], sumG = new int[levels], sumR = new int[levels], sumA = new int[levels];
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    Array.Clear(count, 0, levels); Array.Clear(sumB, 0, levels); Array.Clear(sumG, 0, levels); Array.Clear(sumR, 0, levels); Array.Clear(sumA, 0, levels);
                    for (int v = Math.Max(0, y - size); v <= Math.Min(src.Height - 1, y + size); v++)
                    {
                        for (int u = Math.Max(0, x - size); u <= Math.Min(src.Width - 1, x + size); u++)
                        {
                            ColorBgra c = src[u, v];
                            int bin = c.GetIntensityByte() * (levels - 1) / 255;
                            count[bin]++; sumB[bin] += c.B; sumG[bin] += c.G; sumR[bin] += c.R; sumA[bin] += c.A;
                        }
                    }
                    int best = 0;
                    for (int i = 1; i < levels; i++) if (count[i] > count[best]) best = i;
                    int n = count[best];
                    dst[x, y] = ColorBgra.FromBgra((byte)(sumB[best] / n), (byte)(sumG[best] / n), (byte)(sumR[best] / n), (byte)(sumA[best] / n));
                }
            }
        }
    }

    /// <summary>The token of the host's one-slider dialog.</summary>
    public class AmountEffectConfigToken : EffectConfigToken
    {
        private int amount;

        public AmountEffectConfigToken(int amount)
        {
            this.amount = amount;
        }

        protected AmountEffectConfigToken(AmountEffectConfigToken copyMe)
            : base(copyMe)
        {
            amount = copyMe.amount;
        }

        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public override object Clone()
        {
            return new AmountEffectConfigToken(this);
        }
    }

    /// <summary>The host's one-slider dialog: a labelled slider and OK/Cancel.</summary>
    public class AmountEffectConfigDialog : EffectConfigDialog
    {
        private readonly Label label = new Label();
        private readonly TrackBar slider = new TrackBar();
        private readonly NumericUpDown upDown = new NumericUpDown();
        private int initialValue;

        public AmountEffectConfigDialog()
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 90), Size = new Size(75, 23) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(210, 90), Size = new Size(75, 23) };
            label.SetBounds(10, 10, 275, 20);
            slider.SetBounds(10, 35, 200, 45);
            slider.TickStyle = TickStyle.None;
            upDown.SetBounds(215, 38, 70, 20);
            slider.ValueChanged += delegate { upDown.Value = slider.Value; FinishTokenUpdate(); };
            upDown.ValueChanged += delegate { slider.Value = (int)upDown.Value; };
            ok.Click += delegate { FinishTokenUpdate(); };
            Controls.AddRange(new Control[] { label, slider, upDown, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(295, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            SliderMinimum = 0;
            SliderMaximum = 100;
        }

        public int SliderMinimum
        {
            get { return slider.Minimum; }
            set { slider.Minimum = value; upDown.Minimum = value; }
        }

        public int SliderMaximum
        {
            get { return slider.Maximum; }
            set { slider.Maximum = value; upDown.Maximum = value; }
        }

        public int SliderInitialValue
        {
            get { return initialValue; }
            set { initialValue = value; }
        }

        public string SliderLabel
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new AmountEffectConfigToken(initialValue);
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            slider.Value = Utility.Clamp(((AmountEffectConfigToken)effectToken).Amount, slider.Minimum, slider.Maximum);
        }

        protected override void InitTokenFromDialog()
        {
            ((AmountEffectConfigToken)theEffectToken).Amount = slider.Value;
        }
    }
}
