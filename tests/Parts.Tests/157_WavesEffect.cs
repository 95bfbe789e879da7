using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class WavesTests
    {
        [Fact]
        public void ShiftsBySineAndCosineWrappingAtTheEdges()
        {
            // At (0, 0) the sine terms are 0 and the cosine 1: the pixel reads (-1, -1), which
            // wraps to the far corner.
            using (Surface src = Host.Filled(30, 20, ColorBgra.White))
            {
                src[29, 19] = ColorBgra.Red;
                using (Surface dst = Host.Render("157_WavesEffect", src))
                {
                    Assert.Equal(ColorBgra.Red, dst[0, 0]);
                }
            }
        }
    }
}
