using System.Drawing;
using PaintDotNet;

namespace SelectionTools
{
    public partial class BevelSelectionPlugin
    {
        /// <summary>Light from the top left: highlights along the selection's left and top edges.</summary>
        private void RenderHighlightsLeft(Rectangle rect)
        {
            this.RenderHighlights(rect, true);
        }

        /// <summary>Light from the top right: highlights along the selection's right and top edges.</summary>
        private void RenderHighlightsRight(Rectangle rect)
        {
            this.RenderHighlights(rect, false);
        }

        /// <summary>
        /// Marks the selected pixels of rect within bevelWidth of the selection's edge on scratch.
        /// Looking out one step at a time to the left, up, right and down, the first pixel found
        /// outside the selection (alpha 0 on scratch) or outside the image decides: an edge on a
        /// lit side gives scratchHighlightColor, the others scratchShadowColor. Their alpha of 128
        /// survives PostRenderSelection; unmarked pixels keep alpha 1 and are cleared there.
        /// </summary>
        private void RenderHighlights(Rectangle rect, bool lightFromLeft)
        {
            int[] dx = { -1, 0, 1, 0 };
            int[] dy = { 0, -1, 0, 1 };
            bool[] lit = { lightFromLeft, true, !lightFromLeft, false };

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    bool found = false;
                    for (int d = 1; d <= this.bevelWidth && !found; ++d)
                    {
                        for (int s = 0; s < 4 && !found; ++s)
                        {
                            int u = x + d * dx[s], v = y + d * dy[s];
                            if (!this.scratch.IsVisible(u, v) || this.scratch.GetPointUnchecked(u, v).A == 0)
                            {
                                this.scratch[x, y] = lit[s] ? this.scratchHighlightColor : this.scratchShadowColor;
                                found = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
