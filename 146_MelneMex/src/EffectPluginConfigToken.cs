/*
 * Holds every setting of the 3D height-map renderer in one token that the host can copy, and the
 * effect reads only Save from it to decide whether to draw the dialog's image. Clone goes through
 * the protected copy constructor, which passes each property of the source back into the full
 * constructor. A new setting must therefore be added in three places, the property, the
 * constructor's parameter list and the copy call, in the same position in each.
 */
using System;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace MelneMex
{
    /// <summary>
    /// The renderer's settings, in the order the dialog's Reset button sets them. The 1024
    /// check box is not kept.
    /// </summary>
    public class EffectPluginConfigToken : EffectConfigToken
    {
        /// <summary>
        /// The effect copies passClass.nugget only when this is true and that bitmap is set; when
        /// it is false the source passes through unchanged.
        /// </summary>
        public Boolean Save { get; set; }
        public Int32 Light { get; set; }
        public Int32 Tilt { get; set; }
        public Int32 Distance { get; set; }
        public Int32 Rise { get; set; }
        public Int32 Zoom { get; set; }
        public Int32 Level { get; set; }
        public Boolean OverLay { get; set; }
        /// <summary>
        /// Nothing here keeps rbMesh, rbTexture and rbPixels exclusive of one another; whoever
        /// builds the token decides which are set.
        /// </summary>
        public Boolean rbMesh { get; set; }
        public Boolean rbTexture { get; set; }
        public Boolean rbPixels { get; set; }
        public PointF SunPos { get; set; }
        public Int32 Rotate { get; set; }
        public Boolean LoRez { get; set; }
        public Boolean Invert { get; set; }
        public Boolean CastShadow { get; set; }
        public Int32 Atmos { get; set; }
        public Int32 DOF { get; set; }
        public Color HazeColor { get; set; }
        public Int32 HiLight { get; set; }
        public Boolean TileImage { get; set; }

        /// <summary>
        /// The parameters follow the property order above. Many are Int32 or Boolean, so swapping
        /// two neighbours still compiles and quietly puts a value in the wrong setting.
        /// </summary>
        public EffectPluginConfigToken(Boolean save, Int32 light, Int32 tilt, Int32 distance, Int32 rise, Int32 zoom, Int32 level,
                        Boolean overlay, Boolean mesh, Boolean texture, Boolean pixels, PointF sunpos, Int32 rotate,
                        Boolean lorez, Boolean invert, Boolean shadow, Int32 atmos, Int32 dof, Color haze, Int32 hilight, Boolean tile)
        {
            this.Save = save;
            this.Light = light;
            this.Tilt = tilt;
            this.Distance = distance;
            this.Rise = rise;
            this.Zoom = zoom;
            this.Level = level;
            this.OverLay = overlay;
            this.rbMesh = mesh;
            this.rbTexture = texture;
            this.rbPixels = pixels;
            this.SunPos = sunpos;
            this.Rotate = rotate;
            this.LoRez = lorez;
            this.Invert = invert;
            this.CastShadow = shadow;
            this.Atmos = atmos;
            this.DOF = dof;
            this.HazeColor = haze;
            this.HiLight = hilight;
            this.TileImage = tile;
        }

        /// <summary>
        /// Every property is a bool, an int or a struct (PointF, Color), so the clone holds plain
        /// copies and changing it never touches copyMe.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : this(copyMe.Save, copyMe.Light, copyMe.Tilt, copyMe.Distance, copyMe.Rise, copyMe.Zoom, copyMe.Level,
                   copyMe.OverLay, copyMe.rbMesh, copyMe.rbTexture, copyMe.rbPixels, copyMe.SunPos, copyMe.Rotate,
                   copyMe.LoRez, copyMe.Invert, copyMe.CastShadow, copyMe.Atmos, copyMe.DOF, copyMe.HazeColor, copyMe.HiLight, copyMe.TileImage)
        {
        }

        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
