using System;

namespace TELSABEX
{
    // Solid geometry functions
    // This class contains a Vector 3D and several related functions
    internal struct Vector3D : IEquatable<Vector3D>
    {
        public static readonly Vector3D UnitNegativeX = new Vector3D(-1, 0, 0);
        public static readonly Vector3D UnitPositiveX = new Vector3D(1, 0, 0);
        public static readonly Vector3D UnitNegativeY = new Vector3D(0, -1, 0);
        public static readonly Vector3D UnitPositiveY = new Vector3D(0, 1, 0);
        public static readonly Vector3D UnitNegativeZ = new Vector3D(0, 0, -1);
        public static readonly Vector3D UnitPositiveZ = new Vector3D(0, 0, 1);
        public static readonly Vector3D Zero = new Vector3D(0, 0, 0);

        public float X;
        public float Y;
        public float Z;

        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public Vector3D(Vector3D copyme)
        {
            X = copyme.X;
            Y = copyme.Y;
            Z = copyme.Z;
        }
        /// <summary>
        /// Result is in radians, from 0 to π. If either vector has zero length the ratio is 0/0, so
        /// the result is NaN.
        /// </summary>
        public double AngleBetween(Vector3D v)
        {
            float dp = DotProduct(v);
            return Math.Acos(dp / (Length * v.Length));
        }
        /// <summary>
        /// Sums are kept in double and narrowed once. For (1,0,0) and (0,1,0) the average is
        /// (0.5,0.5,0), which normalizes to about (0.707,0.707,0).
        /// </summary>
        public static Vector3D AverageAndNormalize(params Vector3D[] vectors)
        {
            double rx = 0, ry = 0, rz = 0;
            int svectors = 0;

            foreach (Vector3D v in vectors)
            {
                rx += (double)v.X;
                ry += (double)v.Y;
                rz += (double)v.Z;
                svectors++;
            }

            // Dividing by the count does not change the direction, only the length before
            // normalizing. An empty argument list gives 0/0 in every component, so the result is
            // all NaN.
            return Vector3D.Normalize(new Vector3D((float)(rx / svectors), 
                                                   (float)(ry / svectors), 
                                                   (float)(rz / svectors)));
        }
        public static Vector3D CrossProduct(Vector3D v1, Vector3D v2)
        {
            return new Vector3D(v1.Y * v2.Z - v1.Z * v2.Y,
                                v1.Z * v2.X - v1.X * v2.Z,
                                v1.X * v2.Y - v1.Y * v2.X);
        }
        public float DotProduct(Vector3D v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        // Use this as Vector3D a(1, 2, 3); a.Equals(2, 3, 4)
        // Checks if this Vector3D is equal to given x, y, and z values.
        public bool Equals(float xval, float yval, float zval)
        {
            return X == xval &&
                Y == yval &&
                Z == zval;
        }
        // This is called when using Equals (overloaded b/c obj is ref type) on a 
        // Vector3D, it justs delegates to an overload that's less general
        public override bool Equals(object obj)
        {
            // "is" is true if the obj is actually Vector3D
            if (obj is Vector3D)
            {
                // Unboxes and defers to the typed overload. Comparison is exact, so a vector
                // holding NaN is never equal even to itself.
                return ((Vector3D)obj).Equals(this);
            }
            return false;
        }
        // This implements explicit Equals by checking for all the equal ordinates.
        public bool Equals(Vector3D other)
        {
            return X == other.X &&
                Y == other.Y &&
                Z == other.Z;
        }
        public void FlipDirection()
        {
            X = -X;
            Y = -Y;
            Z = -Z;
        }
        public override int GetHashCode()
        {
            // XOR ignores component order, so (1,2,3) and (3,2,1) share a hash code. Equals still
            // tells them apart.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }
        /// <summary>
        /// The result is perpendicular but not normalized, and a zero vector gives zero.
        /// </summary>
        public Vector3D GetPerpendicular()
        {
            // Crossing with +X would give zero when this lies on the X axis, so +Y is used there
            // instead. For example, (2,0,0) × (0,1,0) = (0,0,2).
            if (Y == 0 && Z == 0)
            {
                return CrossProduct(this, UnitPositiveY);
            }
            else
            {
                return CrossProduct(this, UnitPositiveX);
            }
        }
        public bool IsZero
        {
            get 
            {
                return X == 0 && Y == 0 && Z == 0;
            }
        }
        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public float LengthSquared
        {
            get
            {
                return X * X + Y * Y + Z * Z;
            }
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
                Z /= len;
            }
        }

        /// <summary>
        /// v is a copy, so the caller's vector is not modified.
        /// </summary>
        public static Vector3D Normalize(Vector3D v)
        {
            v.Normalize();
            return v;
        }

        public static Vector3D operator -(Vector3D v1, Vector3D v2)
        {
            return new Vector3D(v1.X - v2.X,
                                v1.Y - v2.Y,
                                v1.Z - v2.Z);
        }
        public static Vector3D operator *(Vector3D v, float f)
        {
            return new Vector3D(v.X * f,
                                v.Y * f,
                                v.Z * f);
        }
        public static Vector3D operator /(Vector3D v, float f)
        {
            return new Vector3D(v.X / f,
                                v.Y / f,
                                v.Z / f);
        }
        public static Vector3D operator +(Vector3D v1, Vector3D v2)
        {
            return new Vector3D(v1.X + v2.X,
                                v1.Y + v2.Y,
                                v1.Z + v2.Z);
        }
        /// <summary>
        /// Replaces this with its component along ontoMe. Projecting (3,4,0) onto (2,0,0) gives dp
        /// = 6/4 = 1.5, so the result is (3,0,0).
        /// </summary>
        public void Project(Vector3D ontoMe)
        {
            float denomLen = ontoMe.Length;
            // Projecting onto a zero-length vector leaves this unchanged.
            if (denomLen == 0)
            {
                // This is an DivByZero. Just quit. We could throw an exception but that would suck
                return;
            }
            float dp = this.DotProduct(ontoMe) / (denomLen * denomLen);
            Set(ontoMe.X * dp, ontoMe.Y * dp, ontoMe.Z * dp);
        }

        /// <summary>
        /// Angle is in radians. Rotating (1,0,0) about +Z by π/2 gives (0,-1,0), the same as
        /// RotateZ. A zero axis leaves the vector unchanged.
        /// </summary>
        public void Rotate(Vector3D aroundMe, double angle)
        {
            Vector3D localMe = aroundMe;
            localMe.Normalize();

            // Every term is built from the unrotated value, so Set has to come last.
            Vector3D vCross = Vector3D.CrossProduct(this, localMe);
            // A copy is needed because Project overwrites its target.
            Vector3D vParVec = this;
            // Compute the projection of this onto aroundMe
            vParVec.Project(aroundMe);

            float cos = (float)Math.Cos(angle);
            float oNcos = 1 - cos;
            float sin = (float)Math.Sin(angle);
            Set(this * cos + vParVec * oNcos + vCross * sin);
        }

        // These were embedded in a SpaceBallController that relates into
        // using a right handed coordinate system (-Z toward viewer)
        // Rotation is in RADIANS

        // Perform rotation in the y-z plane by angle (right-handed-coordinates)
        public void RotateX(double angle)
        {
            // The old Y and Z are held because Y is overwritten before Z is computed. With π/2,
            // (0,1,0) becomes (0,0,-1), whereas RotateY turns (1,0,0) into (0,0,1).
            float tY = Y, tZ = Z;
            Y = (float)(tY * Math.Cos(angle) + tZ * Math.Sin(angle));
            Z = (float)(-tY * Math.Sin(angle) + tZ * Math.Cos(angle));
        }
        // Perform rotation in the x-z plane by angle (right-handed-coordinates)
        public void RotateY(double angle)
        {
            float tX = X, tZ = Z;
            X = (float)(tX * Math.Cos(angle) - tZ * Math.Sin(angle));
            Z = (float)(tX * Math.Sin(angle) + tZ * Math.Cos(angle));
        }
        // Perform rotation in the x-y plane by angle (right-handed-coordinates)
        public void RotateZ(double angle)
        {
            float tX = X, tY = Y;
            X = (float)(tX * Math.Cos(angle) + tY * Math.Sin(angle));
            Y = (float)(-tX * Math.Sin(angle) + tY * Math.Cos(angle));
        }
       
        // Finds the scalar projection of this onto ontome; does not modify either vector,
        // don't want to use Project here because of Divide By Zero checks and changing values
        public float ScalarProject(Vector3D ontome)
        {
            // Unlike Project, there is no zero check. A zero-length ontome gives 0/0, which is
            // NaN. Projecting (3,4,0) onto (2,0,0) gives 6/2 = 3.
            return (X * ontome.X + Y * ontome.Y + Z * ontome.Z) / ontome.Length;
        }

        public void Set(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public void Set(Vector3D v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }

        // Swaps two vectors: after Swap(ref v1, ref v2), v1 contains the other's
        // value and vice versa
        public static void Swap(ref Vector3D a, ref Vector3D b)
        {
            Vector3D t = a;
            a = b;
            b = t;
        }
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
        // Parse and return a Vector3D from X, Y, Z strings
        public static bool TryParse(string xString, string yString, string zString, out Vector3D vector)
        {
            float x, y, z;

            // float.TryParse uses the current culture's decimal separator. Parsing stops at the
            // first string that fails, and vector is then zero.
            if (!float.TryParse(xString, out x)) 
            {
                vector = new Vector3D();
                return false;
            }

            if (!float.TryParse(yString, out y)) 
            {
                vector = new Vector3D();
                return false;
            }

            if (!float.TryParse(zString, out z)) 
            {
                vector = new Vector3D();
                return false;
            }

            vector = new Vector3D(x, y, z);
            return true;
        }
    }

    // Reference holder of 3D vectors, this is so that we can allow lists
    // of float 3-tuples to modify those tuples if they wished to do so.
    internal class Vector3DRef
    {
        /// <summary>
        /// This is a field rather than a property, so holder.V.X = ... changes the stored vector in
        /// place.
        /// </summary>
        public Vector3D V;

        public Vector3DRef(Vector3D vector)
        {
            V = vector;
        }
    }

    // A 3D rectangle structure useful for being a wall in a room of an effect
    // with respect to ray/segment intersections
    internal struct Rectangle3D : ILineIntersectable3D, IBounceCollision
    {
        // u extends vertically in the positive y direction
        // v extends horizontally in the positive x direction
        // therefore we should be able to get the normal by 
        // Normal = Normalize(CrossProduct(v, u));
        private Vector3D m_center, m_u, m_v;

        /// <summary>
        /// u and v are half-extents: the corners lie at center ± u ± v, so the rectangle measures
        /// 2|u| by 2|v|.
        /// </summary>
        public Rectangle3D(Vector3D center, Vector3D u, Vector3D v)
        {
            m_center = center;
            m_u = u;
            m_v = v;
        }

        public Vector3D Center
        {
            get { return m_center; }
        }

        // Collide algorithm: 
        // given a startPt and endPt check for intersection with this rectangle.  
        // If there is an intersection then the collisionPt parameter is set with 
        // the intersection and the bouncePt parameter is set with what the 
        // endPt point looks like after rendering (so you bounce off of this wall).
        public bool Collides(Vector3D startPt, Vector3D endPt, ref Vector3D collisionPt, ref Vector3D bouncePt)
        {
            // First, we intersect the lineSegment with this Rectangle3D
            if (!SegmentIntersects(startPt, endPt, ref collisionPt))
            {
                // With no hit, collisionPt and bouncePt keep the values passed in.
                return false;
            }

            // Now we need to set the bouncePt, this is done with the following:
            // 1) Find the plane defined by this Rectangle3D
            Plane pl = new Plane(Vector3D.CrossProduct(m_u, m_v), m_center);
            // 2) Reflect the endpoint off of that plane
            bouncePt = pl.Reflect(endPt);

            return true;
        }

        // This returns the 4 corner points off this rectangle into the outPts
        // at startIndex, startIndex+1, startIndex+2, and startIndex+3
        public void GetCornerPoints(Vector3D[] outPts, int startIndex)
        {
            // outPts must have at least startIndex + 4 elements.
            outPts[startIndex + 0] = m_center - m_u + m_v;
            outPts[startIndex + 1] = m_center + m_u + m_v;
            outPts[startIndex + 2] = m_center + m_u - m_v;
            outPts[startIndex + 3] = m_center - m_u - m_v;
        }

        // Computes the axis-aligned bounds of the four corners of this rectangle
        public void GetMinMax(out float minX, out float minY, out float minZ,
                              out float maxX, out float maxY, out float maxZ)
        {
            // Uses the same corner order as GetCornerPoints.
            Vector3D[] corners = new Vector3D[4];
            corners[0] = m_center - m_u + m_v;
            corners[1] = m_center + m_u + m_v;
            corners[2] = m_center + m_u - m_v;
            corners[3] = m_center - m_u - m_v;

            minX = Math.Min(corners[0].X, Math.Min(corners[1].X, Math.Min(corners[2].X, corners[3].X)));
            minY = Math.Min(corners[0].Y, Math.Min(corners[1].Y, Math.Min(corners[2].Y, corners[3].Y)));
            minZ = Math.Min(corners[0].Z, Math.Min(corners[1].Z, Math.Min(corners[2].Z, corners[3].Z)));

            maxX = Math.Max(corners[0].X, Math.Max(corners[1].X, Math.Max(corners[2].X, corners[3].X)));
            maxY = Math.Max(corners[0].Y, Math.Max(corners[1].Y, Math.Max(corners[2].Y, corners[3].Y)));
            maxZ = Math.Max(corners[0].Z, Math.Max(corners[1].Z, Math.Max(corners[2].Z, corners[3].Z)));
        }

        // Will determine if the line intersects this rectangle and by how much
        // because u, v are normalized this is just the intersection of
        // Ax + By + Cz + D = 0 and Ax = <x0 + Ut, y0 + Vt, z0 + Wt> 
        internal bool LineIntersection(Vector3D pointOnLine, Vector3D lineDirection,
            ref float t, ref float u, ref float v)
        {
            // Solves pointOnLine + t·dir = center + u·m_u + v·m_v by Cramer's rule.
            Vector3D r0 = pointOnLine - m_center;
            // Normalizing makes t a distance in world units, which SegmentIntersects compares
            // against the segment length.
            Vector3D rx = Vector3D.Normalize(lineDirection);

            // First possible early out is check for zero
            float d = rx.X * (m_u.Y * m_v.Z - m_v.Y * m_u.Z)
                - m_u.X * (rx.Y * m_v.Z - m_v.Y * rx.Z)
                + m_v.X * (rx.Y * m_u.Z - m_u.Y * rx.Z);

            // d is the determinant with columns dir, m_u, m_v. It is zero when the line is
            // parallel to the plane or lies in it, or when m_u and m_v are parallel, so there is
            // no single hit.
            if (d == 0)
            {
                return false;
            }

            // Example: center at the origin, m_u = (0,1,0), m_v = (1,0,0), and a line from (0,0,5)
            // with direction (0,0,-1). This gives d = 1, t = 5, and u = v = 0. Negative t is not
            // rejected here.
            t = -(r0.X * (m_u.Y * m_v.Z - m_v.Y * m_u.Z)
                - m_u.X * (r0.Y * m_v.Z - m_v.Y * r0.Z)
                + m_v.X * (r0.Y * m_u.Z - m_u.Y * r0.Z));

            t = t / d;

            u = (rx.X * (r0.Y * m_v.Z - m_v.Y * r0.Z)
                 - r0.X * (rx.Y * m_v.Z - m_v.Y * rx.Z)
                 + m_v.X * (rx.Y * r0.Z - r0.Y * rx.Z)) / d;

            // u and v are multiples of m_u and m_v, so ±1 marks the edges. t has already been
            // written even when false is returned.
            if (u < -1.0f || u > 1.0f)
            {
                return false;
            }

            v = (rx.X * (m_u.Y * r0.Z - r0.Y * m_u.Z)
                 - m_u.X * (rx.Y * r0.Z - r0.Y * rx.Z)
                 + r0.X * (rx.Y * m_u.Z - m_u.Y * rx.Z)) / d;

            if (v < -1.0f || v > 1.0f)
            {
                return false;
            }
            return true;
        }

        // NOTE: Rectangle requires that u and v be normal for Rectangle3D calculations
        public bool RayIntersection(Ray3D ray, ref float t, ref float u, ref float v)
        {
            Vector3D r0 = ray.Origin - m_center;
            // The direction is not normalized, so t is measured in multiples of its length.
            Vector3D rx = ray.Direction;

            float d = rx.X * (m_u.Y * m_v.Z - m_v.Y * m_u.Z)
                - m_u.X * (rx.Y * m_v.Z - m_v.Y * rx.Z)
                + m_v.X * (rx.Y * m_u.Z - m_u.Y * rx.Z);
            if (d == 0)
            {
                return false;
            }

            t = -(r0.X * (m_u.Y * m_v.Z - m_v.Y * m_u.Z)
                - m_u.X * (r0.Y * m_v.Z - m_v.Y * r0.Z)
                + m_v.X * (r0.Y * m_u.Z - m_u.Y * r0.Z));

            t = t / d;

            // Hits behind the origin are rejected before u and v are computed, so only t has been
            // written.
            if (t < 0)
            {
                return false;
            }

            u = (rx.X * (r0.Y * m_v.Z - m_v.Y * r0.Z)
                 - r0.X * (rx.Y * m_v.Z - m_v.Y * rx.Z)
                 + m_v.X * (rx.Y * r0.Z - r0.Y * rx.Z)) / d;

            if (u < -1.0f || u > 1.0f)
            {
                return false;
            }

            v = (rx.X * (m_u.Y * r0.Z - r0.Y * m_u.Z)
                 - m_u.X * (rx.Y * r0.Z - r0.Y * rx.Z)
                 + r0.X * (rx.Y * m_u.Z - m_u.Y * rx.Z)) / d;

            if (v < -1.0f || v > 1.0f)
            {
                return false;
            }
            return true;
        }

        public bool RayIntersects(Ray3D ray, ref Vector3D point)
        {
            float t = 0, u = 0, v = 0;
            if (!RayIntersection(ray, ref t, ref u, ref v))
            {
                return false;
            }

            // Uses the same unnormalized direction as RayIntersection, so the point lands on the
            // plane.
            point = ray.Origin + ray.Direction * t;
            return true;
        }

        public void Rotate(Vector3D aroundme, double angle)
        {
            // The center is rotated as well, so the rectangle turns about an axis through the
            // origin, not about its own center.
            m_center.Rotate(aroundme, angle);
            m_u.Rotate(aroundme, angle);
            m_v.Rotate(aroundme, angle);
        }

        public bool SegmentIntersects(Vector3D segPt1, Vector3D segPt2, ref Vector3D intersection)
        {
            float t = 0, u = 0, v = 0;
            Vector3D segDir = segPt2 - segPt1;
            // The length is taken before normalizing, because it is the bound for t.
            float len = segDir.Length;
            segDir.Normalize();
            // A zero-length segment normalizes to zero, which makes d zero, so it never
            // intersects.
            if (!LineIntersection(segPt1, segDir, ref t, ref u, ref v))
            {
                return false;
            }
            if (t < 0 || t > len)
            {
                return false;
            }

            intersection = segPt1 + segDir * t;
            return true;
        }
    }
}
