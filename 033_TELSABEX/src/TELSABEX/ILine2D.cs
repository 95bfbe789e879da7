namespace TELSABEX
{
	/// <summary>
	/// Interface for checking certains properties of an infinite line that segments and
	/// rays can then specialize.
	/// </summary>
	interface ILine2D
	{
		bool IsHorizontal { get; }

		bool IsVertical { get; }

		/// <summary>
		/// Degenerate lines cannot give a direction, so horizontal and vertical checks may mean
		/// little.
		/// </summary>
		bool IsDegenerate { get; }

		bool IsPointOnLine( Vector2D pt );
	};
}
