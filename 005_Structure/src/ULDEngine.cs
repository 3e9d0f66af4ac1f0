using CSpectrumUtilities;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using Dial.Dialux.M3DToolBox;
using Dial.Dialux.UnifiedLuminaireData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Structure.PhotometryCorrection.Implementation;
using StructureEnums;

namespace Structure
{
	public static partial class ULDEngine
	{
		private static bool NoSprectrum = false;

		/// <summary>
		/// Enables a toolbox M3D-Parser
		/// </summary>
		public static bool UseM3DToolBox { get; set; } = true;

		public static bool IgnoreRotationOrder = false;

		/// <summary>
		/// Defines the minimum required Version of DIALux for the current version of Structure Engine
		/// </summary>
		private const string m_MinRequiredDLX = "4.8.0.0";


		private static ErrorClass _minErrorClass = ErrorClass.Warning;
		/// <summary>
		///     Defines the minimum Errorclass for the logger,
		///     for default logger log's every message with the class Warning
		/// </summary>
		public static ErrorClass MinErrorClassToLog
		{
			get
			{
				return _minErrorClass;
			}
			set
			{
				_minErrorClass = value;
			}
		}

		/// <summary>
		/// Gets the minimum required Version of DIALux as string
		/// </summary>
		public static string MinRequiredDLXVersion
		{
			get { return m_MinRequiredDLX; }
		}

		/// <summary>
		/// Extracts a filter from the Geometrycombi, and creates a filterdata struct to return
		/// </summary>
		/// <param name="geoCombi">Structure_Geometrycombination object </param>
		/// <returns></returns>
		private static Filter GetFilter(GeometryCombi geoCombi)
		{
			foreach (Geometry geometry in geoCombi.Geometries)
			{
				if ((GeometrySubType) geometry.NodeSubType == GeometrySubType.FILTER)
					return (Filter) geometry;
			}

			return null;
		}

		/// <summary>
		/// Geometrycombination is a lampdata geometrycombi, extracts the information to a lampdata struct and returns it
		/// </summary>
		/// <param name="geoCombi"></param>
		private static LampData GetLampData(GeometryCombi geoCombi)
		{
			return GetLampData(geoCombi, true);
		}

		/// <summary>
		/// A lamp data result needs an equipment plus a lamp or a module. Lamps and modules found
		/// here are marked link-only. If several geometries of one kind exist, the last one wins.
		/// </summary>
		private static LampData GetLampData(GeometryCombi geoCombi, bool throwException)
		{
			LampData lampdata = new LampData();
			foreach (Geometry geo in geoCombi.Geometries)
			{
				if (geo.NodeSubType == (int)GeometrySubType.EQUIPMENT)
					lampdata.Equip = (Equipment) geo;
				if (geo.NodeSubType == (int)GeometrySubType.LAMP)
				{
					lampdata.Lamp = (LampGeometry)geo;
					lampdata.Lamp.LinkOnly = true;
				}
				if (geo.NodeType == (int)GeometryType.MODULE)
				{
					lampdata.Module = (Module) geo;
					lampdata.Module.LinkOnly = true;
				}
			}

			if (lampdata.Equip != null)
			{
				if (lampdata.Lamp != null || lampdata.Module != null)
				{
					return lampdata;
				}
			}
			if (throwException)
				throw new System.ArgumentException("No LampData found");

			return null;
		}

		/// <summary>
		/// Geometrycombination is a LEO geometrycombi, extracts the information to a LEO struct and returns it
		/// </summary>
		/// <param name="geoCombi"></param>
		public static Structure.LEO GetLEO(GeometryCombi geoCombi)
		{
			return GetLEO(geoCombi, true);
		}

		/// <summary>
		/// Geometrycombination is a LEO geometrycombi, extracts the information to a LEO struct and returns it
		/// </summary>
		/// <param name="geoCombi"></param>
		public static Structure.LEO GetLEO(GeometryCombi geoCombi, bool throwException)
		{
			LEO leo = new LEO();
			// Starts at -1 so the first optional combination gets OptionalID 0.
			int idCounter = -1;

			foreach (Geometry geo in geoCombi.Geometries)
			{
				// Only the first light-emitting geometry is used.
				if ((GeometrySubType)geo.NodeSubType == GeometrySubType.LIGHTEMITTINGOBJECT)
				{
					leo.LightEmittingSurface = (PhotometricGeometry) geo;
					break;
				}
			}

			leo.Filter = GetFilter(geoCombi);

			foreach (GeometryOptional geoOptional in geoCombi.GeometryOptionals)
			{
				foreach (Geometry geo in geoOptional.Geometries)
				{
					if (geo is Filter)
					{
						leo.FilterOptionals.Add((Filter)geo);
					}
				}
			}

			foreach (GeometryCombi geomCombi in geoCombi.GeometryCombis)
			{
				// The first child combination that forms complete lamp data becomes the main lamp
				// data and ends the scan. Combinations before it that have only an equipment add
				// their optional lamps as alternatives.
				LampData lampdata = GetLampData(geomCombi,false);
				if (lampdata != null)
				{
					leo.LampData = lampdata;
					break;
				}
				else
				{
					Equipment equip = null;
					foreach (Geometry geo in geomCombi.Geometries)
					{
						if ((geo.NodeType == (int)GeometryType.EQUIPMENT) &&
							 (geo.NodeSubType == (int)GeometrySubType.EQUIPMENT))
							equip = (Equipment) geo;
					}

					if (equip != null)
					{
						foreach (GeometryOptional geoOpt in geomCombi.GeometryOptionals)
						{
							foreach (Geometry geo in geoOpt.Geometries)
							{
								if ((geo.NodeType == (int)GeometryType.EQUIPMENT) &&
									 (geo.NodeSubType == (int)GeometrySubType.LAMP))
								{
									LampData lampdata2 = new LampData();
									lampdata2.Equip = equip;
									lampdata2.Lamp = (LampGeometry) geo;
									leo.LampDataOptionals.Add(lampdata2);
								}
							}
						}
					}
				}
			}

			foreach (GeometryCombiOptional optgeomCombi in geoCombi.GeometryCombiOptionals)
			{
				idCounter++;
				foreach (GeometryCombi geomCombi in optgeomCombi.GeometryCombis)
				{
					LampData lampdata = GetLampData(geomCombi, false);
					if (lampdata != null)
					{
						LampData lampData = lampdata;
						lampData.OptionalID = idCounter;
						leo.LampDataOptionals.Add(lampData);
					}

					Equipment equip = null;
					foreach (Geometry geo in geomCombi.Geometries)
					{
						if ((geo.NodeType == (int)GeometryType.EQUIPMENT) &&
							 (geo.NodeSubType == (int)GeometrySubType.EQUIPMENT))
							equip = (Equipment) geo;
					}

					if (equip != null)
					{
						foreach (GeometryOptional geoOpt in geomCombi.GeometryOptionals)
						{
							foreach (Geometry geo in geoOpt.Geometries)
							{
								if ((geo.NodeType == (int)GeometryType.EQUIPMENT) &&
									 (geo.NodeSubType == (int)GeometrySubType.LAMP))
								{
									LampData lampdata2 = new LampData();
									lampdata2.Equip = equip;
									lampdata2.Lamp = (LampGeometry) geo;
									leo.LampDataOptionals.Add(lampdata2);
								}
							}
						}
					}
				}
			}

			// A LEO is valid only with a light-emitting surface and at least one lamp data, main
			// or optional.
			if (leo.LightEmittingSurface != null)
			{
				if ((leo.LampData != null) || (leo.LampDataOptionals.Count > 0))
				{
					return leo;
				}
			}

			if (throwException)
				throw new System.ArgumentException("No LEO found");

			return null;
		}

