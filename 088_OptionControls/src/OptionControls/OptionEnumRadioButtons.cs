/*
 * Shows one radio button per name of an enum type, keeps the selected member in _value and stores
 * it in an OptionDictionary under the option's Id. Selection flows both ways: setting Value calls
 * OnValueChanged, which checks the matching button, and a button becoming checked sets Value
 * through RadioButtonCheckedChanged. The Equals test in the Value setter ends that round trip,
 * because the second assignment carries the same value. Button i matches the i-th entry of
 * Enum.GetNames and Enum.GetValues, and OnLayout places the buttons in Columns equal-width
 * columns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using ControlExtensions;

namespace OptionControls
{
    using Enum = System.Enum;

    /// <summary>
    /// A K2OptionControl that presents a series of radio buttons, one for each value of some enum.
    /// Use this for multiple-choice type options.
    /// </summary>
    /// <remarks>
    /// To localize, put entries like this in your optionsFile.txt ($OptionId$ is caller-provided option id, $EnumName$ is name of enum,
    /// and $RadioButtonName$ is name of radiobutton of a given enum value)
    ///
    /// [$OptionId$.$EnumName$.$RadioButtonName$]
    /// en=$Localized text for RadioButtonName$
    /// </remarks>
    public sealed class OptionEnumRadioButtons<TEnum> : OptionControl where TEnum : struct
    {
        private readonly RadioButton[] _radioButtons;
        private readonly Button _resetButton;

        /// <summary>
        /// Selected member; starts as the default.
        /// </summary>
        private TEnum _value;
        private TEnum _defaultValue;

        public TEnum Value
        {
            get { return _value; }
            set
            {
                // The Equals test stops repeat notifications and ends the loop back from
                // RadioButtonCheckedChanged. A value not defined in TEnum is stored first, then
                // makes OnValueChanged throw inside GetEnumIndexByItem.
                if (!_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        private int _columns = 1;
        public int Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                if (value != _columns)
                {
                    _columns = value;
                    // Only re-runs layout; the selection stays as it is.
                    this.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Modifies button title for an individual option
        /// </summary>
        public void SetItemTitle(TEnum enumItem, string title)
        {
            int id = GetEnumIndexByItem(enumItem);
            _radioButtons[id].Text = title;
            // A new title can change the button's height, so the layout is redone.
            this.PerformLayout();
        }

        /// <summary>
        /// Create a new OptionEnumRadioButtons.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        public OptionEnumRadioButtons(Enum optId, OptionContext optContext) : this(optId, optContext, (TEnum)Enum.GetValues(typeof(TEnum)).GetValue(0))
        {
        }

        /// <summary>
        /// Create a new OptionEnumRadioButtons.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="defaultValue">the initial default value of this control</param>
        /// <param name="readOnly">Controls whether this new control is read-only or not</param>
        public OptionEnumRadioButtons(Enum optId, OptionContext optContext, TEnum defaultValue, bool readOnly): this(optId, optContext, defaultValue)
        {
            ReadOnly = readOnly;
        }

        /// <summary>
        /// Create a new OptionEnumRadioButtons.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="defaultValue">the initial default value of this control</param>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Array.CreateInstance(System.Type,System.Int32)")]
        public OptionEnumRadioButtons(Enum optId, OptionContext optContext, TEnum defaultValue) : base(optId, optContext)
        {
            // Both fields start at the default, so construction raises no change notification.
            _defaultValue = defaultValue;
            _value = defaultValue;
            this.SuspendLayout();

            string[] names = Enum.GetNames(typeof (TEnum));
            _radioButtons = new RadioButton[names.Length];

            for (int i = 0; i < names.Length; ++i)
            {
                // The button whose name equals defaultValue.ToString() starts checked; this
                // happens before the handler is attached, so no event fires. A default not defined
                // in TEnum leaves every button unchecked.
                _radioButtons[i] = new RadioButton
                                      {
                                          Name = names[i], 
                                          Text = optContext.GetTranslatedText(typeof(TEnum).Name + "." + names[i], names[i]),
                                          FlatStyle = FlatStyle.System,
                                          Padding = new Padding(0),
                                          Checked = names[i] == _defaultValue.ToString()
                                      };

                _radioButtons[i].CheckedChanged += new EventHandler(RadioButtonCheckedChanged);
            }

            _resetButton = CreateResetButton();

            this.Controls.Add(_displayNameControl);
            this.Controls.Add(_prefix);
            this.Controls.AddRange(_radioButtons);
            this.Controls.Add(_resetButton);
            this.Controls.Add(_descriptionControl);

            // In the property-based look the reset button is hidden.
            ShowResetButton = !Ui.propertyBasedLook;
            Columns = 1;
            this.ResumeLayout(performLayout: false);
            this.PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();

            int left = Ui.indent;
            // The reset button's left edge bounds the space for the prefix and the buttons.
            int resetButtonLeft = this.LayoutResetButton(_resetButton, top);

            left = Ui.indent;
            bool hasEmptyMaxLength = String.IsNullOrEmpty(_prefix.Text);
            _prefix.Location = new Point(left, top);
            if (hasEmptyMaxLength)
            {
                _prefix.Size = new Size(0, 0);
            }
            else
            {
                _prefix.Size = _prefix.GetPreferredSize(new Size(resetButtonLeft - left, 1));
                if (_prefix.Width < Ui.basePrefixWidth)
                {
                    _prefix.Width = Ui.basePrefixWidth;
                }

                left += _prefix.Width + Ui.hMargin;
            }

            // Example: left 120, reset button at 420, Columns 2 gives width 150, so button 3
            // (column 1) sits at x = 270.
            int width = (resetButtonLeft - left) / _columns;

            int i = 0;
            for (i = 0; i < _radioButtons.Length; ++i)
            {
                Ui.Debug("layout radiobutton " + i);
                _radioButtons[i].Location = new Point(left + (i % _columns) * width, top);
                _radioButtons[i].Width = width - Ui.hMargin;
                Ui.LayoutUtility.PerformAutoLayout(
                    _radioButtons[i],
                    Ui.AutoSizeStrategy.ExpandHeightToContentAndKeepWidth,
                    Ui.EdgeSnapOptions.None);

                // At the end of each row top drops to the lowest bottom in that row, so taller
                // buttons are not overlapped.
                if (i%_columns == _columns - 1)
                {
                    top = _radioButtons[i].Bottom;
                    for (int j = i - (_columns - 1); j < i; ++j)
                    {
                        top = Math.Max(top, _radioButtons[j].Bottom);
                    }
                    if (Ui.propertyBasedLook && (i < _radioButtons.Length))
                    {
                        top += Ui.vMargin;
                    }
                }
            }

            // The prefix is centred vertically on the first button.
            _prefix.Top = _radioButtons[0].Top + (_radioButtons[0].Height - _prefix.Height)/2;
            // i equals the button count here, so i - 1 is the last button; the reset button is
            // trimmed to end with it.
            if (_resetButton.Bottom > _radioButtons[i - 1].Bottom)
            {
                _resetButton.Height = _radioButtons[i - 1].Bottom - _resetButton.Top;
            }

            top = _radioButtons[i - 1].Bottom;
            EndLayout(top);
            base.OnLayout(levent);
        }

        protected override void OnValueChanged()
        {
            // Throws for [Flags] enums or values not defined in TEnum.
            int radioIndex = GetEnumIndexByItem(Value);
            if (radioIndex < 0 || radioIndex >= _radioButtons.Length)
            {
                return;
            }

            if (_radioButtons.Length > radioIndex && !_radioButtons[radioIndex].Checked)
            {
                // Checking the button makes the framework uncheck its sibling radio buttons and
                // raises CheckedChanged, which assigns the same Value and stops there.
                _radioButtons[radioIndex].Checked = true;
            }

            // Listeners are notified only after the buttons show the new value.
            base.OnValueChanged();
        }

        protected override void OnReset()
        {
            // Goes through the Value setter, so buttons and listeners update only when the value
            // differs.
            Value = _defaultValue;
        }

        private void RadioButtonCheckedChanged(object sender, EventArgs e)
        {
            RadioButton button = ((RadioButton)sender);

            // The button losing its check also raises CheckedChanged; only the newly checked one
            // sets Value.
            if (!button.Checked)
            {
                return;
            }

            // The button's position in the array is also its position in GetValues.
            int newIndex = Array.IndexOf(_radioButtons, button);
            Array typeValues = Enum.GetValues(typeof(TEnum));
            Value = (TEnum)typeValues.GetValue(newIndex);
        }
        
        private int GetEnumIndexByItem(TEnum itemValue)
        {
            // Enums marked [Flags] are rejected before any lookup.
            object[] itemFlags = typeof(TEnum).GetCustomAttributes(typeof(FlagsAttribute), true);
            if (itemFlags.Length > 0)
            {
                throw new ArgumentOutOfRangeException("Enums with [Flags] are not currently supported");
            }

            Array enumValues = Enum.GetValues(typeof(TEnum));
            // An undefined value gives -1 and throws below.
            int i = Array.IndexOf(enumValues, itemValue);

            if (i == -1)
            {
                throw new ArgumentOutOfRangeException(string.Format("itemValue ({0}) is not a valid enum value for {1}", itemValue, typeof(TEnum).FullName));
            }

            return i;
        }

        #region Option [DictionaryValue] Conversions

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            // Stores the default member under the option's Id.
            values[Id] = _defaultValue;
        }

        public override void OptionToValues(OptionDictionary values)
        {
            values[Id] = Value;
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            // The stored object is unboxed to TEnum, so it must hold a TEnum; the Value setter
            // then updates the buttons.
            Value = (TEnum)values[Id];
        }

        public static TEnum GetItemValue(Enum optId, OptionDictionary values)
        {
            // Uses optId.ToString() as the key and needs no control instance.
            return (TEnum)values[optId.ToString()];
        }

        #endregion
    }
}
