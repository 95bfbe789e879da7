/*
 * Removes the primary color from the image as if it were the background each pixel had been
 * blended onto. For each source pixel, it finds the smallest opacity, and the color at that
 * opacity, that would give back the original pixel when drawn over the primary color. Paint.NET
 * calls OnRender with batches of rectangles. Each rectangle is handed to Render, which reads only
 * the source surface and writes only the destination surface.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;

namespace Unblendv10Effect
{
    /// <summary>
    /// Links the effect to PluginSupportInfo for its author, version and website details.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Unblend v1.0")]
    public class Unblendv10EffectPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Unblend";
            }
        }


        public static Image StaticIcon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Because there are no flags and the property collection below is empty, the effect runs
        /// without any settings.
        /// </summary>
        public Unblendv10EffectPlugin()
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
                Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
          ColorBgra preColor;
          ColorBgra color;
          color = new ColorBgra();
          double am, an;

          // The primary color is read once per Render call and acts as the background being
          // removed.
          preColor = EnvironmentParameters.PrimaryColor;

          for (int y = rect.Top; y < rect.Bottom; y++)
          {
            for (int x = rect.Left; x < rect.Right; x++)
            {

              color = src[x, y];

              // Each channel needs enough opacity to reach its value from the background, measured
              // toward 255 or 0. For example, with a background of 100 and a pixel of 200, that is
              // 100/155, about 0.645. The branch conditions keep both divisors above zero.
              if (color.R > preColor.R)            // if post value > pre value
              {
                am = (double)(color.R - preColor.R) / (double)(255 - preColor.R);
              }
              else if (color.R < preColor.R)       // if post value < pre value
              {
                am = (double)(preColor.R - color.R) / (double)(preColor.R);
              }
              else
              {
                am = 0;
              }

              if (color.G > preColor.G)            // if post value > pre value
              {
                an = (double)(color.G - preColor.G) / (double)(255 - preColor.G);
              }
              else if (color.G < preColor.G)         // if post value < pre value
              {
                an = (double)(preColor.G - color.G) / (double)(preColor.G);
              }
              else
              {
                an = 0;
              }

              // Keeping the largest of the channels' needs means every channel can be reached with
              // an opacity no higher than 1.
              if (an > am)
              { // taking the larger am/an value of R and G
                am = an;
              }

              if (color.B > preColor.B)            // if post value > pre value
              {
                an = (double)(color.B - preColor.B) / (double)(255 - preColor.B);
              }
              else if (color.B < preColor.B)         // if post value < pre value
              {
                an = (double)(preColor.B - color.B) / (double)(preColor.B);
              }
              else
              {
                an = 0;
              }

              if (an > am)
              { // taking the larger am/an value of another value
                am = an;
              }

              // Rounding up means the opacity is never too small. An opacity of 0.645 gives
              // ceil(164.5) = 165. The source pixel's own alpha is replaced.
              color.A = (byte)Math.Ceiling(255 * am);

              if (color.A > 0)
              {
                // Solves pixel = (A·c + (255−A)·background)/255 for c. For example, (255·200 −
                // 90·100)/165 = 254.5, which rounds up to 255.
                color.R = (byte)Math.Ceiling((255 * color.R - (255 - color.A) * preColor.R) / (double)(color.A));
                color.G = (byte)Math.Ceiling((255 * color.G - (255 - color.A) * preColor.G) / (double)(color.A));
                color.B = (byte)Math.Ceiling((255 * color.B - (255 - color.A) * preColor.B) / (double)(color.A));
              }
              else
              {
                // A pixel equal to the background becomes fully transparent with zero color.
                color.R = 0;
                color.G = 0;
                color.B = 0;
              }

              dst[x, y] = color;
            }
          }
        }
    }
}
