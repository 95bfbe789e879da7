/*
 * An option control that shows one checkbox per member of TEnum in a multi-column list. List row
 * i, the defaults array and the stored keys all follow the Enum.GetNames order. Checks made by
 * mouse or keyboard raise the base value-changed events, and Reset restores the defaults. Each
 * member is stored in an OptionDictionary as a bool under Id + "." + member name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OptionControls
{
    /// <summary>
    /// Generic CheckedListBox with predefined values
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    public sealed class OptionEnumCheckedListBox<TEnum>
        : OptionControl
        where TEnum : struct
    {
        private readonly ControlCheckedListBox _listBox;
        private readonly Button _resetButton;
        /// <summary>
        /// Private copy of the defaults, one entry per enum member in GetNames order.
        /// </summary>
        private bool[] _defaultValues;
        /// <summary>
        /// Number of rows; OnLayout gives the list a height of Rows + 1 item heights.
        /// </summary>
        private int _rows;

        public int Rows {
            get => _rows;
            set
            {
                if (value != _rows)
                {
                    _rows = value;
                    PerformLayout();
                }
            }
        }

        //retrieve as bool
        public bool IsItemChecked(TEnum enumItem)
        {
            // Throws ArgumentOutOfRangeException for a [Flags] enum or a value that is not a
            // member.
            int indx = GetEnumIndexByItem(enumItem);
            return _listBox.GetItemChecked(indx);
        }
        public void CheckItem(TEnum enumItem, bool check)
        {
            int indx = GetEnumIndexByItem(enumItem);
            if (_listBox.GetItemChecked(indx) != check)
                _listBox.SetItemChecked(indx, check);
        }
        public void SetItemTitle(TEnum enumItem, string title)
        {
            int indx = GetEnumIndexByItem(enumItem);
            _listBox.Items[indx] = title;
            PerformLayout();
        }

        /// <summary>
        /// Every item defaults to unchecked, with one false entry per enum value.
        /// </summary>
        public OptionEnumCheckedListBox(Enum optId, OptionContext optContext)
            : this(optId, optContext, new bool[Enum.GetValues(typeof(TEnum)).Length])
        { }
        public OptionEnumCheckedListBox(Enum optId, OptionContext optContext, bool[] defaultCheckedValues, bool readOnly)
            : this(optId, optContext, defaultCheckedValues)
        {
            ReadOnly = readOnly;
        }
        public OptionEnumCheckedListBox(Enum optId, OptionContext optContext, bool[] defaultCheckedValues)
            : base(optId, optContext)
        {
            _rows = 3;

            string[] enumNames = Enum.GetNames(typeof(TEnum));
            // For example, an enum with four members and three defaults is rejected here, before
            // any control is created.
            if (enumNames.Length != defaultCheckedValues.Length)
                throw new ArgumentException("Bad number of default values");

            // Copied, so later changes to the caller's array do not alter what Reset and
            // OptionDefaultToValues use.
            _defaultValues = new bool[enumNames.Length];
            for (int i = 0; i < enumNames.Length; i++)
                _defaultValues[i] = defaultCheckedValues[i];

            SuspendLayout();

            _listBox = new ControlCheckedListBox
            {
                CheckOnClick = true,
                IntegralHeight = true,
            };

            _listBox.MultiColumn = true;
            // Provisional value; OnLayout replaces it with a third of the list's client width.
            _listBox.ColumnWidth = 100;

            // respond to keyboard and mouse events
            _listBox.ItemChecked += ListBox_ItemChecked;

            //add items
            for (int i = 0; i < enumNames.Length; i++)
            {
                // The text key is the enum type name + "." + member name, with the member name as
                // the second argument. The initial check state comes from the defaults.
                _listBox.Items.Add(optContext.GetTranslatedText(typeof(TEnum).Name + "." + enumNames[i], enumNames[i]), _defaultValues[i]);
            }
            _resetButton = CreateResetButton();

            Controls.Add(_displayNameControl);
            Controls.Add(_prefix);
            Controls.Add(_listBox);
            Controls.Add(_resetButton);
            Controls.Add(_descriptionControl);
            // In the property-based look the reset button is hidden, and LayoutResetButton then
            // gives the list the full width.
            ShowResetButton = !ControlExtensions.Ui.propertyBasedLook;
            Rows = 3;
            ResumeLayout(false);
            // Runs the layout deferred while the children were being added.
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int vPos = BeginLayout();

            // The reset button is placed first because its returned right edge limits both the
            // prefix and the list.
            int rightSide = LayoutResetButton(_resetButton, vPos);
            // layout the prefix
            int hPos = ControlExtensions.Ui.indent;
            bool noPrefix = String.IsNullOrEmpty(_prefix.Text);

            _prefix.Location = new Point(hPos, vPos);
            if (noPrefix)
            {
                _prefix.Size = new Size(0, 0);
            }
            else
            {
                _prefix.Size = _prefix.GetPreferredSize(new Size(rightSide - hPos, 1));
                // Short prefixes are padded, so the list starts at least at indent +
                // basePrefixWidth + hMargin.
                if (_prefix.Width < ControlExtensions.Ui.basePrefixWidth)
                {
                    _prefix.Width = ControlExtensions.Ui.basePrefixWidth;
                }
                hPos += _prefix.Width + ControlExtensions.Ui.hMargin;
            }
            int itemHeight = _listBox.GetItemHeight(0);
            // With Rows = 3 and a 16 px item height the list is 64 px tall.
            int height = (Rows + 1) * itemHeight;
            _listBox.Bounds = new Rectangle(hPos, vPos,
                                            rightSide - hPos, height);

            // Set after Bounds so the new client width is used; a 300 px client area gives 100 px
            // columns.
            _listBox.ColumnWidth = _listBox.ClientSize.Width / 3;
            // align prefix with buttons
            _prefix.Top = _resetButton.Top + (_resetButton.Height - _prefix.Height) / 2;

            // The list's bottom is the only column passed to EndLayout, which places the
            // description below it.
            vPos = _listBox.Bottom;

            EndLayout(vPos);

            base.OnLayout(levent);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
        }

        protected override void OnReset()
        {
            // Each changed item raises ItemChecked, so a reset can raise value-changed events once
            // per item that changes.
            for (int i = 0; i < _listBox.Items.Count; ++i)
                _listBox.SetItemChecked(i, _defaultValues[i]);
        }

        /// <summary>
        /// Hooked to ItemChecked rather than ItemCheck, so handlers of ValueChanged already see the
        /// new check state.
        /// </summary>
        private void ListBox_ItemChecked(object sender, EventArgs e)
        {
            OnValueChanged();
        }

        private int GetEnumIndexByItem(TEnum enumItem)
        {
            // The [Flags] check runs on every lookup made by IsItemChecked, CheckItem and
            // SetItemTitle; the constructor does not make it.
            var custAttributes = typeof(TEnum).GetCustomAttributes(typeof(FlagsAttribute), true);

            if (custAttributes.Length > 0)
            {
                throw new ArgumentOutOfRangeException("Enums with [Flags] are not currently supported");
            }

            //support non-flag enums
            var allItems = Enum.GetValues(typeof(TEnum));
            // Enum.GetValues and Enum.GetNames list members in the same order, so this index is
            // also the list row.
            var enumItemIndex = Array.IndexOf(allItems, enumItem);
            if (enumItemIndex == -1)
            {
                throw new ArgumentOutOfRangeException(
                    $"itemValue ({enumItem}) is not a valid enum value for {typeof(TEnum).FullName}");
            }
            return enumItemIndex;
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            string[] enumNames = Enum.GetNames(typeof(TEnum));
            for (int i = 0; i < enumNames.Length; i++)
                values[Id + "." + enumNames[i]] = _defaultValues[i];
        }
        public override void OptionToValues(OptionDictionary values)
        {
            string[] enumNames = Enum.GetNames(typeof(TEnum));
            for (int i = 0; i < enumNames.Length; i++)
                values[Id + "." + enumNames[i]] = _listBox.GetItemChecked(i);
        }
        /// <summary>
        /// Reads back the keys OptionToValues writes; each must exist and hold a bool.
        /// </summary>
        public override void ValuesToOption(OptionDictionary values)
        {
            string[] enumNames = Enum.GetNames(typeof(TEnum));
            for (int i = 0; i < enumNames.Length; i++)
                _listBox.SetItemChecked(i, (bool)values[Id + "." + enumNames[i]]);
        }
        /// <summary>
        /// Reads one flag without a control instance, using the same key format: option X with
        /// member Y reads "X.Y".
        /// </summary>
        public static bool GetItemChecked(Enum optId, TEnum enumItem, OptionDictionary values)
        {
            return (bool)values[optId.ToString() + "." + enumItem.ToString()];
        }

    }
}
