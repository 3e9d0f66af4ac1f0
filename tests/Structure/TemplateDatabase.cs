using System;
using System.IO;
using Structure;

namespace Tests.StructureData
{
    /// <summary>
    /// A fresh catalogue database made from the template in its own temp folder, and the example
    /// files beside 005.
    /// </summary>
    internal static class TemplateDatabase
    {
        internal const int English = 2057;
        internal const int German = 1031;

        internal static string NewPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), "structure-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "Catalogue.dxb");
            Helper.CreateNewDatabaseFromTemplate(path, false);
            return path;
        }

        internal static DBA NewDba()
        {
            return new DBA(NewPath());
        }

        internal static Structure.File ExampleFile(string name)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "005_Structure", "example")))
            {
                dir = dir.Parent;
            }
            var path = Path.Combine(dir.FullName, "005_Structure", "example", name);
            return new Structure.File(System.IO.File.ReadAllBytes(path)) { FileName = name };
        }

        /// <summary>
        /// Language 0 holds the text every list reads; English and German are its translations.
        /// </summary>
        internal static void SetTexts(Action<int, string> set, string english, string german)
        {
            set(0, english);
            set(English, english);
            set(German, german);
        }
    }
}
