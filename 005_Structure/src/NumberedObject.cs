/*
 * Serializable pair of a sort number and any content object, exposed as public fields.
 */
namespace Structure
{
    [System.Serializable]
	public class NumberedObject
	{
		public int SortNo;
		public object Content;
	}
}
