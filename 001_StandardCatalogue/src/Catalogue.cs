/*
 * Runs a Windows Forms catalogue window. The LCID constructor sets the UI and database cultures,
 * shows a splash screen and starts a watcher that polls every 2000 ms and turns the send button on
 * or off. Catalogue_Load then runs InitDialog, which reads colours, fonts, click areas and flags
 * from CatalogueResource, opens a DBA for each registered database and loads the first one. Search
 * changes flow from m_SearchContainer into FillList, which binds a result table to dgvResult;
 * ShowAdditionalData then shows the description, picture and LDC image of the selected row. A
 * worker task compares the catalogue version and each database date with downloaded update indexes
 * and fills dgvUpdate through Invoke-based setters.
 */
namespace StandardCatalogue
{
    // ReSharper disable RedundantUsingDirective
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Text;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml;

    // ReSharper restore RedundantUsingDirective
    using Dial.IO;
    using Dial.Catalogues.PeripheryObserver;
    using Dial.Catalogues.PeripheryObserver.EventArgs;
    using Dial.Catalogues.PeripheryObserver.PeripheryWatchers;
    using Dial.Catalogues.Update;
    using Dial.Catalogues.Updater.Xml;
    using Dial.Infrastructure.Logging;
    using EcrionReporter;
    using global::StandardCatalogue.Properties;
    using NewDatabaseSupport;
    using ModelText.ModelEditControl;
    using PdfStandardDocument;
    using PhotometryExport;
    using Dial.PlugInComponents.RegistryManager;
    using Dial.Exceptions;
    using Dial.WindowsProcessing;
    using Dial.Catalogues.UpdateDetection;
    using Structure;
    using CallUpFunctions;

    public partial class Catalogue : Form
    {
        /// <summary>
        /// Run on the UI thread when the watcher reports the watched program inactive. The default
        /// VoidCallUp is replaced by CloseApplicationCallUp in the LCID constructor when
        /// constBoolIsStandAlone is "false" in any casing.
        /// </summary>
        private readonly ICallUp _dialuxClosedStrategy = new VoidCallUp();

        /// <summary>
        /// Started only by the LCID constructor with a 2000 ms interval. The PeripheryChanged
        /// handler passes each reaction through Invoke, so control changes run on the UI thread
        /// whichever thread raises the event.
        /// </summary>
        private readonly TimedNotifyer _dialuxNotifyer = new TimedNotifyer();

        /// <summary>
        /// Keyed by the ID attribute of each area element in the ClickArea XML. A later element
        /// with the same ID overwrites an earlier one, so a language block listed after the default
        /// block replaces the default rectangle of that ID.
        /// </summary>
        private readonly Dictionary<string, ClickAreaExpr> _clickareas = new Dictionary<string, ClickAreaExpr>();

        /// <summary>
        /// Column name used to read the article id from a result row in ShowAdditionalData,
        /// ExportSelectedLdcs and CreatePdfDocument. FillList also writes this string as the header
        /// text of every id column alias it hides.
        /// </summary>
        private const string ArticleIdColumnName = "ArticleNodeId";

        /// <summary>
        /// Hidden result column whose value ShowAdditionalData parses as the LDC id. A value that
        /// does not parse becomes -1.
        /// </summary>
        private const string LdcColumnName = "Article_LDC";

        /// <summary>
        /// The three-id description path in ShowAdditionalData is used only when this column and
        /// ArtPicColumnName are both in the grid; otherwise the article id drives the description
        /// and the picture.
        /// </summary>
        private const string DescIdColumnName = "Article_DescriptionId";

        private const string ArtPicColumnName = "Article_Picture";

        private const GraphicsUnit FontGraphicsUnit = GraphicsUnit.Pixel;

        /// <summary>
        /// Static, and created only by InitSplashScreen, which only the LCID constructor calls.
        /// Catalogue_Load steps it between init phases and hides it before the form is shown.
        /// </summary>
        private static SplashScreen _splashScreen;

        private Tabs _currentTab;
        private Tabs _startTab;
        /// <summary>
        /// Horizontal gap in pixels between neighbouring tab labels, read in InitDialog and applied
        /// by SetTabPositions on every tab paint.
        /// </summary>
        private int _tabDistance;

        /// <summary>
        /// Replaced on every LoadDatabase. All search, description, image, LDC and send calls go
        /// through this instance for the loaded database, while _dbas keeps a DBA open for every
        /// registered database.
        /// </summary>
        private NewDbSupporter _newDbAccess;

        private IUpdateDetector _updateDetector;
        /// <summary>
        /// Created on the first photometry export and then reused, so its settings and its last
        /// folder carry over to later exports in the same session.
        /// </summary>
        private PhotometricFolderBrowser _photometricFolderBrowser;

        /// <summary>
        /// -1 means "total not known yet". LoadDatabase resets it, and FillList then stores the row
        /// count of the first result it binds as the total shown second in lblFound.
        /// </summary>
        private int _foundProductCounter = -1;
        /// <summary>
        /// Language used for database texts. It is replaced by the constructor argument, by the
        /// resource value when that argument is below 1, and by 0 when LoadDatabase does not find
        /// it in the search table.
        /// </summary>
        private int _databaseLanguageId = 2057;
        private int _guiLanguageId = 2057;

        /// <summary>
        /// Field list for result queries. It is built on the first search change from
        /// constQueryFields and then reused unchanged for every later query.
        /// </summary>
        private List<KeyValuePair<int, int>> _resultFields;

        /// <summary>
        /// Paths of PDFs written in this session. It is created on the first PDF, and
        /// dlgFrontend_FormClosing deletes every listed file.
        /// </summary>
        private List<string> _pdfFiles;

        #region Colors

        /// <summary>
        /// Colours are filled by ReadColorsFromResource from CatalogueResource strings. InitDialog
        /// must call that before it assigns them to controls, because until then every field holds
        /// the default Color.
        /// </summary>
        private Color _colBorderColor;
        private Color _colButtonBorder;
        private Color _colButtonClick;
        private Color _colButtonMouseOver;

        private Color _colClearSearchLabelColor;
        private Color _colDescriptionBackColor;
        private Color _colDescriptionForeColor;
        private Color _colFoundLabelColor;

        private Color _colListAlternatingBackColor;
        private Color _colListAlternatingForeColor;

        private Color _colListHighlightBackColor;
        private Color _colListHighlightForeColor;

        private Color _colListNormBackColor;
        private Color _colListNormForeColor;

        private Color _colSearchBoxContentColor;
        private Color _colSearchBoxLabelColor;

        private Color _colTabNotSelectedColor;
        private Color _colTabSelectedColor;

        #endregion Colors

        #region Fonts

        /// <summary>
        /// Name, size and style are kept next to each built Font so TabChange can build the
        /// selected-tab font with _tabSelFontStyle at the same name and pixel size.
        /// </summary>
        private Font _normFont;
        private string _normFontName;
        private int _normFontSizeInPx;
        private FontStyle _normFontStyle;

        private Font _smallFont;
        private string _smallFontName;
        private int _smallFontSizeInPx;
        private FontStyle _smallFontStyle;

        private Font _tabFont;
        private string _tabFontName;
        private int _tabFontSizeInPx;
        private FontStyle _tabFontStyle;

        private FontStyle _tabSelFontStyle;

        #endregion Fonts

        private string _strManufName;
        private string _strManufWebsite;
        /// <summary>
        /// Path of the loaded database file, set by LoadDatabase. PhotometryExporter reads it, and
        /// lblUpdateAll_LinkClicked uses it as a fallback base folder.
        /// </summary>
        private string _databasePath;

        /// <summary>
        /// Reentrancy guard: 0 means idle. FillList and dgvResult_SelectionChanged only run when it
        /// is 0, set it to -1 while they change the grid, and add 1 afterwards. Selection events
        /// caused by their own changes therefore find -1 and are ignored.
        /// </summary>
        private int _allowListSelectedItemChanged;
        /// <summary>
        /// Set when the constructor's guarded block or InitDialog fails. Catalogue_Load then closes
        /// the form, exits the application and disposes the splash screen instead of showing the
        /// window.
        /// </summary>
        private Boolean _cancelLoading;

        /// <summary>
        /// Display flags parsed in InitDialog with Boolean.TryParse. A string that is not "true" or
        /// "false" leaves the flag false, and when both image and label buttons end up false the
        /// image buttons are forced on.
        /// </summary>
        private Boolean _showLabelButtons;
        private Boolean _showImageButtons;
        private Boolean _showButtonsUserDb;
        private Boolean _showPdfCreatorButton;
        private Boolean _underlineClickLabels;

        private Boolean _showDatabaseSelection;
        private Boolean _showRegionSelection;

        /// <summary>
        /// Built from constSetupGuid in the LCID constructor. It is the source of the registered
        /// databases, their labels, paths and update index URLs, and the catalogue update URL.
        /// </summary>
        private RegistryManager _registryManager;
        /// <summary>
        /// One open DBA per registry label. Dictionary.Add throws on a duplicate label, and
        /// GetDatabaseInfo and lblUpdateAll_LinkClicked look up entries by the label from the
        /// registry.
        /// </summary>
        private Dictionary<string, DBA> _dbas;
        /// <summary>
        /// Last folder the user confirmed in the photometry export dialog. It stays empty until the
        /// first confirmed export and then overrides the Desktop default.
        /// </summary>
        private string _ldtTempPath = string.Empty;

        #region Construcktor

        /// <summary>
        /// Builds the controls only. Unlike the LCID constructor, it sets no language, creates no
        /// splash screen or registry manager and starts no watcher.
        /// </summary>
        public Catalogue()
        {
            this.InitializeComponent();
            this._dbas = new Dictionary<string, DBA>();
        }

