namespace CallUpFunctions
{
    using System.Windows.Forms;

    /// <summary>
    /// Closes the application.
    /// </summary>
    public class CloseApplicationCallUp : ICallUp
    {
        public void Execute()
        {
            Application.Exit();
        }
    }
}
