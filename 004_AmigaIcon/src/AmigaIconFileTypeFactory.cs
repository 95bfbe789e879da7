/*
 * Gives Paint.NET the file types this plugin provides: one new AmigaIconFileType per call.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using PaintDotNet;
using AmigaIcon;

internal sealed class AmigaIconFileTypeFactory : IFileTypeFactory
{
    #region IFileTypeFactory Members

    public FileType[] GetFileTypeInstances()
    {
        return new FileType[] { new AmigaIconFileType() };
    }

    #endregion
}
