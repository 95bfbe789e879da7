/*
 * A Windows Forms settings dialog for the KaleidoGen effect that moves seven numeric amounts, a
 * shape kind and four flags between its controls and a KaleidoGenConfigToken. InitializeComponent
 * must run before the token methods, since they index the controls it creates. Values read from a
 * token are clamped into each box's range before they are shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// The settings of KaleidoGen: a box for each of the seven amounts, the shape kind and the
    /// four switches. OK writes them into the token.
    /// </summary>
    public class KaleidoGenConfigDialog : EffectConfigDialog
    {
        /// <summary>
        /// Parallel arrays: index i gives the label, minimum and maximum of amounts[i] and of token
        /// field amount(i+1). For example, index 6 runs from 1 to 100.
        /// </summary>
        private static readonly string[] amountLabels = { "Shapes", "Size", "Seed (0 = random)", "Overlap", "Spread", "Opacity", "Max. line width" };
        private static readonly int[] amountMinimum = { 0, 0, 0, 0, 0, 0, 1 };
        private static readonly int[] amountMaximum = { 200, 2000, 100000, 2000, 2000, 255, 100 };

        private NumericUpDown[] amounts;
        private ComboBox shapesBox;
        private CheckBox antiaBox;
        private CheckBox fgradBox;
        private CheckBox bordrBox;
        private CheckBox greycBox;
        private Button okButton;
        private Button cancelButton;

        public KaleidoGenConfigDialog()
        {
            InitializeComponent();
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new KaleidoGenConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            KaleidoGenConfigToken token = (KaleidoGenConfigToken)effectToken;
            int[] values = { token.amount1, token.amount2, token.amount3, token.amount4, token.amount5, token.amount6, token.amount7 };
            for (int i = 0; i < amounts.Length; i++)
            {
                // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum,
                // so a stored line width of 0 is shown as 1.
                amounts[i].Value = Math.Min(Math.Max(values[i], amountMinimum[i]), amountMaximum[i]);
            }
            // Shapes 1..5 are the list's items 0..4.
            shapesBox.SelectedIndex = Math.Min(Math.Max(token.shapes - 1, 0), shapesBox.Items.Count - 1);
            antiaBox.Checked = token.antia;
            fgradBox.Checked = token.fgrad;
            bordrBox.Checked = token.bordr;
            greycBox.Checked = token.greyc;
        }

        protected override void InitTokenFromDialog()
        {
            KaleidoGenConfigToken token = (KaleidoGenConfigToken)theEffectToken;
            token.amount1 = (int)amounts[0].Value;
            token.amount2 = (int)amounts[1].Value;
            token.amount3 = (int)amounts[2].Value;
            token.amount4 = (int)amounts[3].Value;
            token.amount5 = (int)amounts[4].Value;
            token.amount6 = (int)amounts[5].Value;
            token.amount7 = (int)amounts[6].Value;
            // This is the inverse of the mapping in InitDialogFromToken, so list item 0 is stored
            // as shape 1.
            token.shapes = shapesBox.SelectedIndex + 1;
            token.antia = antiaBox.Checked;
            token.fgrad = fgradBox.Checked;
            token.bordr = bordrBox.Checked;
            token.greyc = greycBox.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Rows are stacked from the top, 26 pixels per amount. The shape row sits at y = 194, the
        /// checkboxes at 224 and the buttons at 282, which makes the client area 317 pixels high.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            int y = 12;
            this.amounts = new NumericUpDown[amountLabels.Length];
            for (int i = 0; i < amounts.Length; i++, y += 26)
            {
                this.Controls.Add(new Label { Text = amountLabels[i], Location = new Point(12, y + 2), AutoSize = true });
                this.amounts[i] = new NumericUpDown { Minimum = amountMinimum[i], Maximum = amountMaximum[i], Location = new Point(140, y), Size = new Size(90, 20) };
                this.Controls.Add(this.amounts[i]);
            }
            this.Controls.Add(new Label { Text = "Shape", Location = new Point(12, y + 2), AutoSize = true });
            this.shapesBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(140, y), Size = new Size(90, 21) };
            this.shapesBox.Items.AddRange(new object[] { "Triangles", "Rectangles", "Ellipses", "Curves", "Mixed" });
            this.Controls.Add(this.shapesBox);
            y += 30;
            this.antiaBox = new CheckBox { Text = "Antialiasing", Location = new Point(12, y), AutoSize = true };
            this.fgradBox = new CheckBox { Text = "Gradient fill", Location = new Point(140, y), AutoSize = true };
            this.bordrBox = new CheckBox { Text = "Border", Location = new Point(12, y + 24), AutoSize = true };
            this.greycBox = new CheckBox { Text = "Grey colours", Location = new Point(140, y + 24), AutoSize = true };
            this.Controls.AddRange(new Control[] { this.antiaBox, this.fgradBox, this.bordrBox, this.greycBox });
            y += 58;
            this.okButton = new Button { Text = "OK", Location = new Point(74, y), Size = new Size(75, 23) };
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(155, y), Size = new Size(75, 23) };
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            // 
            // KaleidoGenConfigDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(244, y + 35);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "KaleidoGen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
