/*
 * Holds a 4x4 transform as sixteen doubles in row-major order and edits it in place. Translate,
 * Scale, RotateZ, Roll and Multiply each add a new step after the ones already applied. Points are
 * treated as row vectors: TransformPoints computes p·M with w taken as 1, so the last row carries
 * the translation and the last column is never read there. Invert relies on Decompose, which
 * LU-factors a copy with row pivoting, and on HelperSolve, which must be called on that factored
 * copy and not on the original matrix. Call order matters because each step multiplies on the
 * right of the current matrix.
 */
using System;

namespace ControlExtensions
{
    public class Matrix3D
    {
        #region Members

        /// <summary>
        /// Entry (row r, column c) sits at index r*4+c. Reset and Multiply replace the array rather
        /// than write into it, so the constructor discards this first allocation.
        /// </summary>
        private double[] m = new double[16];

        #endregion Members

        #region Methods

        //***********************************************************************
        // Constructor
        //***********************************************************************
        public Matrix3D()
        {
            // Starts as the identity, so a fresh matrix leaves points unchanged under
            // TransformPoints.
            Reset();
        }

        //*******************************************************************
        // Purpose:     Multiply two 4x4 matrices
        //              r = *this * rhs
        //*******************************************************************
        public void Multiply(Matrix3D r)
        {
            // The product goes into a separate matrix because every result entry reads a whole row
            // of this. Writing in place would corrupt later entries, and would also break
            // Multiply(this), where r shares the same array.
            Matrix3D n = new Matrix3D();

            // Entry [i][j] is the dot product of row i of this with column j of r; for example
            // n.m[1] is row 0 times column 1, which is indices 1, 5, 9 and 13 of r.
            n.m[0] = m[0] * r.m[0] + m[1] * r.m[4] + m[2] * r.m[8] + m[3] * r.m[12];
            n.m[1] = m[0] * r.m[1] + m[1] * r.m[5] + m[2] * r.m[9] + m[3] * r.m[13];
            n.m[2] = m[0] * r.m[2] + m[1] * r.m[6] + m[2] * r.m[10] + m[3] * r.m[14];
            n.m[3] = m[0] * r.m[3] + m[1] * r.m[7] + m[2] * r.m[11] + m[3] * r.m[15];

            n.m[4] = m[4] * r.m[0] + m[5] * r.m[4] + m[6] * r.m[8] + m[7] * r.m[12];
            n.m[5] = m[4] * r.m[1] + m[5] * r.m[5] + m[6] * r.m[9] + m[7] * r.m[13];
            n.m[6] = m[4] * r.m[2] + m[5] * r.m[6] + m[6] * r.m[10] + m[7] * r.m[14];
            n.m[7] = m[4] * r.m[3] + m[5] * r.m[7] + m[6] * r.m[11] + m[7] * r.m[15];

            n.m[8] = m[8] * r.m[0] + m[9] * r.m[4] + m[10] * r.m[8] + m[11] * r.m[12];
            n.m[9] = m[8] * r.m[1] + m[9] * r.m[5] + m[10] * r.m[9] + m[11] * r.m[13];
            n.m[10] = m[8] * r.m[2] + m[9] * r.m[6] + m[10] * r.m[10] + m[11] * r.m[14];
            n.m[11] = m[8] * r.m[3] + m[9] * r.m[7] + m[10] * r.m[11] + m[11] * r.m[15];

            n.m[12] = m[12] * r.m[0] + m[13] * r.m[4] + m[14] * r.m[8] + m[15] * r.m[12];
            n.m[13] = m[12] * r.m[1] + m[13] * r.m[5] + m[14] * r.m[9] + m[15] * r.m[13];
            n.m[14] = m[12] * r.m[2] + m[13] * r.m[6] + m[14] * r.m[10] + m[15] * r.m[14];
            n.m[15] = m[12] * r.m[3] + m[13] * r.m[7] + m[14] * r.m[11] + m[15] * r.m[15];

            // Takes over the new array; r is left untouched.
            m = n.m;
        }

        //*******************************************************************
        // Purpose:     Reset to the identify matrix
        //*******************************************************************
        public void Reset()
        {
            m = new double[] {
                1,0,0,0,
                0,1,0,0,
                0,0,1,0,
                0,0,0,1 };
        }

