/*
 * Pairs an Accessory with an integer CombiId, both set by the constructor and still writable
 * afterwards.
 */
using Structure;

namespace SearchTableWorks.Model
{
    public class AccessoryAndCombiId
    {
        public AccessoryAndCombiId(int combiId, Accessory accessory)
        {
            CombiId = combiId;
            Accessory = accessory;
        }

        public int CombiId { get; set; }

        public Accessory Accessory { get; set; }
    }
}
