using System;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// Double edit box with two decimal places; the double counterpart of OptionInt32EditBox.
    /// </summary>
    public sealed class OptionDoubleEditBox : OptionTypeEditBox<double>
    {
        public new int DecimalPlaces
        {
            get { return base.DecimalPlaces; }
            set { base.DecimalPlaces = value; }
        }

        public new double UpDownIncrement
        {
            get { return base.UpDownIncrement; }
            set { base.UpDownIncrement = value; }
        }

        public OptionDoubleEditBox(Enum optId, OptionContext optContext, double defaultValue, double minValue, double maxValue)
            : base(optId, optContext, defaultValue, minValue, maxValue)
        {
            SuspendLayout();
            DecimalPlaces = 2;
            UpDownIncrement = 1;
            ResumeLayout(false);
        }

        /// <summary>
        /// Values outside the decimal range make this cast throw, which the base reports as a
        /// range it cannot hold.
        /// </summary>
        protected override decimal ToNudValue(double doubleValue)
        {
            return (decimal)doubleValue;
        }

        protected override double FromNudValue(decimal nudValue)
        {
            return (double)nudValue;
        }
    }
}
