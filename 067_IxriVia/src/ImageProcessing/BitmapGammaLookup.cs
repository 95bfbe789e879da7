/*
 * Builds gamma lookup tables as plain arrays: float tables that map each integer step 0..range-1
 * to (step / (range - 1)) raised to 1 / gamma, and a byte table that maps a fine float step to a
 * gamma-encoded byte 0..255.
 */
using System;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing
{
    public class BitmapGammaLookup
    {
        public const float DefaultMonitorGamma = 2.2f;

        public static float[] CreateGammaLookupByteToFloat(float gamma)
        {
            return CreateGammaLookupRangeToFloat(gamma, 256);
        }

        public static float[] CreateGammaLookupRangeToFloat(float gamma, int range)
        {
            float[] gammaLUT = new float[range];

            // The exponent is 1 / gamma, so at range 256 and gamma 1 / 2.2 entry 128 is (128 /
            // 255)^2.2, about 0.22; range must be at least 2 because the step divisor is range -
            // 1.
            gamma = 1 / gamma;
            float mulFactor = 1f / (range - 1);

            for (int i = 0; i < range; i++)
            {
                gammaLUT[i] = RealMath.Pow(i * mulFactor, gamma);
            }
            return gammaLUT;
        }

        public const int FloatGammaLUTMax = 90000;

        public static byte[] CreateGammaLookupFloatToByte(float gamma)
        {
            byte[] gammaLUT = new byte[FloatGammaLUTMax + 1];

            gamma = 1 / gamma;

            for (int i = 0; i <= FloatGammaLUTMax; i++)
            {
                gammaLUT[i] = (byte)Math.Round(RealMath.Pow(i / (float)(FloatGammaLUTMax + 1), gamma) * 255);
            }
            return gammaLUT;
        }

    }
}
