/*
 * Provides the settings dialog for a flame effect, with a live preview where the user drags out a
 * triangle and then renders randomised flame strands inside it. On load, the source surface is
 * copied into LargeBmp and a checkerboard backdrop is built in bg. DrawGraphics stacks bg, the
 * source, the rendered Fire layer and the triangle markers, then shows the result in the panel or
 * writes it into Bmp. Mouse handlers edit the triad points and the pan offset. Render_Flames fills
 * and blurs Fire, and OK composes and saves the final image before handing slider values to the
 * token.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using System.IO;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace MeldaTor
{
    public class EffectPluginConfigDialog
        : EffectConfigDialog
    {
        /// <summary>
        /// Builds the starting token before any dialog values exist; the argument order is defined
        /// by EffectPluginConfigToken.
        /// </summary>
        protected override void InitialInitToken()
        {
            theEffectToken = new EffectPluginConfigToken(false, 500, 0, 500, 250);
        }

        /// <summary>
        /// Save receives saver, which becomes true only inside buttonOK_Click, so a token finished
        /// through OK is the only one carrying true.
        /// </summary>
        protected override void InitTokenFromDialog()
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken) theEffectToken;
            token.Save = saver;
            token.Turbulence = turbulenceVal.Value;
            token.Thickness = DensityVal.Value;
            token.Wind = windVal.Value;
            token.Shape = ShapeVal.Value ;
        }

        /// <summary>
        /// Restores the four slider values only; saver is not read back from the token.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken) effectToken;
            turbulenceVal.Value = token.Turbulence;
            DensityVal.Value = token.Thickness ;
            windVal.Value = token.Wind;
            ShapeVal.Value = token.Shape;
        }

        private bool saver = false;
        /// <summary>
        /// Bounds of the source surface, used as the size of every full-image bitmap built here.
        /// </summary>
        private Rectangle MyBounds = new Rectangle();
        /// <summary>
        /// Final composite without the checkerboard, filled by DrawGraphics(false) and saved on OK.
        /// </summary>
        private Bitmap Bmp;
        private Bitmap LargeBmp;
        /// <summary>
        /// Top-left of the visible area in image pixels, kept inside the image by PanBounds.
        /// </summary>
        private Point PanBase = new Point();
        private Bitmap bg;
        /// <summary>
        /// premotion holds the last mouse position in panel coordinates for panning; fixmotion is
        /// the same click moved into image coordinates by adding PanBase.
        /// </summary>
        private Point premotion = new Point();
        private Point fixmotion = new Point();
        private Random rndm = new Random((int)Guid.NewGuid().GetHashCode());
        /// <summary>
        /// triad[0] and triad[1] are the base endpoints, triad[3] is their midpoint and triad[2] is
        /// the apex straight above that midpoint.
        /// </summary>
        private Point[] triad = new Point[4];
        private Bitmap Fire;
        private bool PanFlag, SetFlag, MoveFlag, RenderFlag;
        /// <summary>
        /// Goes 0, 1, 2 and then jumps to 4 once the apex is placed, so values of 3 or more mean
        /// the triangle is complete.
        /// </summary>
        private int triadcount;
        /// <summary>
        /// Index of the triad point being dragged, set by CheckNode.
        /// </summary>
        private int triadselect = 0;
        private ProgressBar progressBar1;
        private Panel PreviewPanel;
        private HScrollBar DensityVal;
        private Label ScrollNum;
        private CheckBox zoom2;
        private Button Render;
        private Button ClrButton;
        private Label turbnum;
        private HScrollBar turbulenceVal;
        private Label windnum;
        private HScrollBar windVal;
        private Panel panel1;
        private HScrollBar ShapeVal;
        private Label shapeNum;
        private Button buttonOK;


        public EffectPluginConfigDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// saver is set before FinishTokenUpdate so that InitTokenFromDialog copies true into the
        /// token. DrawGraphics(false) fills Bmp without the checkerboard before it is saved to a
        /// fixed name in the temp folder.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            DensityVal.Enabled = false;
            buttonOK.Enabled = false;
            saver = true;
            DrawGraphics(false);
            Bmp.Save(System.IO.Path.GetTempPath() + "TRFUEGO.bmp");
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Makes a copy of the source into LargeBmp, allocates empty Bmp and Fire at the same size,
        /// and draws the checkerboard into bg. It must run before any DrawGraphics call, because
        /// those bitmaps are used without null checks.
        /// </summary>
        void reload()
        {
            MyBounds = EffectSourceSurface.Bounds;
            RenderArgs ra = new RenderArgs(EffectSourceSurface);
            Bitmap bmp = ra.Bitmap;
            Bmp = new Bitmap(bmp.Width, bmp.Height);
            LargeBmp = new Bitmap(bmp.Width, bmp.Height);
            Fire = new Bitmap(bmp.Width, bmp.Height);
            Graphics gfx = Graphics.FromImage(LargeBmp);
            gfx.DrawImage(bmp, 0, 0);
            bmp.Dispose();
            gfx.Dispose();
            bg = new Bitmap(MyBounds.Width, MyBounds.Height);
            Surface surf = new Surface(EffectSourceSurface.Size);
            surf.ClearWithCheckerboardPattern();
            Bitmap BG1 = new RenderArgs(surf).Bitmap;
            Graphics gfx1 = Graphics.FromImage(bg);
            gfx1.DrawImage(BG1, 0, 0);
            gfx1.Dispose();
            surf.Dispose();
            GC.Collect();
        }

        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            reload();
            // Shrinks the preview to the image when the image is smaller, and centres it
            // horizontally, so panning never shows space outside the image.
            if (PreviewPanel.Width >= MyBounds.Width)
            {
                PreviewPanel.Width = MyBounds.Width;
                PreviewPanel.Left = (ClientRectangle.Width - PreviewPanel.Width) / 2;
            }
            if (PreviewPanel.Height >= MyBounds.Height)
            {
                PreviewPanel.Height = MyBounds.Height;
            }
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            Text = EffectPlugin.StaticName + " ver. " + version.Major + "." + version.Minor + "." + version.Build;
        }

        /// <summary>
        /// Composes in layer order: checkerboard (preview only), source, then Fire once a render
        /// exists. preview=true draws the PanBase window to the panel; false writes the full image
        /// into Bmp.
        /// </summary>
        private void DrawGraphics(bool preview)
        {
            try
            {
                Bitmap bmp = new Bitmap(MyBounds.Width, MyBounds.Height);
                Graphics gfx = Graphics.FromImage(bmp);


                gfx.CompositingMode = CompositingMode.SourceOver;
                gfx.SmoothingMode = SmoothingMode.AntiAlias;
                if (preview)
                    gfx.DrawImage(bg, 0, 0);
                gfx.DrawImage(LargeBmp, 0, 0);
                if (RenderFlag)
                    gfx.DrawImage(Fire, 0, 0);
                // Triangle markers appear only in the preview before a render. Circles mark points
                // 0 to 2, then lines join base to base and apex to midpoint.
                if ((preview) && (!RenderFlag))
                {

                    for (int i = 0; i < triadcount; i++)
                    {
                        if (i < 3)
                        {
                            Pen p = new Pen(Color.Yellow);
                            p.Width = 3;
                            gfx.DrawEllipse(p, triad[i].X - 5, triad[i].Y - 5, 10, 10);
                            p.Dispose();
                        }
                    }
                    Pen p2 = new Pen(Color.Yellow);
                    p2.Width = 3;
                    if (triadcount > 1)
                        gfx.DrawLine(p2, triad[0], triad[1]);
                    if (triadcount > 2)
                        gfx.DrawLine(p2, triad[2], triad[3]);

                }
                if (preview)
                {
                    Graphics gr = PreviewPanel.CreateGraphics();
                    gr.CompositingMode = CompositingMode.SourceOver;
                    // With zoom on, a source rectangle of half the panel size is stretched over
                    // the whole panel. For a 770x189 panel, a 385x94 region fills it, giving 2x.
                    if (zoom2.Checked == false)
                        gr.DrawImage(bmp, PreviewPanel.ClientRectangle, PanBase.X, PanBase.Y, PreviewPanel.Bounds.Width, PreviewPanel.Bounds.Height, GraphicsUnit.Pixel);
                    else
                        gr.DrawImage(bmp, PreviewPanel.ClientRectangle, PanBase.X, PanBase.Y, PreviewPanel.Bounds.Width / 2, PreviewPanel.Bounds.Height / 2, GraphicsUnit.Pixel);
                    gr.Dispose();
                }
                else
                {
                    Graphics resultGfx = Graphics.FromImage(Bmp);
                    resultGfx.CompositingMode = CompositingMode.SourceOver;
                    resultGfx.DrawImage(bmp, 0, 0);
                    resultGfx.Dispose();
                }
                gfx.Dispose();
                bmp.Dispose();
            }
            catch
            {
            }
            GC.Collect();
        }

        private void PreviewPanel_Paint(object sender, PaintEventArgs e)
        {
            DrawGraphics(true);
        }

        private void PreEffect()
        {
            DensityVal.Enabled = true;
        }

        private void DensityVal_ValueChanged(object sender, EventArgs e)
        {
            ScrollNum.Text = "Flame Density " + Convert.ToString(DensityVal.Value);
        }

        /// <summary>
        /// WM_SYSCOMMAND packs extra flags into the low four bits of WParam, so they are masked off
        /// before comparing. Dropping SC_MOVE keeps the window from being moved.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            const int WM_SYSCOMMAND = 0x0112;
            const int SC_MOVE = 0xF010;

            switch (message.Msg)
            {
                case WM_SYSCOMMAND:
                    int command = message.WParam.ToInt32() & 0xfff0;
                    if (command == SC_MOVE)
                        return;
                    break;
            }
            base.WndProc(ref message);
        }

        /// <summary>
        /// Halving the point under zoom maps panel pixels back to image pixels. SetFlag ignores
        /// further presses until MouseUp.
        /// </summary>
        private void PreviewPanel_MouseDown(object sender, MouseEventArgs e)
        {
            Point mousept = new Point(e.X, e.Y);
            if (zoom2.Checked == true)
            {
                mousept.X /= 2;
                mousept.Y /= 2;
            }
            if (SetFlag == true)
                return;
            premotion = new Point(mousept.X, mousept.Y);
            fixmotion = new Point(mousept.X + PanBase.X, mousept.Y + PanBase.Y);
            if (e.Button == MouseButtons.Right)
                PanFlag = true;
            if (e.Button == MouseButtons.Left)
            {
                SetFlag = true;
                if (triadcount == 0)
                {
                    triad[0] = fixmotion;
                    triadcount += 1;
                }
                else
                    if (triadcount == 1)
                    {
                        triad[1] = fixmotion;
                        triadcount += 1;
                    }
                    else
                        if (triadcount == 2)
                        {
                            // Apex placement example: base (100,200)-(300,200) gives midpoint
                            // (200,200). A click at y=150 or y=250 both give apex (200,150),
                            // because only the distance is used and it is always subtracted.
                            triad[3] = new Point((triad[0].X + triad[1].X) / 2, (triad[0].Y + triad[1].Y) / 2);
                            triad[2].X = triad[3].X;
                            triad[2].Y = triad[3].Y - Math.Abs(fixmotion.Y - triad[3].Y);
                            triadcount = 4;
                        }
                        else
                        {
                            // When the triangle is complete, a left press drags a point only if it
                            // lands within 5 pixels of one.
                            if (CheckNode() == true)
                                MoveFlag = true;
                        }
                DrawGraphics(true);
            }
        }

        /// <summary>
        /// Dragging a base point moves the midpoint, and the apex follows at its old height above
        /// the new midpoint. Dragging the apex changes only its height.
        /// </summary>
        private void PreviewPanel_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousept = new Point(e.X, e.Y);
            if (zoom2.Checked == true)
            {
                mousept.X /= 2;
                mousept.Y /= 2;
            }
            if (MoveFlag)
            {
                if (triadselect < 2)
                {
                    // The old apex distance is saved before the base moves, so the triangle height
                    // survives the move.
                    int axis = Math.Abs(triad[3].Y - triad[2].Y);
                    triad[triadselect] = new Point(mousept.X + PanBase.X, mousept.Y + PanBase.Y);
                    triad[3] = new Point((triad[0].X + triad[1].X) / 2, (triad[0].Y + triad[1].Y) / 2);
                    triad[2].X = triad[3].X;
                    triad[2].Y = triad[3].Y - axis;
                }
                else
                    triad[2].Y = triad[3].Y - Math.Abs(mousept.Y + PanBase.Y - triad[3].Y);
            }

            if (PanFlag)
            {
                // Pan delta is old minus new added to PanBase. For example, with premotion.X 50,
                // mouse at 40 and PanBase.X 0, the result is 10, so dragging left scrolls the view
                // right.
                Point curr = new Point(mousept.X, mousept.Y);
                int movex = (premotion.X - curr.X) + PanBase.X;
                premotion.X = curr.X;
                int movey = (premotion.Y - curr.Y) + PanBase.Y;
                premotion.Y = curr.Y;
                PanBounds(movex, movey);
            }

            DrawGraphics(true);
        }

        private void PreviewPanel_MouseUp(object sender, MouseEventArgs e)
        {
            SetFlag = false;
            PanFlag = false;
            MoveFlag = false;
            DrawGraphics(true);
        }

        /// <summary>
        /// The upper limit is the image size minus the visible area, which is half the panel when
        /// zoomed, so the window stays inside the image.
        /// </summary>
        private void PanBounds(int movex, int movey)
        {
            if (zoom2.Checked == true)
            {
                PanBase.X = MyUtils.clamp(movex, 0, MyBounds.Width - (PreviewPanel.Width / 2));
                PanBase.Y = MyUtils.clamp(movey, 0, MyBounds.Height - (PreviewPanel.Height / 2));
            }
            else
            {
                PanBase.X = MyUtils.clamp(movex, 0, MyBounds.Width - PreviewPanel.Width);
                PanBase.Y = MyUtils.clamp(movey, 0, MyBounds.Height - PreviewPanel.Height);
            }
        }

        /// <summary>
        /// Empties the Fire layer and drops RenderFlag, so the triangle markers show again.
        /// </summary>
        private void ClrButton_Click(object sender, EventArgs e)
        {
            Graphics gfx = Graphics.FromImage(Fire);
            gfx.Clear(Color.Transparent);
            gfx.Dispose();
            RenderFlag = false;
            DrawGraphics(true);
        }
        private void lockControls(bool setval)
        {
            turbulenceVal.Enabled = setval;
            windVal.Enabled = setval;
            ShapeVal.Enabled = setval;
            DensityVal.Enabled = setval;
            zoom2.Enabled = setval;
            Render.Enabled = setval;
            ClrButton.Enabled = setval;
            buttonOK.Enabled = setval;
        }

        /// <summary>
        /// Draws amt random Bezier strands from the triangle base upward into Fire, then blurs Fire
        /// twice in place. Controls stay disabled throughout, so the DoEvents calls cannot start a
        /// second render.
        /// </summary>
        unsafe private void Render_Flames()
        {
            RenderFlag = false;
            lockControls(false);
            // Fewer than three points means no apex exists yet, so there is no height to scale
            // from.
            if (triadcount < 3)
            {
                lockControls(true);
                return;
            }
            Graphics gfx = Graphics.FromImage(Fire);
            gfx.Clear(Color.Transparent);
            float triadbase = (float)MyUtils.PythagP(triad[0], triad[1]);
            float triadheigth = (float)MyUtils.PythagP(triad[3], triad[2]);
            // Maps turbulence 0..1000 to a sideways spread factor of 0.05..0.8. For example, 500
            // gives 0.425.
            float height = (float)turbulenceVal.Value / 1000f * (float)(1.0 - (double)0.25) + 0.05f;
            float amt = (float)DensityVal.Value;
            // Wind -10..10 shifts the upper control points by up to half the base length. For
            // example, base 200 and wind 5 gives a shift of 50.
            float bend = (float)windVal.Value / 10f * (triadbase / 2f);
            // Stroke size runs from 12 up to 12 + half the triangle height. For example, height
            // 100 and shape 250 gives 24.5.
            float notsize = (float)ShapeVal.Value / 1000f * triadheigth * (float)(1.0 - (double)0.5) + 12f;
            for (float i = 0; i < amt; ++i)
            {
                // c in [0,1) picks the strand's start point linearly along the base, from triad[0]
                // toward triad[1].
                float c = (float)rndm.NextDouble();
                float cx = triad[1].X * c + triad[0].X - triad[0].X * c;
                float cy = triad[1].Y * c + triad[0].Y - triad[0].Y * c;
                PointF[] bezpoints = new PointF[4];
                // Strand length falls between 0.75 and 1.0 of the triangle height.
                float curviness = triadheigth * (float)(1.0 - (double)0.25) + (float)rndm.NextDouble() * (triadheigth * 0.25f);
                float terrain = triadheigth / 15f * (float)rndm.NextDouble();
                float terrain1 = triadheigth / 15f * (float)rndm.NextDouble();
                bezpoints[0] = new PointF(cx + terrain1, cy + terrain);
                // Next(10)%2 is 0 or 1, so distance is -1 or +1. The control points alternate
                // sides, which gives each strand an S bend.
                int distance = rndm.Next(10) % 2 * 2 - 1;
                float delta = (float)rndm.NextDouble() * (float)distance;
                bezpoints[1] = new PointF(cx + delta * (height * triadheigth), cy - curviness * 0.25f);
                delta = (float)rndm.NextDouble() * (float)-distance;
                bezpoints[2] = new PointF(cx + delta * (height * triadheigth) + bend, cy - curviness * 0.5f);
                delta = (float)rndm.NextDouble() * (float)distance;
                bezpoints[3] = new PointF(cx + delta * (height * triadheigth) + bend, cy - curviness);
                // The green ramp makes earlier strands redder and later ones more yellow.
                float green = (float)i / amt;
                float l;
                // The step is 1/(3·height), so a strand from a 100-pixel-tall triangle gets about
                // 300 ellipses.
                for (l = 0.0f; l < 1f; l += 1f / (triadheigth * 3f))
                {
                    PointF pf = MyUtils.Bezier(bezpoints[0], bezpoints[1], bezpoints[2], bezpoints[3], l);
                    // Alpha fades from 15 to 0 along the strand while red stays at 255.
                    Pen p = new Pen(Color.FromArgb((int)(byte)(15f - l * 15f), byte.MaxValue, (int)(byte)(green * 255f), 0));
                    float size = notsize - l * notsize;
                    float size1 = notsize - l * notsize / 2f;
                    gfx.DrawEllipse(p, pf.X - size1, pf.Y - size1, size, size);
                    p.Dispose();
                }
                // The strand phase fills the first half of the 1000-step bar. For example, i=250
                // of amt=500 gives 250.
                progressBar1.Value = (int)i * 500 / (int)amt;
                // DoEvents keeps the window painting and the bar moving during the long loop.
                Application.DoEvents();
            }
            gfx.Dispose();
            // Fire is created by new Bitmap(w,h) and is 32-bit ARGB, so each pixel is four bytes.
            // Each byte position is averaged independently, whatever channel it holds.
            BitmapData bitmapdata = Fire.LockBits(new Rectangle(0, 0, Fire.Width, Fire.Height), ImageLockMode.ReadWrite, Fire.PixelFormat);
            int[] xoffset = new int[9] { -1, 0, 1, -1, 0, 1, -1, 0, 1 };
            int[] yoffset = new int[9] { -1, -1, -1, 0, 0, 0, 1, 1, 1 };
            byte* numPtr = (byte*)(void*)(IntPtr)bitmapdata.Scan0;
            for (int times = 0; times < 2; ++times)
            {
                for (int i = 0; i < Fire.Height; ++i)
                {
                    for (int j = 0; j < Fire.Width; ++j)
                    {
                        int sumAlpha = 0;
                        int sumRed = 0;
                        int sumGreen = 0;
                        int sumBlue = 0;
                        // Sums the first eight entries of the offset tables, which include the
                        // pixel itself, and divides by eight. Neighbours past an edge are clamped
                        // onto the border pixels.
                        for (int index = 0; index < 8; ++index)
                        {
                            int xIndex = MyUtils.clamp(xoffset[index] + j, 0, Fire.Width - 1);
                            int yIndex = MyUtils.clamp(yoffset[index] + i, 0, Fire.Height - 1);
                            sumAlpha += (int)numPtr[yIndex * bitmapdata.Stride + 4 * xIndex + 3];
                            sumRed += (int)numPtr[yIndex * bitmapdata.Stride + 4 * xIndex];
                            sumGreen += (int)numPtr[yIndex * bitmapdata.Stride + 4 * xIndex + 1];
                            sumBlue += (int)numPtr[yIndex * bitmapdata.Stride + 4 * xIndex + 2];
                        }
                        // Results are written straight back, so pixels later in the scan read
                        // neighbours above and to the left that are already averaged.
                        numPtr[i * bitmapdata.Stride + 4 * j + 3] = (byte)(sumAlpha / 8);
                        numPtr[i * bitmapdata.Stride + 4 * j] = (byte)(sumRed / 8);
                        numPtr[i * bitmapdata.Stride + 4 * j + 1] = (byte)(sumGreen / 8);
                        numPtr[i * bitmapdata.Stride + 4 * j + 2] = (byte)(sumBlue / 8);
                    }
                    // During the first pass (times 0) the value stays at 499. The second pass
                    // moves it from 499 toward 749.
                    progressBar1.Value = times * i * 500 / (Fire.Height * 2) + 499;
                    Application.DoEvents();
                }
            }
            Fire.UnlockBits(bitmapdata);
            progressBar1.Value = 0;
            // RenderFlag adds Fire to every composite and hides the triangle markers. It also lets
            // slider releases re-render.
            RenderFlag = true;
            lockControls(true);
            PreviewPanel.Refresh();
        }

        private void turbulenceVal_ValueChanged(object sender, EventArgs e)
        {
            turbnum.Text = "Turbulence " + Convert.ToString(turbulenceVal.Value);
        }

        private void Render_Click(object sender, EventArgs e)
        {
            Render_Flames();
        }

        private void windVal_ValueChanged(object sender, EventArgs e)
        {
            windnum.Text = "Wind " + Convert.ToString(windVal.Value);
        }

        /// <summary>
        /// Only points 0 to 2 can be grabbed. When several lie within 5 pixels, the last one in the
        /// loop wins.
        /// </summary>
        private bool CheckNode()
        {
            if (triadcount < 3)
                return false;
            bool res = false;
            for (int i = 0; i < 3; i++)
                if (MyUtils.PythagP(triad[i], fixmotion) <= 5)
                {
                    res = true;
                    triadselect = i;
                }
            return res;
        }

        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.DensityVal = new System.Windows.Forms.HScrollBar();
            this.PreviewPanel = new System.Windows.Forms.Panel();
            this.ScrollNum = new System.Windows.Forms.Label();
            this.zoom2 = new System.Windows.Forms.CheckBox();
            this.Render = new System.Windows.Forms.Button();
            this.ClrButton = new System.Windows.Forms.Button();
            this.turbnum = new System.Windows.Forms.Label();
            this.turbulenceVal = new System.Windows.Forms.HScrollBar();
            this.windnum = new System.Windows.Forms.Label();
            this.windVal = new System.Windows.Forms.HScrollBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ShapeVal = new System.Windows.Forms.HScrollBar();
            this.shapeNum = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonOK.Location = new System.Drawing.Point(688, 26);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(67, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(94, 3);
            this.progressBar1.Maximum = 1000;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(551, 13);
            this.progressBar1.TabIndex = 3;
            // 
            // DensityVal
            // 
            this.DensityVal.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.DensityVal.LargeChange = 1;
            this.DensityVal.Location = new System.Drawing.Point(340, 41);
            this.DensityVal.Maximum = 5000;
            this.DensityVal.Minimum = 10;
            this.DensityVal.Name = "DensityVal";
            this.DensityVal.Size = new System.Drawing.Size(216, 14);
            this.DensityVal.TabIndex = 5;
            this.DensityVal.Value = 500;
            this.DensityVal.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Slider_Scroll);
            this.DensityVal.ValueChanged += new System.EventHandler(this.DensityVal_ValueChanged);
            // 
            // PreviewPanel
            // 
            this.PreviewPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PreviewPanel.BackColor = System.Drawing.Color.Transparent;
            this.PreviewPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.PreviewPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PreviewPanel.Location = new System.Drawing.Point(12, 12);
            this.PreviewPanel.Name = "PreviewPanel";
            this.PreviewPanel.Size = new System.Drawing.Size(770, 189);
            this.PreviewPanel.TabIndex = 4;
            this.PreviewPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewPanel_Paint);
            this.PreviewPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PreviewPanel_MouseDown);
            this.PreviewPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PreviewPanel_MouseMove);
            this.PreviewPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PreviewPanel_MouseUp);
            // 
            // ScrollNum
            // 
            this.ScrollNum.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ScrollNum.BackColor = System.Drawing.Color.Transparent;
            this.ScrollNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ScrollNum.ForeColor = System.Drawing.Color.Gold;
            this.ScrollNum.Location = new System.Drawing.Point(559, 41);
            this.ScrollNum.Name = "ScrollNum";
            this.ScrollNum.Size = new System.Drawing.Size(113, 15);
            this.ScrollNum.TabIndex = 6;
            this.ScrollNum.Text = "Flame Density 500";
            this.ScrollNum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zoom2
            // 
            this.zoom2.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.zoom2.AutoSize = true;
            this.zoom2.ForeColor = System.Drawing.Color.Gold;
            this.zoom2.Location = new System.Drawing.Point(688, 3);
            this.zoom2.Name = "zoom2";
            this.zoom2.Size = new System.Drawing.Size(69, 17);
            this.zoom2.TabIndex = 7;
            this.zoom2.Text = "Zoom 2X";
            this.zoom2.UseVisualStyleBackColor = true;
            // 
            // Render
            // 
            this.Render.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.Render.Location = new System.Drawing.Point(14, 3);
            this.Render.Name = "Render";
            this.Render.Size = new System.Drawing.Size(65, 23);
            this.Render.TabIndex = 8;
            this.Render.Text = "Render";
            this.Render.UseVisualStyleBackColor = true;
            this.Render.Click += new System.EventHandler(this.Render_Click);
            // 
            // ClrButton
            // 
            this.ClrButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ClrButton.Location = new System.Drawing.Point(14, 32);
            this.ClrButton.Name = "ClrButton";
            this.ClrButton.Size = new System.Drawing.Size(65, 23);
            this.ClrButton.TabIndex = 8;
            this.ClrButton.Text = "Clear";
            this.ClrButton.UseVisualStyleBackColor = true;
            this.ClrButton.Click += new System.EventHandler(this.ClrButton_Click);
            // 
            // turbnum
            // 
            this.turbnum.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.turbnum.BackColor = System.Drawing.Color.Transparent;
            this.turbnum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.turbnum.ForeColor = System.Drawing.Color.Gold;
            this.turbnum.Location = new System.Drawing.Point(237, 19);
            this.turbnum.Name = "turbnum";
            this.turbnum.Size = new System.Drawing.Size(89, 15);
            this.turbnum.TabIndex = 10;
            this.turbnum.Text = "Turbulence 500";
            this.turbnum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // turbulenceVal
            // 
            this.turbulenceVal.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.turbulenceVal.LargeChange = 1;
            this.turbulenceVal.Location = new System.Drawing.Point(94, 19);
            this.turbulenceVal.Maximum = 1000;
            this.turbulenceVal.Name = "turbulenceVal";
            this.turbulenceVal.Size = new System.Drawing.Size(140, 15);
            this.turbulenceVal.TabIndex = 9;
            this.turbulenceVal.Value = 500;
            this.turbulenceVal.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Slider_Scroll);
            this.turbulenceVal.ValueChanged += new System.EventHandler(this.turbulenceVal_ValueChanged);
            // 
            // windnum
            // 
            this.windnum.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.windnum.BackColor = System.Drawing.Color.Transparent;
            this.windnum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.windnum.ForeColor = System.Drawing.Color.Gold;
            this.windnum.Location = new System.Drawing.Point(237, 41);
            this.windnum.Name = "windnum";
            this.windnum.Size = new System.Drawing.Size(63, 15);
            this.windnum.TabIndex = 12;
            this.windnum.Text = "Wind 0";
            this.windnum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // windVal
            // 
            this.windVal.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.windVal.LargeChange = 1;
            this.windVal.Location = new System.Drawing.Point(94, 40);
            this.windVal.Maximum = 10;
            this.windVal.Minimum = -10;
            this.windVal.Name = "windVal";
            this.windVal.Size = new System.Drawing.Size(140, 15);
            this.windVal.TabIndex = 11;
            this.windVal.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Slider_Scroll);
            this.windVal.ValueChanged += new System.EventHandler(this.windVal_ValueChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.panel1.BackColor = System.Drawing.Color.Firebrick;
            this.panel1.Controls.Add(this.ClrButton);
            this.panel1.Controls.Add(this.windVal);
            this.panel1.Controls.Add(this.windnum);
            this.panel1.Controls.Add(this.buttonOK);
            this.panel1.Controls.Add(this.turbulenceVal);
            this.panel1.Controls.Add(this.turbnum);
            this.panel1.Controls.Add(this.Render);
            this.panel1.Controls.Add(this.ShapeVal);
            this.panel1.Controls.Add(this.DensityVal);
            this.panel1.Controls.Add(this.zoom2);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.shapeNum);
            this.panel1.Controls.Add(this.ScrollNum);
            this.panel1.Location = new System.Drawing.Point(12, 207);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(770, 60);
            this.panel1.TabIndex = 13;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // ShapeVal
            // 
            this.ShapeVal.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ShapeVal.LargeChange = 1;
            this.ShapeVal.Location = new System.Drawing.Point(340, 19);
            this.ShapeVal.Maximum = 1000;
            this.ShapeVal.Name = "ShapeVal";
            this.ShapeVal.Size = new System.Drawing.Size(216, 15);
            this.ShapeVal.TabIndex = 5;
            this.ShapeVal.Value = 250;
            this.ShapeVal.Scroll += new System.Windows.Forms.ScrollEventHandler(this.Slider_Scroll);
            this.ShapeVal.ValueChanged += new System.EventHandler(this.ShapeVal_ValueChanged);
            // 
            // shapeNum
            // 
            this.shapeNum.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.shapeNum.BackColor = System.Drawing.Color.Transparent;
            this.shapeNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.shapeNum.ForeColor = System.Drawing.Color.Gold;
            this.shapeNum.Location = new System.Drawing.Point(559, 19);
            this.shapeNum.Name = "shapeNum";
            this.shapeNum.Size = new System.Drawing.Size(86, 15);
            this.shapeNum.TabIndex = 6;
            this.shapeNum.Text = "Shape 250";
            this.shapeNum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.BackColor = System.Drawing.Color.Gray;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(794, 272);
            this.Controls.Add(this.PreviewPanel);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "EffectPluginConfigDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Flame EFX";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.PreviewPanel, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Re-renders only when a drag ends and a render already exists, so slider moves do not
        /// trigger a render every step.
        /// </summary>
        private void Slider_Scroll(object sender, ScrollEventArgs e)
        {
            if ((e.Type == ScrollEventType.EndScroll) && (RenderFlag))
                Render_Flames();
        }

        private void ShapeVal_ValueChanged(object sender, EventArgs e)
        {
            shapeNum.Text = "Shape " + Convert.ToString(ShapeVal.Value);
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
        }
    }
}
