using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AlphaBlurTests
    {
        [Fact]
        public void BlursOnlyTheAlphaChannel()
        {
            // An opaque red square on transparent green: the edge softens in alpha, while the
            // colour channels of every pixel stay as they were.
            using (Surface src = Host.Filled(30, 30, ColorBgra.FromBgra(0, 255, 0, 0)))
            {
                src.Clear(new Rectangle(10, 10, 10, 10), ColorBgra.Red);
                using (Surface dst = Host.Render("003_AlphaBlur", src, "Radius=4"))
                {
                    Assert.InRange(dst[8, 15].A, 1, 254);
                    Assert.InRange(dst[10, 15].A, 1, 254);
                    Assert.Equal(0, dst[1, 1].A);
                    Assert.Equal(src[8, 15].Bgra & 0xffffff, dst[8, 15].Bgra & 0xffffff);
                    Assert.Equal(src[12, 15].Bgra & 0xffffff, dst[12, 15].Bgra & 0xffffff);
                }
            }
        }
    }
}
