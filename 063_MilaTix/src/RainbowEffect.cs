/*
 * A Paint.NET effect that, for each pixel in the requested rectangles, changes chosen channels by
 * the pixel's intensity, can move one channel's value into another, can reset disallowed channels,
 * and then scales alpha by an opacity factor. All settings travel in IntensityEffectToken, which
 * the host copies through Clone and the copy constructor. SwizzleTunnel is a small value type
 * inside the token that describes the channel move. Render reads only the source surface and
 * writes each finished pixel to the destination. The steps run in a fixed order for every pixel.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;

namespace MilaTix
{
    [EffectCategory(EffectCategory.Effect)]
    public class RainbowEffect
        : PaintDotNet.Effects.Effect
    {
        /// <summary>
        /// Display name and submenu name, both passed to the base constructor.
        /// </summary>
        public const string PluginName = "IntenColor";

        public const string SMName = "Color";

        /// <summary>
        /// Registers with no image and as Configurable, which makes the host ask CreateConfigDialog
        /// for a settings dialog.
        /// </summary>
        public RainbowEffect()
            : base(PluginName, null, SMName,EffectFlags.Configurable)
        {
        }
        public override EffectConfigDialog CreateConfigDialog()
        {
            return new IntensityEffectConfig();
        }

        /// <summary>
        /// Handles only rois[startIndex] through rois[startIndex + length - 1], so separate calls
        /// can cover different slices of the work. Each pixel is read from srcArgs and written once
        /// to dstArgs.
        /// </summary>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            var mask = EnvironmentParameters.GetSelection(srcArgs.Bounds);

            IntensityEffectToken token = parameters as IntensityEffectToken;

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        // ColorBgra is a struct, so a is a local copy and the source surface is
                        // not changed by the edits below.
                        ColorBgra a = srcArgs.Surface[x, y];
                        // Intensity is taken from the unchanged source pixel, so every channel of
                        // this pixel is adjusted by the same amount whatever order the assignments
                        // run in.
                        var intensity = (float)a.GetIntensity();
                        switch (token.mode)
                        {
                            case IntensityEffectMode.Addition:
                                {
                                    // Multiplied by 255 before adding. For example, intensity 0.5
                                    // gives 127.5, so B = 200 becomes 327.5 and ClampToByte stores
                                    // 255.
                                    intensity = intensity * 255;
                                    // Each channel changes only if its allow flag is set.
                                    // Otherwise it keeps its source value; the same rule holds in
                                    // every mode.
                                    a.B = token.allowBlueChannel ? Utility.ClampToByte(a.B + intensity) : a.B;
                                    a.G = token.allowGreenChannel ? Utility.ClampToByte(a.G + intensity) : a.G;
                                    a.R = token.allowRedChannel ? Utility.ClampToByte(a.R + intensity) : a.R;
                                    a.A = token.allowAlphaChannel ? Utility.ClampToByte(a.A + intensity) : a.A;
                                }
                                break;
                            case IntensityEffectMode.Subtraction:
                                {
                                    // With the same scaling, B = 100 and intensity 0.5 give -27.5,
                                    // which ClampToByte stores as 0.
                                    intensity = intensity * 255;
                                    a.B = token.allowBlueChannel ? Utility.ClampToByte(a.B - intensity) : a.B;
                                    a.G = token.allowGreenChannel ? Utility.ClampToByte(a.G - intensity) : a.G;
                                    a.R = token.allowRedChannel ? Utility.ClampToByte(a.R - intensity) : a.R;
                                    a.A = token.allowAlphaChannel ? Utility.ClampToByte(a.A - intensity) : a.A;
                                }
                                break;
                            case IntensityEffectMode.Multiplication:
                                {
                                    // No 255 scaling here: the channel is multiplied by the raw
                                    // intensity and the cast truncates. For example, B = 200 at
                                    // intensity 0.5 becomes 100.
                                    a.B = token.allowBlueChannel ? (byte)(a.B * intensity) : a.B;
                                    a.G = token.allowGreenChannel ? (byte)(a.G * intensity) : a.G;
                                    a.R = token.allowRedChannel ? (byte)(a.R * intensity) : a.R;
                                    a.A = token.allowAlphaChannel ? (byte)(a.A * intensity) : a.A;
                                }
                                break;
                            case IntensityEffectMode.Division:
                                {
                                    // Dividing by the raw intensity brightens. B = 100 at
                                    // intensity 0.5 gives 200, while B = 200 gives 400 and is
                                    // clamped to 255.
                                    a.B = token.allowBlueChannel ? Utility.ClampToByte(a.B / intensity) : a.B;
                                    a.G = token.allowGreenChannel ? Utility.ClampToByte(a.G / intensity) : a.G;
                                    a.R = token.allowRedChannel ? Utility.ClampToByte(a.R / intensity) : a.R;
                                    a.A = token.allowAlphaChannel ? Utility.ClampToByte(a.A / intensity) : a.A;
                                }
                                break;
                            default:
                                break;
                        }

                        // The swizzle runs after the intensity step, so it moves the already
                        // adjusted values.
                        if (token.swizzleColors)
                        {
                            // The outer switch picks the source channel and the inner switch picks
                            // the target. PerformSwizzle copies the source into the target and,
                            // when EmptyValue is set, zeroes the source. A pair with the same
                            // channel on both sides has no case and leaves the pixel as it is.
                            switch (token.SwizzleTunnel.OriginalChannel)
                            {
                                case ColorChannel.Blue:
                                    {
                                        switch (token.SwizzleTunnel.NewChannel)
                                        {
                                            case ColorChannel.Alpha:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.B, ref a.A);
                                                break;
                                            case ColorChannel.Green:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.B, ref a.G);
                                                break;
                                            case ColorChannel.Red:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.B, ref a.R);
                                                break;
                                            // Target None only clears the source channel, whatever
                                            // EmptyValue holds.
                                            case ColorChannel.None:
                                                a.B = 0;
                                                break;
                                        }
                                    }
                                    break;
                                case ColorChannel.Green:
                                    {
                                        switch (token.SwizzleTunnel.NewChannel)
                                        {
                                            case ColorChannel.Alpha:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.G, ref a.A);
                                                break;
                                            case ColorChannel.Blue:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.G, ref a.B);
                                                break;
                                            case ColorChannel.Red:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.G, ref a.R);
                                                break;
                                            case ColorChannel.None:
                                                a.G = 0;
                                                break;
                                        }
                                    }
                                    break;
                                case ColorChannel.Red:
                                    {
                                        switch (token.SwizzleTunnel.NewChannel)
                                        {
                                            case ColorChannel.Alpha:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.R, ref a.A);
                                                break;
                                            case ColorChannel.Blue:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.R, ref a.B);
                                                break;
                                            case ColorChannel.Green:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.R, ref a.G);
                                                break;
                                            case ColorChannel.None:
                                                a.R = 0;
                                                break;
                                        }
                                    }
                                    break;
                                case ColorChannel.Alpha:
                                    {
                                        switch (token.SwizzleTunnel.NewChannel)
                                        {
                                            case ColorChannel.Blue:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.A, ref a.B);
                                                break;
                                            case ColorChannel.Green:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.A, ref a.G);
                                                break;
                                            case ColorChannel.Red:
                                                token.SwizzleTunnel.PerformSwizzle(ref a.A, ref a.R);
                                                break;
                                            case ColorChannel.None:
                                                a.A = 0;
                                                break;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Disallowed colour channels become 0, but a disallowed alpha becomes 255,
                        // so the pixel stays fully opaque. With the default token, where alpha is
                        // not allowed, this sets alpha to 255 before the opacity step.
                        if (token.removeColorChannels)
                        {
                            a.A = token.allowAlphaChannel ? a.A : (byte)255;
                            a.R = token.allowRedChannel ? a.R : (byte)0;
                            a.G = token.allowGreenChannel ? a.G : (byte)0;
                            a.B = token.allowBlueChannel ? a.B : (byte)0;
                        }

                        // Opacity is applied last and to alpha only, and the float result is
                        // truncated. For example, A = 255 at opacity 0.5 becomes 127.
                        a.A = (byte)(a.A * token.opacity);
                        dstArgs.Surface[x, y] = a;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Describes one channel move: OriginalChannel is read, NewChannel receives its value, and
    /// EmptyValue decides whether the original is cleared afterwards.
    /// </summary>
    public struct SwizzleTunnel
    {
        public ColorChannel OriginalChannel;
        public ColorChannel NewChannel;

        public bool EmptyValue;
        public SwizzleTunnel(ColorChannel originalChannel, ColorChannel newChannel,bool emptyValue)
        {
            this.OriginalChannel = originalChannel;
            this.NewChannel = newChannel;
            this.EmptyValue = emptyValue;
        }

        /// <summary>
        /// Order matters here: b is written from a before a is touched. With EmptyValue true, R =
        /// 80 and A = 255 end as R = 0 and A = 80; with it false, both become 80.
        /// </summary>
        public void PerformSwizzle(ref byte a, ref byte b)
        {
            b = a;
            a = (byte)(this.EmptyValue ? 0 : a);
        }
    }

    /// <summary>
    /// Holds the settings Render reads for every pixel. The fields are public and are copied one by
    /// one in the copy constructor, so any new field must be added there too or clones will lose
    /// it.
    /// </summary>
    public class IntensityEffectToken : EffectConfigToken
    {
        public IntensityEffectMode mode;
        public bool swizzleColors, removeColorChannels, allowRedChannel, allowBlueChannel, allowGreenChannel, allowAlphaChannel;
        public SwizzleTunnel SwizzleTunnel;
        public float opacity;

        /// <summary>
        /// Defaults are Multiplication mode, red, green and blue allowed, alpha not allowed, and
        /// full opacity. The default swizzle moves red into alpha and clears red, but it stays off
        /// until swizzleColors is set.
        /// </summary>
        public IntensityEffectToken()
        {
            this.removeColorChannels = false;
            this.allowRedChannel = true;
            this.allowBlueChannel = true;
            this.allowGreenChannel = true;
            this.allowAlphaChannel = false;
            this.opacity = 1;
            this.mode = IntensityEffectMode.Multiplication;
            this.swizzleColors = false;
            this.SwizzleTunnel = new SwizzleTunnel(ColorChannel.Red, ColorChannel.Alpha,true);
        }

        /// <summary>
        /// Copies every setting from another IntensityEffectToken. SwizzleTunnel is a struct, so
        /// the assignment gives the new token its own copy.
        /// </summary>
        public IntensityEffectToken(EffectConfigToken copyme)
            : base(copyme)
        {
            IntensityEffectToken copyme2 = copyme as IntensityEffectToken;
            this.removeColorChannels = copyme2.removeColorChannels;
            this.allowRedChannel = copyme2.allowRedChannel;
            this.allowBlueChannel = copyme2.allowBlueChannel;
            this.allowGreenChannel = copyme2.allowGreenChannel;
            this.allowAlphaChannel = copyme2.allowAlphaChannel;
            this.mode = copyme2.mode;
            this.opacity = copyme2.opacity;
            this.swizzleColors = copyme2.swizzleColors;
            this.SwizzleTunnel = copyme2.SwizzleTunnel;
        }

        /// <summary>
        /// Clone goes through the copy constructor, so the host gets a separate token whose fields
        /// can change without affecting this one.
        /// </summary>
        public override object Clone()
        {
            return new IntensityEffectToken(this);
        }
    }
}
