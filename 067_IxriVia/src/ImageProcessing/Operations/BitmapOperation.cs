/*
 * Base class for operations that turn each plane of a source bitmap into the matching plane of a
 * destination. Apply reads from SrcBitmap when it is set. Otherwise it moves DstBitmap's content
 * into a temporary source, so the result replaces the destination in place, and clears that
 * temporary afterwards. Subclasses override one ApplyToPlane overload; the indexed one forwards to
 * the two-plane one, which throws unless overridden.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    public class BitmapOperation
    {
        public PlanarBitmap SrcBitmap = null;
        public PlanarBitmap DstBitmap = null;
        
        public virtual void SourceChanged() { }

        protected PlanarBitmap GetSource()
        {
            if (SrcBitmap != null)
                return SrcBitmap;
            else
                return DstBitmap;
        }

        virtual protected void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            throw new System.NotSupportedException();
        }

        virtual protected void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane, int planeIndex)
        {
            ApplyToPlane(srcPlane, dstPlane);
        }

        virtual public void Apply()
        {
            bool freeSrcBitmap = SrcBitmap == null;

            if (freeSrcBitmap)
            {
                SrcBitmap = new PlanarBitmap();
                SrcBitmap.TakeOver(DstBitmap);
            }

            try
            {

                // DstBitmap is rebuilt with the source's plane count and gamma before the planes
                // are filled, one parallel task per plane.
                DstBitmap.New(SrcBitmap.Planes.Count(), SrcBitmap.Gamma);
                Parallel.For(0, SrcBitmap.Planes.Length, delegate(int i) { ApplyToPlane(SrcBitmap.Planes[i], DstBitmap.Planes[i], i); });
            }
            finally
            {
                if (freeSrcBitmap)
                    SrcBitmap = null;
            }
        }
    }
}
