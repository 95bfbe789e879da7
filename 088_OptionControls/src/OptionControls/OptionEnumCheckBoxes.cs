/*
 * Shows one checkbox per name of an enum type and stores each box's state in an OptionDictionary
 * under the key Id + "." + name. Checkbox i, _defaultValues[i] and the enum's i-th member line up
 * because Enum.GetNames and Enum.GetValues list members in the same order, and GetEnumIndexByItem
 * relies on this to map a value to its box. Every change of a box reaches OnValueChanged through
 * CheckBoxCheckedChanged, so changes made by CheckItem, OnReset or ValuesToOption notify just like
 * clicks. OnLayout arranges the boxes row by row into Columns equal-width columns to the right of
 * the prefix label.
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
    /// A K2OptionControl that presents a series of checkboxes, one for each value of some enum.
    /// Use this for multiple-choice type options.
    /// </summary>
    /// <remarks>
    /// To localize, put entries like this in your optionsFile.txt ($OptionId$ is caller-provided option id, $EnumName$ is name of enum,
    /// and $CheckBoxName$ is name of checkbox of a given enum value)
    ///
    /// [$OptionId$.$EnumName$.$CheckBoxName$]
    /// en=$Localized text for CheckBoxName$
    /// </remarks>
    public sealed class OptionEnumCheckBoxes<TEnum> : OptionControl where TEnum : struct
    {
        /// <summary>
        /// One box per enum name, indexed like Enum.GetNames.
        /// </summary>
        private readonly CheckBox[] _checkBoxes;
        private readonly Button _resetButton;
        /// <summary>
        /// Private copy of the defaults, read by OnReset and OptionDefaultToValues.
        /// </summary>
        private bool[] _defaultValues;

        private int _columns;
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
                    // Changing the column count only re-runs OnLayout; checked states stay as they
                    // are.
                    this.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Determines if an individual option is checked or not
        /// </summary>
        public bool IsItemChecked(TEnum enumItem)
        {
            int id = GetEnumIndexByItem(enumItem);
            return _checkBoxes[id].Checked;
        }

        /// <summary>
        /// Sets a checked state to an individual item in the option.
        /// </summary>
        public void CheckItem(TEnum enumItem, bool check)
        {
            // Throws ArgumentOutOfRangeException for [Flags] enums and for values not defined in
            // TEnum.
            int id = GetEnumIndexByItem(enumItem);

            if (_checkBoxes[id].Checked != check)
            {
                // Assigning Checked raises CheckedChanged, so OnValueChanged runs once per real
                // change.
                _checkBoxes[id].Checked = check;
            }
        }

        /// <summary>
        /// Modifies checkbox title for an individual option
        /// </summary>
        public void SetItemTitle(TEnum enumItem, string title)
        {
            int id = GetEnumIndexByItem(enumItem);
            _checkBoxes[id].Text = title;
            // A new title can change the box's height, so the layout is redone.
            this.PerformLayout();
        }

        /// <summary>
        /// Create a new OptionEnumCheckBoxes.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Array.CreateInstance(System.Type,System.Int32)")]
        public OptionEnumCheckBoxes(Enum optId, OptionContext optContext) : this(optId, optContext, new bool[Enum.GetValues(typeof(TEnum)).Length])
        {
        }

        /// <summary>
        /// Create a new OptionEnumCheckBoxes.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="defaultCheckedValues">one boolean per enum value, referring to whether it's checked by default or not</param>
        /// <param name="readOnly">Controls whether this new control is read-only or not</param>
        public OptionEnumCheckBoxes(Enum optId, OptionContext optContext, bool[] defaultCheckedValues, bool readOnly)
            : this(optId, optContext, defaultCheckedValues)
        {
            ReadOnly = readOnly;
        }

        /// <summary>
        /// Create a new OptionEnumCheckBoxes.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="defaultCheckedValues">one boolean per enum value, referring to whether it's checked by default or not</param>
        public OptionEnumCheckBoxes(Enum optId, OptionContext optContext, bool[] defaultCheckedValues) : base(optId, optContext)
        {
            _columns = 1;

            string[] names = Enum.GetNames(typeof (TEnum));

            // Defaults must hold one entry per enum name; the two-argument constructor passes an
            // all-false array of that length.
            if (names.Length != defaultCheckedValues.Length)
            {
                throw new ArgumentException("Bad number of default values");
            }

            _defaultValues = new bool[names.Length];

            // Copied element by element so later changes to the caller's array do not alter the
            // defaults.
            for (int i = 0; i < names.Length; i++)
            {
                _defaultValues[i] = defaultCheckedValues[i];
            }

            this.SuspendLayout();

            _checkBoxes = new CheckBox[names.Length];

            for (int i = 0; i < names.Length; ++i)
            {
                // Checked is set before the handler is attached, so building the boxes raises no
                // value-change notification. Text is the translation for the key TEnum name + "."
                // + member name, with the member name as fallback.
                _checkBoxes[i] = new CheckBox
                                      {
                                          Name = names[i], 
                                          Text = optContext.GetTranslatedText(typeof(TEnum).Name + "." + names[i], names[i]),
                                          FlatStyle = FlatStyle.System, 
                                          Padding = new Padding(0),
                                          Checked = _defaultValues[i],
                                      };

                _checkBoxes[i].CheckedChanged += new EventHandler(CheckBoxCheckedChanged);

                Ui.Debug("Created checkbox " + i);
            }

            _resetButton = CreateResetButton();

            this.Controls.Add(_displayNameControl);
            this.Controls.Add(_prefix);
            this.Controls.AddRange(_checkBoxes);
            this.Controls.Add(_resetButton);
            this.Controls.Add(_descriptionControl);

            // In the property-based look the reset button is hidden.
            ShowResetButton = !Ui.propertyBasedLook;
            Columns = 1;
            // Layout stays suspended while controls are added, then one explicit pass places them.
            this.ResumeLayout(performLayout: false);
            this.PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();

            int left = Ui.indent;
            // LayoutResetButton returns the reset button's left edge, which bounds the space for
            // the prefix and the boxes.
            int resetButtonLeft = this.LayoutResetButton(_resetButton, top);

            left = Ui.indent;
            bool hasEmptyMaxLength = String.IsNullOrEmpty(_prefix.Text);
            _prefix.Location = new Point(left, top);
            // An empty prefix collapses to zero size and takes no room; otherwise it is at least
            // Ui.basePrefixWidth wide and the boxes start after it plus Ui.hMargin.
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

            // Each column gets an equal share of the width between left and the reset button.
            // Example: left 100, reset button at 400, Columns 3 gives width 100, so box 4 (column
            // 1) sits at x = 200 and is 100 - hMargin wide.
            int width = (resetButtonLeft - left) / _columns;

            int i;
            for (i = 0; i < _checkBoxes.Length; ++i)
            {
                _checkBoxes[i].Location = new Point(left + (i % _columns) * width, top);
                _checkBoxes[i].Width = width - Ui.hMargin;
                Ui.LayoutUtility.PerformAutoLayout(
                    _checkBoxes[i],
                    Ui.AutoSizeStrategy.ExpandHeightToContentAndKeepWidth,
                    Ui.EdgeSnapOptions.None);

                // At the last column of a row, top moves to the lowest bottom in that row so a
                // taller box is not overlapped; a final partial row does not advance top here.
                if (i % _columns == _columns - 1)
                {
                    top = _checkBoxes[i].Bottom;
                    for (int j = i - (_columns - 1); j < i; ++j)
                    {
                        top = Math.Max(top, _checkBoxes[j].Bottom);
                    }

                    if (Ui.propertyBasedLook && i < _checkBoxes.Length)
                    {
                        top += Ui.vMargin;
                    }
                }
            }

            // The prefix is centred vertically on the first box.
            _prefix.Top = _checkBoxes[0].Top + (_checkBoxes[0].Height - _prefix.Height)/2;
            // After the loop i equals the box count, so i - 1 is the last box; the reset button is
            // shortened to end where that box ends.
            if (_resetButton.Bottom > _checkBoxes[i - 1].Bottom)
            {
                _resetButton.Height = _checkBoxes[i - 1].Bottom - _resetButton.Top;
            }

            // The last box's bottom is passed to EndLayout as the content bottom.
            top = _checkBoxes[i - 1].Bottom;
            EndLayout(top);
            base.OnLayout(levent);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
        }

        protected override void OnReset()
        {
            // Each assignment that changes a box raises CheckedChanged, so one reset can call
            // OnValueChanged several times.
            for(int i = 0; i < _checkBoxes.Length; ++i) {
                _checkBoxes[i].Checked = _defaultValues[i];
            }
        }

        private void CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            OnValueChanged();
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
            // The position in GetValues is the box index; an undefined value gives -1 and throws
            // below.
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
            string[] names = Enum.GetNames(typeof (TEnum));
            for (int i = 0; i < names.Length; i++)
            {
                // Writes one bool per member under the key Id + "." + name.
                values[Id + "." + names[i]] = _defaultValues[i];
            }
        }

        public override void OptionToValues(OptionDictionary values)
        {
            string[] names = Enum.GetNames(typeof(TEnum));
            for (int i = 0; i < names.Length; i++)
            {
                values[Id + "." + names[i]] = _checkBoxes[i].Checked;
            }
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            string[] names = Enum.GetNames(typeof(TEnum));
            for (int i = 0; i < names.Length; i++)
            {
                // Each stored object is unboxed to bool, so every member key must hold a bool.
                _checkBoxes[i].Checked = (bool)values[Id + "." + names[i]];
            }
        }

        public static bool GetItemChecked(Enum optId, TEnum enumItem, OptionDictionary values)
        {
            // Builds the key from optId.ToString() and the member's name, the same form
            // OptionToValues writes, without needing a control instance.
            return (bool)values[optId.ToString() + "." + enumItem.ToString()];
        }

        #endregion
    }
}
