using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// Dot at center of selection.
    /// This is just an example. It generates a dot at the center of the selection.
    /// </summary>
    public class UserScript : PaintDotNet.Effects.Effect
    {
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                // Each region draws the part of the dot inside it, since the selection and not rect
                // decides where it goes.
                Render(dstArgs.Surface,srcArgs.Surface, rois[i]);
            }
        }

        public UserScript()
                    : base("DotAtCenter v2", null, "Render", false) // エフェクト名、アイコン画像、サブメニュー名、設定ダイアログを持つか否か
        {}
        //サブ関数
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            Rectangle rc = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            dst.CopySurface(src, rect);

            int x0 = (rc.Right + rc.Left) / 2;
            // Right is exclusive, so x0 equals x1 only for an even width: Left 0, width 4 gives 2
            // and 2, so the dot covers columns 1 and 2; width 3 gives 1 and 2, so only column 1.
            int x1 = (rc.Right + 1 + rc.Left) / 2;
            int y0 = (rc.Bottom + rc.Top) / 2;
            int y1 = (rc.Bottom + 1 + rc.Top) / 2;
            ColorBgra ex = EnvironmentParameters.PrimaryColor;
            bool collinear2x = (x0 == x1);
            bool collineary2x = (y0 == y1);
            if (rect.Contains(x0, y0)) dst[x0, y0] = ex;
            if (collinear2x)
            {
                if (rect.Contains(x0 - 1, y0)) dst[x0 - 1, y0] = ex;
                if (collineary2x)
                {
                    // Both sides even: this fills the fourth pixel of the 2x2 block.
                    if (rect.Contains(x0 - 1, y0 - 1)) dst[x0 - 1, y0 - 1] = ex;
                }
            }
            if (collineary2x)
            {
                if (rect.Contains(x0, y0 - 1)) dst[x0, y0 - 1] = ex;
            }
        }
    }
}
