using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AverageColorHSLEffectTests
    {
        [Fact]
        public void FillsTheSelectionWithTheCircularMeanHue()
        {
            // Red (hue 0) and blue (hue 240) average round the circle to magenta (300), not to
            // green (120) as a plain mean would.
            using (Surface src = Host.Filled(20, 10, ColorBgra.Red))
            {
                src.Clear(new Rectangle(10, 0, 10, 10), ColorBgra.Blue);
                using (Surface dst = Host.Render("008_AverageColorHSLEffect", src))
                {
                    Color c = dst[3, 3].ToColor();
                    Assert.InRange(c.GetHue(), 295f, 305f);
                    Assert.Equal(dst[3, 3], dst[17, 8]);
                }
            }
        }
    }
}
