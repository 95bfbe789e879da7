/*
 * Renders a rounded rectangle, filled, outlined or both, into the active selection as a plug-in
 * effect. OnSetRenderInfo hands the token to GenerateSurface, which copies the source image into a
 * private buffer surface and draws the shape there with GDI+, clipped to the selection. Render
 * draws nothing itself: it copies the requested regions into the destination, from the buffer or,
 * when the dialog's show_original flag is set, from the source. The surface fields and the last
 * token are shared between these two steps, so Render relies on GenerateSurface having run first.
 * CreateRoundedRectangleGraphicsPath supplies the shape as four corners joined into one closed
 * path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using PaintDotNet;
using PaintDotNet.Effects;

namespace SelriRio.Effects.RoundedRectangle
{
    [PluginSupportInfo(typeof(PluginSupportInfo))]
    internal partial class RoundedRectangleEffect
        : Effect
    {
        /// <summary>
        /// Held for the whole of GenerateSurface, so one call cannot replace or dispose the buffer
        /// while another is drawing into it or comparing tokens.
        /// </summary>
        private Object the_lock = new Object ();
        public static string StaticName
        {
            get
            {
                return "Rounded Rectangle";
            }
        }

        /// <summary>
        /// Loads an embedded resource named relative to this type's namespace; on failure the
        /// exception message is shown in a message box and null is returned, and that null reaches
        /// the base constructor as the icon.
        /// </summary>
        public static Bitmap StaticIcon
        {
            get
            {
                Bitmap icon = null;
                try
                {
                    icon = new Bitmap (typeof (RoundedRectangleEffect),
                                               "RoundedRectangle.Icon.png");
                }
                catch (Exception e)
                {
                    MessageBox.Show (e.Message);
                }
                return icon;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }
        
        /// <summary>
        /// Only buffer_render_args is owned here: it holds the private Surface and the Graphics
        /// that draws on it, and buffer_surface points at its surface. src_surface and dst_surface
        /// are the host's surfaces kept from the last GenerateSurface call for Render to use.
        /// </summary>
        private RenderArgs buffer_render_args = null;
        private Surface buffer_surface = null;
        private Surface src_surface = null;
        private Surface dst_surface = null;
        
        /// <summary>
        /// The settings the current buffer was built from, compared with each incoming token to
        /// skip redundant redraws; a default token before the first generation.
        /// </summary>
        private RoundedRectangleToken parameters = new RoundedRectangleToken ();

        public RoundedRectangleEffect ()
            : base (StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        ~RoundedRectangleEffect ()
        {
            DisposeAll ();
        }

        /// <summary>
        /// Disposes only the RenderArgs and clears the field, so a second call does nothing; any
        /// exception from Dispose is swallowed. The surface fields are not cleared here and are
        /// reassigned on the next generation.
        /// </summary>
        private void DisposeAll ()
        {
            try
            {
                if (buffer_render_args != null)
                {
                    buffer_render_args.Dispose ();
                    buffer_render_args = null;
                }
            }
            catch
            {
                return;
            }
        }

        public override EffectConfigDialog CreateConfigDialog ()
        {
            return new RoundedRectangleDialog ();
        }

        /// <summary>
        /// Only a RoundedRectangleToken starts generation; any other token, or null, goes straight
        /// to the base implementation.
        /// </summary>
        protected override void OnSetRenderInfo (EffectConfigToken parameters,
                                                 RenderArgs dstArgs,
                                                 RenderArgs srcArgs)
        {
            if (parameters != null && parameters is RoundedRectangleToken)
            {
                GenerateSurface ((RoundedRectangleToken) parameters, dstArgs, srcArgs);
            }
            base.OnSetRenderInfo (parameters, dstArgs, srcArgs);
        }

        /// <summary>
        /// Copies only the regions rois[startIndex] through rois[startIndex + length - 1]. All
        /// drawing already happened in GenerateSurface, so each region is a straight copy from
        /// either the source or the buffer, chosen by the static show_original flag.
        /// </summary>
        public override void Render (EffectConfigToken parameters,
                                     RenderArgs dstArgs,
                                     RenderArgs srcArgs,
                                     Rectangle[] rois,
                                     int startIndex,
                                     int length)
        {
            if (RoundedRectangleDialog.show_original)
            {
                dst_surface.CopySurface (src_surface,
                                                 rois,
                                                 startIndex,
                                                 length);
            }
            else
            {
                dst_surface.CopySurface (buffer_surface,
                                                 rois,
                                                 startIndex,
                                                 length);
            }
        }

        /// <summary>
        /// Builds the buffer image for a token in this order: copy the source, set rendering
        /// quality, work out brush width and per-corner radii, shrink the rectangle for the
        /// outline, fit the radii to its size, then fill and stroke the rounded path. The
        /// selection's bounding box is the rectangle drawn, and the selection region itself is the
        /// clip.
        /// </summary>
        private void GenerateSurface (RoundedRectangleToken parameters,
                                      RenderArgs dstArgs,
                                      RenderArgs srcArgs)
        {
            lock (the_lock)
            {
                // The overloaded == compares every setting, so a different token object with
                // identical settings also returns early and the existing buffer is reused.
                if (buffer_render_args != null
                    && this.parameters == parameters)
                {
                    return;
                }
                // With fill and outline both off the buffer is rebuilt as the plain source.
                this.parameters = parameters;
                try
                {
                    DisposeAll ();
                    // If the viewable size of the buffer bitmap is
                    // smaller than the size of the actual bitmap then
                    // a new bitmap needs to be created so that when
                    // the final surface is generated it completely
                    // covers the image
                    buffer_render_args = new RenderArgs(new Surface(srcArgs.Size));
                    buffer_surface = buffer_render_args.Surface;
                    src_surface = srcArgs.Surface;
                    dst_surface = dstArgs.Surface;

                    // Copy the source to the temporary surface so
                    // that the Effect.Render has something sensible
                    // to render even if nothing has changed but
                    // focus
                    buffer_surface.CopySurface(src_surface);

                    
                    // Width with which the outline is drawn
                    float brush_width;
                    // When the dialog's static CtrlF flag is set, the host's current brush width
                    // replaces the width stored in the token.
                    if (RoundedRectangleDialog.CtrlF)
                    {
                        brush_width = EnvironmentParameters.BrushWidth;
                    }
                    else
                    {
                        brush_width = parameters.brush_width;
                    }
                    
                    Color primary = EnvironmentParameters.PrimaryColor.ToColor ();
                    Color secondary = EnvironmentParameters.SecondaryColor.ToColor ();

                    // Copy across settings to the renderer
                    buffer_render_args.Graphics.CompositingQuality = CompositingQuality.HighQuality;
                    buffer_render_args.Graphics.InterpolationMode = InterpolationMode.High;
                    buffer_render_args.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    
                    // Anti-aliasing only changes smoothing and text hints; the compositing,
                    // interpolation and pixel offset settings above apply either way.
                    if (parameters.antialias)
                    {
                        buffer_render_args.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                        buffer_render_args.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                    }
                    else
                    {
                        buffer_render_args.Graphics.SmoothingMode = SmoothingMode.None;
                        buffer_render_args.Graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
                    }
                    
                    // A pen strokes centered on its path, so half the width falls on each side;
                    // this half is what the rectangle and radii are pulled in by when outlining.
                    float brushRadius = brush_width / 2.0f;
                    // The selection's integer bounding box is both the rectangle drawn and the
                    // span of any gradient brush, while the clip keeps every later drawing call
                    // inside the selection itself, even when it is not rectangular.
                    PdnRegion region = EnvironmentParameters.GetSelection (srcArgs.Bounds);
                    RectangleF rectFBounds = (RectangleF) region.GetBoundsInt ();
                    RectangleF draw_bounds = rectFBounds;
                    buffer_render_args.Graphics.SetClip (region.GetRegionReadOnly (),
                                                         CombineMode.Replace);

                    float corner_radius_topleft_x,
                          corner_radius_topleft_y,
                          corner_radius_topright_x,
                          corner_radius_topright_y,
                          corner_radius_bottomleft_x,
                          corner_radius_bottomleft_y,
                          corner_radius_bottomright_x,
                          corner_radius_bottomright_y;
                    
                    // Cache the sliders
                    if (parameters.independent_radii)
                    {
                        // With sync on for a corner, its vertical radius copies the horizontal
                        // one, so that corner is circular: sync_topleft with
                        // corner_radius_topleft_x 30 ignores corner_radius_topleft_y and uses 30
                        // for both.
                        corner_radius_topleft_x = parameters.corner_radius_topleft_x;
                        corner_radius_topleft_y = parameters.sync_topleft ? parameters.corner_radius_topleft_x : parameters.corner_radius_topleft_y;

                        corner_radius_topright_x = parameters.corner_radius_topright_x;
                        corner_radius_topright_y = parameters.sync_topright ? parameters.corner_radius_topright_x : parameters.corner_radius_topright_y;

                        corner_radius_bottomleft_x = parameters.corner_radius_bottomleft_x;
                        corner_radius_bottomleft_y = parameters.sync_bottomleft ? parameters.corner_radius_bottomleft_x : parameters.corner_radius_bottomleft_y;

                        corner_radius_bottomright_x = parameters.corner_radius_bottomright_x;
                        corner_radius_bottomright_y = parameters.sync_bottomright ? parameters.corner_radius_bottomright_x : parameters.corner_radius_bottomright_y;
                    }
                    else
                    {
                        // Without independent radii every corner uses corner_radius_topleft_x for
                        // both axes, and all other radius fields are ignored.
                        corner_radius_topleft_x =
                        corner_radius_topleft_y =
                        corner_radius_topright_x =
                        corner_radius_topright_y =
                        corner_radius_bottomleft_x =
                        corner_radius_bottomleft_y =
                        corner_radius_bottomright_x =
                        corner_radius_bottomright_y = parameters.corner_radius_topleft_x;
                    }
                    
                    // The draw rectangle needs to be a bit smaller so
                    // that the outline is fully inside the selection
                    // area and the corners need to be adjusted to
                    // match
                    if (parameters.outline)
                    {
                        // Example: a 100 x 50 selection at (0,0) with brush width 4 becomes (2, 2,
                        // 96, 46), and a radius of 20 becomes 18. A radius below brushRadius goes
                        // negative here; ConstrainScale below raises it to 0, giving a square
                        // corner.
                        draw_bounds.Inflate (-brushRadius, -brushRadius);
                        corner_radius_topleft_x -= brushRadius;
                        corner_radius_topleft_y -= brushRadius;
                        
                        corner_radius_topright_x -= brushRadius;
                        corner_radius_topright_y -= brushRadius;
                        
                        corner_radius_bottomleft_x -= brushRadius;
                        corner_radius_bottomleft_y -= brushRadius;

                        corner_radius_bottomright_x -= brushRadius;
                        corner_radius_bottomright_y -= brushRadius;
                    }
                    
                    // Make sure that neither any edges nor halves of
                    // that edge's corners overlap.
                    Helper.ConstrainScale(ref corner_radius_topleft_x, ref corner_radius_topright_x, draw_bounds.Width - 1);
                    Helper.ConstrainScale(ref corner_radius_bottomleft_x, ref corner_radius_bottomright_x, draw_bounds.Width - 1);

                    Helper.ConstrainScale(ref corner_radius_topleft_y, ref corner_radius_bottomleft_y, draw_bounds.Height - 1);
                    Helper.ConstrainScale(ref corner_radius_topright_y, ref corner_radius_bottomright_y, draw_bounds.Height - 1);

                    // And now onto the real work

                    // Declare these up here so we can dispose them
                    // after the fill/outline drawing block
                    Brush fillBrush = null;
                    Pen outlinePen = null;
                    Brush outlineBrush = null;
                    GraphicsPath path = null;
                    GraphicsPath tempPath = null;
                    
                    try
                    {
                        // Brush types map to the primary color, the secondary color or a
                        // primary-to-secondary gradient; any other value gets a red and white
                        // hatch.
                        if (parameters.fill)
                        {
                            if (parameters.fill_brush_type == BrushType.SolidPrimary)
                            {
                                fillBrush = new SolidBrush(primary);
                            }
                            else if (parameters.fill_brush_type == BrushType.SolidSecondary)
                            {
                                fillBrush = new SolidBrush(secondary);
                            }
                            else if (parameters.fill_brush_type == BrushType.LinearGradient)
                            {
                                // GDI+ measures gradient angles clockwise, so subtracting from 360
                                // turns the stored angle counterclockwise: the default 45 becomes
                                // 315.
                                if (parameters.fill_linear_gradient_mode == LinearGradientModeEx.Angle)
                                {
                                    fillBrush = new LinearGradientBrush(rectFBounds,
                                                                        primary,
                                                                        secondary,
                                                                        360.0f - parameters.fill_brush_angle);
                                }
                                else
                                {
                                    // Any other mode is cast by its numeric value to a GDI+
                                    // LinearGradientMode.
                                    fillBrush = new LinearGradientBrush(rectFBounds,
                                                                        primary,
                                                                        secondary,
                                                                        (LinearGradientMode) parameters.fill_linear_gradient_mode);
                                }
                            }
                            else
                            {
                                fillBrush = new HatchBrush(HatchStyle.BackwardDiagonal,
                                                           Color.Red,
                                                           Color.White);
                            }
                        }

                        if (parameters.outline)
                        {
                            if (parameters.outline_brush_type == BrushType.SolidPrimary)
                            {
                                outlineBrush = new SolidBrush(primary);
                            }
                            else if (parameters.outline_brush_type == BrushType.SolidSecondary)
                            {
                                outlineBrush = new SolidBrush(secondary);
                            }
                            else if (parameters.outline_brush_type == BrushType.LinearGradient)
                            {
                                if (parameters.outline_linear_gradient_mode == LinearGradientModeEx.Angle)
                                {
                                    outlineBrush = new LinearGradientBrush(rectFBounds,
                                                                           primary,
                                                                           secondary,
                                                                           360.0f - parameters.outline_brush_angle);
                                }
                                else
                                {
                                    outlineBrush = new LinearGradientBrush(rectFBounds,
                                                                           primary,
                                                                           secondary,
                                                                           (LinearGradientMode) parameters.outline_linear_gradient_mode);
                                }
                            }
                            else
                            {
                                outlineBrush = new HatchBrush(HatchStyle.BackwardDiagonal,
                                                              Color.Red,
                                                              Color.White);
                            }
                            // The pen paints through the outline brush at the full brush width;
                            // the fill-and-outline step below narrows it temporarily.
                            outlinePen = new Pen(outlineBrush, brush_width);
                        }

                        // The path follows the possibly shrunken draw_bounds, while both gradient
                        // brushes span rectFBounds, so fill and outline gradients share one
                        // extent.
                        path = CreateRoundedRectangleGraphicsPath (draw_bounds,
                                                                   corner_radius_topleft_x,
                                                                   corner_radius_topleft_y,
                                                                   corner_radius_topright_x,
                                                                   corner_radius_topright_y,
                                                                   corner_radius_bottomleft_x,
                                                                   corner_radius_bottomleft_y,
                                                                   corner_radius_bottomright_x,
                                                                   corner_radius_bottomright_y);

                        // Draw a seperate fill to ensure that no
                        // rendering artifacts appear on the outside
                        // or inside of the outline.
                        if (parameters.fill && parameters.outline)
                        {
                            // The pen is narrowed by twice fill_overlap and the path widened with
                            // it, giving a band centered on the path. Example: brush width 6 and
                            // overlap 1 give a 4-wide band reaching 2 inside the path, while the
                            // outline's inner edge lies 3 inside, so the fill extends 1 pixel
                            // under the outline. The original width is saved in ow and restored
                            // afterwards.
                            float ow = outlinePen.Width;
                            outlinePen.Width -= parameters.fill_overlap + parameters.fill_overlap;
                            tempPath = (GraphicsPath) path.Clone ();

                            Matrix matrix = new Matrix();                            
                            tempPath.Widen (outlinePen, matrix, 0.01f);
                            matrix.Dispose () ;
                            matrix = null;

                            // The band is added to the bounding rectangle with alternate fill, so
                            // it is cut out of the fill area. The clip then intersects with the
                            // path's interior and also excludes the band, leaving only the
                            // interior within the band to fill.
                            GraphicsPath bounds = new GraphicsPath();
                            bounds.AddRectangle (rectFBounds);
                            bounds.FillMode = FillMode.Alternate;
                            bounds.AddPath (tempPath, false);
                            buffer_render_args.Graphics.SetClip (path, CombineMode.Intersect);
                            buffer_render_args.Graphics.SetClip (tempPath, CombineMode.Exclude);
                            buffer_render_args.Graphics.FillPath (fillBrush, bounds);
                            bounds.Dispose () ;
                            bounds = null;

                            // Restoring the width matters because the same pen draws the outline
                            // below, and replacing the clip brings back the plain selection clip
                            // for it.
                            outlinePen.Width = ow;
                            buffer_render_args.Graphics.SetClip (region.GetRegionReadOnly (),
                                                                 CombineMode.Replace);
                        }
                        else if (parameters.fill)
                        {
                            buffer_render_args.Graphics.FillPath (fillBrush, path);
                        }
                        
                        if (parameters.outline)
                        {
                            // The outline is stroked last, so it covers the edge of any fill drawn
                            // above.
                            buffer_render_args.Graphics.DrawPath (outlinePen, path);
                        }
                    }
                    finally
                    {
                        // Clear up resources
                        try { if (fillBrush != null) { fillBrush.Dispose(); fillBrush = null; } } catch {}
                        // Each disposal sits in its own try, so one failure cannot stop the others
                        // from being released.
                        try { if (outlineBrush != null) { outlineBrush.Dispose(); outlineBrush = null; } } catch {}
                        try { if (outlinePen != null) { outlinePen.Dispose(); outlinePen = null; } } catch {}
                        try { if (path != null) { path.Dispose(); path = null; } } catch {}
                        try { if (tempPath != null) { tempPath.Dispose(); tempPath = null; } } catch {}
                    }
                }
                catch
                {
                    // Any exception during generation is swallowed; the buffer keeps whatever was
                    // copied or drawn before it, and Render copies that.
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the four corners clockwise from top-left. Each is a quarter of the ellipse in a box
        /// 2 * radius_x wide and 2 * radius_y tall, pushed into that corner of draw_bounds. Radii
        /// are used as given; the caller fits them through ConstrainScale.
        /// </summary>
        private GraphicsPath CreateRoundedRectangleGraphicsPath (RectangleF draw_bounds,
                                                float corner_radius_topleft_x,
                                                float corner_radius_topleft_y,
                                                float corner_radius_topright_x,
                                                float corner_radius_topright_y,
                                                float corner_radius_bottomleft_x,
                                                float corner_radius_bottomleft_y,
                                                float corner_radius_bottomright_x,
                                                float corner_radius_bottomright_y)
        {
            GraphicsPath path = null;

            
            RectangleF corner_top_left = new RectangleF(
                draw_bounds.X,
                draw_bounds.Y,
                2.0f * corner_radius_topleft_x,
                2.0f * corner_radius_topleft_y);

            path = new GraphicsPath ();
                    
            // A zero-size box cannot hold an arc, so a zero-length line puts the exact corner
            // point into the path, keeping that corner square.
            if (corner_top_left.Width == 0 || corner_top_left.Height == 0)
            {
                path.AddLine (corner_top_left.Left, corner_top_left.Top,
                                  corner_top_left.Left, corner_top_left.Top);
            }
            else
            {
                // Example: draw_bounds (10, 10, 100, 50) with radius 20 gives box (10, 10, 40, 40)
                // and an arc from 180 to 270 degrees, running from (10, 30) to (30, 10).
                path.AddArc (corner_top_left, 180, 90);
            }

            RectangleF corner_top_right = corner_top_left; 
            // The box keeps the top edge inherited from the top-left box and is moved so its right
            // side meets draw_bounds.Right: with the example above and radius 20 it starts at 110
            // - 40 = 70.
            corner_top_right.X = draw_bounds.Right - 2.0f * corner_radius_topright_x;

            corner_top_right.Width = 2.0f * corner_radius_topright_x;
            corner_top_right.Height = 2.0f * corner_radius_topright_y;
            if (corner_top_right.Width == 0 || corner_top_right.Height == 0)
            {
                path.AddLine (corner_top_right.Right, corner_top_right.Top,
                                  corner_top_right.Right, corner_top_right.Top);
            }
            else
            {
                path.AddArc (corner_top_right, 270, 90);
            }

            RectangleF corner_bottom_right = corner_top_right;
            // Both X and Y are recomputed so the box's right and bottom sides meet those of
            // draw_bounds.
            corner_bottom_right.X = draw_bounds.Right - 2.0f * corner_radius_bottomright_x;
            corner_bottom_right.Y = draw_bounds.Bottom - 2.0f * corner_radius_bottomright_y;

            corner_bottom_right.Width = 2.0f * corner_radius_bottomright_x;
            corner_bottom_right.Height = 2.0f * corner_radius_bottomright_y;
            if (corner_bottom_right.Width == 0 || corner_bottom_right.Height == 0)
            {
                path.AddLine (corner_bottom_right.Right, corner_bottom_right.Bottom,
                                  corner_bottom_right.Right, corner_bottom_right.Bottom);
            }
            else
            {
                path.AddArc(corner_bottom_right, 0, 90);
            }

            RectangleF corner_bottom_left = corner_bottom_right;
            corner_bottom_left.X = draw_bounds.X;
            corner_bottom_left.Y = draw_bounds.Bottom - 2.0f * corner_radius_bottomleft_y;

            corner_bottom_left.Width = 2.0f * corner_radius_bottomleft_x;
            corner_bottom_left.Height = 2.0f * corner_radius_bottomleft_y;
            if (corner_bottom_left.Width == 0 || corner_bottom_left.Height == 0)
            {
                path.AddLine (corner_bottom_left.Left, corner_bottom_left.Bottom,
                                  corner_bottom_left.Left, corner_bottom_left.Bottom);
            }
            else
            {
                path.AddArc (corner_bottom_left, 90, 90);
            }
            // Within one figure GDI+ joins each arc or point to the previous one with a straight
            // segment, producing the top, right and bottom edges; closing the figure adds the left
            // edge back to the start.
            path.CloseAllFigures ();

            return path;
        }
    }
}
