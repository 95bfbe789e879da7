using System.Drawing.Drawing2D;

using PaintDotNet;

namespace SelriRio.Effects.RoundedRectangle
{
    internal enum BrushType
    {
        SolidPrimary,
        SolidSecondary,
        LinearGradient
    }

    /// <summary>
    /// How a gradient's bounds follow a rectangle of another size than the canvas.
    /// </summary>
    internal enum Gradient_grow
    {
        SizeOnly,
        PositionAndSize
    }

    internal enum FilterType
    {
        INT,
        UINT,
        FLOAT,
        UFLOAT
    }

    /// <summary>
    /// The first four equal LinearGradientMode values so that casts work; Angle follows as 4.
    /// </summary>
    internal enum LinearGradientModeEx
    {
        Horizontal = LinearGradientMode.Horizontal,
        Vertical = LinearGradientMode.Vertical,
        ForwardDiagonal = LinearGradientMode.ForwardDiagonal,
        BackwardDiagonal = LinearGradientMode.BackwardDiagonal,
        Angle
    }
}
