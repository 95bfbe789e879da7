/*
 * Builds the light rays settings dialog in code and moves values between its controls and a
 * LightRaysConfigToken. The constructor lays out an empty top strip, a settings panel docked to
 * the bottom of the main panel, and a gray bottom bar holding OK and Cancel. InitDialogFromToken
 * pushes token values into the trackbars and check boxes, and InitTokenFromDialog reads them back
 * into the host's token. Both the visible reset button and the hidden Rand button reload the
 * defaults kept in FunctionToken. One CheckedChanged rule set, run from Fill, Color Gradient and
 * Radial Grad., enables or disables the gradient, swap and anti-alias boxes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using PaintDotNet;


namespace PaintDotNet.Effects {
    internal class LightRaysConfigDialog : EffectConfigDialog {

        /// <summary>
        /// The token the controls were last loaded from or saved to. filld_CheckedChanged reads its
        /// antia flag, so it must be assigned before any check box changes during loading.
        /// </summary>
        private PaintDotNet.Effects.LightRaysConfigToken token;

        /// <summary>
        /// The default settings: the dialog's first token, and what Reset restores.
        /// </summary>
        private readonly LightRaysConfigToken FunctionToken = new LightRaysConfigToken();

        /// <summary>
        /// Captions placed at fixed Locations inside x2; nothing changes them after construction.
        /// </summary>
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        /// <summary>
        /// Each trackbar is read into one token amount. The pairing is set in InitTokenFromDialog
        /// and the constructor comments give each range; the control names don't describe how
        /// Render uses the values.
        /// </summary>
        private TrackBar triangle_scale;
        private TrackBar valOffsetX;
        private TrackBar valOffsetY;
        private TrackBar valInnerRadius;
        private TrackBar valShOuterRadius;
        private TrackBar valAngleOfRays;
        private TrackBar valAngleOfShRays;
        private TrackBar valDepthOfShRays;
        /// <summary>
        /// Each check box maps one to one onto the token flag of the same name.
        /// </summary>
        private CheckBox antia;
        private CheckBox filld;
        private CheckBox colgrd;
        private CheckBox colswp;
        private CheckBox grdswp;
        private CheckBox grdray;
        private CheckBox hasard;
        /// <summary>
        /// Fed into token.reseed. Render only checks whether it differs from the last value, so
        /// moving it triggers a new random seed rather than choosing one.
        /// </summary>
        private TrackBar seed;
        /// <summary>
        /// Hidden, but wired to Reset_Click just like reset.
        /// </summary>
        private Button button1;
        public Button reset;
        private Button ok;
        private Button cancel;
        private Label phase;
        /// <summary>
        /// An empty strip docked to the top of x1, dark gray with light text.
        /// </summary>
        private Label sortie;
        /// <summary>
        /// x1 fills the form and holds sortie and x2. x2 holds every setting control.
        /// </summary>
        private Panel x1;
        private Panel x2;
        /// <summary>
        /// ma_picture fills the form behind x1. ma_picture2 is a gray bar docked to the form's
        /// bottom that carries OK and Cancel.
        /// </summary>
        private PictureBox ma_picture;
        private PictureBox ma_picture2;

        /// <summary>
        /// Shows the version text from LightRaysResource, assigned at the end of the constructor.
        /// </summary>
        private Label ver;
        private Label label13;
        private Label label14;
        /// <summary>
        /// Shows the reset bitmap as a background image inside x2.
        /// </summary>
        private PictureBox pictureBox1;
        private Label label15;

        /// <summary>
        /// All controls are created first, so the property blocks below can refer to any of them,
        /// for example ma_picture2 adding ok and cancel. BeginInit/EndInit and
        /// SuspendLayout/ResumeLayout bracket the whole setup.
        /// </summary>
        public LightRaysConfigDialog() {

            this.x2 = new System.Windows.Forms.Panel();
            this.ma_picture = new PictureBox();
            this.ma_picture2 = new PictureBox();
            this.sortie = new Label();
            this.x1 = new System.Windows.Forms.Panel();
            this.phase = new Label();
            this.reset = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.ok = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.seed = new System.Windows.Forms.TrackBar();
            this.hasard = new System.Windows.Forms.CheckBox();
            this.grdray = new System.Windows.Forms.CheckBox();
            this.grdswp = new System.Windows.Forms.CheckBox();
            this.colswp = new System.Windows.Forms.CheckBox();
            this.colgrd = new System.Windows.Forms.CheckBox();
            this.filld = new System.Windows.Forms.CheckBox();
            this.antia = new System.Windows.Forms.CheckBox();
            this.valDepthOfShRays = new System.Windows.Forms.TrackBar();
            this.valAngleOfShRays = new System.Windows.Forms.TrackBar();
            this.valAngleOfRays = new System.Windows.Forms.TrackBar();
            this.valShOuterRadius = new System.Windows.Forms.TrackBar();
            this.valInnerRadius = new System.Windows.Forms.TrackBar();
            this.valOffsetY = new System.Windows.Forms.TrackBar();
            this.valOffsetX = new System.Windows.Forms.TrackBar();
            this.triangle_scale = new System.Windows.Forms.TrackBar();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ver = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label15 = new System.Windows.Forms.Label();

            ((System.ComponentModel.ISupportInitialize)(this.ma_picture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ma_picture2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valDepthOfShRays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valAngleOfShRays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valAngleOfRays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valShOuterRadius)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valInnerRadius)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valOffsetX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.triangle_scale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();

            this.SuspendLayout();
			// ma_picture
			// 
            this.ma_picture.BackColor = System.Drawing.Color.Transparent;
            this.ma_picture.Parent = this;
            // Because it is docked, the Location below has no effect. The later BackColor
            // assignment, Gray, is the one that stays.
            this.ma_picture.Dock = DockStyle.Fill;
            this.ma_picture.Location = new System.Drawing.Point(0, 30);
            this.ma_picture.Name = "ma_picture";
            this.ma_picture.TabIndex = 2;
            this.ma_picture.TabStop = false;
            this.ma_picture.BackColor = Color.Gray;

			// ma_picture2
			// 
            this.ma_picture2.BackColor = System.Drawing.Color.Transparent;
            this.ma_picture2.Parent = this;
            // Docked to the bottom at 170 pixels high. OK and Cancel, at y = 140, sit inside this
            // bar.
            this.ma_picture2.Dock = DockStyle.Bottom;
            this.ma_picture2.Height = 170;
            this.ma_picture2.Location = new System.Drawing.Point(0, 30);
            this.ma_picture2.Name = "ma_picture2";
            this.ma_picture2.TabIndex = 2;
            this.ma_picture2.TabStop = false;
            this.ma_picture2.BackColor = Color.Gray;
            // OK and Cancel are children of this bar, not of x2, so they sit below the settings
            // rather than among them.
            this.ma_picture2.Controls.Add(this.ok);
            this.ma_picture2.Controls.Add(this.cancel);



			// x2
			// 
            this.x2.Controls.Add(this.ver);
            // Every setting control lives in x2 and is placed by its fixed Location.
            this.x2.Controls.Add(this.phase);
            this.x2.Controls.Add(this.reset);
            this.x2.Controls.Add(this.button1);
            this.x2.Controls.Add(this.seed);
            this.x2.Controls.Add(this.hasard);
            this.x2.Controls.Add(this.grdray);
            this.x2.Controls.Add(this.grdswp);
            this.x2.Controls.Add(this.colswp);
            this.x2.Controls.Add(this.colgrd);
            this.x2.Controls.Add(this.filld);
            this.x2.Controls.Add(this.antia);
            this.x2.Controls.Add(this.valDepthOfShRays);
            this.x2.Controls.Add(this.valAngleOfShRays);
            this.x2.Controls.Add(this.valAngleOfRays);
            this.x2.Controls.Add(this.valShOuterRadius);
            this.x2.Controls.Add(this.valInnerRadius);
            this.x2.Controls.Add(this.valOffsetY);
            this.x2.Controls.Add(this.valOffsetX);
            this.x2.Controls.Add(this.triangle_scale);
            this.x2.Controls.Add(this.label10);
            this.x2.Controls.Add(this.label9);
            this.x2.Controls.Add(this.label8);
            this.x2.Controls.Add(this.label7);
            this.x2.Controls.Add(this.label6);
            this.x2.Controls.Add(this.label5);
            this.x2.Controls.Add(this.label4);
            this.x2.Controls.Add(this.label3);
            this.x2.Controls.Add(this.label2);
            this.x2.Controls.Add(this.label1);
            this.x2.Controls.Add(this.label13);
            this.x2.Controls.Add(this.label14);
            this.x2.Controls.Add(this.pictureBox1);
            this.x2.Controls.Add(this.label15);
            // Docked to the bottom of x1 at 150 pixels high, under the top strip sortie.
            this.x2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.x2.Location = new System.Drawing.Point(0, 180);
            this.x2.Name = "x2";
            this.x2.Size = new System.Drawing.Size(430, 150);
            this.x2.TabIndex = 1;

			// x1
			// 
            this.x1.Controls.Add(this.sortie);
            this.x1.Controls.Add(this.x2);
            this.x1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.x1.Location = new System.Drawing.Point(0, 0);
            this.x1.Name = "x1";
            this.x1.Size = new System.Drawing.Size(430, 330);
            this.x1.TabIndex = 1;
			// 
			// sortie
			// 
            this.sortie.BackColor = System.Drawing.Color.Transparent;
            // A 30-pixel strip across the top of x1.
            this.sortie.Dock = System.Windows.Forms.DockStyle.Top;
            this.sortie.Location = new System.Drawing.Point(0, 0);
            this.sortie.Height = 30;
            this.sortie.Name = "sortie";
            this.sortie.TabIndex = 2;
            this.sortie.BackColor = Color.DimGray;
            this.sortie.ForeColor = Color.LightGray;
            this.sortie.TextAlign = ContentAlignment.MiddleLeft;


			// 
			// phase
			// 
            this.phase.AutoSize = true;
            this.phase.Location = new System.Drawing.Point(10, 118);
            this.phase.Name = "phase";
            this.phase.Size = new System.Drawing.Size(40, 13);
            this.phase.TabIndex = 1000;
            this.phase.Text = "Phase";
			// 
			// reset
			// 
            this.reset.Location = new System.Drawing.Point(330, 40);
            this.reset.Name = "reset";
            this.reset.Size = new System.Drawing.Size(40, 20);
            this.reset.UseVisualStyleBackColor = true;
            // Restores the defaults from FunctionToken.
            this.reset.Click += new System.EventHandler(this.Reset_Click);
            this.reset.Image = PaintDotNet.Effects.Properties.Resources.reset;
			// 
			// button1
			// 
            this.button1.Location = new System.Drawing.Point(330, 60);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(40, 20);
            this.button1.UseVisualStyleBackColor = true;
            // Same handler as reset, so this hidden button restores the defaults as well.
            this.button1.Click += new System.EventHandler(this.Reset_Click);
            this.button1.Visible = false;
            this.button1.Text = "Rand";
			// 
			// ok
			// 
            this.ok.Location = new System.Drawing.Point(265, 140);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.Text = "OK";
            this.ok.UseVisualStyleBackColor = true;
            // OK goes through Ok_Click, which sets DialogResult itself.
            this.ok.Click += new System.EventHandler(this.Ok_Click);
			// 
			// cancel
			// 
            this.cancel.DialogResult = DialogResult.Cancel;
            // Cancel carries DialogResult.Cancel, which closes the modal dialog with that result
            // when clicked, so it needs no handler.
            this.cancel.Location = new System.Drawing.Point(345, 140);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
			// 
			// seed
			// 
            this.seed.Location = new System.Drawing.Point(80, 110);
            // Range 0 to 511. The default token puts it at 0.
            this.seed.Maximum = 511;
            this.seed.Minimum = 0;
            this.seed.Name = "seed";
            this.seed.Size = new System.Drawing.Size(225, 45);
            this.seed.TabIndex = 15;
            this.seed.Value = 0;
			// 
			// hasard
			// 
            this.hasard.AutoSize = true;
            // Randomize has no handler and only reaches Render through token.hasard.
            this.hasard.Location = new System.Drawing.Point(320, 112);
            this.hasard.Name = "hasard";
            this.hasard.Size = new System.Drawing.Size(80, 17);
            this.hasard.TabIndex = 14;
            this.hasard.Text = "Randomize";
            this.hasard.UseVisualStyleBackColor = true;
			// 
			// grdray
			// 
            this.grdray.AutoSize = true;
            this.grdray.Location = new System.Drawing.Point(250, 60);
            this.grdray.Name = "grdray";
            this.grdray.Size = new System.Drawing.Size(87, 17);
            this.grdray.TabIndex = 12;
            this.grdray.Text = "Radial Grad.";
            this.grdray.UseVisualStyleBackColor = true;
            // Radial Grad. shares Color Gradient's handler, so toggling either box reruns the
            // enable rules.
            this.grdray.CheckedChanged += new System.EventHandler(this.colgrd_CheckedChanged);
			// 
			// grdswp
			// 
            this.grdswp.AutoSize = true;
            this.grdswp.Location = new System.Drawing.Point(320, 92);
            this.grdswp.Name = "grdswp";
            this.grdswp.Size = new System.Drawing.Size(87, 17);
            this.grdswp.TabIndex = 11;
            this.grdswp.Text = "Swap Direction";
            this.grdswp.UseVisualStyleBackColor = true;
			// 
			// colswp
			// 
            this.colswp.AutoSize = true;
            this.colswp.Location = new System.Drawing.Point(250, 92);
            this.colswp.Name = "colswp";
            this.colswp.Size = new System.Drawing.Size(113, 17);
            this.colswp.TabIndex = 11;
            this.colswp.Text = "Invert Prim/Sec Col.";
            this.colswp.UseVisualStyleBackColor = true;
			// 
			// colgrd
			// 
            this.colgrd.AutoSize = true;
            this.colgrd.Location = new System.Drawing.Point(150, 60);
            this.colgrd.Name = "colgrd";
            this.colgrd.Size = new System.Drawing.Size(95, 17);
            this.colgrd.TabIndex = 10;
            this.colgrd.Text = "Color Gradient";
            this.colgrd.UseVisualStyleBackColor = true;
            this.colgrd.CheckedChanged += new System.EventHandler(this.colgrd_CheckedChanged);
			// 
			// filld
			// 
            this.filld.AutoSize = true;
            // Fill starts checked, and its handler is attached only afterwards. Construction
            // therefore never runs the handler while token is still null.
            this.filld.Checked = true;
            this.filld.CheckState = System.Windows.Forms.CheckState.Checked;
            this.filld.Location = new System.Drawing.Point(150, 43);
            this.filld.Name = "filld";
            this.filld.Size = new System.Drawing.Size(39, 17);
            this.filld.TabIndex = 8;
            this.filld.Text = "Fill";
            this.filld.UseVisualStyleBackColor = true;
            this.filld.CheckedChanged += new System.EventHandler(this.filld_CheckedChanged);
			// 
			// antia
			// 
            this.antia.AutoSize = true;
            // Anti-alias starts checked and has no handler of its own; only the Fill rules change
            // it.
            this.antia.Checked = true;
            this.antia.CheckState = System.Windows.Forms.CheckState.Checked;
            this.antia.Location = new System.Drawing.Point(250, 43);
            this.antia.Name = "antia";
            this.antia.Size = new System.Drawing.Size(77, 17);
            this.antia.TabIndex = 7;
            this.antia.Text = "Anti-alias";
            this.antia.UseVisualStyleBackColor = true;
			// 
			// valDepthOfShRays
			// 
            this.valDepthOfShRays.Location = new System.Drawing.Point(80, 80);
            // 0 to 300, saved as amount8. Render's random radius spread is amount8 / 100, so 300
            // lets a randomized radius scale by any factor within 1.5 of 1.
            this.valDepthOfShRays.Maximum = 300;
            this.valDepthOfShRays.Name = "valDepthOfShRays";
            this.valDepthOfShRays.Size = new System.Drawing.Size(225, 45);
            this.valDepthOfShRays.TabIndex = 6;
            this.valDepthOfShRays.Value = 100;
			// 
			// valAngleOfShRays
			// 
            this.valAngleOfShRays.Location = new System.Drawing.Point(80, 60);
            // 0 to 100, saved as amount7. Render places the rd2 corners at 0 to 1 times the
            // half-diagonal.
            this.valAngleOfShRays.Maximum = 100;
            this.valAngleOfShRays.Name = "valAngleOfShRays";
            this.valAngleOfShRays.Size = new System.Drawing.Size(45, 45);
            this.valAngleOfShRays.TabIndex = 5;
            this.valAngleOfShRays.Value = 0;
			// 
			// valAngleOfRays
			// 
            this.valAngleOfRays.Location = new System.Drawing.Point(260, 0);
            // 10 to 150, saved as amount4. Render places the rd1 corners at 0.1 to 1.5 times the
            // half-diagonal.
            this.valAngleOfRays.Maximum = 150;
            this.valAngleOfRays.Minimum = 10;
            this.valAngleOfRays.Name = "valAngleOfRays";
            this.valAngleOfRays.Size = new System.Drawing.Size(45, 45);
            this.valAngleOfRays.TabIndex = 5;
            this.valAngleOfRays.Value = 40;
			// 
			// valShOuterRadius
			// 
            this.valShOuterRadius.Location = new System.Drawing.Point(80, 40);
            // 0 to 200, saved as amount5. Render moves each edge by amount5 / 200 of a ray's
            // angle, from 0 to 1.
            this.valShOuterRadius.Maximum = 200;
            this.valShOuterRadius.Name = "valShOuterRadius";
            this.valShOuterRadius.Size = new System.Drawing.Size(225, 45);
            this.valShOuterRadius.TabIndex = 4;
            this.valShOuterRadius.Value = 100;
			// 
			// valInnerRadius
			// 
            this.valInnerRadius.Location = new System.Drawing.Point(260, 30);
            // 0 to 100, saved as amount6. Render scales the gradient end points by 1 to 2.
            this.valInnerRadius.Maximum = 100;
            this.valInnerRadius.Value = 20;
            this.valInnerRadius.Name = "valInnerRadius";
            this.valInnerRadius.Size = new System.Drawing.Size(45, 45);
            this.valInnerRadius.TabIndex = 3;
			// 
			// valOffsetY
			// 
            this.valOffsetY.Location = new System.Drawing.Point(260, 90);
            // -50 to 50, saved as amount3. ±50 moves the center by a full half-height, onto the
            // selection's top or bottom edge.
            this.valOffsetY.Maximum = 50;
            this.valOffsetY.Minimum = -50;
            this.valOffsetY.Name = "valOffsetY";
            this.valOffsetY.Size = new System.Drawing.Size(45, 45);
            this.valOffsetY.TabIndex = 3;
			// 
			// valOffsetX
			// 
            this.valOffsetX.Location = new System.Drawing.Point(260, 60);
            // -50 to 50, saved as amount2. ±50 moves the center by a full half-width, onto the
            // selection's left or right edge.
            this.valOffsetX.Maximum = 50;
            this.valOffsetX.Minimum = -50;
            this.valOffsetX.Name = "valOffsetX";
            this.valOffsetX.Size = new System.Drawing.Size(45, 45);
            this.valOffsetX.TabIndex = 3;
			// 
			// triangle_scale
			// 
            this.triangle_scale.Dock = System.Windows.Forms.DockStyle.Top;
            this.triangle_scale.Location = new System.Drawing.Point(0, 20);
            // The minimum of 3 keeps the angle per ray in Render, 2π / amount1, finite.
            this.triangle_scale.Maximum = 10000;
            this.triangle_scale.Minimum = 3;
            this.triangle_scale.Name = "triangle_scale";
            this.triangle_scale.Size = new System.Drawing.Size(430, 35);
            this.triangle_scale.TabIndex = 2;
            this.triangle_scale.Value = 128;
			// 
			// label10
			// 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(10, 98);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(38, 13);
            this.label10.TabIndex = 17;
            this.label10.Text = "Seed #";
			// 
			// label9
			// 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 80);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(67, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "Depth of Rays";
			// 
			// label8
			// 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 62);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(60, 13);
            this.label8.TabIndex = 16;
            this.label8.Text = "Angle Rays";
			// 
			// label7
			// 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 41);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 16;
            this.label7.Text = "Range %";
			// 
			// label6
			// 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(190, 31);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(58, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "Inner Rad.";
			// 
			// label5
			// 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(190, 1);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "Angle Rays";
			// 
			// label4
			// 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(190, 92);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(51, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Y Offset";
			// 
			// label3
			// 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(190, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "X Offset";
			// 
			// label2
			// 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Scale%";
			// 
			// label1
			// 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Rays #";
			// 
			// ver
			// 
            this.ver.AutoSize = true;
            this.ver.Location = new System.Drawing.Point(360, 120);
            this.ver.Name = "ver";
            this.ver.Size = new System.Drawing.Size(40, 13);
            this.ver.TabIndex = 1000;
            this.ver.Text = "v 1.01";
			// 
			// label13
			// 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(190, 22);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(68, 13);
            this.label13.TabIndex = 16;
            this.label13.Text = "Outer Rad. %";
			// 
			// label14
			// 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(190, 51);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(47, 13);
            this.label14.TabIndex = 16;
            this.label14.Text = "Position";
			// 
			// pictureBox1
			// 
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(PaintDotNet.Effects.Properties.Resources.reset));
            this.pictureBox1.Location = new System.Drawing.Point(335, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(60, 55);
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
			// 
			// label15
			// 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(150, 80);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(70, 13);
            this.label15.TabIndex = 16;
            this.label15.Text = "Anti-Alias Off:";

            ((System.ComponentModel.ISupportInitialize)(this.ma_picture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ma_picture2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valDepthOfShRays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valAngleOfShRays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valAngleOfRays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valShOuterRadius)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valInnerRadius)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valOffsetX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.triangle_scale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();

            // x1, ma_picture and ma_picture2 are all docked, so their z-order decides which one
            // fills the remaining space.
            this.Controls.Add(this.x1);
            this.Controls.Add(this.ma_picture);
            this.Controls.Add(this.ma_picture2);
            // Adding a control that is already parented sends it to the back on Windows; Mono
            // keeps its place, so x1 is brought to the front, where those calls leave it.
            this.x1.BringToFront();
            // The client area is 430 x 350. The settings panel takes 150 of that and the bottom
            // bar 170.
            this.ClientSize = new System.Drawing.Size(430, 350);
            // Enter clicks OK, which runs Ok_Click; Esc clicks Cancel.
            this.AcceptButton = this.ok;
            this.CancelButton = this.cancel;
            this.ResumeLayout(false);

            // Replaces the version text set on ver above.
            ver.Text = "v " + LightRaysResource.ver;
        }


        /// <summary>
        /// Works on a clone, so later edits to the host's token never alter the defaults that Reset
        /// restores.
        /// </summary>
        protected override void InitialInitToken() {
            theEffectToken = (LightRaysConfigToken)FunctionToken.Clone();
        }

        /// <summary>
        /// Each value must lie within its control's Minimum and Maximum, or the TrackBar setter
        /// throws. For example, a token with amount4 below 10 can't be loaded.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken Token) {
            token = (LightRaysConfigToken)Token;
            triangle_scale.Value = (int)token.amount1;
            valOffsetX.Value = (int)token.amount2;
            valOffsetY.Value = (int)token.amount3;
            valAngleOfRays.Value = (int)token.amount4;
            valShOuterRadius.Value = (int)token.amount5;
            valInnerRadius.Value = (int)token.amount6;
            valAngleOfShRays.Value = (int)token.amount7;
            valDepthOfShRays.Value = (int)token.amount8;
            seed.Value = (int)token.reseed;
            // Every box that changes reruns the enable rules with the boxes set so far. Whichever
            // pass runs last sees the loaded values of Fill, Color Gradient and Radial Grad.
            filld.Checked = token.filld;
            colgrd.Checked = token.colgrd;
            colswp.Checked = token.colswp;
            grdswp.Checked = token.grdswp;
            grdray.Checked = token.grdray;
            hasard.Checked = token.hasard;
            // Set last: the gradient boxes' handler flips and locks anti-alias as they change.
            antia.Checked = token.antia;
            // Anti-alias is then editable, whatever the rules left it as.
            antia.Enabled = true;
        }


        /// <summary>
        /// Overwrites every field of base.EffectToken except alpgrd, which keeps its value, and
        /// keeps that object in token.
        /// </summary>
        protected override void InitTokenFromDialog() {
            token = (LightRaysConfigToken)base.EffectToken;
            token.amount1 = (int)triangle_scale.Value;
            token.amount2 = (int)valOffsetX.Value;
            token.amount3 = (int)valOffsetY.Value;
            // amount4 to amount7 come from valAngleOfRays, valShOuterRadius, valInnerRadius and
            // valAngleOfShRays. Render uses them for the rd1 radius, the edge shift, the gradient
            // scale and the rd2 radius.
            token.amount4 = (int)valAngleOfRays.Value;
            token.amount5 = (int)valShOuterRadius.Value;
            token.amount6 = (int)valInnerRadius.Value;
            token.amount7 = (int)valAngleOfShRays.Value;
            token.amount8 = (int)valDepthOfShRays.Value;
            token.reseed = (int)seed.Value;
            token.antia = antia.Checked;
            token.filld = filld.Checked;
            token.colgrd = colgrd.Checked;
            token.colswp = colswp.Checked;
            token.grdswp = grdswp.Checked;
            token.grdray = grdray.Checked;
            token.hasard = hasard.Checked;
        }

        /// <summary>
        /// Hands the dialog's settings to the host.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e) {
            FinishTokenUpdate();
            // Setting DialogResult on the modal dialog closes it with OK.
            DialogResult = DialogResult.OK;
        }

        private void Reset_Click(object sender, EventArgs e) {
            // A clone, so edits made through token can't reach FunctionToken.
            token = (LightRaysConfigToken)FunctionToken.Clone();
            // Loading the defaults also reruns the enable rules.
            InitDialogFromToken(token);
            // Pushes the restored values onward at once, without waiting for OK.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Enable rules for the dependent boxes, driven by Fill, Color Gradient and Radial Grad.
        /// </summary>
        private void filld_CheckedChanged(object sender, EventArgs e) {
            if (filld.Checked) {
                colgrd.Enabled = true;
                grdray.Enabled = true;
                // Invert Prim/Sec Col. is editable only while Color Gradient is checked.
                if (colgrd.Checked) {
                    colswp.Enabled = true;
                } else {
                    colswp.Enabled = false;
                }
                // With both gradients, anti-alias is set to the opposite of the loaded token's
                // flag and stays editable only if that leaves it checked. So token.antia = true
                // gives an unchecked, disabled box. Dropping either gradient later re-checks and
                // re-enables it.
                if (grdray.Checked && colgrd.Checked) {
                    antia.Checked = !token.antia;
                    antia.Enabled = antia.Checked;
                } else if (!antia.Enabled) {
                    antia.Checked = true;
                    antia.Enabled = true;
                }
                // Swap Direction is editable while either gradient box is checked.
                if (grdray.Checked || colgrd.Checked) {
                    grdswp.Enabled = true;
                } else {
                    grdswp.Enabled = false;
                }
            } else {
                // Without Fill, the gradient and swap boxes are disabled but keep their checked
                // state, which is still saved to the token.
                colgrd.Enabled = false;
                grdray.Enabled = false;
                colswp.Enabled = false;
                grdswp.Enabled = false;
            }
        }

        /// <summary>
        /// Shared by Color Gradient and Radial Grad., it forwards to the Fill handler so all three
        /// boxes run the same rules.
        /// </summary>
        private void colgrd_CheckedChanged(object sender, EventArgs e) {
            filld_CheckedChanged(sender, e);
        }
    }
}
