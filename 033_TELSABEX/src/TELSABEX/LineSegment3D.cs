using System;

namespace TELSABEX
{
    struct LineSegment3D : IEquatable<LineSegment3D>
    {
        private Vector3D m_p1;
        private Vector3D m_p2;
        /// <summary>
        /// Set once in each constructor. There are no setters, so it stays equal to the distance
        /// between the endpoints.
        /// </summary>
        private float m_l; // length
        
        #region Constructors

        public LineSegment3D(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            m_p1 = new Vector3D(x1, y1, z1);
            m_p2 = new Vector3D(x2, y2, z2);
            m_l = (m_p2 - m_p1).Length;
        }

        public LineSegment3D(Vector3D point1, Vector3D point2)
        {
            m_p1 = point1;
            m_p2 = point2;
            m_l = (m_p2 - m_p1).Length;
        }

        public LineSegment3D(LineSegment3D copyme)
        {
            m_p1 = copyme.m_p1;
            m_p2 = copyme.m_p2;
            m_l = copyme.m_l;
        } 
        #endregion
       
        #region Methods
        public bool DoesPointProjectOnto(Vector3D pt)
        {
            float dp = (pt - m_p1).ScalarProject(m_p2 - m_p1);
            // A point that projects exactly onto either endpoint counts as on the segment.
            return dp >= 0 && dp <= m_l;
        }

        public bool Equals(LineSegment3D other)
        {
            return (m_p1.Equals(other.m_p1) && m_p2.Equals(other.m_p2)) ||
                   (m_p2.Equals(other.m_p1) && m_p1.Equals(other.m_p2));
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LineSegment3D)) return false;
            return Equals((LineSegment3D)obj);
        }

        public override int GetHashCode()
        {
            // XOR gives the same result for either endpoint order, which matches Equals treating
            // reversed segments as equal.
            return m_p1.GetHashCode() ^ m_p2.GetHashCode();
        }

        public Vector3D GetVector()
        {
            return (m_p2 - m_p1);
        }

        /// <summary>
        /// Detects whether or not this line segment intersects with a sphere.
        /// </summary>
        /// <param name="center">Center of the sphere.</param>
        /// <param name="radius">Radius from the center of the sphere you wish to use as a test.</param>
        public bool IntersectsSphere(Vector3D center, float radius)
        {
            // Start point of the segment relative to the sphere's center.
            Vector3D offsetPoint = m_p1 - center;

            Vector3D movementVec = m_p2 - m_p1;  // our ray or line segment.
            movementVec.Normalize();

            // Figure out if there exists a solution to "when does the ray intersect the sphere"
            float quadraticB = offsetPoint.DotProduct(movementVec);
            // With movementVec of unit length the quadratic's a term is 1, so det is b² -
            // (|offset|² - r²). Example: p1 at (-5,0,0), center at the origin, r = 1 and direction
            // (1,0,0) give b = -5, det = 25 - 25 + 1 = 1, and roots t = 4 and 6.
            float det = quadraticB * quadraticB - offsetPoint.LengthSquared + radius * radius;

            if (det < 0)
            {
                // No solution, sphere and line do not interact.
                return false;
            }

            // Check both solutions to the quadratic formula
            float t = (-quadraticB) - (float)Math.Sqrt(det);
            // Because the direction is normalized, t is a distance from Point1 and can be compared
            // with the length. The smaller root is tried first. When Point1 lies inside the sphere
            // that root is negative, and the exit point is used instead.
            if (t < 0 || t > m_l)
            {
                // first solution is out of range
                t = (-quadraticB) + (float)Math.Sqrt(det);
                if (t < 0 || t > m_l)
                {
                    // second solution was out of range too
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Detects whether or not this line segment intersects with a sphere.
        /// </summary>
        /// <param name="center">Center of the sphere.</param>
        /// <param name="radius">Radius from the center of the sphere you wish to use as a test.</param>
        public bool IntersectsSphere(Vector3D center, float radius, ref Vector3D isect)
        {
            // Start point of the segment relative to the sphere's center.
            Vector3D offsetPoint = m_p1 - center;

            Vector3D movementVec = m_p2 - m_p1;  // our ray or line segment.
            movementVec.Normalize();

            // Figure out if there exists a solution to "when does the ray intersect the sphere"
            float quadraticB = offsetPoint.DotProduct(movementVec);
            float det = quadraticB * quadraticB - offsetPoint.LengthSquared + radius * radius;

            if (det < 0)
            {
                // No solution, sphere and line do not interact.
                return false;
            }

            // Check both solutions to the quadratic formula
            float t = (-quadraticB) - (float)Math.Sqrt(det);
            if (t < 0 || t > m_l)
            {
                // first solution is out of range
                t = (-quadraticB) + (float)Math.Sqrt(det);
                if (t < 0 || t > m_l)
                {
                    // second solution was out of range too
                    return false;
                }
            }

            // isect is written only when the method returns true. On false the caller's value is
            // left as it was.
            isect.Set(m_p1 + (movementVec*t));
            return true;
        }

        #endregion

        #region Properties

        public bool IsDegenerate
        {
            get { return m_p1.Equals(m_p2); }
        }

        public float Length
        {
            get { return m_l; }
        } 
        #endregion

        public Vector3D Point1
        {
            get { return m_p1; }
        }

        public Vector3D Point2
        {
            get { return m_p2; }
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}) to ({3}, {4}, {5})", m_p1.X, m_p1.Y, m_p1.Z, m_p2.X, m_p2.Y, m_p2.Z);
        }
    }
}
