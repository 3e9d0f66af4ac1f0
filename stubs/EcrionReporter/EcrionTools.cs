// Stand-in for the maker's EcrionReporter: file helpers of the renderer.
using System;
using System.IO;

namespace EcrionReporter
{
    public static class EcrionTools
    {
        /// <summary>Deletes the file if it exists; a file in use stays, and false is returned.</summary>
        public static bool DeleteFileSafe(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
