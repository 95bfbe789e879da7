/*
 * Edits a CondHSConfigToken through a Paint.NET effect dialog: hue, saturation and lightness
 * actions, plus a hue-angle and saturation range on a wheel that limits where they apply.
 * InitDialogFromToken copies a token into the controls. Each control handler writes its value back
 * into theEffectToken, refreshes its caption and calls FinishTokenUpdate. The hue wheel and the
 * two hue track bars mirror each other, so a change on either side updates the other. The wheel's
 * saturation band likewise follows the two saturation bars.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using MelreRa.Properties;
using TELSABEX.Controls;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// Every handler casts theEffectToken to CondHSConfigToken, so the base class must always hold
    /// a token of that type; InitialInitToken supplies one when the dialog starts fresh.
    /// </summary>
    internal class CondHSConfigDialog : EffectConfigDialog
    {
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton AddHueRBtn;
        private System.Windows.Forms.TrackBar HueSlider;
        private System.Windows.Forms.Label TBarValLbl;
        private System.Windows.Forms.Label UpperHueLbl;
        private System.Windows.Forms.Label LowerHueLbl;
        private System.Windows.Forms.GroupBox ConditionsGBox;
        private System.Windows.Forms.RadioButton HueHRBtn;
        private System.Windows.Forms.RadioButton HueVRBtn;
        private System.Windows.Forms.Label SatRangeHdr;
        private System.Windows.Forms.GroupBox HueGBox;
        private System.Windows.Forms.PictureBox SatWarnImg;
        private System.Windows.Forms.TrackBar tbUpperSat;
        private System.Windows.Forms.TrackBar tbLowerSat;
        private System.Windows.Forms.TrackBar Hue2TrackBar;
        private System.Windows.Forms.TrackBar Hue1TrackBar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton SetHueRBtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TrackBar SatSlider;
        private System.Windows.Forms.Label LowerSatLbl;
        private System.Windows.Forms.Label UpperSatLbl;
        private System.Windows.Forms.RadioButton NoHueRBtn;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TrackBar LSlider;
        private System.Windows.Forms.RadioButton AddLRBtn;
        private System.Windows.Forms.RadioButton NoLRBtn;
        private System.Windows.Forms.RadioButton SetLRBtn;
        private System.Windows.Forms.Label SatValueLbl;
        private System.Windows.Forms.Label LValueLbl;
        private System.Windows.Forms.Label UpperLLbl;
        private System.Windows.Forms.Label LowerLLbl;
        private System.Windows.Forms.Button HelpBtn;
        private System.Windows.Forms.Button ShowHideBtn;
        /// <summary>
        /// Colours handed in by the constructor and kept as public fields.
        /// </summary>
        public ColorBgra PrimaryColor;
        public ColorBgra SecondaryColor;
        /// <summary>
        /// Custom wheel whose LowerAngle and UpperAngle mirror Hue1TrackBar and Hue2TrackBar, and
        /// whose saturations mirror tbLowerSat and tbUpperSat.
        /// </summary>
        private HueWheelControl hueWheelControl1;

        public CondHSConfigDialog(
            ColorBgra pclr,
            ColorBgra sclr) :
            base()
        {
            // Controls must exist before anything touches them, so InitializeComponent runs first.
            InitializeComponent();
            this.PrimaryColor = pclr;
            this.SecondaryColor = sclr;
        }

        private void CondHSConfigDialog_Load(object sender, EventArgs e)
        {
            // These angles replace the 330 and 30 set in the designer so the wheel matches the
            // token's hue range.
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            this.hueWheelControl1.LowerAngle = (float)token.LHueRange;
            this.hueWheelControl1.UpperAngle = (float)token.UHueRange;
        }

        protected override void InitialInitToken()
        {
            // Default token used when no saved token is supplied; every cast in the handlers
            // depends on it.
            theEffectToken = new CondHSConfigToken(0,90,90);
        }

        /// <summary>
        /// The wheel's angle goes into the token unrounded, and the track bar gets it truncated to
        /// int. The caption shows it rounded, so 29.6 stores 29.6, moves the bar to 29 and reads
        /// 30. The angle must lie in 0..360 or the track bar rejects it.
        /// </summary>
        private void hueWheelControl1_LowerAngleChanged(float paramValue)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.LHueRange = (double)this.hueWheelControl1.LowerAngle;
            this.Hue1TrackBar.Value = (int)this.hueWheelControl1.LowerAngle;
            this.HueGBox.Text = 
                "Hue Range (" + 
                System.Convert.ToString(System.Math.Round(token.LHueRange)) +
                " to " +
                System.Convert.ToString(System.Math.Round(token.UHueRange)) +
                ")";

            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        /// <summary>
        /// Same path as the lower-angle handler, for the upper end of the range and Hue2TrackBar.
        /// </summary>
        private void hueWheelControl1_UpperAngleChanged(float paramValue)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.UHueRange = (double)this.hueWheelControl1.UpperAngle;
            this.Hue2TrackBar.Value = (int)this.hueWheelControl1.UpperAngle;
            this.HueGBox.Text =
                string.Format("Hue Range ({0} to {1})",
                System.Math.Round(token.LHueRange),
                System.Math.Round(token.UHueRange));
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        /// <summary>
        /// Copies a token into the controls. Values are only read from effectToken, but checking
        /// radio buttons raises CheckedChanged, and those handlers write into theEffectToken.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            CondHSConfigToken token = (CondHSConfigToken)effectToken;
            this.Hue1TrackBar.Value = (int)token.LHueRange;
            this.Hue2TrackBar.Value = (int)token.UHueRange;
            // Unlike the wheel handlers, this caption is not rounded, so a stored 29.6 shows as
            // 29.6.
            this.HueGBox.Text = 
                "Hue Range (" + 
                System.Convert.ToString(token.LHueRange) +
                " to " +
                System.Convert.ToString(token.UHueRange) +
                ")";

            this.SatRangeHdr.Text = 
                "Saturation Range (" + 
                System.Convert.ToString(token.LSatRange) +
                " to " +
                System.Convert.ToString(token.USatRange) +
                ")";
            // Token fractions 0.01..1.0 become slider percentages 1..100, e.g. 0.35 becomes 35; a
            // fraction of 0 shows as the slider's lowest, 1.
            this.tbLowerSat.Value = System.Math.Max(1, (int)System.Math.Round(token.LSatRange * 100));
            this.tbUpperSat.Value = System.Math.Max(1, (int)System.Math.Round(token.USatRange * 100));
            // The wheel receives the token's raw fractions, not the clamped slider values.
            this.hueWheelControl1.SetSaturations((float)token.LSatRange, (float)token.USatRange);

            // Action codes that match no case fall back to None.
            switch (token.HueAction)
            {
                case (int)ConditionActionType.NONE:
                    this.NoHueRBtn.Checked = true;
                    break;
                case (int)ConditionActionType.ADD:
                    this.AddHueRBtn.Checked = true;
                    break;
                case (int)ConditionActionType.SET:
                    this.SetHueRBtn.Checked = true;
                    break;
                case (int)ConditionActionType.VFADE:
                    this.HueVRBtn.Checked = true;
                    break;
                case (int)ConditionActionType.HFADE:
                    this.HueHRBtn.Checked = true;
                    break;
                default:
                    this.NoHueRBtn.Checked = true;
                    break;
            }
            // SatSlider runs 0..200, so SatParam must lie in that range.
            this.SatSlider.Value = token.SatParam;
            this.SatValueLbl.Text = System.Convert.ToString(this.SatSlider.Value);

            // HueSlider's 0..360 stands for a shift of -180..+180, so a HueParam of -30 puts the
            // slider at 150.
            this.HueSlider.Value = (int)(token.HueParam + 180);
            this.TBarValLbl.Text = System.Convert.ToString(token.HueParam);

            // The Add mapping is applied first, giving a slider of LParam*100 (0.25 gives 25); for
            // Set it is replaced below.
            this.LSlider.Value = (int)(token.LParam * 100);
            this.LValueLbl.Text = System.Convert.ToString(this.LSlider.Value);
            if (token.LAction == (int)ConditionActionType.SET)
            {
                // Set maps LParam 0..1 onto -100..100: LParam 0.75 gives (0.75-0.5)*200 = 50, and
                // the label shows (50+100)/2 = 75.
                this.LSlider.Value = (int)((token.LParam - 0.5) * 200);
                this.LValueLbl.Text = System.Convert.ToString((this.LSlider.Value + 100)/2);
            }
           // The slider is restored before this switch because checking a button runs
           // LOpt_CheckChanged, which recomputes LParam from the slider.
           switch (token.LAction)
            {
                case (int)ConditionActionType.NONE:
                    this.NoLRBtn.Checked = true;
                    break;
                case (int)ConditionActionType.ADD:
                    this.AddLRBtn.Checked = true;
                    break;
                case (int)ConditionActionType.SET:
                    this.SetLRBtn.Checked = true;
                    break;
                default:
                    this.NoLRBtn.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Builds the controls and wires them to the handlers below. The ranges set here bound
        /// every value the handlers and InitDialogFromToken assign: HueSlider 0..360, SatSlider
        /// 0..200, LSlider -100..100 and the saturation bars 1..100.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CondHSConfigDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.NoHueRBtn = new System.Windows.Forms.RadioButton();
            this.UpperHueLbl = new System.Windows.Forms.Label();
            this.LowerHueLbl = new System.Windows.Forms.Label();
            this.HueHRBtn = new System.Windows.Forms.RadioButton();
            this.HueVRBtn = new System.Windows.Forms.RadioButton();
            this.SetHueRBtn = new System.Windows.Forms.RadioButton();
            this.TBarValLbl = new System.Windows.Forms.Label();
            this.HueSlider = new System.Windows.Forms.TrackBar();
            this.AddHueRBtn = new System.Windows.Forms.RadioButton();
            this.ConditionsGBox = new System.Windows.Forms.GroupBox();
            this.hueWheelControl1 = new TELSABEX.Controls.HueWheelControl();
            this.HueGBox = new System.Windows.Forms.GroupBox();
            this.Hue1TrackBar = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.Hue2TrackBar = new System.Windows.Forms.TrackBar();
            this.SatRangeHdr = new System.Windows.Forms.Label();
            this.SatWarnImg = new System.Windows.Forms.PictureBox();
            this.tbLowerSat = new System.Windows.Forms.TrackBar();
            this.tbUpperSat = new System.Windows.Forms.TrackBar();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SatValueLbl = new System.Windows.Forms.Label();
            this.LowerSatLbl = new System.Windows.Forms.Label();
            this.UpperSatLbl = new System.Windows.Forms.Label();
            this.SatSlider = new System.Windows.Forms.TrackBar();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.LValueLbl = new System.Windows.Forms.Label();
            this.UpperLLbl = new System.Windows.Forms.Label();
            this.LowerLLbl = new System.Windows.Forms.Label();
            this.LSlider = new System.Windows.Forms.TrackBar();
            this.AddLRBtn = new System.Windows.Forms.RadioButton();
            this.NoLRBtn = new System.Windows.Forms.RadioButton();
            this.SetLRBtn = new System.Windows.Forms.RadioButton();
            this.HelpBtn = new System.Windows.Forms.Button();
            this.ShowHideBtn = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HueSlider)).BeginInit();
            this.ConditionsGBox.SuspendLayout();
            this.HueGBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Hue1TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Hue2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SatWarnImg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbLowerSat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbUpperSat)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SatSlider)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LSlider)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(376, 376);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(457, 376);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.NoHueRBtn);
            this.groupBox2.Controls.Add(this.UpperHueLbl);
            this.groupBox2.Controls.Add(this.LowerHueLbl);
            this.groupBox2.Controls.Add(this.HueHRBtn);
            this.groupBox2.Controls.Add(this.HueVRBtn);
            this.groupBox2.Controls.Add(this.SetHueRBtn);
            this.groupBox2.Controls.Add(this.TBarValLbl);
            this.groupBox2.Controls.Add(this.HueSlider);
            this.groupBox2.Controls.Add(this.AddHueRBtn);
            this.groupBox2.Location = new System.Drawing.Point(12, 41);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(264, 121);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Hue Action";
            // 
            // NoHueRBtn
            // 
            this.NoHueRBtn.AutoSize = true;
            this.NoHueRBtn.Location = new System.Drawing.Point(8, 96);
            this.NoHueRBtn.Name = "NoHueRBtn";
            this.NoHueRBtn.Size = new System.Drawing.Size(51, 17);
            this.NoHueRBtn.TabIndex = 4;
            this.NoHueRBtn.TabStop = true;
            this.NoHueRBtn.Text = "None";
            this.NoHueRBtn.UseVisualStyleBackColor = true;
            // 
            // UpperHueLbl
            // 
            this.UpperHueLbl.AutoSize = true;
            this.UpperHueLbl.Location = new System.Drawing.Point(223, 75);
            this.UpperHueLbl.Name = "UpperHueLbl";
            this.UpperHueLbl.Size = new System.Drawing.Size(31, 13);
            this.UpperHueLbl.TabIndex = 8;
            this.UpperHueLbl.Text = "+180";
            // 
            // LowerHueLbl
            // 
            this.LowerHueLbl.AutoSize = true;
            this.LowerHueLbl.Location = new System.Drawing.Point(120, 76);
            this.LowerHueLbl.Name = "LowerHueLbl";
            this.LowerHueLbl.Size = new System.Drawing.Size(28, 13);
            this.LowerHueLbl.TabIndex = 7;
            this.LowerHueLbl.Text = "-180";
            // 
            // HueHRBtn
            // 
            this.HueHRBtn.AutoSize = true;
            this.HueHRBtn.Location = new System.Drawing.Point(8, 76);
            this.HueHRBtn.Name = "HueHRBtn";
            this.HueHRBtn.Size = new System.Drawing.Size(103, 17);
            this.HueHRBtn.TabIndex = 3;
            this.HueHRBtn.Text = "Fade (horizontal)";
            this.HueHRBtn.CheckedChanged += new System.EventHandler(this.HueOptionBtn_CheckedChanged);
            // 
            // HueVRBtn
            // 
            this.HueVRBtn.AutoSize = true;
            this.HueVRBtn.Location = new System.Drawing.Point(8, 56);
            this.HueVRBtn.Name = "HueVRBtn";
            this.HueVRBtn.Size = new System.Drawing.Size(92, 17);
            this.HueVRBtn.TabIndex = 2;
            this.HueVRBtn.Text = "Fade (verticle)";
            this.HueVRBtn.CheckedChanged += new System.EventHandler(this.HueOptionBtn_CheckedChanged);
            // 
            // SetHueRBtn
            // 
            this.SetHueRBtn.AutoSize = true;
            this.SetHueRBtn.Location = new System.Drawing.Point(8, 36);
            this.SetHueRBtn.Name = "SetHueRBtn";
            this.SetHueRBtn.Size = new System.Drawing.Size(41, 17);
            this.SetHueRBtn.TabIndex = 1;
            this.SetHueRBtn.TabStop = true;
            this.SetHueRBtn.Text = "Set";
            this.SetHueRBtn.UseVisualStyleBackColor = true;
            this.SetHueRBtn.CheckedChanged += new System.EventHandler(this.HueOptionBtn_CheckedChanged);
            // 
            // TBarValLbl
            // 
            this.TBarValLbl.Location = new System.Drawing.Point(123, 16);
            this.TBarValLbl.Name = "TBarValLbl";
            this.TBarValLbl.Size = new System.Drawing.Size(131, 16);
            this.TBarValLbl.TabIndex = 5;
            this.TBarValLbl.Text = "90.0";
            this.TBarValLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // HueSlider
            // 
            this.HueSlider.Location = new System.Drawing.Point(118, 32);
            this.HueSlider.Maximum = 360;
            this.HueSlider.Name = "HueSlider";
            this.HueSlider.Size = new System.Drawing.Size(136, 45);
            this.HueSlider.TabIndex = 6;
            this.HueSlider.TickFrequency = 30;
            this.HueSlider.Value = 270;
            this.HueSlider.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            // 
            // AddHueRBtn
            // 
            this.AddHueRBtn.AutoSize = true;
            this.AddHueRBtn.Checked = true;
            this.AddHueRBtn.Location = new System.Drawing.Point(8, 16);
            this.AddHueRBtn.Name = "AddHueRBtn";
            this.AddHueRBtn.Size = new System.Drawing.Size(44, 17);
            this.AddHueRBtn.TabIndex = 0;
            this.AddHueRBtn.TabStop = true;
            this.AddHueRBtn.Text = "Add";
            this.AddHueRBtn.CheckedChanged += new System.EventHandler(this.HueOptionBtn_CheckedChanged);
            // 
            // ConditionsGBox
            // 
            this.ConditionsGBox.Controls.Add(this.hueWheelControl1);
            this.ConditionsGBox.Controls.Add(this.HueGBox);
            this.ConditionsGBox.Controls.Add(this.SatRangeHdr);
            this.ConditionsGBox.Controls.Add(this.SatWarnImg);
            this.ConditionsGBox.Controls.Add(this.tbLowerSat);
            this.ConditionsGBox.Controls.Add(this.tbUpperSat);
            this.ConditionsGBox.Location = new System.Drawing.Point(300, 12);
            this.ConditionsGBox.Name = "ConditionsGBox";
            this.ConditionsGBox.Size = new System.Drawing.Size(230, 357);
            this.ConditionsGBox.TabIndex = 7;
            this.ConditionsGBox.TabStop = false;
            this.ConditionsGBox.Text = "Conditions";
            // 
            // hueWheelControl1
            // 
            this.hueWheelControl1.Location = new System.Drawing.Point(14, 16);
            this.hueWheelControl1.LowerAngle = 330F;
            this.hueWheelControl1.Margin = new System.Windows.Forms.Padding(0);
            this.hueWheelControl1.Name = "hueWheelControl1";
            this.hueWheelControl1.Size = new System.Drawing.Size(200, 200);
            this.hueWheelControl1.TabIndex = 9;
            this.hueWheelControl1.UpperAngle = 30F;
            this.hueWheelControl1.UpperAngleChanged += new TELSABEX.Controls.HueWheelControl.AngleChangeDelegate(this.hueWheelControl1_UpperAngleChanged);
            this.hueWheelControl1.LowerAngleChanged += new TELSABEX.Controls.HueWheelControl.AngleChangeDelegate(this.hueWheelControl1_LowerAngleChanged);
            // 
            // HueGBox
            // 
            this.HueGBox.Controls.Add(this.Hue1TrackBar);
            this.HueGBox.Controls.Add(this.label1);
            this.HueGBox.Controls.Add(this.Hue2TrackBar);
            this.HueGBox.ForeColor = System.Drawing.SystemColors.Highlight;
            this.HueGBox.Location = new System.Drawing.Point(6, 225);
            this.HueGBox.Name = "HueGBox";
            this.HueGBox.Size = new System.Drawing.Size(218, 62);
            this.HueGBox.TabIndex = 0;
            this.HueGBox.TabStop = false;
            this.HueGBox.Text = "Hue Range";
            // 
            // Hue1TrackBar
            // 
            this.Hue1TrackBar.LargeChange = 20;
            this.Hue1TrackBar.Location = new System.Drawing.Point(11, 13);
            this.Hue1TrackBar.Maximum = 360;
            this.Hue1TrackBar.Name = "Hue1TrackBar";
            this.Hue1TrackBar.Size = new System.Drawing.Size(88, 45);
            this.Hue1TrackBar.TabIndex = 1;
            this.Hue1TrackBar.TickFrequency = 20;
            this.Hue1TrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Hue1TrackBar.Scroll += new System.EventHandler(this.Hue1TrackBar_Scroll);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(101, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "to";
            // 
            // Hue2TrackBar
            // 
            this.Hue2TrackBar.Location = new System.Drawing.Point(124, 13);
            this.Hue2TrackBar.Maximum = 360;
            this.Hue2TrackBar.Name = "Hue2TrackBar";
            this.Hue2TrackBar.Size = new System.Drawing.Size(88, 45);
            this.Hue2TrackBar.TabIndex = 3;
            this.Hue2TrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Hue2TrackBar.Value = 90;
            this.Hue2TrackBar.Scroll += new System.EventHandler(this.Hue2TrackBar_Scroll);
            // 
            // SatRangeHdr
            // 
            this.SatRangeHdr.ForeColor = System.Drawing.SystemColors.Highlight;
            this.SatRangeHdr.Location = new System.Drawing.Point(14, 290);
            this.SatRangeHdr.Name = "SatRangeHdr";
            this.SatRangeHdr.Size = new System.Drawing.Size(204, 14);
            this.SatRangeHdr.TabIndex = 4;
            this.SatRangeHdr.Text = "Saturation Range                       ";
            // 
            // SatWarnImg
            // 
            this.SatWarnImg.Image = ((System.Drawing.Image)(resources.GetObject("SatWarnImg.Image")));
            this.SatWarnImg.Location = new System.Drawing.Point(109, 310);
            this.SatWarnImg.Name = "SatWarnImg";
            this.SatWarnImg.Size = new System.Drawing.Size(16, 16);
            this.SatWarnImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.SatWarnImg.TabIndex = 8;
            this.SatWarnImg.TabStop = false;
            this.SatWarnImg.Visible = false;
            this.SatWarnImg.Click += new System.EventHandler(this.SatWarnImg_Click);
            // 
            // tbLowerSat
            // 
            this.tbLowerSat.Location = new System.Drawing.Point(14, 310);
            this.tbLowerSat.Maximum = 100;
            this.tbLowerSat.Minimum = 1;
            this.tbLowerSat.Name = "tbLowerSat";
            this.tbLowerSat.Size = new System.Drawing.Size(88, 45);
            this.tbLowerSat.TabIndex = 5;
            this.tbLowerSat.TickFrequency = 10;
            this.tbLowerSat.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tbLowerSat.Value = 1;
            this.tbLowerSat.Scroll += new System.EventHandler(this.tbSaturation_Scroll);
            // 
            // tbUpperSat
            // 
            this.tbUpperSat.Location = new System.Drawing.Point(130, 310);
            this.tbUpperSat.Maximum = 100;
            this.tbUpperSat.Minimum = 1;
            this.tbUpperSat.Name = "tbUpperSat";
            this.tbUpperSat.Size = new System.Drawing.Size(88, 45);
            this.tbUpperSat.TabIndex = 6;
            this.tbUpperSat.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tbUpperSat.Value = 100;
            this.tbUpperSat.Scroll += new System.EventHandler(this.tbSaturation_Scroll);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SatValueLbl);
            this.groupBox1.Controls.Add(this.LowerSatLbl);
            this.groupBox1.Controls.Add(this.UpperSatLbl);
            this.groupBox1.Controls.Add(this.SatSlider);
            this.groupBox1.Location = new System.Drawing.Point(12, 176);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 87);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Saturation Adjustment";
            // 
            // SatValueLbl
            // 
            this.SatValueLbl.Location = new System.Drawing.Point(107, 54);
            this.SatValueLbl.Name = "SatValueLbl";
            this.SatValueLbl.Size = new System.Drawing.Size(36, 23);
            this.SatValueLbl.TabIndex = 5;
            this.SatValueLbl.Text = "100";
            this.SatValueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LowerSatLbl
            // 
            this.LowerSatLbl.Location = new System.Drawing.Point(5, 25);
            this.LowerSatLbl.Name = "LowerSatLbl";
            this.LowerSatLbl.Size = new System.Drawing.Size(19, 13);
            this.LowerSatLbl.TabIndex = 4;
            this.LowerSatLbl.Text = "0";
            this.LowerSatLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // UpperSatLbl
            // 
            this.UpperSatLbl.AutoSize = true;
            this.UpperSatLbl.Location = new System.Drawing.Point(231, 25);
            this.UpperSatLbl.Name = "UpperSatLbl";
            this.UpperSatLbl.Size = new System.Drawing.Size(25, 13);
            this.UpperSatLbl.TabIndex = 6;
            this.UpperSatLbl.Text = "200";
            // 
            // SatSlider
            // 
            this.SatSlider.Location = new System.Drawing.Point(26, 22);
            this.SatSlider.Maximum = 200;
            this.SatSlider.Name = "SatSlider";
            this.SatSlider.Size = new System.Drawing.Size(199, 45);
            this.SatSlider.TabIndex = 3;
            this.SatSlider.TickFrequency = 10;
            this.SatSlider.Value = 100;
            this.SatSlider.Scroll += new System.EventHandler(this.SatSlider_Scroll);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.LValueLbl);
            this.groupBox3.Controls.Add(this.UpperLLbl);
            this.groupBox3.Controls.Add(this.LowerLLbl);
            this.groupBox3.Controls.Add(this.LSlider);
            this.groupBox3.Controls.Add(this.AddLRBtn);
            this.groupBox3.Controls.Add(this.NoLRBtn);
            this.groupBox3.Controls.Add(this.SetLRBtn);
            this.groupBox3.Location = new System.Drawing.Point(12, 277);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(264, 90);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Lightness Action";
            // 
            // LValueLbl
            // 
            this.LValueLbl.Location = new System.Drawing.Point(161, 57);
            this.LValueLbl.Name = "LValueLbl";
            this.LValueLbl.Size = new System.Drawing.Size(33, 23);
            this.LValueLbl.TabIndex = 6;
            this.LValueLbl.Text = "0";
            this.LValueLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // UpperLLbl
            // 
            this.UpperLLbl.AutoSize = true;
            this.UpperLLbl.Location = new System.Drawing.Point(223, 57);
            this.UpperLLbl.Name = "UpperLLbl";
            this.UpperLLbl.Size = new System.Drawing.Size(31, 13);
            this.UpperLLbl.TabIndex = 5;
            this.UpperLLbl.Text = "+100";
            // 
            // LowerLLbl
            // 
            this.LowerLLbl.AutoSize = true;
            this.LowerLLbl.Location = new System.Drawing.Point(89, 57);
            this.LowerLLbl.Name = "LowerLLbl";
            this.LowerLLbl.Size = new System.Drawing.Size(28, 13);
            this.LowerLLbl.TabIndex = 4;
            this.LowerLLbl.Text = "-100";
            // 
            // LSlider
            // 
            this.LSlider.Location = new System.Drawing.Point(96, 17);
            this.LSlider.Maximum = 100;
            this.LSlider.Minimum = -100;
            this.LSlider.Name = "LSlider";
            this.LSlider.Size = new System.Drawing.Size(162, 45);
            this.LSlider.TabIndex = 3;
            this.LSlider.TickFrequency = 10;
            this.LSlider.Scroll += new System.EventHandler(this.LSlider_Scroll);
            // 
            // AddLRBtn
            // 
            this.AddLRBtn.AutoSize = true;
            this.AddLRBtn.Location = new System.Drawing.Point(15, 19);
            this.AddLRBtn.Name = "AddLRBtn";
            this.AddLRBtn.Size = new System.Drawing.Size(44, 17);
            this.AddLRBtn.TabIndex = 0;
            this.AddLRBtn.Text = "Add";
            this.AddLRBtn.UseVisualStyleBackColor = true;
            this.AddLRBtn.CheckedChanged += new System.EventHandler(this.LOpt_CheckChanged);
            // 
            // NoLRBtn
            // 
            this.NoLRBtn.AutoSize = true;
            this.NoLRBtn.Checked = true;
            this.NoLRBtn.Location = new System.Drawing.Point(15, 65);
            this.NoLRBtn.Name = "NoLRBtn";
            this.NoLRBtn.Size = new System.Drawing.Size(51, 17);
            this.NoLRBtn.TabIndex = 2;
            this.NoLRBtn.TabStop = true;
            this.NoLRBtn.Text = "None";
            this.NoLRBtn.UseVisualStyleBackColor = true;
            this.NoLRBtn.CheckedChanged += new System.EventHandler(this.LOpt_CheckChanged);
            // 
            // SetLRBtn
            // 
            this.SetLRBtn.AutoSize = true;
            this.SetLRBtn.Location = new System.Drawing.Point(15, 42);
            this.SetLRBtn.Name = "SetLRBtn";
            this.SetLRBtn.Size = new System.Drawing.Size(41, 17);
            this.SetLRBtn.TabIndex = 1;
            this.SetLRBtn.Text = "Set";
            this.SetLRBtn.UseVisualStyleBackColor = true;
            this.SetLRBtn.CheckedChanged += new System.EventHandler(this.LOpt_CheckChanged);
            // 
            // HelpBtn
            // 
            this.HelpBtn.Location = new System.Drawing.Point(12, 12);
            this.HelpBtn.Name = "HelpBtn";
            this.HelpBtn.Size = new System.Drawing.Size(75, 23);
            this.HelpBtn.TabIndex = 2;
            this.HelpBtn.Text = "Quick Help";
            this.HelpBtn.UseVisualStyleBackColor = true;
            this.HelpBtn.Click += new System.EventHandler(this.HelpBtn_Click_1);
            // 
            // ShowHideBtn
            // 
            this.ShowHideBtn.Location = new System.Drawing.Point(158, 12);
            this.ShowHideBtn.Name = "ShowHideBtn";
            this.ShowHideBtn.Size = new System.Drawing.Size(118, 23);
            this.ShowHideBtn.TabIndex = 3;
            this.ShowHideBtn.Text = "Hide Conditions <<";
            this.ShowHideBtn.UseVisualStyleBackColor = true;
            this.ShowHideBtn.Click += new System.EventHandler(this.ShowHideBtn_Click);
            // 
            // CondHSConfigDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(544, 411);
            this.ControlBox = false;
            this.Controls.Add(this.ShowHideBtn);
            this.Controls.Add(this.HelpBtn);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.ConditionsGBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CondHSConfigDialog";
            this.Text = "Conditional Hue/Saturation";
            this.Load += new System.EventHandler(this.CondHSConfigDialog_Load);
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.ConditionsGBox, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.HelpBtn, 0);
            this.Controls.SetChildIndex(this.ShowHideBtn, 0);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HueSlider)).EndInit();
            this.ConditionsGBox.ResumeLayout(false);
            this.ConditionsGBox.PerformLayout();
            this.HueGBox.ResumeLayout(false);
            this.HueGBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Hue1TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Hue2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SatWarnImg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbLowerSat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbUpperSat)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SatSlider)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LSlider)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Pushes the current token through FinishTokenUpdate before the dialog closes with OK.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Reset properties and update the config dialog
            FinishTokenUpdate();

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Tests Add, Set, vertical fade and horizontal fade in that order and returns the first
        /// checked one's code; if none of these is checked, the None button is, so NONE is
        /// returned.
        /// </summary>
        private int GetHueActionIndex()
        {
            if (this.AddHueRBtn.Checked) return (int)ConditionActionType.ADD;
            if (this.SetHueRBtn.Checked) return (int)ConditionActionType.SET;
            if (this.HueVRBtn.Checked) return (int)ConditionActionType.VFADE;
            if (this.HueHRBtn.Checked) return (int)ConditionActionType.HFADE;
            return (int)ConditionActionType.NONE;
        }

        /// <summary>
        /// The lightness group has only Add, Set and None, so anything other than Add or Set counts
        /// as NONE.
        /// </summary>
        private int GetLActionIndex()
        {
            if (this.AddLRBtn.Checked) return (int)ConditionActionType.ADD;
            if (this.SetLRBtn.Checked) return (int)ConditionActionType.SET;
            return (int)ConditionActionType.NONE;
        }

        /// <summary>
        /// The track bar's integer value becomes the lower hue angle. The caption and wheel follow
        /// so all three agree, e.g. dragging to 45 sets LHueRange 45 and the wheel's LowerAngle 45.
        /// </summary>
        private void Hue1TrackBar_Scroll(object sender, System.EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.LHueRange = this.Hue1TrackBar.Value;
            this.HueGBox.Text =
                "Hue Range (" +
                System.Convert.ToString(token.LHueRange) +
                " to " +
                System.Convert.ToString(token.UHueRange) +
                ")";
            this.hueWheelControl1.LowerAngle = (float)token.LHueRange;
            
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        /// <summary>
        /// Mirror of Hue1TrackBar_Scroll for the upper angle.
        /// </summary>
        private void Hue2TrackBar_Scroll(object sender, System.EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.UHueRange = this.Hue2TrackBar.Value;
            this.HueGBox.Text =
                "Hue Range (" +
                System.Convert.ToString(token.LHueRange) +
                " to " +
                System.Convert.ToString(token.UHueRange) +
                ")";
            this.hueWheelControl1.UpperAngle = (float)token.UHueRange;
 
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        private void HelpBtn_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show("Left click on the hue/saturation wheel to adjust lower angle; " + 
                "right click to adjust the upper angle. " +
                "The hue angle range is a wrap-around range, " +
                "so the lower angle can be greater than the upper angle.",
                "Quick Help", 
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shared by the Add, Set and both fade buttons; None has no handler of its own. Choosing
        /// None is recorded when the previously checked button unchecks and raises CheckedChanged
        /// here.
        /// </summary>
        private void HueOptionBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.HueAction = this.GetHueActionIndex();
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        /// <summary>
        /// The slider's 0..200 goes straight into SatParam, e.g. 100 stores 100.
        /// </summary>
        private void SatSlider_Scroll(object sender, System.EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.SatParam = this.SatSlider.Value;
            this.SatValueLbl.Text = System.Convert.ToString(this.SatSlider.Value);
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        /// <summary>
        /// The end labels change to match the mapping: Add reads -100..+100 and Set reads 0..100,
        /// while None leaves them as they were. It then reruns LSlider_Scroll so LParam is
        /// recomputed with the newly chosen mapping.
        /// </summary>
        private void LOpt_CheckChanged
            (object sender, System.EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            token.LAction = this.GetLActionIndex();
            if (token.LAction == (int)ConditionActionType.ADD)
            {
                this.LowerLLbl.Text = "-100";
                this.UpperLLbl.Text = "+100";
            }
            else if (token.LAction == (int)ConditionActionType.SET)
            {
                this.LowerLLbl.Text = "0";
                this.UpperLLbl.Text = "100";
            }
            if (this.AddLRBtn.Checked)
            {
                this.LValueLbl.Text = System.Convert.ToString(this.LSlider.Value);
            }
            else if (this.SetLRBtn.Checked)
            {
                // The same slider position reads differently under Set: position 50 shows
                // (50+100)/2 = 75.
                this.LValueLbl.Text = System.Convert.ToString((this.LSlider.Value + 100) / 2);
            }

            // Reset properties and update the config dialog
            this.LSlider_Scroll(this.LSlider, null);
        }

        /// <summary>
        /// Under Add, LParam = value/100, so 50 gives 0.5. Under Set, LParam = value/200 + 0.5, so
        /// -100, 0 and 100 give 0, 0.5 and 1.0. Under None the token keeps its LParam, but
        /// FinishTokenUpdate still runs.
        /// </summary>
        private void LSlider_Scroll(object sender, System.EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            if (!this.NoLRBtn.Checked)
            {
                token.LParam = (double)this.LSlider.Value / 100;
                this.LValueLbl.Text = System.Convert.ToString(this.LSlider.Value);
                if (this.SetLRBtn.Checked)
                {
                    token.LParam = (double)this.LSlider.Value / 200 +.5;
                    // Integer division truncates, so a slider at -99 shows (1)/2 = 0.
                    this.LValueLbl.Text = System.Convert.ToString((this.LSlider.Value + 100) / 2);
                }
            }
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }

        private void HelpBtn_Click_1(object sender, System.EventArgs e)
        {
            // The help text comes from the resource string HelpTextString.
            string strHelpText = Resources.ResourceManager.GetString("HelpTextString");

            MessageBox.Show(
                strHelpText,
                "Quick Help",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private void SatWarnImg_Click(object sender, System.EventArgs e)
        {
            // The warning icon is shown by tbSaturation_Scroll; clicking it hides it again and
            // explains the adjustment.
            this.SatWarnImg.Visible = false;
            MessageBox.Show(
                "The upper saturation range must be greater than" +
                " or equal to the lower saturation range.\r\n" +
                "The values have been automatically adjusted.",
                "Saturation Range",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private void ShowHideBtn_Click(object sender, System.EventArgs e)
        {
            // Frame width is the outer width minus the client width, so the collapsed size still
            // fits the left column exactly.
            int borderWidth = (this.Width - this.ClientRectangle.Width);
            // A width over 500 means the conditions panel is showing. Collapsing leaves
            // groupBox2's width plus its left margin on both sides plus the frame, 264 + 12*2 +
            // frame, so the next click expands back to 550.
            if (this.Width > 500)
            {
                this.Width = this.groupBox2.Width + this.groupBox2.Left * 2 + borderWidth;
                this.ShowHideBtn.Text = "Show Conditions >>";
            }
            else
            {
                this.Width = 550;
                this.ShowHideBtn.Text = "Hide Conditions <<";
            }
        }

        /// <summary>
        /// Keeps lower &lt;= upper by moving the bar that was not dragged. Dragging the lower bar
        /// to 60 while the upper sits at 40 lifts the upper to 60 and shows the warning icon.
        /// </summary>
        private void tbSaturation_Scroll(object sender, System.EventArgs e)
        {
            if (this.tbLowerSat.Value > this.tbUpperSat.Value)
            {
                if (ReferenceEquals(sender, this.tbLowerSat)) 
                {
                    this.tbUpperSat.Value = this.tbLowerSat.Value;
                }
                else
                {
                    this.tbLowerSat.Value = this.tbUpperSat.Value;
                }
                this.SatWarnImg.Visible = true;
            }
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            // Bar values 1..100 become fractions 0.01..1.0, e.g. 60 gives 0.6.
            token.LSatRange = (double)this.tbLowerSat.Value / 100;
            token.USatRange = (double)this.tbUpperSat.Value / 100;

            this.SatRangeHdr.Text =
                "Saturation Range (" +
                System.Convert.ToString(token.LSatRange) +
                " to " +
                System.Convert.ToString(token.USatRange) +
                ")";
            this.hueWheelControl1.SetSaturations((float)this.tbLowerSat.Value / 100,(float)this.tbUpperSat.Value / 100);
            // Reset properties and update the config dialog
            this.hueWheelControl1.Refresh();
            FinishTokenUpdate();
        }

        /// <summary>
        /// Maps HueSlider's 0..360 to a hue shift, e.g. 270 gives 90. With None checked the token
        /// keeps its HueParam and label, but FinishTokenUpdate still runs.
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            CondHSConfigToken token = (CondHSConfigToken)theEffectToken;
            if (!this.NoHueRBtn.Checked)
            {
                token.HueParam = this.HueSlider.Value - 180;
                this.TBarValLbl.Text = System.Convert.ToString(token.HueParam);
            }
            // Reset properties and update the config dialog
            FinishTokenUpdate();
        }
    }
}
