/*
 * Checks that Silhoette makes each colour channel black while keeping the source alpha, here 90
 * across an 8x8 fill.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SilhoetteTests
    {
        [Fact]
        public void PaintsBlackAndKeepsTheSourceAlpha()
        {
            using (Surface src = Host.Filled(8, 8, ColorBgra.FromBgra(10, 200, 30, 90)))
            using (Surface dst = Host.Render("044_Silhoette", src))
            {
                Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 90), dst[3, 5]);
            }
        }
    }
}
