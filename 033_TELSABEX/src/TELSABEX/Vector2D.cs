using System;

namespace TELSABEX
{
    /// <summary>
    /// A 2D vector, the plane counterpart of Vector3D.
    /// </summary>
    internal struct Vector2D
    {
        public float X;
        public float Y;

        public Vector2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y); }
        }

        /// <summary>
        /// The angle from +X counterclockwise, in radians from 0 to 2π.
        /// </summary>
        public double GetCCWAngle()
        {
            double angle = Math.Atan2(Y, X);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// A zero-length vector is left unchanged rather than divided by zero.
        /// </summary>
        public void Normalize()
        {
            float len = Length;
            if (len != 0)
            {
                X /= len;
                Y /= len;
            }
        }

        /// <summary>
        /// Turns like Vector3D.RotateZ: clockwise with Y up, so counterclockwise on a screen
        /// whose Y runs down. With π/2, (1,0) becomes (0,-1).
        /// </summary>
        public void Rotate(double angle)
        {
            float tX = X, tY = Y;
            X = (float)(tX * Math.Cos(angle) + tY * Math.Sin(angle));
            Y = (float)(-tX * Math.Sin(angle) + tY * Math.Cos(angle));
        }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2D operator +(Vector2D v1, Vector2D v2)
        {
            return new Vector2D(v1.X + v2.X, v1.Y + v2.Y);
        }

        public static Vector2D operator -(Vector2D v1, Vector2D v2)
        {
            return new Vector2D(v1.X - v2.X, v1.Y - v2.Y);
        }

        public static Vector2D operator *(Vector2D v, float f)
        {
            return new Vector2D(v.X * f, v.Y * f);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
