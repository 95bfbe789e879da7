/*
 * Draws a wireframe sphere and edits three angles with the mouse. SetValues stores the angles
 * without range checks and repaints. OnPaint maps each grid point through Rolled and ToScreen. A
 * mouse press records the button, and each move while it is held goes through Drag, which turns
 * the pointer position into degrees and raises ValueChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// A ball with latitude and longitude lines, turned by Angle about the view axis and then
    /// rolled by RollAmount towards RollDirection (Point3d.Roll), all in degrees. Dragging with the
    /// left button rolls it towards the pointer (the amount grows to 90 at the rim); dragging with
    /// the right button turns the angle. A dragged angle is given in (-180, 180], or in [0, 360)
    /// where the value set last was above 180. SetValues does not raise ValueChanged.
    /// </summary>
    public class ControlRoller : Control
    {
        private double _angle, _direction, _amount;
        /// <summary>
        /// None while no button is held; a middle or other button is stored too, but Drag ignores
        /// it.
        /// </summary>
        private MouseButtons _tracking = MouseButtons.None;

        public ControlRoller(double angle, double direction, double amount)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
            SetValues(angle, direction, amount);
        }

        public event EventHandler ValueChanged;

        public double Angle { get { return _angle; } }

        public double RollDirection { get { return _direction; } }

        public double RollAmount { get { return _amount; } }

        public void SetValues(double angle, double direction, double amount)
        {
            _angle = angle;
            _direction = direction;
            _amount = amount;
            Invalidate();
        }

        private double Radius
        {
            get { return Math.Max(1, Math.Min(ClientSize.Width, ClientSize.Height) / 2.0 - 2); }
        }

        private PointF ToScreen(Point3d p)
        {
            // Screen y is flipped, so a positive Y is drawn above the centre.
            return new PointF((float)(ClientSize.Width / 2.0 + p.X * Radius), (float)(ClientSize.Height / 2.0 - p.Y * Radius));
        }

        private Point3d Rolled(double latitude, double longitude)
        {
            double lat = Point3d.Deg2Rad(latitude), lon = Point3d.Deg2Rad(longitude);
            // A point on the unit sphere: latitude 0 and longitude 0 give (1, 0, 0), and latitude
            // 90 gives (0, 1, 0). Z is the depth that Segment tests after the roll.
            var p = new Point3d(Math.Cos(lat) * Math.Cos(lon), Math.Sin(lat), Math.Cos(lat) * Math.Sin(lon));
            p.Roll(Point3d.Deg2Rad(_angle), Point3d.Deg2Rad(_direction), Point3d.Deg2Rad(_amount));
            return p;
        }

        /// <summary>Draws the segment where both ends face the viewer (z at least 0).</summary>
        private void Segment(Graphics g, Pen pen, Point3d a, Point3d b)
        {
            // A segment that crosses the rim is dropped whole, so lines can stop up to 10 degrees
            // short of the outline.
            if (a.Z >= 0 && b.Z >= 0)
                g.DrawLine(pen, ToScreen(a), ToScreen(b));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            float r = (float)Radius;
            var center = new PointF(ClientSize.Width / 2f, ClientSize.Height / 2f);
            g.FillEllipse(SystemBrushes.Window, center.X - r, center.Y - r, 2 * r, 2 * r);
            using (var pen = new Pen(Enabled ? SystemColors.Highlight : SystemColors.GrayText))
            {
                // Five parallels at -60, -30, 0, 30 and 60, each drawn as 36 segments of 10
                // degrees.
                for (int lat = -60; lat <= 60; lat += 30)
                    for (int lon = 0; lon < 360; lon += 10)
                        Segment(g, pen, Rolled(lat, lon), Rolled(lat, lon + 10));
                // Twelve meridians 30 degrees apart, each drawn from pole to pole as 18 segments.
                for (int lon = 0; lon < 360; lon += 30)
                    for (int lat = -90; lat < 90; lat += 10)
                        Segment(g, pen, Rolled(lat, lon), Rolled(lat + 10, lon));
            }
            g.DrawEllipse(SystemPens.ControlDarkDark, center.X - r, center.Y - r, 2 * r, 2 * r);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _tracking = e.Button;
            Drag(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Drag(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _tracking = MouseButtons.None;
        }

        private static double InRangeOf(double degrees, double last)
        {
            double value = Math.IEEERemainder(degrees, 360);
            // IEEERemainder can return -180 (for -180 or 540, say); it is moved to 180 so the
            // range is (-180, 180].
            if (value == -180)
                value = 180;
            // Keeps a dragged angle on the same side as the last value: -90 with last 270 gives
            // 270, while with last 90 it stays -90.
            return last > 180 && value < 0 ? value + 360 : value;
        }

        private void Drag(Point p)
        {
            double dx = p.X - ClientSize.Width / 2.0, dy = ClientSize.Height / 2.0 - p.Y;
            // The pointer's angle from the centre, 0 to the right and growing counter-clockwise,
            // rounded to two decimals.
            double degrees = Math.Round(Point3d.Rad2Deg(Math.Atan2(dy, dx)), 2);
            if (_tracking == MouseButtons.Left)
            {
                // Grows with the distance from the centre and is capped at 90 at the rim; with
                // Radius 50, a distance of 25 gives 45.
                double amount = Math.Round(Math.Min(1, Math.Sqrt(dx * dx + dy * dy) / Radius) * 90, 2);
                SetValues(_angle, InRangeOf(degrees, _direction), amount);
            }
            else if (_tracking == MouseButtons.Right)
            {
                SetValues(InRangeOf(degrees, _angle), _direction, _amount);
            }
            else
            {
                return;
            }
            // Raised on every move with the left or right button held, even when the values have
            // not changed.
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }
    }
}
