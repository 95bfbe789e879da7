using System;
using System.Linq;

namespace IxriVia.Mathematics.LinearAlgebra
{
    /// <summary>
    /// Dense row-major matrix of doubles whose dimensions are kept in separate fields.
    /// </summary>
    public class MatrixDouble
    {
        protected double[,] _elements;
        ///<summary>Elements getter</summary>
        public double[,] Elements
        {
            get { return _elements; }
        }
        private int _nRows;
        ///<summary>Number of rows</summary>
        public int NRows
        {
            get { return _nRows; }
        }
        private int _nCols;
        ///<summary>Number of columns</summary>
        public int NCols
        {
            get { return _nCols; }
        }
        ///<summary>Gets of sets a single element with given coordinates</summary>
        public double this[int r, int c]
        {
            get { return _elements[r, c]; }
            set { _elements[r, c] = value; }
        }
        ///<summary>Get's the size of elements array in terms of the number of underlying array items</summary>
        public int Size
        {
            get { return _nCols * _nRows; }
        }

        #region Constructors

        public MatrixDouble()
        {
        }

        public MatrixDouble(int nRows, int nCols)
            : this()
        {
            New(nRows, nCols);
        }

        #endregion

        ///<summary>Allocates new elements array with the given dimentions</summary>
        public void New(int nRows, int nCols)
        {
            // It reallocates only when the shape changes. With the same shape the old contents
            // stay, so callers must not expect zeroed elements.
            if (nRows != NRows || nCols != NCols)
            {
                _elements = new double[nRows, nCols];
                _nRows = nRows;
                _nCols = nCols;
            }
        }

        ///<summary>Assigns from other matrix</summary>
        public virtual void Assign(MatrixDouble source)
        {
            New(source.NRows, source.NCols);
            // Array.Copy treats a 2D array as flat, so Size copies every element.
            Array.Copy(source._elements, _elements, Size);
        }

        ///<summary>Assigns from a float matrix, converting each element</summary>
        public void Assign(MatrixFloat source)
        {
            New(source.NRows, source.NCols);
            for (int r = 0; r < NRows; r++)
                for (int c = 0; c < NCols; c++)
                    _elements[r, c] = source[r, c];
        }

        ///<summary>Uses shallow copy of other matrix' elements array as own. Source matrix should not be used after this call</summary>
        public virtual void TakeOver(MatrixDouble source)
        {
            _elements = source._elements;
            _nRows = source.NRows;
            _nCols = source.NCols;
            // The source is left empty with 0x0 dimensions, so that it no longer shares the array.
            source._elements = null;
            source._nRows = 0;
            source._nCols = 0;
        }

        //------------------------------------------------------------

        /// <summary>
        /// Elementwise sum of two matrices.
        /// </summary>
        public static MatrixDouble operator +(MatrixDouble mat1, MatrixDouble mat2)
        {
            // The result takes mat1's shape, and mat2 must be at least that large or the indexer
            // throws.
            MatrixDouble sum = new MatrixDouble(mat1._nRows, mat1._nCols);
            for (int r = 0; r < mat1.NRows; r++)
            {
                for (int c = 0; c < mat1.NCols; c++)
                {
                    sum[r, c] = mat1[r, c] + mat2[r, c];
                }
            }
            return sum;
        }
    }
}
