// Stand-in for the maker's EcrionReporter (a wrapper around a commercial XSL-FO renderer): the
// settings of one rendering.
using Dial.PhotometrySuite.Graphics.LightDistributionChart;

namespace EcrionReporter
{
    public class EcrionSettings
    {
        /// <summary>The XSL stylesheet that turns the converter's XML into XSL-FO.</summary>
        public string StyleSheet { get; set; }

        /// <summary>The PDF file to write.</summary>
        public string OutputFile { get; set; }

        /// <summary>How the light-distribution chart of each article is drawn.</summary>
        public PolarLdcSettings PolarLdcSettings { get; set; }

        // Lamp rules of the maker's renderer, taken over as given; this stand-in lists every lamp.
        public string IgnoreLampRule { get; set; }
        public string IgnoreLampRuleLogic { get; set; }
        public string IgnoreLampGroupName { get; set; }
        public string ExludeLampGroupName { get; set; }
        public string LampIgnoreDataRuleGroups { get; set; }
        public string LampIgnoreDataRuleExcludeGroups { get; set; }
    }
}
