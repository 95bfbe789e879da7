/*
 * Holds an effect's six settings in a Paint.NET config token and duplicates them through Clone,
 * which routes through a protected copy constructor so the base token state is copied along with
 * these properties.
 */
namespace WelroVik
{
    using PaintDotNet.Effects;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Permissions;

    public class EffectPluginConfigToken : EffectConfigToken
    {
        public bool Clip { get; set; }
        public bool Wrap { get; set; }
        public string FileName { get; set; }
        public int Border { get; set; }
        public bool SelectionMode { get; set; }
        public int Squeeze { get; set; }



        /// <summary>
        /// Arguments are positional, so callers must pass filename third and smode fifth, in that
        /// order.
        /// </summary>
        public EffectPluginConfigToken(bool clip, bool wrap, string filename, int border, bool smode, int squeeze)
        {
            this.Clip = clip;
            this.Wrap = wrap;
            this.Border = border;
            this.FileName = filename;
            this.SelectionMode = smode;
            this.Squeeze = squeeze;
        }

        /// <summary>
        /// Copies all six properties one by one from copyMe.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            this.Clip = copyMe.Clip;
            this.Wrap = copyMe.Wrap;
            this.Border = copyMe.Border;
            this.FileName = copyMe.FileName;
            this.SelectionMode = copyMe.SelectionMode;
            this.Squeeze = copyMe.Squeeze;
        }

        /// <summary>
        /// Setting a property on the returned token leaves this one unchanged.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
