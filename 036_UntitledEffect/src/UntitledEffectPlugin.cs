/*
 * Registers a Render-menu effect with no settings that blends the primary and secondary colors
 * across the selection. Paint.NET calls OnRender with batches of rectangles, and each one is
 * passed to Render, which sets every pixel's channels from its offset inside the selection bounds.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Collections.Generic;
using System.Drawing;

namespace UntitledEffect
{
    [PluginSupportInfo(typeof(UntitledEffect.PluginSupportInfo), DisplayName = "Untitled")]
    public class UntitledEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "triangular gradient";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from a resource embedded in the assembly, named relative to this
                // class's namespace.
                return new Bitmap(typeof(UntitledEffectPlugin), "trigradi.png");
            }
        }

        public UntitledEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.None)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // An empty list means the effect has no properties to configure.
            List<Property> list = new List<Property>();
            return new PropertyCollection(list);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) //no render to do
                return;

            // Only the slice from startIndex to startIndex + length of rois belongs to this call.
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)      
        {
            // The selection's integer bounding box sets the origin and proportions, so the blend
            // is relative to the selection, not the whole image.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            int full_left = selection.Left;

            int full_to = selection.Top;



            ColorBgra PrimaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;

            ColorBgra CurrentPixel;

            int iy;
            double t;
            int ix;

            double height;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                iy = y - full_to;
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    CurrentPixel = src[x, y];

                    ix = x - full_left;

                    // Height-to-width ratio of the selection; for example, a 200 by 100 selection
                    // gives 0.5.
                    height = (selection.Bottom - selection.Top) / (double)(selection.Right - selection.Left);

                    // Row of the diagonal at this column: offset 40 with ratio 0.5 gives t = 20.
                    t = height * ix;

                    // Weights primary by iy and secondary by t - iy, over t: iy 0 gives secondary,
                    // iy = t gives primary; iy 10, t 20, R 200 and 0 gives 100.
                    CurrentPixel.R = (byte)((((((PrimaryColor.R)*(iy)) + ((SecondaryColor.R) * (t - iy)))) / (t)));
                    CurrentPixel.G = (byte)((((((PrimaryColor.G) * (iy)) + ((SecondaryColor.G) * (t - iy)))) / (t)));
                    CurrentPixel.B = (byte)((((((PrimaryColor.B) * (iy)) + ((SecondaryColor.B) * (t - iy)))) / (t)));
                    // Alpha blends only on or above the diagonal; pixels below it become fully
                    // transparent.
                    CurrentPixel.A = (byte)(iy <= t ? (((((PrimaryColor.A) * (iy)) + ((SecondaryColor.A) * (t - iy)))) / (t)) : 0d);

                    dst[x, y] = CurrentPixel;




                }
            }
        }
    }

   }
