/*
 * Keeps a running mean of pixels in HSLA and turns it back into a BGRA color. Hue is averaged as
 * the mean of unit vectors (cos h, sin h) over colorful pixels only, so hues just above 0 and just
 * below 2π average to red rather than cyan. Saturation, lightness and alpha are plain means over
 * all pixels, grays included. Update mutates and returns the same instance, which fits
 * Enumerable.Aggregate.
 */
using System;
using PaintDotNet;

namespace AverageColorHSLEffect
{
  internal class HslaAverage
  {
    /// <summary>
    /// Counts only pixels with a defined hue; grays stay out of the hue vector.
    /// </summary>
    private int colorfulCount = 0;

    private int count = 0;

    private double averageRe = 0.0;

    private double averageIm = 0.0;

    private double averageS = 0.0;

    private double averageL = 0.0;

    private double averageA = 0.0;

    public static HslaAverage Update(HslaAverage state, ColorBgra nextPixel)
    {
      var convertedPixel = ColorHsla.FromColorBgra(nextPixel);

      if (convertedPixel.H.HasValue)
      {
        // Incremental mean: the nth value gets weight 1/n and the earlier mean is scaled by 1 -
        // 1/n, so hues 0 then π/2 leave the vector at (0.5, 0.5).
        var hueWeight = 1.0 / (state.colorfulCount + 1);
        state.averageRe *= 1.0 - hueWeight;
        state.averageIm *= 1.0 - hueWeight;
        state.averageRe += hueWeight * Math.Cos(convertedPixel.H.Value);
        state.averageIm += hueWeight * Math.Sin(convertedPixel.H.Value);

        ++state.colorfulCount;
      }

      var weight = 1.0 / (state.count + 1);

      state.averageS *= 1.0 - weight;
      state.averageL *= 1.0 - weight;
      state.averageA *= 1.0 - weight;

      state.averageS += weight * convertedPixel.S;
      state.averageL += weight * convertedPixel.L;
      state.averageA += weight * convertedPixel.A;

      ++state.count;

      return state;
    }

    public ColorBgra ToColorBgra()
    {
      // Atan2 returns values in (-π, π], and negatives are shifted into [0, 2π); with no colorful
      // pixels the vector is (0, 0) and the hue comes out 0.
      var h = Math.Atan2(this.averageIm, this.averageRe);
      if (h < 0.0)
      {
        h = RealConstants.TwoPi + h;
      }

      // q and p are the upper and lower channel bounds of the usual HSL-to-RGB conversion.
      var q = this.averageL < 0.5 ? this.averageL * (1.0 + this.averageS) : this.averageL + this.averageS - this.averageL * this.averageS;
      var p = 2.0 * this.averageL - q;

      var hueOfTwoPi = h / RealConstants.TwoPi;

      var r = 255.0 * ComputeComponent(p, q, hueOfTwoPi + RealConstants.OneByThree);
      var g = 255.0 * ComputeComponent(p, q, hueOfTwoPi);
      var b = 255.0 * ComputeComponent(p, q, hueOfTwoPi - RealConstants.OneByThree);
      var a = 255.0 * this.averageA;

      return ColorBgra.FromBgraClamped((float)b, (float)g, (float)r, (float)a);
    }

    /// <summary>
    /// tC is the hue fraction offset by +1/3, 0 or -1/3 per channel; one wrap brings it into 0..1,
    /// then the value ramps from p up to q, holds q, and ramps back down to p.
    /// </summary>
    private static double ComputeComponent(double p, double q, double tC)
    {
      if (tC < 0.0)
      {
        ++tC;
      }

      if (tC > 1.0)
      {
        --tC;
      }

      if (tC < RealConstants.OneBySix)
      {
        return p + (q - p) * 6.0 * tC;
      }

      if (tC < RealConstants.OneByTwo)
      {
        return q;
      }

      if (tC < RealConstants.TwoByThree)
      {
        return p + (q - p) * 6.0 * (RealConstants.TwoByThree - tC);
      }

      return p;
    }
  }
}
