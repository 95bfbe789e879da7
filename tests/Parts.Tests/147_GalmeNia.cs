using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class GalmeNiaTests
    {
        private const string Part = "147_GalmeNia";

        [Fact]
        public void TreeGrownInTheDialogIsDrawnOverTheImage()
        {
            // The trunk rises from the middle of the panel's bottom, so the pixel 10 above that is
            // bark, fully opaque; the corner shows the image through the tree's transparent
            // background.
            int x = 0, y = 0;
            using (Surface src = Host.Filled(800, 600, ColorBgra.White))
            using (Surface dst = OwnDialog.Render(Part, src, null, d =>
            {
                x = (int)OwnDialog.Field<float>(d, "BaseX");
                y = (int)OwnDialog.Field<float>(d, "BaseY") - 10;
                OwnDialog.Click(d, "button1");
                OwnDialog.Click(d, "buttonOk");
            }))
            {
                Assert.Equal(255, dst[x, y].A);
                Assert.NotEqual(ColorBgra.White, dst[x, y]);
                Assert.Equal(ColorBgra.White, dst[5, 5]);
            }
        }

        [Fact]
        public void OkWithoutATreeLeavesTheImage()
        {
            using (Surface src = Host.Filled(400, 300, ColorBgra.White))
            using (Surface dst = Start.RunWithMainForm(() => Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }), accept: true))
            {
                Assert.Equal(ColorBgra.White, dst[200, 290]);
            }
        }
    }
}
