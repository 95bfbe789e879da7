/*
 * Paint.NET configuration dialog for a rounded-rectangle effect. It lets the user set eight corner
 * radius components, fill and outline brushes (primary, secondary or linear gradient, with mode
 * and angle), brush width, fill overlap and antialiasing. Values flow from a RoundedRectangleToken
 * into the controls through InitDialogFromToken, and back through InitTokenFromDialog. Most
 * control events first refresh which controls are enabled and then call FinishTokenUpdateDelayed,
 * which starts or restarts a one-shot 100 ms thread-pool timer; when it fires, the work is
 * marshalled to the UI thread, the radius scaling indicators are refreshed and FinishTokenUpdate
 * is called, so a burst of edits yields one update. A cache of per-corner radius strings lets the
 * dialog switch between one common radius and independent radii without losing what was typed.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelriRio.Effects.RoundedRectangle
{
    /// <summary>
    /// Form derived from Paint.NET's EffectConfigDialog; the base class holds the token
    /// (theEffectToken / EffectToken) and calls the InitialInitToken, InitTokenFromDialog and
    /// InitDialogFromToken overrides below.
    /// </summary>
    internal class RoundedRectangleDialog
        : EffectConfigDialog
    {
        /// <summary>
        /// Disposes the designer container, which owns toolTip1, only on explicit disposal, then
        /// lets the base form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            buttonCancel = new Button();
            buttonOK = new Button();
            comboBoxFillLinearGradientMode = new ComboBox();
            toolTip1 = new ToolTip(components);
            comboBoxOutlineLinearGradientMode = new ComboBox();
            checkBoxTopLeft = new CheckBox();
            checkBoxTopRight = new CheckBox();
            checkBoxBottomRight = new CheckBox();
            checkBoxBottomLeft = new CheckBox();
            trackBarBrushWidth = new TrackBar();
            trackBarFillOverlap = new TrackBar();
            checkBoxAntialias = new CheckBox();
            checkBoxFill = new CheckBox();
            checkBoxOutline = new CheckBox();
            panel1 = new Panel();
            radioButtonFillPrimaryColour = new RadioButton();
            radioButtonFillSecondaryColour = new RadioButton();
            radioButtonFillLinearGradient = new RadioButton();
            radioButtonOutlineLinearGradient = new RadioButton();
            radioButtonOutlineSecondaryColour = new RadioButton();
            radioButtonOutlinePrimaryColour = new RadioButton();
            panel2 = new Panel();
            panel3 = new Panel();
            label1 = new Label();
            trackBarTop = new TrackBar();
            trackBarLeft = new TrackBar();
            trackBarBottom = new TrackBar();
            trackBarRight = new TrackBar();
            panelScalingTop = new Panel();
            panelScalingLeft = new Panel();
            panelScalingBottom = new Panel();
            panelScalingRight = new Panel();
            panelScalingKey = new Panel();
            labelScalingKey = new Label();
            checkBoxIndependentRadii = new CheckBox();
            buttonResetDefaults = new Button();
            trackBarFillBrushAngle = new TrackBar();
            trackBarOutlineBrushAngle = new TrackBar();
            buttonResetRadii = new Button();
            checkBoxShowOriginal = new CheckBox();
            filteredTextBoxFillOverlap = new FilteredTextBox();
            textBoxBrushWidth = new FilteredTextBox();
            textBoxOutlineBrushAngle = new FilteredTextBox();
            textBoxBottomRightY = new FilteredTextBox();
            textBoxBottomRightX = new FilteredTextBox();
            textBoxBottomLeftX = new FilteredTextBox();
            textBoxBottomLeftY = new FilteredTextBox();
            textBoxTopRightY = new FilteredTextBox();
            textBoxTopRightX = new FilteredTextBox();
            textBoxFillBrushAngle = new FilteredTextBox();
            textBoxTopLeftY = new FilteredTextBox();
            textBoxTopLeftX = new FilteredTextBox();
            ((System.ComponentModel.ISupportInitialize)trackBarBrushWidth)
                .BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBarFillOverlap)
                .BeginInit();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)trackBarTop).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBarLeft).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBarBottom)
                .BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBarRight)
                .BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBarFillBrushAngle)
                .BeginInit();
            ((System.ComponentModel.ISupportInitialize)
                    trackBarOutlineBrushAngle)
                .BeginInit();
            SuspendLayout();
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(628, 171);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 41;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            buttonOK.Location = new Point(547, 171);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 40;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            // 
            // comboBoxFillLinearGradientMode
            // 
            comboBoxFillLinearGradientMode
                .DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFillLinearGradientMode.FormattingEnabled = true;
            comboBoxFillLinearGradientMode
                .Items
                .AddRange(
                    new object[]
                    {
                        "Horizontal",
                        "Vertical",
                        "Forward Diagonal",
                        "Backward Diagonal",
                        "Angle"
                    });
            comboBoxFillLinearGradientMode.Location = new Point(527, 12);
            comboBoxFillLinearGradientMode.Name =
                "comboBoxFillLinearGradientMode";
            comboBoxFillLinearGradientMode.Size = new Size(121, 21);
            comboBoxFillLinearGradientMode.TabIndex = 25;
            toolTip1.SetToolTip(
                comboBoxFillLinearGradientMode,
                "Gradient mode");
            comboBoxFillLinearGradientMode
                .SelectedIndexChanged += new EventHandler(
                    comboBoxFillLinearGradientMode_SelectedIndexChanged);
            // 
            // comboBoxOutlineLinearGradientMode
            // 
            comboBoxOutlineLinearGradientMode
                .DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxOutlineLinearGradientMode.FormattingEnabled = true;
            comboBoxOutlineLinearGradientMode
                .Items
                .AddRange(
                    new object[]
                    {
                        "Horizontal",
                        "Vertical",
                        "Forward Diagonal",
                        "Backward Diagonal",
                        "Angle"
                    });
            comboBoxOutlineLinearGradientMode.Location = new Point(527, 65);
            comboBoxOutlineLinearGradientMode.Name =
                "comboBoxOutlineLinearGradientMode";
            comboBoxOutlineLinearGradientMode.Size = new Size(121, 21);
            comboBoxOutlineLinearGradientMode.TabIndex = 32;
            toolTip1.SetToolTip(
                comboBoxOutlineLinearGradientMode,
                "Gradient mode");
            comboBoxOutlineLinearGradientMode
                .SelectedIndexChanged += new EventHandler(
                    comboBoxOutlineLinearGradientMode_SelectedIndexChanged);
            // 
            // checkBoxTopLeft
            // 
            checkBoxTopLeft.AutoSize = true;
            checkBoxTopLeft.Location = new Point(52, 51);
            checkBoxTopLeft.Name = "checkBoxTopLeft";
            checkBoxTopLeft.Size = new Size(15, 14);
            checkBoxTopLeft.TabIndex = 5;
            toolTip1.SetToolTip(checkBoxTopLeft, "Synchronise corner radii");
            checkBoxTopLeft.UseVisualStyleBackColor = true;
            checkBoxTopLeft
                .CheckedChanged += new EventHandler(checkBoxTopLeft_CheckedChanged);
            // 
            // checkBoxTopRight
            // 
            checkBoxTopRight.AutoSize = true;
            checkBoxTopRight.Location = new Point(161, 51);
            checkBoxTopRight.Name = "checkBoxTopRight";
            checkBoxTopRight.Size = new Size(15, 14);
            checkBoxTopRight.TabIndex = 7;
            toolTip1.SetToolTip(
                checkBoxTopRight,
                "Synchronise corner radii");
            checkBoxTopRight.UseVisualStyleBackColor = true;
            checkBoxTopRight
                .CheckedChanged += new EventHandler(
                    checkBoxTopRight_CheckedChanged);
            // 
            // checkBoxBottomRight
            // 
            checkBoxBottomRight.AutoSize = true;
            checkBoxBottomRight.Location = new Point(161, 159);
            checkBoxBottomRight.Name = "checkBoxBottomRight";
            checkBoxBottomRight.Size = new Size(15, 14);
            checkBoxBottomRight.TabIndex = 19;
            toolTip1.SetToolTip(
                checkBoxBottomRight,
                "Synchronise corner radii");
            checkBoxBottomRight.UseVisualStyleBackColor = true;
            checkBoxBottomRight
                .CheckedChanged += new EventHandler(
                    checkBoxBottomRight_CheckedChanged);
            // 
            // checkBoxBottomLeft
            // 
            checkBoxBottomLeft.AutoSize = true;
            checkBoxBottomLeft.Location = new Point(52, 159);
            checkBoxBottomLeft.Name = "checkBoxBottomLeft";
            checkBoxBottomLeft.Size = new Size(15, 14);
            checkBoxBottomLeft.TabIndex = 17;
            toolTip1.SetToolTip(
                checkBoxBottomLeft,
                "Synchronise corner radii");
            checkBoxBottomLeft.UseVisualStyleBackColor = true;
            checkBoxBottomLeft
                .CheckedChanged += new EventHandler(
                    checkBoxBottomLeft_CheckedChanged);
            // 
            // trackBarBrushWidth
            // 
            trackBarBrushWidth.AutoSize = false;
            trackBarBrushWidth.LargeChange = 10;
            trackBarBrushWidth.Location = new Point(308, 92);
            trackBarBrushWidth.Maximum = 500;
            trackBarBrushWidth.Minimum = 1;
            trackBarBrushWidth.Name = "trackBarBrushWidth";
            trackBarBrushWidth.Size = new Size(158, 20);
            trackBarBrushWidth.TabIndex = 34;
            trackBarBrushWidth.TickStyle = TickStyle.None;
            toolTip1.SetToolTip(
                trackBarBrushWidth,
                "Brush width (supplementary)");
            trackBarBrushWidth.Value = 1;
            trackBarBrushWidth.Scroll += new EventHandler(
                trackBarBrushWidth_Scroll);
            // 
            // trackBarFillOverlap
            // 
            trackBarFillOverlap.AutoSize = false;
            trackBarFillOverlap.LargeChange = 10;
            trackBarFillOverlap.Location = new Point(308, 39);
            trackBarFillOverlap.Maximum = 500;
            trackBarFillOverlap.Name = "trackBarFillOverlap";
            trackBarFillOverlap.Size = new Size(79, 20);
            trackBarFillOverlap.TabIndex = 27;
            trackBarFillOverlap.TickStyle = TickStyle.None;
            toolTip1.SetToolTip(trackBarFillOverlap, "Fill overlap");
            trackBarFillOverlap.Value = 1;
            trackBarFillOverlap.Scroll += new EventHandler(
                trackBarFillOverlap_Scroll);
            // 
            // checkBoxAntialias
            // 
            checkBoxAntialias.AutoSize = true;
            checkBoxAntialias.Location = new Point(246, 117);
            checkBoxAntialias.Name = "checkBoxAntialias";
            checkBoxAntialias.Size = new Size(65, 17);
            checkBoxAntialias.TabIndex = 37;
            checkBoxAntialias.Text = "Antialias";
            checkBoxAntialias.UseVisualStyleBackColor = true;
            checkBoxAntialias
                .CheckedChanged += new EventHandler(
                    checkBoxAntialias_CheckedChanged);
            // 
            // checkBoxFill
            // 
            checkBoxFill.AutoSize = true;
            checkBoxFill.Location = new Point(246, 14);
            checkBoxFill.Name = "checkBoxFill";
            checkBoxFill.Size = new Size(38, 17);
            checkBoxFill.TabIndex = 23;
            checkBoxFill.Text = "Fill";
            checkBoxFill.UseVisualStyleBackColor = true;
            checkBoxFill.CheckedChanged += new EventHandler(
                checkBoxFill_CheckedChanged);
            // 
            // checkBoxOutline
            // 
            checkBoxOutline.AutoSize = true;
            checkBoxOutline.Location = new Point(246, 67);
            checkBoxOutline.Name = "checkBoxOutline";
            checkBoxOutline.Size = new Size(59, 17);
            checkBoxOutline.TabIndex = 30;
            checkBoxOutline.Text = "Outline";
            checkBoxOutline.UseVisualStyleBackColor = true;
            checkBoxOutline.CheckedChanged += new EventHandler(
                checkBoxOutline_CheckedChanged);
            // 
            // panel1
            // 
            panel1.BackColor = Color.Black;
            panel1.Location = new Point(73, 71);
            panel1.Margin = new Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new Size(82, 82);
            panel1.TabIndex = 10;
            // 
            // radioButtonFillPrimaryColour
            // 
            radioButtonFillPrimaryColour.AutoSize = true;
            radioButtonFillPrimaryColour.Location = new Point(0, 4);
            radioButtonFillPrimaryColour.Name = "radioButtonFillPrimaryColour";
            radioButtonFillPrimaryColour.Size = new Size(59, 17);
            radioButtonFillPrimaryColour.TabIndex = 0;
            radioButtonFillPrimaryColour.TabStop = true;
            radioButtonFillPrimaryColour.Text = "Primary";
            radioButtonFillPrimaryColour.UseVisualStyleBackColor = true;
            radioButtonFillPrimaryColour
                .CheckedChanged += new EventHandler(
                    radioButtonFillColour_CheckedChanged);
            // 
            // radioButtonFillSecondaryColour
            // 
            radioButtonFillSecondaryColour.AutoSize = true;
            radioButtonFillSecondaryColour.Location = new Point(65, 4);
            radioButtonFillSecondaryColour.Name =
                "radioButtonFillSecondaryColour";
            radioButtonFillSecondaryColour.Size = new Size(76, 17);
            radioButtonFillSecondaryColour.TabIndex = 1;
            radioButtonFillSecondaryColour.TabStop = true;
            radioButtonFillSecondaryColour.Text = "Secondary";
            radioButtonFillSecondaryColour.UseVisualStyleBackColor = true;
            radioButtonFillSecondaryColour
                .CheckedChanged += new EventHandler(
                    radioButtonFillColour_CheckedChanged);
            // 
            // radioButtonFillLinearGradient
            // 
            radioButtonFillLinearGradient.AutoSize = true;
            radioButtonFillLinearGradient.Location = new Point(147, 4);
            radioButtonFillLinearGradient.Name = "radioButtonFillLinearGradient";
            radioButtonFillLinearGradient.Size = new Size(65, 17);
            radioButtonFillLinearGradient.TabIndex = 2;
            radioButtonFillLinearGradient.TabStop = true;
            radioButtonFillLinearGradient.Text = "Gradient";
            radioButtonFillLinearGradient.UseVisualStyleBackColor = true;
            radioButtonFillLinearGradient
                .CheckedChanged += new EventHandler(
                    radioButtonFillColour_CheckedChanged);
            // 
            // radioButtonOutlineLinearGradient
            // 
            radioButtonOutlineLinearGradient.AutoSize = true;
            radioButtonOutlineLinearGradient.Location = new Point(147, 3);
            radioButtonOutlineLinearGradient.Name =
                "radioButtonOutlineLinearGradient";
            radioButtonOutlineLinearGradient.Size = new Size(65, 17);
            radioButtonOutlineLinearGradient.TabIndex = 2;
            radioButtonOutlineLinearGradient.TabStop = true;
            radioButtonOutlineLinearGradient.Text = "Gradient";
            radioButtonOutlineLinearGradient.UseVisualStyleBackColor = true;
            radioButtonOutlineLinearGradient
                .CheckedChanged += new EventHandler(
                    radioButtonOutlineColour_CheckedChanged);
            // 
            // radioButtonOutlineSecondaryColour
            // 
            radioButtonOutlineSecondaryColour.AutoSize = true;
            radioButtonOutlineSecondaryColour.Location = new Point(65, 3);
            radioButtonOutlineSecondaryColour.Name =
                "radioButtonOutlineSecondaryColour";
            radioButtonOutlineSecondaryColour.Size = new Size(76, 17);
            radioButtonOutlineSecondaryColour.TabIndex = 1;
            radioButtonOutlineSecondaryColour.TabStop = true;
            radioButtonOutlineSecondaryColour.Text = "Secondary";
            radioButtonOutlineSecondaryColour.UseVisualStyleBackColor = true;
            radioButtonOutlineSecondaryColour
                .CheckedChanged += new EventHandler(
                    radioButtonOutlineColour_CheckedChanged);
            // 
            // radioButtonOutlinePrimaryColour
            // 
            radioButtonOutlinePrimaryColour.AutoSize = true;
            radioButtonOutlinePrimaryColour.Location = new Point(0, 3);
            radioButtonOutlinePrimaryColour.Name =
                "radioButtonOutlinePrimaryColour";
            radioButtonOutlinePrimaryColour.Size = new Size(59, 17);
            radioButtonOutlinePrimaryColour.TabIndex = 0;
            radioButtonOutlinePrimaryColour.TabStop = true;
            radioButtonOutlinePrimaryColour.Text = "Primary";
            radioButtonOutlinePrimaryColour.UseVisualStyleBackColor = true;
            radioButtonOutlinePrimaryColour
                .CheckedChanged += new EventHandler(
                    radioButtonOutlineColour_CheckedChanged);
            // 
            // panel2
            // 
            panel2.Controls.Add(radioButtonFillPrimaryColour);
            panel2.Controls.Add(radioButtonFillSecondaryColour);
            panel2.Controls.Add(radioButtonFillLinearGradient);
            panel2.Location = new Point(308, 9);
            panel2.Name = "panel2";
            panel2.Size = new Size(213, 33);
            panel2.TabIndex = 24;
            // 
            // panel3
            // 
            panel3.Controls.Add(radioButtonOutlinePrimaryColour);
            panel3.Controls.Add(radioButtonOutlineSecondaryColour);
            panel3.Controls.Add(radioButtonOutlineLinearGradient);
            panel3.Location = new Point(308, 62);
            panel3.Name = "panel3";
            panel3.Size = new Size(213, 34);
            panel3.TabIndex = 31;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(68, 13);
            label1.TabIndex = 1;
            label1.Text = "Corner Radii:";
            // 
            // trackBarTop
            // 
            trackBarTop.AutoSize = false;
            trackBarTop.Location = new Point(73, 52);
            trackBarTop.Margin = new Padding(3, 0, 3, 0);
            trackBarTop.Maximum = Int32.MaxValue;
            trackBarTop.Name = "trackBarTop";
            trackBarTop.Size = new Size(82, 20);
            trackBarTop.TabIndex = 6;
            trackBarTop.TickStyle = TickStyle.None;
            trackBarTop.Scroll += new EventHandler(trackBarTop_Scroll);
            // 
            // trackBarLeft
            // 
            trackBarLeft.AutoSize = false;
            trackBarLeft.Location = new Point(53, 71);
            trackBarLeft.Margin = new Padding(0, 3, 0, 3);
            trackBarLeft.Maximum = Int32.MaxValue;
            trackBarLeft.Name = "trackBarLeft";
            trackBarLeft.Orientation = Orientation.Vertical;
            trackBarLeft.Size = new Size(20, 82);
            trackBarLeft.TabIndex = 9;
            trackBarLeft.TickStyle = TickStyle.None;
            trackBarLeft.Scroll += new EventHandler(trackBarLeft_Scroll);
            // 
            // trackBarBottom
            // 
            trackBarBottom.AutoSize = false;
            trackBarBottom.Location = new Point(73, 153);
            trackBarBottom.Margin = new Padding(3, 0, 3, 0);
            trackBarBottom.Maximum = Int32.MaxValue;
            trackBarBottom.Name = "trackBarBottom";
            trackBarBottom.Size = new Size(82, 20);
            trackBarBottom.TabIndex = 18;
            trackBarBottom.TickStyle = TickStyle.None;
            trackBarBottom.Scroll += new EventHandler(trackBarBottom_Scroll);
            // 
            // trackBarRight
            // 
            trackBarRight.AutoSize = false;
            trackBarRight.Location = new Point(155, 71);
            trackBarRight.Margin = new Padding(0, 3, 0, 3);
            trackBarRight.Maximum = Int32.MaxValue;
            trackBarRight.Name = "trackBarRight";
            trackBarRight.Orientation = Orientation.Vertical;
            trackBarRight.RightToLeft = RightToLeft.Yes;
            trackBarRight.RightToLeftLayout = true;
            trackBarRight.Size = new Size(20, 82);
            trackBarRight.TabIndex = 11;
            trackBarRight.TickStyle = TickStyle.None;
            trackBarRight.Scroll += new EventHandler(trackBarRight_Scroll);
            // 
            // panelScalingTop
            // 
            panelScalingTop.BackColor = Color.Lime;
            panelScalingTop.BorderStyle = BorderStyle.FixedSingle;
            panelScalingTop.Location = new Point(111, 36);
            panelScalingTop.Name = "panelScalingTop";
            panelScalingTop.Size = new Size(6, 10);
            panelScalingTop.TabIndex = 24;
            panelScalingTop.Visible = false;
            // 
            // panelScalingLeft
            // 
            panelScalingLeft.BackColor = Color.Lime;
            panelScalingLeft.BorderStyle = BorderStyle.FixedSingle;
            panelScalingLeft.Location = new Point(25, 90);
            panelScalingLeft.Margin = new Padding(3, 0, 3, 0);
            panelScalingLeft.Name = "panelScalingLeft";
            panelScalingLeft.Size = new Size(10, 44);
            panelScalingLeft.TabIndex = 13;
            panelScalingLeft.Visible = false;
            // 
            // panelScalingBottom
            // 
            panelScalingBottom.BackColor = Color.Lime;
            panelScalingBottom.BorderStyle = BorderStyle.FixedSingle;
            panelScalingBottom.Location = new Point(111, 179);
            panelScalingBottom.Name = "panelScalingBottom";
            panelScalingBottom.Size = new Size(6, 10);
            panelScalingBottom.TabIndex = 25;
            panelScalingBottom.Visible = false;
            // 
            // panelScalingRight
            // 
            panelScalingRight.BackColor = Color.Lime;
            panelScalingRight.BorderStyle = BorderStyle.FixedSingle;
            panelScalingRight.Location = new Point(194, 90);
            panelScalingRight.Margin = new Padding(3, 0, 3, 0);
            panelScalingRight.Name = "panelScalingRight";
            panelScalingRight.Size = new Size(10, 44);
            panelScalingRight.TabIndex = 14;
            panelScalingRight.Visible = false;
            // 
            // panelScalingKey
            // 
            panelScalingKey.BackColor = Color.Lime;
            panelScalingKey.BorderStyle = BorderStyle.FixedSingle;
            panelScalingKey.Location = new Point(186, 158);
            panelScalingKey.Name = "panelScalingKey";
            panelScalingKey.Size = new Size(10, 10);
            panelScalingKey.TabIndex = 27;
            // 
            // labelScalingKey
            // 
            labelScalingKey.AutoSize = true;
            labelScalingKey.Location = new Point(202, 156);
            labelScalingKey.Name = "labelScalingKey";
            labelScalingKey.Size = new Size(
                224,
                13);
            labelScalingKey.TabIndex = 28;
            labelScalingKey.Text = "=  Scaling radii when sum exceeds side length";
            // 
            // checkBoxIndependentRadii
            // 
            checkBoxIndependentRadii.AutoSize = true;
            checkBoxIndependentRadii.Location = new Point(86, 8);
            checkBoxIndependentRadii.Name = "checkBoxIndependentRadii";
            checkBoxIndependentRadii.Size = new Size(113, 17);
            checkBoxIndependentRadii.TabIndex = 2;
            checkBoxIndependentRadii.Text = "Independent Radii";
            checkBoxIndependentRadii.UseVisualStyleBackColor = true;
            checkBoxIndependentRadii
                .CheckedChanged += new EventHandler(
                    checkBoxIndependentRadii_CheckedChanged);
            // 
            // buttonResetDefaults
            // 
            buttonResetDefaults.Location = new Point(455, 171);
            buttonResetDefaults.Name = "buttonResetDefaults";
            buttonResetDefaults.Size = new Size(75, 23);
            buttonResetDefaults.TabIndex = 39;
            buttonResetDefaults.Text = "Reset All";
            buttonResetDefaults.UseVisualStyleBackColor = true;
            buttonResetDefaults.Click += new EventHandler(
                buttonResetDefaults_Click);
            // 
            // trackBarFillBrushAngle
            // 
            trackBarFillBrushAngle.AutoSize = false;
            trackBarFillBrushAngle.LargeChange = 10;
            trackBarFillBrushAngle.Location = new Point(527, 39);
            trackBarFillBrushAngle.Maximum = 180;
            trackBarFillBrushAngle.Minimum = -180;
            trackBarFillBrushAngle.Name = "trackBarFillBrushAngle";
            trackBarFillBrushAngle.Size = new Size(176, 20);
            trackBarFillBrushAngle.TabIndex = 29;
            trackBarFillBrushAngle.TickStyle = TickStyle.None;
            trackBarFillBrushAngle.Scroll += new EventHandler(
                trackBarFillBrushAngle_Scroll);
            // 
            // trackBarOutlineBrushAngle
            // 
            trackBarOutlineBrushAngle.AutoSize = false;
            trackBarOutlineBrushAngle.LargeChange = 10;
            trackBarOutlineBrushAngle.Location = new Point(527, 92);
            trackBarOutlineBrushAngle.Maximum = 180;
            trackBarOutlineBrushAngle.Minimum = -180;
            trackBarOutlineBrushAngle.Name = "trackBarOutlineBrushAngle";
            trackBarOutlineBrushAngle.Size = new Size(176, 20);
            trackBarOutlineBrushAngle.TabIndex = 36;
            trackBarOutlineBrushAngle.TickStyle = TickStyle.None;
            trackBarOutlineBrushAngle.Scroll += new EventHandler(
                trackBarOutlineBrushAngle_Scroll);
            // 
            // buttonResetRadii
            // 
            buttonResetRadii.Location = new Point(182, 172);
            buttonResetRadii.Name = "buttonResetRadii";
            buttonResetRadii.Size = new Size(75, 23);
            buttonResetRadii.TabIndex = 22;
            buttonResetRadii.Text = "ResetRadii";
            buttonResetRadii.UseVisualStyleBackColor = true;
            buttonResetRadii.Click += new EventHandler(
                buttonResetRadii_Click);
            // 
            // checkBoxShowOriginal
            // 
            checkBoxShowOriginal.AutoSize = true;
            checkBoxShowOriginal.Location = new Point(362, 175);
            checkBoxShowOriginal.Name = "checkBoxShowOriginal";
            checkBoxShowOriginal.Size = new Size(91, 17);
            checkBoxShowOriginal.TabIndex = 38;
            checkBoxShowOriginal.Text = "Show Original";
            checkBoxShowOriginal.UseVisualStyleBackColor = true;
            checkBoxShowOriginal
                .CheckedChanged += new EventHandler(
                    checkBoxShowOriginal_CheckedChanged);
            // 
            // filteredTextBoxFillOverlap
            // 
            filteredTextBoxFillOverlap.FilterType = FilterType.UFLOAT;
            filteredTextBoxFillOverlap.Location = new Point(393, 39);
            filteredTextBoxFillOverlap.MaxLength = 5;
            filteredTextBoxFillOverlap.Name = "filteredTextBoxFillOverlap";
            filteredTextBoxFillOverlap.Size = new Size(49, 20);
            filteredTextBoxFillOverlap.TabIndex = 28;
            toolTip1.SetToolTip(filteredTextBoxFillOverlap, "Fill overlap");
            filteredTextBoxFillOverlap
                .TextChanged += new EventHandler(
                    filteredTextBoxFillOverlap_TextChanged);
            // 
            // textBoxBrushWidth
            // 
            textBoxBrushWidth.FilterType = FilterType.UFLOAT;
            textBoxBrushWidth.Location = new Point(472, 92);
            textBoxBrushWidth.MaxLength = 5;
            textBoxBrushWidth.Name = "textBoxBrushWidth";
            textBoxBrushWidth.Size = new Size(49, 20);
            textBoxBrushWidth.TabIndex = 35;
            toolTip1.SetToolTip(
                textBoxBrushWidth,
                "Brush width (supplementary)");
            textBoxBrushWidth.TextChanged += new EventHandler(
                textBoxBrushWidth_TextChanged);
            // 
            // textBoxOutlineBrushAngle
            // 
            textBoxOutlineBrushAngle.FilterType = FilterType.FLOAT;
            textBoxOutlineBrushAngle.Location = new Point(654, 65);
            textBoxOutlineBrushAngle.MaxLength = 5;
            textBoxOutlineBrushAngle.Name = "textBoxOutlineBrushAngle";
            textBoxOutlineBrushAngle.Size = new Size(49, 20);
            textBoxOutlineBrushAngle.TabIndex = 33;
            toolTip1.SetToolTip(textBoxOutlineBrushAngle, "Gradient angle");
            textBoxOutlineBrushAngle.TextChanged += new EventHandler(
                textBoxOutlineBrushAngle_TextChanged);
            // 
            // textBoxBottomRightY
            // 
            textBoxBottomRightY.FilterType = FilterType.INT;
            textBoxBottomRightY.Location = new Point(180, 133);
            textBoxBottomRightY.Margin = new Padding(3, 0, 3, 3);
            textBoxBottomRightY.MaxLength = 5;
            textBoxBottomRightY.Name = "textBoxBottomRightY";
            textBoxBottomRightY.Size = new Size(38, 20);
            textBoxBottomRightY.TabIndex = 16;
            textBoxBottomRightY.TextChanged += new EventHandler(
                textBoxBottomRightY_TextChanged);
            // 
            // textBoxBottomRightX
            // 
            textBoxBottomRightX.FilterType = FilterType.INT;
            textBoxBottomRightX.Location = new Point(117, 174);
            textBoxBottomRightX.MaxLength = 5;
            textBoxBottomRightX.Name = "textBoxBottomRightX";
            textBoxBottomRightX.Size = new Size(38, 20);
            textBoxBottomRightX.TabIndex = 21;
            textBoxBottomRightX.TextChanged += new EventHandler(
                textBoxBottomRightX_TextChanged);
            // 
            // textBoxBottomLeftX
            // 
            textBoxBottomLeftX.FilterType = FilterType.INT;
            textBoxBottomLeftX.Location = new Point(73, 174);
            textBoxBottomLeftX.MaxLength = 5;
            textBoxBottomLeftX.Name = "textBoxBottomLeftX";
            textBoxBottomLeftX.Size = new Size(38, 20);
            textBoxBottomLeftX.TabIndex = 20;
            textBoxBottomLeftX.TextChanged += new EventHandler(
                textBoxBottomLeftX_TextChanged);
            // 
            // textBoxBottomLeftY
            // 
            textBoxBottomLeftY.FilterType = FilterType.INT;
            textBoxBottomLeftY.Location = new Point(12, 133);
            textBoxBottomLeftY.Margin = new Padding(3, 0, 3, 3);
            textBoxBottomLeftY.MaxLength = 5;
            textBoxBottomLeftY.Name = "textBoxBottomLeftY";
            textBoxBottomLeftY.Size = new Size(38, 20);
            textBoxBottomLeftY.TabIndex = 15;
            textBoxBottomLeftY.TextChanged += new EventHandler(
                textBoxBottomLeftY_TextChanged);
            // 
            // textBoxTopRightY
            // 
            textBoxTopRightY.FilterType = FilterType.INT;
            textBoxTopRightY.Location = new Point(180, 71);
            textBoxTopRightY.Margin = new Padding(3, 3, 3, 0);
            textBoxTopRightY.MaxLength = 5;
            textBoxTopRightY.Name = "textBoxTopRightY";
            textBoxTopRightY.Size = new Size(38, 20);
            textBoxTopRightY.TabIndex = 12;
            textBoxTopRightY.TextChanged += new EventHandler(
                textBoxTopRightY_TextChanged);
            // 
            // textBoxTopRightX
            // 
            textBoxTopRightX.FilterType = FilterType.INT;
            textBoxTopRightX.Location = new Point(117, 31);
            textBoxTopRightX.MaxLength = 5;
            textBoxTopRightX.Name = "textBoxTopRightX";
            textBoxTopRightX.Size = new Size(38, 20);
            textBoxTopRightX.TabIndex = 4;
            textBoxTopRightX.TextChanged += new EventHandler(
                textBoxTopRightX_TextChanged);
            // 
            // textBoxFillBrushAngle
            // 
            textBoxFillBrushAngle.FilterType = FilterType.FLOAT;
            textBoxFillBrushAngle.Location = new Point(654, 12);
            textBoxFillBrushAngle.MaxLength = 5;
            textBoxFillBrushAngle.Name = "textBoxFillBrushAngle";
            textBoxFillBrushAngle.Size = new Size(49, 20);
            textBoxFillBrushAngle.TabIndex = 26;
            toolTip1.SetToolTip(textBoxFillBrushAngle, "Gradient angle");
            textBoxFillBrushAngle.TextChanged += new EventHandler(
                textBoxFillBrushAngle_TextChanged);
            // 
            // textBoxTopLeftY
            // 
            textBoxTopLeftY.FilterType = FilterType.INT;
            textBoxTopLeftY.Location = new Point(12, 71);
            textBoxTopLeftY.Margin = new Padding(3, 3, 3, 0);
            textBoxTopLeftY.MaxLength = 5;
            textBoxTopLeftY.Name = "textBoxTopLeftY";
            textBoxTopLeftY.Size = new Size(38, 20);
            textBoxTopLeftY.TabIndex = 8;
            textBoxTopLeftY.TextChanged += new EventHandler(
                textBoxTopLeftY_TextChanged);
            // 
            // textBoxTopLeftX
            // 
            textBoxTopLeftX.FilterType = FilterType.UINT;
            textBoxTopLeftX.Location = new Point(73, 31);
            textBoxTopLeftX.MaxLength = 5;
            textBoxTopLeftX.Name = "textBoxTopLeftX";
            textBoxTopLeftX.Size = new Size(38, 20);
            textBoxTopLeftX.TabIndex = 3;
            textBoxTopLeftX.TextChanged += new EventHandler(
                textBoxTopLeftX_TextChanged);
            // 
            // RoundedRectangleConfigDialog
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(96F, 96F);
            CancelButton = buttonCancel;
            ClientSize = new Size(715, 207);
            Controls.Add(filteredTextBoxFillOverlap);
            Controls.Add(trackBarFillOverlap);
            Controls.Add(textBoxBrushWidth);
            Controls.Add(checkBoxShowOriginal);
            Controls.Add(trackBarBrushWidth);
            Controls.Add(buttonResetRadii);
            Controls.Add(trackBarOutlineBrushAngle);
            Controls.Add(trackBarFillBrushAngle);
            Controls.Add(buttonResetDefaults);
            Controls.Add(checkBoxBottomLeft);
            Controls.Add(checkBoxBottomRight);
            Controls.Add(checkBoxTopRight);
            Controls.Add(checkBoxTopLeft);
            Controls.Add(checkBoxIndependentRadii);
            Controls.Add(
                labelScalingKey);
            Controls.Add(
                panelScalingKey);
            Controls.Add(trackBarRight);
            Controls.Add(trackBarBottom);
            Controls.Add(trackBarLeft);
            Controls.Add(trackBarTop);
            Controls.Add(label1);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(textBoxOutlineBrushAngle);
            Controls.Add(comboBoxOutlineLinearGradientMode);
            Controls.Add(textBoxBottomRightY);
            Controls.Add(panel1);
            Controls.Add(textBoxBottomRightX);
            Controls.Add(textBoxBottomLeftX);
            Controls.Add(textBoxBottomLeftY);
            Controls.Add(textBoxTopRightY);
            Controls.Add(checkBoxOutline);
            Controls.Add(textBoxTopRightX);
            Controls.Add(checkBoxFill);
            Controls.Add(checkBoxAntialias);
            Controls.Add(textBoxFillBrushAngle);
            Controls.Add(textBoxTopLeftY);
            Controls.Add(comboBoxFillLinearGradientMode);
            Controls.Add(buttonOK);
            Controls.Add(textBoxTopLeftX);
            Controls.Add(buttonCancel);
            Controls.Add(
                panelScalingRight);
            Controls.Add(
                panelScalingBottom);
            Controls.Add(
                panelScalingLeft);
            Controls.Add(
                panelScalingTop);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Location = new Point(0, 0);
            Name = "RoundedRectangleConfigDialog";
            Load += new EventHandler(RoundedRectangleConfigDialog_Load);
            FormClosing += new FormClosingEventHandler(
                RoundedRectangleConfigDialog_FormClosing);
            Controls.SetChildIndex(panelScalingTop, 0);
            Controls.SetChildIndex(panelScalingLeft, 0);
            Controls.SetChildIndex(panelScalingBottom, 0);
            Controls.SetChildIndex(panelScalingRight, 0);
            Controls.SetChildIndex(buttonCancel, 0);
            Controls.SetChildIndex(textBoxTopLeftX, 0);
            Controls.SetChildIndex(buttonOK, 0);
            Controls.SetChildIndex(comboBoxFillLinearGradientMode, 0);
            Controls.SetChildIndex(textBoxTopLeftY, 0);
            Controls.SetChildIndex(textBoxFillBrushAngle, 0);
            Controls.SetChildIndex(checkBoxAntialias, 0);
            Controls.SetChildIndex(checkBoxFill, 0);
            Controls.SetChildIndex(textBoxTopRightX, 0);
            Controls.SetChildIndex(checkBoxOutline, 0);
            Controls.SetChildIndex(textBoxTopRightY, 0);
            Controls.SetChildIndex(textBoxBottomLeftY, 0);
            Controls.SetChildIndex(textBoxBottomLeftX, 0);
            Controls.SetChildIndex(textBoxBottomRightX, 0);
            Controls.SetChildIndex(panel1, 0);
            Controls.SetChildIndex(textBoxBottomRightY, 0);
            Controls.SetChildIndex(comboBoxOutlineLinearGradientMode, 0);
            Controls.SetChildIndex(textBoxOutlineBrushAngle, 0);
            Controls.SetChildIndex(panel2, 0);
            Controls.SetChildIndex(panel3, 0);
            Controls.SetChildIndex(label1, 0);
            Controls.SetChildIndex(trackBarTop, 0);
            Controls.SetChildIndex(trackBarLeft, 0);
            Controls.SetChildIndex(trackBarBottom, 0);
            Controls.SetChildIndex(trackBarRight, 0);
            Controls.SetChildIndex(panelScalingKey, 0);
            Controls.SetChildIndex(labelScalingKey, 0);
            Controls.SetChildIndex(checkBoxIndependentRadii, 0);
            Controls.SetChildIndex(checkBoxTopLeft, 0);
            Controls.SetChildIndex(checkBoxTopRight, 0);
            Controls.SetChildIndex(checkBoxBottomRight, 0);
            Controls.SetChildIndex(checkBoxBottomLeft, 0);
            Controls.SetChildIndex(buttonResetDefaults, 0);
            Controls.SetChildIndex(trackBarFillBrushAngle, 0);
            Controls.SetChildIndex(trackBarOutlineBrushAngle, 0);
            Controls.SetChildIndex(buttonResetRadii, 0);
            Controls.SetChildIndex(trackBarBrushWidth, 0);
            Controls.SetChildIndex(checkBoxShowOriginal, 0);
            Controls.SetChildIndex(textBoxBrushWidth, 0);
            Controls.SetChildIndex(trackBarFillOverlap, 0);
            Controls.SetChildIndex(filteredTextBoxFillOverlap, 0);
            ((System.ComponentModel.ISupportInitialize)trackBarBrushWidth)
                .EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBarFillOverlap)
                .EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)trackBarTop).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBarLeft).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBarBottom)
                .EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBarRight)
                .EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBarFillBrushAngle)
                .EndInit();
            ((System.ComponentModel.ISupportInitialize)
                    trackBarOutlineBrushAngle)
                .EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Designer-owned container; toolTip1 is created with it so Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button buttonOK;
        private FilteredTextBox textBoxTopLeftX;
        private ComboBox comboBoxFillLinearGradientMode;
        private FilteredTextBox textBoxFillBrushAngle;
        private ToolTip toolTip1;
        private FilteredTextBox textBoxTopLeftY;
        private CheckBox checkBoxAntialias;
        private Button buttonCancel;
        private CheckBox checkBoxFill;
        private CheckBox checkBoxOutline;
        private FilteredTextBox textBoxTopRightX;
        private FilteredTextBox textBoxTopRightY;
        private FilteredTextBox textBoxBottomLeftY;
        private FilteredTextBox textBoxBottomLeftX;
        private FilteredTextBox textBoxBottomRightX;
        private FilteredTextBox textBoxBottomRightY;
        private Panel panel1;
        private RadioButton radioButtonFillPrimaryColour;
        private RadioButton radioButtonFillSecondaryColour;
        private RadioButton radioButtonFillLinearGradient;
        private RadioButton radioButtonOutlineLinearGradient;
        private RadioButton radioButtonOutlineSecondaryColour;
        private RadioButton radioButtonOutlinePrimaryColour;
        private FilteredTextBox textBoxOutlineBrushAngle;
        private ComboBox comboBoxOutlineLinearGradientMode;
        private Panel panel2;
        private Panel panel3;
        private Label label1;
        private TrackBar trackBarTop;
        private TrackBar trackBarLeft;
        private TrackBar trackBarBottom;
        private TrackBar trackBarRight;
        /// <summary>
        /// The four lime side markers start hidden and are shown per side by
        /// UpdateRadiiScalingIndicators.
        /// </summary>
        private Panel panelScalingTop;
        private Panel panelScalingLeft;
        private Panel panelScalingBottom;
        private Panel panelScalingRight;
        private Panel panelScalingKey;
        private Label labelScalingKey;
        private CheckBox checkBoxIndependentRadii;
        private CheckBox checkBoxTopLeft;
        private CheckBox checkBoxTopRight;
        private CheckBox checkBoxBottomRight;
        private CheckBox checkBoxBottomLeft;
        private Button buttonResetDefaults;
        private TrackBar trackBarFillBrushAngle;
        private TrackBar trackBarOutlineBrushAngle;
        private TrackBar trackBarBrushWidth;
        private Button buttonResetRadii;
        private CheckBox checkBoxShowOriginal;
        private FilteredTextBox textBoxBrushWidth;
        private TrackBar trackBarFillOverlap;
        private FilteredTextBox filteredTextBoxFillOverlap;

        #endregion

        /// <summary>
        /// Set false when a dialog is constructed and true in FormClosing; being static, it is
        /// shared by every instance of this dialog.
        /// </summary>
        public static bool CtrlF;
        /// <summary>
        /// Mirrors checkBoxShowOriginal; cleared on construction, on OK and on closing. Static,
        /// like CtrlF.
        /// </summary>
        public static bool show_original;

        /// <summary>
        /// Dirty flag set by UpdateRadiiControls after any radius change and consumed by
        /// UpdateRadiiScalingIndicators, so the indicators, which query the selection bounds, are
        /// recomputed once per delayed update and only after radii were touched. Starts true so the
        /// first delayed update computes them.
        /// </summary>
        private bool update_scaling_indicators = true;

        public RoundedRectangleDialog()
        {
            // Designer layout must run first; the extra step then sets the window title and resets
            // the static flags.
            InitializeComponent();
            InitializeComponentABitMore();
        }

        private void InitializeComponentABitMore()
        {
            CtrlF = false;
            show_original = false;
            Text = RoundedRectangleEffect.StaticName
                + " v" + ProductVersion;
        }

        /// <summary>
        /// Sizes the four radius track bars to the selection's bounding box and restores the last
        /// saved window position. Any exception is shown in a message box rather than propagated.
        /// </summary>
        private void RoundedRectangleConfigDialog_Load(
            object sender,
            EventArgs e)
        {
            try
            {
                // The selection is taken within the source surface bounds; its integer bounding
                // rectangle gives the side lengths the radii are measured against.
                PdnRegion sourceselection = Effect.EnvironmentParameters.GetSelection(
                    Effect.EnvironmentParameters.SourceSurface.Bounds);
                Rectangle sourcebounds = sourceselection.GetBoundsInt();
                // Horizontal bars span 0..width and vertical bars 0..height, so a bar's Value and
                // Maximum - Value split one side between its two corners.
                trackBarTop.Minimum = trackBarBottom.Minimum = 0;
                trackBarTop.Maximum = trackBarBottom.Maximum
                    = sourcebounds.Width;
                trackBarTop.SmallChange = trackBarBottom.SmallChange = 1;
                // LargeChange is a tenth of the side: a 250-pixel-wide selection pages the top and
                // bottom bars by 25, and a side under 10 pixels gives 0.
                trackBarTop.LargeChange = trackBarBottom.LargeChange
                    = sourcebounds.Width / 10;
                trackBarLeft.Minimum = trackBarRight.Minimum = 0;
                trackBarLeft.Maximum = trackBarRight.Maximum
                    = sourcebounds.Height;
                trackBarLeft.SmallChange = trackBarRight.SmallChange = 1;
                trackBarLeft.LargeChange = trackBarRight.LargeChange
                    = sourcebounds.Height / 10;
                // Position comes from application settings written in
                // RoundedRectangleConfigDialog_FormClosing.
                Location = Properties
                    .Settings
                    .Default
                    .RoundedRectangleConfigDialog_location;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.Message,
                    ProductName);
            }
        }

        /// <summary>
        /// Disposes the delay timer first so no further delayed token update is scheduled from it,
        /// then sets the static flags and persists the window location. Exceptions are reported in
        /// a message box.
        /// </summary>
        private void RoundedRectangleConfigDialog_FormClosing(
            object sender,
            FormClosingEventArgs e)
        {
            try
            {
                DisposeTimer1();
                CtrlF = true;
                show_original = false;
                // Written to user settings and saved at once; RoundedRectangleConfigDialog_Load
                // reads it back the next time the dialog opens.
                Properties
                        .Settings
                        .Default
                        .RoundedRectangleConfigDialog_location
                    = Location;
                Properties
                    .Settings
                    .Default
                    .Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.Message,
                    ProductName);
            }
        }

        /// <summary>
        /// Hands the base class a newly constructed RoundedRectangleToken as its starting token.
        /// </summary>
        protected override void InitialInitToken()
        {
            theEffectToken = new RoundedRectangleToken();
        }

        /// <summary>
        /// Signature used to re-run InitTokenFromDialog on the UI thread through Invoke.
        /// </summary>
        private delegate void delegate_InitTokenFromDialog();

        /// <summary>
        /// Copies every control into the token. Controls are read on the UI thread, so a call from
        /// another thread re-runs this method through Invoke and returns. Radius texts are
        /// converted with bounds 0 and Int32.MaxValue, angles with FloatTryParseWrapAngle180 and
        /// the width with bounds 1 and 500.
        /// </summary>
        protected override void InitTokenFromDialog()
        {
            if (InvokeRequired)
            {
                Invoke(new delegate_InitTokenFromDialog(
                    InitTokenFromDialog));
                return;
            }

            // The base-class token is updated in place; no new token is created here.
            RoundedRectangleToken token = (RoundedRectangleToken)EffectToken;
            token.independent_radii = checkBoxIndependentRadii.Checked;
            token.sync_topleft = checkBoxTopLeft.Checked;
            token.sync_topright = checkBoxTopRight.Checked;
            token.sync_bottomleft = checkBoxBottomLeft.Checked;
            token.sync_bottomright = checkBoxBottomRight.Checked;
            token.corner_radius_topleft_x = Helper.IntTryParseConstrain(
                textBoxTopLeftX.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_topleft_y = Helper.IntTryParseConstrain(
                textBoxTopLeftY.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_topright_x = Helper.IntTryParseConstrain(
                textBoxTopRightX.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_topright_y = Helper.IntTryParseConstrain(
                textBoxTopRightY.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_bottomleft_x = Helper.IntTryParseConstrain(
                textBoxBottomLeftX.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_bottomleft_y = Helper.IntTryParseConstrain(
                textBoxBottomLeftY.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_bottomright_x = Helper.IntTryParseConstrain(
                textBoxBottomRightX.Text,
                0,
                Int32.MaxValue);
            token.corner_radius_bottomright_y = Helper.IntTryParseConstrain(
                textBoxBottomRightY.Text,
                0,
                Int32.MaxValue);
            token.fill = checkBoxFill.Checked;
            token.outline = checkBoxOutline.Checked;

            // The three fill radios share panel2 and are exclusive; if none is checked, the token
            // keeps its previous fill_brush_type. The outline block below works the same way with
            // panel3.
            if (radioButtonFillPrimaryColour.Checked)
                token.fill_brush_type = BrushType.SolidPrimary;
            else if (radioButtonFillSecondaryColour.Checked)
                token.fill_brush_type = BrushType.SolidSecondary;
            else if (radioButtonFillLinearGradient.Checked)
                token.fill_brush_type = BrushType.LinearGradient;

            if (radioButtonOutlinePrimaryColour.Checked)
                token.outline_brush_type = BrushType.SolidPrimary;
            else if (radioButtonOutlineSecondaryColour.Checked)
                token.outline_brush_type = BrushType.SolidSecondary;
            else if (radioButtonOutlineLinearGradient.Checked)
                token.outline_brush_type = BrushType.LinearGradient;

            // The cast relies on the combo items being listed in the same order as the
            // LinearGradientModeEx values; InitDialogFromToken casts the other way and the
            // Update*Controls methods compare the index with LinearGradientModeEx.Angle. With no
            // selection, SelectedIndex is -1 and that value is cast.
            token.fill_linear_gradient_mode = (LinearGradientModeEx)
                comboBoxFillLinearGradientMode.SelectedIndex;
            token.outline_linear_gradient_mode = (LinearGradientModeEx)
                comboBoxOutlineLinearGradientMode.SelectedIndex;
            token.fill_brush_angle = Helper.FloatTryParseWrapAngle180(
                textBoxFillBrushAngle.Text);
            token.outline_brush_angle = Helper.FloatTryParseWrapAngle180(
                textBoxOutlineBrushAngle.Text);
            // brush_width is set before fill_overlap because the overlap's upper bound is half the
            // width: a width of 8 caps the overlap at 4.
            token.brush_width = Helper.FloatTryParseConstrain(
                textBoxBrushWidth.Text,
                1,
                500);
            token.fill_overlap = Helper.FloatTryParseConstrain(
                filteredTextBoxFillOverlap.Text,
                0,
                token.brush_width / 2);
            token.antialias = checkBoxAntialias.Checked;
        }

        /// <summary>
        /// Loads a token into the controls; a token of any other type is ignored. Each assignment
        /// can raise the control's change event, so the matching handlers run and schedule a
        /// delayed token update as the values arrive. Exceptions are shown in a message box.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            try
            {
                if (effectToken is RoundedRectangleToken)
                {
                    RoundedRectangleToken token = effectToken
                        as RoundedRectangleToken;
                    // Show Original is turned off whenever a token is loaded; if it was on, its
                    // handler also clears show_original.
                    checkBoxShowOriginal.Checked = false;
                    InitRadiiControlsFromToken(token);
                    checkBoxFill.Checked = token.fill;
                    checkBoxOutline.Checked = token.outline;

                    // Anything other than the two solid types, including LinearGradient, selects
                    // the gradient radio button.
                    if (token.fill_brush_type == BrushType.SolidPrimary)
                        radioButtonFillPrimaryColour.Checked = true;
                    else if (token.fill_brush_type == BrushType.SolidSecondary)
                        radioButtonFillSecondaryColour.Checked = true;
                    else
                        radioButtonFillLinearGradient.Checked = true;

                    if (token.outline_brush_type == BrushType.SolidPrimary)
                        radioButtonOutlinePrimaryColour.Checked = true;
                    else if (token.outline_brush_type == 
                        BrushType.SolidSecondary)
                        radioButtonOutlineSecondaryColour.Checked = true;
                    else
                        radioButtonOutlineLinearGradient.Checked = true;

                    comboBoxFillLinearGradientMode.SelectedIndex = (int)
                        token.fill_linear_gradient_mode;
                    comboBoxOutlineLinearGradientMode.SelectedIndex =
                        (int)token.outline_linear_gradient_mode;
                    textBoxFillBrushAngle.Text =
                        token.fill_brush_angle.ToString();
                    textBoxOutlineBrushAngle.Text =
                        token.outline_brush_angle.ToString();
                    // The text boxes show the exact angle, while each bar gets the rounded value
                    // clamped to -180..180 so the assignment stays inside the bar's range.
                    trackBarFillBrushAngle.Value = Helper.Constrain(
                        (int)Math.Round(token.fill_brush_angle),
                        trackBarFillBrushAngle.Minimum,
                        trackBarFillBrushAngle.Maximum);
                    trackBarOutlineBrushAngle.Value = Helper.Constrain(
                        (int)Math.Round(token.outline_brush_angle),
                        trackBarOutlineBrushAngle.Minimum,
                        trackBarOutlineBrushAngle.Maximum);

                    // The stored width is replaced by the brush width from Paint.NET's environment
                    // parameters, so the dialog always starts from the host's width; the text
                    // shows it clamped to 1..500.
                    token.brush_width = Effect.EnvironmentParameters.BrushWidth;
                    textBoxBrushWidth.Text = Helper.Constrain(
                        token.brush_width,
                        1,
                        500).ToString();
                    trackBarBrushWidth.Value = Helper.Constrain(
                        (int)Math.Round(token.brush_width),
                        trackBarBrushWidth.Minimum,
                        trackBarBrushWidth.Maximum);
                    // The overlap range follows that width: a width of 10 gives 0..5, so a stored
                    // overlap of 7 is shown as 5 and the bar's Maximum becomes 5. Odd widths give
                    // a half-pixel limit that Math.Round rounds to even, so 4.5 becomes 4.
                    float min_fill_overlap = 0;
                    float max_fill_overlap = token.brush_width / 2;
                    float fill_overlap_constrained = Helper.Constrain(
                        token.fill_overlap,
                        min_fill_overlap,
                        max_fill_overlap);
                    filteredTextBoxFillOverlap.Text = 
                        fill_overlap_constrained.ToString();
                    // The range is set before Value so the rounded overlap is assigned within the
                    // new bounds.
                    trackBarFillOverlap.Minimum = (int)min_fill_overlap;
                    trackBarFillOverlap.Maximum = (int)Math.Round(
                        max_fill_overlap);
                    trackBarFillOverlap.Value = (int)Math.Round(
                        fill_overlap_constrained);
                    checkBoxAntialias.Checked = token.antialias;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.Message,
                    ProductName);
            }
        }

        /// <summary>
        /// Loads the radius check boxes, text boxes and track bars, and seeds the
        /// independent_corner_radii cache with the same strings so a later mode switch restores
        /// them. Top-left X is not cached because it holds the common radius and ApplyCommonRadii
        /// never overwrites it.
        /// </summary>
        private void InitRadiiControlsFromToken(RoundedRectangleToken token)
        {
            checkBoxIndependentRadii.Checked = token.independent_radii;
            checkBoxTopLeft.Checked = token.sync_topleft;
            checkBoxTopRight.Checked = token.sync_topright;
            checkBoxBottomLeft.Checked = token.sync_bottomleft;
            checkBoxBottomRight.Checked = token.sync_bottomright;
            textBoxTopLeftX.Text = token.corner_radius_topleft_x.ToString();
            independent_corner_radii.topleft_y
                = textBoxTopLeftY.Text
                = token.corner_radius_topleft_y.ToString();
            independent_corner_radii.topright_x
                = textBoxTopRightX.Text
                = token.corner_radius_topright_x.ToString();
            independent_corner_radii.topright_y
                = textBoxTopRightY.Text
                = token.corner_radius_topright_y.ToString();
            independent_corner_radii.bottomleft_x
                = textBoxBottomLeftX.Text
                = token.corner_radius_bottomleft_x.ToString();
            independent_corner_radii.bottomleft_y
                = textBoxBottomLeftY.Text
                = token.corner_radius_bottomleft_y.ToString();
            independent_corner_radii.bottomright_x
                = textBoxBottomRightX.Text
                = token.corner_radius_bottomright_x.ToString();
            independent_corner_radii.bottomright_y
                = textBoxBottomRightY.Text
                = token.corner_radius_bottomright_y.ToString();
            // Each bar stores the corner at its low end: top and bottom take the left corners' X,
            // left and right take the bottom corners' Y. This matches the scroll handlers, which
            // write Value to that corner and Maximum - Value to the opposite one. Values are
            // clamped to the range set in Load.
            trackBarTop.Value = Helper.Constrain(
                token.corner_radius_topleft_x,
                trackBarTop.Minimum,
                trackBarTop.Maximum);
            trackBarBottom.Value = Helper.Constrain(
                token.corner_radius_bottomleft_x,
                trackBarBottom.Minimum,
                trackBarBottom.Maximum);
            trackBarLeft.Value = Helper.Constrain(
                token.corner_radius_bottomleft_y,
                trackBarLeft.Minimum,
                trackBarLeft.Maximum);
            trackBarRight.Value = Helper.Constrain(
                token.corner_radius_bottomright_y,
                trackBarRight.Minimum,
                trackBarRight.Maximum);
        }

        /// <summary>
        /// Enables the radius inputs for the current mode. The top-left X box is never disabled
        /// here, so in common mode it is the only usable box. In independent mode each Y box is
        /// disabled while its corner's sync box is checked, because it then mirrors X. Finally it
        /// marks the scaling indicators for recalculation.
        /// </summary>
        private void UpdateRadiiControls()
        {
            if (checkBoxIndependentRadii.Checked)
            {
                checkBoxTopLeft.Enabled = true;
                checkBoxBottomLeft.Enabled = true;
                checkBoxTopRight.Enabled = true;
                checkBoxBottomRight.Enabled = true;
                textBoxTopLeftY.Enabled = !checkBoxTopLeft.Checked;
                textBoxTopRightX.Enabled = true;
                textBoxTopRightY.Enabled = !checkBoxTopRight.Checked;
                textBoxBottomLeftX.Enabled = true;
                textBoxBottomLeftY.Enabled = !checkBoxBottomLeft.Checked;
                textBoxBottomRightX.Enabled = true;
                textBoxBottomRightY.Enabled = !checkBoxBottomRight.Checked;
            }
            else
            {
                checkBoxTopLeft.Enabled = false;
                checkBoxBottomLeft.Enabled = false;
                checkBoxTopRight.Enabled = false;
                checkBoxBottomRight.Enabled = false;
                textBoxTopLeftY.Enabled = false;
                textBoxTopRightX.Enabled = false;
                textBoxTopRightY.Enabled = false;
                textBoxBottomLeftX.Enabled = false;
                textBoxBottomLeftY.Enabled = false;
                textBoxBottomRightX.Enabled = false;
                textBoxBottomRightY.Enabled = false;
            }
            update_scaling_indicators = true;
        }

        /// <summary>
        /// Does nothing unless a radius change set the flag. For each side it passes the two
        /// relevant radius texts and that side's length to Helper.RequiresScaling and shows the
        /// side's lime marker from the result. The key square and its label are shown only when at
        /// least one marker is visible.
        /// </summary>
        private void UpdateRadiiScalingIndicators()
        {
            if (update_scaling_indicators)
            {
                PdnRegion sourceselection = Effect.EnvironmentParameters.GetSelection(
                        Effect.EnvironmentParameters.SourceSurface.Bounds);
                // The bounds are read again on each recalculation instead of reusing the values
                // from Load.
                Rectangle sourcebounds = sourceselection.GetBoundsInt();
                if (checkBoxIndependentRadii.Checked)
                {
                    panelScalingTop.Visible = Helper.RequiresScaling(
                        textBoxTopLeftX.Text,
                        textBoxTopRightX.Text,
                        sourcebounds.Width);
                    panelScalingBottom.Visible = Helper.RequiresScaling(
                        textBoxBottomLeftX.Text,
                        textBoxBottomRightX.Text,
                        sourcebounds.Width);
                    // Vertical sides use each corner's Y text, or its X text when that corner is
                    // synced, since a synced Y mirrors X.
                    panelScalingLeft.Visible = Helper.RequiresScaling(
                        checkBoxTopLeft.Checked
                        ? textBoxTopLeftX.Text
                        : textBoxTopLeftY.Text,
                        checkBoxBottomLeft.Checked
                        ? textBoxBottomLeftX.Text
                        : textBoxBottomLeftY.Text,
                        sourcebounds.Height);
                    panelScalingRight.Visible = Helper.RequiresScaling(
                        checkBoxTopRight.Checked
                        ? textBoxTopRightX.Text
                        : textBoxTopRightY.Text,
                        checkBoxBottomRight.Checked
                        ? textBoxBottomRightX.Text
                        : textBoxBottomRightY.Text,
                        sourcebounds.Height);
                }
                else
                {
                    // In common mode every corner uses the top-left X radius, so that text is
                    // passed for both corners of each side: horizontal sides are checked against
                    // the width and vertical sides against the height.
                    panelScalingTop.Visible = panelScalingBottom.Visible
                        = Helper.RequiresScaling(
                            textBoxTopLeftX.Text,
                            textBoxTopLeftX.Text,
                            sourcebounds.Width);
                    panelScalingLeft.Visible = panelScalingRight.Visible
                        = Helper.RequiresScaling(
                            textBoxTopLeftX.Text,
                            textBoxTopLeftX.Text,
                            sourcebounds.Height);
                }
                if (panelScalingTop.Visible ||
                    panelScalingBottom.Visible ||
                    panelScalingLeft.Visible ||
                    panelScalingRight.Visible)
                {
                    panelScalingKey.Visible = true;
                    labelScalingKey.Visible = true;
                }
                else
                {
                    panelScalingKey.Visible = false;
                    labelScalingKey.Visible = false;
                }
                // Cleared so the next delayed update skips this work unless a radius handler sets
                // the flag again.
                update_scaling_indicators = false;
            }
        }

        /// <summary>
        /// Refreshes the fill controls in a cascade. The fill check box enables its three colour
        /// radios; the gradient mode box is enabled only when the gradient radio is both enabled
        /// and checked; the angle box and bar are enabled only when that mode box is enabled and
        /// set to Angle. Both check box labels turn red when neither fill nor outline is on.
        /// </summary>
        private void UpdateFillControls()
        {
            if (checkBoxFill.Checked || checkBoxOutline.Checked)
            {
                checkBoxFill.ForeColor = SystemColors.ControlText;
                checkBoxOutline.ForeColor = SystemColors.ControlText;
            }
            else
            {
                checkBoxFill.ForeColor = Color.Red;
                checkBoxOutline.ForeColor = Color.Red;
            }
            if (checkBoxFill.Checked)
            {
                radioButtonFillPrimaryColour.Enabled = true;
                radioButtonFillSecondaryColour.Enabled = true;
                radioButtonFillLinearGradient.Enabled = true;
            }
            else
            {
                radioButtonFillPrimaryColour.Enabled = false;
                radioButtonFillSecondaryColour.Enabled = false;
                radioButtonFillLinearGradient.Enabled = false;
            }
            if (radioButtonFillLinearGradient.Enabled &&
                radioButtonFillLinearGradient.Checked)
                comboBoxFillLinearGradientMode.Enabled = true;
            else
                comboBoxFillLinearGradientMode.Enabled = false;
            if (comboBoxFillLinearGradientMode.Enabled &&
                comboBoxFillLinearGradientMode.SelectedIndex == (int)
                LinearGradientModeEx.Angle)
            {
                textBoxFillBrushAngle.Enabled = true;
                trackBarFillBrushAngle.Enabled = true;
            }
            else
            {
                textBoxFillBrushAngle.Enabled = false;
                trackBarFillBrushAngle.Enabled = false;
            }
            // Overlap is enabled only when fill and outline are both on. This block is repeated in
            // UpdateOutlineControls so either check box leaves it correct.
            if (checkBoxFill.Checked && checkBoxOutline.Checked)
            {
                trackBarFillOverlap.Enabled = true;
                filteredTextBoxFillOverlap.Enabled = true;
            }
            else
            {
                trackBarFillOverlap.Enabled = false;
                filteredTextBoxFillOverlap.Enabled = false;
            }
        }

        /// <summary>
        /// Outline counterpart of UpdateFillControls with the same cascade; the outline check box
        /// also gates the brush width bar and text box.
        /// </summary>
        private void UpdateOutlineControls()
        {
            if (checkBoxFill.Checked || checkBoxOutline.Checked)
            {
                checkBoxFill.ForeColor = SystemColors.ControlText;
                checkBoxOutline.ForeColor = SystemColors.ControlText;
            }
            else
            {
                checkBoxFill.ForeColor = Color.Red;
                checkBoxOutline.ForeColor = Color.Red;
            }
            if (checkBoxOutline.Checked)
            {
                radioButtonOutlinePrimaryColour.Enabled = true;
                radioButtonOutlineSecondaryColour.Enabled = true;
                radioButtonOutlineLinearGradient.Enabled = true;
                trackBarBrushWidth.Enabled = true;
                textBoxBrushWidth.Enabled = true;
            }
            else
            {
                radioButtonOutlinePrimaryColour.Enabled = false;
                radioButtonOutlineSecondaryColour.Enabled = false;
                radioButtonOutlineLinearGradient.Enabled = false;
                trackBarBrushWidth.Enabled = false;
                textBoxBrushWidth.Enabled = false;
            }
            if (radioButtonOutlineLinearGradient.Enabled &&
                radioButtonOutlineLinearGradient.Checked)
                comboBoxOutlineLinearGradientMode.Enabled = true;
            else
                comboBoxOutlineLinearGradientMode.Enabled = false;
            if (comboBoxOutlineLinearGradientMode.Enabled &&
                comboBoxOutlineLinearGradientMode.SelectedIndex == (int)
                    LinearGradientModeEx.Angle)
            {
                textBoxOutlineBrushAngle.Enabled = true;
                trackBarOutlineBrushAngle.Enabled = true;
            }
            else
            {
                textBoxOutlineBrushAngle.Enabled = false;
                trackBarOutlineBrushAngle.Enabled = false;
            }
            if (checkBoxFill.Checked && checkBoxOutline.Checked)
            {
                trackBarFillOverlap.Enabled = true;
                filteredTextBoxFillOverlap.Enabled = true;
            }
            else
            {
                trackBarFillOverlap.Enabled = false;
                filteredTextBoxFillOverlap.Enabled = false;
            }
        }

        /// <summary>
        /// Resets only the radius fields of the base token, reloads the radius controls from it and
        /// schedules an update; all other settings stay as they are.
        /// </summary>
        private void buttonResetRadii_Click(object sender, EventArgs e)
        {
            if (theEffectToken is RoundedRectangleToken)
            {
                RoundedRectangleToken token = theEffectToken
                    as RoundedRectangleToken;
                token.ResetRadiiDefaults();
                InitRadiiControlsFromToken(token);
                FinishTokenUpdateDelayed();
            }
        }

        /// <summary>
        /// Resets the whole token and reloads the dialog; InitDialogFromToken then replaces the
        /// brush width with the host's current width.
        /// </summary>
        private void buttonResetDefaults_Click(object sender, EventArgs e)
        {
            if (theEffectToken is RoundedRectangleToken)
            {
                RoundedRectangleToken token = theEffectToken
                    as RoundedRectangleToken;
                token.ResetDefaults();
                InitDialogFromToken(token);
                FinishTokenUpdateDelayed();
            }
        }

        /// <summary>
        /// Copies the check box into the static flag and schedules an update, so the change reaches
        /// FinishTokenUpdate.
        /// </summary>
        private void checkBoxShowOriginal_CheckedChanged(
            object sender,
            EventArgs e)
        {
            show_original = checkBoxShowOriginal.Checked;
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// show_original is cleared before the final FinishTokenUpdate, which runs here at once
        /// rather than through the timer. Close then raises FormClosing, which disposes any timer
        /// still pending.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            show_original = false;
            DialogResult = DialogResult.OK;
            FinishTokenUpdate();
            Close();
        }

        /// <summary>
        /// One-shot delay timer; null whenever no delayed update is pending.
        /// </summary>
        private System.Threading.Timer timer1;
        /// <summary>
        /// Milliseconds from the last change to the token update.
        /// </summary>
        private const int timer1_due_time = 100;
        /// <summary>
        /// Kept in a field for as long as the timer exists.
        /// </summary>
        private System.Threading.TimerCallback timer1_callback;

        /// <summary>
        /// Due after 100 ms with period Infinite, so each timer fires its callback at most once.
        /// </summary>
        private void CreateTimer1()
        {
            timer1_callback = new System.Threading.TimerCallback(
                timer1_Callback);
            timer1 = new System.Threading.Timer(
                timer1_callback,
                null,
                timer1_due_time,
                System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Does nothing when no timer exists; otherwise it disposes the timer and clears both
        /// fields, so ChangeTimer1 creates a new one next time.
        /// </summary>
        private void DisposeTimer1()
        {
            if (timer1 != null)
            {
                timer1.Dispose();
                timer1 = null;
                timer1_callback = null;
            }
        }

        /// <summary>
        /// Starts the countdown, or restarts it if one is pending. Three edits 40 ms apart
        /// therefore give one update 100 ms after the third, about 180 ms after the first, instead
        /// of three updates.
        /// </summary>
        private void ChangeTimer1()
        {
            if (timer1 == null)
            {
                CreateTimer1();
                return;
            }
            timer1.Change(
                timer1_due_time,
                System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Every control handler calls this to request a deferred FinishTokenUpdate.
        /// </summary>
        private void FinishTokenUpdateDelayed()
        {
            ChangeTimer1();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the work is marshalled to the UI thread with Invoke,
        /// which waits until it has run; when InvokeRequired is false the callback does nothing.
        /// </summary>
        private void timer1_Callback(object obj)
        {
            if (InvokeRequired)
                Invoke(new delegate_Timer1EventHandlerCallback(
                    Timer1EventHandlerCallback));
        }

        private delegate void delegate_Timer1EventHandlerCallback();

        /// <summary>
        /// Runs on the UI thread. The timer is discarded first so any change made during this
        /// update starts a new countdown; then the indicators are refreshed and the token is
        /// finalised.
        /// </summary>
        private void Timer1EventHandlerCallback()
        {
            DisposeTimer1();
            UpdateRadiiScalingIndicators();
            FinishTokenUpdate();
        }

        /// <summary>
        /// Switching to independent mode restores the cached per-corner strings. Switching to
        /// common mode first caches the current strings, then copies the top-left X radius to every
        /// box. The save must come before ApplyCommonRadii, which would otherwise overwrite the
        /// texts before they are cached.
        /// </summary>
        private void checkBoxIndependentRadii_CheckedChanged(
            object sender,
            EventArgs e)
        {
            if (checkBoxIndependentRadii.Checked)
                ApplyIndependentRadii();
            else
            {
                SaveIndependentRadii();
                ApplyCommonRadii();
            }
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Last independent-mode text of each radius except top-left X, which the common radius
        /// never overwrites.
        /// </summary>
        private struct IndependentCornerRadii
        {
            public string
                topleft_y,
                topright_x,
                topright_y,
                bottomleft_x,
                bottomleft_y,
                bottomright_x,
                bottomright_y;
        }

        /// <summary>
        /// Seeded by InitRadiiControlsFromToken and updated by SaveIndependentRadii and the four
        /// sync handlers.
        /// </summary>
        private IndependentCornerRadii independent_corner_radii;

        /// <summary>
        /// Y boxes of synced corners are skipped because they only mirror X; their cached value
        /// stays the one stored when sync was turned on.
        /// </summary>
        private void SaveIndependentRadii()
        {
            if (!checkBoxTopLeft.Checked)
                independent_corner_radii.topleft_y = textBoxTopLeftY.Text;
            independent_corner_radii.topright_x = textBoxTopRightX.Text;
            if (!checkBoxTopRight.Checked)
                independent_corner_radii.topright_y = textBoxTopRightY.Text;
            independent_corner_radii.bottomleft_x = textBoxBottomLeftX.Text;
            if (!checkBoxBottomLeft.Checked)
                independent_corner_radii.bottomleft_y = textBoxBottomLeftY.Text;
            independent_corner_radii.bottomright_x = textBoxBottomRightX.Text;
            if (!checkBoxBottomRight.Checked)
                independent_corner_radii.bottomright_y =
                    textBoxBottomRightY.Text;
        }

        /// <summary>
        /// Restores the cached texts; a synced corner keeps its Y mirroring X instead.
        /// </summary>
        private void ApplyIndependentRadii()
        {
            if (!checkBoxTopLeft.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxTopLeftY,
                    independent_corner_radii.topleft_y);
            textBoxTopRightX.Text = independent_corner_radii.topright_x;
            if (!checkBoxTopRight.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxTopRightY,
                    independent_corner_radii.topright_y);
            textBoxBottomLeftX.Text = independent_corner_radii.bottomleft_x;
            if (!checkBoxBottomLeft.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxBottomLeftY,
                    independent_corner_radii.bottomleft_y);
            textBoxBottomRightX.Text = independent_corner_radii.bottomright_x;
            if (!checkBoxBottomRight.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxBottomRightY,
                    independent_corner_radii.bottomright_y);
        }

        /// <summary>
        /// A chained assignment, evaluated from right to left, so every other box receives the
        /// top-left X text; each assignment can raise that box's TextChanged handler.
        /// </summary>
        private void ApplyCommonRadii()
        {
            textBoxTopLeftY.Text = textBoxTopRightX.Text = textBoxTopRightY.Text
                = textBoxBottomLeftX.Text = textBoxBottomLeftY.Text
                = textBoxBottomRightX.Text = textBoxBottomRightY.Text
                = textBoxTopLeftX.Text;
        }

        /// <summary>
        /// Turning sync on caches the current Y and copies X into it; turning it off puts the
        /// cached Y back. For X = 20 and Y = 35, checking shows 20 in Y and unchecking restores 35.
        /// The other three corners follow the same pattern.
        /// </summary>
        private void checkBoxTopLeft_CheckedChanged(
            object sender,
            EventArgs e)
        {
            if (checkBoxTopLeft.Checked)
            {
                independent_corner_radii.topleft_y = textBoxTopLeftY.Text;
                Helper.AssignTextIfNotEqual(
                    textBoxTopLeftY,
                    textBoxTopLeftX.Text);
            }
            else
                Helper.AssignTextIfNotEqual(
                    textBoxTopLeftY,
                    independent_corner_radii.topleft_y);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void checkBoxTopRight_CheckedChanged(
            object sender,
            EventArgs e)
        {
            if (checkBoxTopRight.Checked)
            {
                independent_corner_radii.topright_y = textBoxTopRightY.Text;
                Helper.AssignTextIfNotEqual(
                    textBoxTopRightY,
                    textBoxTopRightX.Text);
            }
            else
                Helper.AssignTextIfNotEqual(
                    textBoxTopRightY,
                    independent_corner_radii.topright_y);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void checkBoxBottomLeft_CheckedChanged(
            object sender,
            EventArgs e)
        {
            if (checkBoxBottomLeft.Checked)
            {
                independent_corner_radii.bottomleft_y =
                    textBoxBottomLeftY.Text;
                Helper.AssignTextIfNotEqual(
                    textBoxBottomLeftY,
                    textBoxBottomLeftX.Text);
            }
            else
                Helper.AssignTextIfNotEqual(
                    textBoxBottomLeftY,
                    independent_corner_radii.bottomleft_y);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void checkBoxBottomRight_CheckedChanged(
            object sender,
            EventArgs e)
        {
            if (checkBoxBottomRight.Checked)
            {
                independent_corner_radii.bottomright_y =
                    textBoxBottomRightY.Text;
                Helper.AssignTextIfNotEqual(
                    textBoxBottomRightY,
                    textBoxBottomRightX.Text);
            }
            else
                Helper.AssignTextIfNotEqual(
                    textBoxBottomRightY,
                    independent_corner_radii.bottomright_y);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// The top-left X box drives the common radius: in common mode every box follows it,
        /// otherwise only its own Y follows, and only when synced.
        /// </summary>
        private void textBoxTopLeftX_TextChanged(object sender, EventArgs e)
        {
            if (!checkBoxIndependentRadii.Checked)
                ApplyCommonRadii();
            else if (checkBoxTopLeft.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxTopLeftY,
                    textBoxTopLeftX.Text);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Mirrors X into Y only while this corner is synced; the bottom X handlers follow the same
        /// rule.
        /// </summary>
        private void textBoxTopRightX_TextChanged(object sender, EventArgs e)
        {
            if (checkBoxTopRight.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxTopRightY,
                    textBoxTopRightX.Text);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void textBoxBottomLeftX_TextChanged(object sender, EventArgs e)
        {
            if (checkBoxBottomLeft.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxBottomLeftY,
                    textBoxBottomLeftX.Text);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void textBoxBottomRightX_TextChanged(object sender, EventArgs e)
        {
            if (checkBoxBottomRight.Checked)
                Helper.AssignTextIfNotEqual(
                    textBoxBottomRightY,
                    textBoxBottomRightX.Text);
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Y edits need no mirroring, so they only refresh enablement, flag the indicators and
        /// schedule an update.
        /// </summary>
        private void textBoxTopLeftY_TextChanged(object sender, EventArgs e)
        {
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void textBoxTopRightY_TextChanged(object sender, EventArgs e)
        {
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void textBoxBottomLeftY_TextChanged(object sender, EventArgs e)
        {
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        private void textBoxBottomRightY_TextChanged(object sender, EventArgs e)
        {
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Dragging the top bar splits the width between the two top corners. Sync is unchecked
        /// first, so each corner's cached Y comes back and the new X values are not mirrored into
        /// Y. Independent mode is forced next, which restores cached radii if it was off, and only
        /// then are the X texts written. With a width of 200 and Value 70, top-left X becomes 70
        /// and top-right X becomes 130.
        /// </summary>
        private void trackBarTop_Scroll(object sender, EventArgs e)
        {
            checkBoxTopLeft.Checked = false;
            checkBoxTopRight.Checked = false;
            checkBoxIndependentRadii.Checked = true;
            textBoxTopLeftX.Text = trackBarTop.Value.ToString();
            textBoxTopRightX.Text = (trackBarTop.Maximum - trackBarTop.Value)
                .ToString();
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Same split along the bottom edge for the two bottom corners' X radii.
        /// </summary>
        private void trackBarBottom_Scroll(object sender, EventArgs e)
        {
            checkBoxBottomLeft.Checked = false;
            checkBoxBottomRight.Checked = false;
            checkBoxIndependentRadii.Checked = true;
            textBoxBottomLeftX.Text = trackBarBottom.Value.ToString();
            textBoxBottomRightX.Text = (trackBarBottom.Maximum -
                trackBarBottom.Value).ToString();
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Vertical counterpart: Value goes to bottom-left Y and Maximum - Value to top-left Y, so
        /// a height of 120 with Value 30 gives 30 and 90.
        /// </summary>
        private void trackBarLeft_Scroll(object sender, EventArgs e)
        {
            checkBoxTopLeft.Checked = false;
            checkBoxBottomLeft.Checked = false;
            checkBoxIndependentRadii.Checked = true;
            textBoxBottomLeftY.Text = trackBarLeft.Value.ToString();
            textBoxTopLeftY.Text = (trackBarLeft.Maximum -
                trackBarLeft.Value).ToString();
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Same split down the right side for the two right corners' Y radii.
        /// </summary>
        private void trackBarRight_Scroll(object sender, EventArgs e)
        {
            checkBoxTopRight.Checked = false;
            checkBoxBottomRight.Checked = false;
            checkBoxIndependentRadii.Checked = true;
            textBoxBottomRightY.Text = trackBarRight.Value.ToString();
            textBoxTopRightY.Text = (trackBarRight.Maximum -
                trackBarRight.Value).ToString();
            UpdateRadiiControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Each fill handler refreshes fill enablement and schedules an update.
        /// </summary>
        private void checkBoxFill_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFillControls();
            FinishTokenUpdateDelayed();
        }

        private void radioButtonFillColour_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFillControls();
            FinishTokenUpdateDelayed();
        }

        private void comboBoxFillLinearGradientMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFillControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Keeps the angle bar in step with the typed text: the text goes through
        /// Helper.FloatTryParseWrapAngle180 and is rounded before it reaches the bar.
        /// </summary>
        private void textBoxFillBrushAngle_TextChanged(object sender, EventArgs e)
        {
            Helper.AssignValueIfNotEqual(
                    trackBarFillBrushAngle,
                    (int)Math.Round(
                        Helper.FloatTryParseWrapAngle180(
                            textBoxFillBrushAngle.Text)));
            UpdateFillControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// The scroll handler only writes the text; the token update is scheduled by the text box's
        /// TextChanged handler, which this assignment can raise.
        /// </summary>
        private void trackBarFillBrushAngle_Scroll(object sender, EventArgs e)
        {
            Helper.AssignTextIfNotEqual(
                    textBoxFillBrushAngle,
                    trackBarFillBrushAngle.Value.ToString());
        }

        private void trackBarFillOverlap_Scroll(object sender, EventArgs e)
        {
            Helper.AssignTextIfNotEqual(
                filteredTextBoxFillOverlap,
                trackBarFillOverlap.Value.ToString());
        }

        /// <summary>
        /// Typed overlap is converted with the overlap bar's current Minimum and Maximum as bounds
        /// before it moves the bar.
        /// </summary>
        private void filteredTextBoxFillOverlap_TextChanged(object sender, EventArgs e)
        {
            Helper.AssignValueIfNotEqual(
                trackBarFillOverlap,
                (int)Math.Round(
                    Helper.FloatTryParseConstrain(
                        filteredTextBoxFillOverlap.Text,
                        trackBarFillOverlap.Minimum,
                        trackBarFillOverlap.Maximum)));
            UpdateFillControls();
            FinishTokenUpdateDelayed();
        }

        private void checkBoxOutline_CheckedChanged(object sender, EventArgs e)
        {
            UpdateOutlineControls();
            FinishTokenUpdateDelayed();
        }

        private void radioButtonOutlineColour_CheckedChanged(object sender, EventArgs e)
        {
            UpdateOutlineControls();
            FinishTokenUpdateDelayed();
        }

        private void comboBoxOutlineLinearGradientMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateOutlineControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Outline angle text drives its bar the same way as the fill angle.
        /// </summary>
        private void textBoxOutlineBrushAngle_TextChanged(object sender, EventArgs e)
        {
            Helper.AssignValueIfNotEqual(
                    trackBarOutlineBrushAngle,
                    (int)Math.Round(
                        Helper.FloatTryParseWrapAngle180(
                            textBoxOutlineBrushAngle.Text)));
            UpdateOutlineControls();
            FinishTokenUpdateDelayed();
        }

        private void trackBarOutlineBrushAngle_Scroll(object sender, EventArgs e)
        {
            Helper.AssignTextIfNotEqual(
                    textBoxOutlineBrushAngle,
                    trackBarOutlineBrushAngle.Value.ToString());
        }

        /// <summary>
        /// Changing the width also moves the overlap limits: the overlap is re-clamped to half the
        /// new width, and the overlap bar's range, value and LargeChange are rebuilt. With width 9
        /// and overlap 10, the limit is 4.5, the text shows 4.5, the bar's Maximum and Value round
        /// to 4, and LargeChange is (int)0.45 = 0.
        /// </summary>
        private void trackBarBrushWidth_Scroll(object sender, EventArgs e)
        {
            Helper.AssignTextIfNotEqual(
                textBoxBrushWidth,
                trackBarBrushWidth.Value.ToString());
            float min_fill_overlap = 0;
            float max_fill_overlap = trackBarBrushWidth.Value / 2f;
            float fill_overlap_constrained = Helper.Constrain(
                (float)trackBarFillOverlap.Value,
                min_fill_overlap,
                max_fill_overlap);
            filteredTextBoxFillOverlap.Text =
                fill_overlap_constrained.ToString();
            trackBarFillOverlap.Minimum = (int)min_fill_overlap;
            trackBarFillOverlap.Maximum = (int)Math.Round(
                max_fill_overlap);
            trackBarFillOverlap.Value = (int)Math.Round(
                fill_overlap_constrained);
            trackBarFillOverlap.LargeChange = (int)(
                max_fill_overlap / 10);
        }

        /// <summary>
        /// Typed width moves the bar within its 1..500 range and refreshes outline enablement; this
        /// handler leaves the overlap range alone, which is rebuilt in trackBarBrushWidth_Scroll
        /// and InitDialogFromToken.
        /// </summary>
        private void textBoxBrushWidth_TextChanged(object sender, EventArgs e)
        {
            Helper.AssignValueIfNotEqual(
                trackBarBrushWidth,
                (int)Math.Round(
                    Helper.FloatTryParseConstrain(
                        textBoxBrushWidth.Text,
                        trackBarBrushWidth.Minimum,
                        trackBarBrushWidth.Maximum)));
            UpdateOutlineControls();
            FinishTokenUpdateDelayed();
        }

        /// <summary>
        /// Antialias has no dependent controls, so it only schedules an update.
        /// </summary>
        private void checkBoxAntialias_CheckedChanged(object sender, EventArgs e)
        {
            FinishTokenUpdateDelayed();
        }
    }
}
