using System;
using System.Collections.Generic;

namespace Structure.Repositories
{
    /// <summary>
    /// State shared by the repositories of one DBA: the database path, the caches with their
    /// counters, the flags that choose how much of an object is loaded, and the table that pairs
    /// geometries with their parents while a luminaire is saved or loaded.
    /// </summary>
    internal class RepositoryStorage : DataRepository
    {
        /// <summary>
        /// One file content cache for every DBA: contents are keyed by checksum, so the same bytes
        /// are the same entry whichever database they come from, and DBA.FileCacheLimit is static.
        /// </summary>
        private static readonly ContentCache SharedFileContentCache = new ContentCache();

        public RepositoryStorage(DBI.DBI dbi, string dbPath) : base(dbi)
        {
            DbPath = dbPath;
        }

        public event EventHandler<DBAEventArgs> OperationFailed;

        public string DbPath { get; private set; }

        /// <summary>
        /// Geometry to its parent: the parent Geometry while saving, the parent's node ID while
        /// loading.
        /// </summary>
        public Dictionary<Geometry, object> TempIdTable { get; set; } = new Dictionary<Geometry, object>();

        /// <summary>
        /// Geometries, lamps and groups by node ID, used when UseCatalogueCache is set.
        /// </summary>
        public ObjectCache ObjectCache { get; } = new ObjectCache();

        /// <summary>
        /// Articles by node ID, used when UseCatalogueCache is set.
        /// </summary>
        public ObjectCache ArticleCache { get; } = new ObjectCache();

        /// <summary>
        /// Index 0 counts cache hits, index 1 objects loaded and added to the cache.
        /// </summary>
        public long[] ObjectCacheStats { get; } = new long[2];

        public long[] ArticleCacheStats { get; } = new long[2];

        public ContentCache FileContentCache => SharedFileContentCache;

        public static long FileCacheLimit
        {
            get { return SharedFileContentCache.Limit; }
            set { SharedFileContentCache.Limit = value; }
        }

        public bool UseCatalogueCache { get; set; }

        public bool UseFileContentCache { get; set; }

        public bool DeactivateFileCache { get; set; }

        public bool ForSearchTableBuilderOnly { get; set; }

        public bool ForUldUsageOnly { get; set; }

        public bool GetOnlyLdcInfos { get; set; }

        public bool WithoutGroups { get; set; }

        public bool LoadFileContentWithoutLdi { get; set; }

        public void OnOperationFailed(DBAEventArgs e)
        {
            OperationFailed?.Invoke(this, e);
        }
    }
}
