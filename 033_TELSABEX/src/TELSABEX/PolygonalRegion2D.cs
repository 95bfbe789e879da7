/*
 * Holds a closed polygon whose vertices carry texture coordinates and answers coverage questions
 * one horizontal scanline at a time. Points are added in order, with repeated and collinear points
 * folded away, and PrepareRegion builds one edge segment per vertex whenever a query finds the
 * region unprepared. GetScanIntersections crosses a horizontal line with those edges and
 * interpolates texture coordinates; the X-sorted result is cached with its y, so IsPointIn and
 * ArePointsIn reuse it for repeated queries on the same row. Containment uses even-odd counting of
 * the sorted crossings.
 */
using System;
using System.Collections.Generic;
namespace TELSABEX
{
class PolygonalRegion2D
{
	/// <summary>
	/// A position (X, Y) paired with a texture coordinate (Tu, Tv); Equals compares all four
	/// fields, while PositionEquals ignores the texture part.
	/// </summary>
	public struct Vertex : IEquatable<Vertex>
	{
		public Vertex (PolygonalRegion2D.Vertex copyMe)
		{
			X = copyMe.X;
			Y = copyMe.Y;
			Tu = copyMe.Tu;
			Tv = copyMe.Tv;
		}

		public Vertex (float positionX, float positionY, float textureU, float textureV)
		{
			X = positionX;
			Y = positionY;
			Tu = textureU;
			Tv = textureV;
		}

		internal Vertex(Vector2D position, Vector2D textureCoordinate)
		{
			X = position.X;
			Y = position.Y;

			Tu = textureCoordinate.X;
			Tv = textureCoordinate.Y;
		}

		internal Vector2D Position {
			get { return new Vector2D(X, Y); }
		}

		internal Vector2D TexCoord {
			get { return new Vector2D(Tu, Tv); }
		}

		public float X, Y, Tu, Tv;

		public bool PositionEquals (float x, float y)
		{
			return X == x && Y == y;
		}

		public bool Equals (Vertex other)
		{
			return (X == other.X && Y == other.Y && Tu == other.Tu && Tv == other.Tv);
		}
	   
	}

	/// <summary>
	/// Vertices in insertion order; segment i runs from m_points[i] to m_points[i + 1], which is
	/// why scan code reads texture coordinates from both of those indices.
	/// </summary>
	private WrapAroundList<Vertex> m_points;
	private WrapAroundList<LineSegment2D> m_segments;
	/// <summary>
	/// Bounding box of every position ever passed to AddVertex, including points later dropped or
	/// replaced; it starts inverted (min above max) until the first point arrives.
	/// </summary>
	float MaxX, MaxY, MinX, MinY;
	bool m_prepared;
	/// <summary>
	/// Sorted intersections for the row m_lastYScan, shared by IsPointIn and ArePointsIn; a
	/// NegativeInfinity y marks the cache as empty.
	/// </summary>
	List<Vertex> m_lastIntersections;
	float m_lastYScan;

	public PolygonalRegion2D ()
	{
		m_points = new WrapAroundList<Vertex>();
		MaxX = MaxY = float.MinValue;
		MinX = MinY = float.MaxValue;
		m_prepared = false;
		m_lastYScan = float.NegativeInfinity;
		m_segments = null;
	}

	public PolygonalRegion2D (PolygonalRegion2D copyMe)
	{
		m_segments = null;
		m_points = new WrapAroundList<Vertex>();
		MaxX = copyMe.MaxX;
		MaxY = copyMe.MaxY;
		MinX = copyMe.MinX;
		MinY = copyMe.MinY;
		// The copy starts with the source's cached row, and the intersections for that row are
		// rebuilt from the copied points below.
		m_lastYScan = copyMe.m_lastYScan;

		for (int i = 0; i < copyMe.m_points.Count; ++i) {
			this.m_points.Add (copyMe.m_points[i]);
		}

		// The copy is prepared only if the source was, so it keeps the same lazy state.
		if (copyMe.m_prepared) {
			PrepareRegion ();
		}

		if (!Single.IsNaN(m_lastYScan) && !float.IsNegativeInfinity(m_lastYScan) &&
			!float.IsPositiveInfinity(m_lastYScan)) {
			m_lastIntersections = GetIntersectionsSorted (m_lastYScan);
		}
	}

