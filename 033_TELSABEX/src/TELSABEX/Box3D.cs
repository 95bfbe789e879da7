/*
 * Represents a box as six Rectangle3D faces stored in the order +x, -x, +y, -y, +z, -z, which
 * matches the Face values Right through Back. The factories place each face at the center offset
 * by a half-extent, spanned by the other two half-axes. Center, axes, bounds and ray hits are all
 * derived from the faces, and Rotate changes the faces in place.
 */
namespace TELSABEX
{
	internal class Box3D
	{
		private Rectangle3D[] m_rects;
		public object UserData;

		/// <summary>
		/// The constructor is private, so boxes come only from the factories, which fill the face
		/// array.
		/// </summary>
		private Box3D()
		{
			this.UserData = null;
			m_rects = new Rectangle3D[6];
		}

		public Vector3D Center
		{
		  get
		  {
			Vector3D center = new Vector3D();
			foreach(Rectangle3D face in m_rects)
			  center = center + face.Center;

			// Opposite face centers sit symmetrically around the box center, so their average is
			// the center.
			return center / 6f;
		  }
		}

		/// <summary>
		/// Each axis vector is a half-extent: face 0 sits at center + xAxis and is spanned by zAxis
		/// and yAxis.
		/// </summary>
		static public Box3D FromCenterAndAxes(Vector3D center, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
		{
			Box3D box = new Box3D();

			box.m_rects[0] = new Rectangle3D(center + xAxis, zAxis, yAxis);
			box.m_rects[1] = new Rectangle3D(center - xAxis, zAxis, yAxis);
			box.m_rects[2] = new Rectangle3D(center + yAxis, xAxis, zAxis);
			box.m_rects[3] = new Rectangle3D(center - yAxis, xAxis, zAxis);
			box.m_rects[4] = new Rectangle3D(center + zAxis, xAxis, yAxis);
			box.m_rects[5] = new Rectangle3D(center - zAxis, xAxis, yAxis);
			return box;
		}

		static public Box3D FromCenterAndAxisDimensions(Vector3D center, float widthx, float heighty, float depthz)
		{
			Box3D box = new Box3D();

			// The dimensions are full sizes and are halved here; a width of 4 puts faces 0 and 1
			// at x offsets +2 and -2.
			box.m_rects[0] = new Rectangle3D(center + new Vector3D(widthx / 2f, 0, 0), new Vector3D(0, 0, depthz / 2f), new Vector3D(0, heighty / 2f, 0));
			box.m_rects[1] = new Rectangle3D(center + new Vector3D(-widthx / 2f, 0, 0), new Vector3D(0, 0, depthz / 2f), new Vector3D(0, heighty / 2f, 0));
			box.m_rects[2] = new Rectangle3D(center + new Vector3D(0, heighty / 2f, 0), new Vector3D(widthx / 2f, 0, 0), new Vector3D(0, 0, depthz / 2f));
			box.m_rects[3] = new Rectangle3D(center + new Vector3D(0, -heighty / 2f, 0), new Vector3D(widthx / 2f, 0, 0), new Vector3D(0, 0, depthz / 2f));
			box.m_rects[4] = new Rectangle3D(center + new Vector3D(0, 0, depthz / 2f), new Vector3D(widthx / 2f, 0, 0), new Vector3D(0, heighty / 2f, 0));
			box.m_rects[5] = new Rectangle3D(center + new Vector3D(0, 0, -depthz / 2f), new Vector3D(widthx / 2f, 0, 0), new Vector3D(0, heighty / 2f, 0));
			return box;
		}

    public void GetAxes(out Vector3D x, out Vector3D y, out Vector3D z)
    {
			Vector3D origin = Center;
			// Returns the half-axis vectors from the center to the +x, +y and +z faces.
			x = m_rects[0].Center - origin;
      y = m_rects[2].Center - origin;
      z = m_rects[4].Center - origin;
    }

		public void GetCornerPoints(Vector3D[] outPoints)
		{
			// The corners of the +x and -x faces are written at offsets 0 and 4 of outPoints.
			m_rects[0].GetCornerPoints(outPoints, 0);
			m_rects[1].GetCornerPoints(outPoints, 4);
		}

    public void GetMinMax(out float minX, out float minY, out float minZ, out float maxX, out float maxY, out float maxZ)
    {
      // The bounds start from the float extremes so the first face always replaces them.
      minX = minY = minZ = float.MaxValue;
      maxX = maxY = maxZ = float.MinValue;

      float rminX, rminY, rminZ, rmaxX, rmaxY, rmaxZ;
      for (int i = 0; i < m_rects.Length; i++)
      {
        m_rects[i].GetMinMax(out rminX, out rminY, out rminZ, out rmaxX, out rmaxY, out rmaxZ);

        if (rminX < minX)
          minX = rminX;

        if (rminY < minY)
          minY = rminY;

        if (rminZ < minZ)
          minZ = rminZ;

        if (rmaxX > maxX)
          maxX = rmaxX;

        if (rmaxY > maxY)
          maxY = rmaxY;

        if (rmaxZ > maxZ)
          maxZ = rmaxZ;
      }
    }

    /// <summary>
    /// Stops at the first face hit and ignores the hit distance, so it only answers whether the ray
    /// touches the box.
    /// </summary>
    public bool RayIntersects(Ray3D ray)
    {
      float t = 0, u = 0, v = 0;

      // Test each of the box's 6 faces
      for(int i = 0; i < 6; i++)
        if (m_rects[i].RayIntersection(ray, ref t, ref u, ref v))
          return true;

      return false;
    }

    public enum Face
    {
      None = -1, // Ray did not intersect any of the box's faces
			Right = 0,
			Left,
			Top,
			Bottom,
			Front,
			Back,
		}

    // Returns a face value that indicates the face intersected by the ray
    public Face RayIntersection(Ray3D ray, out float t, ref float u, ref float v)
    {
      // Keeps the hit with the smallest t; with no hit it returns None, t stays float.MaxValue,
      // and u and v keep their incoming values.
      Face isect = Face.None;
      t = float.MaxValue;

      // Test each of the box's 6 faces
      for (int i = 0; i < 6; i++)
      {
        float tCurr = 0, uCurr = 0, vCurr = 0;
        if(m_rects[i].RayIntersection(ray, ref tCurr, ref uCurr, ref vCurr))
          if (tCurr < t)
          {
            isect = (Face)i;
            t = tCurr;
            u = uCurr;
            v = vCurr;
          }
      }

      return isect;
    }

    /// <summary>
    /// Rotates every face in place and returns this same box so calls can be chained.
    /// </summary>
    public Box3D Rotate(Vector3D aroundMe, double angle)
    {
      for(int i = 0; i < m_rects.Length; i++)
        m_rects[i].Rotate(aroundMe, angle);

			return this;
    }
	}
}
