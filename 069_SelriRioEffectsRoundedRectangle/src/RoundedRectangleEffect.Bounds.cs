/*
 * Computes the rectangle spanned by two corner points, ul and lr, in two ways. The legacy form
 * keeps the signed span and adds width or height to each nonzero side. The newer form is used when
 * fill or outline uses a linear gradient and the primary and secondary colors differ. It rounds
 * the span to whole pixels and clips it to 0..width and 0..height; otherwise it snaps the X
 * corners and defers to the legacy form.
 */
namespace SelriRio.Effects.RoundedRectangle
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.PropertySystem;

    partial class RoundedRectangleEffect : Effect
    {
        /// <summary>
        /// Decides how a clipped gradient rectangle is reported: SizeOnly returns the clipped box,
        /// PositionAndSize moves its origin back and grows it by the size change.
        /// </summary>
        private Gradient_grow gradient_grow = Gradient_grow.SizeOnly;

        /// <summary>
        /// Example: ul (10,10), lr (60,40), width 3, height 3 gives size (53, 33); a negative span
        /// adds one less, so an X span of -50 gives -48, and a zero span adds nothing.
        /// </summary>
        private static RectangleF GetLagacyRoundedRectangleBounds(PointF ul, PointF lr, float width, float height)
        {
            //[Compatibility]
            float lgc_ullrX = 0;
            float lgc_ullrY = 0;
            float lgc_lrLenX = lr.X - ul.X;
            float lgc_lrLenY = lr.Y - ul.Y;
            if (lgc_lrLenX != 0)
            {
                if (lgc_lrLenX > 0)
                {
                    lgc_ullrX = width;
                }
                else
                {
                    lgc_ullrX = width - 1;
                }
            }
            if (lgc_lrLenY != 0)
            {
                if (lgc_lrLenY > 0)
                {
                    lgc_ullrY = height;
                }
                else
                {
                    lgc_ullrY = height - 1;
                }
            }
            return new RectangleF(ul, new SizeF(lr.X - ul.X + lgc_ullrX, lr.Y - ul.Y + lgc_ullrY));
        }

        private RectangleF GetNewRoundedRectangleBounds(PointF ul, PointF lr, float width, float height, BrushType fill_brush_type, BrushType outline_brush_type)
        {
            if (((fill_brush_type == BrushType.LinearGradient) && EnvironmentParameters.PrimaryColor != EnvironmentParameters.SecondaryColor) ||
                    ((outline_brush_type == BrushType.LinearGradient) && EnvironmentParameters.PrimaryColor != EnvironmentParameters.SecondaryColor))
            {
                float lgc_lrLenX = lr.X - ul.X;
                float lgc_lrLenY = lr.Y - ul.Y;
                int ret_x;
                int ret_y;
                int ret_w;
                int ret_h;
                // Spans are rounded half away from zero; a negative span also moves the truncated
                // origin one pixel to the right.
                if (lgc_lrLenX > 0)
                {
                    ret_x = (int)ul.X;
                    ret_w = (int)(lgc_lrLenX + 0.5f);
                }
                else
                {
                    ret_x = (int)ul.X + 1;
                    ret_w = (int)(lgc_lrLenX - 0.5f);
                }
                if (lgc_lrLenY > 0)
                {
                    ret_y = (int)ul.Y;
                    ret_h = (int)(lgc_lrLenY + 0.5f);
                }
                else
                {
                    ret_y = (int)ul.Y + 1;
                    ret_h = (int)(lgc_lrLenY - 0.5f);
                }
                int ret_w_intrinsic = (int)width;
                int ret_h_intrinsic = (int)height;

                // constrain left and right/X
                if (ret_x < 0)
                {
                    ret_w += ret_x;
                    ret_x = 0;
                }
                if (ret_w < 0)
                {
                    ret_x += ret_w;
                    ret_w = -ret_w;
                }
                // The size change is measured before the right-edge clip. Example: ul.X 90, lr.X
                // 120, width 100 gives x 90, w 30 and a change of -70, and the clip then cuts w to
                // 10.
                int intrinsic_sizeChangeX = ret_w - ret_w_intrinsic;
                if (ret_x + ret_w > ret_w_intrinsic)
                {
                    ret_w -= ret_x + ret_w - ret_w_intrinsic;
                }

                // constrain top and bottom/Y
                if (ret_y < 0)
                {
                    ret_h += ret_y;
                    ret_y = 0;
                }
                if (ret_h < 0)
                {
                    ret_y += ret_h;
                    ret_h = -ret_h;
                }
                int intrinsic_sizeChangeY = ret_h - ret_h_intrinsic;
                if (ret_y + ret_h > ret_h_intrinsic)
                {
                    ret_h -= ret_y + ret_h - ret_h_intrinsic;
                }

                if (intrinsic_sizeChangeX != 0
                        || intrinsic_sizeChangeY != 0)
                {
                    if (gradient_grow == Gradient_grow.SizeOnly)
                    {
                        return new RectangleF(ret_x, ret_y, ret_w, ret_h);
                    }
                    else if (gradient_grow == Gradient_grow.PositionAndSize)
                    {
                        return new RectangleF(ret_x - intrinsic_sizeChangeX, ret_y - intrinsic_sizeChangeY, ret_w + intrinsic_sizeChangeX, ret_h + intrinsic_sizeChangeY);
                    }
                }
                return new RectangleF(ret_x, ret_y, ret_w, ret_h);
            }
            else
            {
                // Steps ul.X up and lr.X down until the truncated X span no longer exceeds the
                // original X span, then uses the legacy bounds on the snapped corners.
                for (float newULX = ul.X, newLRX = lr.X + 0.5f;; ++newULX, --newLRX)
                {
                    // Example: ul.X 10.3, lr.X 20.6 (span 10.3): the first test, 21 - 10 = 11,
                    // fails; next newULX 11.3 and newLRX 20.1 give 20 - 11 = 9, which passes. Each
                    // step shrinks the truncated span by two, so the loop ends.
                    if ((int)newLRX - (int)newULX <= lr.X - ul.X)
                    {
                        return GetLagacyRoundedRectangleBounds(new PointF(newULX, ul.Y), new PointF((int)newLRX, lr.Y), width, height);
                    }
                }
            }
        }
    }



}
