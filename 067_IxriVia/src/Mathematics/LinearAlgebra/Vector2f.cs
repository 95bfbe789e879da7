using System.Runtime.InteropServices;

namespace IxriVia.Mathematics.LinearAlgebra
{
    /// <summary>
    /// A point or direction in the plane, laid out like Vector3f as adjacent floats.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
