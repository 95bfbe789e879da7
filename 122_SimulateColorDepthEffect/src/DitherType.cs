namespace SimulateColorDepthEffect
{
    /// <summary>
    /// How a pattern from ThresholdMaps is applied; Invalid marks a pattern file that could not
    /// be used, which CheckValids drops.
    /// </summary>
    public enum DitherType
    {
        OrderedDither,
        ErrorDiffusion,
        Invalid
    }
}
