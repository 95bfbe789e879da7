/*
 * Resamples each plane through Transformation. Apply first computes the output size and the
 * destination-to-source matrix from the source dimensions. base.Apply then runs ApplyToPlane,
 * which reads those two fields from its parallel row tasks. So they are valid only when the run
 * goes through Apply. With the default DstBitmapSize, the output is sized to the transformed
 * image's bounding box and shifted so that box starts at the origin; otherwise the given size is
 * used with no shift.
 */
using System;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;
using System.Drawing;

namespace IxriVia.ImageProcessing.Operations
{
    public class WarpOperation : BitmapOperation
    {
        /// <summary>
        /// Auto-sizing applies only when both coordinates are negative; if just one is negative,
        /// the values are used as they are.
        /// </summary>
        public Point DstBitmapSize = new Point(-1, -1);
        /// <summary>
        /// Set only on the auto-size path.
        /// </summary>
        private Vector2f _minBounds;
        private Vector2f _maxBounds;
        private Point _resultSize;
        private Matrix3x3f _invTransformation;
        public Matrix3x3f Transformation;

        private void PrepareTransformation(int srcWidth, int srcHeight)
        {
            if (DstBitmapSize.X < 0 && DstBitmapSize.Y < 0)
            {
                _minBounds = new Vector2f(Single.PositiveInfinity, Single.PositiveInfinity);
                _maxBounds = new Vector2f(Single.NegativeInfinity, Single.NegativeInfinity);
                Vector2f[] corners = new Vector2f[4];
                corners[0] = new Vector2f(0, 0);
                // The corners are the centres of the outermost pixels, not the outer edges of the
                // image.
                corners[1] = new Vector2f(srcWidth - 1, 0);
                corners[2] = new Vector2f(0, srcHeight - 1);
                corners[3] = new Vector2f(srcWidth - 1, srcHeight - 1);

                for (int i = 0; i < 4; i++)
                {
                    var p = Transformation.Transform(corners[i]);
                    _minBounds.X = Math.Min(_minBounds.X, p.X);
                    _minBounds.Y = Math.Min(_minBounds.Y, p.Y);
                    _maxBounds.X = Math.Max(_maxBounds.X, p.X);
                    _maxBounds.Y = Math.Max(_maxBounds.Y, p.Y);
                }

                // Adding 0.9 before truncation rounds a span up unless its fraction is tiny: 99.2
                // gives 100, while 99.05 gives 99. The size is that span plus one pixel, as the
                // corners are pixel centres.
                _resultSize.X = (int)(_maxBounds.X - _minBounds.X + 0.9) + 1;
                _resultSize.Y = (int)(_maxBounds.Y - _minBounds.Y + 0.9) + 1;

                // The bounding-box minimum is taken off the M13 and M23 terms, so the box's lowest
                // corner lands at output (0,0) before the matrix is inverted.
                _invTransformation = Transformation;
                _invTransformation.M13 -= _minBounds.X;
                _invTransformation.M23 -= _minBounds.Y;

                // Inverted because ApplyToPlane maps each output pixel back into the source,
                // rather than pushing source pixels forward.
                _invTransformation = _invTransformation.Invert();
            }
            else
            {
                _resultSize = DstBitmapSize;
                // No shift here, so any part that maps to negative coordinates or past the given
                // size is cut off.
                _invTransformation = Transformation.Invert();
            }
        }

        public override void Apply()
        {
            var srcBmp = GetSource();
            // Must run before base.Apply, because ApplyToPlane sizes its planes from _resultSize.
            PrepareTransformation(srcBmp.Width, srcBmp.Height);
            base.Apply();
        }

        /// <summary>
        /// Each destination pixel is sampled bilinearly where the inverse transformation puts it
        /// in the source; outside the source it is 0.
        /// </summary>
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(_resultSize.X, _resultSize.Y);
            System.Threading.Tasks.Parallel.For(0, dstPlane.Height, y =>
            {
                for (int x = 0; x < dstPlane.Width; x++)
                {
                    Vector2f p = _invTransformation.Transform(new Vector2f(x, y));
                    // Accepts points inside the rectangle spanned by the first and last pixel
                    // centres.
                    bool inside = p.X >= 0 && p.Y >= 0 && p.X <= srcPlane.Width - 1 && p.Y <= srcPlane.Height - 1;
                    dstPlane[x, y] = inside ? srcPlane.GetPixelInterpolate(p.X, p.Y) : 0;
                }
            });
        }
    }
}
