/*
 * Displays an int option through OptionTypeViewBox, supplying only the text format.
 */
using System;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    public sealed class OptionInt32ViewBox
        : OptionTypeViewBox<int>
    {
        public OptionInt32ViewBox(Enum optId, OptionContext optContext)
            : this(optId, optContext, 0)
        {
        }

        public OptionInt32ViewBox(Enum optId, OptionContext optContext, int value)
            : base(optId, optContext, value)
        {
        }

        protected override string ToBoxString(int intValue)
        {
            // The format groups digits and drops decimals, so 1234567 becomes 1,234,567 under a
            // culture with comma grouping.
            return intValue.ToString("#,0");
        }
    }
}
