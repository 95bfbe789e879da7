using System;
using System.Threading.Tasks;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class IncreaseLocalContrastOperation
    {
        /// <summary>
        /// Side of the window whose mean the noise filter blends in.
        /// </summary>
        private const int NoiseFilterWindow = 3;

        /// <summary>
        /// Maps each pixel's local range [min, max] onto 0..1. Where the range is empty the
        /// pixel is kept.
        /// </summary>
        private void LocalHistogramStretch(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            Parallel.For(0, srcPlane.Height, y =>
            {
                for (int x = 0; x < srcPlane.Width; x++)
                    dstPlane[x, y] = Stretch(srcPlane[x, y], x, y);
            });
        }

        /// <summary>
        /// As LocalHistogramStretch, but the pixel is first blended towards the mean of its
        /// neighbourhood, by NoiseFilter times how much the range is to be stretched, so noise
        /// is not blown up with the contrast.
        /// </summary>
        private void LocalHistogramStretchAdaptiveSmooth(BitmapPlane srcPlane, BitmapPlane dstPlane, int planeIndex)
        {
            BitmapRectSumLookup lookup = NoiseFilterLookup(srcPlane, planeIndex);
            Parallel.For(0, srcPlane.Height, y =>
            {
                for (int x = 0; x < srcPlane.Width; x++)
                    dstPlane[x, y] = Stretch(Smooth(srcPlane[x, y], lookup, x, y), x, y);
            });
        }

        /// <summary>
        /// As LocalHistogramStretchAdaptiveSmooth, then a gamma per pixel that moves the
        /// stretched local mid value (the smoothed grey plane) towards 0.5: fully with
        /// GammaCorrectShadow (dark mid) or GammaCorrectHighlight (light mid) of 1, not at all
        /// with 0.
        /// </summary>
        private void LocalHistogramStretchGammaAdaptiveSmooth(BitmapPlane srcPlane, BitmapPlane dstPlane, int planeIndex)
        {
            BitmapRectSumLookup lookup = NoiseFilterLookup(srcPlane, planeIndex);
            Parallel.For(0, srcPlane.Height, y =>
            {
                for (int x = 0; x < srcPlane.Width; x++)
                {
                    float value = Stretch(Smooth(srcPlane[x, y], lookup, x, y), x, y);
                    float mid = RealMath.EnsureRange(Stretch(_midPlane[x, y], x, y), 0.001f, 0.999f);
                    float amount = mid < 0.5f ? GammaCorrectShadow : GammaCorrectHighlight;
                    double power = 1 + (_log05 / Math.Log(mid) - 1) * amount;
                    dstPlane[x, y] = value > 0 ? (float)Math.Pow(value, power) : value;
                }
            });
        }

        private float Stretch(float value, int x, int y)
        {
            float min = _minPlane[x, y];
            float range = _maxPlane[x, y] - min;
            return range > 1e-6f ? (value - min) / range : value;
        }

        private float Smooth(float value, BitmapRectSumLookup lookup, int x, int y)
        {
            float range = _maxPlane[x, y] - _minPlane[x, y];
            return value + (lookup.LocalMean(x, y) - value) * RealMath.EnsureRange(NoiseFilter * (1 - range), 0, 1);
        }

        private BitmapRectSumLookup NoiseFilterLookup(BitmapPlane srcPlane, int planeIndex)
        {
            if (_noiseFilterLookup[planeIndex] == null)
                _noiseFilterLookup[planeIndex] = new BitmapRectSumLookup(srcPlane, NoiseFilterWindow);
            return _noiseFilterLookup[planeIndex];
        }

        /// <summary>
        /// Widens every local range narrower than 1 - MaxContrast about its middle, so no range
        /// is stretched by more than 1 / (1 - MaxContrast).
        /// </summary>
        private void EnsureMinimumDifference()
        {
            float minDifference = 1 - MaxContrast;
            Parallel.For(0, _minPlane.Height, y =>
            {
                for (int x = 0; x < _minPlane.Width; x++)
                {
                    float grow = (minDifference - (_maxPlane[x, y] - _minPlane[x, y])) / 2;
                    if (grow > 0)
                    {
                        _minPlane[x, y] -= grow;
                        _maxPlane[x, y] += grow;
                    }
                }
            });
        }

        /// <summary>
        /// Fills the plane row by row from top at the first row to bottom at the last.
        /// </summary>
        private static void CreateVerticalGradient(BitmapPlane plane, float top, float bottom)
        {
            for (int y = 0; y < plane.Height; y++)
            {
                float value = plane.Height > 1 ? top + (bottom - top) * y / (plane.Height - 1) : top;
                for (int x = 0; x < plane.Width; x++)
                    plane[x, y] = value;
            }
        }
    }
}
