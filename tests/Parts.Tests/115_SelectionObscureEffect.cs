using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SelectionObscureEffectTests
    {
        [Fact]
        public void FillsTheSelectionFromTheColoursAtItsEdges()
        {
            // A black patch inside a white selection: every edge colour is white, so the patch goes.
            using (Surface src = Host.Filled(30, 30, ColorBgra.White))
            {
                src.Clear(new Rectangle(12, 12, 6, 6), ColorBgra.Black);
                StartOptions options = new StartOptions { Selection = new Rectangle(5, 5, 20, 20) };
                using (Surface dst = Host.Render("115_SelectionObscureEffect", null, src, options))
                {
                    Assert.Equal(ColorBgra.White, dst[15, 15]);
                    Assert.Equal(ColorBgra.White, dst[12, 17]);
                }
            }
        }
    }
}
