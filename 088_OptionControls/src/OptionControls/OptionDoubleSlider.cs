using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A K2OptionControl that presents a text box, a trackbar, and an up-down control for user input of a number. Use
    /// this for numbers that don't have a whole number value.
    /// It includes different ways to interpret the input from the trackbar: Linear, Exponential, and Zoom.
    /// Zoom is best suited for "Zoom factors" and also allows a value of 0, which will be displayed as "?."
    /// </summary>
    public sealed class OptionDoubleSlider : OptionTypeSlider<Double>
    {
        public new int DecimalPlaces
        {
            get { return base.DecimalPlaces; }
            set { base.DecimalPlaces = value; }
        }

        public bool UseExponentialScale
        {
            get
            {
                return (_scaleType == ScaleType.Exponential);
            }

            set
            {
                // Turning this off selects the normal scale, even when the zoom scale was active.
                // The same holds for UseZoomScale.
                var scaleType = value ? ScaleType.Exponential : ScaleType.Normal;

                if (_scaleType != scaleType)
                {
                    _scaleType = scaleType;
                    // The embedded ranges depend on the scale, so they are reset before the
                    // current value is shown again.
                    SetRangesOfEmbeddedControls();
                    OnValueChanged();
                }
            }
        }

        public bool UseZoomScale
        {
            get
            {
                return (_scaleType == ScaleType.Zoom);
            }

            set
            {
                var scaleType = value ? ScaleType.Zoom : ScaleType.Normal;

                if (_scaleType != scaleType)
                {
                    _scaleType = scaleType;
                    SetRangesOfEmbeddedControls();
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// See <see cref="ControlNumericUpDown.UpDownList" />
        /// </summary>
        public double[] UpDownList
        {
            get
            {
                return _valueNud.UpDownList;
            }

            set
            {
                _valueNud.UpDownList = value;
            }
        }

        public new double SliderSmallChange
        {
            get { return base.SliderSmallChange; }
            set { base.SliderSmallChange = value; }
        }

        public new double SliderLargeChange
        {
            get { return base.SliderLargeChange; }
            set { base.SliderLargeChange = value; }
        }

        public new double UpDownIncrement
        {
            get { return base.UpDownIncrement; }
            set { base.UpDownIncrement = value; }
        }

        /// <summary>
        /// Create a new OptionDoubleSlider.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Double.#ctor(System.String)")]
        public OptionDoubleSlider(Enum optId, OptionContext optContext) : this(optId, optContext, 0.0)
        {
        }

        /// <summary>
        /// Create a new OptionDoubleSlider.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="defaultValue">the initial default value of this control</param>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Double.#ctor(System.String)")]
        public OptionDoubleSlider(Enum optId, OptionContext optContext, double defaultValue) : this(optId, optContext, defaultValue, double.MinValue, double.MaxValue)
        {
        }

        /// <summary>
        /// Create a new OptionDoubleSlider.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="defaultValue">the initial default value of this control</param>
        /// <param name="minValue">should be self explanatory</param>
        /// <param name="maxValue">should be self explanatory</param>
        /// <param name="readOnly">Controls whether this new control is read-only or not</param>
        public OptionDoubleSlider(Enum optId, OptionContext optContext, double defaultValue, double minValue, double maxValue, bool readOnly)
            : this(optId, optContext, defaultValue, minValue, maxValue)
        {
            ReadOnly = readOnly;
        }

        /// <summary>
        /// Create a new OptionDoubleSlider.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="minValue">should be self explanatory</param>
        /// <param name="maxValue">should be self explanatory</param>
        /// <param name="defaultValue">the initial default value of this control</param>
        public OptionDoubleSlider(Enum optId, OptionContext optContext, double defaultValue, double minValue,
                                  double maxValue) : base(optId, optContext, defaultValue, minValue, maxValue)
        {
            this.SuspendLayout();

            DecimalPlaces = 2;
            UseExponentialScale = false;

            SliderSmallChange = 1;
            SliderLargeChange = 5;
            UpDownIncrement = 1;

            this.ResumeLayout(performLayout: false);
        }

        #region Identity down conversions

        protected override int ToSliderValue(double doubleValue)
        {
            switch (_scaleType)
            {
                case ScaleType.Zoom:
                    // On the zoom scale, 1024 stands for 1.0 and each 128 steps double or halve
                    // it. So 2.0 gives 1152 and 0.5 gives 896.
                    return ((int)Math.Round(1024 + 128 * Math.Log(doubleValue, 2)));

                case ScaleType.Exponential:
                    return (Ui.ToSliderValueExp(doubleValue, _minValue, _maxValue, DecimalPlaces));

                case ScaleType.Normal:
                default:
                    // The slider holds the value times 10^DecimalPlaces, truncated toward zero.
                    // With 2 places, 1.239 gives 123, which reads back as 1.23.
                    double multiplier = Math.Pow(10.0, DecimalPlaces);
                    double tmp = doubleValue * multiplier;
                    var result = (int) tmp;
                    return result;
            }
        }

        protected override double FromSliderValue(int sliderValue)
        {
            switch (_scaleType)
            {
                case ScaleType.Zoom:
                    // Inverse of the zoom mapping: 1280 gives 2^2 = 4.0.
                    return Math.Pow(2, (sliderValue - 1024.0) / 128.0);

                case ScaleType.Exponential:
                    return Ui.FromSliderValueExp(sliderValue, _minValue, _maxValue, DecimalPlaces);

                case ScaleType.Normal:
                default:
                    double multiplier = Math.Pow(10.0, -DecimalPlaces);
                    double tmp = sliderValue * multiplier;
                    return tmp;
            }
        }

        protected override decimal ToNudValue(double doubleValue)
        {
            // Values outside the decimal range make this cast throw OverflowException.
            return (decimal)doubleValue;
        }
        protected override double FromNudValue(decimal nudValue)
        {
            return (double)nudValue;
        }

        #endregion

        private enum ScaleType
        {
            Normal = 0,
            Exponential,
            Zoom
        }

        /// <summary>
        /// Normal is 0, so a new control starts on the linear scale.
        /// </summary>
        private ScaleType _scaleType;
    }
}