		/// <summary>
		/// Geometrycombination is a DataItem, extracts the information and returns it
		/// </summary>
		/// <param name="geoCombi"></param>
		public static DataItem GetDataItem(GeometryCombi geoCombi)
		{
			return GetDataItem(geoCombi, true);
		}

		/// <summary>
		/// Geometrycombination is a DataItem, extracts the information and returns it
		/// </summary>
		/// <param name="geoCombi"></param>
		public static DataItem GetDataItem(GeometryCombi geoCombi, bool throwException)
		{
			DataItem di = new DataItem();
			foreach (Geometry geo in geoCombi.Geometries)
			{
				if ((GeometrySubType) geo.NodeSubType == GeometrySubType.SHAPE)
				{
					di.Geo = geo;
					break;
				}
			}

			foreach (GeometryCombi geomCombi in geoCombi.GeometryCombis)
			{
				try
				{
					// Child combinations that are not LEOs are skipped silently, including ones
					// that throw while being read.
					LEO leo = GetLEO(geomCombi, false);

					if (leo != null)
						di.LEOList.Add(leo);
				}
				catch
				{
				}
			}

			// Only the shape geometry decides whether this is a data item; a data item without
			// LEOs is still returned.
			if (di.Geo != null)
				return di;

			if (throwException)
				throw new System.ArgumentException("No DataItem found");

			return null;
		}

		/// <summary>
		/// Converts a standard article into a list of dataItem structures
		/// </summary>
		/// <param name="article"></param>
		/// <returns>The data items of the article</returns>
		public static List<DataItem> GetDataItems(Article article)
		{
			List <DataItem> outItems = new List<DataItem>();
			foreach (Geometry geo in article.Geometries)
			{
				DataItem item = new DataItem();
				if ((GeometrySubType) geo.NodeSubType == GeometrySubType.SHAPE)
				{
					item.Geo = geo;
				}

				if (item.Geo != null)
					outItems.Add(item);
			}

			// Top-level LEOs are attached only when the article has exactly one shape, because
			// with several shapes it is unclear which one they belong to.
			if (outItems.Count == 1)
			{
				foreach (GeometryCombi geomCombi in article.GeometryCombis)
				{
					try
					{
						LEO leo = GetLEO(geomCombi, false);

						if (leo != null)
						{
							outItems[0].LEOList.Add(leo);
						}
					}
					catch
					{
					}
				}
			}

			// Every child combination that has a shape becomes its own data item after the
			// top-level shapes.
			foreach (GeometryCombi geomCombi in article.GeometryCombis)
			{
				try
				{
					DataItem item = GetDataItem(geomCombi, false);

					if (item != null)
					{
						outItems.Add(item);
					}
				}
				catch
				{
				}
			}

			return outItems;
		}

		/// <summary>
		/// Counts how often each language appears as a main language or as a translation. Only the
		/// languages with the highest count are returned, so a language missing from any entry
		/// drops out; with no entries the result is empty.
		/// </summary>
		public static List<int> GetCompleteLanguages(BasicObject input)
		{
			List<int> result = new List<int>();
			Dictionary<int, int> langConter = new Dictionary<int, int>();
			foreach (LanguageDependentInformation langDep in input.LangDepInfos)
			{
				if (langConter.ContainsKey(langDep.LangID))
					langConter[langDep.LangID]++;
				else
					langConter[langDep.LangID] = 1;
				foreach (int key in langDep.Translations.Keys)
				{
					if (langConter.ContainsKey(key))
						langConter[key]++;
					else
						langConter[key] = 1;
				}
			}
			int max = 0;
			foreach (int key in langConter.Keys)
			{
				if (langConter[key] > max)
					max = langConter[key];
			}

			foreach (int key in langConter.Keys)
			{
				if (langConter[key] == max)
					result.Add(key);
			}
			return result;
		}

		/// <summary>
		///     Returns all lanugage ids that are present in the langDepInfos.
		/// </summary>
		/// <param name="obj">Structure object</param>
		/// <param name="recursive">Looks into all subnodes too (including all subnodes of the subnodes)</param>
		/// <returns>A list of language IDs</returns>
		public static List<int> GetAllLanguageIds(BasicObject obj, bool recursive)
		{
			Dictionary<int, int> languageIds = new Dictionary<int, int>();
			GetAllLanguageIds(obj, recursive, ref languageIds);

			if (languageIds == null)
				return new List<int>();

			return new List<int>(languageIds.Keys);
		}

		/// <summary>
		///     Returns all lanugage ids that are present in the langDepInfos.
		/// </summary>
		/// <param name="obj">Structure object</param>
		/// <returns>A list of language IDs</returns>
		public static List<int> GetAllLanguageIds(BasicObject obj)
		{
			return GetAllLanguageIds(obj, false);
		}

