using Structure;

namespace SearchTableWorks.Model
{
    /// <summary>
    /// Pairs an accessory with a combination ID.
    /// </summary>
    public class AccessoryAndCombiId
    {
        public AccessoryAndCombiId(int combiId, int accessoryNodeId)
        {
            CombiId = combiId;
            Accessory = new Accessory { ID = accessoryNodeId };
        }

        public int CombiId { get; set; }

        public Accessory Accessory { get; set; }
    }
}
