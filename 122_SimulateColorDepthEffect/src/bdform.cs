/*
 * Builds a fixed-size dialog with two drop-down lists and a check box that mirror
 * BitDepthConfigToken: bitdepth and index are list positions, and dither is the check box. The
 * pattern list is filled from the ThresholdMaps passed to the constructor, with entry i showing
 * GetDisplay(i), so a stored index counts into that map list. Every change and OK call
 * FinishTokenUpdate, which writes the controls back into the token.
 */
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace SimulateColorDepthEffect
{
    /// <summary>
    /// The effect's dialog: the colour depth to simulate (the 15 GetClosestColor modes), whether
    /// to dither, and the dither pattern from ThresholdMaps, with OK and Cancel.
    /// </summary>
    internal class bdform : EffectConfigDialog
    {
        private static readonly string[] Depths = { "1-bit grey", "2-bit grey", "3-bit grey", "3-bit colour", "4-bit grey", "5-bit grey", "6-bit grey", "6-bit colour", "7-bit grey", "9-bit colour", "12-bit colour", "15-bit colour", "16-bit colour", "18-bit colour", "21-bit colour" };

        private ComboBox depth = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox dither = new CheckBox { Text = "Dither" };
        private ComboBox pattern = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public bdform(ThresholdMaps maps)
        {
            Text = SimulateColorDepthEffectPlugin.StaticName;
            depth.Items.AddRange(Depths);
            for (int i = 0; i < maps.GetLength(); i++)
                pattern.Items.Add(maps.GetDisplay(i));
            Controls.Add(new Label { Text = "Color depth", Location = new Point(10, 13), AutoSize = true });
            depth.SetBounds(90, 10, 150, 21);
            dither.SetBounds(10, 40, 80, 20);
            pattern.SetBounds(90, 40, 150, 21);
            depth.SelectedIndexChanged += delegate { FinishTokenUpdate(); };
            // The pattern list can only be used while dithering is on; its choice is kept while it
            // is greyed out.
            dither.CheckedChanged += delegate { pattern.Enabled = dither.Checked; FinishTokenUpdate(); };
            pattern.SelectedIndexChanged += delegate { FinishTokenUpdate(); };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(80, 76) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(165, 76) };
            ok.Click += delegate { FinishTokenUpdate(); };
            Controls.AddRange(new Control[] { depth, dither, pattern, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(250, 110);
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new BitDepthConfigToken();
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            BitDepthConfigToken token = (BitDepthConfigToken)effectToken;
            // The pattern is set first: each setting fires a token update, and a pattern index
            // of -1 has no map.
            pattern.SelectedIndex = token.index;
            // SelectedIndex accepts -1 up to the list's count less one. So bitdepth must be -1 to
            // 14 and index must fall within the loaded patterns, or the assignment throws.
            depth.SelectedIndex = token.bitdepth;
            dither.Checked = token.dither;
            // This is set here as well because CheckedChanged does not fire when dither already
            // holds the token's value.
            pattern.Enabled = token.dither;
        }

        protected override void InitTokenFromDialog()
        {
            BitDepthConfigToken token = (BitDepthConfigToken)theEffectToken;
            token.bitdepth = depth.SelectedIndex;
            token.dither = dither.Checked;
            // index is stored even when dithering is off, and it is -1 when nothing is chosen.
            token.index = pattern.SelectedIndex;
        }
    }
}
