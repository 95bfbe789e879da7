/*
 * Registers a configurable colour effect that remaps each pixel's channels through a sine wave.
 * The property collection and config UI define a mode choice and a 0–1 phase value.
 * OnSetRenderInfo copies both into fields that OnRender reads as it passes each rectangle to
 * Render. Render works pixel by pixel from source to destination, keeps alpha, and clamps every
 * channel into a byte.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace myPhsycocolour2Effect
{
  [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "myPhsycocolour2")]
  public class myPhsycocolour2EffectPlugin : PropertyBasedEffect
  {
    public static string StaticName
    {
      get
      {
        return "myPhsycocolour2";
      }
    }

    public static Image StaticIcon
    {
      get
      {
        return null;
      }
    }
	
	public enum PropertyNames
	{
		Amount1,

		Amount2
	}

	public enum Amount1Options
	{
		Amount1Option1,

		Amount1Option2
	}

	/// <summary>
	/// Mode index from the choice property: 0 selects the per-channel shift and 1 the luminosity
	/// shift.
	/// </summary>
	private byte Amount1 = 1;
	private double Amount2;

    public myPhsycocolour2EffectPlugin()
        : base(StaticName, StaticIcon, "Advanced", EffectFlags.Configurable)
    {

    }

    protected override PropertyCollection OnCreatePropertyCollection()
    {
      List<Property> props = new List<Property>();
      props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));
	  props.Add(new DoubleProperty(PropertyNames.Amount2, 0, 0, 1));
      return new PropertyCollection(props);
    }

	protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
	{
		ControlInfo configUI = CreateDefaultConfigUI(props);
		configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "effect");
		PropertyControlInfo Amount1Option = configUI.FindControlForPropertyName(PropertyNames.Amount1);
		Amount1Option.SetValueDisplayName(Amount1Options.Amount1Option1, "seperate colour phase shift");
		Amount1Option.SetValueDisplayName(Amount1Options.Amount1Option2, "luminosity phase shift");
		configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "phase shift");
		configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
		configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
		configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);

		return configUI;
	}

	protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
	{
		// The enum value is cast through int to byte, so Amount1Option1 becomes 0 and
		// Amount1Option2 becomes 1, matching the cases in Render.
		Amount1 = (Byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
		Amount2 = (double)((DoubleProperty)newToken.GetProperty(PropertyNames.Amount2)).Value;
		base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
	}

    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
    {
      if (length == 0) return;
      // Only rois from startIndex through startIndex+length-1 belong to this call, and each is
      // rendered on its own.
      for (int i = startIndex; i < (startIndex + length); ++i)
      {
        Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
      }
    }
	
	/// <summary>
	/// Needed because 128 plus a truncated 128·sin reaches 256 when the sine is exactly 1, which a
	/// plain byte cast would turn into 0.
	/// </summary>
	private Byte Clamp2Byte(int iValue)
	{
		if(iValue < 0) return 0;
		if(iValue > 255) return 255;
		return (Byte)iValue;
	}

	void Render(Surface dst, Surface src, Rectangle rect)
	{
		ColorBgra CurrentPixel;
		int B, G, R, A;
		double Amount3 = Amount2;
		for (int y = rect.Top; y < rect.Bottom; ++y)
		{
			for (int x = rect.Left; x < rect.Right; ++x)
			{
				CurrentPixel = src[x, y];
				B = CurrentPixel.B;
				G = CurrentPixel.G;
				R = CurrentPixel.R;
				A = CurrentPixel.A;

				// Any other Amount1 value leaves the colour channels as read.
				switch(Amount1)
				{
					case 0:  //seperate colour phase shift
						{
							double PI = 2 * Math.PI;
							double A1 = 1 * Amount3 * PI;						//BLUE variance
							double A2 = Amount3 / 3 * PI;						//GREEN variance
							double A3 = Amount3 * 2 / 3 * PI;					//RED variance

							double Yuv_B = ((double)B / 255);
							// Each channel sweeps one full sine cycle across 0–255, so 0 and 255
							// both land at 128. The phase offset is 2π·Amount3 for blue,
							// 4π·Amount3 for green and 8π·Amount3 for red. At Amount3 = 0.5, blue
							// shifts half a cycle while green and red come back to the unshifted
							// curve.
							double AB = Yuv_B * PI + PI * Amount3;
							B = 128 + (int)(128 * Math.Sin(AB));   //adjust pixel by phase angle
							double Yuv_G = ((double)G / 255);
							double AG = Yuv_G * PI + 2 * PI * Amount3;
							G = 128 + (int)(128 * Math.Sin(AG));   //adjust pixel by phase angle
							double Yuv_R = ((double)R / 255);
							double AR = Yuv_R * PI + 4 * PI * Amount3;
							R = 128 + (int)(128 * Math.Sin(AR));   //adjust pixel by phase angle
						}
						break;

					case 1:  //luminosity shift
						{
							// L is the mean of the three channels scaled to 0–1 (765 = 3·255), and
							// all three outputs depend only on L.
							double RGB = B + G + R;
							double L = (RGB / 765);

							double PI = 2 * Math.PI;
							double A1 = 1 * PI * (Amount3 + 1);						//BLUE variance
							double A2 = 2.0 / 3 * PI * (Amount3 + 1);					//GREEN variance
							double A3 = 1.0 / 3 * PI * (Amount3 + 1);					//RED variance

							// The sine amplitude is scaled by L, so a black pixel (L = 0) becomes
							// 128 in every channel and brighter pixels swing further from it.
							B = 128 + (int)(L * (128 * Math.Sin(L * PI + A1 * PI)));   //adjust pixel by phase angle
							G = 128 + (int)(L * (128 * Math.Sin(L * PI + A2 * PI)));   //adjust pixel by phase angle
							R = 128 + (int)(L * (128 * Math.Sin(L * PI + A3 * PI)));   //adjust pixel by phase angle
						}
						break;
				}

				CurrentPixel = ColorBgra.FromBgra(Clamp2Byte(B), Clamp2Byte(G), Clamp2Byte(R), Clamp2Byte(A));
				dst[x, y] = CurrentPixel;
			}
		}
	}

  }
}
