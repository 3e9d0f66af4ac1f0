// Stand-in for the maker's EcrionReporter (a wrapper around a commercial XSL-FO renderer): the
// converter gathers the texts, pictures and the articles or lamps of a data sheet into one XML
// document; Render turns it into XSL-FO with the settings' stylesheet and hands that to Debian's
// Apache FOP (`fop -fo x.fo -pdf out.pdf`), which writes the PDF.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Xsl;
using Dial.PhotometrySuite.Graphics.LightDistributionChart;
using Structure;
using File = Structure.File;

namespace EcrionReporter
{
    /// <summary>
    /// The Assign methods gather named texts, picture files and article or lamp list elements into
    /// fields, and Render must follow them, because it builds the XML from whatever has been
    /// gathered by then. Pictures and light-distribution charts are written to a temporary folder
    /// for each instance and are referenced in the XML by file URL. That folder therefore has to
    /// exist until fop has finished in Render, and it should be removed with DeleteTempFiles only
    /// after that.
    /// </summary>
    public class EcrionStructureConverter : IEcrionStructure
    {
        private readonly EcrionSettings _settings;
        private readonly DBA _dba;
        private readonly string _tempFolder = Path.Combine(Path.GetTempPath(), "EcrionReporter-" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _pictures = new Dictionary<string, string>();
        private readonly List<XElement> _lists = new List<XElement>();
        private int _tempFileCount;

        public EcrionStructureConverter(EcrionSettings settings, DBA dba)
        {
            _settings = settings;
            _dba = dba;
        }

        public void AssignText(string name, string text)
        {
            _texts[name] = text ?? string.Empty;
        }

        public void AssignPicture(string name, byte[] picture)
        {
            var path = WritePicture(picture);
            if (path != null)
            {
                _pictures[name] = path;
            }
        }

        public void AssignArticleList(string name, List<Article> articles, int lcid)
        {
            var culture = Culture(lcid);
            _lists.Add(new XElement("ArticleList", new XAttribute("Name", name),
                articles.Select(article =>
                {
                    var size = article.Geometries.FirstOrDefault();
                    return new XElement("Article",
                        new XElement("Name", Text(article.GetName, lcid)),
                        new XElement("Number", Text(article.GetNumber, lcid)),
                        new XElement("Description", Text(article.GetDescription, lcid)),
                        Notices(article.LangDepInfos),
                        PictureElement("Picture", article.Picture),
                        LdcElement(ArticlePhotometry(article)),
                        size == null ? null : new XElement("Size",
                            new XAttribute("X", Number(size.SizeX * 1000, culture)),
                            new XAttribute("Y", Number(size.SizeY * 1000, culture)),
                            new XAttribute("Z", Number(size.SizeZ * 1000, culture))),
                        article.GetLampData().Where(lampData => lampData.Lamp != null).Select(lampData => new XElement("Equipment",
                            new XAttribute("Default", lampData.Equip != null && lampData.Equip.IsDefault),
                            new XElement("Count", lampData.Equip != null ? lampData.Equip.NoLamps : 1),
                            new XElement("Load", Number(lampData.Equip != null ? lampData.Equip.TotalLoad : lampData.Lamp.LampData.Power, culture)),
                            LampElement(lampData.Lamp, lcid, culture))));
                })));
        }

        public void AssignLampList(string name, List<LampGeometry> lamps, int lcid)
        {
            var culture = Culture(lcid);
            _lists.Add(new XElement("LampList", new XAttribute("Name", name),
                lamps.Select(lamp => LampElement(lamp, lcid, culture))));
        }

        public void Render()
        {
            Directory.CreateDirectory(_tempFolder);
            var document = new XElement("Datasheet",
                _texts.Select(text => new XElement("Text", new XAttribute("Name", text.Key), text.Value)),
                _pictures.Select(picture => new XElement("Picture", new XAttribute("Name", picture.Key), new XAttribute("Source", picture.Value))),
                _lists);
            var xmlPath = Path.Combine(_tempFolder, "datasheet.xml");
            var foPath = Path.Combine(_tempFolder, "datasheet.fo");
            document.Save(xmlPath);

            var transform = new XslCompiledTransform();
            transform.Load(_settings.StyleSheet);
            transform.Transform(xmlPath, foPath);

            var fop = new ProcessStartInfo("fop", string.Format("-q -fo \"{0}\" -pdf \"{1}\"", foPath, Path.GetFullPath(_settings.OutputFile)))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(fop))
            {
                process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("fop failed: " + errors);
                }
            }
        }

        public void DeleteTempFiles()
        {
            if (Directory.Exists(_tempFolder))
            {
                Directory.Delete(_tempFolder, true);
            }
        }

