using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BoutonsTests
    {
        [Fact]
        public void DrawsAButtonOfThePrimaryColourCentredOverTheSource()
        {
            // A 60x40 button centred on 100x100 spans x 19.5..79.5, y 29.5..69.5; its plain
            // background shows below the top highlight and above the fade to white (60%).
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            {
                StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red };
                using (Surface dst = Host.Render("039_Boutons", null, src, options, "textBox=", "ttailleXBouton=60", "ttailleYBouton=40"))
                {
                    Assert.Equal(ColorBgra.Red, dst[50, 48]);
                    Assert.Equal(ColorBgra.White, dst[5, 5]);
                    Assert.Equal(ColorBgra.White, dst[50, 80]);
                }
            }
        }
    }
}
