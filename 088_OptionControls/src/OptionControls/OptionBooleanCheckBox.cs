/*
 * Binds one boolean option to a check box with an optional prefix label and a reset button. The
 * Value property is the single source of truth. Setting it updates the box through OnValueChanged,
 * and ticking the box writes back to Value; equality checks stop that round trip after one step.
 * Layout places the prefix and the box in one row left of the reset button, and the dictionary
 * methods copy the value or the default under the control's Id.
 */
using ControlExtensions;
using System;
using System.Windows.Forms;

namespace OptionControls
{
    public sealed class OptionBooleanCheckBox : OptionControl
    {
        private readonly CheckBox _checkBox;
        private readonly Button _resetButton;

        private bool _value;
        private bool _defaultValue;

        public bool Value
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

        /// <summary>
        /// Without a default, the option starts unchecked.
        /// </summary>
        public OptionBooleanCheckBox(Enum optId, OptionContext optContext) : this(optId, optContext, false) { }
        public OptionBooleanCheckBox(Enum optId, OptionContext optContext, bool defaultValue, bool readOnly)
            : this(optId, optContext, defaultValue)
        {
            this.ReadOnly = readOnly;
        }

        /// <summary>
        /// Implements a boolean option control that uses a check box.
        /// <param name="defaultValue">Default value</param>
        /// </summary> 
        public OptionBooleanCheckBox(Enum optId, OptionContext optContext, bool defaultValue) : base(optId, optContext)
        {
            SuspendLayout();

            CheckBox checkBox = new CheckBox
            {
                Name = "checkBox",
                FlatStyle = FlatStyle.System,
                Padding = new System.Windows.Forms.Padding(0),
                Text = optContext.GetTranslatedText(this.Id + ".Text"),
            };
            this._checkBox = checkBox;
            this._checkBox.CheckedChanged += CheckBoxCheckedChanged;

            _resetButton = CreateResetButton();

            Controls.AddRange(new System.Windows.Forms.Control[]
            {
                _displayNameControl,
                _prefix,
                _checkBox,
                _resetButton,
                _descriptionControl,

            });

            // The field is written directly and OnValueChanged is called explicitly, because the
            // setter would skip the update when the default equals the field's initial false.
            this._defaultValue = defaultValue;
            this._value = _defaultValue;
            OnValueChanged();
            // The reset button is visible only when Ui.propertyBasedLook is off.
            ShowResetButton = !Ui.propertyBasedLook;

            ResumeLayout(false);
        }

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
        {
            int controlTop = BeginLayout();

            // LayoutResetButton places the button and returns the x where the rest of the row must
            // stop.
            int rightLimit = LayoutResetButton(_resetButton, controlTop); 
            int indentation = Ui.indent;

            bool emptyPrefix = string.IsNullOrEmpty(_prefix.Text);
            // Place the prefix at the current drawing point.
            _prefix.Location = new System.Drawing.Point(indentation, controlTop);

            if (emptyPrefix)
            {
                _prefix.Size = new System.Drawing.Size(0, 0);
            }
            else
            {
                // Update the size-related attributes of the tag, 
                // to reflect the current tag text.
                _prefix.Size = _prefix.GetPreferredSize(new System.Drawing.Size(rightLimit - indentation, 1));
                // A non-empty prefix is widened to at least Ui.basePrefixWidth, and the check box
                // then starts one margin after it.
                if (_prefix.Width < Ui.basePrefixWidth)
                {
                    _prefix.Width = Ui.basePrefixWidth;
                }

                indentation += _prefix.Width + Ui.hMargin;
            }

            _checkBox.Location = new System.Drawing.Point(indentation, controlTop);
            _checkBox.Width = rightLimit - indentation;
            Ui.LayoutUtility.PerformAutoLayout(_checkBox, 
                ControlExtensions.Ui.AutoSizeStrategy.ExpandHeightToContentAndKeepWidth,
                ControlExtensions.Ui.EdgeSnapOptions.None);

            // Centers the prefix on the check box's height, which the auto layout above may have
            // grown; for example, a box of 30 and a prefix of 14 give an offset of 8.
            _prefix.Top = _checkBox.Top + (_checkBox.Height - _prefix.Height) / 2;

            _resetButton.Height = _checkBox.Height;


            EndLayout(new int[] { _checkBox.Bottom, _resetButton.Bottom });

            base.OnLayout(levent);
        }

        #region Events handlers
        protected override void OnValueChanged()
        {
            // Setting Checked fires CheckBoxCheckedChanged, which assigns the same value back and
            // stops at the setter's equality check.
            _checkBox.Checked = Value;
            base.OnValueChanged();
        }

        protected override void OnReset()
        {
            Value = _defaultValue;
        }

        private void CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            Value = _checkBox.Checked;
        }
        #endregion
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
            // The stored object must be a boxed bool; unboxing null or another type throws.
            Value = (bool)values[Id];
        }

        /// <summary>
        /// Reads the value by the enum's name, for callers that hold only a dictionary.
        /// </summary>
        public static bool GetItemValue(Enum optId, OptionDictionary values)
        {
            return (bool)values[optId.ToString()];
        }
    }
}