	public PolygonalRegion2D (PolygonalRegion2D copyMe, float XScale, float YScale)
	{
		m_points = new WrapAroundList<Vertex>();
		// Scaling touches only the bounds and positions; texture coordinates are copied unchanged.
		// With XScale 2, a vertex at X = 3 becomes X = 6.
		MaxX = copyMe.MaxX * XScale;
		MaxY = copyMe.MaxY * YScale;
		MinX = copyMe.MinX * XScale;
		MinY = copyMe.MinY * YScale;
		m_lastYScan = copyMe.m_lastYScan * YScale;

		for (int i = 0; i < copyMe.m_points.Count; ++i) {
			Vertex vert = new Vertex(copyMe.m_points [i]);
			vert.X = vert.X * XScale;
			vert.Y = vert.Y * YScale;

			this.m_points.Add (vert);
		}

		if (copyMe.m_prepared) {
			PrepareRegion ();
		}

		m_lastIntersections = GetIntersectionsSorted (m_lastYScan);
	}

	public void AddPoint(float positionX, float positionY)
	{
		AddVertex(positionX, positionY, 0.0f, 0.0f);
	}

	/// <summary>
	/// A point exactly matching the last position is dropped. A point on the line through the last
	/// two points replaces the last point instead of being appended, so collinear runs collapse to
	/// their endpoints. Adding (0,0), (1,0), then (2,0) leaves (0,0) and (2,0).
	/// </summary>
	public void AddVertex(float positionX, float positionY, float textureU, float textureV)
	{
		// Update the max and min values if needed
		if (positionX > MaxX)
			MaxX = positionX;
		if (positionY > MaxY)
			MaxY = positionY;
		if (positionX < MinX)
			MinX = positionX;
		if (positionY < MinY)
			MinY = positionY;

		// Any change invalidates the segment list, so the next query rebuilds it.
		m_prepared = false;

		int index = m_points.Count;
		if (index == 0)
		{
			m_points.Add(new Vertex(positionX, positionY, textureU, textureV));
			return;
		}

		if (m_points[index - 1].PositionEquals(positionX, positionY))
		{
			return;
		}

		if (index < 2)
		{
			m_points.Add(new Vertex(positionX, positionY, textureU, textureV));
			return;
		}

		NormalizedGeneralLine2D lineBetween;
		Vertex prev = m_points[index - 1];
		lineBetween = new NormalizedGeneralLine2D(prev.Position, m_points[index - 2].Position);

		if (lineBetween.IsPointOnLine(new Vector2D(positionX, positionY)))
		{
			m_points[index - 1] = new Vertex(positionX, positionY, textureU, textureV);
			return;

		}

		// If this point is not on the same line as the last two added, then add it
		m_points.Add(new Vertex(positionX, positionY, textureU, textureV));
	}

	public void AddVertex(Vertex vertex)
	{
		AddVertex(vertex.X, vertex.Y, vertex.Tu, vertex.Tv);
	}

	/// <summary>
	/// Thresholds the fractional coverage from the double overload: a pixel with any coverage at
	/// all reads as true.
	/// </summary>
	public void ArePointsIn(int y, bool[] points)
	{
		double[] tmp = new double[points.Length];

		ArePointsIn (y, tmp);

		for (int i = 0; i < points.Length; ++i) {
			points [i] = !(tmp [i] == 0.0);
		}
	}
	
