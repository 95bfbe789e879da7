/*
 * Checks the 002_AdvancedRotateEffect part by turning a red-left, blue-right square through 180
 * degrees.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AdvancedRotateEffectTests
    {
        [Fact]
        public void HalfTurnSwapsTheHalvesOfTheSelection()
        {
            using (Surface src = Host.Filled(20, 20, ColorBgra.Red))
            {
                src.Clear(new System.Drawing.Rectangle(10, 0, 10, 20), ColorBgra.Blue);
                using (Surface dst = Host.Render("002_AdvancedRotateEffect", src, "Amount1=180"))
                {
                    // A half turn sends blue (16, 14) to (3, 5), and red (3, 5) to (16, 14).
                    Assert.Equal(ColorBgra.Blue, dst[3, 5]);
                    Assert.Equal(ColorBgra.Red, dst[16, 14]);
                }
            }
        }
    }
}
