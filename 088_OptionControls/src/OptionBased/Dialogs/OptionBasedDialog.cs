using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;
using OptionControls;

namespace OptionBased.Dialogs
{
    /// <summary>
    /// A dialog showing a list of option controls one under the other, with OK and Cancel. On OK
    /// each option writes its value into the dictionary it was given.
    /// </summary>
    public class OptionBasedDialog : Form
    {
        private readonly OptionControlList _options;
        private readonly OptionDictionary _values;
        private readonly OptionPanel _panel;

        public OptionBasedDialog(string dialogId, OptionControlList options, OptionDictionary values, OptionContext optContext)
        {
            options.Validate();
            _options = options;
            _values = values;

            SuspendLayout();
            Name = dialogId;
            Text = optContext.GetTranslatedText(dialogId);
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            var ok = new Button { Name = "okButton", Text = Ui.GetTranslatedText("Command.OK", "OK"), DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "cancelButton", Text = Ui.GetTranslatedText("Command.Cancel", "Cancel"), DialogResult = DialogResult.Cancel };
            ok.Click += OkClick;
            AcceptButton = ok;
            CancelButton = cancel;
            var buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                AutoSize = true,
                Padding = new Padding(Ui.hMargin),
            };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            _panel = new OptionPanel { Dock = DockStyle.Fill, AutoScroll = true };
            _panel.Controls.AddRange(options.ToArray());
            Controls.Add(_panel);
            Controls.Add(buttons);

            // The options are measured at the dialog's width with the panel's layout held, so
            // that resizing them does not lay the panel out again at its old width meanwhile.
            int width = Ui.ScaleWidth(460);
            _panel.SuspendLayout();
            int height = _panel.CalcIdealHeight(width) + buttons.GetPreferredSize(Size.Empty).Height;
            _panel.ResumeLayout(false);
            ClientSize = new Size(width, Math.Min(height, Screen.PrimaryScreen.WorkingArea.Height * 4 / 5));
            ResumeLayout(false);
        }

        private void OkClick(object sender, EventArgs e)
        {
            foreach (OptionControl oc in _options)
            {
                oc.OptionToValues(_values);
            }
        }
    }
}
