/*
 * Fills the selection's bounding rectangle with a cross-fade built from the source pixels along
 * the selection's border, using fixed fallback colours where a row or column has no selected
 * pixel. Render first fills four static edge arrays under a lock. Those arrays hold the first and
 * last selected pixel of each row and of each column. It then blends a left-to-right mix with a
 * top-to-bottom mix for every destination pixel. Amount1 and Amount2 reach Render through fields
 * set in OnSetRenderInfo. The edge arrays are shared by all instances and threads and are
 * recomputed only after three seconds or when the selection outgrows them.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Drawing;
using System.Collections.Generic;

namespace SelectionObscureEffect
{
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        #region IPluginSupportInfo Members

        public string Author
        {
            get
            {
                return "Plugin Author";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexing [0] throws if the assembly has no AssemblyCopyrightAttribute, and the
                // product lookup below behaves the same way.
                return ((System.Reflection.AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((System.Reflection.AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.plugin-author.example");
            }
        }

        #endregion
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="SelectionObscure")]
    public class SelectionObscureEffectPlugin
        : PropertyBasedEffect
    {
        /// <summary>
        /// Property keys: Amount1 sets the sharpness of the cross-fade and Amount2 switches Render
        /// to the cosine-based offset pattern.
        /// </summary>
        public enum PropertyNames
            : int
        {
            Amount1,
            Amount2
        }

        /// <summary>
        /// Edge colour buffers indexed by offset from the selection bounds, left and right by row,
        /// top and bottom by column. Being static, they are shared by every instance and render
        /// thread, and the pixel loop reads them outside the lock.
        /// </summary>
        private static PaintDotNet.ColorBgra[] topPixels = new PaintDotNet.ColorBgra[4096];
        private static PaintDotNet.ColorBgra[] bottomPixels = new PaintDotNet.ColorBgra[4096];
        private static PaintDotNet.ColorBgra[] leftPixels = new PaintDotNet.ColorBgra[4096];
        private static PaintDotNet.ColorBgra[] rightPixels = new PaintDotNet.ColorBgra[4096];
        /// <summary>
        /// Time of the last finished edge computation; it starts far enough in the past that the
        /// first Render always computes the edges.
        /// </summary>
        private static DateTime lastRun = new System.DateTime(2001, 1, 1);
        private static volatile bool calculatingEdges = false;
        private static readonly Object _locker = new object();
        /// <summary>
        /// Copied from the config token in OnSetRenderInfo; Render squares it, so the default 8
        /// becomes 64.
        /// </summary>
        private int Amount1 = 8;
        private bool Amount2;

        public static string StaticName
        {
            get
            {
                return "Obscure";
            }
        }

        public static System.Drawing.Image StaticIcon
        {
            get
            {
                // Loads an embedded image resource located relative to this type's namespace,
                // building a new Bitmap on each access.
                return new System.Drawing.Bitmap(typeof(SelectionObscureEffectPlugin), "SelectionObscureSmall.png");
            }
        }

        public SelectionObscureEffectPlugin()
            : base(StaticName, StaticIcon, "Selection", EffectFlags.Configurable)
        {
        }

        protected override PaintDotNet.PropertySystem.PropertyCollection OnCreatePropertyCollection()
        {
            List<PaintDotNet.PropertySystem.Property> props = new List<PaintDotNet.PropertySystem.Property>();
            // Amount1 defaults to 8 and is limited to 0–100; Amount2 defaults to false.
            props.Add(new PaintDotNet.PropertySystem.Int32Property(PropertyNames.Amount1, 8, 0, 100));
            props.Add(new PaintDotNet.PropertySystem.BooleanProperty(PropertyNames.Amount2, false));
            return new PaintDotNet.PropertySystem.PropertyCollection(props);
        }

        protected override PaintDotNet.IndirectUI.ControlInfo OnCreateConfigUI(PaintDotNet.PropertySystem.PropertyCollection props)
        {
            PaintDotNet.IndirectUI.ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, PaintDotNet.IndirectUI.ControlInfoPropertyNames.DisplayName, "Cross Fade blurryness ( 0 = smooth, 100 sharp)" );
            configUI.SetPropertyControlValue(PropertyNames.Amount2, PaintDotNet.IndirectUI.ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, PaintDotNet.IndirectUI.ControlInfoPropertyNames.Description, "More Interesting Center");
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, PaintDotNet.RenderArgs dstArgs, PaintDotNet.RenderArgs srcArgs)
        {
            // Render reads Amount1 and Amount2 from these fields rather than from the token, so
            // they must be set before rendering starts.
            this.Amount1 = newToken.GetProperty<PaintDotNet.PropertySystem.Int32Property>(PropertyNames.Amount1).Value;
            this.Amount2 = newToken.GetProperty<PaintDotNet.PropertySystem.BooleanProperty>(PropertyNames.Amount2).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[PaintDotNet.IndirectUI.ControlInfoPropertyNames.WindowTitle].Value = "Selection Obscure";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }

            // Handles only the slice startIndex to startIndex+length of rois; slices can run
            // concurrently, which is why Render guards the shared edge arrays.
            for (int i = startIndex; i < (startIndex + length); i++)
            {
                Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Paints one rectangle: it computes the shared edge colours under the lock if they are
        /// due, then sets each pixel from a weighted blend of its row's and column's edge colours.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Calculate selection
            PdnRegion selectedRegion = EnvironmentParameters.GetSelection(
                src.Bounds);
            // Every edge-array index and every fraction below is relative to this bounding
            // rectangle, so rect must lie inside it; a pixel outside would give a negative or
            // too-large index.
            Rectangle selection = selectedRegion.GetBoundsInt();

            // Setup Colors
            PaintDotNet.ColorBgra leftFillColor;
            PaintDotNet.ColorBgra rightFillColor;
            PaintDotNet.ColorBgra topFillColor;
            PaintDotNet.ColorBgra bottomFillColor;
            bool fastEdges = false;
            // Squared so the slider steepens the fade quadratically: 8 gives 64, 100 gives 10000.
            int power = this.Amount1;
            power *= power;

            // Fallback colours kept for any row or column where no selected pixel is found.
            leftFillColor = PaintDotNet.ColorBgra.Red;
            rightFillColor = PaintDotNet.ColorBgra.Yellow;
            topFillColor = PaintDotNet.ColorBgra.Green;
            bottomFillColor = PaintDotNet.ColorBgra.Blue;

            PaintDotNet.ColorBgra newPixel;

            bool calculateEdges = false;

            // The whole edge computation runs under the lock, so one thread fills the arrays while
            // the others wait. Threads arriving within three seconds skip it and reuse the stored
            // edges, even if the selection changed, unless the selection outgrew the arrays.
            lock (_locker)
            {
                long timeSinceLast = System.DateTime.Now.Ticks - lastRun.Ticks;
                TimeSpan timeSinceLastRun = new TimeSpan(timeSinceLast);

                if (timeSinceLastRun.TotalSeconds > 3)
                {
                    calculatingEdges = true;
                    calculateEdges = true;
                }

                // Buffers grow to the larger of width and height, so all four share one length;
                // they never shrink.
                if (selection.Height > leftPixels.Length || selection.Width > topPixels.Length)
                {
                    int size = Math.Max(selection.Width, selection.Height);
                    topPixels = new PaintDotNet.ColorBgra[size];
                    bottomPixels = new PaintDotNet.ColorBgra[size];
                    leftPixels = new PaintDotNet.ColorBgra[size];
                    rightPixels = new PaintDotNet.ColorBgra[size];
                    calculatingEdges = true;
                    calculateEdges = true;
                }

                if (calculateEdges)
                {
                    int x = 0;
                    int y = selection.Top;

                    // For each row, scan from the left for the first selected pixel and from the
                    // right for the last. Setting x past the loop bound ends each scan at its
                    // first hit.
                    for (; y < selection.Bottom; y++)
                    {
                        leftPixels[y - selection.Top] = leftFillColor;
                        rightPixels[y - selection.Top] = rightFillColor;

                        if (!fastEdges)
                        {
                            for (x = selection.Left; x < selection.Right; x++)
                            {
                                if (selectedRegion.IsVisible(x, y))
                                {
                                    leftPixels[y - selection.Top] = src[x, y];
                                    x = selection.Right;
                                }
                            }

                            for (x = selection.Right - 1; x > selection.Left; x--)
                            {
                                if (selectedRegion.IsVisible(x, y))
                                {
                                    rightPixels[y - selection.Top] = src[x, y];
                                    x = selection.Left;
                                }
                            }
                        }
                    }

                    x = selection.Left;

                    // The same scan per column: the first selected pixel from the top and the last
                    // from the bottom.
                    for (; x < selection.Right; x++)
                    {
                        topPixels[x - selection.Left] = topFillColor;
                        bottomPixels[x - selection.Left] = bottomFillColor;

                        if (!fastEdges)
                        {
                            for (y = selection.Top; y < selection.Bottom; y++)
                            {
                                if (selectedRegion.IsVisible(x, y))
                                {
                                    topPixels[x - selection.Left] = src[x, y];
                                    y = selection.Bottom;
                                }
                            }

                            for (y = selection.Bottom - 1; y > selection.Top; y--)
                            {
                                if (selectedRegion.IsVisible(x, y))
                                {
                                    bottomPixels[x - selection.Left] = src[x, y];
                                    y = selection.Top;
                                }
                            }
                        }
                    }

                    calculatingEdges = false;
                    calculateEdges = false;
                    // Stamped only after a full computation, so the three-second window counts
                    // from when the edges were finished.
                    lastRun = System.DateTime.Now;
                }
            }


            // Per pixel, colorAlpha picks the mix of the horizontal and vertical blends: 0 gives
            // the horizontal colour and 1 the vertical.
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    leftFillColor = leftPixels[y - selection.Top];
                    rightFillColor = rightPixels[y - selection.Top];
                    topFillColor = topPixels[x - selection.Left];
                    bottomFillColor = bottomPixels[x - selection.Left];

                    //interpolate left/right and top/bottom edges
                    PaintDotNet.ColorBgra horizontalColor = this.interpolateColour(leftFillColor, rightFillColor,
                                                        (float)(x - selection.Left) / (float)(selection.Right - selection.Left));
                    PaintDotNet.ColorBgra verticalColor = this.interpolateColour(topFillColor, bottomFillColor,
                                                        (float)(y - selection.Top) / (float)(selection.Bottom - selection.Top));

                    float offsetX;
                    float offsetY;
                    // Here |cos(t·π)| is 1 at both ends and about 0 in the middle. After the
                    // folding below, the offset is therefore 1 at the edges and at the centre and
                    // dips between them; t = 0.25 gives 0.707, folded to 0.414.
                    if (this.Amount2)
                    {
                        offsetX = (float)Math.Cos(((float)(x - selection.Left) / (float)(selection.Right - selection.Left)) * 3.14159 / 1);
                        if (offsetX < 0)
                        {
                            offsetX = -offsetX;
                        }
                        offsetY = (float)Math.Cos(((float)(y - selection.Top) / (float)(selection.Bottom - selection.Top)) * 3.14159 / 1);
                        if (offsetY < 0)
                        {
                            offsetY = -offsetY;
                        }
                    }
                    else
                    {
                        // A plain fraction across the bounds, 0 at Left or Top and approaching 1
                        // toward the far side.
                        offsetX = (float)(x - selection.Left) / (float)(selection.Right - selection.Left);
                        offsetY = (float)(y - selection.Top) / (float)(selection.Bottom - selection.Top);
                    }

                    //calculate new percentage for row and column
                    offsetX = ((offsetX - .5f) * 2);
                    // Together with the scaling above, this folds a fraction into distance from
                    // the middle: 0 and 1 become 1, and 0.5 becomes 0.
                    if (offsetX < 0)
                    {
                        offsetX = -offsetX;
                    }
                    offsetY = ((offsetY - .5f) * 2);
                    if (offsetY < 0)
                    {
                        offsetY = -offsetY;
                    }

                    // Equals 0.5 where the horizontal and vertical offsets match. It falls below
                    // 0.5 when the pixel is further out horizontally than vertically, favouring
                    // the left/right blend, and rises above 0.5 in the opposite case.
                    float colorAlpha = (.5f - (offsetX - offsetY));

                    // About 1 at the centre, 0.5 midway along an edge and near 0 at the corners;
                    // the 0.0001 keeps the division below finite at a corner where both sines are
                    // 0.
                    float rowPercent = (float)((Math.Sin((x - selection.Left) * 3.14159 / (float)(selection.Right - selection.Left)) * .5f)
                                    + (Math.Sin((y - selection.Top) * 3.14159 / (float)(selection.Bottom - selection.Top)) * .5f))
                                    + .0001f;

                    // Worked example with the default Amount1 of 8: the factor is
                    // 114/(100·rowPercent). At the centre, 0.5 stays 0.5, an even mix. At the
                    // middle of the left edge, colorAlpha is -0.5 and rowPercent 0.5001, giving
                    // -1·114/50.01+0.5 ≈ -1.78, clamped to 0, the pure horizontal colour.
                    colorAlpha = ((colorAlpha - .5f) * (float)(power + 50) / (100 * rowPercent)) + .5f;
                    if (colorAlpha > 1)
                    {
                        colorAlpha = 1;
                    }
                    else if (colorAlpha < 0)
                    {
                        colorAlpha = 0;
                    }

                    //interpolate horizontal colors with vertical colors
                    newPixel = this.interpolateColour(horizontalColor, verticalColor, colorAlpha);

                    dst[x, y] = newPixel;
                }
            }
        }

        /// <summary>
        /// Blends the four channels separately with the same alpha; the Black start value is fully
        /// overwritten.
        /// </summary>
        private PaintDotNet.ColorBgra interpolateColour(PaintDotNet.ColorBgra start, PaintDotNet.ColorBgra end, float alpha)
        {
            PaintDotNet.ColorBgra returnColour = PaintDotNet.ColorBgra.Black;
            returnColour.R = this.interpolateValueByteOutput((float)start.R, (float)end.R, alpha);
            returnColour.G = this.interpolateValueByteOutput((float)start.G, (float)end.G, alpha);
            returnColour.B = this.interpolateValueByteOutput((float)start.B, (float)end.B, alpha);
            returnColour.A = this.interpolateValueByteOutput((float)start.A, (float)end.A, alpha);

            return returnColour;
        }

        /// <summary>
        /// Linear interpolation, clamped to 0–255 and then truncated by the cast: 0 to 255 at 0.5
        /// gives 127.5, stored as 127. An alpha outside 0–1 extrapolates before the clamp.
        /// </summary>
        private byte interpolateValueByteOutput(float start, float end, float alpha)
        {
            float returnFloat = ((end - start) * alpha) + start;
            if (returnFloat > 255)
            {
                returnFloat = 255;
            }
            else if (returnFloat < 0)
            {
                returnFloat = 0;
            }

            byte returnByte = (byte)returnFloat;

            return returnByte;
        }

    }
}
