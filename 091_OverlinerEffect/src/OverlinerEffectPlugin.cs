/*
 * A Paint.NET effect that marks colour edges: each pixel is compared with up to four neighbours,
 * edge pixels can be repainted in a dark or light colour, and other pixels are kept, blurred with
 * a weighted 3x3 kernel or replaced by a background colour. OnCreatePropertyCollection and
 * OnCreateConfigUI define and label the settings, and OnSetRenderInfo copies the chosen values
 * into the Amount fields before rendering. OnRender passes each rectangle to Render, which reads
 * those fields and calls TestChanel and ColorBreak per neighbour, then EffectMix to blend toward
 * the source. PluginSupportInfo supplies the effect's metadata, mostly from assembly attributes.
 */
using System;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace OverlinerEffect
{
	/// <summary>
	/// Metadata object named by the PluginSupportInfo attribute on the effect class; all but Author
	/// and WebsiteUri come from the assembly at run time.
	/// </summary>
	public class PluginSupportInfo : IPluginSupportInfo
	{
		public string Author
		{
			get
			{
				return "2010 Sample Author";
			}
		}

		public string Copyright
		{
			get
			{
				// Takes the first AssemblyCopyrightAttribute on the assembly, so the assembly must
				// carry one for this getter to return.
				return ((AssemblyCopyrightAttribute)base.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
			}
		}

		public string DisplayName
		{
			get
			{
				return ((AssemblyProductAttribute)base.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
			}
		}		

		public System.Version Version
		{
			get
			{
				return base.GetType().Assembly.GetName().Version;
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

	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Overliner")]
	public class OverlinerEffectPlugin : PropertyBasedEffect
	{
		public static string StaticName
		{
			get
			{
				return "Overliner";
			}
		}
		
		public static Image StaticIcon
		{
			get
			{
				// Loads the embedded resource named overliner.png, looked up in the namespace of
				// OverlinerEffectPlugin; a new Bitmap is built on every read.
				return new Bitmap(typeof(OverlinerEffectPlugin), "overliner.png");
			}
		}

		public enum PropertyNames
		{
			Amount1,
			Amount2,
			Amount3,
			Amount4,
			Amount5,
			Amount6,
			Amount7,
			Amount8,
			Amount9,
			Amount10,
			Amount11,
			Amount12,
			Amount13,
			Amount14,
			Amount15,
			Amount16,
			Amount17
		}

		/// <summary>
		/// Declaration order gives the values 0 to 3 that Render tests: 0 None, 1 blur with edges
		/// recoloured, 2 blur and edges left as found, 3 a dark/light threshold map.
		/// </summary>
		public enum Amount14Options
		{
			Amount14Option1,
			Amount14Option2,
			Amount14Option3,
			Amount14Option4
		}


		/// <summary>
		/// Defaults matching the property defaults; OnSetRenderInfo overwrites them all before any
		/// render.
		/// </summary>
		private int Amount1 = 60;
		private bool Amount2 = true;
		private bool Amount3 = false;
		private bool Amount4 = true;
		private bool Amount5 = true;
		private bool Amount6 = true;
		private bool Amount7 = true;
		private ColorBgra Amount8 = ColorBgra.FromBgr(0, 0, 0);
		private ColorBgra Amount9 = ColorBgra.FromBgr(255, 255, 255);
		private ColorBgra Amount10 = ColorBgra.FromBgr(128, 128, 128);
		private bool Amount11 = true;
		private bool Amount12 = true;
		private bool Amount13 = true;
		private byte Amount14 = 1;
		private int Amount15 = 100;
		private int Amount16 = 1;
		private int Amount17 = 2;

		/// <summary>
		/// Working colours rebuilt from Amount8 to Amount10 at the start of each Render call, so
		/// the optional swap never piles up across calls.
		/// </summary>
		private ColorBgra DarkColor;
		private ColorBgra LiteColor;
		private ColorBgra BackColor;	

		public OverlinerEffectPlugin()
			: base(OverlinerEffectPlugin.StaticName, OverlinerEffectPlugin.StaticIcon, SubmenuNames.Stylize, EffectFlags.Configurable)
		{
		}

		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> propertyList = new List<Property>();
			
			propertyList.Add(new Int32Property(PropertyNames.Amount1, 60, 0, 255));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount2, true));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount3, false));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount4, true));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount5, true));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount6, true));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount7, true));

			// Colours are stored as opaque 24-bit integers so they fit an Int32Property in
			// 0x000000 to 0xFFFFFF; alpha is forced to 255 and dropped here.
			int NewArgb = ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.PrimaryColor.B, 
				base.EnvironmentParameters.PrimaryColor.G, 
				base.EnvironmentParameters.PrimaryColor.R, 
				(byte)255));
			propertyList.Add(new Int32Property(PropertyNames.Amount8, NewArgb, 0x000000, 0xffffff));

			NewArgb = ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, 
				base.EnvironmentParameters.SecondaryColor.G, 
				base.EnvironmentParameters.SecondaryColor.R, 
				(byte)255));

			propertyList.Add(new Int32Property(PropertyNames.Amount9, NewArgb, 0x000000, 0xffffff));
			// Amount10 takes the same secondary-colour default as Amount9, since NewArgb still
			// holds that value.
			propertyList.Add(new Int32Property(PropertyNames.Amount10, NewArgb, 0x000000, 0xffffff));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount11, true));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount12, true));
			propertyList.Add(new BooleanProperty(PropertyNames.Amount13, true));

			// The list starts on Amount14Option1, which gives mode 0 in Render.
			propertyList.Add(StaticListChoiceProperty.CreateForEnum<Amount14Options>(PropertyNames.Amount14, Amount14Options.Amount14Option1, false));
			propertyList.Add(new Int32Property(PropertyNames.Amount15, 100, 0, 100));

			// Kernel weights allow negatives; with Amount16 = -1 and Amount17 = 8 the divisor
			// 8*(-1)+8 is 0 and Render skips the blur.
			propertyList.Add(new Int32Property(PropertyNames.Amount16, 1, -20, 20));
			propertyList.Add(new Int32Property(PropertyNames.Amount17, 2, -20, 20));
			
			return new PropertyCollection(propertyList);
		}

		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);
			
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Difference level");
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "Keep image");
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Switch colors");
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Check Up");
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Check Right");
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Check Down");
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "Check Left");

			configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Dark Color");
			configUI.SetPropertyControlType(PropertyNames.Amount8, PropertyControlType.ColorWheel);
			configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Light Color");
			configUI.SetPropertyControlType(PropertyNames.Amount9, PropertyControlType.ColorWheel);
			configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Background Color");
			configUI.SetPropertyControlType(PropertyNames.Amount10, PropertyControlType.ColorWheel);

			configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.Description, "Red");
			configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "Green");
			configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.Description, "Blue");

			configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, "Blur mode");
			// The list control is looked up so that each enum value gets a readable label.
			PropertyControlInfo listBox = configUI.FindControlForPropertyName(PropertyNames.Amount14);
			listBox.SetValueDisplayName(Amount14Options.Amount14Option1, "None");
			listBox.SetValueDisplayName(Amount14Options.Amount14Option2, "Blur w/liner");
			listBox.SetValueDisplayName(Amount14Options.Amount14Option3, "Blur only");
			listBox.SetValueDisplayName(Amount14Options.Amount14Option4, "Show Noise");

			configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, "Effect Mix");

			configUI.SetPropertyControlValue(PropertyNames.Amount16, ControlInfoPropertyNames.DisplayName, "Matrice 1");
			configUI.SetPropertyControlValue(PropertyNames.Amount17, ControlInfoPropertyNames.DisplayName, "Matrice 2");

			return configUI;
		}

		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			// Every setting is copied from the token into a field here, and Render reads only
			// those fields.
			Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
			Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
			Amount3 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount3).Value;
			Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
			Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
			Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
			Amount7 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
			// FromOpaqueInt32 restores a colour with alpha 255 from the stored 24-bit integer.
			Amount8 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value);
			Amount9 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value);
			Amount10 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount10).Value);
			Amount11 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount11).Value;
			Amount12 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount12).Value;
			Amount13 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount13).Value;
			// The choice value is an Amount14Options member; Convert.ToByte turns it into its
			// index 0 to 3.
			Amount14 = Convert.ToByte(newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount14).Value);
			Amount15 = newToken.GetProperty<Int32Property>(PropertyNames.Amount15).Value;
			Amount16 = newToken.GetProperty<Int32Property>(PropertyNames.Amount16).Value;
			Amount17 = newToken.GetProperty<Int32Property>(PropertyNames.Amount17).Value;

			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			props[ControlInfoPropertyNames.WindowTitle].Value = "Overliner";
			base.OnCustomizeConfigUIWindowProperties(props); 
		}

		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			// The framework may pass an empty range. Each rectangle in the range is rendered
			// independently, one at a time across threads, since Render resets and swaps the
			// shared colour fields.
			if (length == 0) return;
			for (int i = startIndex; i < startIndex + length; ++i)
			{
				lock (this)
				Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
			}
		}

		private void Render(Surface dst, Surface src, Rectangle rect)
		{
			// Neighbour rows and columns are clamped to the selection's bounding box, not to the
			// rectangle being rendered.
			Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
			DarkColor = Amount8;
			LiteColor = Amount9;
			BackColor = Amount10;
			ColorBgra rowpixel, Pixel;
			bool rowcolor;
			// Amount15 = 25 gives 0.25, the share of the effect result in EffectMix.
			double Intensity = Amount15 / 100.0;

			// Switch colours swaps the working dark and light colours, so edges darker than a
			// neighbour get the light colour.
			if (Amount3)
			{
				rowpixel = DarkColor;
				DarkColor = LiteColor;
				LiteColor = rowpixel;
			}

			// This is the divisor for the 3x3 blur: eight neighbours are weighted by Amount16 and
			// the centre by Amount17. With the defaults 1 and 2 it is 1*8+2 = 10. When it is 0,
			// the blur is skipped so there is no division by zero.
			float Matrice = Amount16 * 8 + Amount17;

			for (int y = rect.Top; y < rect.Bottom; ++y)
			{
				// On the selection's top row curr equals y, so the up test compares the pixel with
				// itself, giving a difference of 0 and no edge; next clamps the same way on the
				// bottom row.
				int curr = y - 1;
				if (curr < selection.Top)
				{
					curr = selection.Top;
				}
				int next = y + 1;
				if (next >= selection.Bottom)
				{
					next = (selection.Bottom - 1);
				}

				for (int x = rect.Left; x < rect.Right; ++x)
				{
					rowpixel = src[x, y];
					rowcolor = false;
					// The up neighbour is masked before the Amount4 test, but it is only used when
					// Amount4 is set.
					Pixel = TestChanel(src[x, curr], rowpixel);

					if (Amount4 && !rowcolor)
					{
						// Each later direction runs only while no edge has been found, so the
						// first neighbour over the threshold decides the pixel, in the order up,
						// down, left, right.
						rowpixel = ColorBreak(rowpixel, Pixel, ref rowcolor);
					}
					
					if (Amount6 && !rowcolor)
					{
						Pixel = TestChanel(src[x, next], rowpixel);
						rowpixel = ColorBreak(rowpixel, Pixel, ref rowcolor);
					}
					
					// Left and right use an x bounds check instead of clamping, so on the
					// selection's edge columns those directions are skipped.
					if (Amount7 && !rowcolor && x > selection.Left)
					{
						Pixel = TestChanel(src[(x - 1), y], rowpixel);
						rowpixel = ColorBreak(rowpixel, Pixel, ref rowcolor);
					}

					if (Amount5 && !rowcolor && x < (selection.Right - 1))
					{
						Pixel = TestChanel(src[(x + 1), y], rowpixel);
						rowpixel = ColorBreak(rowpixel, Pixel, ref rowcolor);
					}

					// A non-edge pixel becomes the background colour when Keep image is off;
					// otherwise it keeps its source value or is blurred.
					if(!rowcolor && Amount2==false)
					{
						rowpixel = BackColor;
					}
				if(!rowcolor && Amount2)			
				{
				// Modes 1, 2 and 3 all blur non-edge pixels. With weights 1 and 2 over a flat area
				// of R = 100, the sum is 8*100 + 2*100 = 1000, and 1000 / 10 gives 100 again.
				if (Amount14 > 0 && Matrice != 0)
					{
						// Edge columns are clamped to the selection, so the kernel reuses the
						// border pixel there.
						int colUp = (x - 1);
						if (colUp < selection.Left)
						{
							colUp = selection.Left;
						}

						int colDown = (x + 1);
						if (colDown >= selection.Right)
						{
							colDown = (selection.Right - 1);
						}
						// Sums stay within int: at most 255 * 20 * 9 = 45900 in size per channel,
						// and negative weights can make them negative, which ClampToByte brings to
						// 0.
						int totRed = 0, totGreen = 0, totBlue = 0;
						totRed += src[colUp, curr].R * Amount16;
						totGreen += src[colUp, curr].G * Amount16;
						totBlue += src[colUp, curr].B * Amount16;
						totRed += src[x, curr].R * Amount16;
						totGreen += src[x, curr].G * Amount16;
						totBlue += src[x, curr].B * Amount16;
						totRed += src[colDown, curr].R * Amount16;
						totGreen += src[colDown, curr].G * Amount16;
						totBlue += src[colDown, curr].B * Amount16;

						totRed += src[colUp, y].R * Amount16;
						totGreen += src[colUp, y].G * Amount16;
						totBlue += src[colUp, y].B * Amount16;
						totRed += src[x, y].R * Amount17;
						totGreen += src[x, y].G * Amount17;
						totBlue += src[x, y].B * Amount17;
						totRed += src[colDown, y].R * Amount16;
						totGreen += src[colDown, y].G * Amount16;
						totBlue += src[colDown, y].B * Amount16;

						totRed += src[colUp, next].R * Amount16;
						totGreen += src[colUp, next].G * Amount16;
						totBlue += src[colUp, next].B * Amount16;
						totRed += src[x, next].R * Amount16;
						totGreen += src[x, next].G * Amount16;
						totBlue += src[x, next].B * Amount16;
						totRed += src[colDown, next].R * Amount16;
						totGreen += src[colDown, next].G * Amount16;
						totBlue += src[colDown, next].B * Amount16;

						// The weighted sum is divided by Matrice and clamped to a byte, and only the
						// colour channels are written. Alpha stays as in the source pixel.
						rowpixel.R = Utility.ClampToByte(totRed / Matrice);
						rowpixel.G = Utility.ClampToByte(totGreen / Matrice);
						rowpixel.B = Utility.ClampToByte(totBlue / Matrice);
						
					}
				}

					// Mode 3 replaces every pixel, edge or not, with DarkColor or LiteColor by
					// comparing the result so far with the masked source pixel. Channels left out
					// of the comparison take rowpixel's value and so add 0 to the difference.
					if (Amount14 == 3)
					{
						Pixel = TestChanel(src[x, y], rowpixel);
						int tDiff = Math.Abs((int)(rowpixel.R - Pixel.R)) + Math.Abs((int)(rowpixel.G - Pixel.G)) + Math.Abs((int)(rowpixel.B - Pixel.B));
						if (tDiff <= Amount1)
						{
							rowpixel = DarkColor;
						}
						else
						{
							rowpixel = LiteColor;
						}
					}


					// Below 100 the result is blended toward the source; at 100 it is written as
					// is.
					if (Amount15 < 100)
					{
						dst[x, y] = EffectMix(rowpixel, src[x, y], Intensity);
					}
					else
					{
						dst[x, y] = rowpixel;
					}
				}
			}
		}

		/// <summary>
		/// Linear blend per colour channel, truncated by the byte cast. With intensity 0.25, effect
		/// R 200 and source R 100: 50 + 75 = 125. Alpha comes from dstpix.
		/// </summary>
		private ColorBgra EffectMix(ColorBgra dstpix, ColorBgra srcpix, double intensity)
		{
			dstpix.R = (byte)((double)dstpix.R * intensity + (1.0d - intensity) * srcpix.R);
			dstpix.G = (byte)((double)dstpix.G * intensity + (1.0d - intensity) * srcpix.G);
			dstpix.B = (byte)((double)dstpix.B * intensity + (1.0d - intensity) * srcpix.B);
			return dstpix;
		}

		/// <summary>
		/// Channels turned off among Red, Green and Blue are copied from cur into pix, so they
		/// match and add nothing to any sum of differences.
		/// </summary>
		private ColorBgra TestChanel(ColorBgra pix, ColorBgra cur)
		{
			if(!Amount11)pix.R = cur.R;
			if(!Amount12)pix.G = cur.G;
			if(!Amount13)pix.B = cur.B;
			return pix;
		}

		/// <summary>
		/// Returns CurrPixel recoloured or unchanged, and sets bord when the sum of absolute
		/// channel differences is above Amount1. With Amount1 = 60, (100,100,100) against
		/// (130,130,130) gives 90, an edge.
		/// </summary>
		private ColorBgra ColorBreak(ColorBgra CurrPixel, ColorBgra TempPixel, ref bool bord)
		{
			int tDiff = Math.Abs((int)(CurrPixel.R - TempPixel.R)) + Math.Abs((int)(CurrPixel.G - TempPixel.G)) + Math.Abs((int)(CurrPixel.B - TempPixel.B));

			if (tDiff > Amount1)
			{
				bord = true;
				
				// Only modes 0 and 1 recolour an edge: a pixel whose channel sum is below the
				// neighbour's gets DarkColor, and one that is equal or above gets LiteColor. In
				// the example above 300 < 390, so it turns dark. Modes 2 and 3 mark the edge but
				// leave the pixel as it is.
				if (Amount14 < 2)
				{
					int T = (int)(CurrPixel.R + CurrPixel.G + CurrPixel.B);
					int P = (int)(TempPixel.R + TempPixel.G + TempPixel.B);

					if (T < P)
					{
						CurrPixel = DarkColor;
					}
					else
					{
						CurrPixel = LiteColor;
					}
				}
			}
			return CurrPixel;
		}
	}
}
