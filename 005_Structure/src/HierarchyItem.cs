/*
 * One node in a tree of hierarchy items. Each item keeps its children, a link to its parent item
 * and to the owning Hierarchy, and its ID, level, sort number, group and node object.
 */
using System.Collections.Generic;

namespace Structure
{
    public class HierarchyItem
	{
		#region Properties

		public List<HierarchyItem> HierarchyChildItems { get { return m_HierarchyChildItems; } set { m_HierarchyChildItems = value; } }

		/// <summary>
		/// Nothing here keeps ParentItem and the parent's HierarchyChildItems in step; code that
		/// links items must set both sides.
		/// </summary>
		public HierarchyItem ParentItem { get; set; }
		public int ItemID { get; set; }
		public int Level { get; set; }
		public int SortNo { get; set; }
		public HierarchyItemNode ItemNode { get; set; }
		public int GroupID { get { return m_GroupID; } set { m_GroupID = value; } }
		public Hierarchy ParentNode { get; set; }
		#endregion


		#region Attributes

		private int m_GroupID = -1;
		private List<HierarchyItem> m_HierarchyChildItems = new List<HierarchyItem>();
		#endregion


	}
}
