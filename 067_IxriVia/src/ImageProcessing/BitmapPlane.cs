/*
 * Stores one image channel as a float matrix whose rows are image lines, so every (x, y) access
 * becomes element [y, x] of the base matrix. On top of that it offers clamped and bilinear reads,
 * clipped pasting between planes, filling from locked 8- or 16-bit pixel memory with an optional
 * lookup table, and saving either in the matrix format or as a grey image through PlanarBitmap.
 * Name follows the data through Assign and TakeOver. ROI holds four edges; its two-argument
 * constructor makes all four edges meet at one point.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing
{
    public struct ROI
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public ROI(int left, int right, int top, int bottom)
        {
            this.Left= left;
            this.Right= right;
            this.Top= top;
            this.Bottom= bottom;
        }

        public ROI(int x, int y)
        {
            this.Left =x;
            this.Right = x;
            this.Top = y;
            this.Bottom = y;
        }

        /// <summary>
        /// Shifts all four edges by the same amount, so the region keeps its size.
        /// </summary>
        internal void Offset(int x, int y)
        {
            Left += x;
            Right += x;
            Top += y;
            Bottom += y;
        }

        public override string ToString()
        {
            return string.Format("x:[{0} ; {1}] y:[{2} ; {3}]", Left, Right, Top, Bottom);
        }
    }

    public partial class BitmapPlane : MatrixFloat
    {
        public string Name;

        public BitmapPlane()
        {

        }

        /// <summary>
        /// The base takes rows then columns, so height is passed first.
        /// </summary>
        public BitmapPlane(int width, int height)
            : base(height, width)
        {
        }

        public BitmapPlane(BitmapPlane source)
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

        public override string ToString()
        {
            return Name + " " + Width + " x " + Height;
        }

        public void New(int width, int height)
        {
            base.New(height, width);
        }

        /// <summary>
        /// x picks the column and y the row; unlike GetPixelSafe there is no clamping here.
        /// </summary>
        public float this[int x, int y]
        {
            get { return _elements[y, x]; }
            set { _elements[y, x] = value; }
        }

        /// <summary>
        /// Out-of-range coordinates are clamped to the nearest edge pixel, so on a 4x3 plane (-2,
        /// 7) reads pixel (0, 2).
        /// </summary>
        public float GetPixelSafe(int x, int y)
        {
            if (x < 0)
                x = 0;
            if (x >= Width)
                x = Width - 1;
            if (y < 0)
                y = 0;
            if (y >= Height)
                y = Height - 1;
            return _elements[y, x];
        }
        /// <summary>
        /// Bilinear blend of the four pixels around (x, y). Negative coordinates clamp to 0; at or
        /// past the last column or row the cell moves back one and its fraction is set to 1, so the
        /// edge pixel is returned. On a 5-wide plane x = 3.25 gives ix = 3 with weight 0.25 on
        /// column 4, and x = 9 gives ix = 3 with weight 1, i.e. column 4 only. The plane needs at
        /// least 2 pixels in each direction.
        /// </summary>
        public float GetPixelInterpolate(float x, float y)
        {
            if (x < 0)
                x = 0;
            if (y < 0)
                y = 0;
            int ix = (int)x;
            int iy = (int)y;
            if (ix >= Width - 1)
            {
                ix = Width -2;
                x = 1;
            }
            else
                x -= ix;
            if (iy >= Height - 1)
            {
                iy = Height - 2;
                y = 1;
            }
            else
                y -= iy;

            return _elements[iy, ix] * (1 - x) * (1-y) +
                _elements[iy, ix + 1] * x * (1-y) +
                _elements[iy+1, ix] * (1 - x) * y +
                _elements[iy+1, ix + 1] * x * y;
        }

        /// <summary>
        /// Copies the matrix through the base and takes Name from another BitmapPlane; a plain
        /// matrix source leaves Name empty.
        /// </summary>
        public override void Assign(MatrixFloat source)
        {
            base.Assign(source);
            //copy name as well
            if (source is BitmapPlane)
                Name = ((BitmapPlane)source).Name;
            else
                Name = "";
        }

        /// <summary>
        /// Same name rule as Assign, applied after the base takes over the source's data.
        /// </summary>
        public override void TakeOver(MatrixFloat source)
        {
            base.TakeOver(source);
            if (source is BitmapPlane)
                Name = ((BitmapPlane)source).Name;
            else
                Name = "";
        }

        /// <summary>
        /// Every plane of the result gets a full copy of this plane, name included, so nPlanes = 3
        /// yields three identical channels.
        /// </summary>
        public PlanarBitmap ToPlanarBitmap(int nPlanes, float gamma)
        {
            PlanarBitmap result = new PlanarBitmap(nPlanes, gamma);
            for (int i = 0; i < nPlanes; i++)
            {
                result.Planes[i].Assign(this);
            }

            return result;
        }

        public PlanarBitmap ToPlanarBitmap(int nPlanes)
        {
            return ToPlanarBitmap(nPlanes, 2.2f);
        }

        /// <summary>
        /// Copies source into this plane with its top-left at (destX, destY), clipped to both
        /// planes. A negative destination skips leading source columns or rows: destX = -3, a
        /// 10-wide source and an 8-wide target give srcMinX = 3, destX = 0 and 7 copied columns. An
        /// empty overlap copies nothing.
        /// </summary>
        public void Paste(BitmapPlane source, int destX, int destY)
        {
            //x clipping
            int srcMinX = Math.Max(-destX, 0);
            int srcMinY = Math.Max(-destY, 0);
            destX = Math.Max(destX, 0);
            destY = Math.Max(destY, 0);
            //check if left over right left
            int maxSrcX = Math.Min(source.Width - srcMinX, this.Width - destX);
            if (maxSrcX <= 0)
                return;

            //check if top is under bottom
            int maxSrcY = Math.Min(source.Height - srcMinY, this.Height - destY);
            if (maxSrcY <= 0)
                return;

            for (int y = 0; y < maxSrcY; y++)
            {
                // Array.Copy treats the two-dimensional element arrays as one row-major run, so
                // offsets are row * width + column and each call copies one clipped row.
                Array.Copy(source.Elements, ((y + srcMinY) * source.Width) + srcMinX, this.Elements, (((y + destY) * this.Width) + destX), maxSrcX);
            }
        }

        /// <summary>
        /// Walks the memory from srcOffset, stepping srcBytesPerPixel bytes per pixel and
        /// srcBytesPerLine bytes per line, and maps 0..255 to 0..1. The plane must already have its
        /// final size, since Width and Height drive the loops.
        /// </summary>
        public unsafe void SetPixels(byte* source, int srcOffset, int srcBytesPerPixel, int srcBytesPerLine)
        {
            for (int y = 0; y < Height; y++)
            {
                int soffs = srcOffset + y * srcBytesPerLine;
                for (int x = 0; x < Width; x++)
                {
                    this[x, y] = (float)source[soffs] / (float)0xff;
                    soffs += srcBytesPerPixel;
                }
            }
        }

        /// <summary>
        /// Same walk as the plain byte version, but each byte indexes gammaLUT, which therefore
        /// needs 256 entries.
        /// </summary>
        public unsafe void SetPixels(byte* source, int srcOffset, int srcBytesPerPixel, int srcBytesPerLine, float[] gammaLUT)
        {
            for (int y = 0; y < Height; y++)
            {
                int soffs = srcOffset + y * srcBytesPerLine;
                for (int x =0; x < Width; x++)
                {
                    this[x, y] = gammaLUT[source[soffs]];
                    soffs+= srcBytesPerPixel;
                }
            }
        }

        /// <summary>
        /// srcBytesPerLine arrives as a byte stride and is halved into ushort units; srcOffset and
        /// srcBytesPerPixel are counted in ushorts, e.g. 3 for a 48-bit RGB pixel. Each raw value
        /// is multiplied by scale.
        /// </summary>
        public unsafe void SetPixels(ushort* source, int srcOffset, int srcBytesPerPixel, int srcBytesPerLine, float scale)
        {
            srcBytesPerLine /= 2;
            for (int y = 0; y < Height; y++)
            {
                int soffs = srcOffset + y * srcBytesPerLine;
                for (int x = 0; x < Width; x++)
                {
                    this[x, y] = (float)source[soffs] * scale;
                    soffs += srcBytesPerPixel;
                }
            }
        }

        /// <summary>
        /// Each raw 16-bit value indexes gammaLUT directly, so the table must cover every value the
        /// source holds; PlanarBitmap passes one with 8193 entries.
        /// </summary>
        public unsafe void SetPixels(ushort* source, int srcOffset, int srcBytesPerPixel, int srcBytesPerLine, float[] gammaLUT)
        {
            srcBytesPerLine /= 2;
            for (int y = 0; y < Height; y++)
            {
                int soffs = srcOffset + y * srcBytesPerLine;
                for (int x = 0; x < Width; x++)
                {
                    this[x, y] = gammaLUT[source[soffs]];
                    soffs += srcBytesPerPixel;
                }
            }
        }

        /// <summary>
        /// A .MAP extension, in any letter case, uses the base matrix save; other names go through
        /// a one-plane PlanarBitmap with gamma 1, which paints the plane into all three colour
        /// channels.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            if (Path.GetExtension(fileName).ToUpper() == ".MAP")
                base.SaveToFile(fileName);
            else
                this.ToPlanarBitmap(1, 1f).SaveToFile(fileName);
        }
    }
}
