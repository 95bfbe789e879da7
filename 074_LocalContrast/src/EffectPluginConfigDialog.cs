/*
 * Builds the settings dialog for the effect and moves values between its controls and an
 * EffectPluginConfigToken. Paint.NET calls InitDialogFromToken to load the controls and
 * InitTokenFromDialog to read them back. Every edit, and the OK click, calls FinishTokenUpdate so
 * the token follows the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace LocalContrast
{
	/// <summary>
	/// The effect's settings: blur radius, amount and clip protection, the on/off switch and the
	/// three tone ranges, with OK and Cancel.
	/// </summary>
	public class EffectPluginConfigDialog : EffectConfigDialog
	{
		/// <summary>
		/// These ranges limit what the user can enter. Assigning an out-of-range token value in
		/// InitDialogFromToken throws ArgumentOutOfRangeException.
		/// </summary>
		private NumericUpDown radius = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown amount = new NumericUpDown { Minimum = 0, Maximum = 200 };
		private NumericUpDown protect = new NumericUpDown { Minimum = 0, Maximum = 100 };
		private CheckBox checkBox1 = new CheckBox { Text = "Apply local contrast" };
		private CheckBox shadows = new CheckBox { Text = "Shadows" };
		private CheckBox midtones = new CheckBox { Text = "Midtones" };
		private CheckBox highlights = new CheckBox { Text = "Highlights" };

		public EffectPluginConfigDialog()
		{
			Text = EffectPlugin.StaticName;
			// Rows sit 28 px apart. Each label is placed 2 px below its box so the text lines up:
			// row 2 has its label at y 68 and its box at y 66.
			Control[] rows = { radius, amount, protect };
			string[] names = { "Radius", "Amount", "Protect" };
			for (int i = 0; i < rows.Length; i++)
			{
				Controls.Add(new Label { Text = names[i], Location = new Point(10, 12 + 28 * i), AutoSize = true });
				rows[i].SetBounds(100, 10 + 28 * i, 80, 20);
				((NumericUpDown)rows[i]).ValueChanged += delegate { FinishTokenUpdate(); };
			}
			// The check boxes start at y 94, below the last row, which ends at 86. They are spaced
			// 24 px, so the last ends at 186, above the buttons at 196.
			CheckBox[] boxes = { checkBox1, shadows, midtones, highlights };
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i].SetBounds(10, 94 + 24 * i, 170, 20);
				boxes[i].CheckedChanged += delegate { FinishTokenUpdate(); };
			}
			// OK also calls FinishTokenUpdate, so the token holds the final values when the dialog
			// closes with DialogResult.OK.
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(20, 196) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(105, 196) };
			ok.Click += delegate { FinishTokenUpdate(); };
			Controls.AddRange(rows);
			Controls.AddRange(boxes);
			Controls.Add(ok);
			Controls.Add(cancel);
			// Enter presses OK and Escape presses Cancel.
			AcceptButton = ok;
			CancelButton = cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(200, 230);
		}

		protected override void InitialInitToken()
		{
			theEffectToken = new EffectPluginConfigToken();
		}

		protected override void InitDialogFromToken(EffectConfigToken effectToken)
		{
			// The cast throws if the token passed in is of another type.
			EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
			radius.Value = token.Radius;
			amount.Value = token.Amount;
			protect.Value = token.Protect;
			checkBox1.Checked = token.checkBox1;
			shadows.Checked = token.Shadows;
			midtones.Checked = token.Midtones;
			highlights.Checked = token.Highlights;
		}

		protected override void InitTokenFromDialog()
		{
			EffectPluginConfigToken token = (EffectPluginConfigToken)theEffectToken;
			// Value is a decimal. The cast drops any fraction, and with the default of zero
			// decimal places there is none.
			token.Radius = (int)radius.Value;
			token.Amount = (int)amount.Value;
			token.Protect = (int)protect.Value;
			token.checkBox1 = checkBox1.Checked;
			token.Shadows = shadows.Checked;
			token.Midtones = midtones.Checked;
			token.Highlights = highlights.Checked;
		}
	}
}