		/// <summary>
		///     Recursive method, which returns an array of language ids, which can be found down in the geometry tree.
		/// </summary>
		/// <param name="obj">BaseNode where it should be looked for language descriptions</param>
		/// <param name="recursive">Whether the method should search recursive for languages</param>
		/// <param name="languageIds">Array containing all the current matching language ids</param>
		private static void GetAllLanguageIds(BasicObject obj, bool recursive, ref Dictionary<int, int> languageIds)
		{
			// Null subnodes are ignored, so the recursion stops on them.
			if (obj == null) return;

			if (languageIds == null)
				languageIds = new Dictionary<int, int>();

			// Look in the language descriptors of the obj
			if (obj is Group)
			{
				foreach (NumberedObject numObj in ((Group) obj).ContentList)
				{
					LanguageDependentInformation langInfo = numObj.Content as LanguageDependentInformation;
					if (langInfo != null)
					{
						languageIds[langInfo.LangID] = langInfo.LangID;

						foreach (var trans in langInfo.Translations)
						{
							languageIds[trans.Key] = trans.Key;
						}
					}
				}
			}
			else
			{
				foreach (LanguageDependentInformation langInfo in obj.LangDepInfos)
				{
					languageIds[langInfo.LangID] = langInfo.LangID;

					foreach (var trans in langInfo.Translations)
					{
						languageIds[trans.Key] = trans.Key;
					}
				}
			}

			// go through the sub nodes
			if (recursive)
			{
				foreach (object obj2 in obj.GetSubNodes())
				{
					// only BasicObjects may have languageInformations
					if (obj2 is BasicObject)
					{
						GetAllLanguageIds((BasicObject) obj2, true, ref languageIds);
					}
				}
			}
		}

		#region Methods specific to ULD creation

		/// <summary>
		/// create a new IProductDisp6 from fileContent
		/// </summary>
		/// <param name="uldFileObject"></param>
		/// <returns></returns>
		private static IProductDisp6 CreateUldFromFileContent(File uldFileObject)
		{
			var ulCreatorVar = new ULDCreatorClass();
			object result = uldFileObject.BinaryContent;
			return (IProductDisp6)ulCreatorVar.CreateFromSafearray(ref result);
		}

		private static File CorrectItablesInCaseAbsolutePhotometry(File luminairePhotometryFile)
		{
			var photometryModifier = new PhotometryModifier();
			File correctedPhotometryFile;
			// The correction result is used only when the try method reports success. That success
			// path is logged with the caption "Photometry correction error" and the corrected file
			// as context; on failure the original file is returned unchanged.
			if (photometryModifier.TryCorrectITablesInAbsolutePhotometryFile(luminairePhotometryFile, out correctedPhotometryFile))
			{
				WriteUldLog(ErrorClass.Warning, "Photometry correction error", null, correctedPhotometryFile);
			}
			else
			{
				correctedPhotometryFile = luminairePhotometryFile;
			}
			return correctedPhotometryFile;
		}

		/// <summary>
		///     Gets the geometry values of given leo's from a ULD data item, including sub-dataItems.
		/// </summary>
		/// <param name="dataItems">The data item, which geometry values should be returned as a LeoGeometryValues-dictionary.</param>
		/// <returns>A fully loaded dictionary of the leo's in the m3d file.</returns>
		private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValues(
			List<IDataItemDisp8> dataItems, Dictionary<string, LeoGeometryValues> leoValuesResult = null)
		{
			if (leoValuesResult == null)
				leoValuesResult = new Dictionary<string, LeoGeometryValues>();

			// Schleife für alle
			for (int i = 0; i < dataItems.Count(); i++)
			{
				IDataItemDisp8 uldDataItem = dataItems[i];

				// Führe Hauptalgorithmus durch
				var retGeos = GetLeoGeometryValues(uldDataItem);

				foreach (var kvp in retGeos)
				{
					// The first occurrence of a LEO name is kept across data items and their
					// nested items; later ones with the same name are dropped without any message.
					if (!leoValuesResult.ContainsKey(kvp.Key))
						leoValuesResult.Add(kvp.Key, kvp.Value);
				}

				if (uldDataItem.NrDataItems > 0)
				{
					var tmpDataItems = new List<IDataItemDisp8>();
					// Schleife für alle bei denen es zutrifft
					for (int k = 0; k < uldDataItem.NrDataItems; k++)
					{
						tmpDataItems.Add((IDataItemDisp8)uldDataItem.get_DataItem(k));
					}

					GetLeoGeometryValues(tmpDataItems, leoValuesResult);
				}
			}
			return leoValuesResult;
		}

		/// <summary>
		///     Gets the geometry values of given leo's from a ULD data item.
		/// </summary>
		/// <param name="dataItem">The data item, which geometry values should be returned as a LeoGeometryValues-dictionary.</param>
		/// <returns>A fully loaded dictionary of the leo's in the m3d file.</returns>
		private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValues(IDataItemDisp8 uldDataItem)
		{
			var result = new Dictionary<string, LeoGeometryValues>();
			for (int i = 0; i < uldDataItem.NrLightEmittingObj; i++)
			{
				// Create the object and set the default shape2D. This will be overwritten if structure has another one
				var uldLeo = (ILightEmittingObjDisp8)uldDataItem.get_LightEmittingObj(i);
				var leo = new LeoGeometryValues(uldLeo.Name)
				{
					Shape2DId = uldLeo.Shape2D != Shape2DType.L2DTYPE_NONE ? uldLeo.Shape2D : Shape2DType.L2DTYPE_HEMISPHERE,
					Size = ((object[])uldLeo.Size).Cast<double>().ToArray(),
					Position = ((object[])uldLeo.Position).Cast<double>().ToArray(),
					Rotation = ((object[])uldLeo.Rotation).Cast<double>().ToArray()
				};

				result.Add(leo.LeoName, leo);
			}

			return result;
		}

		/// <summary>
		///     Gets the geometry values of the leo's in a m3d fileto make sure the leo's have been assigned correctly to
		///     additional itables.
		/// </summary>
		/// <param name="m3DFile">The m3d file.</param>
		/// <returns>A fully loaded dictionary from the m3d file.</returns>
		private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromM3D(File m3DFile)
		{
			var leoValues = new Dictionary<string, LeoGeometryValues>();

			// With the toolbox disabled an empty dictionary is returned, so later name lookups
			// find nothing and no model values are applied.
			if (!UseM3DToolBox)
				return leoValues;

			IM3DDescr3 modelParser = (IM3DDescr3)new M3DDescr(); // Provides capability to read an M3D file.
			object modelFileContent = m3DFile.BinaryContent;
			modelParser.LoadSafeArray(ref modelFileContent);

			var modelLeoDescriptions = ((IStaticCollection)modelParser.LEODescrs).OfType<ILEODescr>().ToList();

			// fill all leo geometry values
			ReadLeoValuesFromModel(modelLeoDescriptions, leoValues);

			return leoValues;
		}

