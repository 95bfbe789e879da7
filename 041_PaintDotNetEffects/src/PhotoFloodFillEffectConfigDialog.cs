/*
 * Builds a fixed-size WinForms dialog entirely in code and moves values between its controls and a
 * PhotoFloodFillEffectConfigToken. The three overrides are the EffectConfigDialog hooks: one
 * creates a default token, one copies a token into the controls, and one copies the controls back
 * into theEffectToken. Pressing OK calls FinishTokenUpdate before the button's DialogResult closes
 * the form, so the token holds what was on screen. All controls are placed by absolute pixel
 * coordinates within a 295 by 220 client area.
 */
namespace PaintDotNet.Effects
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The effect's dialog: the pattern image file, the mode (alpha mask or move), the alpha
    /// options, and the move percentages and neutral brightness.
    /// </summary>
    public class PhotoFloodFillEffectConfigDialog : EffectConfigDialog
    {
        private readonly TextBox fileName = new TextBox();
        /// <summary>
        /// Both radio buttons sit directly on the form, so checking one unchecks the other; the
        /// token stores only whether Move is checked.
        /// </summary>
        private readonly RadioButton alphaMode = new RadioButton { Text = "Alpha mask", Checked = true };
        private readonly RadioButton moveMode = new RadioButton { Text = "Move" };
        private readonly CheckBox invert = new CheckBox { Text = "Invert" };
        private readonly CheckBox alphaMix = new CheckBox { Text = "Mix with alpha" };
        /// <summary>
        /// Percentages run from -100 to 100; the neutral brightness runs from 0 to 255.
        /// </summary>
        private readonly NumericUpDown xa = new NumericUpDown { Minimum = -100, Maximum = 100 };
        private readonly NumericUpDown ya = new NumericUpDown { Minimum = -100, Maximum = 100 };
        private readonly NumericUpDown neu = new NumericUpDown { Minimum = 0, Maximum = 255 };

        public PhotoFloodFillEffectConfigDialog()
        {
            Text = "Alpha-Displacement";
            Button browse = new Button { Text = "...", Size = new Size(30, 23), Location = new Point(255, 29) };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 185), Size = new Size(75, 23) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(210, 185), Size = new Size(75, 23) };
            fileName.SetBounds(10, 30, 240, 20);
            alphaMode.SetBounds(10, 60, 100, 20);
            moveMode.SetBounds(150, 60, 100, 20);
            invert.SetBounds(10, 85, 100, 20);
            alphaMix.SetBounds(150, 85, 130, 20);
            Label[] labels =
            {
                new Label { Text = "Pattern image (none: the canvas)", Bounds = new Rectangle(10, 10, 275, 20) },
                new Label { Text = "X %", Bounds = new Rectangle(10, 120, 40, 20) },
                new Label { Text = "Y %", Bounds = new Rectangle(100, 120, 40, 20) },
                new Label { Text = "Neutral", Bounds = new Rectangle(190, 120, 95, 20) },
            };
            xa.SetBounds(10, 140, 80, 20);
            ya.SetBounds(100, 140, 80, 20);
            neu.SetBounds(190, 140, 95, 20);
            // The file dialog is owned by this form and disposed after use. Cancelling it leaves
            // the current file name unchanged.
            browse.Click += delegate
            {
                using (OpenFileDialog open = new OpenFileDialog())
                {
                    open.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*";
                    if (open.ShowDialog(this) == DialogResult.OK) fileName.Text = open.FileName;
                }
            };
            // Copies the controls into the token through InitTokenFromDialog before the form
            // closes.
            ok.Click += delegate { FinishTokenUpdate(); };
            Controls.AddRange(new Control[] { fileName, browse, alphaMode, moveMode, invert, alphaMix, xa, ya, neu, ok, cancel });
            Controls.AddRange(labels);
            // Enter acts as OK and Escape as Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(295, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new PhotoFloodFillEffectConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            PhotoFloodFillEffectConfigToken token = (PhotoFloodFillEffectConfigToken)effectToken;
            fileName.Text = token.PhotoFileName;
            // Masktype true means Move mode, so both radio buttons are set explicitly to match it.
            moveMode.Checked = token.Masktype;
            alphaMode.Checked = !token.Masktype;
            invert.Checked = token.Invert;
            alphaMix.Checked = token.AlphaMix;
            // NumericUpDown.Value throws outside Minimum..Maximum, so stored values are clamped
            // first: an Xa of 150 shows as 100 and a neu of -5 as 0.
            xa.Value = Math.Max(xa.Minimum, Math.Min(xa.Maximum, token.Xa));
            ya.Value = Math.Max(ya.Minimum, Math.Min(ya.Maximum, token.Ya));
            neu.Value = Math.Max(neu.Minimum, Math.Min(neu.Maximum, token.neu));
        }

        protected override void InitTokenFromDialog()
        {
            PhotoFloodFillEffectConfigToken token = (PhotoFloodFillEffectConfigToken)theEffectToken;
            token.PhotoFileName = fileName.Text;
            token.Masktype = moveMode.Checked;
            token.Invert = invert.Checked;
            token.AlphaMix = alphaMix.Checked;
            // The decimal is cast to int; with no decimal places set on the control, the values
            // are whole numbers.
            token.Xa = (int)xa.Value;
            token.Ya = (int)ya.Value;
            token.neu = (int)neu.Value;
        }
    }
}
