/*
 * Wraps recursive smoothing, highpass and sharpen operations in extension methods for bitmaps and
 * single planes. Smoothing and highpass run through InPlaceBitmapOperation: it copies any source
 * into the destination, then filters each destination plane where it lies. Sharpen builds a
 * highpass copy of each plane and adds it back where its magnitude passes a threshold.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    public static class IIRFilterExtensions
    {
        public static void IIRSmooth(this PlanarBitmap bitmap, float filterSize)
        {
            new IIRSmoothOperation { DstBitmap = bitmap, FilterSize = filterSize }.Apply();
        }

        /// <summary>
        /// The plane overloads set no bitmap and filter the given plane directly.
        /// </summary>
        public static void IIRSmooth(this BitmapPlane plane, float filterSize)
        {
            new IIRSmoothOperation { FilterSize = filterSize }.Apply(plane);
        }

        public static void IIRHighpass(this PlanarBitmap bitmap, float filterSize, float scale, float bias)
        {
            new IIRHighpassOperation { DstBitmap = bitmap, FilterSize = filterSize, Scale = scale, Bias = bias }.Apply();
        }

        public static void IIRHighpass(this BitmapPlane plane, float filterSize, float scale, float bias)
        {
            new IIRHighpassOperation { FilterSize = filterSize, Scale = scale, Bias = bias }.Apply(plane);
        }

        public static void IIRSharpen(this PlanarBitmap bitmap, float filterStrength, float filterSize)
        {
            new IIRSharpenOperation { DstBitmap = bitmap, FilterStrength = filterStrength, FilterSize = filterSize }.Apply();
        }
    }   

    public class InPlaceBitmapOperation : BitmapOperation
    {
        /// <summary>
        /// Each plane is passed as both source and destination, so overrides must be able to work
        /// in place.
        /// </summary>
        override public void Apply()
        {
            if (SrcBitmap != null)
                DstBitmap.Assign(SrcBitmap);
            Parallel.For(0, DstBitmap.Planes.Count(), i => ApplyToPlane(DstBitmap.Planes[i], DstBitmap.Planes[i], i));
        }
    }

	public partial class IIRSmoothOperation : InPlaceBitmapOperation
	{	
		public float FilterSize = 10;

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane plane)
        {
            Apply(plane, FilterSize);
        }

        public void Apply(BitmapPlane plane)
        {
            ApplyToPlane(plane, plane);
        }
    }

	public partial class IIRHighpassOperation : InPlaceBitmapOperation
	{
		public float FilterSize = 10;
		public float Scale = 1;
		public float Bias = 0;

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane plane)
        {
            // On the shown call paths both arguments are the same plane, so a size of zero turns
            // the plane into the constant Bias.
            if (FilterSize == 0)
            {
                srcPlane.Fill(Bias);
                return;
            }
            // Each directional pass gets a quarter of FilterSize: a size of 10 gives 2.5.
            float filterSize = FilterSize*0.25f;

            // The copy lets the horizontal and vertical passes run in parallel on separate data;
            // their results are then summed.
            srcPlane = new BitmapPlane(plane);

            Parallel.Invoke(delegate() { ApplyHorizontal(plane, filterSize); }, delegate() { ApplyVertical(srcPlane, filterSize); });

            plane.Add(srcPlane);

            // The gain uses half of FilterSize. With size 10, f = 5 and the factor is Scale * 6 /
            // 25 = 0.24 * Scale; Bias is then added.
            filterSize = FilterSize * 0.50f;
            plane.Mult(Scale * (1 + filterSize) / (filterSize*filterSize));
            plane.Add(Bias);
        }

        public void Apply(BitmapPlane plane)
        {
            ApplyToPlane(plane, plane);
        }
    }

	public class IIRSharpenOperation : BitmapOperation
	{
		public float FilterStrength = 1;
		public float FilterSize = 1;
		public float Threshold=0;

        /// <summary>
        /// Adds the highpass of the source, scaled by FilterStrength, wherever it is larger than
        /// Threshold.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            BitmapPlane detail = new BitmapPlane(srcPlane);
            // detail holds the highpass of the source, scaled by FilterStrength, with zero bias.
            detail.IIRHighpass(FilterSize, FilterStrength, 0);
            dstPlane.Assign(srcPlane);
            // The test uses the absolute value, so strong negative detail is added too; with the
            // default Threshold of 0, every nonzero detail value is added.
            Parallel.For(0, dstPlane.Height, y =>
            {
                for (int x = 0; x < dstPlane.Width; x++)
                    if (Math.Abs(detail[x, y]) > Threshold)
                        dstPlane[x, y] += detail[x, y];
            });
        }
	}

	public partial class IIRMinMaxOperation : InPlaceBitmapOperation
	{
        public enum OperationType
        {
            Min, Max
        }

        public OperationType Operation;

		public float FilterSize = 100;
        public BitmapPlane EdgePlane = null;

        /// <summary>
        /// dstPlane already holds the source data here; the presence of EdgePlane selects which
        /// overload runs.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            switch (Operation)
            {
                case OperationType.Min:
                    if (EdgePlane == null)
                        MinFilter(dstPlane, FilterSize);
                    else
                        MinFilter(dstPlane, EdgePlane, FilterSize);
                    break;

                case OperationType.Max:
                    if (EdgePlane == null)
                        MaxFilter(dstPlane, FilterSize);
                    else
                        MaxFilter(dstPlane, EdgePlane, FilterSize);
                    break;
            }
        }
    }              
}
