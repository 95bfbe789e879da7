/*
 * Shifts the pixels of the selection by a horizontal and a vertical offset. Each output pixel is
 * taken from the source at the offset position, so content pushed past an edge of the surface
 * reappears at the opposite edge. OnSetRenderInfo reads the settings, multiplies both offsets by
 * the step count and stores the results in the static fields mX and mY; OnRender reads those
 * fields for every pixel, so it depends on OnSetRenderInfo having run first. When the stop option
 * is on, the selection bounds are first scanned for pixels with nonzero alpha, and the offsets are
 * clamped so that content halts at the selection border, less an optional margin. Labels switch to
 * French when the UI culture's English name is exactly French.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Globalization;
using Panelling;
using System.Drawing.Imaging;

namespace PanellingEffect
{
public sealed class PanellingFx : PropertyBasedEffect
{
public static string StaticName
{
get {
if (CICC == "French")
	return "Déplacement de panneau"; else

return "Panelling";}
}

public static Bitmap StaticImage
{
get { return Panelling.Resource.Panelling; }
}

public static string StaticSubMenuName
{
get { return SubmenuNames.Distort; }
}

public PanellingFx()
: base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
{
}

/// <summary>
/// This is compared against the exact string "French", so a regional culture whose English name is,
/// for example, French (France) gets the English labels.
/// </summary>
public static string CICC = CultureInfo.CurrentUICulture.EnglishName;
public enum PropertyNames
{
MoveVert,
MoveHori,
Margin,
Stop,
Steps
}

/// <summary>
/// Steps ranges from 1 to 100 and multiplies both move values, so the largest offset that can be
/// requested is 500 times 100, or 50000 pixels.
/// </summary>
protected override PropertyCollection OnCreatePropertyCollection()
{
List<Property> props = new List<Property>();
props.Add(new Int32Property(PropertyNames.MoveVert, 0, -500, 500));
props.Add(new Int32Property(PropertyNames.MoveHori, 0, -500, 500));
props.Add(new Int32Property(PropertyNames.Steps, 1, 1, 100));
props.Add(new BooleanProperty(PropertyNames.Stop, false));
props.Add(new Int32Property(PropertyNames.Margin, 0, -200, 200));


return new PropertyCollection(props);

}

protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
{
ControlInfo configUI = CreateDefaultConfigUI(props);

if (CICC == "French") {
configUI.SetPropertyControlValue(PropertyNames.MoveVert, ControlInfoPropertyNames.DisplayName, "Déplacement vertical (-500,+500)");
configUI.SetPropertyControlValue(PropertyNames.MoveHori, ControlInfoPropertyNames.DisplayName, "Déplacement horizontal (-500,+500)");
configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.DisplayName, "Pas (1,100)");
configUI.SetPropertyControlValue(PropertyNames.Stop, ControlInfoPropertyNames.DisplayName, "Si l'arrière-plan est transparent...");
configUI.SetPropertyControlValue(PropertyNames.Stop, ControlInfoPropertyNames.Description, "Stopper au bord de l'image");
configUI.SetPropertyControlValue(PropertyNames.Margin, ControlInfoPropertyNames.DisplayName, "(si stop : Marge à laisser (-200,+200)");
} else {
configUI.SetPropertyControlValue(PropertyNames.MoveVert, ControlInfoPropertyNames.DisplayName, "Move Vertical (-500,+500)");
configUI.SetPropertyControlValue(PropertyNames.MoveHori, ControlInfoPropertyNames.DisplayName, "Move Horizontal (-500,+500)");
configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.DisplayName, "Steps (1,100)");
configUI.SetPropertyControlValue(PropertyNames.Stop, ControlInfoPropertyNames.DisplayName, "If transparent background...");
configUI.SetPropertyControlValue(PropertyNames.Stop, ControlInfoPropertyNames.Description, "Stop to the border");
configUI.SetPropertyControlValue(PropertyNames.Margin, ControlInfoPropertyNames.DisplayName, "(if stop) Margin to the border(-200,+200)");
}


configUI.SetPropertyControlValue(PropertyNames.MoveVert, ControlInfoPropertyNames.SliderLargeChange, 10);
configUI.SetPropertyControlValue(PropertyNames.MoveVert, ControlInfoPropertyNames.SliderSmallChange, 1);
configUI.SetPropertyControlValue(PropertyNames.MoveVert, ControlInfoPropertyNames.UpDownIncrement, 1);

configUI.SetPropertyControlValue(PropertyNames.MoveHori, ControlInfoPropertyNames.SliderLargeChange, 10);
configUI.SetPropertyControlValue(PropertyNames.MoveHori, ControlInfoPropertyNames.SliderSmallChange, 1);
configUI.SetPropertyControlValue(PropertyNames.MoveHori, ControlInfoPropertyNames.UpDownIncrement, 1);

configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.SliderLargeChange, 5);
configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.SliderSmallChange, 1);
configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.UpDownIncrement, 1);

configUI.SetPropertyControlValue(PropertyNames.Margin, ControlInfoPropertyNames.SliderLargeChange, 5);
configUI.SetPropertyControlValue(PropertyNames.Margin, ControlInfoPropertyNames.SliderSmallChange, 1);
configUI.SetPropertyControlValue(PropertyNames.Margin, ControlInfoPropertyNames.UpDownIncrement, 1);
return configUI;
}

/// <summary>
/// These hold the bounds of the opaque content found by the scan, in surface coordinates, with -1
/// marking a bound not yet set. They are reset to -1 before each scan.
/// </summary>
[ThreadStatic]
public static int margT = -1;
[ThreadStatic]
public static int margB = -1;
[ThreadStatic]
public static int margR = -1;
[ThreadStatic]
public static int margL = -1;

/// <summary>
/// These are the final offsets used by OnRender; positive values move content right and down.
/// </summary>
public static int mX = 0;
public static int mY = 0;
private int moveVert;
private int moveHori;
private int step;

private bool stop;
private int margin;

protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,
RenderArgs dstArgs, RenderArgs srcArgs)
{

    // For example, Steps 3 with Move Horizontal 50 gives moveHori = 150, before any clamping.
    step = newToken.GetProperty<Int32Property>(PropertyNames.Steps).Value ;
    moveVert = step * newToken.GetProperty<Int32Property>(PropertyNames.MoveVert).Value;
    moveHori = step * newToken.GetProperty<Int32Property>(PropertyNames.MoveHori).Value;
    stop = newToken.GetProperty<BooleanProperty>(PropertyNames.Stop).Value;
    margin = newToken.GetProperty<Int32Property>(PropertyNames.Margin).Value;
    mX=moveHori;
    mY=moveVert;


    // The scan below reads pixels from the surface held by SrcArgs.
    Surface srcSurface = DstArgs.Surface;
    Surface dstSurface = SrcArgs.Surface;

    PdnRegion region = EnvironmentParameters.GetSelection(dstSurface.Bounds);
    region = EnvironmentParameters.GetSelection(dstSurface.Bounds);

    // The bounds are the rectangle enclosing the selection, so the scan and the clamping limits
    // use that rectangle even when the selection is not rectangular.
    Rectangle rect = region.GetBoundsInt();





    ColorBgra originalColor;
    // Right and Bottom are exclusive, one past the last column and row, which is why the
    // positive-direction limits below subtract 1.
    int RightMarg = rect.Right ;
    int LeftMarg = rect.Left ;
    int BottomMarg = rect.Bottom ;
    int TopMarg = rect.Top ;

   if (stop) {
     margT = -1;    
     margB = -1;    
     margR = -1;    
     margL = -1;    
       

              // This visits every pixel within the selection bounds, and any alpha above zero
              // counts as content.
              for (int y = rect.Top; y < rect.Bottom ; y++)
                              {
              for (int x = rect.Left; x < rect.Right; x++)
              {
              originalColor = dstSurface[x, y];
              if (originalColor.A>0) {
                      // A value of -1 means no opaque pixel has been seen yet. The first hit seeds
                      // each bound with its own position, so later hits can only move it outward
                      // toward the content.
                      if (margR == -1)
                            margR = x;
                    else {
                        if (x > margR)
                             margR = x;
        }
                      if (margL == -1)
                            margL = x;
                    else {
                        if (x < margL)
                             margL = x;
        }
                    if (margB == -1)
                            margB = y;
                    else {
                        if (y > margB)
                             margB = y;
        }

                      if (margT == -1)
                            margT = y;
                    else {
                        if (y < margT)
                             margT = y;
        }
}}}


// This is the largest rightward shift that keeps the rightmost opaque column inside the bounds
// minus the margin. For example, Right 100, margR 79 and margin 5 give 100 - 79 - 5 - 1 = 15, so
// that column lands on 94 and a request of 150 is cut to 15. Smaller requests are left unchanged.
if (((moveHori > 0) && (moveHori > (RightMarg - margR-margin) - 1)))
    mX = (RightMarg - margR-margin) - 1;


// The leftward limit is negative: Left 0, margL 10 and margin 5 give -5, so the leftmost opaque
// column lands on 5. A negative margin lets content pass the border by that many pixels.
if (((moveHori < 0) && (moveHori < (LeftMarg - margL+margin) ))) 
    mX = (LeftMarg - margL+margin);
 
// This applies the same rule as the rightward case, using the lowest opaque row.
if (((moveVert > 0) && (moveVert > (BottomMarg - margB-margin) - 1))) 
    mY = (BottomMarg - margB-margin) - 1;


// This applies the same rule as the leftward case, using the topmost opaque row.
if (((moveVert < 0) && (moveVert < (TopMarg - margT+margin) ))) 
    mY = (TopMarg - margT+margin);


    
   
}





    base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
}


/// <summary>
/// Every output pixel in the given rectangles is filled from the unchanged source surface, so the
/// order in which rectangles or pixels are processed does not affect the result.
/// </summary>
protected override unsafe void OnRender(Rectangle[] rois, int startIndex, int length)
{

Surface dstSurface = DstArgs.Surface;
Surface srcSurface = SrcArgs.Surface;



    for (int i = startIndex; i < startIndex + length; ++i)
    {
        Rectangle rect = rois[i];

        for (int y = rect.Top; y < rect.Bottom; ++y)
        {

            ColorBgra* dst = dstSurface.GetPointAddressUnchecked(rect.Left, y);
            for (int x = rect.Left; x < rect.Right; ++x)
            {
                // This is an inverse mapping: the pixel shown at (x, y) is the one that sat mX
                // columns to the left and mY rows above.
                int x0 = x - (mX);
                int y0 = y - (mY);

                // Wrapping maps coordinates outside the surface back inside it. For example, with
                // mX 20, column 5 reads column width - 15, which makes content leaving one edge
                // enter from the other.
                ColorBgra PixelColor = srcSurface.GetBilinearSampleWrapped(x0, y0);


                    *dst = PixelColor;

                dst++;
            }
        }
    }
}
}
}
