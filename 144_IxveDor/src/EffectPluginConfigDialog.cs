/*
 * Shows the source image as a preview and, when Convert is pressed, writes six cube-face TIFF
 * files whose names share the chosen save path as a prefix. North and South map the top and bottom
 * caps of the source into a square through a polar lookup, hand the square to UnBarrel through the
 * shared bmBilinear field, then rotate it and save it. Pano cuts four side faces around the
 * horizon row. Every stage writes pixels straight into locked bitmap memory, advances its own span
 * of the progress bar, and draws a small preview into the panel, with DoEvents letting the window
 * repaint between rows.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Windows.Forms;
using System.IO;



namespace IxveDor
{
    public class EffectPluginConfigDialog 
        : EffectConfigDialog
    {
        /// <summary>
        /// Working bitmap shared by North or South and UnBarrel. It is created, remapped, saved and
        /// disposed inside each of those calls, so it holds a live bitmap only while one of them is
        /// running.
        /// </summary>
        public Bitmap bmBilinear;
        private Button buttonOK;
        private Panel panel1;
        private SaveFileDialog SFD;
        /// <summary>
        /// Starts as the user's Personal folder. After a confirmed save it holds the chosen path
        /// without its extension, which becomes the prefix of every output file name.
        /// </summary>
        public string fp = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// The maximum of 600 is split into six steps of 100: North fills 0–99, South 100–199, and
        /// the four Pano faces 200–599.
        /// </summary>
        private ProgressBar PB;

        public EffectPluginConfigDialog()
        {
            InitializeComponent();
        }

        protected override void InitialInitToken()
        {
            // The token carries no values, so the two methods below have nothing to copy in either
            // direction.
            theEffectToken = new EffectPluginConfigToken();
        }

        protected override void InitTokenFromDialog()
        {
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
        }

        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SFD = new System.Windows.Forms.SaveFileDialog();
            this.PB = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(364, 426);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Exit";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(283, 426);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Convert";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel1.Location = new System.Drawing.Point(23, 14);
            this.panel1.MaximumSize = new System.Drawing.Size(400, 400);
            this.panel1.MinimumSize = new System.Drawing.Size(400, 400);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 400);
            this.panel1.TabIndex = 3;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // PB
            // 
            this.PB.Location = new System.Drawing.Point(23, 436);
            this.PB.Maximum = 600;
            this.PB.Name = "PB";
            this.PB.Size = new System.Drawing.Size(238, 13);
            this.PB.TabIndex = 4;
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(451, 461);
            this.Controls.Add(this.PB);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximumSize = new System.Drawing.Size(457, 489);
            this.MinimumSize = new System.Drawing.Size(457, 489);
            this.Name = "EffectPluginConfigDialog";
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.PB, 0);
            this.ResumeLayout(false);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            PB.Value = 0;
            SFD.InitialDirectory = fp;
            SFD.FileName = "";
            SFD.Filter = "TIFF file (*.tif)|*.tif";
            SFD.FilterIndex = 1;
            SFD.RestoreDirectory = true;
            SFD.ValidateNames = true;

            // The six files are written only if the user confirms the save dialog; if it is
            // cancelled, just the progress bar is reset.
            if (SFD.ShowDialog() == DialogResult.OK)
            {
                fp = System.IO.Path.GetDirectoryName(SFD.FileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(SFD.FileName);
                //Extract just the filepath without the extension(irrelevant) and the file name.
                //Use this as base file name for cube map faces.
                buttonOK.Enabled = false;
                // Convert stays disabled while the stages run, because DoEvents inside them would
                // otherwise let a second click start another conversion. The call order fixes the
                // progress spans.
                North();
                South();
                Pano();
                buttonOK.Enabled = true;
            }
            PB.Value = 0;
        }

        /// <summary>
        /// Returns false if any character of str appears in GetInvalidFileNameChars. An empty
        /// string returns true.
        /// </summary>
        private bool checkedinvalid(string str)
        {

            char[] illegalNameChars = System.IO.Path.GetInvalidFileNameChars();
            char[] SetV;
            SetV = str.ToCharArray();
            bool valid;

            valid = true;
            foreach (char c in SetV)
            {
                foreach (char d in illegalNameChars)
                {
                    if (c == d)
                    {
                        valid = false;
                    }
                }
            }
            
            return valid;
        }



        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            Surface ng = EffectSourceSurface;
            // The panel zooms this bitmap to fit its 400×400 size, and the face previews are later
            // drawn over it.
            panel1.BackgroundImage = ng.CreateAliasedBitmap();
        }

        unsafe private void North()
        {
            Surface src = EffectSourceSurface;

            // Both values use integer division before the conversion to double. For a 2000×1000
            // source, width = 1000 and center = 500, so the output is a 1000×1000 square with its
            // middle at (500, 500).
            double width = (src.Bounds.Width / 2);
            double center = (src.Bounds.Height / 2);
            double yDist, theta;
            int xDst, yDst;
            float Xf, Yf;
            ColorBgra point;
            bmBilinear = new Bitmap((int)(width), (int)(width));

            Graphics g;

            System.Drawing.Imaging.BitmapData bmData = bmBilinear.LockBits(
                new Rectangle(0, 0, bmBilinear.Width, bmBilinear.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, bmBilinear.PixelFormat);
            // A new Bitmap(w, h) uses 32 bits per pixel, so each pixel is four bytes stored in B,
            // G, R, A order, and each row starts Stride bytes after the previous one.
            byte* imgPtr = (byte*)(void*)bmData.Scan0;
            double HalfpointHeight = Math.PI / 2;


            for (yDst = 0; yDst < (int)(bmBilinear.Height); yDst++)
            {
                for (xDst = 0; xDst < (int)(bmBilinear.Width); xDst++)
                {
                    // Distance from the square's middle chooses the source row, and angle chooses
                    // the source column. Pixel (800, 500) gives theta 0, so Xf = 1000 and Yf = 300
                    // / 1.571 ≈ 191. Pixel (500, 800) gives theta 0.5, so Xf = 500 with the same
                    // Yf.
                    yDist = Math.Sqrt((yDst - center) * (yDst - center) + (xDst - center) * (xDst - center));
                    theta = (Math.Atan2(yDst - center, xDst - center) / Math.PI);
                    Xf = (float)(width - theta * width);
                    Yf = (float)(yDist / HalfpointHeight);
                    point = src.GetBilinearSampleWrapped(Xf, Yf);

                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 3] = point.A;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 2] = point.R;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 1] = point.G;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst)] = point.B;

                }
                PB.Value = ((int)yDst * 100 / bmBilinear.Height);
                Application.DoEvents();
            }
            bmBilinear.UnlockBits(bmData);
            // UnBarrel must run here, after UnlockBits and before Dispose, because it locks and
            // rewrites bmBilinear itself.
            UnBarrel();
            bmBilinear.RotateFlip(RotateFlipType.Rotate90FlipNone);
            bmBilinear.Save(fp + "_u.tif", System.Drawing.Imaging.ImageFormat.Tiff);
            g = panel1.CreateGraphics();
            // The North preview goes into the bottom-left quarter of the panel, and the South
            // preview into the bottom-right quarter.
            g.DrawImage(bmBilinear, 0, panel1.Height / 2, panel1.Width / 2, panel1.Height / 2);
            g.Dispose();
            bmBilinear.Dispose();
            Application.DoEvents();
        }

        unsafe private void South()
        {
            Surface src = EffectSourceSurface;

            double width = (src.Bounds.Width / 2);
            double center = (src.Bounds.Height / 2);
            double yDist, theta, xTwin;
            int xDst, yDst;
            float Xf, Yf;
            ColorBgra point;
            bmBilinear = new Bitmap((int)(width), (int)(width));

            Graphics g;

            System.Drawing.Imaging.BitmapData bmData = bmBilinear.LockBits(
                new Rectangle(0, 0, bmBilinear.Width, bmBilinear.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, bmBilinear.PixelFormat);
            byte* imgPtr = (byte*)(void*)bmData.Scan0;
            double HalfpointHeight = Math.PI / 2;

            for (yDst = 0; yDst < (int)(bmBilinear.Height); yDst++)
            {
                for (xDst = 0; xDst < (int)(bmBilinear.Width); xDst++)
                {
                    yDist = Math.Sqrt((yDst - center) * (yDst - center) + (xDst - center) * (xDst - center));
                    // The column is mirrored, so the bottom cap is read with the opposite sense of
                    // rotation to the top cap.
                    xTwin = bmBilinear.Width - xDst;
                    theta = (Math.Atan2(yDst - center, xTwin - center) / Math.PI);
                    Xf = (float)(width - theta * width);
                    // Distance is measured up from row bmBilinear.Height, which equals the source
                    // height when the source is twice as wide as tall. The middle of the square
                    // therefore samples the bottom edge.
                    Yf = (float)(bmBilinear.Height - yDist / HalfpointHeight);
                    point = src.GetBilinearSampleWrapped(Xf, Yf);

                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 3] = point.A;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 2] = point.R;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 1] = point.G;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst)] = point.B;
                }
                PB.Value = ((int)yDst * 100 / bmBilinear.Height) + 100;
                Application.DoEvents();
            }
            bmBilinear.UnlockBits(bmData);
            UnBarrel();
            bmBilinear.RotateFlip(RotateFlipType.Rotate90FlipNone);
            bmBilinear.Save(fp + "_d.tif", System.Drawing.Imaging.ImageFormat.Tiff);

            g = panel1.CreateGraphics();
            g.DrawImage(bmBilinear, panel1.Width / 2, panel1.Height / 2, panel1.Width / 2, panel1.Height / 2);
            g.Dispose();
            bmBilinear.Dispose();

            Application.DoEvents();
        }

        unsafe private void Pano()
        {
            Surface src = EffectSourceSurface;

            Rectangle r = src.Bounds;
            double yDist, xDist, xOfst;
            string[] Ltrs = new string[6] {"l","f","r","b","u","d"};
            double HalfpointWidth = Math.PI / 2;
            double HalfpointHeight = Math.PI / 2;
            double HrzStepAngle = (2*Math.PI / r.Width);
            int SrcSqrHf = r.Width / 2;
            // The field of view is 90° on both axes. For a 2000-wide source, SrcSqrHf = 1000,
            // BltSqrHf ≈ 707.1, HrzWidth is about 1000 after truncation, Intercept ≈ 500, and each
            // source column spans 2π/2000 radians.
            double BltSqrHf = (SrcSqrHf / (2 * Math.Sin(HalfpointHeight / 2)));
            int HrzWidth = (int)(BltSqrHf * 2 * Math.Sin(HalfpointWidth / 2));
            double Intercept = BltSqrHf * Math.Cos(HalfpointWidth / 2);
            double theta;
            int xDst, yDst, xOffset, yOffset;
            double bltX, bltY;
            double factor;
            Bitmap bmBilinear;
            ColorBgra point;

            bmBilinear = new Bitmap(HrzWidth,SrcSqrHf);

            for (xOfst = 0; xOfst < 4; xOfst++)
            {
                // r.Width / 4 is integer-divided and then scaled, so the face centres sit at
                // columns 0, 500, 1000 and 1500 for a 2000-wide source. yOffset places the horizon
                // on the middle row.
                xOffset = (int)(r.Width / 4 * xOfst);
                yOffset = (int)(r.Height/ 2);
                System.Drawing.Imaging.BitmapData bmData = bmBilinear.LockBits(
                    new Rectangle(0, 0, bmBilinear.Width, bmBilinear.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite, bmBilinear.PixelFormat);
                byte* imgPtr = (byte*)(void*)bmData.Scan0;

                for (xDst = 0; xDst < (int)(bmBilinear.Width); xDst++)
                {
                    bltX = (double)(xDst - (HrzWidth / 2.0));//Screen corrduinates relative to center.
                    // At the face edge bltX ≈ 500, so theta = π/4, which is 250 source columns
                    // either side of xOffset. Each face therefore covers a quarter of the width,
                    // and the wrapped sampler folds negative columns around.
                    theta = Math.Atan(bltX / Intercept);
                    xDist = (theta / HrzStepAngle) + xOffset;
                    // This is the distance from the eye to the column on the face plane. It is
                    // computed once per column, which is why x is the outer loop. At the edge it
                    // is 707 instead of 500, so a bottom pixel at bltY = 500 lands 196 rows below
                    // the horizon rather than 250.
                    factor = Intercept / Math.Cos(theta);
                    for (yDst = 0; yDst < (int)(bmBilinear.Height); yDst++)
                    {
                        bltY = (double)(yDst - (SrcSqrHf / 2.0));
                        theta = Math.Atan(bltY / factor);
                        yDist = (theta / HrzStepAngle) + yOffset;

                        point = src.GetBilinearSampleWrapped((float)xDist,(float)yDist);

                        imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 3] = point.A;
                        imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 2] = point.R;
                        imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 1] = point.G;
                        imgPtr[(yDst * bmData.Stride) + (4 * xDst)] = point.B;
                    }
                    // Face index × 100 plus the column share, offset by 200, so the last column of
                    // face 3 reports 599.
                    PB.Value = ((int)xDst * 100 / bmBilinear.Width) + ((int)xOfst * 100) + 200;
                    Application.DoEvents();
                }
                bmBilinear.UnlockBits(bmData);
                // Faces 0 to 3 are saved with the suffixes _l, _f, _r and _b. The single bitmap is
                // saved before the next face overwrites it and is disposed only after the loop.
                bmBilinear.Save(fp + "_" + Ltrs[(int)xOfst] + ".tif", System.Drawing.Imaging.ImageFormat.Tiff);
                Graphics g = panel1.CreateGraphics();
                // The int casts turn the double index into quarters of the panel: face 0 at (0,
                // 0), 1 at (200, 0), 2 at (0, 200) and 3 at (200, 200).
                g.DrawImage(bmBilinear, (int)((panel1.Width / 2) * (xOfst % 2)), (int)((xOfst / 2)) * panel1.Height/2,panel1.Height/2,panel1.Height/2);
                g.Dispose();
                Application.DoEvents();
            }
            bmBilinear.Dispose();
        }

        unsafe private void UnBarrel()
        {
            // Samples are read from this separate copy, because the loop writes back into
            // bmBilinear, and reading in place would pick up pixels that have already been
            // remapped.
            Surface src = Surface.CopyFromBitmap(bmBilinear);

            double curR, newR;
            int xDst, yDst;
            double h = (double)(src.Height / 2);

            System.Drawing.Imaging.BitmapData bmData = bmBilinear.LockBits(
                new Rectangle(0, 0, bmBilinear.Width, bmBilinear.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, bmBilinear.PixelFormat);
            byte* imgPtr = (byte*)(void*)bmData.Scan0;
            ColorBgra point;
            // The result is slightly above h. For h = 500, range = √251000 ≈ 501.
            double range = Math.Sqrt(h + h + (h * h));

            for (yDst = 0; yDst < bmBilinear.Height; yDst++)
            {
                for (xDst = 0; xDst < bmBilinear.Width; xDst++)
                {
                    double dx = xDst - h;
                    double dy = yDst - h;
                    curR = Math.Sqrt((dx * dx) + (dy * dy));
                    double dr = (curR / range);
                    // Only the exact middle pixel gets here. Its limit of atan(dr)/dr is 1, which
                    // avoids the 0/0 that would give NaN.
                    if (dr == 0)
                    {
                        newR = 1;
                    }
                    else
                    {
                        // The factor is at most 1 and pulls samples toward the middle. With dr =
                        // 1, newR = π/4 ≈ 0.785, so the pixel at radius 501 reads from radius ≈
                        // 393.
                        newR = (Math.Atan(dr))/ dr;
                    }
                    float X = (float)(h + newR * dx);
                    float Y = (float)(h + newR * dy);
                    point = src.GetBilinearSampleWrapped(X, Y);
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 3] = point.A;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 2] = point.R;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 1] = point.G;
                    imgPtr[(yDst * bmData.Stride) + (4 * xDst) + 0] = point.B;
                }
            }
            bmBilinear.UnlockBits(bmData);
            src.Dispose();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
