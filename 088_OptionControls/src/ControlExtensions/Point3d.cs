/*
 * A 3D vector value used both as a point and as a direction, with angle conversion helpers, dot
 * and cross products, normalization and in-place rotations. It is a struct with public fields, so
 * assignment copies it. Set, Scale, RotateX, RotateY, RotateZ and Roll change only the instance
 * they are called on: an array element is modified in place, but a copy is not. Roll computes the
 * same roll rotation entries as Matrix3D.Roll but applies them directly to the point's coordinates
 * rather than through a matrix.
 */
using System;

namespace ControlExtensions
{
    public struct Point3d
    {
        #region Members

        /// <summary>
        /// Public fields keep the struct mutable, and Matrix3D.TransformPoints assigns them through
        /// the array element.
        /// </summary>
        public double X;
        public double Y;
        public double Z;

        #endregion Members

        #region Methods

        //***********************************************************************
        // Convert from degrees to radians and vice versa
        //***********************************************************************
        public static double Deg2Rad(double deg)
        {
            // For example, 180 degrees gives Math.PI, and Rad2Deg reverses the conversion.
            return deg * Math.PI / 180.0;
        }
        public static double Rad2Deg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        //*******************************************************************
        // Purpose:     Create a new vector3 using the given x, y, and z values
        //*******************************************************************
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        //*******************************************************************
        // Purpose:     Adjust the vector as specified.
        //*******************************************************************
        public void Set(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public void Scale(double factor)
        {
            X *= factor;
            Y *= factor;
            Z *= factor;
        }

        //*******************************************************************
        // Purpose:     Computes the dot product of 'this' and 'p'
        //*******************************************************************
        public double Dot(Point3d p)
        {
            // Example: (1,2,3)·(4,5,6) = 4 + 10 + 18 = 32.
            return X * p.X + Y * p.Y + Z * p.Z;
        }

        //*******************************************************************
        // Purpose:     Return true iff the two vectors are orthogonal.
        //*******************************************************************
        public bool IsOrthogonalTo(Point3d p)
        {
            // Compares exactly with 0.0, with no tolerance; (1,0,0) and (0,1,0) give 0 and so
            // return true.
            return Dot(p) == 0.0;
        }

        //*******************************************************************
        // Purpose:     Return the length of the vector
        //*******************************************************************
        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        //*******************************************************************
        // Purpose:     Return a unit vector having the same direction as this.
        //*******************************************************************
        public Point3d UnitVector()
        {
            // Example: (3,0,4) has length 5 and becomes (0.6, 0, 0.8); the zero vector has no
            // direction and throws.
            double len = Length();
            if (len == 0)
                throw new ArgumentException("Undefined vector");

            return new Point3d(X / len, Y / len, Z / len);
        }

        //*******************************************************************
        // Purpose:     Computes the cross product of 'this' and 'p'
        //*******************************************************************
        public Point3d Cross(Point3d p)
        {
            // Right-handed: (1,0,0) × (0,1,0) = (0,0,1), and the result is perpendicular to both
            // inputs.
            return new Point3d(Y * p.Z - Z * p.Y,
                               Z * p.X - X * p.Z,
                               X * p.Y - Y * p.X);
        }

        //*******************************************************************
        // Purpose:     Return a unit vector that is orthogonal to this one.
        //*******************************************************************
        public Point3d OrthogonalUnitVector()
        {
            // Returns one unit vector whose dot product with this is zero; a zero vector gets
            // (1,0,0).
            double denom;

            // Handle case of X and Y both zero
            if (X == 0.0 && Y == 0.0)
                return new Point3d(Z > 0.0 ? -1.0 : 1.0, 0.0, 0.0);

            // The larger of |X| and |Y| is nonzero here, so denom cannot be zero. (-Z, 0, X) has
            // dot product -XZ + ZX = 0 with this; for example, (3,1,4) gives denom 5 and (-0.8, 0,
            // 0.6).
            if (Math.Abs(X) >= Math.Abs(Y))
            {
                denom = Math.Sqrt(X * X + Z * Z);
                return new Point3d(-Z / denom, 0.0, X / denom);
            }
            else
            {
                // Mirror case with Y nonzero: (0, Z, -Y) has dot product YZ - ZY = 0 with this.
                denom = Math.Sqrt(Y * Y + Z * Z);
                return new Point3d(0.0, Z / denom, -Y / denom);
            }
        }

        //*******************************************************************
        // Purpose: Rotate around the x axis
        //*******************************************************************
        public void RotateX(double rad)
        {
            // A zero angle skips the trig because it would change nothing. tmpY and tmpZ hold the
            // originals so that Z is computed from the old Y.
            if (rad != 0.0)
            {
                double tmpY = Y;
                double tmpZ = Z;
                Y = tmpY * Math.Cos(rad) - tmpZ * Math.Sin(rad);
                Z = tmpY * Math.Sin(rad) + tmpZ * Math.Cos(rad);
            }
        }

        //*******************************************************************
        // Purpose: Rotate around the y axis
        //*******************************************************************
        public void RotateY(double rad)
        {
            if (rad != 0.0)
            {
                double tmpX = X;
                double tmpZ = Z;
                // The sign layout turns +z toward +x for positive angles: (0,0,1) goes to (sin, 0,
                // cos).
                X = tmpX * Math.Cos(rad) + tmpZ * Math.Sin(rad);
                Z = tmpX * -Math.Sin(rad) + tmpZ * Math.Cos(rad);
            }
        }

        //*******************************************************************
        // Purpose: Rotate around the z axis]
        //*******************************************************************
        public void RotateZ(double rad)
        {
            if (rad != 0.0)
            {
                double tmpX = X;
                double tmpY = Y;
                // Same formula as Matrix3D.RotateZ seen through TransformPoints. For example, π/2
                // turns (1,0,0) into about (0,1,0), because cos(π/2) comes out as a tiny nonzero
                // rather than exactly 0.
                X = tmpX * Math.Cos(rad) + tmpY * -Math.Sin(rad);
                Y = tmpX * Math.Sin(rad) + tmpY * Math.Cos(rad);
            }
        }

        //*******************************************************************
        // Purpose: Rotate point -> translate to point.x=0,y=0 -> rotate about
        //          point.z -> rotate about new direction -> translate back
        //*******************************************************************
        public void Roll(
            double rollAngleRad,
            double rollDirectionRad,
            double rollAmountRad)
        {
            // The spin about Z comes first, and the tilt below then works on the rotated
            // coordinates.
            RotateZ(rollAngleRad);

            // These start as the current values, so they hold something even when the tilt is
            // skipped.
            double tx = X, ty = Y, tz = Z;
            if (rollAmountRad != 0)
            {
                double directionSinRad = Math.Sin(-rollDirectionRad);
                double directionCosRad = Math.Cos(-rollDirectionRad);
                double amountSinRad = Math.Sin(-rollAmountRad);
                double amountCosRad = Math.Cos(-rollAmountRad);
                double amountCosRadAdj = 1 - amountCosRad;

                // Compute the roll rotation matrix.
                double sd = directionSinRad * directionCosRad;
                double sds = directionSinRad * directionSinRad;
                double cs = directionCosRad * directionCosRad;
                // These are the same entries Matrix3D.Roll writes into R. With rollDirectionRad =
                // 0 they reduce to rows (c,0,-s), (0,1,0), (s,0,c), which leaves Y unchanged.
                double R00 = sds + (1 - sds) * amountCosRad;
                double R01 = sd * amountCosRadAdj;
                double R02 = -directionCosRad * amountSinRad;
                double R10 = sd * amountCosRadAdj;
                double R11 = cs + (1 - cs) * amountCosRad;
                double R12 = directionSinRad * amountSinRad;
                double R20 = directionCosRad * amountSinRad;
                double R21 = -directionSinRad * amountSinRad;
                double R22 = amountCosRad;

                // Do the roll rotation.
                tx = X * R00 + Y * R01 + Z * R02;
                ty = X * R10 + Y * R11 + Z * R12;
                tz = X * R20 + Y * R21 + Z * R22;
                // Each new coordinate is one row of R dotted with the point. All three are
                // computed before any field is written, because each one uses the original X, Y
                // and Z.
                X = tx;
                Y = ty;
                Z = tz;
            }
        }

        #endregion Methods
    }; // struct Point3d
} // namespace ControlExtensions
