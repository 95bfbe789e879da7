/*
 * Mirrors each plane left to right into a newly sized destination.
 */
namespace IxriVia.ImageProcessing.Operations
{
    public class MirrorOperation : BitmapOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            Apply(srcPlane, dstPlane);
        }

        public static void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(srcPlane.Width, srcPlane.Height);
            int iw = srcPlane.Width - 1;

            for (int y = 0; y < srcPlane.Height; y++)
            {
                for (int x = 0; x < srcPlane.Width; x++)
                {
                    // With Width 5, iw is 4: column 0 goes to 4, column 4 goes to 0, and column 2
                    // stays in place.
                    dstPlane[iw - x, y] = srcPlane[x, y];
                }
            }
        }
    }
}
