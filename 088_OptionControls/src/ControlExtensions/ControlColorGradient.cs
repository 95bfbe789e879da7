/*
 * Draws a bar shaded between two colours, with a triangle marker on each side, and turns mouse
 * drags into a value from 0 to 255. Setting Value, the colours or Orientation only repaints.
 * OnPaint maps Value to a pixel along the inset Bar rectangle, and Pick maps a pointer position
 * back along that same rectangle. A left-button press starts tracking, each move while tracking
 * picks a value, and releasing any button stops tracking.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// A bar shading from MinColor to MaxColor (vertical: MaxColor at the top) with a marker at
    /// Value (0-255). Clicking or dragging sets Value and raises ValueChanged; setting Value only
    /// moves the marker.
    /// </summary>
    public class ControlColorGradient : Control
    {
        private int _value;
        private Color _minColor = Color.Black;
        private Color _maxColor = Color.White;
        private Orientation _orientation = Orientation.Horizontal;
        /// <summary>
        /// True only between a left-button press and the next mouse up; Pick ignores moves
        /// otherwise, so hovering or dragging with the right button changes nothing.
        /// </summary>
        private bool _tracking;

        public ControlColorGradient()
        {
            // ResizeRedraw repaints on every size change, since Bar and the marker positions are
            // computed from ClientSize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
        }

        public event Ui.IndexEventHandler ValueChanged;

        public Orientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; Invalidate(); }
        }

        public int Value
        {
            get { return _value; }
            // Clamping pulls dragged positions beyond either end of the bar back to 0 or 255;
            // setting the value here raises no event.
            set { _value = Ui.Clamp(value, 0, 255); Invalidate(); }
        }

        public Color MinColor
        {
            get { return _minColor; }
            set { _minColor = value; Invalidate(); }
        }

        public Color MaxColor
        {
            get { return _maxColor; }
            set { _maxColor = value; Invalidate(); }
        }

        private bool Vertical
        {
            get { return _orientation == Orientation.Vertical; }
        }

        /// <summary>The bar, inset to leave room for the marker triangles.</summary>
        private Rectangle Bar
        {
            get
            {
                // On the cross axis the bar starts 4 px in and leaves 5 px at the far side, room
                // for the 3 px triangles; Math.Max keeps each side at least 1 so Pick never
                // divides by zero on a tiny control.
                return Vertical
                    ? new Rectangle(4, 3, Math.Max(1, ClientSize.Width - 9), Math.Max(1, ClientSize.Height - 7))
                    : new Rectangle(3, 4, Math.Max(1, ClientSize.Width - 7), Math.Max(1, ClientSize.Height - 9));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle bar = Bar;
            using (var checker = new HatchBrush(HatchStyle.SmallCheckerBoard, Color.LightGray, Color.White))
            using (var brush = Vertical
                ? new LinearGradientBrush(new Point(0, bar.Bottom + 1), new Point(0, bar.Top - 1), _minColor, _maxColor)
                : new LinearGradientBrush(new Point(bar.Left - 1, 0), new Point(bar.Right + 1, 0), _minColor, _maxColor))
            {
                // The checkerboard goes down first so a translucent MinColor or MaxColor shows
                // over it.
                e.Graphics.FillRectangle(checker, bar);
                e.Graphics.FillRectangle(brush, bar);
            }
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bar);
            Brush marker = Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText;
            if (Vertical)
            {
                // Value 0 sits at bar.Bottom and 255 at bar.Top; for example, with Top 3 and
                // Height 100, Value 255 gives y = 103 - 100 = 3. Integer division truncates the
                // result.
                int y = bar.Bottom - _value * bar.Height / 255;
                e.Graphics.FillPolygon(marker, new[] { new Point(0, y - 3), new Point(3, y), new Point(0, y + 3) });
                int r = ClientSize.Width - 1;
                e.Graphics.FillPolygon(marker, new[] { new Point(r, y - 3), new Point(r - 3, y), new Point(r, y + 3) });
            }
            else
            {
                // Value 0 sits at the left edge and 255 at the right; with Left 3 and Width 100,
                // Value 51 gives 3 + 5100 / 255 = 23.
                int x = bar.Left + _value * bar.Width / 255;
                e.Graphics.FillPolygon(marker, new[] { new Point(x - 3, 0), new Point(x, 3), new Point(x + 3, 0) });
                int b = ClientSize.Height - 1;
                e.Graphics.FillPolygon(marker, new[] { new Point(x - 3, b), new Point(x, b - 3), new Point(x + 3, b) });
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _tracking = e.Button == MouseButtons.Left;
            Pick(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Pick(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _tracking = false;
        }

        private void Pick(Point p)
        {
            if (!_tracking)
                return;
            Rectangle bar = Bar;
            // This is the inverse of the paint mapping. With Left 3 and Width 100, x = 53 gives 50
            // * 255 / 100 = 127. Points past the ends give negative values or values above 255,
            // which the Value setter clamps.
            Value = Vertical ? (bar.Bottom - p.Y) * 255 / bar.Height : (p.X - bar.Left) * 255 / bar.Width;
            // Raised on every tracked move, even when the clamped value has not changed.
            if (ValueChanged != null)
                ValueChanged(this, new Ui.IndexEventArgs(_value));
        }
    }
}
