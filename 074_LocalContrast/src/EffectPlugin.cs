/*
 * Applies a Paint.NET local-contrast effect: each pixel's difference from a blurred copy of the
 * source is scaled and added back to it. Render keeps one blurred surface across calls, rebuilt
 * when the radius changes, and builds a weight table indexed by luminance from the Shadows,
 * Midtones and Highlights flags. It then hands each rectangle to RenderRect. RenderRect scales the
 * detail further by Amount and by protection factors near the channel extremes, and spreads it
 * over R, G and B.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
namespace LocalContrast
{	
	// This is the main class for the effect plugin. All of the plugin behavior is described by this class.
	public class EffectPlugin : Effect
	{
		#region StaticData
		// The following values are static so that they can be accessed unambiguously from the EffectPluginConfigDialog class.
		#pragma warning disable 1591
		public static string StaticName 
		{
			get {return "Local Contrast";}
		}
		/// <summary>
		/// Each read loads a new Bitmap from the embedded resource EffectPluginIcon.png, resolved
		/// relative to the EffectPlugin type.
		/// </summary>
		public static Bitmap StaticImage
		{
					get { return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png"); }
		}
		public static string StaticSubMenuName
		{
			get { return  SubmenuNames.Photo; }
		}
		#pragma warning restore 1591
		#endregion
		#region copy first for no change
		/// <summary>
		/// Copies source pixels to the destination unchanged over the given rectangles.
		/// </summary>
		private UnaryPixelOps.Identity Nop = new UnaryPixelOps.Identity();
		#endregion
		
		public EffectPlugin()
		: base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
		{
		}

		public override EffectConfigDialog CreateConfigDialog()
		{
			return new EffectPluginConfigDialog();
		}
				
		#region OnRender
		/// <summary>
		/// Blurred copy of the whole source, shared by every Render call. Xrad is the radius it was
		/// built with, and surfaceLock serializes the check-and-build so concurrent calls share one
		/// blur.
		/// </summary>
		Surface tempSurface = null;
		int Xrad;
		private readonly object surfaceLock = new object();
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
		// Most of the rendering of the effect is performed here.
		public unsafe override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
		{
{
EffectPluginConfigToken EffParms = (EffectPluginConfigToken)parameters;
Surface dest = dstArgs.Surface;
Surface src = srcArgs.Surface;
// Initial Parameters
int currentRadius = EffParms.Radius;
Surface blurred;
lock(surfaceLock)
{
// A radius change invalidates the cache; the old surface is disposed before a new one is built
// below.
if((Xrad != currentRadius) && (tempSurface != null))
{
	tempSurface.Dispose();
	tempSurface = null;
}
if(tempSurface == null)
{
	// The blur covers the full source size, so RenderRect can read it at any coordinate of its
	// rectangle.
	tempSurface = new Surface(srcArgs.Size);
	Fastblur blurmaker = new Fastblur();
	blurmaker.Blur(currentRadius, tempSurface, src);
	Xrad = currentRadius;
}
blurred = tempSurface;
}
 int Xstrength = EffParms.Amount;
 float strength = (float)Xstrength/100f;
 int Xprotect = EffParms.Protect / 1;
 bool viewmask = EffParms.checkBox1;
 bool shad = EffParms.Shadows;
 bool mid = EffParms.Midtones;
 bool high = EffParms.Highlights;
// With checkBox1 off, the destination gets an exact copy of the source.
if(viewmask == false){Nop.Apply(dest, src, rois, startIndex, length); return;}
		// Index i stands for luminance i/10, so 2551 entries cover 0 to 255.0, and each entry
		// stores a weight from 0 to 1 times 1000. Shadows fade out over 85..115, midtones fade in
		// over 55..85 and out over 170..200, and highlights fade in over 140..170.
		int[] lookupTable = new int[2551];
		for(int loop = 0; loop < 2551; ++loop)	{
		float LVu = (float)loop * .1f;
		float lookupf01 = 1f;
			// Each block handles one combination of flags; with all three on, none applies and
			// every weight stays 1. Example, shadows only at luminance 100: 1 - (100-85)/30 = 0.5,
			// stored as 500.
			if(shad == true && mid == false && high == false)
			{
				if(LVu > 85f) {lookupf01 = 1f-((LVu - 85f)/30f);}
				if(LVu > 115f){lookupf01 = 0f;}
			}
			if(shad == true){
			if(mid == true && high == false)
			{
				if(LVu > 170f) {lookupf01 = 1f-((LVu - 170f)/30f);}
				if(LVu > 200f){lookupf01 = 0f;}
			}
			}
			if(shad == false){
			if(mid == true && high == false)
			{	
				if(LVu < 85f){lookupf01 = (LVu - 55f)/30f;}
				if(LVu < 55f){lookupf01 = 0f;}
				if(LVu > 170f){lookupf01 = 1f-((LVu - 170f)/30f);}
				if(LVu > 200f){lookupf01 = 0f;}
			}
			}
			if(shad == false){
			if(mid == true)
			{	
			if(high == true)
			{
				if(LVu < 85f){lookupf01 = (LVu - 55f)/30f;}
				if(LVu < 55f){lookupf01 = 0f;}
			}
			}
			}
			if(shad == false){
			if(mid == false)
			{
			if(high == true)
			{
				if(LVu < 170f){lookupf01 = (LVu - 140f)/30f;}
				if(LVu < 140f){lookupf01 = 0f;}
			}
			}
			}
			// Shadows and highlights without midtones: full below 85, falling to 0 at 115, zero up
			// to 140, rising to full at 170.
			if(shad == true){
			if(mid == false)
			{
			if(high == true)
			{	
				lookupf01 = 0f;
				if(LVu < 115f) {lookupf01 = 1f-((LVu - 85f)/30f);}
				if(LVu < 85f) {lookupf01 = 1f;}
				if(LVu > 140f) {lookupf01 = (LVu - 140f)/30f;}
				if(LVu > 170f) {lookupf01 = 1f;}
			}
			}
			}
			if(shad == false)
			{
				if(mid == false)
				{	
				if(high == false)
				{
				lookupf01 = 0f;
				}
			}
			}
		lookupf01 = lookupf01 * 1000f;
		lookupTable[loop] = (int)lookupf01;
		}
		for (int i = startIndex; i < startIndex + length; i++) {
					{
						RenderRect(dest, src, rois[i], lookupTable, blurred, strength, Xprotect);
					}
				}
}
}
		#endregion
// Regular Rendering
unsafe void RenderRect(Surface dst, Surface src, Rectangle rect, int[] lookupTable, Surface blured, float strength, int protect)
{
                // Source, blurred and destination surfaces share coordinates, so their three
                // pointers walk each row in step.
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    ColorBgra* srcPtr = src.GetPointAddressUnchecked(rect.Left, y);
					ColorBgra* blurPtr = blured.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);
                    
                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                    ColorBgra bxx = (ColorBgra)(*blurPtr);
						float blurR = bxx.R;
						float blurG = bxx.G;
						float blurB = bxx.B;
						// Luminance is the plain average of R, G and B, here for the blurred pixel
						// and below for the source; their difference is the detail to amplify.
						float LuminanceBlur = (blurR+blurG+blurB)/3f;
						ColorBgra bx = (ColorBgra)(*srcPtr);
						float originR = bx.R;
						float originG = bx.G;
						float originB = bx.B;
						byte OriginA = bx.A;
						float LuminanceOrig = (originR+originG+originB)/3f;
						float diff = LuminanceOrig-LuminanceBlur;
						//table is udes for not linear hight/lowlight mask contrast control
                        float detailcorrection = lookupTable[(int)(LuminanceOrig*10f)]*.001f;
float protectLow = 0f;
// Protect 0 gives a floor of 1.0, 30 gives (5-3)*0.2 = 0.4, and 50 gives 0. Above 50 it moves both
// thresholds inward by protectHigh levels: 70 gives 10, 100 gives 25.
if(protect < 50){protectLow = (5f-((float)protect/10f))*20f/100f;}
float protectHigh = 0f;
if(protect > 50){protectHigh = (((float)protect/10f)-5f)*5f;}
// in/out    
float markHighlights = Math.Max(originR,Math.Max(originG,originB));// it automatically computes highest channel
float compressHi = (255f-protectHigh);	
float offset = markHighlights-compressHi-.1f;
float ludivisor = markHighlights+50f-compressHi-.1f;
float basemul = 0f;
if(offset > 0f){basemul = protectLow;}
float outplusone = 0f;
if(ludivisor < 0f){outplusone = (float)1f;}
float inlow = 0f;
if(offset < 0f){inlow = (float)1f;}
float outlow = 1f-outplusone;
float scaledown = (float)(1f-(ludivisor/50f)*(1f-protectLow));
float outdark = (scaledown*outlow*inlow);
float outadditive = outplusone+basemul+outdark;
//lowlight control
float markLowlights = Math.Min(originR,Math.Min(originG,originB));// it automatically computes lowest channel
float compressLow = protectHigh;	
float loffset = compressLow-markLowlights-.1f;
float lludivisor = compressLow+50f-markLowlights-.1f;
float lbasemul = 0f;
if(loffset > 0f){lbasemul = protectLow;}
float loutplusone = 0f;
if(lludivisor < 0f){loutplusone = (float)1f;}
float linlow = 0f;
if(loffset < 0f){linlow = (float)1f;}
float loutlow = 1f-loutplusone;
float lscaledown = (float)(1f-(lludivisor/50f)*(1f-protectLow));
float loutdark = (lscaledown*loutlow*linlow);
float loutadditive = loutplusone+lbasemul+loutdark;

						// The factors multiply, so any one at 0 leaves the pixel unchanged.
						float detail = diff*strength*outadditive*loutadditive*detailcorrection;
						//lum back reduces de gamma shift
						float lumback = (originR/LuminanceOrig);
						float lumbackG = (originG/LuminanceOrig);
						float lumbackB = (originB/LuminanceOrig);
						
						float lumbv = (detail*lumback);
						float lumbvG = (detail*lumbackG);
						float lumbvB = (detail*lumbackB);
						
						float addred = originR+lumbv;
						float addgreen = originG+lumbvG;
						float addblue = originB+lumbvB;

						ColorBgra c;
						// Each channel is rounded and clamped to 0..255, and alpha is copied from
						// the source.
						byte red = Int32Util.ClampToByte((int)Math.Round(addred));
						byte green = Int32Util.ClampToByte((int)Math.Round(addgreen));
						byte blue = Int32Util.ClampToByte((int)Math.Round(addblue));
						c = ColorBgra.FromBgra(blue, green, red, OriginA);
						*dstPtr = c;	
                        srcPtr++;
                        blurPtr++;
                        dstPtr++;
                    }
                }
}
    }
}
