/*
 * Three floats stored in sequence, used by Matrix3x3f.Transform as homogeneous coordinates.
 */
using System.Runtime.InteropServices;

namespace IxriVia.Mathematics.LinearAlgebra
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3f
    {
        public float X;
        public float Y;
        public float Z;
    }
}
