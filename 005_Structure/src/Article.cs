/*
 * Serializable article node. Its constructors stamp NodeType Article and give every list property
 * it declares an empty list, so callers can add items without null checks. Scalar data such as
 * EAN, price, voltage and expiration date lives in dial-defined info values through base-class
 * helpers, some converted on the way: lists are joined with ';', dates become invariant-culture
 * strings, and doubles are cast to int. The M4D, picture and ULD files are picked out of the
 * inherited file list by subtype or category. The lamp, equipment and default-lamp queries all
 * walk ULDEngine.GetDataItems, then each item's LEOList, then each LEO's main LampData followed by
 * its LampDataOptionals. Clone makes a deep copy through a binary serialization round trip.
 */
using static Structure.Helper;
using Structure.LUMsearchManufFeatures;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using static StructureEnums.StructureEnums;
using File = Structure.File;


namespace Structure
{
	/// <summary>
	/// The Article Object
	/// </summary>
	[Serializable()]
	public class Article : BasicFilesObject, ICloneable
	{
		#region ================================== ADDITIONAL PROPERTIES ==============================

		public int ProductTypeID
		{
			// Stored as a double; the cast truncates, e.g. 3.0 reads back as 3, and an article
			// with no stored value gives 0.
			get { return (int) GetDialDefinedInfoValue(InfoTypes.ProductTypeID, 0.0); }
			set { SetDialDefinedInfoValue(InfoTypes.ProductTypeID, (double) value); }
		}

		public string Ean
		{
			get { return GetDialDefinedInfoValue(InfoTypes.Ean, string.Empty); }
			set { SetDialDefinedInfoValue(InfoTypes.Ean, value); }
		}


		

		public List<string> BatteryPowerSupplyValues
		{
			get {
				// An article with no stored value reads as the single item "None". A value the
				// setter stored from an empty list is an empty string, and splitting it gives one
				// empty item rather than an empty list.
				var str = this.GetDialDefinedInfoValue(InfoTypes.PowerSupplyValuesList, "None");
				return str.Split(';').ToList (); 
			}
			
			set{
				// Commas become dots in every item, e.g. {"1,5","2,5"} gives "1.5;2.5". An empty
				// list is stored as an empty string.
				var explodedList = string.Join(";", value.Select(t => t.Replace(',','.')));
				SetDialDefinedInfoValue(InfoTypes.PowerSupplyValuesList, explodedList.ToString());
			}
			
		}

		public List<string> ElectricCurrentValues
		{
			get
			{
				// A missing or whitespace-only value gives an empty list; "0.35;0.7" gives two
				// items. Unlike BatteryPowerSupplyValues, no comma-to-dot conversion is done on
				// either side.
				string strValues = this.GetDialDefinedInfoValue(InfoTypes.PowerSupplyCurrentList, string.Empty);
				if (string.IsNullOrWhiteSpace(strValues))
				{
					return new List<string>();
				}
				return strValues.Split(';').ToList();
			}
			set
			{
				// An empty list is stored as an empty string, which clears the values.
				var explodedList = string.Join(";", value);
				SetDialDefinedInfoValue(InfoTypes.PowerSupplyCurrentList, explodedList.ToString());
			}
		}

      
        #region === DIAL DEFINED ===

        #region === UserProperties ===

        /// <summary>
        /// Plain list property outside the info store; every constructor sets it to an empty list.
        /// </summary>
        public List<UserProperty> UserProperties { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// GUID des letzten Updates
        /// Sollte niemals von außen verändert werden.
        /// </summary>
        public string UpdateGUID
        {
            // Only code inside the assembly can write this, through the internal setter.
            get { return GetDialDefinedInfoValue(InfoTypes.UpdateGUID, string.Empty); }
            internal set { SetDialDefinedInfoValue(InfoTypes.UpdateGUID, value); }
        }

        /// <summary>
        /// File for ULD. Will add a new File Object if necessary.
        /// </summary>
        public File ULDFile
        {
            get
            {
                // Uses m_Files directly and returns the first file whose category is RelevantFile;
                // the match is by FileCategory, not NodeSubType.
                foreach (File f in m_Files)
                {
                    if (f.FileCategory == (int)FileCategories.RelevantFile) return f;
                }
                return null;
            }
            set
            {
                // Every RelevantFile entry is removed, not just the first, so at most one remains
                // after the setter runs.
                for (var i = 0; i < m_Files.Count; i++)
                {
                    if (m_Files[i].FileCategory == (int)FileCategories.RelevantFile)
                    {
                        m_Files.RemoveAt(i);
                        // Steps back because RemoveAt shifts the next element into slot i; without
                        // this, two adjacent matches would leave the second one in place.
                        i--;
                    }
                }

                // Appended only when value is not null, so assigning null just removes the file.
                if (value != null)
                    m_Files.Add(value);
            }
        }

        /// <summary>
        /// The BinaryFormatter round trip copies the whole object graph reachable from this
        /// article, including lists, files and nested nodes, so the clone shares no mutable objects
        /// with the original. Every type in that graph must be serializable, or Serialize throws.
        /// </summary>
        public object Clone()
        {
            object article;

            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, this);
                // Rewinds the stream so that Deserialize reads from the start of what was just
                // written.
                ms.Position = 0;
                article = bf.Deserialize(ms);
                ms.Close();
            }