        public Catalogue(Int32 databaseLcid, Int32 guiLcid)
        {
            this._dbas = new Dictionary<string, DBA>();
            // A "false" resource value switches the reaction to an inactive watched program from
            // VoidCallUp to CloseApplicationCallUp.
            if (String.Equals(CatalogueResource.constBoolIsStandAlone, "false", StringComparison.InvariantCultureIgnoreCase))
            {
                this._dialuxClosedStrategy = new CloseApplicationCallUp();
            }
            
            // Reloads the persisted user settings before anything reads them.
            // dlgFrontend_FormClosing saves them again.
            Settings.Default.Reload();

            this._guiLanguageId = guiLcid;

            this._databaseLanguageId = databaseLcid;

            // The UI culture is set before InitializeComponent and before any CatalogueResource
            // text is read, so those lookups use this language. SetFrontendLanguage may still
            // replace it with the resource value.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(this._guiLanguageId);
            // Refuses the template manufacturer names in any casing by throwing ArgumentException,
            // which leaves the constructor before any control exists.
            if (string.Equals(CatalogueResource.constManufName.ToLower(), "stdtemplate", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(CatalogueResource.constManufName, "dial", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException(string.Format("Wrong constManufName: {0}", CatalogueResource.constManufName));
            }

            // The frontend language is set before the database language. SetDatabaseLanguage reads
            // the resource only when the database LCID passed in is below 1.
            this.SetFrontendLanguage();

            this.SetDatabaseLanguage();

            // The splash screen is shown before InitializeComponent, so it is visible while the
            // form's controls are being built.
            InitSplashScreen();
            this.InitializeComponent();
            // The send button stays disabled until the watcher first reports the Active state.
            this.DisableDxButtons();
            this._dialuxNotifyer.IntervalMilliSeconds = 2000;
            this._dialuxNotifyer.SetPeripheryWatcher(new DialuxWatcher());
            this._dialuxNotifyer.PeripheryChanged += this.DialuxNotifyer_PeripheryChanged;
            this._dialuxNotifyer.Start();

            this._registryManager = new RegistryManager(CatalogueResource.constSetupGuid);

            // Only these two statements are guarded. On failure the load is marked cancelled, a
            // message box is shown and manufacturer and path details are logged, and
            // Application.Exit is requested; Catalogue_Load later sees _cancelLoading and closes
            // the form.
            try
            {
                this._strManufName = CatalogueResource.constManufName;
                this.dgvResult.Show();
            }
            catch (Exception e)
            {
                this._cancelLoading = true;
                MessageBox.Show(
                    CatalogueResource.errorLoadFailMsg.Replace(@"\n", "\n"),
                    CatalogueResource.errorLoadFailTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                var eMessage = new StringBuilder();
                eMessage.AppendLine(e.Message);
                eMessage.AppendLine();
                eMessage.Append("Manufacturer: ");
                eMessage.AppendLine(this._strManufName);
                eMessage.AppendLine();
                eMessage.AppendLine("Pathes: ");
                eMessage.AppendLine(this._databasePath);
                CUtilities.WritePlugInErrorInformation(e.Source, e.TargetSite.ToString(), eMessage.ToString(), e.StackTrace);
                Application.Exit();
            }
        }

        /// <summary>
        /// A positive LCID from the caller is kept. With 0 or less, CatalogueResource.LanguageId is
        /// parsed, and if that fails too the language becomes 0. Example: databaseLcid 0 and
        /// LanguageId "1031" give 1031; LanguageId "x" gives 0.
        /// </summary>
        private void SetDatabaseLanguage()
        {
            //we don't read CatalogueResource.LanguageId if LCID was passed in. This allows us to set different 
            //languages for gui and database.
            if (this._databaseLanguageId < 1 && !Int32.TryParse(CatalogueResource.LanguageId, out this._databaseLanguageId))
            {
                this._databaseLanguageId = 0;
            }
        }

        //this function allows legacy plugins to set the UI with CatalogueResource.LanguageId
        private void SetFrontendLanguage()
        {
            // The resource value wins over the constructor argument whenever it parses. Example:
            // guiLcid 1033 with LanguageId "1031" switches the UI culture to 1031; an unparsable
            // LanguageId keeps 1033.
            int fromResource;
            bool foundValue = Int32.TryParse(CatalogueResource.LanguageId, out fromResource);
            if (foundValue && fromResource != this._guiLanguageId)
            {
                this._guiLanguageId = fromResource;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(this._guiLanguageId);
            }
        }

        private static void InitSplashScreen()
        {
            _splashScreen = new SplashScreen();
            _splashScreen.Init(0, 9, 1);
            _splashScreen.Show();
            // Centres the splash screen on the primary screen. Example: a screen at left 0 that is
            // 1920 wide and a splash 400 wide give x = 0 + (1920 - 400) / 2 = 760; y is found the
            // same way from the heights.
            var xPos = Screen.PrimaryScreen.Bounds.Left + ((Screen.PrimaryScreen.Bounds.Width - _splashScreen.Width) / 2);
            var yPos = Screen.PrimaryScreen.Bounds.Top + ((Screen.PrimaryScreen.Bounds.Height - _splashScreen.Height) / 2);
            _splashScreen.Location = new Point(xPos, yPos);
            // Invalidate(true) plus Update paints the splash screen and its children at once,
            // instead of waiting for paint messages to be processed later.
            _splashScreen.Invalidate(true);
            _splashScreen.Update();
        }

        private void DialuxNotifyer_PeripheryChanged(object sender, PeripheryNotificationEventArgs args)
        {
            // Active enables the send button. Inactive disables it and then runs the closed
            // strategy; both go through synchronous Invoke on the UI thread, in that order. Any
            // other state is ignored.
            switch (args.PeripheryState)
            {
                case PeripheryState.Active:
                    this.Invoke(new MethodInvoker(this.EnableDxButtons));
                    break;
                case PeripheryState.Inactive:
                    this.Invoke(new MethodInvoker(this.DisableDxButtons));
                    this.Invoke(new MethodInvoker(this.CallDialuxNotRunningStrategy));
                    break;
            }
        }

        private void CallDialuxNotRunningStrategy ()
        {
            this._dialuxClosedStrategy.Execute();
        }

        private void InitDialog()
        {
            this.Text = CatalogueResource.WindowTitle;

            // The start tab and the tab gap are parsed from resource strings through CUtilities;
            // TabChange and SetTabPositions use them later.
            this._startTab = CUtilities.GetStartTabFromString(CatalogueResource.constStartTab);
            this._currentTab = this._startTab;
            this._tabDistance = CUtilities.GetTabDistanceFromString(CatalogueResource.constTabDistance);
            CUtilities.GetBoolFromString(CatalogueResource.constBoolAppendPowerToLampNames);

            CUtilities.GetBoolFromString(CatalogueResource.constBoolBorderManufTextBox);
            CUtilities.GetBoolFromString(CatalogueResource.constBoolBorderDescriptionTextBox);

            this._strManufWebsite = CatalogueResource.constManufWebsite;

            Boolean.TryParse(CatalogueResource.constBoolUnderlineClickLabels, out this._underlineClickLabels);
            Boolean.TryParse(CatalogueResource.constBoolShowButtonsUserDb, out this._showButtonsUserDb);
            Boolean.TryParse(CatalogueResource.constBoolShowPdfCreatorButton, out this._showPdfCreatorButton);
            Boolean.TryParse(CatalogueResource.constBoolShowImageButtons, out this._showImageButtons);
            Boolean.TryParse(CatalogueResource.constBoolShowLabelButtons, out this._showLabelButtons);

            Boolean.TryParse(CatalogueResource.constShowDatabaseSelection, out this._showDatabaseSelection);
            Boolean.TryParse(CatalogueResource.constShowRegionSelection, out this._showRegionSelection);

            // At least one kind of function button must be shown, so when neither flag is set the
            // image buttons are turned on.
            if (!this._showImageButtons && !this._showLabelButtons)
            {
                this._showImageButtons = true;
            }

            this.ReadColorsFromResource();
            this.ReadFontsFromResource();

            var toolTipClearSearch = new ToolTip();
            toolTipClearSearch.SetToolTip(this.pbClearSearch, CatalogueResource.ClearSearchTitleText);

            this.lblFound.Font = this._smallFont;
            this.lblFound.ForeColor = this._colFoundLabelColor;

            this.ttToolTips.SetToolTip(this.pbClearSearch, CatalogueResource.ClearSearchTitleText);

            this.ttToolTips.SetToolTip(this.pbUseArticleInDx, CatalogueResource.SendToDialuxButtonToolTipText);
            this.ttToolTips.SetToolTip(this.pbPdfCreator, CatalogueResource.CreatePdfToolTipText);
            this.ttToolTips.SetToolTip(this.pbExportLdt, CatalogueResource.SavePhotometryButtonToolTip);

            this.tabSearch.Font = this._tabFont;
            this.tabSearch.ForeColor = this._colTabNotSelectedColor;

            this.tabDetail.Font = this._tabFont;
            this.tabDetail.ForeColor = this._colTabNotSelectedColor;

            this.tabUpdate.Font = this._tabFont;
            this.tabUpdate.ForeColor = this._colTabNotSelectedColor;

            this.tabManuf.Font = this._tabFont;
            this.tabManuf.ForeColor = this._colTabNotSelectedColor;

            this.dgvResult.RowsDefaultCellStyle.SelectionBackColor = this._colListHighlightBackColor;
            this.dgvResult.RowsDefaultCellStyle.SelectionForeColor = this._colListHighlightForeColor;
            this.dgvResult.RowsDefaultCellStyle.BackColor = this._colListNormBackColor;
            this.dgvResult.RowsDefaultCellStyle.ForeColor = this._colListNormForeColor;

            this.dgvResult.AlternatingRowsDefaultCellStyle.SelectionBackColor = this._colListHighlightBackColor;
            this.dgvResult.AlternatingRowsDefaultCellStyle.SelectionForeColor = this._colListHighlightForeColor;

            this.dgvResult.AlternatingRowsDefaultCellStyle.BackColor = this._colListAlternatingBackColor;
            this.dgvResult.AlternatingRowsDefaultCellStyle.ForeColor = this._colListAlternatingForeColor;
            this.dgvResult.DefaultCellStyle.Font = this._normFont;
            this.dgvResult.ColumnHeadersDefaultCellStyle.Font = this._normFont;

            this.rtbDetail.Font = this._normFont;
            this.rtbDetail.ForeColor = this._colDescriptionForeColor;
            this.rtbDetail.BackColor = this._colDescriptionBackColor;

            // Whenever the HTML detail editor takes focus, focus is handed straight on to
            // tabDetail.
            this.htmlDetailText.editControl.GotFocus += delegate
            {
                this.tabDetail.Focus();
            };

            // The scroll bar check runs both when the HTML control's visibility changes and when
            // the form is resized, because either can change the control's height.
            this.htmlDetailText.VisibleChanged += this.OnHtmlDetailControlVisibleChanged;
            SizeChanged += this.OnHtmlDetailControlVisibleChanged;

            try
            {
                // The ClickArea resource is encoded as ASCII and parsed as XML. Under
                // ClickAreaDefinition, blocks named "default" or "l" plus the GUI LCID hold
                // elements named after controls. Their children that carry attributes, including
                // ID, are areas, and each area's PosX, PosY, SizeX, SizeY and URL children give
                // their value in their first attribute. Any exception ends parsing silently, and
                // areas added before it stay registered.
                var asciiEncoding = new ASCIIEncoding();
                var byteTest = asciiEncoding.GetBytes(CatalogueResource.ClickArea);

                var document = new XmlDocument();
                document.Load(new MemoryStream(byteTest));

                XmlNodeList defChildNodes = document.GetElementsByTagName("ClickAreaDefinition")[0].ChildNodes;

                foreach (XmlNode child in defChildNodes)
                {
                    // The block name is lowercased before the comparison, so with GUI LCID 1031 a
                    // block named L1031 matches as well as l1031; "default" must match exactly.
                    if (Equals(child.Name, "default") || Equals(child.Name.ToLower(), "l" + this._guiLanguageId))
                    {
                        foreach (XmlNode grandChild in child.ChildNodes)
                        {
                            // Elements that name no control in this form are skipped. Each matched
                            // control gets the mouse handlers that test its areas.
                            Control guiElement = CUtilities.FindControl(this, grandChild.Name);
                            if (guiElement != null)
                            {
                                guiElement.MouseMove += this.OnContolMouseMove;
                                guiElement.MouseUp += this.OnControlMouseUp;
                                foreach (XmlNode greatGrandChild in grandChild.ChildNodes)
                                {
                                    // Children with no attributes are not area definitions and are
                                    // skipped.
                                    if (greatGrandChild.Attributes == null || greatGrandChild.Attributes.Count <= 0)
                                    {
                                        continue;
                                    }

                                    var expr = new ClickAreaExpr();
                                    expr.Control = guiElement.Name;
                                    expr.Language = child.Name;

                                    foreach (XmlNode coords in greatGrandChild.ChildNodes)
                                    {
                                        if (coords.Attributes == null || coords.Attributes.Count <= 0)
                                        {
                                            continue;
                                        }

                                        // Only the first attribute of each coordinate element is
                                        // read, whatever its name. A non-numeric value makes
                                        // Convert.ToInt32 throw, which ends parsing through the
                                        // outer catch.
                                        var attr = coords.Attributes[0];
                                        switch (coords.Name)
                                        {
                                            case "PosX":
                                                expr.PosX = Convert.ToInt32(attr.Value);
                                                break;
                                            case "PosY":
                                                expr.PosY = Convert.ToInt32(attr.Value);
                                                break;
                                            case "SizeX":
                                                expr.SizeX = Convert.ToInt32(attr.Value);
                                                break;
                                            case "SizeY":
                                                expr.SizeY = Convert.ToInt32(attr.Value);
                                                break;
                                            case "URL":
                                                expr.URL = attr.Value;
                                                break;
                                        }
                                    }
                                    // An area without an ID attribute leads to a
                                    // NullReferenceException here, which also ends parsing through
                                    // the outer catch.
                                    String name = greatGrandChild.Attributes["ID"].Value;
                                    this._clickareas[name] = expr;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // tab_Paint draws the titles itself from CatalogueResource, so the labels' own text is
            // cleared; the titles are also kept in Tag.
            this.tabSearch.Text = string.Empty;
            this.tabDetail.Text = string.Empty;
            this.tabUpdate.Text = string.Empty;
            this.tabManuf.Text = string.Empty;

            this.tabSearch.Tag = CatalogueResource.TabSearchTitle;
            this.tabDetail.Tag = CatalogueResource.TabDetailsTitle;
            this.tabUpdate.Tag = CatalogueResource.TabUpdateTitle;
            this.tabManuf.Tag = CatalogueResource.TabManufTitle;

            // translate search boxes
            //make sure the check is not language sensitive.
            var ci = new CultureInfo(2057);
            // The search container's controls carry field names as their designer text. Each known
            // name is replaced by its translated caption. The text is lowercased with a fixed
            // culture, so the current culture cannot change the lowercase form of a key. Unknown
            // texts keep their value but still get the font and colours below.
            foreach (Control control in this.m_SearchContainer.Controls)
            {
                switch (control.Text.ToLower(ci))
                {
                    case "group2_name":
                        control.Text = CatalogueResource.AssortmentCtrlText;
                        break;

                    case "group1_name":
                        control.Text = CatalogueResource.FamilyCtrlText;
                        break;

                    case "article_name":
                        control.Text = CatalogueResource.ArticleNameCtrlText;
                        break;

                    case "lamp_name":
                        control.Text = CatalogueResource.LampCtrlText;
                        break;

                    case "article_number":
                        control.Text = CatalogueResource.ArticleNoCtrlText;
                        break;

                    case "article_mountingtype":
                        control.Text = CatalogueResource.MountingTypeCtrlText;
                        break;

                    case "lamp_flux":
                        control.Text = CatalogueResource.FluxCtrlText;
                        break;

                    case "lamp_color":
                        control.Text = CatalogueResource.LampColourCtrlText;
                        break;

                    case "equipment_nrlamps":
                        control.Text = CatalogueResource.NumberLampsCtrlText;
                        break;

                    case "article_producttype":
                    case "article_producttypename":
                        control.Text = CatalogueResource.ProductTypeCtrlText;
                        break;

                    case "article_eangtin":
                        control.Text = CatalogueResource.EanCodeCtrlText;
                        break;

                    case "article_power":
                        control.Text = CatalogueResource.LampPowerCtrlText;
                        break;
                }

                control.Font = this._normFont;
                if (control is Label)
                {
                    control.ForeColor = this._colSearchBoxLabelColor;
                }
                else if (control is SearchBox)
                {
                    control.ForeColor = this._colSearchBoxContentColor;
                }
            }
            
        // For each registered database, a "default" entry whose folder or Catalogue.dxb is missing
        // is looked up one folder higher. Example: C:\Data\Db without the file becomes
        // C:\Data\Catalogue.dxb. Other labels are used as given. Every DBA is opened and stored in
        // _dbas.
        List<RegistryDatabaseInfo> canditates = this._registryManager.GetCatalogueInfo().Databases;
        foreach (RegistryDatabaseInfo dbSettings in canditates)
        {
            string databasePath = dbSettings.DatabasePath;

            bool isDefault = dbSettings.Label.ToLower().Equals("default");
            bool isPathAvailable = Directory.Exists(dbSettings.DatabasePath);
            bool doesFileExist = System.IO.File.Exists(Path.Combine(dbSettings.DatabasePath, "Catalogue.dxb"));
            if (isDefault)
            {
                if (!isPathAvailable || !doesFileExist)
                {
                    databasePath = Path.GetFullPath(Path.Combine(databasePath, ".."));
                }
            }

            var dba = new DBA(Path.Combine(databasePath, "Catalogue.dxb"));
                dba.OpenDBConnection();
                this._dbas.Add(dbSettings.Label, dba);
            }

            //Load the first database at the start
            this.LoadDatabase(this._dbas.First().Value.PathToDatabaseFile);
            this.TranslateUpdatePage();

            // Both update labels start as "no update" until FirstCheckForUpdates reports
            // otherwise. The catalogue call enables the update grid, and the database call after
            // it disables the grid again, so the grid ends up disabled.
            this.SetCatalogueUpdateAvailable(false);
            this.SetDatabaseUpdateAvailable(false);
            this.InitializeFunctionButtons();
            this.dgvUpdate.Rows.Clear();
        }

        private void TranslateUpdatePage()
        {
            this.lblCatalogueUpdate.Text = CatalogueResource.CatalogueUpdate;
            this.lblDatabaseUpdate.Text = CatalogueResource.DatabaseUpdate;
            this.colDatabase.HeaderText = CatalogueResource.AvailableDatabases;
            this.colDatabaseDate.HeaderText = CatalogueResource.DatabaseDate;
            this.colUpdateAvailable.HeaderText = CatalogueResource.UpdateAvailable;
            this.colDownloadSize.HeaderText = CatalogueResource.DownloadSize;
            this.colDownload.HeaderText = CatalogueResource.StartDownload;
        }

        /// <summary>
        /// The PDF button needs both the image-button flag and the PDF flag. The send and export
        /// buttons need only the image-button flag.
        /// </summary>
        private void InitializeFunctionButtons()
        {
            this.pbUseArticleInDx.Visible = this._showImageButtons;
            this.pbExportLdt.Visible = this._showImageButtons;
            this.pbPdfCreator.Visible = this._showImageButtons && this._showPdfCreatorButton;
        }

        #region Init functions

        private void ReadFontsFromResource()
        {
            this._normFontSizeInPx = CUtilities.GetFontSizeFromString(CatalogueResource.constNormFontSize);
            this._normFontName = CatalogueResource.constNormFontName;
            this._normFontStyle = CUtilities.GetFontStyleFromString(CatalogueResource.constNormFontStyle);

            this._smallFontSizeInPx = CUtilities.GetFontSizeFromString(CatalogueResource.constFontSmallSize);
            this._smallFontName = CatalogueResource.constFontSmallName;
            this._smallFontStyle = CUtilities.GetFontStyleFromString(CatalogueResource.constFontSmallStyle);

            this._tabFontSizeInPx = CUtilities.GetFontSizeFromString(CatalogueResource.constTabFontSize);
            this._tabFontName = CatalogueResource.constTabFontName;
            this._tabFontStyle = CUtilities.GetFontStyleFromString(CatalogueResource.constTabFontStyle);
            this._tabSelFontStyle = CUtilities.GetFontStyleFromString(CatalogueResource.constTabSelFontStyle);

            // Fonts are built with GraphicsUnit.Pixel, so a resource size of 12 means 12 pixels,
            // not 12 points.
            this._normFont = new Font(this._normFontName, this._normFontSizeInPx, this._normFontStyle, GraphicsUnit.Pixel);
            this._smallFont = new Font(this._smallFontName, this._smallFontSizeInPx, this._smallFontStyle, GraphicsUnit.Pixel);
            this._tabFont = new Font(this._tabFontName, this._tabFontSizeInPx, this._tabFontStyle, GraphicsUnit.Pixel);
        }

        private void ReadColorsFromResource()
        {
            this._colSearchBoxLabelColor = CUtilities.GetColorFromString(CatalogueResource.constColorSearchBoxLabel);
            this._colSearchBoxContentColor = CUtilities.GetColorFromString(CatalogueResource.constColorSearchBoxContent);
            this._colFoundLabelColor = CUtilities.GetColorFromString(CatalogueResource.constColorFoundLabel);
            this._colClearSearchLabelColor = CUtilities.GetColorFromString(CatalogueResource.constColorClearSearchLabel);
            this._colListHighlightForeColor = CUtilities.GetColorFromString(CatalogueResource.constColorListHighlightFore);
            this._colListHighlightBackColor = CUtilities.GetColorFromString(CatalogueResource.constColorListHighlightBack);
            this._colListAlternatingForeColor = CUtilities.GetColorFromString(CatalogueResource.constColorListAlternatingFore);
            this._colListAlternatingBackColor = CUtilities.GetColorFromString(CatalogueResource.constColorListAlternatingBack);
            this._colListNormForeColor = CUtilities.GetColorFromString(CatalogueResource.constColorListNormFore);
            this._colListNormBackColor = CUtilities.GetColorFromString(CatalogueResource.constColorListNormBack);
            this._colDescriptionForeColor = CUtilities.GetColorFromString(CatalogueResource.constColorDescriptionTextFore);
            this._colDescriptionBackColor = CUtilities.GetColorFromString(CatalogueResource.constColorDescriptionTextBack);
            this._colTabSelectedColor = CUtilities.GetColorFromString(CatalogueResource.constColorTabSelected);
            this._colTabNotSelectedColor = CUtilities.GetColorFromString(CatalogueResource.constColorTabNotSelected);
            this._colBorderColor = CUtilities.GetColorFromString(CatalogueResource.constColorBorder);
            this._colButtonBorder = CUtilities.GetColorFromString(CatalogueResource.constColorButtonBorder);
            this._colButtonClick = CUtilities.GetColorFromString(CatalogueResource.constColorButtonClick);
            this._colButtonMouseOver = CUtilities.GetColorFromString(CatalogueResource.constColorButtonMouseOver);
            Color colLabel = CUtilities.GetColorFromString(CatalogueResource.constColorLblSend);
        }

        /// <summary>
        /// Hides the HTML control's vertical scroll bar when the control is taller than the bar's
        /// Maximum. Example: height 400 with Maximum 350 hides it. This handler only ever hides the
        /// bar and never shows it again.
        /// </summary>
        private void OnHtmlDetailControlVisibleChanged(object sender, EventArgs eventArgs)
        {
            foreach (var control in this.htmlDetailText.control.Controls)
            {
                if (control is VScrollBar)
                {
                    var scrollBar = control as ScrollBar;
                    var height = this.htmlDetailText.Height;
                    var max = scrollBar.Maximum;
                    if (height > max)
                    {
                        scrollBar.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the hand cursor while the pointer is inside any area registered for this control.
        /// The cursor is reset to the default only for controls that have at least one area, and
        /// the loop stops at the first area hit.
        /// </summary>
        private void OnContolMouseMove(object sender, MouseEventArgs args)
        {
            var control = (Control)sender;

            foreach (KeyValuePair<string, ClickAreaExpr> item in this._clickareas)
            {
                ClickAreaExpr area = item.Value;

                if (Equals(area.Control, control.Name))
                {
                    control.Cursor = Cursors.Default;
                    if (IsInRectangle(area, new Point(args.X, args.Y)))
                    {
                        control.Cursor = Cursors.Hand;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the URL of the first area of this control that contains the release point. The
        /// mouse button is not checked, so any button triggers it.
        /// </summary>
        private void OnControlMouseUp(object sender, MouseEventArgs args)
        {
            var control = (Control)sender;
            foreach (KeyValuePair<string, ClickAreaExpr> item in this._clickareas)
            {
                ClickAreaExpr area = item.Value;
                if (Equals(area.Control, control.Name))
                {
                    if (IsInRectangle(area, new Point(args.X, args.Y)))
                    {
                        CUtilities.StartApplication(area.URL, string.Empty, CUtilities.WindowStyle.Norm, false, false);
                        return;
                    }
                }
            }
        }

        private static Boolean IsInRectangle(ClickAreaExpr expr, Point point)
        {
            // All four edges are inclusive. Example: PosX 10 with SizeX 20 accepts x from 10 to
            // 30, which is 21 pixel columns.
            return point.X >= expr.PosX &&
                   point.X <= expr.PosX + expr.SizeX &&
                   point.Y >= expr.PosY &&
                   point.Y <= expr.PosY + expr.SizeY;
        }

        #endregion Init functions

        #endregion Construcktor

        #region Functions

        /// <summary>
        /// Resets all four tabs to the unselected font, colour and image and sends them back, then
        /// styles the chosen tab and shows its panel. Search and Detail share panSearch and differ
        /// only in whether the search container or the rich-text detail is visible. The Manuf tab
        /// uses the Tab and TabSel images; the other tabs use Tab_ and Tab_Sel. An unknown value
        /// leaves all three panels hidden.
        /// </summary>
        private void TabChange(Tabs tab)
        {
            this.panSearch.Hide();
            this.panUpdate.Hide();
            this.panManuf.Hide();
            this._currentTab = tab;
            this.tabSearch.ForeColor = this._colTabNotSelectedColor;
            this.tabSearch.Font = this._tabFont;
            this.tabSearch.Image = CatalogueResource.Tab_;
            this.tabSearch.SendToBack();
            this.tabDetail.ForeColor = this._colTabNotSelectedColor;
            this.tabDetail.Font = this._tabFont;
            this.tabDetail.Image = CatalogueResource.Tab_;
            this.tabDetail.SendToBack();
            this.tabUpdate.ForeColor = this._colTabNotSelectedColor;
            this.tabUpdate.Font = this._tabFont;
            this.tabUpdate.Image = CatalogueResource.Tab_;
            this.tabUpdate.SendToBack();
            this.tabManuf.ForeColor = this._colTabNotSelectedColor;
            this.tabManuf.Font = this._tabFont;
            this.tabManuf.Image = CatalogueResource.Tab;
            this.tabManuf.SendToBack();

            switch (this._currentTab)
            {
                case Tabs.Search:
                    this.tabSearch.ForeColor = this._colTabSelectedColor;
                    this.tabSearch.Font = new Font(this._tabFontName, this._tabFontSizeInPx, this._tabSelFontStyle, GraphicsUnit.Pixel);
                    this.tabSearch.Image = CatalogueResource.Tab_Sel;
                    this.m_SearchContainer.Show();
                    this.rtbDetail.Hide();
                    this.panSearch.Show();
                    this.tabSearch.BringToFront();
                    break;

                case Tabs.Detail:
                    this.tabDetail.ForeColor = this._colTabSelectedColor;
                    this.tabDetail.Font = new Font(this._tabFontName, this._tabFontSizeInPx, this._tabSelFontStyle, GraphicsUnit.Pixel);
                    this.tabDetail.Image = CatalogueResource.Tab_Sel;
                    this.m_SearchContainer.Hide();
                    this.rtbDetail.Show();
                    this.panSearch.Show();
                    this.tabDetail.BringToFront();
                    break;

                case Tabs.Update:
                    this.tabUpdate.ForeColor = this._colTabSelectedColor;
                    this.tabUpdate.Font = new Font(this._tabFontName, this._tabFontSizeInPx, this._tabSelFontStyle, GraphicsUnit.Pixel);
                    this.tabUpdate.Image = CatalogueResource.Tab_Sel;
                    this.panUpdate.Show();
                    this.tabUpdate.BringToFront();
                    break;

                case Tabs.Manuf:
                    this.tabManuf.ForeColor = this._colTabSelectedColor;
                    this.tabManuf.Font = new Font(this._tabFontName, this._tabFontSizeInPx, this._tabSelFontStyle, GraphicsUnit.Pixel);
                    this.tabManuf.Image = CatalogueResource.TabSel;
                    this.panManuf.Show();
                    this.tabManuf.BringToFront();
                    break;

                default:
                    return;
            }
        }

        private void LoadManufPage()
        {
            CUtilities.StartApplication(this._strManufWebsite, string.Empty, CUtilities.WindowStyle.Norm, false, false);
        }

        /// <summary>
        /// Picks the row to show: the first selected row, or row 0 on first display when nothing is
        /// selected; otherwise nothing changes. When both the description-id and picture columns
        /// exist, the three-id overload is used; otherwise the article id drives the description
        /// and the picture. Any id cell that does not parse becomes -1.
        /// </summary>
        private void ShowAdditionalData(Boolean firstDisplay)
        {
            DataGridViewRow selectedRow;
            if (this.dgvResult.SelectedRows.Count > 0)
            {
                //use the selection, if there's one
                selectedRow = this.dgvResult.SelectedRows[0];
            }
            else if (firstDisplay && this.dgvResult.Rows.Count > 0)
            {
                //if first display: use first row as fallback, if the collection has any rows
                selectedRow = this.dgvResult.Rows[0];
            }
            else
            {
                return;
            }

            int ldcId;
            if (!Int32.TryParse(selectedRow.Cells[LdcColumnName].Value.ToString(), out ldcId))
            {
                ldcId = -1;
            }

            if (this.dgvResult.Columns.Contains(DescIdColumnName) && this.dgvResult.Columns.Contains(ArtPicColumnName))
            {
                int picId;
                if (!Int32.TryParse(selectedRow.Cells[ArtPicColumnName].Value.ToString(), out picId))
                {
                    picId = -1;
                }

                int descId;
                if (!Int32.TryParse(selectedRow.Cells[DescIdColumnName].Value.ToString(), out descId))
                {
                    descId = -1;
                }

                this.ShowAdditionalData(picId, ldcId, descId);
            }
            else
            {
                int id;
                if (!Int32.TryParse(selectedRow.Cells[ArticleIdColumnName].Value.ToString(), out id))
                {
                    id = -1;
                }

                this.ShowAdditionalData(id, ldcId);
            }
        }

        /// <summary>
        /// Picks the viewer from the start of the description. Text beginning with &lt;!DOCTYPE is
        /// loaded into the HTML editor and its links get listeners, text beginning with {\rtf1 is
        /// loaded as RTF, and anything else is shown as plain text. Picture and LDC image use the
        /// same language; the LDC image is requested for the box width plus 2.
        /// </summary>
        private void ShowAdditionalData(int artId, int ldcId)
        {
            string descText = this._newDbAccess.GetProductDescription(artId, this._databaseLanguageId);
            if (descText.StartsWith("<!DOCTYPE"))
            {
                using (StringReader stringReader = new StringReader(descText))
                {
                    this.htmlDetailText.modelEdit.openDocument(stringReader);
                }

                CUtilities.SetHtmlLinkEventListener(this.htmlDetailText.modelEdit.domDocument.childNodes.elements);

                this.rtbDetail.Visible = false;
                this.htmlDetailText.Visible = true;
            }
            else if (descText.StartsWith(@"{\rtf1"))
            {
                this.rtbDetail.Rtf = descText;
                this.rtbDetail.Visible = true;
                this.htmlDetailText.Visible = false;
            }
            else
            {
                this.rtbDetail.Text = descText;
                this.rtbDetail.Visible = true;
                this.htmlDetailText.Visible = false;
            }

            this.pbPicture.Image = this._newDbAccess.GetProductImage(artId, this._databaseLanguageId);
            this.pbLDC.Image = this._newDbAccess.GetProductLdc(ldcId, this._databaseLanguageId, this.pbLDC.Width + 2);
        }

        /// <summary>
        /// Same flow as the article-id overload, but keyed by separate ids and with no RTF branch:
        /// non-HTML text is shown as plain text after RemoveInvalidCharacters. Each of the three
        /// loads has its own catch, so a failure clears only that part, leaving an empty text box
        /// or a box with no image.
        /// </summary>
        private void ShowAdditionalData(int artPicId, int ldcId, int descId)
        {
            string descText = this._newDbAccess.GetProductDescriptionById(descId, this._databaseLanguageId);
            this.rtbDetail.Clear();

            try
            {
                if (descText.StartsWith("<!DOCTYPE"))
                {
                    using (StringReader stringReader = new StringReader(descText))
                    {
                        this.htmlDetailText.modelEdit.openDocument(stringReader);
                    }

                    CUtilities.SetHtmlLinkEventListener(this.htmlDetailText.modelEdit.domDocument.childNodes.elements);

                    this.rtbDetail.Visible = false;
                    this.htmlDetailText.Visible = true;
                }
                else
                {
                    this.rtbDetail.Text = this.RemoveInvalidCharacters(descText);
                    this.rtbDetail.Visible = true;
                    this.htmlDetailText.Visible = false;
                }
            }
            catch
            {
                this.rtbDetail.Clear();
            }

            try
            {
                this.pbPicture.Image = this._newDbAccess.GetProductImageById(artPicId, this._databaseLanguageId);
            }
            catch
            {
                this.pbPicture.Image = null;
            }

            try
            {
                this.pbLDC.Image = this._newDbAccess.GetProductLdc(ldcId, this._databaseLanguageId, this.pbLDC.Width + 2);
            }
            catch
            {
                this.pbLDC.Image = null;
            }
        }

        /// <summary>
        /// constInvalidCharacters is a comma-separated list of decimal character codes, and each
        /// code that parses is removed everywhere in the text. Example: "5,7,x" removes every char
        /// 5 and char 7 and ignores "x".
        /// </summary>
        private string RemoveInvalidCharacters(string dirtyText)
        {
            string retVal = dirtyText;
            string[] invalidCharacters = CatalogueResource.constInvalidCharacters.Split(',');

            foreach (string character in invalidCharacters)
            {
                int asciiCode;
                if (Int32.TryParse(character, out asciiCode))
                {
                    var sign = (char)asciiCode;
                    retVal = retVal.Replace(sign.ToString(), string.Empty);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Autosizes the columns to their cells, then gives the leftover client width to the last
        /// visible column. Example: client width 600 and visible widths summing to 450 give 600 -
        /// 450 - 3 = 147 extra pixels. If not all rows are displayed, the vertical scroll bar width
        /// is subtracted too (with 17 that leaves 130). Nothing is widened when the result is 0 or
        /// less.
        /// </summary>
        private void SetColumnsInResult()
        {
            this.dgvResult.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
            int sumColWidth = 0;
            int lastVisCol = -1;

            foreach (DataGridViewColumn col in this.dgvResult.Columns)
            {
                if (col.Visible)
                {
                    sumColWidth += col.Width;
                    lastVisCol = col.Index;
                }
            }

            int resultWidth = this.dgvResult.ClientRectangle.Width - sumColWidth - 3;
            if (this.dgvResult.DisplayedRowCount(true) < this.dgvResult.RowCount)
            {
                resultWidth -= SystemInformation.VerticalScrollBarWidth;
            }

            if (resultWidth > 0 && lastVisCol > -1)
            {
                this.dgvResult.Columns[lastVisCol].Width = (this.dgvResult.Columns[lastVisCol].Width + resultWidth);
            }
        }

        private void CloseApplication()
        {
            this.Close();
            Application.Exit();
        }

        /// <summary>
        /// The order matters: leftover PDFs are deleted, the selection handler is attached,
        /// InitDialog loads resources and databases, and only then is the start tab shown. An
        /// OleDatabaseException from InitDialog shows an error and cancels the load. A cancelled
        /// load closes the form, exits and disposes the splash screen before returning.
        /// </summary>
        private void Catalogue_Load(object sender, EventArgs e)
        {
            this.DeleteOldPdfFiles();
            this.dgvResult.SelectionChanged += this.dgvResult_SelectionChanged;
            if (!this._cancelLoading)
            {
                _splashScreen.PerformStep();
                _splashScreen.TopMost = false;
            }

            _splashScreen.PerformStep();
            try
            {
                this.InitDialog();
            }
            catch (OleDatabaseException)
            {
                MessageBox.Show(
                    CatalogueResource.errorLoadFailMsg,
                    CatalogueResource.errorLoadFailTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                this._cancelLoading = true;
                Application.Exit();
            }

            if (this._cancelLoading)
            {
                this.Close();
                Application.Exit();
                _splashScreen.Hide();
                _splashScreen.Dispose();

                return;
            }

            _splashScreen.PerformStep();

            this.TabChange(this._startTab);

            // The tabs share tabSearch's Top; their left positions are set in tab_Paint through
            // SetTabPositions.
            this.tabDetail.Top = this.tabSearch.Top;
            this.tabUpdate.Top = this.tabSearch.Top;
            this.tabManuf.Top = this.tabSearch.Top;

            // The configured sort column is applied only when the name is set and the grid has a
            // column of that name.
            if (!String.IsNullOrEmpty(CatalogueResource.constSortedColumnName))
            {
                if (this.dgvResult.Columns.Contains(CatalogueResource.constSortedColumnName))
                {
                    var column = this.dgvResult.Columns[CatalogueResource.constSortedColumnName];
                    if (column != null)
                    {
                        this.dgvResult.Sort(column, ListSortDirection.Ascending);
                    }
                }
            }

            _splashScreen.Hide();

            this.Show();

            // The update grid first gets stub rows built from local data only. The networked check
            // then runs on a worker task, which writes back through Invoke, and CheckUpdateTimer
            // is enabled after that.
            this.FillUpdateList(this.GetStubDataTableContent());
            Task.Factory.StartNew(this.FirstCheckForUpdates);
            this.CheckUpdateTimer.Enabled = true;
        }

        /// <summary>
        /// Switches the active database. It resets the total counter, creates a NewDbSupporter for
        /// the file with the resource search profile, opens its connection, checks the version,
        /// builds the search table if needed and fills the search container. A version mismatch or
        /// a failed build shows a message box and throws InvalidOperationException.
        /// </summary>
        private void LoadDatabase(string databasePath)
        {
            this._foundProductCounter = -1;
            this._databasePath = databasePath;
            this._newDbAccess = new NewDbSupporter(this._databasePath, string.Empty, CatalogueResource.SearchProfile);
            this._newDbAccess.Dba.OpenDBConnection();

            bool isDbVersionOk = this._newDbAccess.CheckDbVersion();
            if (!isDbVersionOk)
            {
                MessageBox.Show(@"Severe error!\r\nThe database version does not fit.\r\nThe catalogue has to be closed now.", @"Severe error:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                throw new InvalidOperationException("The database version does not fit.");
            }

            bool isSearchTableBuilt = this._newDbAccess.CheckAndBuildSearchTable(false, false);
            if (!isSearchTableBuilt)
            {
                MessageBox.Show(
                    CatalogueResource.CanNotBuildSearchTableMessage,
                    CatalogueResource.CanNotBuildSearchTableTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                throw new InvalidOperationException(CatalogueResource.CanNotBuildSearchTableMessage);
            }

            // A language missing from the search table falls back to 0, and 0 is then used for all
            // later queries, descriptions and updater arguments, not only for this table.
            if (!this._newDbAccess.IsLanguageInSearchTable(this._databaseLanguageId))
            {
                this._databaseLanguageId = 0;
            }

            this.m_SearchContainer.SearchTable = this._newDbAccess.GetDataBaseSearchTable(this._databaseLanguageId);
            this.m_SearchContainer.FillSearchBoxes(true);
            this.m_SearchContainer.Reset();
        } 

        /// <summary>
        /// Runs on a worker task started by Catalogue_Load, after a 500 ms pause. It marks a
        /// catalogue update when the downloaded version is higher than ProductVersion, compared
        /// part by part, so 2.3.1 beats 2.3.0. Then it refills the grid with update rows and turns
        /// column 4 into a link wherever columns 5 and 6 hold the folder and URL, and into "-"
        /// otherwise. A SerializationException shows the update error text instead.
        /// </summary>
        private void FirstCheckForUpdates()
        {
            Thread.Sleep(500);
            this.CheckForUpdates(this, EventArgs.Empty);

            var url = this._registryManager.GetCatalogueInfo().CatalogueUpdateInfo;
            try
            {
                var catalogueUpdate = this.GetUpdateReleaseInformationFromUri(url);
                var catalogueVersion = new Version(catalogueUpdate.Version);
                var reflector = new Version(Application.ProductVersion);
                this.SetCatalogueUpdateAvailable(catalogueVersion > reflector);
                List<object[]> tableLines = this.GetUpdatesDataTableContent();
                this.FillUpdateList(tableLines);
                for (int i = 0; i < this.dgvUpdate.Rows.Count; i++)
                {
                    DataGridViewRow data = this.dgvUpdate.Rows[i];
                    if (data.Cells[5].Value == null || data.Cells[6].Value == null)
                    {
                        ReplaceCell(data, 4, new DataGridViewTextBoxCell { Value = "-" });
                        continue;
                    }

                    // tableLines[i] matches grid row i because FillUpdateList added the same list
                    // in order. Any row with update data enables the database update link.
                    ReplaceCell(data, 4, new DataGridViewLinkCell { Value = tableLines[i][4] });
                    this.SetDatabaseUpdateAvailable(true);
                }
            }
            catch (SerializationException)
            {
                this.SetCatalogueUpdateError();
            }
        }

        /// <summary>
        /// Called from a non-UI thread, it calls itself again through Invoke on the UI thread and
        /// returns. The grid is cleared, then each object array becomes one row in the column
        /// layout of GeDatabaseDataRowInfo.
        /// </summary>
        private void FillUpdateList(IEnumerable<object[]> updateDatacontent)
        {
            // Task coming from another thread need to invoke on the GUI thread
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IEnumerable<object[]>>(this.FillUpdateList), updateDatacontent);
                return;
            }
            this.dgvUpdate.Rows.Clear();
            foreach (object[] data in updateDatacontent)
            {
                this.dgvUpdate.Rows.Add(data);
            }
        }

        private void EnableDxButtons()
        {
            this.pbUseArticleInDx.Enabled = true;
        }

        private void DisableDxButtons()
        {
            this.pbUseArticleInDx.Enabled = false;
        }

        /// <summary>
        /// Deletes this session's PDFs, skipping files that throw IOException, for example because
        /// they are still open. Then it disposes the search container, aborts the update detector
        /// if one exists and saves the user settings.
        /// </summary>
        private void dlgFrontend_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this._pdfFiles != null)
            {
                foreach (string pdfPath in this._pdfFiles)
                {
                    try
                    {
                        System.IO.File.Delete(pdfPath);
                    }
                    catch (IOException)
                    {
                        // ignored
                    }
                }
            }

            this.m_SearchContainer.Dispose();
            if (this._updateDetector != null)
            {
                this._updateDetector.AbortUpdateCheck();
            }

            Settings.Default.Save();
        }

        /// <summary>
        /// Every change in the search boxes queries the result table for the remaining ids with the
        /// cached field list and rebinds it through FillList.
        /// </summary>
        private void m_SearchContainer_SelectionChanged(object sender, SearchContainer.SelectionChangedArgs args)
        {
            if (this._resultFields == null)
            {
                this._resultFields = NewDbSupporter.ColumnsToEnumList(CatalogueResource.constQueryFields, ",");

                // add article node id
                this._resultFields.Add(new KeyValuePair<int, int>(0, 48));
            }

            this.FillList(this._newDbAccess.GetResultTable(this._databaseLanguageId, args.RemainingIds, this._resultFields));
        }

        /// <summary>
        /// Runs only when the guard is 0. It binds the table and relabels columns by lowercased
        /// name under a fixed culture. The id, LDC, picture and description-id columns are hidden
        /// but stay readable through their cells for ShowAdditionalData and the exports. Unknown
        /// columns keep their own name as the header.
        /// </summary>
        private void FillList(DataTable t)
        {
            if (this._allowListSelectedItemChanged == 0)
            {
                this._allowListSelectedItemChanged--;
                this.dgvResult.DataSource = t;

                //make sure the check is not language sensitive.
                var ci = new CultureInfo(2057);

                foreach (DataGridViewColumn dataGridViewColumn in this.dgvResult.Columns)
                {
                    if (dataGridViewColumn != null)
                    {
                        switch (dataGridViewColumn.Name.ToLower(ci))
                        {
                            case "articleid":
                            case "producttext.articleid":
                            case "producttext.articleid as articleid":
                            case "articlenodeid":
                                dataGridViewColumn.HeaderText = ArticleIdColumnName;
                                dataGridViewColumn.Visible = false;
                                break;
                            case "article_descriptionid":
                                dataGridViewColumn.Visible = false;
                                break;
                            case "articlename":
                            case "producttext.articlename":
                            case "article_name":
                            case "article_articlename":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultArticleNameColumnText;
                                break;
                            case "articleno":
                            case "producttext.articleno":
                            case "article_number":
                            case "article_articlenumber":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultArticleNoColumnText;
                                break;
                            case "orderno":
                            case "producttext.orderno":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultOrderNoColumnText;
                                break;
                            case "assortment":
                            case "assortment.text":
                            case "assortmenttext":
                            case "assortment.text as assortmenttext":
                            case "group2_name":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultAssortmentColumnText;
                                break;
                            case "family":
                            case "family.text":
                            case "familytext":
                            case "family.text as familytext":
                            case "group1_name":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultFamilyColumnText;
                                break;
                            case "lampname":
                            case "lampname.text":
                            case "lampnametext":
                            case "lampname.text as lampnametext":
                            case "lamp_name":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultLampNameColumnText;
                                break;
                            case "mountingtype":
                            case "mountingtype.text":
                            case "mountingtypetext":
                            case "mountingtype.text as mountingtext":
                            case "article_mountingtype":
                            case "article_mountingtypes":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultMountingColumnText;
                                break;
                            case "article_dcmountingtype":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultMountingColumnText;
                                break;
                            case "article_ldc":
                                dataGridViewColumn.Visible = false;
                                break;
                            case "article_picture":
                                dataGridViewColumn.Visible = false;
                                break;
                            case "article_description":
                                dataGridViewColumn.HeaderText = CatalogueResource.ResultDescriptionColumnText;
                                break;
                            case "article_eangtin":
                                dataGridViewColumn.HeaderText = CatalogueResource.EanCodeCtrlText;
                                break;
                            default:
                                dataGridViewColumn.HeaderText = dataGridViewColumn.Name;
                                break;
                        }
                    }
                }

                this.SetColumnsInResult();

                // lblFound shows the current rows, then the total from the first bind after
                // LoadDatabase. Example: 12 rows out of a first result of 340 read "<FoundText1>
                // 12 <FoundText2> 340".
                int resRows = this.dgvResult.RowCount;
                if (this._foundProductCounter == -1)
                {
                    this._foundProductCounter = this.dgvResult.Rows.Count;
                }

                this.lblFound.Text = String.Format("{0} {1} {2} {3}", CatalogueResource.FoundText1.Trim(), resRows, CatalogueResource.FoundText2.Trim(), this._foundProductCounter);
                this.ShowAdditionalData(true);

                // The guard is restored before sorting, so selection changes caused by Sort reach
                // dgvResult_SelectionChanged.
                this._allowListSelectedItemChanged++;
                DataGridViewColumn sorted = this.dgvResult.Columns[CatalogueResource.constSortedColumnName];
                if (sorted != null)
                {
                    this.dgvResult.Sort(sorted, ListSortDirection.Ascending);
                }
            }
        }

        #region EventListeners

        private void tabSearch_Click(object sender, EventArgs e)
        {
            this.TabChange(Tabs.Search);
        }

        private void tabDetail_Click(object sender, EventArgs e)
        {
            this.TabChange(Tabs.Detail);
        }

        private void tabUpdate_Click(object sender, EventArgs e)
        {
            this.TabChange(Tabs.Update);
        }

        private void tabManuf_Click(object sender, EventArgs e)
        {
            this.TabChange(Tabs.Manuf);
        }

        private void btnUseArticleInDx_Click(object sender, EventArgs e)
        {
            this.SendToDiaLux();
        }

        private void btnExportLdt_Click(object sender, EventArgs e)
        {
            this.ExportSelectedLdcs();
        }

        private void ClearSearch()
        {
            // Passing -1 for both sizes asks Windows to trim this process's working set before the
            // search is reset.
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            this.m_SearchContainer.Reset();
        }

        private void btnClearSearch_Click(object sender, EventArgs e)
        {
            this.ClearSearch();
        }

        private void pbLogo_Click(object sender, EventArgs e)
        {
            this.LoadManufPage();
        }

        /// <summary>
        /// Starts Updater\CatalogueUpdater.exe below the application's startup folder, with both
        /// the database and the catalogue index URIs. It is used by the grid's download link and by
        /// the database update link.
        /// </summary>
        private void StartDatabaseUpdate(string databaseFolder, string databaseUpdateIndexUri)
        {
            var catalogueUpdateIndexUri = this._registryManager.GetCatalogueInfo().CatalogueUpdateInfo;
            var updaterArguments = this.GetUpdaterParameters(databaseFolder, databaseUpdateIndexUri, catalogueUpdateIndexUri);

            var fileName = Path.Combine(Application.StartupPath, "Updater", "CatalogueUpdater.exe");
            Processing.StartProcess(fileName, ProcessWindowStyle.Normal, updaterArguments, false);
        }

        private void StartCatalogueUpdate(string catalogueUpdateIndexUri)
        {
            try
            {
                // Takes the first registered database, after mapping through GetDatabaseInfo, for
                // its folder and passes the resource's null database index URI. Any exception,
                // including First on an empty list, is only logged.
                DatabaseInfo defaultDatabase = this._registryManager.GetCatalogueInfo().Databases.Select(this.GetDatabaseInfo).First();
                string databaseFolder = Path.GetDirectoryName(defaultDatabase.Path);
                var updaterArguments = this.GetUpdaterParameters(databaseFolder, CatalogueResource.constNullDatabaseUpdateIndexUri, catalogueUpdateIndexUri);
                
                var fileName = Path.Combine(Application.StartupPath, "Updater", "CatalogueUpdater.exe");
                Processing.StartProcess(fileName, ProcessWindowStyle.Normal, updaterArguments, false);
            }
            catch (Exception e)
            {
                CUtilities.WritePlugInErrorInformation("Catalogue.cs", "StartCatalogueUpdate", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Builds space-separated arguments, each in double quotes: executable path, "databaseLcid
        /// guiLcid" as one argument, database file, update folder, catalogue URI, database URI, an
        /// empty argument, fixed values and the error log path. Update and log folders sit in a
        /// per-manufacturer subfolder of the common application data folder.
        /// </summary>
        private string GetUpdaterParameters(string databasePath, string databaseUpdateIndexUri, string catalogueUpdateIndexUri)
        {
            var commonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var databaseUpdatePath = Path.Combine(commonApplicationDataPath, "DIALux PlugIns", this._strManufName, "Updates");
            var updatorErrorLog = Path.Combine(commonApplicationDataPath, "DIALux PlugIns", this._strManufName, "Logs", "UpdateErrors.log");

            // A path not ending in a backslash is treated as a folder and gets \Catalogue.dxb
            // appended. Example: C:\Db becomes C:\Db\Catalogue.dxb, while C:\Db\ is passed
            // unchanged.
            if (!databasePath.EndsWith("\\"))
            {
                databasePath = databasePath + "\\" + "Catalogue.dxb";
            }

            var updaterParameters = new StringBuilder();
            updaterParameters.AppendFormat("\"{0}\" ", Application.ExecutablePath);
            updaterParameters.AppendFormat("\"{0} {1}\" ", this._databaseLanguageId, this._guiLanguageId);
            updaterParameters.AppendFormat("\"{0}\" ", databasePath);
            updaterParameters.AppendFormat("\"{0}\" ", databaseUpdatePath);
            updaterParameters.AppendFormat("\"{0}\" ", catalogueUpdateIndexUri);
            updaterParameters.AppendFormat("\"{0}\" ", databaseUpdateIndexUri);
            updaterParameters.Append("\"\" ");
            updaterParameters.AppendFormat("\"{0}\" ", 3);
            updaterParameters.AppendFormat("\"{0}\" ", 0);
            updaterParameters.AppendFormat("\"{0}\" ", 1);
            updaterParameters.AppendFormat("\"{0}\" ", 1);
            updaterParameters.AppendFormat("\"{0}\" ", updatorErrorLog);
            updaterParameters.AppendFormat("\"{0}\" ", 1);
            updaterParameters.AppendFormat("\"{0}\" ", 4000);

            return updaterParameters.ToString();
        }

        /// <summary>
        /// Ctrl+double-click exports photometry for the selection when the export button is
        /// enabled. A plain double-click on a data row sends each selected row's first cell value
        /// as the article id while the send button is enabled, and stops at the first send that
        /// fails. A hit outside rows gives RowIndex -1 and does nothing.
        /// </summary>
        private void dgvResult_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                if (!this.pbExportLdt.Enabled)
                {
                    return;
                }

                this.ExportSelectedLdcs();
                return;
            }

            if (!this.pbUseArticleInDx.Enabled)
            {
                return;
            }

            if (this.dgvResult.HitTest(e.X, e.Y).RowIndex >= 0)
            {
                foreach (DataGridViewRow row in this.dgvResult.SelectedRows)
                {
                    bool sendSuccess = this._newDbAccess.SendSelectedArticleToDialux(Convert.ToInt32(row.Cells[0].Value), this._databaseLanguageId, true);
                    if (!sendSuccess)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a 2-pixel border in _colBorderColor around the clip rectangle of each paint.
        /// dlgFrontend_Move refreshes both boxes, which repaints them whole, so the clip rectangle
        /// then covers the full client area.
        /// </summary>
        private void pbPicture_Paint(object sender, PaintEventArgs e)
        {
            var ctrl = sender as Control;
            if (!ctrl.Visible)
            {
                return;
            }

            var pen = new Pen(this._colBorderColor, 2);
            Rectangle rect = e.ClipRectangle;
            rect.Width -= 1;
            rect.Height -= 1;
            e.Graphics.DrawRectangle(pen, e.ClipRectangle);
            pen.Dispose();
        }

        private void pbPicture_MouseHover(object sender, EventArgs e)
        {
            if (!(sender is PictureBox))
            {
                return;
            }

            var box = (PictureBox)sender;
            // The mouse-over colour stays until MouseLeave resets the box to transparent.
            box.BackColor = this._colButtonMouseOver;
        }

        private void pbPicture_MouseLeave(object sender, EventArgs e)
        {
            if (!(sender is PictureBox))
            {
                return;
            }

            var box = (PictureBox)sender;
            box.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Chains the tabs left to right from tabSearch. Example: tabSearch.Right 120 with a gap of
        /// 4 puts tabDetail.Left at 124, and the next tab starts 4 pixels after tabDetail.Right.
        /// </summary>
        private void SetTabPositions()
        {
            this.tabDetail.Left = this.tabSearch.Right + this._tabDistance;
            this.tabUpdate.Left = this.tabDetail.Right + this._tabDistance;
            this.tabManuf.Left = this.tabUpdate.Right + this._tabDistance;
        }

        /// <summary>
        /// Owner-draws each tab: it sizes the label to its image, repositions all tabs, draws the
        /// image and then the title chosen by the label's Name. The title position follows
        /// TextAlign and Padding and is drawn 1 pixel lower. Example: MiddleCenter, label 100x24
        /// and text 60x14 give x = 20, y = 5, drawn at y 6. Only values outside the nine alignments
        /// reach the throw.
        /// </summary>
        private void tab_Paint(object sender, PaintEventArgs e)
        {
            var label = sender as Label;
            label.Width = label.Image.Width;
            label.Height = label.Image.Height;
            this.SetTabPositions();

            //draw label
            var rect = new Rectangle(0, 0, label.Width, label.Height);
            e.Graphics.DrawImage(label.Image, rect);

            string text = string.Empty;
            string name = label.Name;
            switch (name)
            {
                case "tabSearch":
                    text = CatalogueResource.TabSearchTitle;
                    break;

                case "tabDetail":
                    text = CatalogueResource.TabDetailsTitle;
                    break;

                case "tabUpdate":
                    text = CatalogueResource.TabUpdateTitle;
                    break;

                case "tabManuf":
                    text = CatalogueResource.TabManufTitle;
                    break;
            }

            Size textSize = TextRenderer.MeasureText(text, label.Font);
            int labelTextPosX;
            int labelTextPosY;
            switch (label.TextAlign)
            {
                case ContentAlignment.TopLeft:
                    labelTextPosX = label.Padding.Left;
                    labelTextPosY = label.Padding.Top;
                    break;

                case ContentAlignment.TopCenter:
                    labelTextPosX = (rect.Width - textSize.Width) / 2;
                    labelTextPosY = label.Padding.Top;
                    break;

                case ContentAlignment.TopRight:
                    labelTextPosX = rect.Width - textSize.Width - label.Padding.Right;
                    labelTextPosY = label.Padding.Top;
                    break;

                case ContentAlignment.MiddleLeft:
                    labelTextPosX = label.Padding.Left;
                    labelTextPosY = (rect.Height - textSize.Height) / 2;
                    break;

                case ContentAlignment.MiddleCenter:
                    labelTextPosX = (rect.Width - textSize.Width) / 2;
                    labelTextPosY = (rect.Height - textSize.Height) / 2;
                    break;

                case ContentAlignment.MiddleRight:
                    labelTextPosX = rect.Width - textSize.Width - label.Padding.Right;
                    labelTextPosY = (rect.Height - textSize.Height) / 2;
                    break;

                case ContentAlignment.BottomLeft:
                    labelTextPosX = label.Padding.Left;
                    labelTextPosY = rect.Height - textSize.Height - label.Padding.Bottom;
                    break;

                case ContentAlignment.BottomCenter:
                    labelTextPosX = (rect.Width - textSize.Width) / 2;
                    labelTextPosY = rect.Height - textSize.Height - label.Padding.Bottom;
                    break;

                case ContentAlignment.BottomRight:
                    labelTextPosX = rect.Width - textSize.Width - label.Padding.Right;
                    labelTextPosY = rect.Height - textSize.Height - label.Padding.Bottom;
                    break;

                default:
                    throw new Exception(label.TextAlign.ToString());
            }

            e.Graphics.DrawString(text, label.Font, new SolidBrush(label.ForeColor), labelTextPosX, labelTextPosY + 1);
        }

        private void dgvResult_MouseEnter(object sender, EventArgs e)
        {
            // Gives the grid focus as soon as the pointer enters it, so keyboard and mouse-wheel
            // input go to it without a click.
            var dgvSender = sender as DataGridView;

            if (dgvSender != null)
            {
                dgvSender.Focus();
            }
        }

        private void dgvResult_Scroll(object sender, ScrollEventArgs e)
        {
        }

        /// <summary>
        /// Writes the rows tab-separated to the console, with a header taken from the first row's
        /// table. An empty array makes rows[0] throw IndexOutOfRangeException.
        /// </summary>
        public static void PrintTable(DataRow[] rows)
        {
            var sb = new StringBuilder();
            for (int col = 0; col < rows[0].Table.Columns.Count; col++)
            {
                sb.Append((col > 0 ? "\t" : string.Empty) + rows[0].Table.Columns[col].ColumnName);
            }

            Console.WriteLine(sb.ToString());

            foreach (DataRow row in rows)
            {
                sb = new StringBuilder();
                for (int i = 0; i < row.ItemArray.Length; i++)
                {
                    sb.Append((i > 0 ? "\t" : "") + row.ItemArray[i]);
                }

                Console.WriteLine(sb.ToString());
            }
        }

        private void dgvResult_SelectionChanged(object sender, EventArgs e)
        {
            // Ignored while FillList or an earlier call holds the guard at -1, so only user-driven
            // selection changes refresh the detail view.
            if (this._allowListSelectedItemChanged == 0)
            {
                this._allowListSelectedItemChanged--;
                this.ShowAdditionalData(false);
                this._allowListSelectedItemChanged++;
            }
        }

        private void dgvResult_Sorted(object sender, EventArgs e)
        {
            // After a sort, the grid scrolls so the first selected row becomes the top visible
            // row.
            if (this.dgvResult.RowCount > 0 && this.dgvResult.SelectedRows.Count > 0)
            {
                this.dgvResult.FirstDisplayedScrollingRowIndex = this.dgvResult.SelectedRows[0].Index;
            }
        }

        private void dlgFrontend_Move(object sender, EventArgs e)
        {
            this.pbPicture.Refresh();
            this.pbLDC.Refresh();
        }

        private void ExportSelectedLdcs()
        {
            // More than 10 selected rows need a Yes to go on. The dialog opens at the Desktop when
            // it has no folder, but a folder confirmed earlier in this session takes precedence.
            // On OK the article ids of the selected rows are exported, rows whose id does not
            // parse are skipped, and the dialog's format and rotate choice are passed along.
            if (this.dgvResult.SelectedRows.Count > 10)
            {
                DialogResult result = MessageBox.Show(
                    CatalogueResource.WarningExportLdc,
                    CatalogueResource.WarningTitleExportLdc,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result != DialogResult.Yes)
                {
                    return;
                }
            }

            if (this._photometricFolderBrowser == null)
            {
                this._photometricFolderBrowser = new PhotometricFolderBrowser();
            }

            var ldtExporter = new PhotometryExporter(this._databasePath);

            this._photometricFolderBrowser.AllowFolderCreation = true;
            this._photometricFolderBrowser.CancelText = CatalogueResource.Cancel;
            this._photometricFolderBrowser.ExportFormatText = CatalogueResource.PhotometryExportLabelFormat;
            this._photometricFolderBrowser.NoConvTex = CatalogueResource.PhotometryExportLabelOriginal;
            this._photometricFolderBrowser.OKText = CatalogueResource.OK;
            this._photometricFolderBrowser.TitleText = CatalogueResource.PhotometryExportTitle;

            if (string.IsNullOrEmpty(this._photometricFolderBrowser.FolderPath))
            {
                if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)))
                {
                    this._photometricFolderBrowser.InitialFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }
            }

            if (this._ldtTempPath != string.Empty)
            {
                this._photometricFolderBrowser.InitialFolder = this._ldtTempPath;
            }

            if (this._photometricFolderBrowser.ShowDialog() == DialogResult.OK)
            {
                this._photometricFolderBrowser.InitialFolder = this._photometricFolderBrowser.FolderPath;
                this._ldtTempPath = this._photometricFolderBrowser.FolderPath;
                this.Cursor = Cursors.WaitCursor;
                this.Refresh();
                var selectedArticles = new List<int>();

                foreach (DataGridViewRow row in this.dgvResult.SelectedRows)
                {
                    int id;
                    if (Int32.TryParse(row.Cells[ArticleIdColumnName].Value.ToString(), out id))
                    {
                        selectedArticles.Add(id);
                    }
                }

                ldtExporter.ExportPhotometries(selectedArticles, 0, this._photometricFolderBrowser.FolderPath, CatalogueResource.constManufName, this._photometricFolderBrowser.PhotometryType, rotateIES: this._photometricFolderBrowser.RotateBy90);
                this.Cursor = Cursors.Default;
            }
        }

        private void SendToDiaLux()
        {
            // The send starts without asking unless more than 10 rows are selected. Each row's
            // first cell value is sent as the article id, and the loop stops at the first send
            // that fails.
            DialogResult result = DialogResult.Yes;

            if (this.dgvResult.SelectedRows.Count > 10)
            {
                result = MessageBox.Show(
                    CatalogueResource.AddToDXWarningMessage.Replace(@"\n", "\n"),
                    CatalogueResource.AddToDXWarningTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
            }

            if (result == DialogResult.Yes)
            {
                foreach (DataGridViewRow row in this.dgvResult.SelectedRows)
                {
                    bool sendSuccess = this._newDbAccess.SendSelectedArticleToDialux(Convert.ToInt32(row.Cells[0].Value), this._databaseLanguageId, true);
                    if (!sendSuccess)
                    {
                        break;
                    }
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Builds one PDF from up to 10 selected articles and asks first when more than 10 are
        /// selected. Each file gets a free name in the temp PDF folder and is recorded for deletion
        /// on close. The resource font is set only when it is not Simsun and the GUI LCID is not
        /// 1055. The finally block restores the cursor and closes the DBA connection, also after
        /// the early return when the first article is null.
        /// </summary>
        private void CreatePdfDocument(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            DBA dba = this._newDbAccess.Dba;
            if (dba == null || this.dgvResult == null || this.dgvResult.SelectedRows.Count == 0)
            {
                this.Cursor = Cursors.Default;
                return;
            }

            if (this.dgvResult.SelectedRows.Count > 10)
            {
                DialogResult result = MessageBox.Show(
                     CatalogueResource.PdfExportToManyMessage,
                    CatalogueResource.PdfExportToManyTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk);

                if (result != DialogResult.Yes)
                {
                    this.Cursor = Cursors.Default;
                    return;
                }
            }

            DataGridViewSelectedRowCollection chosenOnes = this.dgvResult.SelectedRows;

            try
            {
                dba.OpenDBConnection();
                var lums = new List<Structure.Article>();
                foreach (DataGridViewRow row in chosenOnes)
                {
                    int articleId = Convert.ToInt32(row.Cells[ArticleIdColumnName].Value);
                    Structure.Article lum = dba.GetLuminaireUsingFileCache(articleId, 0);
                    // The count check comes after the fetch, so an 11th article may be loaded, but
                    // it is never added.
                    if (lums.Count >= 10)
                    {
                        break;
                    }

                    lums.Add(lum);
                }

                PdfStandardDocument.ManuInfoFallback manuInfo = this.GetPdfManuFallbackInfo();
                // At least one row is selected at this point, so lums has an element; a null first
                // luminaire ends the method without a file.
                if (lums[0] == null)
                {
                    return;
                }

                string path = this.GetTmpPdfPath();

                if (this._pdfFiles == null)
                {
                    this._pdfFiles = new List<string>();
                }

                this._pdfFiles.Add(path);

                PdfStandardDocument.IPdfCreator pdfCreator = new StandardPdf(CatalogueResource.PdfIgnoreLampRule,CatalogueResource.PdfIgnoreLampRuleLogic,  CatalogueResource.PdfIgnoreGroupName,CatalogueResource.PdfExludeGroupName, CatalogueResource.PdfIgnoreLampDataRuleGroups,CatalogueResource.PdfIgnoreLampDataRuleExcludeGroups);
                pdfCreator.Translation = this.GetPdfTranslations();
                if ( !CatalogueResource.PdfFont.Equals("Simsun") && this._guiLanguageId != 1055)
                {
                    pdfCreator.Font = CatalogueResource.PdfFont;
                }

                pdfCreator.CreatePdf(lums, this._guiLanguageId, dba, path, manuInfo);
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    CatalogueResource.ExceptionCreatePDFFile,
                    CatalogueResource.ExceptionTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                var logger = new CUtilitiesLogger("PDF Log");
                logger.Error(string.Format("Failed to create PDF file {0} {1} {2}", exception.Message, Environment.NewLine, exception.StackTrace));
            }
            finally
            {
                this.Cursor = Cursors.Default;
                dba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fallback manufacturer block for the PDF: mail, website, address, name, description and
        /// the SVG logo, all taken from resources.
        /// </summary>
        private PdfStandardDocument.ManuInfoFallback GetPdfManuFallbackInfo()
        {
            var manuInfo = new PdfStandardDocument.ManuInfoFallback();
            manuInfo.Mail = CatalogueResource.constManufMail;
            manuInfo.Url = CatalogueResource.constManufWebsite;
            Image tmpLogo = CatalogueResource.pdfLogo;
            manuInfo.Logo = CatalogueResource.svgPdfLogo;

            manuInfo.Adress = CatalogueResource.PdfManuAdressFallback;
            manuInfo.Name = CatalogueResource.PdfManuNameFallback;
            manuInfo.Description = CatalogueResource.PdfManuDescriptionFallback;
            return manuInfo;
        }

        private PdfStandardDocument.Translation GetPdfTranslations()
        {
            return new PdfStandardDocument.Translation
            {
                Dimension = CatalogueResource.Dimension,
                ErrorPdfIsOpen = CatalogueResource.ErrorPdfIsOpen,
                NoticeCreatedByDial = CatalogueResource.NoticeCreatedByDial,
                NoticeDescription = CatalogueResource.NoticeDescription,
                NoticeDesignSpecification = CatalogueResource.NoticeDesignSpecification,
                NoticeEquipment = CatalogueResource.NoticeEquipment,
                NoticeLdcPart = CatalogueResource.NoticeLdcPart,
                PdfEquipmentSingleHeadline = CatalogueResource.PdfEquipmentSingleHeadline,
                PdfEquipmentMultiHeadline = CatalogueResource.PdfEquipmentMultiHeadline
            };
        }

        /// <summary>
        /// Runs at load. It deletes each file in the temp PDF folder whose path contains both the
        /// manufacturer name and ".pdf", which covers names made by GetTmpPdfPath in earlier
        /// sessions.
        /// </summary>
        private void DeleteOldPdfFiles()
        {
            string pathToFolder = GetPathToPdfFolder();
            
            if (!Directory.Exists(pathToFolder))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(pathToFolder))
            {
                if (file.Contains(CatalogueResource.constManufName) && file.Contains(".pdf"))
                {
                    EcrionTools.DeleteFileSafe(file);
                }
            }
        }

        /// <summary>
        /// This function will create the folder in %TEMP% if neccessary
        /// </summary>
        private static string GetPathToPdfFolder()
        {
            // Creates the output folder under the user's temp path when it is missing, so callers
            // can write to the returned path directly.
            var retVal = Path.GetTempPath();
            retVal = Path.Combine(retVal, CatalogueResource.constNamePdfOutputDirectory);
            if (!Directory.Exists(retVal))
            {
                Directory.CreateDirectory(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Tries Name.pdf first, then Name (2).pdf, Name (3).pdf and so on, until no such file
        /// exists. i goes from 0 straight to 2 after the first try, so a "(1)" name is never
        /// produced.
        /// </summary>
        private string GetTmpPdfPath()
        {
            string pathToPdfFolder = GetPathToPdfFolder();

            var i = 0;
            string path;
            do
            {
                if (i > 0)
                {
                    path = CatalogueResource.constManufName + " (" + i + ")" + ".pdf";
                }
                else
                {
                    path = CatalogueResource.constManufName + ".pdf";
                }

                path = Path.Combine(pathToPdfFolder, path);
                if (i == 0)
                {
                    i = 1;
                }

                i++;
            }
            while (System.IO.File.Exists(path));

            return path;
        }

        /// <summary>
        /// When true, it posts a UI update with BeginInvoke that stops CheckUpdateTimer and shows
        /// the update link and pbNewUpdate at the right edge of the update tab, centred vertically.
        /// Example: tab at x 300, width 100 and sign width 16 give x = 382. False or null only
        /// hides the link.
        /// </summary>
        private void OnUpdateAvailable(Boolean? updateAvailable)
        {
            try
            {
                if (updateAvailable.HasValue && updateAvailable.Value)
                {
                    MethodInvoker showUpdateSign = () =>
                    {
                        this.CheckUpdateTimer.Enabled = false;
                        var signLocation = new Point
                        {
                            X = this.tabUpdate.Location.X + this.tabUpdate.Width - this.pbNewUpdate.Width - 2,
                            Y = this.tabUpdate.Location.Y + ((this.tabUpdate.Height - this.pbNewUpdate.Height) / 2)
                        };
                        this.pbNewUpdate.Location = signLocation;
                        this.pbNewUpdate.Visible = true;
                        this.lblUpdateAll.Visible = true;
                        this.UpdateToolTip.SetToolTip(this.pbNewUpdate, CatalogueResource.UpdateAvailable);
                    };

                    this.BeginInvoke(showUpdateSign);
                }
                else
                {
                    MethodInvoker hideUpdateLink = () =>
                    {
                        this.lblUpdateAll.Visible = false;
                    };
                    this.BeginInvoke(hideUpdateLink);
                }
            }
            catch (Exception e)
            {
                CUtilities.WritePlugInErrorInformation(e.Source, e.TargetSite.ToString(), "OnUpdateAvailable failed ", e.StackTrace);
            }
        }

        /// <summary>
        /// Maps a registry entry to display info through its open DBA. The name is the label's
        /// display name in the GUI language, then in language 0, then the manufacturer name.
        /// DBTimeStamp is read as UTC ticks. A missing label or any error while reading it gives
        /// the default info; the timestamp read sits outside the try.
        /// </summary>
        private DatabaseInfo GetDatabaseInfo(RegistryDatabaseInfo databaseInfo)
        {
            var updateUri = databaseInfo.DatabaseUpdateIndex;
            DBA dba = this._dbas[databaseInfo.Label];

            var dbTimeStamp = Convert.ToInt64(dba.GetDatabaseStatus("DBTimeStamp", false));

            try
            {
                var dbLabel = dba.GetDatabaseLabel(false);
                if (dbLabel == null)
                {
                    return this.GetDefaultDatabaseInfo(databaseInfo);
                }

                string displayName = dbLabel.GetDisplayName(this._guiLanguageId);
                if (string.IsNullOrWhiteSpace(displayName))
                {
                    displayName = dbLabel.GetDisplayName(0);
                }

                if (string.IsNullOrWhiteSpace(displayName))
                {
                    displayName = CatalogueResource.constManufName;
                }

                var retVal = new DatabaseInfo
                {
                    Path = dba.PathToDatabaseFile,
                    Name = displayName,
                    Date = new DateTime(dbTimeStamp, DateTimeKind.Utc),
                    Label = dbLabel.InternalName,
                    UpdateIndexUrl = updateUri
                };

                return retVal;
            }
            catch (Exception e)
            {
                CUtilities.WritePlugInErrorInformation(e.Source, e.TargetSite.ToString(), "Cannot load database label. Path: " + dba.PathToDatabaseFile + "\r\nMessage: " + e.Message, e.StackTrace);
                return this.GetDefaultDatabaseInfo(databaseInfo);
            }
        }

        /// <summary>
        /// The "default" label in any casing shows the manufacturer name; other labels show
        /// "[Unknown (label)]". The returned Label is always "default".
        /// </summary>
        private DatabaseInfo GetDefaultDatabaseInfo(RegistryDatabaseInfo databaseInfo)
        {
            var updateUri = databaseInfo.DatabaseUpdateIndex;
            DBA dba = this._dbas[databaseInfo.Label];
            var dbTimeStamp = Convert.ToInt64(dba.GetDatabaseStatus("DBTimeStamp", false));

            string dbName = databaseInfo.Label.ToLower() == "default" ? CatalogueResource.constManufName : "[Unknown (" + databaseInfo.Label + ")]";
            var retVal = new DatabaseInfo
            {
                Label = "default",
                Path = dba.PathToDatabaseFile,
                Name = dbName,
                Date = new DateTime(dbTimeStamp, DateTimeKind.Utc),
                UpdateIndexUrl = updateUri
            };

            return retVal;
        }

        /// <summary>
        /// Stub rows come from local data only, with no network access, so Catalogue_Load can fill
        /// the grid at once.
        /// </summary>
        private List<object[]> GetStubDataTableContent()
        {
            List<object[]> stupRows = this._registryManager.GetCatalogueInfo().Databases.Select(this.GetDatabaseInfo).Select(this.GeDatabaseDataRowInfo).ToList();
            return stupRows;
        }

        /// <summary>
        /// One networked lookup per registered database; it runs on the worker task from
        /// FirstCheckForUpdates.
        /// </summary>
        private List<object[]> GetUpdatesDataTableContent()
        {
            List<object[]> rows = this._registryManager.GetCatalogueInfo().Databases.Select(this.GetDatabaseInfo).Select(this.GetUpdateInfoDataRowInfo).ToList();
            return rows;
        }

        /// <summary>
        /// Row layout for the update grid: name, local date, update flag, size, column-4 text,
        /// folder and index URL. Stub rows have false, "-" and nulls in 5 and 6, which
        /// FirstCheckForUpdates and dgvUpdate_CellContentClick treat as "no update".
        /// </summary>
        private object[] GeDatabaseDataRowInfo(DatabaseInfo databaseInfo)
        {
            object[] retVal = new object[7];
            retVal[0] = databaseInfo.Name;
            retVal[1] = databaseInfo.Date.ToLocalTime();
            retVal[2] = false;
            retVal[3] = "-";
            retVal[4] = "-";
            retVal[5] = null;
            retVal[6] = null;
            return retVal;
        }

        private object[] GetUpdateInfoDataRowInfo(DatabaseInfo databaseInfo)
        {
            try
            {
                // Asks the downloaded index for the updates relevant to this product version and
                // this database's date ticks. Any other result type, or any exception, gives a
                // stub row.
                var databaseUpdateIndex = this.GetUpdateIndexFromUri(databaseInfo.UpdateIndexUrl);
                var updateInformation = databaseUpdateIndex.RelevantUpdates(Application.ProductVersion, databaseInfo.Date.Ticks) as CatalogueDatabaseUpdateInformation;

                if (updateInformation == null)
                {
                    return this.GeDatabaseDataRowInfo(databaseInfo);
                }

                // Total size in whole MiB by integer division. Example: 5,767,168 bytes give 5,
                // and anything under 1,048,576 bytes gives 0.
                long updateSize = updateInformation.UpdateFiles.Sum(x => x.OriginFileSize) / 1024 / 1024;


                object[] retVal = new object[7];
                retVal[0] = databaseInfo.Name;
                retVal[1] = databaseInfo.Date.ToLocalTime();
                retVal[2] = true;
                retVal[3] = updateSize;
                retVal[4] = CatalogueResource.Download;
                retVal[5] = Path.GetDirectoryName(databaseInfo.Path);
                retVal[6] = databaseInfo.UpdateIndexUrl;
                return retVal;
            }
            catch (Exception)
            {
                return this.GeDatabaseDataRowInfo(databaseInfo);
            }


        }

        private CatalogueUpdateReleaseInformation GetUpdateReleaseInformationFromUri(string uri)
        {
            // Downloads the whole resource synchronously with WebClient and deserializes it. A
            // payload of another type makes the cast throw InvalidCastException.
            var client = new WebClient();
            byte[] catalogueUpdateStream = client.DownloadData(uri);
            object catalogueUpdateIndex = DataStreamUtilities.Deserialize(catalogueUpdateStream);
            return (CatalogueUpdateReleaseInformation)catalogueUpdateIndex;
        }

        private CatalogueDatabaseUpdateIndex GetUpdateIndexFromUri(string uri)
        {
            var client = new WebClient();
            byte[] catalogueUpdateStream = client.DownloadData(uri);
            object catalogueUpdateIndex = DataStreamUtilities.Deserialize(catalogueUpdateStream);
            return (CatalogueDatabaseUpdateIndex)catalogueUpdateIndex;
        }


        private void dgvUpdate_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

            // Only clicks in column 4 count. Rows without a folder or URL in columns 5 and 6, such
            // as stub rows, do nothing.
            if (e.ColumnIndex == 4)
            {
                string databaseFolder = this.dgvUpdate.Rows[e.RowIndex].Cells[5].Value as string;
                string databaseUpdateIndexUri = this.dgvUpdate.Rows[e.RowIndex].Cells[6].Value as string;
                if (databaseUpdateIndexUri == null || databaseFolder == null)
                {
                    return;
                }

                this.StartDatabaseUpdate(databaseFolder, databaseUpdateIndexUri);
            }
        }

        private void lblCatalogueUpdateLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            string catalogueUpdateIndexUri = this._registryManager.GetCatalogueInfo().CatalogueUpdateInfo;
            this.StartCatalogueUpdate(catalogueUpdateIndexUri);

        }

        /// <summary>
        /// Marshals to the UI thread when needed. With a catalogue update available, the database
        /// grid is greyed and disabled; without one, it is enabled with the default colour.
        /// </summary>
        private void SetCatalogueUpdateAvailable(Boolean isAvailable)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<Boolean>(this.SetCatalogueUpdateAvailable), isAvailable);
                return;
            }

            if (isAvailable)
            {
                this.lblCatalogueUpdateLink.Text = CatalogueResource.CatalogueDownload;
                this.lblCatalogueUpdateLink.Enabled = true;
                this.dgvUpdate.ForeColor = Color.Silver;
                this.dgvUpdate.Enabled = false;
            }
            else
            {
                this.lblCatalogueUpdateLink.Text = CatalogueResource.NoUpdateAvailable;
                this.lblCatalogueUpdateLink.Enabled = false;
                this.dgvUpdate.ForeColor = Control.DefaultForeColor;
                this.dgvUpdate.Enabled = true;
            }
        }

        /// <summary>
        /// Available: the link is enabled and the grid is enabled but drawn in silver. Not
        /// available: the grid is disabled. Because this runs after SetCatalogueUpdateAvailable,
        /// its call sets the grid's final Enabled state.
        /// </summary>
        private void SetDatabaseUpdateAvailable(Boolean isAvailable)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<Boolean>(this.SetDatabaseUpdateAvailable), isAvailable);
                return;
            }

            if (isAvailable)
            {
                this.lblDatabaseUpdateLink.Text = CatalogueResource.CatalogueDownload;
                this.lblDatabaseUpdateLink.Enabled = true;
                this.dgvUpdate.ForeColor = Color.Silver;
                this.dgvUpdate.Enabled = true;
            }
            else
            {
                this.lblDatabaseUpdateLink.Text = CatalogueResource.NoUpdateAvailable;
                this.lblDatabaseUpdateLink.Enabled = false;
                this.dgvUpdate.ForeColor = Control.DefaultForeColor;
                this.dgvUpdate.Enabled = false;
            }
        }

        private void SetCatalogueUpdateError()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.SetCatalogueUpdateError));
                return;
            }

            this.lblCatalogueUpdateLink.Text = CatalogueResource.CatalogueUpdateError;
            this.lblCatalogueUpdateLink.Enabled = false;
            this.dgvUpdate.ForeColor = Control.DefaultForeColor;
            this.dgvUpdate.Enabled = true;
        }

        private void lblUpdateAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This process's arguments, without the executable, are joined for the updater.
            // Aggregate starts from the first argument unquoted and quotes each later one, so a
            // and b become a "b".
            var startupArguments = Environment.GetCommandLineArgs().Skip(1);
            var startArgs = startupArguments.Any() ? startupArguments.Aggregate((cur, nxt) => cur + string.Format(" \"{0}\"", nxt)) : string.Empty;

            var registryCatalogueInfo = this._registryManager.GetCatalogueInfo();
            // The Select is lazy, so GetDatabaseInfo runs only when the sequence is enumerated.
            // Each update folder is "Update" next to the database file, or under _databasePath
            // when GetDirectoryName returns null.
            var registryDatabaseInfo = registryCatalogueInfo.Databases.Select(x =>
                                                                                  {
                                                                                      var dbInfo = this.GetDatabaseInfo(x);
                                                                                      return new DatabaseUpdateInformation
                                                                                          {
                                                                                              CatalogueDatabaseUpdateIndexUrl = dbInfo.UpdateIndexUrl,
                                                                                              DatabasePath = this._dbas[x.Label].PathToDatabaseFile,
                                                                                              UpdateLabel = dbInfo.Name,
                                                                                              UpdateFolderPath = Path.Combine(Path.GetDirectoryName(this._dbas[x.Label].PathToDatabaseFile) ?? this._databasePath, "Update")
                                                                                          };
                                                                                  });

            var updateInformation = new Dial.Catalogues.Updater.Xml.UpdateInformation
            {
                CatalogueExecutablePath = Assembly.GetExecutingAssembly().Location,
                CatalogueStartupArguments = startArgs,
                CatalogueUpdateInformationUrl = registryCatalogueInfo.CatalogueUpdateInfo,
                DatabaseUpdateInformation = registryDatabaseInfo,
                ErrorLogPath = Path.Combine(Path.GetTempPath(), CatalogueResource.constManufName, "Update", "Error.log")
            };
            // Writes the XML description to a temp file and starts the updater with -xml and that
            // file. WaitForExit blocks the UI thread until the updater ends, and the file is
            // deleted afterwards.
            var updateXmlBuiilder = new UpdateXmlBuilder(updateInformation);
            var updateSetupFileName = Path.Combine(Path.GetTempPath(), CatalogueResource.constManufName + "_UpdateInfo.xml");
            updateXmlBuiilder.Create(updateSetupFileName);

            var updaterProcess = new Process {StartInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Updater", "CatalogueUpdater.exe"), string.Format("-xml \"{0}\"", updateSetupFileName))};
            updaterProcess.Start();
            updaterProcess.WaitForExit();
            System.IO.File.Delete(updateSetupFileName);
        }


        private void btnExit_Click(object sender, EventArgs e)
        {
            this.CloseApplication();
        }

        private void lblDatabaseUpdateLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Updates only the first registered database and passes its raw registry path.
            // GetUpdaterParameters treats that path as a folder unless it ends in a backslash.
            string databaseFolder = this._registryManager.GetCatalogueInfo().Databases[0].DatabasePath;
            string updateUri = this._registryManager.GetCatalogueInfo().Databases[0].DatabaseUpdateIndex;
            this.StartDatabaseUpdate(databaseFolder, updateUri);
        }

        #endregion EventListeners

        #endregion Functions
    }
}
