#region using


#endregion

namespace TELSABEX
{
	/// <summary>
	/// Interface for checking whether a line segment collides with an object.
	/// The method returns the collision point and the recommended bounce point.
	/// </summary>
	interface IBounceCollision
	{
		/// <summary>
		/// The ref outputs are only meaningful when this returns true; callers should ignore them
		/// otherwise.
		/// </summary>
		bool Collides( Vector3D startPt, Vector3D endPt, ref Vector3D collisionPt, ref Vector3D bouncePt );
	}
}
