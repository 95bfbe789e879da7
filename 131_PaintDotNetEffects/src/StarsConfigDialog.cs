/*
 * Builds the Stars dialog row by row: AddRow places each label and control one 28-pixel step lower
 * and counts the rows, and the buttons and client height are then placed from that count. SetValue
 * clamps numeric token fields into their spinners' ranges, and the draw choice is a list position
 * kept in DisplayOption. InitTokenFromDialog writes everything back, storing outer rotation as an
 * int and the rest as float.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// The Stars settings: number of points, outer and inner radius and rotation, which lines are
    /// drawn, and anti-aliasing. Every change updates the token, so the preview follows.
    /// </summary>
    public class StarsConfigDialog : EffectConfigDialog
    {
        private readonly NumericUpDown vertex = new NumericUpDown();
        private readonly NumericUpDown eRadius = new NumericUpDown();
        private readonly NumericUpDown iRadius = new NumericUpDown();
        private readonly NumericUpDown eRotation = new NumericUpDown();
        private readonly NumericUpDown iRotation = new NumericUpDown();
        private readonly ComboBox displayOption = new ComboBox();
        private readonly CheckBox antiA = new CheckBox();
        /// <summary>
        /// This is the number of rows added so far. It sets the next row's height and, once the
        /// constructor's seven rows are in, the button row and dialog size.
        /// </summary>
        private int rows;

        public StarsConfigDialog()
        {
            Text = Stars.StaticName;
            AddRow("Points", vertex, 2, 100, 0);
            AddRow("Outer radius", eRadius, 0, 5000, 0);
            AddRow("Inner radius", iRadius, 0, 5000, 0);
            AddRow("Outer rotation", eRotation, -360, 360, 0);
            AddRow("Inner rotation", iRotation, -360, 360, 1);
            // The Render step reads 1 as outline only, 2 as outline with spokes to every vertex,
            // 3 as spokes only, and anything else as spokes and outline.
            displayOption.DropDownStyle = ComboBoxStyle.DropDownList;
            displayOption.Items.AddRange(new object[] { "Spokes and outline", "Outline", "Outline and all spokes", "Spokes" });
            displayOption.SelectedIndexChanged += delegate { FinishTokenUpdate(); };
            AddRow("Draw", displayOption);
            antiA.Text = "Antialiasing";
            antiA.CheckedChanged += delegate { FinishTokenUpdate(); };
            AddRow("", antiA);

            // With seven rows, the buttons sit at 14 + 7 × 28 = 210 and the client height is 48 +
            // 196 = 244.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23), Location = new Point(70, 14 + rows * 28) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23), Location = new Point(155, 14 + rows * 28) };
            ok.Click += delegate { FinishTokenUpdate(); };
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(240, 48 + rows * 28);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        private void AddRow(string text, NumericUpDown upDown, int min, int max, int decimals)
        {
            upDown.Minimum = min;
            upDown.Maximum = max;
            upDown.DecimalPlaces = decimals;
            // The handler is attached after the range is set, so setting up the range raises no
            // token update. That setup can move the starting value, as Points goes from 0 to 2.
            upDown.ValueChanged += delegate { FinishTokenUpdate(); };
            AddRow(text, upDown);
        }

        private void AddRow(string text, Control control)
        {
            // Each label starts 4 pixels below its control, and both move down 28 pixels per row.
            Label label = new Label { Text = text, Location = new Point(10, 14 + rows * 28), Size = new Size(95, 20) };
            control.Location = new Point(110, 10 + rows * 28);
            control.Width = 120;
            Controls.AddRange(new Control[] { label, control });
            rows++;
        }

        private static void SetValue(NumericUpDown upDown, double value)
        {
            // A token value outside the spinner's range is shown at the nearest end instead of
            // throwing. For example, an outer radius of 6000 shows as 5000, and a Points value of
            // 1 shows as 2. InitTokenFromDialog then reads back the clamped value.
            upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, (decimal)value));
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new StarsConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            StarsConfigToken token = (StarsConfigToken)effectToken;
            SetValue(vertex, token.Vertex);
            SetValue(eRadius, token.ERadius);
            SetValue(iRadius, token.IRadius);
            SetValue(eRotation, token.ERotation);
            SetValue(iRotation, token.IRotation);
            // Values other than 1 to 3 show as index 0, which the draw step also reads as spokes
            // and outline. Saving then stores 0.
            displayOption.SelectedIndex = token.DisplayOption >= 1 && token.DisplayOption <= 3 ? token.DisplayOption : 0;
            antiA.Checked = token.AntiA;
        }

        protected override void InitTokenFromDialog()
        {
            StarsConfigToken token = (StarsConfigToken)theEffectToken;
            token.Vertex = (float)vertex.Value;
            token.ERadius = (float)eRadius.Value;
            token.IRadius = (float)iRadius.Value;
            // Outer rotation has no decimal places, so the int cast loses nothing, while inner
            // rotation keeps its tenths as a float.
            token.ERotation = (int)eRotation.Value;
            token.IRotation = (float)iRotation.Value;
            token.DisplayOption = displayOption.SelectedIndex;
            token.AntiA = antiA.Checked;
        }
    }
}
