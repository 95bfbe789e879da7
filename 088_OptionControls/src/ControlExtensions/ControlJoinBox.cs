/*
 * Draws a tick line across a small control and places a custom check box at its middle. When the
 * box is checked, it draws a short line inside itself that continues the tick line. OnLayout
 * derives the tick position (_tickLen) from the client size, centers the inner box and passes it
 * LineOffset, the crossing point in the box's own coordinates. OnPaint then draws the main line
 * and its end ticks from the same _tickLen. The outer Checked property, CheckedChanged event and
 * tooltip all go to the inner JoinCheckBox, which keeps its own checked flag and event instead of
 * the base CheckBox ones.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;

namespace ControlExtensions
{
    public sealed class ControlJoinBox : UserControl
    {
        /// <summary>
        /// Handlers attach to the inner box's hiding CheckedChanged event, so they fire when
        /// JoinCheckBox.Checked changes, not on the base CheckBox event.
        /// </summary>
        public event EventHandler CheckedChanged
        {
            add
            {
                _checkBox.CheckedChanged += value;
            }

            remove
            {
                _checkBox.CheckedChanged -= value;
            }
        }

        private readonly JoinCheckBox _checkBox;
        /// <summary>
        /// Half the client extent across the axis, in this control's pixels; OnLayout writes it and
        /// OnPaint reads it, so a paint before the first layout would use 0.
        /// </summary>
        private int _tickLen;
        private Orientation _orientation;
        private TickStyle _tickStyle;
        /// <summary>
        /// OnPaint places the line ends at (extent - _gapWidth) / 4 from each side, so a larger gap
        /// lengthens the line: with an extent of 100, a gap of 0 gives ends at 25 and 75, and a gap
        /// of 20 gives ends at 20 and 80.
        /// </summary>
        private int _gapWidth;

        public Orientation Orientation
        {
            get
            {
                return _orientation;
            }

            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    // The inner box gets the new axis too so its join line runs the same way;
                    // PerformLayout then recomputes _tickLen and LineOffset for that axis.
                    _checkBox.Orientation = value;
                    PerformLayout();
                }
            }
        }

        public TickStyle TickStyle
        {
            get
            {
                return _tickStyle;
            }

            set
            {
                if (_tickStyle != value)
                {
                    _tickStyle = value;
                    PerformLayout();
                }
            }
        }

        public int GapWidth
        {
            get
            {
                return _gapWidth;
            }

            set
            {
                if (_gapWidth != value)
                {
                    _gapWidth = value;
                    PerformLayout();
                }
            }
        }

        public bool Checked
        {
            get
            {
                return _checkBox.Checked;
            }

            set
            {
                // Goes through JoinCheckBox.Checked, which raises CheckedChanged and repaints only
                // when the value actually changes.
                _checkBox.Checked = value;
            }
        }

        internal void SetToolTip(ToolTip toolTip, string caption)
        {
            // The tip is registered on the inner box, the child that sits under the pointer at the
            // center of this control.
            toolTip.SetToolTip(_checkBox, caption);
        }

        public ControlJoinBox()
            : base()
        {
            _checkBox = new JoinCheckBox();
            Controls.AddRange(new Control[] { _checkBox });
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Subtracting 1 gives the last pixel index, so _tickLen is the middle pixel; a client
            // width of 21 gives 20 / 2 = 10.
            int width = ClientSize.Width - 1;
            int height = ClientSize.Height - 1;

            if (Orientation == Orientation.Vertical)
            {
                _tickLen = width / 2;
            }
            else
            {
                _tickLen = height / 2;
            }

            _checkBox.Width = Ui.baseCheckBoxWidth;
            _checkBox.Height = Ui.baseCheckBoxHeight;

            _checkBox.Location = new Point((ClientSize.Width - _checkBox.Width) / 2, (ClientSize.Height - _checkBox.Height) / 2);
            // Converts _tickLen into the inner box's coordinates so its join line lands on the
            // tick line: with a width of 21 and a box 13 wide, Left is 4 and LineOffset is 10 - 4
            // = 6.
            _checkBox.LineOffset = _tickLen - (Orientation == Orientation.Vertical ? _checkBox.Left : _checkBox.Top);
        }

        protected override void OnPaint(PaintEventArgs pea)
        {
            base.OnPaint(pea);

            if (TickStyle != TickStyle.None)
            {
                int width = ClientSize.Width - 1;
                int height = ClientSize.Height - 1;
                using (Pen tickPen = new Pen(SystemColors.ControlDark))
                {
                    if (Orientation == Orientation.Vertical)
                    {
                        // The main line runs down column _tickLen between two symmetric ends; with
                        // a height index of 100 and a gap of 20, p1.Y is 20 and p3.Y is 80.
                        Point p1 = new Point(_tickLen, (height - _gapWidth) / 4);
                        Point p3 = new Point(p1.X, height - p1.Y);

                        pea.Graphics.DrawLine(tickPen, p1, p3);

                        switch (TickStyle)
                        {
                            // Both draws each end tick across the full width 0 to 2 * _tickLen,
                            // BottomRight draws from the line to the right, and TopLeft draws from
                            // the left edge to the line.
                            case TickStyle.Both:
                                pea.Graphics.DrawLine(tickPen, 0, p1.Y, _tickLen + _tickLen, p1.Y);
                                pea.Graphics.DrawLine(tickPen, 0, p3.Y, _tickLen + _tickLen, p3.Y);
                                break;

                            case TickStyle.BottomRight:
                                pea.Graphics.DrawLine(tickPen, p1.X, p1.Y, _tickLen + _tickLen, p1.Y);
                                pea.Graphics.DrawLine(tickPen, p1.X, p3.Y, _tickLen + _tickLen, p3.Y);
                                break;

                            case TickStyle.TopLeft:
                                pea.Graphics.DrawLine(tickPen, 0, p1.Y, p1.X, p1.Y);
                                pea.Graphics.DrawLine(tickPen, 0, p3.Y, p1.X, p3.Y);
                                break;
                        }
                    }
                    else
                    {
                        // Mirror of the vertical case: the main line is row _tickLen and the end
                        // ticks are vertical, running downward for BottomRight and upward for
                        // TopLeft.
                        Point p2 = new Point((width - _gapWidth) / 4, _tickLen);
                        Point p4 = new Point(width - p2.X, p2.Y);

                        pea.Graphics.DrawLine(tickPen, p2, p4);

                        switch (TickStyle)
                        {
                            case TickStyle.Both:
                                pea.Graphics.DrawLine(tickPen, p2.X, 0, p2.X, _tickLen + _tickLen);
                                pea.Graphics.DrawLine(tickPen, p4.X, 0, p4.X, _tickLen + _tickLen);
                                break;

                            case TickStyle.BottomRight:
                                pea.Graphics.DrawLine(tickPen, p2.X, p2.Y, p2.X, _tickLen + _tickLen);
                                pea.Graphics.DrawLine(tickPen, p4.X, p2.Y, p4.X, _tickLen + _tickLen);
                                break;

                            case TickStyle.TopLeft:
                                pea.Graphics.DrawLine(tickPen, p2.X, 0, p2.X, p2.Y);
                                pea.Graphics.DrawLine(tickPen, p4.X, 0, p4.X, p2.Y);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check box that hides the base Checked and CheckedChanged with its own flag and delegate,
        /// and paints a line at LineOffset when checked.
        /// </summary>
        internal sealed class JoinCheckBox : CheckBox
        {
            private Orientation _orientation;
            private int _lineOffset;
            private EventHandler _checkedChanged;

            public Orientation Orientation
            {
                get
                {
                    return _orientation;
                }

                set
                {
                    if (_orientation != value)
                    {
                        _orientation = value;
                        PerformLayout();
                    }
                }
            }

            public int LineOffset
            {
                get
                {
                    return _lineOffset;
                }

                set
                {
                    if (_lineOffset != value)
                    {
                        _lineOffset = value;
                        PerformLayout();
                    }
                }
            }

            /// <summary>
            /// Backed by a private delegate that only the hiding OnCheckedChanged invokes.
            /// </summary>
            public new event EventHandler CheckedChanged
            {
                add
                {
                    _checkedChanged += value;
                }

                remove
                {
                    _checkedChanged -= value;
                }
            }

            public new void OnCheckedChanged(EventArgs ea)
            {
                if (_checkedChanged != null)
                {
                    _checkedChanged(this, ea);
                }
            }

            private bool _checked;

            public new bool Checked
            {
                get
                {
                    return _checked;
                }

                set
                {
                    if (_checked != value)
                    {
                        _checked = value;
                        OnCheckedChanged(EventArgs.Empty);
                        Invalidate();
                    }
                }
            }

            /// <summary>
            /// base.OnClick raises Click first; then the flag flips, which raises CheckedChanged
            /// and repaints.
            /// </summary>
            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                Checked = !Checked;
            }

            public JoinCheckBox()
                : base()
            {
                // Stops the base class from toggling its own check state on click, so OnClick's
                // toggle of the hiding Checked is the only toggle.
                AutoCheck = false;
            }

            /// <summary>
            /// The base paints the normal box; when checked, a line is drawn over it at
            /// _lineOffset, 2 pixels short of each end; a box 13 high gets a vertical line from y 2
            /// to y 10.
            /// </summary>
            protected override void OnPaint(PaintEventArgs pea)
            {
                base.OnPaint(pea);

                if (_checked)
                {
                    using (Pen joinPen = new Pen(SystemColors.ControlDarkDark))
                    {
                        int topOffp = 2;
                        if (Orientation == Orientation.Vertical)
                        {
                            pea.Graphics.DrawLine(joinPen, _lineOffset, topOffp, _lineOffset, Height - 1 - topOffp);
                        }
                        else
                        {
                            pea.Graphics.DrawLine(joinPen, topOffp, _lineOffset, Width - 1 - topOffp, _lineOffset);
                        }
                    }
                }
            }
        }
    }
}
