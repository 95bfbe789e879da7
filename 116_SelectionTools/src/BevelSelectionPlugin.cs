/*
 * Draws a bevel along the edges of the current selection, lit from one of two directions.
 * OnSetRenderInfo keeps a selection-sized scratch surface and the selection rectangles between
 * calls, and rebuilds the scratch mask only when depth or direction changes: PreRenderSelection
 * marks the selected pixels, RenderHighlights draws into them rectangle by rectangle, and
 * PostRenderSelection snaps each alpha to 0 or 255. A BlurColorAndBlendOp built from depth and the
 * two colors then runs from OnRender. It blurs that mask to get each pixel's opacity and a
 * shadow-to-highlight color, and either blends the result over the source or writes it alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using PaintDotNet.SystemLayer;
using System.Reflection;

namespace SelectionTools
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Bevel Selection")]
    public partial class BevelSelectionPlugin
        : PropertyBasedEffect
    {
        #region Constants
        /// <summary>
        /// Set in the constructor to transparent black and to white and black at alpha 128; an
        /// alpha of 128 passes the bit-7 test in PostRenderSelection and becomes 255.
        /// </summary>
        private readonly ColorBgra scratchTransparentColor;
        private readonly ColorBgra scratchHighlightColor;
        private readonly ColorBgra scratchShadowColor;
        #endregion

        #region Instance properties
        /// <summary>
        /// Depth and direction last used to build the scratch mask; since depth starts at 0 and the
        /// property allows only 1 through 50, the first OnSetRenderInfo call always sees a change
        /// and builds the mask.
        /// </summary>
        private int bevelWidth;
        private bool alternateDirection;

        /// <summary>
        /// These four are read from the token on every OnSetRenderInfo call, unlike depth and
        /// direction, and never cause the scratch mask to be rebuilt.
        /// </summary>
        private ColorBgra highlightColor = ColorBgra.White;
        private ColorBgra shadowColor = ColorBgra.Black;
        private double strengthAdjustment;
        private bool keepOriginal = true;
        /// <summary>
        /// The scratch surface, its RenderArgs and the selection scans are created on the first
        /// OnSetRenderInfo call and reused by every later call.
        /// </summary>
        private Surface scratch;
        private RenderArgs scratchArgs;
        private Rectangle[] rois;
        /// <summary>
        /// Replaced on every OnSetRenderInfo call, so its kernel and color table always match the
        /// current depth and colors.
        /// </summary>
        private BlurColorAndBlendOp blurOp;
        #endregion

        #region Properties
        public static string StaticName
        {
            get
            {
                return "Bevel Selection";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from a resource embedded next to this type, creating a new Bitmap
                // on each read.
                return new Bitmap(typeof(BevelSelectionPlugin), "BevelSelection.png");
            }
        }

        public enum PropertyNames
        {
            BevelWidth,
            Direction,
            HighlightColor,
            ShadowColor,
            Strength,
            Keep
        }
        #endregion

        /// <summary>
        /// Sets the three scratch colors; the base call places the effect in the Selection submenu
        /// with a configuration dialog.
        /// </summary>
        public BevelSelectionPlugin()
            : base(StaticName, StaticIcon, "Selection", EffectFlags.Configurable)
        {
            this.scratchTransparentColor = ColorBgra.FromBgra(0, 0, 0, 0);
            this.scratchHighlightColor = ColorBgra.FromBgra(255, 255, 255, 128);
            this.scratchShadowColor = ColorBgra.FromBgra(0, 0, 0, 128);
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.BevelWidth, 5, 1, 50));
            props.Add(new BooleanProperty(PropertyNames.Direction, false));
            // Colors are stored as opaque 24-bit ints, which is why the range is 0 to 0xffffff;
            // OnSetRenderInfo turns them back into ColorBgra with alpha 255.
            props.Add(new Int32Property(PropertyNames.HighlightColor, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(255, 255, 255, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.ShadowColor, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(0, 0, 0, 255)), 0, 0xffffff));
            // Strength later multiplies the blurred mask opacity, so 0.5 halves the bevel's alpha.
            props.Add(new DoubleProperty(PropertyNames.Strength, 0.5, 0.0, 1.0));
            props.Add(new BooleanProperty(PropertyNames.Keep, true));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.BevelWidth, ControlInfoPropertyNames.DisplayName, "Depth");

            // The description, not the empty display name, is the text shown for this check box.
            configUI.SetPropertyControlValue(PropertyNames.Direction, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Direction, ControlInfoPropertyNames.Description, "Use alternate lighting direction");

            configUI.SetPropertyControlValue(PropertyNames.HighlightColor, ControlInfoPropertyNames.DisplayName, "Highlight color");
            configUI.SetPropertyControlType(PropertyNames.HighlightColor, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.ShadowColor, ControlInfoPropertyNames.DisplayName, "Shadow color");
            configUI.SetPropertyControlType(PropertyNames.ShadowColor, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.Strength, ControlInfoPropertyNames.DisplayName, "Strength");
            configUI.SetPropertyControlValue(PropertyNames.Strength, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Strength, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Strength, ControlInfoPropertyNames.UpDownIncrement, 0.01);



            configUI.SetPropertyControlValue(PropertyNames.Keep, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Keep, ControlInfoPropertyNames.Description, "Keep original image");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The scratch surface matches the destination size and is allocated once, together
            // with the RenderArgs that wrap it.
            if (this.scratch == null)
            {
                this.scratch = new Surface(dstArgs.Size);
                if (this.scratchArgs == null)
                {
                    this.scratchArgs = new RenderArgs(this.scratch);
                }
            }

            // grab the selection region for use later
            if (this.rois == null)
            {
                // The selection, clipped to the source bounds, is turned into scan rectangles
                // once; all three scratch passes walk these rectangles.
                PdnRegion rgn = EnvironmentParameters.GetSelection(srcArgs.Bounds);
                this.rois = rgn.GetRegionScansInt();
            }

            int bevelWidth = ((Int32Property)newToken.GetProperty(PropertyNames.BevelWidth)).Value;
            bool alternateDirection = ((BooleanProperty)newToken.GetProperty(PropertyNames.Direction)).Value;

            // Depth and direction affect only the scratch mask, so the costly rebuild runs only
            // when one of them changes; changes to color, strength or keep reuse the existing
            // mask.
            if (this.bevelWidth != bevelWidth || this.alternateDirection != alternateDirection)
            {
                this.bevelWidth = bevelWidth;
                this.alternateDirection = alternateDirection;

                // The order matters: the clear leaves everything outside the selection at alpha 0,
                // PreRenderSelection marks the selection, RenderHighlights draws, and
                // PostRenderSelection then thresholds the result.
                this.scratch.Clear(ColorBgra.FromBgra(0, 0, 0, 0));
                this.PreRenderSelection();
                this.RenderHighlights();
                this.PostRenderSelection();
            }

            this.highlightColor = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.HighlightColor)).Value);
            this.shadowColor = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.ShadowColor)).Value);
            this.strengthAdjustment = ((DoubleProperty)newToken.GetProperty(PropertyNames.Strength)).Value;
            this.keepOriginal = ((BooleanProperty)newToken.GetProperty(PropertyNames.Keep)).Value;

            // Depth is also the blur radius, so a depth of 5 gives an 11-wide kernel.
            this.blurOp = new BlurColorAndBlendOp(this.bevelWidth, this.highlightColor, this.shadowColor);

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        private void RenderHighlights()
        {
            // Each selection rectangle goes to RenderHighlightsRight when the alternate direction
            // is on, and to RenderHighlightsLeft otherwise.
            if (this.alternateDirection)
            {
                foreach (Rectangle rect in rois)
                {
                    this.RenderHighlightsRight(rect);
                }
            }
            else
            {
                foreach (Rectangle rect in rois)
                {
                    this.RenderHighlightsLeft(rect);
                }
            }
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "ElvoZa's Bevel Selection v4.1";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // The blur op gets the scratch mask as its second surface; the rectangles come from
            // the host, not from the stored selection scans.
            this.blurOp.OnRender(DstArgs, scratchArgs, SrcArgs, rois, startIndex, length, strengthAdjustment, keepOriginal);
        }

        unsafe private void PreRenderSelection()
        {
            // Alpha 1 marks a pixel as selected without counting as opaque: PostRenderSelection
            // drops any alpha below 128 to 0, so a selected pixel the highlight pass leaves alone
            // ends up transparent.
            uint selectedColor = ColorBgra.FromBgra(0, 0, 0, 1).Bgra;

            // loop through the selected rectangles
            for (int r = 0; r < rois.Length; ++r)
            {
                Rectangle rect = rois[r];
                // Each scan is filled one row at a time through a raw pointer that starts at its
                // left edge.
                int pixCount = rect.Width;
                
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    ColorBgra* dstPtr = scratch.GetPointAddressUnchecked(rect.Left, y);
                    for (int i = 0; i < pixCount; ++i)
                    {
                        (*dstPtr).Bgra = selectedColor;
                        ++dstPtr;
                    }
                }
            }
        }

        unsafe private void PostRenderSelection()
        {
            for (int r = 0; r < rois.Length; ++r)
            {
                Rectangle rect = rois[r];
                int pixCount = rect.Width;
            

                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    // loop through the pixels of the bevel, reset the alpha to fix anti-aliasing
                    ColorBgra* dstPtr = scratch.GetPointAddressUnchecked(rect.Left, y);
                    for (int i = 0; i < pixCount; ++i)
                    {
                        // Bit 7 of a byte is set exactly when the value is 128 or more, so alpha
                        // snaps to 0 below 128 and to 255 from 128 up; for example, 127 becomes 0
                        // and 128 becomes 255. OnRender counts only alpha-255 pixels.
                        if ((dstPtr->A & 128) == 0)
                        {
                            dstPtr->A = 0;
                        }
                        else
                        {
                            dstPtr->A = 255;
                        }
                        ++dstPtr;
                    }
                }
            }
        }

        


        /// <summary>
        /// Turns the scratch mask into bevel pixels. A triangular 2D kernel, weights[j] times
        /// weights[k], measures how much of each pixel's neighborhood is opaque in the mask, which
        /// sets its opacity, and what share of that is highlight, which picks its color between
        /// shadow and highlight.
        /// </summary>
        private sealed class BlurColorAndBlendOp
        {
            // weights are always odd in length, for symmetry
            private int[] weights;
            /// <summary>
            /// Sum of all kernel products, that is, the square of the 1D weight sum; it is the
            /// largest value w can reach.
            /// </summary>
            private long waSum;
            private int radius;

            private UserBlendOp blendOp = UserBlendOps.CreateDefaultBlendOp();
            /// <summary>
            /// 256 colors running from shadow at index 0 to highlight at 255, so a highlight share
            /// scaled to 0..255 indexes a color directly.
            /// </summary>
            private ColorBgra[] lerpTable;
            
            public BlurColorAndBlendOp(int radius, ColorBgra highlightColor, ColorBgra shadowColor)
            {
                this.radius = radius;
                this.weights = this.CreateBlurWeights(this.radius);
                this.CalculateBlurWeightTotal();
                this.lerpTable = this.MakeLerpTable(highlightColor, shadowColor);
            }

            private ColorBgra[] MakeLerpTable(ColorBgra highlightColor, ColorBgra shadowColor)
            {
                ColorBgra[] table = new ColorBgra[256];

                for (int i = 0; i <= 255; ++i)
                {
                    table[i] = ColorBgra.Lerp(shadowColor, highlightColor, ((double)i) / 255.0);
                }

                return table;
            }

            public int[] CreateBlurWeights(double amount)
            {
                // Length is 2*amount+1, with weights rising to the center and mirrored: amount 2
                // gives 1,2,3,2,1. The loop runs amount+1 times, and its last pass writes the
                // center entry twice.
                int length = (int)(1 + (amount * 2));
                int[] expWeights = new int[length];
                int index = 0, i;

                for (i = 0; i <= amount; ++i)
                {
                    int weight = (i + 1);
                    expWeights[index] = weight;
                    expWeights[length - index - 1] = expWeights[index];
                    ++index;
                }

                return expWeights;
            }

            private void CalculateBlurWeightTotal()
            {
                // Adding wSum once per weight gives wSum squared: for weights 1,2,3,2,1 the sum is
                // 9 and waSum is 81. The field starts at 0 and is only added to here, once per
                // instance from the constructor.
                long wSum = 0;

                foreach (int weight in weights)
                {
                    wSum += weight;
                }

                foreach (int weight in weights)
                {
                    this.waSum += weight * wSum;
                }
            }

            unsafe public void OnRender(RenderArgs DstArgs, RenderArgs ScratchArgs, RenderArgs SrcArgs, Rectangle[] rois, int startIndex, int length, double strength, bool keepOriginal)
            {
                Surface dst = DstArgs.Surface;
                Surface src = ScratchArgs.Surface;
                Surface src2 = SrcArgs.Surface;

                int kernelSize = this.weights.Length;

                // [kernelSize] [ True] ints to store local cache
                // [kernelSize] [False] ints to store local cache
                int tempLength = kernelSize * 2 * 4;
                // Two int arrays of kernelSize entries on the stack: truePtr holds, for each
                // window column, the row-weighted count of alpha-255 mask pixels, and falsePtr
                // holds the part of that count whose green channel is 255.
                byte* temp = stackalloc byte[tempLength];
                byte* pTemp = temp;
                int* truePtr = (int*)pTemp;
                pTemp = (byte*)((int*)pTemp + kernelSize);
                int* falsePtr = (int*)pTemp;
                pTemp = (byte*)((int*)pTemp + kernelSize);

                int halfKernelSize = (kernelSize - 1) / 2;

                for (int i = startIndex; i < startIndex + length; ++i)
                {

                    Rectangle rect = rois[i];

                    // Empty rectangles are skipped.
                    if (rect.Width < 1 || rect.Height < 1) continue;

                    for (int y = rect.Top; y < rect.Bottom; ++y)
                    {
                        // The column caches are rebuilt from nothing for the first pixel of every
                        // row.
                        Memory.SetToZero(temp, (ulong)tempLength);

                        double w = 0;
                        double w2 = 0;

                        ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);
                        ColorBgra* srcPtr = src2.GetPointAddressUnchecked(rect.Left, y);

                        // For the first pixel of the row, all kernelSize columns centered on
                        // rect.Left are filled. Columns outside the surface stay 0 and rows
                        // outside are skipped, so near the image edge w can only reach part of
                        // waSum.
                        for (int j = 0; j < kernelSize; j++)
                        {

                            int x = rect.Left + j - halfKernelSize;

                            truePtr[j] = 0;
                            falsePtr[j] = 0;

                            if (x >= 0 && x < src.Width)
                            {

                                for (int k = 0; k < kernelSize; k++)
                                {
                                    int yk = y + k - halfKernelSize;


                                    if (yk >= 0 && yk < src.Height)
                                    {
                                        ColorBgra srcPixel = src.GetPointUnchecked(x, yk);
                                        int weight = this.weights[k];

                                        // Only fully opaque mask pixels count; anything
                                        // PostRenderSelection snapped to 0 adds nothing.
                                        if (srcPixel.A == 255)
                                        {
                                            truePtr[j] += weight;

                                            if (srcPixel.G == 255)
                                            {
                                                falsePtr[j] += weight;
                                            }
                                        }
                                    }
                                }


                                int pixelWeight = this.weights[j];
                                w += pixelWeight * truePtr[j];
                                w2 += pixelWeight * falsePtr[j];

                            }
                        } // x

                        // w is 0 when no opaque mask pixel lies in the window; the pixel is then
                        // copied or cleared, and the division by w below is never reached.
                        if (w == 0)
                        {
                            if (keepOriginal)
                            {
                                *dstPtr = *srcPtr;
                            }
                            else
                            {
                                *dstPtr = ColorBgra.Transparent;
                            }
                        }
                        else
                        {

                            // mask is the opaque share of the weighted window scaled to 0..255,
                            // and temp2 is the highlight share of that opaque part. With weights
                            // 1,2,3,2,1 (waSum 81), a fully opaque window gives w 81 and mask 255;
                            // if w2 is 27, temp2 is 85, a color one third of the way from shadow
                            // to highlight.
                            int mask = (int)(((long)w * (long)255) / this.waSum);
                            int temp2 = ((int)(((long)w2 * (long)255) / (long)w));
                            ColorBgra lerpColor = this.lerpTable[temp2];
                            // Strength scales the alpha, so mask 255 at strength 0.5 gives 127
                            // after truncation.
                            lerpColor.A = (byte)(mask * strength);

                            // With keepOriginal, the color is blended over the source pixel by the
                            // default user blend op; otherwise it replaces the pixel.
                            if (keepOriginal)
                            {
                                *dstPtr = this.blendOp.Apply(*srcPtr, lerpColor);
                            }
                            else
                            {
                                *dstPtr = lerpColor;
                            }
                        }

                        ++dstPtr;
                        ++srcPtr;
                        

                        // Each later pixel slides the window one column right. The caches shift
                        // down by one, w and w2 are summed again over the kept columns with their
                        // new positional weights, and only the new rightmost column is sampled
                        // from the mask.
                        for (int x = rect.Left + 1; x < rect.Right; x++)
                        {

                            for (int j = 0; j < kernelSize - 1; j++)
                            {
                                truePtr[j] = truePtr[j + 1];
                                falsePtr[j] = falsePtr[j + 1];
                            }

                            w = 0;
                            w2 = 0;

                            for (int j = 0; j < kernelSize - 1; j++)
                            {
                                int pixelWeight = this.weights[j];
                                w += pixelWeight * truePtr[j];
                                w2 += pixelWeight * falsePtr[j];
                            }

                            

                            // The new rightmost column sits at x + halfKernelSize; it stays zero
                            // when that falls outside the surface.
                            int j2 = kernelSize - 1;
                            truePtr[j2] = 0;
                            falsePtr[j2] = 0;

                            int x2 = x + j2 - halfKernelSize;

                            if (x2 >= 0 && x2 < src.Width)
                            {

                                for (int k = 0; k < kernelSize; k++)
                                {
                                    int yk = y + k - halfKernelSize;

                                    if (yk >= 0 && yk < src.Height)
                                    {
                                        ColorBgra srcPixel = src.GetPointUnchecked(x2, yk);
                                        int weight = this.weights[k];

                                        if (srcPixel.A == 255)
                                        {
                                            truePtr[j2] += weight;

                                            if (srcPixel.G == 255)
                                            {
                                                falsePtr[j2] += weight;
                                            }
                                        }
                                    }
                                }


                                int pixelWeight = this.weights[j2];
                                w += pixelWeight * truePtr[j2];
                                w2 += pixelWeight * falsePtr[j2];

                            }

                            if (w == 0)
                            {


                                if (keepOriginal)
                                {
                                    *dstPtr = *srcPtr;
                                }
                                else
                                {
                                    *dstPtr = ColorBgra.Transparent;
                                }

                            }
                            else
                            {

                                // Same opacity and color computation as for the first pixel of the
                                // row.
                                int mask = (int)(((long)w * (long)255) / this.waSum);
                                int temp2 = ((int)(((long)w2 * (long)255) / (long)w));
                                ColorBgra lerpColor = this.lerpTable[temp2];
                                lerpColor.A = (byte)(mask * strength);

                                if (keepOriginal)
                                {
                                    *dstPtr = this.blendOp.Apply(*srcPtr, lerpColor);
                                }
                                else
                                {
                                    *dstPtr = lerpColor;
                                }
                            }

                            ++dstPtr;
                            ++srcPtr;
                        }
                    }
                }
            }
        }
    }
}
