/*
 * Round dial control whose angle, in degrees in (-180, 180], maps to a double Value over either
 * [0, max] or [-max, max]. A press inside the circle starts tracking, and the angle follows the
 * pointer until the button is released, snapping to 15 degrees while Shift is held. When
 * DoubleClickSetsToDefault is on, a first press starts a timer set to the system double-click
 * time. A second press before the timer fires resets Value to the default; otherwise the tick
 * applies a single click at the pointer's current position. Every actual angle change raises
 * ValueChanged and repaints a line from the center toward the angle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PaintDotNet;

namespace ControlExtensions
{
    public sealed class ControlRotator : UserControl
    {
        /// <summary>
        /// One timer per control; its Tick handler is attached only once, guarded by
        /// _clickTimerTickSet.
        /// </summary>
        private Timer _clickTimer = new Timer();
        /// <summary>
        /// Degrees, normalized by the Angle setter to (-180, 180] and rounded to 5 places.
        /// </summary>
        private double _angleValue;

        // _onRadius is true if the mouse is within ob->radius of our client area's center.
        private bool _onRadius;

        private double _minValue;
        private double _maxValue;
        private double _defaultValue;
        private bool _doubleClickSetsToDefault;
        private bool _clickTimerTickSet;
        /// <summary>
        /// Presses waiting on the double-click timer: either 0 or 1.
        /// </summary>
        private int _clickCount;
        /// <summary>
        /// True from a press inside the circle until mouse up or a double-click reset; while true,
        /// mouse moves drive the angle and the hover state is frozen.
        /// </summary>
        private bool _tracking;

        /// <remarks>
        /// This gives us a click timing "region".
        /// </remarks>
        private Rectangle _clickArea;

        public ControlRotator(double defaultValue, double minValue, double maxValue)
            : base()
        {
            // Only [0, max] with max > 0, or [-max, max], passes: (0, 360) and (-180, 180) are
            // accepted, while (-90, 180) and (0, 0) throw.
            if (minValue >= maxValue || ((minValue != 0) && (-minValue != maxValue)))
            {
                throw new ArgumentException(
                    "Rotator control allows the following ranges only: [0..maxValue] and [-maxValue maxValue]");
            }

            _minValue = minValue;
            _maxValue = maxValue;
            _defaultValue = defaultValue;

            // The dial takes no focus, and all drawing happens in OnPaint into a double buffer.
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            DoubleBuffered = true;

            // This should prevent the spurious onfocus flicker.
            TabStop = false;
            // Goes through Angle; because _angleValue starts at 0, a default that maps to angle 0
            // raises no ValueChanged here.
            Value = defaultValue;
        }

        private static double Deg2Rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        private static double Rad2Deg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        private void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;

        public double Value
        {
            get
            {
                // Adding 360 before % moves negative angles into [0, 360); in [0, 360] mode Angle
                // -90 gives 270 / 360 * 360 = 270, and in [-180, 180] mode it gives -90 / 180 *
                // 180 = -90.
                double value = (_minValue == 0) ? ((360 + Angle) % 360) / 360 * _maxValue : Angle / 180 * _maxValue;
                Ui.Debug("Rotator: Get Value=" + value);
                return value;
            }

            set
            {
                Ui.Debug("Rotator: Set Value=" + value);
                // Inverse of the getter: in [0, max] mode a full turn covers max, so max / 2 is
                // 180 degrees; in [-max, max] mode max is 180 degrees. Value 270 with max 360
                // gives Angle 270, which normalizes to -90.
                double divider = (_minValue == 0) ? _maxValue / 2 : _maxValue;

                Angle = value / divider * 180;
            }
        }

        private double Angle
        {
            get
            {
                return _angleValue;
            }

            set
            {
                // IEEERemainder returns the remainder nearest zero, so 270 becomes -90 and 540
                // becomes 180.
                value = Math.IEEERemainder(value, 360);

                // Correction: IEEERemainder() for -180 returns -180, we want +180.
                if (value == -180)
                {
                    value = 180;
                }

                // Rounding hides tiny floating-point differences from the Value conversions, so a
                // round trip that lands on the same angle raises no event.
                value = Math.Round(value, 5);
                if (_angleValue == value)
                {
                    return;
                }

                Ui.Debug("Rotator: set angle=" + value + " old angle=" + _angleValue);
                _angleValue = value;

                OnValueChanged();
                Invalidate();
            }
        }

        public bool DoubleClickSetsToDefault
        {
           get { return _doubleClickSetsToDefault; }
           set { _doubleClickSetsToDefault = value; }
        }

        // figures out center, radius, drawing rectangle
        struct ObjectInfo
        {
            public Rectangle ourRect;
            public int diameter;
            public Point center;
            public int radius;
            public int borderSpace;

            /// <summary>
            /// For a 50 x 40 client, ourRect is (1, 1, 48, 38), diameter is 38, radius is 19 and
            /// center is (20, 20), so the circle sits at the top left of a non-square area.
            /// </summary>
            public ObjectInfo(Rectangle clientRect)
            {
                borderSpace = 1;

                ourRect = Rectangle.Inflate(clientRect, -borderSpace, -borderSpace);

                diameter = Math.Min(ourRect.Width, ourRect.Height);
                radius = diameter / 2;

                center = new Point(
                    ourRect.X + radius,
                    ourRect.Y + radius);
            }
        }

        private void DrawToGraphics(Graphics g)
        {
            g.Clear(BackColor);
            SmoothingMode oldMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            ObjectInfo ob = new ObjectInfo(ClientRectangle);

            double angle = Deg2Rad(Angle);

            // draw clock proper:
            RectangleF clockRect = new RectangleF(ob.ourRect.Location, new SizeF(ob.diameter, ob.diameter));
            // The fill is inset by 2 so the border ellipse draws over its edge; a disabled dial
            // gets the plain Control fill.
            g.FillEllipse(Enabled ? SystemBrushes.ControlLightLight : SystemBrushes.Control, RectangleF.Inflate(clockRect, -2, -2));
            // On hover the border pen is 2 pixels wide and the rectangle is inset by 1 so the
            // thicker stroke stays inside the client.
            RectangleF borderRectClock = _onRadius ? RectangleF.Inflate(clockRect, -1, -1) : clockRect;

            using (Pen borderPenClock = new Pen(SystemColors.ControlDark))
            {
                borderPenClock.Width = _onRadius ? 2 : 1;
                g.DrawEllipse(borderPenClock, borderRectClock);
            }

            // draw center circle
            RectangleF centerRect = new RectangleF(ob.center.X - 2.5F, ob.center.Y - 2.5F, 5, 5);
            g.FillEllipse(SystemBrushes.ControlDark, centerRect);

            // draw dot & line
            double dotRadius = ob.radius - 2;

            // mirrored Sin() because Y is flipped on the screen
            PointF dotLocation = new PointF(
                (float)(ob.center.X + dotRadius * Math.Cos(angle)),
                (float)(ob.center.Y - dotRadius * Math.Sin(angle)));

            // System pens are shared and cannot be modified, so the width and alignment go on a
            // clone that the using block disposes.
            using (Pen centerLinePen = (Pen)SystemPens.ControlDark.Clone())
            {
                centerLinePen.Width = 2;
                centerLinePen.Alignment = PenAlignment.Center;
                g.DrawLine(centerLinePen, (PointF)ob.center, dotLocation);
            }

            // Restores the caller's mode, since the Graphics object is only borrowed.
            g.SmoothingMode = oldMode;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Repaints so the fill switches between the enabled and disabled brush.
            Invalidate(true);
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawToGraphics(e.Graphics);
        }

        /// <summary>
        /// Rounds to the nearest multiple of constraintAngle, with ties going to the lower multiple
        /// because right wins only when strictly closer: 37 gives 30, 22.5 gives 15, and -22.5
        /// gives -30.
        /// </summary>
        private double RoundAngle(double angle, double constraintAngle)
        {
            double quotient = angle / constraintAngle;
            double left = Math.Floor(quotient);
            double leftDist = Math.Abs(left - quotient);

            double right = Math.Ceiling(quotient);
            double rightDist = Math.Abs(right - quotient);

            double closest = (rightDist < leftDist) ? right : left;
            return closest * constraintAngle;
        }

        private void MousePosToAngle(Point mouseClientPos)
        {
            ObjectInfo ob = new ObjectInfo(ClientRectangle);

            int X = mouseClientPos.X - ob.center.X;
            int Y = mouseClientPos.Y - ob.center.Y;

            // Y is negated because screen Y grows downward, so a point straight above the center
            // gives 90 and one to its left gives 180.
            double angle = Math.Atan2(-Y, X);
            double newAngle = Rad2Deg(angle);

            if ((ModifierKeys & Keys.Shift) != 0)
            {
                newAngle = RoundAngle(newAngle, 15);
            }

            if (Angle != newAngle)
            {
                Angle = newAngle;
                // Update paints at once, so the line keeps up with a drag instead of waiting for
                // the message queue.
                Update();
            }
        }

        private void HandleClicks(int clickCount, Point mouseClientPos)
        {
            Ui.Debug("HandleClicks=" + clickCount);
            switch (clickCount)
            {
                case 1:
                    MousePosToAngle(mouseClientPos);
                    return;
                case 2:
                    // Tracking stops so pointer moves after the second press do not overwrite the
                    // default value.
                    _tracking = false;
                    Value = _defaultValue;
                    return;
            }
        }

        private void SetOnRadiusState(Point mouseLocation)
        {
            // While dragging, the hover state is left alone, so the thick border stays even when
            // the pointer leaves the circle.
            if (_tracking)
            {
                return;
            }

            ObjectInfo ob = new ObjectInfo(ClientRectangle);
            Point offs = new Point(mouseLocation.X - ob.center.X, mouseLocation.Y - ob.center.Y);

            // The rim counts as inside: the distance may equal the radius.
            bool nowOnRadius = (Math.Sqrt(offs.X * offs.X + offs.Y * offs.Y) <= ob.radius);

            if (nowOnRadius != _onRadius)
            {
                _onRadius = nowOnRadius;
                Invalidate(true);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            SetOnRadiusState(PointToClient(Control.MousePosition));
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetOnRadiusState(PointToClient(Control.MousePosition));
            base.OnMouseLeave(e);
        }

        private void ClickTimer_Tick(object sender, EventArgs e)
        {
            Ui.Debug("ClickTimer_Tick");
            // No second press came within the double-click time, so the press counts as a single
            // click, using where the pointer is now rather than where it was pressed.
            _clickTimer.Stop();
            _clickCount = 0;
            HandleClicks(1, PointToClient(Control.MousePosition));
        }

        protected override void OnMouseDown(MouseEventArgs me)
        {
            SetOnRadiusState(PointToClient(Control.MousePosition));
            // Presses outside the circle start no tracking and are otherwise ignored.
            _tracking = _onRadius;
            if (!_tracking)
            {
                return;
            }

            if (!_doubleClickSetsToDefault)
            {
                // Without the double-click reset, a press sets the angle immediately.
                HandleClicks(1, me.Location);
                return;
            }

            if (_clickCount == 0)
            {
                Ui.Debug("_clickCount=0");
                _clickCount++;
                _clickArea = new Rectangle(me.X - SystemInformation.DoubleClickSize.Width / 2, me.Y - SystemInformation.DoubleClickSize.Height / 2, SystemInformation.DoubleClickSize.Width, SystemInformation.DoubleClickSize.Height);
                if (!_clickTimerTickSet)
                {
                    _clickTimerTickSet = true;
                    _clickTimer.Tick += new System.EventHandler(ClickTimer_Tick);
                }

                // The interval is reread on every first press, so it follows the current system
                // setting.
                _clickTimer.Interval = SystemInformation.DoubleClickTime;
                Ui.Debug("DoubleClickTime=" + SystemInformation.DoubleClickTime);
                _clickTimer.Start();
            }
            else
            {
                Ui.Debug("_clickCount=1");
                // A second press before the tick cancels the pending single click and resets to
                // the default.
                _clickTimer.Stop();
                _clickCount = 0;
                HandleClicks(2, me.Location);
            }
        }

        protected override void OnMouseUp(MouseEventArgs me)
        {
            _tracking = false;
        }

        protected override void OnMouseMove(MouseEventArgs me)
        {
            base.OnMouseMove(me);
            // The angle follows the pointer only while tracking, even when the pointer is outside
            // the circle.
            SetOnRadiusState(me.Location);

            if (_tracking)
            {
                Ui.Debug("OnMouseMove set angle");
                MousePosToAngle(me.Location);
            }
        }

        protected override void OnMouseClick(MouseEventArgs me)
        {
            Ui.Debug("Rotator: OnMouseClick should not happen");
            base.OnMouseClick(me);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs me)
        {
            Ui.Debug("Rotator: OnMouseDoubleClick should not happen");
            base.OnMouseDoubleClick(me);
        }
    }
}
