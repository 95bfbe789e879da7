/*
 * Resize operations share NewWidth and NewHeight through AbstractResizeOperation, which rejects
 * sizes below 1 and can run on single planes by wrapping them in one-plane bitmaps.
 * ResizeCanvasOperation places the source at the top-left of a new canvas. The extension methods
 * run these operations on a plane or bitmap in place.
 */
using System;

namespace IxriVia.ImageProcessing.Operations
{
    public static class ResizeExtensions
    {
        public static void ResizeCanvas(this BitmapPlane plane, int newWidth, int newHeight)
        {
            BitmapPlane dstPlane = new BitmapPlane();
            (new ResizeCanvasOperation { NewWidth = newWidth, NewHeight = newHeight }).Apply(plane, dstPlane);
            // The result is moved back into the caller's plane object.
            plane.TakeOver(dstPlane);
        }

        public static void ResizeBilinear(this PlanarBitmap bitmap, int newWidth, int newHeight)
        {
            new ResizeBilinearOperation { NewWidth = newWidth, NewHeight = newHeight, DstBitmap = bitmap }.Apply();
        }
    }
    
    public abstract class AbstractResizeOperation : BitmapOperation
    {
        public int NewWidth;
        public int NewHeight;

        public override void Apply()
        {
            if (NewWidth < 1 || NewHeight < 1)
                throw new Exception("Invalid size");
            base.Apply();
        }

        public void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            // With a null source the operation runs in place on the wrapped dstPlane; if the
            // bitmap ends up holding a different plane, that plane's content is moved into
            // dstPlane.
            DstBitmap = new PlanarBitmap(1, 1.0f);
            DstBitmap[0] = dstPlane;
            if (srcPlane == null)
            {
                SrcBitmap = null;
                Apply();
                if (DstBitmap[0] != dstPlane)
                    dstPlane.TakeOver(DstBitmap[0]);
            }
            else{
                SrcBitmap = new PlanarBitmap(1, 1.0f);
                SrcBitmap[0] = srcPlane;
                Apply();
            }
        }
    }

    public class ResizeCanvasOperation : AbstractResizeOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(NewWidth,NewHeight);
            dstPlane.Paste(srcPlane,0,0);
        }

        /// <summary>
        /// This overload hides the base one and calls ApplyToPlane directly, without the size check
        /// or bitmap wrapping.
        /// </summary>
        public void Apply(BitmapPlane SrcPlane, BitmapPlane DstPlane)
        {
            this.ApplyToPlane(SrcPlane, DstPlane);
        }
    }
}
