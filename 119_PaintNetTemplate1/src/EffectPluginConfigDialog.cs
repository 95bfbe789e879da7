/*
 * Builds the drawing effect's settings dialog in code and maps it to EffectPluginConfigToken in
 * both directions. The combo, twelve spinners and the message box are laid out from parallel
 * arrays, followed by four checkboxes. The spinners, the combo and the checkboxes call
 * FinishTokenUpdate on change. InitDialogFromToken fills the controls, and InitTokenFromDialog
 * copies them back, with the shape stored as its name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace PaintNetTemplate1
{
    /// <summary>
    /// The effect's settings: the shape, its start and end points, the loop, step, magnitude,
    /// brush width, jitter, angle, arrow size and stroke precision, the message, and the
    /// antialias, arrow-side, dirt and flip boxes, with OK and Cancel.
    /// </summary>
    public class EffectPluginConfigDialog : EffectConfigDialog
    {
        /// <summary>
        /// The list shows the shapes in this order. The token stores the name rather than the
        /// index, so loading looks the name up here and saving stores SelectedItem back.
        /// </summary>
        private static readonly string[] Shapes = { "line", "ray", "zigzag", "polygon", "radii", "radiib", "wray", "arrow", "scircle", "lcircle", "circle", "arc", "egg", "noth" };

        /// <summary>
        /// DropDownList allows picking only listed items, so SelectedItem is either a string from
        /// Shapes or null.
        /// </summary>
        private ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private NumericUpDown x = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
        private NumericUpDown y = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
        private NumericUpDown fx = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
        private NumericUpDown fy = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
        private NumericUpDown loop = new NumericUpDown { Minimum = 0, Maximum = 3600 };
        private NumericUpDown step = new NumericUpDown { Minimum = 1, Maximum = 360 };
        private NumericUpDown magna = new NumericUpDown { Minimum = 0, Maximum = 10000 };
        private NumericUpDown brushwidth = new NumericUpDown { Minimum = 1, Maximum = 100 };
        private NumericUpDown rnd = new NumericUpDown { Minimum = 0, Maximum = 100 };
        /// <summary>
        /// The angle is kept to one decimal place in the dialog and stored as a float in the token.
        /// </summary>
        private NumericUpDown angle = new NumericUpDown { Minimum = -360, Maximum = 360, DecimalPlaces = 1 };
        private NumericUpDown arrow = new NumericUpDown { Minimum = 0, Maximum = 1000 };
        /// <summary>
        /// Precision steps by 0.5 and shows two decimals.
        /// </summary>
        private NumericUpDown precis = new NumericUpDown { Minimum = -100, Maximum = 100, DecimalPlaces = 2, Increment = 0.5m };
        private TextBox variable = new TextBox();
        private CheckBox antialiased = new CheckBox { Text = "Antialiased" };
        private CheckBox invtext = new CheckBox { Text = "Arrow at the start" };
        private CheckBox dirt = new CheckBox { Text = "Dirt" };
        private CheckBox flp = new CheckBox { Text = "Strokes along the heading" };

        public EffectPluginConfigDialog()
        {
            Text = EffectPlugin.StaticName;
            combo.Items.AddRange(Shapes);
            // The combo, twelve spinners and the text box share one label-and-bounds loop, but
            // only the spinners get their change hook inside it.
            Control[] rows = { combo, x, y, fx, fy, loop, step, magna, brushwidth, rnd, angle, arrow, precis, variable };
            string[] names = { "Shape", "X", "Y", "End X", "End Y", "Loop", "Step", "Magnitude", "Brush width", "Jitter", "Angle", "Arrow", "Precision", "Message" };
            for (int i = 0; i < rows.Length; i++)
            {
                Controls.Add(new Label { Text = names[i], Location = new Point(10, 12 + 26 * i), AutoSize = true });
                // The fourteen rows run from y 10 to 348, and the checkboxes start at 376 below
                // them.
                rows[i].SetBounds(100, 10 + 26 * i, 110, 20);
                // The combo is wired just below this loop. The Message box has no change hook, so
                // its text reaches the token when OK runs FinishTokenUpdate.
                NumericUpDown number = rows[i] as NumericUpDown;
                if (number != null) number.ValueChanged += delegate { FinishTokenUpdate(); };
            }
            combo.SelectedIndexChanged += delegate { FinishTokenUpdate(); };
            CheckBox[] boxes = { antialiased, invtext, dirt, flp };
            for (int i = 0; i < boxes.Length; i++)
            {
                // The four boxes sit at y 376, 400, 424 and 448, above the buttons at 476.
                boxes[i].SetBounds(10, 376 + 24 * i, 200, 20);
                boxes[i].CheckedChanged += delegate { FinishTokenUpdate(); };
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(30, 476) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(115, 476) };
            ok.Click += delegate { FinishTokenUpdate(); };
            Controls.AddRange(rows);
            Controls.AddRange(boxes);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(225, 510);
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new EffectPluginConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            // Array.IndexOf returns -1 for a name not in Shapes, which leaves the list with no
            // selection.
            combo.SelectedIndex = Array.IndexOf(Shapes, token.Combo);
            // Values outside -10000..10000 make the Value setter throw.
            x.Value = (decimal)token.X;
            y.Value = (decimal)token.Y;
            fx.Value = (decimal)token.FX;
            fy.Value = (decimal)token.FY;
            loop.Value = token.Loop;
            step.Value = token.Step;
            magna.Value = token.Magna;
            brushwidth.Value = token.Brushwidth;
            rnd.Value = token.Rnd;
            angle.Value = (decimal)token.Angle;
            arrow.Value = token.Arrow;
            precis.Value = (decimal)token.Precis;
            variable.Text = token.Variable;
            antialiased.Checked = token.Antialiased;
            invtext.Checked = token.Invtext;
            dirt.Checked = token.Dirt;
            flp.Checked = token.Flp;
        }

        protected override void InitTokenFromDialog()
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken)theEffectToken;
            // With nothing selected, SelectedItem is null and Combo becomes null.
            token.Combo = (string)combo.SelectedItem;
            token.X = (double)x.Value;
            token.Y = (double)y.Value;
            token.FX = (double)fx.Value;
            token.FY = (double)fy.Value;
            token.Loop = (int)loop.Value;
            token.Step = (int)step.Value;
            token.Magna = (int)magna.Value;
            token.Brushwidth = (int)brushwidth.Value;
            token.Rnd = (int)rnd.Value;
            // Narrowing decimal to float keeps one-decimal angles such as 45.5 exact.
            token.Angle = (float)angle.Value;
            token.Arrow = (int)arrow.Value;
            token.Precis = (double)precis.Value;
            // The message is copied exactly as typed.
            token.Variable = variable.Text;
            token.Antialiased = antialiased.Checked;
            token.Invtext = invtext.Checked;
            token.Dirt = dirt.Checked;
            token.Flp = flp.Checked;
        }
    }
}
