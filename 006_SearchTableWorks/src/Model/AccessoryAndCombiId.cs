using Structure;

namespace SearchTableWorks.Model
{
    /// <summary>
    /// Pairs an accessory with a combination ID.
    /// </summary>
    public class AccessoryAndCombiId
    {
        public int CombiId { get; set; }

        public Accessory Accessory { get; set; }
    }
}
