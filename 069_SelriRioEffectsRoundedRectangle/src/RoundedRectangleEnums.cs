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
