using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MotionSharpenEffectTests
    {
        [Fact]
        public void BlursAlongTheAngleAndDarkenOrLightenKeepOnlyDarkerOrLighterSamples()
        {
            // Black left of x = 10, white from there; distance 4 centred samples x-2 .. x+2. At
            // angle 0 the path runs from the white side to the black, at 180 the other way.
            using (Surface src = Host.Filled(20, 10, ColorBgra.Black))
            {
                src.Clear(new Rectangle(10, 0, 10, 10), ColorBgra.White);
                using (Surface normal = Host.Render("080_MotionSharpenEffect", src, "Angle=0", "Distance=4"))
                using (Surface lighten = Host.Render("080_MotionSharpenEffect", src, "Angle=0", "Distance=4", "Mode=Lighten"))
                using (Surface darken = Host.Render("080_MotionSharpenEffect", src, "Angle=180", "Distance=4", "Mode=Darken"))
                {
                    Assert.Equal(ColorBgra.Black, normal[5, 5]);
                    Assert.Equal(ColorBgra.White, normal[15, 5]);
                    Assert.InRange(normal[10, 5].R, 100, 200);
                    Assert.Equal(ColorBgra.White, lighten[9, 5]);
                    Assert.Equal(ColorBgra.Black, darken[10, 5]);
                }
            }
        }

        [Fact]
        public void DarkenKeepsLightTranslucentPixels()
        {
            // Translucent white scores above opaque white; the first sample is still taken.
            using (Surface src = Host.Filled(10, 10, ColorBgra.FromBgra(255, 255, 255, 200)))
            using (Surface dst = Host.Render("080_MotionSharpenEffect", src, "Mode=Darken"))
            {
                Assert.Equal(200, dst[5, 5].A);
                Assert.InRange(dst[5, 5].R, 250, 255);
            }
        }
    }
}
