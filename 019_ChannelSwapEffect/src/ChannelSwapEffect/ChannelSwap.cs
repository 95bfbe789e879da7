/*
 * A Paint.NET colour effect that builds each output pixel from two separate choices: one picks
 * where its RGB comes from and another picks where its alpha comes from. Each can read the layer's
 * own pixel, a clipboard image tiled across the canvas, a constant, or a palette colour. The five
 * properties defined in OnCreatePropertyCollection are labelled in OnCreateConfigUI and copied
 * into fields by OnSetRenderInfo. OnRender then hands each rectangle to Render, which reads those
 * fields. The clipboard image is fetched lazily on an STA thread and cached once found.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;

namespace ChannelSwapEffect {
	public class PluginSupportInfo : IPluginSupportInfo {
		public string Author {
			get { return "SyriNia"; }
		}
		public string Copyright {
			// Indexing [0] expects the AssemblyCopyright attribute to be declared on the assembly;
			// without it this getter throws.
			get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
		}
		public string DisplayName {
			get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
		}
		public Version Version {
			get { return GetType().Assembly.GetName().Version; }
		}
		public Uri WebsiteUri {
			get { return new Uri("http://plugin-author.example"); }
		}
	}
	
	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Channel Swap")]
	public class ChannelSwapEffectPlugin : PropertyBasedEffect {
		public static string StaticName {
			get { return "Channel Swap"; }
		}
		
		public static System.Drawing.Image StaticIcon {
			// Loads the icon from a manifest resource scoped to this type's namespace, creating a
			// new Bitmap on each call.
			get { return new Bitmap(typeof(ChannelSwapEffectPlugin), "arrow_refresh_small.png"); }
		}
		
		/// <summary>
		/// Amount1 picks the RGB source, Amount2 makes that source the clipboard, Amount3 picks the
		/// alpha source, Amount4 makes that source the clipboard, and Amount5 scales the result's
		/// alpha by the layer's alpha.
		/// </summary>
		public enum PropertyNames {
			Amount1 = 0,
			Amount2 = 1,
			Amount3 = 2,
			Amount4 = 3,
			Amount5 = 4,
		}
		/// <summary>
		/// Render compares these numerically. Values 0–3 read a pixel (colour, inverted colour,
		/// alpha, inverted alpha), and 4–7 ignore it, so the order must match the switch and the
		/// "&lt;= 3" tests.
		/// </summary>
		public enum Amount1Options {
			Amount1Option1 = 0,
			Amount1Option2 = 1,
			Amount1Option3 = 2,
			Amount1Option4 = 3,
			Amount1Option5 = 4,
			Amount1Option6 = 5,
			Amount1Option7 = 6,
			Amount1Option8 = 7,
		}
		/// <summary>
		/// As with the RGB choices, 0–3 read a pixel (alpha, inverted alpha, RGB average, inverted
		/// average), and 4–7 are constants or palette alpha.
		/// </summary>
		public enum Amount3Options {
			Amount3Option1 = 0,
			Amount3Option2 = 1,
			Amount3Option3 = 2,
			Amount3Option4 = 3,
			Amount3Option5 = 4,
			Amount3Option6 = 5,
			Amount3Option7 = 6,
			Amount3Option8 = 7
		}

		/// <summary>
		/// Places the effect under the Color menu, and Configurable makes Paint.NET show the dialog
		/// before rendering.
		/// </summary>
		public ChannelSwapEffectPlugin()
			: base(StaticName, StaticIcon, "Color", EffectFlags.Configurable) {
		}
		
		/// <summary>
		/// With these defaults, RGB comes from the pixel's own colour, alpha from its own alpha,
		/// and all boxes are off, so a render copies the layer unchanged.
		/// </summary>
		protected override PropertyCollection OnCreatePropertyCollection() {
			List<Property> props = new List<Property>();
			props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));
			props.Add(new BooleanProperty(PropertyNames.Amount2, false));
			props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount3, Amount3Options.Amount3Option1, false));
			props.Add(new BooleanProperty(PropertyNames.Amount4, false));
			props.Add(new BooleanProperty(PropertyNames.Amount5, false));


			return new PropertyCollection(props);
		}

		/// <summary>
		/// Switches both choice lists to radio buttons with readable labels. Each checkbox's
		/// display name is blanked, so only its description text labels it.
		/// </summary>
		protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
			ControlInfo configUI = CreateDefaultConfigUI(props);	

			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Colour");
			configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.RadioButton);
			PropertyControlInfo amount1Control = configUI.FindControlForPropertyName(PropertyNames.Amount1);
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option1, "Colour");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option2, "InvColour");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option3, "Alpha");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option4, "InvAlpha");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option5, "One");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option6, "Zero");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option7, "Foreground colour");
			amount1Control.SetValueDisplayName(Amount1Options.Amount1Option8, "Background colour");
			
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "Use image from clipboard");
			
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Alpha");
			configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.RadioButton);
			PropertyControlInfo Amount3Control = configUI.FindControlForPropertyName(PropertyNames.Amount3);
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option1, "Alpha");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option2, "InvAlpha");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option3, "Colour");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option4, "InvColour");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option5, "One");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option6, "Zero");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option7, "Foreground alpha");
			Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option8, "Background alpha");

			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Use image from clipboard");			
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Mix alpha channel");

			return configUI;
		}
		
		private byte Amount1;
		private bool Amount2;
		private byte Amount3;
		private bool Amount4;
		private bool Amount5;
		
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) {
			// The choice property holds the enum value boxed; casting through int gives the byte
			// 0–7 that Render switches on.
			Amount1 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount1).Value;
			Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
			Amount3 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount3).Value;
			Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
			Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;

			// The base call keeps the token and render arguments that OnRender later reads through
			// DstArgs and SrcArgs.
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}
		
		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
			// Change the effect's window title
			props[ControlInfoPropertyNames.WindowTitle].Value = "Channel Swap";
			base.OnCustomizeConfigUIWindowProperties(props);
		}

		/// <summary>
		/// Only the slice of rois from startIndex for length entries belongs to this call, and each
		/// rectangle is rendered on its own.
		/// </summary>
		protected override void OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length) {
			if (length == 0) {
				return;
			}
			for (int i = startIndex; i < startIndex + length; ++i) {
				Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
			}
		}

		/// <summary>
		/// Once a bitmap is found it stays cached for this effect instance. A null result is not
		/// cached, so every later access tries the clipboard again.
		/// </summary>
		private Surface _clipboard = null;
		protected Surface clipboard {
			get {
				if (_clipboard != null) return _clipboard;
				// WinForms clipboard calls need a single-threaded apartment, so the read runs on
				// its own STA thread, and Join blocks the caller until _clipboard is set.
				Thread thread = new Thread(_clipboard_get);
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				thread.Join();
				return _clipboard;
			}
		}
		/// <summary>
		/// Any exception during the read is swallowed and leaves _clipboard null, the same as when
		/// no bitmap is on the clipboard.
		/// </summary>
		private void _clipboard_get() {
			Bitmap bitmap = null;
			try {
				System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
				if (data != null) {
					bitmap = (Bitmap)data.GetData(typeof(Bitmap));
				}
			}
			catch (Exception) { }
			_clipboard = (bitmap != null) ? Surface.CopyFromBitmap(bitmap) : null;
		}
		
		private void Render(Surface dst, Surface src, Rectangle rect) {
			ColorBgra CurrentPixel;
			ColorBgra CurrentPixel1;
			ColorBgra CurrentPixel2;
			ColorBgra CurrentPixel3 = ColorBgra.Transparent;
			ColorBgra CurrentPixel4 = ColorBgra.Transparent;
			ColorBgra CurrentPixel5 = ColorBgra.Transparent;
			Surface c = null;
			int w = 0;
			int h = 0;
			
			bool hasClip = false;
			// The clipboard is read only when a box asks for it and the matching choice reads a
			// pixel. For example, Amount2 on with Amount1 = 4 ("One") never touches it.
			if (Amount2 && Amount1 <= (int)Amount1Options.Amount1Option4 || Amount4 && Amount3 <= (int)Amount3Options.Amount3Option4) {
				hasClip = ((c = clipboard) != null);
			}
			// w and h stay 0 without a clipboard image; the modulus below runs only when hasClip
			// is true.
			if (hasClip) {
				w = c.Width;
				h = c.Height;
			}
			
			// These flags skip pixel reads that no selected choice uses. A layer read is needed
			// when either channel reads the layer, or when Amount5 is set.
			bool GetSource = Amount2 && Amount1 <= 3 || (Amount4 && Amount3 <= 3);
			bool GetDestination = !Amount2 && Amount1 <= 3 || (!Amount4 && Amount3 <= 3 || Amount5);
			ColorBgra primaryColour;
			ColorBgra secondaryColour;
			// Palette colours are read once per rectangle rather than once per pixel.
			primaryColour = base.EnvironmentParameters.PrimaryColor;
			secondaryColour = base.EnvironmentParameters.SecondaryColor;
			// Declared outside the loops; for choices 0–7 each switch assigns them on every pixel.
			byte DestR = 0, DestG = 0, DestB = 0, DestA = 0;

			for (int y = rect.Top; y < rect.Bottom; y++) {
				for (int x = rect.Left; x < rect.Right; x++) {
					ColorBgra c2 = ColorBgra.White;
					if (GetDestination) {
						CurrentPixel4 = src[x, y];
					}
					if (GetSource) {
						// Tiles the clipboard image: with a 100×50 image, pixel (230,75) reads
						// (30,25). Without an image this is transparent, so "Colour" yields black
						// and "Alpha" yields 0.
						CurrentPixel3 = (hasClip) ? c[x % w, y % h] : ColorBgra.Transparent;
					}					
					// Choices 4–7 set RGB from constants or the palette, so they always take the
					// layer pixel, which their cases never read.
					if (Amount1 <= 3) {
						CurrentPixel = Amount2 ? CurrentPixel3 : CurrentPixel4;
					} else {
						CurrentPixel = CurrentPixel4;
					}
					switch ((int)Amount1) {
						case (int)Amount1Options.Amount1Option1:
							DestR = (byte)(CurrentPixel.R);
							DestG = (byte)(CurrentPixel.G);
							DestB = (byte)(CurrentPixel.B);
							break;
						case (int)Amount1Options.Amount1Option2:
							DestR = (byte)(255 - CurrentPixel.R);
							DestG = (byte)(255 - CurrentPixel.G);
							DestB = (byte)(255 - CurrentPixel.B);
							break;
						case (int)Amount1Options.Amount1Option3:
							// Alpha becomes grey; an alpha of 200 gives R = G = B = 200.
							DestB = DestG = DestR = (byte)(CurrentPixel.A);
							break;
						case (int)Amount1Options.Amount1Option4:
							DestB = DestG = DestR = (byte)(255 - CurrentPixel.A);
							break;
						case (int)Amount1Options.Amount1Option5:
							DestB = DestG = DestR = 255;
							break;
						case (int)Amount1Options.Amount1Option6:
							DestB = DestG = DestR = 0;
							break;
						case (int)Amount1Options.Amount1Option7:
							DestR = primaryColour.R;
							DestG = primaryColour.G;
							DestB = primaryColour.B;
							break;
						case (int)Amount1Options.Amount1Option8:
							DestR = secondaryColour.R;
							DestG = secondaryColour.G;
							DestB = secondaryColour.B;
							break;
						default:
							break;
					}					
					// The same source selection as for RGB, now driven by Amount4 and Amount3.
					if (Amount3 <= 3) {
						CurrentPixel1 = Amount4 ? CurrentPixel3 : CurrentPixel4;
					} else {
						CurrentPixel1 = CurrentPixel4;
					}
					switch ((int)Amount3) {
						case (int)Amount3Options.Amount3Option1:
							DestA = (byte)(CurrentPixel1.A);
							break;
						case (int)Amount3Options.Amount3Option2:
							DestA = (byte)(255 - CurrentPixel1.A);
							break;
						case (int)Amount3Options.Amount3Option3:
							// Integer average of the three channels; (255 + 0 + 128) / 3 = 127,
							// and the maximum of 765 / 3 = 255 still fits in a byte.
							DestA = (byte)((CurrentPixel1.R + CurrentPixel1.G + CurrentPixel1.B) / 3);
							break;
						case (int)Amount3Options.Amount3Option4:
							DestA = (byte)(255 - ((CurrentPixel1.R + CurrentPixel1.G + CurrentPixel1.B) / 3));
							break;
						case (int)Amount3Options.Amount3Option5:
							DestA = (byte)255;
							break;
						case (int)Amount3Options.Amount3Option6:
							DestA = (byte)0;
							break;
						case (int)Amount3Options.Amount3Option7:
							DestA = primaryColour.A;
							break;
						case (int)Amount3Options.Amount3Option8:
							DestA = secondaryColour.A;
							break;
					}
					// The layer pixel is reread here even if it was read above, so the scaling
					// always uses the original layer alpha.
					if (Amount5) {
						CurrentPixel2 = src[x, y];
						// Scales by the layer alpha in int arithmetic: 200 * 128 / 255 = 100. The
						// largest product, 255 * 255, cannot overflow.
						DestA = (byte)(DestA * CurrentPixel2.A / 255);
					}
					c2.R = (byte)(DestR);
					c2.G = (byte)(DestG);
					c2.B = (byte)(DestB);
					c2.A = (byte)(DestA);
					// Only dst is written; src stays unchanged, so overlapping rectangles always
					// read the original pixels.
					dst[x, y] = c2;
				}
			}
		}

	}
}
