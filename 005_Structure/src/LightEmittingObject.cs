/*
 * Saves an Article to a file with BinaryFormatter and loads it back. On loading, each type named
 * in the stream passes through ArticleSerializationBinder, which admits only this library's types,
 * primitives, a few value types, and generic collections of these. The modifier class copies each
 * optional lamp's power into its equipment's sort number.
 */
using System.Collections.Generic;
using System.Linq;
using StructureEnums;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;

namespace Structure
{
	public static class ArticleDeSerializer
	{
		public static void Write(Article article, string filePath)
		{
			// FileMode.Create truncates an existing file, so a shorter article leaves no old bytes
			// behind.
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
				// Only reading checks types: a disallowed type is refused before its object is
				// built.
				BinaryFormatter formatter = new BinaryFormatter { Binder = new ArticleSerializationBinder() };
				return (Article)formatter.Deserialize(fs);
			}
		}
	}

	/// <summary>
	/// Lets an article file name only the types an article is made of: the types of this library,
	/// and the generic collections of mscorlib over them or over primitive types. Any other type is
	/// refused before it is created.
	/// </summary>
	internal sealed class ArticleSerializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Passing true makes an unresolvable name throw instead of returning null, so
			// IsArticleType never receives null.
			Type type = Type.GetType(typeName + ", " + assemblyName, true);
			if (!IsArticleType(type))
				throw new SerializationException("An article file cannot hold the type " + type.FullName + ".");
			return type;
		}

		private static bool IsArticleType(Type type)
		{
			if (type.IsArray)
				return IsArticleType(type.GetElementType());
			if (type.Assembly == typeof(Article).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(Guid))
				return true;
			// Every generic argument must pass as well, so Dictionary<string, List<int>> is
			// admitted and List<object> is refused.
			return type.IsGenericType && type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic" && type.GetGenericArguments().All(IsArticleType);
		}
	}

	/// <summary>
	/// With the error flag set, any reference to this class fails to compile.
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
				// If fetching the items throws, the list stays empty and nothing is changed.
				lDataItems = new List<DataItem>();
			}
			
			foreach (LampData ld in lDataItems.SelectMany(item => item.LEOList).SelectMany(leo => leo.LampDataOptionals))
			{
				// The cast drops any fraction, so a power of 35.8 gives sort number 35.
				int sortNr = (int)ld.Lamp.LampData.Power;
				ld.Equip.SortNo = sortNr;
			}
		}
	}
}
