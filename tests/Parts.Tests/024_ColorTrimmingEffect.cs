/*
 * Checks that colour trimming zeroes each chosen channel whose value reaches the threshold.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ColorTrimmingEffectTests
    {
        [Fact]
        public void ZeroesTheChosenChannelsAtOrAboveTheAmount()
        {
            // RGB, "greater", 128: R 200 and B 128 are zeroed, G 50 and alpha stay.
            using (Surface src = Host.Filled(2, 2, ColorBgra.FromBgra(128, 50, 200, 255)))
            using (Surface dst = Host.Render("024_ColorTrimmingEffect", src, "Amount1=Amount1Option5", "Amount2=Amount2Option2", "Amount3=128"))
            {
                // Blue is exactly 128 and is still zeroed, so a value equal to the amount counts
                // as above it.
                Assert.Equal(ColorBgra.FromBgra(0, 50, 0, 255), dst[1, 1]);
            }
        }
    }
}
