/*
 * Generates each destination bitmap plane pixel by pixel, either from a per-pixel callback that
 * may read anywhere in the source plane or from a simple value mapping applied to the same source
 * pixel. The instance path runs through ApplyToPlane, which sizes the destination plane and then
 * calls GetPixel, and through it GetPixelCallback, for every destination coordinate. The static
 * overloads need no instance: they map one plane, one region of a plane, or every plane of a
 * PlanarBitmap.
 */
using System.Threading.Tasks;
using System;

namespace IxriVia.ImageProcessing.Operations
{
  public class BitmapPixelOperation : BitmapOperation
  {
    /// <summary>
    /// Target size of each destination plane. When both stay zero the source plane's size is used;
    /// if either is nonzero, both values are taken as given, so setting only one leaves the other
    /// dimension at zero.
    /// </summary>
    public int DstWidth;
    public int DstHeight;
    /// <summary>
    /// Returns the destination value at (x, y) of plane planeIndex and may read any pixels of the
    /// whole source plane, so a callback can resample, shift or combine neighbours.
    /// </summary>
    public delegate float GetPixelDelegate(int x, int y, int planeIndex, BitmapPlane source);
    public GetPixelDelegate GetPixelCallback;
    // ======================================================================================
    public BitmapPixelOperation()
    {
    }
    // ------------------------------------------------------------------------
    public BitmapPixelOperation(GetPixelDelegate getPixelCallback,
      int dstWidth = 0, int dstHeight = 0)
      : this()
    {
      GetPixelCallback = getPixelCallback;
      DstWidth = dstWidth;
      DstHeight = dstHeight;
    }
    // ------------------------------------------------------------------------
    protected virtual float GetPixel(int x, int y, int planeIndex, BitmapPlane source)
    {
      // Subclasses can override GetPixel and leave GetPixelCallback unset; this base version needs
      // the callback to be assigned.
      return GetPixelCallback(x, y, planeIndex, source);
    }
    // ------------------------------------------------------------------------
    protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane,
      int planeIndex)
    {
      if (DstWidth == 0 && DstHeight == 0)
        dstPlane.New(srcPlane.Width, srcPlane.Height);
      else
        dstPlane.New(DstWidth, DstHeight);
      // Rows are filled in parallel, so GetPixel and the callback run concurrently on several
      // threads and must not share unsynchronised mutable state; each row writes only its own
      // destination pixels.
      Parallel.For(0, dstPlane.Height, (y) =>
        {
          for (int x = 0; x < dstPlane.Width; x++)
          {
            dstPlane[x, y] = GetPixel(x, y, planeIndex, srcPlane);
          }
        }
      );
    }
    // ------------------------------------------------------------------------
    public static void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane,
      Func<float, float> pixelMapping)
    {
      // The destination always gets the source size, and each pixel becomes the mapping of the
      // source pixel at the same position, with rows processed in parallel.
      dstPlane.New(srcPlane.Width, srcPlane.Height);
      Parallel.For(0, srcPlane.Height, (y) =>
      {
        for (int x = 0; x < srcPlane.Width; x++)
        {
          dstPlane[x, y] = pixelMapping(srcPlane[x, y]);
        }
      }
      );
    }
    // ------------------------------------------------------------------------
    public static void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane,
  Func<float, float> pixelMapping, ROI roi)
    {
      dstPlane.New(srcPlane.Width, srcPlane.Height);
      // Only pixels from Left to Right and from Top to Bottom, both ends inclusive, are mapped,
      // sequentially; the loop does no clipping against the plane size.
      for (int yy = roi.Top; yy <= roi.Bottom; yy++)
      {
        for (int xx = roi.Left; xx <= roi.Right; xx++)
        {
          dstPlane[xx, yy] = pixelMapping(srcPlane[xx, yy]);
        }
      }
    }
    // ------------------------------------------------------------------------
    public static void Apply(PlanarBitmap src, PlanarBitmap dst,
      Func<float, float> pixelMapping)
    {
      // dst takes src's width, height, plane count and gamma before every plane is mapped with the
      // same function.
      dst.New(src.Width, src.Height, src.PlaneCount, src.Gamma);
      for (int planeIndex = 0; planeIndex < src.PlaneCount; planeIndex++)
      {
        ApplyToPlane(src[planeIndex], dst[planeIndex], pixelMapping);
      }
    }
  }
}
