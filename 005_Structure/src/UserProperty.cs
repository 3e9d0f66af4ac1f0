using System;

namespace Structure
{
    /// <summary>
    /// An entry of Article.UserProperties. Nothing in the suite reads or stores one yet, so it
    /// carries no data.
    /// </summary>
    [Serializable]
    public class UserProperty
    {
    }
}
