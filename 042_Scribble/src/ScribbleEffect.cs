using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;

namespace Scribble
{
    /// <summary>
    /// Pencil-like strokes over the selection. Each stroke starts at a random point (from the
    /// token's seed) and takes its tone there from the source: the tone sets whether it is drawn,
    /// its length, its angle (between the light and dark angles), whether it is cross-hatched and,
    /// for the tone-band colours, its colour. The whole selection is drawn once per token, so
    /// strokes run across the bands the host renders in.
    /// </summary>
    public sealed class ScribbleEffect : Effect
    {
        private static readonly ColorBgra[] EarthColours =
        {
            ColorBgra.FromBgr(45, 82, 160), ColorBgra.FromBgr(20, 51, 115), ColorBgra.FromBgr(34, 139, 205), ColorBgra.FromBgr(35, 107, 85),
            ColorBgra.FromBgr(41, 62, 146), ColorBgra.FromBgr(30, 66, 112), ColorBgra.FromBgr(18, 36, 60), ColorBgra.FromBgr(83, 113, 130)
        };

        private static readonly ColorBgra[] RainbowColours =
        {
            ColorBgra.FromBgr(0, 0, 255), ColorBgra.FromBgr(0, 165, 255), ColorBgra.FromBgr(0, 255, 255),
            ColorBgra.FromBgr(0, 160, 0), ColorBgra.FromBgr(255, 0, 0), ColorBgra.FromBgr(211, 0, 148)
        };

        private Surface canvas;

        public ScribbleEffect()
            : base("Scribble", null, SubmenuNames.Artistic, EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new ScribbleConfigDialog();
        }

        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            if (this.canvas != null)
            {
                this.canvas.Dispose();
            }
            Rectangle bounds = this.EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();
            this.canvas = Draw((ScribbleConfigToken)parameters, srcArgs.Surface, bounds);
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            dstArgs.Surface.CopySurface(this.canvas, rois, startIndex, length);
        }

        protected override void OnDispose(bool disposing)
        {
            if (this.canvas != null)
            {
                this.canvas.Dispose();
                this.canvas = null;
            }
        }

        private struct Stroke
        {
            public int X, Y;
            public double Angle, Length, Tone;
            public ColorBgra Colour;
        }