        //*******************************************************************
        // Purpose:     Translate along x, y, z
        //*******************************************************************
        public void Translate(double tx, double ty, double tz)
        {
            // Same as right-multiplying by a translation matrix with tx, ty and tz in its last
            // row: each row adds its own last-column value times the offsets to its first three
            // entries. For the identity only row 3 has w = 1, so m[12..14] become tx, ty and tz.
            double w = m[3];
            m[0] += w * tx;
            m[1] += w * ty;
            m[2] += w * tz;

            w = m[7];
            m[4] += w * tx;
            m[5] += w * ty;
            m[6] += w * tz;

            w = m[11];
            m[8] += w * tx;
            m[9] += w * ty;
            m[10] += w * tz;

            w = m[15];
            m[12] += w * tx;
            m[13] += w * ty;
            m[14] += w * tz;
        }

        //*******************************************************************
        // Purpose:     Scale along x, y, z
        //*******************************************************************
        public void Scale(double sx, double sy, double sz)
        {
            // Right-multiplies by diag(sx, sy, sz, 1). Columns 0, 1 and 2 are scaled and column 3
            // is left alone, so a scale applied after a translation also scales the translation
            // row.
            m[0] *= sx;
            m[1] *= sy;
            m[2] *= sz;

            m[4] *= sx;
            m[5] *= sy;
            m[6] *= sz;

            m[8] *= sx;
            m[9] *= sy;
            m[10] *= sz;

            m[12] *= sx;
            m[13] *= sy;
            m[14] *= sz;
        }

        //*******************************************************************
        // Purpose:     Scale along x, y, z
        //*******************************************************************
        public void Scale(double s)
        {
            // Uniform version of the three-factor Scale, equal to Scale(s, s, s).
            m[0] *= s;
            m[1] *= s;
            m[2] *= s;

            m[4] *= s;
            m[5] *= s;
            m[6] *= s;

            m[8] *= s;
            m[9] *= s;
            m[10] *= s;

            m[12] *= s;
            m[13] *= s;
            m[14] *= s;
        }

        //*******************************************************************
        // Purpose: Rotate about the Z axis by 'radZ' radians.
        //*******************************************************************
        public void RotateZ(double radZ)
        {
            // A zero angle skips the work, since cos 0 = 1 and sin 0 = 0 would leave the matrix as
            // it is.
            if (radZ != 0)
            {
                double cosZ = Math.Cos(radZ);
                double sinZ = Math.Sin(radZ);

                // Each row's first two entries are rotated as a pair, which right-multiplies by a
                // Z rotation. Starting from the identity, row 0 becomes (cos, sin), so a point
                // (1,0,0) moves toward +y for positive angles.
                double a = m[0];
                double b = m[1];
                m[0] = a * cosZ + b * -sinZ;
                m[1] = a * sinZ + b * cosZ;

                a = m[4];
                b = m[5];
                m[4] = a * cosZ + b * -sinZ;
                m[5] = a * sinZ + b * cosZ;

                a = m[8];
                b = m[9];
                m[8] = a * cosZ + b * -sinZ;
                m[9] = a * sinZ + b * cosZ;

                a = m[12];
                b = m[13];
                m[12] = a * cosZ + b * -sinZ;
                m[13] = a * sinZ + b * cosZ;
            }
        }

