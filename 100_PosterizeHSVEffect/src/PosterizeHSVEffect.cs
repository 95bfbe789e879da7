/*
 * Posterizes the image in HSV space as a Paint.NET adjustment. Each pixel is converted to hue,
 * saturation and value, and the hue picks one of six 60-degree regions; an adjustable angle shifts
 * where the regions start. Each component that is switched on is then rounded to that region's
 * number of levels. Gray pixels skip the hue and saturation steps and use a separate gray value
 * level count. OnSetRenderInfo copies the dialog settings into fields, and OnRender then reads
 * them for each rectangle it is given.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;

namespace PosterizeHSVEffect 
{ 
	/// <summary>
	/// Supplies the plugin metadata the host shows, reading most of it from attributes and the
	/// version of the plugin's own assembly.
	/// </summary>
	public class PluginSupportInfo : IPluginSupportInfo 
	{ 
		public string Author 
		{ 
			get 
			{ 
	    			return "valtaZo"; 
			} 
		}

		/// <summary>
		/// Assumes the assembly carries an AssemblyCopyrightAttribute; indexing element 0 of an
		/// empty attribute array would throw. DisplayName below relies on AssemblyProductAttribute
		/// in the same way.
		/// </summary>
		public string Copyright
		{
			get { return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
		}

		public string DisplayName 
		{ 
			get 
			{ 
				return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; 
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
				return new Uri("http://www.getpaint.net/redirect/plugins.html");
			} 
		}
	} 
	
	/// <summary>
	/// Registered under Adjustments. Every setting lives in the Amount fields, which are filled
	/// before rendering and are only read while pixels are processed.
	/// </summary>
	[EffectCategory(EffectCategory.Adjustment)]
	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="PosterizeHSV")]
	public class PosterizeHSVEffectPlugin : PropertyBasedEffect
	{
            public static string StaticName 
            {
                get 
                {
			return "Posterize HSV"; 
                }
            }

            /// <summary>
            /// Loads the icon as a resource embedded in the assembly, scoped to this type's
            /// namespace, and builds a new Bitmap on each call.
            /// </summary>
            public static Image StaticIcon 
            {
                get 
                {
			return new Bitmap(typeof(PosterizeHSVEffectPlugin), "PosterizeHSV.png");
                }
            }

            /// <summary>
            /// Configurable makes the host open the dialog built by OnCreateConfigUI before
            /// applying the effect.
            /// </summary>
            public PosterizeHSVEffectPlugin()
                : base(StaticName, StaticIcon, null, EffectFlags.Configurable) 
            {
            }

		/// <summary>
		/// Level counts, grouped as hue (2 to 8), saturation (10 to 16) and value (18 to 25).
		/// Within each group the first is the minimum and the rest follow the region order red,
		/// yellow, green, cyan, blue, magenta. The value group has an extra count, 19, used for
		/// gray pixels.
		/// </summary>
		private int Amount2 = 2;
		private int Amount3 = 2; 
		private int Amount4 = 2;
		private int Amount5 = 2;
		private int Amount6 = 2;
		private int Amount7 = 2;
		private int Amount8 = 2;
		private int Amount10 = 2;
		private int Amount11 = 2;
		private int Amount12 = 2;
		private int Amount13 = 2;
		private int Amount14 = 2;
		private int Amount15 = 2;
		private int Amount16 = 2;
		private int Amount18 = 2;
		private int Amount19 = 2;
		private int Amount20 = 2;
		private int Amount21 = 2;
		private int Amount22 = 2;
		private int Amount23 = 2;
		private int Amount24 = 2;
		private int Amount25 = 2;
		/// <summary>
		/// Switches for posterizing hue, saturation and value; when all three are off, pixels only
		/// make an RGB to HSV to RGB round trip.
		/// </summary>
		private bool Amount1 = false;
		private bool Amount9 = false;
		private bool Amount17 = false;
		/// <summary>
		/// Region offset angle in degrees, limited to -30 to 30 by its property.
		/// </summary>
		private int Amount26 = 0;

		/// <summary>
		/// Six hue regions, each covering a sixth of the normalized hue circle [0, 1);
		/// hueRangeRecip converts a hue into a region index.
		/// </summary>
		private const double hueRangeRecip = 6.0;
		private const double hueRange = 1.0 / 6.0;

		/// <summary>
		/// Property keys. Their names must match the properties created and read below, because
		/// lookups go through these enum values.
		/// </summary>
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
			Amount17,
			Amount18,
			Amount19,
			Amount20,
			Amount21,
			Amount22,
			Amount23,
			Amount24,
			Amount25,
			Amount26
		}

		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();

			props.Add(new BooleanProperty(PropertyNames.Amount1, false));
			// A minimum of 2 keeps every levels-minus-one divisor in Render at 1 or more, so the
			// reciprocals there never divide by zero.
			props.Add(new Int32Property(PropertyNames.Amount2, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount3, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount4, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount5, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount6, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount7, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount8, 2, 2, 255));
			props.Add(new BooleanProperty(PropertyNames.Amount9, false));
			props.Add(new Int32Property(PropertyNames.Amount10, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount11, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount12, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount13, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount14, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount15, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount16, 2, 2, 255));
			props.Add(new BooleanProperty(PropertyNames.Amount17, false));
			props.Add(new Int32Property(PropertyNames.Amount18, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount19, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount20, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount21, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount22, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount23, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount24, 2, 2, 255));
			props.Add(new Int32Property(PropertyNames.Amount25, 2, 2, 255));
			// Plus or minus 30 degrees is half a region. This keeps the shifted hue within one
			// wrap, so the region index stays between 0 and 5.
			props.Add(new Int32Property(PropertyNames.Amount26, 0, -30, 30));

			return new PropertyCollection(props);
		}

		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);

			// The checkboxes get an empty label, and their text is supplied through Description
			// instead.
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.Description, "Posterize Hue");
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Minimum Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Red Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Yellow Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Green Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Cyan Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Blue Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Magenta Hue Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "Posterize Saturation");
			configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Minimum Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "Red Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, "Yellow Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "Green Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, "Cyan Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, "Blue Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount16, ControlInfoPropertyNames.DisplayName, "Magenta Saturation Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount17, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount17, ControlInfoPropertyNames.Description, "Posterize Value");
			configUI.SetPropertyControlValue(PropertyNames.Amount18, ControlInfoPropertyNames.DisplayName, "Minimum Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount19, ControlInfoPropertyNames.DisplayName, "Gray Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount20, ControlInfoPropertyNames.DisplayName, "Red Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount21, ControlInfoPropertyNames.DisplayName, "Yellow Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount22, ControlInfoPropertyNames.DisplayName, "Green Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount23, ControlInfoPropertyNames.DisplayName, "Cyan Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount24, ControlInfoPropertyNames.DisplayName, "Blue Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount25, ControlInfoPropertyNames.DisplayName, "Magenta Value Levels");
			configUI.SetPropertyControlValue(PropertyNames.Amount26, ControlInfoPropertyNames.DisplayName, "Region Offset Angle");
			return configUI;
		}

		/// <summary>
		/// The values are copied into fields here because Render reads only the fields. Any
		/// property added must also be read here, or it keeps its initializer value.
		/// </summary>
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			Amount1 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
			Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
			Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
			Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
			Amount5 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value;
			Amount6 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value;
			Amount7 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount7)).Value;
			Amount8 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount8)).Value;
			Amount9 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount9)).Value;
			Amount10 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount10)).Value;
			Amount11 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount11)).Value;
			Amount12 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount12)).Value;
			Amount13 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount13)).Value;
			Amount14 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount14)).Value;
			Amount15 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount15)).Value;
			Amount16 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount16)).Value;
			Amount17 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount17)).Value;
			Amount18 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount18)).Value;
			Amount19 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount19)).Value;
			Amount20 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount20)).Value;
			Amount21 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount21)).Value;
			Amount22 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount22)).Value;
			Amount23 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount23)).Value;
			Amount24 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount24)).Value;
			Amount25 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount25)).Value;
			Amount26 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount26)).Value;
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			// Renders each rectangle from startIndex for length entries; each one is processed
			// independently from source to destination.
			if (length == 0) return;
			for (int i = startIndex; i < startIndex + length; ++i)
			{
				Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
			}
		}

		/// <summary>
		/// Computes per-region quantization steps once per rectangle, then posterizes each pixel of
		/// rect from src into dst.
		/// </summary>
		void Render(Surface dst, Surface src, Rectangle rect)
		{
			Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

			bool bPosterize1 = Amount1;
			bool bPosterize2 = Amount9;
			bool bPosterize3 = Amount17;

			int hLevels_0 = Amount2;
			int sLevels_0 = Amount10;
			int vLevels_0 = Amount18;
			int vLevels_1 = Amount19;

			// Index i in each array is hue region i: 0 red, 1 yellow, 2 green, 3 cyan, 4 blue, 5
			// magenta.
			int[] hLevels = new int[] { Amount3, Amount4, Amount5, Amount6, Amount7, Amount8 };
			int[] sLevels = new int[] { Amount11, Amount12, Amount13, Amount14, Amount15, Amount16 };
			int[] vLevels = new int[] { Amount20, Amount21, Amount22, Amount23, Amount24, Amount25 };
			int iHueOffset = Amount26;
			// Shifts hues so the regions are centred on the primaries. With an angle of 0 the
			// shift is 1/12, so a hue of 0.95 becomes 1.033, wraps to 0.033 and lands in region 0
			// (red). With 30 the shift is 0 and the regions start exactly at each primary.
			double dHueOffset = (hueRange / 2.0) - iHueOffset / 360.0;

			// Raises every per-region count to at least its group's minimum, so the minimum slider
			// acts as a floor.
			for (int i = 0; i < 6; ++i)
			{
				hLevels[i] = (hLevels_0 > hLevels[i]) ? hLevels_0 : hLevels[i];
				sLevels[i] = (sLevels_0 > sLevels[i]) ? sLevels_0 : sLevels[i];
				vLevels[i] = (vLevels_0 > vLevels[i]) ? vLevels_0 : vLevels[i];
			}
			// The gray level count obeys the value minimum too.
			vLevels_1 = (vLevels_0 > vLevels_1) ? vLevels_0 : vLevels_1;

			double[] hueRecips = new double[6];
			double[] hues = new double[6];
			double[] satRecips = new double[6];
			double[] sats = new double[6];
			double[] valRecips = new double[6];
			double[] vals = new double[6];

			// Gray pixels are quantized on their own level count: with 3 levels vals1 is 2, giving
			// V in {0, 0.5, 1}.
			double vals1 = (double)(vLevels_1 - 1);
			double vals1Recip = 1.0 / vals1;

			for (int i = 0; i < 6; ++i)
			{
				// Hue levels are counted across one region. With 2 levels hueRecips is 6 and the
				// step hues is 1/6, so a hue can only snap to region boundaries. Saturation and
				// value steps are 1/(levels-1).
				hueRecips[i] = hueRangeRecip * ((double)(hLevels[i] - 1));
				hues[i] = 1.0 / hueRecips[i];
				satRecips[i] = (double)(sLevels[i] - 1);
				sats[i] = 1.0 / satRecips[i];
				valRecips[i] = (double)(vLevels[i] - 1);
				vals[i] = 1.0 / valRecips[i];
			}

			double H, S, V;
			H = S = V = 0.0;

			for (int y = rect.Top; y < rect.Bottom; ++y)
			{
				for (int x = rect.Left; x < rect.Right; ++x)
				{
					ColorBgra color = src[x, y];
					RGBtoHSV(ref color, out H, out S, out V);

					// RGBtoHSV gives S 0 exactly when R, G and B are equal, and in that case hue
					// carries no information.
					if (S == 0.0)	// gray
					{
						if (bPosterize3)
						{
							// Rounds to the nearest of the gray levels. With 3 levels a V of 0.3
							// becomes floor(0.6+0.5)=1, times 0.5, giving 0.5.
							V = vals1Recip * Math.Floor(vals1 * V + 0.5);
						}
					}
					else
					{
						// Starting from H in [0,1) and a shift in [0,1/6], a single subtraction
						// wraps H_new back into [0,1), so ih runs from 0 to 5.
						double H_new = H + dHueOffset;
						if (H_new >= 1.0) H_new -= 1;
						int ih = (int)(hueRangeRecip * H_new);

						if (bPosterize1)
						{
							// The hue is quantized relative to the start of its region. With 2
							// levels and region 0, H 0.05 rounds to 0 and H 0.1 rounds to 1/6. H
							// may land below 0 here or reach 1 or more; HSVtoRGB wraps it back.
							double hDelta = hueRange * ih;
							H = H - hDelta;
							H = hues[ih] * Math.Floor(hueRecips[ih] * H + 0.5);
							H = H + hDelta;
						}
						if (bPosterize2)
						{
							// With 3 saturation levels (step 0.5), an S of 0.3 gives
							// floor(0.6+0.5)=1, so S becomes 0.5. The results stay within [0,1].
							S = sats[ih] * Math.Floor(satRecips[ih] * S + 0.5);
						}
						if (bPosterize3)
						{
							// Value uses the region chosen from the shifted hue, so a single
							// pixel's H, S and V all follow the same region's settings.
							V = vals[ih] * Math.Floor(valRecips[ih] * V + 0.5);
						}
					}
					// Only R, G and B are written back, so alpha keeps the source pixel's value.
					HSVtoRGB(H, S, V, ref color);
					dst[x, y] = color;
				}
			}
		}

		/// <summary>
		/// Writes the converted channels straight into the R, G and B of the caller's color.
		/// </summary>
		public void HSVtoRGB(double H, double S, double V, ref ColorBgra color)
		{
			HSVtoRGB(H, S, V, out color.R, out color.G, out color.B);
		}

		/// <summary>
		/// Converts hue in [0,1) (wrapped if not), saturation and value in [0,1] into 0 to 255
		/// channels, using the hexcone sector formulas.
		/// </summary>
		public void HSVtoRGB(double H, double S, double V, out byte bR, out byte bG, out byte bB)
		{
			// Zero saturation or zero value yields gray. The gray is truncated, not rounded, so V
			// 0.5 gives 127.
			if ((S == 0.0) || (V == 0.0))
			{
				byte gray = (byte)((double)V * 255);
				bR = gray;
				bG = gray;
				bB = gray;
				return;
			}

			H = HueConstrain(H);

			double R = V;
			double G = V;
			double B = V;

			// i is the sector from 0 to 5 and f is the position inside it. Because H is below 1,
			// the final else covers only sector 5.
			double h6 = 6.0 * H;
			double i = Math.Floor(h6);
			double f = h6 - i;

			// Q is the channel at its lowest, while P falls and T rises across the sector; each
			// branch assigns V, P, T or Q to R, G and B.
			double Q = V * (1.0 - S);
			double P = V * (1.0 - f*S);
			double T = V * (1.0 - (1.0 - f)*S);

			if (i == 0.0)
			{
				R = V; G = T; B = Q;
			}
			else if (i == 1.0)
			{
				R = P; G = V; B = Q;
			}
			else if (i == 2.0)
			{
				R = Q; G = V; B = T;
			}
			else if (i == 3.0)
			{
				R = Q; G = P; B = V;
			}
			else if (i == 4.0)
			{
				R = T; G = Q; B = V;
			}
			else
			{
				R = V; G = Q; B = P;
			}

			// Truncates toward zero, the same as the gray branch; V 1.0 gives 255.
			int iR = (int)(R * 255.0);
			int iG = (int)(G * 255.0);
			int iB = (int)(B * 255.0);

			bR = (byte)iR;
			bG = (byte)iG;
			bB = (byte)iB;
		}

		/// <summary>
		/// Reads only R, G and B, so alpha plays no part in the HSV result.
		/// </summary>
		public void RGBtoHSV(ref ColorBgra color, out double H, out double S, out double V)
		{
			RGBtoHSV((int)color.R, (int)color.G, (int)color.B, out H, out S, out V);
		}

		/// <summary>
		/// Produces H in [0,1), with S and V in [0,1]. Pure blue, for example, gives 4 before
		/// scaling and therefore H 2/3.
		/// </summary>
		public void RGBtoHSV(int R, int G, int B, out double outH, out double outS, out double outV)
		{
			double r = ((double)R/255.0);
			double g = ((double)G/255.0);
			double b = ((double)B/255.0);

			double maxRGB = Max3(r, g, b);
			double minRGB = Min3(r, g, b);
			double chroma = maxRGB - minRGB;

			// Value is the largest channel scaled to [0,1].
			outV = maxRGB;

			// Black has no defined saturation or hue, so both are set to 0 and the function
			// returns early.
			if (maxRGB == 0.0)
			{
				outH = 0.0;
				outS = 0.0;
				return;
			}
			else
			{
				outS = chroma / maxRGB;
			}

			// Equal channels mean zero chroma, and the hue formulas below would divide by it, so
			// gray gets hue 0.
			if (maxRGB == minRGB)
			{
				outH = 0.0;
			}
			else
			{
				// Ties favour red and then green; this matters only when two channels share the
				// maximum.
				if (r == maxRGB) 
				{
					outH = (g - b) / chroma;
				}
				else if (g == maxRGB) 
				{
					outH = 2.0 + (b - r) / chroma;
				}
				else 
				{
					outH = 4.0 + (r - g) / chroma;
				}
				// Sector units 0 to 6 are scaled to [0,1). Magenta (255,0,255) gives -1 from the
				// red branch, which becomes -1/6 and then wraps to 5/6.
				outH = outH * hueRange;
				outH = HueConstrain(outH);
			}
		}

		/// <summary>
		/// Returns the largest argument, with ties going to the later argument. Min3 below mirrors
		/// it.
		/// </summary>
		public double Max3(double x, double y, double z)
		{
			if (x > y)
			{
				if (x > z)
				{
					return x;
				}
				else
				{
					return z;
				}
			}
			else // X <= Y
			{
				if (y > z)
				{
					return y;
				}
				else
				{
					return z;
				}
			}
		}

		public double Min3(double x, double y, double z)
		{
			if (x < y)
			{
				if (x < z)
				{
					return x;
				}
				else
				{
					return z;
				}
			}
			else // X >= Y
			{
				if (y < z)
				{
					return y;
				}
				else
				{
					return z;
				}
			}
		}

		/// <summary>
		/// Wraps a hue into [0,1) by adding or subtracting whole turns: 1.2 becomes 0.2 and -0.1
		/// becomes 0.9.
		/// </summary>
		public double HueConstrain(double MyHue)
		{
			while (MyHue >= 1.0) MyHue = MyHue - 1.0;
			while (MyHue < 0.0) MyHue = MyHue + 1.0;
			return MyHue;
		}
	}
}
