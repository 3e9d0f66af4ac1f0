/*
 * Data attached to a tree node: its ID, type and subtype names, tooltip text and icon, the IDs of
 * its ancestors and a list of error messages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Structure
{
    class NodeInfo
    {
        #region Properties

        /// <summary>
        /// Ancestors and ErrorList are public fields that start empty, never null.
        /// </summary>
        public List<int> Ancestors = new List<int>();

        public string Type { get; set; }
        public string SubType { get; set; }
        public string ToolTipText { get; set; }
        public List<string> ErrorList = new List<string>();
        public ToolTipIcon TTIcon { get; set; }
        public int ID { get; set; }

        #endregion

        public NodeInfo(int id)
        {
            // Both constructors start with no tooltip icon; only the second sets Type.
            this.TTIcon = ToolTipIcon.None;
            this.ID = id;
        }

        public NodeInfo(int id, string type)
        {
            this.TTIcon = ToolTipIcon.None;
            this.ID = id;
            this.Type = type;
        }
    }
}
