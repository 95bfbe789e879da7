/*
 * A mutable two-dimensional point or vector struct for distance, angle, normalisation and
 * arithmetic. Normalise, Scale, Negate, Rotate90, Subtract and Add change the instance in place,
 * while Normalised, Minus, Plus and Midpoint return new points. Because it is a struct, mutating a
 * copy leaves the original unchanged.
 */
using System;

namespace LightningCurve
{
    struct Point
    {
        public Point(double xVal, double yVal)
        {
            X = xVal;
            Y = yVal;
        }

        public bool SameAs(Point p)
        {
            // Compares for exact equality with no tolerance, so results reached by different
            // arithmetic can differ.
            return p.X == X && p.Y == Y;
        }

        public double DistanceSquared(Point p)
        {
            return Helper.Square(p.X - this.X) + Helper.Square(p.Y - this.Y);
        }

        public double DistanceSquared(double x, double y)
        {
            return Helper.Square(x - this.X) + Helper.Square(y - this.Y);
        }

        public double Distance(Point p)
        {
            return Math.Sqrt(Helper.Square(p.X - this.X) + Helper.Square(p.Y - this.Y));
        }

        public double Distance(double x, double y)
        {
            return Math.Sqrt(Helper.Square(x - this.X) + Helper.Square(y - this.Y));
        }

        public double Length()
        {
            return Math.Sqrt(this.X * this.X + this.Y * this.Y);
        }

        public void Normalise()
        {
            double l = this.Length();
            // A zero-length vector stays at (0,0) instead of dividing by zero and producing NaN.
            if (l == 0)
            {
                this.X = this.Y = 0;
                return;
            }
            this.X /= l;
            this.Y /= l;
        }

        public Point Normalised()
        {
            // Works on a copy so the caller's point is left unchanged.
            Point p = new Point(this.X, this.Y);
            p.Normalise();
            return p;
        }

        public double AngleTo(Point p)
        {
            // Coincident points give 0 explicitly rather than depending on Atan2(0,0).
            if (this.X == p.X && this.Y == p.Y)
                return 0;
            return Math.Atan2(p.Y - this.Y, p.X - this.X);
        }

        public double AngleTo(double x, double y)
        {
            if (this.X == x && this.Y == y)
                return 0;
            return Math.Atan2(y - this.Y, x - this.X);
        }

        public double Angle()
        {
            if (X == 0.0 && Y == 0.0)
                return 0;
            // The result is in radians, in the range -π to π; for example (0,1) gives π/2.
            return Math.Atan2(Y, X);
        }

        public void Scale(double scale)
        {
            this.X *= scale;
            this.Y *= scale;
        }

        public void Negate()
        {
            X = -X;
            Y = -Y;
        }

        public void Rotate90()
        {
            // Rotates clockwise with y pointing up: (1,0) becomes (0,-1), and (0,1) becomes (1,0).
            double a = X;
            X = Y;
            Y = -a;
        }

        public void Subtract(Point p)
        {
            this.X -= p.X;
            this.Y -= p.Y;
        }

        public Point Minus(Point p)
        {
            return new Point(this.X - p.X, this.Y - p.Y);
        }

        public void Add(Point p)
        {
            this.X += p.X;
            this.Y += p.Y;
        }

        public Point Plus(Point p)
        {
            return new Point(this.X + p.X, this.Y + p.Y);
        }

        public double Dot(Point p)
        {
            return this.X * p.X + this.Y * p.Y;
        }

        public Point Midpoint(Point p)
        {
            // Averages each coordinate; for example (0,0) and (4,2) give (2,1).
            return new Point(((this.X + p.X) * .5), ((this.Y + p.Y) * .5));
        }

        public double X;
        public double Y;
    }
}
