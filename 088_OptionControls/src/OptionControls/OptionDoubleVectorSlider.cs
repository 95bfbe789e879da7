/*
 * Specialises the generic two-axis slider option for double values by supplying, for each axis,
 * the conversions between a double, an integer TrackBar position and a decimal NumericUpDown
 * value. One private scale choice, shared by both axes, decides how positions map: linear by
 * powers of ten of DecimalPlaces, the exponential helpers in Ui, or a base-2 logarithmic zoom
 * centred at position 1024. Switching the scale or the decimal places makes the base recompute
 * slider and NUD ranges and then push the current values back into the controls. The remaining
 * public properties forward to protected base members or to the two embedded NUDs, as X/Y pairs
 * plus a write-only setter for both.
 */
namespace OptionControls
{
    using System;
    using ControlExtensions;

    /// <summary>
    /// Vector slider option with double components.
    /// 
    /// The sliders use one of the following scales:
    /// - Normal - linear, scaled by DecimalPlaces
    /// - Exponential
    /// - Zoom - base 2 logarithmic, 128 steps per doubling
    /// </summary>
    public sealed class OptionDoubleVectorSlider : OptionTypeVectorSlider<double>
    {
        /// <summary>
        /// Only one scale is active at a time, and it applies to both axes; a new instance starts
        /// at Normal, the enum's default value, before any setter runs.
        /// </summary>
        private enum ScaleType
        {
            Normal,
            Exponential,
            Zoom
        };

        /// <summary>
        /// Default scale: Double based slider controls' property mapping to a certain scale.
        /// </summary>
        private ScaleType _scaleType;

        /// <summary>
        /// Represents the way the value is displayed in percentages (e.g. a tire to be 2.15 meters wide, to be 215%
        /// of the reference value of 1 meter.)
        /// </summary>
        public double ViewFactorX
        {
            // Converts between double and the NUD's decimal view factor; the explicit decimal cast
            // throws OverflowException for doubles outside decimal's range.
            get { return (double)_xNud.ViewFactor; }
            set { _xNud.ViewFactor = (decimal)value; }
        }
        public double ViewFactorY
        {
            get { return (double)_yNud.ViewFactor; }
            set { _yNud.ViewFactor = (decimal)value; }
        }
        public double ViewFactor
        {
            // Write-only: it applies one factor to both axes, so read ViewFactorX or ViewFactorY
            // to see what each axis holds.
            set { ViewFactorX = value; ViewFactorY = value; }
        }


        /// <summary>
        /// Lists of values for the NUD controls' up/down buttons.
        /// </summary>
        public double[] UpDownListX
        {
            // Passes the array straight to the X NUD; the Y list stays independent unless both are
            // set through UpDownList.
            get { return _xNud.UpDownList; }
            set { _xNud.UpDownList = value; }
        }
        public double[] UpDownListY
        {
            get { return _yNud.UpDownList; }
            set { _yNud.UpDownList = value; }
        }
        public double[] UpDownList
        {
            set { UpDownListX = value; UpDownListY = value; }
        }


        /// <summary>
        /// Value transformation to integer exploits the use of option DecimalPlaces
        /// </summary>
        public int DecimalPlaces
        {
            // Makes the base's protected DecimalPlaces public; the base setter updates both NUDs,
            // rebuilds the control ranges and pushes the values again, so under the Normal scale 2
            // places means one unit of value spans 100 slider positions.
            get { return base.DecimalPlaces; }
            set { base.DecimalPlaces = value; }
        }



