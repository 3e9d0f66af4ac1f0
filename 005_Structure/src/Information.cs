/*
 * Serializable piece of information with text, a numeric value, a type ID and a dial-defined flag;
 * Content is trimmed both when set and when read.
 */
using System;

namespace Structure
{
    [Serializable]
	public class Information
	{
		#region Constructors

		public Information()
		{
			DialDefined = 1;
		}

		public Information(string content)
		{
			// Only the text constructor sets ID to -1; the parameterless one leaves it at 0.
			ID = -1;
			m_Content = content;
			DialDefined = 1;
		}
		#endregion


		#region Attributes

		private string m_Content;
		#endregion


		#region Properties

		public int ID { get; set; }

		public string Content
		{
			get 
            { 
                // A null content is returned as null, because Trim can only be called on a
                // non-null string.
                if (m_Content == null)
                {
                    return m_Content;
                }

                return m_Content.Trim(); 
            }
			// Setting null throws, since Trim is called on the value.
			set { m_Content = value.Trim(); }
		}

		public double NumericContent { get; set; }

		public int InformationTypeID { get; set; }

		public int DialDefined { get; set; }

		public object Tag { get; set; }
		#endregion

	}
}
