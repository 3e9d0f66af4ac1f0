/*
 * Parses and checks tool license keys made of a manufacturer name, four hexadecimal feature words
 * and a hexadecimal signature, joined by one separator. GetLicense splits the key. IsValidLicense
 * and HasLicenseFeature hash the manufacturer and feature words with SHA-1 and verify the
 * signature with an RSA public key loaded from a resource; HasLicenseFeature also tests the
 * requested flag bits. GetLicensee and GetLicenseLanguages build on these, and every public call
 * parses the key again.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Structure
{
    public static class ToolLicense
    {
        #region Properties
        public static IEnumerable<String> ValidSeparators
        {
            // Tried in this order, and a new array is built on each read.
            get { return new string[] { "-", "#", "~", " " }; }
        }
        #endregion

        #region Methods
        public static string GetLicensee(string licenseKey)
        {
            License lic = GetLicense(licenseKey);
            // The manufacturer is returned only when the key both parses and carries a valid
            // signature; otherwise the fixed text INVALID comes back.
            if (lic != null && ToolLicense.IsValidLicense(licenseKey))
                return lic.Manufacturer;
            else
                return "INVALID";
        }

        public static string GetLicenseeDisplayName(string licenseKey)
        {
            throw new Exception("Not implemented");
        }

        private static License GetLicense(string licenseKey)
        {
            License license = new License();

            string key = licenseKey;

            bool found = false;

            // The first separator that splits the key cleanly wins. A key that fails with "-" is
            // tried again with "#", "~" and space.
            foreach (var t in ValidSeparators)
            {
                try
                {
                    // A null key throws here, the catch turns that into no match for every
                    // separator, and GetLicense returns null.
                    var p1 = key.IndexOf(t, 0);
                    var p2 = key.IndexOf(t, p1 + 1);
                    var p3 = key.IndexOf(t, p2 + 1);
                    var p4 = key.IndexOf(t, p3 + 1);
                    var p5 = key.IndexOf(t, p4 + 1);

                    // Requires exactly five occurrences of the separator, so a sixth one after p5
                    // rejects it for this separator.
                    if (p2 < 0 || p3 < 0 || p4 < 0 || p5 < 0 || key.IndexOf(t, p5 + 1) > 0)
                        continue;

                    int n = key.Length;

                    // For X-1F-0-0-0-ABCD this gives Manufacturer X, four hex words 1F, 0, 0, 0,
                    // and CheckSum ABCD.
                    license.Manufacturer = key.Substring(0, p1);
                    var k1 = key.Substring(p1 + 1, p2 - p1 - 1);
                    var k2 = key.Substring(p2 + 1, p3 - p2 - 1);
                    var k3 = key.Substring(p3 + 1, p4 - p3 - 1);
                    var k4 = key.Substring(p4 + 1, p5 - p4 - 1);
                    license.CheckSum = key.Substring(p5 + 1, n - p5 - 1);

                    // Non-hex text or a value above 64 bits throws, and the catch moves on to the
                    // next separator.
                    license.Features1 = Convert.ToUInt64(k1, 16);
                    license.Features2 = Convert.ToUInt64(k2, 16);
                    license.Features3 = Convert.ToUInt64(k3, 16);
                    license.Features4 = Convert.ToUInt64(k4, 16);

                    found = true;

                    break;
                }
                catch { found = false; }
            }

            // Null tells every caller that the key could not be parsed.
            if (!found)
                return null;

            return license;
        }

        public static bool HasLicenseFeature(string licenseKey, object feature)
        {
            License lic = GetLicense(licenseKey);
            if (lic == null)
                return false;

            SHA1 shaM = new SHA1Managed();
            // Feature words are written as uppercase hex without leading zeros, so 001F and 1F in
            // a key hash the same. The text is UTF-16 encoded before hashing.
            byte[] data = Encoding.Unicode.GetBytes(lic.Manufacturer
                + lic.Features1.ToString("X")
                + lic.Features2.ToString("X")
                + lic.Features3.ToString("X")
                + lic.Features4.ToString("X"));

            byte[] result = shaM.ComputeHash(data);

            // The public key is deserialized from the resource on every call.
            byte[] bPub = (byte[])Helper.Deserialize(FileResource.PublicKey);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(bPub);
            RSAPKCS1SignatureDeformatter rsaD = new RSAPKCS1SignatureDeformatter(rsa);

            rsaD.SetHashAlgorithm("SHA1");

            // Fixed 512-byte buffer: a CheckSum of up to 1024 hex characters fills it from the
            // start, and any unused tail stays zero.
            byte[] sig = new byte[512];

            try
            {
                // Each pair of hex characters becomes one byte. An odd length, a non-hex pair or
                // more than 1024 characters throws, and the catch returns false.
                for (int i = 0; i < lic.CheckSum.Length; i += 2)
                {
                    string part = lic.CheckSum.Substring(i, 2);
                    int index = i / 2;
                    sig[index] = Convert.ToByte(part, 16);
                }
            }
            catch
            {
                return false;
            }

            // Feature bits are trusted only after the signature over the manufacturer and all four
            // words checks out.
            if (!rsaD.VerifySignature(result, sig))
                return false;

            if (feature is LicenseFeatures1)
            {
                LicenseFeatures1 lf = ((LicenseFeatures1)feature);
                // All bits of the requested flag must be set. Flag 0x5 against Features1 0x7 gives
                // 0x5, so true; against 0x4 it gives 0x4, so false.
                if ((((UInt64)lf) & lic.Features1) == (UInt64)lf)
                    return true;
            }

            if (feature is LicenseFeatures2)
            {
                LicenseFeatures2 lf = ((LicenseFeatures2)feature);
                if ((((UInt64)lf) & lic.Features2) == (UInt64)lf)
                    return true;
            }

            if (feature is LicenseFeatures3)
            {
                LicenseFeatures3 lf = ((LicenseFeatures3)feature);
                if ((((UInt64)lf) & lic.Features3) == (UInt64)lf)
                    return true;
            }

            if (feature is LicenseFeatures4)
            {
                LicenseFeatures4 lf = ((LicenseFeatures4)feature);
                if ((((UInt64)lf) & lic.Features4) == (UInt64)lf)
                    return true;
            }

            // Reached for a failed bit test, or for a feature object that is none of the four
            // LicenseFeatures types.
            return false;
        }

        public static List<Int32> GetLicenseLanguages(string licenseKey)
        {
            var result = new List<Int32>();

            // Tests single bits 1, 2, 4 up to 2^62, which is 63 values. The loop ends when i
            // reaches 2^63, so the top bit is not tested.
            for (ulong i = 1; i < 9223372036854775808; i *= 2)
            {
                // Each test goes through HasLicenseFeature, which parses and verifies the whole
                // key again.
                if (HasLicenseFeature(licenseKey, (LicenseFeatures4)i))
                {
                    // The language number comes from the enum member's name after its leading L
                    // characters are removed, so a member named L7 adds 7.
                    result.Add(Convert.ToInt32(((LicenseFeatures4)i).ToString().TrimStart(new char[] { 'L' })));
                }
            }
            return result;
        }

        /// <summary>
        /// Same parse, hash and signature check as HasLicenseFeature, without any feature test.
        /// </summary>
        public static bool IsValidLicense(string licenseKey)
        {
            License lic = GetLicense(licenseKey);
            if (lic == null)
                return false;

            SHA1 shaM = new SHA1Managed();
            byte[] data = Encoding.Unicode.GetBytes(lic.Manufacturer
                + lic.Features1.ToString("X")
                + lic.Features2.ToString("X")
                + lic.Features3.ToString("X")
                + lic.Features4.ToString("X"));

            byte[] result = shaM.ComputeHash(data);

            byte[] bPub = (byte[])Helper.Deserialize(FileResource.PublicKey);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(bPub);
            RSAPKCS1SignatureDeformatter rsaD = new RSAPKCS1SignatureDeformatter(rsa);

            rsaD.SetHashAlgorithm("SHA1");

            byte[] sig = new byte[512];

            try
            {
                for (int i = 0; i < lic.CheckSum.Length; i += 2)
                {
                    string part = lic.CheckSum.Substring(i, 2);
                    int index = i / 2;
                    sig[index] = Convert.ToByte(part, 16);
                }
            }
            catch
            {
                return false;
            }

            // True only when the signature matches the SHA-1 hash of the manufacturer and the four
            // feature words.
            return rsaD.VerifySignature(result, sig);
        }
        #endregion
    }

    /// <summary>
    /// Holds the parts of one parsed key: the manufacturer text, the hex signature text and the
    /// four 64-bit feature words.
    /// </summary>
    public class License
    {
        #region Properties
        public string Manufacturer { get; set; }
        public string CheckSum { get; set; }
        public ulong Features1 { get; set; }
        public ulong Features2 { get; set; }
        public ulong Features3 { get; set; }
        public ulong Features4 { get; set; }
        #endregion
    }
}
