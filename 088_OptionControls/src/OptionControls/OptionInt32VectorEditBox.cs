/*
 * Specializes the generic two-component editor for int values, which it passes to the up-down
 * boxes as decimals without rounding. It adds a ratio of X to Y, per-axis view factors, and
 * increments exposed as public int properties. It also adds a scale mode whose change re-applies
 * the ranges and re-syncs the boxes. The shorter constructors allow the full Int32 range on both
 * axes, and every constructor sets an increment of 1.
 */
using ControlExtensions;
using System;

namespace OptionControls
{
    public sealed class OptionInt32VectorEditBox : OptionTypeVectorEditBox<int>
    {
        /// <summary>
        /// Computed from the current values; for example, X = 1920 and Y = 1080 gives about 1.78.
        /// </summary>
        public double Ratio
        {
            get
            {
                // The current Y value is checked, so this throws only when Y itself is zero or negative.
                if (_valueY <= 0)
                {
                    throw new ArgumentOutOfRangeException("Denominator is <= 0!");
                }
                return (double)_valueX / (double)_valueY;
            }
        }

        public int ViewFactorX
        {
            get
            {
                // The cast drops any fractional part of the box's factor.
                return (int)_xNud.ViewFactor;
            }
            set
            {
                _xNud.ViewFactor = (decimal)value;
            }
        }

        public int ViewFactorY
        {
            get
            {
                return (int)_yNud.ViewFactor;
            }
            set
            {
                _yNud.ViewFactor = (decimal)value;
            }
        }

        /// <summary>
        /// Write-only: applies one factor to both axes.
        /// </summary>
        public int ViewFactor
        {
            set
            {
                ViewFactorX = value;
                ViewFactorY = value;
            }
        }

        private ScaleType _scaleType;
        private enum ScaleType
        {
            Normal,
            Exponential,
            Zoom
        }

        public bool UseExponentialScale
        {
            get
            {
                return _scaleType == ScaleType.Exponential;
            }

            set
            {
                // Passing false selects Normal, so it also clears a Zoom scale set through
                // UseZoomScale.
                var scaleType = value ? ScaleType.Exponential : ScaleType.Normal;
                if (_scaleType != scaleType)
                {
                    this._scaleType = scaleType;
                    // Ranges are re-applied and the boxes refreshed only when the mode actually
                    // changes.
                    SetRangesOfEmbeddedControls();
                    OnValueChanged();
                }
            }
        }

        public bool UseZoomScale
        {
            get
            {
                return _scaleType == ScaleType.Zoom;
            }
            set
            {
                var scaleType = value ? ScaleType.Zoom : ScaleType.Normal;
                if (_scaleType != scaleType)
                {
                    this._scaleType = scaleType;
                    SetRangesOfEmbeddedControls();
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Hides the protected base property to make the per-axis increment public with int type.
        /// </summary>
        public new int UpDownIncrementX
        {
            get
            {
                return base.UpDownIncrementX;
            }
            set
            {
                base.UpDownIncrementX = value;
            }
        }

        public new int UpDownIncrementY
        {
            get
            {
                return base.UpDownIncrementY;
            }
            set
            {
                base.UpDownIncrementY = value;
            }
        }

        public new int UpDownIncrement
        {
            set
            {
                UpDownIncrementX = value;
                UpDownIncrementY = value;
            }
        }

        public OptionInt32VectorEditBox(Enum optId, OptionContext optContext) : this(optId, optContext, 0) { }
        /// <summary>
        /// One default serves both axes, and each axis is allowed the whole Int32 range.
        /// </summary>
        public OptionInt32VectorEditBox(Enum optId, OptionContext optContext, int defaultValue) :
            this(optId, optContext, defaultValue, int.MinValue, int.MaxValue, defaultValue, int.MinValue, int.MaxValue) { }

        public OptionInt32VectorEditBox(Enum optId, OptionContext optContext, int defaultValueX, int defaultValueY) :
            this(optId, optContext, defaultValueX, int.MinValue, int.MaxValue, defaultValueY, int.MinValue, int.MaxValue) { }

        public OptionInt32VectorEditBox(Enum optId, OptionContext optContext, int defaultValueX, int minValueX, int maxValueX,
            int defaultValueY, int minValueY, int maxValueY, bool readOnly)
            : this(optId, optContext, 
                  defaultValueX, minValueX, maxValueX,
                  defaultValueY, minValueY, maxValueY)
        {
            this.ReadOnly = readOnly;
        }

        public OptionInt32VectorEditBox(Enum optId, OptionContext optContext,
            int defaultValueX, int minValueX, int maxValueX,
            int defaultValueY, int minValueY, int maxValueY)
            : base(optId, optContext, 
                  defaultValueX, minValueX, maxValueX,
                  defaultValueY, minValueY, maxValueY)
        {
            this.SuspendLayout();
            this.UpDownIncrementX = 1;
            this.UpDownIncrementY = 1;
            // _scaleType already starts at Normal, so this assignment changes nothing and triggers
            // no refresh.
            this.UseExponentialScale = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Int values need no rounding, so the base class compares the raw values.
        /// </summary>
        protected override int RoundPropertyValue(int value)
        {
            return value;
        }

        private static decimal ToNudValue(int doubleValue)
        {
            return (decimal)doubleValue;
        }

        private static int FromNudValue(decimal nudValue)
        {
            // Casting a decimal to int drops its fractional part, so 3.7 becomes 3; values outside
            // the Int32 range throw OverflowException.
            return (int)nudValue;
        }

        protected override decimal ToNudValueX(int doubleValue)
        {
            return ToNudValue(doubleValue);
        }

        protected override int FromNudValueX(decimal nudValue)
        {
            return FromNudValue(nudValue);
        }

        protected override decimal ToNudValueY(int doubleValue)
        {
            return ToNudValue(doubleValue);
        }

        protected override int FromNudValueY(decimal nudValue)
        {
            return FromNudValue(nudValue);
        }

        /// <summary>
        /// Works from a value dictionary rather than a live control, dividing the ".X" entry by the
        /// ".Y" entry as doubles.
        /// </summary>
        public static double GetRatio(Enum optId, OptionDictionary values)
        {
            return (double)GetItemValueX(optId, values) / (double)GetItemValueY(optId, values);
        }
    }
}
