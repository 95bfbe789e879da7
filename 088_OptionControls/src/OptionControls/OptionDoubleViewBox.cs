using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A K2OptionControl that presents a text box for user input of a number. Use this for numbers that don't have a
    /// whole number value, or when you need higher precision.
    /// </summary>
    public sealed class OptionDoubleViewBox : OptionTypeViewBox<Double>
    {

        /// <summary>
        /// Create a new OptionDoubleViewBox.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Double.#ctor(System.String)")]
        public OptionDoubleViewBox(Enum optId, OptionContext optContext) : this(optId, optContext, 0.0)
        {
        }

        /// <summary>
        /// Create a new OptionDoubleViewBox.
        /// </summary>
        /// <param name="optId">ID for this option control.</param>
        /// <param name="optContext">the OptionContext for localizing</param>
        /// <param name="value">the initial value of this control</param>
        public OptionDoubleViewBox(Enum optId, OptionContext optContext, double value) : base(optId, optContext, value)
        {
        }

        /// <summary>
        /// General conversion function to convert the value into a human-readable form.
        /// </summary>
        protected override string ToBoxString(Double doubleValue)
        {
            // Groups thousands and keeps at most two decimals, rounded, in the current culture.
            // With a comma group separator, 1234.567 gives "1,234.57", 3 gives "3" and 0.5 gives
            // "0.5".
            return doubleValue.ToString("#,0.##");
        }
    }
}
