using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TweakEdgesTests
    {
        [Fact]
        public void PixelsDarkerThanTheirBlurBecomeOutlineTheRestBackground()
        {
            // A black square on white: its pixels are darker than the blur around them, so they
            // take the outline colour (black); white pixels are not, so they take the default
            // transparent background.
            using (Surface src = Host.Filled(21, 21, ColorBgra.White))
            {
                src.Clear(new Rectangle(9, 9, 3, 3), ColorBgra.FromBgr(0, 0, 200));
                using (Surface dst = Host.Render("149_TweakedgesEffect", src))
                {
                    Assert.Equal(ColorBgra.Black, dst[10, 10]);
                    Assert.Equal(0, dst[12, 10].A);
                    Assert.Equal(0, dst[2, 2].A);
                }
            }
        }
    }
}
