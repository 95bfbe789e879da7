/*
 * Holds the settings for a Paint.NET effect in one configuration token: show/hide switches for
 * each layer, layer colours, integer tuning values for shallows, land, forest, mountains and two
 * cloud layers, and 3D lens and light values. The public constructor sets the starting value of
 * every field. Clone calls the protected copy constructor, which copies each field one by one. A
 * field added here must be set in both constructors; if the copy constructor misses it, the clone
 * holds false, 0 or Color.Empty for it instead of the original's value.
 */
using PaintDotNet.Effects;
using System.Drawing;

namespace Planetoid
{
    /// <summary>
    /// Plain data with no behaviour beyond copying, so any code holding a token can read or change
    /// every field directly.
    /// </summary>
    public class EffectPluginConfigToken : PaintDotNet.Effects.EffectConfigToken
    {
        /// <summary>
        /// Public fields with no range checks; any limits on these values must come from whatever
        /// code assigns them.
        /// </summary>
        public bool token_hideOcean;
        public bool token_hideShallow;
        public bool token_hideLand;
        public bool token_hideForest;
        public bool token_hideMountain;
        public bool token_hideLowCloud;
        public bool token_hideHighCloud;
        /// <summary>
        /// Each starting colour is built with an alpha of 255, so every layer colour starts fully
        /// opaque.
        /// </summary>
        public Color token_OceanColor;
        public Color token_LandColor;
        public Color token_ForestColor;
        public Color token_MountainColor;
        public Color token_LowCloudColor;
        public Color token_HighCloudColor;
        /// <summary>
        /// Most integer settings start at 50; shallowOpacity starts at 64 and AALevel starts at 1.
        /// </summary>
        public int token_shallowSize;
        public int token_shallowFrequency;
        public int token_shallowSharpness;
        public int token_shallowOpacity;
        public int token_landSize;
        public int token_landFrequency;
        public int token_forestSize;
        public int token_forestFrequency;
        public int token_mountainSize;
        public int token_mountainFrequency;
        public int token_lowcloudCoverage;
        public int token_lowcloudFrequency;
        public int token_lowcloudDensity;
        public int token_lowcloudPersistence;
        public int token_highcloudCoverage;
        public int token_highcloudFrequency;
        public int token_highcloudDensity;
        public int token_highcloudPersistence;
        /// <summary>
        /// Starts true, so a new token has 3D rendering on.
        /// </summary>
        public bool token_render3D;
        /// <summary>
        /// Doubles hold the lens and light values; LightRotation starts at -135, so negative values
        /// are expected here.
        /// </summary>
        public double token_LensFocalLength;
        public double token_LightFocus;
        public double token_LightRotation;
        public double token_LightTilt;
        public int token_LightIntensity;
        public int token_AALevel;

        /// <summary>
        /// Every field is assigned explicitly, even the flags that would already be false by
        /// default, so all starting values sit in one place.
        /// </summary>
        public EffectPluginConfigToken()
            : base()
        {
            token_hideOcean = false;
            token_hideShallow = false;
            token_hideLand = false;
            token_hideForest = false;
            token_hideMountain = false;
            token_hideLowCloud = false;
            token_hideHighCloud = false;
            token_OceanColor = Color.FromArgb(255, 39, 28, 255);
            token_LandColor = Color.FromArgb(255, 135, 88, 8);
            token_ForestColor = Color.FromArgb(255, 97, 125, 0);
            token_MountainColor = Color.FromArgb(255, 255, 233, 127);
            token_LowCloudColor = Color.FromArgb(255, 132, 132, 132);
            token_HighCloudColor = Color.FromArgb(255, 239, 239, 239);
            token_shallowSize = 50;
            token_shallowFrequency = 50;
            token_shallowSharpness = 50;
            token_shallowOpacity = 64;
            token_landSize = 50;
            token_landFrequency = 50;
            token_forestSize = 50;
            token_forestFrequency = 50;
            token_mountainSize = 50;
            token_mountainFrequency = 50;
            token_lowcloudCoverage = 50;
            token_lowcloudFrequency = 50;
            token_lowcloudDensity = 50;
            token_lowcloudPersistence = 50;
            token_highcloudCoverage = 50;
            token_highcloudFrequency = 50;
            token_highcloudDensity = 50;
            token_highcloudPersistence = 50;
            token_render3D = true;
            token_LensFocalLength = 37;
            token_LightFocus = 0;
            token_LightRotation = -135;
            token_LightTilt = 50;
            token_LightIntensity = 50;
            token_AALevel = 1;
        }

        /// <summary>
        /// base(copyMe) runs first, so the base token copies its own state before these fields.
        /// Bool, int, double and Color are value types, so the copy shares no field state with
        /// copyMe. The constructor is protected, so outside code makes copies through Clone.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            token_hideOcean = copyMe.token_hideOcean;
            token_hideShallow = copyMe.token_hideShallow;
            token_hideLand = copyMe.token_hideLand;
            token_hideForest = copyMe.token_hideForest;
            token_hideMountain = copyMe.token_hideMountain;
            token_hideLowCloud = copyMe.token_hideLowCloud;
            token_hideHighCloud = copyMe.token_hideHighCloud;
            token_OceanColor = copyMe.token_OceanColor;
            token_LandColor = copyMe.token_LandColor;
            token_ForestColor = copyMe.token_ForestColor;
            token_MountainColor = copyMe.token_MountainColor;
            token_LowCloudColor = copyMe.token_LowCloudColor;
            token_HighCloudColor = copyMe.token_HighCloudColor;
            token_shallowSize = copyMe.token_shallowSize;
            token_shallowFrequency = copyMe.token_shallowFrequency;
            token_shallowSharpness = copyMe.token_shallowSharpness;
            token_shallowOpacity = copyMe.token_shallowOpacity;
            token_landSize = copyMe.token_landSize;
            token_landFrequency = copyMe.token_landFrequency;
            token_forestSize = copyMe.token_forestSize;
            token_forestFrequency = copyMe.token_forestFrequency;
            token_mountainSize = copyMe.token_mountainSize;
            token_mountainFrequency = copyMe.token_mountainFrequency;
            token_lowcloudCoverage = copyMe.token_lowcloudCoverage;
            token_lowcloudFrequency = copyMe.token_lowcloudFrequency;
            token_lowcloudDensity = copyMe.token_lowcloudDensity;
            token_lowcloudPersistence = copyMe.token_lowcloudPersistence;
            token_highcloudCoverage = copyMe.token_highcloudCoverage;
            token_highcloudFrequency = copyMe.token_highcloudFrequency;
            token_highcloudDensity = copyMe.token_highcloudDensity;
            token_highcloudPersistence = copyMe.token_highcloudPersistence;
            token_render3D = copyMe.token_render3D;
            token_LensFocalLength = copyMe.token_LensFocalLength;
            token_LightFocus = copyMe.token_LightFocus;
            token_LightRotation = copyMe.token_LightRotation;
            token_LightTilt = copyMe.token_LightTilt;
            token_LightIntensity = copyMe.token_LightIntensity;
            token_AALevel = copyMe.token_AALevel;
        }

        /// <summary>
        /// Always builds an EffectPluginConfigToken, so a subclass that does not override Clone
        /// gets a copy of this base type and loses its own fields. Callers get an object and must
        /// cast it back.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
