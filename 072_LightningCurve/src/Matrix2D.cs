namespace LightningCurve
{
	/// <summary>
	/// A 3x3 homogeneous transformation matrix for 2D points.
	/// </summary>
	internal class Matrix2D
	{
		private const int Size = 3;

		/// <summary>
		/// Indexed [row, column]; Transform treats a point as the column (x, y, 1), and the third
		/// column holds the translation.
		/// </summary>
		private double[,] mat;

		/// <summary>
		/// Constructs a new Matrix2D with all values zero.
		/// </summary>
		public Matrix2D()
		{
			mat = new double[Size, Size];
		}

		/// <summary>
		/// Multiplies this matrix by another matrix.
		/// </summary>
		/// <param name="other">The matrix on the right hand side of the multiplication.</param>
		/// <returns>The product of the two matrices.</returns>
		public Matrix2D Times(Matrix2D other)
		{
			Matrix2D result = new Matrix2D();
			for (int row = 0; row < Size; row++)
			{
				for (int col = 0; col < Size; col++)
				{
					double sum = 0;
					for (int n = 0; n < Size; n++)
						sum += mat[row, n] * other.mat[n, col];
					result.mat[row, col] = sum;
				}
			}
			return result;
		}

		/// <summary>
		/// Applies this transformation to the given point.
		/// </summary>
		/// <param name="p">The point to be transformed.</param>
		public void Transform(ref Point p)
		{
			double x = mat[0, 0] * p.X + mat[0, 1] * p.Y + mat[0, 2];
			double y = mat[1, 0] * p.X + mat[1, 1] * p.Y + mat[1, 2];
			double w = mat[2, 0] * p.X + mat[2, 1] * p.Y + mat[2, 2];
			// The divide is skipped when w is 0, so a degenerate projective matrix leaves x and y
			// undivided instead of giving infinities.
			if (w != 1 && w != 0)
			{
				x /= w;
				y /= w;
			}
			p.X = x;
			p.Y = y;
		}

		/// <summary>
		/// Creates a matrix with all values zero.
		/// </summary>
		public static Matrix2D ZeroMatrix()
		{
			Matrix2D m = new Matrix2D();
			m.SetToZero();
			return m;
		}

		/// <summary>
		/// Creates an identity matrix.
		/// </summary>
		public static Matrix2D IdentityMatrix()
		{
			Matrix2D m = new Matrix2D();
			m.SetToIdentity();
			return m;
		}

		/// <summary>
		/// Determines whether this matrix is the identity matrix.
		/// </summary>
		public bool IsIdentity()
		{
			for (int row = 0; row < Size; row++)
			{
				for (int col = 0; col < Size; col++)
				{
					// Exact comparison, so a product that is only close to identity after rounding
					// reports false.
					if (mat[row, col] != (row == col ? 1 : 0))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Creates a rotation matrix.
		/// </summary>
		/// <param name="angle">The rotation angle in radians.</param>
		public static Matrix2D RotationMatrix(double angle)
		{
			Matrix2D m = new Matrix2D();
			m.SetToRotation(angle);
			return m;
		}

		/// <summary>
		/// Creates a translation matrix.
		/// </summary>
		/// <param name="dx">The translation along x.</param>
		/// <param name="dy">The translation along y.</param>
		public static Matrix2D TranslationMatrix(double dx, double dy)
		{
			Matrix2D m = new Matrix2D();
			m.SetToTranslate(dx, dy);
			return m;
		}

		/// <summary>
		/// Creates a uniform scaling matrix.
		/// </summary>
		/// <param name="scale">The scale factor.</param>
		public static Matrix2D ScaleMatrix(double scale)
		{
			Matrix2D m = new Matrix2D();
			m.SetToScale(scale);
			return m;
		}

		/// <summary>
		/// Sets all values of this matrix to zero.
		/// </summary>
		public void SetToZero()
		{
			for (int row = 0; row < Size; row++)
				for (int col = 0; col < Size; col++)
					mat[row, col] = 0;
		}

		/// <summary>
		/// Sets this matrix to the identity matrix.
		/// </summary>
		public void SetToIdentity()
		{
			for (int row = 0; row < Size; row++)
				for (int col = 0; col < Size; col++)
					mat[row, col] = (row == col) ? 1 : 0;
		}

		/// <summary>
		/// Sets this matrix to a rotation by the given angle.
		/// </summary>
		/// <param name="angle">The rotation angle in radians.</param>
		public void SetToRotation(double angle)
		{
			double sin = System.Math.Sin(angle);
			double cos = System.Math.Cos(angle);
			// Only the translation and bottom row are reset; the four rotation cells are then
			// fully overwritten, which together covers every cell.
			InitHomogeneousValues();
			mat[0, 0] = mat[1, 1] = cos;
			// With sin in the top right, a positive angle turns a point clockwise in standard
			// x-right, y-up axes, which is the reverse of the usual sign.
			mat[0, 1] = sin;
			mat[1, 0] = -sin;
		}

		/// <summary>
		/// Sets this matrix to a translation.
		/// </summary>
		/// <param name="dx">The translation along x.</param>
		/// <param name="dy">The translation along y.</param>
		public void SetToTranslate(double dx, double dy)
		{
			SetToIdentity();
			mat[0, 2] = dx;
			mat[1, 2] = dy;
		}

		/// <summary>
		/// Sets this matrix to a uniform scaling.
		/// </summary>
		/// <param name="scale">The scale factor.</param>
		public void SetToScale(double scale)
		{
			SetToIdentity();
			mat[0, 0] = mat[1, 1] = scale;
		}

		/// <summary>
		/// Sets the translation and homogeneous row values to those of the identity matrix.
		/// </summary>
		private void InitHomogeneousValues()
		{
			mat[0, 2] = mat[1, 2] = mat[2, 0] = mat[2, 1] = 0;
			mat[2, 2] = 1;
		}
	}
}