        private XElement LampElement(LampGeometry lamp, int lcid, CultureInfo culture)
        {
            var data = lamp.LampData ?? new LampDataObj();
            return new XElement("Lamp",
                new XElement("Name", Text(lamp.GetName, lcid)),
                new XElement("Number", Text(lamp.GetNumber, lcid)),
                new XElement("Description", Text(lamp.GetDescription, lcid)),
                new XElement("LampType", LampTypeName(lamp.LampTypeID, lcid) ?? data.ILCOS ?? string.Empty),
                new XElement("LampColor", Text(lamp.GetLampColor, lcid)),
                new XElement("Power", Number(data.Power, culture)),
                new XElement("Flux", Number(data.Flux, culture)),
                new XElement("Efficacy", Number(data.Efficacy, culture)),
                new XElement("ColorTemperature", data.ColorTemperature ?? string.Empty),
                new XElement("ColorRenderingIndex", data.ColorIndex),
                new XElement("Socket", data.SocketType ?? string.Empty),
                new XElement("Voltage", Number(data.Voltage, culture)),
                new XElement("IntegratedBallast", data.IntegratedBallast),
                new XElement("RequiredBallast", data.RequiredBallast),
                new XElement("HalfSpreadDivergence", Number(data.BeamAngle, culture)),
                new XElement("Shape", data.Shape),
                new XElement("Length", Number(data.Length, culture)),
                new XElement("Width", Number(data.Width, culture)),
                new XElement("Height", Number(data.Height, culture)),
                Notices(lamp.LangDepInfos),
                PictureElement("Picture", lamp.Picture),
                LdcElement(lamp.PhotometryFile));
        }

        /// <summary>The texts the data sheet adds to an article or lamp (TypeName Notice...).</summary>
        private static IEnumerable<XElement> Notices(IEnumerable<LanguageDependentInformation> langDepInfos)
        {
            return langDepInfos.Where(info => info.DialDefined == 0 && info.TypeName.StartsWith("Notice"))
                .Select(info => new XElement("Notice", new XAttribute("Type", info.TypeName), info.Content));
        }

        /// <summary>The photometry of the article's first light-emitting object.</summary>
        private static File ArticlePhotometry(Article article)
        {
            return ULDEngine.GetDataItems(article).SelectMany(dataItem => dataItem.LEOList)
                .Select(leo => leo.LampData != null && leo.LampData.Equip != null && leo.LampData.Equip.PhotometryFile != null
                    ? leo.LampData.Equip.PhotometryFile
                    : leo.LightEmittingSurface != null ? leo.LightEmittingSurface.LDC : null)
                .FirstOrDefault(file => file != null);
        }

        private XElement PictureElement(string name, File file)
        {
            var path = WritePicture(Content(file));
            return path == null ? null : new XElement(name, new XAttribute("Source", path));
        }

        private XElement LdcElement(File photometry)
        {
            var content = Content(photometry);
            if (content == null)
            {
                return null;
            }
            using (var chart = PolarLdcChart.Draw(content, _settings.PolarLdcSettings ?? new PolarLdcSettings()))
            using (var stream = new MemoryStream())
            {
                chart.Save(stream, ImageFormat.Png);
                return new XElement("Ldc", new XAttribute("Source", WritePicture(stream.ToArray())));
            }
        }

        private byte[] Content(File file)
        {
            if (file == null)
            {
                return null;
            }
            if (file.BinaryContent == null && file.FileContentID > 0 && _dba != null)
            {
                file.BinaryContent = _dba.GetFileContentUsingFileCache(file.FileContentID, false);
            }
            return file.BinaryContent;
        }

        /// <summary>Writes the picture into the temporary folder and gives its URL; the extension follows the content.</summary>
        private string WritePicture(byte[] picture)
        {
            if (picture == null || picture.Length == 0)
            {
                return null;
            }
            Directory.CreateDirectory(_tempFolder);
            var head = Encoding.ASCII.GetString(picture, 0, Math.Min(picture.Length, 256));
            var extension = head.Contains("<svg") || head.StartsWith("<?xml") ? ".svg" : picture[0] == 0xFF ? ".jpg" : ".png";
            var path = Path.Combine(_tempFolder, "picture" + (++_tempFileCount) + extension);
            System.IO.File.WriteAllBytes(path, picture);
            return new Uri(path).AbsoluteUri;
        }

        private string LampTypeName(int lampTypeId, int lcid)
        {
            if (_dba == null || lampTypeId <= 0)
            {
                return null;
            }
            var lampType = _dba.GetLampTypeList(lcid, false).Concat(_dba.GetLampTypeList(0, false))
                .FirstOrDefault(type => Equals(type.Tag, lampTypeId));
            return lampType == null ? null : lampType.Content;
        }

        /// <summary>The text in the language of the sheet, else the international one.</summary>
        private static string Text(Func<int, string> get, int lcid)
        {
            var text = get(lcid);
            return string.IsNullOrEmpty(text) ? get(0) : text;
        }

        private static string Number(double value, CultureInfo culture)
        {
            return value.ToString("0.##", culture);
        }

        private static CultureInfo Culture(int lcid)
        {
            try
            {
                return lcid == 0 ? CultureInfo.InvariantCulture : new CultureInfo(lcid);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
