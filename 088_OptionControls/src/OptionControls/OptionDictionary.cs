using System;
using System.Collections.Generic;

namespace OptionControls
{
    /// <summary>
    /// Option values by key (an option's Id, or Id with a suffix such as ".X"), boxed as the
    /// option stores them. Reading a key that is not there throws KeyNotFoundException.
    /// </summary>
    public class OptionDictionary : Dictionary<string, object>
    {
        public OptionDictionary()
        {
        }

        public OptionDictionary(OptionDictionary values)
            : base(values)
        {
        }
    }

    /// <summary>
    /// Raised by an option control after it stored a new value, before ValueChanged; handlers may
    /// read and set values again.
    /// </summary>
    public delegate void OptionValueEventHandler(object sender, OptionValueEventArgs e);

    public class OptionValueEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The colours an OptionInt32ColorWheel offers to choose from.
    /// </summary>
    [Flags]
    public enum ColorSelect
    {
        Any = 1,
        Primary = 2,
        Secondary = 4,
        All = Any | Primary | Secondary,
    }

    /// <summary>
    /// Whether a colour control edits the alpha channel too.
    /// </summary>
    public enum ColorSelectType
    {
        HsvRgb,
        AlphaHsvRgb,
    }
}