        //*******************************************************************
        // Purpose: Rotate point -> translate to point.x=0,y=0 -> rotate about
        //          point.z -> rotate about new direction -> translate back
        //*******************************************************************
        public void Roll(
            double rollAngleRad,
            double rollDirectionRad,
            double rollAmountRad)
        {
            // The spin about Z is applied first and the tilt second, because Multiply puts R after
            // everything already in the matrix.
            RotateZ(rollAngleRad);

            // With a zero amount, only the Z rotation (if any) applies.
            if (rollAmountRad != 0)
            {
                double directionSinRad = Math.Sin(-rollDirectionRad);
                double directionCosRad = Math.Cos(-rollDirectionRad);
                double amountSinRad = Math.Sin(-rollAmountRad);
                double amountCosRad = Math.Cos(-rollAmountRad);
                double amountCosRadAdj = 1 - amountCosRad;

                // Compute the roll rotation matrix.
                double sd = directionSinRad * directionCosRad;
                double sds = directionSinRad * directionSinRad;
                double cs = directionCosRad * directionCosRad;

                // R starts as the identity, so its fourth row and column, and any entry not set
                // below, keep their identity values.
                Matrix3D R = new Matrix3D();
                // The 3x3 block has the axis-angle form with unit axis (directionSinRad,
                // directionCosRad, 0) in the xy-plane. For example, rollDirectionRad = 0 gives
                // rows (c,0,-s), (0,1,0), (s,0,c) with c = cos(-rollAmountRad) and s =
                // sin(-rollAmountRad), which is a rotation about y.
                R.m[0] = sds + (1 - sds) * amountCosRad;
                R.m[1] = sd * amountCosRadAdj;
                R.m[2] = -directionCosRad * amountSinRad;
                R.m[4] = sd * amountCosRadAdj;

                R.m[5] = cs + (1 - cs) * amountCosRad;
                R.m[6] = directionSinRad * amountSinRad;
                R.m[8] = directionCosRad * amountSinRad;
                R.m[9] = -directionSinRad * amountSinRad;
                R.m[10] = amountCosRad;

                // Do the roll rotation.
                Multiply(R);
            }
        }

        //*******************************************************************
        // Purpose: Create and return a clone of the current matrix
        //*******************************************************************
        public Matrix3D Clone()
        {
            // Copies the values into a fresh array, so later changes to the clone never reach this
            // matrix.
            Matrix3D n = new Matrix3D();
            for (int i = 0; i < 16; i++)
                n.m[i] = m[i];
            return n;
        }

        //*******************************************************************
        // Purpose: LU-decompose the matrix with row pivoting
        //*******************************************************************
        public Matrix3D Decompose(out int[] perm, out int toggle)
        {
            int rowCount = 4;

            // Works on a clone so this matrix keeps its values. The returned matrix packs L below
            // the diagonal, with L's unit diagonal implied, and U on and above the diagonal.
            Matrix3D lum = Clone();
            // perm[k] records which original row ends up at position k. toggle flips sign with
            // each swap, giving the sign of the permutation.
            perm = new int[rowCount];

            for (int i = 0; i < rowCount; i++) // i used as count; not used as loopvar
                perm[i] = i;

            toggle = 1;

            // Only columns 0 to 2 need elimination, because the last column has nothing beneath
            // its diagonal.
            for (int j = 0; j < rowCount - 1; j++)
            {
                double colMax = Math.Abs(lum.m[j * 4 + j]);
                int pRow = j;

                for (int i = j + 1; i < rowCount; i++)
                {
                    // Picks the largest magnitude in column j from row j down; the strict > keeps
                    // the upper row on ties.
                    if (Math.Abs(lum.m[i * 4 + j]) > colMax)
                    {
                        colMax = Math.Abs(lum.m[i * 4 + j]);
                        pRow = i;
                    }
                }

                // Swap rows.
                if (pRow != j)
                {
                    for (int k = 0; k < rowCount; k++)
                    {
                        double rowPtr = lum.m[pRow * 4 + k];
                        lum.m[pRow * 4 + k] = lum.m[j * 4 + k];
                        lum.m[j * 4 + k] = rowPtr;
                    }

                    int tmp = perm[pRow]; // Swap perm elements.
                    perm[pRow] = perm[j];
                    perm[j] = tmp;

                    toggle = -toggle; // Adjust for row switch
                }

                // A pivot this close to zero makes the matrix count as singular, and the caller
                // gets null instead of a factorization.
                if (Math.Abs(lum.m[j * 4 + j]) < 1e-20)
                    return null;

                for (int i = j + 1; i < rowCount; i++)
                {
                    // The multiplier is stored where the eliminated entry was, building L. For
                    // example, a row with 2 in column j under a pivot of 4 gets 0.5, and 0.5 times
                    // the pivot row is then subtracted from the rest of that row.
                    lum.m[i * 4 + j] /= lum.m[j * 4 + j];
                    for (int k = j + 1; k < rowCount; k++)
                        {
                        lum.m[i * 4 + k] -= lum.m[i * 4 + j] * lum.m[j * 4 + k];
                    }
                }
            }

            return lum;
        }

