/*
 * Applies a 3x3 convolution to each pixel of the selected regions and adds a gray base offset to
 * the result. The kernel is built from three user values and turned in eighth steps by an angle
 * setting. OnSetRenderInfo copies the five integer settings into fields before rendering, and
 * OnRender passes each region rectangle to Render. Render refills the shared kernel through
 * InitConvo, sums the weighted source red, green and blue, and writes the clamped values to the
 * destination.
 */
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Drawing;

namespace MatriceEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Matrice")]

	public class MatriceEffectPlugin : PropertyBasedEffect
	{
		public static string StaticName
		{
			get
			{
				return "Matrice";
			}
		}

		public static Image StaticIcon
		{
			get
			{
				return new Bitmap(typeof(MatriceEffectPlugin), "Matrice.png");
			}
		}

		public enum PropertyNames
{
Amount1,	Amount2,	Amount3,	Amount4,	Amount5}
		
		/// <summary>
		/// These defaults match the property defaults; OnSetRenderInfo overwrites them before any
		/// render.
		/// </summary>
		int Amount1;
		int Amount2 = 1;
		int Amount3 = 2;
		int Amount4 = 1;
		int Amount5;

		/// <summary>
		/// Kernel weights are stored as conv[dx*3 + dy], with dx and dy from 0 to 2 for offsets -1
		/// to 1; InitConvo refills the array on every Render call.
		/// </summary>
		int[] conv = new int[9];

		public MatriceEffectPlugin()
			: base(StaticName, StaticIcon, SubmenuNames.Stylize, EffectFlags.Configurable)
		{
		}

		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();

			// Angle range 0 to 7 picks one of the eight ring rotations in InitConvo.
			props.Add(new Int32Property(PropertyNames.Amount1, 0, 0, 7));
			props.Add(new Int32Property(PropertyNames.Amount2, 1, -100, 100));
			props.Add(new Int32Property(PropertyNames.Amount3, 2, -100, 100));
			props.Add(new Int32Property(PropertyNames.Amount4, 1, -100, 100));
			// Color adjustment shifts the 128 base, so the base ranges from 0 to 256 before
			// clamping.
			props.Add(new Int32Property(PropertyNames.Amount5, 0, -128, 128));

			return new PropertyCollection(props);
		}
		
		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Angle");
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Low Value");
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "High Value");
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Mid Value");
			configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Color Adjustment");
			return configUI;
		}
				
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
			Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
			Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
			Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
			Amount5 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value;

			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			// Set the effect's window title
			props[ControlInfoPropertyNames.WindowTitle].Value = "Matrice";
			base.OnCustomizeConfigUIWindowProperties(props);
		}

		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			if (length == 0) return;
			for (int i = startIndex; i < startIndex + length; i++)
			{
				Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
			}
		}

		unsafe void Render(Surface dst, Surface src, Rectangle rect)
		{
			const int kernelSize = 1;

			InitConvo(Amount1);
			// The base is added to every channel; because the kernel sums to zero, flat interior
			// areas come out at this gray, e.g. 128 when Amount5 is 0.
			int alpha = 128 + Amount5;

			int lastY = dst.Height;
			int lastX = dst.Width;

			for (int y = rect.Top; y < rect.Bottom; y++)
			{
				int jFirst = y - kernelSize;
				int jLast = y + kernelSize;

				// Clipping the neighborhood at image edges drops taps outside the image, so border
				// pixels sum fewer weights that no longer cancel.
				if (jFirst < 0) jFirst = 0;
				if (jLast >= lastY) jLast = lastY - 1;

				for (int x = rect.Left; x < rect.Right; x++)
				{
					int iFirst = x - kernelSize;
					int iLast = x + kernelSize;
					int totalR = 0;
					int totalG = 0;
					int totalB = 0;

					if (iFirst < 0) iFirst = 0;
					if (iLast >= lastX) iLast = lastX - 1;

					for (int j = jFirst; j <= jLast; j++)
					{
						ColorBgra* src2 = src.GetRowAddressUnchecked(j);
						// jj and ii map absolute coordinates back to kernel offsets 0 to 2; e.g. j
						// = y - 1 gives jj = 0.
						int jj = j - y + kernelSize;
						for (int i = iFirst; i <= iLast; i++)
						{
							int ii = i - x + kernelSize;
							int convf = conv[ii * 3 + jj];
							ColorBgra* src3 = src2 + i;
							totalR += src3->R * convf;
							totalG += src3->G * convf;
							totalB += src3->B * convf;
						}
					}

					// Each channel is base plus weighted sum, clamped to 0 to 255.
					dst[x, y] = ColorBgra.FromBgr(
						Int32Util.ClampToByte(alpha + totalB),
						Int32Util.ClampToByte(alpha + totalG),
						Int32Util.ClampToByte(alpha + totalR));
				}
			}
		}

		void InitConvo(int rot)
		{
			// With the defaults, temp is {-2,-1,0,1,2,1,0,-1}; entries four apart are negatives of
			// each other.
			int[] temp = new int[8] { -Amount3, -Amount2, 0, Amount4, Amount3, Amount2, 0, -Amount4 };
			// Writes temp, shifted by rot, around the kernel border in the order 0,1,2,5,8,7,6,3,
			// so raising rot by 1 moves every weight one place along the ring; at rot 0 with the
			// defaults, conv[0] = -2 and conv[8] = 2.
			conv[0] = temp[(rot) % 8];
			conv[1] = temp[(1 + rot) % 8];
			conv[2] = temp[(2 + rot) % 8];
			conv[5] = temp[(3 + rot) % 8];
			conv[8] = temp[(4 + rot) % 8];
			conv[7] = temp[(5 + rot) % 8];
			conv[6] = temp[(6 + rot) % 8];
			conv[3] = temp[(7 + rot) % 8];
			// The entries cancel pairwise, so total is 0 and the center conv[4] keeps its initial
			// 0.
			int total = 0;
			for (int i = 0; i < 8; i++) total += temp[i];
			conv[4] = conv[4] - total;
		}
	}
}