	/// <summary>
	/// Fills points[x] with the coverage of pixel x on row y, from 0 to 1. Crossings are walked
	/// left to right, and each one toggles inside/outside. A pixel holding a crossing gets the part
	/// of it lying inside.
	/// </summary>
	public void ArePointsIn(int y, double[] points)
	{
		if (y != m_lastYScan) {
			m_lastIntersections = GetIntersectionsSorted(y);
			m_lastYScan = y;
		}

		int intersectCount = m_lastIntersections.Count;
		// With no crossing or only one, nothing on the row can be enclosed.
		if (intersectCount <= 1) {
			Array.Clear(points, 0, points.Length);
			return;
		}

		if (m_lastIntersections[m_lastIntersections.Count - 1].X <= 0.0f) {
			Array.Clear(points, 0, points.Length);
			return;
		}

		int currentIntersectIndex = 0;
		bool invert = false;

		// Crossings left of pixel 0 only flip the parity, so filling starts in the correct state
		// at x = 0.
		while (m_lastIntersections[currentIntersectIndex].X < 0.0f) {
			++currentIntersectIndex;
			invert = !invert;
		}

		double nextIntersectionX = m_lastIntersections[currentIntersectIndex].X;

		for (int scanX = 0; scanX < points.Length; ++scanX) {
			// time to potentially start filling in points

			if (scanX >= (int)System.Math.Floor(nextIntersectionX)) {
				points[scanX] = invert ? 1.0 : 0.0;
				while (scanX >= (int)System.Math.Floor(nextIntersectionX)) {
				invert = !invert;

				if (invert) {
					points[scanX] += 1.0 - ((double)nextIntersectionX - (double)scanX);
				} else {
					points[scanX] += (double)nextIntersectionX - (double)scanX - 1.0;
				}

				++currentIntersectIndex;

				// After the last crossing, every remaining pixel takes the final parity.
				if (currentIntersectIndex >= m_lastIntersections.Count) {
					for (int i = scanX + 1; i < points.Length; ++i) {
						points [i] = invert ? 1.0 : 0.0;
					}

					return;
				} else {
					nextIntersectionX = m_lastIntersections[currentIntersectIndex].X;
				}
				}
			} else {
				points[scanX] = invert ? 1.0 : 0.0;
			}
		}
	}

	/// <summary>
	/// Also resets the cached row, so the next scan query recomputes its intersections.
	/// </summary>
	public void Clear()
	{
		m_points.Clear();
		if (m_segments != null) {
			m_segments.Clear ();
		}

		if (m_lastIntersections != null) {
			m_lastIntersections.Clear ();
		}

		m_prepared = false;
		m_lastYScan = float.NegativeInfinity;
	}

	/// <summary>
	/// Orders by X only; vertices with equal X compare as equal, whatever their Y.
	/// </summary>
	private static int CompareVertices(Vertex a, Vertex b)
	{
		if (a.X == b.X) {
			return 0;
		}

		return a.X > b.X ? 1 : -1;
	}

	internal void GetBoundingRectangle(out Vector2D minPt, out Vector2D maxPt)
	{
		minPt = new Vector2D(MinX, MinY);
		maxPt = new Vector2D(MaxX, MaxY);
	}

	public List<Vertex> GetIntersectionsSorted(float yScanLine)
	{
		List<Vertex> intersectPoints = GetScanIntersections(yScanLine);
		intersectPoints.Sort(CompareVertices);
		return intersectPoints;
	}

	/// <summary>
	/// The result is 1 when no edge is closer than Radius and falls to 0 at an edge.
	/// </summary>
	public float GetPointFeatherWeight(float pointX, float pointY, float Radius)
	{
		float weight = 1.0f;
		Vector2D point = new Vector2D(pointX, pointY);

		if (!m_prepared)
			PrepareRegion();

		int segCount = m_segments.Count;

		for (int i = 0; i < segCount; ++i)
		{
			float distFromPoint = m_segments[i].DistanceU(point);
			if (distFromPoint < Radius)
			{
				// Each edge within Radius scales the weight by distance/Radius, so the factors
				// multiply. A point 2 from one edge and 5 from another, with Radius 10, gets 0.2 *
				// 0.5 = 0.1. The region is prepared first so that m_segments is current.
				weight *= (distFromPoint / Radius);
			}
		}

		return weight;
	}

	public List<Vertex> GetPointsCopy()
	{
		return new List<Vertex>(m_points);
	}

	internal List<LineSegment2D> GetSegmentsCopy()
	{
		if (!m_prepared)
			PrepareRegion();

		return new List<LineSegment2D>(m_segments);
	}

