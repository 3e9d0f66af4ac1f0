namespace CallUpFunctions
{
    /// <summary>
    /// Does nothing: the stand-alone catalogue stays open.
    /// </summary>
    public class VoidCallUp : ICallUp
    {
        public void Execute()
        {
        }
    }
}
