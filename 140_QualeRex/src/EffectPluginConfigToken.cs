/*
 * Holds one set of settings for a Paint.NET effect: a save flag, integer settings, three
 * per-channel flags, a brush index, a clip flag and a blend color. Values are set through the full
 * constructor or the properties. Clone goes through the protected copy constructor to build a
 * second token with the same values, as EffectConfigToken requires of its subclasses.
 */
namespace QualeRex
{
    using System.Drawing;
    using System.Windows.Forms;
    using PaintDotNet;
    using PaintDotNet.Effects;

    /// <summary>
    /// Each property only reads or writes its backing field, with no range checks, so any int or
    /// bool is kept as given.
    /// </summary>
    public class EffectPluginConfigToken : EffectConfigToken
    {
        private bool save;
        private int dnb;
        private int shader;
        private int sizing;
        private int exposed;
        private int intensity;
        private bool colorRed;
        private bool colorBlue;
        private bool colorGreen;
        private int brushIndex;
        private bool useClip;
        private Color blendColor;

        public bool Save
        {
            get => this.save;
            set => this.save = value;
        }

        public int DnB
        {
            get => this.dnb;
            set => this.dnb = value;
        }

        public int Shader
        {
            get => this.shader;
            set => this.shader = value;
        }

        public int Sizing
        {
            get => this.sizing;
            set => this.sizing = value;
        }

        public int Exposed
        {
            get => this.exposed;
            set => this.exposed = value;
        }

        public int Intensity
        {
            get => this.intensity;
            set => this.intensity = value;
        }

        public bool cdRed
        {
            get => this.colorRed;
            set => this.colorRed = value;
        }

        public bool cdBlue
        {
            get => this.colorBlue;
            set => this.colorBlue = value;
        }

        public bool cdGreen
        {
            get => this.colorGreen;
            set => this.colorGreen = value;
        }

        public int brushIdx
        {
            get => this.brushIndex;
            set => this.brushIndex = value;
        }

        public bool UseClip
        {
            get => this.useClip;
            set => this.useClip = value;
        }

        public Color BlendColor
        {
            get => this.blendColor;
            set => this.blendColor = value;
        }

        /// <summary>
        /// The parameter order differs from the field order: the channel flags come as red, green,
        /// blue, and the intensity comes after the clip flag. Callers must pass arguments in this
        /// parameter order, because swapping two ints or two bools still compiles.
        /// </summary>
        public EffectPluginConfigToken(bool save, int dnb, int shader, int sizing, int exposed, bool cbr, bool cbg, bool cbb, int brushidx,
            bool useclip, int intense, Color blendcolor)
        {
            this.Save = save;
            this.cdBlue = cbb;
            this.cdGreen = cbg;
            this.cdRed = cbr;
            this.DnB = dnb;
            this.Exposed = exposed;
            this.Shader = shader;
            this.Sizing = sizing;
            this.brushIdx = brushidx;
            this.UseClip = useclip;
            this.Intensity = intense;
            this.BlendColor = blendcolor;
        }

        /// <summary>
        /// The base constructor runs first so that EffectConfigToken copies its own state. Every
        /// field here is a bool, int or Color, and all are value types, so the copy shares no
        /// mutable data with the source.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            this.Save = copyMe.Save;
            this.cdBlue = copyMe.cdBlue;
            this.cdGreen = copyMe.cdGreen;
            this.cdRed = copyMe.cdRed;
            this.DnB = copyMe.DnB;
            this.Exposed = copyMe.Exposed;
            this.Shader = copyMe.Shader;
            this.Sizing = copyMe.Sizing;
            this.brushIdx = copyMe.brushIdx;
            this.UseClip = copyMe.UseClip;
            this.Intensity = copyMe.Intensity;
            this.BlendColor = copyMe.BlendColor;
        }

        /// <summary>
        /// Returns object as the base signature requires, so callers cast the result back to
        /// EffectPluginConfigToken.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
