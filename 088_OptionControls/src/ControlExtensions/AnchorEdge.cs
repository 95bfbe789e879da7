namespace ControlExtensions
{
    /// <summary>
    /// The nine anchor points, row by row; the value is the index in the 3x3 grid. None is off
    /// the grid.
    /// </summary>
    public enum AnchorEdge
    {
        TopLeft = 0,
        Top = 1,
        TopRight = 2,
        Left = 3,
        Middle = 4,
        Right = 5,
        BottomLeft = 6,
        Bottom = 7,
        BottomRight = 8,
        None = -1,
    }
}
