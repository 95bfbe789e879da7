/*
 * A Paint.NET effect that either copies the source unchanged or overlays black grid lines on the
 * sprite-sheet frame cells, depending on the configuration token. AniToken carries the frame size,
 * the grid switch and the border style from the dialog to rendering, and Clone copies all four
 * fields so the host can keep separate snapshots. OnRender walks its assigned rectangles and hands
 * each one to Render or CopySurface. Render places lines relative to the selection's top-left
 * corner, so the grid stays continuous across rectangles.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace Veldazo.AniEffect
{
  /// <summary>
  /// Configuration passed from the dialog to the renderer. frameWidth and frameHeight are the cell
  /// size in pixels, not counting grid lines; the defaults are 32×32, no grid and Double borders.
  /// </summary>
  public class AniToken : EffectConfigToken
  {
    public AniToken()
    {
      frameWidth = 32;
      frameHeight = 32;
      drawGrid = false;
      border = FrameBorderStyle.Double;
    }

    /// <summary>
    /// Copy constructor used by Clone. Every field is a value type, so the copy shares no state
    /// with the original.
    /// </summary>
    public AniToken(AniToken other)
      : base(other)
    {
      this.frameWidth = other.frameWidth;
      this.frameHeight = other.frameHeight;
      this.drawGrid = other.drawGrid;
      this.border = other.border;
    }

    public override object Clone()
    {
      return new AniToken(this);
    }

    public int frameWidth;
    public int frameHeight;
    public bool drawGrid;
    public FrameBorderStyle border;
  }

  public class GridEffect : Effect<AniToken>, IPluginSupportInfo
  {
    /// <summary>
    /// Reads the embedded PNG resource on every access and returns a new Bitmap, which the
    /// constructor passes as the effect's icon.
    /// </summary>
    public static Image StaticIcon
    {
      get
      {
        Bitmap icon = null;
        Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

        using (System.IO.Stream file = thisExe.GetManifestResourceStream("Veldazo.Icons.AniIcon.png"))
        {
          icon = new Bitmap(file);
        }

        return icon;
      }
    }

    public GridEffect()
      : base("SpriteSheetAnim", StaticIcon, "Animation", EffectFlags.Configurable)
    {
    }

    public override EffectConfigDialog CreateConfigDialog()
    {
      return new AnimationForm();
    }

    protected override void OnSetRenderInfo(AniToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
    {
      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    protected override void OnRender(Rectangle[] renderRects, int startIndex, int length)
    {
      if (length == 0) return;
      for (int ri = startIndex; ri < startIndex + length; ++ri)
      {
        // Each rectangle is either painted with the grid or copied pixel for pixel, so every
        // destination pixel in it is written.
        if (Token.drawGrid) Render(DstArgs.Surface, SrcArgs.Surface, renderRects[ri]);
        else CopySurface(DstArgs.Surface, SrcArgs.Surface, renderRects[ri]);
      }
    }

    private void DrawVLine(Surface s, int x, int y0, int y1)
    {
      int delta = y0 < y1 ? 1 : -1;
      while (y0 != y1)
      {
        s[x, y0] = ColorBgra.Black;
        y0 += delta;
      }
    }

    private void DrawHLine(Surface s, int y, int x0, int x1)
    {
      int delta = x0 < x1 ? 1 : -1;
      while (x0 != x1)
      {
        s[x0, y] = ColorBgra.Black;
        x0 += delta;
      }
    }

    private void CopySurface(Surface dst, Surface src, Rectangle rc)
    {
      for (int y = rc.Top; y < rc.Bottom; ++y)
      {
        for (int x = rc.Left; x < rc.Right; ++x)
        {
          dst[x, y] = src[x, y];
        }
      }
    }

    private void Render(Surface dst, Surface src, Rectangle rc)
    {
      // Grid positions are measured from the selection's top-left corner. The modulo tests
      // therefore pick the same lines however the canvas is split into rectangles.
      Rectangle selectBounds = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

      int borderW = Token.frameWidth;
      int borderH = Token.frameHeight;
      switch (Token.border)
      {
        // Double: the period is the cell size plus one line, and lines fall on offset 0, so each
        // cell is preceded by a line. With 32-pixel cells and the selection at x = 0, columns 0,
        // 33 and 66 are black, matching cells that FrameControl.BuildFrames starts at 1, 34 and
        // 67.
        case FrameBorderStyle.Double:
          borderW = borderW + 1;
          borderH = borderH + 1;
          for (int y = rc.Top; y < rc.Bottom; ++y)
          {
            // A row on a grid line is blackened across the whole rectangle. Other rows copy the
            // source except at the grid columns.
            if ((y - selectBounds.Top) % borderH == 0) DrawHLine(dst, y, rc.Left, rc.Right);
            else
            {
              for (int x = rc.Left; x < rc.Right; ++x)
              {
                if ((x - selectBounds.Left) % borderW == 0) dst[x, y] = ColorBgra.Black;
                else dst[x, y] = src[x, y];
              }
            }
          }
          break;

        // Single: same period, but the +1 moves each line to the last pixel of its period. With
        // 32-pixel cells, columns 32, 65 and 98 are black, and the first cell starts flush at the
        // selection edge.
        case FrameBorderStyle.Single:
          borderW += 1;
          borderH += 1;
          for (int y = rc.Top; y < rc.Bottom; ++y)
          {
            if ((y - selectBounds.Top + 1) % borderH == 0) DrawHLine(dst, y, rc.Left, rc.Right);
            else
            {
              for (int x = rc.Left; x < rc.Right; ++x)
              {
                if ((x - selectBounds.Left + 1) % borderW == 0) dst[x, y] = ColorBgra.Black;
                else dst[x, y] = src[x, y];
              }
            }
          }

          break;

        // The period stays at the bare cell size, so the +1 test blackens the last column and row
        // inside each cell, for example x = 31 and 63 for 32-pixel cells.
        case FrameBorderStyle.None:
          for (int y = rc.Top; y < rc.Bottom; ++y)
          {
            if ((y - selectBounds.Top + 1) % borderH == 0) DrawHLine(dst, y, rc.Left, rc.Right);
            else
            {
              for (int x = rc.Left; x < rc.Right; ++x)
              {
                if ((x - selectBounds.Left + 1) % borderW == 0) dst[x, y] = ColorBgra.Black;
                else dst[x, y] = src[x, y];
              }
            }
          }

          break;
      }
    }

    string IPluginSupportInfo.Author
    {
      get
      {
        return "Jordan Avery";
      }
    }

    string IPluginSupportInfo.Copyright
    {
      get
      {
        return "Jordan Avery";
      }
    }

    string IPluginSupportInfo.DisplayName
    {
      get
      {
        return "SpriteSheetAnim";
      }
    }

    Version IPluginSupportInfo.Version
    {
      get
      {
        return new Version(1, 3);
      }
    }

    Uri IPluginSupportInfo.WebsiteUri
    {
      get
      {
        return new System.Uri("http://www.google.com");
      }
    }
  }
}
