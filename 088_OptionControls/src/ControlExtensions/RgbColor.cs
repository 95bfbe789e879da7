/*
 * Holds an RGB triple and converts it to a Color, or to HSV with hue in whole degrees and
 * saturation and brightness in whole percent.
 */
using System;
using System.Drawing;

namespace ControlExtensions
{
    /// <summary>
    /// RGB色系
    /// </summary>
    [Serializable]
    public struct RgbColor
    {
        public int Red;
        public int Green;
        public int Blue;

        public RgbColor(int r, int g, int b)
        {
            Red = r;
            Green = g;
            Blue = b;
        }


        /// <summary>
        /// HSVからRGBに変換
        /// </summary>
        /// <param name="hsv">入力する色相，彩度，輝度</param>
        public static RgbColor FromHsv(HsvColor hsv)
        {
            return hsv.ToRgb();
        }


        /// <summary>
        /// RGBからColorに変換
        /// </summary>
        public Color ToColor()
        {
            // Color.FromArgb throws when any field lies outside 0 to 255, since the public fields
            // carry no range check.
            return Color.FromArgb(Red, Green, Blue);
        }

        public HsvColor ToHsv()
        {
            double r = (double)Red / 255.0;
            double g = (double)Green / 255.0;
            double b = (double)Blue / 255.0;
            double min = Math.Min(Math.Min(r, g), b);
            double max = Math.Max(Math.Max(r, g), b);
            double brightness = max;
            double c = max - min;
            double hue, saturation;
            // Black and grays have no hue: max 0 or chroma 0 yields saturation 0 and hue 0.
            if (max == 0 || c == 0)
            {
                saturation = 0;
                hue = 0;
            }
            else
            {
                saturation = c / max;
                if (r == max)
                {
                    hue = (g - b) / c;
                }
                else if (g == max)
                {
                    hue = 2 + (b - r) / c;
                }
                else
                {
                    hue = 4 + (r - g) / c;
                }
            }
            // Worked example: (255, 0, 128) has r as max, so hue is (0 - 0.502) / 1 = -0.502,
            // times 60 is -30.1, wrapped to 329.9; the casts truncate, giving (329, 100, 100).
            hue *= 60;
            if (hue < 0)
            {
                hue += 360;
            }
            return new HsvColor((int)hue, (int)(saturation * 100), (int)(brightness * 100));
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", Red, Green, Blue);
        }
    }
}
