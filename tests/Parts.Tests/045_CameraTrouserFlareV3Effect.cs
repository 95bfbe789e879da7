using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class CameraTrouserFlareTests
    {
        [Fact]
        public void AddsTheRingsColoursOntoTheSource()
        {
            // Sun at (50,50) of a black 100x100; intensity 0.05 gives the centre discs radii 2.5,
            // 5.5 and 3.5. At (54,50) only the 5.5 disc counts, 4/5.5 of the way to its rim colour.
            using (Surface src = Host.Filled(100, 100, ColorBgra.Black))
            using (Surface dst = Host.Render("045_CameraTrouserFlareV3Effect", src, "Amount1=0,0", "Amount3=0.05"))
            {
                Assert.Equal(ColorBgra.White, dst[50, 50]);
                Assert.Equal(ColorBgra.FromBgra(34, 38, 45, 255), dst[54, 50]);
                Assert.Equal(ColorBgra.Black, dst[5, 95]);
            }
        }
    }
}
