using System;

namespace OptionControls
{
    public sealed class OptionDoubleVectorViewBox : OptionTypeVectorViewBox<double>
    {
        public OptionDoubleVectorViewBox(Enum optId, OptionContext optContext, double valueX, double valueY)
            : base(optId, optContext, valueX, valueY)
        {
        }

        /// <summary>Up to two decimals with thousands grouped, as OptionDoubleViewBox shows them.</summary>
        protected override string ToBoxString(double value)
        {
            return value.ToString("#,0.##");
        }
    }
}
