/*
 * Holds the outcome of one check: a pass/fail Result; a name, message, details and suggestions
 * text; an arbitrary extra object; and the WinForms tree nodes the check flagged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Structure
{
    [Serializable]
    public class CheckInfo
    {
        #region data

        private object m_AdditionalInfo;
        private string m_Details;
        private string m_Message;
        private string m_Name;
        private bool m_Result;
        private string m_Suggestions;

        /// <summary>
        /// A public field rather than a property, initialised empty so callers can add flagged
        /// nodes to it directly.
        /// </summary>
        public List<TreeNode> IncorrectNodes = new List<TreeNode>();

        #endregion

        #region properties

        public bool Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string Details
        {
            get { return m_Details; }
            set { m_Details = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public string Suggestions
        {
            get { return m_Suggestions; }
            set { m_Suggestions = value; }
        }

        public object AdditionalInfo
        {
            get { return m_AdditionalInfo; }
            set { m_AdditionalInfo = value; }
        }

        #endregion
    }
}
