/*
 * Paint.NET distortion effect that mirrors the image across a horizontal shore row into the rows
 * below it, ripples the mirrored copy with sine waves, and can blur and fade it. The property
 * collection and config UI define ten settings. OnSetRenderInfo copies the chosen values into
 * private fields, and OnRender then passes each region of interest to RenderRI, which only reads
 * those fields and the source surface. For each pixel, RenderRI takes the shore row either from
 * the Distance percentage or, with the Alpha option, by scanning upward for the first
 * non-transparent row. Pixels on or above the shore are copied unchanged unless full-height
 * distortion is on; the rest are averages of wave-displaced samples.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace WaterReflectionEffect
{

  public sealed class WaterReflectionFx : PropertyBasedEffect{
    public enum PropertyNames{Distance, Scale, Duration, Blur, Angle, WindX, DistortX, FullH, Formula, Alpha}
    /// <summary>
    /// English name of the UI culture; an exact match with "French" selects the French name and
    /// labels, and any other value gets English.
    /// </summary>
    public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;
    private double iDistance;
    private double iScale;
    private double iDuration;
    private int iBlur;
    private double iAngle;
    private double iWindX;
    private double iDistortX;
    private bool iFormula;
    private bool iFullH;
    private bool iAlpha;
    public static string StaticName
    {get{if(CICC == "French") return "Réflexion liquide";else return "Water Reflection";}}
    public static Bitmap StaticImage{get{return WaterReflection.Resource.WaterReflection;}}
    public static string StaticSubMenuName{get{return SubmenuNames.Distort;}}
    

    public WaterReflectionFx():base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable){}

    protected override PropertyCollection OnCreatePropertyCollection(){
      List<Property> Props = new List<Property>();
      // The lower bounds keep the divisors in RenderRI non-zero: Scale of at least 0.01 keeps Wlen
      // = height / Scale finite. Distance can be 0, which RenderRI handles by nudging the shore
      // off row 0.
      Props.Add(new DoubleProperty(PropertyNames.Distance, 50.0, 0.0, 100.0));
      Props.Add(new DoubleProperty(PropertyNames.Scale, 10.0, 0.01, 400.0));
      Props.Add(new DoubleProperty(PropertyNames.Duration, 100.0, 0.01, 200.0));
      Props.Add(new Int32Property(PropertyNames.Blur, 00, 0, 10));
      Props.Add(new DoubleProperty(PropertyNames.Angle, 00.0, -180.0, 180.0));
      Props.Add(new DoubleProperty(PropertyNames.WindX, 00.0, -100.0, 100.0));
      Props.Add(new DoubleProperty(PropertyNames.DistortX, 00.0, -100.0, 100.0));
      Props.Add(new BooleanProperty(PropertyNames.Formula, false));
      Props.Add(new BooleanProperty(PropertyNames.FullH, false));
      Props.Add(new BooleanProperty(PropertyNames.Alpha, false));
      return new PropertyCollection(Props);
    }

    protected override ControlInfo OnCreateConfigUI(PropertyCollection props){
      ControlInfo ConfigUI = CreateDefaultConfigUI(props);
      if(CICC == "French"){
        ConfigUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance (0-100%,dft:50%)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Scale, ControlInfoPropertyNames.DisplayName, "Fréquence des vagues (0.01-400,dft:10)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Duration, ControlInfoPropertyNames.DisplayName, "Durée (0.01-200%,dft:100%)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Blur, ControlInfoPropertyNames.DisplayName, "Niveau de flou (0-10,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle de départ (-180-180,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.WindX, ControlInfoPropertyNames.DisplayName, "Vent (-100-100,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.DistortX, ControlInfoPropertyNames.DisplayName, "Déformation (-100-100,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Formula, ControlInfoPropertyNames.Description, "Eau transparente");
        ConfigUI.SetPropertyControlValue(PropertyNames.FullH, ControlInfoPropertyNames.Description, "Déformer sur toute la haute d'image");
        ConfigUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Utiliser la transparence comme rivage");
      }else{
        ConfigUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance (0-100%,dft:50%)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Scale, ControlInfoPropertyNames.DisplayName, "Waves period (0.01-400,dft:10)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Duration, ControlInfoPropertyNames.DisplayName, "Duration (0.01-200%,dft:100%)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Blur, ControlInfoPropertyNames.DisplayName, "Blur level (0-10,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Start angle (-180-180,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.WindX, ControlInfoPropertyNames.DisplayName, "Wind (-100-100,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.DistortX, ControlInfoPropertyNames.DisplayName, "Distort (-100-100,dft:0)");
        ConfigUI.SetPropertyControlValue(PropertyNames.Formula, ControlInfoPropertyNames.Description, "Transparent water");
        ConfigUI.SetPropertyControlValue(PropertyNames.FullH, ControlInfoPropertyNames.Description, "Distort full height");
        ConfigUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Use transparency as shore");
      }
      ConfigUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.SliderLargeChange, 5d);
      ConfigUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.SliderSmallChange, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.UpDownIncrement, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.Scale, ControlInfoPropertyNames.SliderShowTickMarks, true);
      ConfigUI.SetPropertyControlValue(PropertyNames.Duration, ControlInfoPropertyNames.SliderLargeChange, 5d);
      ConfigUI.SetPropertyControlValue(PropertyNames.Duration, ControlInfoPropertyNames.SliderSmallChange, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.Duration, ControlInfoPropertyNames.UpDownIncrement, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.Blur, ControlInfoPropertyNames.SliderLargeChange, 2);
      ConfigUI.SetPropertyControlValue(PropertyNames.Blur, ControlInfoPropertyNames.SliderSmallChange, 1);
      ConfigUI.SetPropertyControlValue(PropertyNames.Blur, ControlInfoPropertyNames.UpDownIncrement, 1);
      ConfigUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);
      ConfigUI.SetPropertyControlValue(PropertyNames.WindX, ControlInfoPropertyNames.SliderLargeChange, 5d);
      ConfigUI.SetPropertyControlValue(PropertyNames.WindX, ControlInfoPropertyNames.SliderSmallChange, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.WindX, ControlInfoPropertyNames.UpDownIncrement, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.DistortX, ControlInfoPropertyNames.SliderLargeChange, 5d);
      ConfigUI.SetPropertyControlValue(PropertyNames.DistortX, ControlInfoPropertyNames.SliderSmallChange, 1d);
      ConfigUI.SetPropertyControlValue(PropertyNames.DistortX, ControlInfoPropertyNames.UpDownIncrement, 1d);
      // The three boolean options share one "Options:" heading, and the next two get empty display
      // names. Each checkbox is then labelled by the Description text set above.
      ConfigUI.SetPropertyControlValue(PropertyNames.Formula, ControlInfoPropertyNames.DisplayName, "Options:");
      ConfigUI.SetPropertyControlValue(PropertyNames.FullH, ControlInfoPropertyNames.DisplayName, string.Empty);
      ConfigUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, string.Empty);
      return ConfigUI;
    }

    /// <summary>
    /// Every setting is read into a field here, so this must run before OnRender. RenderRI depends
    /// on these fields and never reads the token.
    /// </summary>
    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs){
      iDistance = newToken.GetProperty<DoubleProperty>(PropertyNames.Distance).Value;
      iScale = newToken.GetProperty<DoubleProperty>(PropertyNames.Scale).Value;
      iDuration = newToken.GetProperty<DoubleProperty>(PropertyNames.Duration).Value;
      iBlur = newToken.GetProperty<Int32Property>(PropertyNames.Blur).Value;
      iAngle = newToken.GetProperty<DoubleProperty>(PropertyNames.Angle).Value;
      iWindX = newToken.GetProperty<DoubleProperty>(PropertyNames.WindX).Value;
      iDistortX = newToken.GetProperty<DoubleProperty>(PropertyNames.DistortX).Value;
      iFormula = newToken.GetProperty<BooleanProperty>(PropertyNames.Formula).Value;
      iFullH = newToken.GetProperty<BooleanProperty>(PropertyNames.FullH).Value;
      iAlpha = newToken.GetProperty<BooleanProperty>(PropertyNames.Alpha).Value;
      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    /// <summary>
    /// Handles the slice rois[startIndex .. startIndex+length-1]. Each rectangle writes only its
    /// own destination pixels.
    /// </summary>
    protected override void OnRender(Rectangle[] rois, int startIndex, int length){
      for(int i = startIndex; i < startIndex + length; ++i){
        Rectangle Ractg = rois[i];
        RenderRI(DstArgs.Surface, SrcArgs.Surface, Ractg);
      }
    }

    private void RenderRI(Surface dst, Surface src, Rectangle rect){
      PdnRegion TSel = EnvironmentParameters.GetSelection(src.Bounds);
      Rectangle RSel = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
      ColorBgra KPCol = EnvironmentParameters.PrimaryColor;
      ColorBgra Pixel = KPCol;
      // Degrees to radians (π/180), so the default 0° gives a phase of 0.
      double Angle = 0.017453292519943295 * iAngle;
      double Amplitude = 2.0;
      // Horizontal displacement amplitude of the waves: 2 pixels at the default Distort of 0.
      double Bright = 2.0 + iDistortX;
      // With the default Duration of 100, Alpha is 2. The transparent-water fade then reaches zero
      // at twice the shore row.
      double Alpha = iDuration / 50.0;
      int dHeight = dst.Height;
      int dWidth = dst.Width;
      // Horizontal phase offset of the waves. With the default Wind of 0 it is half the width,
      // e.g. 200 for a 400-pixel-wide image.
      double Wind = dst.Width * (50.0 - iWindX) / 100.0;
      // Shore row used when Alpha is off. For example, height 400 and Distance 50 give row 200.
      double DYN = dst.Height * iDistance / 100.0;
      double Bord = 0.0;
      // Wavelength scale. Height 400 and Scale 10 give 40.
      double Wlen = dst.Height / iScale;
      for(int y = rect.Top; y < rect.Bottom; ++y){
        // Vertical blur window, clamped to the image rows. The horizontal window is not clamped,
        // because samples go through GetBilinearSampleClamped.
        int TBlur = y - iBlur;
        int DBlur = y + iBlur;
        if (TBlur < 0) TBlur = 0;
        if (DBlur >= dHeight) DBlur = dHeight - 1;
        for(int x = rect.Left; x < rect.Right; ++x){
          if (iAlpha){
            Bord = 0.0;
            // Walks up from y and stops at the first row that is at or above the selection top or
            // has non-zero alpha. If the loop runs out at row 0, Bord stays 0. An opaque pixel at
            // y itself makes Bord = y, so that pixel is kept rather than reflected.
            for(int Val = y; Val > 0; --Val){
              if (!(Val > RSel.Top && src[x, Val].A == 0)){
                Bord = Val;
                break;
              }
            }
          }else{
            Bord = DYN;
          }
          // A shore on row 0 (distance 0, or a column transparent up to the top) is nudged off
          // zero because the wave and transparent-water terms below divide by it.
          if (Bord == 0.0) Bord = 0.00001;
          // Only pixels strictly below the shore are rebuilt, unless full-height distortion is on.
          if(iFullH || y > Bord){
            int LBlur = x - iBlur;
            int RBlur = x + iBlur;
            int KR = 0;
            int KG = 0;
            int KB = 0;
            int KA = 0;
            int CBlur = 0;
            // Averages a (2·Blur+1)-square window of samples. Blur 0 gives one sample and Blur 2
            // gives up to 25; vertical clipping reduces the count, which CBlur tracks.
            for(int Dest = TBlur; Dest <= DBlur; ++Dest){
              double Trigon = 0.0;
              // Grows with the distance below the shore. With Wlen 40 and Bord 200, Dest 300 gives
              // 40·100/200 = 20. At Dest == Bord it is 0, so it is nudged because it is used as a
              // divisor next.
              Trigon = Wlen * (Dest - Bord) / Bord;
              if (Trigon == 0.0) Trigon = 0.00001;
              for(int Sour = LBlur; Sour <= RBlur; ++Sour){
                float Power = 0.0f;
                float Force = 0.0f;
                Power = (float) (Bright * System.Math.Sin((Sour + Wind) / Trigon));
                Force = (float) (Power + Trigon * System.Math.Sin(Angle + iWindX * Dest / Trigon));
                // Mirrors Dest about the shore, plus the wave offset. Bord 200 and Dest 250 give
                // source row 150 + Force. Rows that fall outside [0, selection bottom) are wrapped
                // by one selection-bottom span.
                float XLvl = (float) (Amplitude * Bord - Dest + Force);
                if (XLvl < 0f) XLvl = (float) (RSel.Bottom + XLvl);
                if (XLvl >= RSel.Bottom) XLvl = (float) (XLvl - RSel.Bottom);
                // If moving right by Power leaves the left or right edge, the sample is displaced
                // the other way instead.
                float LbsRBlur = (float) (Sour + Power);
                if (LbsRBlur < 0f) LbsRBlur = (float) (Sour - Power);
                if (LbsRBlur >= RSel.Right) LbsRBlur = (float) (Sour - Power);
                Pixel = src.GetBilinearSampleClamped(LbsRBlur, XLvl);
                // KR collects the blue channel and KB the red. FromBgra below takes blue first, so
                // each channel is written back to its own place.
                KR = KR + Pixel.B;
                KG = KG + Pixel.G;
                KB = KB + Pixel.R;
                KA = KA + Pixel.A;
                CBlur = CBlur + 1;
              }
            }
            double Factor = 1.0;
            // Transparent-water fade: (Alpha·Bord − y) / Bord. With Alpha 2 and Bord 50, y = 60
            // keeps 0.8 of the averaged alpha and y = 100 gives 0. Lower rows go negative and
            // ClampToByte turns them into 0.
            if (iFormula) Factor = (Alpha * Bord - y) / Bord;
            dst[x, y] = ColorBgra.FromBgra(Int32Util.ClampToByte((int)((double)KR / CBlur + 0.5)), Int32Util.ClampToByte((int)((double)KG / CBlur + 0.5)), Int32Util.ClampToByte((int)((double)KB / CBlur + 0.5)), Int32Util.ClampToByte((int)((double)KA / CBlur * Factor)));
          }else{
            // Above the shore, or with Alpha on over an opaque pixel, the source pixel is kept as
            // is.
            dst[x, y] = src[x, y];
          }
        }
      }
    }
  }
}
