// Stand-in for the outside GradientControl library, which can't be had here: a slider drawn as a
// colour gradient, with nubs beside it marking values 0..255 that the mouse drags. Only the
// members its caller (part 034) uses, written from those calls.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PaintDotNet;

namespace GradientControl
{
    public class GradientControl : UserControl
    {
        private const int NubSize = 5;
        private int[] values = new int[1];
        private Color[] customGradient;
        private Color minColor = Color.Black;
        private Color maxColor = Color.White;
        private bool drawNearNub = true;
        private bool drawFarNub = true;
        private Orientation orientation = Orientation.Vertical;
        private int tracking = -1;

        public GradientControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>Raised with the nub's index whenever its value changes.</summary>
        public event IndexEventHandler ValueChanged;

        /// <summary>The number of nubs (values).</summary>
        public int Count
        {
            get { return values.Length; }
            set
            {
                int[] newValues = new int[Math.Max(1, value)];
                Array.Copy(values, newValues, Math.Min(values.Length, newValues.Length));
                values = newValues;
                Invalidate();
            }
        }

        /// <summary>The gradient's colours from 0 to 255; null draws MinColor to MaxColor.</summary>
        public Color[] CustomGradient
        {
            get { return customGradient; }
            set { customGradient = value; Invalidate(); }
        }

        public Color MinColor
        {
            get { return minColor; }
            set { minColor = value; Invalidate(); }
        }

        public Color MaxColor
        {
            get { return maxColor; }
            set { maxColor = value; Invalidate(); }
        }

        public bool DrawNearNub
        {
            get { return drawNearNub; }
            set { drawNearNub = value; Invalidate(); }
        }

        public bool DrawFarNub
        {
            get { return drawFarNub; }
            set { drawFarNub = value; Invalidate(); }
        }

        public Orientation Orientation
        {
            get { return orientation; }
            set { orientation = value; Invalidate(); }
        }

        /// <summary>The first nub's value, 0..255.</summary>
        public int Value
        {
            get { return values[0]; }
            set { SetValue(0, value); }
        }

        private void SetValue(int index, int value)
        {
            value = Math.Max(0, Math.Min(255, value));
            if (values[index] == value) return;
            values[index] = value;
            Invalidate();
            if (ValueChanged != null) ValueChanged(this, new IndexEventArgs(index));
        }

        private bool Horizontal
        {
            get { return orientation == Orientation.Horizontal; }
        }

        /// <summary>The gradient bar, inset so the nubs fit beside and at its ends.</summary>
        private Rectangle Bar
        {
            get
            {
                Rectangle r = ClientRectangle;
                return new Rectangle(r.Left + NubSize, r.Top + NubSize, Math.Max(2, r.Width - 2 * NubSize), Math.Max(2, r.Height - 2 * NubSize));
            }
        }

        /// <summary>The position along the bar of a value (0 at the left, or at the bottom when vertical).</summary>
        private float Position(int value)
        {
            Rectangle bar = Bar;
            return Horizontal ? bar.Left + value * (bar.Width - 1) / 255f : bar.Bottom - 1 - value * (bar.Height - 1) / 255f;
        }

        private int ValueAt(Point pt)
        {
            Rectangle bar = Bar;
            float t = Horizontal ? (pt.X - bar.Left) / (float)(bar.Width - 1) : (bar.Bottom - 1 - pt.Y) / (float)(bar.Height - 1);
            return (int)Math.Round(t * 255);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bar = Bar;
            Color[] colors = customGradient != null && customGradient.Length > 0
                ? customGradient
                : new[] { minColor.IsEmpty ? Color.Black : minColor, maxColor.IsEmpty ? Color.White : maxColor };
            if (colors.Length == 1) colors = new[] { colors[0], colors[0] };
            using (LinearGradientBrush brush = new LinearGradientBrush(bar, Color.Black, Color.White, Horizontal ? 0f : 270f))
            {
                ColorBlend blend = new ColorBlend(colors.Length);
                blend.Colors = colors;
                for (int i = 0; i < colors.Length; i++) blend.Positions[i] = i / (float)(colors.Length - 1);
                brush.InterpolationColors = blend;
                e.Graphics.FillRectangle(brush, bar);
            }
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bar.Left - 1, bar.Top - 1, bar.Width + 1, bar.Height + 1);
            Brush nubBrush = Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText;
            foreach (int value in values)
            {
                float p = Position(value);
                if (drawNearNub) e.Graphics.FillPolygon(nubBrush, Nub(p, true));
                if (drawFarNub) e.Graphics.FillPolygon(nubBrush, Nub(p, false));
            }
            base.OnPaint(e);
        }

        /// <summary>A small triangle pointing at the bar, before it (near) or after it (far).</summary>
        private PointF[] Nub(float p, bool near)
        {
            Rectangle bar = Bar;
            if (Horizontal)
            {
                float edge = near ? bar.Top - 1 : bar.Bottom;
                float back = near ? edge - NubSize : edge + NubSize;
                return new[] { new PointF(p, edge), new PointF(p - NubSize, back), new PointF(p + NubSize, back) };
            }
            float side = near ? bar.Left - 1 : bar.Right;
            float behind = near ? side - NubSize : side + NubSize;
            return new[] { new PointF(side, p), new PointF(behind, p - NubSize), new PointF(behind, p + NubSize) };
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            // Drag the nub nearest to the click.
            int value = ValueAt(e.Location);
            tracking = 0;
            for (int i = 1; i < values.Length; i++)
            {
                if (Math.Abs(values[i] - value) < Math.Abs(values[tracking] - value)) tracking = i;
            }
            SetValue(tracking, value);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (tracking >= 0) SetValue(tracking, ValueAt(e.Location));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            tracking = -1;
        }
    }
}
