/*
 * Keeps a two-dimensional float array together with its row and column counts, and fills it from a
 * size, another array, another matrix or whitespace-separated text. New is the one place that
 * resizes storage, and every Assign overload calls it before copying, so storage is reused when
 * the size already matches. A matrix can also be transposed in place, added to another, mapped
 * element by element in parallel, moved into another instance without copying, and written to a
 * binary file.
 */
using System;
using System.Threading.Tasks;

namespace IxriVia.Mathematics.LinearAlgebra
{
  public class MatrixFloat
  {
    // ======================================================================================
    // Protected
    protected float[,] _elements;
    // ======================================================================================
    // Private
    private int _nRows;
    private int _nCols;
    // ======================================================================================
    // Properties
    public float[,] Elements => _elements;
    public int NRows => _nRows;
    public int NCols => _nCols;
    public float this[int r, int c] { get { return _elements[r, c]; } set { _elements[r, c] = value; } }
    /// <summary>
    /// Element count. It is zero for a default-constructed matrix, whose _elements stays null until
    /// New is called with a nonzero size.
    /// </summary>
    public int Size => _nCols * _nRows;
    // ======================================================================================
    // Construction destruction
    public MatrixFloat() { }
    public MatrixFloat(int nRows, int nCols)
      : this()
    {
      New(nRows, nCols);
    }
    public MatrixFloat(float[,] source)
      : this()
    {
      Assign(source);
    }
    public MatrixFloat(string source)
      : this()
    {
      Assign(source);
    }
    // ======================================================================================
    // Implementation
    // ======================================================================================
    public void New(int nRows, int nCols)
    {
      // Storage is reallocated only when the size changes; with an unchanged size the old elements
      // are kept and not cleared.
      if (nRows != NRows || nCols != NCols)
      {
        _elements = new float[nRows, nCols];
        _nRows = nRows;
        _nCols = nCols;
      }
    }
    // --------------------------------------------------------------------------------------
    /// <summary>
    /// Copies the elements of the source array to the elements of this matrix
    /// and the dimension of this matrix is set to the dimension of the source array
    /// </summary>
    /// <param name="source"></param>
    public void Assign(float[,] source)
    {
      New(source.GetLength(0), source.GetLength(1));
      // Array.Copy walks both rank-2 arrays in row-major order; because New has just matched the
      // shape, Size elements cover the whole array.
      Array.Copy(source, _elements, Size);
    }
    // --------------------------------------------------------------------------------------
    public virtual void Assign(MatrixFloat source)
    {
      New(source.NRows, source.NCols);
      Array.Copy(source._elements, _elements, Size);
    }
    // --------------------------------------------------------------------------------------
    public virtual void Assign(string source)
    {
      // Turning '\n' into '\r' makes a CR LF line end a double '\r', which the next loop collapses
      // like a blank line.
      source = source.Replace('\n', '\r');
      // remove double column and row seperators
      for (int i = source.Length - 1; i > 0; i--)
      {
        // Scanning backwards keeps the indices still to be checked valid after Remove; runs of
        // spaces or line breaks shrink to one, so "1  2\r\r3 4" becomes "1 2\r3 4".
        if ((source[i] == '\r' || source[i] == ' ')
          && (source[i - 1] == source[i]))
        {
          source = source.Remove(i, 1);
        }
      }
      source = source.TrimStart('\r');
      // count the number of columns
      int nCols = 0;
      {
        bool cBegun = false;
        // Columns are counted as tokens on the first line only, and each later line is parsed into
        // that many columns.
        for (int i = 0; i < source.Length && source[i] != '\r'; i++)
        {
          if (cBegun)
          {
            if (source[i] == ' ')
              cBegun = false;
          }
          else if (source[i] != ' ')
          {
            cBegun = true;
            nCols++;
          }
        }
      }
      // count the number of rows
      int nRows = 1;
      // Each line break followed by text starts another row, and a trailing line break adds none;
      // "1 2\r3 4" gives 2 rows.
      for (int i = 0; i < source.Length - 1; i++)
      {
        if (source[i] == '\r' && source[i + 1] != '\r')
          nRows++;
      }
      New(nRows, nCols);
      // begin to parse the strings
      int r = 0;
      int c = 0;
      bool numberIsOpen = false;
      string number = "";
      // The appended '\r' closes the last number so that the loop below stores it.
      source += '\r';
      for (int i = 0; i < source.Length; i++)
      {
        if (numberIsOpen)
        {
          if (source[i] == ' ' || source[i] == '\r')
          {
            numberIsOpen = false;
            // float.Parse uses the current culture, so the decimal separator in the text must
            // follow it.
            _elements[r, c] = float.Parse(number);
            c++;
            if (source[i] == '\r')
            {
              r++;
              c = 0;
            }
          }
          else
            number += source[i];
        }
        else
        {
          if (source[i] == '\r')
          {
            r++;
            c = 0;
          }
          else if (source[i] != ' ')
          {
            numberIsOpen = true;
            number = new string(source[i], 1);
          }
        }
      }
    }
    // --------------------------------------------------------------------------------------
    /// <summary>
    /// Takes over an array from another array and erases the other array implicitly
    /// </summary>
    /// <param name="source"></param>
    public virtual void TakeOver(MatrixFloat source)
    {
      // Without this guard, a matrix taking over itself would end up with null elements.
      if (source == this)
        return;
      // Only the array reference moves; the source is left as an empty 0 by 0 matrix.
      _elements = source._elements;
      _nRows = source.NRows;
      _nCols = source.NCols;
      source._elements = null;
      source._nRows = 0;
      source._nCols = 0;
    }
    // --------------------------------------------------------------------------------------
    public static MatrixFloat operator +(MatrixFloat mat1, MatrixFloat mat2)
    {
      // The result has mat1's size, and mat2 is read with mat1's indices.
      MatrixFloat mat = new MatrixFloat(mat1._nRows, mat1._nCols);
      for (int i = 0; i < mat1.NRows; i++)
      {
        for (int j = 0; j < mat1.NCols; j++)
        {
          mat[i, j] = mat1[i, j] + mat2[i, j];
        }
      }
      return mat;
    }
    // --------------------------------------------------------------------------------------
    public void Transpose()
    {
      // A 2 by 3 matrix becomes 3 by 2; a new array is needed because the shape changes.
      float[,] tmp = new float[NCols, NRows];
      for (int row = 0; row < NRows; row++)
      {
        for (int col = 0; col < NCols; col++)
        {
          tmp[col, row] = _elements[row, col];
        }
      }
      _elements = tmp;
      _nRows = _elements.GetLength(0);
      _nCols = _elements.GetLength(1);
    }
    // --------------------------------------------------------------------------------------
    /// <summary>
    /// Writes the raw data: the row and column counts, then the elements row by row, all
    /// little-endian.
    /// </summary>
    public void SaveToFile(string fileName)
    {
      using (var writer = new System.IO.BinaryWriter(System.IO.File.Create(fileName)))
      {
        writer.Write(NRows);
        writer.Write(NCols);
        // foreach over a rank-2 array visits the elements row by row, matching the row and column
        // counts written before them.
        foreach (float element in _elements)
          writer.Write(element);
      }
    }
    // --------------------------------------------------------------------------------------
    public void Calc(Func<float, float> operation)
    {
      // Rows run in parallel and each element is replaced in place, so operation may be called
      // concurrently from several threads.
      Parallel.For(0, NRows, (row) =>
      {
        for (int col = 0; col < NCols; col++)
        {
          _elements[row, col] = operation(_elements[row, col]);
        }
      });
    }
  }
}
