/*
 * Checks that the helix part clears the image and draws with colour scheme Amount12Option4 and
 * Amount15 3. The test sorts each pixel by alpha: clear, blended, or opaque. Every opaque pixel
 * must be exactly the primary colour, and at least one clear and one opaque pixel must exist.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class HelixEffectTests
    {
        [Fact]
        public void ClearsTheImageAndDrawsTheHelixInThePrimaryColour()
        {
            // Colour scheme "Primary color", with the primary-colour paths drawn too.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("057_HelixEffect", null, src, options, "Amount12=Amount12Option4", "Amount15=3"))
            {
                // Blended edge pixels are counted in neither total.
                int clear = 0, red = 0;
                for (int y = 0; y < 100; y++)
                {
                    for (int x = 0; x < 100; x++)
                    {
                        ColorBgra c = dst[x, y];
                        // Edge pixels are blended; the opaque ones are exactly the primary colour.
                        if (c.A == 0) clear++;
                        else if (c.A == 255)
                        {
                            Assert.Equal(ColorBgra.Red, c);
                            red++;
                        }
                    }
                }
                // Both counts must be non-zero: clear pixels show the white source was cleared,
                // and red ones show the helix was drawn.
                Assert.True(clear > 0 && red > 0);
            }
        }
    }
}
