/*
 * Implements a Paint.NET adjustment effect that pulls one scalar quantity out of each pixel and
 * writes it back as colour. The property collection and dialog define an input channel, an output
 * mode, a scale, a shift and two toggles. OnSetRenderInfo copies the chosen values into fields,
 * and OnRender hands each rectangle to Render. Render decodes every pixel to 0..1, optionally
 * through the sRGB curve, and computes the selected quantity with the min/val/sat/hue/chroma/key
 * helpers. It then optionally inverts the quantity, remaps, shifts and clamps it to 0..1, and
 * re-encodes it into the chosen output channels.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace InputToOutputEffect
{
  public class PluginSupportInfo : IPluginSupportInfo
  {
    public string Author => "Sam Brook";

    public string Copyright => ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof (AssemblyCopyrightAttribute), false)[0]).Copyright;

    public string DisplayName => ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof (AssemblyProductAttribute), false)[0]).Product;

    public Version Version => this.GetType().Assembly.GetName().Version;

    public Uri WebsiteUri => new Uri("http://www.getpaint.net/redirect/plugins.html");
  }

  [PluginSupportInfo(typeof (PluginSupportInfo), DisplayName = "InputToOutput+")]
  [EffectCategory(EffectCategory.Adjustment)]
  public class InputToOutputEffectPlugin : PropertyBasedEffect
  {
    public static string StaticName => "Input To Output+";

    /// <summary>
    /// Loads the icon from a manifest resource named relative to the namespace of
    /// InputToOutputEffectPlugin, creating a new Bitmap on each access.
    /// </summary>
    public static Image StaticIcon => (Image) new Bitmap(typeof (InputToOutputEffectPlugin), "InputToOutput+.png");

    /// <summary>
    /// EffectFlags.Configurable makes the host open the dialog built by OnCreatePropertyCollection
    /// and OnCreateConfigUI before rendering.
    /// </summary>
    public InputToOutputEffectPlugin()
      : base(InputToOutputEffectPlugin.StaticName, InputToOutputEffectPlugin.StaticIcon, (string) null, EffectFlags.Configurable)
    {
    }

    /// <summary>
    /// Property keys shared by the collection, the dialog and OnSetRenderInfo; each one names the
    /// field of the same name.
    /// </summary>
    public enum PropertyNames
    {
      Amount1,
      Amount2,
      Amount3,
      Amount4,
      Amount5,
      Amount6
    }

    /// <summary>
    /// Input channels. Declaration order gives the index 0..14 that Render's first switch tests, so
    /// reordering members changes which formula an option selects.
    /// </summary>
    public enum Amount1Options
    {
      Amount1Option1,
      Amount1Option2,
      Amount1Option3,
      Amount1Option4,
      Amount1Option5,
      Amount1Option6,
      Amount1Option7,
      Amount1Option8,
      Amount1Option9,
      Amount1Option10,
      Amount1Option11,
      Amount1Option12,
      Amount1Option13,
      Amount1Option14,
      Amount1Option15
    }

    /// <summary>
    /// Overwritten from the token in OnSetRenderInfo before rendering, so Render works from the
    /// dialog's choice rather than this initial value.
    /// </summary>
    private byte Amount1 = 11;

    /// <summary>
    /// Output modes. As with Amount1Options, a member's position 0..6 is its case number in
    /// Render's second switch.
    /// </summary>
    public enum Amount2Options
    {
      Amount2Option1,
      Amount2Option2,
      Amount2Option3,
      Amount2Option4,
      Amount2Option5,
      Amount2Option6,
      Amount2Option7,
    }

    private byte Amount2;

    /// <summary>
    /// Scale and shift slider values in -100..100, which Render divides by 100.
    /// </summary>
    private double Amount3;

    private double Amount4;

    private bool Amount5;

    /// <summary>
    /// When true, ToRgb and ToSrgb apply the sRGB transfer curve; when false they scale linearly by
    /// 255.
    /// </summary>
    private bool Amount6 = true;

    protected override PropertyCollection OnCreatePropertyCollection()
    {
      List<Property> props = new List<Property>();

      props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));
      props.Add(StaticListChoiceProperty.CreateForEnum<Amount2Options>(PropertyNames.Amount2, Amount2Options.Amount2Option1, false));

      // Scale and Shift both default to 0, which leaves the value unchanged through the remap and
      // the addition in Render.
      props.Add(new DoubleProperty(PropertyNames.Amount3, 0, -100, +100));
      props.Add(new DoubleProperty(PropertyNames.Amount4, 0, -100, +100));

      props.Add(new BooleanProperty(PropertyNames.Amount5, false));

      props.Add(new BooleanProperty(PropertyNames.Amount6, true));

      return new PropertyCollection(props);
    }

    /// <summary>
    /// SetValueDisplayName ties each enum member to a label, so the labels must follow the member
    /// order that Render's switches rely on.
    /// </summary>
    protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
    {
      ControlInfo configUI = CreateDefaultConfigUI(props);

      configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Input");
      PropertyControlInfo Amount1Control = configUI.FindControlForPropertyName(PropertyNames.Amount1);
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option1, "Red");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option2, "Green");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option3, "Blue");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option4, "Alpha (inv.)");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option5, "CMYK - Cyan");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option6, "CMYK - Magenta");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option7, "CMYK - Yellow");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option8, "CMYK - Key");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option9, "HSV - Hue");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option10, "HSV - Saturation");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option11, "HSV - Chroma");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option12, "HSV - Value");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option13, "HSI - Intensity");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option14, "HSL - Lightness");
      Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option15, "Luminance");

      configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Output");
      PropertyControlInfo Amount2Control = configUI.FindControlForPropertyName(PropertyNames.Amount2);
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option1, "Grey");
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option2, "Rainbow");
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option3, "Original");
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option4, "Red");
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option5, "Green");
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option6, "Blue");
      Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option7, "Alpha (inv.)");

      configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Scale");
      configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25d);
      configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05d);
      configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01d);

      configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Shift");
      configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25d);
      configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05d);
      configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01d);

      // The checkboxes show their text through Description, with an empty DisplayName so no
      // separate caption appears.
      configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Invert");

      configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "sRGB Image");

      return configUI;
    }

    /// <summary>
    /// Runs with the current settings before rendering. It unboxes each enum choice to its int
    /// position and narrows it to byte. Render copies the fields set here into locals.
    /// </summary>
    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
    {
      Amount1 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
      Amount2 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount2)).Value;

      Amount3 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;
      Amount4 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount4)).Value;

      Amount5 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount5)).Value;

      Amount6 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount6)).Value;

      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
    {
      // Change the effect's window title in its configuration dialog
      props[ControlInfoPropertyNames.WindowTitle].Value = StaticName;

      base.OnCustomizeConfigUIWindowProperties(props);
    }

    /// <summary>
    /// Renders rois[startIndex] through rois[startIndex + length - 1], one rectangle at a time; a
    /// length of 0 returns at once.
    /// </summary>
    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
    {
      if (length == 0) return;

      for (int i = startIndex; i < startIndex + length; ++i)
      {
        Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
      }
    }

    /// <summary>
    /// Converts an 8-bit channel to 0..1. With Amount6 set it uses a piecewise sRGB-style curve:
    /// linear for codes up to 10 and a 2.4 power above. Otherwise it divides by 255, so 0 gives 0
    /// and 255 gives 1.
    /// </summary>
    private double ToRgb(byte srgb)
    {
      return (Amount6 ? (srgb <= 10 ? srgb / 12.92 : 0.0003759 * Math.Pow(srgb + 14.025, 2.4)) / 255d : (double)srgb / 255d);
    }

    /// <summary>
    /// Reverses ToRgb. In sRGB mode, values up to 0.0031308 use the 12.92 slope and larger ones a
    /// power curve. The result is then clamped to 0..1, scaled by 255 and rounded, so inputs such
    /// as -0.2 or 1.3 become 0 or 255.
    /// </summary>
    private byte ToSrgb(double rgb)
    {
      return (Amount6 ? (byte)Math.Round(Math.Min(Math.Max(rgb <= 0.0031308 ? 12.92 * rgb : 0.10484 * Math.Pow(rgb * 255d, 0.4167) - 0.055, 0), 1) * 255) : (byte)Math.Round(Math.Min(Math.Max(rgb, 0), 1) * 255));
    }

    double min(double r, double g, double b) { return Math.Min(r, Math.Min(g, b)); }

    double val(double r, double g, double b) { return Math.Max(r, Math.Max(g, b)); }

    /// <summary>
    /// Saturation is (max - min) / max; black, where max is 0, returns 0 rather than dividing by
    /// zero.
    /// </summary>
    double sat(double r, double g, double b)
    {
      double min = this.min(r, g, b);
      double val = this.val(r, g, b);

      return val > 0 ? (val - min) / val : 0;
    }

    /// <summary>
    /// Returns hue in half-turn units, in the range -1..1. Red-dominant pixels fall in -1/3..1/3,
    /// green-dominant ones in 1/3..1 and blue-dominant ones in -1..-1/3, so pure green gives 2/3
    /// and pure blue gives -2/3. Greys, where max and min nearly match, return 0.
    /// </summary>
    double hue(double r, double g, double b)
    {
      double val = this.val(r, g, b);
      double delta = val - this.min(r, g, b);

      if (delta < 0.000000001) return 0;

      if (r == val) return (g - b) / delta / 3;
      if (g == val) return ((b - r) / delta + 2) / 3;
      return ((r - g) / delta - 2) / 3;
    }

    double chroma(double r, double g, double b) { return this.val(r, g, b) - this.min(r, g, b); }

    /// <summary>
    /// The CMYK key is 1 - max, so white gives 0 and black gives 1.
    /// </summary>
    double key(double r, double g, double b) { return 1 - this.val(r, g, b); }

    /// <summary>
    /// Processes one rectangle from src into dst. The fields are copied into locals once, so the
    /// per-pixel loop reads fixed values.
    /// </summary>
    private void Render(Surface dst, Surface src, Rectangle rect)
    {
      Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

      double selectionWidth = (selection.Right - selection.Left) / 2d;
      double selectionPosX = selection.Left + selectionWidth;

      double selectionHeight = (selection.Bottom - selection.Top) / 2d;
      double selectionPosY = selection.Top + selectionHeight;

      ColorBgra primaryColor = EnvironmentParameters.PrimaryColor;
      ColorBgra secondaryColor = EnvironmentParameters.SecondaryColor;
      int brushWidth = EnvironmentParameters.BrushWidth;

      byte amount1 = Amount1;
      byte amount2 = Amount2;
      double amount3 = Amount3 / 100;
      double amount4 = Amount4 / 100;
      // A positive scale narrows the input window to inLow..inHigh, and a negative one narrows the
      // output window to outLow..outHigh. Dividing by 2.001 rather than 2 keeps inHigh - inLow
      // above zero at scale 100 (about 0.0005), so the remap below never divides by zero.
      double inHigh = amount3 >= 0 ? 1 - amount3 / 2.001 : 1;
      double inLow = amount3 >= 0 ? amount3 / 2.001 : 0;
      double outHigh = amount3 < 0 ? 1 + amount3 / 2.001 : 1;
      double outLow = amount3 < 0 ? -amount3 / 2.001 : 0;
      bool amount5 = Amount5;
      for (int y = rect.Top; y < rect.Bottom; y++)
      {
        for (int x = rect.Left; x < rect.Right; x++)
        {
          ColorBgra input = src[x, y];

          // The 1 used by the cyan, magenta and yellow formulas.
          double white = 1;

          double r = ToRgb(input.R);
          double g = ToRgb(input.G);
          double blue = ToRgb(input.B);
          // Alpha is held as transparency (1 - alpha) so that every "Alpha (inv.)" option reads
          // and writes the same quantity. It goes through the same sRGB curve as colour, and the
          // write of A below undoes it symmetrically.
          double transparency = 1d - ToRgb(input.A);

          double value = 0;

          switch (amount1)
          {
            case 0:
              value = r;
              break;
            case 1:
              value = g;
              break;
            case 2:
              value = blue;
              break;
            case 3:
              value = transparency;
              break;

            // Cyan, magenta and yellow follow (1 - channel - K) / (1 - K). Near-black pixels,
            // where 1 - K is under 0.001, return 0 instead of dividing by almost zero. For
            // example, r 0.2, g 0.5 and b 0.8 give K 0.2 and cyan (1 - 0.2 - 0.2) / 0.8 = 0.75.
            case 4:
              double diff4 = this.key(r, g, blue);
              value = Math.Abs(white - diff4) < 0.001 ? 0 : (white - r - diff4) / (white - diff4);
              break;
            case 5:
              double diff5 = this.key(r, g, blue);
              value = Math.Abs(white - diff5) < 0.001 ? 0 : (white - g - diff5) / (white - diff5);
              break;
            case 6:
              double diff6 = this.key(r, g, blue);
              value = Math.Abs(white - diff6) < 0.001 ? 0 : (white - blue - diff6) / (white - diff6);
              break;
            case 7:
              value = this.key(r, g, blue);
              break;

            // Halving maps hue into -0.5..0.5, and adding just under 1 then taking % 1 folds it
            // into 0..1. Green (2/3) becomes about 0.333, blue (-2/3) about 0.667, and pure red
            // (0) about 0.99999999, just under 1.
            case 8:
              value = ((this.hue(r, g, blue) / 2 + 0.99999999) % 1);
              break;
            case 9:
              value = this.sat(r, g, blue);
              break;
            case 10:
              value = this.chroma(r, g, blue);
              break;
            case 11:
              value = this.val(r, g, blue);
              break;

            case 12:
              // Intensity
              value = (r + g + blue) / 3;
              break;
            case 13:
              // Lightness
              value = (this.val(r, g, blue) + this.min(r, g, blue)) / 2;
              break;
            case 14:
              // Luma (https://en.wikipedia.org/wiki/Relative_luminance)
              value = 0.2126 * r + 0.7152 * g + 0.0722 * blue;
              break;
          }

          // Inversion happens before scale and shift, so the remap applies to the inverted value.
          if (amount5)
          {
            value = 1 - value;
          }

          // A linear map that sends inLow to outLow and inHigh to outHigh. With scale 50, inLow is
          // about 0.25 and inHigh about 0.75, so 0.25 becomes 0, 0.5 stays 0.5 and 0.75 becomes 1.
          // With scale -50, the range 0..1 is squeezed to about 0.25..0.75.
          value = ((outHigh * (value - inLow) + outLow * (inHigh - value)) / (inHigh - inLow));

          value = value + amount4;

          // Clamping to 0..1 after the shift keeps every output mode in range; the rainbow's
          // sector index relies on value staying within it.
          if (value < 0)
          {
            value = 0;
          }
          else if (value > 1)
          {
            value = 1;
          }

          switch (amount2)
          {
            // Grey and rainbow write the value into the colour channels and force full opacity by
            // zeroing transparency.
            case 0:
              r = g = blue = value;
              transparency = 0;
              break;

            // Spreads value over six hue sectors. For value 0.25, hue is 1.5, m is 1 - |1.5 - 1| =
            // 0.5, and sector 1 gives r 0.5, g 1, b 0. A value of 1 wraps through % 1 to sector 0,
            // which is red.
            case 1:
              double hue = value % 1d * 6d;
              double modulus = hue % 2d;
              double m = 1d - ((double)Math.Abs(modulus - 1));

              byte type = (byte)Math.Floor(hue);

              switch (type)
              {
                case 0:
                  r = 1d;
                  g = m;
                  blue = 0d;
                  break;

                case 1:
                  r = m;
                  g = 1d;
                  blue = 0d;
                  break;

                case 2:
                  r = 0d;
                  g = 1d;
                  blue = m;
                  break;

                case 3:
                  r = 0d;
                  g = m;
                  blue = 1d;
                  break;

                case 4:
                  r = m;
                  g = 0d;
                  blue = 1d;
                  break;

                case 5:
                  r = 1d;
                  g = 0d;
                  blue = m;
                  break;
              }
              transparency = 0;
              break;

            // Original keeps the decoded colour and alpha. Here the invert toggle flips the colour
            // channels directly, since value is not used.
            case 2:
              if (amount5)
              {
                r = 1 - r;
                g = 1 - g;
                blue = 1 - blue;
              }

              break;

            // The single-channel modes replace one channel with value and keep the source pixel's
            // other channels.
            case 3:
              r = value;
              break;

            case 4:
              g = value;
              break;

            case 5:
              blue = value;
              break;

            case 6:
              transparency = value;
              break;
          }

          // ToSrgb clamps and rounds each channel, so any value outside 0..1 from the steps above
          // still fits a byte. The modified copy of the source pixel is then stored into dst.
          input.R = ToSrgb(r);
          input.G = ToSrgb(g);
          input.B = ToSrgb(blue);
          input.A = ToSrgb(1d - transparency);
          dst[x, y] = input;
        }
      }
    }
  }
}