            return article;
        }

        /// <summary>
        /// The loop does not break, so when several groups have the requested subtype, the name of
        /// the last one wins. With no match the result is an empty string.
        /// </summary>
        public string Dx4GetFamiliyName(NodeSubTypes groupType, int langID)
        {
            string groupName = "";

            foreach (Group g in Groups)
                if (g.NodeSubType == (int)groupType)
                    groupName = g.GetName(langID);

            return groupName;
        }

        public string Dx4GetAssortmentName(NodeSubTypes groupType, int langID)
        {
            // Same group lookup; only the groupType passed in decides which name comes back.
            return Dx4GetFamiliyName(groupType, langID);
        }

        public List<string> GetInternalMarks()
        {
            // Internal marks are kept as a list-valued info entry; the three methods below clear
            // it, delete one value, or add one value.
            return GetDialDefinedInfoValueList(InfoTypes.InternalMark, string.Empty);
        }

        public void ClearInternalMarks()
        {
            ClearDialDefinedInfoList(InfoTypes.InternalMark);            
        }

        public void DeleteInternalMark(string value)
        {
            DeleteDialDefinedInfoFromList(InfoTypes.InternalMark, value);            
        }

        public void AddInternalMark(string value)
        {
            AddDialDefinedInfoToList(InfoTypes.InternalMark, value);            
        }


		#region === Language Dependent ===

