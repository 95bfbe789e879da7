/*
 * Implements a Paint.NET distortion effect that shifts each pixel along sine and cosine waves,
 * wraps the shifted coordinates back into the selection bounds, and samples the source bilinearly.
 * OnCreatePropertyCollection defines eleven settings and their ranges, OnCreateConfigUI labels
 * them, and OnSetRenderInfo copies the chosen values into instance fields. OnRender then hands
 * each rectangle in its slice to Render, which reads those fields. Render can average several
 * sub-pixel samples for antialiasing and blends the result with the original pixel through
 * EffectMix. PluginSupportInfo supplies plugin metadata, mostly read from the assembly's
 * attributes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.Threading;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace DistortingMirrorEffect
{
	public class PluginSupportInfo : IPluginSupportInfo
	{
		public string Author
		{
			get
			{
				return "2011 Sam Example";
			}
		}

		public string Copyright
		{
			get
			{
				// Indexing [0] throws IndexOutOfRangeException if the assembly has no
				// AssemblyCopyrightAttribute; DisplayName below has the same requirement for
				// AssemblyProductAttribute.
				return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
			}
		}

		public string DisplayName
		{
			get
			{
				return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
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
	/// Ties the effect to PluginSupportInfo so the host can show the metadata above for this
	/// plugin.
	/// </summary>
	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "DistortingMirror")]
	public class DistortingMirrorEffectPlugin : PropertyBasedEffect
	{
		public static string StaticName
		{
			get
			{
				return "Distorting mirror";
			}
		}

		public static Image StaticIcon
		{
			get
			{
				// Loads the icon from a manifest resource named relative to this type's namespace;
				// the constructor throws if no such resource is embedded.
				return new Bitmap(typeof(DistortingMirrorEffectPlugin), "Distorting Mirror.png");
			}
		}

		/// <summary>
		/// Render compares these values as the byte effectMode: 0 displaces both axes, 1 only X, 2
		/// only Y.
		/// </summary>
		public enum Amount8Options
		{
			Amount8Option1 = 0,
			Amount8Option2 = 1,
			Amount8Option3 = 2,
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
		}

		public DistortingMirrorEffectPlugin() :
			base(StaticName, StaticIcon, SubmenuNames.Distort, EffectFlags.Configurable)
		{
		}


		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();

			// The wave amounts scale (sin - cos), which ranges over about ±1.41, so the default of
			// 10 shifts a pixel by up to about 14 pixels.
			props.Add(new DoubleProperty(PropertyNames.Amount1, 10, -500, 500));
			props.Add(new DoubleProperty(PropertyNames.Amount2, 10, -500, 500));
			// The minimum of 1 keeps the divisions that compute wavesperx and wavespery in Render
			// from dividing by zero.
			props.Add(new Int32Property(PropertyNames.Amount3, 1, 1, 500));
			props.Add(new Int32Property(PropertyNames.Amount4, 1, 1, 500));
			props.Add(new DoubleProperty(PropertyNames.Amount5, 0, -500, 500));
			props.Add(new DoubleProperty(PropertyNames.Amount6, 0, -500, 500));
			props.Add(new DoubleProperty(PropertyNames.Amount7, 45, -180, 180));
			props.Add(StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8, Amount8Options.Amount8Option1, false));
			props.Add(new BooleanProperty(PropertyNames.Amount9, true));
			// A percentage; only values below 100 make Render blend with the original pixel.
			props.Add(new Int32Property(PropertyNames.Amount10, 100, 0, 100));
			// 0 selects Render's single-sample path; any n above 0 averages n*n+1 sub-pixel
			// samples, so at most 26.
			props.Add(new Int32Property(PropertyNames.Amount11, 2, 0, 5));

			return new PropertyCollection(props);
		}

		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);

			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Wave X Amount");
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChange, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrement, 0.01);

			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Wave Y Amount");
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);

			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "X amount");
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Y amount");

			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "X variation");
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);

			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Y variation");
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.01);

			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Angle");
			configUI.SetPropertyControlType(PropertyNames.Amount7, PropertyControlType.AngleChooser);

			configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Mode");
			// Enum choices are renamed through the control itself, because SetPropertyControlValue
			// sets only per-property values.
			PropertyControlInfo mode_control = configUI.FindControlForPropertyName(PropertyNames.Amount8);
			mode_control.SetValueDisplayName(Amount8Options.Amount8Option1, "Both X,Y");
			mode_control.SetValueDisplayName(Amount8Options.Amount8Option2, "Waves X");
			mode_control.SetValueDisplayName(Amount8Options.Amount8Option3, "Waves Y");

			configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "Use variations");

			configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Effect Mix");

			configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "Quality (AntiAlias)");

			return configUI;
		}

		//variables declaration
		double Amount1 = 10;
		/// <summary>
		/// These fields repeat the property defaults and are overwritten in OnSetRenderInfo before
		/// rendering; Render only reads them.
		/// </summary>
		double Amount2 = 10;
		int Amount3 = 1;
		int Amount4 = 1;
		double Amount5;
		double Amount6;
		double Amount7 = 45;
		byte Amount8;
		bool Amount9 = true;
		int Amount10=100;
		int Amount11 = 2;
		public const double FULL_PI = 3.141592653589793;
		/// <summary>
		/// Equal to pi/180, so multiplying degrees by it gives radians: 45 degrees becomes about
		/// 0.785.
		/// </summary>
		public const double DEGR_PI = 0.017453292519943295;

		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			Amount1 = (newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1)).Value;
			Amount2 = (newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2)).Value;
			Amount3 = (newToken.GetProperty<Int32Property>(PropertyNames.Amount3)).Value;
			Amount4 = (newToken.GetProperty<Int32Property>(PropertyNames.Amount4)).Value;
			Amount5 = (newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5)).Value;
			Amount6 = (newToken.GetProperty<DoubleProperty>(PropertyNames.Amount6)).Value;
			Amount7 = (newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7)).Value;
			// The boxed enum value is unboxed to int first, then narrowed, giving 0, 1 or 2.
			Amount8 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount8).Value;
			Amount9 = (newToken.GetProperty<BooleanProperty>(PropertyNames.Amount9)).Value;
			Amount10 = (newToken.GetProperty<Int32Property>(PropertyNames.Amount10)).Value;
			Amount11 = (newToken.GetProperty<Int32Property>(PropertyNames.Amount11)).Value;

			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}



		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			// Add help button to effect UI
			props[ControlInfoPropertyNames.WindowHelpContent].Value = "Distorting mirror";
			base.OnCustomizeConfigUIWindowProperties(props);
		}


		/// <summary>
		/// Handles rects[startIndex] through rects[startIndex + length - 1].
		/// </summary>
		protected override void OnRender(Rectangle[] rects, int startIndex, int length)
		{
			if (length == 0) return;
			for (int i = startIndex; i < startIndex + length; ++i)
			{
				Render(DstArgs.Surface, SrcArgs.Surface, rects[i]);
			}
		}


		/// <summary>
		/// Linear blend of RGB only; alpha stays from dstpix. With intensity 0.75, R values 200 and
		/// 100 give 150 + 25 = 175. The byte cast truncates fractions.
		/// </summary>
		private ColorBgra EffectMix(ColorBgra dstpix, ColorBgra srcpix, double intensity)
		{
			dstpix.R = (byte)(dstpix.R * intensity + (1 - intensity) * srcpix.R);
			dstpix.G = (byte)(dstpix.G * intensity + (1 - intensity) * srcpix.G);
			dstpix.B = (byte)(dstpix.B * intensity + (1 - intensity) * srcpix.B);

			return dstpix;
		}


		void Render(Surface dst, Surface src, Rectangle rect)
		{

			// The selection's bounding box serves as the wrap area for displaced coordinates and
			// as the range that antialiasing samples must fall in; the max values below are
			// inclusive, hence the -1.
			Rectangle selectionBounds = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

			float amount1 = (float)Amount1;
			float amount2 = (float)Amount2;

			float angle = (float)(Amount7 * DEGR_PI);

			int xMin = selectionBounds.Left;
			int xMax = selectionBounds.Right - 1;
			int yMin = selectionBounds.Top;
			int yMax = selectionBounds.Bottom-1;

			float selectionWidth = (float)(selectionBounds.Right - selectionBounds.Left);
			float selectionHeight = (float)(selectionBounds.Bottom - selectionBounds.Top);	
	
			// Dividing a coordinate by this adds roughly Amount3 degrees of phase across the full
			// width: width 400 with Amount3 = 2 gives 200, so x = 400 adds 2 degrees.
			float wavesperx = selectionWidth / Amount3;
			float wavespery = selectionHeight / Amount4;
	

			// The variations are percentages: 5 becomes 0.05 pixels of extra amplitude per pixel
			// of position.
			float factorx = (float)Amount5/100f;
			float factory = (float)Amount6/100f;

			int xPos = 0;
			int yPos = 0;
			double xSin;
			double yCos;
			byte effectMode = Amount8;

			int v, g, b, a;
			double intensity = Amount10 / 100d;
			ColorBgra pix;

			int anti = Amount11;
			// With anti = 2 there are 5 samples; the loop below gives X offsets 0, 0.4, 0.8, 0.2,
			// 0.6 and Y offsets 0, 0.2, 0.4, 0.6, 0.8, spreading them over the pixel.
			int samples = anti * anti + 1;
			PointF[] sampleSpots = new PointF[samples];

			for (int i = 0; i < samples; ++i)
			{
				double xOffset = ((double)i * (double)anti) / (double)samples;
				double yOffset = ((double)i) / (double)samples;
				// Keeps only the fractional part, so X offsets stay inside [0, 1).
				xOffset -= (int)xOffset;
				sampleSpots[i] = new PointF((float)xOffset, (float)yOffset);
			}

			for (int y = rect.Top; y < rect.Bottom; ++y)
			{
				// Amplitude grows with the row: Amount2 = 10, factory = 0.05, y = 100 gives 15.
				// When the condition is false, amount2 keeps its last value.
				if (factory != 0 && Amount9) amount2 = (float)Amount2 + y * factory;

				for (int x = rect.Left; x < rect.Right; ++x)
				{

					if (anti <= 0)
					{

						if (factorx != 0 && Amount9) amount1 = (float)Amount1 + x * factorx;

						// The first term is in degrees and converted, while angle is already in
						// radians, so the Angle setting only shifts the wave's phase.
						xSin = Math.Sin((x + y / wavespery) * DEGR_PI + angle);
						yCos = Math.Cos((y + x / wavesperx) * DEGR_PI + angle);

						// Adding 0.5 before the int cast rounds non-negative values to the nearest
						// pixel.
						xPos = (int)(0.5f + x + amount1 * xSin - amount1 * yCos);
						yPos = (int)(0.5f + y - amount2 * xSin + amount2 * yCos);

						// Wraps into the selection: with xMin 0 and width 100, -3 gives (-3 % 100
						// + 100) % 100 = 97, and 105 gives 5. The extra + width is needed because
						// C# % keeps the sign of a negative operand.
						if (xPos < xMin || xPos > xMax) xPos = (((((xPos - xMin) % (int)selectionWidth) + (int)selectionWidth) % (int)selectionWidth) + xMin);
						if (yPos < yMin || yPos > yMax) yPos = (((((yPos - yMin) % (int)selectionHeight) + (int)selectionHeight) % (int)selectionHeight) + yMin);

						// Modes 1 and 2 keep the undisplaced coordinate on one axis, so waves move
						// pixels only along the other; any mode other than 0 or 1 takes the last
						// branch.
						if (effectMode == 0)
						{
							pix = src.GetBilinearSample((float)xPos, (float)yPos);
						}
						else if (effectMode == 1)
						{
							pix = src.GetBilinearSample((float)xPos, (float)y);
						}
						else
						{
							pix = src.GetBilinearSample((float)x, (float)yPos);
						}
				
						// A fully transparent sample is replaced by the source pixel at the same
						// spot, so transparent areas pulled into view don't punch holes.
						if (pix.A == 0) pix = src[x, y];
						if (Amount10 < 100) dst[x, y] = EffectMix(pix, src[x, y], intensity);
						else dst[x, y] = pix;
					}
					else
					{
						// b accumulates red and v blue; they are written back to R and B below, so
						// the channels stay matched.
						v = 0; g = 0; b = 0; a = 0;
						int count = 0;
						// Preset to the source pixel so that, if no sample lands inside the
						// selection, the output is the unchanged source.
						pix = src[x, y];

						foreach (PointF pt in sampleSpots)
						{
							// The 0.5 moves each sample toward the pixel's centre before the
							// offset table spreads it.
							float xSample = (float)(pt.X + x + 0.5);
							float ySample = (float)(pt.Y + y + 0.5);

							// Samples that fall outside the selection bounds are skipped and don't
							// count toward the average.
							if (xSample >= xMin && xSample <= xMax && ySample >= yMin && ySample <= yMax)
							{
								count = count + 1;
						
								if (factorx != 0 && Amount9) amount1 = (float)Amount1 + xSample * factorx;

								xSin = Math.Sin((xSample + ySample / wavespery) * DEGR_PI + angle);
								yCos = Math.Cos((ySample + xSample / wavesperx) * DEGR_PI + angle);
								xPos = (int)(0.5f + xSample + amount1 * xSin - amount1 * yCos);
								yPos = (int)(0.5f + ySample - amount2 * xSin + amount2 * yCos);

								if (xPos < xMin || xPos > xMax) xPos = (((((xPos - xMin) % (int)selectionWidth) + (int)selectionWidth) % (int)selectionWidth) + xMin);
								if (yPos < yMin || yPos > yMax) yPos = (((((yPos - yMin) % (int)selectionHeight) + (int)selectionHeight) % (int)selectionHeight) + yMin);

								if (effectMode == 0)
								{
									pix = src.GetBilinearSample((float)xPos, (float)yPos);
								}
								else if (effectMode == 1)
								{
									// In this mode the row is the pixel's own y, not the sample's,
									// so sub-pixel Y offsets don't affect the result.
									pix = src.GetBilinearSample((float)xPos, (float)y);
								}
								else
								{
									pix = src.GetBilinearSample((float)x, (float)yPos);
								}

								if (pix.A == 0) pix = src[x, y];
								b = b + pix.R;
								g = g + pix.G;
								v = v + pix.B;
								a = a + pix.A;
							}
						}

						// Integer division truncates each channel average; when count is 0, pix
						// still holds the preset source pixel.
						if (count != 0)
						{
							pix.R = (byte)(b / count);
							pix.G = (byte)(g / count);
							pix.B = (byte)(v / count);
							pix.A = (byte)(a / count);
						}
					
						if (Amount10 < 100) dst[x, y] = EffectMix(pix, src[x, y], intensity);
						else dst[x, y] = pix;
					}
				}
			}

		}
	}
}
