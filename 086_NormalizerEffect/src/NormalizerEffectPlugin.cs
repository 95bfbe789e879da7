/*
 * Registers a Paint.NET effect that reads each selected pixel's blue channel as a height. It
 * builds a 3D vector from the pixel's differences to its right and lower neighbours, and writes
 * that vector into red, green and blue, offset from 127. The host calls OnRender with batches of
 * rectangles and passes each one to Render. Render reads only from the source surface and writes
 * only to the destination, so neighbour reads never see output that has already been written.
 * Source green scales the vector, source alpha picks its sign, and source red becomes output
 * alpha.
 */
using System;


using System.Drawing;


using System.Reflection;


using System.Collections.Generic;


using PaintDotNet;


using PaintDotNet.Effects;


using PaintDotNet.IndirectUI;


using PaintDotNet.Rendering;
namespace NormalizerEffect



{
    public class PluginSupportInfo :

        IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Jordan Vale";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes element 0 of the attribute lookup, so the assembly must carry an
                // AssemblyCopyrightAttribute or this getter throws.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// Links the effect to PluginSupportInfo so the host can show its About data.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Normalizer")]
    public class NormalizerEffectPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Normalizer";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(NormalizerEffectPlugin), "Mormlzr.png");
            }
        }

        /// <summary>
        /// Passes EffectFlags.None, so the host offers no configuration dialog and renders
        /// directly.
        /// </summary>
        public NormalizerEffectPlugin()
            : base(StaticName, StaticIcon, "`The Normal Tools", EffectFlags.None)
        {
        }

        /// <summary>
        /// Returns an empty collection because the effect has no user settings, and Render reads no
        /// values from a token.
        /// </summary>
        protected override PaintDotNet.PropertySystem.PropertyCollection OnCreatePropertyCollection()
        {
            List<PaintDotNet.PropertySystem.Property> props = new List<PaintDotNet.PropertySystem.Property>();

            return new PaintDotNet.PropertySystem.PropertyCollection(props);

        }
        /// <summary>
        /// Renders the slice of rois that starts at startIndex and has length entries, one
        /// rectangle at a time. A zero length returns before any work.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        unsafe private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Uses the selection's integer bounding box, not the rectangle, to find the edge where
            // neighbours run out.
            Rectangle sel = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // Stops at the rectangle's bottom, and one row short of the selection's because every
            // pass reads row y + 1.
            for (int y = rect.Top; y < rect.Bottom && y < sel.Bottom - 1; ++y)
            {

                // srcP points at the current pixel and srcP3 at the pixel below it. After the
                // increments below, srcP2 points at the right neighbour and srcP4 at the pixel
                // below-right. dstP, dstP2 and dstP3 point at the current, right and below pixels
                // of the output.
                ColorBgra* srcP = src.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* srcP2 = src.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* srcP3 = src.GetPointAddressUnchecked(rect.Left, y + 1);
                ColorBgra* srcP4 = src.GetPointAddressUnchecked(rect.Left, y + 1);

                ColorBgra* dstP = dst.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* dstP2 = dst.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* dstP3 = dst.GetPointAddressUnchecked(rect.Left, y + 1);

                // Shifting these pointers by one column makes them read and write x + 1 while the
                // loop tracks x. All seven pointers then advance together at the end of each pass.
                srcP2++;
                srcP4++;
                dstP2++;

                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    byte flg1, flg2;

                    double dx, dy, dz;
                    double U, V;
                    double power;
                    // At the selection's second-to-last column, the right neighbour is the last
                    // column, which has no neighbour of its own. flg1 makes this pass also write
                    // that column, and setting x to rect.Right ends the row after this pass.
                    if (x == (sel.Right - 2))
                    {
                        flg1 = 1;
                        x = rect.Right;
                    }
                    else
                    {
                        flg1 = 0;
                    }
                    // flg2 does the same for the last row: at the second-to-last selection row,
                    // this pass also writes row y + 1, which the outer loop never visits.
                    if (y == (sel.Bottom - 2))
                    {
                        flg2 = 1;
                    }
                    else
                    {
                        flg2 = 0;
                    }




                    ColorBgra c0 = *srcP;
                    ColorBgra cx = *srcP2;
                    ColorBgra cy = *srcP3;
                    ColorBgra cy1 = *srcP4;

                    ColorBgra c = c0;


                    // Fully opaque pixels keep the vector's direction, and any other alpha flips
                    // all three components through power.
                    if (c0.A == 255)
                    {
                        power = 1;
                    }
                    else
                    {
                        power = -1;
                    }


                    // Twice the blue difference to the right neighbour. The sign is kept in U and
                    // the magnitude in dx, so the clamping below works on positive values.
                    dx = (c0.B - cx.B) * 2;
                    if (dx >= 0)

                        U = 1;
                    else
                        U = -1;

                    dx = Math.Abs(dx);

                    dy = (c0.B - cy.B) * 2;
                    if (dy >= 0)

                        V = 1;
                    else
                        V = -1;

                    dy = Math.Abs(dy);

                    // Caps the in-plane length at 255 by scaling both parts by the same factor.
                    dz = Math.Sqrt(dx * dx + dy * dy);
                    if (dz > 255)
                    {
                        double n;
                        n = (255) / dz;
                        dx = dx * n;
                        dy = dy * n;
                    }
                    // Derives dz so that the whole vector has length 255. Example: blue 100, right
                    // neighbour 50 and lower neighbour 100 give dx 100, dy 0 and dz = sqrt(65025 -
                    // 10000), about 234.6.
                    dz = Math.Sqrt(255 * 255 - (dx * dx + dy * dy));

                    double mytransp;
                    // Green scales the vector by G * 0.5 / 255, so green 255 halves it and green 0
                    // collapses it to the 127 midpoint. Continuing the example with green 255
                    // gives dx 50, dy 0 and dz about 117.3.
                    mytransp = ((double)c0.G) * 0.5;



                    double po;
                    po = mytransp / 255;
                    dx = dx * po;
                    dy = dy * po;
                    dz = dz * po;

                    // Each component is offset from 127 and truncated to a byte. The example gives
                    // R 177, G 127, B 244 when opaque, or R 77, G 127, B 9 when power is -1.
                    // Because the scaled vector is at most 127.5 long, results fall between 0 and
                    // 254.
                    c.R = (byte)(127 + (dx * U * power));
                    c.G = (byte)(127 + (dy * V * power));
                    c.B = (byte)(127 + (dz * power));
                    // Output alpha is copied from source red, not from source alpha.
                    c.A = (byte)(c0.R);

                    *dstP = c;

                    if (flg1 != 0)
                    {

                        // Same computation for the last column's pixel cx. Its horizontal
                        // difference uses the pixel to its left (c0), and its vertical difference
                        // uses the pixel below it (cy1).
                        if (cx.A == 255)
                        {
                            power = 1;
                        }
                        else
                        {
                            power = -1;
                        }


                        dx = (cx.B - c0.B) * 2;
                        if (dx >= 0)

                            U = 1;
                        else
                            U = -1;

                        dx = Math.Abs(dx);

                        dy = (cx.B - cy1.B) * 2;
                        if (dy >= 0)

                            V = 1;
                        else
                            V = -1;

                        dy = Math.Abs(dy);

                        dz = Math.Sqrt(dx * dx + dy * dy);
                        if (dz > 255)
                        {
                            double n;
                            n = (255) / dz;
                            dx = dx * n;
                            dy = dy * n;
                        }
                        dz = Math.Sqrt(255 * 255 - (dx * dx + dy * dy));

                        mytransp = ((double)cx.G) * 0.5;



                        po = mytransp / 255;
                        dx = dx * po;
                        dy = dy * po;
                        dz = dz * po;

                        c.R = (byte)(127 + (dx * U * power));
                        c.G = (byte)(127 + (dy * V * power));
                        c.B = (byte)(127 + (dz * power));
                        c.A = (byte)(cx.R);
                        *dstP2 = c;

                    }
                    if (flg2 != 0)
                    {
                        // Same computation for the last row's pixel cy. Its horizontal difference
                        // uses its right neighbour cy1, and its vertical difference uses the pixel
                        // above it (c0).
                        if (cy.A == 255)
                        {
                            power = 1;
                        }
                        else
                        {
                            power = -1;
                        }


                        dx = (cy.B - cy1.B) * 2;
                        if (dx >= 0)

                            U = 1;
                        else
                            U = -1;

                        dx = Math.Abs(dx);

                        dy = (cy.B - c0.B) * 2;
                        if (dy >= 0)

                            V = 1;
                        else
                            V = -1;

                        dy = Math.Abs(dy);

                        dz = Math.Sqrt(dx * dx + dy * dy);
                        if (dz > 255)
                        {
                            double n;
                            n = (255) / dz;
                            dx = dx * n;
                            dy = dy * n;
                        }
                        dz = Math.Sqrt(255 * 255 - (dx * dx + dy * dy));

                        mytransp = ((double)cy.G) * 0.5;



                        po = mytransp / 255;
                        dx = dx * po;
                        dy = dy * po;
                        dz = dz * po;

                        c.R = (byte)(127 + (dx * U * power));
                        c.G = (byte)(127 + (dy * V * power));
                        c.B = (byte)(127 + (dz * power));
                        c.A = (byte)(cy.R);
                        *dstP3 = c;

                        if (flg1 != 0)
                        {
                            // Bottom-right corner cy1, written only when both flags are set. It
                            // uses its left neighbour cy and the pixel above it, cx.
                            if (cy1.A == 255)
                            {
                                power = 1;
                            }
                            else
                            {
                                power = -1;
                            }


                            dx = (cy1.B - cy.B) * 2;
                            if (dx >= 0)

                                U = 1;
                            else
                                U = -1;

                            dx = Math.Abs(dx);

                            dy = (cy1.B - cx.B) * 2;
                            if (dy >= 0)

                                V = 1;
                            else
                                V = -1;

                            dy = Math.Abs(dy);

                            dz = Math.Sqrt(dx * dx + dy * dy);
                            if (dz > 255)
                            {
                                double n;
                                n = (255) / dz;
                                dx = dx * n;
                                dy = dy * n;
                            }
                            dz = Math.Sqrt(255 * 255 - (dx * dx + dy * dy));

                            mytransp = ((double)cy1.G) * 0.5;



                            po = mytransp / 255;
                            dx = dx * po;
                            dy = dy * po;
                            dz = dz * po;

                            // Moves dstP3 from below the current pixel to below-right before the
                            // corner is written. The end-of-pass increment that follows has no
                            // effect, because flg1 has already ended the row.
                            dstP3++;

                            c.R = (byte)(127 + (dx * U * power));
                            c.G = (byte)(127 + (dy * V * power));
                            c.B = (byte)(127 + (dz * power));
                            c.A = (byte)(cy1.R);
                            *dstP3 = c;
                        }
                    }


                    // Advances every pointer one column, in step with x.
                    srcP++;
                    srcP2++;
                    srcP3++;
                    srcP4++;

                    dstP++;
                    dstP2++;
                    dstP3++;



                }
            }
        }
    }
}
