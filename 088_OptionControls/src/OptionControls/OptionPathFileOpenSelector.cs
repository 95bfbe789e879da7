/*
 * Edits a file path option through a text box with a cue, a browse button that opens a file
 * dialog, and a reset button. _value is the state: typing goes through TextBoxTextChanged, which
 * truncates to _maxLength and assigns Value; the setter calls OnValueChanged, which writes the
 * text back only if it differs, ending the round trip. A file chosen in the dialog is written to
 * the text box and so takes the same path. Dialog title, filter and default extension come from
 * translations keyed by Id at construction and can be replaced through the properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A single-line file path entry box with button to pop up open file dialog.
    /// </summary>
    public sealed class OptionPathFileOpenSelector
        : OptionControl
    {
        private readonly ControlTextBox _textBox;

        private readonly Button _browseButton;

        private readonly Button _resetButton;

        private readonly int _baseTextBoxHeight;

        private readonly int _maxLength;

        private string _value;

        private string _defaultValue;

        public static int MaxMaxLength
        {
            // 32767 is the largest maxLength the constructors accept.
            get { return short.MaxValue; }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // Equal strings return early, which is what ends the text box round trip.
                if (_value == value)
                    return;

                _value = value;
                OnValueChanged();
            }
        }

        public String Cue
        {
            get
            {
                return _textBox.Cue;

            }
            set
            {
                _textBox.Cue = value;
            }
        }

        public OptionPathFileOpenSelector(Enum optId, OptionContext optContext)
            : this(optId, optContext, String.Empty)
        {
        }

        public OptionPathFileOpenSelector(Enum optId, OptionContext optContext, string defaultValue)
            : this(optId, optContext, defaultValue, OptionPathFileOpenSelector.MaxMaxLength)
        {
        }

        public OptionPathFileOpenSelector(Enum optId, OptionContext optContext, string defaultValue, int maxLength, bool readOnly)
            : this(optId, optContext, defaultValue, maxLength)
        {
            // ReadOnly is applied only after the full constructor has built and filled the
            // controls.
            ReadOnly = readOnly;
        }

        public OptionPathFileOpenSelector(Enum optId, OptionContext optContext, string defaultValue, int maxLength)
            : base(optId, optContext)
        {
            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue must not be null");
            }

            // Accepted lengths are 1 to 32767; 0 or 40000 throw before any control is built.
            if (maxLength <= 0 || maxLength > MaxMaxLength)
            {
                throw new ArgumentOutOfRangeException(string.Format("maxLength was {0} but it must be greater than 0, and less or equal than OptionStringTextBox.MaxMaxLength", maxLength));
            }

            _maxLength = maxLength;

            SuspendLayout();

            _resetButton = CreateResetButton();

            _textBox = new ControlTextBox()
            {
                Name = "textBox",
                MaxLength = maxLength,
                Cue = Context.GetTranslatedText(Id + ".Cue", null),
            };
            _textBox.TextChanged += TextBoxTextChanged;
            // Height at creation, reused by layout for both the text box and the browse button so
            // the two keep this height.
            _baseTextBoxHeight = _textBox.Height;

            _browseButton = new Button
            {
                Name = "browseButton",
                Text = Ui.GetTranslatedText("Command.Browse"),
            };
            _browseButton.Click += BrowseButton_Click;

            // MUST: Only add once
            Controls.AddRange(new Control[] {
                _displayNameControl,
                _prefix,
                _textBox,
                _browseButton,
                _resetButton,
                _descriptionControl,
            });
            ResumeLayout(false);

            // Title has no fallback argument, while Filter and DefaultExt may come back null; a
            // null Filter is replaced when browsing.
            Title = Context.GetTranslatedText(Id + ".Title");
            Filter = Context.GetTranslatedText(Id + ".Filter", null); //Nullable
            DefaultExt = Context.GetTranslatedText(Id + ".DefaultExt", null); //Nullable

            _defaultValue = defaultValue;
            // _value is set directly and OnValueChanged called once, so the box shows the default
            // and the base class is notified even though no setter comparison runs.
            _value = _defaultValue;
            OnValueChanged();
            ShowResetButton = !Ui.propertyBasedLook;
        }

        /// <summary>
        /// Right to left: reset button, then a browse button baseNudWidth wide, then the text box
        /// filling the rest back to the prefix. A nonempty prefix is at least basePrefixWidth wide
        /// and is centred vertically on the text box; for example, box height 23 and prefix height
        /// 15 put it 4 below the box top.
        /// </summary>
        protected sealed override void OnLayout(LayoutEventArgs levent)
        {
            int vPos = BeginLayout();
            int lPos = Ui.indent;

            int rPos = LayoutResetButton(this._resetButton, vPos);

            // Find and layout the prefix label space
            var prefixIsEmpty = String.IsNullOrEmpty(_prefix.Text);
            _prefix.PerformLayout();
            var preferredPrefixSize = _prefix.GetPreferredSize(new Size(rPos, 1));
            _prefix.Location = new Point(lPos, vPos);
            _prefix.Size = prefixIsEmpty ? new Size(rPos - lPos, 0) : preferredPrefixSize;
            if (!prefixIsEmpty && _prefix.Width < Ui.basePrefixWidth)
            {
                _prefix.Width = Ui.basePrefixWidth;
            }
            lPos += prefixIsEmpty ? 0 : _prefix.Width + Ui.hMargin;

            _browseButton.Width = Ui.baseNudWidth;
            _browseButton.Location = new Point(rPos - _browseButton.Width, vPos);
            _browseButton.Height = this._baseTextBoxHeight;

            rPos = _browseButton.Left - Ui.hMargin;
            _textBox.Location = new Point(lPos, vPos);
            _textBox.Width = rPos - lPos;
            _textBox.Height = this._baseTextBoxHeight;

            this._prefix.Top = this._textBox.Top + (this._textBox.Height - this._prefix.Height) / 2;

            EndLayout(_textBox.Bottom, _browseButton.Bottom, _resetButton.Bottom);
            base.OnLayout(levent);
        }

        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            // TextBox.MaxLength limits typing only, so text set from code can be longer; for
            // example a 15-character path with _maxLength 10 becomes its first 10 characters, and
            // OnValueChanged then writes that shorter text back into the box.
            Value = _textBox.Text.Length > _maxLength ? _textBox.Text.Substring(0, _maxLength) : _textBox.Text;
        }

        public String Title { get; set; }

        public String Filter { get; set; }

        public String DefaultExt { get; set; }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = Title,
                DefaultExt = DefaultExt,
                FileName = _textBox.Text,
            };
            if (Filter != null)
            {
                openFileDialog.Filter = Filter;
            }
            else
            {
                // With no translated filter, the dialog falls back to an all-files pattern with a
                // translated label.
                openFileDialog.Filter = Ui.GetTranslatedText("File.AllFiles") + " (*.*)|*.*";
            }

            // Cancel leaves the box and Value as they were.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Writing the box raises TextChanged, so the chosen path reaches Value through
            // TextBoxTextChanged.
            _textBox.Text = openFileDialog.FileName;
        }

        protected override void OnValueChanged()
        {
            if (_textBox.Text != Value)
            {
                _textBox.Text = Value;
            }
            base.OnValueChanged();
        }

        protected override void OnReset()
        {
            Value = _defaultValue;
        }

        /// <summary>
        /// The option is stored as the plain string under Id; ValuesToOption and GetItemValue cast
        /// it back.
        /// </summary>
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
            Value = (string)values[Id];
        }

        public static string GetItemValue(Enum optId, OptionDictionary values)
        {
            return (string)values[optId.ToString()];
        }
    }
}
