using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// Base interface for Node type entries in db.
    /// </summary>
    internal interface INode
    {
        /// <summary>
        /// Gets or sets the parents as boIectType.
        /// </summary>
        /// <value>
        /// The parents.
        /// </value>
        List<BasicObject> Parents { get; set; }
    }
}
