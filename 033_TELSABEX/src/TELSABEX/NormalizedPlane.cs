using System;
using System.Linq;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace TELSABEX
{
    internal struct NormalizedPlane : IEquatable<NormalizedPlane>
    {
        private float m_a;
        private float m_b;
        private float m_c;
        private float m_d;

        public NormalizedPlane(Plane plane)
        {
            // Calculate normalized plane values cast to float

            plane.Normalize();

            // Components are cast to float only after normalization.
            m_a = (float)plane.A;
            m_b = (float)plane.B;
            m_c = (float)plane.C;
            m_d = (float)plane.D;
        }
        public NormalizedPlane(NormalizedPlane copyMe)
        {
            m_a = copyMe.m_a;
            m_b = copyMe.m_b;
            m_c = copyMe.m_c;
            m_d = copyMe.m_d;
        }

        public NormalizedPlane(Vector3D normalVector, Vector3D pointInPlane)
        {
            // Construct a new NormalizedPlane using normalVector as the plane normal and
            // pointInPlane as a point that is in the plane.

            Plane plane = new Plane(normalVector, pointInPlane);
            plane.Normalize();

            m_a = (float)plane.A;
            m_b = (float)plane.B;
            m_c = (float)plane.C;
            m_d = (float)plane.D;
        }

        public NormalizedPlane(Vector3D point1, Vector3D point2, Vector3D point3)
        {
            // Construct a NormalizedPlane containing the three points given

            Vector3D normal = Vector3D.CrossProduct(point2 - point1, point3 - point1);
            normal.Normalize();

            m_a = (float)normal.X;
            m_b = (float)normal.Y;
            m_c = (float)normal.Z;

            // D is chosen so that point1 has distance zero. Example: normal (0,0,1), point1
            // (1,1,2) gives D=-2.
            m_d = -(m_a * point1.X + m_b * point1.Y + m_c * point1.Z);
        }

        /// <summary>
        /// An empty point list returns true, and points exactly at maxAllowedDistance still count
        /// as contained.
        /// </summary>
        public bool Contains(float maxAllowedDistance, params Vector3D[] points)
        {
            foreach (Vector3D point in points)
            {
                if (Math.Abs(Distance(point)) > maxAllowedDistance)
                {
                    return false;
                }
            }

            return true;
        }

        public bool Degenerate
        {
            get
            {
                // Exact zero comparison, so a tiny but nonzero normal is not degenerate.
                return (0 == m_a && 0 == m_b && 0 == m_c);
            }
        }

        /// <summary>
        /// Signed distance holds because the normal has unit length, and it is positive on the side
        /// the normal points to. Example: normal (0,0,1), D=-2, point (0,0,5) gives 3.
        /// </summary>
        public float Distance(Vector3D point)
        {
            return (m_a * (float)point.X + m_b * (float)point.Y + m_c * (float)point.Z + m_d);
        }

        /// <summary>
        /// This is Distance of the origin, so its sign follows the normal's direction.
        /// </summary>
        public float DistanceFromOrigin
        {
            get
            {
                return m_d;
            }
        }

        public bool Equals(NormalizedPlane other)
        {
            return (m_a == other.m_a && m_b == other.m_b && m_c == other.m_c && m_d == other.m_d);
        }

        public bool Equals(NormalizedPlane other, float distanceToOriginDifferenceTolerance,
                           float normalDotProductTolerance)
        {
            // Returns true if this NormalizedPlane is within a certain distance from the other
            // NormalizedPlane's D value, and also has an A, B, and C (normal vector) value
            // within a certain range of the other NormalizedPlane's, according to its Plane
            // normal vector's dot product.

            float otherD = (this.NormalVector.DotProduct(other.NormalVector) < 0) ? -other.m_d : other.m_d;
            if (Math.Abs(m_d - otherD) > distanceToOriginDifferenceTolerance)
            {
                return false;
            }

            // compare the dot product...
            // this is a bit tricky.  we need this to work so that both [1.0f (parallel normals)]
            // and [-1.0f (antiparallel normals)] are the same dot products (meaning that the
            // planes are essentially identical, just reversed normals).

            // So:
            // Take 1.0 - abs(this->NormalVector.DotProduct(other.NormalVector)) and
            // compare that against 'normalDotProductTolerance'.

            float normalComparison = Math.Abs(
               1.0f - Math.Abs(
                  this.NormalVector.DotProduct(other.NormalVector)));

            // A dot product of 1 or -1 both give 0 here. Example: a dot of -0.999 gives 0.001.
            return (normalComparison <= normalDotProductTolerance);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is NormalizedPlane))
            {
                return false;
            }

            return this.Equals((NormalizedPlane)obj);
        }

        /// <summary>
        /// XOR of the component hashes matches only the exact Equals, not the tolerance overload.
        /// </summary>
        public override int GetHashCode()
        {
            return m_a.GetHashCode() ^ m_b.GetHashCode() ^ m_c.GetHashCode() ^ m_d.GetHashCode();
        }

        public Vector3D NormalVector
        {
            get
            {
                return new Vector3D(this.m_a, this.m_b, this.m_c);
            }
        }

        /// <summary>
        /// On a false return the ref argument is left as it was passed in.
        /// </summary>
        public bool RayIntersects(Vector3D rayOrigin, Vector3D rayDirection, ref Vector3D intersection)
        {
            float AOriginCoefficient = m_a * rayOrigin.X + m_b * rayOrigin.Y + m_c * rayOrigin.Z;
            float ADirectionCoefficient = m_a * rayDirection.X + m_b * rayDirection.Y + m_c * rayDirection.Z;

            // An origin lying exactly on the plane counts as a hit whatever the direction. This is
            // checked before the parallel test, so a ray lying in the plane still reports its
            // origin.
            if (0 == AOriginCoefficient + m_d)
            {
                intersection.Set(rayOrigin);
                return true;
            }
            else if (0 == ADirectionCoefficient) // If it's 0, then that means the ray is either contained inside the
            // plane or it'll never intersect it.
            {
                return false; // Never intersects
            }

            // If the ray intersects at all, it will do so at coordinate times/distances t & t+i where
            // i >= 0.  Otherwise the ray will cross the plane at a point that comes before when the 
            // ray starts.  If that is true, we have a problem...

            float t = (0.0f - m_d - AOriginCoefficient) / ADirectionCoefficient;

            // t is the parameter along rayDirection, a true distance only when that vector has
            // unit length. Negative t means the crossing lies behind the origin. Example: origin
            // (0,0,0), direction (0,0,1), plane z=2 (D=-2) gives t=2 and the point (0,0,2).
            if (t >= 0.0f)
            {
                intersection = rayOrigin + rayDirection * t;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool SegmentIntersects(Vector3D segPt1, Vector3D segPt2, ref Vector3D intersection)
        {
            // A segment is a straight line, but divided into pieces.  This means that
            // the segment intersects the plane if and only if the ray that causes this segment
            // intersects and t is smaller than or equal to the distance of that segment in coordinate
            // space.

            // If the ray intersects at all, it will do so at coordinate times/distances t & t+i where
            // i >= 0.  Otherwise the ray will cross the plane at a point that comes before when the 
            // ray starts.  If that is true, we have a problem...

            Vector3D rayDirection = Vector3D.Normalize(segPt2 - segPt1);
            float AOriginCoefficient = m_a * segPt1.X + m_b * segPt1.Y + m_c * segPt1.Z;
            float ADirectionCoefficient = m_a * rayDirection.X + m_b * rayDirection.Y + m_c * rayDirection.Z;

            if (0 == AOriginCoefficient + m_d) // If segment originates *in* the plane, then it intersects :)
            {
                intersection.Set(segPt1);
                return true;
            }
            else if (0 == ADirectionCoefficient) // If it's 0, then that means the ray is either contained inside the
            // plane (in which case this segment doesn't necessarily intersect), or it'll never intersect it.
            {
                return false; // Never intersects
            }

            // rayDirection is normalized above, so t is the distance from segPt1. That is why it
            // can be compared against the segment length below.
            float t = (0.0f - m_d - AOriginCoefficient) / ADirectionCoefficient;

            // The line intersects *somewhere*. But is it here?

            if (t >= 0.0f)
            {
                if (t <= (segPt2 - segPt1).Length) // If the intersection is between the two ends of the segment, then
                { // the segment intersects
                    intersection = segPt1 + Vector3D.Normalize(segPt2 - segPt1) * t;
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return string.Format("A={0}, B={1}, C={2}, D={3}", m_a, m_b, m_c, m_d);
        }
    }
}
