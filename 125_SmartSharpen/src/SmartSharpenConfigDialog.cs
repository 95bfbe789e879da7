/*
 * Shows one decimal spinner bound to the Strength field of EffectPluginConfigToken. Every change
 * and OK call FinishTokenUpdate to copy it back into the token.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace SmartSharpen {
	/// <summary>
	/// The effect's one setting, Strength, with OK and Cancel.
	/// </summary>
	public class SmartSharpenConfigDialog : EffectConfigDialog {
		/// <summary>
		/// Strength runs from 0 to 2 in steps of 0.05 and is shown with two decimals. A stored
		/// Strength outside 0 to 2 makes the assignment in InitDialogFromToken throw.
		/// </summary>
		private NumericUpDown strength = new NumericUpDown { Minimum = 0, Maximum = 2, DecimalPlaces = 2, Increment = 0.05m };

		public SmartSharpenConfigDialog() {
			Text = SmartSharpen.StaticName;
			Controls.Add(new Label { Text = "Strength", Location = new Point(10, 12), AutoSize = true });
			strength.SetBounds(100, 10, 80, 20);
			strength.ValueChanged += delegate { FinishTokenUpdate(); };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(20, 44) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(105, 44) };
			ok.Click += delegate { FinishTokenUpdate(); };
			Controls.Add(strength);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(200, 78);
		}

		protected override void InitialInitToken() {
			theEffectToken = new EffectPluginConfigToken();
		}

		protected override void InitDialogFromToken(EffectConfigToken effectToken) {
			// The spinner works in decimal, so the float Strength is converted on the way in and
			// again on the way out.
			strength.Value = (decimal)((EffectPluginConfigToken)effectToken).Strength;
		}

		protected override void InitTokenFromDialog() {
			((EffectPluginConfigToken)theEffectToken).Strength = (float)strength.Value;
		}
	}
}
