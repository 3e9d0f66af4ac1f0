/*
 * Caches byte arrays keyed by a checksum string under an optional limit on their total size in
 * bytes. m_Contents holds the data, CurrentSize sums the content lengths, and m_DeletionOrder
 * lists keys from least to most recently added or read. Eviction always removes the head of that
 * list. Add, GetItem and Remove keep these three in step.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class ContentCache
    {
        [Serializable]
        private class FileContentItem
        {
            /// <summary>
            /// Length of Content in bytes; CurrentSize adds and subtracts this value.
            /// </summary>
            public long ContentSize { get { return m_Content.Length; } }

            public byte[] Content
            {
                get { return m_Content; }
                set { m_Content = value; }
            }

            public DateTime Added
            {
                get { return m_Added; }
                set { m_Added = value; }
            }

            /// <summary>
            /// GetItem updates this timestamp, but eviction order comes from m_DeletionOrder.
            /// </summary>
            public DateTime LastAccess
            {
                get { return m_LastAccess; }
                set { m_LastAccess = value; }
            }

            #region private

            private byte[] m_Content;
            private DateTime m_Added = DateTime.UtcNow;
            private DateTime m_LastAccess = DateTime.UtcNow;

            #endregion
        }

        /// <summary>
        /// A value of 0 or less (the default is -1) means no limit. Lowering the limit below
        /// CurrentSize evicts keys from the head until the total fits.
        /// </summary>
        public long Limit
        {
            get { return m_Limit; }
            set
            {
                m_Limit = value;
                if (m_Limit > 0 && m_Limit < CurrentSize)
                {
                    while (CurrentSize > Limit)
                    {
                        RemoveLeastUsedItem();
                    }
                }
            }
        }

        public long CurrentSize { get; private set; }

        public void Clear()
        {
            m_Contents.Clear();
            m_DeletionOrder.Clear();
            CurrentSize = 0;
        }

        /// <summary>
        /// Returns false without storing anything when content alone exceeds a positive Limit;
        /// otherwise it evicts until the content fits. Example: with Limit 100, A (40) and B (40)
        /// added and A read since, adding C (30) evicts B and leaves 70. An existing key keeps its
        /// old content and size and is only moved to the end of the order.
        /// </summary>
        public bool Add(string checkSum, byte[] content)
        {
            var fileContent = new FileContentItem { Content = content };
            if (Limit > 0 && (fileContent.ContentSize > Limit))
            {
                return false;
            }
            if (Limit > 0 && CurrentSize + fileContent.ContentSize > Limit)
            {
                while ((CurrentSize + fileContent.ContentSize) > Limit)
                {
                    RemoveLeastUsedItem();
                }
            }
            if (!m_Contents.ContainsKey(checkSum))
            {
                m_Contents.Add(checkSum, fileContent);
                CurrentSize += fileContent.ContentSize;
            }
            if (m_DeletionOrder.Contains(checkSum))
            {
                m_DeletionOrder.Remove(checkSum);
            }
            m_DeletionOrder.Add(checkSum);
            return true;
        }

        private void RemoveLeastUsedItem()
        {
            string key = null;
            if (m_DeletionOrder.Count > 0)
            {
                key = m_DeletionOrder[0];
                m_DeletionOrder.RemoveAt(0);
            }
            if (!string.IsNullOrEmpty(key))
            {
                Remove(key);
            }
        }

        public void Remove(string key)
        {
            if (m_Contents.ContainsKey(key))
            {
                CurrentSize -= m_Contents[key].ContentSize;
                m_Contents.Remove(key);
            }
            if (m_DeletionOrder.Contains(key))
            {
                m_DeletionOrder.Remove(key);
            }
        }

        /// <summary>
        /// Moves the key to the most recently used end. A key missing from m_Contents throws
        /// KeyNotFoundException at the return, so call ContainsKey first.
        /// </summary>
        public byte[] GetItem(string checkSum)
        {
            if (m_Contents.ContainsKey(checkSum))
            {
                m_Contents[checkSum].LastAccess = DateTime.UtcNow;
            }
            if (m_DeletionOrder.Contains(checkSum))
            {
                m_DeletionOrder.Remove(checkSum);
            }
            m_DeletionOrder.Add(checkSum);
            return m_Contents[checkSum].Content;
        }

        public bool ContainsKey(string key)
        {
            return m_Contents.ContainsKey(key);
        }

        #region private

        private readonly Dictionary<string, FileContentItem> m_Contents = new Dictionary<string, FileContentItem>();
        private readonly List<string> m_DeletionOrder = new List<string>();

        private long m_Limit = -1;

        #endregion
    }
}
