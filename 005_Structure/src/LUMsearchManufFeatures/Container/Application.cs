using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Container
{
    /// <summary>
    /// An application picture of an article with its name and description keyed by language.
    /// </summary>
    [Serializable]
    public class Application
    {
        public Dictionary<string, string> Name { get; set; }

        public Dictionary<string, string> Description { get; set; }

        public File Image { get; set; }
    }
}
