namespace QualeRex
{
    using System;
    using System.Drawing;

    class MyUtils
    {
         /// <summary>
         /// Keeps p within l..h without rounding, for example clampD(300.5, 0, 255) is 255.
         /// </summary>
         public static double clampD(double p, double l, double h) {p = p < l ? l : p > h ? h : p; return p;}

         /// <summary>
         /// Luminosity blend: the hue and saturation of bottom with the luminosity of top
         /// (luminosity 0.3 R + 0.59 G + 0.11 B), keeping bottom's alpha. Channels pushed out of
         /// 0..255 are drawn back toward the luminosity, so the hue is kept.
         /// </summary>
         public static Color blendLuminosity(Color top, Color bottom)
         {
         double lum = 0.3 * top.R + 0.59 * top.G + 0.11 * top.B;
         double d = lum - (0.3 * bottom.R + 0.59 * bottom.G + 0.11 * bottom.B);
         double r = bottom.R + d, g = bottom.G + d, b = bottom.B + d;
         double min = Math.Min(r, Math.Min(g, b)), max = Math.Max(r, Math.Max(g, b));
         double k = min < 0 ? lum / (lum - min) : max > 255 ? (255 - lum) / (max - lum) : 1;
         Func<double, int> fit = c => (int)Math.Round(clampD(lum + (c - lum) * k, 0, 255));
         return Color.FromArgb(bottom.A, fit(r), fit(g), fit(b));
         }
    }
}
