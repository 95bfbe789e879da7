/*
 * Exposes the PAM format to Paint.NET as a property-based file type whose save options are a color
 * model, a maximum channel value, a background color and an info button value. Paint.NET asks for
 * the property collection, builds the dialog from it, and then calls OnSaveT. Loading and saving
 * both go to one PnmInternal helper set up for arbitrary tuple types.
 */
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Data;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.IO;
using System.Windows.Forms;

namespace PnmPropertyBasedFileTypes {
	internal class PamFileType : PropertyBasedFileType {
		private PnmInternal pnm = new PnmInternal(PnmInternal.TuplTypeEnum.ARBITRARY, "PAM", "");
        private int lastInfoButtonValue = -1;

		internal PamFileType()
			: base(
				"PAM - Portable Arbitrary Map",
				FileTypeFlags.SupportsLayers | FileTypeFlags.SupportsLoading | FileTypeFlags.SupportsSaving,
				new string[] { ".pam" }) {
		}
		public override PropertyCollection OnCreateSavePropertyCollection()
		{
            // Reset so that each new options session starts from -1, before any save has written
            // back through the ref parameter.
            lastInfoButtonValue = -1;
			List<Property> props = new List<Property> {
				StaticListChoiceProperty.CreateForEnum<PnmInternal.ColorModelEnum>(
					PnmInternal.PropertyNames.ColorModel, PnmInternal.defaultColorModel, false),
				new Int32Property(PnmInternal.PropertyNames.MaxChannelValue, PnmInternal.defaultMaxChannelValue, 1, 65535),
				new Int32Property(PnmInternal.PropertyNames.BackgroundColor, PnmInternal.defaulBackgroundColor, 0, 16777215),
                new Int32Property(PnmInternal.PropertyNames.InfoButton, 0, 0, 255)
			};

			// With the last argument false, each rule makes its target read-only while ColorModel
			// holds one of the listed values: the maximum channel value for the black-and-white
			// models, and the background color for the models with alpha.
			List<PropertyCollectionRule> propRules = new List<PropertyCollectionRule> {
				new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(
					PnmInternal.PropertyNames.MaxChannelValue,
					PnmInternal.PropertyNames.ColorModel,
					new object[] {PnmInternal.ColorModelEnum.BlackAndWhite, PnmInternal.ColorModelEnum.BlackAndWhiteAlpha}, false),
				new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(
					PnmInternal.PropertyNames.BackgroundColor,
					PnmInternal.PropertyNames.ColorModel,
					new object[] {PnmInternal.ColorModelEnum.BlackAndWhiteAlpha, PnmInternal.ColorModelEnum.GrayscaleAlpha, PnmInternal.ColorModelEnum.RGBAlpha}, false),
			};

			return new PropertyCollection(props, propRules);
		}

		public override ControlInfo OnCreateSaveConfigUI(PropertyCollection props) {
			ControlInfo configUI = PropertyBasedFileType.CreateDefaultSaveConfigUI(props);

            pnm.AdaptConfigUI(configUI);

			return configUI;
		}

		protected override void OnSaveT(Document input, Stream output, PropertyBasedSaveConfigToken token, Surface scratchSurface, ProgressEventHandler progressCallback) {
            pnm.Save(input, output, token, scratchSurface, progressCallback, ref lastInfoButtonValue);
		}

		protected override Document OnLoad(Stream input) {
            return pnm.Load(input);
		}
	}
}
