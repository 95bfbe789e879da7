/*
 * Fills a NewWidth x NewHeight canvas with copies of the source plane. Adjacent copies alternate
 * between the original and MirrorOperation or FlipOperation versions, and those versions are built
 * only when the canvas grows along that axis.
 */
namespace IxriVia.ImageProcessing.Operations
{
    public class ResizeDuplicationMirrorOperation : ResizeCanvasOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            BitmapPlane[,] mirroredSrcPlanes = new BitmapPlane[2, 2];
            mirroredSrcPlanes[0, 0] = srcPlane;
            if (NewWidth > srcPlane.Width)
            {
                mirroredSrcPlanes[1, 0] = new BitmapPlane();
                MirrorOperation.Apply(mirroredSrcPlanes[0, 0], mirroredSrcPlanes[1, 0]);
            }
            if (NewHeight > srcPlane.Height)
            {
                mirroredSrcPlanes[0, 1] = new BitmapPlane();
                FlipOperation.Apply(mirroredSrcPlanes[0, 0], mirroredSrcPlanes[0, 1]);
                if (NewWidth > srcPlane.Width)
                {
                    mirroredSrcPlanes[1, 1] = new BitmapPlane();
                    FlipOperation.Apply(mirroredSrcPlanes[1, 0], mirroredSrcPlanes[1, 1]);
                }
            }

            dstPlane.New(NewWidth, NewHeight);
            // tx and ty toggle between 0 and 1. For a source 100 wide and NewWidth 250, tiles at x
            // = 0, 100 and 200 use the original, the mirrored copy, then the original.
            for (int y = 0, ty = 0; y < NewHeight; y += srcPlane.Height, ty = (ty + 1) % 2)
                for (int x = 0, tx=0; x < NewWidth; x += srcPlane.Width, tx = (tx+1)%2)
                    dstPlane.Paste(mirroredSrcPlanes[tx, ty], x, y);
        }
    }
}
