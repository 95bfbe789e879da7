/*
 * Exposes the PGM format to Paint.NET, with save options for plain or raw output, a maximum
 * channel value, a background color and an info button value. Loading and saving go to a
 * PnmInternal helper set up for grayscale. The dialog is the default one built from these
 * properties, adjusted by the helper, and no rule links the options.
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
	internal class PgmFileType : PropertyBasedFileType {
		private PnmInternal pnm = new PnmInternal(PnmInternal.TuplTypeEnum.GRAYSCALE, "PGM", "Gray");
        private int lastInfoButtonValue = -1;

		internal PgmFileType()
			: base(
				"PGM - Portable Gray Map",
				FileTypeFlags.SupportsLayers | FileTypeFlags.SupportsLoading | FileTypeFlags.SupportsSaving,
				new string[] { ".pgm" }) {
		}
		public override PropertyCollection OnCreateSavePropertyCollection()
		{
            // Reset each time save options are created; the helper receives it by reference in
            // OnSaveT and may change it between saves.
            lastInfoButtonValue = -1;
			List<Property> props = new List<Property> {
				StaticListChoiceProperty.CreateForEnum<PnmInternal.PlainOrRawEnum>(
					PnmInternal.PropertyNames.PlainOrRaw, PnmInternal.defaultPlainOrRaw, false),
				new Int32Property(PnmInternal.PropertyNames.MaxChannelValue, PnmInternal.defaultMaxChannelValue, 1, 65535),
				new Int32Property(PnmInternal.PropertyNames.BackgroundColor, PnmInternal.defaulBackgroundColor, 0, 16777215),
                new Int32Property(PnmInternal.PropertyNames.InfoButton, 0, 0, 255)
			};

			List<PropertyCollectionRule> propRules = new List<PropertyCollectionRule> {};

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
