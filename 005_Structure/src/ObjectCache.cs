/*
 * Keeps objects under string keys with an optional size limit, evicting one entry at a time by the
 * chosen strategy once the limit is reached. Three structures stay in step: the dictionary holds
 * each item with its timestamps and access counter, m_DeletionOrder lists keys from least to most
 * recently added or read for LRU, and m_Keys lists keys in insertion order for FIFO and Random.
 * Eviction always goes through Remove, which clears a key from all three, and the integer
 * overloads share the string entries via ToString.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    public class ObjectCache
	{
		#region private classes

		/// <summary>
		/// Per-entry record; AccessCount starts at zero and only GetItem raises it, so an entry
		/// never read is the first LFU candidate.
		/// </summary>
		[Serializable]
		private class CacheObjectItem
		{
			#region Variables

			private DateTime _mAdded = DateTime.UtcNow;
			private DateTime _mLastAccess = DateTime.UtcNow;
			private long _mAccessCount;
			private object _mContent;
			public string Key;
			#endregion


			#region Properties

			public object Content { get { return _mContent; } set { _mContent = value; } }

			public DateTime Added { get { return _mAdded; } set { _mAdded = value; } }

			public DateTime LastAccess { get { return _mLastAccess; } set { _mLastAccess = value; } }

			public long AccessCount { get { return _mAccessCount; } set { _mAccessCount = value; } }
			#endregion
		}
		#endregion



		#region Variables

		private readonly Dictionary<string, CacheObjectItem> m_Contents = new Dictionary<string, CacheObjectItem>();
		private readonly List<string> m_DeletionOrder = new List<string>();
		private readonly List<string> m_Keys = new List<string>();
		private DBA.CacheStrategy m_CacheStrategy = DBA.CacheStrategy.LRU;
		/// <summary>
		/// Any value of zero or less disables the limit; Add and the setter only evict when it is
		/// positive.
		/// </summary>
		private long m_Limit = -1;
		#endregion


		#region Properties

		public DBA.CacheStrategy CacheStrategy
		{
			get { return m_CacheStrategy; }
			set { m_CacheStrategy = value; }
		}

		public long Limit
		{
			get { return m_Limit; }
			set
			{
				m_Limit = value;

				// Lowering the limit evicts one entry per loop by the current strategy until the
				// count fits, e.g. 10 items and a new limit of 7 remove three.
				if (m_Limit > 0 && m_Limit < m_Contents.Count)
				{
					while ((m_Contents.Count) > Limit)
					{
						RemoveLeastUsedItem();
					}
				}
			}
		}

		public int ItemCount
		{
			get { return m_Contents.Count; }
		}
		#endregion
		

		#region Public Methods

		public void Clear()
		{
			m_Contents.Clear();
			m_DeletionOrder.Clear();
			m_Keys.Clear();
		}

		public bool Add(string key, object content)
		{
			if(m_Contents.ContainsKey(key) == true)
			{
				return false;
			}

			CacheObjectItem coi = new CacheObjectItem();

			coi.Content = content;
			coi.Key = key;

			if ((Limit > 0) && (m_Contents.Count > Limit))
			{
				return false;
			}
			
			// At capacity one entry is evicted before inserting: with Limit 3 and three items the
			// count drops to 2 and returns to 3. A duplicate key already returned false above
			// without evicting anything.
			if (((Limit > 0) && (m_Contents.Count + 1) > Limit))
			{
				RemoveLeastUsedItem();
			}

			m_Contents.Add(key, coi);

			// remove from deletion order, to put it to the end of the list 
			if(m_DeletionOrder.Contains(key) == true)
			{
				m_DeletionOrder.Remove(key);
			}

			m_DeletionOrder.Add(key);
			// m_Keys records insertion order only and reads never reorder it, which is why the
			// FIFO branch removes the oldest insertion.
			m_Keys.Add(key);

			return true;
		}
	
		public bool Add(int ikey, object content)
		{
			string key = ikey.ToString();

			return this.Add(key, content);
		}

		private void RemoveLeastUsedItem()
		{
			if (m_CacheStrategy == DBA.CacheStrategy.LRU)
			{
				string key = null;

                // LRU takes the head of m_DeletionOrder, the key added or read longest ago.
                if (m_DeletionOrder.Count > 0)            
				{
					key = m_DeletionOrder[0];
				}

				if (! string.IsNullOrEmpty(key))
				{
					Remove(key);
				}
			}

			if (m_CacheStrategy == DBA.CacheStrategy.LFU)
			{
				string key = null;
				long actCount = long.MaxValue;

				// On equal counts the first key met in dictionary enumeration wins, since only a
				// strictly smaller count replaces the candidate.
				foreach(string k in m_Contents.Keys)
				{
					if(m_Contents[k].AccessCount < actCount)
					{
						key = k;
						actCount = m_Contents[k].AccessCount;
					}
				}

				if(! string.IsNullOrEmpty(key))
				{
					Remove(key);
				}
			}

			if(m_CacheStrategy == DBA.CacheStrategy.FIFO)
			{
				if(m_Keys.Count > 0)
				{
					m_DeletionOrder.Remove(m_Keys[0]);
	                Remove(m_Keys[0]);
				}
			}

			if(CacheStrategy == DBA.CacheStrategy.Random)
			{
				// A new generator seeded with the current millisecond is made on each eviction.
				Random r = new Random(DateTime.Now.Millisecond);
				Remove(m_Keys[r.Next(m_Keys.Count)]);
			}
		}

		/// <summary>
		/// Removing an absent key does nothing; each structure is checked on its own.
		/// </summary>
		public void Remove(string key)
		{
			if(m_Contents.ContainsKey(key) == true)
			{
				m_Contents.Remove(key);
			}

			if(m_DeletionOrder.Contains(key) == true)
			{
				m_DeletionOrder.Remove(key);
			}

			if(m_Keys.Contains(key) == true)
			{
				m_Keys.Remove(key);
			}
		}

		public void Remove(int ikey)
		{
			string key = ikey.ToString();

			this.Remove(key);
		}

		public object GetItem(string key)
		{		
			if(m_Contents.ContainsKey(key) == true)
			{
				m_Contents[key].LastAccess = DateTime.UtcNow;
			}

			// remove from deletion order, to put it to the end of the list
			if(m_DeletionOrder.Contains(key) == true)
			{
				m_DeletionOrder.Remove(key);
			}

			if(m_Contents.ContainsKey(key) == true)
			{
				m_DeletionOrder.Add(key);
			}

			// For a key not in the cache the steps above change nothing and this indexer throws
			// KeyNotFoundException.
			m_Contents[key].AccessCount ++;

			return m_Contents[key].Content;		
		}

		public object GetItem(int ikey)
		{
			string key = ikey.ToString();

			return this.GetItem(key);
		}

		public bool ContainsKey(string key)
		{
			return m_Contents.ContainsKey(key);
		}

		public bool ContainsKey(int ikey)
		{
			string key = ikey.ToString();

			return m_Contents.ContainsKey(key);
		}
		#endregion
	}
}