	/// <summary>
	/// Finds where the row y = yscan meets each edge. The scan line spans the bounding box in X. A
	/// vertex lying exactly on the row is counted once when its neighbours are on opposite sides (a
	/// true crossing) and is skipped at a peak or valley. The tested flags stop a neighbouring edge
	/// that shares that vertex from adding it again.
	/// </summary>
	private List<Vertex> GetScanIntersections(float yscan)
	{
		if (!m_prepared)
			PrepareRegion();

		int i;
		int segCount = m_segments.Count;
		LineSegment2D scanLine = new LineSegment2D(new Vector2D(MinX, yscan), new Vector2D(MaxX, yscan));

		List<Vertex> intersectList = new List<Vertex>();

		Vector2D intersect = new Vector2D();
		Vector2D v1, v2, tc1, tc2;

		WrapAroundList<bool> tested = new WrapAroundList<bool>(segCount);
		for (i = 0; i < segCount; ++i)
		{
			tested.Add(false);
		}

		for (i = 0; i < segCount; ++i)
		{
			v1 = new Vector2D(m_segments[i].Point1.X, m_segments[i].Point1.Y);
			v2 = new Vector2D(m_segments[i].Point2.X, m_segments[i].Point2.Y);

			tc1 = m_points[i].TexCoord;
			tc2 = m_points[i + 1].TexCoord;

			if (tested[i] == false)
			{
				if (v1.Y == yscan)
				{
					// A horizontal edge on the row is one crossing at its left end if the polygon
					// passes through the row, and two crossings, one at each end, if it only
					// touches the row.
					if (m_segments[i].IsHorizontal)
					{
						if ((m_segments[i-1].Point1.Y < yscan && m_segments[i+1].Point2.Y > yscan)
						    || (m_segments[i-1].Point1.Y > yscan && m_segments[i+1].Point2.Y < yscan))
						{
							if (v1.X < v2.X)
							{
								intersectList.Add(new Vertex(v1, tc1));
							}
							else
							{
								intersectList.Add(new Vertex(v2, tc2));
							}
						}
						else
						{
							intersectList.Add(new Vertex(v1, tc1));
							intersectList.Add(new Vertex(v2, tc2));
						}

						// don't double-test the shared vertex by our neighbors
						tested[i - 1] = true;
						tested[i + 1] = true;
					}
					else
					{
						if ((m_segments[i-1].Point1.Y < yscan && v2.Y > yscan)
							|| (m_segments[i-1].Point1.Y > yscan && v2.Y < yscan))
						{
							intersectList.Add(new Vertex(v1, tc1));
							tested[i-1] = true;
						}
					}
				}
				else if (v2.Y == yscan)
				{
					if (m_segments[i].IsHorizontal)
					{
						if ((m_segments[i-1].Point1.Y < yscan && m_segments[i+1].Point2.Y > yscan)
						    || (m_segments[i-1].Point1.Y > yscan && m_segments[i+1].Point2.Y < yscan))
						{
							if (v1.X < v2.X)
							{
								intersectList.Add(new Vertex(v1, tc1));
							}
							else
							{
								intersectList.Add(new Vertex(v2, tc2));
							}
						}
						else
						{
							intersectList.Add(new Vertex(v1, tc1));
							intersectList.Add(new Vertex(v2, tc2));
						}
						tested[i+1] = true;
						tested[i-1] = true;
					}
					else
					{
						if ((m_segments[i+1].Point2.Y < yscan && v1.Y > yscan) || (m_segments[i+1].Point2.Y > yscan && v1.Y < yscan))
						{
							intersectList.Add(new Vertex(v2, tc2));
							tested[i+1] = true;
						}
					}
				}
				else if (scanLine.Intersects(m_segments[i], ref intersect))
				{
					// Interpolates texture by the fraction of the edge length from Point1 to the
					// crossing. A crossing one quarter of the way along gives 0.75 × tc1 + 0.25 ×
					// tc2.
					float xmdif = v1.X - intersect.X;
					float ymdif = v1.Y - intersect.Y;

					float len = (float) (Math.Sqrt (xmdif*xmdif + ymdif*ymdif)/m_segments[i].Length);
					float ilen = 1.0f - len;

					Vector2D texCoord = new Vector2D(
						tc1.X * ilen + tc2.X * len,
						tc1.Y * ilen + tc2.Y * len
						);

					intersectList.Add(new Vertex(new Vector2D(intersect.X, intersect.Y), texCoord));
				}
				
				tested[i] = true;
			}
		}

		return intersectList;
	}

