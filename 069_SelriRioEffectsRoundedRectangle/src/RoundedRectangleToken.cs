/*
 * Holds every setting of the rounded rectangle effect as fields, with value equality, a copy
 * constructor and defaults. Cloning goes through the copy constructor, and equality compares the
 * same fields, which lets the renderer skip rebuilding its buffer when a token with identical
 * settings arrives. A new field must also go into IsEqual and the copy constructor. Otherwise
 * changes to it are lost on cloning and ignored by that comparison.
 */
namespace SelriRio.Effects.RoundedRectangle
{
    using System.Security.Permissions;
    using PaintDotNet.Effects;

    internal class RoundedRectangleToken : EffectConfigToken
    {
        /// <summary>
        /// When false, the renderer uses only corner_radius_topleft_x, for every corner and axis.
        /// </summary>
        internal bool independent_radii;
        /// <summary>
        /// Each sync flag makes its corner's y radius follow its x radius when radii are
        /// independent.
        /// </summary>
        internal bool sync_topleft;
        internal bool sync_topright;
        internal bool sync_bottomleft;
        internal bool sync_bottomright;
        /// <summary>
        /// Radii are whole pixels here and become floats only in the renderer, where they may be
        /// shrunk.
        /// </summary>
        internal int corner_radius_topleft_x;
        internal int corner_radius_topleft_y;
        internal int corner_radius_topright_x;
        internal int corner_radius_topright_y;
        internal int corner_radius_bottomleft_x;
        internal int corner_radius_bottomleft_y;
        internal int corner_radius_bottomright_x;
        internal int corner_radius_bottomright_y;
        internal bool fill;
        internal bool outline;
        internal BrushType fill_brush_type;
        internal BrushType outline_brush_type;
        internal LinearGradientModeEx fill_linear_gradient_mode;
        internal LinearGradientModeEx outline_linear_gradient_mode;
        /// <summary>
        /// Angles are used only by the Angle gradient mode and are applied as 360 minus the value.
        /// </summary>
        internal float fill_brush_angle;
        internal float outline_brush_angle;
        /// <summary>
        /// How far, in pixels, the fill reaches under the outline's inner edge when both are drawn;
        /// the pen used to cut the fill is narrowed by twice this value.
        /// </summary>
        internal float fill_overlap;
        /// <summary>
        /// Full outline width in pixels; the renderer pulls the shape in by half of it.
        /// </summary>
        internal float brush_width;
        internal bool antialias;

        /// <summary>
        /// True only for another RoundedRectangleToken whose every setting matches; base class
        /// state is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is RoundedRectangleToken && RoundedRectangleToken.IsEqual(this, (RoundedRectangleToken)obj);
        }

        /// <summary>
        /// Floats are compared exactly, so 1.0 and 1.0000001 count as different settings.
        /// </summary>
        private static bool IsEqual(RoundedRectangleToken a, RoundedRectangleToken b)
        {
            return a.independent_radii == b.independent_radii
                   && a.sync_topleft == b.sync_topleft
                   && a.sync_topright == b.sync_topright
                   && a.sync_bottomleft == b.sync_bottomleft
                   && a.sync_bottomright == b.sync_bottomright
                   && a.corner_radius_topleft_x == b.corner_radius_topleft_x
                   && a.corner_radius_topleft_y == b.corner_radius_topleft_y
                   && a.corner_radius_topright_x == b.corner_radius_topright_x
                   && a.corner_radius_topright_y == b.corner_radius_topright_y
                   && a.corner_radius_bottomleft_x == b.corner_radius_bottomleft_x
                   && a.corner_radius_bottomleft_y == b.corner_radius_bottomleft_y
                   && a.corner_radius_bottomright_x == b.corner_radius_bottomright_x
                   && a.corner_radius_bottomright_y == b.corner_radius_bottomright_y
                   && a.fill == b.fill
                   && a.outline == b.outline
                   && a.fill_brush_type == b.fill_brush_type
                   && a.outline_brush_type == b.outline_brush_type
                   && a.fill_linear_gradient_mode == b.fill_linear_gradient_mode
                   && a.outline_linear_gradient_mode == b.outline_linear_gradient_mode
                   && a.fill_brush_angle == b.fill_brush_angle
                   && a.outline_brush_angle == b.outline_brush_angle
                   && a.fill_overlap == b.fill_overlap
                   && a.brush_width == b.brush_width
                   && a.antialias == b.antialias;
        }

