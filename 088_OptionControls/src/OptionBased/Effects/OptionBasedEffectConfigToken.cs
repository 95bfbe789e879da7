/*
 * Effect settings token that carries an effect name and version plus an OptionDictionary of option
 * values. Clone builds a new token through the private copy constructor, which copies both strings
 * and constructs a new OptionDictionary from the source one.
 */
using PaintDotNet.Effects;
using PaintDotNet;
using System.Windows.Forms;
using OptionControls;

namespace OptionBased.Effects
{
    public sealed class OptionBasedEffectConfigToken : EffectConfigToken
    {
        public struct effect
        {
            public string name;
            public string version;
        }

        public effect Effect;
        public OptionDictionary Items { get; set; }

        public OptionBasedEffectConfigToken()
            : base()
        {
            Items = new OptionDictionary();
        }

        /// <summary>
        /// string.Copy throws ArgumentNullException on null, so both arguments must be non-null.
        /// </summary>
        public OptionBasedEffectConfigToken(string effectName, string effectVersion)
            : this()
        {
            Effect.name = string.Copy(effectName);
            Effect.version = string.Copy(effectVersion);
        }

        private OptionBasedEffectConfigToken(OptionBasedEffectConfigToken cloneMe)
            : base(cloneMe)
        {
            Effect.name = string.Copy(cloneMe.Effect.name);
            Effect.version = string.Copy(cloneMe.Effect.version);
            // Holds the source dictionary's lock during the copy, so code that locks the same
            // instance waits until the copy is done.
            lock (cloneMe.Items)
            {
                Items = new OptionDictionary(cloneMe.Items);
            }
        }

        public override object Clone()
        {
            return new OptionBasedEffectConfigToken(this);
        }
    }
}
