using System;
using PaintDotNet.Effects;

namespace Scribble
{
    /// <summary>The preset styles, in presetCombo's order.</summary>
    public enum PresetStyle
    {
        Default,
        Gpencil,
        Colpencil,
        PenCH,
        Sboard
    }

    /// <summary>The background colours, in backColourCombo's order.</summary>
    public enum BackColour
    {
        BGrey,
        BPrimary,
        BBlack,
        BDkGrey,
        BLtGrey,
        BWhite,
        BBeige,
        BRedOchre,
        BSecondary,
        BSource,
        BTransparent
    }

    /// <summary>The stroke colours, in foreColourCombo's order.</summary>
    public enum ForeColour
    {
        FtbCols,
        FSource,
        FLightSource,
        FVLightSource,
        FDarkSource,
        FVDarkSource,
        FInverted,
        FtbGreys,
        FGreySource,
        FEarth,
        FRainbow,
        FSpectrum,
        FPrimary,
        FBlack,
        FDkGrey,
        FMidGrey,
        FWhite,
        FSecondary,
        FTransparent
    }

    /// <summary>Which strokes are drawn last, in tonePriorityCombo's order.</summary>
    public enum TonePriority
    {
        Noprior,
        DarkOverLight,
        LightOverDark
    }

    /// <summary>
    /// Scribble's settings. The dialog saves and loads it as XML, so it keeps a public
    /// parameterless constructor and public read/write properties.
    /// </summary>
    public class ScribbleConfigToken : EffectConfigToken
    {
        public ScribbleConfigToken()
            : this(PresetStyle.Default, BackColour.BGrey, ForeColour.FtbCols, 40.0, 10.0, 0.0, 0.0, 0.0, 5, 60.0, 120.0, 0.0, 0.0, TonePriority.Noprior, 0)
        {
        }

        public ScribbleConfigToken(PresetStyle preset, BackColour backgroundColour, ForeColour foregroundColour, double repititions, double lengthMult,
            double crossHatch, double lengthTone, double toneFreq, int toneBands, double angleLite, double angleDark, double humanize,
            double blurRatio, TonePriority tonePriority, byte randomSeed)
        {
            this.Preset = preset;
            this.BackgroundColour = backgroundColour;
            this.ForegroundColour = foregroundColour;
            this.Repititions = repititions;
            this.LengthMult = lengthMult;
            this.CrossHatch = crossHatch;
            this.LengthTone = lengthTone;
            this.ToneFreq = toneFreq;
            this.ToneBands = toneBands;
            this.AngleLite = angleLite;
            this.AngleDark = angleDark;
            this.Humanize = humanize;
            this.BlurRatio = blurRatio;
            this.TonePriority = tonePriority;
            this.RandomSeed = randomSeed;
        }

        public PresetStyle Preset { get; set; }
        public BackColour BackgroundColour { get; set; }
        public ForeColour ForegroundColour { get; set; }
        /// <summary>Strokes per 400 pixels of the selection's bounds.</summary>
        public double Repititions { get; set; }
        /// <summary>Stroke length in units of 2 pixels.</summary>
        public double LengthMult { get; set; }
        /// <summary>-1..1: share of strokes turned 90 degrees, in the dark (below 0) or light tones.</summary>
        public double CrossHatch { get; set; }
        /// <summary>-1..1: shortens the strokes of the light (below 0) or dark tones.</summary>
        public double LengthTone { get; set; }
        /// <summary>-1..1: thins out the strokes of the light (below 0) or dark tones.</summary>
        public double ToneFreq { get; set; }
        public int ToneBands { get; set; }
        public double AngleLite { get; set; }
        public double AngleDark { get; set; }
        /// <summary>0..1: random turn of each stroke, up to ±45 degrees.</summary>
        public double Humanize { get; set; }
        /// <summary>0..1: from soft, blurred strokes to crisp strokes that trail off.</summary>
        public double BlurRatio { get; set; }
        public TonePriority TonePriority { get; set; }
        public byte RandomSeed { get; set; }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
