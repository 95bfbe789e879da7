using System;
using System.Drawing;
using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    /// <summary>
    /// Local Laplacian tone mapping (Paris, Hasinoff and Kautz 2011, in the fast form of Aubry et
    /// al. 2014), followed by the local histogram stretch of the base class, which maps the
    /// result back onto 0..1 between its local (LocalMinMaxFilterSize) or, at infinity, global
    /// minimum and maximum, smoothed by OutlierReductionFilterSize first.
    /// Each plane is worked on at gamma 1. Around a reference level g every value i is remapped:
    /// a difference d = i - g up to Threshold counts as detail and becomes
    /// Threshold * (|d| / Threshold) ^ Alpha (Alpha below 1 enhances it, above 1 smooths it); the
    /// part of a larger difference beyond Threshold is an edge and is scaled by Beta (below 1
    /// compresses the dynamic range). Each Laplacian pyramid coefficient of the result is taken
    /// from the remapping around the pixel's own level of the Gaussian pyramid, interpolated
    /// between a few sampled levels.
    /// </summary>
    public class LaplacianFilterOperation : IncreaseLocalContrastOperation
    {
        /// <summary>
        /// Reference levels sampled over the range of a plane.
        /// </summary>
        private const int LevelSamples = 16;

        /// <summary>
        /// Differences up to this size are taken as noise.
        /// </summary>
        private const float NoiseLevel = 0.01f;

        private float _threshold = 0.2f;
        private float _alpha = 1;
        private float _beta = 1;
        private PlanarBitmap _workSrcBitmap;
        private PlanarBitmap _toneMappedBitmap;

        public LaplacianFilterOperation()
        {
            Operation = OperationType.IIRIncreaseLocalContrastRGB;
        }

        public float Threshold
        {
            get { return _threshold; }
            set { if (value != _threshold) { _threshold = value; _toneMappedBitmap = null; } }
        }

        public float Alpha
        {
            get { return _alpha; }
            set { if (value != _alpha) { _alpha = value; _toneMappedBitmap = null; } }
        }

        public float Beta
        {
            get { return _beta; }
            set { if (value != _beta) { _beta = value; _toneMappedBitmap = null; } }
        }

        public override void SourceChanged()
        {
            _workSrcBitmap = null;
            _toneMappedBitmap = null;
            base.SourceChanged();
        }

        /// <summary>
        /// Tone-maps SrcBitmap into DstBitmap; the gamma-1 copy of the source and the tone-mapped
        /// bitmap are kept until the source or Threshold, Alpha or Beta change.
        /// </summary>
        public override void Apply()
        {
            if (_workSrcBitmap == null)
            {
                _workSrcBitmap = new PlanarBitmap();
                new SetGammaOperation { SrcBitmap = SrcBitmap, DstBitmap = _workSrcBitmap, NewGamma = 1 }.Apply();
            }
            if (_toneMappedBitmap == null)
            {
                PlanarBitmap toneMapped = new PlanarBitmap(_workSrcBitmap.PlaneCount, 1);
                Parallel.For(0, toneMapped.PlaneCount, i => ToneMapPlane(_workSrcBitmap[i], toneMapped[i]));
                base.SourceChanged();
                _toneMappedBitmap = toneMapped;
            }

            PlanarBitmap srcBitmap = SrcBitmap;
            SrcBitmap = _toneMappedBitmap;
            try
            {
                base.Apply();
            }
            finally
            {
                SrcBitmap = srcBitmap;
            }
        }

        /// <summary>
        /// The value i remapped around the reference level g. As in the paper, differences
        /// below NoiseLevel are blended back towards themselves (smoothstep up to twice the
        /// level), so noise and quantisation steps are not blown up when Alpha is below 1.
        /// </summary>
        private float Remap(float i, float g)
        {
            float d = i - g;
            float a = Math.Abs(d);
            if (a <= _threshold && _threshold > 0)
            {
                float detail = _threshold * (float)Math.Pow(a / _threshold, _alpha);
                float t = Math.Min(Math.Max(a / NoiseLevel - 1, 0), 1);
                return g + Math.Sign(d) * (a + t * t * (3 - 2 * t) * (detail - a));
            }
            return g + Math.Sign(d) * (_beta * (a - _threshold) + _threshold);
        }

        private void ToneMapPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            // Halved while both sides stay at least 2 pixels, the smallest size bilinear
            // expansion takes.
            int levels = 1;
            for (int size = Math.Min(srcPlane.Width, srcPlane.Height); size >= 4; size = (size + 1) / 2)
                levels++;

            BitmapPlane[] gauss = NewPyramid(levels);
            gauss[0] = srcPlane;
            BuildPyramid(gauss);
            float min = srcPlane.Min(new Rectangle(0, 0, srcPlane.Width, srcPlane.Height));
            float max = srcPlane.Max(new Rectangle(0, 0, srcPlane.Width, srcPlane.Height));
            float step = Math.Max((max - min) / (LevelSamples - 1), 1e-6f);

            BitmapPlane[] result = NewPyramid(levels);
            for (int l = 0; l < levels - 1; l++)
                result[l].New(gauss[l].Width, gauss[l].Height);
            result[levels - 1] = gauss[levels - 1];

            // Planes reused for every sampled level.
            BitmapPlane[] remapped = NewPyramid(levels);
            BitmapPlane expanded = new BitmapPlane();
            for (int k = 0; k < LevelSamples; k++)
            {
                float g = min + k * step;
                BitmapPixelOperation.ApplyToPlane(srcPlane, remapped[0], i => Remap(i, g));
                BuildPyramid(remapped);
                for (int l = 0; l < levels - 1; l++)
                {
                    // Laplacian level l of the remapped plane, added where the pixel's own level
                    // is within one sample step of g, weighted by how near it is.
                    Expand(remapped[l + 1], expanded, remapped[l].Width, remapped[l].Height);
                    BitmapPlane level = gauss[l], remappedLevel = remapped[l], resultLevel = result[l];
                    Parallel.For(0, level.Height, y =>
                    {
                        for (int x = 0; x < level.Width; x++)
                        {
                            float weight = 1 - Math.Abs(level[x, y] - g) / step;
                            if (weight > 0)
                                resultLevel[x, y] += weight * (remappedLevel[x, y] - expanded[x, y]);
                        }
                    });
                }
            }

            for (int l = levels - 2; l >= 0; l--)
            {
                Expand(result[l + 1], expanded, result[l].Width, result[l].Height);
                result[l].Add(expanded);
            }
            dstPlane.Assign(result[0]);
        }

        private static BitmapPlane[] NewPyramid(int levels)
        {
            BitmapPlane[] pyramid = new BitmapPlane[levels];
            for (int l = 0; l < levels; l++)
                pyramid[l] = new BitmapPlane();
            return pyramid;
        }

        /// <summary>
        /// Fills the levels above the first, each half the size of the one below.
        /// </summary>
        private static void BuildPyramid(BitmapPlane[] pyramid)
        {
            ResizeHalfOperation half = new ResizeHalfOperation();
            for (int l = 1; l < pyramid.Length; l++)
                half.Apply(pyramid[l - 1], pyramid[l]);
        }

        private static void Expand(BitmapPlane plane, BitmapPlane expanded, int width, int height)
        {
            new ResizeBilinearOperation { NewWidth = width, NewHeight = height }.ApplyToPlane(plane, expanded, plane.Width, plane.Height);
        }
    }
}
