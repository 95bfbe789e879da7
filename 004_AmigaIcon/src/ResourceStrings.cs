using System.Globalization;

/// <summary>
/// The part's string table, which its code keeps hidden. Nothing of it is recovered here: each key
/// stands for itself, so a lookup gives the key's own digits.
/// </summary>
internal static class ResourceStrings
{
    internal static string LookupString(int key)
    {
        return key.ToString(CultureInfo.InvariantCulture);
    }
}
