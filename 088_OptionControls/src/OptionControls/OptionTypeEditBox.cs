/*
 * Generic numeric option control that edits a TValue through an embedded numeric up-down box, with
 * a reset button beside it. Subclasses supply ToNudValue and FromNudValue to convert between
 * TValue and the box's decimal. Setting Value pushes the converted value into the box through
 * OnValueChanged. Edits in the box come back through NumericUpDownValueChanged, which converts the
 * value, clamps it to [_minValue, _maxValue] and sets Value. Option values are written to and read
 * from an OptionDictionary under the control's Id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    public abstract class OptionTypeEditBox<TValue> : OptionControl where TValue : struct, IComparable<TValue>
    {
        protected readonly ControlNumericUpDown _valueNud;
        private readonly Button _resetButton;

        protected TValue _value;    // All other things in OptionControls project use 'WantedValue', we don't have to.
        protected TValue _defaultValue;
        protected TValue _minValue;
        protected TValue _maxValue;

        public TValue Value
        {
            get
            {
                return _value;
            }

            set
            {
                // OnValueChanged, and with it the sync to the box, runs only on an actual change.
                if (!_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        public string Unit
        {
          get
          {
            return _valueNud.Unit;
          }

          set
          {
            _valueNud.Unit = value;
          }
        }

        protected int DecimalPlaces
        {
            get
            {
                return _valueNud.DecimalPlaces;
            }

            set
            {
                // After a precision change, the box's limits are recomputed through ToNudValue and
                // the current Value is pushed to the box again.
                _valueNud.DecimalPlaces = value;
                SetRangesOfEmbeddedControls();
                OnValueChanged();
            }
        }

        protected TValue UpDownIncrement
        {
            get
            {
                // The increment is stored in the box as a decimal; the getter converts it back
                // through the subclass.
                return FromNudValue(_valueNud.Increment);
            }

            set
            {
                _valueNud.Increment = ToNudValue(value);
            }
        }

        protected abstract decimal ToNudValue(TValue propertyValue);

        protected abstract TValue FromNudValue(decimal nudValue);

        protected OptionTypeEditBox(Enum optId, OptionContext optContext, TValue defaultValue, TValue minValue, TValue maxValue)
            : base(optId, optContext)
        {
            SuspendLayout();

            _valueNud = new ControlNumericUpDown();
            _valueNud.DecimalPlaces = 0;
            _valueNud.Name = "numericUpDown";
            _valueNud.TabIndex = 1;

            _resetButton = CreateResetButton();

            ShowResetButton = true;
            _minValue = minValue;
            _maxValue = maxValue;
            _defaultValue = defaultValue;

            // Runs before the limits are set, so a conversion failure is reported with the range
            // in its message.
            ValidateMinMaxRanges();
            SetRangesOfEmbeddedControls();

            // Subscribed only after Minimum and Maximum are set, so their adjustments of the box
            // are not taken as user edits.
            _valueNud.ValueChanged += NumericUpDownValueChanged;
            Controls.AddRange(new Control[] { _displayNameControl, _prefix, _valueNud, _resetButton, _descriptionControl });
            Value = _defaultValue;
            // This explicit call is needed when the default equals the field's initial value, such
            // as 0 for int; the setter then sees no change and would not sync the box.
            OnValueChanged();
            ResumeLayout(false);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int y = BeginLayout();
            int x = Ui.indent;

            int right = LayoutResetButton(_resetButton, y);

            bool hasPrefix = !string.IsNullOrEmpty(_prefix.Text);
            _prefix.PerformLayout(); // process multiline property
            Size prefixSize = _prefix.GetPreferredSize(new Size(right, 1));
            _prefix.Left = x;
            // Without a prefix, the label keeps zero height and spans to the reset button, so it
            // takes no vertical space.
            _prefix.Size = hasPrefix ? prefixSize : new Size(right - x, 0);
            if (hasPrefix && (_prefix.Width < Ui.basePrefixWidth))
            {
                _prefix.Width = Ui.basePrefixWidth;
            }
            x += hasPrefix ? (_prefix.Width + Ui.hMargin) : 0;

            bool left = hasPrefix;
            _valueNud.PerformLayout();
            _valueNud.Width = Ui.baseNudWidth;

            if (left) // if there is a prefix, we fit numeric edit box next to the prefix.
            {
                _valueNud.TextAlign = HorizontalAlignment.Left;
                _valueNud.Location = new Point(x, y);
                x = _valueNud.Right + Ui.hMargin;
            }
            else // if there is no prefix, we right-align the numeric edit box to the reset button
            {
                // The box sits against the reset button's left edge, with its text right-aligned.
                _valueNud.TextAlign = HorizontalAlignment.Right;
                _valueNud.Location = new Point(right - _valueNud.Width, y);
                right = _valueNud.Left - Ui.hMargin;
            }

            // Centers the prefix vertically on the box: a box 20 high and a prefix 14 high put the
            // prefix 3 pixels below y.
            _prefix.Top = y + (_valueNud.Height - prefixSize.Height) / 2;
            _resetButton.Height = _valueNud.Height;
            EndLayout(_resetButton.Bottom, _valueNud.Bottom);

            base.OnLayout(levent);
        }

        private void ValidateMinMaxRanges()
        {
            try
            {
                ToNudValue(_minValue);
                ToNudValue(_maxValue);
                // Each bound is converted and also round-tripped, so any exception either way,
                // such as an overflowing cast in a subclass, is wrapped with the range.
                FromNudValue(ToNudValue(_minValue));
                FromNudValue(ToNudValue(_maxValue));
            }
            catch (Exception e)
            {
                string exceptionString =
                    string.Format("The property's range, [{0}, {1}], cannot be accomodated. Try a smaller range, or a smaller value for DecimalPlaces.",
                        _minValue, _maxValue);

                throw new Exception(exceptionString, e);
            }
        }

        protected void SetRangesOfEmbeddedControls()
        {
            _valueNud.Minimum = ToNudValue(_minValue);
            _valueNud.Maximum = ToNudValue(_maxValue);
        }

        protected override void OnReset()
        {
            Value = _defaultValue;
        }

        protected override void OnValueChanged()
        {
            if (_valueNud.Value != ToNudValue(Value))
            {
                decimal val = ToNudValue(Value);
                _valueNud.Value = val;
            }
            
            base.OnValueChanged();
        }
        
        private void NumericUpDownValueChanged(object sender, EventArgs e)
        {
            // Compared in box units after a round trip, so a box value that converts back to the
            // current Value stops here and does not set Value again.
            if (ToNudValue(Value) == ToNudValue(FromNudValue(_valueNud.Value)))
            {
                return;
            }

            TValue physicalValue = FromNudValue(_valueNud.Value);
            // After clamping, Value's setter writes the clamped value back into the box through
            // OnValueChanged.
            TValue clampedPhysicalValue = ClampPotentialValue(physicalValue);
            Value = clampedPhysicalValue;
        }

        public static bool IsGreaterThan(TValue lhs, TValue rhs)
        {
            return lhs.CompareTo(rhs) > 0;
        }

        public static bool IsLessThan(TValue lhs, TValue rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static TValue Clamp(TValue value, TValue min, TValue max)
        {
            TValue clampedValue = value;
            // min greater than max throws; otherwise Clamp(15, 0, 10) is 10 and Clamp(-3, 0, 10)
            // is 0.
            if (IsGreaterThan(min, max))
            {
                throw new ArgumentOutOfRangeException("min must be less than or equal to max");
            }

            if (IsGreaterThan(value, max))
            {
                clampedValue = max;
            }

            if (IsLessThan(value, min))
            {
                clampedValue = min;
            }
            
            return clampedValue;
        }
        
        private TValue ClampPotentialValue(TValue newValue)
        {
            return Clamp(newValue, _minValue, _maxValue);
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
            // Unboxing needs the stored object to be exactly a boxed TValue; a boxed long read as
            // int throws InvalidCastException.
            Value = (TValue)values[Id];
        }

        public static TValue GetItemValue(Enum optId, OptionDictionary values)
        {
            // The key is the enum member's name as given by optId.ToString().
            return (TValue)values[(optId).ToString()];
        }
    }
}
