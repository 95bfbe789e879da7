/*
 * Double-precision counterpart of BitmapPlane's geometry: the base matrix holds height rows and
 * width columns, the [x, y] indexer reads element [y, x], and the BitmapPlane constructor fills it
 * through Assign.
 */
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing
{
    public class BitmapPlaneDouble : MatrixDouble
    {
        public BitmapPlaneDouble()
        {

        }

        public BitmapPlaneDouble(int width, int height)
            : base(height, width)
        {
        }

        public BitmapPlaneDouble(BitmapPlane source)
        {
            Assign(source);
        }

        public int Width
        {
            get
            {
                return NCols;
            }
        }

        public int Height
        {
            get
            {
                return NRows;
            }
        }

        public void New(int width, int height)
        {
            base.New(height, width);
        }

        public double this[int x, int y]
        {
            get { return _elements[y, x]; }
            set { _elements[y, x] = value; }
        }

    }
}
