/*
 * Copies screen pixels into a new 32bpp ARGB bitmap, either from one monitor or from the whole
 * virtual desktop. The caller owns the returned bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace IxriVia.Utilities
{
    public class ScreenCapture
    {
        public static Bitmap Capture(int screenIndex)
        {
            Rectangle bounds;

            // A negative index selects the virtual screen spanning all monitors. Its X and Y can
            // be negative when a monitor lies left of or above the primary one, so the copy starts
            // at bounds.X and bounds.Y.
            if (screenIndex < 0)
            {
                bounds = SystemInformation.VirtualScreen;
            }
            else
            {
                // An index at or past the number of screens throws.
                bounds = Screen.AllScreens[screenIndex].Bounds;
            }

            var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);

            using (var g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(bounds.X, bounds.Y, 0, 0, bounds.Size, CopyPixelOperation.SourceCopy);
            }

            return bmp;
        }
    }
}
