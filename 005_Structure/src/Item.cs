/*
 * Plain pair of an integer key and a string value, with an optional tag object for extra data.
 */
namespace Structure
{
    public class Item
	{
		#region Constructors

		public Item(int key, string value)
		{
			Key = key;
			Value = value;
		}

		public Item(int key, string value, object tag)
		{
			Key = key;
			Value = value;
			Tag = tag;
		}
		#endregion


		#region Properties

		public int Key { get; set; }
		public string Value { get; set; }
		public object Tag { get; set; }
		#endregion
	}
}
