/*
 * Builds the settings dialog in code and maps it to EffectPluginConfigToken in both directions.
 * Fifteen spinners and two checkboxes are laid out from parallel arrays, and each one is wired to
 * FinishTokenUpdate. InitDialogFromToken fills the controls from a token, and InitTokenFromDialog
 * copies them back field for field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace ShadowHighlight
{
	/// <summary>
	/// The effect's settings: blur radius, channel weights, highlight and shadow amounts and
	/// tones, midtones, saturations, deep shadow and the three unused B sliders, the two
	/// checkboxes (checkBox2 switches the effect on), with OK and Cancel.
	/// </summary>
	public class EffectPluginConfigDialog : EffectConfigDialog
	{
		/// <summary>
		/// Radius, the three channels, highlights and shadows reach 200, and the rest reach 100.
		/// Token values must fall in these ranges, because setting Value outside Minimum..Maximum
		/// throws.
		/// </summary>
		private NumericUpDown radius = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown red = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown green = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown blue = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown highlights = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown highT = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown shadows = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown shadowsT = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown slevels = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown hsaturation = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown ssaturation = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown deepshadow = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown bshadows = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown bhighlights = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private NumericUpDown bsmoothing = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private CheckBox checkBox1 = new CheckBox { Text = "checkBox1" };
		private CheckBox checkBox2 = new CheckBox { Text = "Recover shadows / highlights" };

		public EffectPluginConfigDialog()
		{
			Text = EffectPlugin.StaticName;
			// rows and names pair up by index, so a new setting needs an entry at the same
			// position in both arrays, plus a line in each token method.
			NumericUpDown[] rows = { radius, red, green, blue, highlights, highT, shadows, shadowsT, slevels, hsaturation, ssaturation, deepshadow, bshadows, bhighlights, bsmoothing };
			string[] names = { "Radius", "Red", "Green", "Blue", "Highlights", "Highlight tones", "Shadows", "Shadow tones", "Midtone levels", "Highlight saturation", "Shadow saturation", "Deep shadow", "B shadows", "B highlights", "B smoothing" };
			for (int i = 0; i < rows.Length; i++)
			{
				// Rows are 26 pixels apart, with row i's label at y 12 + 26i and its spinner at 10
				// + 26i. The last row (i 14) sits at 374, leaving room for the checkboxes at 402
				// and 426.
				Controls.Add(new Label { Text = names[i], Location = new Point(10, 12 + 26 * i), AutoSize = true });
				rows[i].SetBounds(140, 10 + 26 * i, 80, 20);
				// Any spinner change, from whichever control, refreshes the token through
				// FinishTokenUpdate.
				rows[i].ValueChanged += delegate { FinishTokenUpdate(); };
			}
			CheckBox[] boxes = { checkBox1, checkBox2 };
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i].SetBounds(10, 402 + 24 * i, 210, 20);
				boxes[i].CheckedChanged += delegate { FinishTokenUpdate(); };
			}
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(40, 458) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(125, 458) };
			// OK also calls FinishTokenUpdate, so the token holds the final values when the dialog
			// closes with OK.
			ok.Click += delegate { FinishTokenUpdate(); };
			// The spinners and boxes are added only after the loops have set their bounds, while
			// the labels were added inside the first loop.
			Controls.AddRange(rows);
			Controls.AddRange(boxes);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			// A height of 492 leaves room below the OK and Cancel buttons at y 458.
			ClientSize = new Size(240, 492);
		}

		protected override void InitialInitToken()
		{
			// Supplies a fresh token, with whatever defaults EffectPluginConfigToken's constructor
			// sets.
			theEffectToken = new EffectPluginConfigToken();
		}

		protected override void InitDialogFromToken(EffectConfigToken effectToken)
		{
			// The cast expects this effect's own token type; any other type throws
			// InvalidCastException.
			EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
			radius.Value = token.Radius;
			red.Value = token.Redvalue;
			green.Value = token.Greenvalue;
			blue.Value = token.Bluevalue;
			highlights.Value = token.Highlights;
			highT.Value = token.High_T;
			shadows.Value = token.Shadows;
			shadowsT.Value = token.Shadows_T;
			slevels.Value = token.Slevels;
			hsaturation.Value = token.Hsaturation;
			ssaturation.Value = token.Ssaturation;
			deepshadow.Value = token.Deepshadow;
			bshadows.Value = token.Bshadows;
			bhighlights.Value = token.Bhighlights;
			bsmoothing.Value = token.Bsmoothing;
			checkBox1.Checked = token.checkBox1;
			checkBox2.Checked = token.checkBox2;
		}

		protected override void InitTokenFromDialog()
		{
			EffectPluginConfigToken token = (EffectPluginConfigToken)theEffectToken;
			// The spinners have no decimal places and hold whole numbers, so the (int) casts do
			// not lose a fraction.
			token.Radius = (int)radius.Value;
			token.Redvalue = (int)red.Value;
			token.Greenvalue = (int)green.Value;
			token.Bluevalue = (int)blue.Value;
			token.Highlights = (int)highlights.Value;
			token.High_T = (int)highT.Value;
			token.Shadows = (int)shadows.Value;
			token.Shadows_T = (int)shadowsT.Value;
			token.Slevels = (int)slevels.Value;
			token.Hsaturation = (int)hsaturation.Value;
			token.Ssaturation = (int)ssaturation.Value;
			token.Deepshadow = (int)deepshadow.Value;
			token.Bshadows = (int)bshadows.Value;
			token.Bhighlights = (int)bhighlights.Value;
			token.Bsmoothing = (int)bsmoothing.Value;
			token.checkBox1 = checkBox1.Checked;
			token.checkBox2 = checkBox2.Checked;
		}
	}
}
