/*
 * Abstract base that adds a replaceable list of File items to BasicObject, exposed through the
 * Files property.
 */
using System;
using System.Collections.Generic;

using StructureEnums;

namespace Structure
{
    [Serializable]
    public abstract class BasicFilesObject : BasicObject
    {
        public List<File> Files
        {
            get { return m_Files; }
            set { m_Files = value; }
        }

        protected List<File> m_Files = new List<File>();

        protected List<File> m_Files2 = new List<File>();
    }
}
