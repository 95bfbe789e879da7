/*
 * Provides window filters over bitmap planes. A box mean is read from a summed-area table, a
 * kernel convolution is split into an inner band plus four border strips, and a separable min/max
 * filter uses a one-dimensional structuring kernel. The mean filter caches one sum table per plane
 * index until SourceChanged clears the cache; Apply sizes that cache before the base class hands
 * planes to parallel tasks. The min/max filter runs a horizontal pass into a temporary plane and
 * then a vertical pass into the destination, wrapping coordinates around the plane edges.
 */
using System.Drawing;
using System.Threading.Tasks;
using IxriVia.Mathematics.LinearAlgebra;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    /// <summary>
    /// Answers inclusive rectangle sums of one plane in constant time from a prefix-sum table, and
    /// from them the mean of a square window centred on a pixel.
    /// </summary>
    internal class BitmapRectSumLookup
    {
        /// <summary>
        /// Sums accumulate over the whole plane, so the table is stored as doubles rather than
        /// floats.
        /// </summary>
        private BitmapPlaneDouble _sumLUT;
        public BitmapPlaneDouble SumLUT{get{return _sumLUT;}}
        /// <summary>
        /// _h is half the window side: a FilterSize of 5 gives _h 2.
        /// </summary>
        private int _width,_height, _h;
        private float _meanScale;

        /// <summary>
        /// Builds the table of the plane: each entry holds the sum of all pixels above and left
        /// of it, itself included.
        /// </summary>
        public BitmapRectSumLookup(BitmapPlane plane, int filterSize)
        {
            FilterSize = filterSize;
            _width = plane.Width;
            _height = plane.Height;
            _sumLUT = new BitmapPlaneDouble(_width, _height);
            for (int y = 0; y < _height; y++)
            {
                // rowSum is the running sum of the current row; adding the entry above turns it
                // into a 2-D prefix sum. Example: rows [1 2] and [3 4] give table rows [1 3] and
                // [4 10].
                double rowSum = 0;
                for (int x = 0; x < _width; x++)
                {
                    rowSum += plane[x, y];
                    _sumLUT[x, y] = rowSum + (y > 0 ? _sumLUT[x, y - 1] : 0);
                }
            }
        }

        /// <summary>
        /// Even sizes read back as the next odd size: setting 4 gives _h 2 and FilterSize 5.
        /// Setting the size only recomputes _h and _meanScale, so one table serves any window size.
        /// </summary>
        public int FilterSize
        {
            get { return _h * 2 + 1; }
            set
            {
                _h = value / 2;
                _meanScale = 1.0f / IntMath.Sqr(_h * 2 + 1);
            }
        }
        
        /// <summary>
        /// Uses inclusion-exclusion on the inclusive rectangle, with branches that avoid reading
        /// index -1 at the top or left edge. With the table [1 3] / [4 10], Sum(1,1,1,1) = 10 - 4 -
        /// 3 + 1 = 4.
        /// </summary>
        private double Sum(int x1, int y1, int x2, int y2)
        {
            return
                (x1 == 0 ?
                (y1 == 0 ? _sumLUT[x2, y2] : _sumLUT[x2, y2] - _sumLUT[x2, y1 - 1]) :
                (y1 == 0 ? _sumLUT[x2, y2] - _sumLUT[x1 - 1, y2] : _sumLUT[x2, y2] - _sumLUT[x1 - 1, y2] - _sumLUT[x2, y1 - 1] + _sumLUT[x1 - 1, y1 - 1]));
        }

        public float LocalMean(int x, int y)
        {
            // When the whole window fits inside the plane, the precomputed scale is used. Near an
            // edge the window is clipped and divided by its real area: with _h 1 at (0,0), the
            // window is 2x2 and the sum is divided by 4, not 9.
            if (x >= _h && y >= _h && x < _width - _h && y < _height - _h)
                return (float)(Sum(x-_h, y-_h, x + _h, y + _h)*_meanScale);
            int x1 = x - _h; if (x1 < 0) x1 = 0;
            int y1 = y - _h; if (y1 < 0) y1 = 0;
            int x2 = x + _h; if (x2 >= _width) x2 = _width - 1;
            int y2 = y + _h; if (y2 >= _height) y2 = _height - 1;
            return (float)(Sum(x1, y1, x2, y2) / ((x2-x1+1) * (y2-y1+1)));
        }
    }

    public class FIRSmoothOperation : BitmapOperation
    {
        /// <summary>
        /// One lookup per plane index, created on first use after SourceChanged and reused on later
        /// Apply calls.
        /// </summary>
        private BitmapRectSumLookup[] _sumLUT = null;

        public int FilterSize;

        /// <summary>
        /// Must be called when the source pixels change, or later Apply calls keep reading the old
        /// sum tables.
        /// </summary>
        public override void SourceChanged()
        {
            _sumLUT = null;
        }

        public override void Apply()
        {
            // SrcBitmap must be set before Apply, because the cache is sized from it before the
            // base class runs.
            if (_sumLUT == null)
                _sumLUT = new BitmapRectSumLookup[SrcBitmap.PlaneCount];
            base.Apply();
        }

        /// <summary>
        /// Mean of the FilterSize x FilterSize window; the plane's sum table is built once per
        /// source.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane, int planeIndex)
        {
            if (_sumLUT[planeIndex] == null)
                _sumLUT[planeIndex] = new BitmapRectSumLookup(srcPlane, FilterSize);
            BitmapRectSumLookup lookup = _sumLUT[planeIndex];
            // The cached lookup may have been built for an earlier FilterSize, so the current size
            // is set on it each time.
            lookup.FilterSize = FilterSize;
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            Parallel.For(0, dstPlane.Height, y =>
            {
                for (int x = 0; x < dstPlane.Width; x++)
                    dstPlane[x, y] = lookup.LocalMean(x, y);
            });
        }
    }

    public partial class FIRFilterOperation : BitmapOperation
    {
        public MatrixFloat Kernel = null;

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            // The kernel width sets the border size. A 3x3 kernel gives halfSize 1, so rows 1 to
            // Height-2 are filtered as full-width one-row bands, and the remaining strips are
            // handled afterwards.
            int halfSize = Kernel.NCols / 2;
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            
            // apply filter to the center part
            Parallel.For(halfSize, dstPlane.Height - halfSize, delegate(int y)
            {
               ApplyToPlane(srcPlane, dstPlane, new Rectangle(0, y, dstPlane.Width, 1));
            });

            // The top and bottom strips are halfSize rows each, and the left and right strips are
            // halfSize columns of the middle rows; together with the band they cover every pixel.
            Parallel.Invoke(
                delegate
                {// Apply filter to borders
                    ApplyToPlane(srcPlane, dstPlane, new Rectangle(0, 0, dstPlane.Width, halfSize));
                },
                delegate
                {
                    ApplyToPlane(srcPlane, dstPlane, new Rectangle(0, dstPlane.Height - halfSize, dstPlane.Width, halfSize));
                },
                delegate
                {
                    ApplyToPlane(srcPlane, dstPlane, new Rectangle(0, halfSize, halfSize, dstPlane.Height - 2 * halfSize));
                },
                delegate
                {
                    ApplyToPlane(srcPlane, dstPlane, new Rectangle(dstPlane.Width - halfSize, halfSize, halfSize, dstPlane.Height - 2 * halfSize));
                }
            ); 
        }

        /// <summary>
        /// Filters planes directly, without wrapping them in a PlanarBitmap.
        /// </summary>
        public void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            ApplyToPlane(srcPlane, dstPlane);
        }
    }

    public static class FIRFilterExtensions
    {
        /// <summary>
        /// Only DstBitmap is set, so the base Apply moves its content into a temporary source and
        /// filters the bitmap in place.
        /// </summary>
        public static void FIRFilter(this PlanarBitmap bitmap, MatrixFloat Kernel)
        {
            new FIRFilterOperation { DstBitmap = bitmap, Kernel = Kernel }.Apply();
        }
    }

	/// <summary>
	/// Min subtracts each nonzero kernel entry from the neighbour it covers and keeps the smallest
	/// result; Max adds it and keeps the largest. Both axes are done in turn. Example for Min:
	/// kernel {1,2,1} over neighbours 10, 20, 30 gives min(9, 18, 29) = 9.
	/// </summary>
	public class FIRMinMaxOperation : BitmapOperation
    {
        public enum OperationType
        {
            Min, Max
        }

        public OperationType Operation;

        /// <summary>
        /// The centre of the kernel is index Length/2, so an odd length gives a symmetric window.
        /// </summary>
        public float[] Kernel = null;

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            switch (Operation)
            {
                case OperationType.Min:
					MinFilter(srcPlane, dstPlane, Kernel);
                    break;
                case OperationType.Max:
					MaxFilter(srcPlane, dstPlane, Kernel);
                    break;
            }
        }

        static private void MinFilterHorizontal(BitmapPlane srcPlane, BitmapPlane dstPlane, float[] kernel)
        {
            int halfSize = kernel.Length/2;
			Parallel.For(0,dstPlane.Height,
				delegate (int y) {
					for (int x=0; x < dstPlane.Width; x++)
					{
						// Starting at 255 caps the result at 255; a kernel of all zeros writes 255
						// everywhere.
						float vmin = 255;
						for (int i = -halfSize; i <= halfSize; i++)
						{
							// Neighbours wrap around: on a plane 100 wide, lx = -1 reads column
							// 99. The loops also handle offsets larger than the width.
							int lx = x + i; 
							while (lx < 0) lx += srcPlane.Width; 
							while (lx >= srcPlane.Width) lx -= srcPlane.Width; 
							if (kernel[i+halfSize] != 0)
							{
								float val = srcPlane.Elements[y, lx] - kernel[i+halfSize];
								if (val < vmin) vmin = val;
							}
						}
						dstPlane.Elements[y, x] = vmin;
					}
				});
        }

        static private void MinFilterVertical(BitmapPlane srcPlane, BitmapPlane dstPlane, float[] kernel)
        {
            int halfSize = kernel.Length/2;
			Parallel.For(0,dstPlane.Width,
				delegate (int x) {
					for (int y=0; y < dstPlane.Height; y++)
					{
						float vmin = 255;
						for (int i = -halfSize; i <= halfSize; i++)
						{
							int ly = y + i; 
							while (ly < 0) ly += srcPlane.Height; 
							while (ly >= srcPlane.Height) ly -= srcPlane.Height; 
							if (kernel[i+halfSize] != 0)
							{
								float val = srcPlane.Elements[ly, x] - kernel[i + halfSize];
								if (val < vmin) vmin = val;
							}
						}
						dstPlane.Elements[y, x] = vmin;
					}
				});
        }

		static public void MinFilter(BitmapPlane srcPlane, BitmapPlane dstPlane, float[] kernel)
		{
			// The source is fully read into tmpPlane before dstPlane.New, so the in-place overload
			// below can pass the same plane as source and destination.
			BitmapPlane tmpPlane = new BitmapPlane(srcPlane.Width, srcPlane.Height);
			MinFilterHorizontal(srcPlane, tmpPlane, kernel);

            dstPlane.New (srcPlane.Width, srcPlane.Height);
			MinFilterVertical(tmpPlane, dstPlane, kernel);
		}

        static public void MinFilter(BitmapPlane plane, float[] kernel)
        {
            MinFilter(plane, plane, kernel);
        }

        static private void MaxFilterHorizontal(BitmapPlane srcPlane, BitmapPlane dstPlane, float[] kernel)
        {
            int halfSize = kernel.Length / 2;
            Parallel.For(0, dstPlane.Height,
                delegate(int y)
                {
                    for (int x = 0; x < dstPlane.Width; x++)
                    {
                        // Starting at 0 keeps the result at 0 or above; a kernel of all zeros
                        // writes 0 everywhere.
                        float vmax = 0;
                        for (int i = -halfSize; i <= halfSize; i++)
                        {
                            int lx = x + i;
                            while (lx < 0) lx += srcPlane.Width;
                            while (lx >= srcPlane.Width) lx -= srcPlane.Width;
                            if (kernel[i + halfSize] != 0)
                            {
                                float val = srcPlane.Elements[y, lx] + kernel[i + halfSize];
                                if (val > vmax) vmax = val;
                            }
                        }
                        dstPlane.Elements[y, x] = vmax;
                    }
                });
        }

        static private void MaxFilterVertical(BitmapPlane srcPlane, BitmapPlane dstPlane, float[] kernel)
        {
            int halfSize = kernel.Length / 2;
            Parallel.For(0, dstPlane.Width,
                delegate(int x)
                {
                    for (int y = 0; y < dstPlane.Height; y++)
                    {
                        float vmax = 00;
                        for (int i = -halfSize; i <= halfSize; i++)
                        {
                            int ly = y + i;
                            while (ly < 0) ly += srcPlane.Height;
                            while (ly >= srcPlane.Height) ly -= srcPlane.Height;
                            if (kernel[i + halfSize] != 0)
                            {
                                float val = srcPlane.Elements[ly, x] + kernel[i + halfSize];
                                if (val > vmax) vmax = val;
                            }
                        }
                        dstPlane.Elements[y, x] = vmax;
                    }
                });
        }

        static public void MaxFilter(BitmapPlane srcPlane, BitmapPlane dstPlane, float[] kernel)
        {
            BitmapPlane tmpPlane = new BitmapPlane(srcPlane.Width, srcPlane.Height);
            MaxFilterHorizontal(srcPlane, tmpPlane, kernel);

            dstPlane.New(srcPlane.Width, srcPlane.Height);
            MaxFilterVertical(tmpPlane, dstPlane, kernel);
        }

        static public void MaxFilter(BitmapPlane plane, float[] kernel)
        {
            MaxFilter(plane, plane, kernel);
        }
	}
}
