#region UICode
//this is the effect itself, it renders the preview and the final output.
#endregion
#region using
using System;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Windows.Forms;
using ShadowHighlight.Properties;
#endregion

namespace ShadowHighlight
{
	/// <summary>
	/// Configurable makes the host call CreateConfigDialog to build the token that Render reads.
	/// </summary>
	public class EffectPlugin : Effect
	{
		
		/// <summary>
		/// Identity op that copies the source to the destination when the effect is switched off.
		/// </summary>
		private UnaryPixelOps.Identity Nop = new UnaryPixelOps.Identity();

		/// <summary>
		/// Blurred copy of the whole source, reused across Render calls until the radius changes;
		/// owned here and disposed in OnDispose.
		/// </summary>
		private Surface tempSurface = null; 

		private readonly object blurLock = new object();
		
		public static string StaticName
		{
			get
			{
				return "Shadow / Highlight Recovery";
			}
		}

		public static Bitmap StaticImage
		{
            get
            {
                return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png");
            }
		}

		public static string StaticSubMenuName
		{
			get
			{
				return SubmenuNames.Photo;
			}
		}

		public EffectPlugin()
			: base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
		{
			
		}


		public override EffectConfigDialog CreateConfigDialog()
		{
			return new EffectPluginConfigDialog();
		}

		/// <summary>
		/// Radius that tempSurface was blurred with, compared with token.Radius to detect a stale
		/// cache.
		/// </summary>
		int Xrad;//x radius of bluring


		protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (tempSurface != null)
                {
                    tempSurface.Dispose();
                }
            }
            base.OnDispose(disposing);
        }

        #region Render

        public override unsafe void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
		{

			EffectPluginConfigToken token = (EffectPluginConfigToken)parameters;

			Surface surface = dstArgs.Surface;
			Surface surface2 = srcArgs.Surface;

			int rad = token.Radius;

			Surface blurSurface;
			// The lock lets concurrent Render calls build the blur once; the local reference lets
			// the pixel loop run outside the lock.
			lock (blurLock)
			{
			if (Xrad != rad && tempSurface != null)
			{
				tempSurface.Dispose();
				tempSurface = null;
			}
			
			if (tempSurface == null)
			{
				tempSurface = new Surface(srcArgs.Size);
				Fastblur BlurEffect = new Fastblur();
				BlurEffect.Blur(rad, tempSurface, surface2);
				Xrad = rad;
			}
			blurSurface = tempSurface;
			}
			
			
			int RedV = token.Redvalue;
			int GreenV = token.Greenvalue;
			int BlueV = token.Bluevalue;
			int amount1 = token.Highlights;
			int h_tones = token.High_T;
			int amount = token.Shadows;
			int s_tones = token.Shadows_T;
			int midtone = token.Slevels;
			int sath = token.Hsaturation;
			int sats = token.Ssaturation;
			int d_shadow = token.Deepshadow;
			
			bool chk2 = token.checkBox2;

			// Percent sliders become factors (100 gives 1.0); deep shadow is in tenths, so the
			// default 50 gives br = 5.
			float Rv = ((float)RedV) / 100;
			float Gv = ((float)GreenV) / 100;
			float Bv = ((float)BlueV) / 100;
			
			float br = ((float)d_shadow) / 10;			

			float a1 = ((float)amount1) / 100;
			float rh_tones = s_tones * 1.1f;
			float crad = ((float)h_tones) * 1;
			float a = ((float)amount) / 100;

			float satH = ((float)sath) / 100;
			float satS = ((float)sats) / 100;

			float mt = ((float)midtone) / 100;

			// With checkBox2 cleared the rois are copied unchanged, though the blur above has
			// already been built.
			if (!chk2 == true)
			{

				Nop.Apply(surface, surface2, rois, startIndex, length);
				return;
			}

			for (int curRectangleIndex = startIndex; curRectangleIndex < startIndex + length; ++curRectangleIndex)
			{
				Rectangle rect = rois[curRectangleIndex];

				for (int y = rect.Top; y < rect.Bottom; ++y)
				{
					ColorBgra* srcRowPointer = surface2.GetPointAddressUnchecked(rect.Left, y);
					ColorBgra* blurRowPointer = blurSurface.GetPointAddressUnchecked(rect.Left, y);
					ColorBgra* dstRowPointer = surface.GetPointAddressUnchecked(rect.Left, y);

					for (int x = rect.Left; x < rect.Right; ++x)
					{
						ColorBgra blur = blurRowPointer[0];
						
						float Rblur = blur.R;
						float Gblur = blur.G;
						float Bblur = blur.B;
						
						float avgblur = (Rblur + Gblur + Bblur) / 3;
						
						ColorBgra srccolor = srcRowPointer[0];
						
						float R = srccolor.R;
						float G = srccolor.G;
						float B = srccolor.B;
						byte A = srccolor.A;
						float iavg = (R + G + B) / 3;

						float multiplier;

						float avgcolor;
						
						//midtone recovery
						float midval = avgblur - iavg;
						// Pulls brightness toward the neighbourhood: mt 0.75, iavg 40 and avgblur
						// 80 give midval3 = 40 + 40 * 0.75 = 70.
						float midval2 = midval * mt;
						float midval3 = iavg + midval2;
						
						avgcolor = avgblur;

						float Rn = Rblur * Rv;
						float Gn = Gblur * Gv;
						float Bn = Bblur * Bv;
						
						// Taken together these give cav = (Rv*Rb + Gv*Gb + Bv*Bb) / (Rb + Gb +
						// Bb), which is 1 when all channel weights are 100.
						float Rnov = Rn / avgcolor;
						float Gnov = Gn / avgcolor;
						float Bnov = Bn / avgcolor;
						
						float cav = (Rnov + Gnov + Bnov) / 3;
						
						multiplier = 1;

						float shadowOn = 0;
						if (amount > 0)
						{
							shadowOn = 1;
						}

						//Shadows

						float Sb3 = 1 + (100 - rh_tones) * 2 / 100;
						// With Shadows_T 100, Sb3 = 0.8 and Sb2 = 50/(midval3+10) - 0.24: midval3
						// 70 gives 0.385, and above about 198 it clamps to 0, so bright pixels get
						// no lift.
						float Sb2 = 50f / (midval3 + 10) - 0.3f * Sb3;
						if (Sb2 < 0)
						{
							Sb2 = 0;
						}
						// The default br 5 caps Sb4 at 2, which is reached only when midval3 is
						// below about 12.
						float Sb4 = Math.Min((br + 1) / 3, Sb2);
						float Sb5 = 1 + Sb4 * cav * a;
						// Sm is Sb5 when Shadows > 0; otherwise it is multiplier + 1 = 2 and the
						// Rse path is chosen below.
						float Sm = shadowOn * Sb5 + (multiplier + 1) * (1 - shadowOn);

						float Rsa = R + iavg * (Sm - 1);
						float Rsc = R * Sm - Rsa;
						// satS blends an equal lift of all channels (at 0) with a plain multiply
						// by Sm (at 1); Rsg expresses the result as a ratio to R.
						float Rsd = Rsa + Rsc * satS;
						float Rse = R + (R - iavg) * satS * Sb4 * cav * (Sm - 1);
						float Rsg = (Rsd * shadowOn + Rse * (1 - shadowOn)) / R;

						float Gsa = G + iavg * (Sm - 1);
						float Gsc = G * Sm - Gsa;
						float Gsd = Gsa + Gsc * satS;
						float Gse = G + (G - iavg) * satS * Sb4 * cav * (Sm - 1);
						float Gsg = (Gsd * shadowOn + Gse * (1 - shadowOn)) / G;

						float Bsa = B + iavg * (Sm - 1);
						float Bsc = B * Sm - Bsa;
						float Bsd = Bsa + Bsc * satS;
						float Bse = B + (B - iavg) * satS * Sb4 * cav * (Sm - 1);
						float Bsg = (Bsd * shadowOn + Bse * (1 - shadowOn)) / B;

						//Highlights

						float Hb1 = 255 - iavg;
						// With High_T 20, Hb3 = 2.6 and Hb2 = 50/(265 - midval3) - 0.78, which is
						// positive only when midval3 exceeds about 201, so only bright pixels are
						// darkened.
						float Hb3 = 1 + (100 - crad) * 2 / 100;
						float Hb2 = 50f / (255 - midval3 + 10) - 0.3f * Hb3;
						if (Hb2 < 0)
						{
							Hb2 = 0;
						}
						float Hb4 = Math.Min((br + 1) / 3, Hb2);
						float Hb5 = 1 + Hb4 * multiplier * cav * a1;
						// Hb = (255 - iavg) * Hb4 * cav * a1, the darkening amount; the default
						// Highlights 0 makes it 0.
						float Hb = Hb1 * Hb5 - Hb1;

						float Rc = iavg - (iavg - R * Rsg) * satH * Hb4 * cav;
						float Rd = Hb + iavg - Rc;
						// With satH 0, Rc = iavg and Re = 1 - Hb/iavg: Hb 22 and iavg 220 scale
						// the channel by 0.9.
						float Re = 1 - Rd / Rc;

						float Gc = iavg - (iavg - G * Gsg) * satH * Hb4 * cav;
						float Gd = Hb + iavg - Gc;
						float Ge = 1 - Gd / Gc;

						float Bc = iavg - (iavg - B * Bsg) * satH * Hb4 * cav;
						float Bd = Hb + iavg - Bc;
						float Be = 1 - Bd / Bc;
						
						float Rr = R * Rsg * Re;
						float Gg = G * Gsg * Ge; 
						float Bb = B * Bsg * Be;
						
						// Rounded and clamped to 0..255; alpha is kept from the source.
						byte Ru = Int32Util.ClampToByte((int)Math.Round(Rr));
						byte Gu = Int32Util.ClampToByte((int)Math.Round(Gg));
						byte Bu = Int32Util.ClampToByte((int)Math.Round(Bb));
						
						srccolor = ColorBgra.FromBgra(Bu, Gu, Ru, A);
						dstRowPointer[0] = srccolor;
					
						srcRowPointer++;
						blurRowPointer++;
						dstRowPointer++;

					}

				}

			}
        }
        #endregion
    }
}
