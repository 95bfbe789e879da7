/*
 * A modal dialog that asks for one line of text, with a label, a text box, OK and Cancel. Each
 * static Show overload builds a fresh form, fills in caption, prompt and starting text, and runs
 * it with ShowDialog. Pressing OK first passes the text to a validation delegate and only then
 * closes the dialog. The numeric overloads turn the value into text, check it by parsing and
 * range-testing, and parse the accepted text again once the dialog returns OK.
 */
using System;
using System.Windows.Forms;
using IxriVia.Mathematics;

namespace IxriVia.Dialogs
{
    public class InputQuery : Form
    {
        /// <summary>
        /// A validator rejects text by throwing; returning normally accepts it.
        /// </summary>
        public delegate void ValidateString(string str);

        const string floatFormat = "0.####";

        private System.ComponentModel.IContainer components;
        private Button cancelButton;
        private Button okButton;
        protected Label label;
        protected TextBox textBox;
        /// <summary>
        /// Set by Show before the dialog opens and called by okButton_Click on every OK press.
        /// </summary>
        ValidateString validateString;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Utility stuff

        private void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label = new System.Windows.Forms.Label();
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(392, 59);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(311, 59);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(12, 9);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(29, 13);
            this.label.TabIndex = 2;
            this.label.Text = "label";
            // 
            // textBox
            // 
            this.textBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.textBox.Location = new System.Drawing.Point(15, 25);
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(452, 20);
            this.textBox.TabIndex = 0;
            // 
            // InputQuery
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(479, 94);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.label);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputQuery";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Utility stuff

        public InputQuery()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The OK button has no DialogResult of its own, so the dialog closes only when the
            // line below runs; if the validator throws, that line is not reached.
            validateString.Invoke(textBox.Text);

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// width replaces the designer width. strValue is overwritten only on OK; after Cancel it
        /// still holds what the caller passed in.
        /// </summary>
        public static bool Show(string text, string caption, ref string strValue,
                                ValidateString validateString, int width)
        {
            var form = new InputQuery();
            form.Width = width;
            form.Text = caption;
            form.label.Text = text;
            form.textBox.Text = strValue;
            form.validateString = validateString;
            form.ShowInTaskbar = false;

            if (form.ShowDialog() == DialogResult.OK)
            {
                strValue = form.textBox.Text;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool Show(string text, string caption, ref string strValue)
        {
            // The validator here does nothing, so any text is accepted; the dialog is 300 wide.
            return Show(text, caption, ref strValue, str => { }, 300);
        }

        public static bool Show(string text, string caption, ref double doubleValue, double min, double max)
        {
            // "0.####" keeps at most four decimals, so 3.14159 is shown as "3.1416". Pressing OK
            // without editing then stores 3.1416.
            var strValue = doubleValue.ToString(floatFormat);
            bool result = Show(text, caption, ref strValue,
                                          str =>
                                          {
                                              // Double.Parse throws on text that is not a number,
                                              // which rejects the input the same way the range
                                              // check does.
                                              if (!RealMath.InRange(Double.Parse(str), min, max))
                                              {
                                                  throw new Exception(String.Format("Value is not in the allowed range {0:0.####} to {1:0.####}.", min, max));
                                              }
                                          }, 250);

            // Parsed again because the validator does not return the number; this exact text
            // already parsed once inside the validator.
            if (result) doubleValue = Double.Parse(strValue);

            return result;
        }

        public static bool Show(string text, string caption, ref int intValue, int min, int max)
        {
            var strValue = intValue.ToString();
            bool result = Show(text, caption, ref strValue,
                                          str =>
                                          {
                                              // Int32.Parse throws on non-integer or out-of-Int32
                                              // text, so such input is rejected before the range
                                              // test.
                                              if (!IntMath.InRange(Int32.Parse(str), min, max))
                                              {
                                                  throw new Exception(String.Format("Value is not in the allowed range {0} to {1}.", min, max));
                                              }
                                          }, 250);

            if (result) intValue = Int32.Parse(strValue);

            return result;
        }
    }
}
