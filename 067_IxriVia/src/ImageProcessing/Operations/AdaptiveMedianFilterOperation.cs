/*
 * Mixes each source plane with a median-filtered copy of itself, using per-pixel weights taken
 * from a high-pass response. Apply names the first three source planes "0", "1" and "2" and
 * creates the two three-plane cache bitmaps if they are missing. base.Apply then calls
 * ApplyToPlane for each plane. A cached plane is computed only while its Elements is null, so
 * results carry over between runs until a property change drops the cache. Changing the median
 * size drops only the median cache; changing the high-pass size or strength drops only the
 * weights.
 */
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class AdaptiveMedianFilterOperation : BitmapOperation
    {
        private MedianFilterOperation _medianFilter = new MedianFilterOperation();
        private IIRHighpassOperation _highpassFilter = new IIRHighpassOperation();
        private PlanarBitmap _medianBitmap;
        private PlanarBitmap _weightBitmap;

        public int MedianFilterSize
        {
            get { return _medianFilter.FilterSize; }
            set
            {
                if (value != _medianFilter.FilterSize)
                {
                    // Dropping the whole bitmap makes Apply create a new one, so every plane is
                    // recomputed with the new size.
                    _medianBitmap = null;
                    _medianFilter.FilterSize = value;
                }
            }
        }

        public float HighpassFilterSize
        {
            get { return _highpassFilter.FilterSize; }
            set
            {
                if (value != _highpassFilter.FilterSize)
                {
                    _weightBitmap = null;
                    _highpassFilter.FilterSize = value;
                }
            }
        }

        public float FilterStrength
        {
            get { return _highpassFilter.Scale; }
            set
            {
                if (value != _highpassFilter.Scale)
                {
                    _weightBitmap = null;
                    _highpassFilter.Scale = value;
                }
            }
        }

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            // The name written in Apply is the index into both cache bitmaps; Apply names only
            // three planes, so the source needs at least three.
            int p = int.Parse(srcPlane.Name);

            // Null Elements means this plane has not been computed since its cache bitmap was
            // created.
            if (_medianBitmap.Planes[p].Elements == null)
                _medianFilter.Apply(srcPlane, _medianBitmap.Planes[p]);

            if (_weightBitmap.Planes[p].Elements == null)
            {
                // The high-pass runs in place, so it works on a copy of the source instead of the
                // source itself.
                _weightBitmap.Planes[p].Assign(srcPlane);
                _highpassFilter.Apply(_weightBitmap.Planes[p]);
                _weightBitmap.Planes[p].Abs();
                // The absolute response plus one is at least 1 before ElementInvert is applied.
                _weightBitmap.Planes[p].Add(1);
                _weightBitmap.Planes[p].ElementInvert();
            }

            WeightedAverage(srcPlane, _medianBitmap.Planes[p], _weightBitmap.Planes[p], dstPlane);
        }

        public override void Apply()
        {
            GetSource().Planes[0].Name = "0";
            GetSource().Planes[1].Name = "1";
            GetSource().Planes[2].Name = "2";

            if (_medianBitmap == null)
                _medianBitmap = new PlanarBitmap(3, 1f);

            if (_weightBitmap == null)
                _weightBitmap = new PlanarBitmap(3, 1f);

            base.Apply();
        }
    }
}
