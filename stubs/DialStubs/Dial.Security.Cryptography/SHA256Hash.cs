// Stand-in for the maker's hash helper Dial.Security.Cryptography.SHA256Hash: hands on to
// System.Security.Cryptography. The text is hashed as UTF-8; the result is the hash as an
// upper-case hexadecimal string (64 characters).
using System.Text;

namespace Dial.Security.Cryptography
{
    public static class SHA256Hash
    {
        public static string ComputeHash(string text)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return HexText.FromBytes(sha256.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }
    }
}
