/*
 * Declares two internal enums: property keys and explicitly numbered format versions.
 */
namespace ABRFileType
{
    internal enum PropertyNames
	{
		RLE,
		FileVersion
	}

	internal enum ABRVersion
	{
		/// <summary>
		/// Explicit values pin each version's underlying integer.
		/// </summary>
		Version1 = 1,
		Version2 = 2,
	}
}
