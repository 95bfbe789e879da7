using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;

namespace ShapesEffect
{
    public sealed partial class ShapesFx
    {
        /// <summary>The pen styles in the order of DashList.</summary>
        private static readonly DashStyle[] Dashes = { DashStyle.Solid, DashStyle.Dash, DashStyle.DashDot, DashStyle.DashDotDot, DashStyle.Dot };

        /// <summary>
        /// Copies the source over rect, then draws aSteps shapes. Step j's box is the first box
        /// moved by j times the move and grown by j times the size change, turned by j times the
        /// rotation in Gdraw, with a pen j times the brush variation wider than the brush width.
        /// Its colour runs from the primary to the secondary colour over the steps (gradient),
        /// or is the primary; alternating colours take the other end on odd steps. "Invert the
        /// draw" draws the last step first.
        /// </summary>
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    dst[x, y] = src[x, y];
                }
            }

            // The first box is rect less the margin, or the square centred in it when fitting.
            float left = rect.Left + aMargin, top = rect.Top + aMargin;
            float width = rect.Width - 2 * aMargin, height = rect.Height - 2 * aMargin;
            if (aFit)
            {
                float side = Math.Min(width, height);
                left += (width - side) / 2;
                top += (height - side) / 2;
                width = height = side;
            }
            // Proportional values are in per mille of the first box's size, otherwise in pixels.
            double moveX = aRatio ? aMoveX * width / 1000 : aMoveX;
            double moveY = aRatio ? aMoveY * height / 1000 : aMoveY;
            double sizeX = aRatio ? aSizeX * width / 1000 : aSizeX;
            double sizeY = aRatio ? aSizeY * height / 1000 : aSizeY;

            ColorBgra first = EnvironmentParameters.PrimaryColor, second = EnvironmentParameters.SecondaryColor;
            if (aSwitch)
            {
                ColorBgra swap = first;
                first = second;
                second = swap;
            }
            PointF[] shape = ShapePoints();

            using (RenderArgs args = new RenderArgs(dst))
            {
                Graphics g = args.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.SetClip(rect);
                for (int i = 0; i < aSteps; i++)
                {
                    int j = aReverse ? aSteps - 1 - i : i;
                    float t = aSteps > 1 ? (float)j / (aSteps - 1) : 0;
                    ColorBgra color = aGrad ? ColorBgra.Lerp(first, second, t) : first;
                    if (a2color && j % 2 == 1)
                        color = aGrad ? ColorBgra.Lerp(second, first, t) : second;
                    // Transparency -1 keeps the colours' own alpha.
                    if (aTrans >= 0)
                        color.A = (byte)aTrans;

                    float x = (float)(left + j * moveX), y = (float)(top + j * moveY);
                    float w = (float)(width + j * sizeX), h = (float)(height + j * sizeY);
                    PointF[] piece = new PointF[shape.Length];
                    for (int k = 0; k < shape.Length; k++)
                        piece[k] = new PointF(x + shape[k].X * w, y + shape[k].Y * h);

                    using (SolidBrush brush = new SolidBrush(color.ToColor()))
                    using (Pen pen = new Pen(color.ToColor(), Math.Max(0f, (float)(EnvironmentParameters.BrushWidth + j * aBrush))))
                    {
                        pen.DashStyle = Dashes[aDash];
                        pen.LineJoin = (LineJoin)aJoin;
                        Gdraw(g, piece, brush, pen, j, x + w / 2, y + h / 2);
                    }
                }
            }
        }

        /// <summary>The chosen shape's outline in the unit square (y down); round shapes take aColin points a turn.</summary>
        private PointF[] ShapePoints()
        {
            switch ((ShapesList)aShape)
            {
                case ShapesList.Square:
                    return new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1) };
                case ShapesList.Circle:
                    return Polar(aColin, (i, t) => 1);
                case ShapesList.Triangle:
                    return new[] { new PointF(0.5f, 0), new PointF(1, 1), new PointF(0, 1) };
                case ShapesList.Diamond:
                    return Polar(4, (i, t) => 1);
                case ShapesList.Star:
                    return Polar(10, (i, t) => i % 2 == 0 ? 1 : 0.38);
                case ShapesList.Hexa:
                    return Polar(6, (i, t) => 1);
                case ShapesList.Hexa2:
                    return Polar(6, (i, t) => 1, 0.5);
                case ShapesList.Plus:
                    return Plus();
                case ShapesList.Heart:
                    return Mirror(0.5f, 0.25f, 0.62f, 0.08f, 0.78f, 0.03f, 0.93f, 0.1f, 1, 0.27f, 0.96f, 0.45f, 0.82f, 0.65f, 0.5f, 1);
                case ShapesList.Cloud:
                    return Polar(2 * aColin, (i, t) => 0.75 + 0.25 * Math.Abs(Math.Sin(3 * t)));
                case ShapesList.Cross:
                    return RotatePoints(Plus(), 45, 0.5f, 0.5f);
                case ShapesList.Sun:
                    return Polar(24, (i, t) => i % 2 == 0 ? 1 : 0.75);
                case ShapesList.Splash:
                    double[] tips = { 1, 0.7, 0.9, 0.6, 1, 0.75, 0.85, 0.65 };
                    return Polar(16, (i, t) => i % 2 == 0 ? tips[i / 2] : 0.35);
                case ShapesList.Snowflake:
                    return Polar(12, (i, t) => i % 2 == 0 ? 1 : 0.25);
                case ShapesList.Butterfly:
                    // The butterfly curve, scaled to fit: r = e^cos t - 2 cos 4t + sin^5(t / 12).
                    return Polar(4 * aColin, (i, t) => (Math.Exp(Math.Cos(t)) - 2 * Math.Cos(4 * t) + Math.Pow(Math.Sin(t / 12), 5)) / 4.1);
                case ShapesList.Frog:
                    return Mirror(0.5f, 0.22f, 0.6f, 0.2f, 0.64f, 0.05f, 0.76f, 0.06f, 0.78f, 0.2f, 0.9f, 0.42f, 0.86f, 0.62f, 1, 0.82f, 0.98f, 0.95f, 0.8f, 0.88f, 0.68f, 0.8f, 0.6f, 0.9f, 0.5f, 0.86f);
                case ShapesList.Bat:
                    return Mirror(0.5f, 0.3f, 0.54f, 0.18f, 0.57f, 0.3f, 0.7f, 0.28f, 0.85f, 0.15f, 1, 0.25f, 0.95f, 0.5f, 0.85f, 0.45f, 0.78f, 0.6f, 0.68f, 0.5f, 0.6f, 0.7f, 0.5f, 0.62f);
                case ShapesList.Spider:
                    return Polar(16, (i, t) => i % 2 == 0 ? 1 : 0.3, 0.5);
                default:
                    return Polar(2 * aColin, (i, t) => 0.4 + 0.6 * Math.Abs(Math.Cos(2.5 * t)));
            }
        }

        /// <summary>
        /// n points about the unit square's centre, point i at the angle t = 2 pi (i + turn) / n
        /// clockwise from straight up and at radius(i, t) times half the side.
        /// </summary>
        private static PointF[] Polar(int n, Func<int, double, double> radius, double turn = 0)
        {
            PointF[] points = new PointF[n];
            for (int i = 0; i < n; i++)
            {
                double t = 2 * Math.PI * (i + turn) / n;
                double r = radius(i, t) / 2;
                points[i] = new PointF((float)(0.5 + r * Math.Sin(t)), (float)(0.5 - r * Math.Cos(t)));
            }
            return points;
        }

        /// <summary>A plus of arms a third of the side wide.</summary>
        private static PointF[] Plus()
        {
            float a = 1f / 3, b = 2f / 3;
            return new[] { new PointF(a, 0), new PointF(b, 0), new PointF(b, a), new PointF(1, a), new PointF(1, b), new PointF(b, b), new PointF(b, 1), new PointF(a, 1), new PointF(a, b), new PointF(0, b), new PointF(0, a), new PointF(a, a) };
        }

        /// <summary>A shape symmetric about x = 0.5 from its right half: x, y pairs from the top of the axis down to its bottom.</summary>
        private static PointF[] Mirror(params float[] half)
        {
            int n = half.Length / 2;
            List<PointF> points = new List<PointF>();
            for (int i = 0; i < n; i++)
                points.Add(new PointF(half[2 * i], half[2 * i + 1]));
            for (int i = n - 2; i > 0; i--)
                points.Add(new PointF(1 - half[2 * i], half[2 * i + 1]));
            return points.ToArray();
        }
    }
}
