#region using


#endregion

namespace TELSABEX
{
	/// <summary>
	/// Interface for checking whether a line segment or ray intersects an object.
	/// </summary>
	interface ILineIntersectable3D
	{
		bool RayIntersects( Ray3D ray, ref Vector3D point );
		/// <summary>
		/// The result is written through the ref parameter only when the method reports an
		/// intersection.
		/// </summary>
		bool SegmentIntersects( Vector3D segPt1, Vector3D segPt2, ref Vector3D intersection );
	}
}
