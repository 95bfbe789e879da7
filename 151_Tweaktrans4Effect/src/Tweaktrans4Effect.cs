namespace Tweaktrans4Effect
{
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.IndirectUI;
    using PaintDotNet.PropertySystem;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    /// <summary>
    /// Support details for the plugin, linked to the effect through the PluginSupportInfo attribute
    /// on the effect class.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        #region IPluginSupportInfo Members
        public string Author
        {
            get
            {
                return "Sample Author";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes the first AssemblyCopyrightAttribute on the assembly, so indexing the
                // empty array throws if the assembly has no such attribute.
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

        public Version Version
        {
            get
            {
                // The version comes from the assembly name, so it follows whatever assembly
                // version the build sets.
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
        #endregion

    }
    
	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Tweaktrans4")]
	public class Tweaktrans4EffectPlugin : PropertyBasedEffect
	{
		/// <summary>
		/// Blur radius in pixels. These initial values match the property defaults, but
		/// OnSetRenderInfo overwrites every field before rendering.
		/// </summary>
		int Amount1 = 10;
		/// <summary>
		/// Lower alpha threshold (0..255); Render swaps it with Amount3 if it is the larger of the
		/// two.
		/// </summary>
		int Amount2;
		int Amount3 = 255;
		/// <summary>
		/// Index of the selected Amount4Options value, from 0 to 6, which picks the opacity formula
		/// in Render.
		/// </summary>
		byte Amount4;
		/// <summary>
		/// Signed adjustment in -1..1 that each opacity formula scales differently.
		/// </summary>
		double Amount5;
		/// <summary>
		/// When set, pixels that are fully transparent in the source stay transparent, except in
		/// mode 4.
		/// </summary>
		bool Amount6;
		/// <summary>
		/// Index of the selected Amount7Options value, from 0 to 9, which picks the colour source
		/// in Render.
		/// </summary>
		byte Amount7;

		public enum Amount4Options
		{
			Amount4Option1,
			Amount4Option2,
			Amount4Option3,
			Amount4Option4,
			Amount4Option5,
			Amount4Option6,
			Amount4Option7
		}

		public enum Amount7Options
		{
			Amount7Option1,
			Amount7Option2,
			Amount7Option3,
			Amount7Option4,
			Amount7Option5,
			Amount7Option6,
			Amount7Option7,
			Amount7Option8,
			Amount7Option9,
			Amount7Option10
		}

		public static string StaticName
		{
			get { return "Tweak transparency"; }
		}

		public static Image StaticIcon
		{
			// Loads the embedded resource transparencyT.png scoped to this type's namespace,
			// building a new Bitmap on every call.
			get { return new Bitmap(typeof(Tweaktrans4EffectPlugin), "transparencyT.png"); }
		}
		/// <summary>
		/// Registers the effect under the Transparency submenu and marks it configurable, so the
		/// dialog built below is shown.
		/// </summary>
		public Tweaktrans4EffectPlugin()
			: base(StaticName, StaticIcon, "Transparency", EffectFlags.Configurable)
		{
		}

		public enum PropertyNames
		{
			Amount1,
			Amount2,
			Amount3,
			Amount4,
			Amount5,
			Amount6,
			Amount7
		}

		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();

			// Radius from 0 to 50, default 10; zero is accepted and passed straight to the blur.
			props.Add(new Int32Property(PropertyNames.Amount1, 10, 0, 50));
			props.Add(new Int32Property(PropertyNames.Amount2, 0, 0, 255));
			props.Add(new Int32Property(PropertyNames.Amount3, 255, 0, 255));
			// Both list choices default to the first enum member, index 0.
			props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, 0, false));
			// Adjustment runs from -1 to 1 with 0 as neutral, so the formulas below start
			// unchanged.
			props.Add(new DoubleProperty(PropertyNames.Amount5, 0, -1, 1));
			props.Add(new BooleanProperty(PropertyNames.Amount6, false));
			props.Add(StaticListChoiceProperty.CreateForEnum<Amount7Options>(PropertyNames.Amount7, 0, false));


			return new PropertyCollection(props);
		}

		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);

			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "blur radius");

			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Min (fully transparent below)");

			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Max (fully opaque above)");

			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "transparency change type");
			
			PropertyControlInfo Amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "full range (soft)");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "by ratio (hard)");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "additive (hard)");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "additive(softer)");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option5, "shadow/halo from blur");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option6, "constant transparency");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option7, "reverse transparency (full range soft)");

			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "clear           (transparency change)             opaque");
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);

			// The checkbox has an empty caption, and its text comes from the description set on
			// the next line.
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "keep original outline");
			
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "colour source");

			PropertyControlInfo Amount7Control = configUI.FindControlForPropertyName(PropertyNames.Amount7);
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option1, "blur");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option2, "inverted blur");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option3, "primary colour");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option4, "inverted primary");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option5, "secondary colour");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option6, "inverted secondary");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option7, "black");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option8, "white");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option9, "primary to secondary");
			Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option10, "secondary to primary");


			return configUI;
		}

		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
			Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
			Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
			// The list value is boxed as the enum, so it is unboxed to int before being narrowed
			// to a byte index.
			Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
			Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
			Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
			Amount7 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount7).Value;
			// Fields are filled before the base call, so every later OnRender call reads the
			// settings from this token.
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			props[ControlInfoPropertyNames.WindowTitle].Value = "Tweak transparency          Sample Author          June 2011";
			base.OnCustomizeConfigUIWindowProperties(props);
		}

		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			// Nothing to draw for an empty slice of the region array.
			if (length == 0)
				return;
			// Processes only this call's slice, rois[startIndex .. startIndex+length-1].
			for (int i = startIndex; i < startIndex + length; ++i)
			{
				Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
			}
		}


		/// <summary>
		/// Renders one rectangle: blurs src into dst, then recolours and re-alphas each dst pixel
		/// of that rectangle from its blurred value.
		/// </summary>
		void Render(Surface dst, Surface src, Rectangle rect)
		{
			// blur to add a glow effect
			GaussianBlurEffect CurrentEffect = new GaussianBlurEffect(); 
			// A fresh blur effect and token are built for each rectangle, with only the radius
			// changed from the blur's defaults.
			PropertyCollection CurrentPropertyCollection = CurrentEffect.CreatePropertyCollection(); 
			PropertyBasedEffectConfigToken CurrentToken = new PropertyBasedEffectConfigToken(CurrentPropertyCollection); 
			CurrentToken.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1); 
			CurrentEffect.SetRenderInfo(CurrentToken, new RenderArgs(dst), new RenderArgs(src)); 
			// After this call dst holds the blurred image for rect, and the loop below reads that
			// data rather than src.
			CurrentEffect.Render(new Rectangle[] { rect }, 0, 1);

			// Range over the selected rectangle.
			ColorBgra PrimaryColor = EnvironmentParameters.PrimaryColor;
			ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;
			ColorBgra px;
			int alpha, red, green,blue, output, max, min;
			double range, ratio, change;
			int diffx;
			double t, desaturation;// t is result of lerp advance, i.e. 0 .. 1

			min = Amount2;
			max = Amount3;
			// Swapping ensures min <= max, so min=200 and max=50 behave like 50..200.
			if (min > max)
			{
				min = Amount3;
				max = Amount2;
			}

			change = Amount5;
			range = max - min;
			for (int y = rect.Top; y < rect.Bottom; y++)
			{
				for (int x = rect.Left; x < rect.Right; x++)
				{

					px = dst[x, y];
					alpha = px.A;
					blue = px.B;
					green = px.G;
					red = px.R;
					// The blurred alpha is the level that every threshold test compares against
					// min and max.
					output = dst[x, y].A;

					// overwrite blur colours
					switch (Amount7)
					{
						case 0: // original blur - do nothing
							blue = px.B;
							green = px.G;
							red = px.R;
							break;
						case 1://inverted blur
							blue = 255 - px.B;
							green = 255 - px.G;
							red = 255 - px.R;
							break;
						case 2: //primary colour
							blue = PrimaryColor.B;
							green = PrimaryColor.G;
							red = PrimaryColor.R;
							break;
						case 3: //inverted primary
							blue = 255 - PrimaryColor.B;
							green = 255 - PrimaryColor.G;
							red = 255 - PrimaryColor.R;
							break;
						case 4://secondary colour
							blue = SecondaryColor.B;
							green = SecondaryColor.G;
							red = SecondaryColor.R;
							break;
						case 5://inverted secondary
							blue = 255 - SecondaryColor.B;
							green = 255 - SecondaryColor.G;
							red = 255 - SecondaryColor.R;
							break;
						case 6://black
							blue = 0;
							green = 0;
							red = 0;
							break;
						case 7://white
							blue = 255;
							green = 255;
							red = 255;
							break;
						case 8://primary to secondary
							// Alpha drives the blend: output 0 gives t=0 and pure primary, output
							// 255 gives pure secondary, and 102 gives about 40% secondary.
							t = output / 255.0;
							desaturation = 1 - t;
							blue = (int)(t * SecondaryColor.B + desaturation * PrimaryColor.B);
							green = (int)(t * SecondaryColor.G + desaturation * PrimaryColor.G);
							red = (int)(t * SecondaryColor.R + desaturation * PrimaryColor.R);
							break;
						case 9://secondary to primary
							t = output / 255.0;
							desaturation = 1 - t;
							// Mirror of case 8, so low alpha maps to secondary and high alpha to
							// primary.
							blue = (int)(desaturation * SecondaryColor.B + t * PrimaryColor.B);
							green = (int)(desaturation * SecondaryColor.G + t * PrimaryColor.G);
							red = (int)(desaturation * SecondaryColor.R + t * PrimaryColor.R);
							break;
					}

					if (min == max && max == output)
					{
						alpha = 255;
					}

					// opacity filter
					switch (Amount4)
					{
						case 0: // Full range
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							range = max - min;
							diffx = output - min;
							ratio = diffx / range;
							if (output > min && output <= max)
							{
								// Linear ramp across the band, e.g. min 50, max 150, output 100
								// gives ratio 0.5, so alpha 127 at change 0 or 191 at change 0.5.
								alpha = (int)(ratio * 255 * (1 + change));
							}
							break;

						case 1: // full range by ratio
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							if (output > min && output <= max)
							{
								// Scales the level by 1+change, e.g. output 100 with change 0.5
								// gives 150, and change 1 doubles it.
								alpha = (int)(output + change * output);
							}
							break;
						case 2: // isolate colour range > increase visibility range
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							if (output > min && output <= max)
							{
								// Shifts the level by change*255, e.g. output 100 with change -0.2
								// gives 100-51 = 49.
								alpha = (int)(output + change * 255);
							}
							break;
						case 3: // graduated
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							if (output > min && output <= max)
							{
								alpha = (int)(output + change * 255);
							}

							// These steps soften the band edges: the three levels just above min
							// keep 10%, 40% and 75% of their alpha.
							if (output == min + 1)
							{
								alpha = (int)(alpha * 0.1);
							}
							if (output == min + 2)
							{
								alpha = (int)(alpha * 0.4);
							}
							if (output == min + 3)
							{
								alpha = (int)(alpha * 0.75);
							}
							if (output == max)
							{
								// At max, and at the two levels above it, alpha steps 10%, 40% and
								// 75% of the way from max toward 255, e.g. max 150 gives 160, 192
								// and 228.
								alpha = (int)(max + (255 - max) * 0.1);
							}
							if (output == max + 1)
							{
								alpha = (int)(max + (255 - max) * 0.4);
							}
							if (output == max + 2)
							{
								alpha = (int)(max + (255 - max) * 0.75);
							}
							break;
						case 4:// set alpha inside threshold range - shadow and halo
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							if (output > min && output <= max)
							{
								// Ramp across the band, plus change*255, over the band width, e.g.
								// min 50, max 150, output 100 and change 0 gives 127.
								alpha = (int)(255 * (((output - min) + change * 255) / (double)range));
							}

							// Clearing every pixel that has any source opacity keeps only the blur
							// outside the shape, as a shadow or halo.
							if (src[x, y].A > 0)
							{
								alpha = 0;
							}
							break;
						case 5:// constant transparency inside threshold range
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							if (output > min && output <= max)
							{
								// Fixed alpha inside the band, with change 0 giving 128, -1 giving
								// 0 and 1 giving 256, which the clamp below turns into 255.
								alpha = 128 + (int)(change * 128);
							}
							break;
						case 6:
							if (output <= min)
							{
								alpha = 0;
							}
							if (output > max)
							{
								alpha = 255;
							}
							range = max - min;
							diffx = output - min;
							ratio = diffx / range;
							if (output > min && output <= max)
							{
								// Inverted ramp, e.g. ratio 0.5 with change 0 gives 127, and
								// change 1 makes the whole band opaque.
								alpha = (int)(255 - ratio * 255 * (1 - change));
							}
							break;
					}
					// Mode 4 is excluded because it already applies its own source-alpha test.
					if (Amount6 == true && Amount4 !=4)
					{
						if (src[x, y].A == 0)
						{
							alpha = 0;
						}
					}

					// Clamping is required because the modes can produce values outside 0..255,
					// such as a doubled level or a negative shift.
					px = ColorBgra.FromBgra(
						Int32Util.ClampToByte(blue),
						Int32Util.ClampToByte(green), 
						Int32Util.ClampToByte(red),
						Int32Util.ClampToByte(alpha)
						);

					// Writes back in place, which is safe because each pixel is read only once
					// before this write.
					dst[x, y] = px;

				}
			}
		}
	}
}
