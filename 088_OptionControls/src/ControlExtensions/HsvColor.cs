/*
 * Holds hue, saturation and value as plain fields without range checks and converts them to RGB
 * with the six-sector HSV formula. Equality and the hash code use all three fields.
 */
using System;
using System.Drawing;

namespace ControlExtensions
{
    /// <summary>
    /// A colour as hue (0-360), saturation (0-100) and value (0-100), the counterpart of RgbColor.
    /// </summary>
    [Serializable]
    public struct HsvColor
    {
        public int Hue;
        public int Saturation;
        public int Value;

        public HsvColor(int hue, int saturation, int value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }

        /// <summary>
        /// Rounds to the nearest channel value; for example (30, 100, 100) gives (255, 128, 0).
        /// </summary>
        public RgbColor ToRgb()
        {
            // Normalises the hue before dividing by 60: -30 becomes 330 and 360 becomes 0, so
            // sector runs from 0 to 5.
            double h = ((Hue % 360) + 360) % 360 / 60.0;
            double s = Saturation / 100.0;
            double v = Value / 100.0;
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            // p, q and t are the lowest, falling and rising channel levels within the sector,
            // chosen by the switch below.
            double p = v * (1 - s);
            double q = v * (1 - s * f);
            double t = v * (1 - s * (1 - f));
            double r, g, b;
            switch (sector)
            {
                case 0: r = v; g = t; b = p; break;
                case 1: r = q; g = v; b = p; break;
                case 2: r = p; g = v; b = t; break;
                case 3: r = p; g = q; b = v; break;
                case 4: r = t; g = p; b = v; break;
                // Sector 5 runs from magenta back to red.
                default: r = v; g = p; b = q; break;
            }
            return new RgbColor((int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
        }

        public Color ToColor()
        {
            return ToRgb().ToColor();
        }

        public static bool operator ==(HsvColor lhs, HsvColor rhs)
        {
            return lhs.Hue == rhs.Hue && lhs.Saturation == rhs.Saturation && lhs.Value == rhs.Value;
        }

        public static bool operator !=(HsvColor lhs, HsvColor rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return obj is HsvColor && this == (HsvColor)obj;
        }

        public override int GetHashCode()
        {
            // Equal colours give equal hash codes, in line with Equals.
            return (Hue * 101 + Saturation) * 101 + Value;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", Hue, Saturation, Value);
        }
    }
}
