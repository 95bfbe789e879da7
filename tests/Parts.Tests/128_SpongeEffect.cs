using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SpongeEffectTests
    {
        [Fact]
        public void MultipliesHardBlackDabsOfTheIntensitysOpacityOverTheImage()
        {
            // The clouds (black to white) are cut at 128: white leaves the pixel, black becomes a
            // dab of alpha 255 + 3 * 5 - 245 = 25, which multiplied over white gives 230.
            using (Surface src = Host.Filled(64, 64, ColorBgra.White))
            using (Surface dst = Host.Render("128_SpongeEffect", src))
            {
                int white = 0, dabs = 0;
                for (int y = 0; y < 64; y++)
                {
                    for (int x = 0; x < 64; x++)
                    {
                        if (dst[x, y] == ColorBgra.White) white++;
                        else if (dst[x, y] == ColorBgra.FromBgr(230, 230, 230)) dabs++;
                    }
                }
                Assert.Equal(64 * 64, white + dabs);
                Assert.True(white > 0 && dabs > 0);
            }
        }
    }
}
