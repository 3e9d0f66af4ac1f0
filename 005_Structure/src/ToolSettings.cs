/*
 * Serializable container of loosely typed settings. Content maps names to values, and
 * DatabaseSettings holds one such name-to-value map per string key. Both start empty, and their
 * setters accept any dictionary, null included.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class ToolSettings
    {
        private Dictionary<string, Dictionary<string, object>> _databaseSettings = new Dictionary<string, Dictionary<string, object>>();
        private Dictionary<string, object> m_Content = new Dictionary<string, object>();

        #region Properties
        public Dictionary<string, object> Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public Dictionary<string, Dictionary<string, object>> DatabaseSettings
        {
            get { return _databaseSettings; }
            set { _databaseSettings = value; }
        }
        #endregion
    }
}
