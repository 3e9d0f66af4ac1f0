namespace CallUpFunctions
{
    /// <summary>
    /// Something the catalogue runs when the host program has closed.
    /// </summary>
    public interface ICallUp
    {
        void Execute();
    }
}
