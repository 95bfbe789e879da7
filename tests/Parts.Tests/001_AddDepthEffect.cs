/*
 * Renders the 001_AddDepthEffect part through the test host on small filled surfaces and checks
 * single pixels of the result. It also runs the part with --options and checks the printed
 * description of its three settings.
 */
using System.IO;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AddDepthEffectTests
    {
        [Fact]
        public void ExtrudesOpaquePixelsIntoTransparentOnesAlongTheAngle()
        {
            // An opaque red column at x = 10 on a transparent image; at angle 0 each pixel samples
            // to its left, so the pixels right of the column take its colour up to the depth.
            using (Surface src = Host.Filled(40, 20, ColorBgra.TransparentBlack))
            {
                for (int y = 0; y < 20; y++) src[10, y] = ColorBgra.Red;
                using (Surface dst = Host.Render("001_AddDepthEffect", src, "Amount1=5", "Amount2=0"))
                {
                    // Depth 5 from column 10 covers x = 10 to 14, the column and four pixels to
                    // its right. x = 15 lies past the depth and x = 9 lies on the side away from
                    // the angle, so both stay transparent.
                    Assert.Equal(ColorBgra.Red, dst[10, 10]);
                    Assert.Equal(ColorBgra.Red, dst[14, 10]);
                    Assert.Equal(0, dst[15, 10].A);
                    Assert.Equal(0, dst[9, 10].A);
                }
            }
        }

        [Fact]
        public void OptionsPrintThePluginInfoAndTheThreeProperties()
        {
            StringWriter output = new StringWriter();
            // Run takes the part name and flags, writes its text into the given writer, and is
            // expected to return 0.
            Assert.Equal(0, Start.Run(new[] { "001_AddDepthEffect", "--options" }, output));
            string text = output.ToString();
            Assert.Contains("Display name: Add Depth", text);
            Assert.Contains("Author:       example_author", text);
            Assert.Contains("Amount1 \"Depth\" Slider default 10 range 1..100", text);
            Assert.Contains("Amount2 \"Angle\" AngleChooser default 45 range -180..180", text);
            Assert.Contains("Amount3 \"\" CheckBox default False", text);
        }

        [Fact]
        public void KeepsTheOpaquePixelsOfTheLeftColumnAndTopRow()
        {
            using (Surface src = Host.Filled(10, 10, ColorBgra.Red))
            using (Surface dst = Host.Render("001_AddDepthEffect", src, "Amount1=5", "Amount2=0"))
            {
                Assert.Equal(ColorBgra.Red, dst[0, 5]);
                Assert.Equal(ColorBgra.Red, dst[5, 0]);
            }
        }
    }
}
