/*
 * Renders a random diagonal maze into the current selection as a Paint.NET render effect.
 * OnCreatePropertyCollection and OnCreateConfigUI define and label the settings. OnSetRenderInfo
 * copies them into fields and decides whether a new base seed is needed. OnRender hands each
 * region of interest to RenderRI. RenderRI rebuilds the whole cell grid from the shared randgen
 * seed for every rectangle, copies source to destination, then strokes one diagonal per walled
 * cell in the primary color, clipped to that rectangle. Because every rectangle replays the same
 * random sequence, lines drawn by separate calls meet seamlessly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace RandMaze2Effect
{
    /// <summary>
    /// Settings live in the private fields below; OnSetRenderInfo writes them before rendering and
    /// RenderRI only reads them.
    /// </summary>
    public sealed class RandMaze2Fx : PropertyBasedEffect
    {
        private int sizeX;
        private int sizeY;
        private int brw;
        /// <summary>
        /// End-cap choice as the integer of CapsList; the switch in RenderRI relies on the enum
        /// order None=0, Round=1, Triangle=2, Square=3.
        /// </summary>
        private int EC;
        /// <summary>
        /// Wall probability as a fraction from 0 to 1, e.g. the default 90 percent becomes 0.9.
        /// </summary>
        private double wallC;
        private byte seed;
        /// <summary>
        /// Holds the previous render's seed so OnSetRenderInfo can tell when the Reseed button has
        /// changed it.
        /// </summary>
        private byte seed2;
        /// <summary>
        /// Only ever assigned false here, so RenderRI reseeds Rand and regenerates the grid on
        /// every call.
        /// </summary>
        private bool Init;
        private bool AA;
        /// <summary>
        /// English name of the current UI culture; it is compared exactly with "French" to choose
        /// the menu name and the control labels.
        /// </summary>
        public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;
        /// <summary>
        /// One Random per thread; RenderRI replaces it before each use with one seeded from
        /// randgen, so concurrent calls never share generator state.
        /// </summary>
        [ThreadStatic]
        public static Random Rand = new Random();
        public static string StaticName
        {
            get
            {
                if (CICC == "French")
                {
                    return "Labyrinthe aléatoire 2";
                }
                else
                {

                    return "Random Maze 2";
                }
            }
        }
        public static Bitmap StaticImage
        {
            get
            {
                return RandMaze2.Resource.RandMaze2;
            }
        }
        /// <summary>
        /// Keys that tie each property to its control and to its lookup in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            SizeX,
            SizeY,
            WallChance,
            BrushW,
            EndCaps,
            Seed,
            AntiA
        }
        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        /// <summary>
        /// Member order gives the integer stored in EC.
        /// </summary>
        public enum CapsList
        {
            None,
            Round,
            Triangle,
            Square,
        }
        public RandMaze2Fx()
            : base(RandMaze2Fx.StaticName, RandMaze2Fx.StaticImage, RandMaze2Fx.StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Cell width and height in pixels, from 1 to 1000, default 20.
            props.Add(new Int32Property(PropertyNames.SizeX, 20, 1, 1000));
            props.Add(new Int32Property(PropertyNames.SizeY, 20, 1, 1000));
            // Percentage of cells that get a wall, scaled to a fraction in OnSetRenderInfo.
            props.Add(new DoubleProperty(PropertyNames.WallChance, 90.0, 0.0, 100.0));
            props.Add(new Int32Property(PropertyNames.BrushW, 2, 1, 60));
            props.Add(StaticListChoiceProperty.CreateForEnum<CapsList>(PropertyNames.EndCaps, CapsList.Round, false));
            // The 0–255 range fits the byte field. The value itself is never passed to Random;
            // only a change in it forces a fresh randgen.
            props.Add(new Int32Property(PropertyNames.Seed, 0, 0, 255));
            props.Add(new BooleanProperty(PropertyNames.AntiA, true));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI;
            configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

            // Shows Seed as a button that changes the value, which makes OnSetRenderInfo reset
            // randgen and so produce a new maze.
            configUI.SetPropertyControlType(PropertyNames.Seed, PropertyControlType.IncrementButton);
            if (CICC == "French")
            {

                configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.DisplayName, "Largeur de cellule X");
                configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.DisplayName, "Hauteur de cellule Y");
                configUI.SetPropertyControlValue(PropertyNames.WallChance, ControlInfoPropertyNames.DisplayName, "% Chance pour un mur");
                configUI.SetPropertyControlValue(PropertyNames.BrushW, ControlInfoPropertyNames.DisplayName, "Epaisseur du trait");
                configUI.SetPropertyControlValue(PropertyNames.EndCaps, ControlInfoPropertyNames.DisplayName, "Choisir la forme des bouts de lignes");
                PropertyControlInfo EndcapsControl = configUI.FindControlForPropertyName(PropertyNames.EndCaps);
                EndcapsControl.SetValueDisplayName(CapsList.None, "Aucunr");
                EndcapsControl.SetValueDisplayName(CapsList.Round, "Rond");
                EndcapsControl.SetValueDisplayName(CapsList.Square, "Carré");
                EndcapsControl.SetValueDisplayName(CapsList.Triangle, "Triangle");
                configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.ButtonText, "Regénérer");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Alias");

            }
            else
            {

                configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.DisplayName, "Cell size X");
                configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.DisplayName, "Cell size Y");
                configUI.SetPropertyControlValue(PropertyNames.WallChance, ControlInfoPropertyNames.DisplayName, "% Chance for a wall");
                configUI.SetPropertyControlValue(PropertyNames.BrushW, ControlInfoPropertyNames.DisplayName, "Brush Width");
                configUI.SetPropertyControlValue(PropertyNames.EndCaps, ControlInfoPropertyNames.DisplayName, "Select the ends of the lines");
                configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.ButtonText, "Reseed");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
            }
            configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.DisplayName, "'");
            // An empty display name leaves the checkbox description as the only label.
            configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);
            // Slider and up-down steps, applied in both languages.
            configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.SliderLargeChange, 10);
            configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.SliderSmallChange, 3);
            configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.UpDownIncrement, 1);
            configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.SliderLargeChange, 10);
            configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.SliderSmallChange, 3);
            configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.UpDownIncrement, 1);
            configUI.SetPropertyControlValue(PropertyNames.WallChance, ControlInfoPropertyNames.SliderLargeChange, 5.0);
            configUI.SetPropertyControlValue(PropertyNames.WallChance, ControlInfoPropertyNames.SliderSmallChange, 2.0);
            configUI.SetPropertyControlValue(PropertyNames.WallChance, ControlInfoPropertyNames.UpDownIncrement, 1.0);
            configUI.SetPropertyControlValue(PropertyNames.BrushW, ControlInfoPropertyNames.SliderLargeChange, 5);
            configUI.SetPropertyControlValue(PropertyNames.BrushW, ControlInfoPropertyNames.SliderSmallChange, 2);
            configUI.SetPropertyControlValue(PropertyNames.BrushW, ControlInfoPropertyNames.UpDownIncrement, 1);
            return configUI;
        }
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Copies the token values into fields that RenderRI reads on every rendering thread.
            sizeX = newToken.GetProperty<Int32Property>(PropertyNames.SizeX).Value;
            sizeY = newToken.GetProperty<Int32Property>(PropertyNames.SizeY).Value;
            brw = newToken.GetProperty<Int32Property>(PropertyNames.BrushW).Value;
            wallC = newToken.GetProperty<DoubleProperty>(PropertyNames.WallChance).Value / 100.0;
            EC = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.EndCaps).Value;
            AA = newToken.GetProperty<BooleanProperty>(PropertyNames.AntiA).Value;
            // A new seed value clears randgen, which RenderRI treats as a request for a new base
            // seed. An unchanged seed keeps randgen, so the same maze is drawn again.
            seed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Seed).Value;
            if (seed != seed2)
            {
                randgen = 0;
            }
            seed2 = seed;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            Init = false;
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {

            // Each rectangle in this slice of rois is drawn independently; apart from randgen,
            // RenderRI carries no state between rectangles.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
            }
        }

        /// <summary>
        /// Base seed for Rand, shared by all rendering threads; 0 means not yet chosen. It persists
        /// between renders until OnSetRenderInfo clears it.
        /// </summary>
        private int randgen;
        void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            int x, y, x1, y1, x2, y2;
            EnvironmentParameters.GetSelection(src.Bounds);

            Rectangle rsel;
            // The grid is laid out from the selection's top-left corner, not from rect, so all
            // rectangles agree on cell positions.
            rsel = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();


            // Cell columns and rows are the whole cells that fit plus two, and the loops also
            // start at -1, so the grid overhangs the selection on every side. E.g. a
            // 100-pixel-wide selection with sizeX 20 gives sw = 7, so columns -1 to 6 span -20 to
            // 140 relative to rsel.Left.
            Int32 sw = 2 + ((rsel.Right - rsel.Left) / sizeX);
            Int32 sh = 2 + ((rsel.Bottom - rsel.Top) / sizeY);

            ColorBgra c;
            c = EnvironmentParameters.PrimaryColor;
            int w = brw;
            // The pen uses the primary color, including its alpha, at width brw.
            SolidBrush brush = new SolidBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            Pen pen1 = new Pen(brush, w);
            // Case 0 keeps the pen's default caps.
            switch (EC)
            {

                case 0:
                    break;
                case 1:
                    pen1.StartCap = LineCap.Round;
                    pen1.EndCap = LineCap.Round;
                    break;
                case 2:
                    pen1.StartCap = LineCap.Triangle;
                    pen1.EndCap = LineCap.Triangle;
                    break;
                case 3:
                    pen1.StartCap = LineCap.Square;
                    pen1.EndCap = LineCap.Square;
                    break;
            }
            // While randgen is 0, the first thread to take the lock picks a value bounded by a
            // clock- and thread-derived number. The check inside the lock stops later threads from
            // picking another. Each thread then seeds its own Rand with the same randgen.
            if (!Init || randgen == 0)
            {
                Random r = new Random();
                lock (this)
                if (randgen == 0)
                {
                    randgen = (r.Next((1 + Math.Abs(System.Threading.Thread.CurrentThread.GetHashCode() ^ (int)System.DateTime.Now.Ticks))));
                }
                Rand = new Random(randgen);
                Init = false;
            }
            // Per cell, index 0 holds the diagonal's direction and index 1 whether a wall is
            // drawn. Indices are offset by one because the loops start at -1.
            bool[,,] map = new bool[1 + sw, 1 + sh, 2];
            if (!Init)
            {

                // Row-major order with two NextDouble draws per cell makes the grid a pure
                // function of randgen, sw and sh, so each rectangle reproduces it identically.
                for (y = -1; y < sh; y++)
                {
                    for (x = -1; x < sw; x++)
                    {
                        map[x + 1, y + 1, 0] = false;
                        map[x + 1, y + 1, 1] = false;
                        // The direction is chosen by a fair coin flip.
                        if (Rand.NextDouble() < 0.5)
                        {
                            map[x + 1, y + 1, 0] = true;
                        }


                        // A wall is kept when the draw is at most wallC, so a wallC of 1 always
                        // passes and 0 passes only on an exact zero draw.
                        if (Rand.NextDouble() <= wallC)
                        {
                            map[x + 1, y + 1, 1] = true;


                        }
                    }
                }
                Init = false;
            }
            int cx, cy;
            // Copies this rectangle's source pixels first so the lines are drawn over the original
            // image.
            for (cy = rect.Top; cy < rect.Bottom; cy++)
            {

                for (cx = rect.Left; cx < rect.Right; cx++)
                {
                    dst[cx, cy] = src[cx, cy];

                }
            }

            // The Graphics covers the whole destination surface; the clip below confines drawing
            // to this rectangle, so separate calls do not paint over each other's pixels.
            RenderArgs ra = new RenderArgs(dst);
            System.Drawing.Graphics dc = ra.Graphics;
            if (AA)
            {
                dc.SmoothingMode = SmoothingMode.AntiAlias;
            }
            else
            {
                dc.SmoothingMode = SmoothingMode.None;
            }
            dc.SetClip(rect);
            // Walks the same cells in the same order as the generation loop so each map entry
            // lines up with its cell position.
            for (y = -1; y < sh; y++)
            {
                for (x = -1; x < sw; x++)
                {
                    if (map[x + 1, y + 1, 1])
                    {
                        // True draws from the cell's top-left to bottom-right, false from
                        // top-right to bottom-left. E.g. with rsel.Left 0, sizeX 20 and x 2, true
                        // gives x1 40 and x2 60, while false gives x2 40 and x1 60; both cross the
                        // same 20-pixel cell.
                        if (map[x + 1, y + 1, 0])
                        {
                            x1 = rsel.Left + (x * sizeX);
                            x2 = x1 + sizeX;
                        }
                        else
                        {
                            x2 = rsel.Left + (x * sizeX);
                            x1 = x2 + sizeX;

                        }
                        y1 = rsel.Top + (y * sizeY);
                        y2 = y1 + sizeY;
                        dc.DrawLine(pen1, x1, y1, x2, y2);
                    }
                }
            }
            // Releases the Graphics wrapper, pen and brush created for this call.
            ra.Dispose();
            pen1.Dispose();
            brush.Dispose();
        }
    }
}
