using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SelectionToolsTests
    {
        private static Surface Render(string type, params string[] settings)
        {
            using (Surface src = Host.Filled(40, 40, ColorBgra.White))
            {
                return Host.Render("116_SelectionTools", type, src, new StartOptions { Selection = new Rectangle(10, 10, 20, 20) }, settings);
            }
        }

        [Fact]
        public void BevelLightsTheEdgesFacingTheLightAndShadesTheOthers()
        {
            // Depth 2: the band is the two outer rows and columns of the selection. At the top
            // edge's middle the 5 x 5 window holds band rows of weights 3 and 2 in every column:
            // coverage 9 * 5 of 81, alpha 255 * 45 / 81 = 141, all highlight. The middle is out of
            // reach and cleared (keep original off).
            using (Surface left = Render("BevelSelectionPlugin", "BevelWidth=2", "Strength=1", "Keep=false"))
            using (Surface right = Render("BevelSelectionPlugin", "BevelWidth=2", "Strength=1", "Keep=false", "Direction=true"))
            {
                ColorBgra highlight = ColorBgra.FromBgra(255, 255, 255, 141), shadow = ColorBgra.FromBgra(0, 0, 0, 141);
                Assert.Equal(highlight, left[20, 10]);
                Assert.Equal(shadow, left[20, 29]);
                Assert.Equal(highlight, left[10, 20]);
                Assert.Equal(shadow, left[29, 20]);
                Assert.Equal(ColorBgra.Transparent, left[20, 20]);
                Assert.Equal(shadow, right[10, 20]);
                Assert.Equal(highlight, right[29, 20]);
                Assert.Equal(highlight, right[20, 10]);
            }
        }

        [Fact]
        public void InnerShadowFallsInsideTheEdgesAwayFromTheLightAndIsLaidOverTheImage()
        {
            // Light at -45 degrees: the black outside is smeared into the right and bottom edges
            // only. Kept over white, a black shadow of alpha a leaves grey 255 - a.
            using (Surface dst = Render("SelectionInnerShadowEffectPlugin"))
            using (Surface alone = Render("SelectionInnerShadowEffectPlugin", "Amount6=false"))
            {
                byte a = alone[28, 20].A;
                Assert.True(a > 100);
                Assert.Equal(ColorBgra.FromBgra(0, 0, 0, a), alone[28, 20]);
                Assert.Equal(ColorBgra.FromBgra((byte)(255 - a), (byte)(255 - a), (byte)(255 - a), 255), dst[28, 20]);
                Assert.True(dst[20, 28].R < 128);
                Assert.True(dst[11, 20].R > 250 && dst[20, 11].R > 250);
                Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 0), alone[20, 20]);
            }
        }
    }
}