        /// <summary>
        /// Two nulls are equal, one null is unequal; otherwise every setting is compared by IsEqual.
        /// </summary>
        public static bool operator ==(RoundedRectangleToken a, RoundedRectangleToken b)
        {
            return object.ReferenceEquals(a, b)
                   || (!object.ReferenceEquals(a, null) && !object.ReferenceEquals(b, null) && RoundedRectangleToken.IsEqual(a, b));
        }

        public static bool operator !=(RoundedRectangleToken a, RoundedRectangleToken b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A new token starts from ResetDefaults rather than all-zero fields.
        /// </summary>
        public RoundedRectangleToken()
            : base()
        {
            this.ResetDefaults();
        }

        /// <summary>
        /// Copies each setting one by one after the base copy. Clone relies on it, and this
        /// constructor does not call ResetDefaults, so a field left out here would come out as 0 or
        /// false in the clone.
        /// </summary>
        protected RoundedRectangleToken(RoundedRectangleToken copy)
            : base(copy)
        {
            this.independent_radii = copy.independent_radii;
            this.sync_topleft = copy.sync_topleft;
            this.sync_topright = copy.sync_topright;
            this.sync_bottomleft = copy.sync_bottomleft;
            this.sync_bottomright = copy.sync_bottomright;
            this.corner_radius_topleft_x = copy.corner_radius_topleft_x;
            this.corner_radius_topleft_y = copy.corner_radius_topleft_y;
            this.corner_radius_topright_x = copy.corner_radius_topright_x;
            this.corner_radius_topright_y = copy.corner_radius_topright_y;
            this.corner_radius_bottomleft_x = copy.corner_radius_bottomleft_x;
            this.corner_radius_bottomleft_y = copy.corner_radius_bottomleft_y;
            this.corner_radius_bottomright_x = copy.corner_radius_bottomright_x;
            this.corner_radius_bottomright_y = copy.corner_radius_bottomright_y;
            this.fill = copy.fill;
            this.outline = copy.outline;
            this.fill_brush_type = copy.fill_brush_type;
            this.outline_brush_type = copy.outline_brush_type;
            this.fill_linear_gradient_mode = copy.fill_linear_gradient_mode;
            this.outline_linear_gradient_mode = copy.outline_linear_gradient_mode;
            this.fill_brush_angle = copy.fill_brush_angle;
            this.outline_brush_angle = copy.outline_brush_angle;
            this.fill_overlap = copy.fill_overlap;
            this.brush_width = copy.brush_width;
            this.antialias = copy.antialias;
        }

        /// <summary>
        /// Returns a separate token with the same settings, which compares equal to this one.
        /// </summary>
        public override object Clone()
        {
            return new RoundedRectangleToken(this);
        }

        /// <summary>
        /// Defaults: filled with a forward-diagonal gradient and no outline. The outline is set to
        /// the primary color at width 2, with fill overlap 1, anti-aliasing on, and angles of 45
        /// and -45 for the Angle mode.
        /// </summary>
        public void ResetDefaults()
        {
            this.ResetRadiiDefaults();
            this.fill = true;
            this.outline = false;
            this.fill_brush_type = BrushType.LinearGradient;
            this.outline_brush_type = BrushType.SolidPrimary;
            this.fill_linear_gradient_mode = LinearGradientModeEx.ForwardDiagonal;
            this.outline_linear_gradient_mode = LinearGradientModeEx.BackwardDiagonal;
            this.fill_brush_angle = 45.0f;
            this.outline_brush_angle = -45.0f;
            this.fill_overlap = 1.0f;
            this.brush_width = 2.0f;
            this.antialias = true;
        }

        /// <summary>
        /// Resets only the radius group: all eight radii 20, every corner synced and one shared
        /// radius, which the renderer reads from corner_radius_topleft_x.
        /// </summary>
        public void ResetRadiiDefaults()
        {
            this.independent_radii = false;
            this.sync_topleft = true;
            this.sync_topright = true;
            this.sync_bottomleft = true;
            this.sync_bottomright = true;
            this.corner_radius_topleft_x = this.corner_radius_topleft_y
                                         = this.corner_radius_topright_x = this.corner_radius_topright_y
                                         = this.corner_radius_bottomleft_x = this.corner_radius_bottomleft_y
                                         = this.corner_radius_bottomright_x = this.corner_radius_bottomright_y
                                         = 20;
        }

    }
}
