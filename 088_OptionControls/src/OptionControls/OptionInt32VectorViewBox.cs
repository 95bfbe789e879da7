using System;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// X/Y view box for integer pairs. The parameterless form starts at (0,0).
    /// </summary>
    public sealed class OptionInt32VectorViewBox : OptionTypeVectorViewBox<int>
    {
        /// <summary>
        /// Initializes a new instance of the OptionInt32VectorViewBox class with default initial value and symmetric range.
        /// </summary>
        /// <param name="optId">The option ID. This is an integer value which uniquely identifies this control.</param>
        public OptionInt32VectorViewBox(Enum optId, OptionContext optContext)
            : this(optId, optContext, 0, 0)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the OptionInt32VectorViewBox class with specific initial value and symmetric range.
        /// </summary>
        /// <param name="optId">The option Id. This is an integer value which uniquely identifies this control.</param>
        /// <param name="valueX">The value for the X value this control.</param>
        /// <param name="valueY">The value this control Y value.</param>
        public OptionInt32VectorViewBox(Enum optId, OptionContext optContext, int valueX, int valueY)
            : base(optId, optContext, valueX, valueY)
        {
        }

        /// <summary>
        /// "#,0" prints no decimals and groups digits using the current culture, so 1234567 gives
        /// "1,234,567" in en-US.
        /// </summary>
        protected override string ToBoxString(int doubleValue)
        {
            return doubleValue.ToString("#,0");
        }
    }
}
