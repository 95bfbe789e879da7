using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BevelObjectEffectTests
    {
        [Fact]
        public void BevelsTheObjectLightOnTheSideFacingTheLightAndDarkOnTheOther()
        {
            // A grey square on a transparent layer, parallel light from above: the top row takes
            // the light colour (secondary, white), the bottom row the dark one (primary, black);
            // the middle, deeper than half the square, and the transparent area stay as they were.
            ColorBgra grey = ColorBgra.FromBgra(128, 128, 128, 255);
            using (Surface src = Host.Filled(40, 40, ColorBgra.TransparentBlack))
            {
                for (int y = 10; y < 30; y++) for (int x = 10; x < 30; x++) src[x, y] = grey;
                using (Surface dst = Host.Render("012_BevelObjectEffect", src, "Amount2=true"))
                {
                    Assert.Equal(ColorBgra.White, dst[20, 10]);
                    Assert.Equal(ColorBgra.Black, dst[20, 29]);
                    Assert.Equal(grey, dst[20, 20]);
                    Assert.Equal(0, dst[5, 5].A);
                }
            }
        }
    }
}
