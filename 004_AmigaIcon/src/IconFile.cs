/*
 * Groups a parsed file's header, metadata and images, each image with raw pixel and palette bytes.
 */
using System.Collections.Generic;

internal sealed class IconFile
{
    public SectionEntry Header;
    public IconMetadata Info;
    public List<IconImage> Images;
}

internal sealed class IconImage
{
    public ImageHeader Header;
    public byte[] ImageData;
    public byte[] PaletteData;
}
