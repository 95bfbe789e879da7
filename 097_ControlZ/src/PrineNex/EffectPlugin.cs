/*
 * Renders a procedural planet as a Paint.NET effect. OnSetRenderInfo copies the dialog's token
 * into static settings and the static Feature parameter sets, then TextureMaker builds the flat
 * texture into CS from layered noise. Render fills each requested rectangle from CS. It either
 * copies CS, or with Render3D maps it onto a disc centred in the selection with a lens projection,
 * light falloff and a soft rim. All settings and Features are static and shared by every instance,
 * and Render needs CS filled first. Progress and cancellation go out as text in the Tag of the
 * open form named EffectPluginConfigDialog.
 */
using System;

using PaintDotNet;
using PaintDotNet.Effects;
using static PaintDotNet.UserBlendOps;

using System.Drawing;
using System.Windows.Forms;

namespace PrineNex {
	[PluginSupportInfo(typeof(PluginSupportInfo))]
	public class EffectPlugin : Effect {
		public const double PIDIV180 = Math.PI / 180;

		public static string StaticName {
			get { return "Planetoid"; }
		}

		public static Bitmap StaticImage {
			get { return Planetoid.Properties.Resources.Icon1; }
		}

		public static string StaticSubMenuName {
			get { return SubmenuNames.Render; }
		}

		/// <summary>
		/// Layer switches. HideOcean works differently from the rest: when set, the source pixel is
		/// kept as the base instead of OceanColor.
		/// </summary>
		public static bool HideOcean;
		public static bool HideShallow;
		public static bool HideLand;
		public static bool HideForest;
		public static bool HideMountain;
		public static bool HideLowCloud;
		public static bool HideHighCloud;

		public static Color OceanColor, LandColor, ForestColor, MountainColor;
		public static Color LowCloudColor, HighCloudColor;

		public static int ShallowOpacity;

		public static bool Render3D;
		public static double LensFocalLength;
		public static double LightFocus, LightRotation, LightTilt;
		public static int LightIntensity;
		public static int AALevel;

		/// <summary>
		/// Clone of the source overwritten with the texture by TextureMaker, then read by Render.
		/// </summary>
		private Surface CS;

		private NormalBlendOp NormalBlend = new NormalBlendOp();
		private OverlayBlendOp OverlayBlend = new OverlayBlendOp();

		public EffectPlugin() : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags .Configurable) {

		}

		public override EffectConfigDialog CreateConfigDialog() {
			return new Planetoid.EffectPluginConfigDialog();
		}

