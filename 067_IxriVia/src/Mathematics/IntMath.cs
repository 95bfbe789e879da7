/*
 * Integer helpers for snapping values to multiples of a step, rounding floating values, clamping,
 * range tests and squaring.
 */
using System;

namespace IxriVia.Mathematics
{
  public static class IntMath
  {
    public static int CeilInt(int value, int stepSize)
    {
      // For a positive value, CeilInt(10, 4) finds rem 2 and adds 2 to give 12, while 12 stays 12;
      // a stepSize of zero throws DivideByZeroException from the remainder.
      int rem = value % stepSize;
      if (rem != 0)
        value += stepSize - rem;
      return value;
    }
    // ------------------------------------------------------------------------
    public static int FloorInt(int value, int stepSize)
    {
      // FloorInt(10, 4) subtracts rem 2 and gives 8.
      int rem = value % stepSize;
      return value - rem;
    }
    // ------------------------------------------------------------------------
    public static int Round(float value)
    {
      // Math.Round rounds midpoints to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
      return (int)(Math.Round(value));
    }
    // ------------------------------------------------------------------------
    public static int Round(double value)
    {
      return (int)(Math.Round(value));
    }
    // ------------------------------------------------------------------------
    public static int EnsureRange(int value, int min, int max)
    {
      if (value <= min)
        return min;
      if (value >= max)
        return max;
      return value;
    }
    // ------------------------------------------------------------------------
    public static bool InRange(int value, int min, int max)
    {
      return (value >= min) && (value <= max);
    }
    // ------------------------------------------------------------------------
    public static int Sqr(int value)
    {
      return value * value;
    }
    // ------------------------------------------------------------------------
  }
}
