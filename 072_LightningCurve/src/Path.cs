using System;
using System.Collections.Generic;

namespace LightningCurve
{
    /// <summary>
    /// Holds one jagged stroke as an ordered list of centre points with per-point radii, plus the
    /// cap and lightness settings needed to shade pixels near it.
    /// </summary>
    class Path
    {
        /// A struct in the path that holds a point in the path and 
        /// the widths of the path at that point.
        private struct PathPoint
        {
            public Point P { get; private set; }
            public double HalfWidth { get; private set; }
            public double HalfWidthSquared { get; private set; }

            // Used to determine the interior top-left and bottom-right points 
            // (with respect to path direction) for drawing the dominant level.
            // Inner is where all pixels are on dominant level (255).
            public double HalfInnerWidthSquared { get; private set; }

            // Used to determine the outer top-left and bottom-right points 
            // (with respect to path direction) for drawing the rest of the levels.
            // Outer is where no pixels are drawn (0).
            public double HalfOuterWidthSquared { get; private set; }

            public PathPoint(Point pVal, double halfWidthVal,
                double halfWidthSquaredVal, double halfInnerWidthSquaredVal,
                double halfOuterWidthSquaredVal)
                : this()
            {
                P = pVal;
                HalfWidth = halfWidthVal;
                HalfWidthSquared = halfWidthSquaredVal;
                HalfInnerWidthSquared = halfInnerWidthSquaredVal;
                HalfOuterWidthSquared = halfOuterWidthSquaredVal;
            }
        }

        /// <summary>
        /// Squared distance, so points closer than about 0.707 pixels count as coincident; it stops
        /// both the midpoint subdivision and the curve subdivision from recursing forever.
        /// </summary>
        private const double MinDistApartSquared = 0.5;    // min distance between first and last points in path

        #region Member Variables

        private List<PathPoint> pathPoint;

        private int roundStartIndex;
        private int roundEndIndex;

        private double halfDisplacement;
        private double distThreshold;

        private Random random;

        #endregion

        #region Properties

        public CapStyle StartCapStyle { get; private set; }
        public CapStyle EndCapStyle { get; private set; }

        /// <summary>
        /// The index at which going line-wise it is possible to find a point intersecting the left boundary of the line section of width "startWidth".
        /// </summary>
        public int StartWidthWiseLimit { get; private set; }

        /// <summary>
        /// The index at which going line-wise it is possible to find a point intersecting the left boundary of the line section of width "endWidth".
        /// </summary>
        public int EndWidthWiseLimit { get; private set; }

        public int NumPoints
        {
            get { return pathPoint.Count; }
        }

        /// <summary>
        /// Gives optimal Colour Bias to be used, depending on Colour Use Type.
        /// </summary>
        public double ColourBias { get; private set; }
        public double StartLightness { get; private set; }
        public double EndLightness { get; private set; }

        public Point this[int index]
        {
            get { return pathPoint[index].P; }
        }

        /// <summary>The length of the path in pixels, based on its points.</summary>
        public double PhysicalLength { get; private set; }

        public double MaxOuterRadius { get; private set; }

        #endregion

        public double RadiusAt(int index)
        {
            return pathPoint[index].HalfWidth;
        }

        public double RadiusSquaredAt(int index)
        {
            return pathPoint[index].HalfWidthSquared;
        }

        public double InnerRadiusSquaredAt(int index)
        {
            return pathPoint[index].HalfInnerWidthSquared;
        }

        public double OuterRadiusSquaredAt(int index)
        {
            return pathPoint[index].HalfOuterWidthSquared;
        }

        #region Constructor

        public Path()
        {
        }

        /// <summary>
        /// Creates a transformed version of the path that is used to cache a transformed enumeration of the
        /// path over TotalAngleFractionSteps and TotalRadiusSteps are series of transformations.
        /// </summary>
        /// <param name="oldPath">Path on which transformed path is based.</param>
        /// <param name="mat">Path transformation matrix.</param>
        /// <param name="colourBias">Colour Bias to set the transformed path to.</param>
        public void CreateTransformed(Path oldPath, Matrix2D mat, double colourBias)
        {
            ColourBias = colourBias;
            StartCapStyle = oldPath.StartCapStyle;
            EndCapStyle = oldPath.EndCapStyle;
            StartWidthWiseLimit = oldPath.StartWidthWiseLimit;
            EndWidthWiseLimit = oldPath.EndWidthWiseLimit;
            roundStartIndex = oldPath.roundStartIndex;
            roundEndIndex = oldPath.roundEndIndex;
            StartLightness = oldPath.StartLightness;
            EndLightness = oldPath.EndLightness;
            MaxOuterRadius = oldPath.MaxOuterRadius;

            int num = oldPath.pathPoint.Count;
            pathPoint = new List<PathPoint>();
            pathPoint.Capacity = num;

            for (int i = 0; i < num; i++)
            {
                PathPoint pp = oldPath.pathPoint[i];
                Point pt = pp.P;
                // transform pt:
                mat.Transform(ref pt);
                pathPoint.Add(new PathPoint(pt,
                    pp.HalfWidth,
                    pp.HalfWidthSquared,
                    pp.HalfInnerWidthSquared,
                    pp.HalfOuterWidthSquared));
            }

            // calculate the length of the curve
            UpdatePhysicalLength();
        }