		/// <summary>
		/// Maps dialog values onto Feature fields with fixed offsets and scales; for example,
		/// Shallows.Frequency is the slider value plus 25. Fields not assigned here keep their
		/// constructor values.
		/// </summary>
		protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs) {
			Planetoid.EffectPluginConfigToken token = (Planetoid.EffectPluginConfigToken)parameters;

			HideOcean = token.token_hideOcean;
			HideShallow = token.token_hideShallow;
			HideLand = token.token_hideLand;
			HideForest = token.token_hideForest;
			HideMountain = token.token_hideMountain;
			HideLowCloud = token.token_hideLowCloud;
			HideHighCloud = token.token_hideHighCloud;

			OceanColor = token.token_OceanColor;
			LandColor = token.token_LandColor;
			ForestColor = token.token_ForestColor;
			MountainColor = token.token_MountainColor;
			LowCloudColor = token.token_LowCloudColor;
			HighCloudColor = token.token_HighCloudColor;

			Shallows.Frequency = token.token_shallowFrequency + 25;
			Shallows.Coverage = token.token_shallowSize;
			Shallows.Persistence = token.token_shallowSharpness;
			ShallowOpacity = token.token_shallowOpacity;

			Land.Frequency = token.token_landFrequency + 12;
			Land.Coverage = token.token_landSize;

			Forest.Frequency = token.token_forestFrequency + 50;
			Forest.Coverage = token.token_forestSize + 4;

			Mountains.Frequency = token.token_mountainFrequency;
			Mountains.Coverage = token.token_mountainSize / 2;

			LowCloud.Frequency = token.token_lowcloudFrequency / 2;
			LowCloud.Coverage = token.token_lowcloudCoverage;
			LowCloud.Persistence = token.token_lowcloudPersistence + 19;
			LowCloud.Density = token.token_lowcloudDensity / 2;

			HighCloud.Frequency = token.token_highcloudFrequency + 5;
			HighCloud.Coverage = token.token_highcloudCoverage / 2 + 25;
			HighCloud.Persistence = token.token_highcloudPersistence * 80 / 100;
			HighCloud.Density = token.token_highcloudDensity * 70 / 100;

			// LightFocus becomes 180 minus the magnitude, so a token of 0 gives 180. AALevel is
			// negated, so the edge ramp in Render compares against a negative distance.
			LensFocalLength = token.token_LensFocalLength / 100d;
			LightFocus = 180d - Math.Abs(token.token_LightFocus);
			LightRotation = token.token_LightRotation;
			LightTilt = token.token_LightTilt;
			LightIntensity = token.token_LightIntensity;
			Render3D = token.token_render3D;
			AALevel = token.token_AALevel * -1;

			// The whole texture is built here, in one pass, before any Render call reads CS.
			this.TextureMaker(dstArgs.Surface , srcArgs.Surface , srcArgs.Surface.Bounds);

			if(base.IsCancelRequested) {
				Form ActiveForm = Application.OpenForms["EffectPluginConfigDialog"];
				if(ActiveForm != null) {
					ActiveForm.Tag = Convert.ToString(100);
				}
			}

			base.OnSetRenderInfo(parameters , dstArgs , srcArgs);
		}

		protected void OnRender(RenderArgs dstArgs , RenderArgs srcArgs , Rectangle[] rois , int StartIndex , int Length) {

		}

		public override void Render(EffectConfigToken parameters , RenderArgs dstArgs , RenderArgs srcArgs , Rectangle[] rois , int startIndex , int length) {
			Rectangle rect = base.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
			double dstX = 0 , dstY = 0;
			// Integer division happens before conversion, so a 101-pixel-tall selection gives a
			// sphere radius of 50.
			double heightd2 = (rect.Bottom - rect.Top) / 2;
			double widthd2 = (rect.Right - rect.Left) / 2;
			double centX = widthd2 + rect.Left;
			double centY = heightd2 + rect.Top;
			double pitch = 0 , dist = 0 , curY = 0 , curZ = 0;
			// Focal length squared times half-width times 8; with focal length 1 and half-width
			// 100 it is 800. Larger values bring samples closer to their own pixel, which flattens
			// the bulge.
			double flsq8 = (LensFocalLength * LensFocalLength) * widthd2 * 8;

			double x, y, z;
			// The light position is the tilt in radians split along the rotation and scaled by
			// 1/1.75. Tilt 90 at rotation 0 gives lightx about 0.898 and lighty 0.
			double lightx = (LightTilt * PIDIV180) * Math.Cos(LightRotation * PIDIV180) / 1.75;
			double lighty = (LightTilt * PIDIV180) * Math.Sin(LightRotation * PIDIV180) / 1.75;
			double rdist = Math.Abs(LightFocus / 82);

			double lightMult = 0.25 + ((double)LightIntensity / 125);
			lightx *= Math.Sqrt(1 - (lighty * lighty));
			lighty *= Math.Sqrt(1 - (lightx * lightx));
			int i, totalLength = (srcArgs.Surface.Size.Height - 1) * (srcArgs.Surface.Size.Width - 1), progress = 0;
			for(i = startIndex; i < startIndex + length; i++) {
				Rectangle roi = rois[i];
				for(int y1 = roi.Top; y1 < roi.Bottom; y1++) {
					curY = y1 - centY;
					// Half-chord of the disc at this row; rows beyond the radius give NaN.
					dist = Math.Sqrt((heightd2 * heightd2) - (curY * curY));
					for(int x1 = roi.Left; x1 < roi.Right; x1++) {
						if(base.IsCancelRequested) {
							Form ActiveForm = Application.OpenForms["EffectPluginConfigDialog"];
							if(ActiveForm != null) {
								ActiveForm.Tag = Convert.ToString(100);
							}
							return;
						}
						if(!Render3D) {
							dstArgs.Surface[x1 , y1] = CS[x1 , y1];
						} else {

							//Rectilinear Projection Determination
							curZ = x1 - centX;
							// Example: with flsq8 800, radius 100, on the middle row 50 pixels
							// right of centre, pitch is 800+86.6. The sample then lands 45.1 right
							// of centre. On the rim pitch equals flsq8 and the sample is the pixel
							// itself.
							pitch = flsq8 + Math.Sqrt((dist * dist) - (curZ * curZ));

							dstX = ((curZ * flsq8) / pitch) + centX;
							curZ = y1 - centY;
							dstY = ((curZ * flsq8) / pitch) + centY;

							// Offset from the light point to the sample, normalised by the
							// half-size and scaled by rdist.
							x = (lightx - ((dstX - centX) / widthd2 * rdist));
							y = (lighty - ((dstY - centY) / heightd2 * rdist));

							// Light factor: z is 1 within distance lightMult of the light point,
							// falls linearly to 0 at 1+lightMult, then is scaled by lightMult.
							// With intensity 125, lightMult is 1.25, giving full 1.25 out to
							// distance 1.25 and 0 at 2.25.
							z = (1.0 + (lightMult - Math.Sqrt(x * x + y * y)));
							z = z > 1d ? 1d : z < 0 ? 0 : z;
							z *= lightMult;

							ColorBgra point = CS.GetBilinearSample((float)(dstX) , (float)(dstY));
							HsvColor src = HsvColor.FromColor(point.ToColor());
							int hue = src.Hue;
							int sat = src.Saturation;
							// Only the HSV value is scaled, clamped to 0..100; hue and saturation
							// are kept.
							int light = (int)((float)src.Value * z);
							if(light > 100) {
								light = 100;
							}
							if(light < 0) {
								light = 0;
							}
							src = new HsvColor(hue , sat , light);
							ColorBgra dst = ColorBgra.FromColor(src.ToColor());

							// offset is the radial distance minus the radius. Outside the disc it
							// gives alpha 0, deeper than AALevel it gives full alpha, and in
							// between a ramp. With AALevel -4, a pixel 2 inside the rim keeps half
							// its alpha.
							double offset = Math.Sqrt((x1 - centX) * (x1 - centX) + (y1 - centY) * (y1 - centY)) - heightd2;

							offset = offset > 0 ? 0 : offset < AALevel ? 1 : offset / AALevel;

							dst.A = (byte)((float)point.A * offset);

							dstArgs.Surface[x1 , y1] = dst;

						}
						// 50 plus x1*y1 scaled against the image area, written out only once per
						// rectangle.
						progress = (x1 * y1 * 50 / totalLength) + 50;
					}
				}
				Form ActiveForm1 = Application.OpenForms["EffectPluginConfigDialog"];
				if(ActiveForm1 != null) {
					ActiveForm1.Tag = Convert.ToString(progress);
				}
			}
			Form ActiveForm2 = Application.OpenForms["EffectPluginConfigDialog"];
			if(ActiveForm2 != null) {
				ActiveForm2.Tag = Convert.ToString(100);
			}
		}

		/// <summary>
		/// Sums Octaves samples of Smooth, doubling the scale and multiplying the amplitude by
		/// persist each time. It then shifts by coverage, scales by density and clamps to 0..1. For
		/// LandTexture: gain 0.0321, persist 0.7, starting amplitude 1.7, shift 0.2, scale 0.7.
		/// </summary>
		private double PerlinNoise2d(int x , int y , Feature style) {
			double value = 0;
			double gain = 0.12 / Math.Sqrt(style.Frequency);
			double persist = (30 + style.Persistence / 2) / 100d;
			double ampMult = style.Amplitude / 20d;
			double covMult = -2 + style.Coverage / 20d;
			double densMult = (style.Density / 20d) - 1;
			double oct = style.Octaves;
			for(int i = 0; i < oct; i++) {
				value += (Smooth(x * gain , y * gain , style) * ampMult);
				gain *= 2.0;
				ampMult *= persist;
			}
			value = (value + covMult) * densMult;
			value = value > 1d ? 1d : value < 0 ? 0 : value;
			return value;
		}

		private double Smooth(double x , double y , Feature style) {
			// Hashes the four integer lattice corners around (x, y) and blends them with cosine
			// weights, first along x, then along y.
			double Na = Noise((int)(x) , (int)(y) , style);
			double Nb = Noise((int)(x) + 1 , (int)(y) , style);
			double Nc = Noise((int)(x) , (int)(y) + 1 , style);
			double Nd = Noise((int)(x) + 1 , (int)(y) + 1 , style);
			double Nab = Interpolate(Na , Nb , (x - (int)(x)));
			double Ncd = Interpolate(Nc , Nd , (x - (int)(x)));
			return Interpolate(Nab , Ncd , (y - (int)(y)));
		}

		private double Noise(int x , int y , Feature style) {
			// Integer hash of the lattice point using the feature's seeds. The int arithmetic
			// wraps, the mask keeps 31 bits, and dividing by 2^30 maps the result to roughly
			// -1..1.
			int seed = x + y * 57;
			seed = (seed << 13) ^ seed;
			return 1.0 - ((seed * (seed * seed * style.SeedAlpha + style.SeedBeta) + style.SeedGamma) & 0x7FFFFFFF) / 1073741824d;
		}

		private double Interpolate(double x , double y , double a) {
			// Weight a1 eases from 0 to 1, so a=0 returns x, a=1 returns y and a=0.5 the mean.
			double a1 = (1 - Math.Cos(a * Math.PI)) * 0.5;
			return ((x * (1 - a1)) + (y * a1));
		}

		private void TextureMaker(Surface dst , Surface src , Rectangle rect) {
			// Fills CS over the selection's bounding box; pixels outside it keep the cloned
			// source. Layers are blended bottom up: base, shallows, land with its detail, low
			// cloud, high cloud. Each layer's alpha is its noise value times a cap.
			Rectangle rect1 = base.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
			CS = src.Clone();
			int counter;
			int totalLength = (rect1.Width - 1) * (rect1.Height - 1), progress = 0;
			for(int y = rect1.Top; y < rect1.Bottom; y++) {
				for(int x = rect1.Left; x < rect1.Right; x++) {
					if(IsCancelRequested) {
						Form ActiveForm = Application.OpenForms["EffectPluginConfigDialog"];
						if(ActiveForm != null) {
							ActiveForm.Tag = Convert.ToString(100);
						}
						return;
					}
					ColorBgra map = HideOcean ? src[x , y] : ColorBgra.FromColor(OceanColor);
					if(!HideShallow) {
						ColorBgra Shall = ColorBgra.White;
						// Overlay-blended white whose alpha is the noise times ShallowOpacity
						// lightens the base where the noise is high.
						Shall.A = (byte)(PerlinNoise2d(x , y , Shallows) * ShallowOpacity);
						map = OverlayBlend.Apply(map , Shall);
					}
					if(!HideLand) {
						ColorBgra Land0 = ColorBgra.FromColor(LandColor);
						Land0.A = (byte)(PerlinNoise2d(x , y , Land) * 255);
						// Forest, mountains and the dark speckle are added only where the land
						// noise exceeds 120 of 255, so they never appear over open sea.
						if(Land0.A > 120) {
							if(!HideForest) {
								ColorBgra Forest0 = ColorBgra.FromColor(ForestColor);
								Forest0.A = (byte)(PerlinNoise2d(x , y , Forest) * 82);
								Land0 = NormalBlend.Apply(Land0 , Forest0);
							}
							if(!HideMountain) {
								ColorBgra Mounts = ColorBgra.FromColor(MountainColor);
								Mounts.A = (byte)(PerlinNoise2d(x , y , Mountains) * 85);
								Land0 = NormalBlend.Apply(Land0 , Mounts);
							}
							ColorBgra LandText = ColorBgra.FromBgra(48 , 48 , 48 , 255);
							LandText.A = (byte)(PerlinNoise2d(x , y , LandTexture) * 60);
							Land0 = NormalBlend.Apply(Land0 , LandText);
						}
						map = NormalBlend.Apply(map , Land0);
					}
					if(!HideLowCloud) {
						ColorBgra lowCloud = ColorBgra.FromColor(LowCloudColor);
						lowCloud.A = (byte)(PerlinNoise2d(x , y , LowCloud) * 255);
						map = NormalBlend.Apply(map , lowCloud);
					}
					if(!HideHighCloud) {
						ColorBgra highCloud = ColorBgra.FromColor(HighCloudColor);
						highCloud.A = (byte)(PerlinNoise2d(x , y , HighCloud) * 255);
						map = NormalBlend.Apply(map , highCloud);
					}
					// The finished pixel goes into CS, which Render reads later.
					this.CS[x , y] = map;
					counter = x * y * 50 / totalLength + 50;
					progress = counter;
				}
				Form ActiveForm1 = Application.OpenForms["EffectPluginConfigDialog"];
				if(ActiveForm1 != null) {
					ActiveForm1.Tag = Convert.ToString(progress);
				}
			}
		}

		/// <summary>
		/// r must stay declared above the Feature fields, because static initializers run in
		/// textual order. Seeds differ on each load but stay fixed within one session.
		/// </summary>
		static Random r = new Random();
		/// <summary>
		/// Arguments in order: frequency, persistence, amplitude, coverage, density, octaves, then
		/// three random hash seeds.
		/// </summary>
		public static Feature Shallows = new Feature(100 , 100 , 68 , 42 , 48 , 2 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));
		public static Feature Land = new Feature(62 , 49 , 48 , 50 , 39 , 8 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));
		public static Feature Forest = new Feature(100 , 100 , 32 , 54 , 40 , 3 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));
		public static Feature Mountains = new Feature(41 , 100 , 24 , 20 , 34 , 6 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));
		public static Feature LandTexture = new Feature(14 , 80 , 34 , 44 , 34 , 8 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));
		public static Feature LowCloud = new Feature(24 , 69 , 34 , 44 , 24 , 8 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));
		public static Feature HighCloud = new Feature(39 , 37 , 10 , 42 , 39 , 8 , r.Next(1000 , 10000) , r.Next(100000 , 1000000) , r.Next(1000000000 , 2000000000));

		///<summary>
		///Holds a set of parameters the 2dPerlinNoise Generator uses to create a given PNoise style.
		///</summary>
		public class Feature {
			public int Frequency;
			public int Persistence;
			public int Amplitude;
			public int Coverage;
			public int Density;
			/// <summary>
			/// Number of noise layers summed by PerlinNoise2d.
			/// </summary>
			public int Octaves;
			public int SeedAlpha;
			public int SeedBeta;
			public int SeedGamma;

			public Feature(
			int f,
			int p ,
			int a ,
			int c ,
			int d ,
			int o ,
			int sA ,
			int sB ,
			int sG
			) {
				this.Frequency = f;
				this.Persistence = p;
				this.Amplitude = a;
				this.Coverage = c;
				this.Density = d;
				this.Octaves = o;
				this.SeedAlpha = sA;
				this.SeedBeta = sB;
				this.SeedGamma = sG;
			}
		}
	}
}
