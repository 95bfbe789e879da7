using System;

namespace TELSABEX
{
	/// <summary> Three dimensional linear plane </summary>
  internal struct Plane
  {
    public float A, B, C, D;

    public Plane(float a, float b, float c, float d)
    {
      A = a;
      B = b;
      C = c;
      D = d;
    }

    /// <summary> Create a new Plane given a normal vector and any point in the
    /// plane. </summary>
    public Plane(Vector3D normal, Vector3D pointInPlane)
    {
      A = normal.X;
      B = normal.Y;
      C = normal.Z;
      // D makes A·x + B·y + C·z + D zero at pointInPlane. The normal is kept at its given length.
      D = -(A * pointInPlane.X + B * pointInPlane.Y + C * pointInPlane.Z);
    }

    /// <summary> Create a new Plance given 3 points. </summary>
    public Plane(Vector3D point1, Vector3D point2, Vector3D point3)
    {
			// The three points must not be collinear, or the cross product is the zero vector.
			Vector3D normal = Vector3D.CrossProduct(point2 - point1, point3 - point1);
      normal.Normalize();
      A = normal.X;
      B = normal.Y;
      C = normal.Z;
      D = -(A * point1.X + B * point1.Y + C * point1.Z);
    }

    /// <summary> get the closest point in the plane from a given point </summary>
    public Vector3D ClosestPoint(Vector3D point)
    {
      float distance = Distance(point);
      Vector3D N = new Vector3D(A, B, C);
      N.Normalize();
      return point + N * -distance;
    }

    #region Distance
    /// <summary> Gets the signed distance to the plane. </summary>
    public float Distance(Vector3D Point)
    {
      // Dividing by NormalLength keeps the distance true for a non-unit normal. The result is
      // positive on the side the normal points to.
      return (A * Point.X + B * Point.Y + C * Point.Z + D) / NormalLength;
    }


    /// <summary> Gets the length of the plane's normal vector. </summary>
    public float NormalLength
    {
      get{ return (float)Math.Sqrt(A * A + B * B + C * C); }
    }
    #endregion
    public Vector3D NormalVector
    {
      get{ return new Vector3D(A, B, C); }
    }

    /// <summary> Normalize </summary>
    public void Normalize()
    {
			// D is scaled too, so the plane stays the same set of points while the normal becomes
			// unit length.
			float length = (float)Math.Sqrt(A * A + B * B + C * C);
      A = A / length;
      B = B / length;
      C = C / length;
      D = D / length;
    }

    /// <summary> Checks to see if a ray intersects. If it does, true is returned and
    /// the intersection point is put in out_Intersect. </summary>
    public bool RayIntersects(Vector3D origin, Vector3D Direction, ref Vector3D out_Intersect)
    {
			Vector3D normDir = Direction;
			normDir.Normalize();

      // t is solved from N·(origin + t·dir) + D = 0. Since dir is normalized, t is a distance
      // along the ray.
      float temp = A * origin.X + B * origin.Y + C * origin.Z;
      float temp2 = A * normDir.X + B * normDir.Y + C * normDir.Z;

      // If temp is 0, then the point is in the plane
      if (0 == temp + D)
      {
				out_Intersect.Set(origin);
        return true;
      }

      // if this, then the ray is parallel to the plane
      if (0 == temp2)
        return false;

      float t = (-D - temp) / temp2;

      // if this, then the plane is behind us
      if (t < 0)
        return false;

      out_Intersect.Set(origin + (normDir * t));
      return true;
    }


    public Vector3D Reflect(Vector3D point)
    {
      float distance = Distance(point);
      Vector3D N = new Vector3D(A, B, C);
      N.Normalize();
      // The point moves twice its signed distance against the normal, mirroring it across the
      // plane. A point 3 units in front lands 3 units behind.
      N *= 2 * distance;
      point -= N;
      return point;
    }

    /// <summary> Checks to see if a line-segment intersects. If it does, true is returned and
    /// the intersection point is put in out_Intersect. </summary>
    public bool SegmentIntersects(Vector3D segPt1, Vector3D segPt2, ref Vector3D intersection)
    {
			// The segment direction is normalized so t below is in the same units as the segment
			// length.
			Vector3D normDir = Vector3D.Normalize(segPt2 - segPt1);

      float temp = A * segPt1.X + B * segPt1.Y + C * segPt1.Z;
      float temp2 = A * normDir.X + B * normDir.Y + C * normDir.Z;

      // If temp is 0, then the point is in the plane
      if (0 == temp + D)
      {
        intersection.Set(segPt1);
        return true;
      }

      // if this, then the seg is parallel to the plane
      if (0 == temp2)
        return false;

      float t = (-D - temp) / temp2;

      // the intersection must lie within the segment
      if (t >= 0 && t <= (segPt2 - segPt1).Length)
      {
				intersection = segPt1 + (normDir * t);
        return true;
      }
      else
        return false;
    }

		/// <summary> toString </summary>
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}", A, B, C, D);
		}
  }
}
