/*
 * Converts 8-bit BGRA pixels to HSLA doubles with hue in radians, the form that HslaAverage.Update
 * averages. RealConstants holds the fractions of π and of 1 shared with the reverse conversion in
 * HslaAverage.
 */
using System;
using PaintDotNet;

namespace AverageColorHSLEffect
{
  internal struct RealConstants
  {
    public const double TwoPi = 2.0 * Math.PI;

    public const double PiByThree = Math.PI / 3.0;

    public const double TwoPiByThree = 2.0 * Math.PI / 3.0;

    public const double FourPiByThree = 4.0 * Math.PI / 3.0;

    /// <summary>
    /// double.Epsilon is the smallest positive double, so a max-minus-min test against it holds
    /// only when the two are equal.
    /// </summary>
    public const double MachineEpsilon = double.Epsilon;

    public const double OneByThree = 1.0 / 3.0;

    public const double OneBySix = 1.0 / 6.0;

    public const double OneByTwo = 1.0 / 2.0;

    public const double TwoByThree = 2.0 / 3.0;
  }

  internal struct ColorHsla
  {
    /// <summary>
    /// Null for grays, whose hue is undefined; otherwise an angle in [0, 2π).
    /// </summary>
    public double? H;

    public double S;

    public double L;

    public double A;

    public ColorHsla(double? h, double s, double l, double a)
    {
      H = h;
      S = s;
      L = l;
      A = a;
    }

    public static ColorHsla FromColorBgra(ColorBgra color)
    {
      double r = color.R / 255.0;
      double g = color.G / 255.0;
      double b = color.B / 255.0;
      double a = color.A / 255.0;
      double maxValue = r > g ? r : g;
      double minValue;
      double? h;

      double s, l;

      if (b > maxValue)
      {
        maxValue = b;
      }

      minValue = r < g ? r : g;

      if (b < minValue)
      {
        minValue = b;
      }

      // Lightness is the midpoint of the largest and smallest channel, each scaled to 0..1.
      l = 0.5 * (maxValue + minValue);

      if (maxValue - minValue < RealConstants.MachineEpsilon)
      {
        s = 0.0;
      }
      else if (l <= 0.5)
      {
        // Saturation divides the spread by the lightness distance from black or white; pure red
        // (1, 0, 0) gives l = 0.5 and s = 1.
        s = (maxValue - minValue) / (2.0 * l);
      }
      else
      {
        s = (maxValue - minValue) / (2.0 - 2.0 * l);
      }

      if (maxValue - minValue < RealConstants.MachineEpsilon)
      {
        h = null;
      }
      else if (maxValue == r)
      {
        // Adding 2π before the remainder keeps red-dominant hues non-negative; pure red gives 0,
        // and when red ties with blue, as in magenta (1, 0, 1), this branch wins and gives 5π/3.
        h = (RealConstants.PiByThree * (g - b) / (maxValue - minValue) + RealConstants.TwoPi) % RealConstants.TwoPi;
      }
      else if (maxValue == g)
      {
        // Green-dominant hues lie within π/3 of 2π/3; pure green gives exactly 2π/3.
        h = RealConstants.PiByThree * (b - r) / (maxValue - minValue) + RealConstants.TwoPiByThree;
      }
      else
      {
        h = RealConstants.PiByThree * (r - g) / (maxValue - minValue) + RealConstants.FourPiByThree;
      }

      return ColorHsla.FromHsla(h, s, l, a);
    }

    public static ColorHsla FromHsla(double? h, double s, double l, double a)
    {
      return new ColorHsla(h, s, l, a);
    }
  }
}