	/// <summary>
	/// Two regions overlap if a vertex of either one lies inside the other; failing that, at least
	/// two edge crossings between them count as overlap.
	/// </summary>
	public bool Intersects(PolygonalRegion2D rgn)
	{
		for (int i = 0; i < this.m_points.Count; ++i)
		{
			Vertex vert = new Vertex();
			if (rgn.IsPointIn(m_points[i].X, m_points[i].Y, ref vert))
			{
				return true;
			}
		}
		
		for (int i = 0; i < rgn.m_points.Count; ++i)
		{
			Vertex vert = new Vertex();

			if (this.IsPointIn(rgn.m_points[i].X, rgn.m_points[i].Y, ref vert))
			{
				return true;
			}
		}

		if (!this.m_prepared)
			this.PrepareRegion();

		if (!rgn.m_prepared)
			rgn.PrepareRegion();

		int intersections = 0;

		for (int i = 0; i < this.m_segments.Count; ++i)
		{
			for (int j = 0; j < rgn.m_segments.Count; ++j)
			{
				Vector2D intersect = new Vector2D();

				if (this.m_segments[i].Intersects(rgn.m_segments[j], ref intersect))
				{
					++intersections;
				}
			}
		}

		if (intersections >= 2)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Even-odd test on the sorted crossings of row ptY. For crossings at X 1, 4, 6 and 9: ptX = 2
	/// passes one crossing, an odd count, so it is inside; ptX = 5 passes two, so it is outside.
	/// When inside, out_Vert receives texture coordinates interpolated between the two bracketing
	/// crossings.
	/// </summary>
	public bool IsPointIn(float ptX, float ptY, ref Vertex out_Vert)
	{
		if (ptY != m_lastYScan) {
			m_lastIntersections = GetIntersectionsSorted(ptY);
			m_lastYScan = ptY;
		}

		int intersectCount = m_lastIntersections.Count;
		
		if (intersectCount == 0) {
			return false;
		}
		
		if (ptX < m_lastIntersections [0].X) {
			return false;
		}

		if (ptX > m_lastIntersections [intersectCount - 1].X) {
			if (intersectCount % 2 == 0) {
				return false;
			} else {
				return true;
			}
		}

		int brk = 0;
		// Counts the crossings at or left of ptX; the loop body is empty on purpose.
		for (; brk < intersectCount && ptX >= m_lastIntersections[brk].X; ++brk) {
		}

		if ((brk % 2) == 0 || brk >= intersectCount) {
			return false;
		}
		
		out_Vert = Lerp(ptX, ptY, m_lastIntersections[brk-1], m_lastIntersections[brk]);

		return true;
	}

	/// <summary>
	/// True only for exactly four points whose edges are all horizontal or vertical.
	/// </summary>
	public bool IsRectangular
	{
		get
		{
			if (this.m_points.Count != 4)
			{
				return false;
			}

			if (!this.m_prepared)
				this.PrepareRegion();

			for (int i = 0; i < this.m_segments.Count; ++i)
			{
				if (!this.m_segments[i].IsHorizontal)
				{
					if (!this.m_segments[i].IsVertical)
					{
						return false;
					}
				}
			} 

			return true;
		}
	}

	/// <summary>
	/// Places the point along v1→v2 by distance from v1. With v1 at X 2, Tu 0 and v2 at X 6, Tu 1,
	/// a point at X 3 gets len 0.25 and Tu 0.25.
	/// </summary>
	Vertex Lerp(float pointX, float pointY, Vertex v1, Vertex v2)
	{
		float xmdif = v1.X - v2.X;
		float ymdif = v1.Y - v2.Y;

		double dout = Math.Sqrt(xmdif*xmdif + ymdif*ymdif);

		xmdif = v1.X - pointX;
		ymdif = v1.Y - pointY;

		float len = (float) (Math.Sqrt(xmdif*xmdif + ymdif*ymdif)/dout);

		Vertex outVert = new Vertex(pointX, pointY,
		                           v1.Tu + (len * (v2.Tu - v1.Tu)),
		                           v1.Tv + (len * (v2.Tv - v1.Tv)));

		return outVert;
	}

	public int PointCount 
	{
		get
		{
			return m_points.Count;
		}
	}

	/// <summary>
	/// Drops a closing point that fully equals the first one, then builds one segment per remaining
	/// point, the last of which joins the final point back to the start.
	/// </summary>
	void PrepareRegion()
	{
		if (m_points.Count > 1 && m_points [0].Equals (m_points [-1])) {
			m_points.RemoveAt (-1);
		}

		int i;

		this.m_segments = new WrapAroundList<LineSegment2D>(this.m_points.Count);
		
		// The loop runs to i == Count so the final segment ends at m_points[Count]; the indexer of
		// this list is relied on to map that index back to the first point, just as index −1 above
		// reads the last.
		for (i = 1; i <= m_points.Count; ++i)
		{
			m_segments.Add(new LineSegment2D(m_points[i-1].Position, m_points[i].Position));
		}

		this.m_prepared = true;
	}
}
}