		/// <summary>
		///     Gets the geometry values of the leo's in a m4d file to make sure the leo's have been assigned correctly to
		///     additional itables.
		/// </summary>
		/// <param name="m4DFile">The m4d file.</param>
		/// <param name="dataItemFilter">If stated, filters out leo objects which are not in this data item.</param>
		/// <returns>A fully loaded dictionary from the m4d file.</returns>
		private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromM4D(File m4DFile, string dataItemFilter = null)
		{
			var leoValues = new Dictionary<string, LeoGeometryValues>();

			if (!UseM3DToolBox)
				return leoValues;

			var modelParser = new M4DDescr(); // Provides capability to read an M4D file.
			object modelFileContent = m4DFile.BinaryContent;
			modelParser.LoadSafeArray(ref modelFileContent);

			// find the data items to get to the leo's
			// if advised, only the matching data item names will be filtered
			var dataItems = ((IStaticCollection)modelParser.DataItemDescrs).OfType<IDataItemDescr3>();
			// A null or empty filter keeps the LEOs of all data items in the model.
			if (!String.IsNullOrEmpty(dataItemFilter))
				dataItems = dataItems.Where((di) => di.Name == dataItemFilter);

			// find all leo's
			var modelLeoDescriptions = new List<ILEODescr>();
			foreach (var dataItem in dataItems)
			{
				var leoDescriptions = ((IStaticCollection)dataItem.LEODescrs).OfType<ILEODescr>();
				modelLeoDescriptions.AddRange(leoDescriptions);
			}

			// fill all leo geometry values 
			ReadLeoValuesFromModel(modelLeoDescriptions, leoValues);

			return leoValues;
		}

		private static void ReadLeoValuesFromModel(List<ILEODescr> modelLeoDescriptions, Dictionary<string, LeoGeometryValues> leoValues)
		{
			// fill all leo geometry values
			foreach (var leoDescr in modelLeoDescriptions)
			{
				var currentLeo = new LeoGeometryValues(leoDescr.Name)
				{
					Shape2DId = leoDescr.Shape2D != Shape2DType.L2DTYPE_NONE ? leoDescr.Shape2D : Shape2DType.L2DTYPE_HEMISPHERE,
					Size = ((object[])leoDescr.Size).Cast<double>().ToArray(),
					Position = ((object[])leoDescr.Position).Cast<double>().ToArray(),
					Rotation = ((object[])leoDescr.Rotation).Cast<double>().ToArray()
				};

				// The first LEO with a given name wins; later duplicates are logged as warnings
				// and ignored, because the dictionary is keyed by name.
				if (!leoValues.ContainsKey(currentLeo.LeoName))
				{
					leoValues.Add(currentLeo.LeoName, currentLeo);
				}
				else
				{
					string msg = "Model with ambiguous leo names: " + currentLeo.LeoName;
					WriteUldLog(ErrorClass.Warning, msg, new InvalidOperationException(), leoDescr);
				}
			}
		}

		/// <summary>
		///     Overrides the geometric structure data of a ULD's link with the <see cref="leoGeometryValuesFromModel" />
		/// </summary>
		/// <param name="leoAssignments">Pairs of Luminaire-Structure LEO objects to Uld-LEO objects</param>
		/// <param name="leoGeometryValuesFromModel">The geometry values of the Leo's from the model</param>
		private static void OverrideLeoGeometryValues(
			Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, Dictionary<string, LeoGeometryValues> leoGeometryValuesFromModel)
		{
			// match all uldLeos to structureLEOS and handle/override the geometry values
			foreach (var leoAssignment in leoAssignments)
			{
				// OnlyShape2DAndSize takes shape and size from the model first, then forces the
				// Shape2D from the catalogue surface, so the model's shape is always overwritten.
				// FileValues ignores the model and uses only catalogue values. Any other mode
				// leaves the ULD LEO untouched.
				switch (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum)
				{
					case OverrideModelGeometryEnum.OnlyShape2DAndSize:
						SetLeoShapeAndSize(leoAssignment.Key, leoGeometryValuesFromModel);
						leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
						break;

					case OverrideModelGeometryEnum.FileValues:
						SetLeoShapeAndSizeFromStructureLeo(leoAssignment);
						SetLeoPositionFromStructureLeo(leoAssignment);
						SetLeoRotationFromStructureLeo(leoAssignment);
						leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
						break;

					default:
						// nothing to set here
						break;
				}
			}
		}

		private static void OverrideDataItemGeometryValues(DataItem structureDataItem, IDataItemDisp8 uldDataItem)
		{
			uldDataItem.Shape3D = structureDataItem.Geo.Shape3D;
			uldDataItem.Size = new object[] { structureDataItem.Geo.SizeX, structureDataItem.Geo.SizeY, structureDataItem.Geo.SizeZ };
		}

		private static void SetLeoPositionFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
		{
			// A missing axis modifier is treated as zero displacement on that axis.
			leoAssignment.Key.Position = new object[]
			{
				(leoAssignment.Value.LightEmittingSurface.ModX != null) ? leoAssignment.Value.LightEmittingSurface.ModX.Displacement : 0.0,
				(leoAssignment.Value.LightEmittingSurface.ModY != null) ? leoAssignment.Value.LightEmittingSurface.ModY.Displacement : 0.0,
				(leoAssignment.Value.LightEmittingSurface.ModZ != null) ? leoAssignment.Value.LightEmittingSurface.ModZ.Displacement : 0.0
			};
		}

		private static void SetLeoShapeAndSizeFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
		{
			leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
			object[] tmpSize = new object[]
			{
				leoAssignment.Value.LightEmittingSurface.SizeX,
				leoAssignment.Value.LightEmittingSurface.SizeY,
				leoAssignment.Value.LightEmittingSurface.SizeZ
			};
			// The catalogue size replaces the ULD size only when it has at least two non-zero
			// dimensions; otherwise the existing size is kept.
			if (IsValidLeoSize(((object[])tmpSize).Cast<double>().ToArray()))
				leoAssignment.Key.Size = tmpSize;
		}

		private static void SetLeoRotationFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
		{
			// A missing axis modifier is treated as a zero basic angle on that axis.
			leoAssignment.Key.Rotation = new object[]
			{
				(leoAssignment.Value.LightEmittingSurface.ModX != null) ? leoAssignment.Value.LightEmittingSurface.ModX.BasicAngle : 0.0,
				(leoAssignment.Value.LightEmittingSurface.ModY != null) ? leoAssignment.Value.LightEmittingSurface.ModY.BasicAngle : 0.0,
				(leoAssignment.Value.LightEmittingSurface.ModZ != null) ? leoAssignment.Value.LightEmittingSurface.ModZ.BasicAngle : 0.0
			};
		}