		public string GetNumber(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Number, langID);
        }

        public string GetDescription(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID);
        }

        public string GetAdvertisementText(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ArticleAdvertisement, langID);
        }

		public string GetName(int langID)
		{
			return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
		}

		public void SetName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }

        public void SetDescription(int langID, string description)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID, description);
        }

        public void SetAdvertisementText(int langID, string advertisementText)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.ArticleAdvertisement, langID, advertisementText);
        }

        public void SetNumber(int langID, string number)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Number, langID, number);
        }

        #endregion

        public List<LampGeometry> GetLamps()
        {
            // Each data item's LEOList is walked; for each LEO, the main lamp comes first, then
            // the optional lamps, so the result follows that order.
            var dataitems = ULDEngine.GetDataItems(this);

            var lamps = new List<LampGeometry>();
            if (dataitems.Count > 0)
            {
                foreach (var dataItem in dataitems)
                {
                    foreach (var leo in dataItem.LEOList)
                    {
                        // Entries without lamp data or without a lamp are skipped rather than
                        // added as null.
                        if (leo.LampData != null && leo.LampData.Lamp != null)
                            lamps.Add(leo.LampData.Lamp);

                        if (leo.LampDataOptionals != null && leo.LampDataOptionals.Count > 0)
                        {
                            // Sorts the LEO's own optionals list in place, so the new order stays
                            // on that object after this method returns.
                            leo.LampDataOptionals.Sort();
                            foreach (LampData lampData in leo.LampDataOptionals)
                            {
                                if (lampData != null && lampData.Lamp != null)
                                    lamps.Add(lampData.Lamp);
                            }
                        }
                    }
                }
            }
            return lamps;
        }

        public void SortLamps(IObjectModificator<Article> sorter)
        {
            // A null sorter leaves the article unchanged; otherwise the sorter reorders or edits
            // this article directly.
            if (sorter != null)
                sorter.Modify(this);
        }

        public List<Equipment> GetEquipments()
        {
            // Walks the data items in the same order as GetLamps but without sorting the
            // optionals, so equipment follows their current list order.
            var dataitems = ULDEngine.GetDataItems(this);
            var equipments = new List<Equipment>();

            if (dataitems.Count > 0)
            {
                foreach (var dataItem in dataitems)
                {
                    foreach (var leo in dataItem.LEOList)
                    {
                        if (leo.LampData != null && leo.LampData.Equip != null)
                            equipments.Add(leo.LampData.Equip);

                        if (leo.LampDataOptionals != null && leo.LampDataOptionals.Count > 0)
                        {
                            foreach (LampData lampData in leo.LampDataOptionals)
                            {
                                if (lampData != null && lampData.Equip != null)
                                    equipments.Add(lampData.Equip);
                            }
                        }
                    }
                }
            }

            return equipments;
        }

        public List<LampData> GetLampData()
        {
            // Unlike GetLamps and GetEquipments, this keeps every non-null LampData, even one
            // whose Lamp or Equip is null.
            var dataItems = ULDEngine.GetDataItems(this);

            List<LampData> lampDatas = new List<LampData>();

            if (dataItems.Count <= 0)
            {
                return lampDatas;
            }

            foreach (var dataItem in dataItems)
            {
                foreach (var leo in dataItem.LEOList)
                {
                    if (leo.LampData != null)
                    {
                        lampDatas.Add(leo.LampData);
                    }

                    if (leo.LampDataOptionals == null || leo.LampDataOptionals.Count <= 0)
                    {
                        continue;
                    }

                    foreach (var lampData in leo.LampDataOptionals)
                    {
                        if (lampData != null)
                        {
                            lampDatas.Add(lampData);
                        }
                    }
                }
            }

            return lampDatas;
        }

        /// <summary>
        /// Prefers the first equipment with SortNo 0. Returns null when the article has no lamp
        /// data.
        /// </summary>
        public Equipment GetDefaultEquipment()
        {
            List<LampData> lampDatas = GetLampData();
            // For lamp data whose SortNos are 2, 0, 0, the first entry with SortNo 0 supplies the
            // result. With SortNos 1 and 2, the first entry's Equip is returned, and that can be
            // null.
            var normalModes = lampDatas.Where(x => x.Equip != null && x.Equip.SortNo == 0);
            if (normalModes.Any())
            {
                return normalModes.First().Equip;
            }
            return lampDatas.FirstOrDefault()?.Equip;
        }

        public LampGeometry GetDefaultLamp()
        {
            List<DataItem> dataItems;
            // The fallback result is a fresh geometry with an empty LampDataObj; it is returned
            // when there are no data items at all.
            LampGeometry lampGeometry = new LampGeometry();
            lampGeometry.LampData = new LampDataObj();
            try
            {
                dataItems = ULDEngine.GetDataItems(this);
            }
            catch (Exception)
            {
                // A failure while loading the data items is swallowed and treated as an article
                // with no lamps, so the fallback geometry is returned.
                dataItems = new List<DataItem>();
            }


            foreach (DataItem dataItem in dataItems)
            {
                foreach (var leo in dataItem.LEOList)
                {
                    if (leo.LampData != null)
                    {
                        // Remembers the most recent lamp seen, so the result falls back to the
                        // last lamp visited when none has SortNo 1.
                        lampGeometry = leo.LampData.Lamp;
                        // Checks for SortNo 1, whereas GetDefaultEquipment looks for SortNo 0. For
                        // main and optional lamps with SortNos 0, 1, 2 this returns the second;
                        // with 0 and 2 it returns the last one.
                        if (leo.LampData.Equip.SortNo == 1) //normal mode
                        {
                            return leo.LampData.Lamp;
                        }
                    }

                    if (leo.LampDataOptionals != null && leo.LampDataOptionals.Count > 0)
                    {
                        foreach (var lampData in leo.LampDataOptionals)
                        {
                            // Optional lamps are visited in their current list order, which
                            // GetLamps may already have sorted in place.
                            lampGeometry = lampData.Lamp;
                            if (lampData.Equip.SortNo == 1) //normal mode
                            {
                                return lampData.Lamp;
                            }
                        }
                    }
                }
            }

            return lampGeometry; //return the last default geometry found
        }

        public File M4D
        {
            get
            {
                // The first file with the M4D subtype wins; null entries are skipped.
                foreach (File f in Files)
                    if (f != null && f.NodeSubType == (int)FileSubTypes.M4D)
                        return f;

                return null;
            }
            set
            {
                // Set when an existing M4D slot was replaced, which stops the value being appended
                // a second time.
                bool done = false;
                for (int i = 0; i < Files.Count; i++)
                {
                    File M4D = Files[i];
                    // Replaces the first M4D entry in place, keeping its position; assigning null
                    // removes only that entry.
                    if (M4D != null && M4D.NodeSubType == (int)FileSubTypes.M4D)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(i);
                            break;
                        }
                        value.NodeSubType = (int)FileSubTypes.M4D;
                        Files[i] = value;
                        done = true;
                        break;
                    }
                }
                if (!done && value != null)
                {
                    // No M4D slot existed, so the value is appended with its subtype forced to M4D
                    // so the getter finds it.
                    value.NodeSubType = (int)FileSubTypes.M4D;
                    Files.Add(value);
                }
            }
        }
        public File Picture
        {
            get
            {
                // The picture slot is found by the Image subtype, in the same way as in Accessory.
                foreach (File file in Files)
                    if (file != null && file.NodeSubType == (int)FileSubTypes.Image)
                        return file;

                return null;
            }
            set
            {
                bool done = false;
                for (int i = 0; i < Files.Count; i++)
                {
                    File file = Files[i];
                    // Replaces the first Image entry in place; a null value removes that entry and
                    // nothing is added afterwards.
                    if (file != null && file.NodeSubType == (int)FileSubTypes.Image)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(i);
                            break;
                        }
                        value.NodeSubType = (int)FileSubTypes.Image;
                        Files[i] = value;
                        done = true;
                        break;
                    }
                }
                // With no existing Image slot, a non-null value is stamped with the Image subtype
                // and appended.
                if (!done && value != null)
                {
                    value.NodeSubType = (int)FileSubTypes.Image;
                    Files.Add(value);
                }
            }
        }
		
        /// <summary>
        /// Plain auto-property; it is not kept in the info store and no constructor sets it.
        /// </summary>
        public int Status { get; set; }
        
        #region Special Region

        public List<DesignCategory> DesignCategories { get; set; }
        public List<Group> Groups { get; set; }
        public List<Region> Regions { get; set; }

        public List<GeometryOptional> GeometryOptionals { get; set; }

        /// <summary>
        /// wird innerhalb der DX4 verwendet. stellt die ID des Revit-Element (elem_info) dar.
        /// </summary>
        public int ArticleInfoID { get; set; }

        public List<GeometryCombiOptional> GeometryCombiOptionals { get; set; }
        public Mounting MountingNode { get; set; }
        public MountingOptional MountingOptionalsNode { get; set; }
        #endregion

        #region ================================== ADDITIONAL PROPERTIES ==============================

        public string InternalIdentifier { get; set; }
        public string Manufacturer { get; set; }

        /// <summary>
        /// Set to the current UTC time by the constructors, or to the supplied timestamp in the
        /// three-argument constructor.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Das Datum der letzten Änderung dieses Artikels. (frei verfügbar)
        /// </summary>
        public DateTime LastModified { get; set; }
        public List<GeometryCombi> GeometryCombis { get; set; }

        public List<Geometry> Geometries { get; set; }


        /// <summary>
        /// The LUM search manufacturer specific features of the article.
        /// </summary>
        public List<Structure.LUMsearchManufFeatures.Container.LUMsearchApplication> LUMSearchApplications { get; set; }


        #region === DIAL DEFINED ===

        /// <summary>
        /// Nennspannung (V)
        /// </summary>
        public string NominalVoltage
        {
            get { return GetDialDefinedInfoValue(InfoTypes.NominalVoltage, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.NominalVoltage, value); }
        }

        /// <summary>
        /// IK-Schutzart (IK00 bis IK11)
        /// </summary>
        public string IkRating
        {
            get { return GetDialDefinedInfoValue(InfoTypes.IkRating, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.IkRating, value); }
        }

        /// <summary>
        /// Appliance Class (0 - III, S-Packages are considered 0)
        /// </summary>
        public string ApplianceClass
        {
            get { return GetDialDefinedInfoValue(InfoTypes.ApplianceClass, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.ApplianceClass, value); }
        }

        /// <summary>
        /// Verfallsdatum eines Artikels. Artikel die noch nicht verfügbar sind haben ein Datum in der Zukunft. 
        /// </summary>
        public DateTime ExpirationDate
        {
            get
            {
                try
                {
                    // Read as a string and parsed here, so the stored form must match what the
                    // setter writes.
                    var strExpiraton = GetDialDefinedInfoValue(InfoTypes.ExpirationDate, string.Empty);
                    if (string.IsNullOrEmpty(strExpiraton))
                        return DateTime.Now.Date; // no date -> available
                    DateTime expiration;
                    // A string that fails to parse leaves DateTime.MinValue, which is returned.
                    // Parsing and formatting both use the invariant culture, so a value written
                    // under one culture reads back under another.
                    DateTime.TryParse(strExpiraton, CultureInfo.InvariantCulture, DateTimeStyles.None, out expiration);
                    return expiration;
                }
                catch
                {
                    return DateTime.Now;
                }
            }


            set
            {
                try
                {
                    // Only the date part is stored, so any time of day in value is dropped before
                    // formatting.
                    string dateString = Convert.ToString(value.Date, CultureInfo.InvariantCulture);
                    SetDialDefinedInfoValue(InfoTypes.ExpirationDate, dateString);
                }
                catch
                {
                    // If formatting or storing throws, today's local date is written instead of
                    // the value passed in.
                    string dateString = Convert.ToString(DateTime.Now.Date, CultureInfo.InvariantCulture);
                    SetDialDefinedInfoValue(InfoTypes.ExpirationDate, dateString);
                }
            }
        }

        public LanguageDependentInformation Name
        {
            // Returns the whole language-dependent entry for all languages; GetName reads one
            // language from it.
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Name); }
        }

        public LanguageDependentInformation Number
        {
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Number); }
        }

        public LanguageDependentInformation Description
        {
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Description); }
        }

        #endregion

        /// <summary>
        /// Created once per constructor with this article as its owner and cannot be replaced from
        /// outside, because the setter is private.
        /// </summary>
        public Structure.LUMsearchManufFeatures.LUMsearchManufFeatures LUMSearchManufFeatures { get; private set; }

        #endregion

        public double Price
        {
            get { return GetDialDefinedInfoValue(InfoTypes.Price, 0.0); }
            set
            {
                // Zero is never stored: the entry is cleared instead. Because the getter falls
                // back to 0.0, reading back still gives 0.
                if (value.Equals(0.0))
                {
                    ClearDialDefinedInfoList(InfoTypes.Price);
                }
                else
                {
                    SetDialDefinedInfoValue(InfoTypes.Price, value);
                }
            }
        }

        public string Currency
        {
            // An article with no stored currency reads as an empty string.
            get { return GetDialDefinedInfoValue(InfoTypes.Currency, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.Currency, value); }
        }

        #region ================================== CONSTRUCTOR ==============================

        public Article()
        {
            // Every list property is created here so that callers can add to it straight away;
            // ArticleInfoID starts at -1.
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            InternalIdentifier = string.Empty;
            NodeType = (int) NodeTypes.Article;
            LUMSearchManufFeatures = new Structure.LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<Structure.LUMsearchManufFeatures.Container.LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        public Article(int id)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            InternalIdentifier = string.Empty;
            // Writes the backing ID field directly, setting the article's node ID from the
            // argument.
            m_ID = id;
            NodeType = (int) NodeTypes.Article;
            LUMSearchManufFeatures = new Structure.LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<Structure.LUMsearchManufFeatures.Container.LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        public Article(string internalIdentifier)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            NodeType = (int) NodeTypes.Article;
            // Taken as given, so a null argument leaves InternalIdentifier null, unlike the
            // parameterless constructor, which uses an empty string.
            InternalIdentifier = internalIdentifier;
            LUMSearchManufFeatures = new Structure.LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<Structure.LUMsearchManufFeatures.Container.LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        public Article(int id, string internalIdentifier)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            NodeType = (int) NodeTypes.Article;
            m_ID = id;
            // Sets both identifiers; everything else matches the parameterless constructor.
            InternalIdentifier = internalIdentifier;
            LUMSearchManufFeatures = new Structure.LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<Structure.LUMsearchManufFeatures.Container.LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        public Article(int id, string internalIdentifier, DateTime timeStamp)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            Manufacturer = string.Empty;
            NodeType = (int) NodeTypes.Article;
            m_ID = id;
            InternalIdentifier = internalIdentifier;
            // Both timestamps come from the argument rather than the current UTC time, so a loaded
            // article can keep its stored times.
            TimeStamp = timeStamp;
            LastModified = timeStamp;
            LUMSearchManufFeatures = new Structure.LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<Structure.LUMsearchManufFeatures.Container.LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        #endregion
    }

    #endregion
}
