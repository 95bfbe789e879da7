using System.Collections.Generic;

namespace TELSABEX
{
	/// <summary>
	/// Interface for 2-D Polygon calculations and operations.
	/// </summary>
	interface IPolygon2D
	{
		bool Contains( Vector2D point );
		/// <summary>
		/// Takes the interface type, so implementations may be checked against any polygon kind.
		/// </summary>
		bool Intersects( IPolygon2D polygon );

		IList<LineSegment2D> GetEdges();
		IList<Vector2D> GetPoints();
	}
}
