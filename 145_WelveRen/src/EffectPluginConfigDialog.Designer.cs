#region Using directives

using System;
using PaintDotNet.Effects;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

#endregion

namespace WelveRen
{
    public class EffectPluginConfigDialog
        : PaintDotNet.Effects.EffectConfigDialog
    {
        private TrackBar[] TBArray = new TrackBar[9];
        private int[] AlgoButtons = new int[] { 4,4,4,2,6,9,6};
        private Label[] TBArrayTx = new Label[9];
        private RadioButton[] RBArray = new RadioButton[3];
        
        private Button buttonOK;
        private TrackBar DenseBar;
        private TrackBar ScaleBar;
        private TrackBar trackBarC;
        private TrackBar trackBarB;
        private TrackBar trackBarA;
        private Label ScaleBarTx;
        private Label DenseBarTx;
        private Label trackBarATx;
        private TrackBar trackBarD;
        private Label trackBarBTx;
        private Label trackBarCTx;
        private Label trackBarDTx;
        private ComboBox SchemeBox;
        private ProgressBar progressBar1;
        private Timer timer1;
        private IContainer components;
        private Button buttonCancel;
        private Controlz.ColorWheelTR CustomLo;
        private Controlz.ColorWheelTR CustomHi;
        private Label label1;
        private Label label2;
        private int hival;
        private Label label3;
        private ComboBox AlgoBox;
        private Label label4;
        private Button Randomizer;
        private CheckBox TransBack;
        private CheckBox AutoBox;
        private TrackBar trackBarH;
        private TrackBar trackBarF;
        private TrackBar trackBarG;
        private TrackBar trackBarE;
        private Label trackBarETx;
        private Label trackBarFTx;
        private Label trackBarGTx;
        private Label trackBarHTx;
        private TrackBar trackBarI;
        private Label trackBarITx;
        private bool doProcess = false;
        private Panel panel1;
        private RadioButton rbSqrt;
        private RadioButton rbSqr;
        private RadioButton rbLin;
        private Label label5;
        private int ColorCurve = 0;

        public EffectPluginConfigDialog()
        {
            InitializeComponent();
        }
        
        protected override void InitialInitToken()
        {
            double[] theta = new double[] { 0.15, 0.75, 0.5, 1, 0, 0, 0, 0, 0 };
            theEffectToken = new EffectPluginConfigToken(0.5, theta, 0, 20, Color.DarkBlue, Color.Crimson,true,0,false,false,0);
        }

        protected override void InitTokenFromDialog()
        {
            ((EffectPluginConfigToken)EffectToken).Scale = ScaleBar.Value / 1000.0;
            double[] theta = new double[TBArray.Length];
            for (int i = 0; i < TBArray.Length; i++)
            {
                theta[i] = TBArray[i].Value / 1000.0;
            }
            ((EffectPluginConfigToken)EffectToken).Amount = theta;
            ((EffectPluginConfigToken)EffectToken).Density = DenseBar.Value;
            ((EffectPluginConfigToken)EffectToken).Scheme = (byte)SchemeBox.SelectedIndex;
            ((EffectPluginConfigToken)EffectToken).CustomHigh = CustomHi.colorval;
            ((EffectPluginConfigToken)EffectToken).CustomLow = CustomLo.colorval;
            ((EffectPluginConfigToken)EffectToken).Process = doProcess;
            ((EffectPluginConfigToken)EffectToken).Algorithm = (byte)AlgoBox.SelectedIndex;
            ((EffectPluginConfigToken)EffectToken).TransBack = TransBack.Checked;
            ((EffectPluginConfigToken)EffectToken).AutoRedo = AutoBox.Checked;
            ((EffectPluginConfigToken)EffectToken).Curve = ColorCurve;
        }


        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            slidergroup();
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
           ScaleBar.Value = (int)(token.Scale * 1000.0f);
            double[] theta = token.Amount;
           for (int i = 0; i < TBArray.Length; i++)
            {
                TBArray[i].Value = (int)(token.Amount[i] * 1000.0f);
            }
            DenseBar.Value = token.Density;
            SchemeBox.SelectedIndex = token.Scheme;
            AlgoBox.SelectedIndex = token.Algorithm;
            CustomHi.colorval = token.CustomHigh;
            CustomLo.colorval = token.CustomLow;
            TransBack.Checked = token.TransBack;
            RBArray[token.Curve].Checked = true;
            UpdateLabels();
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.DenseBar = new System.Windows.Forms.TrackBar();
            this.ScaleBar = new System.Windows.Forms.TrackBar();
            this.trackBarC = new System.Windows.Forms.TrackBar();
            this.trackBarB = new System.Windows.Forms.TrackBar();
            this.trackBarA = new System.Windows.Forms.TrackBar();
            this.ScaleBarTx = new System.Windows.Forms.Label();
            this.DenseBarTx = new System.Windows.Forms.Label();
            this.trackBarATx = new System.Windows.Forms.Label();
            this.trackBarD = new System.Windows.Forms.TrackBar();
            this.trackBarBTx = new System.Windows.Forms.Label();
            this.trackBarCTx = new System.Windows.Forms.Label();
            this.trackBarDTx = new System.Windows.Forms.Label();
            this.SchemeBox = new System.Windows.Forms.ComboBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.AlgoBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.Randomizer = new System.Windows.Forms.Button();
            this.TransBack = new System.Windows.Forms.CheckBox();
            this.AutoBox = new System.Windows.Forms.CheckBox();
            this.trackBarH = new System.Windows.Forms.TrackBar();
            this.trackBarF = new System.Windows.Forms.TrackBar();
            this.trackBarG = new System.Windows.Forms.TrackBar();
            this.trackBarE = new System.Windows.Forms.TrackBar();
            this.trackBarETx = new System.Windows.Forms.Label();
            this.trackBarFTx = new System.Windows.Forms.Label();
            this.trackBarGTx = new System.Windows.Forms.Label();
            this.trackBarHTx = new System.Windows.Forms.Label();
            this.trackBarI = new System.Windows.Forms.TrackBar();
            this.trackBarITx = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbSqrt = new System.Windows.Forms.RadioButton();
            this.rbSqr = new System.Windows.Forms.RadioButton();
            this.rbLin = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.CustomHi = new Controlz.ColorWheelTR();
            this.CustomLo = new Controlz.ColorWheelTR();
            ((System.ComponentModel.ISupportInitialize)(this.DenseBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ScaleBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarE)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarI)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(396, 483);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(307, 483);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // DenseBar
            // 
            this.DenseBar.Location = new System.Drawing.Point(170, 77);
            this.DenseBar.Maximum = 100;
            this.DenseBar.Minimum = 2;
            this.DenseBar.Name = "DenseBar";
            this.DenseBar.Size = new System.Drawing.Size(155, 45);
            this.DenseBar.TabIndex = 2;
            this.DenseBar.TickFrequency = 10;
            this.DenseBar.Value = 20;
            this.DenseBar.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.DenseBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.DenseBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // ScaleBar
            // 
            this.ScaleBar.Location = new System.Drawing.Point(170, 29);
            this.ScaleBar.Maximum = 1000;
            this.ScaleBar.Name = "ScaleBar";
            this.ScaleBar.Size = new System.Drawing.Size(155, 45);
            this.ScaleBar.TabIndex = 1;
            this.ScaleBar.TickFrequency = 100;
            this.ScaleBar.Value = 500;
            this.ScaleBar.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.ScaleBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.ScaleBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarC
            // 
            this.trackBarC.Location = new System.Drawing.Point(12, 125);
            this.trackBarC.Maximum = 1000;
            this.trackBarC.Name = "trackBarC";
            this.trackBarC.Size = new System.Drawing.Size(155, 45);
            this.trackBarC.TabIndex = 5;
            this.trackBarC.TickFrequency = 100;
            this.trackBarC.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarC.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarC.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarB
            // 
            this.trackBarB.Location = new System.Drawing.Point(12, 74);
            this.trackBarB.Maximum = 1000;
            this.trackBarB.Name = "trackBarB";
            this.trackBarB.Size = new System.Drawing.Size(155, 45);
            this.trackBarB.TabIndex = 4;
            this.trackBarB.TickFrequency = 150;
            this.trackBarB.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarB.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarB.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarA
            // 
            this.trackBarA.Location = new System.Drawing.Point(12, 23);
            this.trackBarA.Maximum = 1000;
            this.trackBarA.Name = "trackBarA";
            this.trackBarA.Size = new System.Drawing.Size(155, 45);
            this.trackBarA.TabIndex = 3;
            this.trackBarA.TickFrequency = 100;
            this.trackBarA.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarA.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarA.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // ScaleBarTx
            // 
            this.ScaleBarTx.AutoSize = true;
            this.ScaleBarTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ScaleBarTx.Location = new System.Drawing.Point(223, 5);
            this.ScaleBarTx.Name = "ScaleBarTx";
            this.ScaleBarTx.Size = new System.Drawing.Size(37, 15);
            this.ScaleBarTx.TabIndex = 4;
            this.ScaleBarTx.Tag = "Scaling";
            this.ScaleBarTx.Text = "Scaling";
            this.ScaleBarTx.Click += new System.EventHandler(this.ScaleBarTx_Click);
            // 
            // DenseBarTx
            // 
            this.DenseBarTx.AutoSize = true;
            this.DenseBarTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DenseBarTx.Location = new System.Drawing.Point(223, 59);
            this.DenseBarTx.Name = "DenseBarTx";
            this.DenseBarTx.Size = new System.Drawing.Size(39, 15);
            this.DenseBarTx.TabIndex = 4;
            this.DenseBarTx.Tag = "Density";
            this.DenseBarTx.Text = "Density";
            // 
            // trackBarATx
            // 
            this.trackBarATx.AutoSize = true;
            this.trackBarATx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarATx.Location = new System.Drawing.Point(65, 5);
            this.trackBarATx.Name = "trackBarATx";
            this.trackBarATx.Size = new System.Drawing.Size(48, 15);
            this.trackBarATx.TabIndex = 4;
            this.trackBarATx.Tag = "Amount A";
            this.trackBarATx.Text = "Amount A";
            // 
            // trackBarD
            // 
            this.trackBarD.Location = new System.Drawing.Point(12, 176);
            this.trackBarD.Maximum = 1000;
            this.trackBarD.Name = "trackBarD";
            this.trackBarD.Size = new System.Drawing.Size(155, 45);
            this.trackBarD.TabIndex = 6;
            this.trackBarD.TickFrequency = 100;
            this.trackBarD.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarD.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarD.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarBTx
            // 
            this.trackBarBTx.AutoSize = true;
            this.trackBarBTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarBTx.Location = new System.Drawing.Point(65, 56);
            this.trackBarBTx.Name = "trackBarBTx";
            this.trackBarBTx.Size = new System.Drawing.Size(48, 15);
            this.trackBarBTx.TabIndex = 4;
            this.trackBarBTx.Tag = "Amount B";
            this.trackBarBTx.Text = "Amount B";
            // 
            // trackBarCTx
            // 
            this.trackBarCTx.AutoSize = true;
            this.trackBarCTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarCTx.Location = new System.Drawing.Point(64, 107);
            this.trackBarCTx.Name = "trackBarCTx";
            this.trackBarCTx.Size = new System.Drawing.Size(49, 15);
            this.trackBarCTx.TabIndex = 4;
            this.trackBarCTx.Tag = "Amount C";
            this.trackBarCTx.Text = "Amount C";
            // 
            // trackBarDTx
            // 
            this.trackBarDTx.AutoSize = true;
            this.trackBarDTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarDTx.Location = new System.Drawing.Point(65, 158);
            this.trackBarDTx.Name = "trackBarDTx";
            this.trackBarDTx.Size = new System.Drawing.Size(49, 15);
            this.trackBarDTx.TabIndex = 4;
            this.trackBarDTx.Tag = "Amount D";
            this.trackBarDTx.Text = "Amount D";
            // 
            // SchemeBox
            // 
            this.SchemeBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SchemeBox.AutoCompleteCustomSource.AddRange(new string[] {
            "Fire",
            "Ice",
            "Emerald",
            "Bloom",
            "Velvet",
            "Sangria",
            "Custom"});
            this.SchemeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SchemeBox.FormattingEnabled = true;
            this.SchemeBox.Items.AddRange(new object[] {
            "Fire",
            "Ice",
            "Emerald",
            "Bloom",
            "Velvet",
            "Sangria",
            "Black and White",
            "White and Black",
            "Custom"});
            this.SchemeBox.Location = new System.Drawing.Point(334, 80);
            this.SchemeBox.Name = "SchemeBox";
            this.SchemeBox.Size = new System.Drawing.Size(139, 21);
            this.SchemeBox.TabIndex = 7;
            this.SchemeBox.SelectedIndexChanged += new System.EventHandler(this.SchemeBox_SelectedIndexChanged);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(12, 512);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(456, 21);
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(178, 200);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Custom Low Value";
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(178, 353);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Custom High Value";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(331, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Color Scheme";
            // 
            // AlgoBox
            // 
            this.AlgoBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AlgoBox.AutoCompleteCustomSource.AddRange(new string[] {
            "Algorithm A (All Sliders)",
            "Algorithm B (All Sliders)",
            "Algorithm C (All Sliders)",
            "Algorithm D (A & B Sliders)",
            "Algorithm E (A & B Sliders)"});
            this.AlgoBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AlgoBox.FormattingEnabled = true;
            this.AlgoBox.Items.AddRange(new object[] {
            "Algorithm A (A,B,C,D)",
            "Algorithm B (A,B,C,D)",
            "Algorithm C (A,B,C,D)",
            "Algorithm D (A,B)",
            "Algorithm E (A thru F)",
            "Algorithm F (A thru I)",
            "Algorithm G (A thru F)"});
            this.AlgoBox.Location = new System.Drawing.Point(332, 26);
            this.AlgoBox.Name = "AlgoBox";
            this.AlgoBox.Size = new System.Drawing.Size(139, 21);
            this.AlgoBox.TabIndex = 8;
            this.AlgoBox.SelectedIndexChanged += new System.EventHandler(this.AlgoBox_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(332, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Algorithm";
            // 
            // Randomizer
            // 
            this.Randomizer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Randomizer.Location = new System.Drawing.Point(90, 483);
            this.Randomizer.Name = "Randomizer";
            this.Randomizer.Size = new System.Drawing.Size(77, 20);
            this.Randomizer.TabIndex = 9;
            this.Randomizer.Text = "Randomize";
            this.Randomizer.UseVisualStyleBackColor = true;
            this.Randomizer.Click += new System.EventHandler(this.Randomizer_Click);
            // 
            // TransBack
            // 
            this.TransBack.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.TransBack.AutoSize = true;
            this.TransBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TransBack.Location = new System.Drawing.Point(209, 487);
            this.TransBack.Name = "TransBack";
            this.TransBack.Size = new System.Drawing.Size(91, 17);
            this.TransBack.TabIndex = 12;
            this.TransBack.Text = "Transparency";
            this.TransBack.UseVisualStyleBackColor = true;
            this.TransBack.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TransBack_MouseUp);
            // 
            // AutoBox
            // 
            this.AutoBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AutoBox.AutoSize = true;
            this.AutoBox.Checked = true;
            this.AutoBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutoBox.Location = new System.Drawing.Point(12, 485);
            this.AutoBox.Name = "AutoBox";
            this.AutoBox.Size = new System.Drawing.Size(74, 17);
            this.AutoBox.TabIndex = 13;
            this.AutoBox.Text = "AutoRedo";
            this.AutoBox.UseVisualStyleBackColor = true;
            // 
            // trackBarH
            // 
            this.trackBarH.Location = new System.Drawing.Point(12, 384);
            this.trackBarH.Maximum = 1000;
            this.trackBarH.Name = "trackBarH";
            this.trackBarH.Size = new System.Drawing.Size(155, 45);
            this.trackBarH.TabIndex = 6;
            this.trackBarH.TickFrequency = 100;
            this.trackBarH.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarH.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarH.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarF
            // 
            this.trackBarF.Location = new System.Drawing.Point(12, 282);
            this.trackBarF.Maximum = 1000;
            this.trackBarF.Name = "trackBarF";
            this.trackBarF.Size = new System.Drawing.Size(155, 45);
            this.trackBarF.TabIndex = 4;
            this.trackBarF.TickFrequency = 150;
            this.trackBarF.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarF.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarF.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarG
            // 
            this.trackBarG.Location = new System.Drawing.Point(12, 333);
            this.trackBarG.Maximum = 1000;
            this.trackBarG.Name = "trackBarG";
            this.trackBarG.Size = new System.Drawing.Size(155, 45);
            this.trackBarG.TabIndex = 5;
            this.trackBarG.TickFrequency = 100;
            this.trackBarG.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarG.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarG.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarE
            // 
            this.trackBarE.Location = new System.Drawing.Point(12, 231);
            this.trackBarE.Maximum = 1000;
            this.trackBarE.Name = "trackBarE";
            this.trackBarE.Size = new System.Drawing.Size(155, 45);
            this.trackBarE.TabIndex = 3;
            this.trackBarE.TickFrequency = 100;
            this.trackBarE.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarE.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarE.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarETx
            // 
            this.trackBarETx.AutoSize = true;
            this.trackBarETx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarETx.Location = new System.Drawing.Point(65, 213);
            this.trackBarETx.Name = "trackBarETx";
            this.trackBarETx.Size = new System.Drawing.Size(48, 15);
            this.trackBarETx.TabIndex = 4;
            this.trackBarETx.Tag = "Amount E";
            this.trackBarETx.Text = "Amount E";
            // 
            // trackBarFTx
            // 
            this.trackBarFTx.AutoSize = true;
            this.trackBarFTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarFTx.Location = new System.Drawing.Point(65, 264);
            this.trackBarFTx.Name = "trackBarFTx";
            this.trackBarFTx.Size = new System.Drawing.Size(48, 15);
            this.trackBarFTx.TabIndex = 4;
            this.trackBarFTx.Tag = "Amount F";
            this.trackBarFTx.Text = "Amount F";
            // 
            // trackBarGTx
            // 
            this.trackBarGTx.AutoSize = true;
            this.trackBarGTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarGTx.Location = new System.Drawing.Point(64, 315);
            this.trackBarGTx.Name = "trackBarGTx";
            this.trackBarGTx.Size = new System.Drawing.Size(49, 15);
            this.trackBarGTx.TabIndex = 4;
            this.trackBarGTx.Tag = "Amount G";
            this.trackBarGTx.Text = "Amount G";
            // 
            // trackBarHTx
            // 
            this.trackBarHTx.AutoSize = true;
            this.trackBarHTx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarHTx.Location = new System.Drawing.Point(65, 366);
            this.trackBarHTx.Name = "trackBarHTx";
            this.trackBarHTx.Size = new System.Drawing.Size(49, 15);
            this.trackBarHTx.TabIndex = 4;
            this.trackBarHTx.Tag = "Amount H";
            this.trackBarHTx.Text = "Amount H";
            // 
            // trackBarI
            // 
            this.trackBarI.Location = new System.Drawing.Point(12, 435);
            this.trackBarI.Maximum = 1000;
            this.trackBarI.Name = "trackBarI";
            this.trackBarI.Size = new System.Drawing.Size(155, 45);
            this.trackBarI.TabIndex = 6;
            this.trackBarI.TickFrequency = 100;
            this.trackBarI.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            this.trackBarI.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TrackBar_KeyUp);
            this.trackBarI.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_MouseUp);
            // 
            // trackBarITx
            // 
            this.trackBarITx.AutoSize = true;
            this.trackBarITx.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBarITx.Location = new System.Drawing.Point(65, 417);
            this.trackBarITx.Name = "trackBarITx";
            this.trackBarITx.Size = new System.Drawing.Size(45, 15);
            this.trackBarITx.TabIndex = 4;
            this.trackBarITx.Tag = "Amount I";
            this.trackBarITx.Text = "Amount I";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.panel1.Controls.Add(this.rbSqrt);
            this.panel1.Controls.Add(this.rbSqr);
            this.panel1.Controls.Add(this.rbLin);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(187, 125);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(281, 64);
            this.panel1.TabIndex = 14;
            // 
            // rbSqrt
            // 
            this.rbSqrt.AutoSize = true;
            this.rbSqrt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbSqrt.Location = new System.Drawing.Point(181, 25);
            this.rbSqrt.Name = "rbSqrt";
            this.rbSqrt.Size = new System.Drawing.Size(94, 19);
            this.rbSqrt.TabIndex = 1;
            this.rbSqrt.Tag = "2";
            this.rbSqrt.Text = "Square Root";
            this.rbSqrt.UseVisualStyleBackColor = true;
            this.rbSqrt.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbSqr
            // 
            this.rbSqr.AutoSize = true;
            this.rbSqr.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbSqr.Location = new System.Drawing.Point(98, 25);
            this.rbSqr.Name = "rbSqr";
            this.rbSqr.Size = new System.Drawing.Size(65, 19);
            this.rbSqr.TabIndex = 1;
            this.rbSqr.Tag = "1";
            this.rbSqr.Text = "Square";
            this.rbSqr.UseVisualStyleBackColor = true;
            this.rbSqr.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbLin
            // 
            this.rbLin.AutoSize = true;
            this.rbLin.Checked = true;
            this.rbLin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbLin.Location = new System.Drawing.Point(21, 25);
            this.rbLin.Name = "rbLin";
            this.rbLin.Size = new System.Drawing.Size(60, 19);
            this.rbLin.TabIndex = 1;
            this.rbLin.TabStop = true;
            this.rbLin.Tag = "0";
            this.rbLin.Text = "Linear";
            this.rbLin.UseVisualStyleBackColor = true;
            this.rbLin.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(95, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(81, 15);
            this.label5.TabIndex = 0;
            this.label5.Text = "Color Curve";
            // 
            // CustomHi
            // 
            this.CustomHi.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.CustomHi.colorval = System.Drawing.Color.Crimson;
            this.CustomHi.Location = new System.Drawing.Point(175, 366);
            this.CustomHi.Margin = new System.Windows.Forms.Padding(0);
            this.CustomHi.MaximumSize = new System.Drawing.Size(298, 100);
            this.CustomHi.MinimumSize = new System.Drawing.Size(298, 100);
            this.CustomHi.Name = "CustomHi";
            this.CustomHi.Size = new System.Drawing.Size(298, 100);
            this.CustomHi.TabIndex = 7;
            this.CustomHi.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.Custom_ValueChanged);
            // 
            // CustomLo
            // 
            this.CustomLo.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.CustomLo.colorval = System.Drawing.Color.BlueViolet;
            this.CustomLo.Location = new System.Drawing.Point(173, 213);
            this.CustomLo.Margin = new System.Windows.Forms.Padding(0);
            this.CustomLo.MaximumSize = new System.Drawing.Size(298, 100);
            this.CustomLo.MinimumSize = new System.Drawing.Size(298, 100);
            this.CustomLo.Name = "CustomLo";
            this.CustomLo.Size = new System.Drawing.Size(298, 100);
            this.CustomLo.TabIndex = 7;
            this.CustomLo.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.Custom_ValueChanged);
            this.CustomLo.Load += new System.EventHandler(this.CustomLo_Load);
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.AutoBox);
            this.Controls.Add(this.TransBack);
            this.Controls.Add(this.Randomizer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CustomHi);
            this.Controls.Add(this.CustomLo);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.AlgoBox);
            this.Controls.Add(this.SchemeBox);
            this.Controls.Add(this.trackBarITx);
            this.Controls.Add(this.trackBarHTx);
            this.Controls.Add(this.trackBarDTx);
            this.Controls.Add(this.trackBarGTx);
            this.Controls.Add(this.trackBarCTx);
            this.Controls.Add(this.trackBarFTx);
            this.Controls.Add(this.trackBarBTx);
            this.Controls.Add(this.trackBarETx);
            this.Controls.Add(this.trackBarATx);
            this.Controls.Add(this.DenseBarTx);
            this.Controls.Add(this.ScaleBarTx);
            this.Controls.Add(this.trackBarE);
            this.Controls.Add(this.trackBarA);
            this.Controls.Add(this.trackBarG);
            this.Controls.Add(this.trackBarC);
            this.Controls.Add(this.trackBarF);
            this.Controls.Add(this.trackBarB);
            this.Controls.Add(this.ScaleBar);
            this.Controls.Add(this.trackBarI);
            this.Controls.Add(this.trackBarH);
            this.Controls.Add(this.trackBarD);
            this.Controls.Add(this.DenseBar);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "EffectPluginConfigDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EffectPluginConfigDialog_FormClosing);
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.Shown += new System.EventHandler(this.EffectPluginConfigDialog_Shown);
            this.ResizeBegin += new System.EventHandler(this.EffectPluginConfigDialog_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.EffectPluginConfigDialog_ResizeEnd);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.DenseBar, 0);
            this.Controls.SetChildIndex(this.trackBarD, 0);
            this.Controls.SetChildIndex(this.trackBarH, 0);
            this.Controls.SetChildIndex(this.trackBarI, 0);
            this.Controls.SetChildIndex(this.ScaleBar, 0);
            this.Controls.SetChildIndex(this.trackBarB, 0);
            this.Controls.SetChildIndex(this.trackBarF, 0);
            this.Controls.SetChildIndex(this.trackBarC, 0);
            this.Controls.SetChildIndex(this.trackBarG, 0);
            this.Controls.SetChildIndex(this.trackBarA, 0);
            this.Controls.SetChildIndex(this.trackBarE, 0);
            this.Controls.SetChildIndex(this.ScaleBarTx, 0);
            this.Controls.SetChildIndex(this.DenseBarTx, 0);
            this.Controls.SetChildIndex(this.trackBarATx, 0);
            this.Controls.SetChildIndex(this.trackBarETx, 0);
            this.Controls.SetChildIndex(this.trackBarBTx, 0);
            this.Controls.SetChildIndex(this.trackBarFTx, 0);
            this.Controls.SetChildIndex(this.trackBarCTx, 0);
            this.Controls.SetChildIndex(this.trackBarGTx, 0);
            this.Controls.SetChildIndex(this.trackBarDTx, 0);
            this.Controls.SetChildIndex(this.trackBarHTx, 0);
            this.Controls.SetChildIndex(this.trackBarITx, 0);
            this.Controls.SetChildIndex(this.SchemeBox, 0);
            this.Controls.SetChildIndex(this.AlgoBox, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.CustomLo, 0);
            this.Controls.SetChildIndex(this.CustomHi, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.Randomizer, 0);
            this.Controls.SetChildIndex(this.TransBack, 0);
            this.Controls.SetChildIndex(this.AutoBox, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.DenseBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ScaleBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarE)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarI)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            timer1.Enabled =false;
            doProcess = false;
            FinishTokenUpdate();
            this.Close();
        }
        
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            doProcess = false;
            this.Close();
        }

        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.Text = EffectPlugin.StaticName + " ver. " + version.Major + "." + version.Minor + "." + version.Build;
            slidergroup();
            UpdateLabels();
        }
        private void slidergroup()
        {
            TBArray[0] = trackBarA;
            TBArray[1] = trackBarB;
            TBArray[2] = trackBarC;
            TBArray[3] = trackBarD;
            TBArray[4] = trackBarE;
            TBArray[5] = trackBarF;
            TBArray[6] = trackBarG;
            TBArray[7] = trackBarH;
            TBArray[8] = trackBarI;
            TBArrayTx[0] = trackBarATx;
            TBArrayTx[1] = trackBarBTx;
            TBArrayTx[2] = trackBarCTx;
            TBArrayTx[3] = trackBarDTx;
            TBArrayTx[4] = trackBarETx;
            TBArrayTx[5] = trackBarFTx;
            TBArrayTx[6] = trackBarGTx;
            TBArrayTx[7] = trackBarHTx;
            TBArrayTx[8] = trackBarITx;
            RBArray[0] = rbLin;
            RBArray[1] = rbSqr;
            RBArray[2] = rbSqrt;
        }

        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
           UpdateLabels();
        }
        private void UpdateLabels()
        {
            float fp = 0;
            DenseBarTx.Text = DenseBarTx.Tag+":" + DenseBar.Value.ToString();
            fp = ScaleBar.Value / 1000.0f;
            ScaleBarTx.Text = ScaleBarTx.Tag + ":" + fp.ToString("F");
            fp = trackBarA.Value / 1000.0f;
            trackBarATx.Text = trackBarATx.Tag + ":" + fp.ToString("F");
            fp = trackBarB.Value / 1000.0f;
            trackBarBTx.Text = trackBarBTx.Tag + ":" + fp.ToString("F");
            fp = trackBarC.Value / 1000.0f;
            trackBarCTx.Text = trackBarCTx.Tag + ":" + fp.ToString("F");
            fp = trackBarD.Value / 1000.0f;
            trackBarDTx.Text = trackBarDTx.Tag + ":" + fp.ToString("F");
            fp = trackBarE.Value / 1000.0f;
            trackBarETx.Text = trackBarETx.Tag + ":" + fp.ToString("F");
            fp = trackBarF.Value / 1000.0f;
            trackBarFTx.Text = trackBarFTx.Tag + ":" + fp.ToString("F");
            fp = trackBarG.Value / 1000.0f;
            trackBarGTx.Text = trackBarGTx.Tag + ":" + fp.ToString("F");
            fp = trackBarH.Value / 1000.0f;
            trackBarHTx.Text = trackBarHTx.Tag + ":" + fp.ToString("F");
            fp = trackBarI.Value / 1000.0f;
            trackBarITx.Text = trackBarITx.Tag + ":" + fp.ToString("F");
        }
        
        private void SchemeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            startTimer(false);
        }
        private void EffectPluginConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer1.Enabled = false;
        }

        private void startTimer(bool process)
        {
            if (!Visible) return;
            progressBar1.Value = 0;
            hival = 0;
            timer1.Enabled = true;
            doProcess = process;
            FinishTokenUpdate();
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            Application.DoEvents();
            
            if (passClass.ThisTag.Equals("NoJoy"))
            {
                timer1.Enabled = false;
                progressBar1.Value = 0;
                hival = 0;
                Randomizer.PerformClick();
            }
            else
            {
                hival = Convert.ToInt32(passClass.ThisTag);
                hival = (hival < 0 ? 0 : (hival > 100 ? 100 : hival));
                progressBar1.Value = hival;
                if (hival >= 100)
                {
                    timer1.Enabled = false;
                }
            }
            doProcess = timer1.Enabled;
            progressBar1.Visible = timer1.Enabled;
        }

        private void Custom_ValueChanged(object sender, Color e)
        {
            if (SchemeBox.SelectedItem.ToString().Contains("Custom") )
            {
                startTimer(false);
            }
        }

        private void Randomizer_Click(object sender, EventArgs e)
        {
            Random tr = new Random(Guid.NewGuid().GetHashCode());
            for (int i = 0; i < TBArray.Length; i++)
            {
                if (TBArray[i].Enabled)
                {
                    TBArray[i].Value = (int)(tr.NextDouble()*1000.0);
                }
            }
            startTimer(true);
        }

        private void trackBar_MouseUp(object sender, MouseEventArgs e)
        {
            startTimer(true);
        }

        private void AlgoBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < TBArray.Length; i++)
            {
                TBArray[i].Enabled = (i < AlgoButtons[AlgoBox.SelectedIndex]);
                TBArrayTx[i].Enabled = TBArray[i].Enabled;
            }
            startTimer(true);
        }

        private void TrackBar_KeyUp(object sender, KeyEventArgs e)
        {
            startTimer(true);
         }

        private void TransBack_MouseUp(object sender, MouseEventArgs e)
        {
            startTimer(false);

        }

        private void trackBarD_Scroll(object sender, EventArgs e)
        {

        }

        private void ScaleBarTx_Click(object sender, EventArgs e)
        {

        }

        private void EffectPluginConfigDialog_ResizeBegin(object sender, EventArgs e)
        {
            Opacity = 0.3;
        }

        private void EffectPluginConfigDialog_ResizeEnd(object sender, EventArgs e)
        {
            Opacity = 1.0f;

        }

        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            ColorCurve = Convert.ToInt32(rb.Tag);
            startTimer(false);
        }

        private void CustomLo_Load(object sender, EventArgs e)
        {

        }

        private void EffectPluginConfigDialog_Shown(object sender, EventArgs e)
        {
            if (Visible)
            {
                startTimer(true);
            }
        }
    }
}
