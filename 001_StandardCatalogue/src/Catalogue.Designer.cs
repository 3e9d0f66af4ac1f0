#pragma warning disable 1591 // missing xml comments

using System;
using System.Runtime.InteropServices;

namespace StandardCatalogue
{
    partial class Catalogue
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr procHandle, Int32 min, Int32 max);
        #region Members

        private System.Windows.Forms.Panel panSearch;

        private System.Windows.Forms.PictureBox pbLogo;
        
        private System.Windows.Forms.Label lblDetail;

        private System.Windows.Forms.Panel panUpdate;

        /// <summary>
        /// The panel shown when manufacturer tab is selected
        /// </summary>
        private System.Windows.Forms.Panel panManuf;

        private System.Windows.Forms.PictureBox pbManufPic;

        /// <summary>
        /// Shows the amount of found products
        /// </summary>
        private System.Windows.Forms.Label lblFound;

        private System.Windows.Forms.Label tabManuf;

        private System.Windows.Forms.Label tabDetail;

        private System.Windows.Forms.Label tabUpdate;

        /// <summary>
        /// Shows the image of the chosen lamp
        /// </summary>
        private System.Windows.Forms.PictureBox pbPicture;

        private System.Windows.Forms.ToolTip ttToolTips;

        /// <summary>
        /// Shows the light distribution curve of the selected lamp.
        /// </summary>
        private System.Windows.Forms.PictureBox pbLDC;

        private System.Windows.Forms.DataGridView dgvResult;

        /// <summary>
        /// By this container the search boxes are shown and set up.
        /// </summary>
        private NewDatabaseSupport.SearchContainer m_SearchContainer;

        private System.Windows.Forms.Label label5;

        private System.Windows.Forms.Label label4;

        private System.Windows.Forms.Label label3;

        private System.Windows.Forms.Label label2;

        private System.Windows.Forms.Label label1;

        private System.Windows.Forms.ProgressBar progressBar1;

        private NewDatabaseSupport.SearchBox searchBox1;

        private NewDatabaseSupport.SearchBox searchBox2;

        private NewDatabaseSupport.SearchBox searchBox3;

        private NewDatabaseSupport.SearchBox searchBox4;

        private NewDatabaseSupport.SearchBox searchBox5;

        private System.Windows.Forms.FolderBrowserDialog ldtFolderBrowser;

        private ModelText.ModelEditControl.ScrollableControl htmlDetailText;
        
        private System.Windows.Forms.PictureBox pbNewUpdate;

        private System.Windows.Forms.ToolTip UpdateToolTip;

        private System.Windows.Forms.Timer CheckUpdateTimer;

        private System.Windows.Forms.DataGridView dgvUpdate;

        private System.Windows.Forms.Panel panel1;

        private System.Windows.Forms.LinkLabel lblCatalogueUpdateLink;

        private System.Windows.Forms.Label lblCatalogueUpdate;

        private System.Windows.Forms.DataGridViewTextBoxColumn colDatabase;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDatabaseDate;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colUpdateAvailable;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDownloadSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDownload;

        private System.Windows.Forms.DataGridViewTextBoxColumn DatabaseLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn DownloadLink;

        private System.Windows.Forms.LinkLabel lblUpdateAll;

        private System.Windows.Forms.Label tabSearch;

        private System.Windows.Forms.RichTextBox rtbDetail;

        private System.Windows.Forms.LinkLabel lblDatabaseUpdateLink;

        private System.Windows.Forms.Label lblDatabaseUpdate;

        private System.Windows.Forms.PictureBox pbClearSearch;

        private System.Windows.Forms.PictureBox pbExportLdt;

        private System.Windows.Forms.PictureBox pbUseArticleInDx;

        private System.Windows.Forms.PictureBox pbPdfCreator;

        #endregion Members

        #region Windows Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Catalogue));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panSearch = new System.Windows.Forms.Panel();
            this.pbLDC = new System.Windows.Forms.PictureBox();
            this.pbPicture = new System.Windows.Forms.PictureBox();
            this.lblFound = new System.Windows.Forms.Label();
            this.dgvResult = new System.Windows.Forms.DataGridView();
            this.m_SearchContainer = new NewDatabaseSupport.SearchContainer();
            this.searchBox1 = new NewDatabaseSupport.SearchBox();
            this.searchBox2 = new NewDatabaseSupport.SearchBox();
            this.searchBox3 = new NewDatabaseSupport.SearchBox();
            this.searchBox4 = new NewDatabaseSupport.SearchBox();
            this.searchBox5 = new NewDatabaseSupport.SearchBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.htmlDetailText = new ModelText.ModelEditControl.ScrollableControl();
            this.rtbDetail = new System.Windows.Forms.RichTextBox();
            this.pbLogo = new System.Windows.Forms.PictureBox();
            this.lblDetail = new System.Windows.Forms.Label();
            this.panUpdate = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblDatabaseUpdateLink = new System.Windows.Forms.LinkLabel();
            this.lblDatabaseUpdate = new System.Windows.Forms.Label();
            this.lblUpdateAll = new System.Windows.Forms.LinkLabel();
            this.lblCatalogueUpdateLink = new System.Windows.Forms.LinkLabel();
            this.lblCatalogueUpdate = new System.Windows.Forms.Label();
            this.dgvUpdate = new System.Windows.Forms.DataGridView();
            this.colDatabase = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDatabaseDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUpdateAvailable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colDownloadSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDownload = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DatabaseLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DownloadLink = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panManuf = new System.Windows.Forms.Panel();
            this.pbManufPic = new System.Windows.Forms.PictureBox();
            this.tabManuf = new System.Windows.Forms.Label();
            this.tabDetail = new System.Windows.Forms.Label();
            this.tabUpdate = new System.Windows.Forms.Label();
            this.ttToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.ldtFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.pbNewUpdate = new System.Windows.Forms.PictureBox();
            this.UpdateToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.CheckUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.tabSearch = new System.Windows.Forms.Label();
            this.pbClearSearch = new System.Windows.Forms.PictureBox();
            this.pbPdfCreator = new System.Windows.Forms.PictureBox();
            this.pbUseArticleInDx = new System.Windows.Forms.PictureBox();
            this.pbExportLdt = new System.Windows.Forms.PictureBox();
            this.panSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLDC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).BeginInit();
            this.m_SearchContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.panUpdate.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUpdate)).BeginInit();
            this.panManuf.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbManufPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbNewUpdate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbClearSearch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPdfCreator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUseArticleInDx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbExportLdt)).BeginInit();
            this.SuspendLayout();
            // 
            // panSearch
            // 
            this.panSearch.BackColor = System.Drawing.Color.Transparent;
            this.panSearch.BackgroundImage = global::StandardCatalogue.CatalogueResource.PanelBack;
            resources.ApplyResources(this.panSearch, "panSearch");
            this.panSearch.Controls.Add(this.pbLDC);
            this.panSearch.Controls.Add(this.pbPicture);
            this.panSearch.Controls.Add(this.lblFound);
            this.panSearch.Controls.Add(this.pbExportLdt);
            this.panSearch.Controls.Add(this.dgvResult);
            this.panSearch.Controls.Add(this.pbUseArticleInDx);
            this.panSearch.Controls.Add(this.pbPdfCreator);
            this.panSearch.Controls.Add(this.m_SearchContainer);
            this.panSearch.Controls.Add(this.htmlDetailText);
            this.panSearch.Controls.Add(this.rtbDetail);
            this.panSearch.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.panSearch.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panSearch.Name = "panSearch";
            // 
            // pbLDC
            // 
            resources.ApplyResources(this.pbLDC, "pbLDC");
            this.pbLDC.Name = "pbLDC";
            this.pbLDC.TabStop = false;
            this.pbLDC.Paint += new System.Windows.Forms.PaintEventHandler(this.pbPicture_Paint);
            // 
            // pbPicture
            // 
            resources.ApplyResources(this.pbPicture, "pbPicture");
            this.pbPicture.Name = "pbPicture";
            this.pbPicture.TabStop = false;
            this.pbPicture.Paint += new System.Windows.Forms.PaintEventHandler(this.pbPicture_Paint);
            // 
            // lblFound
            // 
            resources.ApplyResources(this.lblFound, "lblFound");
            this.lblFound.ForeColor = System.Drawing.Color.Black;
            this.lblFound.Name = "lblFound";
            // 
            // dgvResult
            // 
            this.dgvResult.AllowUserToAddRows = false;
            this.dgvResult.AllowUserToDeleteRows = false;
            this.dgvResult.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Yellow;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            this.dgvResult.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvResult.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvResult.BackgroundColor = System.Drawing.Color.White;
            this.dgvResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvResult.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            resources.ApplyResources(this.dgvResult, "dgvResult");
            this.dgvResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Yellow;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvResult.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvResult.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dgvResult.Name = "dgvResult";
            this.dgvResult.ReadOnly = true;
            this.dgvResult.RowHeadersVisible = false;
            this.dgvResult.RowTemplate.Height = 18;
            this.dgvResult.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvResult.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvResult.ShowCellErrors = false;
            this.dgvResult.ShowCellToolTips = false;
            this.dgvResult.ShowEditingIcon = false;
            this.dgvResult.ShowRowErrors = false;
            this.dgvResult.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dgvResult_Scroll);
            this.dgvResult.Sorted += new System.EventHandler(this.dgvResult_Sorted);
            this.dgvResult.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dgvResult_MouseDoubleClick);
            this.dgvResult.MouseEnter += new System.EventHandler(this.dgvResult_MouseEnter);
            // 
            // m_SearchContainer
            // 
            this.m_SearchContainer.Controls.Add(this.pbClearSearch);
            this.m_SearchContainer.Controls.Add(this.searchBox1);
            this.m_SearchContainer.Controls.Add(this.searchBox2);
            this.m_SearchContainer.Controls.Add(this.searchBox3);
            this.m_SearchContainer.Controls.Add(this.searchBox4);
            this.m_SearchContainer.Controls.Add(this.searchBox5);
            this.m_SearchContainer.Controls.Add(this.progressBar1);
            this.m_SearchContainer.Controls.Add(this.label5);
            this.m_SearchContainer.Controls.Add(this.label3);
            this.m_SearchContainer.Controls.Add(this.label4);
            this.m_SearchContainer.Controls.Add(this.label2);
            this.m_SearchContainer.Controls.Add(this.label1);
            resources.ApplyResources(this.m_SearchContainer, "m_SearchContainer");
            this.m_SearchContainer.Name = "m_SearchContainer";
            this.m_SearchContainer.SearchTable = null;
            this.m_SearchContainer.SelectionChanged += new NewDatabaseSupport.SearchContainer.SelectionChangedHandler(this.m_SearchContainer_SelectionChanged);
            // 
            // searchBox1
            // 
            this.searchBox1.Category = SearchTableWorksEnums.SearchCategories.ArticleName;
            this.searchBox1.CategoryType = SearchTableWorksEnums.CategoryType.Print;
            this.searchBox1.FormattingEnabled = true;
            this.searchBox1.IsSelected = false;
            resources.ApplyResources(this.searchBox1, "searchBox1");
            this.searchBox1.Name = "searchBox1";
            this.searchBox1.ProductPart = SearchTableWorksEnums.ProductParts.DX_Article;
            // 
            // searchBox2
            // 
            this.searchBox2.Category = SearchTableWorksEnums.SearchCategories.Assortment;
            this.searchBox2.CategoryType = SearchTableWorksEnums.CategoryType.Print;
            this.searchBox2.FormattingEnabled = true;
            this.searchBox2.IsSelected = false;
            resources.ApplyResources(this.searchBox2, "searchBox2");
            this.searchBox2.Name = "searchBox2";
            this.searchBox2.ProductPart = SearchTableWorksEnums.ProductParts.General;
            // 
            // searchBox3
            // 
            this.searchBox3.Category = SearchTableWorksEnums.SearchCategories.ArticleName;
            this.searchBox3.CategoryType = SearchTableWorksEnums.CategoryType.Print;
            this.searchBox3.FormattingEnabled = true;
            this.searchBox3.IsSelected = false;
            resources.ApplyResources(this.searchBox3, "searchBox3");
            this.searchBox3.Name = "searchBox3";
            this.searchBox3.ProductPart = SearchTableWorksEnums.ProductParts.Article;
            // 
            // searchBox4
            // 
            this.searchBox4.Category = SearchTableWorksEnums.SearchCategories.LampFlux;
            this.searchBox4.CategoryType = SearchTableWorksEnums.CategoryType.Numeric;
            this.searchBox4.FormattingEnabled = true;
            this.searchBox4.IsSelected = false;
            resources.ApplyResources(this.searchBox4, "searchBox4");
            this.searchBox4.Name = "searchBox4";
            this.searchBox4.ProductPart = SearchTableWorksEnums.ProductParts.General;
            // 
            // searchBox5
            // 
            this.searchBox5.Category = SearchTableWorksEnums.SearchCategories.OrderCode;
            this.searchBox5.CategoryType = SearchTableWorksEnums.CategoryType.Print;
            this.searchBox5.FormattingEnabled = true;
            this.searchBox5.IsSelected = false;
            resources.ApplyResources(this.searchBox5, "searchBox5");
            this.searchBox5.Name = "searchBox5";
            this.searchBox5.ProductPart = SearchTableWorksEnums.ProductParts.General;
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // htmlDetailText
            // 
            resources.ApplyResources(this.htmlDetailText, "htmlDetailText");
            this.htmlDetailText.Name = "htmlDetailText";
            // 
            // rtbDetail
            // 
            this.rtbDetail.BackColor = System.Drawing.Color.White;
            this.rtbDetail.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbDetail.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtbDetail.DetectUrls = false;
            this.rtbDetail.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.rtbDetail, "rtbDetail");
            this.rtbDetail.Name = "rtbDetail";
            this.rtbDetail.ReadOnly = true;
            // 
            // pbLogo
            // 
            this.pbLogo.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pbLogo, "pbLogo");
            this.pbLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbLogo.Image = global::StandardCatalogue.CatalogueResource.logo;
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.TabStop = false;
            this.pbLogo.Click += new System.EventHandler(this.pbLogo_Click);
            // 
            // lblDetail
            // 
            this.lblDetail.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblDetail, "lblDetail");
            this.lblDetail.Name = "lblDetail";
            // 
            // panUpdate
            // 
            this.panUpdate.BackColor = System.Drawing.Color.Transparent;
            this.panUpdate.BackgroundImage = global::StandardCatalogue.CatalogueResource.PanelBack;
            resources.ApplyResources(this.panUpdate, "panUpdate");
            this.panUpdate.Controls.Add(this.panel1);
            this.panUpdate.Controls.Add(this.dgvUpdate);
            this.panUpdate.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.panUpdate.Name = "panUpdate";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.lblDatabaseUpdateLink);
            this.panel1.Controls.Add(this.lblDatabaseUpdate);
            this.panel1.Controls.Add(this.lblUpdateAll);
            this.panel1.Controls.Add(this.lblCatalogueUpdateLink);
            this.panel1.Controls.Add(this.lblCatalogueUpdate);
            this.panel1.Name = "panel1";
            // 
            // lblDatabaseUpdateLink
            // 
            resources.ApplyResources(this.lblDatabaseUpdateLink, "lblDatabaseUpdateLink");
            this.lblDatabaseUpdateLink.Name = "lblDatabaseUpdateLink";
            this.lblDatabaseUpdateLink.TabStop = true;
            this.lblDatabaseUpdateLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblDatabaseUpdateLink_LinkClicked);
            // 
            // lblDatabaseUpdate
            // 
            resources.ApplyResources(this.lblDatabaseUpdate, "lblDatabaseUpdate");
            this.lblDatabaseUpdate.Name = "lblDatabaseUpdate";
            // 
            // lblUpdateAll
            // 
            resources.ApplyResources(this.lblUpdateAll, "lblUpdateAll");
            this.lblUpdateAll.Name = "lblUpdateAll";
            this.lblUpdateAll.TabStop = true;
            this.lblUpdateAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblUpdateAll_LinkClicked);
            // 
            // lblCatalogueUpdateLink
            // 
            resources.ApplyResources(this.lblCatalogueUpdateLink, "lblCatalogueUpdateLink");
            this.lblCatalogueUpdateLink.Name = "lblCatalogueUpdateLink";
            this.lblCatalogueUpdateLink.TabStop = true;
            this.lblCatalogueUpdateLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblCatalogueUpdateLink_LinkClicked);
            // 
            // lblCatalogueUpdate
            // 
            resources.ApplyResources(this.lblCatalogueUpdate, "lblCatalogueUpdate");
            this.lblCatalogueUpdate.Name = "lblCatalogueUpdate";
            // 
            // dgvUpdate
            // 
            this.dgvUpdate.AllowUserToAddRows = false;
            this.dgvUpdate.AllowUserToDeleteRows = false;
            this.dgvUpdate.AllowUserToResizeColumns = false;
            this.dgvUpdate.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dgvUpdate, "dgvUpdate");
            this.dgvUpdate.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvUpdate.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dgvUpdate.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUpdate.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDatabase,
            this.colDatabaseDate,
            this.colUpdateAvailable,
            this.colDownloadSize,
            this.colDownload,
            this.DatabaseLabel,
            this.DownloadLink});
            this.dgvUpdate.MultiSelect = false;
            this.dgvUpdate.Name = "dgvUpdate";
            this.dgvUpdate.ReadOnly = true;
            this.dgvUpdate.RowHeadersVisible = false;
            this.dgvUpdate.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvUpdate.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(46)))), ((int)(((byte)(133)))));
            this.dgvUpdate.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUpdate.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvUpdate_CellContentClick);
            // 
            // colDatabase
            // 
            resources.ApplyResources(this.colDatabase, "colDatabase");
            this.colDatabase.Name = "colDatabase";
            this.colDatabase.ReadOnly = true;
            // 
            // colDatabaseDate
            // 
            resources.ApplyResources(this.colDatabaseDate, "colDatabaseDate");
            this.colDatabaseDate.Name = "colDatabaseDate";
            this.colDatabaseDate.ReadOnly = true;
            // 
            // colUpdateAvailable
            // 
            resources.ApplyResources(this.colUpdateAvailable, "colUpdateAvailable");
            this.colUpdateAvailable.Name = "colUpdateAvailable";
            this.colUpdateAvailable.ReadOnly = true;
            this.colUpdateAvailable.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colUpdateAvailable.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // colDownloadSize
            // 
            resources.ApplyResources(this.colDownloadSize, "colDownloadSize");
            this.colDownloadSize.Name = "colDownloadSize";
            this.colDownloadSize.ReadOnly = true;
            // 
            // colDownload
            // 
            resources.ApplyResources(this.colDownload, "colDownload");
            this.colDownload.Name = "colDownload";
            this.colDownload.ReadOnly = true;
            this.colDownload.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colDownload.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DatabaseLabel
            // 
            resources.ApplyResources(this.DatabaseLabel, "DatabaseLabel");
            this.DatabaseLabel.Name = "DatabaseLabel";
            this.DatabaseLabel.ReadOnly = true;
            // 
            // DownloadLink
            // 
            resources.ApplyResources(this.DownloadLink, "DownloadLink");
            this.DownloadLink.Name = "DownloadLink";
            this.DownloadLink.ReadOnly = true;
            // 
            // panManuf
            // 
            this.panManuf.BackColor = System.Drawing.Color.Transparent;
            this.panManuf.BackgroundImage = global::StandardCatalogue.CatalogueResource.PanelBack;
            resources.ApplyResources(this.panManuf, "panManuf");
            this.panManuf.Controls.Add(this.pbManufPic);
            this.panManuf.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.panManuf.Name = "panManuf";
            // 
            // pbManufPic
            // 
            this.pbManufPic.Image = global::StandardCatalogue.CatalogueResource.ManufPicture;
            resources.ApplyResources(this.pbManufPic, "pbManufPic");
            this.pbManufPic.Name = "pbManufPic";
            this.pbManufPic.TabStop = false;
            // 
            // tabManuf
            // 
            this.tabManuf.BackColor = System.Drawing.Color.Transparent;
            this.tabManuf.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabManuf, "tabManuf");
            this.tabManuf.ForeColor = System.Drawing.Color.GreenYellow;
            this.tabManuf.Name = "tabManuf";
            this.tabManuf.Click += new System.EventHandler(this.tabManuf_Click);
            this.tabManuf.Paint += new System.Windows.Forms.PaintEventHandler(this.tab_Paint);
            // 
            // tabDetail
            // 
            this.tabDetail.BackColor = System.Drawing.Color.Transparent;
            this.tabDetail.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabDetail, "tabDetail");
            this.tabDetail.ForeColor = System.Drawing.Color.GreenYellow;
            this.tabDetail.Name = "tabDetail";
            this.tabDetail.Click += new System.EventHandler(this.tabDetail_Click);
            this.tabDetail.Paint += new System.Windows.Forms.PaintEventHandler(this.tab_Paint);
            // 
            // tabUpdate
            // 
            this.tabUpdate.BackColor = System.Drawing.Color.Transparent;
            this.tabUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabUpdate, "tabUpdate");
            this.tabUpdate.ForeColor = System.Drawing.Color.GreenYellow;
            this.tabUpdate.Name = "tabUpdate";
            this.tabUpdate.Click += new System.EventHandler(this.tabUpdate_Click);
            this.tabUpdate.Paint += new System.Windows.Forms.PaintEventHandler(this.tab_Paint);
            // 
            // ttToolTips
            // 
            this.ttToolTips.ShowAlways = true;
            // 
            // pbNewUpdate
            // 
            this.pbNewUpdate.BackColor = System.Drawing.Color.Transparent;
            this.pbNewUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbNewUpdate.Image = global::StandardCatalogue.CatalogueResource.DIAL_SPI_BadgeUpdate;
            resources.ApplyResources(this.pbNewUpdate, "pbNewUpdate");
            this.pbNewUpdate.Name = "pbNewUpdate";
            this.pbNewUpdate.TabStop = false;
            this.pbNewUpdate.Click += new System.EventHandler(this.tabUpdate_Click);
            // 
            // CheckUpdateTimer
            // 
            this.CheckUpdateTimer.Interval = 60000;
            this.CheckUpdateTimer.Tick += new System.EventHandler(this.CheckForUpdates);
            // 
            // tabSearch
            // 
            this.tabSearch.BackColor = System.Drawing.Color.Transparent;
            this.tabSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabSearch, "tabSearch");
            this.tabSearch.ForeColor = System.Drawing.Color.GreenYellow;
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.Click += new System.EventHandler(this.tabSearch_Click);
            this.tabSearch.Paint += new System.Windows.Forms.PaintEventHandler(this.tab_Paint);
            // 
            // pbClearSearch
            // 
            this.pbClearSearch.BackColor = System.Drawing.Color.Transparent;
            this.pbClearSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbClearSearch.Image = global::StandardCatalogue.CatalogueResource.iconClearSearch;
            resources.ApplyResources(this.pbClearSearch, "pbClearSearch");
            this.pbClearSearch.Name = "pbClearSearch";
            this.pbClearSearch.TabStop = false;
            this.pbClearSearch.Click += new System.EventHandler(this.btnClearSearch_Click);
            this.pbClearSearch.Paint += new System.Windows.Forms.PaintEventHandler(this.pbPicture_Paint);
            this.pbClearSearch.MouseLeave += new System.EventHandler(this.pbPicture_MouseLeave);
            this.pbClearSearch.MouseHover += new System.EventHandler(this.pbPicture_MouseHover);
            // 
            // pbPdfCreator
            // 
            this.pbPdfCreator.BackColor = System.Drawing.Color.Transparent;
            this.pbPdfCreator.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbPdfCreator.Image = global::StandardCatalogue.CatalogueResource.DIAL_SPI_ExportPDF;
            resources.ApplyResources(this.pbPdfCreator, "pbPdfCreator");
            this.pbPdfCreator.Name = "pbPdfCreator";
            this.pbPdfCreator.TabStop = false;
            this.pbPdfCreator.Click += new System.EventHandler(this.CreatePdfDocument);
            this.pbPdfCreator.Paint += new System.Windows.Forms.PaintEventHandler(this.pbPicture_Paint);
            this.pbPdfCreator.MouseLeave += new System.EventHandler(this.pbPicture_MouseLeave);
            this.pbPdfCreator.MouseHover += new System.EventHandler(this.pbPicture_MouseHover);
            // 
            // pbUseArticleInDx
            // 
            this.pbUseArticleInDx.BackColor = System.Drawing.Color.Transparent;
            this.pbUseArticleInDx.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbUseArticleInDx.Image = global::StandardCatalogue.CatalogueResource.iconAddToProject;
            resources.ApplyResources(this.pbUseArticleInDx, "pbUseArticleInDx");
            this.pbUseArticleInDx.Name = "pbUseArticleInDx";
            this.pbUseArticleInDx.TabStop = false;
            this.pbUseArticleInDx.Click += new System.EventHandler(this.btnUseArticleInDx_Click);
            this.pbUseArticleInDx.Paint += new System.Windows.Forms.PaintEventHandler(this.pbPicture_Paint);
            this.pbUseArticleInDx.MouseLeave += new System.EventHandler(this.pbPicture_MouseLeave);
            this.pbUseArticleInDx.MouseHover += new System.EventHandler(this.pbPicture_MouseHover);
            // 
            // pbExportLdt
            // 
            this.pbExportLdt.BackColor = System.Drawing.Color.Transparent;
            this.pbExportLdt.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbExportLdt.Image = global::StandardCatalogue.CatalogueResource.iconExportLdt;
            resources.ApplyResources(this.pbExportLdt, "pbExportLdt");
            this.pbExportLdt.Name = "pbExportLdt";
            this.pbExportLdt.TabStop = false;
            this.pbExportLdt.Click += new System.EventHandler(this.btnExportLdt_Click);
            this.pbExportLdt.Paint += new System.Windows.Forms.PaintEventHandler(this.pbPicture_Paint);
            this.pbExportLdt.MouseLeave += new System.EventHandler(this.pbPicture_MouseLeave);
            this.pbExportLdt.MouseHover += new System.EventHandler(this.pbPicture_MouseHover);
            // 
            // Catalogue
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::StandardCatalogue.CatalogueResource.background;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pbNewUpdate);
            this.Controls.Add(this.pbLogo);
            this.Controls.Add(this.tabSearch);
            this.Controls.Add(this.tabManuf);
            this.Controls.Add(this.tabDetail);
            this.Controls.Add(this.tabUpdate);
            this.Controls.Add(this.panSearch);
            this.Controls.Add(this.panUpdate);
            this.Controls.Add(this.panManuf);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Catalogue";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.dlgFrontend_FormClosing);
            this.Load += new System.EventHandler(this.Catalogue_Load);
            this.Move += new System.EventHandler(this.dlgFrontend_Move);
            this.panSearch.ResumeLayout(false);
            this.panSearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLDC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).EndInit();
            this.m_SearchContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.panUpdate.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUpdate)).EndInit();
            this.panManuf.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbManufPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbNewUpdate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbClearSearch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPdfCreator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUseArticleInDx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbExportLdt)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Designer generated code
    }
}
