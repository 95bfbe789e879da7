/*
 * Builds, in code, a fixed-size dialog for the tree effect: eight labelled number boxes and four
 * check boxes stacked down the form, then OK and Cancel. InitialInitToken supplies a fresh token,
 * and InitDialogFromToken fills the controls from a token. InitTokenFromDialog copies the controls
 * back in the same index order. Box i and check box i always stand for token field i+1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// The tree effect's dialog: a number box for each of the token's eight amounts and a check
    /// box for each of its four options; OK reads them into the token.
    /// </summary>
    public class TreeGenConfigDialog : EffectConfigDialog
    {
        /// <summary>
        /// The three amount arrays run parallel to amounts, so index i gives box i its label,
        /// minimum and maximum.
        /// </summary>
        private static readonly string[] AmountLabels =
        {
            "Branch scale (%)", "Branching chance (%)", "Trunk rise", "Lean", "Randomness", "Depth", "Spread", "Seed (0 = random)"
        };
        private static readonly int[] AmountMinimums = { 0, 0, 0, -500, 0, 1, 0, 0 };
        /// <summary>
        /// Lean alone may go negative, and depth is held to 1..16. The top of the last box is
        /// int.MaxValue, so any non-negative int fits.
        /// </summary>
        private static readonly int[] AmountMaximums = { 100, 100, 500, 500, 100, 16, 100, int.MaxValue };
        private static readonly string[] OptionLabels = { "Outline", "Swap colours", "Edge lines", "Gradient fill" };

        private readonly NumericUpDown[] amounts = new NumericUpDown[8];
        private readonly CheckBox[] options = new CheckBox[4];

        public TreeGenConfigDialog()
        {
            this.Text = "TreeGen";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            int y = 12;
            // Each amount row takes 28 pixels. y carries on past the loop, so the check boxes and
            // buttons sit below the last row.
            for (int i = 0; i < amounts.Length; i++, y += 28)
            {
                this.Controls.Add(new Label { Text = AmountLabels[i], Location = new Point(12, y + 2), Size = new Size(140, 20) });
                amounts[i] = new NumericUpDown { Minimum = AmountMinimums[i], Maximum = AmountMaximums[i], Location = new Point(160, y), Size = new Size(100, 20) };
                this.Controls.Add(amounts[i]);
            }
            // Check box rows are 24 pixels high. After both loops y is 12 + 8·28 + 4·24 = 332, and
            // the buttons go at 340.
            for (int i = 0; i < options.Length; i++, y += 24)
            {
                options[i] = new CheckBox { Text = OptionLabels[i], Location = new Point(12, y), Size = new Size(248, 20) };
                this.Controls.Add(options[i]);
            }
            Button ok = new Button { Text = "OK", Location = new Point(104, y + 8), Size = new Size(75, 23) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(185, y + 8), Size = new Size(75, 23) };
            // OK has no DialogResult of its own, so the token is updated here before the result is
            // set and the form is closed. Cancel closes through its DialogResult without this
            // step.
            ok.Click += delegate
            {
                FinishTokenUpdate();
                this.DialogResult = DialogResult.OK;
                Close();
            };
            this.Controls.Add(ok);
            this.Controls.Add(cancel);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // The height is the last y plus the 8-pixel gap, the 23-pixel buttons and a 12-pixel
            // margin. With y = 332 that gives 375.
            this.ClientSize = new Size(272, y + 43);
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new TreeGenConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            TreeGenConfigToken token = (TreeGenConfigToken)effectToken;
            int[] values = { token.amount1, token.amount2, token.amount3, token.amount4, token.amount5, token.amount6, token.amount7, token.amount8 };
            for (int i = 0; i < amounts.Length; i++)
            {
                // Values are clamped into each box's range first, because setting
                // NumericUpDown.Value outside Minimum..Maximum throws. For example, a stored depth
                // of 20 shows as 16.
                amounts[i].Value = Math.Max(AmountMinimums[i], Math.Min(AmountMaximums[i], values[i]));
            }
            options[0].Checked = token.checbox1;
            options[1].Checked = token.checbox2;
            options[2].Checked = token.checbox3;
            options[3].Checked = token.checbox4;
        }

        protected override void InitTokenFromDialog()
        {
            TreeGenConfigToken token = (TreeGenConfigToken)theEffectToken;
            // The decimal Value of each box is cast back to the int field at the same index.
            token.amount1 = (int)amounts[0].Value;
            token.amount2 = (int)amounts[1].Value;
            token.amount3 = (int)amounts[2].Value;
            token.amount4 = (int)amounts[3].Value;
            token.amount5 = (int)amounts[4].Value;
            token.amount6 = (int)amounts[5].Value;
            token.amount7 = (int)amounts[6].Value;
            token.amount8 = (int)amounts[7].Value;
            token.checbox1 = options[0].Checked;
            token.checbox2 = options[1].Checked;
            token.checbox3 = options[2].Checked;
            token.checbox4 = options[3].Checked;
        }
    }
}
