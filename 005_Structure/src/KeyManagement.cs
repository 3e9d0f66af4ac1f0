/*
 * Serializable store of named keys, each held as an object, together with the name of the key
 * currently selected.
 */
using System.Collections.Generic;

namespace Structure
{
    [System.Serializable]
    public class KeyManagement
    {
        #region Properties
        public string SelectedKey
        {
            get { return m_SelectedKey; }
            set { m_SelectedKey = value; }
        }

        /// <summary>
        /// Gets or sets the keys.
        /// </summary>
        /// <value>
        /// The keys.
        /// </value>
        public Dictionary<string, object> Keys
        {
            get { return m_Keys; }
            set { m_Keys = value; }
        }
        #endregion

        #region Variables

        private Dictionary<string, object> m_Keys = new Dictionary<string, object>();
        /// <summary>
        /// Starts as an empty string, not null. Nothing here checks that the selected name matches
        /// an entry in Keys.
        /// </summary>
        private string m_SelectedKey = string.Empty;
        #endregion
    }
}
