/*
 * Shows one string option in a read-only text box, with an optional prefix label. A row count
 * switches the box between single-line and scrolling multi-line. Value is the single source of
 * truth: OnValueChanged writes it into the box only when the text differs, and the box's
 * TextChanged writes it back, so the two settle after one step. The box height is the measured
 * border plus one font height per row.
 */
using ControlExtensions;
using System;

namespace OptionControls
{
    public sealed class OptionStringViewBox : OptionControl
    {
        private readonly ControlTextBox _valueBox;
        /// <summary>
        /// Captured while the box is still single-line, this is the box height minus the font
        /// height, that is, the space taken by border and padding.
        /// </summary>
        private readonly int _borderOffset;
        private string _value;
        private string _defaultValue;
        private int _rows;

        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                if (this._value != value)
                {
                    this._value = value;
                    OnValueChanged();
                }
            }
        }

        public string Cue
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

        public int Rows
        {
            get
            {
                return _rows;
            }

            set
            {
                if (value != this._rows)
                {
                    this._rows = value;
                    // A value of 2 or more turns on multi-line text, Enter key input, a vertical
                    // scrollbar and word wrap; 1 or less turns them all off.
                    bool multiline = value > 1;

                    _valueBox.Multiline = multiline;
                    _valueBox.AcceptsReturn = multiline;
                    _valueBox.ScrollBars = multiline
                        ? System.Windows.Forms.ScrollBars.Vertical
                        : System.Windows.Forms.ScrollBars.None;
                    _valueBox.WordWrap = multiline;

                    // Layout is re-run because the box height depends on Rows.
                    PerformLayout();
                }
            }
        }

        public OptionStringViewBox(Enum optId, OptionContext optContext) : this(optId, optContext, string.Empty) { }
        public OptionStringViewBox(Enum optId, OptionContext optContext, string defaultValue) : base(optId, optContext)
        {
            SuspendLayout();

            var valueBox = new ControlTextBox
            {
                Name = "textBox",
                ReadOnly = true,
                Cue = Context.GetTranslatedText(Id + ".Cue", (string)null),
            };
            this._valueBox = valueBox;

            _valueBox.TextChanged += TextBoxTextChanged;

            _borderOffset = _valueBox.Height - _valueBox.Font.Height;

            this.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                _displayNameControl,
                _prefix,
                _valueBox,
                _descriptionControl,
            });

            ResumeLayout(false);

            // Because _rows starts at 0, this assignment always runs the setter and configures the
            // box as single-line.
            Rows = 1;
            _defaultValue = defaultValue;
            _value = _defaultValue;
            // Called explicitly because the setter would skip when the default equals the field
            // just assigned.
            OnValueChanged();
        }

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
        {
            int controlTop = BeginLayout();

            // Reserves the width of an icon button plus a margin when the reset button is shown.
            int availWidth = ClientSize.Width - (OptionShowResetButton() ? Ui.baseIconButtonWidth + Ui.hMargin : 0);
            int indentation = Ui.indent;

            // Keeps the starting indent as the prefix's x position.
            int rightLimit = indentation;

            bool emptyPrefix = string.IsNullOrEmpty(_prefix.Text);
            System.Drawing.Size prefixSize = emptyPrefix
                ? new System.Drawing.Size(0, 0)
                : _prefix.GetPreferredSize(new System.Drawing.Size(1, 1));
            if (!emptyPrefix)
            {
                if (prefixSize.Width < Ui.basePrefixWidth)
                {
                    prefixSize.Width =  Ui.basePrefixWidth;
                }
            }
            indentation += emptyPrefix ? 0 : prefixSize.Width + Ui.hMargin;

            // For example, a border offset of 7 and a font height of 13 with Rows = 3 give a
            // height of 7 + 39 = 46 pixels.
            _valueBox.Bounds = new System.Drawing.Rectangle(
                new System.Drawing.Point(indentation, controlTop),
                new System.Drawing.Size(availWidth - indentation,
                    _borderOffset + _valueBox.Font.Height * Rows));

            // The prefix is centered on the first text row, not on the whole box.
            _prefix.Bounds = new System.Drawing.Rectangle(
                new System.Drawing.Point(
                    rightLimit,
                    controlTop + (_borderOffset + _valueBox.Font.Height - prefixSize.Height) / 2),
                prefixSize);

            EndLayout(new int[] { _prefix.Bottom, _valueBox.Bottom });

            base.OnLayout(levent);
        }

        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            Value = _valueBox.Text;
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
