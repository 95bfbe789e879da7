/*
 * Exposes the PBM format to Paint.NET, offering a plain-or-raw choice, a background color and an
 * info button value when saving. Loading and saving go to a PnmInternal helper set up for
 * black-and-white data. Unlike the PAM type, it defines no rules tying one save option to another.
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
	internal class PbmFileType : PropertyBasedFileType {
        /// <summary>
        /// Not initialised here, so it holds 0 until OnCreateSavePropertyCollection sets it to -1.
        /// Each save passes it by reference to the helper, which can change it for the next save.
        /// </summary>
        private int lastInfoButtonValue;
        private PnmInternal pnm = new PnmInternal(PnmInternal.TuplTypeEnum.BLACKANDWHITE, "PBM", "BW");

        internal PbmFileType()
            : base(
                "PBM - Portable Bit Map",
                FileTypeFlags.SupportsLayers | FileTypeFlags.SupportsLoading | FileTypeFlags.SupportsSaving,
                new string[] { ".pbm" }) {
        }
        public override PropertyCollection OnCreateSavePropertyCollection()
        {
            lastInfoButtonValue = -1;
            List<Property> props = new List<Property> {
				StaticListChoiceProperty.CreateForEnum<PnmInternal.PlainOrRawEnum>(
					PnmInternal.PropertyNames.PlainOrRaw, PnmInternal.defaultPlainOrRaw, false),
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
