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
    }
}
