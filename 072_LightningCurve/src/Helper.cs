using System;

namespace LightningCurve
{
    /// <summary>
    /// Small numeric helpers shared by the effect, its paths and points.
    /// </summary>
    static class Helper
    {
        public static double Square(double x)
        {
            return x * x;
        }

        public static double Max(double a, double b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static byte Min(byte a, byte b)
        {
            return a < b ? a : b;
        }

        public static void Clamp(ref double value, double min, double max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
        }

        /// <summary>
        /// The numbers 0 to n-1 in random order (n at most max).
        /// </summary>
        public static int[] CreateShuffledArray(Random random, int n, int max)
        {
            int[] result = new int[Math.Min(n, max)];
            for (int i = 0; i < result.Length; i++)
            {
                int j = random.Next(i + 1);
                result[i] = result[j];
                result[j] = i;
            }
            return result;
        }

        /// <summary>
        /// Brings an angle into -pi..pi by whole turns.
        /// </summary>
        public static void RestrictAngleMinusPiToPi(ref double angle)
        {
            angle = Math.IEEERemainder(angle, 2.0 * Math.PI);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