        /// <summary>
        /// Handles to switch exponential scale on/off
        /// </summary>
        public bool UseExponentialScale
        {
            get { return _scaleType == ScaleType.Exponential; }
            set
            {
                // Both flags share _scaleType, so passing false always lands on Normal; passing
                // false while zoom is active therefore also turns zoom off.
                ScaleType newValue = value ? ScaleType.Exponential : ScaleType.Normal;
                if (_scaleType != newValue)
                {
                    _scaleType = newValue;
                    // The slider's range is now radically different, changing its range because of that
                    SetRangesOfEmbeddedControls();
                    // The ranges are rebuilt first, so the current values are converted with the
                    // new mapping when they are written back to the sliders and NUDs.
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Handles to switch zoom scale on/off
        /// </summary>
        public bool UseZoomScale
        {
            get { return _scaleType == ScaleType.Zoom; }
            set
            {
                // Mirror of UseExponentialScale: false returns to Normal even if the exponential
                // scale was the active one.
                ScaleType newValue = value ? ScaleType.Zoom : ScaleType.Normal;
                if (_scaleType != newValue)
                {
                    _scaleType = newValue;
                    SetRangesOfEmbeddedControls();
                    OnValueChanged();
                }
            }
        }


        /// <summary>
        /// Gets or sets the sliders' small change.
        /// </summary>
        public double SliderSmallChangeX
        {
            // Given in option units; the base converts it to slider positions through
            // ToSliderValueX, so under the Normal scale at 2 places a small change of 1 becomes
            // 100 positions.
            get { return base.SliderSmallChangeX; }
            set { base.SliderSmallChangeX = value; }
        }
        public double SliderSmallChangeY
        {
            get { return base.SliderSmallChangeY; }
            set { base.SliderSmallChangeY = value; }
        }
        public double SliderSmallChange
        {
            set { SliderSmallChangeX = value; SliderSmallChangeY = value; }
        }


        /// <summary>
        /// Gets or sets the sliders' large change.
        /// </summary>
        public double SliderLargeChangeX
        {
            get { return base.SliderLargeChangeX; }
            set { base.SliderLargeChangeX = value; }
        }
        public double SliderLargeChangeY
        {
            get { return base.SliderLargeChangeY; }
            set { base.SliderLargeChangeY = value; }
        }
        public double SliderLargeChange
        {
            set { SliderLargeChangeX = value; SliderLargeChangeY = value; }
        }

        /// <summary>
        /// Gets or sets the value the click increments.
        /// </summary>
        public double UpDownIncrementX
        {
            // Passed to the NUD through the plain decimal conversion, so 1 means one unit of value
            // whatever the slider scale.
            get { return base.UpDownIncrementX; }
            set { base.UpDownIncrementX = value; }
        }
        public double UpDownIncrementY
        {
            get { return base.UpDownIncrementY; }
            set { base.UpDownIncrementY = value; }
        }
        public double UpDownIncrement
        {
            set { UpDownIncrementX = value; UpDownIncrementY = value; }
        }

        public OptionDoubleVectorSlider(Enum optId, OptionContext optContext)
            : this(optId, optContext, 0)
        {
        }

        /// <summary>
        /// Uses the whole double range on both axes, with the same default on each.
        /// </summary>
        public OptionDoubleVectorSlider(Enum optId, OptionContext optContext, double defaultValue)
            : this(optId, optContext, defaultValue, double.MinValue, double.MaxValue, defaultValue, double.MinValue, double.MaxValue)
        {
        }

        public OptionDoubleVectorSlider(Enum optId, OptionContext optContext, double defaultValueX, double defaultValueY)
            : this(optId, optContext, defaultValueX, double.MinValue, double.MaxValue, defaultValueY, double.MinValue, double.MaxValue)
        {
        }

        /// <summary>
        /// ReadOnly is applied only after the whole base and derived setup has run.
        /// </summary>
        public OptionDoubleVectorSlider(Enum optId, OptionContext optContext,
            double defaultValueX, double minValueX, double maxValueX,
            double defaultValueY, double minValueY, double maxValueY, bool readOnly)
            : this(optId, optContext, defaultValueX, minValueX, maxValueX, defaultValueY, minValueY, maxValueY)
        {
            ReadOnly = readOnly;
        }

        /// <summary>
        /// The base constructor's calls to the conversion overrides run before this body, so the
        /// controls are first ranged and filled using the Normal scale and the base default of 2
        /// places; the steps below then apply the settings explicitly.
        /// </summary>
        public OptionDoubleVectorSlider(Enum optId, OptionContext optContext,
            double defaultValueX, double minValueX, double maxValueX,
            double defaultValueY, double minValueY, double maxValueY)
            : base(optId, optContext, defaultValueX, minValueX, maxValueX, defaultValueY, minValueY, maxValueY)
        {
            // Now setup the embedded controls according to resp. our own option properties
            SuspendLayout();

            // Set before the change and increment values, because those are converted to slider
            // positions using DecimalPlaces: at 2 places a small change of 1 is stored as 100
            // positions and a large change of 5 as 500. Positions are kept as integers, so a later
            // switch to 3 places keeps 100 positions, and a small step then represents 0.1.
            DecimalPlaces = 2;

            SliderSmallChangeX = 1;
            SliderLargeChangeX = 5;
            UpDownIncrementX = 1;

            SliderSmallChangeY = 1;
            SliderLargeChangeY = 5;
            UpDownIncrementY = 1;

            UseExponentialScale = false;

            // Resumes layout without forcing an immediate layout pass.
            ResumeLayout(false);
        }

        /// <summary>
        /// Rounds the value to one more than DecimalPlaces places of precision for display
        /// </summary>
        /// <returns>Double value rounded for display</returns>
        protected override double RoundPropertyValue(double value)
        {
            // Rounds to DecimalPlaces + 1 digits, one more than the NUD shows. At 2 places,
            // 1.23456 becomes 1234.56, rounds to 1235 and comes back as about 1.235. Math.Round
            // uses banker's rounding, so an exact half goes to the even neighbour. The base
            // compares values only after this rounding.
            double ten_to_num_after_decimal = Math.Pow(10, DecimalPlaces + 1);
            double one_over_ten_to_num_after_decimal = Math.Pow(10, -(DecimalPlaces + 1));

            double multiple = value * ten_to_num_after_decimal;
            double roundedMultiple = Math.Round(multiple);
            double val_round_down = roundedMultiple * one_over_ten_to_num_after_decimal;

            return val_round_down;
        }

        /// <summary>
        /// NUD control values are rational
        /// </summary>
        private static decimal ToNudValue(double doubleValue)
        {
            // Explicit double-to-decimal cast; it throws OverflowException for NaN, infinities and
            // magnitudes beyond decimal's range.
            return (decimal)doubleValue;
        }

        private static double FromNudValue(decimal nudValue)
        {
            return (double)nudValue;
        }


        protected override int ToSliderValueX(double doubleValue)
        {
            switch (_scaleType)
            {
                case ScaleType.Zoom:
                    // Base-2 log scale, rounded to the nearest position: value 1 maps to 1024 and
                    // each doubling adds 128, so 2 gives 1152 and 0.5 gives 896.
                    return (int)Math.Round(1024 + 128 * Math.Log(doubleValue, 2));

                case ScaleType.Exponential:
                    // The exponential mapping is delegated to Ui, using this axis's limits and
                    // DecimalPlaces.
                    return Ui.ToSliderValueExp(doubleValue, _minValueX, _maxValueX, DecimalPlaces);

                case ScaleType.Normal:
                default:
                    // Linear: the value is scaled by 10^DecimalPlaces and the int cast truncates
                    // toward zero, so 1.239 at 2 places gives 123.9 and then 123.
                    double slider_val_double = Math.Pow(10, DecimalPlaces) * doubleValue;
                    int slider_val_integer = (int)slider_val_double;

                    return slider_val_integer;
            }
        }

        /// <summary>
        /// The other way round
        /// </summary>
        protected override double FromSliderValueX(int sliderValue)
        {
            double doubleValue;

            switch (_scaleType)
            {
                case ScaleType.Zoom:
                    // Inverse of the zoom mapping: 896 gives 2^(-1) = 0.5 and 1152 gives 2.
                    doubleValue = Math.Pow(2, (sliderValue - 1024) / 128.0);
                    // Logs each conversion together with the X slider's current Minimum and
                    // Maximum.
                    Ui.Debug("Zoom: " + sliderValue + " => " + doubleValue +
                        " [" + _xSlider.Minimum + " " + _xSlider.Maximum + "]");
                    break;

                case ScaleType.Exponential:
                    doubleValue = Ui.FromSliderValueExp(sliderValue, _minValueX, _maxValueX, DecimalPlaces);
                    break;

                case ScaleType.Normal:
                default:
                    // Linear inverse: position 123 at 2 places gives 1.23.
                    double factor = Math.Pow(10, -DecimalPlaces);
                    doubleValue = sliderValue * factor;
                    break;
            }

            return doubleValue;
        }

        /// <summary>
        /// Both axes share the same plain cast, so X and Y NUD values are never scaled.
        /// </summary>
        protected override decimal ToNudValueX(double doubleValue)
        {
            return ToNudValue(doubleValue);
        }

        protected override double FromNudValueX(decimal nudValue)
        {
            return FromNudValue(nudValue);
        }



        /// <summary>
        /// Same mapping as ToSliderValueX, but using the Y limits for the exponential case.
        /// </summary>
        protected override int ToSliderValueY(double doubleValue)
        {
            switch (_scaleType)
            {
                case ScaleType.Zoom:
                    return (int)Math.Round(1024 + 128 * Math.Log(doubleValue, 2));

                case ScaleType.Exponential:
                    return Ui.ToSliderValueExp(doubleValue, _minValueY, _maxValueY, DecimalPlaces);

                case ScaleType.Normal:
                default:
                    double slider_val_double = Math.Pow(10, DecimalPlaces) * doubleValue;
                    int slider_val_integer = (int)slider_val_double;

                    return slider_val_integer;
            }
        }

        /// <summary>
        /// The other way round
        /// </summary>
        protected override double FromSliderValueY(int sliderValue)
        {
            // Same inverse as FromSliderValueX, using the Y limits and without the debug output.
            switch (_scaleType)
            {
                case ScaleType.Zoom:
                    return Math.Pow(2, (sliderValue - 1024) / 128.0);

                case ScaleType.Exponential:
                    return Ui.FromSliderValueExp(sliderValue, _minValueY, _maxValueY, DecimalPlaces);

                case ScaleType.Normal:
                default:
                    double factor = Math.Pow(10, -DecimalPlaces);
                    return sliderValue * factor;
            }
        }

        protected override decimal ToNudValueY(double doubleValue)
        {
            return ToNudValue(doubleValue);
        }

        protected override double FromNudValueY(decimal nudValue)
        {
            return FromNudValue(nudValue);
        }
    }
}
