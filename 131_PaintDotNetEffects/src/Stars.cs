/*
 * Draws a star outline over a copy of the source image, centered on the selection bounds. Render
 * reads the point count, outer and inner radii, two rotation angles and a display mode from the
 * config token. It places the first outer and inner vertices as offsets from the center, then
 * steps both around by a fixed angle per point using a precomputed rotation. Drawing uses the
 * primary color and brush width through GDI+, under a lock on the destination Graphics, and is
 * clipped to each region of interest in turn.
 */
using System;
using System.Drawing;

namespace PaintDotNet.Effects
{
    public class Stars : Effect
    {
        public static string StaticName
        {
            get
            {
                return "Stars";
            }
        }

        public static Bitmap StaticIcon
        {
            get
            {
                return StarsResource.icon;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        public Stars()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new StarsConfigDialog();
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            // The parameters must be a StarsConfigToken; any other token type makes this cast
            // throw an InvalidCastException.
            StarsConfigToken token = (StarsConfigToken)parameters;

            // Vertex and both radii are truncated to whole numbers by these casts.
            int starVertex = (int)token.Vertex;
            float eRotation = token.ERotation;
            float iRotation = token.IRotation;
            int eRadius = (int)token.ERadius;
            int iRadius = (int)token.IRadius;
            int displayOption = token.DisplayOption;

            // Get the selection bounds and determine the center point (which defaults to the center)
            Rectangle selectionBounds = base.EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();
            // Integer midpoint of the selection; for example, Left 10 and Right 111 give (101 / 2)
            // + 10 = 60.
            long x_center = ((selectionBounds.Right - selectionBounds.Left) / 2) + selectionBounds.Left;
            long y_center = ((selectionBounds.Bottom - selectionBounds.Top) / 2) + selectionBounds.Top;

            float selRadius = Math.Min(x_center - selectionBounds.Left, y_center - selectionBounds.Top);
            long plugRadius = (int)selRadius + 1;
            long plugSize = (plugRadius + 1) * 2;

            // The pen takes the primary color, alpha included, and the brush width, with round
            // caps at both ends.
            ColorBgra FakeColor = base.EnvironmentParameters.PrimaryColor;
            float myPenWidth = (float)base.EnvironmentParameters.BrushWidth;
            Pen myPen = new Pen(Color.FromArgb(FakeColor.A, FakeColor.R, FakeColor.G, FakeColor.B), myPenWidth);
            myPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            myPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            float A;
            float B;
            float x;
            float y;
            float h;
            float j;
            float p;
            float m;

            // Precalculate the sines and cosines
            float theta = (float)(System.Math.PI / starVertex);
            float sineTheta = (float)System.Math.Sin(theta);
            float cosineTheta = (float)System.Math.Cos(theta);

            // Double-angle identities turn θ = π / starVertex into b = sin 2θ and c = cos 2θ, the
            // step between consecutive outer points; for 5 points θ is 36°, so b ≈ 0.951 and c ≈
            // 0.309.
            float b = (float)(2f * cosineTheta * sineTheta);
            float c = 1f - 2f * sineTheta * sineTheta;
       
            theta = (float)(System.Math.PI * eRotation / 180.0);
            float sineERotation = (float)System.Math.Sin(theta);
            float cosineERotation = (float)System.Math.Cos(theta);

            theta = (float)(System.Math.PI * iRotation / 180.0);
            float sineIRotation = (float)System.Math.Sin(theta);
            float cosineIRotation = (float)System.Math.Cos(theta);
            
            // The first outer point lies at the eRotation angle on radius eRadius, and the first
            // inner point lies half a step (θ) around on radius iRadius.
            x = eRadius * cosineERotation;
            y = eRadius * sineERotation;
            h = iRadius * cosineTheta;
            j = iRadius * sineTheta;

            float tempRef;
            tempRef = h;

            // Both points are turned by iRotation using the matrix [cos, sin; -sin, cos]; tempRef
            // holds the old first component because both new components need it.
            h = (h * cosineIRotation) + (j * sineIRotation);
            j = (-tempRef * sineIRotation) + (j * cosineIRotation);

            tempRef = x;

            x = (x * cosineIRotation) + (y * sineIRotation);
            y = (-tempRef * sineIRotation) + (y * cosineIRotation);

            // p,m is the absolute outer point, and A,B is the absolute inner point.
            p = x_center + x;
            m = y_center + y;
            A = x_center + h;
            B = y_center + j;

            float tempRefNext;

            // START PAINTING CODE
            lock (dstArgs.Graphics)
            {
                // Copies the image to the canvas so it can care what we do with it
                for (int i = startIndex; i < startIndex + length; ++i)
                {
                    // The lock serializes use of the shared Graphics object, whose SmoothingMode
                    // and Clip are changed for each rectangle.
                    Rectangle rect = rois[i];

                    for (int y2 = rect.Top; y2 < rect.Bottom; y2++)
                    {
                        for (int x2 = rect.Left; x2 < rect.Right; x2++)
                            dstArgs.Surface[x2, y2] = srcArgs.Surface[x2, y2];
                    }
                    
                    // With AntiA off, only pens wider than one pixel draw without anti-aliasing;
                    // thin pens stay anti-aliased.
                    if (token.AntiA)
                    {
                        dstArgs.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    }
                    else if (myPenWidth > 1)
                    {
                        dstArgs.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    }
                    else
                    {
                        dstArgs.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    }

                    // The star is drawn once for every rectangle in rois, clipped to it, so
                    // each band only receives its own part of the lines.
                    Region savedClip = dstArgs.Graphics.Clip;
                    dstArgs.Graphics.SetClip(rect, System.Drawing.Drawing2D.CombineMode.Intersect);
                    // Each pass draws one star point. Mode 1 skips the center-to-outer spokes,
                    // mode 3 skips the edges, and mode 2 also draws center-to-inner spokes.
                    for (int i2 = 1; i2 < starVertex + 1; i2++)
                    {
                        if (displayOption != 1)
                            dstArgs.Graphics.DrawLine(myPen, x_center, y_center, p, m);

                        if (displayOption != 3)
                            dstArgs.Graphics.DrawLine(myPen, p, m, A, B);

                        // The inner point moves one step before the second edge is drawn, so each
                        // outer point joins the inner points on both sides of it.
                        tempRefNext = h;

                        h = (h * c) + (j * b);
                        j = (-tempRefNext * b) + (j * c);

                        A = x_center + h;
                        B = y_center + j;

                        if (displayOption != 3)
                            dstArgs.Graphics.DrawLine(myPen, A, B, p, m);

                        if (displayOption == 2)
                            dstArgs.Graphics.DrawLine(myPen, x_center, y_center, A, B);

                        // After starVertex steps, the points have turned 2π in total, so the next
                        // rectangle starts again from the first vertices, apart from float
                        // rounding.
                        tempRefNext = x;

                        x = (x * c) + (y * b);
                        y = (-tempRefNext * b) + (y * c);
                        
                        p = x_center + x;
                        m = y_center + y;
                    }
                    // Restoring the saved clip keeps this intersection from narrowing the clip
                    // used for the next rectangle.
                    dstArgs.Graphics.Clip = savedClip;
                    savedClip.Dispose();
                }
            }
        }
    }
}
