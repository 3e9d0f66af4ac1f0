namespace Structure.LumSearchDataAccess.XmlImporter
{
    /// <summary>
    /// Maps language codes from the import XML to Windows language identifiers (LCIDs), which are
    /// what the database stores.
    /// </summary>
    static class LangIdConverter
    {
        /// <summary>
        /// Only "de" and "en" are recognised; "en" maps to English - United Kingdom (2057), not
        /// United States. Any other code, an empty string or null gives 0.
        /// </summary>
        public static int IsoToLangId(string isoCode)
        {
            switch (isoCode)
            {
                case "de":
                    return 1031;
                case "en":
                    return 2057;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Maps three-letter Windows language abbreviations to LCIDs. Despite the parameter name,
        /// these are not ISO 3166 country codes. Matching is case-sensitive and unknown codes give
        /// 0.
        /// </summary>
        public static int Iso3166Alpha3ToLangId(string iso3166Alpha)
        {
            //https://docs.microsoft.com/de-de/openspecs/windows_protocols/ms-lcid/70feba9f-294e-491e-b6eb-56532684c37f
            switch (iso3166Alpha)
            {
                case "CSY":
                    return 1029; //Czech
                case "DAN":
                    return 1030; //Danish
                case "DEU":
                    return 1031; //German - Germany
                case "ELL":
                    return 1032; //Greek
                case "ENU":
                    return 1033; //English - United States
                case "ESP":
                    return 1034; //Spanish - Spain (Traditional Sort)
                case "FIN":
                    return 1035; //Finnish
                case "FRA":
                    return 1036; //French - France
                case "HUN":
                    return 1038; //Hungarian
                case "ISL":
                    return 1039; //Icelandic
                case "ITA":
                    return 1040; //Italian - Italy
                case "NLD":
                    return 1043; //Dutch - Netherlands
                case "NOR":
                    return 1044; //Norwegian (Bokmål)
                case "PLK":
                    return 1045; //Polish
                case "PTB":
                    return 1046; //Portuguese - Brazil
                case "RUS":
                    return 1049; //Russian
                case "SKY":
                    return 1051; //Slovak
                case "SVE":
                    return 1053; //Swedish - Sweden
                case "TRK":
                    return 1055; //Turkish
                case "DES":
                    return 2055; //German - Switzerland
                case "ENG":
                    return 2057; //English - United Kingdom
                case "ESM":
                    return 2058; //Spanish - Mexico
                case "FRB":
                    return 2060; //French - Belgium
                case "ITS":
                    return 2064; //Italian - Switzerland
                case "NLB":
                    return 2067; //Dutch - Belgium
                case "NON":
                    return 2068; //Norwegian (Nynorsk)
                case "PTG":
                    return 2070; //Portuguese - Portugal
                case "DEA":
                    return 3079; //German - Austria
                case "ENA":
                    return 3081; //English - Australia
                case "ESN":
                    return 3082; //Spanish - Spain (Modern Sort)
                case "FRC":
                    return 3084; //French - Canada
                case "ENC":
                    return 4105; //English - Canada
                case "FRS":
                    return 4108; //French - Switzerland
                case "ENZ":
                    return 5129; //English - New Zealand
                case "ENI":
                    return 6153; //English - Ireland
                // Callers must treat 0 as "no language" rather than as a valid LCID.
                default:
                    return 0;
            }
        }

    }
}
