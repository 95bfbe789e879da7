/*
 * Holds a sphere that tests points and other spheres for overlap and bounces a moving point off
 * its surface. Matrix4x4Ref holds a matrix in a class instance, so everyone sharing that instance
 * sees changes to M.
 */
using System;
namespace TELSABEX
{
    internal struct Sphere : IPointRegion3D, IBounceCollision
    {
		private float m_r;  // radius
		private Vector3D m_c;  // center
		

        public Sphere(Sphere copyme) {
            m_c = copyme.m_c;
            m_r = copyme.m_r;
        }

		public Sphere(Vector3D center, float radius) {
            m_c = center;
            m_r = radius;
        }

		public Vector3D Center {
			get { return m_c; }
			set { m_c = value; }
		}

		public bool Collides(Vector3D startPt, Vector3D endPt, ref Vector3D collisionPt, ref Vector3D bouncePt) {
			float d = (endPt-startPt).Length; // distance of collision ray
			Vector3D v = Vector3D.Normalize(endPt-startPt); // direction of collision ray
			Vector3D m = startPt-m_c;

			float b = m.DotProduct(v);
			// This is the discriminant of the ray-sphere equation, and a negative value means the
			// line misses. Example: radius 1 at the origin, start (-3,0,0) and end (3,0,0) give b
			// = -3, val = 1, t = 2 and a hit at (-1,0,0).
			float val = b*b-m.LengthSquared+m_r*m_r;

			if(val<0.0f) {
				return false;
			}
			
			// time of collision
            float t = -b - (float)Math.Sqrt(val);

            // When the nearer root lies behind the start or past the end, as when starting inside
            // the sphere, the farther root is tried.
            if (t < 0.0f || t > d) {
                t = -b + (float)Math.Sqrt(val);
                if (t < 0.0f || t > d) {
                    return false;
                }
            }
			
			collisionPt.Set(startPt+v*t);
            
			Plane p = new Plane(collisionPt-m_c, collisionPt);
            // The end point is mirrored over the plane built at the hit from the center-to-hit
            // vector.
            bouncePt = p.Reflect(endPt);

			return true;
		}
		public bool Contains(Vector3D point) {
            return (point - m_c).Length <= m_r;
        }

        public bool Intersects(Sphere other) {
			return (m_c-other.m_c).Length <= m_r + other.m_r;
        }

        /// <summary>
        /// The constructors don't check the radius the way the Radius setter does, so this can be
        /// true.
        /// </summary>
        public bool IsDegenerate {
            get { return m_r <= 0.0f; }
        }

		public float Radius {
			get { return m_r; }
			set {
				if(value<=0.0)
					throw new ArgumentException("The radius of a sphere must be greater than 0");

				m_r = value;
			}
		}

		public override string ToString() {
            return "Center: " + m_c.ToString() + 
                " Radius: " + m_r.ToString();
        }
    }

    internal class Matrix4x4Ref
    {
        public Matrix4x4 M;
        public Matrix4x4Ref(Matrix4x4 initialValue)
        {
            M = initialValue;
        }
    }
}
