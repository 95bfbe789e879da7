namespace ControlExtensions
{
    /// <summary>
    /// What ControlNumericUpDown does when a step passes its Minimum or Maximum.
    /// </summary>
    public enum UpDownWrapMode
    {
        /// <summary>Stops at the end (and steps through UpDownList where there is one).</summary>
        None = 0,
        /// <summary>Jumps to the other end.</summary>
        UseOpposite,
        /// <summary>Carries the overshoot on from the other end, as angles do.</summary>
        UseIncrement,
    }
}
