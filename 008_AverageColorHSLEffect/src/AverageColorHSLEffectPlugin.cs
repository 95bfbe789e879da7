/*
 * Fills each rendered rectangle with one color: the HSL-space average of the visible pixels in the
 * source surface's current selection. The lock lets Render calls running on several threads share
 * a single computation. The first call to take the lock gathers the selected pixels and folds them
 * through HslaAverage.Update, then stores the result. After that, every call paints its rectangle
 * with the stored color. The effect declares no properties, so it reads no settings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;

namespace AverageColorHSLEffect
{
  [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Average Color (HSL)")]
  public class AverageColorHSLEffectPlugin : PropertyBasedEffect
  {
    /// <summary>
    /// Guards the one-time average computation shared by concurrent Render calls; nothing resets
    /// it, so the result lasts for the instance's lifetime.
    /// </summary>
    private object myLock = new object();

    private bool averageComputed = false;

    /// <summary>
    /// Written once under the lock and only read after averageComputed is seen true.
    /// </summary>
    private ColorBgra averageColor = ColorBgra.FromUInt32(0u);

    public static string StaticName
    {
      get
      {
        return "Average Color (HSL)";
      }
    }

    public static Image StaticIcon
    {
      get
      {
        return new Bitmap(typeof(AverageColorHSLEffectPlugin), "AverageColorHSLIcon.png");
      }
    }

    public AverageColorHSLEffectPlugin()
      : base(StaticName, StaticIcon, null, EffectFlags.None)
    {
    }

    protected override PropertyCollection OnCreatePropertyCollection()
    {
      List<Property> props = new List<Property>();

      return new PropertyCollection(props);
    }

    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
    {
      if (length == 0) return;

      for (int i = startIndex; i < startIndex + length; ++i)
      {
        Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
      }
    }

    private void Render(Surface dst, Surface src, Rectangle rect)
    {
      var envParams = EnvironmentParameters;
      var selection = envParams.GetSelection(src.Bounds);
      Rectangle selectionBounds = selection.GetBoundsInt();

      // Bounding-box area, used only as the list's initial capacity; bounds of 100 by 50 give 5000
      // even when the selection is not rectangular.
      var selectionArea = (selectionBounds.Right - selectionBounds.Left) * (selectionBounds.Bottom - selectionBounds.Top);

      List<ColorBgra> colors = new List<ColorBgra>(selectionArea);

      if (!this.averageComputed)
      {
        lock (this.myLock)
        {
          // Checked again inside the lock so a thread that waited while another computed does not
          // recompute.
          if (!this.averageComputed)
          {
            for (int y = selectionBounds.Top; y < selectionBounds.Bottom; ++y)
            {
              for (int x = selectionBounds.Left; x < selectionBounds.Right; ++x )
              {
                if (selection.IsVisible(x, y))
                {
                  colors.Add(src[x, y]);
                }
              }
            }

            // An empty selection leaves the seed untouched, and the all-zero seed converts to
            // transparent black.
            this.averageColor = colors.Aggregate(new HslaAverage(), HslaAverage.Update).ToColorBgra();
            // The barrier keeps the write of averageColor ahead of the flag, so a thread that sees
            // the flag outside the lock also sees the finished color.
            Thread.MemoryBarrier();
            this.averageComputed = true;
          }
        }
      }

      for (int y = rect.Top; y < rect.Bottom; ++y)
      {
        for (int x = rect.Left; x < rect.Right; ++x)
        {
          dst[x, y] = this.averageColor;
        }
      }
    }
  }
}
