/*
 * Paints and hit-tests a fixed grid of colour cells. OnPaint and OnMouseUp both build the list
 * through Cells, so they see the same order, and CellBounds maps an index to its square row by row
 * across 8 columns. Picking a swatch moves it to the front of the recent-colour list, which is
 * static, so every palette in the process shares it. Setting Color only repaints; the events come
 * from clicks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    public delegate void ColorEventHandler(object sender, ColorEventArgs e);

    public class ColorEventArgs : EventArgs
    {
        public ColorEventArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    /// <summary>
    /// Which swatches a ControlColorPalette offers.
    /// </summary>
    public enum ColorPaletteOption
    {
        /// <summary>The default and current colour, the basic palette, and the recently picked colours.</summary>
        PalettesAllUsedAndRecentlyUsed,
    }

    /// <summary>
    /// A grid of colour swatches: the first row holds the default colour, the current colour and
    /// the recently picked colours, the rows below a basic palette, and the last cell ("...") asks
    /// for the full colour dialog. Clicking a swatch raises ColorChanged; the "..." cell raises
    /// ChooseColor.
    /// </summary>
    public class ControlColorPalette : Control
    {
        private const int Columns = 8;
        /// <summary>
        /// The first two cells of the top row hold the default and current colours, so six recent
        /// colours complete that row.
        /// </summary>
        private const int RecentCount = Columns - 2;
        /// <summary>
        /// Static, so a colour picked in one palette appears in the recent row of every palette
        /// created or repainted afterwards.
        /// </summary>
        private static readonly List<Color> _recentColors = new List<Color>();
        private static readonly Color[] _basicColors =
        {
            Color.Black, Color.DimGray, Color.Gray, Color.Silver, Color.White, Color.Red, Color.Orange, Color.Yellow,
            Color.Lime, Color.Green, Color.Cyan, Color.Blue, Color.Navy, Color.Magenta, Color.Purple, Color.Brown,
        };

        private readonly Color _defaultColor;
        private Color _color;
        /// <summary>
        /// An 18 px cell at 96 dpi, scaled to the screen.
        /// </summary>
        private readonly int _cell = Ui.ScaleWidth(18);

        public ControlColorPalette(ColorPaletteOption options)
            : this(options, Color.Black)
        {
        }

        public ControlColorPalette(ColorPaletteOption options, Color defaultColor)
            : this(options, defaultColor, defaultColor)
        {
        }

        public ControlColorPalette(ColorPaletteOption options, Color defaultColor, Color color)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
            _defaultColor = defaultColor;
            _color = color;
            // One row for default, current and recent colours, then the basic colours plus the
            // "..." cell rounded up to whole rows: (16 + 1 + 7) / 8 = 3, so 4 rows. The extra
            // pixel lets the last frame lines fit; the "..." cell lands at index 24, the first
            // cell of the fourth row.
            int rows = 1 + (_basicColors.Length + 1 + Columns - 1) / Columns;
            Size = new Size(Columns * _cell + 1, rows * _cell + 1);
        }

        public event ColorEventHandler ColorChanged;

        public event EventHandler ChooseColor;

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                Invalidate();
            }
        }

        /// <summary>The cells in order: default, current, recent colours, then the basic palette; null is the "..." cell.</summary>
        private List<Color?> Cells()
        {
            var cells = new List<Color?> { _defaultColor, _color };
            for (int i = 0; i < RecentCount; i++)
            {
                // Color.Empty fills recent slots that are not used yet; such a cell is painted as
                // a bare frame and ignored when clicked.
                cells.Add(i < _recentColors.Count ? _recentColors[i] : Color.Empty);
            }
            foreach (Color c in _basicColors)
            {
                cells.Add(c);
            }
            cells.Add(null);
            return cells;
        }

        private Rectangle CellBounds(int index)
        {
            // Row-major order; for example, index 9 gives column 1 of row 1, at (_cell, _cell).
            return new Rectangle(index % Columns * _cell, index / Columns * _cell, _cell, _cell);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            List<Color?> cells = Cells();
            for (int i = 0; i < cells.Count; i++)
            {
                Rectangle r = CellBounds(i);
                // Shrinking each cell by a pixel on every side leaves a gap between neighbouring
                // frames.
                r.Inflate(-1, -1);
                if (cells[i] == null)
                {
                    TextRenderer.DrawText(e.Graphics, "...", Font, r, ForeColor);
                }
                else if (!cells[i].Value.IsEmpty)
                {
                    ControlColorRectangle.PaintSwatch(e.Graphics, r, cells[i].Value);
                }
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
            }
        }

        /// <summary>
        /// A release outside every cell, such as on the extra pixel at the right or bottom edge,
        /// does nothing.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            List<Color?> cells = Cells();
            for (int i = 0; i < cells.Count; i++)
            {
                if (!CellBounds(i).Contains(e.Location))
                {
                    continue;
                }
                if (cells[i] == null)
                {
                    if (ChooseColor != null)
                        ChooseColor(this, EventArgs.Empty);
                }
                else if (!cells[i].Value.IsEmpty)
                {
                    Color picked = cells[i].Value;
                    // Removing before inserting keeps each colour once, with the newest first; for
                    // example, recent A, B, C with B picked gives B, A, C.
                    _recentColors.Remove(picked);
                    _recentColors.Insert(0, picked);
                    // Trims the list back to six after the insert, dropping the oldest entry.
                    if (_recentColors.Count > RecentCount)
                        _recentColors.RemoveAt(RecentCount);
                    // Goes through the property so the control repaints the current cell and the
                    // reordered recent row.
                    Color = picked;
                    if (ColorChanged != null)
                        ColorChanged(this, new ColorEventArgs(picked));
                }
                return;
            }
        }
    }
}
