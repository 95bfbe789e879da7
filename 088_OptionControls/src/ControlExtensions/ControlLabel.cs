using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// A label whose preferred size wraps its text at the proposed width; a proposed width of 1 or
    /// less asks for the text on one line.
    /// </summary>
    public class ControlLabel : Label
    {
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return new Size(0, Font.Height);
            }
            int width = proposedSize.Width <= 1 ? int.MaxValue : proposedSize.Width - Padding.Horizontal;
            Size text = TextRenderer.MeasureText(Text, Font, new Size(width, 0), TextFormatFlags.WordBreak);
            return new Size(text.Width + Padding.Horizontal, text.Height + Padding.Vertical);
        }
    }

    /// <summary>
    /// A help text under an option, wrapped at the control's width, in the grey of disabled text.
    /// </summary>
    public class ControlDescription : ControlLabel
    {
        public ControlDescription()
        {
            ForeColor = SystemColors.GrayText;
        }
    }

    /// <summary>
    /// A section header: its text followed by a rule to the right edge, less RightMargin.
    /// </summary>
    public class ControlHeaderLabel : Control
    {
        private int _rightMargin;

        public ControlHeaderLabel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            DoubleBuffered = true;
        }

        public int RightMargin
        {
            get { return _rightMargin; }
            set
            {
                _rightMargin = value;
                Invalidate();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, TextRenderer.MeasureText("Wg" + Text, Font).Height);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Size text = TextRenderer.MeasureText(e.Graphics, Text, Font);
            TextRenderer.DrawText(e.Graphics, Text, Font, Point.Empty, ForeColor);
            int y = ClientSize.Height / 2;
            int left = text.Width + Ui.hMargin;
            int right = ClientSize.Width - 1 - RightMargin;
            if (left < right)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, left, y, right, y);
            }
        }
    }
}
