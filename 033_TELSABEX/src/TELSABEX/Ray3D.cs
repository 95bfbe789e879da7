/*
 * Models a ray with a normalized direction and provides two ray-sphere intersection tests that
 * keep only hits at or in front of the origin.
 */
using System;
using System.Collections.Generic;

namespace TELSABEX
{
  internal struct Ray3D
  {
    Vector3D m_o;
    Vector3D m_d;

    public Ray3D(Vector3D origin, Vector3D direction)
    {
        m_o = origin;
        m_d = direction;
        m_d.Normalize();
    }

    public Vector3D Direction
    {
      get{ return m_d; }
    }

    public List<Vector3D> IntersectsSphere(Vector3D center, float radius)
    {
      List<Vector3D> isects = new List<Vector3D>();

      Vector3D l = m_o - center;

      // With a unit direction the quadratic has a = 1, so t = -b ± sqrt(b² - |l|² + r²); an origin
      // at (0,0,-5) pointing along +z at a unit sphere centered on 0 gives t = 4 and 6.
      float b = l.DotProduct(m_d);

      float root1 = (b*b)-l.LengthSquared + radius*radius;

      if (root1 < 0)
        return isects;

      float tempT;

      tempT = (-b) - (float)Math.Sqrt(root1);
      if(tempT >= 0)
        isects.Add(m_o + m_d*tempT);

      tempT = (-b) + (float)Math.Sqrt(root1);
      if(tempT >= 0)
        isects.Add(m_o + m_d*tempT);

      return isects;
    }

    public bool IntersectsSphere(Vector3D center, float radius, ref Vector3D isect)
		{      
			Vector3D l = m_o - center;

      float b = l.DotProduct(m_d);

      float root1 = (b*b)-l.LengthSquared + radius*radius;

      if (root1 < 0)
        return false;

      float tempT;
      // The nearer root is used unless it lies behind the origin, as happens when the origin is
      // inside the sphere; in that case the farther root is used.
      tempT = (-b) - (float)Math.Sqrt(root1);

      if(tempT < 0)
      {
        tempT = (-b) + (float)Math.Sqrt(root1);
        if(tempT < 0)
          return false;
      }

			isect.Set(m_o + m_d*tempT);
      return true;
		}

		#region Properties

		public Vector3D Origin
    {
      get{return m_o;}
    }

		#endregion
	}

}
