/*
 * Paints a framed colour swatch that fills the client area. PaintSwatch is also used by
 * ControlColorPalette for its cells, so both draw translucent colours the same way.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// A colour swatch with a frame; a transparent colour shows over a checkerboard.
    /// </summary>
    public class ControlColorRectangle : Control
    {
        private Color _rectangleColor = Color.Black;

        public ControlColorRectangle()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
        }

        public Color RectangleColor
        {
            get { return _rectangleColor; }
            set
            {
                _rectangleColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One pixel smaller so DrawRectangle's right and bottom edges stay inside the client
            // area.
            Rectangle r = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            // When disabled, alpha is halved (255 becomes 127), so the checkerboard shows through
            // and the swatch looks faded.
            PaintSwatch(e.Graphics, r, Enabled ? _rectangleColor : Color.FromArgb(_rectangleColor.A / 2, _rectangleColor));
            e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r);
        }

        /// <summary>Fills the rectangle with the colour over a grey and white checkerboard.</summary>
        internal static void PaintSwatch(Graphics g, Rectangle r, Color color)
        {
            // An opaque fill would hide the checkerboard completely, so it is drawn only for
            // translucent colours.
            if (color.A < 255)
            {
                using (var checker = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.LightGray, Color.White))
                {
                    g.FillRectangle(checker, r);
                }
            }
            using (var brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, r);
            }
        }
    }
}
