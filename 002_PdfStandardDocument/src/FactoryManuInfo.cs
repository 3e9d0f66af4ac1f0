using System.Linq;
using Structure;

namespace PdfStandardDocument
{
    /// <summary>
    /// Reads the manufacturer block from the database's first manufacturer info; a database
    /// without one gives the fallback's texts and logo.
    /// </summary>
    public class FactoryManuInfo
    {
        public ManuInfo CreateManuInfo(DBA dba, int langId, ManuInfoFallback manuInfoFallback)
        {
            var manufacturerInfo = dba.GetManufacturerInfoList(false).FirstOrDefault();
            if (manufacturerInfo == null)
            {
                return new ManuInfo
                {
                    Name = manuInfoFallback.Name,
                    Adress = manuInfoFallback.Adress,
                    Mail = manuInfoFallback.Mail,
                    Url = manuInfoFallback.Url,
                    Logo = manuInfoFallback.Logo,
                    DbVersion = string.Empty
                };
            }

            // Texts missing in the language of the PDF are taken from the international ones.
            var logo = manufacturerInfo.GetLogo(langId) ?? manufacturerInfo.GetLogo(Languages.International);
            return new ManuInfo
            {
                Name = Text(manufacturerInfo.GetName, langId),
                Adress = Text(manufacturerInfo.GetAdress, langId),
                Mail = Text(manufacturerInfo.GetEmailAdress, langId),
                Url = Text(manufacturerInfo.GetURL, langId),
                DbVersion = Text(manufacturerInfo.GetDBVersion, langId),
                Logo = logo != null ? logo.BinaryContent : manuInfoFallback.Logo
            };
        }

        private static string Text(System.Func<int, string> get, int langId)
        {
            var text = get(langId);
            return string.IsNullOrEmpty(text) ? get(Languages.International) : text;
        }
    }
}