		/// <summary>
		///     Sets the geometric properties ("Size", "Center and "Shape2D") in an uld LightEmittingObject.
		/// </summary>
		/// <param name="leo">The leo to set up.</param>
		/// <param name="leoGeometryValues">The leo geometric properties as a dictionary. Leo names as keys.</param>
		private static void SetLeoShapeAndSize(ILightEmittingObjDisp8 leo, Dictionary<string, LeoGeometryValues> leoGeometryValues)
		{
			// ULD LEOs whose name is not found in the model keep their current shape and size.
			if (!leoGeometryValues.ContainsKey(leo.Name))
				return;

			var leoValues = leoGeometryValues[leo.Name];
			leo.Shape2D = leoValues.Shape2DId;

			if (IsValidLeoSize(leoValues.Size))
				leo.Size = ((double[]) leoValues.Size).Cast<object>().ToArray();
		}

		/// <summary>
		///     For the extreme case where no rotation is specified by the structure object
		///     and a tool box compatible m4d objec is available, get the rotation from the model and use it
		/// </summary>
		/// <param name="leoAssignments"></param>
		/// <param name="m4DFile"></param>
		private static void CorrectLeoSizesAndRotationM4D(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, File m4DFile)
		{
			var modelParser = new M4DDescr(); // Provides capability to read an M4D file.
			object modelFileContent = m4DFile.BinaryContent;
			modelParser.LoadSafeArray(ref modelFileContent);
			var datItemDescrs = (IStaticCollection)modelParser.DataItemDescrs;
			var modelLeoDescriptions = new List<ILEODescr>();
			foreach (IDataItemDescr3 dataItemDescr in datItemDescrs)
			{
				var tmpCollection = ((IStaticCollection)dataItemDescr.LEODescrs).OfType<ILEODescr>();
				modelLeoDescriptions.AddRange(tmpCollection);
			}

			// With several LEOs each one is matched to a model LEO by name. Only LEOs set to
			// OnlyShape2DAndSize take size and rotation from the model; the model size is used
			// when it has at least two non-zero dimensions, otherwise the size read from the LEO's
			// LDC file.
			if (leoAssignments.Count > 1)
			{
				foreach (var leoAssignment in leoAssignments)
				{
					StringBuilder builder = new StringBuilder();
					builder.AppendLine(leoAssignment.Key.Name);
					for (int i = 0; i < modelLeoDescriptions.Count; i++)
					{
						builder.AppendLine(modelLeoDescriptions[i].Name);
					}

					bool isLmpSearchModel = leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum != OverrideModelGeometryEnum.OnlyShape2DAndSize;
					bool modelNameForLeoFound = modelLeoDescriptions.Any((l) => l.Name.Equals(leoAssignment.Key.Name));
					if (!isLmpSearchModel && modelNameForLeoFound)
					{
						// check for model size override
						if (HasLeoValidSize(modelLeoDescriptions.First((l) => l.Name.Equals(leoAssignment.Key.Name))))
						{
							// The model's Size variant is assigned as is, without conversion to a
							// double array.
							leoAssignment.Key.Size =
								modelLeoDescriptions.First((l) => l.Name.Equals(leoAssignment.Key.Name)).Size;
						}
						else
						{
							var size = GetLeoSizeFromLdc(leoAssignment.Value);
							if (IsValidLeoSize(size))
								leoAssignment.Key.Size = ((double[])size).Cast<object>().ToArray();
						}

						leoAssignment.Key.Rotation = modelLeoDescriptions.First((l) => l.Name.Equals(leoAssignment.Key.Name)).Rotation;
					}
				}
			}
			else // if there is just one leo and only one data item it can get the values from the first list entry
			{
				// With a single LEO the first model LEO is used whatever its name. This assumes
				// the model has at least one LEO description; First throws on an empty model.
				var leoAssignment = leoAssignments.First();
				bool isLmpSearchModel = leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum != OverrideModelGeometryEnum.OnlyShape2DAndSize;
				if (!isLmpSearchModel)
				{
					var modelLeo = modelLeoDescriptions.First();
					// check for model size override
					if (HasLeoValidSize(modelLeo))
					{
						leoAssignment.Key.Size = modelLeo.Size; 
					}
					else
					{
						var size = GetLeoSizeFromLdc(leoAssignment.Value);
						if (IsValidLeoSize(size))
							leoAssignment.Key.Size = ((double[]) size).Cast<object>().ToArray();
					}

					leoAssignment.Key.Rotation = modelLeo.Rotation;
				}
			}
		}

		private static void CorrectLeoSizesAndRotationM3D(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, File m3DFile)
		{
			var modelParser = (IM3DDescr3)new M3DDescr(); // Provides capability to read an M3D file.
			object modelFileContent = m3DFile.BinaryContent;
			modelParser.LoadSafeArray(ref modelFileContent);
			var modelLeoDescriptions = ((IStaticCollection)modelParser.LEODescrs).OfType<ILEODescr>().ToList();

			foreach (var leoDescr in modelLeoDescriptions)
			{
				// Model LEOs without a matching ULD LEO name are skipped, and ULD LEOs absent from
				// the model keep their existing size and rotation.
				if (leoAssignments.Any((l) => l.Key.Name.Equals(leoDescr.Name)))
				{
					var leoAssignment = leoAssignments.First((l) => l.Key.Name.Equals(leoDescr.Name));
					if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.OnlyShape2DAndSize)
					{
						// check for model size override
						if (HasLeoValidSize(leoDescr))
						{
							leoAssignment.Key.Size = leoDescr.Size;
						}
						else
						{
							var size = GetLeoSizeFromLdc(leoAssignment.Value);
							if (IsValidLeoSize(size))
								leoAssignment.Key.Size = ((double[])size).Cast<object>().ToArray();
						}

						leoAssignment.Key.Rotation = leoDescr.Rotation;
					}
				}
			}
		}

		/// <summary>
		///		Returns the size of the given leo as LDC
		/// </summary>
		/// <param name="leo"></param>
		/// <returns></returns>
		private static double[] GetLeoSizeFromLdc(LEO leo)
		{
			// A temporary LEO object is loaded from the LDC file only to read the size stored in
			// the photometry.
			var uldLeo = (ILightEmittingObjDisp8) new LightEmittingObjClass();
			object ldcFileContent = leo.LightEmittingSurface.LDC.BinaryContent;
			uldLeo.LoadFromSafearray(ref ldcFileContent);
			return ((object[])uldLeo.Size).Cast<double>().ToArray();
		}

