using System.Collections.Generic;
using System.Linq;
using StructureEnums;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;

namespace Structure
{
	public static class ArticleDeSerializer
	{
		public static void Write(Article article, string filePath)
		{
			// FileMode.Create truncates any existing file at this path.
			using (FileStream fs = System.IO.File.Open(filePath, FileMode.Create))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(fs, article);
				fs.Flush();
			}

		}

		public static Article Read(string filePath)
		{
			using (FileStream fs = System.IO.File.Open(filePath, FileMode.Open))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// Throws InvalidCastException if the file holds an object other than an Article;
				// FileMode.Open throws if the file is missing.
				return (Article)formatter.Deserialize(fs);
			}
		}
	}

	/// <summary>
	/// Obsolete with error set to true, so any reference to this class fails to compile.
	/// </summary>
	[Obsolete("Die Funktionalität dieser Klasse scheint nicht den Erwartungen des Entwicklers während der Entwicklung zu entsprechen und sollte nicht verwendet werden.", true)]
	public class SetEquipmentSortNoToOptionalLampPower : IObjectModificator<Article>
	{
		public void Modify(Article operand)
		{
			List<DataItem> lDataItems;

			try
			{
				lDataItems = ULDEngine.GetDataItems(operand);
			}
			catch (Exception)
			{
				lDataItems = new List<DataItem>();
			}
			
			foreach (LampData ld in lDataItems.SelectMany(item => item.LEOList).SelectMany(leo => leo.LampDataOptionals))
			{
				int sortNr = (int)ld.Lamp.LampData.Power;
				ld.Equip.SortNo = sortNr;
			}
		}
	}
}
