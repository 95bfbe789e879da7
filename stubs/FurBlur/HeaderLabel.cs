// Stand-in for the outside FurBlur library's HeaderLabel: a section heading, its text followed
// by a horizontal rule to the right edge. Only what part 042 uses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FurBlur
{
    public class HeaderLabel : Label
    {
        public HeaderLabel()
        {
            AutoSize = false;
            TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            Size textSize = TextRenderer.MeasureText(e.Graphics, Text, Font, ClientSize, flags);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, color, flags);
            int left = textSize.Width + 4, y = ClientSize.Height / 2;
            if (left < ClientSize.Width)
            {
                using (Pen pen = new Pen(Color.FromArgb(128, color)))
                {
                    e.Graphics.DrawLine(pen, left, y, ClientSize.Width - 1, y);
                }
            }
        }
    }
}
