/*
 * Fades each pixel's alpha toward the edges of the current selection, for use as a configurable
 * Paint.NET effect. The one setting, a fade width in pixels from 1 to 255, is read from the config
 * token into a field before rendering, and OnRender then calls Render for each rectangle in its
 * slice. Render ramps the alpha down near the selection's left and right bounds. It also ramps it
 * near a top and bottom edge found per column by scanning the source's alpha. Each of the four
 * ramps runs from 0 to 255, and the smallest one scales the pixel's existing alpha.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;


namespace EdgeFaderEffect {
  public class PluginSupportInfo : IPluginSupportInfo {
    public string Author {
      get {
        return "Sample Author";
      }
    }

    public string Copyright {
      get {
        // Takes the first AssemblyCopyrightAttribute found, so the assembly needs that attribute
        // declared for this getter to return.
        return ((System.Reflection.AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
      }
    }
    
    public string DisplayName {
      get {
        return ((System.Reflection.AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
      }
    }
    
    public System.Version Version {
      get {
        return this.GetType().Assembly.GetName().Version;
      }
    }

    public Uri WebsiteUri {
      get {
        return new Uri("http://www.getpaint.net/redirect/plugins.html");
      }
    }
  }


  /// <summary>
  /// Links the effect to the PluginSupportInfo class above, which supplies the author, version and
  /// website metadata.
  /// </summary>
  [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="EdgeFader")]
  public class EdgeFaderEffectPlugin : PropertyBasedEffect {
    public static string StaticName {
      get {
        return "EdgeFader";
      }
    }

    public static Image StaticIcon {
      get {
        return null;
      }
    }

    public enum PropertyNames {
      Amount1 
    }
    
    /// <summary>
    /// Fade width in pixels, overwritten from the token in OnSetRenderInfo; the initial 30 matches
    /// the property default.
    /// </summary>
    private int Amount1 = 30;
    
    public EdgeFaderEffectPlugin()
      : base(StaticName, StaticIcon, "Selection", EffectFlags.Configurable) {
    }

    protected override PropertyCollection OnCreatePropertyCollection() {
      List<Property> props = new List<Property>();

      // The minimum of 1 keeps the divisor in Render's ramps nonzero.
      props.Add(new Int32Property(PropertyNames.Amount1, 30, 1, 255));

      return new PropertyCollection(props);
    }

    protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
      ControlInfo configUI = CreateDefaultConfigUI(props);

      
       configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, 
        "Fade Amount");
        return configUI;
    }

    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,
    RenderArgs dstArgs, RenderArgs srcArgs) {
      
       // Copies the slider value into the field before any OnRender call, so Render reads a fixed
       // width.
       Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }
    
    protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
    {
      // Change the effect's window title
      props[ControlInfoPropertyNames.WindowTitle].Value = "Edge Fader";
      base.OnCustomizeConfigUIWindowProperties(props);
    }
    protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
      if (length == 0) return;
      for (int i = startIndex; i < startIndex + length; ++i) {
        Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
      }
    }
    /// <summary>
    /// Writes only pixels inside rect, but the edge scans read the full selection height of each of
    /// rect's columns.
    /// </summary>
    void Render(Surface dst, Surface src, Rectangle rect)
    {
      long left=0, right=0, top=0, bottom=0;
      long alpha=0; 
      ColorBgra pix;

      Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
      // Indexed by absolute x, so the length is rect.Right; entries below rect.Left stay unused.
      int[] Top = new int[rect.Width + rect.Left];
      int[] Bottom = new int[rect.Width + rect.Left];

//find transparent edges within the selection
      for (int x = rect.Left; x < rect.Right; ++x)
      {
        // The scan runs down from the selection top and stops at the first pixel with nonzero
        // alpha, so every rect sees the same top edge.
        for (int y = selection.Top; y < selection.Bottom; ++y)
        {
          // If a column has no pixel with nonzero alpha, Top ends at the selection's last row.
          Top[x] = y; //first solid pixel
          pix = src.GetBilinearSample(x, y);
          if (pix.A != 0)
            break;
        }       
      }

      for (int x = rect.Left; x < rect.Right; ++x)
      {
        // The scan runs down from that top edge to the selection bottom and stops at the first
        // fully transparent pixel.
        for (int y = Top[x]; y < selection.Bottom; ++y)
        {
          // If no transparent pixel follows, Bottom ends at the selection's last row.
          Bottom[x] = y;
          pix = src.GetBilinearSample(x, y);
          if (pix.A == 0)
            break;
        }
      }        

      for (int y = rect.Top; y < rect.Bottom; ++y)
      {
//find distance from edge/selection
        for (int x = rect.Left; x < rect.Right; ++x)
        {
          pix = src[x, y];
          left = Math.Abs(x - selection.Left);
            // Example: with Amount1 = 30, a pixel 15 columns in gets 15 * 255 / 30 = 127.
            if (left < Amount1)
              left = left * 255 / Amount1;
            else
              left = 255;

          // selection.Right is exclusive, so the last column gets a distance of 1, not 0.
          right = Math.Abs(selection.Right - x);
            if (right < Amount1)
              right = right * 255 / Amount1;
            else
              right = 255;

          // The absolute distance means rows above the found top edge also get a ramp, growing
          // away from it.
          top = Math.Abs(Top[x] - y);
          if (top < Amount1)
              top = top * 255 / Amount1;
            else
              top = 255;

          bottom = Math.Abs(y - Bottom[x]);
          if (bottom < Amount1)
              bottom = bottom * 255 / Amount1;
            else
              bottom = 255;

//find smallest
          alpha = Math.Min(Math.Min(left, right), Math.Min(top, bottom));
          // Example: alpha 127 on an opaque pixel gives 127 * 255 / 255 = 127, and alpha 255
          // leaves A unchanged.
          pix.A = (byte)(alpha * pix.A / 255);

//write data out
          dst[x, y] = pix; 
        }
      }
    }
  }
}
