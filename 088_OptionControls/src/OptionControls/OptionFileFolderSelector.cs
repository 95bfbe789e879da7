/*
 * Holds a folder path as a string kept in step with a single text box. Typing sets Value on every
 * TextChanged, and Browse writes the chosen folder into the text box so it takes the same path
 * into Value. OnValueChanged writes Value back to the box only when they differ, which ends the
 * round trip. Layout puts the browse button just left of the reset button column and gives the
 * text box the rest of the row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A single-line folder path entry box with a button that pops up a folder dialog; the folder
    /// counterpart of OptionPathFileOpenSelector.
    /// </summary>
    public sealed class OptionFileFolderSelector : OptionControl
    {
        private readonly ControlTextBox _textBox;
        private readonly Button _browseButton;
        private readonly Button _resetButton;
        private string _value;
        private string _defaultValue;

        public OptionFileFolderSelector(Enum optId, OptionContext optContext, string defaultValue)
            : base(optId, optContext)
        {
            // Only the default is checked here; Value itself is not guarded against null.
            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue must not be null");
            }
            SuspendLayout();
            // The cue is looked up under Id + ".Cue" with null passed as the fallback.
            _textBox = new ControlTextBox { Name = "textBox", Cue = Context.GetTranslatedText(Id + ".Cue", null) };
            _textBox.TextChanged += TextBoxTextChanged;
            _browseButton = new Button { Name = "browseButton", Text = Ui.GetTranslatedText("Command.Browse") };
            _browseButton.Click += BrowseButtonClick;
            _resetButton = CreateResetButton();
            Controls.AddRange(new Control[] { _displayNameControl, _prefix, _textBox, _browseButton, _resetButton, _descriptionControl });
            ResumeLayout(false);

            _defaultValue = defaultValue;
            _value = defaultValue;
            // This shows the default in the box; the TextChanged it raises sets Value to the same
            // string, which compares equal and stops.
            OnValueChanged();
            ShowResetButton = !Ui.propertyBasedLook;
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // String comparison is by content, so writing the same path again raises no
                // change.
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        public string Cue
        {
            get { return _textBox.Cue; }
            set { _textBox.Cue = value; }
        }

        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            // Every edit of the text, down to single keystrokes, is a change of Value and of
            // ValueChanged.
            Value = _textBox.Text;
        }

        private void BrowseButtonClick(object sender, EventArgs e)
        {
            // The dialog opens on whatever path the box holds now, titled with the option's
            // display name, and is disposed afterwards.
            using (var dialog = new FolderBrowserDialog { SelectedPath = _textBox.Text, Description = DisplayName })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The box is written rather than Value, so the path reaches Value through
                    // TextChanged; cancelling changes nothing.
                    _textBox.Text = dialog.SelectedPath;
                }
            }
        }

        protected override void OnValueChanged()
        {
            if (_textBox.Text != Value)
            {
                _textBox.Text = Value;
            }
            base.OnValueChanged();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();
            int right = LayoutResetButton(_resetButton, top);
            // The browse button takes a fixed width at the right end of the row and matches the
            // text box's height.
            _browseButton.Bounds = new Rectangle(right - Ui.baseNudWidth, top, Ui.baseNudWidth, _textBox.Height);
            int left = Ui.indent + (string.IsNullOrEmpty(_prefix.Text) ? 0 : Ui.basePrefixWidth + Ui.hMargin);
            // Math.Max keeps the text box at least one pixel wide when the row is too narrow for
            // the button and margins.
            _textBox.Bounds = new Rectangle(left, top, Math.Max(1, _browseButton.Left - Ui.hMargin - left), _textBox.Height);
            _resetButton.Height = _textBox.Height;
            OptionPrefix.Layout(_prefix, top, _textBox.Height, left);
            EndLayout(_prefix.Bottom, _textBox.Bottom, _browseButton.Bottom, _resetButton.Bottom);
            base.OnLayout(levent);
        }

        protected override void OnReset()
        {
            Value = _defaultValue;
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            values[Id] = _defaultValue;
        }

        public override void OptionToValues(OptionDictionary values)
        {
            values[Id] = Value;
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            // A missing Id throws KeyNotFoundException.
            Value = (string)values[Id];
        }

        /// <summary>
        /// Reads the path under optId.ToString() without needing a control.
        /// </summary>
        public static string GetItemValue(Enum optId, OptionDictionary values)
        {
            return (string)values[optId.ToString()];
        }
    }
}
