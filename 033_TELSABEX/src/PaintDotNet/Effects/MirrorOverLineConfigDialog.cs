/*
 * Lets the user draw a mirror line on a thumbnail of the image and choose which side is replaced;
 * the caller supplies the thumbnail through SetThumbnailImage. Endpoints are kept as fractions of
 * the thumbnail and copied to and from the token. A drag sets the first point on press and the
 * second on move and release, and only a release giving a line of nonzero length commits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// Shows a thumbnail of the image on which the mirror line is drawn by dragging; the side
    /// that will be replaced is shaded.
    /// </summary>
    internal class MirrorOverLineConfigDialog : EffectConfigDialog<MirrorOverLineEffect, MirrorOverLineConfigToken>
    {
        private PictureBox pbThumb;
        private CheckBox cbOtherSide;
        private Label lblHelp;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Line endpoints as fractions of the thumbnail's last pixel, matching the token's w - 1
        /// scaling.
        /// </summary>
        private PointF m_p1;
        private PointF m_p2;
        private bool m_dragging;

        public MirrorOverLineConfigDialog()
        {
            InitializeComponent();
        }

        public void SetThumbnailImage(Bitmap thumbnail)
        {
            pbThumb.Image = thumbnail;
            pbThumb.Size = thumbnail.Size;
            // At least 280 wide, with 100 rows below the image for the bottom-anchored controls.
            ClientSize = new Size(Math.Max(thumbnail.Width + 24, 280), thumbnail.Height + 100);
        }

        protected override MirrorOverLineConfigToken CreateInitialToken()
        {
            return new MirrorOverLineConfigToken();
        }

        protected override void InitDialogFromToken(MirrorOverLineConfigToken effectTokenCopy)
        {
            m_p1 = new PointF(effectTokenCopy.X1, effectTokenCopy.Y1);
            m_p2 = new PointF(effectTokenCopy.X2, effectTokenCopy.Y2);
            cbOtherSide.Checked = effectTokenCopy.BOverA;
            pbThumb.Invalidate();
        }

        protected override void LoadIntoTokenFromDialog(MirrorOverLineConfigToken writeValuesHere)
        {
            writeValuesHere.X1 = m_p1.X;
            writeValuesHere.Y1 = m_p1.Y;
            writeValuesHere.X2 = m_p2.X;
            writeValuesHere.Y2 = m_p2.Y;
            writeValuesHere.BOverA = cbOtherSide.Checked;
        }

        private PointF ToFraction(Point pt)
        {
            // Divides by size minus one so the last pixel maps to 1: x = 255 in a 256-wide box
            // gives 1.0; Max(1, ...) avoids dividing by zero, and points outside the box are not
            // clamped.
            return new PointF((float)pt.X / Math.Max(1, pbThumb.Width - 1), (float)pt.Y / Math.Max(1, pbThumb.Height - 1));
        }

        private void pbThumb_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_dragging = true;
                // Both ends start at the press point, so the line has zero length until the mouse
                // moves.
                m_p1 = m_p2 = ToFraction(e.Location);
            }
        }

        private void pbThumb_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_dragging)
            {
                m_p2 = ToFraction(e.Location);
                pbThumb.Invalidate();
            }
        }

        private void pbThumb_MouseUp(object sender, MouseEventArgs e)
        {
            if (!m_dragging)
                return;
            m_dragging = false;
            m_p2 = ToFraction(e.Location);
            // The press already overwrote m_p1 and m_p2, so the equal case must reload both from
            // the token.
            if (m_p1 == m_p2)
            {
                // a click draws no line; keep the last one
                InitDialogFromToken();
                return;
            }
            pbThumb.Invalidate();
            FinishTokenUpdate();
        }

        private void cbOtherSide_CheckedChanged(object sender, EventArgs e)
        {
            pbThumb.Invalidate();
            FinishTokenUpdate();
        }

        private void pbThumb_Paint(object sender, PaintEventArgs e)
        {
            float w = pbThumb.Width - 1, h = pbThumb.Height - 1;
            float x1 = m_p1.X * w, y1 = m_p1.Y * h, dx = m_p2.X * w - x1, dy = m_p2.Y * h - y1;
            float len = (float)Math.Sqrt(dx * dx + dy * dy);
            // Zero length has no direction; returning also keeps the normalisation below from
            // dividing by zero.
            if (len == 0)
                return;

            // The line runs far past the thumbnail both ways; the shaded side is the one at
            // positive distance (normal (dy, -dx)) unless the other side is chosen.
            float far = 2 * (w + h);
            // far = 2 * (w + h), 1020 for a 256x256 box, exceeds the box's diagonal, so both ends
            // lie outside it for any start inside.
            dx = dx / len * far;
            dy = dy / len * far;
            // The normal has length far too, so the quadrilateral a, b, b+n, a+n covers the whole
            // box on the chosen side.
            float nx = cbOtherSide.Checked ? -dy : dy, ny = cbOtherSide.Checked ? dx : -dx;
            PointF a = new PointF(x1 - dx, y1 - dy), b = new PointF(x1 + dx, y1 + dy);
            using (Brush shade = new SolidBrush(Color.FromArgb(96, Color.Black)))
            {
                e.Graphics.FillPolygon(shade, new PointF[] { a, b, new PointF(b.X + nx, b.Y + ny), new PointF(a.X + nx, a.Y + ny) });
            }
            e.Graphics.DrawLine(Pens.Red, a, b);
        }

        private void InitializeComponent()
        {
            this.pbThumb = new PictureBox();
            this.cbOtherSide = new CheckBox();
            this.lblHelp = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // pbThumb
            // 
            this.pbThumb.Location = new Point(12, 12);
            this.pbThumb.Size = new Size(256, 256);
            this.pbThumb.MouseDown += new MouseEventHandler(this.pbThumb_MouseDown);
            this.pbThumb.MouseMove += new MouseEventHandler(this.pbThumb_MouseMove);
            this.pbThumb.MouseUp += new MouseEventHandler(this.pbThumb_MouseUp);
            this.pbThumb.Paint += new PaintEventHandler(this.pbThumb_Paint);
            // 
            // lblHelp
            // 
            this.lblHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblHelp.AutoSize = true;
            this.lblHelp.Location = new Point(12, 276);
            this.lblHelp.Text = "Drag to draw the line; the shaded side is replaced.";
            // 
            // cbOtherSide
            // 
            this.cbOtherSide.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbOtherSide.AutoSize = true;
            this.cbOtherSide.Location = new Point(12, 296);
            this.cbOtherSide.Text = "Replace the other side";
            this.cbOtherSide.CheckedChanged += new EventHandler(this.cbOtherSide_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(112, 326);
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(193, 326);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // MirrorOverLineConfigDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(280, 356);
            this.Controls.Add(this.pbThumb);
            this.Controls.Add(this.lblHelp);
            this.Controls.Add(this.cbOtherSide);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Mirror over line";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
