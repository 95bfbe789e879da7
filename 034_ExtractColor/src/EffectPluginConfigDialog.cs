/*
 * Provides the configuration dialog for a color-range effect: a source-channel choice plus a From
 * and a To value from 0 to 255 for each of red, green, blue and alpha. Each channel value is shown
 * twice, on a gradient slider and on a numeric box, and paired ValueChanged handlers copy each
 * change to its twin. The same handlers keep From no greater than To within a channel, and copy
 * the change to the other three channels when the matching Linked box is checked. Each handler
 * ends with FinishTokenUpdate. InitDialogFromToken loads token values into both sliders and boxes,
 * while InitTokenFromDialog reads back only the slider values and the combo text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;

namespace ExtractColor {
	public class EffectPluginConfigDialog : EffectConfigDialog {
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label SourceLabel;
		private System.Windows.Forms.ComboBox SourceComboBox;
		/// <summary>
		/// Each channel has a From pair and a To pair, each made of a NumericUpDown and a
		/// GradientControl. The designer gives every box a Maximum of 255 and leaves Minimum at its
		/// default of 0, and the handlers below keep each pair showing the same number.
		/// </summary>
		private System.Windows.Forms.NumericUpDown FromRedNUD;
		private GradientControl.GradientControl FromRedSlider;
		private System.Windows.Forms.NumericUpDown FromGreenNUD;
		private GradientControl.GradientControl FromGreenSlider;
		private System.Windows.Forms.NumericUpDown FromBlueNUD;
		private GradientControl.GradientControl FromBlueSlider;
		private GradientControl.GradientControl FromAlphaSlider;
		private System.Windows.Forms.NumericUpDown FromAlphaNUD;
		private GradientControl.GradientControl ToGreenSlider;
		private GradientControl.GradientControl ToRedSlider;
		private GradientControl.GradientControl ToAlphaSlider;
		private GradientControl.GradientControl ToBlueSlider;
		private System.Windows.Forms.NumericUpDown ToAlphaNUD;
		private System.Windows.Forms.NumericUpDown ToBlueNUD;
		private System.Windows.Forms.NumericUpDown ToGreenNUD;
		private System.Windows.Forms.NumericUpDown ToRedNUD;
		/// <summary>
		/// When checked, a change to any From control is copied to all four From channels;
		/// ToLinkedCB does the same for the To side. Neither check box has a handler, so ticking
		/// one copies nothing until the next value change.
		/// </summary>
		private System.Windows.Forms.CheckBox FromLinkedCB;
		private System.Windows.Forms.CheckBox ToLinkedCB;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button buttonCancel;

		/// <summary>
		/// InitializeComponent creates the controls, sets their starting values and attaches all
		/// the ValueChanged and Click handlers below.
		/// </summary>
		public EffectPluginConfigDialog() {
			InitializeComponent();
		}

		/// <summary>
		/// Called once during initialization. This is how the default initial token is setup.
		/// </summary>
		protected override void InitialInitToken() {
			// The values this token starts with come from the EffectPluginConfigToken constructor,
			// not from the designer defaults on the controls.
			theEffectToken = new EffectPluginConfigToken();
		}

		/// <summary>
		/// Called when you should update the token from your UI. Good spot to
		/// put UI validation code, too!
		/// </summary>
		protected override void InitTokenFromDialog() {
			((EffectPluginConfigToken)EffectToken).Source = this.SourceComboBox.Text;
			((EffectPluginConfigToken)EffectToken).RedStart = this.FromRedSlider.Value;
			((EffectPluginConfigToken)EffectToken).GreenStart = this.FromGreenSlider.Value;
			((EffectPluginConfigToken)EffectToken).BlueStart = this.FromBlueSlider.Value;
			((EffectPluginConfigToken)EffectToken).AlphaStart = this.FromAlphaSlider.Value;
			((EffectPluginConfigToken)EffectToken).RedEnd = this.ToRedSlider.Value;
			((EffectPluginConfigToken)EffectToken).GreenEnd = this.ToGreenSlider.Value;
			((EffectPluginConfigToken)EffectToken).BlueEnd = this.ToBlueSlider.Value;
			((EffectPluginConfigToken)EffectToken).AlphaEnd = this.ToAlphaSlider.Value;
		}

		/// <summary>
		/// Called when after you should update your UI. You will be passed
		/// an EffectConfigToken that represents the current "state" of your
		/// effect, and it is your job to update the UI to match it.
		/// </summary>
		protected override void InitDialogFromToken(EffectConfigToken effectToken) {
			// The cast assumes the host passes the token type created in InitialInitToken; any
			// other EffectConfigToken throws InvalidCastException here.
			EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;

			// With the DropDownList style, setting Text selects the matching item, and a change of
			// selection runs SourceComboBox_SelectedIndexChanged, which enables or disables the
			// channel controls.
			this.SourceComboBox .Text  = token.Source;
			// Each slider is set first and then its box. Assigning a box whose value differs
			// raises its ValueChanged handler, which applies the linking and ordering rules and
			// calls FinishTokenUpdate, so the token can be rewritten partway through this load.
			this.FromRedSlider.Value   = token.RedStart;
			this.FromGreenSlider.Value = token.GreenStart;
			this.FromBlueSlider.Value  = token.BlueStart;
			this.FromAlphaSlider.Value = token.AlphaStart;
			this.FromRedNUD.Value   = token.RedStart;
			this.FromGreenNUD.Value = token.GreenStart;
			this.FromBlueNUD.Value  = token.BlueStart;
			this.FromAlphaNUD.Value = token.AlphaStart;

			// The To values load after the From values, so the ordering rules can change what was
			// just loaded. For example, if a token holds RedStart 200 and RedEnd 150, loading To
			// red as 150 falls below From red's 200, and the To handler pulls From red down to
			// 150.
			this.ToRedSlider.Value   = token.RedEnd;
			this.ToGreenSlider.Value = token.GreenEnd;
			this.ToBlueSlider.Value  = token.BlueEnd;
			this.ToAlphaSlider.Value = token.AlphaEnd;
			this.ToRedNUD.Value   = token.RedEnd;
			this.ToGreenNUD.Value = token.GreenEnd;
			this.ToBlueNUD.Value  = token.BlueEnd;
			this.ToAlphaNUD.Value = token.AlphaEnd;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EffectPluginConfigDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SourceLabel = new System.Windows.Forms.Label();
			this.SourceComboBox = new System.Windows.Forms.ComboBox();
			this.FromLinkedCB = new System.Windows.Forms.CheckBox();
			this.FromAlphaNUD = new System.Windows.Forms.NumericUpDown();
			this.FromBlueNUD = new System.Windows.Forms.NumericUpDown();
			this.FromGreenNUD = new System.Windows.Forms.NumericUpDown();
			this.FromRedNUD = new System.Windows.Forms.NumericUpDown();
			this.ToLinkedCB = new System.Windows.Forms.CheckBox();
			this.ToAlphaNUD = new System.Windows.Forms.NumericUpDown();
			this.ToBlueNUD = new System.Windows.Forms.NumericUpDown();
			this.ToGreenNUD = new System.Windows.Forms.NumericUpDown();
			this.ToRedNUD = new System.Windows.Forms.NumericUpDown();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.FromBlueSlider = new GradientControl.GradientControl();
			this.ToBlueSlider = new GradientControl.GradientControl();
			this.FromAlphaSlider = new GradientControl.GradientControl();
			this.ToAlphaSlider = new GradientControl.GradientControl();
			this.FromGreenSlider = new GradientControl.GradientControl();
			this.ToGreenSlider = new GradientControl.GradientControl();
			this.FromRedSlider = new GradientControl.GradientControl();
			this.ToRedSlider = new GradientControl.GradientControl();
			((System.ComponentModel.ISupportInitialize)(this.FromAlphaNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.FromBlueNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.FromGreenNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.FromRedNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToAlphaNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToBlueNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToGreenNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToRedNUD)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(207, 405);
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
			this.buttonOK.Location = new System.Drawing.Point(126, 405);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// SourceLabel
			// 
			this.SourceLabel.AutoSize = true;
			this.SourceLabel.Location = new System.Drawing.Point(9, 9);
			this.SourceLabel.Name = "SourceLabel";
			this.SourceLabel.Size = new System.Drawing.Size(41, 13);
			this.SourceLabel.TabIndex = 3;
			this.SourceLabel.Text = "Source";
			// 
			// SourceComboBox
			// 
			this.SourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SourceComboBox.FormattingEnabled = true;
			this.SourceComboBox.Items.AddRange(new object[] {
            "RGBA",
            "RGB",
            "Red",
            "Green",
            "Blue",
            "Alpha"});
			this.SourceComboBox.Location = new System.Drawing.Point(12, 25);
			this.SourceComboBox.Name = "SourceComboBox";
			this.SourceComboBox.Size = new System.Drawing.Size(270, 21);
			this.SourceComboBox.TabIndex = 4;
			this.SourceComboBox.SelectedIndexChanged += new System.EventHandler(this.SourceComboBox_SelectedIndexChanged);
			// 
			// FromLinkedCB
			// 
			this.FromLinkedCB.AutoSize = true;
			this.FromLinkedCB.Location = new System.Drawing.Point(12, 377);
			this.FromLinkedCB.Name = "FromLinkedCB";
			this.FromLinkedCB.Size = new System.Drawing.Size(124, 17);
			this.FromLinkedCB.TabIndex = 12;
			this.FromLinkedCB.Text = "From Sliders Linked?";
			this.FromLinkedCB.UseVisualStyleBackColor = true;
			// 
			// FromAlphaNUD
			// 
			this.FromAlphaNUD.Location = new System.Drawing.Point(219, 14);
			this.FromAlphaNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.FromAlphaNUD.Name = "FromAlphaNUD";
			this.FromAlphaNUD.Size = new System.Drawing.Size(44, 20);
			this.FromAlphaNUD.TabIndex = 10;
			this.FromAlphaNUD.ValueChanged += new System.EventHandler(this.FromAlphaNUD_ValueChanged);
			// 
			// FromBlueNUD
			// 
			this.FromBlueNUD.Location = new System.Drawing.Point(219, 14);
			this.FromBlueNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.FromBlueNUD.Name = "FromBlueNUD";
			this.FromBlueNUD.Size = new System.Drawing.Size(45, 20);
			this.FromBlueNUD.TabIndex = 7;
			this.FromBlueNUD.ValueChanged += new System.EventHandler(this.FromBlueNUD_ValueChanged);
			// 
			// FromGreenNUD
			// 
			this.FromGreenNUD.Location = new System.Drawing.Point(219, 14);
			this.FromGreenNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.FromGreenNUD.Name = "FromGreenNUD";
			this.FromGreenNUD.Size = new System.Drawing.Size(45, 20);
			this.FromGreenNUD.TabIndex = 4;
			this.FromGreenNUD.ValueChanged += new System.EventHandler(this.FromGreenNUD_ValueChanged);
			// 
			// FromRedNUD
			// 
			this.FromRedNUD.Location = new System.Drawing.Point(218, 14);
			this.FromRedNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.FromRedNUD.Name = "FromRedNUD";
			this.FromRedNUD.Size = new System.Drawing.Size(45, 20);
			this.FromRedNUD.TabIndex = 2;
			this.FromRedNUD.ValueChanged += new System.EventHandler(this.FromRedNUD_ValueChanged);
			// 
			// ToLinkedCB
			// 
			this.ToLinkedCB.AutoSize = true;
			this.ToLinkedCB.Location = new System.Drawing.Point(167, 377);
			this.ToLinkedCB.Name = "ToLinkedCB";
			this.ToLinkedCB.Size = new System.Drawing.Size(114, 17);
			this.ToLinkedCB.TabIndex = 19;
			this.ToLinkedCB.Text = "To Sliders Linked?";
			this.ToLinkedCB.UseVisualStyleBackColor = true;
			// 
			// ToAlphaNUD
			// 
			this.ToAlphaNUD.Location = new System.Drawing.Point(218, 40);
			this.ToAlphaNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToAlphaNUD.Name = "ToAlphaNUD";
			this.ToAlphaNUD.Size = new System.Drawing.Size(45, 20);
			this.ToAlphaNUD.TabIndex = 14;
			this.ToAlphaNUD.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToAlphaNUD.ValueChanged += new System.EventHandler(this.ToAlphaNUD_ValueChanged);
			// 
			// ToBlueNUD
			// 
			this.ToBlueNUD.Location = new System.Drawing.Point(219, 40);
			this.ToBlueNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToBlueNUD.Name = "ToBlueNUD";
			this.ToBlueNUD.Size = new System.Drawing.Size(45, 20);
			this.ToBlueNUD.TabIndex = 13;
			this.ToBlueNUD.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToBlueNUD.ValueChanged += new System.EventHandler(this.ToBlueNUD_ValueChanged);
			// 
			// ToGreenNUD
			// 
			this.ToGreenNUD.Location = new System.Drawing.Point(219, 40);
			this.ToGreenNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToGreenNUD.Name = "ToGreenNUD";
			this.ToGreenNUD.Size = new System.Drawing.Size(45, 20);
			this.ToGreenNUD.TabIndex = 12;
			this.ToGreenNUD.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToGreenNUD.ValueChanged += new System.EventHandler(this.ToGreenNUD_ValueChanged);
			// 
			// ToRedNUD
			// 
			this.ToRedNUD.Location = new System.Drawing.Point(218, 40);
			this.ToRedNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToRedNUD.Name = "ToRedNUD";
			this.ToRedNUD.Size = new System.Drawing.Size(45, 20);
			this.ToRedNUD.TabIndex = 11;
			this.ToRedNUD.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.ToRedNUD.ValueChanged += new System.EventHandler(this.ToRedNUD_ValueChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.FromRedNUD);
			this.groupBox1.Controls.Add(this.FromRedSlider);
			this.groupBox1.Controls.Add(this.ToRedSlider);
			this.groupBox1.Controls.Add(this.ToRedNUD);
			this.groupBox1.Location = new System.Drawing.Point(13, 53);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(269, 75);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Red";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 42);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(23, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "To:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "From:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.FromGreenSlider);
			this.groupBox2.Controls.Add(this.FromGreenNUD);
			this.groupBox2.Controls.Add(this.ToGreenSlider);
			this.groupBox2.Controls.Add(this.ToGreenNUD);
			this.groupBox2.Location = new System.Drawing.Point(12, 134);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(269, 75);
			this.groupBox2.TabIndex = 21;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Green";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(7, 42);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(23, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "To:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(7, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(33, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "From:";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.FromBlueSlider);
			this.groupBox3.Controls.Add(this.ToBlueSlider);
			this.groupBox3.Controls.Add(this.FromBlueNUD);
			this.groupBox3.Controls.Add(this.ToBlueNUD);
			this.groupBox3.Location = new System.Drawing.Point(12, 215);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(269, 75);
			this.groupBox3.TabIndex = 22;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Blue";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(7, 42);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(23, 13);
			this.label5.TabIndex = 3;
			this.label5.Text = "To:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(7, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(33, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "From:";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label7);
			this.groupBox4.Controls.Add(this.label8);
			this.groupBox4.Controls.Add(this.FromAlphaNUD);
			this.groupBox4.Controls.Add(this.FromAlphaSlider);
			this.groupBox4.Controls.Add(this.ToAlphaNUD);
			this.groupBox4.Controls.Add(this.ToAlphaSlider);
			this.groupBox4.Location = new System.Drawing.Point(12, 296);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(269, 75);
			this.groupBox4.TabIndex = 23;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Alpha";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(7, 42);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(23, 13);
			this.label7.TabIndex = 3;
			this.label7.Text = "To:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(7, 16);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(33, 13);
			this.label8.TabIndex = 0;
			this.label8.Text = "From:";
			// 
			// FromBlueSlider
			// 
			this.FromBlueSlider.Count = 1;
			this.FromBlueSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Blue};
			this.FromBlueSlider.DrawFarNub = true;
			this.FromBlueSlider.DrawNearNub = true;
			this.FromBlueSlider.Location = new System.Drawing.Point(45, 14);
			this.FromBlueSlider.MaxColor = System.Drawing.Color.Empty;
			this.FromBlueSlider.MinColor = System.Drawing.Color.Empty;
			this.FromBlueSlider.Name = "FromBlueSlider";
			this.FromBlueSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.FromBlueSlider.Size = new System.Drawing.Size(168, 20);
			this.FromBlueSlider.TabIndex = 6;
			this.FromBlueSlider.Value = 0;
			this.FromBlueSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.FromBlueSlider_ValueChanged);
			// 
			// ToBlueSlider
			// 
			this.ToBlueSlider.Count = 1;
			this.ToBlueSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Blue};
			this.ToBlueSlider.DrawFarNub = true;
			this.ToBlueSlider.DrawNearNub = true;
			this.ToBlueSlider.Location = new System.Drawing.Point(46, 40);
			this.ToBlueSlider.MaxColor = System.Drawing.Color.Empty;
			this.ToBlueSlider.MinColor = System.Drawing.Color.Empty;
			this.ToBlueSlider.Name = "ToBlueSlider";
			this.ToBlueSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.ToBlueSlider.Size = new System.Drawing.Size(167, 20);
			this.ToBlueSlider.TabIndex = 7;
			this.ToBlueSlider.Value = 255;
			this.ToBlueSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.ToBlueSlider_ValueChanged);
			// 
			// FromAlphaSlider
			// 
			this.FromAlphaSlider.Count = 1;
			this.FromAlphaSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Transparent,
        System.Drawing.Color.Black};
			this.FromAlphaSlider.DrawFarNub = true;
			this.FromAlphaSlider.DrawNearNub = true;
			this.FromAlphaSlider.Location = new System.Drawing.Point(46, 14);
			this.FromAlphaSlider.MaxColor = System.Drawing.Color.Empty;
			this.FromAlphaSlider.MinColor = System.Drawing.Color.Empty;
			this.FromAlphaSlider.Name = "FromAlphaSlider";
			this.FromAlphaSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.FromAlphaSlider.Size = new System.Drawing.Size(167, 20);
			this.FromAlphaSlider.TabIndex = 9;
			this.FromAlphaSlider.Value = 0;
			this.FromAlphaSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.FromAlphaSlider_ValueChanged);
			// 
			// ToAlphaSlider
			// 
			this.ToAlphaSlider.Count = 1;
			this.ToAlphaSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Transparent,
        System.Drawing.Color.Black};
			this.ToAlphaSlider.DrawFarNub = true;
			this.ToAlphaSlider.DrawNearNub = true;
			this.ToAlphaSlider.Location = new System.Drawing.Point(46, 40);
			this.ToAlphaSlider.MaxColor = System.Drawing.Color.Empty;
			this.ToAlphaSlider.MinColor = System.Drawing.Color.Empty;
			this.ToAlphaSlider.Name = "ToAlphaSlider";
			this.ToAlphaSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.ToAlphaSlider.Size = new System.Drawing.Size(166, 20);
			this.ToAlphaSlider.TabIndex = 10;
			this.ToAlphaSlider.Value = 255;
			this.ToAlphaSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.ToAlphaSlider_ValueChanged);
			// 
			// FromGreenSlider
			// 
			this.FromGreenSlider.Count = 1;
			this.FromGreenSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Lime};
			this.FromGreenSlider.DrawFarNub = true;
			this.FromGreenSlider.DrawNearNub = true;
			this.FromGreenSlider.Location = new System.Drawing.Point(46, 14);
			this.FromGreenSlider.MaxColor = System.Drawing.Color.Empty;
			this.FromGreenSlider.MinColor = System.Drawing.Color.Empty;
			this.FromGreenSlider.Name = "FromGreenSlider";
			this.FromGreenSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.FromGreenSlider.Size = new System.Drawing.Size(167, 20);
			this.FromGreenSlider.TabIndex = 3;
			this.FromGreenSlider.Value = 0;
			this.FromGreenSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.FromGreenSlider_ValueChanged);
			// 
			// ToGreenSlider
			// 
			this.ToGreenSlider.Count = 1;
			this.ToGreenSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Lime};
			this.ToGreenSlider.DrawFarNub = true;
			this.ToGreenSlider.DrawNearNub = true;
			this.ToGreenSlider.Location = new System.Drawing.Point(46, 40);
			this.ToGreenSlider.MaxColor = System.Drawing.Color.Empty;
			this.ToGreenSlider.MinColor = System.Drawing.Color.Empty;
			this.ToGreenSlider.Name = "ToGreenSlider";
			this.ToGreenSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.ToGreenSlider.Size = new System.Drawing.Size(167, 20);
			this.ToGreenSlider.TabIndex = 1;
			this.ToGreenSlider.Value = 255;
			this.ToGreenSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.ToGreenSlider_ValueChanged);
			// 
			// FromRedSlider
			// 
			this.FromRedSlider.Count = 1;
			this.FromRedSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Red};
			this.FromRedSlider.DrawFarNub = true;
			this.FromRedSlider.DrawNearNub = true;
			this.FromRedSlider.Location = new System.Drawing.Point(45, 14);
			this.FromRedSlider.MaxColor = System.Drawing.Color.Empty;
			this.FromRedSlider.MinColor = System.Drawing.Color.Empty;
			this.FromRedSlider.Name = "FromRedSlider";
			this.FromRedSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.FromRedSlider.Size = new System.Drawing.Size(167, 20);
			this.FromRedSlider.TabIndex = 1;
			this.FromRedSlider.Value = 0;
			this.FromRedSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.FromRedSlider_ValueChanged);
			// 
			// ToRedSlider
			// 
			this.ToRedSlider.Count = 1;
			this.ToRedSlider.CustomGradient = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Red};
			this.ToRedSlider.DrawFarNub = true;
			this.ToRedSlider.DrawNearNub = true;
			this.ToRedSlider.Location = new System.Drawing.Point(45, 40);
			this.ToRedSlider.MaxColor = System.Drawing.Color.Empty;
			this.ToRedSlider.MinColor = System.Drawing.Color.Empty;
			this.ToRedSlider.Name = "ToRedSlider";
			this.ToRedSlider.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.ToRedSlider.Size = new System.Drawing.Size(167, 20);
			this.ToRedSlider.TabIndex = 0;
			this.ToRedSlider.Value = 255;
			this.ToRedSlider.ValueChanged += new PaintDotNet.IndexEventHandler(this.ToRedSlider_ValueChanged);
			// 
			// EffectPluginConfigDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.ClientSize = new System.Drawing.Size(294, 440);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.ToLinkedCB);
			this.Controls.Add(this.FromLinkedCB);
			this.Controls.Add(this.SourceLabel);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.SourceComboBox);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "EffectPluginConfigDialog";
			this.Text = "Extract Color";
			this.Controls.SetChildIndex(this.SourceComboBox, 0);
			this.Controls.SetChildIndex(this.buttonCancel, 0);
			this.Controls.SetChildIndex(this.SourceLabel, 0);
			this.Controls.SetChildIndex(this.FromLinkedCB, 0);
			this.Controls.SetChildIndex(this.ToLinkedCB, 0);
			this.Controls.SetChildIndex(this.buttonOK, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.groupBox2, 0);
			this.Controls.SetChildIndex(this.groupBox4, 0);
			this.Controls.SetChildIndex(this.groupBox3, 0);
			((System.ComponentModel.ISupportInitialize)(this.FromAlphaNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.FromBlueNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.FromGreenNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.FromRedNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToAlphaNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToBlueNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToGreenNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToRedNUD)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// FinishTokenUpdate runs before the result is set and the form closes, so the token holds
		/// the final control values when OK is reported.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e) {
			FinishTokenUpdate();
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Closes without calling FinishTokenUpdate and without setting an OK result.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e) {
			Close();
		}

		/// <summary>
		/// Mirrors the slider into its box first, so that the linked copies and the ordering test
		/// below read matching slider and box values.
		/// </summary>
		private void FromRedSlider_ValueChanged(object sender, IndexEventArgs ce) {
			FromRedNUD.Value = FromRedSlider.Value;
			// When linked, all four From channels take this value, both on their sliders and on
			// their boxes. Each box whose value changes raises its own handler, which also applies
			// that channel's ordering rule.
			if (FromLinkedCB.Checked) {
				FromGreenSlider.Value = FromRedSlider.Value;
				FromGreenNUD.Value = FromRedNUD.Value;
				FromBlueSlider.Value = FromRedSlider.Value;
				FromBlueNUD.Value = FromRedNUD.Value;
				FromAlphaSlider.Value = FromRedSlider.Value;
				FromAlphaNUD.Value = FromRedNUD.Value;
			}
			// Keeps From no greater than To by raising To. For example, moving From red to 180
			// while To red is 120 sets To red to 180.
			if (FromRedSlider.Value > ToRedSlider.Value) {
				ToRedSlider.Value = FromRedSlider.Value;
				ToRedNUD.Value = FromRedNUD.Value;
			}
			// Runs after the linked and ordering changes, so it sees the final state of every
			// control.
			FinishTokenUpdate();
		}

		/// <summary>
		/// The box holds whole numbers from 0 to 255, so the decimal-to-int cast loses nothing.
		/// </summary>
		private void FromRedNUD_ValueChanged(object sender, System.EventArgs ignore) {
			FromRedSlider.Value = (int)FromRedNUD.Value;
			if (FromLinkedCB.Checked) {
				FromGreenSlider.Value = FromRedSlider.Value;
				FromGreenNUD.Value = FromRedNUD.Value;
				FromBlueSlider.Value = FromRedSlider.Value;
				FromBlueNUD.Value = FromRedNUD.Value;
				FromAlphaSlider.Value = FromRedSlider.Value;
				FromAlphaNUD.Value = FromRedNUD.Value;
			}
			// Compares the boxes rather than the sliders. Both are already equal here because the
			// slider was set from the box just above.
			if (this.FromRedNUD.Value > ToRedNUD.Value) {
				ToRedSlider.Value = FromRedSlider.Value;
				ToRedNUD.Value = FromRedNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Same flow as FromRedSlider_ValueChanged, applied to green: mirror to the box, copy to
		/// the other From channels if linked, raise To green if needed, then finish.
		/// </summary>
		private void FromGreenSlider_ValueChanged(object sender, IndexEventArgs ce) {
			FromGreenNUD.Value = FromGreenSlider.Value;
			if (FromLinkedCB.Checked) {
				FromRedSlider.Value = FromGreenSlider.Value;
				FromRedNUD.Value = FromGreenNUD.Value;
				FromBlueSlider.Value = FromGreenSlider.Value;
				FromBlueNUD.Value = FromGreenNUD.Value;
				FromAlphaSlider.Value = FromGreenSlider.Value;
				FromAlphaNUD.Value = FromGreenNUD.Value;
			}
			if (FromGreenSlider.Value > ToGreenSlider.Value) {
				ToGreenSlider.Value = FromGreenSlider.Value;
				ToGreenNUD.Value = FromGreenNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of FromGreenSlider_ValueChanged, with the ordering test done on the boxes.
		/// </summary>
		private void FromGreenNUD_ValueChanged(object sender, System.EventArgs ignore) {
			FromGreenSlider.Value = (int)FromGreenNUD.Value;
			if (FromLinkedCB.Checked) {
				FromRedSlider.Value = FromGreenSlider.Value;
				FromRedNUD.Value = FromGreenNUD.Value;
				FromBlueSlider.Value = FromGreenSlider.Value;
				FromBlueNUD.Value = FromGreenNUD.Value;
				FromAlphaSlider.Value = FromGreenSlider.Value;
				FromAlphaNUD.Value = FromGreenNUD.Value;
			}
			if (FromGreenNUD.Value > ToGreenNUD.Value) {
				ToGreenSlider.Value = FromGreenSlider.Value;
				ToGreenNUD.Value = FromGreenNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Blue version of the From slider handler. When linked, it copies to green, red and alpha.
		/// </summary>
		private void FromBlueSlider_ValueChanged(object sender, IndexEventArgs ce) {
			FromBlueNUD.Value = FromBlueSlider.Value;
			if (FromLinkedCB.Checked) {
				FromGreenSlider.Value = FromBlueSlider.Value;
				FromGreenNUD.Value = FromBlueNUD.Value;
				FromRedSlider.Value = FromBlueSlider.Value;
				FromRedNUD.Value = FromBlueNUD.Value;
				FromAlphaSlider.Value = FromBlueSlider.Value;
				FromAlphaNUD.Value = FromBlueNUD.Value;
			}
			if (FromBlueSlider.Value > ToBlueSlider.Value) {
				ToBlueSlider.Value = FromBlueSlider.Value;
				ToBlueNUD.Value = FromBlueNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of FromBlueSlider_ValueChanged.
		/// </summary>
		private void FromBlueNUD_ValueChanged(object sender, System.EventArgs ignore) {
			FromBlueSlider.Value = (int)FromBlueNUD.Value;
			if (FromLinkedCB.Checked) {
				FromGreenSlider.Value = FromBlueSlider.Value;
				FromGreenNUD.Value = FromBlueNUD.Value;
				FromRedSlider.Value = FromBlueSlider.Value;
				FromRedNUD.Value = FromBlueNUD.Value;
				FromAlphaSlider.Value = FromBlueSlider.Value;
				FromAlphaNUD.Value = FromBlueNUD.Value;
			}
			if (FromBlueNUD.Value > ToBlueNUD.Value) {
				ToBlueSlider.Value = FromBlueSlider.Value;
				ToBlueNUD.Value = FromBlueNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Alpha version of the From slider handler. When linked, the alpha value is also copied to
		/// the red, green and blue From controls.
		/// </summary>
		private void FromAlphaSlider_ValueChanged(object sender, IndexEventArgs ce) {
			FromAlphaNUD.Value = FromAlphaSlider.Value;
			if (FromLinkedCB.Checked) {
				FromGreenSlider.Value = FromAlphaSlider.Value;
				FromGreenNUD.Value = FromAlphaNUD.Value;
				FromRedSlider.Value = FromAlphaSlider.Value;
				FromRedNUD.Value = FromAlphaNUD.Value;
				FromBlueSlider.Value = FromAlphaSlider.Value;
				FromBlueNUD.Value = FromAlphaNUD.Value;
			}
			if (FromAlphaSlider.Value > ToAlphaSlider.Value) {
				ToAlphaSlider.Value = FromAlphaSlider.Value;
				ToAlphaNUD.Value = FromAlphaNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of FromAlphaSlider_ValueChanged.
		/// </summary>
		private void FromAlphaNUD_ValueChanged(object sender, System.EventArgs ignore) {
			FromAlphaSlider.Value = (int)FromAlphaNUD.Value;
			if (FromLinkedCB.Checked) {
				FromGreenSlider.Value = FromAlphaSlider.Value;
				FromGreenNUD.Value = FromAlphaNUD.Value;
				FromRedSlider.Value = FromAlphaSlider.Value;
				FromRedNUD.Value = FromAlphaNUD.Value;
				FromBlueSlider.Value = FromAlphaSlider.Value;
				FromBlueNUD.Value = FromAlphaNUD.Value;
			}
			if (FromAlphaNUD.Value > ToAlphaNUD.Value) {
				ToAlphaSlider.Value = FromAlphaSlider.Value;
				ToAlphaNUD.Value = FromAlphaNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Mirror image of the From handlers: copies to the box, copies to all To channels when
		/// ToLinkedCB is checked, and lowers From when To drops below it.
		/// </summary>
		private void ToRedSlider_ValueChanged(object sender, IndexEventArgs ce) {
			ToRedNUD.Value = ToRedSlider.Value;
			// With ToLinkedCB checked, setting To red to 50 gives every To channel 50. Each
			// changed To box then runs its own handler, which pulls that channel's From down to 50
			// if it was higher.
			if (ToLinkedCB.Checked) {
				ToGreenSlider.Value = ToRedSlider.Value;
				ToGreenNUD.Value = ToRedNUD.Value;
				ToBlueSlider.Value = ToRedSlider.Value;
				ToBlueNUD.Value = ToRedNUD.Value;
				ToAlphaSlider.Value = ToRedSlider.Value;
				ToAlphaNUD.Value = ToRedNUD.Value;
			}
			// For example, dragging To red to 40 while From red is 90 sets From red to 40.
			if (ToRedSlider.Value < FromRedSlider.Value) {
				FromRedSlider.Value = ToRedSlider.Value;
				FromRedNUD.Value = ToRedNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of ToRedSlider_ValueChanged. The comparison uses the boxes, which already
		/// match the sliders at this point.
		/// </summary>
		private void ToRedNUD_ValueChanged(object sender, System.EventArgs ignore) {
			ToRedSlider.Value = (int)ToRedNUD.Value;
			if (ToLinkedCB.Checked) {
				ToGreenSlider.Value = ToRedSlider.Value;
				ToGreenNUD.Value = ToRedNUD.Value;
				ToBlueSlider.Value = ToRedSlider.Value;
				ToBlueNUD.Value = ToRedNUD.Value;
				ToAlphaSlider.Value = ToRedSlider.Value;
				ToAlphaNUD.Value = ToRedNUD.Value;
			}
			if (ToRedNUD.Value < FromRedNUD.Value) {
				FromRedSlider.Value = ToRedSlider.Value;
				FromRedNUD.Value = ToRedNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Green version of the To slider handler, with the same link, ordering and finish steps.
		/// </summary>
		private void ToGreenSlider_ValueChanged(object sender, IndexEventArgs ce) {
			ToGreenNUD.Value = ToGreenSlider.Value;
			if (ToLinkedCB.Checked) {
				ToRedSlider.Value = ToGreenSlider.Value;
				ToRedNUD.Value = ToGreenNUD.Value;
				ToBlueSlider.Value = ToGreenSlider.Value;
				ToBlueNUD.Value = ToGreenNUD.Value;
				ToAlphaSlider.Value = ToGreenSlider.Value;
				ToAlphaNUD.Value = ToGreenNUD.Value;
			}
			if (ToGreenSlider.Value < FromGreenSlider.Value) {
				FromGreenSlider.Value = ToGreenSlider.Value;
				FromGreenNUD.Value = ToGreenNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of ToGreenSlider_ValueChanged.
		/// </summary>
		private void ToGreenNUD_ValueChanged(object sender, System.EventArgs ignore) {
			ToGreenSlider.Value = (int)ToGreenNUD.Value;
			if (ToLinkedCB.Checked) {
				ToRedSlider.Value = ToGreenSlider.Value;
				ToRedNUD.Value = ToGreenNUD.Value;
				ToBlueSlider.Value = ToGreenSlider.Value;
				ToBlueNUD.Value = ToGreenNUD.Value;
				ToAlphaSlider.Value = ToGreenSlider.Value;
				ToAlphaNUD.Value = ToGreenNUD.Value;
			}
			if (ToGreenNUD.Value < FromGreenNUD.Value) {
				FromGreenSlider.Value = ToGreenSlider.Value;
				FromGreenNUD.Value = ToGreenNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Blue version of the To slider handler. When linked, it copies to green, red and alpha.
		/// </summary>
		private void ToBlueSlider_ValueChanged(object sender, IndexEventArgs ce) {
			ToBlueNUD.Value = ToBlueSlider.Value;
			if (ToLinkedCB.Checked) {
				ToGreenSlider.Value = ToBlueSlider.Value;
				ToGreenNUD.Value = ToBlueNUD.Value;
				ToRedSlider.Value = ToBlueSlider.Value;
				ToRedNUD.Value = ToBlueNUD.Value;
				ToAlphaSlider.Value = ToBlueSlider.Value;
				ToAlphaNUD.Value = ToBlueNUD.Value;
			}
			if (ToBlueSlider.Value < FromBlueSlider.Value) {
				FromBlueSlider.Value = ToBlueSlider.Value;
				FromBlueNUD.Value = ToBlueNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Alpha version of the To slider handler. Lowering To alpha below From alpha pulls From
		/// alpha down to match.
		/// </summary>
		private void ToAlphaSlider_ValueChanged(object sender, IndexEventArgs ce) {
			ToAlphaNUD.Value = ToAlphaSlider.Value;
			if (ToLinkedCB.Checked) {
				ToGreenSlider.Value = ToAlphaSlider.Value;
				ToGreenNUD.Value = ToAlphaNUD.Value;
				ToBlueSlider.Value = ToAlphaSlider.Value;
				ToBlueNUD.Value = ToAlphaNUD.Value;
				ToRedSlider.Value = ToAlphaSlider.Value;
				ToRedNUD.Value = ToAlphaNUD.Value;
			}
			if (ToAlphaSlider.Value < FromAlphaSlider.Value) {
				FromAlphaSlider.Value = ToAlphaSlider.Value;
				FromAlphaNUD.Value = ToAlphaNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of ToAlphaSlider_ValueChanged.
		/// </summary>
		private void ToAlphaNUD_ValueChanged(object sender, System.EventArgs ignore) {
			ToAlphaSlider.Value = (int)ToAlphaNUD.Value;
			if (ToLinkedCB.Checked) {
				ToGreenSlider.Value = ToAlphaSlider.Value;
				ToGreenNUD.Value = ToAlphaNUD.Value;
				ToBlueSlider.Value = ToAlphaSlider.Value;
				ToBlueNUD.Value = ToAlphaNUD.Value;
				ToRedSlider.Value = ToAlphaSlider.Value;
				ToRedNUD.Value = ToAlphaNUD.Value;
			}
			if (ToAlphaNUD.Value < FromAlphaNUD.Value) {
				FromAlphaSlider.Value = ToAlphaSlider.Value;
				FromAlphaNUD.Value = ToAlphaNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Box-side twin of ToBlueSlider_ValueChanged.
		/// </summary>
		private void ToBlueNUD_ValueChanged(object sender, System.EventArgs ignore) {
			ToBlueSlider.Value = (int)ToBlueNUD.Value;
			if (ToLinkedCB.Checked) {
				ToGreenSlider.Value = ToBlueSlider.Value;
				ToGreenNUD.Value = ToBlueNUD.Value;
				ToRedSlider.Value = ToBlueSlider.Value;
				ToRedNUD.Value = ToBlueNUD.Value;
				ToAlphaSlider.Value = ToBlueSlider.Value;
				ToAlphaNUD.Value = ToBlueNUD.Value;
			}
			if (ToBlueNUD.Value < FromBlueNUD.Value) {
				FromBlueSlider.Value = ToBlueSlider.Value;
				FromBlueNUD.Value = ToBlueNUD.Value;
			}
			FinishTokenUpdate();
		}

		/// <summary>
		/// Enables only the From and To controls of the channels the selected source names.
		/// Disabled controls keep their values, and InitTokenFromDialog still reads every slider,
		/// so hidden channels are still written to the token. A linked change on an enabled channel
		/// can also alter a disabled one. Text matching no case leaves every Enabled state as it
		/// was.
		/// </summary>
		private void SourceComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
			switch (this.SourceComboBox.Text) {
				// All four channels are editable.
				case "RGBA":
					this.FromRedSlider.Enabled = true;
					this.FromRedNUD.Enabled = true;
					this.FromGreenSlider.Enabled = true;
					this.FromGreenNUD.Enabled = true;
					this.FromBlueSlider.Enabled = true;
					this.FromBlueNUD.Enabled = true;
					this.FromAlphaSlider.Enabled = true;
					this.FromAlphaNUD.Enabled = true;
					this.ToRedSlider.Enabled = true;
					this.ToRedNUD.Enabled = true;
					this.ToGreenSlider.Enabled = true;
					this.ToGreenNUD.Enabled = true;
					this.ToBlueSlider.Enabled = true;
					this.ToBlueNUD.Enabled = true;
					this.ToAlphaSlider.Enabled = true;
					this.ToAlphaNUD.Enabled = true;
					break;
				// Red, green and blue are editable, and both alpha controls are disabled.
				case "RGB":
					this.FromRedSlider.Enabled = true;
					this.FromRedNUD.Enabled = true;
					this.FromGreenSlider.Enabled = true;
					this.FromGreenNUD.Enabled = true;
					this.FromBlueSlider.Enabled = true;
					this.FromBlueNUD.Enabled = true;
					this.FromAlphaSlider.Enabled = false;
					this.FromAlphaNUD.Enabled = false;
					this.ToRedSlider.Enabled = true;
					this.ToRedNUD.Enabled = true;
					this.ToGreenSlider.Enabled = true;
					this.ToGreenNUD.Enabled = true;
					this.ToBlueSlider.Enabled = true;
					this.ToBlueNUD.Enabled = true;
					this.ToAlphaSlider.Enabled = false;
					this.ToAlphaNUD.Enabled = false;
					break;
				// Only the red pair is editable; the same single-channel pattern repeats for
				// green, blue and alpha below.
				case "Red":
					this.FromRedSlider.Enabled = true;
					this.FromRedNUD.Enabled = true;
					this.FromGreenSlider.Enabled = false;
					this.FromGreenNUD.Enabled = false;
					this.FromBlueSlider.Enabled = false;
					this.FromBlueNUD.Enabled = false;
					this.FromAlphaSlider.Enabled = false;
					this.FromAlphaNUD.Enabled = false;
					this.ToRedSlider.Enabled = true;
					this.ToRedNUD.Enabled = true;
					this.ToGreenSlider.Enabled = false;
					this.ToGreenNUD.Enabled = false;
					this.ToBlueSlider.Enabled = false;
					this.ToBlueNUD.Enabled = false;
					this.ToAlphaSlider.Enabled = false;
					this.ToAlphaNUD.Enabled = false;
					break;
				case "Green":
					this.FromRedSlider.Enabled = false;
					this.FromRedNUD.Enabled = false;
					this.FromGreenSlider.Enabled = true;
					this.FromGreenNUD.Enabled = true;
					this.FromBlueSlider.Enabled = false;
					this.FromBlueNUD.Enabled = false;
					this.FromAlphaSlider.Enabled = false;
					this.FromAlphaNUD.Enabled = false;
					this.ToRedSlider.Enabled = false;
					this.ToRedNUD.Enabled = false;
					this.ToGreenSlider.Enabled = true;
					this.ToGreenNUD.Enabled = true;
					this.ToBlueSlider.Enabled = false;
					this.ToBlueNUD.Enabled = false;
					this.ToAlphaSlider.Enabled = false;
					this.ToAlphaNUD.Enabled = false;
					break;
				case "Blue":
					this.FromRedSlider.Enabled = false;
					this.FromRedNUD.Enabled = false;
					this.FromGreenSlider.Enabled = false;
					this.FromGreenNUD.Enabled = false;
					this.FromBlueSlider.Enabled = true;
					this.FromBlueNUD.Enabled = true;
					this.FromAlphaSlider.Enabled = false;
					this.FromAlphaNUD.Enabled = false;
					this.ToRedSlider.Enabled = false;
					this.ToRedNUD.Enabled = false;
					this.ToGreenSlider.Enabled = false;
					this.ToGreenNUD.Enabled = false;
					this.ToBlueSlider.Enabled = true;
					this.ToBlueNUD.Enabled = true;
					this.ToAlphaSlider.Enabled = false;
					this.ToAlphaNUD.Enabled = false;
					break;
				// Only the alpha controls remain enabled; the color channels keep their last
				// values but cannot be edited directly.
				case "Alpha":
					this.FromRedSlider.Enabled = false;
					this.FromRedNUD.Enabled = false;
					this.FromGreenSlider.Enabled = false;
					this.FromGreenNUD.Enabled = false;
					this.FromBlueSlider.Enabled = false;
					this.FromBlueNUD.Enabled = false;
					this.FromAlphaSlider.Enabled = true;
					this.FromAlphaNUD.Enabled = true;
					this.ToRedSlider.Enabled = false;
					this.ToRedNUD.Enabled = false;
					this.ToGreenSlider.Enabled = false;
					this.ToGreenNUD.Enabled = false;
					this.ToBlueSlider.Enabled = false;
					this.ToBlueNUD.Enabled = false;
					this.ToAlphaSlider.Enabled = true;
					this.ToAlphaNUD.Enabled = true;
					break;
			}
		}
	}
}
