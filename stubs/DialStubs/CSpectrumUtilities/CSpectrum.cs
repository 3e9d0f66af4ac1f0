// Stand-in for the maker's spectrum library CSpectrumUtilities.CSpectrum: a spectrum read from
// its CSV text (one "wavelength;value" pair a line; ';', tab, ',' or blanks separate the two,
// lines that are no pair are skipped), resampled on the ULD grid of 81 wavelengths,
// 380 nm to 780 nm in steps of 5 nm, by linear interpolation (end values held outside the data).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CSpectrumUtilities
{
    public class CSpectrum
    {
        public const int ULDValueCount = 81;
        public const double ULDFirstWavelength = 380.0;
        public const double ULDWavelengthStep = 5.0;

        private readonly List<KeyValuePair<double, double>> m_DataPairs;

        public CSpectrum(string content, string label)
        {
            Label = label;
            m_DataPairs = Parse(content);
        }

        private CSpectrum(List<KeyValuePair<double, double>> dataPairs, string label)
        {
            Label = label;
            m_DataPairs = dataPairs;
        }

        public string Label { get; private set; }

        public int DataPairCount
        {
            get { return m_DataPairs.Count; }
        }

        /// <summary>
        /// Returns the spectrum on the ULD grid (81 pairs).
        /// </summary>
        public CSpectrum Interpolate()
        {
            var pairs = new List<KeyValuePair<double, double>>();
            for (int i = 0; i < ULDValueCount; i++)
            {
                double wavelength = ULDFirstWavelength + i * ULDWavelengthStep;
                pairs.Add(new KeyValuePair<double, double>(wavelength, ValueAt(wavelength)));
            }
            return new CSpectrum(pairs, Label);
        }

        public ULDSpectrumValues ConvertToULDValues()
        {
            return new ULDSpectrumValues { m_arrdIntensities = Interpolate().m_DataPairs.Select(p => p.Value).ToArray() };
        }

        private double ValueAt(double wavelength)
        {
            if (m_DataPairs.Count == 0)
                throw new InvalidOperationException("The spectrum " + Label + " holds no values.");
            if (wavelength <= m_DataPairs[0].Key)
                return m_DataPairs[0].Value;
            for (int i = 1; i < m_DataPairs.Count; i++)
            {
                var lower = m_DataPairs[i - 1];
                var upper = m_DataPairs[i];
                if (wavelength <= upper.Key)
                    return lower.Value + (upper.Value - lower.Value) * (wavelength - lower.Key) / (upper.Key - lower.Key);
            }
            return m_DataPairs[m_DataPairs.Count - 1].Value;
        }

        private static List<KeyValuePair<double, double>> Parse(string content)
        {
            var pairs = new List<KeyValuePair<double, double>>();
            foreach (string line in (content ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // With ';' or tab between the numbers a ',' is a decimal comma.
                string[] parts = line.IndexOfAny(new[] { ';', '\t' }) >= 0
                    ? line.Replace(',', '.').Split(new[] { ';', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    : line.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double wavelength, value;
                if (parts.Length >= 2
                    && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out wavelength)
                    && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    pairs.Add(new KeyValuePair<double, double>(wavelength, value));
                }
            }
            return pairs.OrderBy(p => p.Key).ToList();
        }
    }

    /// <summary>
    /// The intensities of a spectrum on the ULD grid, in wavelength order.
    /// </summary>
    public class ULDSpectrumValues
    {
        public double[] m_arrdIntensities;
    }
}
