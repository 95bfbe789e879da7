/*
 * Applies a Gaussian blur as a configurable Paint.NET effect. The host reads the four settings
 * through OnSetRenderInfo and then calls OnRender for batches of rectangles, and Render blurs each
 * rectangle from the source surface into the destination. Render picks the kernel width from the
 * radius or σ setting and gets normalized weights from getKernel, which caches the last kernel it
 * built. It then uses either a two-pass separable convolution through a temporary buffer or a
 * direct two-dimensional one, handling edges by mirroring or wrapping.
 */
using System.Collections.Generic;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Drawing;

namespace EigenBlurEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Alex Sample";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexes the first attribute, so the assembly must carry an
                // AssemblyCopyrightAttribute or this getter throws.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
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
    /// Ties the effect to PluginSupportInfo so the host can show its support details.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "EigenBlur")]
    public class EigenBlurEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Eigen Blur";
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
        /// Places the effect in the Blurs submenu and marks it configurable, so the host builds a
        /// dialog from the property collection.
        /// </summary>
        public EigenBlurEffectPlugin() : base(StaticName, StaticIcon, SubmenuNames.Blurs, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// These members are the keys that link each property to its dialog control and to the
        /// value read back in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Radius from 0 to 200, default 2. In σ mode the same value is used directly as σ.
            props.Add(new Int32Property(PropertyNames.Amount1, 2, 0, 200));
            props.Add(new BooleanProperty(PropertyNames.Amount2, false));
            props.Add(new BooleanProperty(PropertyNames.Amount3, false));
            // Channel choice, defaulting to blurring RGB and alpha together.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, Amount4Options.Amount4Option1, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Radius");
			// The two checkboxes get no separate label and carry their text in their descriptions.
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "Slider controls σ instead of radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Tileable");
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Channels to blur");

            // Gives the three channel options readable names in the dropdown.
            PropertyControlInfo Amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "RGB + Alpha");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "RGB only");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "Alpha only");

            return configUI;
        }

        /// <summary>
        /// Render compares Amount4 against these members cast to int, so their order decides which
        /// channels are blurred.
        /// </summary>
        public enum Amount4Options
        {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
	    {
		    Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
		    Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount3).Value;
		    // The chosen option's ordinal (0 to 2) is stored as a byte for those comparisons.
		    Amount4 = Utility.ClampToByte((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value);

		    base.OnSetRenderInfo (newToken, dstArgs, srcArgs);
	    }

	    /// <summary>
	    /// Defaults only; OnSetRenderInfo overwrites all four before rendering.
	    /// </summary>
	    int Amount1 = 2;
	    bool Amount2 = false;
	    bool Amount3 = false;
	    byte Amount4 = 0;
    
	    /// <summary>
	    /// Kernel cache keyed by σ. The -1 sentinel never matches, because every σ Render computes
	    /// is at least zero.
	    /// </summary>
	    float[] lastKernel = null;
	    float lastSigma = -1.0f;

	    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
	    {
		    if (length == 0) return;
		    // Renders each rectangle in the slice [startIndex, startIndex + length) of rois.
		    for (int i = startIndex; i < startIndex + length; ++i)
		    {
			    Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
		    }
	    }

	    /// <summary>
	    /// Builds a one-dimensional Gaussian of 2·ceil(3σ)+1 taps normalized to sum 1, or returns
	    /// the cached array if σ is unchanged.
	    /// </summary>
	    float[] getKernel(float sigma)
	    {
		    if (sigma == this.lastSigma)
			    return this.lastKernel;

		    int i;
		    // Example: σ = 1.2105 gives size 4 and 9 taps.
		    int size = (int)Math.Ceiling(3.0f * sigma);
		    int range = size * 2 + 1;
		    float[] kernel = new float[range];

		    float sum = 0.0f;

		    // Placing as much complexity here as possible because it never changes.
		    for (i = 0; i < range; i++)
		    {
			    // Setting the centre tap to 1 directly avoids 0·∞ = NaN when σ is 0. In that case
			    // size is 0 and the kernel is just [1].
			    kernel[i] = (i == size) ? 1.0f : (float)(Math.Exp(-0.5 
							    * Math.Pow(i - size, 2.0) 
							    * Math.Pow(sigma, -2.0)));

			    sum += kernel[i];
		    }
		
		    for (i = 0; i < range; i++)
		    {
			    // Normalizing keeps overall brightness and alpha unchanged after blurring.
			    kernel[i] /= sum;
		    }

		    this.lastKernel = kernel;
		    this.lastSigma = sigma;

		    return this.lastKernel;
	    }

	    void Render(Surface dst, Surface src, Rectangle rect)
	    {
		    Rectangle srcRect = src.Bounds;

		    // In radius mode the radius maps linearly to σ. Radius 2 gives σ = 0.4083·2 + 0.3939 =
		    // 1.2105, and radius 0 still gives σ = 0.3939 with 5 taps.
		    float sigma = Amount2 ? Amount1 : 0.4083f * Amount1 + 0.3939f;
		    // These must match the calculation in getKernel, because range is used to index the
		    // kernel.
		    int size = (int)Math.Ceiling(3.0f * sigma);
		    int range = size * 2 + 1;
		    float[] kernel = this.getKernel(sigma);

		    // Option 1 blurs all channels, option 2 only RGB and option 3 only alpha.
		    bool blur = Amount4 == (int)Amount4Options.Amount4Option1 || Amount4 == (int)Amount4Options.Amount4Option2;
		    bool blurAlpha = Amount4 == (int)Amount4Options.Amount4Option1 || Amount4 == (int)Amount4Options.Amount4Option3;

		    // Number of repeated calculations(I know the name is bad).
		    int repeats = (rect.Right - rect.Left) * range;
		    // Fetched data(RGBA only).
		    int fetches = ((rect.Right - rect.Left) << 1) + (size << 1);

		    // Uses the separable path when it costs fewer reads. Width 100 with size 4 gives 900
		    // repeats against 208 fetches, so it is separable. Size 0 or a rectangle one pixel
		    // wide always takes the direct path.
		    if (fetches < repeats)
    		{
			    int i, j, k, l, x, y; // Temporary values.

                int maxW = srcRect.Right - 1, 
                    maxH = srcRect.Bottom - 1;

			    // Holds vertically blurred columns for the rectangle plus size columns of margin
			    // on each side, one float per channel.
			    float[, ,] temp = new float[(rect.Right - rect.Left) + (size << 1), rect.Bottom - rect.Top, 4];

			    // Pass 1 is a vertical convolution for every column the horizontal pass will read,
			    // margins included.
			    for (i = rect.Left - size; i < rect.Right + size; i++)
			    {
				    x = i;

                    // Without tiling the edges mirror: with width 100, -1 maps to 1, 100 to 99 and
                    // 101 to 98. With tiling they wrap: -1 maps to 99, -2 to 98 and 100 to 0.
                    if (!Amount3)
                    {
                        x = Math.Abs(x);
                        if (x > maxW) x = (maxW - (x % srcRect.Right));
                    }
                    else if (x < 0) x = maxW + ((x + 1) % srcRect.Right);
                    else if (x > maxW) x = (x % srcRect.Right);

				    // Shifts the column into temp's zero-based range; column rect.Left - size
				    // lands at 0.
				    l = i + size - rect.Left;

				    for (j = rect.Top; j < rect.Bottom; j++)
				    {
					    float[] sum = new float[4] {0.0f, 0.0f, 0.0f, 0.0f};

					    for (k = 0; k < range; k++)
					    {
						    y = j + k - size;

						    if (!Amount3)
                            {
                                y = Math.Abs(y);
                                if (y > maxH) y = (maxH - (y % srcRect.Bottom));
                            }
                            else if (y < 0) y = maxH + ((y + 1) % srcRect.Bottom);
                            else if (y > maxH) y = (y % srcRect.Bottom);

						    // Adding weighted color values to the vector.
						    if (blur)
						    {
							    sum[0] += src[x, y].B * kernel[k];
							    sum[1] += src[x, y].G * kernel[k];
							    sum[2] += src[x, y].R * kernel[k];
						    }
						    if (blurAlpha)
						    {
							    sum[3] += src[x, y].A * kernel[k];
						    }
					    }

					    // k is reused here as the row index within temp.
					    k = j - rect.Top;

					    if (blur)
					    {
						    // Storing vector in the temp array.
						    temp[l, k, 0] = sum[0];
						    temp[l, k, 1] = sum[1];
						    temp[l, k, 2] = sum[2];
					    }
					    if (blurAlpha) 
					    {
						    temp[l, k, 3] = sum[3]; 
					    }
				    }
			    }

			    // Pass 2 is a horizontal convolution over temp, written straight into the
			    // destination.
			    for (i = rect.Left; i < rect.Right; i++)
			    {
				    for (j = rect.Top; j < rect.Bottom; j++)
				    {
					    float[] sum = new float[4] {0.0f, 0.0f, 0.0f, 0.0f};

					    k = j - rect.Top;

					    for (l = 0; l < range; l++)
					    {
						    // Tap l reads temp column i - rect.Left + l, which holds source column
						    // i - size + l.
						    x = i + l - rect.Left;

						    // Adding weighted color values to the vector.
						    if (blur)
						    {
							    sum[0] += temp[x, k, 0] * kernel[l];
							    sum[1] += temp[x, k, 1] * kernel[l];
							    sum[2] += temp[x, k, 2] * kernel[l];
						    }
						    if (blurAlpha)
						    {
							    sum[3] += temp[x, k, 3] * kernel[l];
						    }
					    }

					    // Channels that are not blurred are copied unchanged from the source
					    // pixel.
					    if (!blur)
					    {
						    sum[0] = src[i, j].B;
						    sum[1] = src[i, j].G;
						    sum[2] = src[i, j].R;
					    }
					    if (!blurAlpha)
					    {
						    sum[3] = src[i, j].A;
					    }

					    // Weighted sums are rounded to the nearest integer before packing into a
					    // pixel.
					    dst[i, j] = ColorBgra.FromBgra(
						    (byte)Math.Round(sum[0]),
						    (byte)Math.Round(sum[1]),
						    (byte)Math.Round(sum[2]),
						    (byte)Math.Round(sum[3]));
				    }
			    }
		    }
		    else // If the size is really small directly storing it is more efficient.
		    {
			    // The direct path reads range × range source pixels for every output pixel, with
			    // no temporary buffer.
			    int i, j, k, l, x, y; // Temporary values.

                int maxW = srcRect.Right - 1,
                    maxH = srcRect.Bottom - 1;

                for (i = rect.Left; i < rect.Right; i++)
			    {
				    for (j = rect.Top; j < rect.Bottom; j++)
				    {
					    float[] sum = new float[4] {0.0f, 0.0f, 0.0f, 0.0f};

					    for (k = 0; k < range; k++)
					    {
						    x = i + k - size;

                            if (!Amount3)
                            {
                                x = Math.Abs(x);
                                if (x > maxW) x = (maxW - (x % srcRect.Right));
                            }
                            else if (x < 0) x = maxW + ((x + 1) % srcRect.Right);
                            else if (x > maxW) x = (x % srcRect.Right);

						    for (l = 0; l < range; l++)
						    {
							    y = j + l - size;

                                if (!Amount3)
                                {
                                    y = Math.Abs(y);
                                    if (y > maxH) y = (maxH - (y % srcRect.Bottom));
                                }
                                else if (y < 0) y = maxH + ((y + 1) % srcRect.Bottom);
                                else if (y > maxH) y = (y % srcRect.Bottom);

						    if (blur)
						    {
							    // The product of the two one-dimensional weights is the
							    // two-dimensional Gaussian weight, so this path gives the same
							    // result as the separable one.
							    sum[0] += src[x, y].B * kernel[k] * kernel[l];
							    sum[1] += src[x, y].G * kernel[k] * kernel[l];
							    sum[2] += src[x, y].R * kernel[k] * kernel[l];
						    }
						    if (blurAlpha)
						    {
							    sum[3] += src[x, y].A * kernel[k] * kernel[l];
						    }
						    }
					    }

					    if (!blur)
					    {
						    sum[0] = src[i, j].B;
						    sum[1] = src[i, j].G;
						    sum[2] = src[i, j].R;
					    }
					    if (!blurAlpha)
					    {
						    sum[3] = src[i, j].A;
					    }

					    dst[i, j] = ColorBgra.FromBgra(
						    (byte)Math.Round(sum[0]),
						    (byte)Math.Round(sum[1]),
						    (byte)Math.Round(sum[2]),
						    (byte)Math.Round(sum[3]));	
				    }
			    }
		    }

	    }
    }
}