        /// <summary>
        /// Calculates how long the path is in pixels, based on its points.
        /// </summary>
        private void UpdatePhysicalLength()
        {
            PhysicalLength = 0;
            for (int i = 1; i < pathPoint.Count; i++)
                PhysicalLength += pathPoint[i - 1].P.Distance(pathPoint[i].P);
        }

        /// <summary>
        /// Same as the list-based overload but for the working linked list, used before pathPoint
        /// exists; an empty or single-point list gives a length of zero.
        /// </summary>
        private void UpdatePhysicalLength(LinkedList<Point> points)
        {
            PhysicalLength = 0;
            if (points.Count > 1)
            {
                // for every point in the path i
                LinkedListNode<Point> lli = points.First;
                for (LinkedListNode<Point> llj = lli.Next; llj != null; llj = llj.Next)
                {
                    PhysicalLength += lli.Value.Distance(llj.Value);
                    lli = llj;
                }
            }
        }

        /// <summary>
        /// Transforms all pixel locations of points using matrix (preserving all other settings).
        /// </summary>
        /// <param name="mat">Transformation matrix.</param>
        private void TransformAllPoints(Matrix2D mat)
        {
            for (int i = 0; i < pathPoint.Count; i++)
            {
                PathPoint pp = pathPoint[i];
                Point pt = pp.P;
                mat.Transform(ref pt);
                pathPoint[i] = new PathPoint(pt, pp.HalfWidth,
                    pp.HalfWidthSquared,
                    pp.HalfInnerWidthSquared,
                    pp.HalfOuterWidthSquared);
            }

            // calculates physical length
            UpdatePhysicalLength();
        }

