/*
 * Turns each plane upside down: row y of the source becomes row Height-1-y of a newly sized
 * destination.
 */
using System;

namespace IxriVia.ImageProcessing.Operations
{
    public class FlipOperation : BitmapOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            Apply(srcPlane, dstPlane);
        }

        public static void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            dstPlane.New(srcPlane.Width, srcPlane.Height);

            for (int y = 0; y < srcPlane.Height; y++)
            {
                // Rows lie one after another at offset y*Width, so each row moves as a single
                // block. With Height 4, row 0 goes to row 3 and row 3 to row 0.
                Array.Copy(srcPlane.Elements, y * srcPlane.Width, dstPlane.Elements, (srcPlane.Height - 1 - y) * srcPlane.Width, srcPlane.Width);
            }
        }
    }
}
