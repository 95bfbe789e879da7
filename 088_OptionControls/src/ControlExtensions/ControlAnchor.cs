/*
 * A control that draws nine cells, 3 by 3, and fills the dot of the cell whose index equals
 * AnchorEdge. A mouse press finds the cell under the pointer and assigns the property, which
 * repaints and raises AnchorEdgeChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// A 3x3 grid of anchor points; the chosen one is filled. Clicking a cell chooses it. Setting
    /// AnchorEdge to another value raises AnchorEdgeChanged.
    /// </summary>
    public class ControlAnchor : Control
    {
        /// <summary>
        /// Starts as None, so no dot is filled until a value is set.
        /// </summary>
        private AnchorEdge _anchorEdge = AnchorEdge.None;

        public ControlAnchor()
        {
            // The control paints everything itself and repaints on resize, so the cells scale with
            // the client size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
        }

        public event EventHandler AnchorEdgeChanged;

        public AnchorEdge AnchorEdge
        {
            get { return _anchorEdge; }
            set
            {
                // Assigning the current value causes neither a repaint nor an event.
                if (_anchorEdge != value)
                {
                    _anchorEdge = value;
                    Invalidate();
                    if (AnchorEdgeChanged != null)
                        AnchorEdgeChanged(this, EventArgs.Empty);
                }
            }
        }

        private Rectangle Cell(int index)
        {
            // One pixel is taken off before dividing so that the right and bottom outlines stay
            // inside the client area. At 61 px wide, w is 20 and the columns start at 0, 20 and
            // 40.
            int w = (ClientSize.Width - 1) / 3, h = (ClientSize.Height - 1) / 3;
            return new Rectangle(index % 3 * w, index / 3 * h, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < 9; i++)
            {
                Rectangle cell = Cell(i);
                // The dot is the middle half of its cell. For a 20 px cell it starts 5 px in and
                // is 10 px wide.
                Rectangle dot = new Rectangle(cell.X + cell.Width / 4, cell.Y + cell.Height / 4, cell.Width / 2, cell.Height / 2);
                // None is -1 and matches no index, so nothing is filled.
                if (i == (int)_anchorEdge)
                    e.Graphics.FillRectangle(Enabled ? SystemBrushes.Highlight : SystemBrushes.GrayText, dot);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, dot);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            for (int i = 0; i < 9; i++)
            {
                // Rectangle.Contains excludes the right and bottom edges, so at most one cell
                // matches a point. Leftover pixels past the grid select nothing.
                if (Cell(i).Contains(e.Location))
                    AnchorEdge = (AnchorEdge)i;
            }
        }
    }
}
