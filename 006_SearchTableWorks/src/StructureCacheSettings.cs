/*
 * Holds process-wide cache settings for DBA, which by default enable the catalogue cache, write on
 * create and set no practical limits. SetDbaCache copies the current values into a given DBA, so
 * later changes reach only DBA objects passed to it afterwards.
 */
using Structure;
using StructureEnums;

namespace SearchTableWorks
{
    /// <summary>
    /// Settings for using Structure dll caching.
    /// </summary>
    public static class StructureCacheSettings
    {
        public static bool UseCatalogueCache { get; set; }
        public static DBA.CacheStrategy ArticleCacheStrategy { get; set; }
        public static DBA.CacheStrategy ItemCacheStrategy { get; set; }
        public static long ItemCacheLimit { get; set; }
        public static long ArticleCacheLimit { get; set; }
        public static long FileCacheLimit { get; set; }

        static StructureCacheSettings()
        {
            UseCatalogueCache = true;
            ArticleCacheStrategy = DBA.CacheStrategy.WriteOnCreate;
            ItemCacheStrategy = DBA.CacheStrategy.WriteOnCreate;
            // long.MaxValue leaves the item, article and file limits effectively unbounded.
            ItemCacheLimit = long.MaxValue;
            ArticleCacheLimit = long.MaxValue;
            FileCacheLimit = long.MaxValue;
        }

        public static void SetDbaCache(DBA dba)
        {
            dba.UseCatalogueCache    = UseCatalogueCache;
            dba.ArticleCacheStrategy = ArticleCacheStrategy;
            dba.ItemCacheStrategy    = ItemCacheStrategy;
            dba.ItemCacheLimit       = ItemCacheLimit;
            dba.ArticleCacheLimit    = ArticleCacheLimit;
            // FileCacheLimit is a static member of DBA, so this setting applies to every DBA, not
            // just the one passed in.
            DBA.FileCacheLimit       = FileCacheLimit;
        }
    }
}