        /// <summary>
        /// Transforms all pixel locations of points using matrix (preserving all other settings).
        /// </summary>
        /// <param name="points">Input points to be transformed.</param>
        /// <param name="mat">Transformation matrix.</param>
        private static void TransformPoints(LinkedList<Point> points, Matrix2D mat)
        {
            for (LinkedListNode<Point> lli = points.First; lli != null; lli = lli.Next)
            {
                Point pt = lli.Value;
                mat.Transform(ref pt);
                lli.Value = pt;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a path based off the spepfied parameters.
        /// </summary>
        /// <param name="p1">first point</param>
        /// <param name="p2">second point</param>
        /// <param name="displacement">maximum perpenticular distance a point can be sideways from p1-p2</param>
        /// <param name="smoothness">amount of smoothness of the path</param>
        /// <param name="startStyle">style of path start</param>
        /// <param name="endStyle">style of path end</param>
        /// <param name="colourBias">Colour Bias [0,1] (1=start lightness, 0=end lightness)</param>
        /// <param name="curve">curving amount in radians (negative means clockwise)</param>
        /// <param name="twist">twist amount in radians</param>
        /// <param name="coil">timing coil amount in radians</param>
        /// <param name="coilActive">whether coiling is applied</param>
        /// <param name="curveAwayFromEndpoint">curve toward second endpoint (opposite to first)</param>
        /// <param name="rnd">random number generator</param>
        /// <param name="finalTransform">last transform for path</param>
        public void Create(Point p1, Point p2,
            double displacement, double smoothness,
            double startWidth, double endWidth,
            CapStyle startStyle, CapStyle endStyle,
            double startLightness, double endLightness,
            double colourBias,
            double curve, double twist, double coil, bool coilActive,
            bool curveAwayFromEndpoint,
            Random rnd,
            Matrix2D finalTransform)
        {
            this.StartLightness = startLightness;
            this.EndLightness = endLightness;
            this.ColourBias = colourBias;

            this.StartCapStyle = startStyle;
            this.EndCapStyle = endStyle;

            // Create a doubly-linked list of points on path from p1 to p2.
            LinkedList<Point> points = new LinkedList<Point>();

            // The start point is always kept, so even when both endpoints coincide the path has
            // one point and the width setup below still runs.
            LinkedListNode<Point> lln1 = points.AddFirst(p1);

            if (!p1.SameAs(p2))
            {
                LinkedListNode<Point> lln2 = points.AddLast(p2);

                // Endpoints within about 0.707 pixels keep just the two endpoints, skipping
                // subdivision, smoothing and curving.
                if (p1.DistanceSquared(p2) > MinDistApartSquared)
                {
                    double dist = p1.Distance(p2);
                    halfDisplacement = displacement * 0.5;
                    // Smoothness scales the stop distance: with a 200 pixel span and smoothness
                    // 0.05, segments stop splitting once shorter than 10 pixels.
                    distThreshold = smoothness * dist;
                    random = rnd;

                    // Create the path.
                    CreateSection(points, lln1, lln2, dist);

                    bool applyTransform = false;

                    // Apply final transform.
                    if (!finalTransform.IsIdentity())
                    {
                        TransformPoints(points, finalTransform);
                        applyTransform = true;
                    }

                    // Apply a curve fit if necessary first.
                    if (applyTransform || smoothness > 0.0)
                        InterpolateCurve(points);

                    // Add curve, twist, and coil if necessary.
                    AddCurveTwistCoil(points, curve, twist, coil, coilActive, curveAwayFromEndpoint);
                }
            }

            // Set path thickness with width(s) and cap style(s).
            SetPathPoints(points, startWidth, endWidth);

            // Get path limits to smooth transition at ends.
            GetWidthWiseLimits();
        }

        /// <summary>
        /// Precalculates indices for ends of line, to smooth transition at ends (inward width-wise).
        /// </summary>
        private void GetWidthWiseLimits()
        {
            double distSquared;
            int end = pathPoint.Count - 1;
            int half = pathPoint.Count / 2;

            if (StartCapStyle == CapStyle.Round || StartCapStyle == CapStyle.Flat)
            {
                Point p1 = pathPoint[0].P;
                int i = 0;
                for (; i < half; i++)
                {
                    distSquared = pathPoint[i].P.DistanceSquared(p1);
                    if (distSquared > pathPoint[i].HalfWidthSquared)
                        break;
                }
                StartWidthWiseLimit = i;
            }
            else
            {
                // Other cap styles use the very ends as their limits.
                StartWidthWiseLimit = 0;
            }

            if (EndCapStyle == CapStyle.Round || EndCapStyle == CapStyle.Flat)
            {
                Point p2 = pathPoint[end].P;
                int i = end;
                for (; i > half; i--)
                {
                    distSquared = pathPoint[i].P.DistanceSquared(p2);
                    if (distSquared > pathPoint[i].HalfWidthSquared)
                        break;
                }
                EndWidthWiseLimit = i;
            }
            else
            {
                EndWidthWiseLimit = end;
            }
        }

        /// <summary>
        /// Gets the distance the point in points that's furthest (outliner) from fromPoint.
        /// </summary>
        /// <param name="points">List of points.</param>
        /// <param name="fromPoint">From point (relative to point in list).</param>
        /// <param name="furthestDist">Outputs distance to outliner, by ref.</param>
        /// <returns>The orthest point (outliner), by var.</returns>
        private Point FindFurthestPoint(LinkedList<Point> points, Point fromPoint, out double furthestDist)
        {
            Point p = new Point();
            double maxDist = -1;
            for (LinkedListNode<Point> lln = points.First; lln != null; lln = lln.Next)
            {
                double dist = fromPoint.DistanceSquared(lln.Value);
                if (dist > maxDist)
                {
                    maxDist = dist;
                    p = lln.Value;
                }
            }
            furthestDist = Math.Sqrt(maxDist);
            return p;
        }

        /// <summary>
        /// Adds curve, twist, and coil to points (if needed).
        /// </summary>
        /// <param name="points">Centre points of line section.</param>
        /// <param name="curve">Curve amount.</param>
        /// <param name="twist">Twist amount (radians).</param>
        /// <param name="coil">Coil amount (radians).</param>
        /// <param name="coilActive">Is coil activated?.</param>
        /// <param name="awayFromEndpoint">Curve/twist/coil away from end?.</param>
        private void AddCurveTwistCoil(LinkedList<Point> points,
            double curve, double twist, double coil,
            bool coilActive, bool awayFromEndpoint)
        {
            // At least three points are needed because the walk below starts from the third node.
            if (points.Count < 3 || curve == 0 && twist == 0 && coil == 0)
                return;

            // Angle using only endpoints (of path yet to expand).
            Point endPoint = points.First.Value;
            Point leadPoint = points.Last.Value;

            double endAngle = endPoint.AngleTo(leadPoint);
            double endDist = endPoint.Distance(leadPoint);

            // Cubing keeps the sign and makes small settings gentle: 0.5 becomes 0.125, while 2
            // becomes 8.
            curve = curve * curve * curve;
            twist = twist * twist * twist;
            coil = coil * coil * coil;

            // Thickness of the line is reduced.
            const double TransformFactor = 0.9255;

            UpdatePhysicalLength(points);

            // Dividing by the path length makes the total bend roughly independent of how long the
            // stroke is; twist divides by the squared length because it grows the bend rate along
            // the walk.
            double angleDelta = curve * 0.01 * Math.PI * 2.0 / PhysicalLength * 100.0 * 5.0 * TransformFactor;
            double angleDelta2 = twist * 0.0001 * Math.PI * 2.0 / Helper.Square(PhysicalLength) * 100000.0
                * TransformFactor;

            double gamma = 0;

            // The frequency stays zero, so the sine term is always 0 and the coil multiplier stays
            // at 1 even when coiling is active.
            double freq = 0.0;

            // Going along the points in polyline, curve them (and twist and coil them if possible).
            Point a, p = points.First.Next.Value;
            double physDist = points.First.Value.Distance(p);
            double multiplier = 1;     // for coiling rate
            // Each point is rebuilt from the already moved previous node using the original
            // segment length and a turned direction, so bends accumulate along the path while
            // segment lengths are kept.
            for (LinkedListNode<Point> node = points.First.Next.Next; node != null; node = node.Next)
            {
                a = p;
                p = node.Value;
                double dist = p.Distance(a);

                if (coilActive)
                    multiplier = 1.0 + Math.Sin(physDist * freq) * 0.5;

                physDist += dist;
                gamma += angleDelta * dist * multiplier;
                angleDelta += angleDelta2 * dist * multiplier;

                double angle = a.AngleTo(p) + gamma;
                Point prev = node.Previous.Value;
                node.Value = new Point(
                    prev.X + dist * Math.Cos(angle),
                    prev.Y + dist * Math.Sin(angle));
            }
            // warp to fit between end points (don't scale or rotate toward midpoint)
            double maxDist;
            Point maxDistPoint = FindFurthestPoint(points, endPoint, out maxDist);
            // Scales the bent path about its first point so that its furthest point lands as far
            // away as the original last endpoint; the zero checks avoid dividing by zero.
            if (endDist != 0 && maxDist != 0)
            {
                // scale:
                double scale = endDist / maxDist;

                // rotate:
                double maxAngle = endPoint.AngleTo(maxDistPoint);
                // When not curving away, rotates back by the drift of the furthest point so the
                // stroke points at the original end again.
                double theta = awayFromEndpoint ? 0 : maxAngle - endAngle;

                Matrix2D firstTranslator = Matrix2D.TranslationMatrix(-endPoint.X, -endPoint.Y);
                Matrix2D secondTranslator = Matrix2D.TranslationMatrix(endPoint.X, endPoint.Y);
                Matrix2D rotation = Matrix2D.RotationMatrix(theta);
                Matrix2D scaleMat = Matrix2D.ScaleMatrix(scale);
                // Applied right to left: move the first point to the origin, rotate, scale, then
                // move back.
                Matrix2D transformMatrix = secondTranslator.Times(scaleMat).Times(rotation).Times(firstTranslator);
                TransformPoints(points, transformMatrix);

                // rebuild curve because after the curve, twist, and coil (motion correction)
                // the curve is no longer smooth due to uneven lengths
                if (scale > 1)
                    InterpolateCurve(points);
            }
        }

        /// <summary>
        /// Sets path points in pathPoint list (thickness included).
        /// </summary>
        /// <param name="points">Input points in path.</param>
        /// <param name="startWidth">Starting width of path.</param>
        /// <param name="endWidth">Ending width of path.</param>
        private void SetPathPoints(LinkedList<Point> points, double startWidth, double endWidth)
        {
            UpdatePhysicalLength(points);
            // One pixel beyond the larger full width, a safe bound for the outer shading radius at
            // any point.
            MaxOuterRadius = Helper.Max(startWidth, endWidth) + 1;

            bool userWidthsSame = startWidth == endWidth;
            double startHalfWidth = startWidth * 0.5;
            double endHalfWidth = endWidth * 0.5;
            double halfWidthsDiff = endHalfWidth - startHalfWidth;
            // Kept as a double so i / count below is a real fraction; the last point reaches
            // (n-1)/n rather than 1.
            double count = points.Count;

            // Fraction of the path after which a short sharp end begins tapering, never below 0.5.
            // The start limit is mirrored as one minus that value.
            double endSharpLimit = CalcEndSharpLimit(count, endWidth);
            double startSharpLimit = 1.0 - CalcEndSharpLimit(count, startWidth);
            roundStartIndex = 0;
            roundEndIndex = points.Count - 1;

            pathPoint = new List<PathPoint>();
            pathPoint.Capacity = points.Count;
            double halfWidthSquared, i = 0;

            // Go through every point.
            for (var node = points.First; node != null; node = node.Next)
            {
                double div = i / count;
                // Width is interpolated linearly: from 10 to 20 pixels, the point at 30 percent of
                // the path gets a half width of 6.5.
                double halfWidth = userWidthsSame ? startHalfWidth : startHalfWidth + halfWidthsDiff * div;
                double currHalfWidth = halfWidth;

                // Adjust half width according to cap style.
                if (div < 0.5)
                {
                    if (StartCapStyle == CapStyle.LongSharp || StartCapStyle == CapStyle.Leaf)
                    {
                        double d = div;
                        if (StartCapStyle == CapStyle.Leaf)
                            d = d * 0.96 + 0.02;
                        // A parabola that is 0 at both ends and 1 in the middle, so long sharp
                        // caps taper over the whole half of the path; with Leaf the input is
                        // pulled in from the ends and the result squared, giving a thinner,
                        // rounder leaf.
                        d = 1 - 4 * Helper.Square(d - 0.5);
                        if (StartCapStyle == CapStyle.Leaf)
                            d *= d;
                        currHalfWidth *= d;
                    }
                    else if (StartCapStyle == CapStyle.ShortSharp && div < startSharpLimit)
                    {
                        // Goes from 1 at the start to 0 at the start limit; 1 - d*d then widens
                        // the stroke quickly near the tip.
                        double d = (startSharpLimit - div) / startSharpLimit;
                        if (StartCapStyle == CapStyle.ShortSharp)
                            d = 1 - d * d;
                        else
                            d = 1 - d;
                        currHalfWidth *= d;
                    }
                }
                else
                {
                    if (EndCapStyle == CapStyle.LongSharp || EndCapStyle == CapStyle.Leaf)
                    {
                        double d = div;
                        if (EndCapStyle == CapStyle.Leaf)
                            d = d * 0.96 + 0.02;
                        d = 1 - 4 * Helper.Square(d - 0.5);
                        if (EndCapStyle == CapStyle.Leaf)
                            d *= d;
                        currHalfWidth *= d;
                    }
                    else if (EndCapStyle == CapStyle.ShortSharp && div > endSharpLimit)
                    {
                        // Mirrors the start taper: 0 at the end limit rising to 1 at the very end.
                        double d = (div - endSharpLimit) / (1 - endSharpLimit);
                        d = 1 - d * d;
                        currHalfWidth *= d;
                    }
                }

                // A half width of 0.5 keeps every point at least one pixel thick whatever the cap
                // taper gives.
                if (currHalfWidth < 0.5)        // don't allow the thickness to go below 1
                    currHalfWidth = 0.5;
                halfWidthSquared = currHalfWidth * currHalfWidth;

                // Inner and outer points are alternates of centre point determining which level to draw for fill.
                double d1 = currHalfWidth - 1;
                if (d1 < 0)
                    d1 = 0;
                double d2 = currHalfWidth + 1;

                // Add it to list
                pathPoint.Add(new PathPoint(node.Value, currHalfWidth, halfWidthSquared, d1 * d1, d2 * d2));
                i++;
            }

            // In some cases we need to know the indices where we switch between round and flat/squared caps:
            if (StartCapStyle == CapStyle.Round || EndCapStyle == CapStyle.Round)
                SetRoundStartEndIndex();
        }

        /// <summary>
        /// Gets indices to where transitions are from round caps to flat caps on start and/or end of path.
        /// </summary>
        private void SetRoundStartEndIndex()
        {
            if (pathPoint.Count <= 2)
            {
                System.Diagnostics.Debug.Assert(pathPoint.Count > 0);
                roundStartIndex = 0;
                roundEndIndex = pathPoint.Count - 1;
                return;
            }

            int end = pathPoint.Count - 1;

            if (StartCapStyle == CapStyle.Round)
            {
                // Get "roundStart". Go through every point.
                bool success = false;
                if (pathPoint.Count > 2)
                {
                    Point p1 = pathPoint[0].P;
                    for (int i = 1; i < pathPoint.Count; i++)
                    {
                        PathPoint pp1 = pathPoint[i];
                        Point p2 = pp1.P;
                        double distSquaredP1P2 = p2.DistanceSquared(p1);
                        if (distSquaredP1P2 > pp1.HalfWidthSquared)
                        {
                            roundStartIndex = i - 1;
                            success = true;
                            break;
                        }
                    }
                }
                if (!success)
                {
                    // When every point lies within the cap radius of the start, the whole path
                    // counts as cap.
                    roundStartIndex = end;
                }
            }

            if (EndCapStyle == CapStyle.Round)
            {
                // Get "roundEnd". Go through every point.
                bool success = false;
                if (pathPoint.Count > 2)
                {
                    Point p1 = pathPoint[end].P;
                    for (int i = end - 1; i >= 0; i--)
                    {
                        PathPoint pp1 = pathPoint[i];
                        double distSquaredP1P2 = pp1.P.DistanceSquared(p1);
                        if (distSquaredP1P2 > pp1.HalfWidthSquared)
                        {
                            roundEndIndex = i + 1;
                            success = true;
                            break;
                        }
                    }
                }
                if (!success)
                {
                    roundEndIndex = 0;
                }

                // Fix condition where start index is to the right of end index.
                // Only do this if start is "round", because that means that end
                // is round as well, so there's a possibility it's wrong and we can set it to default.
                if (StartCapStyle == CapStyle.Round && roundStartIndex > roundEndIndex)
                {
                    roundStartIndex = 0;
                    roundEndIndex = end;
                }
            }
        }

        // Used to limit the sharpness of the sharp caps.
        private double CalcEndSharpLimit(double num, double width)
        {
            double endSharpLimit = 0.5;
            double physicalLength = PhysicalLength;
            // Guards the division below and avoids a limit past the end on short paths.
            if (physicalLength * 4.0 > width)
            {
                endSharpLimit = (physicalLength - width * 0.5 * 4.0) / physicalLength;
                if (endSharpLimit < 0.5)
                    endSharpLimit = 0.5;
            }
            return endSharpLimit;
        }

        /// <summary>
        /// Create a section (operation on points is recursive).
        /// </summary>
        /// <param name="points">List of points to be expanded upon.</param>
        /// <param name="node1">First node in points.</param>
        /// <param name="node2">Second node in points.</param>
        /// <param name="dist">Distance between node1 and node2.</param>
        private void CreateSection(LinkedList<Point> points, LinkedListNode<Point> node1, LinkedListNode<Point> node2, double dist)
        {
            Point p1 = node1.Value, p2 = node2.Value;

            // Calculate new point in middle of line p1p2.
            Point pointMid = new Point((p1.X + p2.X) * 0.5, (p1.Y + p2.Y) * 0.5);
            Point pointOffsetter = new Point(p2.X - p1.X, p2.Y - p1.Y);
            pointOffsetter.Normalise();
            pointOffsetter.Rotate90();

            // Squaring biases the offsets toward small values, so most new points lie near the
            // midpoint and only a few jag far out.
            double scale = Helper.Square(random.NextDouble());
            if (random.Next(100) < 50)  // flip
                scale = -scale;

            // The offset is proportional to the segment length, so each finer level jags less in
            // pixels and the shape looks alike at every scale.
            pointOffsetter.Scale(scale * halfDisplacement * dist);

            // Create and insert point into list.
            Point newPoint = new Point(pointMid.X + pointOffsetter.X,
                pointMid.Y + pointOffsetter.Y);
            // Insertion keeps the list in path order, since the new node always goes between its
            // two parents.
            LinkedListNode<Point> llnNewPoint = points.AddAfter(node1, newPoint);

            // Recursively modify parts that compose the new line
            // until the distance between any of the points are less than threshold set by smoothness.
            if (newPoint.DistanceSquared(p1) > MinDistApartSquared)
            {
                double distAfterCalc = newPoint.Distance(p1);
                if (distAfterCalc > distThreshold)
                    CreateSection(points, node1, llnNewPoint, distAfterCalc);
            }

            if (newPoint.DistanceSquared(p2) > MinDistApartSquared)
            {
                double distAfterCalc = newPoint.Distance(p2);
                if (distAfterCalc > distThreshold)
                    CreateSection(points, llnNewPoint, node2, distAfterCalc);
            }
        }

        /// <summary>
        /// Creates a curve from a point list.
        /// </summary>
        /// <param name="points">Input point list.</param>
        private void InterpolateCurve(LinkedList<Point> points)
        {
            if (points.Count <= 2)
            {
                if (points.Count == 2)
                {
                    System.Diagnostics.Debug.Assert(points.First.Value.DistanceSquared(points.Last.Value) <
                        MinDistApartSquared);
                }
                return;
            }

            LinkedListNode<Point> previous = null,
                p0 = points.First,
                p1 = p0.Next,
                p2 = p1.Next;

            Point startEndpoint = p2.Value,
                p0Point = p0.Value, p1Point = p1.Value, p2Point = p2.Value;
            Point endEndpoint = DetermineEndpoint(p0Point, p1Point, startEndpoint);
            Point finalEndEndpoint = DetermineEndpoint(points.Last.Value,
                points.Last.Previous.Value, points.Last.Previous.Previous.Value);

            bool bBreak = false, bFinished = false;
            while (!bBreak)
            {
                if (p0.Value.DistanceSquared(p1.Value) > MinDistApartSquared)
                {
                    DoCurve(endEndpoint, p0.Value, p1.Value, p2Point,
                        0.0, 1.0, points, p0, p1);
                }
                previous = p0;
                endEndpoint = previous.Value;
                p0 = p1;
                p1 = p2;
                if (bFinished)
                {
                    bBreak = true;
                }
                else if (p2 == points.Last)
                {
                    // For the last span the phantom end point stands in for the missing next
                    // neighbour; the loop makes one more pass and then stops.
                    p2Point = finalEndEndpoint;
                    bFinished = true;
                }
                else
                {
                    p2 = p2.Next;
                    p2Point = p2.Value;
                }
            }
        }

        /// <summary>
        /// Does curve between point p1 and p2.
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1">First End Point</param>
        /// <param name="p2">Second End Point</param>
        /// <param name="p3"></param>
        /// <param name="fromParam"></param>
        /// <param name="toParam"></param>
        /// <param name="points">List of points (where the focus is).</param>
        /// <param name="fromNode">Node of point list for first end point.</param>
        /// <param name="toNode">Node of point list for second end point.</param>
        private void DoCurve(Point p0, Point p1, Point p2, Point p3,
            double fromParam, double toParam, LinkedList<Point> points,
            LinkedListNode<Point> fromNode, LinkedListNode<Point> toNode)
        {
            // Splits the spline at the parameter midpoint and recurses into each half until
            // neighbouring samples are within the minimum distance.
            double midParam = (fromParam + toParam) * 0.5;
            double t = midParam,
                t2 = t * t,
                t3 = t * t2;

            // Uniform Catmull-Rom formula; at t = 0 it gives p1 and at t = 1 it gives p2, so the
            // fitted curve passes through the original points.
            double midX = ((-p0.X + 3.0 * (p1.X - p2.X) + p3.X) * t3
                + (2.0 * p0.X - 5.0 * p1.X + 4.0 * p2.X - p3.X) * t2
                + (-p0.X + p2.X) * t + 2.0 * p1.X) * 0.5;
            double midY = ((-p0.Y + 3.0 * (p1.Y - p2.Y) + p3.Y) * t3
                + (2.0 * p0.Y - 5.0 * p1.Y + 4.0 * p2.Y - p3.Y) * t2
                + (-p0.Y + p2.Y) * t + 2.0 * p1.Y) * 0.5;

            Point midPoint = new Point(midX, midY);

            LinkedListNode<Point> lln = points.AddAfter(fromNode, midPoint);

            Point fromPoint = fromNode.Value;
            if (fromPoint.DistanceSquared(midPoint) > MinDistApartSquared)
            {
                DoCurve(p0, p1, p2, p3, fromParam, midParam, points, fromNode, lln);
            }

            Point toPoint = toNode.Value;
            if (toPoint.DistanceSquared(midPoint) > MinDistApartSquared)
            {
                DoCurve(p0, p1, p2, p3, midParam, toParam, points, lln, toNode);
            }
        }

        /// <summary>
        /// Determines an endpoint by only needing 3 points,
        /// making the line p1p2p3 symmetrical with respect to one of its endpoints.
        /// </summary>
        /// <param name="p1">First point in math for determining endpoint.</param>
        /// <param name="p2">Second point in math for determining endpoint.</param>
        /// <param name="p3">Third point in math for determining endpoint.</param>
        /// <returns>The new endpoint.</returns>
        private Point DetermineEndpoint(Point p1, Point p2, Point p3)
        {
            // Calculate angles.
            Point o = new Point(p2.X - p1.X, p2.Y - p1.Y);
            Point q = new Point(p3.X - p2.X, p3.Y - p2.Y);
            double oleeuh = Math.Atan2(o.Y, o.X);
            double kyu = Math.Atan2(q.Y, q.X);
            // Reflects the direction of the second segment across the first, so the phantom point
            // mirrors the bend of the first three points.
            double ahhhh = Math.PI + 2.0 * oleeuh - kyu;
            double bleh = p2.Distance(p3);

            // Calculate new point to return.
            return new Point(
                (int)(p1.X + bleh * Math.Cos(ahhhh)),
                (int)(p1.Y + bleh * Math.Sin(ahhhh)));
        }
        #endregion

        #region Rendering

        /// <summary>
        /// Draws this particular dot in the path.
        /// </summary>
        /// <param name="x">X-coord. of point</param>
        /// <param name="y">Y-coord. of point</param>
        /// <param name="pointIndex">nearest point in the path to the point we're drawing</param>
        /// <param name="distSquared">distance from point (x, y) to the nearest point in path, squared</param>
        /// <returns>fill level of this point, from 0 to 255</returns>
        public byte GetLevel(double x, double y, int pointIndex, double distSquared)
        {
            // Pretend that nearPoint is actually near to the point (don't analyse too much)
            PathPoint nearPoint = pathPoint[pointIndex];
            if (distSquared > nearPoint.HalfOuterWidthSquared)
                return 0;

            // Change pointIndex and nearPoint if rounded endpoints are needed
            // (this is why pathPoint.Count > 2).
            if (StartCapStyle == CapStyle.Round && pointIndex < roundStartIndex)
            {
                pointIndex = roundStartIndex;
                nearPoint = pathPoint[roundStartIndex];
                distSquared = nearPoint.P.DistanceSquared(x, y);
                if (distSquared > nearPoint.HalfOuterWidthSquared)
                    return 0;
            }
            else if (EndCapStyle == CapStyle.Round && pointIndex > roundEndIndex)
            {
                pointIndex = roundEndIndex;
                nearPoint = pathPoint[roundEndIndex];
                distSquared = nearPoint.P.DistanceSquared(x, y);
                if (distSquared > nearPoint.HalfOuterWidthSquared)
                    return 0;
            }

            // Set some flags, such as whether or not the near point is the first or last point in path
            // and whether it has a flat cap style.
            bool isEndPoint =
                pointIndex == 0 && StartCapStyle == CapStyle.Flat ||
                pointIndex == pathPoint.Count - 1 && EndCapStyle == CapStyle.Flat;
            if (!isEndPoint && distSquared < nearPoint.HalfInnerWidthSquared)
                return 255;

            // Square the ends (chop closest thing of the thick lightning off)
            // to imitate flat cap style in any kind of thickness at any angle
            // and alllow for calculating square ends anywhere else besides ends of path.
            byte squareEndLevel = 255;
            // Flat ends are clipped by the square end test, and the final level is the lesser of
            // the clip and the coverage.
            if (isEndPoint)
            {
                squareEndLevel = GetSquareEndLevel(x, y, pointIndex);
                if (squareEndLevel == 0)
                    return 0;
            }

            /**********************
             * Calculate coverage.
             **********************/
            // To calculate fill level, check each point in a region to see if its inside an outline
            // around the point index (pointIndex).
            int runningTallyLevel = 0;

            // Go horizontally which checking if a point is in an outline.
            for (double yy = -0.5; yy < 0.51; yy += 1.0 / 6.0)
            {
                int i = 0;
                double xx = -0.5;
                for (; i < 7; i++)
                {
                    Point p = nearPoint.P;
                    double distSquaredPOthers = p.DistanceSquared(x + xx, y + yy);
                    if (distSquaredPOthers < nearPoint.HalfWidthSquared)
                    {
                        runningTallyLevel += 255;
                        int j = 6;
                        double x2 = 0.5;
                        for (; j > i; j--)
                        {
                            distSquaredPOthers = nearPoint.P.DistanceSquared(
                                x + x2, y + yy);
                            if (distSquaredPOthers < nearPoint.HalfWidthSquared)
                            {
                                for (; j > i; j--)
                                    runningTallyLevel += 255;
                                i = 7;
                                break;
                            }
                            x2 -= 1.0 / 6.0;
                        }
                    }
                    xx += 1.0 / 6.0;
                }
            }

            // 49 samples, so all covered gives 255.
            byte level = (byte)(runningTallyLevel / 49);
            if (isEndPoint)
                return Helper.Min(level, squareEndLevel);
            else
                return level;
        }

        /// <summary>
        /// Allow for square ending anywhere in the curve.
        /// Thickness is not reduced. Use an orientation and skew test.
        /// An idea to produce smooth ends at any angle.
        /// </summary>
        /// <param name="x">X-value.</param>
        /// <param name="y">Y-value.</param>
        /// <param name="pointIndex">Point Index.</param>
        /// <returns>Strength of square end level at that point.</returns>
        private byte GetSquareEndLevel(double x, double y, int pointIndex)
        {
            // Needs two points back from the end to get a direction.
            if (pathPoint.Count < 3)
                return 0;

            bool isStart = pointIndex == 0;
            int endMinus1 = pathPoint.Count - 1;

            Point p1 = new Point(x, y);
            if (isStart)
                p1.Subtract(pathPoint[0].P);
            else
                p1.Subtract(pathPoint[endMinus1].P);

            Point p2 = new Point();
            if (isStart)
            {
                // Direction is taken over two segments, from two points inward to the end, to
                // steady it against a jagged last step.
                p2.X = pathPoint[0].P.X - pathPoint[2].P.X;
                p2.Y = pathPoint[0].P.Y - pathPoint[2].P.Y;
            }
            else
            {
                p2.X = pathPoint[endMinus1].P.X - pathPoint[endMinus1 - 2].P.X;
                p2.Y = pathPoint[endMinus1].P.Y - pathPoint[endMinus1 - 2].P.Y;
            }

            if (p2.X == 0 && p2.Y == 0)
                return 0;

            p2.Normalise();
            double theta = p2.Dot(p1);
            if (theta < 1) // the point is crossing the plane at the end of the line
            {                 
                // level of filling of a pixel at end of the line 
                // is based on how perpendicular the direction vector of the line is to 
                // the vector going from the center of the pixel to the nearest end point)
                if (theta < 0) // the point is behind the plane
                    return 255;

                return (byte)((1.0 - theta) * 255.0);
            }

            return 0;
        }
        #endregion

    }
}
