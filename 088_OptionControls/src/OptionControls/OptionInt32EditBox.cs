using System;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// Int32 edit box. Both conversions go through Ui.Clamp with MinMin and MaxMax.
    /// </summary>
    public sealed class OptionInt32EditBox : OptionTypeEditBox<int>
    {
        // Biggest size Microsoft allows NumericUpDown to be and still have the "Value" property work.
        private const int MaxMax = 100000000;
        /// <summary>
        /// Mirrors MaxMax for the negative side.
        /// </summary>
        private const int MinMin = -100000000;

        /// <summary>
        /// Re-exposes the protected base increment as public.
        /// </summary>
        public new int UpDownIncrement
        {
            get
            {
                return base.UpDownIncrement;
            }

            set
            {
                base.UpDownIncrement = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the OptionInt32EditBox. This constructor defaults the arithmetic-range to signed int32.
        /// </summary>
        /// <param name="optId">The option Id for this control. It should be a complete subset of the integers starting with 0.</param>
        /// <param name="optContext">The option context for this control.</param>
        public OptionInt32EditBox(Enum optId, OptionContext optContext)
            : this(optId, optContext, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OptionInt32EditBox. This constructor specifies [int32.MinValue, int32.MaxValue] for the range.
        /// </summary>
        /// <param name="optId">The option Id for this control. It should be a complete subset of the integers starting with 0.</param>
        /// <param name="optContext">The option context for this control.</param>
        /// <param name="defaultValue">The value this control takes by default.</param>
        public OptionInt32EditBox(Enum optId, OptionContext optContext, int defaultValue)
            : this(optId, optContext, defaultValue, int.MinValue, int.MaxValue)
        {
        }

        public OptionInt32EditBox(Enum optId, OptionContext optContext, int defaultValue, int minValue, int maxValue, bool readOnly)
            : this(optId, optContext, defaultValue, minValue, maxValue)
        {
            // ReadOnly is applied only after the base constructor has finished building the
            // controls.
            ReadOnly = readOnly;
        }

        /// <summary>
        /// Initializes a new instance of the OptionInt32EditBox. This constructor specifies an arbitrary range for the control.
        /// </summary>
        /// <param name="optId">The option Id for this control. It should be a complete subset of the integers starting with 0.</param>
        /// <param name="optContext">The option context for this control.</param>
        /// <param name="defaultValue">The value this control takes by default.</param>
        /// <param name="minValue">The minimum value for this control.</param>
        /// <param name="maxValue">The maximum value for this control.</param>
        public OptionInt32EditBox(Enum optId, OptionContext optContext, int defaultValue, int minValue, int maxValue)
            : base(optId, optContext, defaultValue, minValue, maxValue)
        {
            SuspendLayout();
            UpDownIncrement = 1;
            ResumeLayout(false);
        }

        /// <summary>
        /// The default int.MinValue..int.MaxValue range is also passed through here with MinMin and
        /// MaxMax as the bounds.
        /// </summary>
        protected override decimal ToNudValue(int intValue)
        {
            return Ui.Clamp(intValue, MinMin, MaxMax);
        }

        protected override int FromNudValue(decimal nudValue)
        {
            // The decimal-to-int cast truncates toward zero, so 2.9 gives 2. It throws
            // OverflowException outside the int range.
            return Ui.Clamp((int)nudValue, MinMin, MaxMax);
        }
    }
}
