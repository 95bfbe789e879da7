/*
 * Keeps one enum value in step with a drop-down list whose entries are added in Enum.GetNames
 * order, the same order Enum.GetValues gives, so an entry's index is also that value's index in
 * _enumValues. A change from either side goes through Value: the setter stores it and
 * OnValueChanged selects the matching entry, while picking an entry sets Value from the entry's
 * index. Value moves to and from an OptionDictionary under Id as a boxed TEnum.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A drop-down list with one entry for each value of an enum; the drop-down counterpart of
    /// OptionEnumRadioButtons. Entry texts are looked up as "$EnumName$.$ValueName$", falling
    /// back to the value's name.
    /// </summary>
    public sealed class OptionEnumDropDown<TEnum> : OptionControl where TEnum : struct
    {
        private readonly ComboBox _comboBox;
        private readonly Button _resetButton;
        /// <summary>
        /// Boxed enum values, indexed like the combo box items; this is the bridge between
        /// SelectedIndex and TEnum.
        /// </summary>
        private readonly Array _enumValues = Enum.GetValues(typeof(TEnum));
        private TEnum _value;
        private TEnum _defaultValue;

        public OptionEnumDropDown(Enum optId, OptionContext optContext, TEnum defaultValue)
            : base(optId, optContext)
        {
            SuspendLayout();
            _comboBox = new ComboBox
            {
                Name = "comboBox",
                DropDownStyle = ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.System,
            };
            foreach (string name in Enum.GetNames(typeof(TEnum)))
            {
                _comboBox.Items.Add(optContext.GetTranslatedText(typeof(TEnum).Name + "." + name, name));
            }
            _resetButton = CreateResetButton();
            Controls.AddRange(new Control[] { _displayNameControl, _prefix, _comboBox, _resetButton, _descriptionControl });

            _defaultValue = defaultValue;
            _value = defaultValue;
            // The first selection is made before the change handler is attached, so setting it
            // does not call back into Value.
            OnValueChanged();
            _comboBox.SelectedIndexChanged += ComboBoxSelectedIndexChanged;
            ShowResetButton = !Ui.propertyBasedLook;
            ResumeLayout(false);
        }

        public TEnum Value
        {
            get { return _value; }
            set
            {
                // Only a different value raises OnValueChanged; re-selecting the current entry
                // echoes back here and stops.
                if (!_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        protected override void OnValueChanged()
        {
            // A value not defined in the enum gives -1, which clears the selection; with duplicate
            // underlying values the first entry holding that value is chosen.
            int index = Array.IndexOf(_enumValues, _value);
            if (_comboBox.SelectedIndex != index)
            {
                _comboBox.SelectedIndex = index;
            }
            base.OnValueChanged();
        }

        private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 comes from a cleared selection, so it is skipped and Value keeps whatever
            // it holds.
            if (_comboBox.SelectedIndex >= 0)
            {
                Value = (TEnum)_enumValues.GetValue(_comboBox.SelectedIndex);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();
            int right = LayoutResetButton(_resetButton, top);
            // The combo box starts at the indent, moved past the prefix column only when the
            // prefix has text.
            int left = Ui.indent + (string.IsNullOrEmpty(_prefix.Text) ? 0 : Ui.basePrefixWidth + Ui.hMargin);
            _comboBox.Location = new Point(left, top);
            // It stretches to the reset button's column but never gets narrower than its widest
            // item.
            _comboBox.Width = Math.Max(Ui.ComboBoxItemsWidth(_comboBox), right - left);
            _resetButton.Height = _comboBox.Height;
            OptionPrefix.Layout(_prefix, top, _comboBox.Height, left);
            EndLayout(_prefix.Bottom, _comboBox.Bottom, _resetButton.Bottom);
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
            // A missing Id throws KeyNotFoundException, as the dictionary does.
            Value = (TEnum)values[Id];
        }

        /// <summary>
        /// Reads a value under optId.ToString() without needing a control, for code that only has
        /// the dictionary.
        /// </summary>
        public static TEnum GetItemValue(Enum optId, OptionDictionary values)
        {
            return (TEnum)values[optId.ToString()];
        }
    }
}
