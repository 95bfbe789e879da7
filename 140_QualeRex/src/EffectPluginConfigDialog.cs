/*
 * Implements a brush-based local adjustment dialog. On Load the source image is copied into
 * `bitmap`, the working image that is edited and shown, and into `map`, which has the same size.
 * `resetmap` fills `map` with a fully adjusted version of `bitmap` for the selected mode.
 * `DodgeBurn` then blends each stroke from `bitmap` toward `map`, weighted by the grayscale mask
 * in `brushmap`. Before each left-button stroke a snapshot is saved as a temporary BMP whose path
 * goes on `stack` for Undo; OK and Cancel delete those files. Right-drag pans, and the wheel or
 * `hs1` zooms `pb` inside `ZoomPanel`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace QualeRex
{
    /// <summary>
    /// Every handler shares its state through the fields below, chiefly the two bitmaps, the brush
    /// weights, the mouse flags and the zoom factor.
    /// </summary>
    public class EffectPluginConfigDialog 
        : EffectConfigDialog
    {
        Label radiusTx;
        Button CancelB;
        HScrollBar xposure;
        Label xposureTx;
        HScrollBar radius;
        Button ResetImage;
        /// <summary>
        /// Becomes true only in the OK handler and is copied into the token's Save flag by
        /// InitTokenFromDialog.
        /// </summary>
        bool saver = false;
        Panel panel2;
        Timer timer1;
        /// <summary>
        /// True while the right button is held, so that mouse moves pan `pb` instead of painting.
        /// </summary>
        bool MoveInProg = false;
        /// <summary>
        /// Mouse position from the last press or paint step, in `pb` client coordinates, used as
        /// the pan anchor.
        /// </summary>
        Point mLoc = new Point();
        /// <summary>
        /// Current pointer position, where pb_Paint draws the brush outline.
        /// </summary>
        Point cLoc = new Point();
        /// <summary>
        /// True while the left button is held; it enables painting in pb_MouseMove, hides the
        /// outline, and lets timer1_Tick auto-scroll.
        /// </summary>
        bool ModInProg = false;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Working image, shown stretched in `pb` and edited in place by DodgeBurn; it stays a 1x1
        /// placeholder until Load sizes it to the source.
        /// </summary>
        Bitmap bitmap = new Bitmap(1,1);
        /// <summary>
        /// Destination surface for the Paint.NET effects in resetmap, kept in a field because `map`
        /// is taken from it afterwards.
        /// </summary>
        Surface dst = new Surface(1, 1);

        /// <summary>
        /// Target image that strokes blend toward; resetmap rebuilds it from `bitmap` for the
        /// chosen mode.
        /// </summary>
        Bitmap map = new Bitmap(1, 1);
        /// <summary>
        /// Brush image that makeBrush samples over its top-left 256x256 pixels.
        /// </summary>
        Bitmap xbrush = new Bitmap(QualeRex.Properties.Resources.HardBrush);
        Label label1;
        ComboBox comboBox1;

        CheckBox cbR;
        CheckBox cbG;
        CheckBox cbB;
        ComboBox comboBox2;
        /// <summary>
        /// Copy of a clipboard image, painted under `bitmap` when `cboardFlag` is set and
        /// "Clipboard to BG" is checked.
        /// </summary>
        Bitmap cboard = new Bitmap(1, 1);
        bool cboardFlag = false;

        /// <summary>
        /// Brush weights in the range 0..1, indexed [x, y]; 1 (white) keeps the original pixel and
        /// 0 (black) takes the full target value.
        /// </summary>
        float[, ] brushmap = new float[256, 256];

        /// <summary>
        /// Paths of the undo snapshot files, with the newest on top.
        /// </summary>
        Stack<string> stack = new Stack<string>();

        /// <summary>
        /// Display scale of `pb` relative to the image, where 1.0 is 100%; it is set only by
        /// hScrollBar1_Scroll.
        /// </summary>
        float zoomamnt = 1.0f;

        Panel ZoomPanel;
        HScrollBar hs1;
        Label zoomtxt;
        internal PictureBox pb;
        CheckBox ShadeLock;
        HScrollBar amount;
        Label amountTxt;
        CheckBox UseClip;
        ColorDialog CD1 = new ColorDialog();
        PictureBox prev;
        RadioButton radioButton1;
        RadioButton radioButton2;
        RadioButton radioButton3;
        RadioButton radioButton4;
        RadioButton radioButton8;
        RadioButton radioButton5;
        RadioButton radioButton7;
        RadioButton radioButton6;
        Panel panel1;
        RadioButton radioButton10;
        RadioButton radioButton9;
        Button ColorPanel;
        Button buttonOK;
        /// <summary>
        /// True when a control change has just rebuilt `map`, so the next left press skips one more
        /// resetmap.
        /// </summary>
        bool mapped = false;

        public EffectPluginConfigDialog()
        {
            InitializeComponent();
            // The wheel handler is attached to the form, not to `pb`, so the wheel zooms wherever
            // the dialog has focus.
            MouseWheel += new MouseEventHandler(pb_MouseWheel);
        }
      

        // called when the dialog is created - allows you to initialize the EffectConfigToken
        protected override void InitialInitToken()
        {
            theEffectToken = new EffectPluginConfigToken(false,0,1,20,5,true,true,true,0, false,5, Color.Blue);
        }

        // called when we need to transfer from the UI to the EffectConfigToken
        protected override void InitTokenFromDialog()
        {
            ((EffectPluginConfigToken)EffectToken).Save = saver;
            ((EffectPluginConfigToken)EffectToken).DnB = radioButton1.Checked
                                                        ? 0 : radioButton2.Checked
                                                        ? 1 : radioButton3.Checked
                                                        ? 2 : radioButton4.Checked
                                                        ? 3 : radioButton5.Checked
                                                        ? 4 : radioButton6.Checked
                                                        ? 5 : radioButton7.Checked
                                                        ? 6 : radioButton8.Checked
                                                        ? 7 : radioButton9.Checked
                                                        ? 8 : 9; 
            ((EffectPluginConfigToken)EffectToken).Exposed = xposure.Value;
            ((EffectPluginConfigToken)EffectToken).Shader = comboBox1.SelectedIndex;
            ((EffectPluginConfigToken)EffectToken).Sizing = radius.Value;
            ((EffectPluginConfigToken)EffectToken).cdBlue = cbB.Checked;
            ((EffectPluginConfigToken)EffectToken).cdRed = cbR.Checked;
            ((EffectPluginConfigToken)EffectToken).cdGreen = cbG.Checked;
            ((EffectPluginConfigToken)EffectToken).brushIdx = comboBox2.SelectedIndex != 13
                ? comboBox2.SelectedIndex : 0;
            ((EffectPluginConfigToken)EffectToken).UseClip = UseClip.Checked;
            ((EffectPluginConfigToken)EffectToken).Intensity = amount.Value;
            ((EffectPluginConfigToken)EffectToken).BlendColor = ColorPanel.BackColor;
        }

        // called to transfer from the token to the UI
        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            // Assigning the controls below raises their change events, so radio buttons and the
            // brush combo run their handlers during restore.
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            comboBox1.SelectedIndex = token.Shader;
            // For a DnB value from 0 to 9 exactly one radio button ends up checked; any other
            // value leaves all ten unchecked.
            radioButton1.Checked = token.DnB.Equals(0);
            radioButton2.Checked = token.DnB.Equals(1);
            radioButton3.Checked = token.DnB.Equals(2);
            radioButton4.Checked = token.DnB.Equals(3);
            radioButton5.Checked = token.DnB.Equals(4);
            radioButton6.Checked = token.DnB.Equals(5);
            radioButton7.Checked = token.DnB.Equals(6);
            radioButton8.Checked = token.DnB.Equals(7);
            radioButton9.Checked = token.DnB.Equals(8);
            radioButton10.Checked = token.DnB.Equals(9);

            // Scroll bar values outside Minimum..Maximum throw ArgumentOutOfRangeException:
            // exposure and amount take 1..100, and size takes 2..200.
            xposure.Value = token.Exposed;
            amount.Value = token.Intensity;
            radius.Value = token.Sizing;
            cbR.Checked = token.cdRed;
            cbG.Checked = token.cdGreen;
            cbB.Checked = token.cdBlue;
            // This fires comboBox2_SelectedIndexChanged and reloads the brush; InitTokenFromDialog
            // stores 0 instead of 13, so a restore never reopens the file picker.
            comboBox2.SelectedIndex = token.brushIdx;
            ColorPanel.BackColor = token.BlendColor;
            UseClip.Checked = token.UseClip;
        }

        /// <summary>
        /// Builds the layout. All ten radio buttons share radioButton1_CheckedChanged. The exposure
        /// and amount bars share xposure_Scroll. hs1 runs from -100 to 500, starting at 100, and is
        /// read as zoom by hScrollBar1_Scroll. comboBox2 is owner-drawn by ListBox_DrawItem. timer1
        /// ticks every 5 ms. The amount bar and the colour button start disabled to match the
        /// default Dodge mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            buttonOK = new Button();
            radiusTx = new Label();
            CancelB = new Button();
            xposure = new HScrollBar();
            xposureTx = new Label();
            radius = new HScrollBar();
            ResetImage = new Button();
            panel2 = new Panel();
            amount = new HScrollBar();
            amountTxt = new Label();
            timer1 = new Timer(this.components);
            label1 = new Label();
            comboBox1 = new ComboBox();
            cbR = new CheckBox();
            cbG = new CheckBox();
            cbB = new CheckBox();
            comboBox2 = new ComboBox();
            hs1 = new HScrollBar();
            zoomtxt = new Label();
            ShadeLock = new CheckBox();
            UseClip = new CheckBox();
            prev = new PictureBox();
            ZoomPanel = new Panel();
            pb = new PictureBox();
            radioButton1 = new RadioButton();
            radioButton2 = new RadioButton();
            radioButton3 = new RadioButton();
            radioButton4 = new RadioButton();
            radioButton8 = new RadioButton();
            radioButton5 = new RadioButton();
            radioButton7 = new RadioButton();
            radioButton6 = new RadioButton();
            panel1 = new Panel();
            radioButton10 = new RadioButton();
            radioButton9 = new RadioButton();
            ColorPanel = new Button();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.prev)).BeginInit();
            ZoomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb)).BeginInit();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(715, 440);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(48, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // radiusTx
            // 
            this.radiusTx.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.radiusTx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.radiusTx.Location = new System.Drawing.Point(9, 4);
            this.radiusTx.Name = "radiusTx";
            this.radiusTx.Size = new System.Drawing.Size(128, 15);
            this.radiusTx.TabIndex = 6;
            this.radiusTx.Text = "Size 10";
            this.radiusTx.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CancelB
            // 
            this.CancelB.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.CancelB.Location = new System.Drawing.Point(770, 440);
            this.CancelB.Name = "CancelB";
            this.CancelB.Size = new System.Drawing.Size(53, 23);
            this.CancelB.TabIndex = 2;
            this.CancelB.Text = "Cancel";
            this.CancelB.UseVisualStyleBackColor = true;
            this.CancelB.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // xposure
            // 
            this.xposure.LargeChange = 1;
            this.xposure.Location = new System.Drawing.Point(9, 51);
            this.xposure.Minimum = 1;
            this.xposure.Name = "xposure";
            this.xposure.Size = new System.Drawing.Size(128, 16);
            this.xposure.TabIndex = 8;
            this.xposure.Value = 5;
            this.xposure.Scroll += new ScrollEventHandler(this.xposure_Scroll);
            this.xposure.ValueChanged += new System.EventHandler(this.xposure_ValueChanged);
            // 
            // xposureTx
            // 
            this.xposureTx.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.xposureTx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.xposureTx.Location = new System.Drawing.Point(9, 35);
            this.xposureTx.Name = "xposureTx";
            this.xposureTx.Size = new System.Drawing.Size(128, 16);
            this.xposureTx.TabIndex = 6;
            this.xposureTx.Text = "Exposure";
            this.xposureTx.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // radius
            // 
            this.radius.LargeChange = 1;
            this.radius.Location = new System.Drawing.Point(9, 19);
            this.radius.Maximum = 200;
            this.radius.Minimum = 2;
            this.radius.Name = "radius";
            this.radius.Size = new System.Drawing.Size(128, 16);
            this.radius.TabIndex = 8;
            this.radius.Value = 10;
            this.radius.ValueChanged += new System.EventHandler(this.radius_ValueChanged);
            // 
            // ResetImage
            // 
            this.ResetImage.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.ResetImage.Location = new System.Drawing.Point(663, 440);
            this.ResetImage.Name = "ResetImage";
            this.ResetImage.Size = new System.Drawing.Size(48, 23);
            this.ResetImage.TabIndex = 2;
            this.ResetImage.Text = "Undo";
            this.ResetImage.UseVisualStyleBackColor = true;
            this.ResetImage.Click += new System.EventHandler(this.ResetImage_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.radius);
            this.panel2.Controls.Add(this.amount);
            this.panel2.Controls.Add(this.xposure);
            this.panel2.Controls.Add(this.amountTxt);
            this.panel2.Controls.Add(this.xposureTx);
            this.panel2.Controls.Add(this.radiusTx);
            this.panel2.Location = new System.Drawing.Point(666, 158);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(149, 108);
            this.panel2.TabIndex = 11;
            // 
            // amount
            // 
            this.amount.Enabled = false;
            this.amount.LargeChange = 1;
            this.amount.Location = new System.Drawing.Point(9, 83);
            this.amount.Minimum = 1;
            this.amount.Name = "amount";
            this.amount.Size = new System.Drawing.Size(128, 16);
            this.amount.TabIndex = 8;
            this.amount.Value = 5;
            this.amount.Scroll += new ScrollEventHandler(this.xposure_Scroll);
            this.amount.ValueChanged += new System.EventHandler(this.amount_ValueChanged);
            // 
            // amountTxt
            // 
            this.amountTxt.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.amountTxt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.amountTxt.Enabled = false;
            this.amountTxt.Location = new System.Drawing.Point(9, 67);
            this.amountTxt.Name = "amountTxt";
            this.amountTxt.Size = new System.Drawing.Size(128, 16);
            this.amountTxt.TabIndex = 6;
            this.amountTxt.Text = "Amount";
            this.amountTxt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer1
            // 
            this.timer1.Interval = 5;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 474);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(646, 15);
            this.label1.TabIndex = 12;
            this.label1.Text = "Use Right Click to Pan image. Lock Shade after Mouse Up\r\n";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FlatStyle = FlatStyle.Popup;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "Highlights",
            "MidTones",
            "Shadow"});
            this.comboBox1.Location = new System.Drawing.Point(666, 131);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(145, 21);
            this.comboBox1.TabIndex = 13;
            this.comboBox1.TabStop = false;
            this.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectionChangeCommitted);
            // 
            // cbR
            // 
            this.cbR.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.cbR.AutoSize = true;
            this.cbR.Checked = true;
            this.cbR.CheckState = CheckState.Checked;
            this.cbR.Location = new System.Drawing.Point(664, 272);
            this.cbR.Name = "cbR";
            this.cbR.Size = new System.Drawing.Size(46, 17);
            this.cbR.TabIndex = 14;
            this.cbR.Text = "Red";
            this.cbR.UseVisualStyleBackColor = true;
            // 
            // cbG
            // 
            this.cbG.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.cbG.AutoSize = true;
            this.cbG.Checked = true;
            this.cbG.CheckState = CheckState.Checked;
            this.cbG.Location = new System.Drawing.Point(664, 295);
            this.cbG.Name = "cbG";
            this.cbG.Size = new System.Drawing.Size(55, 17);
            this.cbG.TabIndex = 14;
            this.cbG.Text = "Green";
            this.cbG.UseVisualStyleBackColor = true;
            // 
            // cbB
            // 
            this.cbB.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.cbB.AutoSize = true;
            this.cbB.Checked = true;
            this.cbB.CheckState = CheckState.Checked;
            this.cbB.Location = new System.Drawing.Point(664, 318);
            this.cbB.Name = "cbB";
            this.cbB.Size = new System.Drawing.Size(47, 17);
            this.cbB.TabIndex = 14;
            this.cbB.Text = "Blue";
            this.cbB.UseVisualStyleBackColor = true;
            this.cbB.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.comboBox2.BackColor = System.Drawing.Color.White;
            this.comboBox2.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox2.DropDownHeight = 140;
            this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox2.DropDownWidth = 20;
            this.comboBox2.FlatStyle = FlatStyle.Popup;
            this.comboBox2.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.IntegralHeight = false;
            this.comboBox2.ItemHeight = 25;
            this.comboBox2.Items.AddRange(new object[] {
            "Soft Brush",
            "Hard Brush",
            "Flecks Brus",
            "Star Brush",
            "Chalk Brush",
            "Dot Brush",
            "Smoke Brush",
            "Rain Brush",
            "Grass Brush",
            "Snow Ball",
            "HalfTone I",
            "HalfTone II",
            "Nested Brush",
            "Load Custom"});
            this.comboBox2.Location = new System.Drawing.Point(663, 369);
            this.comboBox2.Margin = new Padding(0);
            this.comboBox2.MaxDropDownItems = 9;
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(99, 31);
            this.comboBox2.TabIndex = 15;
            this.comboBox2.DrawItem += new DrawItemEventHandler(this.ListBox_DrawItem);
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // hs1
            // 
            this.hs1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.hs1.LargeChange = 1;
            this.hs1.Location = new System.Drawing.Point(666, 418);
            this.hs1.Maximum = 500;
            this.hs1.Minimum = -100;
            this.hs1.Name = "hs1";
            this.hs1.Size = new System.Drawing.Size(152, 17);
            this.hs1.TabIndex = 16;
            this.hs1.Value = 100;
            this.hs1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // zoomtxt
            // 
            this.zoomtxt.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.zoomtxt.BackColor = Color.Transparent;
            this.zoomtxt.Location = new System.Drawing.Point(668, 400);
            this.zoomtxt.Name = "zoomtxt";
            this.zoomtxt.Size = new System.Drawing.Size(149, 17);
            this.zoomtxt.TabIndex = 6;
            this.zoomtxt.Text = "Zoom 100%";
            this.zoomtxt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.zoomtxt.Click += new System.EventHandler(this.label2_Click);
            // 
            // ShadeLock
            // 
            this.ShadeLock.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.ShadeLock.Location = new System.Drawing.Point(664, 334);
            this.ShadeLock.Name = "ShadeLock";
            this.ShadeLock.Size = new System.Drawing.Size(57, 32);
            this.ShadeLock.TabIndex = 17;
            this.ShadeLock.Text = "Lock Shade";
            this.ShadeLock.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ShadeLock.UseVisualStyleBackColor = true;
            // 
            // UseClip
            // 
            this.UseClip.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.UseClip.Location = new System.Drawing.Point(725, 349);
            this.UseClip.Name = "UseClip";
            this.UseClip.Size = new System.Drawing.Size(112, 17);
            this.UseClip.TabIndex = 17;
            this.UseClip.Text = "Clipboard to BG";
            this.UseClip.UseVisualStyleBackColor = true;
            this.UseClip.CheckedChanged += new System.EventHandler(this.UseClip_CheckedChanged);
            // 
            // prev
            // 
            this.prev.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.prev.BackgroundImage = global::QualeRex.Properties.Resources.BG;
            this.prev.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.prev.Location = new System.Drawing.Point(725, 272);
            this.prev.Name = "prev";
            this.prev.Size = new System.Drawing.Size(89, 73);
            this.prev.SizeMode = PictureBoxSizeMode.Zoom;
            this.prev.TabIndex = 19;
            this.prev.TabStop = false;
            // 
            // ZoomPanel
            // 
            this.ZoomPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.ZoomPanel.BackColor = Color.Transparent;
            this.ZoomPanel.BackgroundImage = global::QualeRex.Properties.Resources.BG;
            this.ZoomPanel.Controls.Add(this.pb);
            this.ZoomPanel.Location = new System.Drawing.Point(9, 11);
            this.ZoomPanel.Name = "ZoomPanel";
            this.ZoomPanel.Size = new System.Drawing.Size(646, 460);
            this.ZoomPanel.TabIndex = 5;
            // 
            // pb
            // 
            this.pb.Location = new System.Drawing.Point(0, 0);
            this.pb.Name = "pb";
            this.pb.Size = new System.Drawing.Size(646, 460);
            this.pb.TabIndex = 0;
            this.pb.TabStop = false;
            this.pb.Paint += new PaintEventHandler(this.pb_Paint);
            this.pb.MouseDown += new MouseEventHandler(this.pb_MouseDown);
            this.pb.MouseMove += new MouseEventHandler(this.pb_MouseMove);
            this.pb.MouseUp += new MouseEventHandler(this.pb_MouseUp);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton1.Location = new System.Drawing.Point(3, 4);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(57, 17);
            this.radioButton1.TabIndex = 9;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Dodge";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton2.Location = new System.Drawing.Point(81, 4);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(47, 17);
            this.radioButton2.TabIndex = 9;
            this.radioButton2.Text = "Burn";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton3.Location = new System.Drawing.Point(3, 26);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(43, 17);
            this.radioButton3.TabIndex = 9;
            this.radioButton3.Text = "Blur";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton4
            // 
            this.radioButton4.AutoSize = true;
            this.radioButton4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton4.Location = new System.Drawing.Point(81, 26);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new System.Drawing.Size(65, 17);
            this.radioButton4.TabIndex = 9;
            this.radioButton4.Text = "Sharpen";
            this.radioButton4.UseVisualStyleBackColor = true;
            this.radioButton4.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton8
            // 
            this.radioButton8.AutoSize = true;
            this.radioButton8.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton8.Location = new System.Drawing.Point(3, 70);
            this.radioButton8.Name = "radioButton8";
            this.radioButton8.Size = new System.Drawing.Size(64, 17);
            this.radioButton8.TabIndex = 9;
            this.radioButton8.Text = "Contrast";
            this.radioButton8.UseVisualStyleBackColor = true;
            this.radioButton8.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton5
            // 
            this.radioButton5.AutoSize = true;
            this.radioButton5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton5.Location = new System.Drawing.Point(81, 48);
            this.radioButton5.Name = "radioButton5";
            this.radioButton5.Size = new System.Drawing.Size(77, 17);
            this.radioButton5.TabIndex = 9;
            this.radioButton5.Text = "Desaturate";
            this.radioButton5.UseVisualStyleBackColor = true;
            this.radioButton5.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton7
            // 
            this.radioButton7.AutoSize = true;
            this.radioButton7.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton7.Location = new System.Drawing.Point(81, 70);
            this.radioButton7.Name = "radioButton7";
            this.radioButton7.Size = new System.Drawing.Size(80, 17);
            this.radioButton7.TabIndex = 9;
            this.radioButton7.Text = "Rotate Hue";
            this.radioButton7.UseVisualStyleBackColor = true;
            this.radioButton7.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton6
            // 
            this.radioButton6.AutoSize = true;
            this.radioButton6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton6.Location = new System.Drawing.Point(3, 48);
            this.radioButton6.Name = "radioButton6";
            this.radioButton6.Size = new System.Drawing.Size(65, 17);
            this.radioButton6.TabIndex = 9;
            this.radioButton6.Text = "Saturate";
            this.radioButton6.UseVisualStyleBackColor = true;
            this.radioButton6.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.panel1.BorderStyle = BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.radioButton6);
            this.panel1.Controls.Add(this.radioButton10);
            this.panel1.Controls.Add(this.radioButton9);
            this.panel1.Controls.Add(this.radioButton7);
            this.panel1.Controls.Add(this.radioButton5);
            this.panel1.Controls.Add(this.radioButton8);
            this.panel1.Controls.Add(this.radioButton4);
            this.panel1.Controls.Add(this.radioButton3);
            this.panel1.Controls.Add(this.radioButton2);
            this.panel1.Controls.Add(this.radioButton1);
            this.panel1.Location = new System.Drawing.Point(661, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(162, 119);
            this.panel1.TabIndex = 18;
            // 
            // radioButton10
            // 
            this.radioButton10.AutoSize = true;
            this.radioButton10.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton10.Location = new System.Drawing.Point(81, 92);
            this.radioButton10.Name = "radioButton10";
            this.radioButton10.Size = new System.Drawing.Size(74, 17);
            this.radioButton10.TabIndex = 9;
            this.radioButton10.Text = "Luminosity";
            this.radioButton10.UseVisualStyleBackColor = true;
            this.radioButton10.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton9
            // 
            this.radioButton9.AutoSize = true;
            this.radioButton9.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton9.Location = new System.Drawing.Point(3, 92);
            this.radioButton9.Name = "radioButton9";
            this.radioButton9.Size = new System.Drawing.Size(76, 17);
            this.radioButton9.TabIndex = 9;
            this.radioButton9.Text = "ColorBlend";
            this.radioButton9.UseVisualStyleBackColor = true;
            this.radioButton9.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // ColorPanel
            // 
            this.ColorPanel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.ColorPanel.BackColor = Color.Blue;
            this.ColorPanel.Enabled = false;
            this.ColorPanel.FlatStyle = FlatStyle.Popup;
            this.ColorPanel.ForeColor = Color.White;
            this.ColorPanel.Location = new System.Drawing.Point(770, 369);
            this.ColorPanel.Name = "ColorPanel";
            this.ColorPanel.Size = new System.Drawing.Size(47, 28);
            this.ColorPanel.TabIndex = 20;
            this.ColorPanel.Text = "Color";
            this.ColorPanel.UseVisualStyleBackColor = false;
            this.ColorPanel.Click += new System.EventHandler(this.ColorPanel_Click);
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            this.BackColor = SystemColors.ControlLight;
            this.BackgroundImageLayout = ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(829, 498);            
            this.Controls.Add(this.ColorPanel);
            this.Controls.Add(this.prev);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.UseClip);
            this.Controls.Add(this.ShadeLock);
            this.Controls.Add(this.hs1);
            this.Controls.Add(this.ZoomPanel);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.cbB);
            this.Controls.Add(this.zoomtxt);
            this.Controls.Add(this.cbG);
            this.Controls.Add(this.cbR);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.CancelB);
            this.Controls.Add(this.ResetImage);
            this.Controls.Add(this.buttonOK);
            this.DoubleBuffered = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = true;
            this.Name = "EffectPluginConfigDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "region";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.Shown += new System.EventHandler(this.EffectPluginConfigDialog_Shown);
            this.Resize += new System.EventHandler(this.EffectPluginConfigDialog_Resize);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.ResetImage, 0);
            this.Controls.SetChildIndex(this.CancelB, 0);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.comboBox1, 0);
            this.Controls.SetChildIndex(this.cbR, 0);
            this.Controls.SetChildIndex(this.cbG, 0);
            this.Controls.SetChildIndex(this.zoomtxt, 0);
            this.Controls.SetChildIndex(this.cbB, 0);
            this.Controls.SetChildIndex(this.comboBox2, 0);
            this.Controls.SetChildIndex(this.ZoomPanel, 0);
            this.Controls.SetChildIndex(this.hs1, 0);
            this.Controls.SetChildIndex(this.ShadeLock, 0);
            this.Controls.SetChildIndex(this.UseClip, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.prev, 0);
            this.Controls.SetChildIndex(this.ColorPanel, 0);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.prev)).EndInit();
            this.ZoomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Each wheel notch moves `hs1` by 5 in the direction of the wheel; for example, 100
        /// becomes 105, which is 105% zoom.
        /// </summary>
        private void pb_MouseWheel(object sender, MouseEventArgs e)
        {
            int i = Math.Sign(e.Delta) * 5 + hs1.Value;
            // Clamps to the bar's limits, because setting Value outside them would throw.
            i = i <= hs1.Minimum ? hs1.Minimum : i >= hs1.Maximum ? hs1.Maximum : i;
            hs1.Value = i;
            // Setting Value in code raises no Scroll event, so the zoom handler is called directly
            // with the new value.
            ScrollEventArgs args = new ScrollEventArgs(ScrollEventType.EndScroll, hs1.Value);
            hScrollBar1_Scroll(sender, args);
        }

        private void buttonOK_Click(Object sender, EventArgs e)
        {
            // Disabled first so a second click cannot repeat the hand-off while the dialog closes.
            buttonOK.Enabled = false;              

            // Must be set before FinishTokenUpdate so that the token records Save as true.
            saver = true;

            // passClass.nugget receives a copy of the edited working image.
            passClass.nugget = new Bitmap(bitmap);
            passClass.nugget = (Bitmap)bitmap.Clone();
                       
            DialogResult = DialogResult.OK;

            // Removes every undo snapshot in the temp folder matching the prefix; any IO error is
            // swallowed so closing still proceeds.
            string rootPath = Path.GetTempPath();
            try
            {
                string[] files = Directory.GetFiles(rootPath, "NorraVel*.bmp");
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
            catch { }
            Application.DoEvents();
            // Copies the control values into the token through InitTokenFromDialog.
            FinishTokenUpdate();
            Close();            
        }

        /// <summary>
        /// Deletes the undo snapshots and closes without calling FinishTokenUpdate, so this handler
        /// writes nothing to the token.
        /// </summary>
        private void buttonCancel_Click(Object sender, EventArgs e)
        {
            string rootPath = Path.GetTempPath();
            string lastPath = "";
            try
            {
                string[] files = Directory.GetFiles(rootPath, "NorraVel*.bmp");
                foreach (string file in files)
                {
                    lastPath = file;
                    File.Delete(file);
                }                
            }
            catch { }
            Application.DoEvents();
            Close();
        }

        /// <summary>
        /// Sizes everything to the source image: `pb`, `bitmap`, `cboard` and `map` all take the
        /// source dimensions, so pixel offsets match across them in DodgeBurn.
        /// </summary>
        private void EffectPluginConfigDialog_Load(Object sender, EventArgs e)
        {
            pb.Size = new RenderArgs(EffectSourceSurface).Bitmap.Size;

            bitmap = new Bitmap(pb.Width, pb.Height);
            cboard = new Bitmap(pb.Width, pb.Height);
            map = new Bitmap(pb.Width, pb.Height);
                        
            // A clipboard image is drawn at 0,0 at its own size onto a canvas the size of the
            // source, so larger images are cropped and smaller ones leave the rest transparent.
            if (Clipboard.ContainsImage())
            {
                cboard = new Bitmap(pb.Width, pb.Height);
                using (Graphics g = Graphics.FromImage(cboard))
                {
                    g.DrawImage(Clipboard.GetImage(), 0, 0);
                }
                cboardFlag = true;
            }

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The working image starts as an exact copy of the source.
                g.DrawImage(new RenderArgs(EffectSourceSurface).Bitmap, 0, 0);                
            }

            // The small preview shows the working image until resetmap points it at `map`.
            prev.Image = bitmap;
            
            using (Graphics g = Graphics.FromImage(map))
            {
                // `map` also starts as a plain copy; the adjusted target is built only when
                // resetmap runs.
                g.DrawImage(new RenderArgs(EffectSourceSurface).Bitmap, 0, 0);                
            }

            // Centers the image in the viewport; when the image is larger than the panel the
            // offsets are negative.
            pb.Left = (ZoomPanel.Width - pb.Width) / 2;
            pb.Top = (ZoomPanel.Height - pb.Height) / 2;

            // Fills `brushmap` from the default brush loaded into `xbrush`.
            makeBrush();

            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // The title shows the effect name followed by the major, minor and build parts of the
            // assembly version.
            Text = EffectPlugin.StaticName + " ver. " + v.Major + "." + v.Minor + "." + v.Build;
            radiusTx.Text = string.Format("Size {0}", radius.Value);
            xposureTx.Text = string.Format("Exposure {0}", xposure.Value);
            amountTxt.UseMnemonic = false;
            amountTxt.Text = string.Format("Intensity {0}", amount.Value);
        }

        /// <summary>
        /// Rebuilds `map` from `bitmap` for the selected mode and shows it in the preview. It
        /// returns at once while Lock Shade is checked, so `map` keeps its earlier target.
        /// </summary>
        private void resetmap()
        {
            if (ShadeLock.Checked)
                return;

            // Each radio button adds a distinct power of two, so with one button checked `usage`
            // equals that bit; for example, Sharpen alone gives 8. With none checked the default
            // case leaves `map` unchanged.
            int usage = radioButton1.Checked ? 1 : 0;
            usage += radioButton2.Checked ? 2 : 0;
            usage += radioButton3.Checked ? 4 : 0;
            usage += radioButton4.Checked ? 8 : 0;
            usage+= radioButton5.Checked ? 16 : 0;
            usage += radioButton6.Checked ? 32 : 0;
            usage += radioButton7.Checked ? 64 : 0;
            usage += radioButton8.Checked ? 128 : 0;
            usage += radioButton9.Checked ? 256 : 0;
            usage += radioButton10.Checked ? 512 : 0;
            
            switch (usage)
            {
                case 1:
                case 2:
                    {
                        // Dodge adds and Burn subtracts an offset of exposure/400 on the 0..1
                        // channel scale; for example, exposure 20 gives 0.05, about 13 of 255
                        // levels.
                        float xp = xposure.Value / 400f;
                        float amt = radioButton1.Checked ? xp : -xp;
                        float exp = 1.25f;
                        // The tone choice sets the channel gain: 1.2 for Highlights, 1.0 for
                        // MidTones, and 0.85 plus an extra 0.15 offset for Shadow. With no
                        // selection the gain stays 1.25. For example, Shadow dodge at exposure 20
                        // maps 0.5 to 0.85*0.5+0.2 = 0.625.
                        switch (comboBox1.SelectedIndex)
                        {
                            case 0:
                                exp = 1.2f;
                                break;
                            case 1:
                                exp = 1.0f;
                                break;
                            case 2:
                                exp = 0.85f;
                                amt = amt + .15f;
                                break;

                        }

                        using (Graphics g2 = Graphics.FromImage(map))
                        {
                            ImageAttributes ia = new ImageAttributes();
                            int width = map.Width;
                            int height = map.Height;
                            float r = exp;
                            float g = exp;
                            float b = exp;
                            float a = amt;
                            float a2 = amt;
                            float a3 = amt;
                            // GDI+ multiplies row vectors: the diagonal scales R, G and B, the
                            // last row adds the offsets, and alpha passes through unchanged.
                            float[][] colorMatrixElements = { 
                                    new float[] {r, 0, 0, 0, 0}, 
                                    new float[] {0, g, 0, 0, 0},
                                    new float[] {0, 0, b, 0, 0},
                                    new float[] {0, 0, 0, 1, 0},
                                    new float[] {a,a2,a3, 0, 1}};

                            ColorMatrix cm1 = new ColorMatrix(colorMatrixElements);
                            ia.SetColorMatrix(cm1, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                            g2.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, width, height));
                            g2.DrawImage(bitmap, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, ia);
                        }
                        break;
                    }

                case 4:
                    {
                        // Each Paint.NET effect case renders the source surface from `bitmap` into
                        // a surface copied from `map`, over the full image. Blur radius is
                        // amount/5, so amount 50 gives 10 and the full range 1..100 gives 0.2..20.
                        dst = Surface.CopyFromBitmap(map);
                        Surface src = Surface.CopyFromBitmap(bitmap);
                        GaussianBlurEffect effect = new GaussianBlurEffect();
                        PropertyCollection pc = effect.CreatePropertyCollection();
                        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(pc);
                        token.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, amount.Value / 5f);
                        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
                        effect.Render(new Rectangle[] { new Rectangle(0, 0, bitmap.Width, bitmap.Height) }, 0, 1);
                        // `map` is replaced by a bitmap taken from `dst`; `src` is disposed but
                        // `dst` stays in its field.
                        map = new RenderArgs(dst).Bitmap;
                        effect.Dispose();
                        src.Dispose();
                        break;
                    }
                case 8:
                    {
                        dst = Surface.CopyFromBitmap(map);
                        Surface src = Surface.CopyFromBitmap(bitmap);
                        SharpenEffect effect = new SharpenEffect();
                        PropertyCollection pc = effect.CreatePropertyCollection();
                        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(pc);
                        // This is integer division, so amount 12 gives 2 and any amount below 5
                        // gives 0.
                        token.SetPropertyValue(SharpenEffect.PropertyNames.Amount, amount.Value / 5);
                        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
                        effect.Render(new Rectangle[] { new Rectangle(0, 0, bitmap.Width, bitmap.Height) }, 0, 1);
                        map = new RenderArgs(dst).Bitmap;
                        effect.Dispose();
                        src.Dispose();
                        break;
                    }
                case 16:
                case 32:
                    {
                        float intense = xposure.Value;                        
                        dst = Surface.CopyFromBitmap(map);
                        Surface src = Surface.CopyFromBitmap(bitmap);
                        HueAndSaturationAdjustment effect = new HueAndSaturationAdjustment();
                        PropertyCollection pc = effect.CreatePropertyCollection();
                        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(pc);
                        if (usage == 16)
                        {
                            // Desaturate uses 100 minus exposure and Saturate uses 100 plus
                            // exposure; for example, exposure 30 gives 70 or 130.
                            token.SetPropertyValue(HueAndSaturationAdjustment.PropertyNames.Saturation, 100 - intense);
                        }
                        else
                        {
                            token.SetPropertyValue(HueAndSaturationAdjustment.PropertyNames.Saturation, 100 + intense);
                        }
                        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
                        effect.Render(new Rectangle[] { new Rectangle(0, 0, bitmap.Width, bitmap.Height) }, 0, 1);
                        map = new RenderArgs(dst).Bitmap;
                        effect.Dispose();
                        src.Dispose();
                        break;
                    }
                case 64:
                    {
                        float intense = amount.Value;
                        dst = Surface.CopyFromBitmap(map);
                        Surface src = Surface.CopyFromBitmap(bitmap);
                        HueAndSaturationAdjustment effect = new HueAndSaturationAdjustment();
                        PropertyCollection pc = effect.CreatePropertyCollection();
                        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(pc);
                        // Hue shift is twice the amount, so amount 45 rotates by 90.
                        token.SetPropertyValue(HueAndSaturationAdjustment.PropertyNames.Hue, intense * 2);
                        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
                        effect.Render(new Rectangle[] { new Rectangle(0, 0, bitmap.Width, bitmap.Height) }, 0, 1);
                        map = new RenderArgs(dst).Bitmap;
                        effect.Dispose();
                        src.Dispose();
                        break;
                    }
                case 128:
                    {
                        float intense = amount.Value;
                        dst = Surface.CopyFromBitmap(map);
                        Surface src = Surface.CopyFromBitmap(bitmap);
                        BrightnessAndContrastAdjustment effect = new BrightnessAndContrastAdjustment();
                        PropertyCollection pc = effect.CreatePropertyCollection();
                        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(pc);
                        token.SetPropertyValue(BrightnessAndContrastAdjustment.PropertyNames.Brightness, 0);
                        // Contrast is amount*2-100: amount 1 gives -98, 50 gives 0 and 100 gives
                        // 100. Brightness stays 0.
                        token.SetPropertyValue(BrightnessAndContrastAdjustment.PropertyNames.Contrast, intense * 2 - 100);
                        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
                        effect.Render(new Rectangle[] { new Rectangle(0, 0, bitmap.Width, bitmap.Height) }, 0, 1);
                        map = new RenderArgs(dst).Bitmap;
                        effect.Dispose();
                        src.Dispose();
                        break;
                    }
                case 256:
                case 512:
                    {
                        // ColorBlend and Luminosity start by copying `bitmap` into `map`, then
                        // rewrite each pixel of `map` in place.
                        HsvColor blend = HsvColor.FromColor(ColorPanel.BackColor);
                        Color colBlend = ColorPanel.BackColor;

                        using (Graphics g = Graphics.FromImage(map))
                        {
                            g.DrawImage(bitmap, 0, 0);
                        }
                        BitmapData mapData = map.LockBits(new Rectangle(0, 0,
                            map.Width, map.Height),
                            ImageLockMode.ReadOnly, map.PixelFormat);
                        unsafe
                        {
                            byte* scan0 = (byte*)mapData.Scan0.ToPointer();
                            for (int hi = 0; hi < map.Height; hi++)
                            {
                                for (int wi = 0; wi < map.Width; wi++)
                                {
                                    // Each pixel takes four bytes in B, G, R, A order, so row 2,
                                    // column 3 with a stride of 2400 starts at byte 4812.
                                    int pos = hi * mapData.Stride + (wi * 4);
                                    Color bm = Color.FromArgb(scan0[pos + 3], scan0[pos + 2], scan0[pos + 1], scan0[pos]);
                                    HsvColor hsv = HsvColor.FromColor(bm);
                                    if (usage == 256)
                                    {
                                        // ColorBlend keeps each pixel's value (brightness) but
                                        // takes the hue and saturation of the chosen colour.
                                        hsv.Hue = blend.Hue;
                                        hsv.Saturation = blend.Saturation;                                        
                                        bm = hsv.ToColor();
                                    }
                                    else
                                    {
                                        // Luminosity hands the chosen colour and the pixel to
                                        // MyUtils.blendLuminosity and writes back its result.
                                        bm = MyUtils.blendLuminosity(colBlend, bm);
                                        bm = Color.FromArgb(bm.A, bm.R, bm.G, bm.B);
                                    }
                                    scan0[pos + 3] = bm.A;
                                    scan0[pos + 2] = (byte)(bm.R < 0 ? 0 : bm.R > 255 ? 255 : bm.R);
                                    scan0[pos + 1] = (byte)(bm.G < 0 ? 0 : bm.G > 255 ? 255 : bm.G);
                                    scan0[pos] = (byte)(bm.B < 0 ? 0 : bm.B > 255 ? 255 : bm.B);
                                }
                            }
                        }
                        map.UnlockBits(mapData);
                        break;
                    }
                default:
                    break;
            }
            // The preview now shows the target that strokes will blend toward.
            prev.Image = (Image)map;
        }

        /// <summary>
        /// The right button starts panning; the left button snapshots the image, prepares `map`,
        /// and paints once at the press point.
        /// </summary>
        private void pb_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                MoveInProg = true;
                mLoc = e.Location;
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                ModInProg = true;
                mLoc = e.Location;
                // The timer lets the image auto-scroll while a stroke drags past the viewport
                // edge.
                timer1.Enabled = true;
                //add last bitmap to stack
                string rootPath = Path.GetTempPath();
                
                // Both lines read stack.Count before the Push, so they produce the same path,
                // numbered 0, 1, 2 and so on. After an Undo pops an entry, the next press reuses
                // that number and overwrites its file.
                bitmap.Save(rootPath + "NorraVel" + stack.Count.ToString() + ".bmp");
                stack.Push(rootPath + "NorraVel" + stack.Count.ToString() + ".bmp");

                // Modes other than ColorBlend and Luminosity rebuild the target from the image as
                // it is now, so repeated strokes build on each other. A control change that
                // already rebuilt `map` makes this press skip the rebuild.
                if (!(radioButton10.Checked || radioButton9.Checked) && mapped==false)
                    resetmap();
                // Cleared so that only the first press after a control change skips the rebuild.
                mapped = false;
                // Paints at the press point at once, so a click without any drag still applies the
                // brush.
                pb_MouseMove(sender, e);
            }
        }

        /// <summary>
        /// Ends both panning and painting and stops auto-scroll.
        /// </summary>
        private void pb_MouseUp(object sender, MouseEventArgs e)
        {
            MoveInProg = false;
            ModInProg = false;
            timer1.Enabled = false;
        }

        /// <summary>
        /// Dispatches each move to panning, painting or a simple repaint, always updating the
        /// outline position first.
        /// </summary>
        private void pb_MouseMove(object sender, MouseEventArgs e)
        {
            cLoc = e.Location;
            // Outside the image the view is only repainted, which redraws the outline at the new
            // position.
            if (!pb.ClientRectangle.Contains(e.Location))
            {
                pb.Refresh();
                return;
            }
            // Panning applies only when the image does not fit inside the panel. Both rectangles
            // start at 0,0, so Contains compares their sizes alone.
            if (MoveInProg && !ZoomPanel.ClientRectangle.Contains(pb.ClientRectangle))
            {
                // The new position is clamped to getRange, so the image edges never move inside
                // the viewport.
                Rectangle range = getRange();
                int left = (pb.Left + (e.X - mLoc.X));
                int top = (pb.Top + (e.Y - mLoc.Y));
                left = left > range.Left ? left : range.Left;
                left = left < range.Right ? left : range.Right;
                top = top > range.Top ? top : range.Top;
                top = top < range.Bottom ? top : range.Bottom;
                Point newPoint = new Point(left, top);
                pb.Location = newPoint;
                pb.Refresh();
                return;
            }
            if (ModInProg)
            {
                float amount = zoomamnt;
                // Display coordinates are divided by the zoom to get image pixels; for example, at
                // 200%, x=300 becomes 150.
                Point xy = new Point((int)(e.X / amount), (int)(e.Y / amount));

                bool[] colorUsage = { cbB.Checked, cbG.Checked, cbR.Checked };

                // Rotate Hue, ColorBlend and Luminosity blend only partway, by exposure/100
                // (exposure 25 gives 0.25); every other mode blends toward the full target.
                if (radioButton7.Checked || radioButton9.Checked || radioButton10.Checked)
                {
                    // The brush radius is in image pixels, so its footprint on the image does not
                    // change with zoom.
                    DodgeBurn(xy, radius.Value, xposure.Value / 100d, colorUsage);
                }
                else
                {
                    DodgeBurn(xy, radius.Value, 1, colorUsage);
                }
                
                // Stores the latest position as the anchor.
                mLoc = e.Location;
                pb.Refresh();
            }
            else
            {
                pb.Refresh();
            }
        }

        /// <summary>
        /// Draws the optional clipboard background, then the working image stretched to the current
        /// zoomed size of `pb`, then the brush outline unless a stroke is in progress.
        /// </summary>
        private void pb_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.None;
            if (cboardFlag && UseClip.Checked)
                e.Graphics.DrawImage(cboard, 0, 0, pb.ClientRectangle.Width, pb.ClientRectangle.Height);
            e.Graphics.DrawImage(bitmap, 0, 0, pb.ClientRectangle.Width, pb.ClientRectangle.Height);
            if (!ModInProg)
            {
                // The outline scales with zoom, so size 10 at 150% draws a 15-pixel radius. A
                // black ring offset by one pixel keeps it visible on both light and dark areas.
                int size = (int)(radius.Value * zoomamnt);
                e.Graphics.DrawEllipse(Pens.White, cLoc.X - size, cLoc.Y - size, size * 2, size * 2);
                e.Graphics.DrawEllipse(Pens.Black, cLoc.X - size - 1, cLoc.Y - size - 1, size * 2, size * 2);
            }
        }

        /// <summary>
        /// Fills only the four bands around ZoomPanel, leaving the area behind the viewport
        /// unpainted.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(BackColor), new Rectangle(0, 0, ClientRectangle.Width, ZoomPanel.Top));
            e.Graphics.FillRectangle(new SolidBrush(BackColor), new Rectangle(0, ZoomPanel.Bottom, ClientRectangle.Width, ClientRectangle.Bottom));
            e.Graphics.FillRectangle(new SolidBrush(BackColor), new Rectangle(0, 0, ZoomPanel.Left, ClientRectangle.Height));
            e.Graphics.FillRectangle(new SolidBrush(BackColor), new Rectangle(ZoomPanel.Right, 0, ClientRectangle.Width - ZoomPanel.Right, ClientRectangle.Height));
        }

        /// <summary>
        /// Turns the brush image into weights by averaging R, G and B over 765; for example,
        /// (255,128,0) gives 383/765, about 0.5. `xbrush` must be at least 256x256, or GetPixel
        /// throws.
        /// </summary>
        public void makeBrush()
        {
            for (int hi = 0; hi < 256; hi++)
            {
                for (int wi = 0; wi < 256; wi++)
                {
                    Color col = xbrush.GetPixel(wi, hi);
                    brushmap[wi,hi] = ((col.R + col.G + col.B)) / (255f * 3f);
                }
            }
        }

        /// <summary>
        /// Samples `brushmap` at fractional coordinates by bilinear interpolation of the four
        /// surrounding cells, after clamping both coordinates to 0..255. At (10.25, 20.5) the top
        /// pair is mixed 75/25 horizontally, then the top and bottom results 50/50. At whole
        /// numbers floor and ceiling coincide and the cell value itself is returned.
        /// </summary>
        private double bilinearInt(double wide, double hi)
        {
            wide = MyUtils.clampD(wide, 0.0, 255.0);
            hi = MyUtils.clampD(hi, 0.0, 255.0);
            double tl = brushmap[(int)Math.Floor(wide), (int)Math.Floor(hi)];
            double a2 = brushmap[(int)Math.Ceiling(wide), (int)Math.Floor(hi)];
            double a3 = brushmap[(int)Math.Floor(wide), (int)Math.Ceiling(hi)];
            double br = brushmap[(int)Math.Ceiling(wide), (int)Math.Ceiling(hi)];
            double wHelper = wide - Math.Floor(wide);
            double hHelper = hi - Math.Floor(hi);
            double topHelper = a2 * wHelper + tl - tl * wHelper;
            double botHelper = br * wHelper + a3 - a3 * wHelper;
            return botHelper * hHelper + topHelper - topHelper * hHelper;
        }

        /// <summary>
        /// Edits `bitmap` in place over the square of side 2*radius centred on `pt`. For each B, G
        /// and R byte, the target is first pulled toward the original by `amt`: b = a+amt*(map-a).
        /// The brush weight then mixes them: result = bright*a+(1-bright)*b. With a=100, map=200,
        /// amt=1 and bright 0.25, the result is 25+150=175. The alpha byte is never written.
        /// </summary>
        public unsafe void DodgeBurn(Point pt, int radius, double amt, bool[] usage)
        {
            BitmapData bmData = bitmap.LockBits(new Rectangle(0, 0,
                bitmap.Width, bitmap.Height),
                ImageLockMode.ReadWrite, bitmap.PixelFormat);
            BitmapData mapData = map.LockBits(new Rectangle(0, 0,
                map.Width, map.Height),
                ImageLockMode.ReadOnly, map.PixelFormat);
            int spread = radius;

            byte* scan0 = (byte*)bmData.Scan0.ToPointer();
            byte* mapscan0 = (byte*)mapData.Scan0.ToPointer();
            int topY = pt.Y - spread;
            int topX = pt.X - spread;
            int botY = pt.Y + spread;
            int botX = pt.X + spread;
            // The square's side maps onto the brush's 256 samples; with radius 10, a row offset of
            // 10 samples the brush at 128.
            double range = spread * 2;

            for (int hi = topY; hi < botY; hi++)
            {
                double brushH = ((hi - topY) * 256.0 / range);
                for (int wi = topX; wi < botX; wi++)
                {
                    // Pixels of the square that fall outside the image are skipped, so strokes
                    // near an edge are clipped.
                    if (hi < 0 || hi >= bitmap.Height || wi < 0 || wi >= bitmap.Width)
                        continue;

                    double bright = bilinearInt((wi - topX) * 256f / range, brushH);
                    for (int color = 0; color < 3; color++)
                    {
                        double a = scan0[hi * bmData.Stride + wi * 4 + color];
                        double b = mapscan0[hi * mapData.Stride + wi * 4 + color];

                        b = amt * b + a - a * amt;

                        int cal = (int)(bright * a + b - b * bright);

                        cal = cal < 0 ? 0 : cal > 255 ? 255 : cal;
                        // The byte index follows B, G, R order, which matches the {Blue, Green,
                        // Red} order of `colorUsage`; unchecked channels keep their original byte.
                        if (usage[color])
                            scan0[hi * bmData.Stride + wi * 4 + color] = (byte)cal;
                        else
                            scan0[hi * bmData.Stride + wi * 4 + color] = (byte)a;
                    }
                }
            }
            bitmap.UnlockBits(bmData);
            map.UnlockBits(mapData);
        }
        
        /// <summary>
        /// Refreshes the label and repaints so the outline shows the new size.
        /// </summary>
        private void radius_ValueChanged(Object sender, EventArgs e)
        {
            radiusTx.Text = string.Format("Size {0}", radius.Value);
            pb.Refresh();
        }

        private void xposure_ValueChanged(Object sender, EventArgs e)
        {
            // Only the label changes here; the target is rebuilt by xposure_Scroll.
            xposureTx.Text = string.Format("Exposure {0}", xposure.Value);
        }

        private void amount_ValueChanged(object sender, EventArgs e)
        {
            amountTxt.UseMnemonic = false;
            amountTxt.Text = string.Format("Intensity {0}", amount.Value);
        }

        /// <summary>
        /// Undo restores the newest snapshot into `bitmap`, or the original source when the stack
        /// is empty, and resets `map` to match. It then unlocks the shade so resetmap actually
        /// runs.
        /// </summary>
        private void ResetImage_Click(Object sender, EventArgs e)
        {        
            if (stack.Count != 0)
            {
                string path = stack.Pop();                
                // Disposed right after drawing, so the snapshot file is released; OK or Cancel
                // deletes it later.
                Bitmap xBimp = new Bitmap(path);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.DrawImage(xBimp, 0, 0);
                }
                xBimp.Dispose();                
                using (Graphics g = Graphics.FromImage(map))
                {
                    g.DrawImage(bitmap, 0, 0);
                }                
            }
            else
            {                
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.DrawImage(new RenderArgs(EffectSourceSurface).Bitmap, 0, 0);
                }                
                using (Graphics g = Graphics.FromImage(map))
                {
                    g.DrawImage(bitmap, 0, 0);
                }
            }
            ShadeLock.Checked = false;
            resetmap();
            // Marks `map` as fresh so the next press does not rebuild it again.
            mapped = true;
            pb.Refresh();
        }

        /// <summary>
        /// Returns the allowed range for `pb.Location` on each axis. An image wider than the panel
        /// gets X from (panel-image) up to 0; for example, panel 646 and image 1000 give -354..0. A
        /// smaller image gets a zero-width range at the centred offset, which pins it in place.
        /// </summary>
        private Rectangle getRange()
        {
            Rectangle r = pb.ClientRectangle;
            if (pb.ClientRectangle.Width >= ZoomPanel.ClientRectangle.Width)
            {
                r.X = ZoomPanel.ClientRectangle.Width - pb.ClientRectangle.Width;
                r.Width = pb.ClientRectangle.Width - ZoomPanel.ClientRectangle.Width;
            }
            else
            {
                r.X = (ZoomPanel.ClientRectangle.Width - pb.ClientRectangle.Width) / 2;
                r.Width = 0;
            }

            if (pb.ClientRectangle.Height >= ZoomPanel.ClientRectangle.Height)
            {
                r.Y = ZoomPanel.ClientRectangle.Height - pb.ClientRectangle.Height;
                r.Height = pb.ClientRectangle.Height - ZoomPanel.ClientRectangle.Height;
            }
            else
            {
                r.Y = (ZoomPanel.ClientRectangle.Height - pb.ClientRectangle.Height) / 2;
                r.Height = 0;
            }

            return r;
        }

        /// <summary>
        /// While painting, and only when the cursor has left the viewport and the image is larger
        /// than it, the view moves 10 pixels per whole zoom step toward the cursor on each tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Point p = ZoomPanel.PointToClient(Cursor.Position);

            if (!(ModInProg && !ZoomPanel.ClientRectangle.Contains(p) && !ZoomPanel.ClientRectangle.Contains(pb.ClientRectangle)))
                return;
            
            Rectangle range = getRange();
            // The cast comes before the multiply, so zoom 1.5 gives 10, 2.5 gives 20, and any zoom
            // below 1 gives 0.
            int amount = (int)zoomamnt * 10;
            // A cursor to the right of the panel shifts the image left to reveal more; a cursor to
            // the left shifts it right. On an axis with a zero-width range the base stays 0 and
            // the clamp below sets it to the centred offset.
            int x = pb.ClientRectangle.Width >= ZoomPanel.ClientRectangle.Width ? p.X > ZoomPanel.ClientRectangle.Width ? -amount : p.X < 0 ? amount : 0 : 0;
            x += range.Width != 0 ? pb.Left : 0;
            int y = pb.ClientRectangle.Height >= ZoomPanel.ClientRectangle.Height ? p.Y > ZoomPanel.ClientRectangle.Height ? -amount : p.Y < 0 ? amount : 0 : 0;
            y += range.Height != 0 ? pb.Top : 0;
            // Keeps the auto-scrolled position inside the limits from getRange.
            x = x > range.Left ? x : range.Left;
            x = x < range.Right ? x : range.Right;
            y = y > range.Top ? y : range.Top;
            y = y < range.Bottom ? y : range.Bottom;
            Point newPoint = new Point(x, y);
            pb.Location = newPoint;
            pb.Refresh();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Draws the brush thumbnail in a square the height of the item at x=2, with the item text
        /// to its right. An index of -1 matches no case, so nothing is drawn.
        /// </summary>
        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Rectangle r = new Rectangle(2, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
            bool Cool = false;
            switch (e.Index)
            {
    
                case 0:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.SoftBrush, r);
                    Cool = true;
                    break;
                case 1:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.HardBrush, r);
                    Cool = true;
                    break;
                case 2:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.MushBrush, r);
                    Cool = true;
                    break;
                case 3:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.StarBrush, r);
                    Cool = true;
                    break;
                case 4:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.ChalkBrush, r);
                    Cool = true;
                    break;
                case 5:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.DotBrush, r);
                    Cool = true;
                    break;
                case 6:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.Smoke_Brush, r);
                    Cool = true;
                    break;
                case 7:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.Rain_Brush, r);
                    Cool = true;
                    break;
                case 8:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.Grass_Brush, r);
                    Cool = true;
                    break;
                case 9:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.Dirty_Snowball, r);
                    Cool = true;
                    break;
                case 10:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.HalfToneI, r);
                    Cool = true;
                    break;
                case 11:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.HalfToneII, r);
                    Cool = true;
                    break;
                case 12:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.Nested, r);
                    Cool = true;
                    break;
                case 13:
                    e.Graphics.DrawImage(QualeRex.Properties.Resources.CustomBrush, r);
                    Cool = true;
                    break;
            }

            if (Cool)
                e.Graphics.DrawString(comboBox2.GetItemText(comboBox2.Items[e.Index]), comboBox2.Font, Brushes.Black, new Point(e.Bounds.X + r.Width, e.Bounds.Y + 1));
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Loads the chosen built-in brush into `xbrush` and recomputes `brushmap`. For "Load
        /// Custom", a picked PNG is drawn scaled to 256x256 over the current brush image. A load
        /// failure shows a message and sets index 0, which runs this handler again and loads the
        /// soft brush. Cancelling the picker leaves the previous brush active.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (comboBox2.SelectedIndex)
            {
                case 0:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.SoftBrush);
                    makeBrush();
                    break;
                case 1:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.HardBrush);
                    makeBrush();
                    break;
                case 2:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.MushBrush);
                    makeBrush();
                    break;
                case 3:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.StarBrush);
                    makeBrush();
                    break;
                case 4:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.ChalkBrush);
                    makeBrush();
                    break;
                case 5:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.DotBrush);
                    makeBrush();
                    break;
                case 6:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.Smoke_Brush);
                    makeBrush();
                    break;
                case 7:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.Rain_Brush);
                    makeBrush();
                    break;
                case 8:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.Grass_Brush);
                    makeBrush();
                    break;
                case 9:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.Dirty_Snowball);
                    makeBrush();
                    break;
                case 10:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.HalfToneI);
                    makeBrush();
                    break;
                case 11:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.HalfToneII);
                    makeBrush();
                    break;
                case 12:
                    xbrush = new Bitmap(QualeRex.Properties.Resources.Nested);
                    makeBrush();
                    break;
                case 13:
                    bool getImg = false;
                    string path = GetImageFromFile(ref getImg);
                    if (getImg)
                    {
                        try
                        {
                            using (var img = (Bitmap)Image.FromFile(path))
                            {
                                using (Graphics g = Graphics.FromImage(xbrush))
                                {
                                    g.DrawImage(img, 0, 0, 256, 256);                                    
                                    makeBrush();
                                }
                            }
                        }

                        catch { MessageBox.Show("Not a Valid File"); comboBox2.SelectedIndex = 0; }
                    }
                    break;
            }

        }

        /// <summary>
        /// Shows a PNG-only open dialog starting in the user's Personal folder. It returns the
        /// chosen path with the flag set true, or an empty string with the flag false.
        /// </summary>
        public string GetImageFromFile(ref bool GetImage)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            string ProgramFilesx86 = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            ofd.InitialDirectory = ProgramFilesx86;
            ofd.Filter =
                "PNG file (*.png)|*.png";
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = false;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                GetImage = true;
                return ofd.FileName;
            }
            GetImage = false;
            return string.Empty;
        }

        /// <summary>
        /// Values from 100 up map linearly: 100 gives 1.0 and 500 gives 5.0. Lower values use
        /// 100/(200-v): 50 gives 0.667, 0 gives 0.5 and -100 gives 0.333. The two curves meet at
        /// 1.0. `pb` is then resized to the scaled image and centred.
        /// </summary>
        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            float temp;
            if (e.NewValue < 100)
            {
                temp = (e.NewValue - 200) / -100f;
                temp = 1f / temp;
            }
            else
            {
                temp = e.NewValue / 100f;
            }
            zoomamnt = temp;
            zoomtxt.Text = string.Format("Zoom {0:p0}", temp);
            int width = (int)(bitmap.Width * temp);
            int height = (int)(bitmap.Height * temp);
            pb.Bounds = new Rectangle((ZoomPanel.Width - width) / 2, (ZoomPanel.Height - height) / 2, width, height);
            pb.Refresh();
        }

        /// <summary>
        /// Enables the controls the sender's mode reads: amount for Blur, Sharpen, Rotate Hue and
        /// Contrast; exposure for Dodge, Burn, Desaturate, Saturate, Rotate Hue, ColorBlend and
        /// Luminosity; the tone list for Dodge and Burn; the colour button for ColorBlend and
        /// Luminosity. It then rebuilds the target.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            amount.Enabled = ((RadioButton)sender).Name == radioButton3.Name
                            || ((RadioButton)sender).Name == radioButton4.Name
                            || ((RadioButton)sender).Name == radioButton7.Name
                            || ((RadioButton)sender).Name == radioButton8.Name;
            amountTxt.Enabled = amount.Enabled;
            xposure.Enabled = ((RadioButton)sender).Name == radioButton1.Name
                            || ((RadioButton)sender).Name == radioButton2.Name
                            || ((RadioButton)sender).Name == radioButton5.Name
                            || ((RadioButton)sender).Name == radioButton6.Name
                            || ((RadioButton)sender).Name == radioButton7.Name
                            || ((RadioButton)sender).Name == radioButton9.Name
                            || ((RadioButton)sender).Name == radioButton10.Name;
            xposureTx.Enabled = xposure.Enabled;
            comboBox1.Enabled = ((RadioButton)sender).Name == radioButton1.Name || ((RadioButton)sender).Name == radioButton2.Name;
            ColorPanel.Enabled = ((RadioButton)sender).Name == radioButton9.Name || ((RadioButton)sender).Name == radioButton10.Name;
            resetmap();
            mapped = true;
        }

        /// <summary>
        /// Sets a fixed minimum size and caps the maximum at the size the form has when first
        /// shown.
        /// </summary>
        private void EffectPluginConfigDialog_Shown(object sender, EventArgs e)
        {

            MinimumSize = new Size(835, 526);
            MaximumSize = Size;        
        }

        /// <summary>
        /// Re-centres the image after the viewport is resized.
        /// </summary>
        private void EffectPluginConfigDialog_Resize(object sender, EventArgs e)
        {
            pb.Left = (ZoomPanel.Width - pb.Width) / 2;
            pb.Top = (ZoomPanel.Height - pb.Height) / 2;
        }

        /// <summary>
        /// Repaints so the clipboard background appears or disappears at once.
        /// </summary>
        private void UseClip_CheckedChanged(object sender, EventArgs e)
        {
            pb.Refresh();
        }

        /// <summary>
        /// Shared by the exposure and amount bars. The target is rebuilt when a drag ends, and on
        /// every intermediate step only for Rotate Hue and Contrast.
        /// </summary>
        private void xposure_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.Type == ScrollEventType.EndScroll)
            {
                resetmap();
                mapped = true;
            }
            else
            {
                if (radioButton7.Checked || radioButton8.Checked)
                {
                    resetmap();
                    mapped = true;

                }
            }
        }

        /// <summary>
        /// A new tone range changes the Dodge or Burn gain, so the target is rebuilt at once.
        /// </summary>
        private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            resetmap();
            mapped = true;
        }

        /// <summary>
        /// Opens the full colour picker seeded with the current colour; only an OK result changes
        /// the colour and rebuilds the target.
        /// </summary>
        private void ColorPanel_Click(object sender, EventArgs e)
        {
            CD1.FullOpen = true;
            CD1.Color = ColorPanel.BackColor;
            if (CD1.ShowDialog() == DialogResult.OK)
            {
                ColorPanel.BackColor = CD1.Color;
                resetmap();
                mapped = true;
            }
        }
    }
}
