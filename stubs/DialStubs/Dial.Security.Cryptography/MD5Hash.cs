// Stand-in for the maker's hash helper Dial.Security.Cryptography.MD5Hash: hands on to
// System.Security.Cryptography. The text is hashed as UTF-8; the result is the hash as an
// upper-case hexadecimal string (32 characters). No caller depends on the case.
using System.Text;

namespace Dial.Security.Cryptography
{
    public static class MD5Hash
    {
        public static string ComputeHash(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return HexText.FromBytes(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }
    }

    internal static class HexText
    {
        internal static string FromBytes(byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (byte value in bytes)
                builder.Append(value.ToString("X2"));
            return builder.ToString();
        }
    }
}
