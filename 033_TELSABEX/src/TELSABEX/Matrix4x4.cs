namespace TELSABEX
{
    /// <summary>
    /// A 4x4 transform matrix, row by row. Only Matrix4x4Ref holds one.
    /// </summary>
    internal struct Matrix4x4
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;
    }
}
