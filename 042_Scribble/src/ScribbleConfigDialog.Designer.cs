using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using FurBlur;

namespace Scribble
{
    partial class ScribbleConfigDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Random random;
        private byte randomSeed;
        private int suppressTokenUpdateCounter;

        public ScribbleConfigDialog()
        {
            InitializeComponent();
            this.suppressTokenUpdateCounter = 0;
            this.random = new Random();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScribbleConfigDialog));
            this.lengthMultUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxLengthSlider = new System.Windows.Forms.TrackBar();
            this.repCountUpDown = new System.Windows.Forms.NumericUpDown();
            this.repCountSlider = new System.Windows.Forms.TrackBar();
            this.presetCombo = new System.Windows.Forms.ComboBox();
            this.foreColourCombo = new System.Windows.Forms.ComboBox();
            this.backColourCombo = new System.Windows.Forms.ComboBox();
            this.crossHatchUpDown = new System.Windows.Forms.NumericUpDown();
            this.crossHatchSlider = new System.Windows.Forms.TrackBar();
            this.lengthToneUpDown = new System.Windows.Forms.NumericUpDown();
            this.lengthToneSlider = new System.Windows.Forms.TrackBar();
            this.toneFreqUpDown = new System.Windows.Forms.NumericUpDown();
            this.toneFreqSlider = new System.Windows.Forms.TrackBar();
            this.toneBandUpDown = new System.Windows.Forms.NumericUpDown();
            this.toneBandSlider = new System.Windows.Forms.TrackBar();
            this.angLightUpDown = new System.Windows.Forms.NumericUpDown();
            this.angLightSlider = new System.Windows.Forms.TrackBar();
            this.angDarkUpDown = new System.Windows.Forms.NumericUpDown();
            this.angDarkSlider = new System.Windows.Forms.TrackBar();
            this.humanizeUpDown = new System.Windows.Forms.NumericUpDown();
            this.humanizeSlider = new System.Windows.Forms.TrackBar();
            this.blurAmountUpDown = new System.Windows.Forms.NumericUpDown();
            this.blurAmountSlider = new System.Windows.Forms.TrackBar();
            this.lengthMultSlider = new System.Windows.Forms.TrackBar();
            this.tonePriorityCombo = new System.Windows.Forms.ComboBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.reseedBtn = new System.Windows.Forms.Button();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.HelpBtn = new System.Windows.Forms.Button();
            this.RepCountRestBtn = new System.Windows.Forms.Button();
            this.LengthMultRestBtn = new System.Windows.Forms.Button();
            this.CrossHatchRestBtn = new System.Windows.Forms.Button();
            this.LengthByToneRestBtn = new System.Windows.Forms.Button();
            this.FreqByToneRestBtn = new System.Windows.Forms.Button();
            this.ToneBandRestBtn = new System.Windows.Forms.Button();
            this.LiteTangResetBtn = new System.Windows.Forms.Button();
            this.DarkAngTResetBtn = new System.Windows.Forms.Button();
            this.HumanResetBtn = new System.Windows.Forms.Button();
            this.BlurTrailResetBtn = new System.Windows.Forms.Button();
            this.tonePriorityLabel = new FurBlur.HeaderLabel();
            this.blurAmountLabel = new FurBlur.HeaderLabel();
            this.humanizeLabel = new FurBlur.HeaderLabel();
            this.angDarkLabel = new FurBlur.HeaderLabel();
            this.angLightLabel = new FurBlur.HeaderLabel();
            this.toneBandLabel = new FurBlur.HeaderLabel();
            this.toneFreqLabel = new FurBlur.HeaderLabel();
            this.lengthToneLabel = new FurBlur.HeaderLabel();
            this.crossHatchLabel = new FurBlur.HeaderLabel();
            this.backColourLabel = new FurBlur.HeaderLabel();
            this.foreColourLabel = new FurBlur.HeaderLabel();
            this.lengthMultLabel = new FurBlur.HeaderLabel();
            this.repCountLabel = new FurBlur.HeaderLabel();
            this.presetStyleLabel = new FurBlur.HeaderLabel();
            ((System.ComponentModel.ISupportInitialize)(this.lengthMultUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxLengthSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repCountUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repCountSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crossHatchUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crossHatchSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lengthToneUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lengthToneSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneFreqUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneFreqSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneBandUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneBandSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.angLightUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.angLightSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.angDarkUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.angDarkSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.humanizeUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.humanizeSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.blurAmountUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.blurAmountSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lengthMultSlider)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lengthMultUpDown
            // 
            this.lengthMultUpDown.DecimalPlaces = 2;
            this.lengthMultUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.lengthMultUpDown.Location = new System.Drawing.Point(253, 212);
            this.lengthMultUpDown.Name = "lengthMultUpDown";
            this.lengthMultUpDown.Size = new System.Drawing.Size(58, 20);
            this.lengthMultUpDown.TabIndex = 18;
            this.lengthMultUpDown.ValueChanged += new System.EventHandler(this.lengthMultUpDown_ValueChanged);
            // 
            // maxLengthSlider
            // 
            this.maxLengthSlider.Location = new System.Drawing.Point(12, 222);
            this.maxLengthSlider.Maximum = 100;
            this.maxLengthSlider.Name = "maxLengthSlider";
            this.maxLengthSlider.Size = new System.Drawing.Size(235, 45);
            this.maxLengthSlider.TabIndex = 17;
            this.maxLengthSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // repCountUpDown
            // 
            this.repCountUpDown.DecimalPlaces = 2;
            this.repCountUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.repCountUpDown.Location = new System.Drawing.Point(253, 166);
            this.repCountUpDown.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.repCountUpDown.Name = "repCountUpDown";
            this.repCountUpDown.Size = new System.Drawing.Size(58, 20);
            this.repCountUpDown.TabIndex = 13;
            this.repCountUpDown.ValueChanged += new System.EventHandler(this.repCountUpDown_ValueChanged);
            // 
            // repCountSlider
            // 
            this.repCountSlider.Location = new System.Drawing.Point(12, 166);
            this.repCountSlider.Maximum = 200;
            this.repCountSlider.Name = "repCountSlider";
            this.repCountSlider.Size = new System.Drawing.Size(235, 45);
            this.repCountSlider.TabIndex = 12;
            this.repCountSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.repCountSlider.ValueChanged += new System.EventHandler(this.repCountSlider_ValueChanged);
            // 
            // presetCombo
            // 
            this.presetCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.presetCombo.FormattingEnabled = true;
            this.presetCombo.Items.AddRange(new object[] {
            "None",
            "Graphite pencils",
            "Coloured pencils",
            "Pen cross-hatching",
            "Scratch board"});
            this.presetCombo.Location = new System.Drawing.Point(12, 32);
            this.presetCombo.Name = "presetCombo";
            this.presetCombo.Size = new System.Drawing.Size(227, 21);
            this.presetCombo.TabIndex = 11;
            this.presetCombo.SelectedIndexChanged += new System.EventHandler(this.presetCombo_SelectedIndexChanged);
            // 
            // foreColourCombo
            // 
            this.foreColourCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.foreColourCombo.FormattingEnabled = true;
            this.foreColourCombo.Items.AddRange(new object[] {
            "Colours from tone band (coloured pencils)",
            "Source image",
            "Light source image",
            "Very light source image",
            "Dark source image",
            "Very dark source image",
            "Inverted source image",
            "Grays from tone band (graphite pencil)",
            "Grays from source image",
            "8 earth colours",
            "6 rainbow colours",
            "Spectrum from tone",
            "Primary Color",
            "Black",
            "Dark-Gray",
            "Mid-Gray",
            "White",
            "Secondary Color",
            "Transparent"});
            this.foreColourCombo.Location = new System.Drawing.Point(12, 126);
            this.foreColourCombo.Name = "foreColourCombo";
            this.foreColourCombo.Size = new System.Drawing.Size(299, 21);
            this.foreColourCombo.TabIndex = 19;
            this.foreColourCombo.SelectedIndexChanged += new System.EventHandler(this.foreColourCombo_SelectedIndexChanged);
            // 
            // backColourCombo
            // 
            this.backColourCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.backColourCombo.FormattingEnabled = true;
            this.backColourCombo.Items.AddRange(new object[] {
            "Mid-Grey",
            "Primary Colour",
            "Black",
            "Dark-Gray",
            "Light-Gray",
            "White",
            "Beige",
            "Red ochre",
            "Secondary Colour",
            "Source Image",
            "Transparent"});
            this.backColourCombo.Location = new System.Drawing.Point(12, 79);
            this.backColourCombo.Name = "backColourCombo";
            this.backColourCombo.Size = new System.Drawing.Size(299, 21);
            this.backColourCombo.TabIndex = 21;
            this.backColourCombo.SelectedIndexChanged += new System.EventHandler(this.backColourCombo_SelectedIndexChanged);
            // 
            // crossHatchUpDown
            // 
            this.crossHatchUpDown.DecimalPlaces = 2;
            this.crossHatchUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.crossHatchUpDown.Location = new System.Drawing.Point(253, 258);
            this.crossHatchUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.crossHatchUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.crossHatchUpDown.Name = "crossHatchUpDown";
            this.crossHatchUpDown.Size = new System.Drawing.Size(58, 20);
            this.crossHatchUpDown.TabIndex = 25;
            this.crossHatchUpDown.ValueChanged += new System.EventHandler(this.crossHatchUpDown_ValueChanged);
            // 
            // crossHatchSlider
            // 
            this.crossHatchSlider.Location = new System.Drawing.Point(12, 258);
            this.crossHatchSlider.Maximum = 100;
            this.crossHatchSlider.Minimum = -100;
            this.crossHatchSlider.Name = "crossHatchSlider";
            this.crossHatchSlider.Size = new System.Drawing.Size(235, 45);
            this.crossHatchSlider.TabIndex = 24;
            this.crossHatchSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.crossHatchSlider.ValueChanged += new System.EventHandler(this.crossHatchSlider_ValueChanged);
            // 
            // lengthToneUpDown
            // 
            this.lengthToneUpDown.DecimalPlaces = 2;
            this.lengthToneUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.lengthToneUpDown.Location = new System.Drawing.Point(253, 304);
            this.lengthToneUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.lengthToneUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.lengthToneUpDown.Name = "lengthToneUpDown";
            this.lengthToneUpDown.Size = new System.Drawing.Size(58, 20);
            this.lengthToneUpDown.TabIndex = 28;
            this.lengthToneUpDown.ValueChanged += new System.EventHandler(this.lengthToneUpDown_ValueChanged);
            // 
            // lengthToneSlider
            // 
            this.lengthToneSlider.Location = new System.Drawing.Point(12, 304);
            this.lengthToneSlider.Maximum = 100;
            this.lengthToneSlider.Minimum = -100;
            this.lengthToneSlider.Name = "lengthToneSlider";
            this.lengthToneSlider.Size = new System.Drawing.Size(235, 45);
            this.lengthToneSlider.TabIndex = 27;
            this.lengthToneSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.lengthToneSlider.ValueChanged += new System.EventHandler(this.lengthToneSlider_ValueChanged);
            // 
            // toneFreqUpDown
            // 
            this.toneFreqUpDown.DecimalPlaces = 2;
            this.toneFreqUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.toneFreqUpDown.Location = new System.Drawing.Point(253, 350);
            this.toneFreqUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toneFreqUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.toneFreqUpDown.Name = "toneFreqUpDown";
            this.toneFreqUpDown.Size = new System.Drawing.Size(58, 20);
            this.toneFreqUpDown.TabIndex = 31;
            this.toneFreqUpDown.ValueChanged += new System.EventHandler(this.toneFreqUpDown_ValueChanged);
            // 
            // toneFreqSlider
            // 
            this.toneFreqSlider.Location = new System.Drawing.Point(12, 350);
            this.toneFreqSlider.Maximum = 100;
            this.toneFreqSlider.Minimum = -100;
            this.toneFreqSlider.Name = "toneFreqSlider";
            this.toneFreqSlider.Size = new System.Drawing.Size(235, 45);
            this.toneFreqSlider.TabIndex = 30;
            this.toneFreqSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.toneFreqSlider.ValueChanged += new System.EventHandler(this.toneFreqSlider_ValueChanged);
            // 
            // toneBandUpDown
            // 
            this.toneBandUpDown.Location = new System.Drawing.Point(253, 391);
            this.toneBandUpDown.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.toneBandUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.toneBandUpDown.Name = "toneBandUpDown";
            this.toneBandUpDown.Size = new System.Drawing.Size(58, 20);
            this.toneBandUpDown.TabIndex = 33;
            this.toneBandUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.toneBandUpDown.ValueChanged += new System.EventHandler(this.toneBandUpDown_ValueChanged);
            // 
            // toneBandSlider
            // 
            this.toneBandSlider.Location = new System.Drawing.Point(12, 391);
            this.toneBandSlider.Maximum = 32;
            this.toneBandSlider.Minimum = 2;
            this.toneBandSlider.Name = "toneBandSlider";
            this.toneBandSlider.Size = new System.Drawing.Size(235, 45);
            this.toneBandSlider.TabIndex = 32;
            this.toneBandSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.toneBandSlider.Value = 2;
            this.toneBandSlider.ValueChanged += new System.EventHandler(this.toneBandSlider_ValueChanged);
            // 
            // angLightUpDown
            // 
            this.angLightUpDown.DecimalPlaces = 2;
            this.angLightUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.angLightUpDown.Location = new System.Drawing.Point(253, 437);
            this.angLightUpDown.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
            this.angLightUpDown.Name = "angLightUpDown";
            this.angLightUpDown.Size = new System.Drawing.Size(58, 20);
            this.angLightUpDown.TabIndex = 37;
            this.angLightUpDown.ValueChanged += new System.EventHandler(this.angLightUpDown_ValueChanged);
            // 
            // angLightSlider
            // 
            this.angLightSlider.Location = new System.Drawing.Point(12, 437);
            this.angLightSlider.Maximum = 180;
            this.angLightSlider.Name = "angLightSlider";
            this.angLightSlider.Size = new System.Drawing.Size(235, 45);
            this.angLightSlider.TabIndex = 36;
            this.angLightSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.angLightSlider.ValueChanged += new System.EventHandler(this.angLightSlider_ValueChanged);
            // 
            // angDarkUpDown
            // 
            this.angDarkUpDown.DecimalPlaces = 2;
            this.angDarkUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.angDarkUpDown.Location = new System.Drawing.Point(253, 483);
            this.angDarkUpDown.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
            this.angDarkUpDown.Name = "angDarkUpDown";
            this.angDarkUpDown.Size = new System.Drawing.Size(58, 20);
            this.angDarkUpDown.TabIndex = 40;
            this.angDarkUpDown.ValueChanged += new System.EventHandler(this.angDarkUpDown_ValueChanged);
            // 
            // angDarkSlider
            // 
            this.angDarkSlider.Location = new System.Drawing.Point(12, 483);
            this.angDarkSlider.Maximum = 180;
            this.angDarkSlider.Name = "angDarkSlider";
            this.angDarkSlider.Size = new System.Drawing.Size(235, 45);
            this.angDarkSlider.TabIndex = 39;
            this.angDarkSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.angDarkSlider.ValueChanged += new System.EventHandler(this.angDarkSlider_ValueChanged);
            // 
            // humanizeUpDown
            // 
            this.humanizeUpDown.DecimalPlaces = 2;
            this.humanizeUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.humanizeUpDown.Location = new System.Drawing.Point(253, 529);
            this.humanizeUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.humanizeUpDown.Name = "humanizeUpDown";
            this.humanizeUpDown.Size = new System.Drawing.Size(58, 20);
            this.humanizeUpDown.TabIndex = 43;
            this.humanizeUpDown.ValueChanged += new System.EventHandler(this.humanizeUpDown_ValueChanged);
            // 
            // humanizeSlider
            // 
            this.humanizeSlider.Location = new System.Drawing.Point(12, 529);
            this.humanizeSlider.Maximum = 100;
            this.humanizeSlider.Name = "humanizeSlider";
            this.humanizeSlider.Size = new System.Drawing.Size(235, 45);
            this.humanizeSlider.TabIndex = 42;
            this.humanizeSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.humanizeSlider.ValueChanged += new System.EventHandler(this.humanizeSlider_ValueChanged);
            // 
            // blurAmountUpDown
            // 
            this.blurAmountUpDown.DecimalPlaces = 2;
            this.blurAmountUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.blurAmountUpDown.Location = new System.Drawing.Point(253, 575);
            this.blurAmountUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.blurAmountUpDown.Name = "blurAmountUpDown";
            this.blurAmountUpDown.Size = new System.Drawing.Size(58, 20);
            this.blurAmountUpDown.TabIndex = 45;
            this.blurAmountUpDown.ValueChanged += new System.EventHandler(this.blurAmountUpDown_ValueChanged);
            // 
            // blurAmountSlider
            // 
            this.blurAmountSlider.LargeChange = 25;
            this.blurAmountSlider.Location = new System.Drawing.Point(12, 575);
            this.blurAmountSlider.Maximum = 100;
            this.blurAmountSlider.Name = "blurAmountSlider";
            this.blurAmountSlider.Size = new System.Drawing.Size(235, 45);
            this.blurAmountSlider.SmallChange = 5;
            this.blurAmountSlider.TabIndex = 44;
            this.blurAmountSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.blurAmountSlider.ValueChanged += new System.EventHandler(this.blurAmountSlider_ValueChanged);
            // 
            // lengthMultSlider
            // 
            this.lengthMultSlider.Location = new System.Drawing.Point(12, 207);
            this.lengthMultSlider.Maximum = 100;
            this.lengthMultSlider.Name = "lengthMultSlider";
            this.lengthMultSlider.Size = new System.Drawing.Size(235, 45);
            this.lengthMultSlider.TabIndex = 17;
            this.lengthMultSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.lengthMultSlider.ValueChanged += new System.EventHandler(this.lengthMultSlider_ValueChanged);
            // 
            // tonePriorityCombo
            // 
            this.tonePriorityCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tonePriorityCombo.FormattingEnabled = true;
            this.tonePriorityCombo.Items.AddRange(new object[] {
            "None",
            "Dark over light (background must be light)",
            "Light over dark (background must be dark)"});
            this.tonePriorityCombo.Location = new System.Drawing.Point(12, 621);
            this.tonePriorityCombo.Name = "tonePriorityCombo";
            this.tonePriorityCombo.Size = new System.Drawing.Size(299, 21);
            this.tonePriorityCombo.TabIndex = 47;
            this.tonePriorityCombo.SelectedIndexChanged += new System.EventHandler(this.tonePriorityCombo_SelectedIndexChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 699);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(346, 22);
            this.statusStrip1.TabIndex = 49;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(253, 673);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(85, 23);
            this.cancelBtn.TabIndex = 50;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(162, 673);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(85, 23);
            this.okBtn.TabIndex = 51;
            this.okBtn.Text = "Ok";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // reseedBtn
            // 
            this.reseedBtn.Location = new System.Drawing.Point(12, 673);
            this.reseedBtn.Name = "reseedBtn";
            this.reseedBtn.Size = new System.Drawing.Size(75, 23);
            this.reseedBtn.TabIndex = 52;
            this.reseedBtn.Text = "Reseed";
            this.reseedBtn.UseVisualStyleBackColor = true;
            this.reseedBtn.Click += new System.EventHandler(this.reseedBtn_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(89, 19);
            this.toolStripDropDownButton1.Text = "XML Settings";
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Image = global::Scribble.Properties.Resources.openHS;
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(109, 22);
            this.loadToolStripMenuItem.Text = "Load...";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Image = global::Scribble.Properties.Resources.saveHS;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(109, 22);
            this.saveToolStripMenuItem.Text = "Save...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "XML Files (*.xml) | *.xml";
            this.openFileDialog1.Title = "Load settings";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "XML Files (*.xml) | *.xml";
            this.saveFileDialog1.Title = "Save settings";
            // 
            // HelpBtn
            // 
            this.HelpBtn.Location = new System.Drawing.Point(253, 30);
            this.HelpBtn.Name = "HelpBtn";
            this.HelpBtn.Size = new System.Drawing.Size(58, 23);
            this.HelpBtn.TabIndex = 63;
            this.HelpBtn.Text = "Help";
            this.HelpBtn.UseVisualStyleBackColor = true;
            this.HelpBtn.Click += new System.EventHandler(this.HelpBtn_Click);
            // 
            // RepCountRestBtn
            // 
            this.RepCountRestBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.RepCountRestBtn.Location = new System.Drawing.Point(318, 166);
            this.RepCountRestBtn.Name = "RepCountRestBtn";
            this.RepCountRestBtn.Size = new System.Drawing.Size(20, 20);
            this.RepCountRestBtn.TabIndex = 53;
            this.RepCountRestBtn.UseVisualStyleBackColor = true;
            this.RepCountRestBtn.Click += new System.EventHandler(this.RepCountRestBtn_Click);
            // 
            // LengthMultRestBtn
            // 
            this.LengthMultRestBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.LengthMultRestBtn.Location = new System.Drawing.Point(318, 212);
            this.LengthMultRestBtn.Name = "LengthMultRestBtn";
            this.LengthMultRestBtn.Size = new System.Drawing.Size(20, 20);
            this.LengthMultRestBtn.TabIndex = 54;
            this.LengthMultRestBtn.UseVisualStyleBackColor = true;
            this.LengthMultRestBtn.Click += new System.EventHandler(this.LengthMultRestBtn_Click);
            // 
            // CrossHatchRestBtn
            // 
            this.CrossHatchRestBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.CrossHatchRestBtn.Location = new System.Drawing.Point(318, 258);
            this.CrossHatchRestBtn.Name = "CrossHatchRestBtn";
            this.CrossHatchRestBtn.Size = new System.Drawing.Size(20, 20);
            this.CrossHatchRestBtn.TabIndex = 55;
            this.CrossHatchRestBtn.UseVisualStyleBackColor = true;
            this.CrossHatchRestBtn.Click += new System.EventHandler(this.CrossHatchRestBtn_Click);
            // 
            // LengthByToneRestBtn
            // 
            this.LengthByToneRestBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.LengthByToneRestBtn.Location = new System.Drawing.Point(318, 304);
            this.LengthByToneRestBtn.Name = "LengthByToneRestBtn";
            this.LengthByToneRestBtn.Size = new System.Drawing.Size(20, 20);
            this.LengthByToneRestBtn.TabIndex = 56;
            this.LengthByToneRestBtn.UseVisualStyleBackColor = true;
            this.LengthByToneRestBtn.Click += new System.EventHandler(this.LengthByToneRestBtn_Click);
            // 
            // FreqByToneRestBtn
            // 
            this.FreqByToneRestBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.FreqByToneRestBtn.Location = new System.Drawing.Point(318, 350);
            this.FreqByToneRestBtn.Name = "FreqByToneRestBtn";
            this.FreqByToneRestBtn.Size = new System.Drawing.Size(20, 20);
            this.FreqByToneRestBtn.TabIndex = 57;
            this.FreqByToneRestBtn.UseVisualStyleBackColor = true;
            this.FreqByToneRestBtn.Click += new System.EventHandler(this.FreqByToneRestBtn_Click);
            // 
            // ToneBandRestBtn
            // 
            this.ToneBandRestBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.ToneBandRestBtn.Location = new System.Drawing.Point(318, 391);
            this.ToneBandRestBtn.Name = "ToneBandRestBtn";
            this.ToneBandRestBtn.Size = new System.Drawing.Size(20, 20);
            this.ToneBandRestBtn.TabIndex = 58;
            this.ToneBandRestBtn.UseVisualStyleBackColor = true;
            this.ToneBandRestBtn.Click += new System.EventHandler(this.ToneBandRestBtn_Click);
            // 
            // LiteTangResetBtn
            // 
            this.LiteTangResetBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.LiteTangResetBtn.Location = new System.Drawing.Point(318, 437);
            this.LiteTangResetBtn.Name = "LiteTangResetBtn";
            this.LiteTangResetBtn.Size = new System.Drawing.Size(20, 20);
            this.LiteTangResetBtn.TabIndex = 59;
            this.LiteTangResetBtn.UseVisualStyleBackColor = true;
            this.LiteTangResetBtn.Click += new System.EventHandler(this.LiteTangResetBtn_Click);
            // 
            // DarkAngTResetBtn
            // 
            this.DarkAngTResetBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.DarkAngTResetBtn.Location = new System.Drawing.Point(318, 483);
            this.DarkAngTResetBtn.Name = "DarkAngTResetBtn";
            this.DarkAngTResetBtn.Size = new System.Drawing.Size(20, 20);
            this.DarkAngTResetBtn.TabIndex = 60;
            this.DarkAngTResetBtn.UseVisualStyleBackColor = true;
            this.DarkAngTResetBtn.Click += new System.EventHandler(this.DarkAngTResetBtn_Click);
            // 
            // HumanResetBtn
            // 
            this.HumanResetBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.HumanResetBtn.Location = new System.Drawing.Point(318, 529);
            this.HumanResetBtn.Name = "HumanResetBtn";
            this.HumanResetBtn.Size = new System.Drawing.Size(20, 20);
            this.HumanResetBtn.TabIndex = 61;
            this.HumanResetBtn.UseVisualStyleBackColor = true;
            this.HumanResetBtn.Click += new System.EventHandler(this.HumanResetBtn_Click);
            // 
            // BlurTrailResetBtn
            // 
            this.BlurTrailResetBtn.Image = global::Scribble.Properties.Resources.ResetIconScreenshot;
            this.BlurTrailResetBtn.Location = new System.Drawing.Point(318, 575);
            this.BlurTrailResetBtn.Name = "BlurTrailResetBtn";
            this.BlurTrailResetBtn.Size = new System.Drawing.Size(20, 20);
            this.BlurTrailResetBtn.TabIndex = 62;
            this.BlurTrailResetBtn.UseVisualStyleBackColor = true;
            this.BlurTrailResetBtn.Click += new System.EventHandler(this.BlurTrailResetBtn_Click);
            // 
            // tonePriorityLabel
            // 
            this.tonePriorityLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.tonePriorityLabel.Location = new System.Drawing.Point(12, 601);
            this.tonePriorityLabel.Name = "tonePriorityLabel";
            this.tonePriorityLabel.Size = new System.Drawing.Size(299, 14);
            this.tonePriorityLabel.TabIndex = 48;
            this.tonePriorityLabel.TabStop = false;
            this.tonePriorityLabel.Text = "Tone priority";
            // 
            // blurAmountLabel
            // 
            this.blurAmountLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.blurAmountLabel.Location = new System.Drawing.Point(12, 555);
            this.blurAmountLabel.Name = "blurAmountLabel";
            this.blurAmountLabel.Size = new System.Drawing.Size(299, 14);
            this.blurAmountLabel.TabIndex = 46;
            this.blurAmountLabel.TabStop = false;
            this.blurAmountLabel.Text = "Blur..............................................................Trail";
            // 
            // humanizeLabel
            // 
            this.humanizeLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.humanizeLabel.Location = new System.Drawing.Point(12, 509);
            this.humanizeLabel.Name = "humanizeLabel";
            this.humanizeLabel.Size = new System.Drawing.Size(299, 14);
            this.humanizeLabel.TabIndex = 41;
            this.humanizeLabel.TabStop = false;
            this.humanizeLabel.Text = "Humanize - randomly vary shading angles";
            // 
            // angDarkLabel
            // 
            this.angDarkLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.angDarkLabel.Location = new System.Drawing.Point(12, 463);
            this.angDarkLabel.Name = "angDarkLabel";
            this.angDarkLabel.Size = new System.Drawing.Size(299, 14);
            this.angDarkLabel.TabIndex = 38;
            this.angDarkLabel.TabStop = false;
            this.angDarkLabel.Text = "Angle of darkest tone";
            // 
            // angLightLabel
            // 
            this.angLightLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.angLightLabel.Location = new System.Drawing.Point(12, 417);
            this.angLightLabel.Name = "angLightLabel";
            this.angLightLabel.Size = new System.Drawing.Size(299, 14);
            this.angLightLabel.TabIndex = 35;
            this.angLightLabel.TabStop = false;
            this.angLightLabel.Text = "Angle of lightest tone";
            // 
            // toneBandLabel
            // 
            this.toneBandLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.toneBandLabel.Location = new System.Drawing.Point(12, 376);
            this.toneBandLabel.Name = "toneBandLabel";
            this.toneBandLabel.Size = new System.Drawing.Size(299, 14);
            this.toneBandLabel.TabIndex = 34;
            this.toneBandLabel.TabStop = false;
            this.toneBandLabel.Text = "Number of \'tone bands\'";
            // 
            // toneFreqLabel
            // 
            this.toneFreqLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.toneFreqLabel.Location = new System.Drawing.Point(12, 330);
            this.toneFreqLabel.Name = "toneFreqLabel";
            this.toneFreqLabel.Size = new System.Drawing.Size(299, 14);
            this.toneFreqLabel.TabIndex = 29;
            this.toneFreqLabel.TabStop = false;
            this.toneFreqLabel.Text = "Dark................frequency by tone...............Light";
            // 
            // lengthToneLabel
            // 
            this.lengthToneLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lengthToneLabel.Location = new System.Drawing.Point(12, 284);
            this.lengthToneLabel.Name = "lengthToneLabel";
            this.lengthToneLabel.Size = new System.Drawing.Size(299, 14);
            this.lengthToneLabel.TabIndex = 26;
            this.lengthToneLabel.TabStop = false;
            this.lengthToneLabel.Text = "Dark..................length by tone...................Light";
            // 
            // crossHatchLabel
            // 
            this.crossHatchLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.crossHatchLabel.Location = new System.Drawing.Point(12, 238);
            this.crossHatchLabel.Name = "crossHatchLabel";
            this.crossHatchLabel.Size = new System.Drawing.Size(299, 14);
            this.crossHatchLabel.TabIndex = 23;
            this.crossHatchLabel.TabStop = false;
            this.crossHatchLabel.Text = "Dark..................cross-hatching...................Light";
            // 
            // backColourLabel
            // 
            this.backColourLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.backColourLabel.Location = new System.Drawing.Point(12, 59);
            this.backColourLabel.Name = "backColourLabel";
            this.backColourLabel.Size = new System.Drawing.Size(299, 14);
            this.backColourLabel.TabIndex = 22;
            this.backColourLabel.TabStop = false;
            this.backColourLabel.Text = "Background colour";
            // 
            // foreColourLabel
            // 
            this.foreColourLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.foreColourLabel.Location = new System.Drawing.Point(12, 106);
            this.foreColourLabel.Name = "foreColourLabel";
            this.foreColourLabel.Size = new System.Drawing.Size(299, 14);
            this.foreColourLabel.TabIndex = 20;
            this.foreColourLabel.TabStop = false;
            this.foreColourLabel.Text = "Foreground colour";
            // 
            // lengthMultLabel
            // 
            this.lengthMultLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lengthMultLabel.Location = new System.Drawing.Point(12, 192);
            this.lengthMultLabel.Name = "lengthMultLabel";
            this.lengthMultLabel.Size = new System.Drawing.Size(299, 14);
            this.lengthMultLabel.TabIndex = 16;
            this.lengthMultLabel.TabStop = false;
            this.lengthMultLabel.Text = "Length multiplier";
            // 
            // repCountLabel
            // 
            this.repCountLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.repCountLabel.Location = new System.Drawing.Point(12, 148);
            this.repCountLabel.Name = "repCountLabel";
            this.repCountLabel.Size = new System.Drawing.Size(299, 14);
            this.repCountLabel.TabIndex = 15;
            this.repCountLabel.TabStop = false;
            this.repCountLabel.Text = "Rep Count";
            // 
            // presetStyleLabel
            // 
            this.presetStyleLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.presetStyleLabel.Location = new System.Drawing.Point(12, 12);
            this.presetStyleLabel.Name = "presetStyleLabel";
            this.presetStyleLabel.Size = new System.Drawing.Size(299, 14);
            this.presetStyleLabel.TabIndex = 14;
            this.presetStyleLabel.TabStop = false;
            this.presetStyleLabel.Text = "Preset style";
            // 
            // ScribbleConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 721);
            this.Controls.Add(this.HelpBtn);
            this.Controls.Add(this.BlurTrailResetBtn);
            this.Controls.Add(this.HumanResetBtn);
            this.Controls.Add(this.DarkAngTResetBtn);
            this.Controls.Add(this.LiteTangResetBtn);
            this.Controls.Add(this.ToneBandRestBtn);
            this.Controls.Add(this.FreqByToneRestBtn);
            this.Controls.Add(this.LengthByToneRestBtn);
            this.Controls.Add(this.CrossHatchRestBtn);
            this.Controls.Add(this.LengthMultRestBtn);
            this.Controls.Add(this.RepCountRestBtn);
            this.Controls.Add(this.reseedBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tonePriorityLabel);
            this.Controls.Add(this.tonePriorityCombo);
            this.Controls.Add(this.blurAmountLabel);
            this.Controls.Add(this.blurAmountUpDown);
            this.Controls.Add(this.blurAmountSlider);
            this.Controls.Add(this.humanizeUpDown);
            this.Controls.Add(this.humanizeSlider);
            this.Controls.Add(this.humanizeLabel);
            this.Controls.Add(this.angDarkUpDown);
            this.Controls.Add(this.angDarkSlider);
            this.Controls.Add(this.angDarkLabel);
            this.Controls.Add(this.angLightUpDown);
            this.Controls.Add(this.angLightSlider);
            this.Controls.Add(this.angLightLabel);
            this.Controls.Add(this.toneBandLabel);
            this.Controls.Add(this.toneBandUpDown);
            this.Controls.Add(this.toneBandSlider);
            this.Controls.Add(this.toneFreqUpDown);
            this.Controls.Add(this.toneFreqSlider);
            this.Controls.Add(this.toneFreqLabel);
            this.Controls.Add(this.lengthToneUpDown);
            this.Controls.Add(this.lengthToneSlider);
            this.Controls.Add(this.lengthToneLabel);
            this.Controls.Add(this.crossHatchUpDown);
            this.Controls.Add(this.crossHatchSlider);
            this.Controls.Add(this.crossHatchLabel);
            this.Controls.Add(this.backColourLabel);
            this.Controls.Add(this.backColourCombo);
            this.Controls.Add(this.foreColourLabel);
            this.Controls.Add(this.lengthMultUpDown);
            this.Controls.Add(this.foreColourCombo);
            this.Controls.Add(this.lengthMultSlider);
            this.Controls.Add(this.maxLengthSlider);
            this.Controls.Add(this.lengthMultLabel);
            this.Controls.Add(this.repCountLabel);
            this.Controls.Add(this.presetStyleLabel);
            this.Controls.Add(this.repCountUpDown);
            this.Controls.Add(this.repCountSlider);
            this.Controls.Add(this.presetCombo);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "ScribbleConfigDialog";
            this.Text = "Scribble                             July 2014     Sam Sample/Pat Placeholder";
            this.Controls.SetChildIndex(this.presetCombo, 0);
            this.Controls.SetChildIndex(this.repCountSlider, 0);
            this.Controls.SetChildIndex(this.repCountUpDown, 0);
            this.Controls.SetChildIndex(this.presetStyleLabel, 0);
            this.Controls.SetChildIndex(this.repCountLabel, 0);
            this.Controls.SetChildIndex(this.lengthMultLabel, 0);
            this.Controls.SetChildIndex(this.maxLengthSlider, 0);
            this.Controls.SetChildIndex(this.lengthMultSlider, 0);
            this.Controls.SetChildIndex(this.foreColourCombo, 0);
            this.Controls.SetChildIndex(this.lengthMultUpDown, 0);
            this.Controls.SetChildIndex(this.foreColourLabel, 0);
            this.Controls.SetChildIndex(this.backColourCombo, 0);
            this.Controls.SetChildIndex(this.backColourLabel, 0);
            this.Controls.SetChildIndex(this.crossHatchLabel, 0);
            this.Controls.SetChildIndex(this.crossHatchSlider, 0);
            this.Controls.SetChildIndex(this.crossHatchUpDown, 0);
            this.Controls.SetChildIndex(this.lengthToneLabel, 0);
            this.Controls.SetChildIndex(this.lengthToneSlider, 0);
            this.Controls.SetChildIndex(this.lengthToneUpDown, 0);
            this.Controls.SetChildIndex(this.toneFreqLabel, 0);
            this.Controls.SetChildIndex(this.toneFreqSlider, 0);
            this.Controls.SetChildIndex(this.toneFreqUpDown, 0);
            this.Controls.SetChildIndex(this.toneBandSlider, 0);
            this.Controls.SetChildIndex(this.toneBandUpDown, 0);
            this.Controls.SetChildIndex(this.toneBandLabel, 0);
            this.Controls.SetChildIndex(this.angLightLabel, 0);
            this.Controls.SetChildIndex(this.angLightSlider, 0);
            this.Controls.SetChildIndex(this.angLightUpDown, 0);
            this.Controls.SetChildIndex(this.angDarkLabel, 0);
            this.Controls.SetChildIndex(this.angDarkSlider, 0);
            this.Controls.SetChildIndex(this.angDarkUpDown, 0);
            this.Controls.SetChildIndex(this.humanizeLabel, 0);
            this.Controls.SetChildIndex(this.humanizeSlider, 0);
            this.Controls.SetChildIndex(this.humanizeUpDown, 0);
            this.Controls.SetChildIndex(this.blurAmountSlider, 0);
            this.Controls.SetChildIndex(this.blurAmountUpDown, 0);
            this.Controls.SetChildIndex(this.blurAmountLabel, 0);
            this.Controls.SetChildIndex(this.tonePriorityCombo, 0);
            this.Controls.SetChildIndex(this.tonePriorityLabel, 0);
            this.Controls.SetChildIndex(this.statusStrip1, 0);
            this.Controls.SetChildIndex(this.cancelBtn, 0);
            this.Controls.SetChildIndex(this.okBtn, 0);
            this.Controls.SetChildIndex(this.reseedBtn, 0);
            this.Controls.SetChildIndex(this.RepCountRestBtn, 0);
            this.Controls.SetChildIndex(this.LengthMultRestBtn, 0);
            this.Controls.SetChildIndex(this.CrossHatchRestBtn, 0);
            this.Controls.SetChildIndex(this.LengthByToneRestBtn, 0);
            this.Controls.SetChildIndex(this.FreqByToneRestBtn, 0);
            this.Controls.SetChildIndex(this.ToneBandRestBtn, 0);
            this.Controls.SetChildIndex(this.LiteTangResetBtn, 0);
            this.Controls.SetChildIndex(this.DarkAngTResetBtn, 0);
            this.Controls.SetChildIndex(this.HumanResetBtn, 0);
            this.Controls.SetChildIndex(this.BlurTrailResetBtn, 0);
            this.Controls.SetChildIndex(this.HelpBtn, 0);
            ((System.ComponentModel.ISupportInitialize)(this.lengthMultUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxLengthSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repCountUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repCountSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crossHatchUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crossHatchSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lengthToneUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lengthToneSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneFreqUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneFreqSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneBandUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toneBandSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.angLightUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.angLightSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.angDarkUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.angDarkSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.humanizeUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.humanizeSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.blurAmountUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.blurAmountSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lengthMultSlider)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
		private NumericUpDown lengthMultUpDown;
		private TrackBar maxLengthSlider;
		private HeaderLabel lengthMultLabel;
		private HeaderLabel repCountLabel;
		private HeaderLabel presetStyleLabel;
		private NumericUpDown repCountUpDown;
		private TrackBar repCountSlider;
		private ComboBox presetCombo;
		private HeaderLabel foreColourLabel;
		private ComboBox foreColourCombo;
		private HeaderLabel backColourLabel;
		private ComboBox backColourCombo;
		private NumericUpDown crossHatchUpDown;
		private TrackBar crossHatchSlider;
		private HeaderLabel crossHatchLabel;
		private NumericUpDown lengthToneUpDown;
		private TrackBar lengthToneSlider;
		private HeaderLabel lengthToneLabel;
		private NumericUpDown toneFreqUpDown;
		private TrackBar toneFreqSlider;
		private HeaderLabel toneFreqLabel;
		private HeaderLabel toneBandLabel;
		private NumericUpDown toneBandUpDown;
		private TrackBar toneBandSlider;
		private NumericUpDown angLightUpDown;
		private TrackBar angLightSlider;
		private HeaderLabel angLightLabel;
		private NumericUpDown angDarkUpDown;
		private TrackBar angDarkSlider;
		private HeaderLabel angDarkLabel;
		private NumericUpDown humanizeUpDown;
		private TrackBar humanizeSlider;
		private HeaderLabel humanizeLabel;
		private HeaderLabel blurAmountLabel;
		private NumericUpDown blurAmountUpDown;
		private TrackBar blurAmountSlider;
		private TrackBar lengthMultSlider;
		private HeaderLabel tonePriorityLabel;
		private ComboBox tonePriorityCombo;
		private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button reseedBtn;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button RepCountRestBtn;
        private System.Windows.Forms.Button LengthMultRestBtn;
        private System.Windows.Forms.Button CrossHatchRestBtn;
        private System.Windows.Forms.Button LengthByToneRestBtn;
        private System.Windows.Forms.Button FreqByToneRestBtn;
        private System.Windows.Forms.Button ToneBandRestBtn;
        private System.Windows.Forms.Button LiteTangResetBtn;
        private System.Windows.Forms.Button DarkAngTResetBtn;
        private System.Windows.Forms.Button HumanResetBtn;
        private System.Windows.Forms.Button BlurTrailResetBtn;
        private System.Windows.Forms.Button HelpBtn;


    }
}
