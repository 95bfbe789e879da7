using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class WetFloorTests
    {
        [Fact]
        public void ReflectsTheObjectBelowItFadingOverTheDistance()
        {
            // Opaque red rows 0-9 over clear rows, height 40: the reflection runs 50% = 20 rows
            // from alpha 127.5. Row 10 (1 below) mirrors row 9 at 127.5 / 20 * 19 = 121; row 12
            // (3 below) mirrors row 7 at 108; row 35 is past the distance and stays clear.
            using (Surface src = Host.Filled(10, 40, ColorBgra.TransparentBlack))
            {
                src.Clear(new Rectangle(0, 0, 10, 10), ColorBgra.Red);
                using (Surface dst = Host.Render("158_WetFloorEffect", src, "Quality=1"))
                {
                    Assert.Equal(ColorBgra.Red.NewAlpha(121), dst[5, 10]);
                    Assert.Equal(108, dst[5, 12].A);
                    Assert.Equal(0, dst[5, 35].A);
                    Assert.Equal(ColorBgra.Red, dst[5, 5]);
                }
            }
        }
    }
}
