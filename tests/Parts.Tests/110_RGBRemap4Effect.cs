using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RGBRemapTests
    {
        private static readonly ColorBgra Pixel = ColorBgra.FromBgra(50, 100, 200, 77);

        [Fact]
        public void EachChannelIsTheSourceWeightedByItsRemapColour()
        {
            // Red from blue, green from red, blue from green; weights 255/256 truncate.
            using (Surface src = Host.Filled(1, 1, Pixel))
            using (Surface dst = Host.Render("110_RGBRemap4Effect", src, "Amount1=255", "Amount2=16711680", "Amount3=65280"))
            {
                Assert.Equal(ColorBgra.FromBgra(99, 199, 49, 77), dst[0, 0]);
            }
        }

        [Fact]
        public void BlueRemapDefaultsToBlue()
        {
            // Red and green default to the primary and secondary colours, here red and green.
            using (Surface src = Host.Filled(1, 1, Pixel))
            using (Surface dst = Host.Render("110_RGBRemap4Effect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.FromBgr(0, 255, 0) }))
            {
                Assert.Equal(ColorBgra.FromBgra(49, 99, 199, 77), dst[0, 0]);
            }
        }
    }
}
