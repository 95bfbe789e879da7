/*
 * Paint.NET save-options token that carries one IconInfo; GetIconInfo and SetIconInfo pass that
 * reference as is, with no copy.
 */
using PaintDotNet;
using System;

namespace AmigaIcon
{
    [Serializable]
    internal sealed partial class AmigaIconSaveConfigToken : SaveConfigToken
    {
        private IconInfo iconInfo;

        public IconInfo GetIconInfo()
        {
            return this.iconInfo;
        }

        public void SetIconInfo(IconInfo value)
        {
            this.iconInfo = value;
        }

        public override void Validate()
        {
            base.Validate();
        }

        /// <summary>
        /// Cloning goes through a constructor that takes this token, so any copying of iconInfo
        /// happens there.
        /// </summary>
        public override object Clone()
        {
            return new AmigaIconSaveConfigToken(this);
        }
    }
}
