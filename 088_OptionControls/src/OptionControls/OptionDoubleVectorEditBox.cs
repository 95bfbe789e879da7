/*
 * Edits a pair of doubles, X and Y, on top of the generic two-value edit box. It supplies the
 * double-to-decimal conversions the numeric boxes need and stores values without rounding. It also
 * offers X/Y ratio helpers and switches between normal, exponential and zoom scales. A scale
 * switch makes the base recompute the boxes' ranges and then raise a value change, so the boxes
 * are refreshed.
 */
using System;
using System.Windows.Forms;

namespace OptionControls
{
    public sealed class OptionDoubleVectorEditBox
        : OptionTypeVectorEditBox<Double>
    {
        /// <summary>
        /// Only one scale mode is active at a time; turning either flag off falls back to Normal.
        /// </summary>
        private enum ScaleType
        {
            Normal = 0,
            Exponential = 1,
            Zoom = 2
        }

        private ScaleType _scaleType = ScaleType.Normal;

        public double Ratio
        {
            get
            {
                // The check is on the current Y, so a Y of zero or below makes this getter throw.
                // Example: X = 3 and Y = 2 gives 1.5.
                if ((Double)this.ValueY <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("Denominator is <= 0!");
                }

                return (Double)this.ValueX / (Double)this.ValueY;
            }
        }

        public int ViewFactorX { get => (int)_xNud.ViewFactor; set { _xNud.ViewFactor = value; } }
        public int ViewFactorY { get => (int)_yNud.ViewFactor; set { _yNud.ViewFactor = value; } }
        public int ViewFactor { set { this.ViewFactorX = value; this.ViewFactorY = value; } }

        public bool UseExponentialScale
        {
            get { return _scaleType == ScaleType.Exponential; }
            set
            {
                // Setting this to false while Zoom is active also returns to Normal, which turns
                // zoom off.
                var type = (value) ? ScaleType.Exponential : ScaleType.Normal;

                if (_scaleType != type)
                {
                    _scaleType = type;
                    this.SetRangesOfEmbeddedControls();
                    this.OnValueChanged();
                }
            }
        }

        public bool UseZoomScale
        {
            get { return _scaleType == ScaleType.Zoom; }
            set
            {
                // Setting this to false while Exponential is active likewise returns to Normal.
                var type = (value) ? ScaleType.Zoom : ScaleType.Normal;

                if (_scaleType != type)
                {
                    _scaleType = type;
                    this.SetRangesOfEmbeddedControls();
                    this.OnValueChanged();
                }
            }
        }

        public new double UpDownIncrementX { get => base.UpDownIncrementX; set => base.UpDownIncrementX = value; }
        public new double UpDownIncrementY { get => base.UpDownIncrementY; set => base.UpDownIncrementY = value; }
        public new double UpDownIncrement { set { UpDownIncrementX = value; UpDownIncrementY = value; } }
        public OptionDoubleVectorEditBox(Enum optId, OptionContext optContext)
            : this(optId, optContext, 0.0)
        {
        }

        /// <summary>
        /// Uses one default for both X and Y, with the full double range for each.
        /// </summary>
        public OptionDoubleVectorEditBox(Enum optId, OptionContext optContext, double defaultValue)
            : this(optId, optContext, defaultValue, double.MinValue, double.MaxValue, defaultValue, double.MinValue, double.MaxValue)
        {
        }

        public OptionDoubleVectorEditBox(Enum optId, OptionContext optContext, double defaultValueX, double defaultValueY)
            : this(optId, optContext, defaultValueX, double.MinValue, double.MaxValue, defaultValueY, double.MinValue, double.MaxValue)
        {
        }

        public OptionDoubleVectorEditBox(Enum optId, OptionContext optContext,
            double defaultValueX, double minValueX, double maxValueX,
            double defaultValueY, double minValueY, double maxValueY,
            bool readOnly)
            : this(optId, optContext, defaultValueX, minValueX, maxValueX, defaultValueY, minValueY, maxValueY)
        {
            this.ReadOnly = readOnly;
        }

        public OptionDoubleVectorEditBox(Enum optId, OptionContext optContext,
                                           double defaultValueX, double minValueX, double maxValueX,
                                           double defaultValueY, double minValueY, double maxValueY)
            : base(optId, optContext, defaultValueX, minValueX, maxValueX, defaultValueY, minValueY, maxValueY)
        {
            this.SuspendLayout();

            // Both boxes step by 1.0 per click.
            this.UpDownIncrementX = 1.0;
            this.UpDownIncrementY = 1.0;
            this.UseExponentialScale = false;

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Values are kept as entered, without rounding.
        /// </summary>
        protected override Double RoundPropertyValue(Double value)
        {
            return value;
        }


        /// <summary>
        /// The decimal cast throws OverflowException for values outside decimal's range, including
        /// infinities and NaN.
        /// </summary>
        private static decimal ToNudValue(Double doubleValue)
        {
            return (decimal)doubleValue;
        }

        private static Double FromNudValue(decimal nudValue)
        {
            return (Double)nudValue;
        }

        protected override decimal ToNudValueX(Double doubleValue)
        {
            return ToNudValue(doubleValue);
        }

        protected override Double FromNudValueX(decimal nudValue)
        {
            return FromNudValue(nudValue);
        }

        protected override decimal ToNudValueY(Double doubleValue)
        {
            return ToNudValue(doubleValue);
        }

        protected override Double FromNudValueY(decimal nudValue)
        {
            return FromNudValue(nudValue);
        }

        /// <summary>
        /// Unlike Ratio, this does not check Y. Double division then gives, for example, positive
        /// infinity for X = 3, Y = 0 and NaN for X = 0, Y = 0.
        /// </summary>
        public static double GetRatio(Enum optId, OptionDictionary values)
        {
            return (Double)GetItemValueX(optId, values) / (Double)GetItemValueY(optId, values);
        }
    }
}
