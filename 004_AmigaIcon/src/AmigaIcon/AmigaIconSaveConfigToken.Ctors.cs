namespace AmigaIcon
{
    internal sealed partial class AmigaIconSaveConfigToken
    {
        public AmigaIconSaveConfigToken(IconInfo info)
        {
            this.iconInfo = info;
        }

        /// <summary>
        /// A copy gets its own IconInfo, so edits to the copy leave the original as it was.
        /// </summary>
        private AmigaIconSaveConfigToken(AmigaIconSaveConfigToken copyMe)
        {
            this.iconInfo = (IconInfo)copyMe.iconInfo.Clone();
        }
    }
}
