/*
 * Renders a cell texture: a grid of random feature points is built once, then every pixel is
 * coloured by its distance to the nearest one or two points. OnCreatePropertyCollection and
 * OnCreateConfigUI define the settings. OnSetRenderInfo reads the settings into fields, picks the
 * distance delegate, reseeds the generator and calls CreatePoints, and all of this must finish
 * before any OnRender call. OnRender hands each rectangle to Render. For every pixel, Render asks
 * GetClosestPointVal for a distance value, found through CheckCloserPoint and the chosen
 * squared-distance function, and maps that value to a colour blend. Rendering only reads the
 * fields and the point grid, and writes only the destination surface.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace CellTexture
{
    #region EffectPlugin

    public class EffectPlugin : PropertyBasedEffect
    {
        // Property names are used to identify properties when saving settings.
        // Never change the values.
        enum PropName { Foreground, Background, SwapColours, Border, Spacing, Intensity, RandomColour, Radio, DropList, Reseed }
        /// <summary>
        /// These are the effective colours after the swap option is applied: pixel values near 0
        /// get the foreground and values near 1 get the background.
        /// </summary>
        ColorBgra paramForeground;
        ColorBgra paramBackground;
        int paramCellSpacing;
        double paramIntensity;
        double paramRandomColourAmount;
        bool paramBorder;
        Method paramMethod;
        Metric paramMetric;
        /// <summary>
        /// Grid of feature points indexed [column, row], one slot per cell of paramCellSpacing
        /// pixels; slots left unfilled keep the default Point, whose Exists is false, and the
        /// search skips them.
        /// </summary>
        Point[,] cellPoint;
        int cellXPoints { get { return cellPoint.GetLength(0); } }
        int cellYPoints { get { return cellPoint.GetLength(1); } }
        int cellXMax { get { return cellPoint.GetLength(0) - 1; } }
        int cellYMax { get { return cellPoint.GetLength(1) - 1; } }
        /// <summary>
        /// When the border option is on, the cell boundaries shift by half the leftover width or
        /// height so the unfilled margins on both sides come out equal; otherwise the shift is
        /// zero.
        /// </summary>
        int cellOffsetX;
        int cellOffsetY;
        int ImageWidth;
        int ImageHeight;
        /// <summary>
        /// Half the image size, the threshold beyond which a point is moved by a full image width
        /// or height when distances wrap around the edges.
        /// </summary>
        int ImageWidthOn2;
        int ImageHeightOn2;

        delegate int DistSquaredDelegate(int x1, int y1, int x2, int y2);
        /// <summary>
        /// Chosen by metric in OnSetRenderInfo; every variant returns a squared distance, and
        /// GetClosestPointVal takes the square root.
        /// </summary>
        DistSquaredDelegate distSquaredDelegate;

        enum Method { Nearest = 0, SecondNearest = 1, SecondDiff = 2, RootSumSquares = 3 };
        enum Metric { Euclidean = 0, Manhattan = 1, Chebyshev = 2, Combined = 3 };

        /// <summary>
        /// Per-thread generator, recreated in OnSetRenderInfo and consumed on that same thread by
        /// CreatePoints and the Point constructor.
        /// </summary>
        [ThreadStatic]
        private static Random random;
        int randomSeed;
        /// <summary>
        /// Taken from the clock once per instance, so repeated setups of one instance with the same
        /// Reseed value and size produce the same points, while separate instances differ.
        /// </summary>
        int instanceSeed;

        public static string StaticName
        {
            get
            {
                return "Cell Texture";
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                // this code places this effect in the Render menu
                return SubmenuNames.Render;
            }
        }

        public static Bitmap StaticIcon
        {
            get
            {
                // this code retrieves the effect's icon (a 23x23 .png file)
                return new Bitmap(typeof(EffectPlugin), "cell texture icon.png");
            }
        }

        public EffectPlugin()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
            cellOffsetX = cellOffsetY = 0;
            cellPoint = null;
            // Casting the long tick count to int keeps only its low 32 bits.
            instanceSeed = (int)DateTime.Now.Ticks;
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // Foreground and background defaults come from the current primary and secondary
            // colours, stored as opaque 24-bit ints; Spacing allows 5 to 500 pixels, Intensity -1
            // to 1, and Reseed 0 to 255.
            List<Property> props = new List<Property>();

            // the ints here defines the starting value for the property
            props.Add(new Int32Property(PropName.Foreground, ColorBgra.ToOpaqueInt32(GetPrimaryColour()), 0, 0xffffff));
            props.Add(new Int32Property(PropName.Background, ColorBgra.ToOpaqueInt32(GetSecondaryColour()), 0, 0xffffff));
            props.Add(new BooleanProperty(PropName.SwapColours, false));
            props.Add(new BooleanProperty(PropName.Border, false));
            props.Add(new Int32Property(PropName.Spacing, 50, 5, 500));
            props.Add(new DoubleProperty(PropName.Intensity, 0, -1, 1));
            props.Add(new DoubleProperty(PropName.RandomColour, 0, 0, 1));
            // Both choice lists start at their first enum value, Nearest and Euclidean, and the
            // stored choice is cast back to the enum in OnSetRenderInfo.
            props.Add(StaticListChoiceProperty.CreateForEnum<Method>(PropName.Radio, 0, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Metric>(PropName.DropList, 0, false));
            props.Add(new Int32Property(PropName.Reseed, 0, 0, 255));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropName.Foreground, ControlInfoPropertyNames.DisplayName, "Foreground");
            configUI.SetPropertyControlType(PropName.Foreground, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropName.Background, ControlInfoPropertyNames.DisplayName, "Background");
            configUI.SetPropertyControlType(PropName.Background, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropName.SwapColours, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropName.SwapColours, ControlInfoPropertyNames.Description, "Swap background and foreground");
            configUI.SetPropertyControlValue(PropName.Border, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropName.Border, ControlInfoPropertyNames.Description, "Avoid border");

            configUI.SetPropertyControlValue(PropName.Spacing, ControlInfoPropertyNames.DisplayName, "Cell size");

            configUI.SetPropertyControlValue(PropName.Intensity, ControlInfoPropertyNames.DisplayName, "Intensity");
            configUI.SetPropertyControlValue(PropName.Intensity, ControlInfoPropertyNames.LargeChange, 0.25);
            configUI.SetPropertyControlValue(PropName.Intensity, ControlInfoPropertyNames.SmallChange, 0.05);
            configUI.SetPropertyControlValue(PropName.Intensity, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropName.RandomColour, ControlInfoPropertyNames.DisplayName, "Random color");
            configUI.SetPropertyControlValue(PropName.RandomColour, ControlInfoPropertyNames.LargeChange, 0.25);
            configUI.SetPropertyControlValue(PropName.RandomColour, ControlInfoPropertyNames.SmallChange, 0.05);
            configUI.SetPropertyControlValue(PropName.RandomColour, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropName.Radio, ControlInfoPropertyNames.DisplayName, "Method:");
            configUI.SetPropertyControlType(PropName.Radio, PropertyControlType.RadioButton);
            PropertyControlInfo methodControl = configUI.FindControlForPropertyName(PropName.Radio);
            methodControl.SetValueDisplayName(Method.Nearest, "Nearest neighbor");
            methodControl.SetValueDisplayName(Method.SecondNearest, "Second nearest neighbor");
            methodControl.SetValueDisplayName(Method.SecondDiff, "Subtract nearest two neighbors");
            methodControl.SetValueDisplayName(Method.RootSumSquares, "Root sum of squares of nearest two neighbors");

            configUI.SetPropertyControlValue(PropName.DropList, ControlInfoPropertyNames.DisplayName, string.Empty);
            PropertyControlInfo metricControl = configUI.FindControlForPropertyName(PropName.DropList);
            metricControl.SetValueDisplayName(Metric.Euclidean, "Euclidean distance");
            metricControl.SetValueDisplayName(Metric.Manhattan, "Manhattan distance (dx + dy)");
            metricControl.SetValueDisplayName(Metric.Chebyshev, "Chebyshev distance (max dx, dy)");
            metricControl.SetValueDisplayName(Metric.Combined, "Combined distance");

            configUI.SetPropertyControlValue(PropName.Reseed, ControlInfoPropertyNames.DisplayName, string.Empty);
            // Each change of the Reseed value changes the generator seed in OnSetRenderInfo and so
            // gives a new point layout.
            configUI.SetPropertyControlType(PropName.Reseed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropName.Reseed, ControlInfoPropertyNames.ButtonText, "Reseed");



            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            bool paramSwapColours = newToken.GetProperty<BooleanProperty>(PropName.SwapColours).Value;
            // With swapping on, the two colour properties are read crosswise, so everything
            // downstream sees only the effective foreground and background.
            paramForeground = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(paramSwapColours ? PropName.Background : PropName.Foreground).Value);
            paramBackground = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(paramSwapColours ? PropName.Foreground : PropName.Background).Value);
            paramCellSpacing = newToken.GetProperty<Int32Property>(PropName.Spacing).Value;
            paramBorder = newToken.GetProperty<BooleanProperty>(PropName.Border).Value;

            //get the intensity of the random grayscale texture to be overlayed over the normal cell texture
            paramIntensity = newToken.GetProperty<DoubleProperty>(PropName.Intensity).Value;
            paramRandomColourAmount = newToken.GetProperty<DoubleProperty>(PropName.RandomColour).Value;

            //Get the method for computing the texture
            paramMethod = (Method)newToken.GetProperty<StaticListChoiceProperty>(PropName.Radio).Value;
            paramMetric = (Metric)newToken.GetProperty<StaticListChoiceProperty>(PropName.DropList).Value;
            // The delegate is resolved once here so that the per-pixel search does not switch on
            // the metric.
            distSquaredDelegate = GetDistSquaredDelegate(paramMetric);

            // The byte cast leaves the 0 to 255 range unchanged; shifting by 16 moves the value
            // above the low bits before the XOR with the instance seed, so Reseed 1, for example,
            // flips bit 16.
            randomSeed = (byte)newToken.GetProperty<Int32Property>(PropName.Reseed).Value;
            // A fresh generator on each setup makes the layout repeat for the same settings; it
            // must exist before CreatePoints runs below.
            random = new Random(instanceSeed ^ (randomSeed << 16));

            ImageWidth = srcArgs.Surface.Bounds.Width;
            ImageHeight = srcArgs.Surface.Bounds.Height;
            ImageWidthOn2 = ImageWidth / 2;
            ImageHeightOn2 = ImageHeight / 2;

            // Example: width 230 and spacing 50 leave 30 spare pixels, giving an offset of 15;
            // CreatePoints then starts the filled columns at 65, and the search index subtracts
            // the same offset.
            if (paramBorder)
            {
                cellOffsetX = ImageWidth % paramCellSpacing / 2;
                cellOffsetY = ImageHeight % paramCellSpacing / 2;
            }
            else
            {
                cellOffsetX = cellOffsetY = 0;
            }

            // CreatePoints needs the image size, spacing, border flag, offsets and generator, all
            // set above, so it must stay after them.
            CreatePoints();

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            // Each rectangle is rendered only from fields fixed during setup, so rectangles can be
            // handled in any order.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            Point closestPoint;
            Point secondClosestPoint;
            double cellSpc = (double)paramCellSpacing;
            double temp;
            ColorBgra rndColor = new ColorBgra();
            rndColor.A = 255;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // The raw value is a distance in pixels; dividing by the spacing puts it in
                    // cell units, and the intensity shifts it by -0.5 to 0.5. Example: distance
                    // 20, spacing 50 and intensity 0.4 give 0.4 + 0.2 = 0.6.
                    temp = GetClosestPointVal(x, y, out closestPoint, out secondClosestPoint);
                    temp /= cellSpc;
                    temp += paramIntensity * 0.5;

                    //clamp value
                    if (temp < 0.0) temp = 0.0;
                    if (temp > 1.0) temp = 1.0;

                    // The clamp above keeps val in 0..1 so the colour blends stay within byte
                    // range; this path takes the points' random colours in place of the plain
                    // foreground.
                    if (paramRandomColourAmount > 0)
                    {
                        // Blends the colours of the two nearest points, each weighted by the other
                        // point's squared distance, so the nearer point dominates. Example:
                        // squared distances 9 and 27 give weights 0.75 for the nearest and 0.25
                        // for the second.
                        if (paramMethod == Method.RootSumSquares)
                        {
                            double distSq1, distSq2;

                            distSq1 = distSquaredDelegate(x, y, closestPoint.X, closestPoint.Y);
                            distSq2 = distSquaredDelegate(x, y, secondClosestPoint.X, secondClosestPoint.Y);
                            double distSum = distSq1 + distSq2;
                            double lerp = distSq2 / distSum; //lerp value
                            double lerp2 = distSq1 / distSum; //lerp value

                            rndColor.R = (byte)((double)closestPoint.R * lerp + secondClosestPoint.R * lerp2);
                            rndColor.G = (byte)((double)closestPoint.G * lerp + secondClosestPoint.G * lerp2);
                            rndColor.B = (byte)((double)closestPoint.B * lerp + secondClosestPoint.B * lerp2);

                            dst[x, y] = RandomResultColour(temp, rndColor);

                        }
                        else
                        {
                            dst[x, y] = RandomResultColour(temp, closestPoint);
                        }
                    }
                    else dst[x, y] = ResultColour(temp);
                }
            }
        }

        /// <summary>
        /// val 0 gives the foreground and 1 gives the background, with a linear blend between.
        /// Example: background R 200, foreground R 40 and val 0.25 give 50 + 30 = 80.
        /// </summary>
        ColorBgra ResultColour(double val)
        {
            ColorBgra retCol = new ColorBgra();
            retCol.R = (byte)((double)paramBackground.R * val + (double)paramForeground.R * (1 - val));
            retCol.G = (byte)((double)paramBackground.G * val + (double)paramForeground.G * (1 - val));
            retCol.B = (byte)((double)paramBackground.B * val + (double)paramForeground.B * (1 - val));
            retCol.A = 255;
            return retCol;
        }

        /// <summary>
        /// First mixes the cell point's random colour into the foreground by the random colour
        /// amount, then blends that result with the background by val, as ResultColour does; at
        /// amount 1 the point colour replaces the foreground entirely.
        /// </summary>
        ColorBgra RandomResultColour(double val, Point closestPoint)
        {
            ColorBgra retCol = new ColorBgra();
            double randR = (double)closestPoint.R * paramRandomColourAmount + (double)paramForeground.R * (1 - paramRandomColourAmount);
            double randG = (double)closestPoint.G * paramRandomColourAmount + (double)paramForeground.G * (1 - paramRandomColourAmount);
            double randB = (double)closestPoint.B * paramRandomColourAmount + (double)paramForeground.B * (1 - paramRandomColourAmount);
            retCol.R = (byte)((double)paramBackground.R * val + randR * (1 - val));
            retCol.G = (byte)((double)paramBackground.G * val + randG * (1 - val));
            retCol.B = (byte)((double)paramBackground.B * val + randB * (1 - val));
            retCol.A = (byte)255;
            return retCol;
        }

        /// <summary>
        /// Same blend as the Point overload, but it takes an already blended colour, such as the
        /// two-point mix from Render.
        /// </summary>
        ColorBgra RandomResultColour(double val, ColorBgra col)
        {
            ColorBgra retCol = new ColorBgra();
            double randR = (double)col.R * paramRandomColourAmount + (double)paramForeground.R * (1 - paramRandomColourAmount);
            double randG = (double)col.G * paramRandomColourAmount + (double)paramForeground.G * (1 - paramRandomColourAmount);
            double randB = (double)col.B * paramRandomColourAmount + (double)paramForeground.B * (1 - paramRandomColourAmount);
            retCol.R = (byte)((double)paramBackground.R * val + randR * (1 - val));
            retCol.G = (byte)((double)paramBackground.G * val + randG * (1 - val));
            retCol.B = (byte)((double)paramBackground.B * val + randB * (1 - val));
            retCol.A = 255;
            return retCol;
        }

        /// <summary>
        /// Each axis gets the size divided by the spacing, rounded up; width 130 and spacing 50
        /// give (130 + 49) / 50 = 3 columns, and the last column reaches past the image edge.
        /// </summary>
        void CreatePoints()
        {
            int xPoints = (ImageWidth + paramCellSpacing - 1) / paramCellSpacing;
            int yPoints = (ImageHeight + paramCellSpacing - 1) / paramCellSpacing;

            Debug.Assert(xPoints > 0 && yPoints > 0);
            cellPoint = new Point[xPoints, yPoints];

            int halfSpacing = paramCellSpacing / 2;

            int pointCount = 0;
            // With the border option the outer ring of cells stays empty, and when the size is not
            // a multiple of the spacing the last filled column or row moves one further in.
            // Example: width 230 and spacing 50 give 5 columns; only columns 1 and 2 are filled,
            // at left 65 and 115, leaving 65 pixels clear on each side.
            int firstXPoint = paramBorder ? 1 : 0;
            int lastXPoint = xPoints - 1 - firstXPoint;
            if (paramBorder && ImageWidth % paramCellSpacing != 0) lastXPoint--;
            int firstYPoint = paramBorder ? 1 : 0;
            int lastYPoint = yPoints - 1 - firstYPoint;
            if (paramBorder && ImageHeight % paramCellSpacing != 0) lastYPoint--;
            // left tracks the pixel start of cell i; with the border it begins one spacing plus
            // the offset in, which matches the cell index computed in GetClosestPointVal.
            for (int i = firstXPoint, left = paramBorder ? (paramCellSpacing + cellOffsetX) : 0; i <= lastXPoint; i++, left += paramCellSpacing)
            {
                int centreX = left + halfSpacing;
                for (int j = firstYPoint, top = paramBorder ? (paramCellSpacing + cellOffsetY) : 0; j <= lastYPoint; j++, top += paramCellSpacing)
                {
                    int centreY = top + halfSpacing;

                    // Two random candidates are drawn inside the cell, and the one with the
                    // smaller Manhattan distance to the cell centre is kept, which pulls points
                    // toward the centres.
                    int point1X = left + random.Next(paramCellSpacing);
                    int point1Y = top + random.Next(paramCellSpacing);

                    int dist1 = Math.Abs(point1X - centreX) + Math.Abs(point1Y - centreY);

                    int point2X = left + random.Next(paramCellSpacing);
                    int point2Y = top + random.Next(paramCellSpacing);

                    int dist2 = Math.Abs(point2X - centreX) + Math.Abs(point2Y - centreY);

                    if (dist2 < dist1)
                    {
                        point1X = point2X;
                        point1Y = point2Y;
                    }

                    // A candidate in the part of an edge cell that lies past the image is dropped,
                    // and that slot stays empty.
                    if (point1X < ImageWidth && point1Y < ImageHeight)
                    {
                        cellPoint[i, j] = new Point(point1X, point1Y, random);
                        pointCount++;
                    }
                }
            }
            // If nothing was placed, one point anywhere in the image goes into slot 0,0 so the
            // grid is never entirely empty. Example: with the border on, width 130 and spacing 50
            // leave no column to fill.
            if (pointCount == 0)
            {
                cellPoint[0, 0] = new Point(random.Next(ImageWidth), random.Next(ImageHeight), random);
            }
        }

        /// <summary>
        /// Searches the pixel's own cell and up to two cells on either side on each axis, or the
        /// whole axis when it has 5 cells or fewer, and keeps the two smallest squared distances.
        /// </summary>
        double GetClosestPointVal(int xpos, int ypos, out Point closestPoint, out Point secondClosestPoint)
        {
            int closestDistSq = int.MaxValue;
            int secondClosestDistSq = int.MaxValue;
            Point cp, scp;
            cp = new Point();
            scp = new Point();

            // Removing the border offset before dividing maps a pixel to the same cell index
            // CreatePoints used. Example: x 100, offset 15 and spacing 50 give index 1.
            int xp = (xpos - cellOffsetX) / paramCellSpacing;
            int yp = (ypos - cellOffsetY) / paramCellSpacing;

            int xpStart;
            int ypStart;
            int xpEnd;
            int ypEnd;

            if (cellXPoints <= 5)
            {
                xpStart = 0;
                xpEnd = cellXPoints - 1;
            }
            else
            {
                // These indices may fall outside the grid; CheckCloserPoint wraps them or, with
                // the border on, ignores them.
                xpStart = xp - 2;
                xpEnd = xp + 2;
            }
            if (cellYPoints <= 5)
            {
                ypStart = 0;
                ypEnd = cellYPoints - 1;
            }
            else
            {
                ypStart = yp - 2;
                ypEnd = yp + 2;
            }

            for (int x = xpStart; x <= xpEnd; x++)
            {
                for (int y = ypStart; y <= ypEnd; y++)
                {
                    CheckCloserPoint(xpos, ypos, x, y, ref closestDistSq, ref secondClosestDistSq, ref cp, ref scp);
                }
            }

            // When only one point is found, the second distance falls back to the first, so
            // SecondNearest returns the nearest distance and SecondDiff returns zero.
            if (secondClosestDistSq == int.MaxValue) secondClosestDistSq = closestDistSq;

            closestPoint = cp;
            secondClosestPoint = scp;

            // Example: squared distances 16 and 64 give 4 for Nearest, 8 for SecondNearest, 4 for
            // SecondDiff, and sqrt(80) * 0.7, about 6.26, for RootSumSquares.
            switch (paramMethod)
            {
                case Method.SecondNearest:
                    return Math.Sqrt((double)secondClosestDistSq);
                case Method.SecondDiff:
                    return Math.Sqrt((double)secondClosestDistSq) - Math.Sqrt((double)closestDistSq);
                case Method.RootSumSquares:
                    return Math.Sqrt((double)(closestDistSq + secondClosestDistSq)) * 0.7;
                default:
                    return Math.Sqrt((double)closestDistSq);
            }
        }

        /// <summary>
        /// Updates the running two nearest points with the point in one cell; empty or skipped
        /// cells leave them unchanged.
        /// </summary>
        void CheckCloserPoint(int xpos, int ypos, int cellX, int cellY, ref int closest, ref int secondClosest, ref Point closestPoint, ref Point secondClosestPoint)
        {

            // Out-of-range indices are skipped when the border is on and wrapped around the grid
            // otherwise; for example, index -1 on a 10-column grid becomes 9.
            if (cellX < 0 || cellX >= cellXPoints)
            {
                if (paramBorder) return;
                while (cellX < 0) cellX += cellXPoints;
                while (cellX >= cellXPoints) cellX -= cellXPoints;
            }
            if (cellY < 0 || cellY >= cellYPoints)
            {
                if (paramBorder) return;
                while (cellY < 0) cellY += cellYPoints;
                while (cellY >= cellYPoints) cellY -= cellYPoints;
            }

            // Point is a struct, so the shift below changes only this local copy and not the grid.
            Point point = cellPoint[cellX, cellY];

            if (point.Exists)
            {
                if (!paramBorder)
                {
                    // Without the border, a point more than half the image away is moved by one
                    // full width or height, so the distance is measured across the nearer edge and
                    // the texture wraps. Example: with width 200, pixel x 190 and point x 5, the
                    // point is treated as x 205, 15 away.
                    if (point.X - xpos > ImageWidthOn2) point.X -= ImageWidth; else if (xpos - point.X > ImageWidthOn2) point.X += ImageWidth;
                    if (point.Y - ypos > ImageHeightOn2) point.Y -= ImageHeight; else if (ypos - point.Y > ImageHeightOn2) point.Y += ImageHeight;
                }

                int dist = distSquaredDelegate(xpos, ypos, point.X, point.Y);

                // A new nearest point demotes the old nearest to second. Equal distances do not
                // replace the current point, so the first point found among ties is kept.
                if (dist < closest)
                {
                    secondClosest = closest;
                    secondClosestPoint = closestPoint;

                    closest = dist;
                    closestPoint = point;
                }
                else if (dist < secondClosest)
                {
                    secondClosest = dist;
                    secondClosestPoint = point;
                }
            }
        }

        /// <summary>
        /// Any value other than the three named metrics gets the Euclidean version.
        /// </summary>
        DistSquaredDelegate GetDistSquaredDelegate(Metric metric)
        {
            switch (metric)
            {
                case Metric.Manhattan:
                    return new DistSquaredDelegate(ManhattanDistanceSquared);
                case Metric.Chebyshev:
                    return new DistSquaredDelegate(ChebyshevDistanceSquared);
                case Metric.Combined:
                    return new DistSquaredDelegate(CombinedDistanceSquared);
                default:
                    return new DistSquaredDelegate(EuclideanDistanceSquared);
            }
        }

        int EuclideanDistanceSquared(int x1, int y1, int x2, int y2)
        {
            return Square(x1 - x2) + Square(y1 - y2);
        }

        //Manhattan distance is squared so that it should be the average equal to an euclidean circle.  Dividing the results of the reverse sqrt only gives the right values when the average =~ euclidean circle.
        int ManhattanDistanceSquared(int x1, int y1, int x2, int y2)
        {
            // Integer division truncates after the scaling. Example: dx 3 and dy 3 give 6 * 5 / 6
            // = 5, so the result is 25, against 18 for Euclidean.
            return Square((Math.Abs(x1 - x2) + Math.Abs(y1 - y2)) * (5) / (6));
        }

        int ChebyshevDistanceSquared(int x1, int y1, int x2, int y2)
        {
            // Example: dx 3 and dy 3 give 3 squared, which is 9.
            return Square(Max(Math.Abs(x1 - x2), Math.Abs(y1 - y2)));
        }

        int CombinedDistanceSquared(int x1, int y1, int x2, int y2)
        {
            // Weighted mix of the three squared distances, truncated to int. Example: dx 3 and dy
            // 3 give 9 * 0.4 + 18 * 0.2 + 25 * 0.4 = 17.2, returned as 17.
            double combDistSquare =
                (double)ChebyshevDistanceSquared(x1, y1, x2, y2) * 0.4 +
                (double)EuclideanDistanceSquared(x1, y1, x2, y2) * 0.2 +
                (double)ManhattanDistanceSquared(x1, y1, x2, y2) * 0.4;
            return (int)combDistSquare;
        }

        double Square(double x)
        {
            return x * x;
        }

        int Square(int x)
        {
            return x * x;
        }

        int Cube(int x)
        {
            return x * x * x;
        }

        int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        double Max(double a, double b)
        {
            return a > b ? a : b;
        }

        ColorBgra GetPrimaryColour()
        {
            // Builds an opaque copy of the primary colour, dropping its alpha, to serve as the
            // Foreground default.
            return ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255);
        }

        ColorBgra GetSecondaryColour()
        {
            return ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255);
        }
    }
    #endregion

    /// <summary>
    /// Feature point holding its position and the random colour used by the random colour option; a
    /// default value has Exists false and marks an empty cell.
    /// </summary>
    internal struct Point
    {
        public bool Exists;
        public int X;
        public int Y;
        public byte R;
        public byte G;
        public byte B;

        public Point(int xval, int yval, Random random)
        {
            Exists = true;
            X = xval;
            Y = yval;
            // Draws again until at least one channel is 80 or more, so no point gets a colour with
            // all three channels below 80.
            do
            {
                R = (byte)(random.Next(256));
                G = (byte)(random.Next(256));
                B = (byte)(random.Next(256));
            } while (R < 80 && G < 80 && B < 80);
        }
    }
}
