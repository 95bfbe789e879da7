#region using


#endregion

namespace TELSABEX
{
	/// <summary>
	/// Interface for checking if a point is contained by the object.
	/// </summary>
	interface IPointRegion3D
	{
		/// <summary>
		/// Implementations decide whether points exactly on the boundary count as contained.
		/// </summary>
		bool Contains( Vector3D point );
	}
}
