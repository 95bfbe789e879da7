using System;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MelneMexTests
    {
        private const string Part = "146_MelneMex";

        [Fact]
        public void ViewRenderedInTheDialogIsDrawnOverTheImage()
        {
            // A 20x20 green map (the texture starts as its copy) fitted into 100x50 covers the
            // middle 50x50; with Overlay the image shows beside it.
            using (Surface src = Host.Filled(100, 50, ColorBgra.Red))
            using (Surface dst = OwnDialog.Render(Part, src, null, d =>
            {
                Bitmap map = new Bitmap(20, 20);
                using (Graphics g = Graphics.FromImage(map)) g.Clear(Color.Lime);
                // As Get Map leaves them once a file is chosen.
                d.GetType().GetField("PreMap", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(d, map);
                d.GetType().GetField("PreTexture", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(d, map.Clone());
                OwnDialog.Call(d, "RenderButton_Click", null, EventArgs.Empty);
                OwnDialog.Click(d, "buttonOK");
            }))
            {
                Assert.Equal(ColorBgra.FromBgr(0, 255, 0), dst[50, 25]);
                Assert.Equal(ColorBgra.Red, dst[10, 25]);
            }
        }

        [Fact]
        public void OkWithoutAViewLeavesTheImage()
        {
            using (Surface src = Host.Filled(60, 40, ColorBgra.Red))
            using (Surface dst = Start.RunWithMainForm(() => Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }), accept: true))
            {
                Assert.Equal(ColorBgra.Red, dst[30, 20]);
            }
        }
    }
}