		/// <summary>
		///		Checks the size of a given leo from the M3D Description.
		///     At least two positive dimensions are required.
		/// </summary>
		/// <param name="leoDescr"></param>
		/// <returns>True if M3d geometry if valid, otherwise false</returns>
		private static bool HasLeoValidSize(ILEODescr leoDescr)
		{
			try
			{
				// Size arrives as a COM variant; a cast failure or a null array is caught and
				// reported as an invalid size instead of aborting the correction.
				return IsValidLeoSize(((object[])leoDescr.Size).Cast<double>().ToArray());
			}
			catch(Exception e)
			{
				WriteUldLog(ErrorClass.Warning, "Invalid leo size.", e, leoDescr);
				return false;
			}
		}

		/// <summary>
		/// Reliable indicator for valid leo size settings. At least two positive dimensions are required.
		/// </summary>
		/// <param name="size"></param>
		/// <returns>True if size setting valid, otherwise False.</returns>
		private static bool IsValidLeoSize(double[] size)
		{
			// A size is accepted when at most one of its components is exactly zero, so a flat
			// surface (e.g. 0.6, 0.6, 0) passes while a line or a point (e.g. 0.6, 0, 0) does not.
			// Negative values are not rejected here.
			return size != null && size.Count(val => val.Equals(0.0)) <= 1;
		}

