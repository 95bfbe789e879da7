/*
 * Lets the user shape a polygon over a thumbnail of the source image and set feathering and
 * inversion. Corners live in the token as fractions 0..1 of the image; the mouse handlers pick,
 * move and release one corner, writing straight into the token and committing with
 * FinishTokenUpdate only on release. A new corner count rebuilds the polygon through Reinit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// The Polygonal Transparency settings: the polygon, edited by dragging its corners on a
    /// thumbnail of the image, its number of corners, feathering and inversion.
    /// </summary>
    internal class EOPTConfigDialog : EffectConfigDialog
    {
        private const int HandleRadius = 6;

        private PictureBox pbPreview;
        private Label lblPoints;
        private NumericUpDown nudPoints;
        private CheckBox cbFeather;
        private NumericUpDown nudRadius;
        private CheckBox cbInvert;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Index of the corner being dragged, or -1 when none; MouseMove and MouseUp do nothing at
        /// -1.
        /// </summary>
        private int m_dragIndex = -1;

        public EOPTConfigDialog()
        {
            InitializeComponent();
        }

        private EOPTConfigToken Token
        {
            get { return (EOPTConfigToken)theEffectToken; }
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new EOPTConfigToken(4);
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            EOPTConfigToken token = (EOPTConfigToken)effectToken;
            // If this changes the count it raises nudPoints_ValueChanged, which finds the count
            // already matching and keeps the corners; a count outside 3..32 would make
            // NumericUpDown throw.
            nudPoints.Value = token.Vertices.Length;
            cbFeather.Checked = token.Feather;
            // Clamped to 1..200, nudRadius's range, since an out-of-range Value throws.
            nudRadius.Value = (decimal)Math.Max(1.0f, Math.Min(200.0f, token.FeatherRadius));
            cbInvert.Checked = token.Invert;
            pbPreview.Invalidate();
        }

        protected override void InitTokenFromDialog()
        {
            Token.Feather = cbFeather.Checked;
            Token.FeatherRadius = (float)nudRadius.Value;
            Token.Invert = cbInvert.Checked;
        }

        private void EOPTConfigDialog_Load(object sender, EventArgs e)
        {
            Surface source = EffectSourceSurface;
            if (source == null)
                return;
            // Shrinks the longer side to at most 256 pixels and never enlarges: a 1024x512 image
            // gives scale 0.25 and a 256x128 thumbnail, while a 100x80 image stays 100x80.
            float scale = Math.Min(1.0f, 256.0f / Math.Max(source.Width, source.Height));
            using (Surface thumb = new Surface(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale))))
            {
                thumb.FitSurface(ResamplingAlgorithm.SuperSampling, source);
                using (Bitmap aliased = thumb.CreateAliasedBitmap())
                {
                    // Copies the pixels so the preview image outlives the disposed bitmap and
                    // thumbnail.
                    pbPreview.Image = new Bitmap(aliased);
                }
                // The box takes the thumbnail's size, so a fraction times the box size lands on a
                // thumbnail pixel, e.g. (0.5, 0.25) in 256x128 maps to (128, 32).
                pbPreview.Size = thumb.Size;
            }
        }

        private PointF ToScreen(PointF vertex)
        {
            return new PointF(vertex.X * pbPreview.Width, vertex.Y * pbPreview.Height);
        }

        private void pbPreview_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || Token == null)
                return;
            // the nearest corner within reach of the pointer
            float best = HandleRadius * HandleRadius * 4;
            m_dragIndex = -1;
            // The starting reach 6*6*4 = 144 is a squared distance, so only corners under 12
            // pixels away count; a press farther from every corner leaves -1 and starts no drag.
            for (int i = 0; i < Token.Vertices.Length; i++)
            {
                PointF pt = ToScreen(Token.Vertices[i]);
                float distSq = (pt.X - e.X) * (pt.X - e.X) + (pt.Y - e.Y) * (pt.Y - e.Y);
                if (distSq < best)
                {
                    best = distSq;
                    m_dragIndex = i;
                }
            }
        }

        private void pbPreview_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_dragIndex < 0)
                return;
            // The inverse of ToScreen, clamped so dragging past the box pins the corner at the
            // image edge.
            Token.Vertices[m_dragIndex] = new PointF(
                Math.Max(0.0f, Math.Min(1.0f, (float)e.X / pbPreview.Width)),
                Math.Max(0.0f, Math.Min(1.0f, (float)e.Y / pbPreview.Height)));
            pbPreview.Invalidate();
        }

        private void pbPreview_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_dragIndex < 0)
                return;
            // Applies the release position before ending the drag, then commits once; moves during
            // the drag only repaint.
            pbPreview_MouseMove(sender, e);
            m_dragIndex = -1;
            FinishTokenUpdate();
        }

        private void pbPreview_Paint(object sender, PaintEventArgs e)
        {
            if (Token == null)
                return;
            PointF[] pts = Array.ConvertAll(Token.Vertices, ToScreen);
            using (Pen pen = new Pen(Color.Red, 1.0f))
            {
                e.Graphics.DrawPolygon(pen, pts);
                foreach (PointF pt in pts)
                {
                    // HandleRadius / 2 is integer 3, so each handle is a 6-pixel square centred on
                    // its corner.
                    e.Graphics.DrawRectangle(pen, pt.X - HandleRadius / 2, pt.Y - HandleRadius / 2, HandleRadius, HandleRadius);
                }
            }
        }

        private void nudPoints_ValueChanged(object sender, EventArgs e)
        {
            // A new count starts over from the corners spread round the image's edge.
            if (Token != null && Token.Vertices.Length != (int)nudPoints.Value)
            {
                // The length check keeps InitDialogFromToken's assignment of the same count from
                // discarding dragged corners.
                Token.Reinit((int)nudPoints.Value);
                pbPreview.Invalidate();
                FinishTokenUpdate();
            }
        }

        private void Option_Changed(object sender, EventArgs e)
        {
            // Shared by all three option controls; the radius box is editable only while
            // feathering is on.
            nudRadius.Enabled = cbFeather.Checked;
            FinishTokenUpdate();
        }

        private void InitializeComponent()
        {
            this.pbPreview = new PictureBox();
            this.lblPoints = new Label();
            this.nudPoints = new NumericUpDown();
            this.cbFeather = new CheckBox();
            this.nudRadius = new NumericUpDown();
            this.cbInvert = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudPoints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRadius)).BeginInit();
            this.SuspendLayout();
            // 
            // pbPreview
            // 
            this.pbPreview.Location = new Point(12, 12);
            this.pbPreview.Size = new Size(256, 256);
            this.pbPreview.MouseDown += new MouseEventHandler(this.pbPreview_MouseDown);
            this.pbPreview.MouseMove += new MouseEventHandler(this.pbPreview_MouseMove);
            this.pbPreview.MouseUp += new MouseEventHandler(this.pbPreview_MouseUp);
            this.pbPreview.Paint += new PaintEventHandler(this.pbPreview_Paint);
            // 
            // lblPoints
            // 
            this.lblPoints.AutoSize = true;
            this.lblPoints.Location = new Point(280, 14);
            this.lblPoints.Text = "Corners:";
            // 
            // nudPoints
            // 
            this.nudPoints.Location = new Point(340, 12);
            this.nudPoints.Minimum = 3;
            this.nudPoints.Maximum = 32;
            this.nudPoints.Value = 4;
            this.nudPoints.Size = new Size(60, 20);
            this.nudPoints.ValueChanged += new EventHandler(this.nudPoints_ValueChanged);
            // 
            // cbFeather
            // 
            this.cbFeather.AutoSize = true;
            this.cbFeather.Location = new Point(280, 44);
            this.cbFeather.Text = "Feather:";
            this.cbFeather.CheckedChanged += new EventHandler(this.Option_Changed);
            // 
            // nudRadius
            // 
            this.nudRadius.Location = new Point(340, 42);
            this.nudRadius.Minimum = 1;
            this.nudRadius.Maximum = 200;
            this.nudRadius.Value = 10;
            this.nudRadius.Enabled = false;
            this.nudRadius.Size = new Size(60, 20);
            this.nudRadius.ValueChanged += new EventHandler(this.Option_Changed);
            // 
            // cbInvert
            // 
            this.cbInvert.AutoSize = true;
            this.cbInvert.Location = new Point(280, 74);
            this.cbInvert.Text = "Transparent inside";
            this.cbInvert.CheckedChanged += new EventHandler(this.Option_Changed);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(280, 245);
            this.btnOK.Size = new Size(60, 23);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(346, 245);
            this.btnCancel.Size = new Size(60, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // EOPTConfigDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(418, 280);
            this.Controls.Add(this.pbPreview);
            this.Controls.Add(this.lblPoints);
            this.Controls.Add(this.nudPoints);
            this.Controls.Add(this.cbFeather);
            this.Controls.Add(this.nudRadius);
            this.Controls.Add(this.cbInvert);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Polygonal Transparency";
            this.Load += new EventHandler(this.EOPTConfigDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudPoints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
