/*
 * Floating-point helpers for clamping, range tests, squaring, powers computed through logarithms,
 * a Gaussian bell curve and linear interpolation.
 */
using System;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.Mathematics
{
  public static class RealMath
  {
    public static float EnsureRange(float value, float min, float max)
    {
      // Bounds are inclusive, and NaN fails both tests, so it is returned unchanged.
      if (value <= min)
        return min;
      if (value >= max)
        return max;
      return value;
    }
    // ------------------------------------------------------------------------
    public static double EnsureRange(double value, double min, double max)
    {
      if (value <= min)
        return min;
      if (value >= max)
        return max;
      return value;
    }
    // ------------------------------------------------------------------------
    public static bool InRange(double value, double min, double max)
    {
      return (value >= min) && (value <= max);
    }
    // ------------------------------------------------------------------------
    public static double Sqr(double value)
    {
      return value * value;
    }
    // ------------------------------------------------------------------------
    public static float Sqr(float value)
    {
      return value * value;
    }
    // ------------------------------------------------------------------------
    public static float Pow(float val, float power)
    {
      // The power is computed as exp(ln(val) * power), so val must be positive: a negative val
      // gives NaN from Math.Log, and zero gives 0 for a positive power. Pow(8, 2) is exp(2.079 *
      // 2), about 64 up to rounding.
      return (float)Math.Exp(Math.Log(val) * power);
    }
    // ------------------------------------------------------------------------
    public static double Pow(double val, double power)
    {
      return Math.Exp(Math.Log(val) * power);
    }
    // ------------------------------------------------------------------------
    public static double Gauss(double x, double spread)
    {
      // An unnormalised bell curve that peaks at 1 for x = 0 and falls to e^-1, about 0.368, at x
      // = spread.
      return Math.Exp(-Sqr(x / spread));
    }
    // ------------------------------------------------------------------------
    public static float Interpolate(int val1, int val2, float alpha)
    {
      // alpha 0 gives val1 and alpha 1 gives val2; Interpolate(10, 20, 0.25) is 7.5 + 5 = 12.5,
      // and an alpha outside 0..1 extrapolates.
      return val1 * (1.0f - alpha) + val2 * alpha;
    }
    // ------------------------------------------------------------------------
    public static double Interpolate(double val1, double val2, double alpha)
    {
      return val1 * (1.0f - alpha) + val2 * alpha;
    }
  }
}
