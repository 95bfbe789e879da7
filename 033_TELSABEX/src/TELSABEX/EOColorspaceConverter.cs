using System;

namespace TELSABEX
{
    /// <summary>
    /// Colour space conversions to packed 0xAARRGGBB pixels.
    /// </summary>
    internal static class EOColorspaceConverter
    {
        /// <summary>
        /// hue in degrees (wrapped into 0..360), saturation and value 0..1; alphaMask is OR-ed in
        /// as the alpha byte. HSVtoRGB(120, 1, 1, 0xFF000000) is 0xFF00FF00.
        /// </summary>
        public static uint HSVtoRGB(double hue, double saturation, double value, uint alphaMask)
        {
            hue = ((hue % 360) + 360) % 360;
            double chroma = value * saturation;
            double x = chroma * (1 - Math.Abs((hue / 60) % 2 - 1));
            double r = 0, g = 0, b = 0;
            switch ((int)(hue / 60))
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            double m = value - chroma;
            return alphaMask | (ToByte(r + m) << 16) | (ToByte(g + m) << 8) | ToByte(b + m);
        }

        private static uint ToByte(double channel)
        {
            return (uint)Math.Max(0, Math.Min(255, Math.Round(channel * 255)));
        }
    }
}
