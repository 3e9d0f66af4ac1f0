// Stand-in for the catalogue program's setup, which the update server stand-in offers as the program
// update (stubs/UpdateServer/ReleaseInformation.xml) and the updater runs once it is downloaded.
// Installing the program is not rebuilt: it only says that it was started, on the console and in
// CatalogueSetup.log beside itself.
using System;
using System.IO;

namespace CatalogueSetup
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string line = DateTime.Now.ToString("s") + " The catalogue setup stand-in was started; nothing is installed.";
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CatalogueSetup.log"), line + Environment.NewLine);
        }
    }
}
