/*
 * Implements a configurable Paint.NET noise effect. It fills each rendered area with runs of
 * orange, green, purple or black pixels picked by weighted random draws, or, in mask mode, by each
 * source pixel's dominant channel. OnCreatePropertyCollection and OnCreateConfigUI define and
 * label nine settings, and OnSetRenderInfo copies the chosen values into the Amount fields.
 * OnRender then passes each region of interest to Render, which can jitter the color, merge it
 * with the source image and blend the result back toward the source with EffectMix. Random numbers
 * come from one generator per thread, shared by every instance running on that thread.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace AutoChromeNoiseEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "AutoChromeNoise")]
    public class AutoChromeNoiseEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Auto Chrome Noise";
            }
        }

        /// <summary>
        /// Loads an embedded resource named relative to this type's namespace, creating a new
        /// Bitmap on each access.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(AutoChromeNoiseEffectPlugin), "AutoChromeNoise..png");
            }
        }

        /// <summary>
        /// Property keys; their order matches the Amount fields and the properties built in
        /// OnCreatePropertyCollection.
        /// </summary>
        public enum PropertyNames
        {
            Amount1 = 0,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9
		}

        /// <summary>
        /// Working copies of the settings, starting at the same defaults as the properties and
        /// overwritten by OnSetRenderInfo before rendering.
        /// </summary>
        private int Amount1 = 25;
        private int Amount2 = 40;
        private int Amount3 = 35;
        private int Amount4;
        private int Amount5;
        private bool Amount6;
        private bool Amount7;
        private int Amount8;
        private int Amount9 = 100;

        /// <summary>
        /// A ThreadStatic initializer runs only on the first thread that touches the class, so
        /// other render threads see null here and Render creates their generator on first use.
        /// </summary>
        [ThreadStatic]
        private static System.Random threadRand = new Random();
        public int randgen;

        public AutoChromeNoiseEffectPlugin()
            : base(AutoChromeNoiseEffectPlugin.StaticName, AutoChromeNoiseEffectPlugin.StaticIcon, SubmenuNames.Noise, EffectFlags.Configurable)
		{
		}

		/// <summary>
		/// Sets each property's default and range: the three color percentages, Back color % and
		/// Effect Mix run 0 to 100, while Color variation and Duration run 0 to 255.
		/// </summary>
		protected override PropertyCollection OnCreatePropertyCollection()
		{
	    	List<Property> props = new List<Property>();
			props.Add(new Int32Property(PropertyNames.Amount1, 25, 0, 100));
			props.Add(new Int32Property(PropertyNames.Amount2, 40, 0, 100));
			props.Add(new Int32Property(PropertyNames.Amount3, 35, 0, 100));
			props.Add(new Int32Property(PropertyNames.Amount4, 0, 0, 100));
			props.Add(new Int32Property(PropertyNames.Amount5, 0, 0, 255));
			props.Add(new BooleanProperty(PropertyNames.Amount6, false));
			props.Add(new BooleanProperty(PropertyNames.Amount7, false));
			props.Add(new Int32Property(PropertyNames.Amount8, 0, 0, 255));
			props.Add(new Int32Property(PropertyNames.Amount9, 100, 0, 100));
			return new PropertyCollection(props);
		}

		/// <summary>
		/// The two booleans get an empty display name and carry their label in Description instead.
		/// </summary>
		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Orange %");
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Green %");
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Purple %");
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Back color %");
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Color variation");

			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Merge with image");

			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "Mask Orange-Green-Purple");

			configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Duration");
			configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Effect Mix");
			return configUI;
		}

		/// <summary>
		/// Must run before OnRender, because Render reads only the fields; without this copy it
		/// would render with stale or default settings.
		/// </summary>
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
			Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
			Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
			Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
			Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
			Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
			Amount7 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
			Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
			Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			props[ControlInfoPropertyNames.WindowTitle].Value = "Auto Chrome Noise";
			base.OnCustomizeConfigUIWindowProperties(props);
		}

		/// <summary>
		/// Renders rois[startIndex] through rois[startIndex + length - 1], one rectangle at a time;
		/// an empty slice does nothing.
		/// </summary>
		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			if (length == 0)
			{
				return;
			}
			for (int i = startIndex; i < startIndex + length; i++)
			{
				Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
			}
		}


        /// <summary>
        /// Linear RGB blend where intensity 1 keeps the effect pixel and 0 gives the source; e.g.
        /// 0.5 with R 255 over R 100 gives 177.5, truncated to 177. Alpha stays that of dstpix.
        /// </summary>
        private ColorBgra EffectMix(ColorBgra dstpix, ColorBgra srcpix, double intensity)
        {
            dstpix.R = (byte)((dstpix.R * intensity) + (1 - intensity) * srcpix.R);
            dstpix.G = (byte)((dstpix.G * intensity) + (1 - intensity) * srcpix.G);
            dstpix.B = (byte)((dstpix.B * intensity) + (1 - intensity) * srcpix.B);
            return dstpix;
        }

        /// <summary>
        /// Clamps to 0..255 so jitter and averaging cannot wrap around when cast to a byte.
        /// </summary>
        private byte CTB(int v)
        {
            return Int32Util.ClampToByte(v);
        }


		private void Render(Surface dst, Surface src, Rectangle rect)
		{
			if (threadRand == null)
			{
				threadRand = new Random(Thread.CurrentThread.GetHashCode() ^ (int)DateTime.Now.Ticks);
			}
			Random random = threadRand;

			// The draw range is the sum of the three color weights, widened by Back color %, and
			// draws at or above treshold3 give black. E.g. 25+40+35 = 100 with Back color 50 gives
			// 150, so thresholds 25, 65, 100 split it 25:40:35:50.
			int randomMax = (int)((this.Amount1 + this.Amount2 + this.Amount3) * (1 + (this.Amount4 / 100.0)));
			int treshold1 = this.Amount1;						//	--- Threshold of Orange Instensity ---
			int treshold2 = treshold1 + this.Amount2;			//	------ Threshold of Green Instensity ---
			int treshold3 = treshold2 + this.Amount3;			//	----- Threshold of Purple Instensity ---

			// First draw for this rectangle; the chosen color persists across pixels until
			// Duration triggers a redraw.
			int randRange = random.Next(randomMax);
			double mix = this.Amount9 / 100.0;
			// The colors start as copies of the primary color, so they keep its alpha and only RGB
			// is replaced.
			ColorBgra orange = this.EnvironmentParameters.PrimaryColor;

			ColorBgra green = orange;
			ColorBgra purple = orange;
			ColorBgra black = orange;
			orange.R = 255;
			orange.G = 102;
			orange.B = 51;
			green.R = 102;
			green.G = 221;
			green.B = 85;
			purple.R = 136;
			purple.G = 00;
			purple.B = 170;
			black.R = 00;
			black.G = 00;
			black.B = 00;

			// Mask mode uses no randomness. A pixel whose average exceeds Color variation takes
			// the color of its strictly largest channel, e.g. (200,100,50) averages 116 and turns
			// orange, while ties such as (200,200,0) and dark pixels become black. It returns
			// before the noise loop.
			if (this.Amount7)
			{
				for (int y = rect.Top; y < rect.Bottom; y++)
				{
					for (int x = rect.Left; x < rect.Right; x++)
					{
						ColorBgra pixel;
						ColorBgra pixel2 = src[x, y];
						int r = pixel2.R;
						int g = pixel2.G;
						int b = pixel2.B;
						int intensity = (r + g + b) / 3;

						if (intensity > this.Amount5 && r > g && r > b)
						{
							pixel = orange;
						}
						else
						{
							if (intensity > this.Amount5 && g > r && g > b)
							{
								pixel = green;
							}
							else
							{
								if (intensity > this.Amount5 && b > r && b > g)
								{
									pixel = purple;
								}
								else
								{
									pixel = black;
								}
							}
						}
						if (this.Amount9 < 100)
						{

							dst[x, y] = EffectMix(pixel, pixel2, mix);
						}
						else
						{
							dst[x, y] = pixel;
						}
					}
				}
				return;
			}

			for (int y = rect.Top; y < rect.Bottom; y++)
			{
				for (int x = rect.Left; x < rect.Right; x++)
				{
					ColorBgra pixel;
					// Next(n) yields 0..n-1, so a new color is drawn with chance 1/n per pixel.
					// Duration 0 or 1 redraws at every pixel, and larger values give longer runs
					// along rows that carry over into the next row.
					if (random.Next(this.Amount8) < 1)
					{
						randRange = random.Next(randomMax);
					}
					if (randRange < treshold1)
					{
						pixel = orange;
					}
					else
					{
						if (randRange < treshold2)
						{
							pixel = green;
						}
						else
						{
							if (randRange < treshold3)
							{
								pixel = purple;
							}
							else
							{
								pixel = black;
							}
						}
					}
					// Only colored draws are jittered: one offset in [-Amount5, Amount5) is added
					// to all three channels, each then clamped.
					if (randRange < treshold3 && this.Amount5 > 0)
					{
						int randcol = random.Next(2 * this.Amount5) - this.Amount5;
						pixel = ColorBgra.FromBgr(CTB(pixel.B + randcol), CTB(pixel.G + randcol), CTB(pixel.R + randcol));
					}

					// Merge: where the source's dominant channel matches the drawn color, the two
					// are averaged; otherwise the source's gray is used. Black draws are left
					// unchanged.
					if (this.Amount6)
					{
						ColorBgra pixel2 = src[x, y];
						int r = pixel2.R;
						int g = pixel2.G;
						int b = pixel2.B;
						byte c = CTB((r + g + b) / 3);

						if (randRange < treshold1)			//			Orange
						{
							if (r > g && r > b)
							{
								pixel = ColorBgra.FromBgr(CTB((b + pixel.B) / 2), CTB((g + pixel.G) / 2), CTB((r + pixel.R) / 2));
							}
							else
							{
								pixel = ColorBgra.FromBgr(c, c, c);
							}
						}
						else
						{
							if (randRange < treshold2)			//			Green
							{
								if (g > r && g > b)
								{
									pixel = ColorBgra.FromBgr(CTB((b + pixel.B) / 2), CTB((g + pixel.G) / 2), CTB((r + pixel.R) / 2));
								}
								else
								{
									pixel = ColorBgra.FromBgr(c, c, c);
								}
							}
							else
							{
								if (randRange < treshold3)		//			Purple
								{
									if (b > r && b > g)
									{
										pixel = ColorBgra.FromBgr(CTB((b + pixel.B) / 2), CTB((g + pixel.G) / 2), CTB((r + pixel.R) / 2));
									}
									else
									{
										pixel = ColorBgra.FromBgr(c, c, c);
									}
								}
							}
						}
					}

					// Effect Mix below 100 blends back toward the source; at 100 the pixel is
					// written directly.
					if (this.Amount9 < 100)
					{
						dst[x, y] = EffectMix(pixel, src[x, y], mix);
					}
					else
					{
						dst[x, y] = pixel;
					}

				}
			}

		}
	}
}
