/*
 * Holds a Paint.NET effect's settings as public fields, gives them starting values in the
 * parameterless constructor, and copies them field by field in Clone, so a copy can change without
 * altering the original.
 */
using PaintDotNet.Effects;

namespace HexaGrid
{
    public class EffectPluginConfigToken : EffectConfigToken
    {
        public int SizeHexa;
        public int SizeHexb;
        public bool SizeLink;
        public int BrushWidth;
        public int TransAlpha;
        public bool AntiAliased;
        public bool DrawMode0;
        public bool DrawMode1;
        public bool DrawMode2;
        public bool DrawMode3;
        public bool DrawMode4;
        public bool DrawMode5;
        public bool DrawMode6;
        public bool EndMode;

        public EffectPluginConfigToken()
        {
            SizeHexa = 100;
            SizeHexb = 100;
            SizeLink = true;
            TransAlpha = 255;
            BrushWidth = 2;
            AntiAliased = false;

            // use for initialize plugin
            DrawMode0 = false;
            // Of the seven DrawMode flags, only DrawMode1 starts true.
            DrawMode1 = true;
            DrawMode2 = false;
            DrawMode3 = false;
            DrawMode4 = false;
            DrawMode5 = false;
            DrawMode6 = false;
            EndMode = false;
        }

        /// <summary>
        /// A field added to the class but not copied here keeps its C# default in clones.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe) : base(copyMe)
        {
            SizeHexa = copyMe.SizeHexa;
            SizeHexb = copyMe.SizeHexb;
            SizeLink = copyMe.SizeLink;
            TransAlpha = copyMe.TransAlpha;
            BrushWidth = copyMe.BrushWidth;
            AntiAliased = copyMe.AntiAliased;
            DrawMode0 = copyMe.DrawMode0;
            DrawMode1 = copyMe.DrawMode1;
            DrawMode2 = copyMe.DrawMode2;
            DrawMode3 = copyMe.DrawMode3;
            DrawMode4 = copyMe.DrawMode4;
            DrawMode5 = copyMe.DrawMode5;
            DrawMode6 = copyMe.DrawMode6;
            EndMode = copyMe.EndMode;
        }

        /// <summary>
        /// Uses the copy constructor, so the clone keeps this token's values rather than the
        /// constructor defaults.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
