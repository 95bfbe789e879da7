/*
 * Edits a string option in a text box with a cue and a reset button, one row high or several.
 * _value holds the state and stays in step with the box: TextBoxTextChanged truncates to
 * _maxLength and assigns Value, and OnValueChanged copies Value back only when the text differs.
 * Rows switches the box between single-line and multiline modes and sets its height from the font
 * height, so layout depends on _borderOffset measured once at construction.
 */
using System;
using System.Windows.Forms;
using ControlExtensions;
using System.Drawing;

namespace OptionControls
{
    /// <summary>
    /// A single-line text entry box.
    /// </summary>
    public sealed class OptionStringEditBox
        : OptionControl
    {
        /// <summary>
        /// We use a ControlTextBox for boxes with a Cue.
        /// </summary>
        private readonly ControlTextBox _valueBox;

        private readonly Button _resetButton;

        /// <summary>
        /// The height difference between it and a single row.
        /// </summary>
        private readonly int _borderOffset;

        /// <summary>
        /// Enforced again in TextBoxTextChanged, since MaxLength on the box does not cover text set
        /// from code.
        /// </summary>
        private readonly int _maxLength;

        private string _value;

        private string _defaultValue;

        public static int MaxMaxLength
        {
            get { return short.MaxValue; }
        }

        public string Value
        {
            get { return _value; }
            set
            {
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
                return _valueBox.Cue;

            }
            set
            {
                _valueBox.Cue = value;
            }
        }

        /// <summary>
        /// Starts at 0, so the constructor's Rows = 1 passes the equality check and applies the
        /// single-line settings.
        /// </summary>
        private int _rows;

        public int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                if (value == _rows)
                    return;

                _rows = value;
                // Any value below 2 picks single-line mode, while layout still multiplies the font
                // height by Rows.
                bool isMulti = value > 1;
                _valueBox.Multiline = isMulti;
                _valueBox.AcceptsReturn = isMulti;
                _valueBox.ScrollBars = isMulti ? ScrollBars.Vertical : ScrollBars.None;
                _valueBox.WordWrap = isMulti;
                // The height depends on Rows, so layout is forced right away.
                PerformLayout();
            }
        }


        public OptionStringEditBox(Enum optId, OptionContext optContext)
            : this(optId, optContext, String.Empty)
        {
        }

        public OptionStringEditBox(Enum optId, OptionContext optContext, string defaultValue)
            : this(optId, optContext, defaultValue, OptionStringEditBox.MaxMaxLength)
        {
        }

        public OptionStringEditBox(Enum optId, OptionContext optContext, string defaultValue, int maxLength, bool readOnly)
            : this(optId, optContext, defaultValue, maxLength)
        {
            ReadOnly = readOnly;
        }

        public OptionStringEditBox(Enum optId, OptionContext optContext, string defaultValue, int maxLength)
            : base(optId, optContext)
        {
            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue must not be null");
            }

            // Valid lengths are 1 to 32767 (short.MaxValue); anything else throws before controls
            // are built.
            if (maxLength <= 0 || maxLength > MaxMaxLength)
            {
                throw new ArgumentOutOfRangeException(string.Format("maxLength was {0} but it must be greater than 0, and less or equal than OptionStringTextBox.MaxMaxLength", maxLength));
            }

            _maxLength = maxLength;

            SuspendLayout();

            _resetButton = CreateResetButton();

            _valueBox = new ControlTextBox()
            {
                Name = "textBox",
                MaxLength = maxLength,
                Cue = Context.GetTranslatedText(Id + ".Cue", null),
            };
            _valueBox.TextChanged += TextBoxTextChanged;

            // Border space measured once at the single-line size; for example a box 23 high with a
            // 15-pixel font gives 8, so three rows later get 15 * 3 + 8 = 53.
            _borderOffset = _valueBox.Height - _valueBox.Font.Height;

            // MUST: Only add once
            Controls.AddRange(new Control[] {
                _displayNameControl,
                _prefix,
                _valueBox,
                _resetButton,
                _descriptionControl,
            });
            ResumeLayout(false);

            // Runs after ResumeLayout, so its PerformLayout call is not held back by suspended
            // layout.
            Rows = 1;

            _defaultValue = defaultValue;
            // Assigned directly and pushed once through OnValueChanged, so the box shows the
            // default even without a setter comparison.
            _value = _defaultValue;
            OnValueChanged();
            ShowResetButton = !Ui.propertyBasedLook;
        }

        private int LayoutPrefix(ControlLabel _prefix, int lPos, int rPos, int vPos)
        {
            var prefixIsEmpty = String.IsNullOrEmpty(_prefix.Text);
            Size prefixSize = prefixIsEmpty ? new Size(0, 0) : _prefix.GetPreferredSize(new Size(rPos - lPos, 1));
            if (!prefixIsEmpty && prefixSize.Width < Ui.basePrefixWidth)
            {
                prefixSize.Width = Ui.basePrefixWidth;
            }
            _prefix.Bounds = new Rectangle(new Point(lPos, vPos), prefixSize);
            lPos += prefixIsEmpty ? 0 : _prefix.Width + Ui.hMargin;
            return lPos;
        }

        /// <summary>
        /// Reset button at the right, prefix at the left with at least basePrefixWidth when
        /// nonempty, and the text box filling the space between from the same top. The prefix is
        /// then centred on the reset button's height rather than on the box, so a button 25 high
        /// and a prefix 15 high put it 5 below vPos.
        /// </summary>
        protected sealed override void OnLayout(LayoutEventArgs levent)
        {
            int vPos = BeginLayout();
            int lPos = Ui.indent;

            var rPos = LayoutResetButton(this._resetButton, vPos);

            var prefixIsEmpty = String.IsNullOrEmpty(_prefix.Text);
            _prefix.PerformLayout();
            var preferredPrefixSize = _prefix.GetPreferredSize(new Size(1, 1));
            
            _prefix.Left = lPos;
            _prefix.Size = prefixIsEmpty ? new Size(rPos - lPos, 0) : preferredPrefixSize;
            if (!prefixIsEmpty && _prefix.Width < Ui.basePrefixWidth)
            {
                _prefix.Width = Ui.basePrefixWidth;
            }
            // An empty prefix takes no horizontal space, so the box starts at the indent.
            lPos += prefixIsEmpty ? 0 : _prefix.Width + Ui.hMargin;

            // To keep the font size, we set Height = (height of a row) * (rows) + (height of border)
            _valueBox.Bounds = new Rectangle(new Point(lPos, vPos), new Size(rPos - lPos, _valueBox.Font.Height * Rows + _borderOffset));

            // 中央揃えする
            _prefix.Top = vPos + (_resetButton.Height - (preferredPrefixSize.Height)) / 2;

            EndLayout(_valueBox.Bottom, _resetButton.Bottom);
            base.OnLayout(levent);
        }

        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            // For example, with _maxLength 10, text of 12 characters set from code keeps its first
            // 10, and OnValueChanged writes the shortened text back.
            Value = _valueBox.Text.Length > _maxLength ? _valueBox.Text.Substring(0, _maxLength) : _valueBox.Text;
        }

        protected override void OnValueChanged()
        {
            if (_valueBox.Text != Value)
            {
                _valueBox.Text = Value;
            }
            base.OnValueChanged();
        }

        protected override void OnReset()
        {
            Value = _defaultValue;
        }

        /// <summary>
        /// Saved as the plain string under Id; ValuesToOption and GetItemValue cast it back.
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
