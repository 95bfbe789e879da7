/*
 * Carries the effect's settings, a Save flag and four integers, from the configuration dialog to
 * the effect. It copies them field by field so the host can keep separate snapshots.
 */
namespace JalteVik
{
    using System.Windows.Forms;
    using Data = PaintDotNet.Data;
    using Effects = PaintDotNet.Effects;
    using IndirectUI = PaintDotNet.IndirectUI;
    using Rendering = PaintDotNet.Rendering;
    using PaintDotNet;
    using PaintDotNet.Effects;

    public class EffectPluginConfigToken : EffectConfigToken
    {
        public bool Save { get; set; }
        
        public int Roundness { get; set; }

        public int Distance { get; set; }

        public int Sensitivity { get; set; }
        
        public int Spacing { get; set; }

        public EffectPluginConfigToken(bool save, int roundness, int distance, int sensitivity, int spacing)
        {
            Save = save;
            Roundness = roundness;
            Distance = distance;
            Sensitivity = sensitivity;
            Spacing = spacing;
        }

        /// <summary>
        /// Clone relies on this: it runs the base copy constructor and then copies each of the five
        /// settings.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            this.Save = copyMe.Save;
            this.Roundness = copyMe.Roundness;
            this.Distance = copyMe.Distance;
            this.Sensitivity = copyMe.Sensitivity;
            this.Spacing = copyMe.Spacing;
        }

        /// <summary>
        /// All five properties are value types, so later edits to the clone or the original do not
        /// affect the other.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
