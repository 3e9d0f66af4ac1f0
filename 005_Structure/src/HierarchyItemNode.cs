/*
 * Empty subclass of BasicFilesObject that gives hierarchy item nodes their own type; all behaviour
 * is inherited.
 */
namespace Structure
{
    public class HierarchyItemNode : BasicFilesObject
	{
	}
}