        //*******************************************************************
        // Purpose: Helper method for computing inverse
        //*******************************************************************
        private double[] HelperSolve(double[] b)
        {
            // Must run on the output of Decompose, since it reads L below the diagonal and U on
            // and above it from m.
            int n = 4;

            // 1. Solve P * x = b where P is a permutation of the identity matrix.
            // Since each row is zero in all but one place, easy to reduce:
            // copy b to x;

            double[] x = new double[n];
            b.CopyTo(x, 0);
            // Forward substitution with L: its diagonal is 1, so no division is needed and x[0]
            // stays b[0].
            for (int j = 1; j < n; j++)
            {
                double sum = x[j];
                for (int i = 0; i < j; i++)
                    sum -= m[j * n + i] * x[i];
                x[j] = sum;
            }

            // Back substitution with U starts at the bottom row, which has only one unknown.
            x[n - 1] /= m[(n - 1) * n + (n - 1)]; // last denominator

            // Each earlier row subtracts the already solved unknowns to its right, then divides by
            // its own diagonal entry.
            for (int i = n - 2; i >= 0; --i)
            {
                double sum = x[i];
                for (int j = i + 1; j < n; ++j)
                    sum -= m[i * n + j] * x[j];
                x[i] = sum / m[i * n + i];
            }

            return x;
        }

        //*******************************************************************
        // Purpose: Invert the matrix and return it
        //*******************************************************************
        public Matrix3D Invert()
        {
            int rowCount = 4;

            // The clone only supplies a matrix to fill; the loop below overwrites every entry.
            Matrix3D result = Clone();

            int[] perm;
            int toggle;
            Matrix3D lum = Decompose(out perm, out toggle);
            // A null factorization ends here with a plain Exception, so callers must catch it when
            // the input may be singular.
            if (lum == null)
                throw new Exception("Unable to compute inverse");

            double[] b = new double[rowCount];
            // Each pass solves for column i of the inverse.
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    // b is column i of the identity with its rows reordered by perm; for example,
                    // perm = {2,0,1,3} and i = 0 give b = (0,1,0,0).
                    if (i == perm[j])
                        b[j] = 1.0;
                    else
                        b[j] = 0.0;
                }

                double[] x = lum.HelperSolve(b);
                for (int j = 0; j < rowCount; j++)
                    result.m[j * rowCount + i] = x[j];
            }
            return result;
        }

        //*******************************************************************
        // Purpose: Transform the given vector by this matrix
        //*******************************************************************
        public void TransformPoints(Point3d[] points, int iStart, int iLen)
        {
            double tx, ty, tz;
            Point3d p;

            // Handles indices iStart through iStart + iLen - 1. An iLen of zero or less changes
            // nothing, and indices outside the array throw.
            for (int i = iStart; i < iStart + iLen; i++)
            {
                // Point3d is a struct, so p is a copy, and the original coordinates stay available
                // while points[i] is overwritten field by field.
                p = points[i];

                tx = p.X;
                ty = p.Y;
                tz = p.Z;

                // Row-vector product with w = 1: m[12..14] add the translation, and m[3], m[7],
                // m[11] and m[15] are ignored, so no perspective divide happens.
                points[i].X = tx * m[0] + ty * m[4] + tz * m[8] + 1.0 * m[12];
                points[i].Y = tx * m[1] + ty * m[5] + tz * m[9] + 1.0 * m[13];
                points[i].Z = tx * m[2] + ty * m[6] + tz * m[10] + 1.0 * m[14];
            }
        }

        //*******************************************************************
        // Purpose:     Dump the contents of the matrix to the debug stream
        //*******************************************************************
        public void Dump(string str)
        {
            // Passes the label, then four strings (one per row, each entry formatted with three
            // decimals) to Ui.Debug.
            Ui.Debug(str);

            for (int i = 0; i < 4; i++)
                Ui.Debug(m[i * 4 + 0].ToString("0.000") + "  " +
                        m[i * 4 + 1].ToString("0.000") + "  " +
                        m[i * 4 + 2].ToString("0.000") + "  " +
                        m[i * 4 + 3].ToString("0.000"));
        }

        #endregion Methods
    }; // class Matrix3d
} // namespace ControlExtensions