		/// <summary>
		///     Replaces the filters in an ULD link. Filter relation is expressed via LeoID.
		/// </summary>
		/// <param name="product">The ULD link.</param>
		/// <param name="filterObj">The ULD filter object that defines the desired filter.</param>
		/// <param name="leo">The desired LeoID the filter is assigned to.</param>
		private static void AddFilter(ref IProductDisp6 product, ref ILightEmittingObjDisp8 leo, Filter filterObj)
		{
			var cSpectrum = new CSpectrum(filterObj.SpectrumRef.Content, filterObj.SpectrumRef.Label);
			// Spectra with fewer than 81 data pairs are interpolated first so the ULD conversion
			// always gets a full sample set.
			if (cSpectrum.DataPairCount < 81)
				cSpectrum = cSpectrum.Interpolate();

			// Create FilterController if it does not exist yet
			if (product.FilterController == null)
				product.FilterController = new FilterControllerClass();

			var spec = new _SPECTRUM();
			spec.Values = cSpectrum.ConvertToULDValues().m_arrdIntensities;
			spec.Type = tagSpectrumType.TYPE_TL_VT_SPECTRUM;

			var filterToUse = new FilterObjClass();

			filterToUse.ID = filterObj.ID;

			if (filterObj.SpectrumRef != null)
				filterToUse.SpectrumName = filterObj.SpectrumRef.Label;

			#region Filter data
			try
			{
				if (filterObj.Name != null && !String.IsNullOrEmpty(filterObj.Name.Content))
				{
					filterToUse.set_ArticleName(0, filterObj.Name.Content);
					if (filterObj.Name.Translations != null)
					{
						foreach (int key in filterObj.Name.Translations.Keys)
						{
							if (!string.IsNullOrEmpty(filterObj.GetName(key)))
							{
								filterToUse.set_ArticleName((short)key, filterObj.GetName(key));
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				WriteUldLog(ErrorClass.Warning, "Unable to set filter name", e, filterObj);
			}

			try
			{
				if (filterObj.Number != null && !String.IsNullOrEmpty(filterObj.Number.Content))
				{
					filterToUse.set_ArticleNo(0, filterObj.Number.Content);
					if (filterObj.Number.Translations != null)
					{
						foreach (int key in filterObj.Number.Translations.Keys)
						{
							if (!string.IsNullOrEmpty(filterObj.GetNumber(key)))
							{
								filterToUse.set_ArticleNo((short)key, filterObj.GetNumber(key));
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				WriteUldLog(ErrorClass.Warning, "Unable to set filter number", e, filterObj);
			}
			#endregion

			filterToUse.put_Spectrum(spec);

			// Add Filter Object

			IFilterControllerDisp fcCasted = (IFilterControllerDisp)product.FilterController;

			bool filterFound = false;
			// A filter with the same ID is added to the controller only once; several LEOs can
			// share one filter object.
			for (int i = 0; i < fcCasted.NrFilterObj; i++)
			{
				if (((FilterObj)fcCasted.get_FilterObj(i)).ID == filterToUse.ID)
					filterFound = true;
			}

			if (!filterFound)
				fcCasted.AddFilterObj(filterToUse);

			// Add Filter Relation Object
			IFilterRelationObjDisp filterRelation = new FilterRelationObjClass();


			bool relFound = false;
			IFilterRelationObjDisp foundRelationship = null;
			for (int i = 0; i < fcCasted.NrFilterRelationObj; i++)
			{
				foundRelationship = (IFilterRelationObjDisp)fcCasted.get_FilterRelationObj(i);
				if (foundRelationship.LeoID == leo.ID)
				{
					relFound = true;
					break;
				}
			}

			if (!relFound)
			{
				// New relation IDs are the current count plus one, which gives 1, 2, 3 as long as
				// relations are only appended here. When a relation for this LEO already exists,
				// the filter ID is appended to it instead of creating a second relation for the
				// same LEO.
				filterRelation.ID = fcCasted.NrFilterRelationObj + 1;
				filterRelation.LeoID = leo.ID;
				filterRelation.AddFilterObjID(filterToUse.ID);
				fcCasted.AddFilterRelationObj(filterRelation);
			}
			else
			{
				foundRelationship.AddFilterObjID(filterToUse.ID);
			}
		}

		#endregion

		/// <summary>
		/// Indicates whether DataItem of the input article contains LUMsearch photometry.
		/// </summary>
		/// <param name="article"></param>
		/// <returns></returns>
		public static bool IsLUMsearchArticle(Article article)
		{
			// Any exception during the check counts as "not LUMsearch", so a broken article goes
			// on to normal creation.
			try
			{
				if (article != null)
				{
					var dataItems = GetDataItems(article);
					if (dataItems != null && dataItems.Count > 0)
					{
						foreach (DataItem dataItem in dataItems)
						{
							if (dataItem.LEOList != null && dataItem.LEOList.Count > 0)
							{
								foreach (var leo in dataItem.LEOList)
								{
									if (IsLUMsearchLEO(leo))
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			catch {}
			return false;
		}

		/// <summary>
		/// Indicates whether LEO is a LUMsearch LEO.
		/// </summary>
		/// <param name="leo"></param>
		/// <returns></returns>
		public static bool IsLUMsearchLEO(LEO leo)
		{
			try
			{
				if (leo != null)
				{
					if (leo.LightEmittingSurface != null)
					{
						if (leo.LightEmittingSurface.LDC != null)
						{
							// The "empty" file name is the marker this check treats as LUMsearch
							// photometry.
							if (leo.LightEmittingSurface.LDC.FileName.Equals("empty"))
							{
								return true;
							}
						}
					}
				}
			}
			catch {}
			return false;
		}

		/// <summary>
		/// Indicates whether File is a LUMsearch photometry file.
		/// </summary>
		/// <param name="photometryFile"></param>
		/// <returns></returns>
		public static bool IsLUMsearchPhotometryFile(File photometryFile)
		{
			try
			{
				if (photometryFile != null)
				{
					if (photometryFile.Infos != null && photometryFile.Infos.Count >= 1)
					{
						foreach (var info in photometryFile.Infos)
						{
							// Information type 46 marks the file as LUMsearch photometry; any one
							// matching entry is enough.
							if (info.InformationTypeID == 46)
							{
								return true;
							}
						}
					}
				}
			}
			catch {}
			return false;
		}

		/// <summary>
		/// Creates an ULD from the article and sends it to a project with a selected MOC from the existing eqiupment.
		/// </summary>
		/// <param name="luminaire"></param>
		public static void CreateULDAndSendToProjectWithSelectedEquipment(Article luminaire, Equipment selectedEquipment)
		{
			bool equipmentFound = false;
			foreach (Equipment equipment in luminaire.GetEquipments())
			{
				if (equipment.ID == selectedEquipment.ID)
				{
					// The selected equipment gets sort number 0 and every other one gets 1, which
					// puts it first as the default; the flag records whether the selection belongs
					// to this article at all.
					equipment.SortNo = 0;
					equipmentFound = true;
				}
				else
				{
					equipment.SortNo = 1;
				}
			}
			if (!equipmentFound)
			{
				WriteUldLog(ErrorClass.Warning, "Unable to create set default equipment.", new Exception("Selected equipment is not part of article."), luminaire);
				return;
			}
			// Mixing the selected equipment's hash into the article ID gives each chosen equipment
			// a distinct product identity, so sending the same article with another equipment does
			// not collide with the earlier one. The caller's article ID is restored after the call.
			var originalId = luminaire.ID;
			luminaire.ID ^= selectedEquipment.GetHashCode();
			try
			{
				CreateULDAndSendToProject(luminaire);
			}
			finally
			{
				luminaire.ID = originalId;
			}
		}

		/// <summary>
		/// Creates an ULD from the article and sends it to a project
		/// </summary>
		/// <param name="luminaire"></param>
		public static void CreateULDAndSendToProject(Article luminaire)
		{
			// LUMsearch articles are refused before any COM object is created.
			if (IsLUMsearchArticle(luminaire))
			{
				WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
				return;
			}
			try
			{
				var converter = new ULDCreatorClass(); //Class COM object for ULD (DIALux) to ULD (LuminaireManager) conversion
				converter.Product = CreateComplexULD(luminaire);
				converter.SendToProject();
			}
			catch (Exception e)
			{
				// An exception that WriteUldLog has already recorded carries the LOGSTATUS mark;
				// returning here keeps the same failure from being written twice.
				if (e.Data != null && e.Data.Contains("LOGSTATUS") && (string) e.Data["LOGSTATUS"] == "LOGGED")
					return;

				WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", e, luminaire);
			}
		}

		/// <summary>
		/// Creates an ULD from the article and sends it to a project
		/// </summary>
		/// <param name="luminaire"></param>
		public static void CreateULDAndSendToProject(object luminaire)
		{
			try
			{
				if (luminaire != null && luminaire is Article)
				{
					if (IsLUMsearchArticle((Article)luminaire))
					{
						WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
						return;
					}
					CreateULDAndSendToProject((Article)luminaire);
				}
			}
			catch (Exception e)
			{
				if (e.Data != null && e.Data.Contains("LOGSTATUS") && (string)e.Data["LOGSTATUS"] == "LOGGED")
					return;

				WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", e, luminaire);
			}
		}

		internal static byte[] CreateULDAndReturnSafearray(Article luminaire)
		{
			try
			{
				if (IsLUMsearchArticle(luminaire))
				{
					WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
					return null;
				}
				var converter = new ULDCreatorClass(); //Class COM object for ULD (DIALux) to ULD (LuminaireManager) conversion
				converter.Product = CreateComplexULD(luminaire);
				return (byte[]) ((IProductDisp6)converter.Product).SaveSafeArray();
			}
			catch (Exception e)
			{
				if (e.Data != null && e.Data.Contains("LOGSTATUS") && (string)e.Data["LOGSTATUS"] == "LOGGED")
					return null;

				WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", e, luminaire);
				return null;
			}
		}

		public static void CreateTestULDAndSendToProject(Article luminaire)
		{
			if (IsLUMsearchArticle(luminaire))
			{
				WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
				return;
			}

			//Creat new identifier for this luminaire, test purpose - the numbers will be negative or null
			int articleId = ToolSettingsAccess.GetOptionSave("TestID", -1);
			DateTime lastUse = ToolSettingsAccess.GetOptionSave("LastLuminaireTest", DateTime.Now);

			// Test IDs count down from -1 within one day (-1, -2, -3, ...) and restart at -1 on
			// the first test of a new day. The default "last use" is now, so the first run ever
			// gives -2.
			if (lastUse.Date < DateTime.Now.Date) articleId = -1;
			else articleId--;

			try
			{
				//Save information about this luminaire - new id, the time of the last usage
				ToolSettingsAccess.SetOption("LastLuminaireTest", DateTime.Now);
				ToolSettingsAccess.SetOption("TestID", articleId);
				ToolSettingsAccess.SaveSettings();
			}
			catch (Exception e)
			{
				WriteUldLog(ErrorClass.Error, "Unable to create and/or send a Test-ULD.", e, luminaire);
			}
			//ну и задаем его новый идентификатор в DIALication
			var converter = new ULDCreatorClass(); //Class COM object for ULD (DIALux) to ULD (LuminaireManager) conversion
			try
			{
				converter.Product = CreateComplexULD(luminaire);
				((IProduct5)converter.Product).ArticleID = articleId; //Set the new identifier for this luminaire
			}
			catch (Exception e)
			{
				WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", e, luminaire);
				return;
			}

			converter.SendToProject();
			Console.WriteLine(articleId);
		}

		public static bool TestULD(Article luminaire)
		{
			if (IsLUMsearchArticle(luminaire))
			{
				WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
				return false;
			}
			try
			{
				var converter = new ULDCreatorClass();
				converter.Product = CreateComplexULD(luminaire);
				return true;
			}
			catch (Exception e)
			{
				if (e.Data != null && e.Data.Contains("LOGSTATUS") && (string)e.Data["LOGSTATUS"] == "LOGGED")
					return false;

				WriteUldLog(ErrorClass.Error, "Unable to create and/or send a Test-ULD.", e, luminaire);
				return false;
			}
		}

		/// <summary>
		/// This path has no LUMsearch check and no exception handling; errors propagate to the
		/// caller.
		/// </summary>
		public static void CreateULDAndSaveToDatabase(Article luminaire, string manufacturer)
		{
			var converter = new ULDCreatorClass(); //Class COM object for ULD (DIALux) to ULD (LuminaireManager) conversion
			converter.Product = CreateComplexULD(luminaire);
			converter.SaveToDatabase(manufacturer, 0, 0);
		}

		public static void CreateULDAndSendToUserDatabase(Article luminaire)
		{
			if (IsLUMsearchArticle(luminaire))
			{
				WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
				return;
			}
			var converter = new ULDCreatorClass(); //Class COM object for ULD (DIALux) to ULD (LuminaireManager) conversion
			converter.Product = CreateComplexULD(luminaire);
			converter.SendToUserDatabase();
		}

		public static void CreateULDAndSaveToFile(Article luminaire, string fileName)
		{
			if (IsLUMsearchArticle(luminaire))
			{
				WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has LUMsearch photometry."), luminaire);
				return;
			}
			var converter = new ULDCreatorClass(); //Class COM object for ULD (DIALux) to ULD (LuminaireManager) conversion
			converter.Product = CreateComplexULD(luminaire);
			converter.SaveULD(fileName);
		}

		private static File GetModuleLDC(Module module)
		{
			File result = null;

			if (module == null)
				return null;

			// Counts channels that supply a photometry file. The module LDC comes from a channel
			// file only when every channel supplies one; the last file found is then returned.
			int linkOnlyChannelCounter = 0;

			//Check whether the module contains any link-only geometries
			foreach (Geometry geo in module.Geometries)
			{
				// A photometric geometry with its own LDC directly on the module takes priority
				// over any channel photometry.
				if ((geo is PhotometricGeometry) && ((PhotometricGeometry) geo).LDC != null)
				{
					return ((PhotometricGeometry) geo).LDC;
				}
			}

			foreach (Channel channel in module.Channels)
			{
				foreach (Geometry geo in channel.Geometries)
				{
					// An equipment photometry file ends that channel's scan. Lamp files do not end
					// it, so a channel with several lamp files raises the counter more than once.
					if (geo is Equipment && ((Equipment) geo).PhotometryFile != null)
					{
						result = ((Equipment) geo).PhotometryFile;
						linkOnlyChannelCounter++;
						break;
					}
					if (geo is LampGeometry && ((LampGeometry) geo).PhotometryFile != null)
					{
						result = ((LampGeometry) geo).PhotometryFile;
						linkOnlyChannelCounter++;
					}
				}
			}

			if (linkOnlyChannelCounter == module.Channels.Count)
				return result;

			return null;
		}

		private static void WriteUldLog(ErrorClass errorClass, string caption, Exception ex, object luminaireStructureObject)
		{
			try
			{
				// Entries below the configured minimum class are dropped before any file access,
				// so raising MinErrorClassToLog also avoids creating the log folder.
				if (errorClass < _minErrorClass)
					return;

				String logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DIALux");

				if (!Directory.Exists(logPath))
				{
					Directory.CreateDirectory(logPath);
				}

				String logFile = Path.Combine(logPath, Application.ProductName + "UldEngine.log");

				StringBuilder builder = new StringBuilder();
				builder.AppendLine("----------------------------------------------------------------------");
				builder.AppendLine("Timestamp: " + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd hh:mm:ss UTC"));
				builder.AppendLine("ApplicationVersion: " + Application.ProductVersion);
				builder.AppendLine("Errorclass: " + errorClass);
				builder.AppendLine("Caption: " + caption);

				if (luminaireStructureObject != null)
				{
					if (luminaireStructureObject is Article)
						builder.AppendLine("Article: " + (((Article)luminaireStructureObject).InternalIdentifier ?? "<information not available>"));
					if (luminaireStructureObject is LampGeometry)
						builder.AppendLine("Lamp: " + (((LampGeometry)luminaireStructureObject).GetName(0) ?? "<information not available>"));
				}

				if (ex != null)
				{
					builder.AppendLine("Errormessage: " + ex.Message);
					builder.AppendLine("Source: " + ex.Source);
					builder.AppendLine("StackTrace: " + ex.StackTrace);
					builder.AppendLine("MethodeName: " + (ex.TargetSite != null ? ex.TargetSite.Name : "<information not available>"));
					builder.AppendLine("AssemblyName: " + (ex.TargetSite != null ? ex.TargetSite.Module.Assembly.FullName : "<information not available>"));
					try
					{
						builder.AppendLine("AssemblyFileVersion: " +
						                   (ex.TargetSite != null
							                   ? ((System.Reflection.AssemblyFileVersionAttribute) ex.TargetSite.Module.Assembly
								                   .GetCustomAttributes(typeof (System.Reflection.AssemblyFileVersionAttribute), false)[0]).Version
							                   : "<information not available>"));
					}
					catch
					{
						builder.AppendLine("AssemblyFileVersion: <information not available>");
					}

					builder.AppendLine("AssemblyFromGAC: " +
					                   (ex.TargetSite != null
						                   ? ex.TargetSite.Module.Assembly.GlobalAssemblyCache.ToString()
						                   : "<information not available>"));
				}
				builder.AppendLine("----------------------------------------------------------------------");
				builder.AppendLine();

				System.IO.File.AppendAllText(logFile, builder.ToString());

				if (ex != null)
					ex.Data.Add("LOGSTATUS", "LOGGED");
			}
			catch
			{
			}
		}
	}
}
