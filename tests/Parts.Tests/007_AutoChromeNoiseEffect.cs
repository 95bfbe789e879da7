/*
 * Renders 007_AutoChromeNoiseEffect over white with a primary colour of alpha 200. It checks that
 * every pixel is exactly one of three colours and that each colour appears at least once.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AutoChromeNoiseEffectTests
    {
        [Fact]
        public void FillsWithOrangeGreenAndPurpleGrainsTakingThePrimaryAlpha()
        {
            // All three expected colours carry alpha 200, the primary colour's, whatever their B,
            // G and R.
            ColorBgra orange = ColorBgra.FromBgra(51, 102, 255, 200);
            ColorBgra green = ColorBgra.FromBgra(85, 221, 102, 200);
            ColorBgra purple = ColorBgra.FromBgra(170, 0, 136, 200);
            using (Surface src = Host.Filled(32, 32, ColorBgra.White))
            using (Surface dst = Host.Render("007_AutoChromeNoiseEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.FromBgra(0, 0, 0, 200) }))
            {
                int[] counts = new int[3];
                for (int y = 0; y < 32; y++)
                {
                    for (int x = 0; x < 32; x++)
                    {
                        ColorBgra c = dst[x, y];
                        // A pixel matching none of the three, including one left white, fails the
                        // test with its position.
                        if (c == orange) counts[0]++;
                        else if (c == green) counts[1]++;
                        else if (c == purple) counts[2]++;
                        else Assert.Fail("unexpected colour " + c + " at " + x + "," + y);
                    }
                }
                Assert.All(counts, n => Assert.True(n > 0));
            }
        }
    }
}
