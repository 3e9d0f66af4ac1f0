/*
 * Compares files by content checksum only, so files with the same bytes count as equal whatever
 * their names or ids.
 */
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    /// <summary>
    /// Treats files with the same content checksum as equal.
    /// </summary>
    public class FileComparer : IEqualityComparer<File>
    {
        public bool Equals(File x, File y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Checksum == y.Checksum;
        }

        public int GetHashCode(File obj)
        {
            // A null file or checksum hashes to 0. Two files with null checksums are also equal.
            return obj == null || obj.Checksum == null ? 0 : obj.Checksum.GetHashCode();
        }
    }
}
