using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SubtractColorTests
    {
        [Fact]
        public void UnblendsTheColourIntoAlpha()
        {
            // Against black: black itself becomes transparent; grey 128 is white at alpha 127
            // (alpha (128 - 0.9) / 255 * 255.1, colour 128 / (127 / 255) clamped); the grayscale
            // preview shows that alpha as an opaque grey.
            using (Surface src = Host.Filled(2, 1, ColorBgra.Black))
            {
                src[1, 0] = ColorBgra.FromBgr(128, 128, 128);
                using (Surface dst = Host.Render("133_SubtractColorEffect", src, "Amount1=#000000"))
                {
                    Assert.Equal(0, dst[0, 0].A);
                    Assert.Equal(ColorBgra.FromBgra(255, 255, 255, 127), dst[1, 0]);
                }
                using (Surface dst = Host.Render("133_SubtractColorEffect", src, "Amount1=#000000", "Amount2=Amount2Option2"))
                {
                    Assert.Equal(ColorBgra.FromBgr(127, 127, 127), dst[1, 0]);
                }
            }
        }
    }
}
