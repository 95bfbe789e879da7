using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RandDotsTests
    {
        [Fact]
        public void DrawsDotsOfThePrimaryColourOverTheImage()
        {
            // A dot as large as the picture and kept inside it can only sit at (0,0).
            using (Surface src = Host.Filled(10, 10, ColorBgra.White))
            using (Surface dst = Host.Render("103_RandDotsEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "Quantity=1", "MinSize=10", "MaxSize=10", "Center=true", "ColorMode=Primary"))
            {
                Assert.Equal(ColorBgra.Red, dst[5, 5]);
                Assert.Equal(ColorBgra.White, dst[0, 0]);
            }
        }
    }
}
