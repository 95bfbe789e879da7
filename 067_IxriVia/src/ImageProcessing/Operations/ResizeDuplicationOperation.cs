/*
 * Resizes the canvas by pasting unchanged copies of the source plane from the top-left corner,
 * stepping by the source size until the new width and height are covered.
 */
using IxriVia.Mathematics.LinearAlgebra;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    public class ResizeDuplicationOperation : ResizeCanvasOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(NewWidth, NewHeight);
            for (int y = 0; y < NewHeight; y += srcPlane.Height)
                for (int x = 0; x < NewWidth; x += srcPlane.Width)
                    dstPlane.Paste(srcPlane, x, y);
        }
    }
}
