using System.Drawing;

namespace PaintDotNet.Effects
{
    public partial class UserScript
    {
        // Block width in stripes: each block is 3 * Amount1 pixels, a stripe per channel.
        int Amount1 = 1;

        public UserScript()
            : base("ScreenPixel", new Bitmap(typeof(UserScript), "ScreenPixel.png"), SubmenuNames.Distort, true)
        {
        }
    }
}
