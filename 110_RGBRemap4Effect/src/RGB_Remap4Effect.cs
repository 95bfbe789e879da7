/*
 * Implements a Paint.NET color effect that remaps each pixel through a 3×3 matrix built from three
 * chosen colors. OnCreatePropertyCollection and OnCreateConfigUI define three color-wheel
 * properties and a normalize checkbox. OnSetRenderInfo copies the chosen values into the fields,
 * and OnRender then calls Render once per region of interest, which reads those fields. Each
 * output channel is the dot product of the source pixel's RGB with one remap color, divided by 256
 * and capped at 255, while alpha passes through unchanged.
 */
namespace RGB_Remap4Effect {
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.IndirectUI;
    using PaintDotNet.PropertySystem;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    public class PluginSupportInfo : IPluginSupportInfo {
        public string Author {
            get {
                return "Alex Example";
            }
        }

        public string Copyright {
            get {
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName {
            get {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version {
            get {
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri {
            get {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="RGB_Remap4")]
    public class RGB_Remap4EffectPlugin : PropertyBasedEffect {
        public static string StaticName {
            get {
                return "RGB_Remap";
            }
        }

        /// <summary>
        /// Builds a new Bitmap on each call from the ColourWheel.png resource embedded in this
        /// assembly, located through the namespace of the given type.
        /// </summary>
        public static Image StaticIcon {
            get {
                return new Bitmap(typeof(RGB_Remap4EffectPlugin), "ColourWheel.png");
            }
        }

        /// <summary>
        /// Remap colors for the red, green and blue output channels. The defaults of pure red,
        /// green and blue form the identity matrix until OnSetRenderInfo overwrites them from the
        /// token.
        /// </summary>
        private ColorBgra Amount1 = ColorBgra.FromBgr(0, 0, 255);
		private ColorBgra Amount2 = ColorBgra.FromBgr(0, 255, 0);
		private ColorBgra Amount3 = ColorBgra.FromBgr(255, 0, 0);
		/// <summary>
		/// When true, Render scales each remap color to a vector length of 255 before building the
		/// matrix.
		/// </summary>
		private bool Amount4 = true;

        public RGB_Remap4EffectPlugin():
            base(StaticName, StaticIcon, "Color", EffectFlags.Configurable) {
        }

        public enum PropertyNames {
            Amount1,
			Amount2,
			Amount3,
			Amount4
        }
        
        protected override PropertyCollection OnCreatePropertyCollection() {
            List<Property> props = new List<Property>();

			// Red remap starts from the primary color forced opaque, green from the secondary
			// color, and blue from pure blue. Each is a packed 0xRRGGBB int, limited to the range
			// 0 to 0xffffff.
			props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(this.EnvironmentParameters.PrimaryColor.B, this.EnvironmentParameters.PrimaryColor.G, this.EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
			props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(this.EnvironmentParameters.SecondaryColor.B, this.EnvironmentParameters.SecondaryColor.G, this.EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));
			props.Add(new Int32Property(PropertyNames.Amount3, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgr(255, 0, 0)), 0, 0xffffff));
			props.Add(new BooleanProperty(PropertyNames.Amount4, true));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
            ControlInfo configUI = CreateDefaultConfigUI(props);
			
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Red   Remap");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.ColorWheel);

			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Green Remap");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.ColorWheel);
		
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Blue  Remap");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.ColorWheel);
		
			// The checkbox shows no label and uses its description, Normalize, as its caption.
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Normalize");
		
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) {
            // FromOpaqueInt32 unpacks each int back into a color with alpha 255. The fields are
            // set here, before OnRender reads them.
            Amount1 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value);
			Amount2 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value);
			Amount3 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value);
			Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
        
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
			// Each call handles only its own slice of the rectangle array, from startIndex through
			// startIndex + length - 1.
			if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i) {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }
        
		private void Render(Surface dst, Surface src, Rectangle rect)
        {
         	ColorBgra ThisPixel;
			// These locals shadow the fields, so normalization changes only these ColorBgra struct
			// copies. The fields keep the user's values for the next region.
			ColorBgra Amount1 = this.Amount1, Amount2 = this.Amount2, Amount3 = this.Amount3;
			if (Amount4)
				{
				// Each component is divided by the color's Euclidean length and multiplied by 255.
				// Example: grey (100,100,100) has length sqrt(30000) ≈ 173.2, so each component
				// becomes 25500 / 173.2 ≈ 147.2, truncated to 147. Pure red (255,0,0) stays 255.
				double n = Math.Sqrt((Amount1.R * Amount1.R) + (Amount1.G * Amount1.G) + (Amount1.B * Amount1.B));
				Amount1.R = (byte)((Amount1.R * 255) / n);
				Amount1.G = (byte)((Amount1.G * 255) / n);
				Amount1.B = (byte)((Amount1.B * 255) / n);
				double s = Math.Sqrt((Amount2.R * Amount2.R) + (Amount2.G * Amount2.G) + (Amount2.B * Amount2.B));
				Amount2.R = (byte)((Amount2.R * 255) / s);
				Amount2.G = (byte)((Amount2.G * 255) / s);
				Amount2.B = (byte)((Amount2.B * 255) / s);
				double v = Math.Sqrt((Amount3.R * Amount3.R) + (Amount3.G * Amount3.G) + (Amount3.B * Amount3.B));
				Amount3.R = (byte)((Amount3.R * 255) / v);
				Amount3.G = (byte)((Amount3.G * 255) / v);
				Amount3.B = (byte)((Amount3.B * 255) / v);
				}
			double ScaledRed;
			double ScaledGreen;
			double ScaledBlue;
			// Dividing by 256 maps a full 255 component to about 0.996, so a channel with a single
			// pure weight never quite reproduces its input. A source red of 200 through pure red
			// gives 199.2, which is stored as 199.
			double ScaledRed1 = ((double)Amount1.R / 256);
			double Scaledgreen1 = ((double)Amount1.G / 256);
			double ScaledblUe1 = ((double)Amount1.B / 256);
			double ScaledRed2 = ((double)Amount2.R / 256);
			double ScaledGreen2 = ((double)Amount2.G / 256);
			double ScaledBlue2 = ((double)Amount2.B / 256);
			double ScaledRed3 = ((double)Amount3.R / 256);
			double ScaledGreen3 = ((double)Amount3.G / 256);
			double ScaledBlue3 = ((double)Amount3.B / 256);
			for (int y = rect.Top; y < rect.Bottom; y++)
            	{
                for (int x = rect.Left; x < rect.Right; x++)
                	{
                     ThisPixel = src[x, y];
                     // Each output channel is one row of the matrix: the new red sums the source
                     // R, G and B, weighted by Amount1's R, G and B. With the default identity
                     // colors, each output channel depends on only one input.
                     ScaledRed = ((ThisPixel.R * ScaledRed1) + (ThisPixel.G * Scaledgreen1) + (ThisPixel.B * ScaledblUe1));
                     ScaledGreen = ((ThisPixel.R * ScaledRed2) + (ThisPixel.G * ScaledGreen2) + (ThisPixel.B * ScaledBlue2));
                     ScaledBlue = ((ThisPixel.R * ScaledRed3) + (ThisPixel.G * ScaledGreen3) + (ThisPixel.B * ScaledBlue3));
                     // Sums can exceed 255 when several inputs add up, so they are capped before
                     // truncating to byte. No lower clamp is needed because every term is
                     // non-negative.
                     if (ScaledRed > 255) ScaledRed=255;
                     if (ScaledGreen > 255) ScaledGreen=255;
                     if (ScaledBlue > 255) ScaledBlue=255;
                     // ThisPixel began as the source pixel, so its alpha is written to dst
                     // untouched.
                     ThisPixel.R = (byte)ScaledRed;
                     ThisPixel.G = (byte)ScaledGreen;
                     ThisPixel.B = (byte)ScaledBlue;
                     dst[x, y] = ThisPixel;
                	}
            	}
        }
	}
}
