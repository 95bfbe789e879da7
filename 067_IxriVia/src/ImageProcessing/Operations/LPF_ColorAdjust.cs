/*
 * Colour adjustments on PlanarBitmap: extension methods that set up one operation object on a
 * bitmap and run it, plus operations for gamma change, saturation with optional vibrance,
 * thresholding and contrast. The operations supply ApplyToPlane for the BitmapOperation base, and
 * gamma and saturation also override Apply to do work before or instead of the per-plane pass.
 * Saturation keeps a cached grey plane that SourceChanged discards.
 */
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Each helper configures a fresh operation with the bitmap as DstBitmap only and runs it
        /// at once.
        /// </summary>
        public static void SetGamma(this PlanarBitmap bitmap, float newGamma, bool updatePixels)
        {
            SetGammaOperation op = new SetGammaOperation();
            op.DstBitmap = bitmap;
            op.NewGamma = newGamma;
            op.ConvertPixels = updatePixels;
            op.Apply();
        }

        public static BitmapPlane ToGrayscalePlane(this PlanarBitmap bitmap)
        {
            return ConvertToGrayscaleOperation.ConvertToGrayscale(bitmap);
        }

        public static void ConvertToGrayscale(this PlanarBitmap bitmap, bool flatternPlanes)
        {
            ConvertToGrayscaleOperation op = new ConvertToGrayscaleOperation();
            op.DstBitmap = bitmap;
            op.FlatternPlanes = flatternPlanes;
            op.Apply();
        }

        public static void AdjustSaturation(this PlanarBitmap bitmap, float saturation)
        {
            SaturationOperation op = new SaturationOperation();
            op.DstBitmap = bitmap;
            op.Saturation = saturation;
            op.Apply();
        }

        public static void ApplyThreshold(this PlanarBitmap bitmap, float threshold)
        {
            ThresholdOperation op = new ThresholdOperation();
            op.DstBitmap = bitmap;
            op.Threshold = threshold;
            op.Apply();
        }
    }

    public partial class SetGammaOperation : BitmapOperation
    {

        /// <summary>
        /// Captured in Apply before the per-plane work so ApplyToPlane can compute the conversion
        /// ratio.
        /// </summary>
        private float _oldGamma;
        public float NewGamma = 2.2f;
        public bool ConvertPixels = true;
        
        public override void Apply()
        {
            // The old gamma comes from the source when one is set, else from the destination
            // itself; it is read before base.Apply, and the destination's Gamma changes only
            // afterwards, which also drops its cached lookup tables.
            if (SrcBitmap != null)
                _oldGamma = SrcBitmap.Gamma;
            else
                _oldGamma = DstBitmap.Gamma;

            base.Apply();
            DstBitmap.Gamma = NewGamma;
        }

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            if (ConvertPixels)
            {
                // The ratio old / new is handed to GammaAdjust: going from 2.2 to 1 gives 2.2,
                // from 1 to 2.2 about 0.45.
                GammaAdjust(srcPlane, dstPlane, _oldGamma / NewGamma);
            }
            else
            {
                // With ConvertPixels off only the gamma value changes; pixel data is copied as it
                // is.
                dstPlane.Assign(srcPlane);
            }
        }
    }

    public class SaturationOperation : BitmapOperation
    {
        public float Saturation = 1;
        public float Vibrance = 1;
        
        /// <summary>
        /// Grey plane of the source, built on the first Apply and reused until SourceChanged clears
        /// it.
        /// </summary>
        private BitmapPlane _grayPlane;
        public override void Apply()
        {
            PlanarBitmap srcBitmap = GetSource();
            if (_grayPlane == null)
                _grayPlane = srcBitmap.ToGrayscalePlane();

            // Per-pixel vibrance needs exactly three planes and a Vibrance above 1; otherwise
            // vibrance is folded into one uniform saturation factor.
            if (Vibrance > 1 && srcBitmap.PlaneCount ==3)
            {
                DstBitmap.New(srcBitmap.Width, srcBitmap.Height, srcBitmap.PlaneCount, srcBitmap.Gamma);
                System.Threading.Tasks.Parallel.For(0, srcBitmap.Height, (y) =>
                {
                    for (int x = 0; x < srcBitmap.Width; x++)
                    {
                        float gray = RealMath.EnsureRange(_grayPlane[x, y], 0, 1);
                        float red = RealMath.EnsureRange(srcBitmap[0][x, y], 0, 1);
                        float green = RealMath.EnsureRange(srcBitmap[1][x, y], 0, 1);
                        float blue = RealMath.EnsureRange(srcBitmap[2][x, y], 0, 1);
                        //new saturation per pixel, higher than 1 to avoid highly saturated pixels to become clipped
                        float ratioRed;
                        // Each channel's ratio is how far it can be stretched away from grey
                        // before reaching 0 or 1, and a channel equal to grey gives 2. Example:
                        // grey 0.5 with red 0.8, green 0.4, blue 0.3 gives 1.67, 5 and 2.5.
                        if (red < gray) ratioRed = (0 - gray) / (red - gray); else if (red > gray) ratioRed = (1 - gray) / (red - gray); else ratioRed = 2;
                        float ratioGreen;
                        if (green < gray) ratioGreen = (0 - gray) / (green - gray); else if (green > gray) ratioGreen = (1 - gray) / (green - gray); else ratioGreen = 2;
                        float ratioBlue;
                        if (blue < gray) ratioBlue = (0 - gray) / (blue - gray); else if (blue > gray) ratioBlue = (1 - gray) / (blue - gray); else ratioBlue = 2;
                        float adjustment = ratioRed;
                        if (ratioGreen < adjustment) adjustment = ratioGreen;
                        if (ratioBlue < adjustment) adjustment = ratioBlue;
                        // The smallest ratio limits the boost: below 2 it becomes (Vibrance - 1) *
                        // (ratio - 1) + 1, so with Vibrance 1.5 the 1.67 above gives 1.33 and red
                        // ends at 0.5 + 0.3 * 1.33 = 0.9. Both branches meet at ratio 2, where the
                        // factor is the full Vibrance, as for a pure grey pixel.
                        if (adjustment < 2)
                            adjustment = (Vibrance - 1) * (adjustment - 1) + 1;
                        else
                            adjustment = Vibrance;
                        adjustment = Saturation * adjustment;

                        //now saturation
                        red = gray + (red - gray) * adjustment;
                        if (red < 0) red = 0; else if (red > 1) red = 1;
                        DstBitmap[0][x, y] = red;
                        green = gray + (green - gray) * adjustment;
                        if (green < 0) green = 0; else if (green > 1) green = 1;
                        DstBitmap[1][x, y] = green;
                        blue = gray + (blue - gray) * adjustment;
                        if (blue < 0) blue = 0; else if (blue > 1) blue = 1;
                        DstBitmap[2][x, y] = blue;
                    }
                });
            }
            else {
                // Saturation is multiplied by Vibrance only while base.Apply runs, then restored,
                // so the field keeps the caller's value.
                float oldSaturation = Saturation;
                Saturation = oldSaturation * Vibrance;
                base.Apply();
                Saturation = oldSaturation;
            }
        }


        public override void SourceChanged()
        {
            _grayPlane = null;
        }

        /// <summary>
        /// Without per-pixel vibrance every colour moves away from its grey by Saturation,
        /// clipped to 0..1; a bitmap that is not three planes of colour is copied.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            if (SrcBitmap.PlaneCount != 3)
            {
                dstPlane.Assign(srcPlane);
                return;
            }
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            System.Threading.Tasks.Parallel.For(0, srcPlane.Height, (y) =>
            {
                for (int x = 0; x < srcPlane.Width; x++)
                {
                    float gray = RealMath.EnsureRange(_grayPlane[x, y], 0, 1);
                    // Each channel moves away from grey by Saturation after its input is clamped:
                    // grey 0.5, value 0.7 and Saturation 2 give 0.9, and Saturation 0 gives the
                    // grey value.
                    float value = gray + (RealMath.EnsureRange(srcPlane[x, y], 0, 1) - gray) * Saturation;
                    dstPlane[x, y] = RealMath.EnsureRange(value, 0, 1);
                }
            });
        }
    }

    public class ThresholdOperation : InPlaceBitmapOperation
    {
        public float Threshold;

        /// <summary>
        /// Pixels at or above Threshold become 1, the others 0.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane plane)
        {
            BitmapPixelOperation.ApplyToPlane(plane, plane, v => v >= Threshold ? 1f : 0f);
        }
    }

    public partial class ContrastOperation : InPlaceBitmapOperation
    {
        public float Contrast;

        /// <summary>
        /// Contrast is passed as it is to ApplyContrast on the destination plane.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane plane)
        {
            ApplyContrast(plane, Contrast);
        }
    }
}
