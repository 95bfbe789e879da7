/*
 * Turns a bitmap gray with a single plane built by ConvertToGrayscale. With a source, the
 * destination is rebuilt with the source's gamma and either one plane or the source's plane count.
 * Without a source, the destination is converted in place, and only if it has more than one plane.
 * When FlatternPlanes is false, every plane gets the gray data, so the plane count stays the same.
 */
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class ConvertToGrayscaleOperation : BitmapOperation
    {
        /// <summary>
        /// True gives a one-plane result; false fills every existing plane with the gray values.
        /// </summary>
        public bool FlatternPlanes = false;

        public override void Apply()
        {
            if (SrcBitmap != null)
            {
                var srcPlane = ConvertToGrayscale(SrcBitmap);

                if (FlatternPlanes)
                {
                    DstBitmap.New(1, SrcBitmap.Gamma);
                    // Plane 0 takes the returned plane object itself; the other planes are filled
                    // from it through Assign.
                    DstBitmap.Planes[0] = srcPlane;
                }
                else
                {
                    DstBitmap.New(SrcBitmap.PlaneCount, SrcBitmap.Gamma);
                    DstBitmap.Planes[0] = srcPlane;

                    for (int i = 1; i < DstBitmap.PlaneCount; i++)
                    {
                        DstBitmap.Planes[i].Assign(srcPlane);
                    }
                }
            }
            else
            {
                // A one-plane destination with no source is left untouched.
                if (DstBitmap.PlaneCount > 1)
                {
                    var srcPlane = ConvertToGrayscale(DstBitmap);

                    if (FlatternPlanes)
                    {
                        DstBitmap.New(1, DstBitmap.Gamma);
                        DstBitmap.Planes[0] = srcPlane;
                    }
                    else
                    {
                        DstBitmap.Planes[0] = srcPlane;

                        for (int i = 1; i < DstBitmap.PlaneCount; i++)
                        {
                            DstBitmap.Planes[i].Assign(srcPlane);
                        }
                    }
                }
            }
        }
    }
}