        /// <summary>The source with the background and the strokes drawn over the bounds.</summary>
        private Surface Draw(ScribbleConfigToken token, Surface src, Rectangle bounds)
        {
            Surface result = src.Clone();
            if (token.BackgroundColour != BackColour.BSource)
            {
                result.Clear(bounds, Background(token.BackgroundColour));
            }
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return result;
            }
            Random random = new Random(token.RandomSeed);
            int bands = Math.Max(1, token.ToneBands);
            ColorBgra[] bandColours = BandColours(src, bounds, bands);
            List<Stroke> strokes = new List<Stroke>();
            long count = (long)(token.Repititions * bounds.Width * bounds.Height / 400);
            for (long i = 0; i < count; i++)
            {
                Stroke stroke = new Stroke { X = bounds.Left + random.Next(bounds.Width), Y = bounds.Top + random.Next(bounds.Height) };
                // Every stroke draws the same random numbers, so one setting does not move the others' strokes.
                double keep = random.NextDouble(), hatch = random.NextDouble(), turn = random.NextDouble() - 0.5, pick = random.NextDouble();
                ColorBgra c = src[stroke.X, stroke.Y];
                double tone = c.GetIntensity();
                // Strokes are drawn where the source shows, as often as the frequency by tone keeps them.
                if (keep * 255 >= c.A * ToneWeight(token.ToneFreq, tone))
                {
                    continue;
                }
                double hatchShare = Math.Abs(token.CrossHatch) * (token.CrossHatch < 0 ? 1 - tone : tone);
                stroke.Tone = tone;
                stroke.Angle = token.AngleDark + (token.AngleLite - token.AngleDark) * tone + token.Humanize * turn * 90 + (hatch < hatchShare ? 90 : 0);
                stroke.Length = token.LengthMult * 2 * ToneWeight(token.LengthTone, tone);
                int band = Math.Min(bands - 1, (int)(tone * bands));
                stroke.Colour = Foreground(token.ForegroundColour, c, tone, band, bands, bandColours, pick);
                strokes.Add(stroke);
            }
            // Tone priority: the darkest strokes last (on top), or the lightest.
            IEnumerable<Stroke> ordered = token.TonePriority == TonePriority.DarkOverLight ? strokes.OrderByDescending(s => s.Tone)
                : token.TonePriority == TonePriority.LightOverDark ? strokes.OrderBy(s => s.Tone)
                : (IEnumerable<Stroke>)strokes;
            bool erase = token.ForegroundColour == ForeColour.FTransparent;
            foreach (Stroke stroke in ordered)
            {
                DrawStroke(result, bounds, stroke, Utility.Clamp(token.BlurRatio, 0, 1), erase);
            }
            return result;
        }

        /// <summary>
        /// A setting of -1..1 against a tone of 0 (dark) .. 1 (light): below 0 the dark tones keep
        /// the full weight and the light ones lose up to all of it; above 0 the other way round.
        /// </summary>
        private static double ToneWeight(double setting, double tone)
        {
            return 1 - Math.Abs(setting) * (setting < 0 ? tone : 1 - tone);
        }

        /// <summary>
        /// A stroke centred on its point along its angle (degrees, anticlockwise from the right).
        /// Its blur ratio goes from a soft stroke of even, half opacity with a halo on both sides
        /// (0) to a crisp one-pixel line that starts opaque and trails off to nothing (1).
        /// </summary>
        private static void DrawStroke(Surface surface, Rectangle bounds, Stroke stroke, double blur, bool erase)
        {
            double radians = stroke.Angle * Math.PI / 180;
            double dx = Math.Cos(radians), dy = -Math.Sin(radians);
            int steps = Math.Max(1, (int)Math.Round(stroke.Length));
            double x = stroke.X - dx * (steps - 1) / 2, y = stroke.Y - dy * (steps - 1) / 2;
            for (int s = 0; s < steps; s++)
            {
                double along = steps == 1 ? 0 : (double)s / (steps - 1);
                double alpha = (1 - blur) * 0.5 + blur * (1 - along);
                double px = x + dx * s, py = y + dy * s;
                Deposit(surface, bounds, px, py, stroke.Colour, alpha, erase);
                if (blur < 1)
                {
                    double halo = alpha * 0.5 * (1 - blur);
                    Deposit(surface, bounds, px - dy, py + dx, stroke.Colour, halo, erase);
                    Deposit(surface, bounds, px + dy, py - dx, stroke.Colour, halo, erase);
                }
            }
        }

        /// <summary>Lays the colour over the four pixels around the point, each by its share.</summary>
        private static void Deposit(Surface surface, Rectangle bounds, double x, double y, ColorBgra colour, double alpha, bool erase)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            double fx = x - x0, fy = y - y0;
            for (int v = 0; v < 2; v++)
            {
                for (int u = 0; u < 2; u++)
                {
                    double share = alpha * (u == 0 ? 1 - fx : fx) * (v == 0 ? 1 - fy : fy);
                    if (share > 0 && bounds.Contains(x0 + u, y0 + v))
                    {
                        ColorBgra under = surface[x0 + u, y0 + v];
                        surface[x0 + u, y0 + v] = erase ? under.NewAlpha((byte)Math.Round(under.A * (1 - share))) : Over(colour, share, under);
                    }
                }
            }
        }

        /// <summary>An opaque colour laid over a pixel with the given opacity.</summary>
        private static ColorBgra Over(ColorBgra top, double alpha, ColorBgra under)
        {
            double underAlpha = under.A / 255.0 * (1 - alpha);
            double a = alpha + underAlpha;
            Func<byte, byte, byte> mix = (t, b) => Utility.ClampToByte((t * alpha + b * underAlpha) / a + 0.5);
            return ColorBgra.FromBgra(mix(top.B, under.B), mix(top.G, under.G), mix(top.R, under.R), Utility.ClampToByte(a * 255 + 0.5));
        }

        private ColorBgra Background(BackColour background)
        {
            switch (background)
            {
                case BackColour.BPrimary: return this.EnvironmentParameters.PrimaryColor;
                case BackColour.BBlack: return ColorBgra.Black;
                case BackColour.BDkGrey: return Grey(64);
                case BackColour.BLtGrey: return Grey(192);
                case BackColour.BWhite: return ColorBgra.White;
                case BackColour.BBeige: return ColorBgra.FromBgr(220, 245, 245);
                case BackColour.BRedOchre: return ColorBgra.FromBgr(41, 62, 146);
                case BackColour.BSecondary: return this.EnvironmentParameters.SecondaryColor;
                case BackColour.BTransparent: return ColorBgra.TransparentBlack;
                default: return Grey(128);
            }
        }

        private ColorBgra Foreground(ForeColour foreground, ColorBgra c, double tone, int band, int bands, ColorBgra[] bandColours, double pick)
        {
            ColorBgra opaque = c.NewAlpha(255);
            switch (foreground)
            {
                case ForeColour.FtbCols: return bandColours[band];
                case ForeColour.FSource: return opaque;
                case ForeColour.FLightSource: return ColorBgra.Lerp(opaque, ColorBgra.White, 0.5f);
                case ForeColour.FVLightSource: return ColorBgra.Lerp(opaque, ColorBgra.White, 0.75f);
                case ForeColour.FDarkSource: return ColorBgra.Lerp(opaque, ColorBgra.Black, 0.5f);
                case ForeColour.FVDarkSource: return ColorBgra.Lerp(opaque, ColorBgra.Black, 0.75f);
                case ForeColour.FInverted: return ColorBgra.FromBgr((byte)(255 - c.B), (byte)(255 - c.G), (byte)(255 - c.R));
                case ForeColour.FtbGreys: return Grey(Utility.ClampToByte((band + 0.5) * 255 / bands));
                case ForeColour.FGreySource: return Grey(Utility.ClampToByte(tone * 255 + 0.5));
                case ForeColour.FEarth: return EarthColours[(int)(pick * EarthColours.Length)];
                case ForeColour.FRainbow: return RainbowColours[(int)(pick * RainbowColours.Length)];
                case ForeColour.FSpectrum: return ColorBgra.FromColor(new HsvColor((int)(tone * 300), 100, 100).ToColor());
                case ForeColour.FPrimary: return this.EnvironmentParameters.PrimaryColor.NewAlpha(255);
                case ForeColour.FDkGrey: return Grey(64);
                case ForeColour.FMidGrey: return Grey(128);
                case ForeColour.FWhite: return ColorBgra.White;
                case ForeColour.FSecondary: return this.EnvironmentParameters.SecondaryColor.NewAlpha(255);
                default: return ColorBgra.Black;
            }
        }

        private static ColorBgra Grey(byte level)
        {
            return ColorBgra.FromBgr(level, level, level);
        }

        /// <summary>The mean colour of the source in each tone band (its middle grey where the band is empty).</summary>
        private static ColorBgra[] BandColours(Surface src, Rectangle bounds, int bands)
        {
            double[,] sums = new double[bands, 4];
            for (int y = bounds.Top; y < bounds.Bottom; y++)
            {
                for (int x = bounds.Left; x < bounds.Right; x++)
                {
                    ColorBgra c = src[x, y];
                    int band = Math.Min(bands - 1, (int)(c.GetIntensity() * bands));
                    sums[band, 0] += c.B * c.A;
                    sums[band, 1] += c.G * c.A;
                    sums[band, 2] += c.R * c.A;
                    sums[band, 3] += c.A;
                }
            }
            ColorBgra[] colours = new ColorBgra[bands];
            for (int band = 0; band < bands; band++)
            {
                double a = sums[band, 3];
                colours[band] = a > 0
                    ? ColorBgra.FromBgr(Utility.ClampToByte(sums[band, 0] / a + 0.5), Utility.ClampToByte(sums[band, 1] / a + 0.5), Utility.ClampToByte(sums[band, 2] / a + 0.5))
                    : Grey(Utility.ClampToByte((band + 0.5) * 255 / bands));
            }
            return colours;
        }
    }
}
