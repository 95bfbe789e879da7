/*
 * A row-major 3x3 float matrix for 2D homogeneous transforms. The indexer and the operators reach
 * fields through pointers from M11, so field order is storage order. The constructor builds a
 * rotate-scale-translate matrix, and the operators add and multiply matrices. Transform maps 2D
 * points with perspective division, or maps 3D vectors. Invert combines Complement (cofactors),
 * Transpose and the determinant.
 */
using System;
using System.Runtime.InteropServices;

namespace IxriVia.Mathematics.LinearAlgebra
{
    /// <summary>
    /// Sequential layout keeps M11..M33 contiguous in row order, which the pointer-based indexer,
    /// operators, Complement and Invert depend on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix3x3f
    {
        public float M11;
        public float M12;
        public float M13;
        public float M21;
        public float M22;
        public float M23;
        public float M31;
        public float M32;
        public float M33;

        /// <summary>
        /// The angle is in radians. A point is rotated, then scaled by scaleX and scaleY, then
        /// translated. Example: angle 0, scales 2 and 3, translation 5 and 7 map (1,1) to (1*2+5,
        /// 1*3+7) = (7,10). The bottom row is (0,0,1), so the matrix is affine.
        /// </summary>
        public Matrix3x3f(float rotationAngle, float scaleX, float scaleY, float translateX, float translateY)
        {
            double xsin, xcos;
            xsin = Math.Sin(rotationAngle);
            xcos = Math.Cos(rotationAngle);

            // Scale, move up and to the left by half the width and height
            this.M11 = (float)(xcos * scaleX);
            this.M12 = (float)(-xsin * scaleX);
            this.M13 = translateX;
            this.M21 = (float)(xsin * scaleY);
            this.M22 = (float)(xcos * scaleY);
            this.M23 = translateY;
            this.M31 = this.M32 = 0;
            this.M33 = 1;
        }

        /// <summary>
        /// Element (r,c) sits at offset r*3+c, so [1,2] is M23 at offset 5. Both r and c must lie
        /// in 0..2.
        /// </summary>
        public unsafe float this[int r, int c]
        {
            get
            {
                fixed (float* f = &this.M11)
                {
                    return f[r * 3 + c];
                }
            }
            set
            {
                fixed (float* f = &this.M11)
                {
                    f[r * 3 + c] = value;
                }
            }
        }

        /// <summary>
        /// Adds element by element over the nine contiguous floats. Pointers are taken without
        /// `fixed` because m1, m2 and m are locals.
        /// </summary>
        public static unsafe Matrix3x3f operator +(Matrix3x3f m1, Matrix3x3f m2)
        {
            Matrix3x3f m = new Matrix3x3f();
            float* p1 = &m1.M11;
            float* p2 = &m2.M11;
            float* p = &m.M11;
            for (int i = 0; i < 9; i++)
                *p++ = *p1++ + *p2++;
            return m;
        }

        /// <summary>
        /// This is the usual row-by-column product. When transforming column vectors, m1*m2 applies
        /// m2 first.
        /// </summary>
        public static Matrix3x3f operator *(Matrix3x3f m1, Matrix3x3f m2)
        {
            Matrix3x3f m = new Matrix3x3f();
            for (int r = 0; r < 3; ++r)
            {
                for (int c = 0; c < 3; ++c)
                {
                    float v = 0;
                    for (int i = 0; i < 3; ++i)
                    {
                        v += m1[r, i] * m2[i, c];
                    }
                    m[r, c] = v;
                }
            }
            return m;
        }

        /// <summary>
        /// Transform a pixel by this matrix.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public Vector2f Transform(Vector2f pt)
        {
            Vector2f v;
            // The denominator is the homogeneous w, computed in double. For matrices with bottom
            // row (0,0,1), as the constructor makes, w is 1. A w of 0 yields infinities.
            double den = 1 / (pt.X * M31 + pt.Y * M32 + M33);
            v.X = (float)((pt.X * M11 + pt.Y * M12 + M13) * den);
            v.Y = (float)((pt.X * M21 + pt.Y * M22 + M23) * den);
            return v;
        }

        public Vector3f Transform(Vector3f pt)
        {
            Vector3f v;
            v.X = pt.X * M11 + pt.Y * M12 + pt.Z * M13;
            v.Y = pt.X * M21 + pt.Y * M22 + pt.Z * M23;
            v.Z = pt.X * M31 + pt.Y * M32 + pt.Z * M33;
            return v;
        }

        /// <summary>
        /// Ignores the bottom row, which gives the same result as Transform when that row is
        /// (0,0,1), but without the division.
        /// </summary>
        public Vector2f TransformAffine(Vector2f pt)
        {
            Vector2f v;
            v.X = pt.X * M11 + pt.Y * M12 + M13;
            v.Y = pt.X * M21 + pt.Y * M22 + M23;
            return v;
        }

        /// <summary>
        /// Returns the cofactor matrix, untransposed. Offsetting the pointers by -1 makes
        /// p[1]..p[9] stand for M11..M33. For example, pCplmt[1] = M22*M33 - M23*M32.
        /// </summary>
        public unsafe Matrix3x3f Complement()
        {
            fixed (float* pA = &this.M11)
            {
                float* p = pA - 1;
                Matrix3x3f c = new Matrix3x3f();
                float* pCplmt = (&c.M11) - 1;
                pCplmt[1] = p[5] * p[9] - p[6] * p[8];
                pCplmt[2] = p[7] * p[6] - p[4] * p[9];
                pCplmt[3] = p[4] * p[8] - p[7] * p[5];
                pCplmt[4] = p[8] * p[3] - p[2] * p[9];
                pCplmt[5] = p[1] * p[9] - p[7] * p[3];
                pCplmt[6] = p[7] * p[2] - p[1] * p[8];
                pCplmt[7] = p[2] * p[6] - p[5] * p[3];
                pCplmt[8] = p[4] * p[3] - p[1] * p[6];
                pCplmt[9] = p[1] * p[5] - p[4] * p[2];
                return c;
            }
        }

        public Matrix3x3f Transpose()
        {
            Matrix3x3f m = new Matrix3x3f();
            m.M11 = this.M11;
            m.M21 = this.M12;
            m.M31 = this.M13;
            m.M12 = this.M21;
            m.M22 = this.M22;
            m.M32 = this.M23;
            m.M13 = this.M31;
            m.M23 = this.M32;
            m.M33 = this.M33;
            return m;
        }

        public unsafe Matrix3x3f Invert()
        {
            // cofactors..
            Matrix3x3f c = this.Complement();

            double det;
            fixed (float* p1 = &M11)
            {
                float* p2 = (float*)&c.M11;
                // Expands the determinant along the first row (M11*C11 + M12*C12 + M13*C13) and
                // stores its reciprocal. A singular matrix gives an infinite factor, so the
                // entries become infinite or NaN.
                det = 1.0 / (p1[0] * p2[0] + p1[1] * p2[1] + p1[2] * p2[2]);
            }

            // The transposed cofactors (the adjugate) times 1/det give the inverse. Example:
            // diag(2,4,1) has cofactors diag(4,2,8) and det 8, so the inverse is diag(0.5,0.25,1).
            Matrix3x3f m = c.Transpose();
            float* p = (float*)&m.M11;
            for (int i = 0; i < 9; ++i)
            {
                p[i] = (float)(p[i] * det);
            }
            return m;
        }
    }
}
