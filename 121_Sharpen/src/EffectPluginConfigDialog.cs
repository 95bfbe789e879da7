/*
 * Shows twelve numeric spinners and a check box that mirror the fields of EffectPluginConfigToken,
 * laid out as one column of label and spinner rows. InitDialogFromToken copies the token into the
 * controls. Every spinner, the check box and OK call FinishTokenUpdate, so the token is rebuilt
 * from the controls by InitTokenFromDialog. Values pass between the two as whole numbers, so the
 * spinner ranges also bound what the token can hold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace Sharpen_ {
    /// <summary>
    /// The effect's settings: blur radius, channel weights, amount, threshold (tenths of a
    /// level), dark and bright weights, highlight and shadow factors and tones, and the on/off
    /// box, with OK and Cancel.
    /// </summary>
    public class EffectPluginConfigDialog : EffectConfigDialog {
        /// <summary>
        /// Ranges are fixed here: amount goes to 500, threshold to 1000 and the two tone spinners
        /// to 255, while the rest stop at 200. A token value outside its spinner's range makes the
        /// Value assignment in InitDialogFromToken throw.
        /// </summary>
        private NumericUpDown radius = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown red = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown green = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown blue = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown amount = new NumericUpDown { Minimum = 0, Maximum = 500 };
        private NumericUpDown threshold = new NumericUpDown { Minimum = 0, Maximum = 1000 };
        private NumericUpDown dark = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown bright = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown highlights = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown highT = new NumericUpDown { Minimum = 0, Maximum = 255 };
        private NumericUpDown shadows = new NumericUpDown { Minimum = 0, Maximum = 200 };
        private NumericUpDown shadowsT = new NumericUpDown { Minimum = 0, Maximum = 255 };
        private CheckBox checkBox1 = new CheckBox { Text = "Sharpen" };

        public EffectPluginConfigDialog() {
            Text = EffectPlugin.StaticName;
            // rows and names are parallel arrays: names[i] labels rows[i], and i also fixes how
            // far down the form that row sits.
            NumericUpDown[] rows = { radius, red, green, blue, amount, threshold, dark, bright, highlights, highT, shadows, shadowsT };
            string[] names = { "Radius", "Red", "Green", "Blue", "Amount", "Threshold", "Dark", "Bright", "Highlights", "Highlight tones", "Shadows", "Shadow tones" };
            for(int i = 0; i < rows.Length; i++) {
                // Rows are 26 pixels apart, and each label starts 2 pixels below its spinner's
                // top. The twelfth row (i = 11) sits at 296, so the check box at 324 and the
                // buttons at 356 fall below it, inside the 390-pixel client height.
                Controls.Add(new Label { Text = names[i], Location = new Point(10, 12 + 26 * i), AutoSize = true });
                rows[i].SetBounds(120, 10 + 26 * i, 80, 20);
                rows[i].ValueChanged += delegate { FinishTokenUpdate(); };
            }
            checkBox1.SetBounds(10, 324, 190, 20);
            checkBox1.CheckedChanged += delegate { FinishTokenUpdate(); };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(30, 356) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(115, 356) };
            // OK refreshes the token once more before the dialog closes with DialogResult.OK, so
            // the token holds the final control values.
            ok.Click += delegate { FinishTokenUpdate(); };
            Controls.AddRange(rows);
            Controls.Add(checkBox1);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(220, 390);
        }

        protected override void InitialInitToken() {
            theEffectToken = new EffectPluginConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken) {
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            radius.Value = token.Radius;
            red.Value = token.Redvalue;
            green.Value = token.Greenvalue;
            blue.Value = token.Bluevalue;
            amount.Value = token.Amount;
            threshold.Value = token.Threshold;
            dark.Value = token.Dark;
            bright.Value = token.Bright;
            highlights.Value = token.Highlights;
            highT.Value = token.High_T;
            shadows.Value = token.Shadows;
            shadowsT.Value = token.Shadows_T;
            checkBox1.Checked = token.checkBox1;
        }

        protected override void InitTokenFromDialog() {
            EffectPluginConfigToken token = (EffectPluginConfigToken)theEffectToken;
            // The spinners have no decimal places, so these casts keep the shown whole values
            // unchanged.
            token.Radius = (int)radius.Value;
            token.Redvalue = (int)red.Value;
            token.Greenvalue = (int)green.Value;
            token.Bluevalue = (int)blue.Value;
            token.Amount = (int)amount.Value;
            token.Threshold = (int)threshold.Value;
            token.Dark = (int)dark.Value;
            token.Bright = (int)bright.Value;
            token.Highlights = (int)highlights.Value;
            token.High_T = (int)highT.Value;
            token.Shadows = (int)shadows.Value;
            token.Shadows_T = (int)shadowsT.Value;
            token.checkBox1 = checkBox1.Checked;
        }
    }
}
