/*
 * Windows Forms dialog for a Paint.NET effect that edits an IntensityEffectToken: the blend mode,
 * which of the four channels are affected, a 0–255 opacity, channel removal, and a swizzle that
 * maps one original channel onto a new one. InitialInitToken supplies a default token, and
 * InitDialogFromToken loads the controls from a token. Each check box, radio button, the mode
 * list, the slider and the number box are wired to ItemChange, which rewrites the token from the
 * current control state through InitTokenFromDialog. SizeChange grows or shrinks the form to show
 * or hide the swizzle section. The enums at the end supply the mode list and the channel codes.
 */
using PaintDotNet.Effects;
using PaintDotNet;

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace MilaTix
{
    public class IntensityEffectConfig
        : EffectConfigDialog
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.CheckBox alphaCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox redCheckBox;
        private System.Windows.Forms.CheckBox blueCheckBox;
        private System.Windows.Forms.CheckBox greenCheckBox;
        private System.Windows.Forms.ComboBox modeBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TrackBar opacityBar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown opacityNumeric;
        private System.Windows.Forms.CheckBox removeCheckBox;
        private System.Windows.Forms.CheckBox swizzleBox;
        private System.Windows.Forms.GroupBox originalChannelGroupBox;
        private System.Windows.Forms.RadioButton origRedRadio;
        private System.Windows.Forms.RadioButton origBlueRadio;
        private System.Windows.Forms.RadioButton origGreenRadio;
        private System.Windows.Forms.RadioButton origAlphaRadio;
        private System.Windows.Forms.GroupBox newChannelGroup;
        private System.Windows.Forms.RadioButton newRedRadio;
        private System.Windows.Forms.RadioButton newBlueRadio;
        private System.Windows.Forms.RadioButton newGreenRadio;
        private System.Windows.Forms.RadioButton newAlphaRadio;
        private System.Windows.Forms.CheckBox emptyValueBox;
        private RadioButton newRadioNone;

        public IntensityEffectConfig()
        {
	        InitializeComponent();

            // Adds the five IntensityEffectMode values in numeric order, so a list index equals
            // its enum value; both token methods rely on this when casting SelectedIndex. A new
            // mode needs this bound raised.
            for (int i = 0; i < 5; i++)
            {
                modeBox.Items.Add((IntensityEffectMode)i);
            }
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new IntensityEffectToken();
        }

        protected override void InitTokenFromDialog()
        {
            IntensityEffectToken token = EffectToken as IntensityEffectToken;

            // SelectedIndex is -1 when nothing is selected, which casts to a value outside the
            // defined modes.
            token.mode = (IntensityEffectMode)modeBox.SelectedIndex;
            token.allowAlphaChannel = alphaCheckBox.Checked;
            token.allowBlueChannel = blueCheckBox.Checked;
            token.allowGreenChannel = greenCheckBox.Checked;
            token.allowRedChannel = redCheckBox.Checked;
            // The slider runs from 0 to 255, so a value of 128 becomes 128/255, about 0.502.
            token.opacity = (float)(opacityBar.Value) / 255.0f;
            token.removeColorChannels = removeCheckBox.Checked;
            token.swizzleColors = swizzleBox.Checked;
            token.SwizzleTunnel.EmptyValue = emptyValueBox.Checked;

            // Set Original Channel
            ColorChannel origChannel = ColorChannel.Alpha;
            // The locals are crossed: newChannel collects the Original Channel radios and
            // origChannel collects the New Channel radios, and the crossed assignment below puts
            // each back in its matching tunnel property. If no radio in a group is checked,
            // OriginalChannel stays Red and NewChannel stays Alpha.
            ColorChannel newChannel = ColorChannel.Red;

            if (origAlphaRadio.Checked)
            {
                newChannel = ColorChannel.Alpha;
            }
            else if (origBlueRadio.Checked)
            {
                newChannel = ColorChannel.Blue;
            }
            else if (origGreenRadio.Checked)
            {
                newChannel = ColorChannel.Green;
            }
            else if (origRedRadio.Checked)
            {
                newChannel = ColorChannel.Red;
            }

            // New Channel
            if (newAlphaRadio.Checked)
            {
                origChannel = ColorChannel.Alpha;
            }
            else if (newBlueRadio.Checked)
            {
                origChannel = ColorChannel.Blue;
            }
            else if (newGreenRadio.Checked)
            {
                origChannel = ColorChannel.Green;
            }
            else if (newRedRadio.Checked)
            {
                origChannel = ColorChannel.Red;
            }
            else if (newRadioNone.Checked)
            {
                // None is offered only for the new channel; the original group has no such radio.
                origChannel = ColorChannel.None;
            }

            token.SwizzleTunnel.OriginalChannel = newChannel;
            token.SwizzleTunnel.NewChannel = origChannel;

            EffectToken = token;
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            IntensityEffectToken token = effectToken as IntensityEffectToken;

            redCheckBox.Checked = token.allowRedChannel;
            greenCheckBox.Checked = token.allowGreenChannel;
            blueCheckBox.Checked = token.allowBlueChannel;
            alphaCheckBox.Checked = token.allowAlphaChannel;
            // token.mode must be 0 to 4, or setting SelectedIndex throws
            // ArgumentOutOfRangeException.
            modeBox.SelectedIndex = (int)token.mode;
            // Converts back to the 0–255 scale by truncation: opacity 0.5 gives 127 for the slider
            // and the number box, and 50% for the label. An opacity outside 0–1 makes the slider
            // or the number box throw.
            int i = (int)(token.opacity * 255.0f);
            opacityBar.Value = i;
            label3.Text = ((int)(token.opacity * 100.0f)).ToString() + "%";
            opacityNumeric.Value = i;
            removeCheckBox.Checked = token.removeColorChannels;
            swizzleBox.Checked = token.swizzleColors;
            // The swizzle controls can be used only while swizzling is on.
            originalChannelGroupBox.Enabled = swizzleBox.Checked;
            newChannelGroup.Enabled = swizzleBox.Checked;

            // Set Swap Colors Here
            ColorChannel originalChannel = token.SwizzleTunnel.OriginalChannel;
            // One radio ends up checked when the channel matches a member of this group; None, or
            // 0, which no ColorChannel member has, leaves all four original radios unchecked.
            origAlphaRadio.Checked = originalChannel == ColorChannel.Alpha;
            origBlueRadio.Checked = originalChannel == ColorChannel.Blue;
            origGreenRadio.Checked = originalChannel == ColorChannel.Green;
            origRedRadio.Checked = originalChannel == ColorChannel.Red;

            // New Channel
            ColorChannel newChannel = token.SwizzleTunnel.NewChannel;
            newAlphaRadio.Checked = newChannel == ColorChannel.Alpha;
            newBlueRadio.Checked = newChannel == ColorChannel.Blue;
            newGreenRadio.Checked = newChannel == ColorChannel.Green;
            newRedRadio.Checked = newChannel == ColorChannel.Red;
            newRadioNone.Checked = newChannel == ColorChannel.None;

            emptyValueBox.Enabled = swizzleBox.Checked;
            emptyValueBox.Checked = token.SwizzleTunnel.EmptyValue;

            SizeChange(swizzleBox.Checked);
        }

        /// <summary>
        /// true gives the 463-pixel-tall form with OK and Cancel at the bottom, below the swizzle
        /// groups. false gives a 291-pixel form with both buttons stacked on the left at y 204 and
        /// 233, leaving the swizzle section, which starts lower, out of view.
        /// </summary>
        private void SizeChange(bool change)
        {
            if (change)
            {
                this.Size = new System.Drawing.Size(354, 463);
                this.okButton.Location = new System.Drawing.Point(261, 405);
                this.cancelButton.Location = new System.Drawing.Point(12, 405);
            }
            else
            {
                this.okButton.Location = new System.Drawing.Point(12, 204);
                this.cancelButton.Location = new System.Drawing.Point(12, 233);
                this.Size = new System.Drawing.Size(354, 291);
            }
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            // Closes without setting DialogResult; for a modal dialog, WinForms then reports
            // Cancel.
            Close();
        }

        /// <summary>
        /// Shared handler for the controls. The number box value is copied into the slider first,
        /// because InitTokenFromDialog reads opacity only from opacityBar.
        /// </summary>
        private void ItemChange(object sender, EventArgs e)
        {
            if (sender is NumericUpDown)
            {
                opacityBar.Value = (int)opacityNumeric.Value;
            }

            InitTokenFromDialog();
        }

        #region Windows Form Designer generated code
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

		/// <summary>
		/// Designer-built layout. By default all four channel boxes are checked, Red is the
		/// original channel and Alpha the new one, and Empty Original Channel is checked, with both
		/// swizzle groups and that box disabled. The slider and the number box both span 0 to 255.
		/// </summary>
		private void InitializeComponent()
		{
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.alphaCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.greenCheckBox = new System.Windows.Forms.CheckBox();
            this.blueCheckBox = new System.Windows.Forms.CheckBox();
            this.redCheckBox = new System.Windows.Forms.CheckBox();
            this.modeBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.opacityBar = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.opacityNumeric = new System.Windows.Forms.NumericUpDown();
            this.removeCheckBox = new System.Windows.Forms.CheckBox();
            this.swizzleBox = new System.Windows.Forms.CheckBox();
            this.originalChannelGroupBox = new System.Windows.Forms.GroupBox();
            this.origAlphaRadio = new System.Windows.Forms.RadioButton();
            this.origGreenRadio = new System.Windows.Forms.RadioButton();
            this.origBlueRadio = new System.Windows.Forms.RadioButton();
            this.origRedRadio = new System.Windows.Forms.RadioButton();
            this.newChannelGroup = new System.Windows.Forms.GroupBox();
            this.newAlphaRadio = new System.Windows.Forms.RadioButton();
            this.newGreenRadio = new System.Windows.Forms.RadioButton();
            this.newBlueRadio = new System.Windows.Forms.RadioButton();
            this.newRedRadio = new System.Windows.Forms.RadioButton();
            this.emptyValueBox = new System.Windows.Forms.CheckBox();
            this.newRadioNone = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.opacityBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.opacityNumeric)).BeginInit();
            this.originalChannelGroupBox.SuspendLayout();
            this.newChannelGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(261, 405);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(12, 405);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // alphaCheckBox
            // 
            this.alphaCheckBox.AutoSize = true;
            this.alphaCheckBox.Checked = true;
            this.alphaCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.alphaCheckBox.Location = new System.Drawing.Point(6, 89);
            this.alphaCheckBox.Name = "alphaCheckBox";
            this.alphaCheckBox.Size = new System.Drawing.Size(53, 17);
            this.alphaCheckBox.TabIndex = 4;
            this.alphaCheckBox.Text = "Alpha";
            this.alphaCheckBox.UseVisualStyleBackColor = true;
            this.alphaCheckBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.greenCheckBox);
            this.groupBox1.Controls.Add(this.blueCheckBox);
            this.groupBox1.Controls.Add(this.redCheckBox);
            this.groupBox1.Controls.Add(this.alphaCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(75, 129);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Channels";
            // 
            // greenCheckBox
            // 
            this.greenCheckBox.AutoSize = true;
            this.greenCheckBox.Checked = true;
            this.greenCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.greenCheckBox.Location = new System.Drawing.Point(6, 43);
            this.greenCheckBox.Name = "greenCheckBox";
            this.greenCheckBox.Size = new System.Drawing.Size(55, 17);
            this.greenCheckBox.TabIndex = 2;
            this.greenCheckBox.Text = "Green";
            this.greenCheckBox.UseVisualStyleBackColor = true;
            this.greenCheckBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // blueCheckBox
            // 
            this.blueCheckBox.AutoSize = true;
            this.blueCheckBox.Checked = true;
            this.blueCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.blueCheckBox.Location = new System.Drawing.Point(6, 66);
            this.blueCheckBox.Name = "blueCheckBox";
            this.blueCheckBox.Size = new System.Drawing.Size(47, 17);
            this.blueCheckBox.TabIndex = 3;
            this.blueCheckBox.Text = "Blue";
            this.blueCheckBox.UseVisualStyleBackColor = true;
            this.blueCheckBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // redCheckBox
            // 
            this.redCheckBox.AutoSize = true;
            this.redCheckBox.Checked = true;
            this.redCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.redCheckBox.Location = new System.Drawing.Point(7, 20);
            this.redCheckBox.Name = "redCheckBox";
            this.redCheckBox.Size = new System.Drawing.Size(46, 17);
            this.redCheckBox.TabIndex = 1;
            this.redCheckBox.Text = "Red";
            this.redCheckBox.UseVisualStyleBackColor = true;
            this.redCheckBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // modeBox
            // 
            this.modeBox.FormattingEnabled = true;
            this.modeBox.Location = new System.Drawing.Point(102, 32);
            this.modeBox.Name = "modeBox";
            this.modeBox.Size = new System.Drawing.Size(200, 21);
            this.modeBox.TabIndex = 3;
            this.modeBox.SelectedValueChanged += new System.EventHandler(this.ItemChange);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(99, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Operation Mode";
            // 
            // opacityBar
            // 
            this.opacityBar.Location = new System.Drawing.Point(87, 211);
            this.opacityBar.Maximum = 255;
            this.opacityBar.Name = "opacityBar";
            this.opacityBar.Size = new System.Drawing.Size(183, 45);
            this.opacityBar.TabIndex = 5;
            this.opacityBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.opacityBar.Scroll += new System.EventHandler(this.ItemChange);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(99, 195);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Final Opacity";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(180, 195);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Opacity Percent";
            // 
            // opacityNumeric
            // 
            this.opacityNumeric.Location = new System.Drawing.Point(267, 211);
            this.opacityNumeric.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.opacityNumeric.Name = "opacityNumeric";
            this.opacityNumeric.Size = new System.Drawing.Size(72, 20);
            this.opacityNumeric.TabIndex = 11;
            this.opacityNumeric.ValueChanged += new System.EventHandler(this.ItemChange);
            // 
            // removeCheckBox
            // 
            this.removeCheckBox.AutoSize = true;
            this.removeCheckBox.Location = new System.Drawing.Point(18, 147);
            this.removeCheckBox.Name = "removeCheckBox";
            this.removeCheckBox.Size = new System.Drawing.Size(170, 17);
            this.removeCheckBox.TabIndex = 12;
            this.removeCheckBox.Text = "Remove Unselected Channels";
            this.removeCheckBox.UseVisualStyleBackColor = true;
            this.removeCheckBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // swizzleBox
            // 
            this.swizzleBox.AutoSize = true;
            this.swizzleBox.Location = new System.Drawing.Point(19, 171);
            this.swizzleBox.Name = "swizzleBox";
            this.swizzleBox.Size = new System.Drawing.Size(93, 17);
            this.swizzleBox.TabIndex = 13;
            this.swizzleBox.Text = "Swizzle Colors";
            this.swizzleBox.UseVisualStyleBackColor = true;
            this.swizzleBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // originalChannelGroupBox
            // 
            this.originalChannelGroupBox.Controls.Add(this.origAlphaRadio);
            this.originalChannelGroupBox.Controls.Add(this.origGreenRadio);
            this.originalChannelGroupBox.Controls.Add(this.origBlueRadio);
            this.originalChannelGroupBox.Controls.Add(this.origRedRadio);
            this.originalChannelGroupBox.Enabled = false;
            this.originalChannelGroupBox.Location = new System.Drawing.Point(12, 262);
            this.originalChannelGroupBox.Name = "originalChannelGroupBox";
            this.originalChannelGroupBox.Size = new System.Drawing.Size(317, 42);
            this.originalChannelGroupBox.TabIndex = 14;
            this.originalChannelGroupBox.TabStop = false;
            this.originalChannelGroupBox.Text = "Original Channel";
            // 
            // origAlphaRadio
            // 
            this.origAlphaRadio.AutoSize = true;
            this.origAlphaRadio.Location = new System.Drawing.Point(219, 20);
            this.origAlphaRadio.Name = "origAlphaRadio";
            this.origAlphaRadio.Size = new System.Drawing.Size(52, 17);
            this.origAlphaRadio.TabIndex = 3;
            this.origAlphaRadio.Text = "Alpha";
            this.origAlphaRadio.UseVisualStyleBackColor = true;
            this.origAlphaRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // origGreenRadio
            // 
            this.origGreenRadio.AutoSize = true;
            this.origGreenRadio.Location = new System.Drawing.Point(145, 20);
            this.origGreenRadio.Name = "origGreenRadio";
            this.origGreenRadio.Size = new System.Drawing.Size(54, 17);
            this.origGreenRadio.TabIndex = 2;
            this.origGreenRadio.Text = "Green";
            this.origGreenRadio.UseVisualStyleBackColor = true;
            this.origGreenRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // origBlueRadio
            // 
            this.origBlueRadio.AutoSize = true;
            this.origBlueRadio.Location = new System.Drawing.Point(75, 19);
            this.origBlueRadio.Name = "origBlueRadio";
            this.origBlueRadio.Size = new System.Drawing.Size(46, 17);
            this.origBlueRadio.TabIndex = 1;
            this.origBlueRadio.Text = "Blue";
            this.origBlueRadio.UseVisualStyleBackColor = true;
            this.origBlueRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // origRedRadio
            // 
            this.origRedRadio.AutoSize = true;
            this.origRedRadio.Checked = true;
            this.origRedRadio.Location = new System.Drawing.Point(16, 20);
            this.origRedRadio.Name = "origRedRadio";
            this.origRedRadio.Size = new System.Drawing.Size(45, 17);
            this.origRedRadio.TabIndex = 0;
            this.origRedRadio.TabStop = true;
            this.origRedRadio.Text = "Red";
            this.origRedRadio.UseVisualStyleBackColor = true;
            this.origRedRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // newChannelGroup
            // 
            this.newChannelGroup.Controls.Add(this.newRadioNone);
            this.newChannelGroup.Controls.Add(this.newAlphaRadio);
            this.newChannelGroup.Controls.Add(this.newGreenRadio);
            this.newChannelGroup.Controls.Add(this.newBlueRadio);
            this.newChannelGroup.Controls.Add(this.newRedRadio);
            this.newChannelGroup.Enabled = false;
            this.newChannelGroup.Location = new System.Drawing.Point(3, 319);
            this.newChannelGroup.Name = "newChannelGroup";
            this.newChannelGroup.Size = new System.Drawing.Size(336, 41);
            this.newChannelGroup.TabIndex = 15;
            this.newChannelGroup.TabStop = false;
            this.newChannelGroup.Text = "New Channel";
            // 
            // newAlphaRadio
            // 
            this.newAlphaRadio.AutoSize = true;
            this.newAlphaRadio.Checked = true;
            this.newAlphaRadio.Location = new System.Drawing.Point(219, 18);
            this.newAlphaRadio.Name = "newAlphaRadio";
            this.newAlphaRadio.Size = new System.Drawing.Size(52, 17);
            this.newAlphaRadio.TabIndex = 3;
            this.newAlphaRadio.TabStop = true;
            this.newAlphaRadio.Text = "Alpha";
            this.newAlphaRadio.UseVisualStyleBackColor = true;
            this.newAlphaRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // newGreenRadio
            // 
            this.newGreenRadio.AutoSize = true;
            this.newGreenRadio.Location = new System.Drawing.Point(145, 18);
            this.newGreenRadio.Name = "newGreenRadio";
            this.newGreenRadio.Size = new System.Drawing.Size(54, 17);
            this.newGreenRadio.TabIndex = 2;
            this.newGreenRadio.Text = "Green";
            this.newGreenRadio.UseVisualStyleBackColor = true;
            this.newGreenRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // newBlueRadio
            // 
            this.newBlueRadio.AutoSize = true;
            this.newBlueRadio.Location = new System.Drawing.Point(75, 18);
            this.newBlueRadio.Name = "newBlueRadio";
            this.newBlueRadio.Size = new System.Drawing.Size(46, 17);
            this.newBlueRadio.TabIndex = 1;
            this.newBlueRadio.Text = "Blue";
            this.newBlueRadio.UseVisualStyleBackColor = true;
            this.newBlueRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // newRedRadio
            // 
            this.newRedRadio.AutoSize = true;
            this.newRedRadio.Location = new System.Drawing.Point(16, 18);
            this.newRedRadio.Name = "newRedRadio";
            this.newRedRadio.Size = new System.Drawing.Size(45, 17);
            this.newRedRadio.TabIndex = 0;
            this.newRedRadio.Text = "Red";
            this.newRedRadio.UseVisualStyleBackColor = true;
            this.newRedRadio.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // emptyValueBox
            // 
            this.emptyValueBox.AutoSize = true;
            this.emptyValueBox.Checked = true;
            this.emptyValueBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.emptyValueBox.Enabled = false;
            this.emptyValueBox.Location = new System.Drawing.Point(18, 367);
            this.emptyValueBox.Name = "emptyValueBox";
            this.emptyValueBox.Size = new System.Drawing.Size(135, 17);
            this.emptyValueBox.TabIndex = 16;
            this.emptyValueBox.Text = "Empty Original Channel";
            this.emptyValueBox.UseVisualStyleBackColor = true;
            this.emptyValueBox.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // newRadioNone
            // 
            this.newRadioNone.AutoSize = true;
            this.newRadioNone.Location = new System.Drawing.Point(278, 20);
            this.newRadioNone.Name = "newRadioNone";
            this.newRadioNone.Size = new System.Drawing.Size(51, 17);
            this.newRadioNone.TabIndex = 4;
            this.newRadioNone.TabStop = true;
            this.newRadioNone.Text = "None";
            this.newRadioNone.UseVisualStyleBackColor = true;
            this.newRadioNone.CheckedChanged += new System.EventHandler(this.ItemChange);
            // 
            // IntensityEffectConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 431);
            this.Controls.Add(this.emptyValueBox);
            this.Controls.Add(this.newChannelGroup);
            this.Controls.Add(this.originalChannelGroupBox);
            this.Controls.Add(this.swizzleBox);
            this.Controls.Add(this.removeCheckBox);
            this.Controls.Add(this.opacityNumeric);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.opacityBar);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.modeBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "IntensityEffectConfig";
            this.Text = "IntenColor";
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.modeBox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.opacityBar, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.opacityNumeric, 0);
            this.Controls.SetChildIndex(this.removeCheckBox, 0);
            this.Controls.SetChildIndex(this.swizzleBox, 0);
            this.Controls.SetChildIndex(this.originalChannelGroupBox, 0);
            this.Controls.SetChildIndex(this.newChannelGroup, 0);
            this.Controls.SetChildIndex(this.emptyValueBox, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.opacityBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.opacityNumeric)).EndInit();
            this.originalChannelGroupBox.ResumeLayout(false);
            this.originalChannelGroupBox.PerformLayout();
            this.newChannelGroup.ResumeLayout(false);
            this.newChannelGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion
    }

    public enum IntensityRenderingSettings
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Order matters: a mode list index is cast straight to this enum, so the members must stay
    /// numbered 0 to 4 in this order.
    /// </summary>
    public enum IntensityEffectMode
    {
        Normal,
        Addition,
        Subtraction,
        Multiplication,
        Division
    }

    /// <summary>
    /// The byte codes begin at 1, with Blue at 2 and Green at 3, so default(ColorChannel), which is
    /// 0, names no member and checks no radio.
    /// </summary>
    public enum ColorChannel : byte
    {
        Red = 1,
        Blue = 2,
        Green = 0x03,
        Alpha = 0x04,
        None = 0x05
    }
}
