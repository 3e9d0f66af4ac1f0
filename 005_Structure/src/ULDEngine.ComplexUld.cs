using Dial.Dialux.UnifiedLuminaireData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
	public static partial class ULDEngine
	{
		/// <summary>
		/// Builds the ULD product of an article: one ULD data item for each data item of the article
		/// (GetDataItems) with its LEOs. A LEO takes its surface, heights and light output ratio from
		/// its photometry (the surface's LDC, else the LDC of its module; absolute photometry gets its
		/// I-tables corrected first), its place from the catalogue, the lamp data of its main and
		/// optional equipments and, unless NoSprectrum, its filters. The LEO's
		/// OverrideModelGeometryEnum decides what is taken from a model (the article's M4D, else the
		/// data item's M3D) or from the article's ULD file.
		/// </summary>
		private static IProductDisp6 CreateComplexULD(Article article)
		{
			List<DataItem> dataItems = GetDataItems(article);
			if (dataItems.Count == 0)
				throw new ArgumentException("The article has no data item.");

			IProductDisp6 product = new ProductClass();
			product.ArticleID = article.ID;
			product.Manufacturer = article.Manufacturer;
			SetLanguageTexts(article, article.GetName, product.set_ArticleName);
			SetLanguageTexts(article, article.GetNumber, product.set_ArticleNo);
			SetLanguageTexts(article, article.GetDescription, product.set_Description);
			if (article.M4D != null)
			{
				object m4DContent = article.M4D.BinaryContent;
				product.LoadM4DFromSafearray(ref m4DContent);
			}

			Dictionary<string, LeoGeometryValues> uldFileLeoValues = GetLeoGeometryValuesFromUldFile(article);
			int leoID = 0;
			foreach (DataItem dataItem in dataItems)
			{
				var uldDataItem = (IDataItemDisp8)new DataItemClass();
				uldDataItem.Name = dataItem.Geo.PartName;
				OverrideDataItemGeometryValues(dataItem, uldDataItem);
				uldDataItem.Position = GetDisplacements(dataItem.Geo);
				uldDataItem.Rotation = GetBasicAngles(dataItem.Geo);
				if (!IgnoreRotationOrder)
					uldDataItem.RotationOrder = dataItem.Geo.RotationOrder;
				if (dataItem.Geo.M3D != null)
				{
					object m3DContent = dataItem.Geo.M3D.BinaryContent;
					uldDataItem.LoadM3DFromSafearray(ref m3DContent);
				}

				var leoAssignments = new Dictionary<ILightEmittingObjDisp8, LEO>();
				foreach (LEO leo in dataItem.LEOList)
				{
					ILightEmittingObjDisp8 uldLeo = CreateUldLeo(leo, ++leoID);
					if (!NoSprectrum)
					{
						if (leo.Filter != null && leo.Filter.SpectrumRef != null)
							AddFilter(ref product, ref uldLeo, leo.Filter);
						foreach (Filter filter in leo.FilterOptionals)
						{
							if (filter.SpectrumRef != null)
								AddFilter(ref product, ref uldLeo, filter);
						}
					}
					uldDataItem.AddLightEmittingObj(uldLeo);
					leoAssignments.Add(uldLeo, leo);
				}

				ApplyModelGeometry(article, dataItem, leoAssignments, uldFileLeoValues);
				product.AddDataItem(uldDataItem);
			}

			return product;
		}

		private static ILightEmittingObjDisp8 CreateUldLeo(LEO leo, int leoID)
		{
			PhotometricGeometry surface = leo.LightEmittingSurface;
			File ldc = surface.LDC ?? (leo.LampData != null ? GetModuleLDC(leo.LampData.Module) : null);
			if (ldc == null || ldc.BinaryContent == null)
				throw new ArgumentException("The light-emitting object has no photometry.");

			object ldcContent = CorrectItablesInCaseAbsolutePhotometry(ldc).BinaryContent;
			var uldLeo = (ILightEmittingObjDisp8)new LightEmittingObjClass();
			uldLeo.LoadFromSafearray(ref ldcContent);
			uldLeo.ID = leoID;
			uldLeo.Name = !string.IsNullOrEmpty(surface.PartName) ? surface.PartName
				: !string.IsNullOrEmpty(surface.GetName(0)) ? surface.GetName(0) : "LEO " + leoID;
			uldLeo.Position = GetDisplacements(surface);
			uldLeo.Rotation = GetBasicAngles(surface);
			if (!IgnoreRotationOrder)
				uldLeo.RotationOrder = surface.RotationOrder;

			// The catalogue's equipments replace the lamp sets of the photometry file, ordered as
			// LampData compares them (by the equipment's SortNo), so the default comes first.
			var lampDatas = new List<LampData>();
			if (leo.LampData != null)
				lampDatas.Add(leo.LampData);
			lampDatas.AddRange(leo.LampDataOptionals);
			uldLeo.RemoveAllLampData();
			foreach (LampData lampData in lampDatas.OrderBy(lampData => lampData))
				uldLeo.AddLampData(CreateUldLampData(lampData));

			return uldLeo;
		}

		/// <summary>
		/// Flux is the flux of the whole lamp set: the lamp's flux times the equipment's number of
		/// lamps (a number below 1, as in absolute photometry, counts as one lamp).
		/// </summary>
		private static ILampData CreateUldLampData(LampData lampData)
		{
			ILampData uldLampData = new LampDataClass();
			int noLamps = 1;
			if (lampData.Equip != null)
			{
				uldLampData.NoLamps = lampData.Equip.NoLamps;
				uldLampData.TotalLoad = lampData.Equip.TotalLoad;
				noLamps = Math.Max(1, lampData.Equip.NoLamps);
			}

			if (lampData.Lamp != null)
			{
				SetLanguageTexts(lampData.Lamp, lampData.Lamp.GetName, uldLampData.set_Name);
				if (lampData.Lamp.LampData != null)
					uldLampData.Flux = lampData.Lamp.LampData.Flux * noLamps;
			}
			else if (lampData.Module != null)
			{
				SetLanguageTexts(lampData.Module, lampData.Module.GetName, uldLampData.set_Name);
				if (lampData.Equip == null)
					uldLampData.TotalLoad = lampData.Module.TotalLoad;
			}

			return uldLampData;
		}

		/// <summary>
		/// The LEO geometry of a model (the article's M4D, else the data item's M3D), else of the
		/// article's ULD file, is applied as each LEO's OverrideModelGeometryEnum says; the LEO sizes
		/// and rotations are then corrected from the model. A model that can't be read is logged as a
		/// warning and the catalogue's geometry stays.
		/// </summary>
		private static void ApplyModelGeometry(Article article, DataItem dataItem, Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments,
			Dictionary<string, LeoGeometryValues> uldFileLeoValues)
		{
			Dictionary<string, LeoGeometryValues> leoGeometryValues = uldFileLeoValues;
			File model = article.M4D ?? dataItem.Geo.M3D;
			bool modelRead = false;
			try
			{
				if (model != null)
				{
					leoGeometryValues = model == article.M4D
						? GetLeoGeometryValuesFromM4D(model, dataItem.Geo.PartName)
						: GetLeoGeometryValuesFromM3D(model);
					modelRead = UseM3DToolBox;
				}
			}
			catch (Exception e)
			{
				WriteUldLog(ErrorClass.Warning, "Unable to read the model; the catalogue's geometry is used.", e, article);
			}

			OverrideLeoGeometryValues(leoAssignments, leoGeometryValues);

			if (modelRead && leoAssignments.Count > 0)
			{
				if (model == article.M4D)
					CorrectLeoSizesAndRotationM4D(leoAssignments, model);
				else
					CorrectLeoSizesAndRotationM3D(leoAssignments, model);
			}
		}

		/// <summary>
		/// The LEO geometry of the ULD file stored with the article; empty without one, or (with a
		/// warning) when it can't be read.
		/// </summary>
		private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromUldFile(Article article)
		{
			var uldDataItems = new List<IDataItemDisp8>();
			try
			{
				if (article.ULDFile != null && article.ULDFile.BinaryContent != null)
				{
					IProductDisp6 uldProduct = CreateUldFromFileContent(article.ULDFile);
					for (int i = 0; i < uldProduct.NrDataItems; i++)
						uldDataItems.Add((IDataItemDisp8)uldProduct.get_DataItem(i));
				}
			}
			catch (Exception e)
			{
				WriteUldLog(ErrorClass.Warning, "Unable to read the ULD file of the article.", e, article);
			}
			return GetLeoGeometryValues(uldDataItems);
		}

		private static void SetLanguageTexts(BasicObject source, Func<int, string> getText, Action<short, string> setText)
		{
			foreach (int langID in GetAllLanguageIds(source))
			{
				string text = getText(langID);
				if (!string.IsNullOrEmpty(text))
					setText((short)langID, text);
			}
		}

		/// <summary>
		/// A missing axis modifier counts as no displacement on that axis.
		/// </summary>
		private static object[] GetDisplacements(Geometry geometry)
		{
			return new object[]
			{
				geometry.ModX != null ? geometry.ModX.Displacement : 0.0,
				geometry.ModY != null ? geometry.ModY.Displacement : 0.0,
				geometry.ModZ != null ? geometry.ModZ.Displacement : 0.0
			};
		}

		/// <summary>
		/// A missing axis modifier counts as a basic angle of zero on that axis.
		/// </summary>
		private static object[] GetBasicAngles(Geometry geometry)
		{
			return new object[]
			{
				geometry.ModX != null ? geometry.ModX.BasicAngle : 0.0,
				geometry.ModY != null ? geometry.ModY.BasicAngle : 0.0,
				geometry.ModZ != null ? geometry.ModZ.BasicAngle : 0.0
			};
		}
	}
}
