/*
 * Builds PDF datasheets, either one document for a list of articles or one for a list of lamps, by
 * filling a stylesheet-driven converter and rendering it to a file. Each run first writes or
 * locates the XSL stylesheet, with its font swapped per language, then builds the polar chart and
 * converter settings. It then prepares every item in place (picture resizing, description
 * wrapping, name shortening, notice attributes), assigns the shared texts and renders. Afterwards
 * the file is handed to the system to open and the stylesheet path is deleted. The static article
 * list and font are shared by all instances and feed the font choice, and OverridePolarLdcSettings
 * takes effect only if called before a Create method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EcrionReporter;
using EcrionReporter.Structure;
using Dial.Graphics;
using Dial.PhotometrySuite.Graphics;
using Dial.PhotometrySuite.Graphics.LightDistributionChart;
using Structure;
using Point = System.Drawing.Point;

namespace PdfStandardDocument
{
    /// <summary>
    /// This class creates a pdf datasheet from an ArticleNode
    /// </summary>
    public class StandardPdf : IPdfCreator
    {
        /// <summary>
        /// Chart styling handed to the converter; it is rebuilt with fixed defaults on each run
        /// unless OverridePolarLdcSettings replaced it.
        /// </summary>
        private PolarLdcSettings _polarLdcSettings;
        private EcrionSettings _ecrionSettings;
        /// <summary>
        /// A new converter is created per run; every AssignText, AssignPicture and list call in
        /// that run goes into this instance before Render.
        /// </summary>
        private IEcrionStructure _ecrion;
        /// <summary>
        /// Distinct photometry IDs found for the current article; created lazily by
        /// GetPhotometricGeometries and cleared per article by AssignNoticeLdc.
        /// </summary>
        private List<int> _photometricGeometryIds;

        /// <summary>
        /// Static, so shared by all instances: set by CreatePdf and read by IsUnicode when the
        /// stylesheet font is picked.
        /// </summary>
        private static List<Article> _articles;
        /// <summary>
        /// Static backing for Font, so a value set through one instance applies to the stylesheets
        /// of every instance.
        /// </summary>
        private static string _font;

        /// <summary>
        /// Dynamic translations class of the pdf document
        /// </summary>
        public Translation Translation { get; set; }

        /// <summary>
        /// Adittional translations to be used in stylesheet
        /// </summary>
        public Dictionary<string, string> AdditionalTranslations { get; set; }
        /// <summary>
        /// When set to an existing file, that stylesheet is used as is instead of the embedded one,
        /// and no font replacement is applied to it.
        /// </summary>
        public string DatasheetStylePath { get; set; }
        /// <summary>
        /// These rule values are not read in this class; they are only copied into EcrionSettings
        /// for the converter. They stay null when the parameterless constructor is used.
        /// </summary>
        private string _lampIgnoreRule { get; set; }
        private string _lampIgnoreRuleLogic { get; set; }
        private string _lampIgnoreGroupName { get; set; }
        private string _lampExcludeGroupName { get; set; }
        private string _lampIgnoreDataRuleGroups { get; set; }
        private string _lampIgnoreDataRuleExcludeGroups { get; set; }

        /// <summary>
        /// Font used in PDF.
        /// </summary>
        public string Font
        {
            get { return _font; }
            set { _font = value; }
        }
           

        /// <summary>
        /// Set to false by OverridePolarLdcSettings and never set back; while true,
        /// InitPolarSettings rebuilds the default chart settings on every run.
        /// </summary>
        private bool _useStandardPolarLdcSettings = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public StandardPdf()
        {
            Translation = new Translation();
        }
        
		/// <summary>
		/// Only stores the lamp filter values; they reach the converter through InitEcrionSettings.
		/// </summary>
		public StandardPdf(string lampIgnoreRule, string logic, string ignoreGroupName, string excludeGroupName, string ignoreLampDataRuleGroups, string ignoreLampDataRuleExludeGroups)
        {
            Translation = new Translation();
            _lampIgnoreRule = lampIgnoreRule;
            _lampIgnoreRuleLogic = logic;
            _lampIgnoreGroupName = ignoreGroupName;
            _lampExcludeGroupName = excludeGroupName;
            _lampIgnoreDataRuleGroups = ignoreLampDataRuleGroups;
            _lampIgnoreDataRuleExcludeGroups = ignoreLampDataRuleExludeGroups;
        }
        
        /// <summary>
        /// Creates the pdf multiple articles.
        /// </summary>
        /// <param name="articles">The articles to be written in pdf.</param>
        /// <param name="lcid">The lcid, default if 2057.</param>
        /// <param name="dba">The DBA instance.</param>
        /// <param name="fileName">the name of the file to be saved to.</param>
        public void CreatePdf(List<Article> articles, int lcid, DBA dba,  string fileName, ManuInfoFallback manuInfoFallback)
        {
            // Stored before the stylesheet is written, since ReplaceXslFont consults this list
            // through IsUnicode.
            _articles = articles;

            // A zero lcid is replaced before it reaches DatabaseInfos, the font switch and the
            // CultureInfo used for the date.
            if (lcid == 0)
            {
                lcid = 2057; // default
            }
            DatabaseInfos.Dba = dba;
            DatabaseInfos.LangId = lcid;
            
            // Must run before InitEcrionSettings, which needs the returned path; an empty path
            // ends the run below without rendering.
            string cssPath = SaveXslFileFromResource(lcid);
             
            // The polar settings must exist before InitEcrionSettings copies the reference into
            // the new settings object.
            InitPolarSettings();
            _ecrionSettings = InitEcrionSettings(cssPath, fileName);
			
			_ecrion = new EcrionStructureConverter(_ecrionSettings, dba);

            var manuInfo = GetManuInfos(dba, lcid, manuInfoFallback);

            // Empty only when the assembly directory could not be found; the converter and
            // manufacturer info have already been built at this point.
            if (string.IsNullOrEmpty(cssPath))
            {
                MessageBox.Show(Translation.ErrorPdfIsOpen);
                return;
            }

            foreach (var article in articles)
            {
                // Set before the notices are computed, since AssignLampInformation reads this
                // shared value instead of taking the article.
                ArticleInfo.SelectedArticle = article;

                if (article.Picture != null)
                {
                    // The picture bytes on the caller's article are replaced in place with the
                    // bytes returned by the image helper.
                    Image img = Imaging.ByteToImage(article.Picture.BinaryContent);

                    int allowedImageSize = 250;

                    // Either side above 250 sends the 250 by 250 limit to the helper, e.g. a 400
                    // by 100 image; a 200 by 180 image is passed at its own size.
                    if (img.Width > allowedImageSize || img.Height > allowedImageSize)
                    {
                        article.Picture.BinaryContent = GetImageByteArrayForPdf(img, allowedImageSize, allowedImageSize);
                    }
                    else
                    {
                        article.Picture.BinaryContent = GetImageByteArrayForPdf(img, img.Width, img.Height);
                    }
                }

                if (article.MountingNode != null && article.MountingNode.DialuxMountingType == MountingType.Upward)
                {
                    // for upward mounted luminaires the polar plot orientation is wrong
                    // because the polar plot is shown mirrored the lighting direction is wrong (upwards instead of downwards)
                    // solution: turn light distribution (rotation is wrong for mounted luminaires)
                    var geometry = article.Geometries.FirstOrDefault();
                    if (geometry != null)
                    {
                        // The three sizes rotate one place: X takes Y, Y takes Z and Z takes the
                        // old X, so sizes 1, 2, 3 become 2, 3, 1. The change stays on the caller's
                        // geometry.
                        var oldX = geometry.SizeX;
                        geometry.SizeX = geometry.SizeY;
                        geometry.SizeY = geometry.SizeZ;
                        geometry.SizeZ = oldX;
                    }
                }

                // Each notice is added as a custom attribute only when its text is not blank;
                // AssignArticleDescription and AssignArticleName also rewrite the article's
                // description and name for this lcid.
                AssignCustomAttribute(article, "NoticeDescription", AssignArticleDescription(article, lcid));
                AssignCustomAttribute(article, "NoticeLdcDescription", AssignNoticeLdc(article));
                AssignCustomAttribute(article, "NoticeEquipment", AssignLampInformation());
                AssignCustomAttribute(article, "NoticeArticleName", AssignArticleName(article, lcid));
		                
                var headline = string.Empty;
                // No equipment leaves the headline empty, and the empty text is still assigned.
                if (article.GetEquipments().Count == 1)
                {
                    headline = Translation.PdfEquipmentSingleHeadline;
                }
                else if (article.GetEquipments().Count > 1)
                {
                    headline = Translation.PdfEquipmentMultiHeadline;
                }
                // The same key is assigned once per article in this loop.
                _ecrion.AssignText("EquipmentHeadline", headline);
            }

            // These document-wide texts are assigned once, after all articles have been prepared.
            AssignManufacturerInfo(manuInfo, lcid);
            _ecrion.AssignText("NoticeDesign", Translation.NoticeDesignSpecification);
            // Uses the short date pattern ("d") of the culture built from the lcid.
            _ecrion.AssignText("Date", DateTime.Now.ToString("d", new CultureInfo(lcid)));
            _ecrion.AssignArticleList("ArticleList", articles, lcid);
            // Assigned after all fixed texts, right before rendering.
            AssignAdditionalTranslations();
            // Returns without rendering when the file name is empty or a window title of a process
            // matched in RenderPdf contains it; the code below still runs in that case.
            RenderPdf(fileName);

            try
            {
                // Opens the PDF with the program registered for the file type; Mono opens no file itself, so on Unix through xdg-open.
                new Process { StartInfo = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + fileName + "\"") : new ProcessStartInfo(fileName) }.Start();
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Deletes whatever path SaveXslFileFromResource returned, whether or not the
                // viewer started.
                if (System.IO.File.Exists(cssPath))
                {
                    System.IO.File.Delete(cssPath);
                }
            }
            
            // Clears the shared search table, so AssignLampInformation returns empty in a later
            // run until a table is set again.
            ArticleInfo.ArticleSearchTable = null;
        }
        
        /// <summary>
        /// Follows the same sequence as CreatePdf for lamps, with the lamp stylesheet, a 180 pixel
        /// picture limit, dimension scaling and the lamp translation texts. It does not set the
        /// static article list, so the font check sees the articles of the last CreatePdf call.
        /// </summary>
        public void CreateLampPdf(List<LampGeometry> lamps, int lcid, DBA dba, string fileName, ManuInfoFallback manuInfoFallback)
        {
            if (lcid == 0)
            {
                lcid = 2057; // default
            }
            DatabaseInfos.Dba = dba;
            DatabaseInfos.LangId = lcid;

            // The true flag selects the lamp stylesheet file name and resource.
            string cssPath = SaveXslFileFromResource(lcid, true);

            InitPolarSettings();
            _ecrionSettings = InitEcrionSettings(cssPath, fileName);

            _ecrion = new EcrionStructureConverter(_ecrionSettings, dba);

            var manuInfo = GetManuInfos(dba, lcid, manuInfoFallback);

            if (string.IsNullOrEmpty(cssPath))
            {
                MessageBox.Show(Translation.ErrorPdfIsOpen);
                return;
            }
            // Lamp pictures larger than this in either side go to the helper at 180 by 180.
            const int allowedImageDimension = 180;

            foreach (var lamp in lamps)
            {
                ArticleInfoLamp.SelectedArticle = lamp;

                if (lamp.Picture != null)
                {
                    Image img = Imaging.ByteToImage(lamp.Picture.BinaryContent);

                    if (img.Width > allowedImageDimension || img.Height > allowedImageDimension)
                    {
                        lamp.Picture.BinaryContent = GetImageByteArrayForPdf(img, allowedImageDimension,
                            allowedImageDimension);
                    }
                    else
                    {
                        lamp.Picture.BinaryContent = lamp.Picture.BinaryContent;
                    }
                }

                // The values are multiplied in place on the caller's objects, so they stay scaled
                // after this method returns.
                ConvertLampDimensions(lamp);
                
                // Shape is stored as an int and compared with the enum values; any other shape
                // assigns no dimension caption.
                if (lamp.LampData.Shape == (int) LampShape.LampShapeLWH)
                {
                    _ecrion.AssignText("PdfTextDimensions", Translation.PdfTextDimensionsLWH);
                }
                else if (lamp.LampData.Shape == (int)LampShape.LampShapeDH)
                {
                    _ecrion.AssignText("PdfTextDimensions", Translation.PdfTextDimensionsDH);
                }

                // Lamps get only the description and name notices, not the equipment or LDC
                // notices.
                AssignCustomLampAttribute(lamp, "NoticeDescription", AssignLampDescription(lamp, lcid));
                AssignCustomLampAttribute(lamp, "NoticeArticleName", AssignLampName(lamp, lcid));
            }

            AssignManufacturerInfo(manuInfo, lcid);
            _ecrion.AssignText("NoticeDesign", Translation.NoticeDesignSpecification);
            _ecrion.AssignText("Date", DateTime.Now.ToString("d", new CultureInfo(lcid)));
            _ecrion.AssignLampList("ArticleList", lamps, lcid);
            // Assigned before AdditionalTranslations, which come last.
            SetTranslationsForLampPdf();
            AssignAdditionalTranslations();
            RenderPdf(fileName);

            try
            {
                // Starts the file itself as the process so the system opens it with its associated
                // program; any failure to start is ignored and the finally block still removes the
                // stylesheet.
                new Process { StartInfo = { FileName = fileName } }.Start();
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (System.IO.File.Exists(cssPath))
                {
                    System.IO.File.Delete(cssPath);
                }
            }

            // Clears the same article search table as CreatePdf does.
            ArticleInfo.ArticleSearchTable = null;
        }
        
        /// <summary>
        /// Overrides the polar LDC settings.
        /// </summary>
        /// <param name="polarLdcSettings">The instance of <see cref="PolarLdcSettings"/>, if <c>null</c> is passed no styles are overriden.</param>
        public void OverridePolarLdcSettings(PolarLdcSettings polarLdcSettings)
        {
            // A null argument leaves the defaults active; once overridden, the instance keeps the
            // given settings for every later run.
            if (polarLdcSettings != null)
            {
                _useStandardPolarLdcSettings = false;
                _polarLdcSettings = polarLdcSettings;
            }
        }
        
        private void AssignAdditionalTranslations()
        {
            // Null and empty dictionaries are skipped; each pair is handed to the converter with
            // its key as the text name.
            if (AdditionalTranslations != null && AdditionalTranslations.Any())
            {
                foreach (var translation in AdditionalTranslations)
                {
                    _ecrion.AssignText(translation.Key, translation.Value);
                }
            }
        }

        /// <summary>
        /// Fixed labels and ballast names that the lamp stylesheet reads by these keys; only
        /// CreateLampPdf calls this.
        /// </summary>
        private void SetTranslationsForLampPdf()
        {
            _ecrion.AssignText("BallastNone", Translation.BallastNone);
            _ecrion.AssignText("BallastElectronic", Translation.BallastElectronic);
            _ecrion.AssignText("BallastMagnetic", Translation.BallastMagnetic);
            _ecrion.AssignText("BallastElectronicOrMagnetic", Translation.BallastElectronicOrMagnetic);
            _ecrion.AssignText("PdfTextColorRenderingIndex", Translation.PdfTextColorRenderingIndex);
            _ecrion.AssignText("PdfTextColorTemperature", Translation.PdfTextColorTemperature);
            _ecrion.AssignText("PdfTextEfficacy", Translation.PdfTextEfficacy);
            _ecrion.AssignText("PdfTextFlux", Translation.PdfTextFlux);
            _ecrion.AssignText("PdfTextIntegratedBallast", Translation.PdfTextIntegratedBallast);
            _ecrion.AssignText("PdfTextLampColor", Translation.PdfTextLampColor);
            _ecrion.AssignText("PdfTextLampType", Translation.PdfTextLampType);
            _ecrion.AssignText("PdfTextPower", Translation.PdfTextPower);
            _ecrion.AssignText("PdfTextSocket", Translation.PdfTextSocket);
            _ecrion.AssignText("PdfTextVoltage", Translation.PdfTextVoltage);
            _ecrion.AssignText("PdfTextRequiredBallast", Translation.PdfTextRequiredBallast);
            _ecrion.AssignText("PdfTextHalfSpreadDivergence", Translation.PdfTextHalfSpreadDivergence);
        }

        private void RenderPdf(string fileName)
        {
            // Only the file name part is used, both to stop on an empty name and to match window
            // titles.
            var pdfFileName = Path.GetFileName(fileName);

            if (string.IsNullOrEmpty(pdfFileName))
            {
                return;

            }

            // The match is a substring test on window titles, so "a.pdf" also matches a window
            // showing "data.pdf"; on a match nothing is rendered and the caller is not told.
            var processes = Process.GetProcessesByName("AcroRd32");
            foreach (var pr in processes)
            {
                if (pr.MainWindowTitle.Contains(pdfFileName))
                    return;
            }
            
            try
            {
                // Render writes the document to the OutputFile set in InitEcrionSettings.
                _ecrion.Render();
            }
            finally
            {
                // Temporary files are removed whether or not rendering threw; an error goes on to
                // the caller.
                _ecrion.DeleteTempFiles();
            }
        }

        private void InitPolarSettings()
        {
            // Runs on every call so each run gets a new default object; an overridden object is
            // reused as is across runs.
            if (_useStandardPolarLdcSettings)
            {
                _polarLdcSettings = new PolarLdcSettings
                {
                    CrossLineColor = Color.LightGray,
                    FrameSize = new CanvasSize(800, 800),
                    DrawFrame = false,
                    DrawGraphBrush = false,
                    ColorForC0 = Color.Black,
                    ColorForC90 = Color.Black,
                    LineTypeForC90 = LineType.Dashed,
                    FontSizeHugeInPt = 13,
                    FontSizeNormalInPt = 13,
                    FontSizeSmallInPt = 13,
                    GraphPenWidth = 2,
                    SystemPenWidth = 2
                };
            }
        }

        private EcrionSettings InitEcrionSettings(string path, string pdfFilenName)
        {
            // Copies the current _polarLdcSettings reference, so InitPolarSettings must run first.
            return new EcrionSettings
            {
                StyleSheet = path,
                OutputFile = pdfFilenName,
                PolarLdcSettings = _polarLdcSettings,
                IgnoreLampRule = _lampIgnoreRule,
                IgnoreLampRuleLogic = _lampIgnoreRuleLogic,
                IgnoreLampGroupName = _lampIgnoreGroupName,
                ExludeLampGroupName = _lampExcludeGroupName,
                LampIgnoreDataRuleGroups = _lampIgnoreDataRuleGroups,
                LampIgnoreDataRuleExcludeGroups = _lampIgnoreDataRuleExcludeGroups
            };
        }

        /// <summary>
        /// saves the xslFile to to pdf
        /// </summary>
        /// <param name="lcid"> language if of the pdf</param>
        /// <param name="lampPdf">determines whether it is lamp pdf.</param>
        /// <returns>The created xsl path</returns>
        private string SaveXslFileFromResource(int lcid, bool lampPdf = false)
        {
			
			// try using the given xsl file
			if (!string.IsNullOrEmpty(DatasheetStylePath) && System.IO.File.Exists(DatasheetStylePath))
            {
                // A caller-supplied stylesheet skips both the embedded resource and the font
                // replacement.
                return DatasheetStylePath;
            }
            // The embedded stylesheet is written next to the running assembly; no directory means
            // an empty path, which both callers treat as an error.
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (path == null)
            {
                return string.Empty;
            }

            var cssPath = Path.Combine(path,
                lampPdf ? "StandardLampDatasheetStyle.xsl" : "StandardDatasheetStyle.xsl");

            // An existing copy from an earlier run is removed before the fresh one is written.
            if (System.IO.File.Exists(cssPath))
            {
                System.IO.File.Delete(cssPath);
            }

            var xslt = lampPdf
                ? Properties.Resources.StandardLampDatasheetStyle
                : Properties.Resources.StandardDatasheetStyle;
            // The font depends on the lcid, the installed fonts, the Font property and, through
            // IsUnicode, the static article list.
            xslt = ReplaceXslFont(lcid, xslt);

            System.IO.File.WriteAllText(cssPath, xslt);
            return cssPath;
        }

        private static string ReplaceXslFont(int lcid, string xslt)
        {
            // An installed font with this exact name wins over every language rule; only the Font
            // property overrides it in the replacement below.
            var hasArialUnicodeMS = FontFamily.Families.Any(x => x.Name.Equals("Arial Unicode MS"));
            var font = "Arial";

            if (hasArialUnicodeMS)
            {
                font = "Arial Unicode MS";
            }
            else
            {
                switch (lcid)
                {
                    // Czech keeps the default font.
                    case 1029: // Czech
                        break;
                    case Languages.Japanese:
                        font = "MS Mincho";
                        break;
                    case Languages.ChineseTraditional:
                    case Languages.ChineseSimplified:
                        font = "PMingLiU";
                        break;
                    case 1049: // Russian
                        font = "DejaVu Sans";
                        break;
                    case Languages.Korean:
                        font = "Batang";
                        break;
                    // For other languages a fallback font is chosen when the Font property is set
                    // or any article text for this lcid has a character above 255; a set Font
                    // property still wins at the replacement.
                    default:
                        // unicode?
                        if (!string.IsNullOrEmpty(_font) || IsUnicode(lcid))
                        {
                            font = "SimSun";
                        }
                        break;
                }
            }

            // Every case-sensitive "Arial" in the stylesheet text becomes the chosen name; a
            // non-empty Font property replaces all of them regardless of lcid or installed fonts.
            xslt = xslt.Replace("Arial", !string.IsNullOrEmpty(_font) ? _font : font);
            return xslt;
        }
        
        /// <summary>
        /// Reads the static _articles list that CreatePdf fills, so the result depends on the
        /// articles of the last CreatePdf call (none before the first).
        /// </summary>
        private static bool IsUnicode(int lcid)
        {
            // Checks each article's own texts, then those of its lamps, then those of its groups;
            // the first hit returns true, and an unset list gives false.
            int lcid1 = lcid;
            foreach (var article in _articles ?? new List<Article>())
            {
                if (LangDepInfosContainsUnicode(article.LangDepInfos, lcid1) ||
                    article.GetLamps().Any(lamp => LangDepInfosContainsUnicode(lamp.LangDepInfos, lcid1)) ||
                    article.Groups.Any(group => LangDepInfosContainsUnicode(group.LangDepInfos, lcid1)))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool LangDepInfosContainsUnicode(IEnumerable<LanguageDependentInformation> langDepInfos,
            int lcid)
        {
            // For each entry the text for lcid and then the international text are scanned; a
            // character code above 255 counts, e.g. 'é' (233) does not but 'Ж' (1046) does.
            foreach (var article in langDepInfos)
            {
                var content = article.GetContent(lcid);
                if (content.Any(c => c > 255))
                {
                    return true;
                }
                // The international text is scanned only when it is not empty.
                content = article.GetContent(Languages.International);
                if (!string.IsNullOrEmpty(content))
                {
                    if (content.Any(c => c > 255))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Builds the manufacturer data through the factory; AssignManufacturerInfo assigns nothing
		/// when the result is null.
		/// </summary>
		private static ManuInfo GetManuInfos(DBA dba, int langId, ManuInfoFallback manuInfoFallback)
        {
            var manuInfoFactory = new FactoryManuInfo();
            return manuInfoFactory.CreateManuInfo(dba, langId, manuInfoFallback);
        }
        
        /// <summary>
        /// Adds a new entry to the article's language-dependent list on each call; blank or null
        /// content adds nothing, so the stylesheet finds no notice of that type.
        /// </summary>
        private void AssignCustomAttribute(Article article, string type, string content)
        {
            if (!string.IsNullOrWhiteSpace(content))
            {
                var customAttribute = new LanguageDependentInformation();
                customAttribute.DialDefined = 0;
                customAttribute.InformationTypeID = 36;
                customAttribute.TypeName = type;
                customAttribute.Content = content;
                article.LangDepInfos.Add(customAttribute);
            }
        }
        
        /// <summary>
        /// Same as AssignCustomAttribute, but adds to the lamp's list.
        /// </summary>
        private void AssignCustomLampAttribute(LampGeometry lamp, string type, string content)
        {
            if (!string.IsNullOrWhiteSpace(content))
            {
                var customAttribute = new LanguageDependentInformation();
                customAttribute.DialDefined = 0;
                customAttribute.InformationTypeID = 36;
                customAttribute.TypeName = type;
                customAttribute.Content = content;
                lamp.LangDepInfos.Add(customAttribute);
            }
        }

        /// <summary>
        /// Wraps the description into lines no wider than 160 pixels in 8 pt Arial, then decides
        /// whether it must be shortened. Over 840 characters or over 28 lines, it is rewritten as
        /// at most 28 wrapped lines plus "..." and the notice text is returned; otherwise the
        /// original text is stored again and an empty string is returned.
        /// </summary>
        private string AssignArticleDescription(Article article, int langId)
        {
            var description = article.GetDescription(langId);
            int lineCount = 0;
            int charCount = 0;

            string text = string.Empty;
            var font = new Font("arial", (8), FontStyle.Regular, GraphicsUnit.Point);

            string word = string.Empty;
            string textLine = string.Empty;

            char lastChar = '\0';

            // Spaces stay at the end of their word; a line can only close at a space, a CR or an
            // LF, or at a CR LF pair.
            foreach (char c in description)
            {
                // check \r\n
                if (lastChar == '\r' && c == '\n')
                {
                    text += textLine + word + "\r\n";
                    textLine = string.Empty;
                    word = string.Empty;
                }
                else
                {
                    // exclude \r\n
                    if (c != '\r' && c != '\n')
                    {
                        word += c.ToString();
                    }

                    // new word
                    if (c == ' ' || c == '\r' || c == '\n')
                    {
                        // check for new line
                        if (TextRenderer.MeasureText(textLine + word, font).Width > 160)
                        {
                            text += textLine + "\r\n";
                            textLine = word;
                        }
                        else
                        {
                            textLine += word;
                        }
                        word = string.Empty;
                    }
                }

                lastChar = c;

                // Every character is counted, line-break characters included.
                charCount++;
            }

            // Only closed lines are in text, and text ends with CR LF, so the split also yields
            // one empty last element; words after the last break are not part of text.
            var lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
            lineCount = lines.Count;

            if (charCount > 840 || lineCount > 28)
            {
                // E.g. 35 lines are cut to 28 by removing 7; with 10 lines and 900 characters
                // nothing is removed, but the text is still rebuilt from the lines and marked with
                // "...".
                lineCount = Math.Min(lineCount, 28);
                lines.RemoveRange(lineCount, lines.Count - lineCount);
                description = string.Empty;

                foreach (string line in lines)
                {

                    description = description + line + "\r\n";
                }
                article.SetDescription(langId, description + "...");
                return Translation.NoticeDescription;
            }

            // The untruncated case stores the original description, not the wrapped one.
            article.SetDescription(langId, description);
            return string.Empty;
        }
        
        /// <summary>
        /// Same wrapping and limits as AssignArticleDescription, with a 200 pixel line width,
        /// storing the result on the lamp.
        /// </summary>
        private string AssignLampDescription(LampGeometry article, int langId)
        {
            var description = article.GetDescription(langId);
            int lineCount = 0;
            int charCount = 0;

            string text = string.Empty;
            var font = new Font("arial", (8), FontStyle.Regular, GraphicsUnit.Point);

            string word = string.Empty;
            string textLine = string.Empty;

            char lastChar = '\0';

            foreach (char c in description)
            {
                // check \r\n
                if (lastChar == '\r' && c == '\n')
                {
                    text += textLine + word + "\r\n";
                    textLine = string.Empty;
                    word = string.Empty;
                }
                else
                {
                    // exclude \r\n
                    if (c != '\r' && c != '\n')
                    {
                        word += c.ToString();
                    }

                    // new word
                    if (c == ' ' || c == '\r' || c == '\n')
                    {
                        // check for new line
                        if (TextRenderer.MeasureText(textLine + word, font).Width > 200)
                        {
                            text += textLine + "\r\n";
                            textLine = word;
                        }
                        else
                        {
                            textLine += word;
                        }
                        word = string.Empty;
                    }
                }

                lastChar = c;

                charCount++;
            }

            var lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
            lineCount = lines.Count;

            if (charCount > 840 || lineCount > 28)
            {
                lineCount = Math.Min(lineCount, 28);
                lines.RemoveRange(lineCount, lines.Count - lineCount);
                description = string.Empty;

                foreach (string line in lines)
                {

                    description = description + line + "\r\n";
                }
                article.SetDescription(langId, description + "...");
                return Translation.NoticeDescription;
            }

            article.SetDescription(langId, description);
            return string.Empty;
        }
        
        /// <summary>
        /// Fits the name into two lines of 540 pixels in 25 pt Arial by whole words, falling back
        /// to a per-character cut; the stored name changes only when shortened. The result is
        /// returned in every case and becomes the NoticeArticleName attribute.
        /// </summary>
        private string AssignArticleName(Article article, int langId)
        {
            var name = article.GetName(langId);

            // An empty name for the lcid falls back to the international name.
            if (name == string.Empty)
            {
                name = article.GetName(Languages.International);
            }

            // pp is the running width of the current line, val the current width limit, points the
            // line reached so far, and num the line on which room for "..." is reserved.
            int pp = 0;
            int val = 540;
            int num = 2;
            int points = 1;
            int val_copy = 0;
            bool add_dot = false;
            Font f = new Font("arial", 25, FontStyle.Regular, GraphicsUnit.Point);

            var nameParts = name.Split(' ');

            for (int i = 0; i < nameParts.Count(); i++)
            {
                // Each word's width, plus one space width while the line still fits, is added to
                // pp.
                pp += TextRenderer.MeasureText(nameParts[i], f).Width;
                if (pp < val)
                {
                    pp += TextRenderer.MeasureText(" ", f).Width;
                }
                else
                {
                    points++;

                    if (points == num)
                    {
                        val -= TextRenderer.MeasureText("...", f).Width;
                        pp = 0;
                    }
                    else if (points > num)
                    {
                        val_copy = i;
                        i = nameParts.Count();
                        add_dot = true;
                    }
                    else
                    {
                        pp = 0;
                    }
                }
            }

            if (add_dot)
            {
                // Keeps the first val_copy words of the split name.
                Array.Resize(ref nameParts, val_copy);
                name = string.Join(" ", nameParts);
                name += "...";
                article.SetName(langId, name);
            }
            else
            {
                // Without a word-level cut, a name still wider than the limit, such as one long
                // word, is cut character by character until the next character plus "..." would
                // exceed val.
                if (TextRenderer.MeasureText(name, f, new Size(val, 300), TextFormatFlags.WordBreak).Width > val)
                {
                    string name_copy = string.Empty;
                    foreach (char c in name)
                    {
                        if (TextRenderer.MeasureText(name_copy + c.ToString() + "...", f, new Size(val, 300), TextFormatFlags.WordBreak).Width > val)
                        {
                            name_copy += "...";
                            break;
                        }
                        name_copy += c.ToString();
                    }
                    name = name_copy;
                    article.SetName(langId, name);
                }
            }

            return name;
        }
        
        /// <summary>
        /// Same word-based two-line rule as AssignArticleName with a 500 pixel limit, but with no
        /// international fallback and no character-level cut; the name is stored only when
        /// shortened.
        /// </summary>
        private string AssignLampName(LampGeometry lamp, int langId)
        {
            var name = lamp.GetName(langId);

            int pp = 0;
            int val = 500;
            int num = 2;
            int points = 1;
            int val_copy = 0;
            bool add_dot = false;
            Font f = new Font("arial", 25, FontStyle.Regular, GraphicsUnit.Point);

            var nameParts = name.Split(' ');

            for (int i = 0; i < nameParts.Count(); i++)
            {
                pp += TextRenderer.MeasureText(nameParts[i], f).Width;
                if (pp < val)
                {
                    pp += TextRenderer.MeasureText(" ", f).Width;
                }
                else
                {
                    points++;

                    if (points == num)
                    {
                        val -= TextRenderer.MeasureText("...", f).Width;
                        pp = 0;
                    }
                    else if (points > num)
                    {
                        val_copy = i;
                        i = nameParts.Count();
                        add_dot = true;
                    }
                    else
                    {
                        pp = 0;
                    }
                }
            }

            if (add_dot)
            {
                Array.Resize(ref nameParts, val_copy);
                name = string.Join(" ", nameParts);
                name += "...";
                lamp.SetName(langId, name);
            }

            return name;
        }

        /// <summary>
        /// Returns the LDC notice when the article's geometry tree holds more than one distinct
        /// photometry ID; a null article gives an empty string.
        /// </summary>
        private string AssignNoticeLdc(Article article)
        {
            if (article == null)
            {
                return string.Empty;
            }

            // Clears IDs left from the previous article before the walk starts.
            _photometricGeometryIds?.Clear();
            GetPhotometricGeometries(article.GeometryCombis);
            
            if (_photometricGeometryIds != null && _photometricGeometryIds.Count > 1)
            {
                return Translation.NoticeLdcPart;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the equipment notice only when the search table lists more than 3 standard
        /// equipment lamps; a missing selected article, search table or lamp list gives an empty
        /// string.
        /// </summary>
        private string AssignLampInformation()
        {
            if (ArticleInfo.SelectedArticle == null)
            {
                return string.Empty;
            }
            if (ArticleInfo.ArticleSearchTable == null)
            {
                return string.Empty;
            }
            var lamps = LampInfo.GetStandardEquipmentLampsFromSearchTable(ArticleInfo.ArticleSearchTable);
            if (lamps == null || lamps.Count == 0)
            {
                return string.Empty;
            }
            if (lamps.Count > 3)
            {
                return Translation.NoticeEquipment;
            }
            return string.Empty;
        }

        /// <summary>
        /// Each dimension is multiplied by 1000, e.g. a length of 0.12 becomes 120.
        /// </summary>
        private void ConvertLampDimensions(LampGeometry lamp)
        {
            var length = lamp.LampData.Length;
            var width = lamp.LampData.Width;
            var height = lamp.LampData.Height;

            lamp.LampData.Length = length * 1000.0;
            lamp.LampData.Width = width * 1000.0;
            lamp.LampData.Height = height * 1000.0;
        }

        /// <summary>
        /// A null ManuInfo assigns none of these texts and no logo.
        /// </summary>
        private void AssignManufacturerInfo(ManuInfo manuInfo, int langId)
        {
            if (manuInfo == null)
            {
                return;
            }
            _ecrion.AssignText("ManufName", manuInfo.Name);
            _ecrion.AssignText("ManufAdress", manuInfo.Adress);
            _ecrion.AssignText("ManufMail", manuInfo.Mail);
            // The notice text and DbVersion are joined without a separator.
            _ecrion.AssignText("ManufNoticeDial", Translation.NoticeCreatedByDial + manuInfo.DbVersion);
            _ecrion.AssignText("ManufWeb", manuInfo.Url);
            _ecrion.AssignPicture("ManufLogo", manuInfo.Logo);
        }

        /// <summary>
        /// Walks a geometry-combination tree depth first, adding each distinct photometry ID once.
        /// Types are compared exactly, so subclasses of the matched types are not counted.
        /// </summary>
        private void GetPhotometricGeometries(IEnumerable<GeometryCombi> geometryCombis)
        {
            // The list is reused between articles; AssignNoticeLdc clears it before the outermost
            // call, so the nested calls add to it.
            if (_photometricGeometryIds == null)
            {
                _photometricGeometryIds = new List<int>();
            }

            if (geometryCombis == null)
            {
                return;
            }

            foreach (var geometryCombi in geometryCombis)
            {
                // Direct geometries contribute their own ID when photometric, or their photometry
                // file ID when they are equipment.
                foreach (var geometry in geometryCombi.Geometries)
                {
                    if (Equals(geometry.GetType(), typeof(global::Structure.PhotometricGeometry)))
                    {
                        var photometricGeometry = geometry as global::Structure.PhotometricGeometry;
                        if (photometricGeometry != null)
                        {
                            if (!_photometricGeometryIds.Contains(photometricGeometry.ID))
                            {
                                _photometricGeometryIds.Add(photometricGeometry.ID);
                            }
                        }
                    }
                    else if (Equals(geometry.GetType(), typeof(Equipment)))
                    {
                        var equipment = geometry as Equipment;
                        if (equipment != null)
                        {
                            if (equipment.PhotometryFile != null)
                            {
                                if (!_photometricGeometryIds.Contains(equipment.PhotometryFile.ID))
                                {
                                    _photometricGeometryIds.Add(equipment.PhotometryFile.ID);
                                }
                            }
                        }
                    }
                }

                // Nested combinations are walked before the optional geometries of this
                // combination.
                GetPhotometricGeometries(geometryCombi.GeometryCombis);

                // Among optional geometries only lamps with a photometry file add an ID.
                foreach (var geometryOptional in geometryCombi.GeometryOptionals)
                {
                    foreach (var geometry in geometryOptional.Geometries)
                    {
                        if (Equals(geometry.GetType(), typeof(global::Structure.LampGeometry)))
                        {
                            var lamp = geometry as global::Structure.LampGeometry;
                            if (lamp != null)
                            {
                                if (lamp.PhotometryFile != null)
                                {
                                    if (!_photometricGeometryIds.Contains(lamp.PhotometryFile.ID))
                                    {
                                        _photometricGeometryIds.Add(lamp.PhotometryFile.ID);
                                    }
                                }
                            }
                        }
                    }
                }

                // Optional combinations contribute only through their nested combination lists.
                foreach (var geometryCombiOptional in geometryCombi.GeometryCombiOptionals)
                {
                    GetPhotometricGeometries(geometryCombiOptional.GeometryCombis);
                }
            }
        }

        /// <summary>
        /// Public and static, used above for both article and lamp pictures; it only passes the
        /// image and target size to PdfImageHelper.
        /// </summary>
        public static byte[] GetImageByteArrayForPdf(Image image, int sizeX, int sizeY)
        {
            return PdfImageHelper.GetResizedImageByteArray(image, sizeX, sizeY);
        }
    }
}
