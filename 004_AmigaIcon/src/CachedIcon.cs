/*
 * Keeps IconInfo objects in a process-wide cache of up to 100 entries keyed by number. Each entry
 * is stamped with its creation time, which Touch resets, so TryGetRecent can reject old entries. A
 * lock guards every cache access.
 */
using System;
using AmigaIcon;

internal sealed class CachedIcon
{
    public CachedIcon()
    {
    }

    internal IconInfo GetIconInfo()
    {
        return this.info;
    }

    internal void Touch()
    {
        this.model = DateTime.Now;
    }

    internal static void Store(uint key, IconInfo value)
    {
        lock (syncRoot)
        {
            CachedIcon entry = new CachedIcon();
            entry.info = value;
            cache.Put(key, entry);
        }
    }

    internal static bool TryGetRecent(uint key, out CachedIcon result, int seconds)
    {
        lock (syncRoot)
        {
            result = cache.Get(key);
        }
        // Example: with seconds set to 60, an entry stamped 30 seconds ago passes and one stamped
        // 90 seconds ago fails.
        return result != null && result.model.AddSeconds(seconds) >= DateTime.Now;
    }

    private DateTime model = DateTime.Now;

    private IconInfo info;

    private static readonly object syncRoot = new object();

    private static readonly BoundedCache<uint, CachedIcon> cache = new BoundedCache<uint, CachedIcon>(0, 100);
}
