/*
 * Keeps one value in step with a TrackBar and a numeric up-down. Value is the single source: its
 * setter stores a changed value and OnValueChanged pushes it into both controls, and each
 * control's handler converts back only when that control shows something other than the current
 * value's conversion. The four abstract conversions are called from this constructor through
 * SetRangesOfEmbeddedControls and OnValueChanged, before any subclass constructor body runs, so
 * they must not rely on state set there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// One value edited through a slider, a numeric box and a reset button; the single-value
    /// counterpart of OptionTypeVectorSlider. Subclasses convert between TValue, the slider's
    /// integer positions and the box's decimal.
    /// </summary>
    public abstract class OptionTypeSlider<TValue> : OptionControl where TValue : struct, IComparable<TValue>
    {
        /// <summary>
        /// The up-down starts with this many decimals; a subclass changes it through DecimalPlaces.
        /// </summary>
        private int _decimalPlaces = 2;
        private readonly TrackBar _slider;
        protected readonly ControlNumericUpDown _valueNud;
        private readonly Button _resetButton;

        protected TValue _value;
        protected TValue _defaultValue;
        protected TValue _minValue;
        protected TValue _maxValue;

        protected abstract int ToSliderValue(TValue value);
        protected abstract TValue FromSliderValue(int sliderValue);
        protected abstract decimal ToNudValue(TValue value);
        protected abstract TValue FromNudValue(decimal nudValue);

        protected OptionTypeSlider(Enum optId, OptionContext optContext, TValue defaultValue, TValue minValue, TValue maxValue)
            : base(optId, optContext)
        {
            // The default must lie within [minValue, maxValue] by CompareTo; anything else throws
            // before any control is built.
            if (defaultValue.CompareTo(minValue) < 0 || defaultValue.CompareTo(maxValue) > 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("<defaultValue>={0} out of range [{1} {2}]", defaultValue, minValue, maxValue));
            }
            SuspendLayout();
            _slider = new TrackBar { Name = "slider", AutoSize = false, TickStyle = TickStyle.None };
            _slider.ValueChanged += SliderValueChanged;
            _valueNud = new ControlNumericUpDown { Name = "numericUpDown", DecimalPlaces = _decimalPlaces, TextAlign = HorizontalAlignment.Right };
            _valueNud.ValueChanged += NumericUpDownValueChanged;
            _resetButton = CreateResetButton();

            _defaultValue = defaultValue;
            _minValue = minValue;
            _maxValue = maxValue;
            // Ranges are set before the first value is shown, since NumericUpDown throws when its
            // Value is set outside Minimum and Maximum.
            SetRangesOfEmbeddedControls();

            Controls.AddRange(new Control[] { _displayNameControl, _prefix, _slider, _valueNud, _resetButton, _descriptionControl });
            _value = defaultValue;
            OnValueChanged();
            ResumeLayout(false);
        }

        public TValue Value
        {
            get { return _value; }
            set
            {
                if (!_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        protected int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                // The ranges and the shown value are recomputed after the change, so a conversion
                // that reads DecimalPlaces sees the new count.
                _decimalPlaces = value;
                _valueNud.DecimalPlaces = value;
                SetRangesOfEmbeddedControls();
                OnValueChanged();
            }
        }

        protected TValue SliderSmallChange
        {
            // These step sizes are stored in slider positions and go through the slider
            // conversions both ways.
            get { return FromSliderValue(_slider.SmallChange); }
            set { _slider.SmallChange = ToSliderValue(value); }
        }

        protected TValue SliderLargeChange
        {
            get { return FromSliderValue(_slider.LargeChange); }
            set { _slider.LargeChange = ToSliderValue(value); }
        }

        protected TValue UpDownIncrement
        {
            get { return FromNudValue(_valueNud.Increment); }
            set { _valueNud.Increment = ToNudValue(value); }
        }

        protected void SetRangesOfEmbeddedControls()
        {
            _slider.Minimum = ToSliderValue(_minValue);
            _slider.Maximum = ToSliderValue(_maxValue);
            _slider.TickFrequency = Ui.GetGoodSliderTickFrequency(_slider);
            _valueNud.Minimum = ToNudValue(_minValue);
            _valueNud.Maximum = ToNudValue(_maxValue);
        }

        protected override void OnValueChanged()
        {
            // Each embedded control is written only when it shows something else, which ends the
            // echo through its own change handler.
            if (_valueNud.Value != ToNudValue(_value))
            {
                _valueNud.Value = ToNudValue(_value);
            }
            // The slider position is clamped into the slider's range: with Minimum 0, Maximum 100
            // and a conversion giving -5, the slider shows 0 while Value keeps its own value.
            int position = Math.Max(_slider.Minimum, Math.Min(_slider.Maximum, ToSliderValue(_value)));
            if (_slider.Value != position)
            {
                _slider.Value = position;
            }
            base.OnValueChanged();
        }

        private void SliderValueChanged(object sender, EventArgs e)
        {
            // Comparing in slider positions keeps a finer value from being rounded by the slider's
            // echo: if the conversion scaled by 100, a value of 1.234 would give 123, the echo
            // would also be 123, and Value would stay 1.234.
            if (ToSliderValue(_value) != _slider.Value)
            {
                Value = FromSliderValue(_slider.Value);
            }
        }

        private void NumericUpDownValueChanged(object sender, EventArgs e)
        {
            // Same guard as for the slider, compared in the up-down's decimal.
            if (ToNudValue(_value) != _valueNud.Value)
            {
                Value = FromNudValue(_valueNud.Value);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();
            int right = LayoutResetButton(_resetButton, top);
            // The up-down is laid out first so its height is settled before the row is built
            // around it.
            _valueNud.PerformLayout();
            // The up-down takes a fixed width just left of the reset button column.
            _valueNud.Bounds = new Rectangle(right - Ui.baseNudWidth, top, Ui.baseNudWidth, _valueNud.Height);
            _resetButton.Height = _valueNud.Height;
            OptionPrefix.Layout(_prefix, top, _valueNud.Height, _valueNud.Left);
            // The slider starts at the indent, moved past a prefix column at least basePrefixWidth
            // wide when the prefix has text.
            int left = Ui.indent + (string.IsNullOrEmpty(_prefix.Text) ? 0 : Math.Max(_prefix.Width, Ui.basePrefixWidth) + Ui.hMargin);
            // The slider fills the space up to the up-down, at least one pixel wide, and
            // Ui.GetGoodSliderBounds settles its final bounds.
            _slider.Bounds = Ui.GetGoodSliderBounds(_slider, left, top, Math.Max(1, _valueNud.Left - Ui.hMargin - left));
            EndLayout(_slider.Bottom, _valueNud.Bottom, _resetButton.Bottom);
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
            // A missing Id throws KeyNotFoundException; the stored object is unboxed as TValue.
            Value = (TValue)values[Id];
        }

        public static TValue GetItemValue(Enum optId, OptionDictionary values)
        {
            return (TValue)values[optId.ToString()];
        }
    }
}
