/*
 * Renders a hue and saturation wheel into a cached bitmap and turns pointer positions into an
 * HsvColor. The bitmap is built lazily in OnPaint and dropped on resize and on dispose, so it
 * always matches the current Radius. Pick and OnPaint share Center and Radius and flip screen y,
 * so angles grow counter-clockwise. A pick keeps the current colour's value, and tracking works
 * like the gradient bar: a left press starts it and any release ends it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// A hue and saturation wheel: the angle is the hue (0 to the right, counter-clockwise), the
    /// distance from the centre the saturation. Clicking or dragging picks a colour at the current
    /// value and raises ColorChanged; setting HsvColor only moves the marker.
    /// </summary>
    public class ControlColorWheel : Control
    {
        /// <summary>
        /// Starts as white: saturation 0, value 100.
        /// </summary>
        private HsvColor _hsvColor = new HsvColor(0, 0, 100);
        private Bitmap _wheel;
        private bool _tracking;

        public ControlColorWheel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
        }

        public event EventHandler ColorChanged;

        public HsvColor HsvColor
        {
            get { return _hsvColor; }
            set
            {
                if (_hsvColor != value)
                {
                    _hsvColor = value;
                    Invalidate();
                }
            }
        }

        private int Radius
        {
            // Half the shorter side less a 2 px margin, at least 1 so the divisions by Radius stay
            // valid.
            get { return Math.Max(1, Math.Min(ClientSize.Width, ClientSize.Height) / 2 - 2); }
        }

        private Point Center
        {
            get { return new Point(ClientSize.Width / 2, ClientSize.Height / 2); }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (_wheel != null)
            {
                _wheel.Dispose();
                _wheel = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _wheel != null)
            {
                _wheel.Dispose();
                _wheel = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>The wheel at full value, drawn once per size.</summary>
        private Bitmap Wheel()
        {
            // An odd size of 2R + 1 puts the wheel's centre on pixel (R, R).
            int size = Radius * 2 + 1;
            var wheel = new Bitmap(size, size);
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    double dx = x - Radius, dy = Radius - y;
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    // Pixels outside the circle are left unset.
                    if (distance > Radius)
                        continue;
                    // Adding 360 before the modulo moves Atan2's negative angles into 0 to 359;
                    // straight down (dx 0, dy negative) gives -90 + 360 = 270.
                    int hue = (int)((Math.Atan2(dy, dx) * 180 / Math.PI + 360) % 360);
                    // Saturation is the distance as a percentage of Radius, truncated; value is
                    // fixed at 100, so the wheel always shows full brightness.
                    wheel.SetPixel(x, y, new HsvColor(hue, (int)(distance * 100 / Radius), 100).ToColor());
                }
            }
            return wheel;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_wheel == null)
                _wheel = Wheel();
            Point c = Center;
            e.Graphics.DrawImage(_wheel, c.X - Radius, c.Y - Radius);
            double angle = _hsvColor.Hue * Math.PI / 180;
            // For example, with Radius 50, hue 90 and saturation 50: r = 25, mx = c.X, my = c.Y -
            // 25, straight above the centre.
            double r = _hsvColor.Saturation * Radius / 100.0;
            int mx = c.X + (int)Math.Round(r * Math.Cos(angle));
            int my = c.Y - (int)Math.Round(r * Math.Sin(angle));
            // A black ring inside a white one keeps the marker visible on both light and dark
            // hues.
            e.Graphics.DrawEllipse(Pens.Black, mx - 3, my - 3, 6, 6);
            e.Graphics.DrawEllipse(Pens.White, mx - 4, my - 4, 8, 8);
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
            double dx = p.X - Center.X, dy = Center.Y - p.Y;
            int hue = (int)((Math.Atan2(dy, dx) * 180 / Math.PI + 360) % 360);
            // Capped at 100, so a drag past the rim gives full saturation in the pointer's
            // direction.
            int saturation = (int)Math.Min(100, Math.Sqrt(dx * dx + dy * dy) * 100 / Radius);
            // Goes through the property, so an unchanged colour skips the repaint, but
            // ColorChanged is still raised.
            HsvColor = new HsvColor(hue, saturation, _hsvColor.Value);
            if (ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
        }
    }
}
