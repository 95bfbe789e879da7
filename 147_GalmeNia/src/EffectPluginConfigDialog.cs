/*
 * Draws a random tree into offscreen bitmaps for a Paint.NET effect's settings dialog, and keeps
 * the dialog's sliders and colour swatches in step with the effect's token. A click on Make a Tree
 * or Redo reads every slider into fields and then calls grow. Grow recurses from the base point,
 * draws bark quadrilaterals built by Trunk onto basebmp, and may end each stem in a leaf. Grow
 * pumps the message loop on every call, so during a render the timer can copy basebmp to the
 * preview panel and the Stop button can set the cancel flag. The random generator is reseeded from
 * a stored seed, so Redo replays the same sequence. OK merges the two bitmaps, writes the result
 * to a file in the temp folder and sets the token's Save flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace GalmeNia
{
    /// <summary>
    /// The render fields below are shared by button1_Click, grow, the timer handler and the OK
    /// handler, and all of them run on the UI thread.
    /// </summary>
    public class EffectPluginConfigDialog
        : EffectConfigDialog
    {
        /// <summary>
        /// The growth step a stem takes next. Grow picks it with rand.Next(4), so each of the four
        /// values 0 to 3 is equally likely, and a fork picked below depth 7 becomes a branch.
        /// </summary>
        private enum braches
        {
            grow,
            branch,
            split,
            fork,
        }

        /// <summary>
        /// Pixel position of the root; it is replaced with the panel's bottom centre whenever the
        /// dialog becomes visible.
        /// </summary>
        private float BaseX = 375;
        private float BaseY = 490;
        /// <summary>
        /// blen, bwidth and Llen are trunk length, trunk width and leaf size. Each render rescales
        /// them from the Size slider, so Size 500 gives 40, 7 and 6.
        /// </summary>
        private float blen = 40;
        private float bwidth = 6;
        private float Llen = 6;
        /// <summary>
        /// Per-level shrink factor taken from the Taper slider, ranging from 0.5 to 0.995.
        /// </summary>
        private float TTaper = 0.85F;
        /// <summary>
        /// Gravity slider divided by 1000; it scales how much a stem's angle from vertical counts
        /// toward stopping it.
        /// </summary>
        private float GravPull;
        /// <summary>
        /// Points straight up. Angles follow screen maths with Y flipped, so π/2 is up, smaller
        /// angles lean right and larger ones lean left.
        /// </summary>
        private float bdir = (float)(Math.PI / 2);
        /// <summary>
        /// Base angle between sibling stems, recomputed from the Spread slider on each render.
        /// </summary>
        private float deflect = (float)(Math.PI * 0.1);
        /// <summary>
        /// Set by the Stop button; once set, every later grow call ends its stem instead of
        /// recursing.
        /// </summary>
        private Boolean cancel;
        /// <summary>
        /// True while grow runs; it blocks closing the form and drives setEnables.
        /// </summary>
        private Boolean processing;
        /// <summary>
        /// The OK handler saves the bitmaps only when this is set.
        /// </summary>
        private Boolean RenderComplete;
        /// <summary>
        /// Copied to the token's Save flag; only the OK handler sets it, and only after a finished
        /// render.
        /// </summary>
        private Boolean saver;
        /// <summary>
        /// Chance of a leaf, in percent, taken from the Coverage slider.
        /// </summary>
        private int Leafz = 80;
        /// <summary>
        /// Height factor applied to every segment length, from the Height slider, ranging from 0.6
        /// to 1.
        /// </summary>
        private float Theight = 1;
        private Rectangle myBounds;
        private Bitmap bmp;
        private Bitmap basebmp;
        /// <summary>
        /// Random slider divided by 1000; it widens the range of segment shrink in the grow case.
        /// </summary>
        private float RndomVal = 0.4F;
        /// <summary>
        /// Number of taper steps until a segment shrinks to one pixel, capped at limit. It sets how
        /// far bark colour moves from Bark2 toward Bark at each level.
        /// </summary>
        private float Xtimes;
        /// <summary>
        /// Seed of the last new tree. Redo reuses it so the same random sequence is replayed.
        /// </summary>
        private int Seed = 1;
        /// <summary>
        /// Maximum recursion depth, taken from the Complexity slider.
        /// </summary>
        private int limit = 15;
        private Random rand = new Random(Guid.NewGuid().GetHashCode());
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.HScrollBar SzScroll;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Panel Leaf1;
        private System.Windows.Forms.Panel Bark2;
        private System.Windows.Forms.Panel Bark;
        private System.Windows.Forms.Panel Leaf2;
        private System.Windows.Forms.Label SzScrollTx;
        private System.Windows.Forms.Button StopButton;
        private System.Windows.Forms.HScrollBar complex;
        private System.Windows.Forms.Label complexTx;
        private System.Windows.Forms.Button repeat;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label SpreadTx;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.HScrollBar Spread;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.HScrollBar Leafy;
        private System.Windows.Forms.HScrollBar Taper;
        private System.Windows.Forms.Label TaperTx;
        private System.Windows.Forms.HScrollBar Gravity;
        private System.Windows.Forms.Label GravityTx;
        private System.Windows.Forms.CheckBox bgcolor;
        private System.Windows.Forms.HScrollBar Squat;
        private System.Windows.Forms.Label SquatTx;
        private System.Windows.Forms.HScrollBar Rndom;
        private System.Windows.Forms.Label RndomTx;
        private System.Windows.Forms.Button RST;
        private System.Windows.Forms.CheckBox NoFill;
        private Label LeafyTx;

        public EffectPluginConfigDialog()
        {
            InitializeComponent();
        }

        protected override void InitialInitToken()
        {
            // Default settings; the numbers are the same values that RST_Click restores to the
            // sliders.
            theEffectToken = new EffectPluginConfigToken(false, 500, 500, 15, 850, 40, 1000, 1000, 400, Color.Green, Color.LimeGreen, Color.DarkOliveGreen, Color.DarkRed);
        }

        /// <summary>
        /// Copies the swatch colours and slider positions into the token. Save becomes true only
        /// after OK is pressed on a completed render.
        /// </summary>
        protected override void InitTokenFromDialog()
        {
            ((EffectPluginConfigToken)EffectToken).Save = saver;
            ((EffectPluginConfigToken)EffectToken).Leaf1 = Leaf1.BackColor;
            ((EffectPluginConfigToken)EffectToken).Leaf2 = Leaf2.BackColor;
            ((EffectPluginConfigToken)EffectToken).Bark = Bark.BackColor;
            ((EffectPluginConfigToken)EffectToken).Bark2 = Bark2.BackColor;
            ((EffectPluginConfigToken)EffectToken).Complex = complex.Value;
            ((EffectPluginConfigToken)EffectToken).SzScroll = SzScroll.Value;
            ((EffectPluginConfigToken)EffectToken).Spread = Spread.Value;
            ((EffectPluginConfigToken)EffectToken).Leafy = Leafy.Value;
            ((EffectPluginConfigToken)EffectToken).Taper = Taper.Value;
            ((EffectPluginConfigToken)EffectToken).Gravity = Gravity.Value;
            ((EffectPluginConfigToken)EffectToken).Squat = Squat.Value;
            ((EffectPluginConfigToken)EffectToken).Rndom = Rndom.Value;
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            // Setting a scroll bar Value outside its Minimum to Maximum range throws, so token
            // values must lie within the ranges set in InitializeComponent.
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            Leaf1.BackColor = token.Leaf1;
            Leaf2.BackColor = token.Leaf2;
            Bark.BackColor = token.Bark;
            Bark2.BackColor = token.Bark2;
            complex.Value = token.Complex;
            SzScroll.Value = token.SzScroll;
            Spread.Value = token.Spread;
            Leafy.Value = token.Leafy;
            Taper.Value = token.Taper;
            Gravity.Value = token.Gravity;
            Rndom.Value = token.Rndom;
            Squat.Value = token.Squat;
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. Redo is wired to button1_Click, and all four colour swatches share
        /// Leaf1_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.SzScroll = new System.Windows.Forms.HScrollBar();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.Leaf1 = new System.Windows.Forms.Panel();
            this.Bark2 = new System.Windows.Forms.Panel();
            this.Bark = new System.Windows.Forms.Panel();
            this.Leaf2 = new System.Windows.Forms.Panel();
            this.SzScrollTx = new System.Windows.Forms.Label();
            this.StopButton = new System.Windows.Forms.Button();
            this.complex = new System.Windows.Forms.HScrollBar();
            this.complexTx = new System.Windows.Forms.Label();
            this.repeat = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.SpreadTx = new System.Windows.Forms.Label();
            this.Spread = new System.Windows.Forms.HScrollBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.Leafy = new System.Windows.Forms.HScrollBar();
            this.LeafyTx = new System.Windows.Forms.Label();
            this.Taper = new System.Windows.Forms.HScrollBar();
            this.TaperTx = new System.Windows.Forms.Label();
            this.Gravity = new System.Windows.Forms.HScrollBar();
            this.GravityTx = new System.Windows.Forms.Label();
            this.bgcolor = new System.Windows.Forms.CheckBox();
            this.Squat = new System.Windows.Forms.HScrollBar();
            this.SquatTx = new System.Windows.Forms.Label();
            this.Rndom = new System.Windows.Forms.HScrollBar();
            this.RndomTx = new System.Windows.Forms.Label();
            this.RST = new System.Windows.Forms.Button();
            this.NoFill = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Location = new System.Drawing.Point(12, 13);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(771, 554);
            this.panel1.TabIndex = 0;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(592, 574);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(97, 25);
            this.button1.TabIndex = 1;
            this.button1.Text = "Make a Tree";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // SzScroll
            // 
            this.SzScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SzScroll.LargeChange = 1;
            this.SzScroll.Location = new System.Drawing.Point(4, 592);
            this.SzScroll.Maximum = 1500;
            this.SzScroll.Minimum = 99;
            this.SzScroll.Name = "SzScroll";
            this.SzScroll.Size = new System.Drawing.Size(98, 13);
            this.SzScroll.TabIndex = 2;
            this.SzScroll.Value = 500;
            this.SzScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.SzScroll.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // Leaf1
            // 
            this.Leaf1.BackColor = System.Drawing.Color.Green;
            this.Leaf1.Location = new System.Drawing.Point(6, 28);
            this.Leaf1.Name = "Leaf1";
            this.Leaf1.Size = new System.Drawing.Size(27, 27);
            this.Leaf1.TabIndex = 3;
            this.Leaf1.Click += new System.EventHandler(this.Leaf1_Click);
            // 
            // Bark2
            // 
            this.Bark2.BackColor = System.Drawing.Color.DarkOliveGreen;
            this.Bark2.Location = new System.Drawing.Point(6, 28);
            this.Bark2.Name = "Bark2";
            this.Bark2.Size = new System.Drawing.Size(27, 27);
            this.Bark2.TabIndex = 3;
            this.Bark2.Click += new System.EventHandler(this.Leaf1_Click);
            // 
            // Bark
            // 
            this.Bark.BackColor = System.Drawing.Color.DarkRed;
            this.Bark.Location = new System.Drawing.Point(42, 28);
            this.Bark.Name = "Bark";
            this.Bark.Size = new System.Drawing.Size(27, 27);
            this.Bark.TabIndex = 3;
            this.Bark.Click += new System.EventHandler(this.Leaf1_Click);
            this.Bark.Paint += new System.Windows.Forms.PaintEventHandler(this.Bark_Paint);
            // 
            // Leaf2
            // 
            this.Leaf2.BackColor = System.Drawing.Color.LimeGreen;
            this.Leaf2.Location = new System.Drawing.Point(42, 28);
            this.Leaf2.Name = "Leaf2";
            this.Leaf2.Size = new System.Drawing.Size(27, 27);
            this.Leaf2.TabIndex = 3;
            this.Leaf2.Click += new System.EventHandler(this.Leaf1_Click);
            this.Leaf2.Paint += new System.Windows.Forms.PaintEventHandler(this.Leaf2_Paint);
            // 
            // SzScrollTx
            // 
            this.SzScrollTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SzScrollTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.SzScrollTx.Location = new System.Drawing.Point(6, 570);
            this.SzScrollTx.Name = "SzScrollTx";
            this.SzScrollTx.Size = new System.Drawing.Size(96, 18);
            this.SzScrollTx.TabIndex = 4;
            this.SzScrollTx.Tag = "Size: ";
            this.SzScrollTx.Text = "Size";
            this.SzScrollTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // StopButton
            // 
            this.StopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.StopButton.Location = new System.Drawing.Point(592, 626);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(97, 26);
            this.StopButton.TabIndex = 1;
            this.StopButton.Text = "Stop Button";
            this.StopButton.UseVisualStyleBackColor = true;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            this.StopButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.StopButton_MouseDown);
            // 
            // complex
            // 
            this.complex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.complex.LargeChange = 1;
            this.complex.Location = new System.Drawing.Point(110, 592);
            this.complex.Maximum = 30;
            this.complex.Minimum = 5;
            this.complex.Name = "complex";
            this.complex.Size = new System.Drawing.Size(98, 13);
            this.complex.TabIndex = 2;
            this.complex.Value = 15;
            this.complex.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.complex.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // complexTx
            // 
            this.complexTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.complexTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.complexTx.Location = new System.Drawing.Point(112, 570);
            this.complexTx.Name = "complexTx";
            this.complexTx.Size = new System.Drawing.Size(96, 18);
            this.complexTx.TabIndex = 4;
            this.complexTx.Tag = "Complexity: ";
            this.complexTx.Text = "Complexity";
            this.complexTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // repeat
            // 
            this.repeat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.repeat.Location = new System.Drawing.Point(592, 599);
            this.repeat.Name = "repeat";
            this.repeat.Size = new System.Drawing.Size(97, 27);
            this.repeat.TabIndex = 5;
            this.repeat.Text = "Redo";
            this.repeat.UseVisualStyleBackColor = true;
            this.repeat.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.Leaf2);
            this.groupBox1.Controls.Add(this.Leaf1);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.groupBox1.Location = new System.Drawing.Point(426, 569);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(75, 61);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Leaf Colors";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.Bark2);
            this.groupBox2.Controls.Add(this.Bark);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.groupBox2.Location = new System.Drawing.Point(507, 570);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(75, 61);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Select Bark Colors";
            // 
            // SpreadTx
            // 
            this.SpreadTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SpreadTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.SpreadTx.Location = new System.Drawing.Point(218, 573);
            this.SpreadTx.Name = "SpreadTx";
            this.SpreadTx.Size = new System.Drawing.Size(96, 15);
            this.SpreadTx.TabIndex = 9;
            this.SpreadTx.Tag = "Spread: ";
            this.SpreadTx.Text = "Spread";
            this.SpreadTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Spread
            // 
            this.Spread.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Spread.LargeChange = 1;
            this.Spread.Location = new System.Drawing.Point(216, 592);
            this.Spread.Maximum = 1000;
            this.Spread.Minimum = 200;
            this.Spread.Name = "Spread";
            this.Spread.Size = new System.Drawing.Size(98, 13);
            this.Spread.TabIndex = 8;
            this.Spread.Value = 500;
            this.Spread.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.Spread.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(695, 627);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 27);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(695, 599);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(88, 27);
            this.buttonOk.TabIndex = 10;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Leafy
            // 
            this.Leafy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Leafy.LargeChange = 1;
            this.Leafy.Location = new System.Drawing.Point(4, 633);
            this.Leafy.Name = "Leafy";
            this.Leafy.Size = new System.Drawing.Size(98, 13);
            this.Leafy.TabIndex = 8;
            this.Leafy.Value = 40;
            this.Leafy.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.Leafy.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // LeafyTx
            // 
            this.LeafyTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LeafyTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.LeafyTx.Location = new System.Drawing.Point(1, 613);
            this.LeafyTx.Name = "LeafyTx";
            this.LeafyTx.Size = new System.Drawing.Size(101, 15);
            this.LeafyTx.TabIndex = 9;
            this.LeafyTx.Tag = "Coverage: ";
            this.LeafyTx.Text = "Coverage";
            this.LeafyTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Taper
            // 
            this.Taper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Taper.LargeChange = 1;
            this.Taper.Location = new System.Drawing.Point(216, 633);
            this.Taper.Maximum = 995;
            this.Taper.Minimum = 500;
            this.Taper.Name = "Taper";
            this.Taper.Size = new System.Drawing.Size(98, 13);
            this.Taper.TabIndex = 8;
            this.Taper.Value = 850;
            this.Taper.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.Taper.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // TaperTx
            // 
            this.TaperTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TaperTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TaperTx.Location = new System.Drawing.Point(218, 613);
            this.TaperTx.Name = "TaperTx";
            this.TaperTx.Size = new System.Drawing.Size(96, 15);
            this.TaperTx.TabIndex = 9;
            this.TaperTx.Tag = "Taper: ";
            this.TaperTx.Text = "Taper";
            this.TaperTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Gravity
            // 
            this.Gravity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Gravity.LargeChange = 1;
            this.Gravity.Location = new System.Drawing.Point(110, 633);
            this.Gravity.Maximum = 1000;
            this.Gravity.Name = "Gravity";
            this.Gravity.Size = new System.Drawing.Size(98, 13);
            this.Gravity.TabIndex = 8;
            this.Gravity.Value = 1000;
            this.Gravity.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.Gravity.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // GravityTx
            // 
            this.GravityTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.GravityTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.GravityTx.Location = new System.Drawing.Point(112, 613);
            this.GravityTx.Name = "GravityTx";
            this.GravityTx.Size = new System.Drawing.Size(96, 15);
            this.GravityTx.TabIndex = 9;
            this.GravityTx.Tag = "Resist Gravity: ";
            this.GravityTx.Text = "Resist Gravity";
            this.GravityTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // bgcolor
            // 
            this.bgcolor.AutoSize = true;
            this.bgcolor.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bgcolor.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.bgcolor.Location = new System.Drawing.Point(695, 576);
            this.bgcolor.Name = "bgcolor";
            this.bgcolor.Size = new System.Drawing.Size(96, 16);
            this.bgcolor.TabIndex = 11;
            this.bgcolor.Text = "Preview on Black";
            this.bgcolor.UseVisualStyleBackColor = true;
            this.bgcolor.CheckedChanged += new System.EventHandler(this.bgcolor_CheckedChanged);
            // 
            // Squat
            // 
            this.Squat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Squat.LargeChange = 1;
            this.Squat.Location = new System.Drawing.Point(322, 592);
            this.Squat.Maximum = 1000;
            this.Squat.Minimum = 600;
            this.Squat.Name = "Squat";
            this.Squat.Size = new System.Drawing.Size(98, 13);
            this.Squat.TabIndex = 8;
            this.Squat.Value = 1000;
            this.Squat.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.Squat.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // SquatTx
            // 
            this.SquatTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SquatTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.SquatTx.Location = new System.Drawing.Point(324, 573);
            this.SquatTx.Name = "SquatTx";
            this.SquatTx.Size = new System.Drawing.Size(96, 15);
            this.SquatTx.TabIndex = 9;
            this.SquatTx.Tag = "Height: ";
            this.SquatTx.Text = "Height";
            this.SquatTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Rndom
            // 
            this.Rndom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Rndom.LargeChange = 1;
            this.Rndom.Location = new System.Drawing.Point(322, 633);
            this.Rndom.Maximum = 1200;
            this.Rndom.Minimum = 300;
            this.Rndom.Name = "Rndom";
            this.Rndom.Size = new System.Drawing.Size(98, 13);
            this.Rndom.TabIndex = 8;
            this.Rndom.Value = 400;
            this.Rndom.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Event_Scroll);
            this.Rndom.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
            // 
            // RndomTx
            // 
            this.RndomTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RndomTx.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.RndomTx.Location = new System.Drawing.Point(324, 614);
            this.RndomTx.Name = "RndomTx";
            this.RndomTx.Size = new System.Drawing.Size(96, 15);
            this.RndomTx.TabIndex = 9;
            this.RndomTx.Tag = "Random: ";
            this.RndomTx.Text = "Random";
            this.RndomTx.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // RST
            // 
            this.RST.Location = new System.Drawing.Point(507, 633);
            this.RST.Name = "RST";
            this.RST.Size = new System.Drawing.Size(75, 21);
            this.RST.TabIndex = 12;
            this.RST.Text = "Reset";
            this.RST.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.RST.UseVisualStyleBackColor = true;
            this.RST.Click += new System.EventHandler(this.RST_Click);
            // 
            // NoFill
            // 
            this.NoFill.AutoSize = true;
            this.NoFill.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.NoFill.Location = new System.Drawing.Point(440, 636);
            this.NoFill.Name = "NoFill";
            this.NoFill.Size = new System.Drawing.Size(55, 17);
            this.NoFill.TabIndex = 13;
            this.NoFill.Text = "No Fill";
            this.NoFill.UseVisualStyleBackColor = true;
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ClientSize = new System.Drawing.Size(794, 656);
            this.Controls.Add(this.NoFill);
            this.Controls.Add(this.RST);
            this.Controls.Add(this.bgcolor);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.GravityTx);
            this.Controls.Add(this.LeafyTx);
            this.Controls.Add(this.TaperTx);
            this.Controls.Add(this.Gravity);
            this.Controls.Add(this.RndomTx);
            this.Controls.Add(this.SquatTx);
            this.Controls.Add(this.SpreadTx);
            this.Controls.Add(this.Leafy);
            this.Controls.Add(this.Taper);
            this.Controls.Add(this.Rndom);
            this.Controls.Add(this.Squat);
            this.Controls.Add(this.Spread);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.repeat);
            this.Controls.Add(this.complexTx);
            this.Controls.Add(this.SzScrollTx);
            this.Controls.Add(this.complex);
            this.Controls.Add(this.SzScroll);
            this.Controls.Add(this.StopButton);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "EffectPluginConfigDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EffectPluginConfigDialog_FormClosing);
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.VisibleChanged += new System.EventHandler(this.EffectPluginConfigDialog_VisibleChanged);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.button1, 0);
            this.Controls.SetChildIndex(this.StopButton, 0);
            this.Controls.SetChildIndex(this.SzScroll, 0);
            this.Controls.SetChildIndex(this.complex, 0);
            this.Controls.SetChildIndex(this.SzScrollTx, 0);
            this.Controls.SetChildIndex(this.complexTx, 0);
            this.Controls.SetChildIndex(this.repeat, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.Spread, 0);
            this.Controls.SetChildIndex(this.Squat, 0);
            this.Controls.SetChildIndex(this.Rndom, 0);
            this.Controls.SetChildIndex(this.Taper, 0);
            this.Controls.SetChildIndex(this.Leafy, 0);
            this.Controls.SetChildIndex(this.SpreadTx, 0);
            this.Controls.SetChildIndex(this.SquatTx, 0);
            this.Controls.SetChildIndex(this.RndomTx, 0);
            this.Controls.SetChildIndex(this.Gravity, 0);
            this.Controls.SetChildIndex(this.TaperTx, 0);
            this.Controls.SetChildIndex(this.LeafyTx, 0);
            this.Controls.SetChildIndex(this.GravityTx, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOk, 0);
            this.Controls.SetChildIndex(this.bgcolor, 0);
            this.Controls.SetChildIndex(this.RST, 0);
            this.Controls.SetChildIndex(this.NoFill, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region button action

        /// <summary>
        /// Starts a render for either Make a Tree or Redo; both share this handler and are told
        /// apart by the sender's Name.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Button action = (Button)sender;
            // New bitmaps are made each time, so a Redo never draws over the previous tree.
            // myBounds must already be set by the Load handler.
            bmp = new Bitmap(myBounds.Width, myBounds.Height);
            basebmp = new Bitmap(myBounds.Width, myBounds.Height);
            // Redo reuses the stored Seed and replays the same random sequence. Colour changes
            // therefore redraw the same tree, while slider changes reshape it.
            if (action.Name.Contains("repeat"))
            {
                rand = new Random(Seed);
            }
            else
            {
                // A new tree draws a random seed, stores it and reseeds with it, so a later Redo
                // starts from the same point.
                rand = new Random(Guid.NewGuid().GetHashCode());
                Seed = rand.Next();
                rand = new Random(Seed); // allow repeats w "repeat" button
            }

            cancel = false;
            RenderComplete = false;
            StopButton.Focus();
            // Spread maps to a divisor from 5 to 15. Spread 500 gives rr = 6.25 + 2.5 = 8.75 and
            // deflect = π/8.75 ≈ 0.36 rad, about 21 degrees; Spread 200 gives 36 degrees and
            // Spread 1000 gives 12.
            float rr = ((((Spread.Value * 12.5F) / 1000)) + 2.5F);
            deflect = (float)Math.PI / rr;

            blen = SzScroll.Value * 40F / 500;			// length of trunk seg.
            bwidth = SzScroll.Value * 7F / 500;					// width of trunk seg.
            Llen = SzScroll.Value * 6F / 500;
            TTaper = Taper.Value / 1000F;			// how much width/length are reduced after each seg.
            GravPull = Gravity.Value / 1000F;
            Theight = (Squat.Value / 1000F);
            Leafz = Leafy.Value;
            limit = complex.Value;
            RndomVal = Rndom.Value / 1000F;
            // Counts how many taper steps shrink the trunk length to one pixel. With blen 40 and
            // taper 0.85 it takes 23 steps, which is capped to limit 15. Taper is at most 0.995,
            // so h keeps falling and the loop ends.
            float h = blen;
            Xtimes = 0;
            do
            {
                Xtimes++;
                h = h * TTaper;
            } while (h > 1);
            Xtimes = (Xtimes > limit) ? limit : Xtimes;

            // The root always starts with a straight grow step.
            braches action1 = EffectPluginConfigDialog.braches.grow;
            panel1.Refresh();
            // Controls are disabled and the timer started before the recursion, because grow calls
            // DoEvents and clicks and timer ticks can then run mid-render.
            processing = true;
            setEnables(!processing);
            panel1.Refresh();
            timer1.Enabled = true;
            // Builds the whole tree synchronously on the UI thread. It returns after the last
            // branch, or soon after Stop sets cancel.
            grow(BaseX, BaseY, bdir, blen, bwidth, action1, 0, 0);
            timer1.Enabled = false;
            Graphics g;

            g = panel1.CreateGraphics();

            // Final preview: bark and most leaves come from basebmp, then the one-in-fifteen
            // leaves kept in bmp are drawn on top.
            g.DrawImage(basebmp, 0, 0);
            g.DrawImage(bmp, 0, 0);

            g.Dispose();

            // The bitmaps are marked finished even when Stop cut the tree short, so OK will still
            // save them.
            RenderComplete = true;

            processing = false;
            setEnables(!processing);
        }

        #endregion

        #region setEnables
        /// <summary>
        /// Enables or disables the sliders, swatches and OK/Cancel buttons together. The Stop
        /// button and the two check boxes are not touched, so Stop stays clickable.
        /// </summary>
        private void setEnables(Boolean b)
        {
            button1.Enabled = b;
            repeat.Enabled = b;
            SzScroll.Enabled = b;
            Leafy.Enabled = b;
            Gravity.Enabled = b;
            Taper.Enabled = b;
            complex.Enabled = b;
            Spread.Enabled = b;
            Leaf1.Enabled = b;
            Leaf2.Enabled = b;
            Bark.Enabled = b;
            Bark2.Enabled = b;
            buttonCancel.Enabled = b;
            buttonOk.Enabled = b;
            Squat.Enabled = b;
            Rndom.Enabled = b;
        }

        #endregion

        #region Color mixing

        /// <summary>
        /// Blends linearly from c0 at idx 0 to c1 at idx 1, channel by channel, clamped to 0..255
        /// and fully opaque. For example, idx 0.25 between R 0 in c0 and R 200 in c1 gives 50.
        /// </summary>
        private Color cmix(Color c0, Color c1, Single idx)
        {
            int r = (int)((c1.R) * idx + (1f - idx) * c0.R);
            r = (r < 0) ? 0 : ((r > 255) ? 255 : r);
            int g = (int)((c1.G) * idx + (1f - idx) * c0.G);
            g = (g < 0) ? 0 : ((g > 255) ? 255 : g);
            int b = (int)((c1.B) * idx + (1f - idx) * c0.B);
            b = (b < 0) ? 0 : ((b > 255) ? 255 : b);

            Color c = Color.FromArgb(255, r, g, b);
            return c;
        }

        #endregion

        #region branching

        // grow is a stem segment that begins at gx,gy in gdir direction
        //   and has length glen and global width gwidth (width =< glen)
        // if glim is less than limit, then, based on gwidth, it will 
        //   calls itself bc it has seg(s), s = fork/branch/split
        // segs are created by calling Trunk()
        // action1 (=> action) is the course the code takes to build
        //   one stem segment, handing off subordinate segments to 
        //   itself, or handing back a leaf
        //
        /////////////////// growth algorithm ///////////////////

        private void grow(float gx, float gy, double gdir, float preglen, float gwidth, braches action, int glim, float dcolor)
        {
            // Each segment is its parent's length times the Height factor, so Height below 1000
            // shortens the tree level by level.
            float glen = (Theight * preglen);
            float bx, by, n1b, n1y, n2b, n2y;
            // How far the stem has turned from vertical, weighted by gravity. With GravPull 0,
            // bend is 1 and direction is 0, so this test never stops growth.
            float direction = (float)(Math.Abs(gdir - bdir)) * GravPull;
            // With Gravity 1000 and deflect 0.36, bend is about 1.93, so a stem more than 1.93 rad
            // from straight up ends here.
            float bend = (GravPull == 0) ? 1.0F : (bdir + deflect);
            // Pumps pending messages so the preview timer and the Stop button work during this
            // deep recursion.
            System.Windows.Forms.Application.DoEvents();

            // Drawn on every call before the stop test, so the random sequence, and therefore a
            // Redo, depends on every visited segment.
            int ragchew = rand.Next(100) + 1;
            // A stem ends when it reaches the depth limit, becomes thinner than 0.1 px, turns past
            // the gravity bound, or after Stop.
            if ((glim >= limit) | gwidth < .1 | (direction > bend) | cancel)
            {
                // ragchew is 1 to 100, so Coverage 40 draws a leaf on about 40% of stem ends;
                // Coverage 0 never draws one and 100 always does.
                if (Leafz < ragchew)
                {
                    return;
                }

                GraphicsPath triangle = new GraphicsPath();
                // Leaf outline in pen-width units, pointing along the line. It is used as a custom
                // cap so it scales with the pen width.
                PointF[] curvePoints = new PointF[]{
                        new PointF(0.0F, 0.0F),
                        new PointF(-0.2F, -0.2F),
                        new PointF(-0.2F, -0.4F),
                        new PointF(-0.0F, -0.7F),
                        new PointF(0.2F, -0.4F),
                        new PointF(0.2F, -0.2F),
                        new PointF(0.0F, 0.0F)
                    };
                triangle.AddLines(curvePoints);

                CustomLineCap lcap = new CustomLineCap(null, triangle);

                Graphics g;

                // About one leaf in fifteen goes to bmp, which is drawn over the bark at the end;
                // the rest go onto basebmp with the branches.
                int j2 = rand.Next(15);
                if (j2 != 1)
                {
                    g = Graphics.FromImage(basebmp);
                }
                else
                {
                    g = Graphics.FromImage(bmp);
                }

                // The leaf direction exaggerates the stem's lean by 40%, so a stem 0.5 rad left of
                // vertical gets a leaf at 0.7 rad. The line itself is only 0.1 px long, so the
                // caps form the whole leaf.
                float dx256 = (float)Math.Cos(gdir + (gdir - bdir) * 0.4);
                float dy256 = (float)Math.Sin(gdir + (gdir - bdir) * 0.4);
                bx = gx + dx256 * 0.1F;
                by = gy - dy256 * 0.1F;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Picks one of eight shades from pure Leaf2 (0) toward Leaf1 (0.875); pure Leaf1
                // is never reached.
                float lcolor = (rand.Next(8) / 8f);
                Pen lWhitePen = new Pen(cmix(Leaf2.BackColor, Leaf1.BackColor, lcolor));
                lWhitePen.CustomStartCap = lcap;
                lWhitePen.CustomEndCap = lcap;
                // Leaf size follows Size: Llen 6 gives a pen 4.5 px wide, and the caps scale to
                // match.
                lWhitePen.Width = Llen * .75F;
                lWhitePen.EndCap = LineCap.Custom;
                g.DrawLine(lWhitePen, gx, gy, bx, by);

                lWhitePen.Dispose();
                g.Dispose();
                triangle.Dispose();
            }
            else
            { // go with growth process
                // Bark colour runs from dcolor at the segment's base to one 1/Xtimes step further
                // at its tip, both clamped to 0..1. With Xtimes 15, a stem reaches pure Bark after
                // about 15 levels.
                float colorx = dcolor;
                colorx = (colorx < 0) ? 0 : (colorx > 1) ? 1 : colorx;
                float colory = dcolor + (1 / Xtimes);
                colory = (colory < 0) ? 0 : (colory > 1) ? 1 : colory;
                // The gradient runs from the tip colour at the bitmap origin to the base colour at
                // (bwidth, glen*TTaper). Every polygon this call draws shares it.
                LinearGradientBrush tagbrush = new LinearGradientBrush(new PointF(0, 0), new PointF(bwidth, glen * TTaper), cmix(Bark2.BackColor, Bark.BackColor, colory), cmix(Bark2.BackColor, Bark.BackColor, colorx));

                Pen barkPen = new Pen(tagbrush);
                barkPen.EndCap = LineCap.Round;
                barkPen.StartCap = LineCap.Round;


				// main action

                float seglen;
                // Side angle for this call, between 90% and 100% of deflect.
                float angleVar = deflect * (0.9F + (float)rand.NextDouble() * 0.1F); // amount angles vary
                // Scales the absolute angle, so the drift is proportional to gdir. At π/2, a
                // factor of 1.05 turns the stem about 4.5 degrees left.
                float angleVar2 = 0.95F + (float)rand.NextDouble() * 0.1F; // the next seg's direction variation
                // Deeper than depth 7, a fork pick becomes a branch, which limits three-way growth
                // to the lower levels.
                if (glim > 7 && action == braches.fork)
                    action = braches.branch;  // don't allow too many forks

				// growth algorithms
                switch (action)
                {
                    // just t grow stem any which way
                    case braches.grow:
                        // Straight segment along gdir; screen Y grows downward, hence the minus on
                        // the sine.
                        bx = gx + (float)Math.Cos(gdir) * glen;
                        by = gy - (float)Math.Sin(gdir) * glen;
                        // Shrink for this segment's child. TTaper 0.85 and Random 0.4 give 0.68
                        // plus up to 0.34, so 0.68 to 1.02, and a child can be slightly longer
                        // than its parent.
                        seglen = (TTaper * .8f) + ((float)rand.NextDouble() * TTaper * RndomVal);

                        using (Graphics g1 = Graphics.FromImage(basebmp))
                        {
                            g1.SmoothingMode = SmoothingMode.AntiAlias;
                            g1.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            PointF[] trunk = new PointF[] { };
                            // The root is drawn 1.5 times wider and tapers faster, which flares
                            // the base of the trunk.
                            if (glim == 0)
                            { // root bottom
								trunk = Trunk(gx, gy, bx, by, (float)gdir, glen, gwidth * 1.5f, seglen*.67f);
							}
							else
							{
								trunk = Trunk(gx, gy, bx, by, (float)gdir, glen, gwidth, seglen);
							}

                            //     Trunk function = [x,y, bx,by, gdir: angle,  blen: (segment length) gwidth: (segment width),  TTaper: (segment taper) ]
							if (!NoFill.Checked)
							{
								g1.FillPolygon(tagbrush, trunk); // fill in trunk
							}
							g1.DrawPolygon(new Pen(tagbrush), trunk); // and outline it
						}
                        // A single child continues from the tip, with both length and width scaled
                        // by seglen.
                        grow(bx, by, gdir * angleVar2, glen * seglen, gwidth * seglen, (braches)rand.Next(4), glim + 1, colory);
                        break;

					//     splits into 2 directions
                    case braches.split:
                        // Two stems at gdir minus and plus angleVar, each tapered by TTaper. The
                        // n2 child recurses first, and this order is part of the random sequence
                        // that Redo replays.
                        bx = gx + (float)Math.Cos(gdir - angleVar) * glen;
                        by = gy - (float)Math.Sin(gdir - angleVar) * glen;
                        n2b = gx + (float)Math.Cos(gdir + angleVar) * glen;
                        n2y = gy - (float)Math.Sin(gdir + angleVar) * glen;

                        using (Graphics g2 = Graphics.FromImage(basebmp))
                        { 
							g2.SmoothingMode = SmoothingMode.AntiAlias;
							g2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

							// Both quadrilaterals use the parent's gdir for their width, so their
							// ends stay perpendicular to the parent rather than to each child.
							PointF[] trunk2 = Trunk(gx, gy, bx, by, (float)gdir, glen, gwidth, TTaper);

							if (!NoFill.Checked)
							{
								g2.FillPolygon(tagbrush, trunk2);
							}
							g2.DrawPolygon(new Pen(tagbrush), trunk2);
							trunk2 = Trunk(gx, gy, n2b, n2y, (float)gdir, glen, gwidth, TTaper);
							if (!NoFill.Checked)
							{
								g2.FillPolygon(tagbrush, trunk2);
							}
							g2.DrawPolygon(new Pen(tagbrush), trunk2);
						}
                        grow(n2b, n2y, gdir + angleVar, glen * TTaper, gwidth * TTaper, (braches)rand.Next(4), glim + 1, colory);
                        grow(bx, by, gdir - angleVar, glen * TTaper, gwidth * TTaper, (braches)rand.Next(4), glim + 1, colory);
                        break;


					//      forks into 3 directions; always a stem left/center/right
                    case braches.fork:
                        {
                            // Right, left and centre stems. All three children get 0.75 of the
                            // normal tapered width, so forks thin out faster.
                            bx = gx + (float)Math.Cos(gdir - angleVar) * glen;
                            by = gy - (float)Math.Sin(gdir - angleVar) * glen;
                            n2b = gx + (float)Math.Cos(gdir + angleVar) * glen;
                            n2y = gy - (float)Math.Sin(gdir + angleVar) * glen;
                            n1b = gx + (float)Math.Cos(gdir) * glen;
                            n1y = gy - (float)Math.Sin(gdir) * glen;

                            using (Graphics g3 = Graphics.FromImage(basebmp))
                            {
                                g3.SmoothingMode = SmoothingMode.AntiAlias;
                                g3.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                PointF[] trunk3 = Trunk(gx, gy, bx, by, (float)gdir, glen, gwidth, TTaper * .75F);
								if (!NoFill.Checked)
								{
									g3.FillPolygon(tagbrush, trunk3);
								}
								g3.DrawPolygon(new Pen(tagbrush), trunk3);
                                trunk3 = Trunk(gx, gy, n2b, n2y, (float)gdir, glen, gwidth, TTaper * .75F);
								if (!NoFill.Checked)
								{
									g3.FillPolygon(tagbrush, trunk3);
								}
								g3.DrawPolygon(new Pen(tagbrush), trunk3);
                                trunk3 = Trunk(gx, gy, n1b, n1y, (float)gdir, glen, gwidth, TTaper * .75F);
							if (!NoFill.Checked)
							{
								g3.FillPolygon(tagbrush, trunk3);
							}
							g3.DrawPolygon(new Pen(tagbrush), trunk3);
							}
                            grow(n2b, n2y, gdir + angleVar, glen * TTaper, gwidth * TTaper * .75F, (braches)rand.Next(4), glim + 1, colory);
                            grow(bx, by, gdir - angleVar, glen * TTaper, gwidth * TTaper * .75F, (braches)rand.Next(4), glim + 1, colory);
                            grow(n1b, n1y, gdir, glen * TTaper, gwidth * TTaper * .75F, (braches)rand.Next(4), glim + 1, colory);
                            break;
                        }


					//       branch to left or right and continue in gdir
                    case braches.branch:
                        // The side branch turns further toward the side the stem already leans:
                        // gdir below π/2 (leaning right) branches right, otherwise it branches
                        // left.
                        float bang = (gdir < bdir) ? -angleVar : angleVar;  // adds L/R balance between branches

                        bx = gx + (float)Math.Cos(gdir + bang) * glen;
                        by = gy - (float)Math.Sin(gdir + bang) * glen;
                        n1b = gx + (float)Math.Cos(gdir) * glen;
                        n1y = gy - (float)Math.Sin(gdir) * glen;

                        using (Graphics g4 = Graphics.FromImage(basebmp))
                        {
                            g4.SmoothingMode = SmoothingMode.AntiAlias;
                            g4.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
							PointF[] trunk4 = Trunk(gx, gy, bx, by, (float)gdir, glen, gwidth, TTaper * .75F);
							if (!NoFill.Checked)
							{
								g4.FillPolygon(tagbrush, trunk4);
							}
							g4.DrawPolygon(new Pen(tagbrush), trunk4);
                            // The continuing stem keeps full taper, while the side branch gets
                            // 0.75 of its width.
                            trunk4 = Trunk(gx, gy, n1b, n1y, (float)gdir, glen, gwidth, TTaper);
							if (!NoFill.Checked)
							{
								g4.FillPolygon(tagbrush, trunk4);
							}
							g4.DrawPolygon(new Pen(tagbrush), trunk4);
						}
                        grow(n1b, n1y, gdir, glen * TTaper, gwidth * TTaper, (braches)rand.Next(4), glim + 1, colory);
                        grow(bx, by, gdir + bang, glen * TTaper, gwidth * TTaper * .75F, (braches)rand.Next(4), glim + 1, colory);
                        break;
                }


				// Disposed after the recursive calls, so each level's brush stays alive until its
				// whole subtree is drawn.
				tagbrush.Dispose();
                barkPen.Dispose();

            }
        }

        #endregion

        #region trunk polygon
        /// <summary>
        /// Builds a four-corner outline for one segment. Corners 0 and 1 sit half of gwidth either
        /// side of the start point, and corners 2 and 3 sit half of gwidth*taper either side of the
        /// end point, both measured across gdir. Corner 3 is on corner 0's side, so the order
        /// 0,1,2,3 traces the edge without crossing. For example, gwidth 7 and taper 0.85 give a
        /// base 7 px wide and a tip 5.95 px wide.
        /// </summary>
        private PointF[] Trunk(float x, float y, float nx, float ny, float gdir, float glen, float gwidth, float taper)
        {
            PointF[] fordp = new PointF[4];
            fordp[0] = new PointF(0.0F, 0.0F);
            fordp[1] = new PointF(0.0F, 0.0F);
            fordp[2] = new PointF(0.0F, 0.0F);
            fordp[3] = new PointF(0.0F, 0.0F);
            float d90 = (float)(Math.PI * 0.5);
            float x1 = x + (float)Math.Cos(gdir + d90) * gwidth * 0.5F;
            float y1 = y - (float)Math.Sin(gdir + d90) * gwidth * 0.5F;
            float x2 = x + (float)Math.Cos(gdir - d90) * gwidth * 0.5F;
            float y2 = y - (float)Math.Sin(gdir - d90) * gwidth * 0.5F;
            fordp[0].X = x1;
            fordp[0].Y = y1;
            fordp[1].X = x2;
            fordp[1].Y = y2;

            float ntaper = gwidth * taper;
            x1 = nx + (float)Math.Cos(gdir + d90) * ntaper * 0.5F;
            y1 = ny - (float)Math.Sin(gdir + d90) * ntaper * 0.5F;
            x2 = nx + (float)Math.Cos(gdir - d90) * ntaper * 0.5F;
            y2 = ny - (float)Math.Sin(gdir - d90) * ntaper * 0.5F;
            fordp[3].X = x1;	// taper on 3
            fordp[3].Y = y1;
            fordp[2].X = x2;
            fordp[2].Y = y2;

            return fordp;
        }
        #endregion

        #region settings controls
        /// <summary>
        /// Shared by all four colour swatches. It edits the clicked panel's colour, then redraws
        /// the same tree through Redo.
        /// </summary>
        private void Leaf1_Click(object sender, EventArgs e)
        {
            Panel Box1 = (Panel)sender;
            colorDialog1.Color = Box1.BackColor;
            colorDialog1.ShowDialog();
            Box1.BackColor = colorDialog1.Color;
            Box1.Refresh();
            repeat.PerformClick();
        }

        /// <summary>
        /// Each label's Tag holds its caption prefix, so Size 500 reads "Size: 500".
        /// </summary>
        private void updatelabels()
        {
            SzScrollTx.Text = SzScrollTx.Tag + SzScroll.Value.ToString();
            complexTx.Text = complexTx.Tag + complex.Value.ToString();
            SpreadTx.Text = SpreadTx.Tag + Spread.Value.ToString();
            TaperTx.Text = TaperTx.Tag + Taper.Value.ToString();
            GravityTx.Text = GravityTx.Tag + Gravity.Value.ToString();
            LeafyTx.Text = LeafyTx.Tag + Leafy.Value.ToString();
            SquatTx.Text = SquatTx.Tag + Squat.Value.ToString();
            RndomTx.Text = RndomTx.Tag + Rndom.Value.ToString();
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            cancel = true;
        }

        /// <summary>
        /// Sets cancel as soon as the button is pressed, without waiting for a full click.
        /// </summary>
        private void StopButton_MouseDown(object sender, MouseEventArgs e)
        {
            cancel = true;
        }

        /// <summary>
        /// Refuses to close mid-render, because grow is still running on this thread and uses the
        /// form's controls and bitmaps.
        /// </summary>
        private void EffectPluginConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (processing)
                e.Cancel = true;
        }

        private void Scroll_ValueChanged(object sender, EventArgs e)
        {
            updatelabels();
        }

        /// <summary>
        /// Places the root at the horizontal centre, 1% above the panel bottom; a 771x554 panel
        /// gives (385, 548.46).
        /// </summary>
        private void EffectPluginConfigDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                BaseX = (panel1.ClientSize.Width) / 2;
                BaseY = (panel1.ClientSize.Height) * 0.99F;
                updatelabels();
            }
        }

        /// <summary>
        /// A finished render is merged with the top leaf layer and written to the temp folder, and
        /// saver marks the token's Save flag. Without a render, Save stays false.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e) // OK button
        {
            if (RenderComplete)
            {
                saver = true;  // rendering complete, save update
                Graphics g = Graphics.FromImage(basebmp);
                g.DrawImage(bmp, 0, 0);
                g.Dispose();
                string path = Path.GetTempPath();
                basebmp.Save(path + "SyveNia.bmp");
            }

            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        { // Cancel
            Close();
        }

        /// <summary>
        /// Captures the preview panel size for the bitmaps and puts the effect name and assembly
        /// version in the title.
        /// </summary>
        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            myBounds = this.panel1.ClientRectangle;
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            this.Text = EffectPlugin.StaticName + " ver. " + v.Major + '.' + v.Minor + '.' + v.Build;
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Fires only while grow pumps messages. It copies the in-progress bark layer to the panel
        /// so the tree appears as it grows; leaves kept in bmp show only at the end.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {

            {
                using (Graphics g = this.panel1.CreateGraphics())
                {
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    g.DrawImage(this.basebmp, (int)0, (int)0);
                }
            }

        }
        #endregion

        #region painting
        private void Leaf2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void Bark_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Refreshes the captions once a drag ends; ValueChanged also refreshes them on each
        /// change.
        /// </summary>
        private void Event_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.Type == ScrollEventType.EndScroll) updatelabels();

        }

        /// <summary>
        /// Switches the preview background, then redraws the same tree with Redo.
        /// </summary>
        private void bgcolor_CheckedChanged(object sender, EventArgs e)
        {
            this.panel1.BackColor = (bgcolor.Checked) ? System.Drawing.Color.Black : System.Drawing.Color.White;
            repeat.PerformClick();
        }

        /// <summary>
        /// Restores the defaults without redrawing. Each Value change fires ValueChanged, so the
        /// captions update.
        /// </summary>
        private void RST_Click(object sender, EventArgs e)
        {
            SzScroll.Value = 500;
            Spread.Value = 500;
            complex.Value = 15;
            Taper.Value = 850;
            Leafy.Value = 40;
            Gravity.Value = 1000;
            Squat.Value = 1000;
            Rndom.Value = 400;
            Leaf1.BackColor = System.Drawing.Color.Green;
            Leaf2.BackColor = System.Drawing.Color.LimeGreen;
            Bark.BackColor = System.Drawing.Color.DarkOliveGreen;
            Bark2.BackColor = System.Drawing.Color.DarkRed;
        }
    }
    #endregion
}
