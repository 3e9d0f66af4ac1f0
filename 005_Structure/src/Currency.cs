/*
 * Describes a currency by ISO code with English and native names, built from the RegionInfo of
 * every specific culture the runtime knows. GetCurrencyList drops neutral cultures and the
 * invariant culture, keeps the first Currency for each code ignoring case, and sorts the result.
 * FromThreeLetterIso searches a freshly built list on each call. Equality and hash codes compare
 * codes ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Structure
{
    public class Currency
    {
        public string ThreeLetterIso { get; }
        public string EnglishName { get; set; }
        public string NativeName { get; set; }

        public Currency(string threeLetterIso, string englishName, string nativeName)
        {
            ThreeLetterIso = threeLetterIso;
            EnglishName = englishName;
            NativeName = nativeName;
        }

        public static Currency FromThreeLetterIso(string threeLetterIso)
        {
            // Case-insensitive, so "usd" finds USD; an unknown code throws ArgumentException.
            var currency = GetCurrencyList().Find(c => c.ThreeLetterIso.ToLower() == threeLetterIso.ToLower());
            if (currency == null)
            {
                throw new ArgumentException("Unknow Three-Letter-Iso");
            }
            return currency;
        }

        public static List<Currency> GetCurrencyList()
        {
            // Neutral and invariant cultures are removed because RegionInfo needs a culture tied
            // to a region.
            var excludedRegionCultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Union(new[] {CultureInfo.InvariantCulture});
            // Distinct keeps the first culture seen for each code, so that culture's names are the
            // ones returned.
            var result = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Except(excludedRegionCultures)
                .Select(c => new RegionInfo(c.Name))
                .Select(ri => new Currency(ri.ISOCurrencySymbol, ri.CurrencyEnglishName, ri.CurrencyNativeName))
                .Distinct(ThreeLetterIsoComparer)
                .ToList();

            string[] currenciesOrderAscending = {"CAD", "AUD", "JPY", "GBP", "EUR", "USD"};
            // IndexOf gives -1 for unlisted codes and 5 for USD. Sorting descending therefore puts
            // USD, EUR, GBP, JPY, AUD and CAD first, followed by all other codes in alphabetical
            // order.
            return result.OrderByDescending(currency => Array.IndexOf(currenciesOrderAscending, currency.ThreeLetterIso))
                .ThenBy(currency => currency.ThreeLetterIso)
                .ToList();
        }

        #region equality members
        private sealed class CurrencyThreeLetterIsoComparer : IEqualityComparer<Currency>
        {
            public bool Equals(Currency x, Currency y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // Objects of different runtime types never count as equal, even when their codes
                // match.
                if (x.GetType() != y.GetType()) return false;
                return string.Equals(x.ThreeLetterIso.ToLower(), y.ThreeLetterIso.ToLower());
            }

            public int GetHashCode(Currency obj)
            {
                return obj.ThreeLetterIso?.ToLower().GetHashCode() ?? 0;
            }
        }

        public static IEqualityComparer<Currency> ThreeLetterIsoComparer { get; } = new CurrencyThreeLetterIsoComparer();        

        public override string ToString()
        {
            return $"{ThreeLetterIso} - {EnglishName} ({NativeName})";
        }

        protected bool Equals(Currency other)
        {
            return string.Equals(ThreeLetterIso.ToLower(), other.ThreeLetterIso.ToLower());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Currency) obj);
        }

        public override int GetHashCode()
        {
            return ThreeLetterIso?.ToLower().GetHashCode() ?? 0;
        }
        #endregion
    }
}
