/*
 * A serializable record of update details: checksum, priority (default 5), text, URL and version.
 * The strings default to empty.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Structure
{
    [Serializable]
    public class UpdateInformation
    {
        public string CheckSum = string.Empty;
        public int Priority = 5;
        public string Text = string.Empty;
        public string UpdateURL = string.Empty;
        public string Version = string.Empty;

    }
}
