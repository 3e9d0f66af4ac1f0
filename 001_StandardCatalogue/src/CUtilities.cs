namespace StandardCatalogue
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Text;
    using System.Windows.Forms;
    using ModelText.ModelEditControl;

    /// <summary>
    /// Reads the branding values of the resources, finds controls, opens files and URLs with the
    /// program registered for them and writes the error log.
    /// </summary>
    public static class CUtilities
    {
        public enum WindowStyle
        {
            Norm,
            Min,
            Max,
            Hidden
        }

        /// <summary>
        /// The tab's name ("Search", "Detail", "Update", "Manuf"); anything else gives the search tab.
        /// </summary>
        public static Tabs GetStartTabFromString(string value)
        {
            Tabs tab;
            return Enum.TryParse(value, true, out tab) ? tab : Tabs.Search;
        }

        /// <summary>
        /// The distance between the tabs in pixels; 0 when the value is no number.
        /// </summary>
        public static int GetTabDistanceFromString(string value)
        {
            int distance;
            return Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out distance) ? distance : 0;
        }

        public static bool GetBoolFromString(string value)
        {
            bool result;
            return Boolean.TryParse(value, out result) && result;
        }

        /// <summary>
        /// The font size in pixels, e.g. "13".
        /// </summary>
        public static int GetFontSizeFromString(string value)
        {
            return Int32.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A FontStyle name or a comma separated list of them, e.g. "Bold, Italic"; empty is Regular.
        /// </summary>
        public static FontStyle GetFontStyleFromString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return FontStyle.Regular;
            }

            return (FontStyle)Enum.Parse(typeof(FontStyle), value, true);
        }

        /// <summary>
        /// A colour as "#RRGGBB" or by its name.
        /// </summary>
        public static Color GetColorFromString(string value)
        {
            return ColorTranslator.FromHtml(value);
        }

        /// <summary>
        /// The control of that name: the parent itself or one of its children at any depth; null if none.
        /// </summary>
        public static Control FindControl(Control parent, string name)
        {
            if (parent.Name == name)
            {
                return parent;
            }

            foreach (Control child in parent.Controls)
            {
                Control found = FindControl(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Makes the links of an HTML description open their address with the program registered for it.
        /// </summary>
        public static void SetHtmlLinkEventListener(IEnumerable<DomElement> elements)
        {
            foreach (DomElement element in elements)
            {
                string href = element.getAttribute("href");
                if (string.Equals(element.tagName, "a", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(href))
                {
                    element.addEventListener("click", delegate { StartApplication(href, string.Empty, WindowStyle.Norm, false, false); });
                }

                SetHtmlLinkEventListener(element.childNodes.elements);
            }
        }

        /// <summary>
        /// Starts a program, or opens a file or URL with the program registered for it. Mono opens
        /// no file or URL itself: on Unix a file name without arguments is handed to xdg-open.
        /// </summary>
        public static void StartApplication(string fileName, string arguments, WindowStyle windowStyle, bool waitForExit, bool createNoWindow)
        {
            bool useXdgOpen = Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(arguments);
            var startInfo = new ProcessStartInfo(useXdgOpen ? "xdg-open" : fileName, useXdgOpen ? "\"" + fileName.Replace("\"", "\\\"") + "\"" : arguments)
            {
                UseShellExecute = !useXdgOpen,
                CreateNoWindow = createNoWindow,
                WindowStyle = windowStyle == WindowStyle.Hidden ? ProcessWindowStyle.Hidden
                    : windowStyle == WindowStyle.Min ? ProcessWindowStyle.Minimized
                    : windowStyle == WindowStyle.Max ? ProcessWindowStyle.Maximized
                    : ProcessWindowStyle.Normal
            };

            Process process = Process.Start(startInfo);
            if (waitForExit && process != null)
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Appends an error to the catalogue's error log (see CUtilitiesLogger).
        /// </summary>
        public static void WritePlugInErrorInformation(string source, string targetSite, string message, string stackTrace)
        {
            var text = new StringBuilder();
            text.AppendLine("Source: " + source);
            text.AppendLine("Target site: " + targetSite);
            text.AppendLine("Message: " + message);
            text.Append("Stack trace: " + stackTrace);
            new CUtilitiesLogger("PlugIn Errors").Error(text.ToString());
        }
    }
}
