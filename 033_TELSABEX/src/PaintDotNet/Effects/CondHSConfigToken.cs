namespace PaintDotNet.Effects
{
    /// <summary>
    /// The actions the dialog's radio buttons stand for; the token stores them as ints.
    /// </summary>
    internal enum ConditionActionType
    {
        NONE = 0,
        ADD,
        SET,
        VFADE,
        HFADE
    }

    /// <summary>
    /// Settings of the conditional hue/saturation adjustment: the hue and saturation ranges a
    /// pixel must fall in, and what is done to the hue, saturation and lightness of those pixels.
    /// </summary>
    internal class CondHSConfigToken : EffectConfigToken
    {
        /// <summary>
        /// The effect's names for the HueAction values the dialog writes as ConditionActionType.
        /// </summary>
        public static class HueTypes
        {
            public const int DontAdjust = (int)ConditionActionType.NONE;
            public const int Increment = (int)ConditionActionType.ADD;
            public const int Absolute = (int)ConditionActionType.SET;
            public const int IncrementY = (int)ConditionActionType.VFADE;
            public const int IncrementX = (int)ConditionActionType.HFADE;
        }

        /// <summary>
        /// The effect's names for the LAction values.
        /// </summary>
        public static class LightTypes
        {
            public const int DontAdjust = (int)ConditionActionType.NONE;
            public const int Increment = (int)ConditionActionType.ADD;
            public const int Absolute = (int)ConditionActionType.SET;
        }

        /// <summary>Hue range in degrees; it wraps through 0 when LHueRange exceeds UHueRange.</summary>
        public double LHueRange;
        public double UHueRange;
        /// <summary>Saturation range, 0..1.</summary>
        public double LSatRange;
        public double USatRange;
        /// <summary>A ConditionActionType.</summary>
        public int HueAction;
        /// <summary>Hue shift or hue in degrees, -180..180.</summary>
        public double HueParam;
        /// <summary>Saturation in percent, 100 leaving it unchanged.</summary>
        public int SatParam;
        /// <summary>NONE, ADD or SET.</summary>
        public int LAction;
        /// <summary>Lightness added (-1..1) or set (0..1).</summary>
        public double LParam;

        /// <summary>
        /// The hue range lowerHue..upperHue over saturations 0.01..1 gets the hue shifted by
        /// hueParam; saturation and lightness stay.
        /// </summary>
        public CondHSConfigToken(double lowerHue, double upperHue, double hueParam)
        {
            LHueRange = lowerHue;
            UHueRange = upperHue;
            LSatRange = 0.01;
            USatRange = 1.0;
            HueAction = HueTypes.Increment;
            HueParam = hueParam;
            SatParam = 100;
            LAction = LightTypes.DontAdjust;
            LParam = 0.0;
        }

        public bool HaveAction()
        {
            return HueAction != HueTypes.DontAdjust || SatParam != 100 || LAction != LightTypes.DontAdjust;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
