// Stand-in for the maker's text file helpers (Dial.WindowsProcessing.TextFileUtilities): appends a
// line of text to a text file such as an error log.
using System;
using System.IO;

namespace Dial.WindowsProcessing
{
    public static class TextFileUtilities
    {
        public static void WriteToTextFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.AppendAllText(path, text + Environment.NewLine);
        }
    }
}
