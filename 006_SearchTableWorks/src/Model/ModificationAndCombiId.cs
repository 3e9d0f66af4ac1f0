/*
 * Holds a Modification together with an integer CombiId, both as settable properties.
 */
using Structure;

namespace SearchTableWorks.Model
{
    public class ModificationAndCombiId
    {
        public int CombiId { get; set; }

        public Modification Modification { get; set; }
    }
}
