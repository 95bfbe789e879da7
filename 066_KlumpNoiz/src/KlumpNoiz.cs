/*
 * Paint.NET noise effect that builds a clumped pattern in its configuration dialog and then copies
 * it into the image. Pressing Render Settings sprinkles random white seed pixels on black. It
 * grows them outward over several passes, using a falling brightness threshold and random,
 * direction-filtered acceptance, then blends two chosen colors by the result. After a completed
 * render, OK saves the bitmap to a temp file and sets the token's Save flag. The effect's
 * OnSetRenderInfo reads that flag, loads the file and draws it onto the destination, while Render
 * itself writes nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
namespace KlumpNoiz
{
    /// <summary>
    /// All generation runs on the UI thread; the Stop button and progress bar are serviced through
    /// Application.DoEvents between rows.
    /// </summary>
    public class EffectPluginConfigDialog:EffectConfigDialog
    {
        /// <summary>
        /// Becomes true only when OK is pressed after a completed render; it is copied into the
        /// token's Save flag, which tells the effect to load the saved file.
        /// </summary>
        private bool saver;
        Random rnd;
        Rectangle mybounds, panelbounds;
        Bitmap bmp;
        /// <summary>
        /// True only after an uncancelled render with no later scrollbar change; OK saves the image
        /// only then.
        /// </summary>
        bool RenderComplete;        
        /// <summary>
        /// Eight neighbour offsets as (dx, dy) pairs; a row index here is also the direction number
        /// that bias can exclude.
        /// </summary>
        int[,] grid = new int[,] { { 1, 1 }, { -1, -1 }, { 1, -1 }, { -1, 1 }, { 0, 1 }, { 1, 0 }, { -1, 0 }, { 0, -1 } };
        /// <summary>
        /// Indexed by the bias scrollbar (0 to 36, one per entry); button1_Click splits each entry
        /// into two direction numbers with /8 and %8.
        /// </summary>
        int[] biasgrid = new int[] { -9, 0, 1, 2, 3, 4, 5, 6, 7, 9, 10, 11, 12, 13, 14, 15, 18, 19, 20, 21, 22, 23, 27, 28, 29, 30, 31, 36, 37, 38, 39, 45, 46, 47, 54, 55, 63 };
        int[] hue = new int[] { 240, 0 };
        int[] sat = new int[] { 100, 0 };
        int[] val = new int[] { 100, 100 };
        int[] alph = new int[] { 255, 255 };
       
        /// <summary>
        /// Index 0 is used where the generated value is 255, index 1 where it is 0, with a linear
        /// blend between.
        /// </summary>
        Color[] colorval = new Color[] { Color.Blue,Color.White };
        bool[] colorpicked = new bool[2];
        
        /// <summary>
        /// Set by Stop and polled after every pixel and every row of the render loops.
        /// </summary>
        bool GlobalCancel;
        
        
        private Button buttonOK;
        private Label bias_lab;
        private Label choices_lab;
        private ProgressBar progressBar1;
        private Button button2;
        private Button button1;
        private HScrollBar bias;
        private HScrollBar choices;
        private HScrollBar reps;
        private HScrollBar sn;
        private Panel panel1;
        private Label reps_lab;
        private Label sn_lab;
        private Label label2;
        private Controlz.ColorWheelTR cw1;
        private Controlz.ColorWheelTR cw2;
        private Button buttonCancel;
        public EffectPluginConfigDialog()
        {
            Guid g = Guid.NewGuid();
            // Seeded from a fresh Guid's hash so each dialog instance gets a different random
            // sequence.
            rnd = new Random(g.GetHashCode());
            InitializeComponent();
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new EffectPluginConfigToken(false,1,120,2,0,Color.Red,Color.Blue);
        }

        /// <summary>
        /// OK reaches this through FinishTokenUpdate, so saver must already hold its final value.
        /// </summary>
        protected override void InitTokenFromDialog()
        {
            ((EffectPluginConfigToken)EffectToken).Save =saver;
            ((EffectPluginConfigToken)EffectToken)._Sn = sn.Value;
            ((EffectPluginConfigToken)EffectToken)._Reps = reps.Value;
            ((EffectPluginConfigToken)EffectToken)._Bias = bias.Value;
            ((EffectPluginConfigToken)EffectToken)._Choices = choices.Value;
            ((EffectPluginConfigToken)EffectToken)._Color1 = colorval[0];
            ((EffectPluginConfigToken)EffectToken)._Color2 = colorval[1];

        }// InitTokenFromDialog
        /// <summary>
        /// Each scrollbar assignment fires generic_ValueChanged, refreshing its label and clearing
        /// RenderComplete; HScrollBar.Value throws ArgumentOutOfRangeException for token values
        /// outside a bar's range.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            // Set the visual state of the dialog to match the token
            saver = false;
            sn.Value = token._Sn;
            reps.Value = token._Reps;
            choices.Value = token._Choices;
            bias.Value = token._Bias;
            colorval[0] = token._Color1;
            cw1.colorval = token._Color1;
            colorval[1] = token._Color2;
            cw2.colorval = token._Color2;
        }// protected override void InitDialogFromToken()

        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.bias_lab = new System.Windows.Forms.Label();
            this.choices_lab = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.bias = new System.Windows.Forms.HScrollBar();
            this.choices = new System.Windows.Forms.HScrollBar();
            this.reps = new System.Windows.Forms.HScrollBar();
            this.sn = new System.Windows.Forms.HScrollBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.reps_lab = new System.Windows.Forms.Label();
            this.sn_lab = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cw2 = new Controlz.ColorWheelTR();
            this.cw1 = new Controlz.ColorWheelTR();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(533, 385);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(452, 387);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // bias_lab
            // 
            this.bias_lab.AutoSize = true;
            this.bias_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bias_lab.Location = new System.Drawing.Point(346, 341);
            this.bias_lab.Name = "bias_lab";
            this.bias_lab.Size = new System.Drawing.Size(39, 13);
            this.bias_lab.TabIndex = 18;
            this.bias_lab.Tag = "Bias";
            this.bias_lab.Text = "Bias -0";
            // 
            // choices_lab
            // 
            this.choices_lab.AutoSize = true;
            this.choices_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.choices_lab.Location = new System.Drawing.Point(346, 294);
            this.choices_lab.Name = "choices_lab";
            this.choices_lab.Size = new System.Drawing.Size(50, 13);
            this.choices_lab.TabIndex = 19;
            this.choices_lab.Tag = "Scatter";
            this.choices_lab.Text = "Scatter 2";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(10, 270);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(332, 16);
            this.progressBar1.TabIndex = 15;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(174, 386);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(74, 24);
            this.button2.TabIndex = 14;
            this.button2.Text = "Stop";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(94, 386);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(74, 24);
            this.button1.TabIndex = 13;
            this.button1.Text = "Render Settings";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // bias
            // 
            this.bias.LargeChange = 1;
            this.bias.Location = new System.Drawing.Point(349, 354);
            this.bias.Maximum = 36;
            this.bias.Name = "bias";
            this.bias.Size = new System.Drawing.Size(298, 22);
            this.bias.TabIndex = 10;
            this.bias.ValueChanged += new System.EventHandler(this.generic_ValueChanged);
            // 
            // choices
            // 
            this.choices.LargeChange = 1;
            this.choices.Location = new System.Drawing.Point(349, 307);
            this.choices.Maximum = 50;
            this.choices.Minimum = 2;
            this.choices.Name = "choices";
            this.choices.Size = new System.Drawing.Size(298, 22);
            this.choices.TabIndex = 11;
            this.choices.Value = 2;
            this.choices.ValueChanged += new System.EventHandler(this.generic_ValueChanged);
            // 
            // reps
            // 
            this.reps.LargeChange = 1;
            this.reps.Location = new System.Drawing.Point(12, 351);
            this.reps.Maximum = 512;
            this.reps.Minimum = 10;
            this.reps.Name = "reps";
            this.reps.Size = new System.Drawing.Size(289, 22);
            this.reps.TabIndex = 12;
            this.reps.Value = 20;
            this.reps.ValueChanged += new System.EventHandler(this.generic_ValueChanged);
            // 
            // sn
            // 
            this.sn.LargeChange = 1;
            this.sn.Location = new System.Drawing.Point(12, 307);
            this.sn.Maximum = 5;
            this.sn.Minimum = 1;
            this.sn.Name = "sn";
            this.sn.Size = new System.Drawing.Size(289, 22);
            this.sn.TabIndex = 9;
            this.sn.Value = 1;
            this.sn.ValueChanged += new System.EventHandler(this.generic_ValueChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Location = new System.Drawing.Point(12, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(330, 239);
            this.panel1.TabIndex = 8;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // reps_lab
            // 
            this.reps_lab.AutoSize = true;
            this.reps_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.reps_lab.Location = new System.Drawing.Point(5, 338);
            this.reps_lab.Name = "reps_lab";
            this.reps_lab.Size = new System.Drawing.Size(54, 13);
            this.reps_lab.TabIndex = 21;
            this.reps_lab.Tag = "Sprawl";
            this.reps_lab.Text = "Sprawl 10";
            // 
            // sn_lab
            // 
            this.sn_lab.AutoSize = true;
            this.sn_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sn_lab.Location = new System.Drawing.Point(7, 294);
            this.sn_lab.Name = "sn_lab";
            this.sn_lab.Size = new System.Drawing.Size(68, 13);
            this.sn_lab.TabIndex = 20;
            this.sn_lab.Tag = "Distribution";
            this.sn_lab.Text = "Distribution 1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(7, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 13);
            this.label2.TabIndex = 22;
            this.label2.Text = "Preview";
            // 
            // cw2
            // 
            this.cw2.colorval = System.Drawing.Color.Blue;
            this.cw2.Location = new System.Drawing.Point(349, 169);
            this.cw2.Margin = new System.Windows.Forms.Padding(0);
            this.cw2.MaximumSize = new System.Drawing.Size(298, 100);
            this.cw2.MinimumSize = new System.Drawing.Size(298, 100);
            this.cw2.Name = "cw2";
            this.cw2.Size = new System.Drawing.Size(298, 100);
            this.cw2.TabIndex = 24;
            this.cw2.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.cw2_ValueChanged);
            // 
            // cw1
            // 
            this.cw1.colorval = System.Drawing.Color.Blue;
            this.cw1.Location = new System.Drawing.Point(349, 36);
            this.cw1.Margin = new System.Windows.Forms.Padding(0);
            this.cw1.MaximumSize = new System.Drawing.Size(298, 100);
            this.cw1.MinimumSize = new System.Drawing.Size(298, 100);
            this.cw1.Name = "cw1";
            this.cw1.Size = new System.Drawing.Size(298, 100);
            this.cw1.TabIndex = 23;
            this.cw1.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.cw1_ValueChanged);
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(654, 414);
            this.Controls.Add(this.cw2);
            this.Controls.Add(this.cw1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.reps_lab);
            this.Controls.Add(this.sn_lab);
            this.Controls.Add(this.bias_lab);
            this.Controls.Add(this.choices_lab);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.bias);
            this.Controls.Add(this.choices);
            this.Controls.Add(this.reps);
            this.Controls.Add(this.sn);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "EffectPluginConfigDialog";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EffectPluginConfigDialog_FormClosed);
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.VisibleChanged += new System.EventHandler(this.EffectPluginConfigDialog_VisibleChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EffectPluginConfigDialog_Paint);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.sn, 0);
            this.Controls.SetChildIndex(this.reps, 0);
            this.Controls.SetChildIndex(this.choices, 0);
            this.Controls.SetChildIndex(this.bias, 0);
            this.Controls.SetChildIndex(this.button1, 0);
            this.Controls.SetChildIndex(this.button2, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.choices_lab, 0);
            this.Controls.SetChildIndex(this.bias_lab, 0);
            this.Controls.SetChildIndex(this.sn_lab, 0);
            this.Controls.SetChildIndex(this.reps_lab, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.cw1, 0);
            this.Controls.SetChildIndex(this.cw2, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region Event Handlers
        /// <summary>
        /// The file is written and saver set before FinishTokenUpdate, so the token carries Save
        /// only when a matching file exists; the path must match the one OnSetRenderInfo loads.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (RenderComplete)
            {
                saver = true;
                bmp.Save(System.IO.Path.GetTempPath() + "TRsKN.bmp");
                
            }
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }// buttonOK_Click

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }// buttonCancel_Click

        /// <summary>
        /// bmp is sized to the whole source surface bounds, not the selection, and must exist
        /// before rendering or panel painting.
        /// </summary>
        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            panelbounds = panel1.ClientRectangle;
            mybounds = EffectSourceSurface.Bounds;
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            this.Text = EffectPlugin.StaticName + " ver. " + v.Major + "." + v.Minor + "." + v.Build;
            bmp = new Bitmap(mybounds.Width, mybounds.Height, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// button1 is disabled for the whole render, so repaints triggered by DoEvents mid-render
        /// skip bmp while it is locked or being swapped.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            if (button1.Enabled)
            {
                drawpanel();
            }
        }
        private void button2_Click(object sender, EventArgs e)
        {
            GlobalCancel = true;
        }
        /// <summary>
        /// Shared by all four scrollbars: the label is found by the bar's Name plus "_lab" and its
        /// Tag gives the prefix, e.g. reps at 20 shows "Sprawl 20"; any change marks the last
        /// render stale.
        /// </summary>
        private void generic_ValueChanged(object sender, EventArgs e)
        {
            RenderComplete = false;
            HScrollBar hb = (HScrollBar)sender;
            Label lab = (Label)Controls[hb.Name + "_lab"];
            lab.Text = lab.Tag + " " + hb.Value.ToString();
        }

        private void EffectPluginConfigDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            bmp.Dispose();
        }

        private void EffectPluginConfigDialog_Paint(object sender, PaintEventArgs e)
        {

        }
        #endregion
        /// <summary>
        /// The checkerboard shows through transparent areas from low-alpha colors; bmp is drawn
        /// unscaled at the panel origin, so only the part that fits is visible.
        /// </summary>
        private void drawpanel()
        {
            Graphics g = panel1.CreateGraphics();
            Graphics g2 = panel1.CreateGraphics();
            HatchBrush backBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.LightGray, Color.White);
            g.FillRectangle(backBrush, panel1.ClientRectangle);
            backBrush.Dispose();
            g.DrawImage(bmp, 0, 0);
            g.Dispose();
        }
        unsafe private void button1_Click(object sender, EventArgs e)
        {
            int i, j, k, l;
            // sn 1 to 5 gives 0.0005 to 0.0025 seeds per pixel, e.g. sn 1 on 800 by 600 gives 240
            // seeds; repeated positions merge.
            double inc = (double)sn.Value * 0.0025 / 5.0;
            double numreps = mybounds.Height * mybounds.Width * inc;
            EnableControls(false);
            GlobalCancel = false;
            RenderComplete = false;
            // E.g. bias 10 picks entry 10, giving bias2 1 and bias1 2, so neighbours (-1,-1) and
            // (1,-1) cannot trigger growth; entry -9 gives -1 for both, which matches no
            // direction.
            int bias2 = biasgrid[bias.Value]/8;
            int bias1 = biasgrid[bias.Value]%8;
            Graphics imggraph = Graphics.FromImage(bmp);
            // Black gives value 0, marking every pixel a growth candidate; white seeds carry 255.
            imggraph.Clear(Color.Black);
            imggraph.Dispose();
            for (i = 0; i < numreps; i++)
            {
                j = rnd.Next(mybounds.Width);
                k = rnd.Next(mybounds.Height);
                bmp.SetPixel(j, k, Color.White);            
            }
            // Counts pixel visits over all passes and serves as the progress denominator.
            long totalreps = (long)mybounds.Width * mybounds.Height * reps.Value;
            long cumret = 0;

            // Each pass reads only the previous pass's bitmap and writes a fresh one, so growth
            // spreads at most one pixel per pass.
            for (i = 0; i < reps.Value; i++)
            {
                BitmapData bmp1 = bmp.LockBits(mybounds, ImageLockMode.ReadOnly, bmp.PixelFormat);
                byte* istart = (byte*)bmp1.Scan0;
                // A new bitmap starts all zero, so pixels not grown this pass stay 0 and remain
                // candidates next pass.
                Bitmap bmp2 = new Bitmap(mybounds.Width, mybounds.Height, PixelFormat.Format32bppArgb);
                BitmapData bmp3 = bmp2.LockBits(mybounds, ImageLockMode.ReadOnly, bmp2.PixelFormat);
                byte* ostart = (byte*)bmp3.Scan0;
                // Falls each pass: reps 20 gives 255 at pass 0, 128 at pass 10 and 13 at pass 19.
                // i*255/reps stays below 255, so grown pixels are nonzero and are copied unchanged
                // afterwards.
                byte threshold = (byte)(255 - i * 255 / reps.Value);
                for (k = 0; k < mybounds.Height; k++)
                {
                    for (j = 0; j < mybounds.Width; j++)
                    {
                        // Only the first byte, blue in 32bpp ARGB memory order, carries the value;
                        // the other channels are ignored until coloring.
                        l = istart[k * bmp1.Stride + j * 4];
                        bool rw = false;
                        if (l == 0)
                        {
                            for (int m = 0; m < 8; m++)
                            {
                                // Coordinates are clamped, so at an edge the offset may land on
                                // the pixel itself, which is 0 and never passes the threshold
                                // test.
                                int x = j + grid[m, 0];
                                x = x < 0 ? 0 : x >= mybounds.Width ? mybounds.Width - 1 : x;
                                int y = k + grid[m, 1];
                                y = y < 0 ? 0 : y >= mybounds.Height ? mybounds.Height - 1 : y;
                                l = istart[y * bmp1.Stride + x * 4];
                                // A pixel grown at an earlier, higher threshold can seed growth in
                                // later passes once the threshold drops below its value.
                                if (l > threshold)
                                {
                                    // One draw of 1 in choices per pixel per pass, e.g. choices 2
                                    // gives a half chance; growth is refused if the found
                                    // neighbour's direction is excluded by bias.
                                    if (rnd.Next(choices.Value) == 1 && m != bias2 && m != bias1)
                                    {
                                        ostart[k * bmp3.Stride + j * 4] = threshold;

                                    }
                                    // Set even when growth fails, so only the first bright
                                    // neighbour in grid order is tried; a failed draw is not
                                    // retried with other neighbours.
                                    rw = true;
                                }
                                if (rw)
                                    break;
                            }
                        }
                        else
                        {
                            ostart[k * bmp3.Stride + j * 4] = istart[k * bmp1.Stride + j * 4];
                        }
                        cumret++;
                        if (GlobalCancel)
                            break;
                    }
                    // Pixel passes fill the bar from 0 to 75; coloring jumps it to 100.
                    if (cumret > totalreps)
                        cumret = totalreps;
                    
                    progressBar1.Value = (int)((cumret * 75) / totalreps);
                    // Lets the Stop click and repaints run while this loop is busy.
                    Application.DoEvents();
                    if (GlobalCancel)
                        break;
                }

                bmp.UnlockBits(bmp1);
                // bmp2 is unlocked, then the new pass is cloned and bmp2 is disposed, so bmp
                // always holds its own copy for the next pass.
                bmp2.UnlockBits(bmp3);
                bmp.Dispose();
                bmp = (Bitmap)bmp2.Clone();
                bmp2.Dispose();
            }
            // Each channel becomes c0*ival + c1*(1-ival) with ival = value/255; with Blue over
            // White and value 128, ival is about 0.502 and red is 255 - 128, i.e. 127.
            BitmapData colors = bmp.LockBits(mybounds, ImageLockMode.ReadOnly, bmp.PixelFormat);
            byte* cstart = (byte*)colors.Scan0;
            for (k = 0; k < mybounds.Height; k++)
            {
                for (j = 0; j < mybounds.Width; j++)
                {
                    double red;
                    double green;
                    double blue;
                    double alpha;
                    double ival = (double)cstart[k * colors.Stride + j * 4] / 255.0;
                    blue = colorval[0].B * ival + colorval[1].B - colorval[1].B * ival;
                    green = colorval[0].G * ival + colorval[1].G - colorval[1].G * ival;
                    red = colorval[0].R * ival + colorval[1].R - colorval[1].R * ival;
                    alpha = colorval[0].A * ival + colorval[1].A - colorval[1].A * ival;
                    cstart[k * colors.Stride + j * 4] = (byte)blue;
                    cstart[k * colors.Stride + j * 4 + 1] = (byte)green;
                    cstart[k * colors.Stride + j * 4 + 2] = (byte)red;
                    cstart[k * colors.Stride + j * 4 + 3] = (byte)alpha;
                }
            }
            bmp.UnlockBits(colors);

            progressBar1.Value = 100;
            EnableControls(true);
            panel1.Refresh();
            // A stopped render stays unsaved, so OK will not write the file.
            RenderComplete = !GlobalCancel;
        }
        /// <summary>
        /// OK starts disabled in the designer and is first enabled here, after a render finishes.
        /// </summary>
        private void EnableControls(bool b)
        {
            button1.Enabled = b;
            sn.Enabled = b;
            reps.Enabled = b;
            choices.Enabled = b;
            bias.Enabled = b;
            buttonOK.Enabled = b;
        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void EffectPluginConfigDialog_VisibleChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Color picks only update colorval; they are applied at the next render.
        /// </summary>
        private void cw2_ValueChanged(object sender, Color e)
        {
            colorval[1] = e;
        }

        private void cw1_ValueChanged(object sender, Color e)
        {
            colorval[0] = e;
        }
    }// EffectPluginConfigDialog class
    /// <summary>
    /// Each getter indexes [0] of the attribute array, so a missing assembly attribute throws
    /// IndexOutOfRangeException.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return ((System.Reflection.AssemblyCompanyAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false)[0]).Company;
            }
        }

        public string Copyright
        {
            get
            {
                return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.plugin-author.example");
            }
        }

    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "TR's KlumpNoiz")]
    public class EffectPlugin : Effect
    {
        private bool dosave;
        
        /// <summary>
        /// Also used in the dialog's title bar.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "TR's KlumpNoiz";
            }
        }

        public static System.Drawing.Bitmap StaticImage
        {
            get
            {
                return (KlumpNoiz.Properties.Resources.Icon);
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Noise;
            }
        }

        public EffectPlugin()
            : base(StaticName,StaticImage,StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog  CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }

         /// <summary>
         /// Runs base.OnSetRenderInfo first, then, when the token's Save flag is set, loads the
         /// temp bitmap written by buttonOK_Click and draws it unscaled at the destination surface
         /// origin.
         /// </summary>
         protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
         {
             EffectPluginConfigToken token = (EffectPluginConfigToken)parameters;

             this.EnvironmentParameters.GetSelection(srcArgs.Bounds);
             Rectangle bounds = srcArgs.Bounds;
             dosave = token.Save;

             base.OnSetRenderInfo(parameters, dstArgs, srcArgs);
             if (dosave)
             {
                 Bitmap loadme = new Bitmap(System.IO.Path.GetTempPath() + "TRsKN.bmp");
                 RenderArgs args = new RenderArgs(dstArgs.Surface);
                 Graphics g = args.Graphics;
                 g.DrawImage(loadme, 0, 0);
                 g.Dispose();
                 loadme.Dispose();
             }

         }// OnSetRenderInfo()
         #region Required Methods
         /// <summary>
         /// Writes nothing; destination content comes only from OnSetRenderInfo.
         /// </summary>
         public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
        }

        protected override void OnDispose(bool disposing)
        {
        }
        #endregion

    }// EffectPlugin class

}// KlumpNoiz namespace
