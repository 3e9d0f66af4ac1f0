/*
 * Builds search-table rows for one product-structure group: the method switches on the requested
 * search category, pulls the matching value out of the group, and appends one SearchTableEntry per
 * language id to the caller's list. Values come from three places: the group's own members (name,
 * ID, description, sort number), the first item in its ContentList that passes a type and field
 * test, or AddGroupAdditionalFileIdToEntry for the file-path categories. A category with no case
 * adds nothing, and its (part, category) pair is recorded once in the instance field
 * _unimplementedCombinations, which is shared with the rest of the partial class. Every case that
 * is handled counts as success even when it finds no value, so such pairs are not recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotometrySuite.Core.Output.WebPages;
using SearchTableWorksEnums;
using StructureEnums;

namespace SearchTableWorks
{
	public partial class SearchTableManager : IDisposable
	{
		#region Private Methods

		/// <summary>
		/// Adds the group entry.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="part">The part.</param>
		/// <param name="searchCategory">Category of the search.</param>
		/// <param name="langIds">The language ids.</param>
		/// <param name="articleId">The article id.</param>
		/// <param name="entries">The entries.</param>
		private void AddGroupEntry(Structure.Group group, ProductParts part, SearchCategories searchCategory, IEnumerable<int> langIds, int articleId, ref List<SearchTableEntry> entries)
		{
			// Each named case sets this to true whether or not it added any rows; only the default
			// branch leaves it false, and that is what triggers the bookkeeping after the switch.
			bool success;
			// Any category value that matches no case below falls through to default, which adds
			// no rows and marks the pair as unimplemented.
			switch (searchCategory)
			{
				case SearchCategories.GroupNumber:
					// One row per language id: with langIds {1, 2} this adds two rows that share
					// the group ID but may carry different names. An empty langIds adds nothing
					// and still counts as success.
					foreach (int langId in langIds)
					{
						// The name is looked up per language inside the loop, so each row holds
						// that language's value, whatever GetName returns for it.
						object content = group.GetName(langId);

						// Argument order used throughout: article id, language id, part, category,
						// content, group id. The last argument is always the group's ID, whatever
						// the content is.
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, content, group.ID);
						// entries is passed by ref but never reassigned here, so the caller's list
						// simply grows. A null list throws at the first Add, which is only reached
						// when there is something to add.
						entries.Add(entry);
					}
					success = true;
					break;
				case SearchCategories.PackUnit:
					{
						// The content is the group's ID, read once before the loop, so every
						// language row carries the same value.
						object content = group.ID;

						foreach (int langId in langIds)
						{
							SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, content, group.ID);
							entries.Add(entry);
						}
					}
					success = true;
					break;
				case SearchCategories.Pic1FileID:
					// Scans ContentList in enumeration order for the first file item at SortNo 0
					// that also passes the FileCategory, NodeType and NodeSubType tests. Its ID
					// becomes the content of each row.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						// The type test guards the repeated casts on the next line; items of any
						// other type are skipped.
						if (nObj.Content is Structure.File)
						{
							// All four conditions must hold. Because && short-circuits, the later
							// casts and reads are skipped as soon as one condition fails. The
							// subtype is compared against DocumentTypes.Picture converted to int.
							if ((nObj.SortNo == 0) && (((Structure.File)nObj.Content).FileCategory == 1) && (((Structure.File)nObj.Content).NodeType == 5) && (((Structure.File)nObj.Content).NodeSubType == (int)StructureEnums.DocumentTypes.Picture))
							{
								// The stored value is the file's ID, not a path; the PicNFilePath
								// cases further down go through a separate helper.
								object content = ((Structure.File)nObj.Content).ID;

								foreach (int langId in langIds)
								{
									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, content, group.ID);
									entries.Add(entry);
								}
								// This break sits inside the if, so it leaves the ContentList
								// foreach and not the switch. Only the first matching file yields
								// rows; a second match at the same SortNo is ignored.
								break;
							}
						}
					}
					
					// Reached with or without a match, so a group without such a picture adds no
					// rows and is not recorded as unimplemented.
					success = true;
					break;
				case SearchCategories.Pic2FileID:
					// Same first-match scan as Pic1FileID, but it requires SortNo 1, so the two
					// categories cannot pick the same item.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.File)
						{
							if ((nObj.SortNo == 1) && (((Structure.File)nObj.Content).FileCategory == 1) && (((Structure.File)nObj.Content).NodeType == 5) && (((Structure.File)nObj.Content).NodeSubType == (int)StructureEnums.DocumentTypes.Picture))
							{
								object content = ((Structure.File)nObj.Content).ID;

								foreach (int langId in langIds)
								{
									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, content, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Description:
					{
						// Read once. A null description means no rows for any language.
						Structure.LanguageDependentInformation description = group.Description;

						if (description != null)
						{
							foreach (int langId in langIds)
							{
								// Fetched per language and stored as returned, so a language with
								// no text still gets a row holding whatever GetContent yields for
								// it.
								object content = description.GetContent(langId);

								SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, content, group.ID);
								entries.Add(entry);
							}
						}
					}
					
					success = true;
					break;
				case SearchCategories.DescriptionInfoGroupID:
					// Adds nothing when there is no description. Otherwise every language row gets
					// the same integer ID.
					if (group.Description != null)
					{
						// The cast throws InvalidCastException if the description's runtime type
						// is not Structure.Information, and the exception leaves the method before
						// any row is added.
						int id = ((Structure.Information)group.Description).ID;

						foreach (int langId in langIds)
						{
							SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, id, group.ID);
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Text1:
					// Text1: takes the first language-dependent item whose DialDefined is 1 and
					// whose InformationTypeID is 12. Text2 to Text10 repeat this scan with 13 to
					// 21, and the cases after them use other literals.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						// The type test is what makes the cast to LanguageDependentInformation
						// below hold. Items of other types never reach the field checks.
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							// Both checks must pass; an item with the right type ID but a
							// DialDefined other than 1 is passed over, and the scan continues.
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 12))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									// Content is resolved per language from the single matched
									// item, so all rows for this category come from the same item.
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								// Leaves the ContentList loop after the first match, so duplicates
								// with the same type ID add no further rows.
								break;
							}
						}
					}

					// Set even when no item matched, so an empty or non-matching ContentList is
					// treated as handled.
					success = true;
					break;
				case SearchCategories.Text2:
					// Text2: same first-match scan, keyed on InformationTypeID 13.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 13))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text3:
					// Text3: same scan, keyed on InformationTypeID 14.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 14))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text4:
					// Text4: same scan, keyed on InformationTypeID 15.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 15))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text5:
					// Text5: same scan, keyed on InformationTypeID 16.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 16))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text6:
					// Text6: same scan, keyed on InformationTypeID 17.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 17))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text7:
					// Text7: same scan, keyed on InformationTypeID 18.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 18))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text8:
					// Text8: same scan, keyed on InformationTypeID 19.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 19))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text9:
					// Text9: same scan, keyed on InformationTypeID 20.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 20))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text10:
					// Text10: same scan, keyed on InformationTypeID 21. Changing any of these
					// literals moves the category to a different item.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 21))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.AcusticCharacteristics:
					// AcusticCharacteristics: same first-match scan, keyed on InformationTypeID
					// 26.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 26))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.MechanicalCharacteristics:
					// MechanicalCharacteristics: same scan, keyed on InformationTypeID 27.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 27))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.ElectricalCharacteristics:
					// ElectricalCharacteristics: same scan, keyed on InformationTypeID 28.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 28))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.EnvironmentalConditions:
					// EnvironmentalConditions: same scan, keyed on InformationTypeID 29.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 29))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.OtherInformation:
					// OtherInformation: same scan, keyed on InformationTypeID 30.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 30))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.ProductKey:
					// ProductKey: same scan, keyed on InformationTypeID 31. The content is the
					// item's per-language text, not a numeric key.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 31))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.PackUnitsA:
					// PackUnitsA: same scan, keyed on InformationTypeID 32. This is unrelated to
					// the PackUnit case, which stores the group ID.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 32))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.PackUnitsB:
					// PackUnitsB: same scan, keyed on InformationTypeID 33.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 33))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.PackUnitsC:
					// PackUnitsC: same scan, keyed on InformationTypeID 34.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 34))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.PackUnitsD:
					// PackUnitsD: same scan, keyed on InformationTypeID 35.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.Information)nObj.Content).InformationTypeID == 35))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text21:
					// Text21 to Text30 select the item by its TypeName instead of its
					// InformationTypeID, but otherwise follow the same first-match pattern.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							// String == is an exact, case-sensitive comparison, so a TypeName of
							// "Text21" or "text21 " does not match.
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text21"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text22:
					// Text22: matched by TypeName "text22".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text22"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text23:
					// Text23: matched by TypeName "text23".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text23"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text24:
					// Text24: matched by TypeName "text24".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text24"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text25:
					// Text25: matched by TypeName "text25".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text25"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text26:
					// Text26: matched by TypeName "text26".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text26"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text27:
					// Text27: matched by TypeName "text27".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text27"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text28:
					// Text28: matched by TypeName "text28".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text28"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text29:
					// Text29: matched by TypeName "text29".
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text29"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Text30:
					// Text30: matched by TypeName "text30". Items with these names can also be
					// emitted by AdditionalText below under their own category names.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName == "text30"))
							{
								Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

								foreach (int langId in langIds)
								{
									object contentValue = content.GetContent(langId);

									SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, contentValue, group.ID);
									entries.Add(entry);
								}
								break;
							}
						}
					}

					success = true;
					break;
				case SearchCategories.AdditionalText:
					// Unlike the cases above, this loop has no break: every qualifying item adds a
					// full set of language rows. Two items named "text23" and "text40" with
					// langIds {1, 2} give four rows.
					foreach (Structure.NumberedObject nObj in group.ContentList)
					{
						if (nObj.Content is Structure.LanguageDependentInformation)
						{
							// Contains is case-sensitive and matches anywhere in the name, so
							// "mytext5" qualifies here too.
							if ((((Structure.Information)nObj.Content).DialDefined == 1) && (((Structure.LanguageDependentInformation)nObj.Content).TypeName.Contains("text")))
							{
								// Strips every "text" from the name and parses the remainder, so
								// "text23" gives 23. A remainder that is not an integer, such as
								// from "text" or "textA", makes Convert.ToInt32 throw
								// FormatException. Rows added before that point stay in the list.
								int text = Convert.ToInt32(((Structure.LanguageDependentInformation)nObj.Content).TypeName.Replace("text", string.Empty));

								// Only numbers above 20 pass: "text21" is kept, while "text12" and
								// "text20" are skipped without error.
								if (text > 20)
								{
									Structure.LanguageDependentInformation content = (Structure.LanguageDependentInformation)nObj.Content;

									foreach (int langId in langIds)
									{
										// This is the only call in the file that passes the extra
										// true argument to GetContent, so these rows may differ
										// from the Text21–Text30 rows for the same item.
										object contentValue = content.GetContent(langId, true);
										// For 23 this builds "AdditionalText23". The value is the
										// same for every language, even though it is built inside
										// the loop.
										string additionalText = String.Format("AdditionalText{0}", text);

										// This uses the constructor that takes a string category,
										// so the row is labelled with the built name rather than
										// SearchCategories.AdditionalText.
										SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, additionalText, contentValue, group.ID);
										entries.Add(entry);
									}
								}
							}
						}
					}

					success = true;
					break;
				case SearchCategories.Pic1FilePath:
					// For each language, a row is built with -1 as its content and handed to
					// AddGroupAdditionalFileIdToEntry with the key "Pic1". The helper runs once
					// per language, and the row is kept only when it returns true.
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						// Both arguments are passed by ref: the helper can change or replace the
						// entry before it is added, and a reassignment of group would carry into
						// later loop turns and the group.ID they use.
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic1", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic2FilePath:
					// Same per-language helper pattern, with the key "Pic2".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic2", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic3FilePath:
					// Same helper pattern, with the key "Pic3".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic3", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic4FilePath:
					// Same helper pattern, with the key "Pic4".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic4", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic5FilePath:
					// Same helper pattern, with the key "Pic5".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic5", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic6FilePath:
					// Same helper pattern, with the key "Pic6".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic6", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic7FilePath:
					// Same helper pattern, with the key "Pic7".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic7", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic8FilePath:
					// Same helper pattern, with the key "Pic8".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic8", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic9FilePath:
					// Same helper pattern, with the key "Pic9".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic9", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pic10FilePath:
					// Same helper pattern, with the key "Pic10".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pic10", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf1FilePath:
					// Same helper pattern, with the key "Pdf1"; the Pdf cases differ from the Pic
					// cases only in this key.
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf1", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf2FilePath:
					// Same helper pattern, with the key "Pdf2".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf2", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf3FilePath:
					// Same helper pattern, with the key "Pdf3".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf3", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf4FilePath:
					// Same helper pattern, with the key "Pdf4".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf4", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf5FilePath:
					// Same helper pattern, with the key "Pdf5".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf5", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf6FilePath:
					// Same helper pattern, with the key "Pdf6".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf6", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf7FilePath:
					// Same helper pattern, with the key "Pdf7".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf7", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf8FilePath:
					// Same helper pattern, with the key "Pdf8".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf8", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf9FilePath:
					// Same helper pattern, with the key "Pdf9".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf9", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Pdf10FilePath:
					// Same helper pattern, with the key "Pdf10".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "Pdf10", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File1FilePath:
					// Same helper pattern, with the key "File1"; the File cases differ from the
					// others only in this key.
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File1", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File2FilePath:
					// Same helper pattern, with the key "File2".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File2", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File3FilePath:
					// Same helper pattern, with the key "File3".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File3", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File4FilePath:
					// Same helper pattern, with the key "File4".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File4", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File5FilePath:
					// Same helper pattern, with the key "File5".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File5", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File6FilePath:
					// Same helper pattern, with the key "File6".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File6", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File7FilePath:
					// Same helper pattern, with the key "File7".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File7", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File8FilePath:
					// Same helper pattern, with the key "File8".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File8", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File9FilePath:
					// Same helper pattern, with the key "File9".
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File9", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.File10FilePath:
					// Same helper pattern, with the key "File10". When the helper returns false
					// for every language, this case adds no rows but still counts as handled.
					foreach (int langId in langIds)
					{
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory,
							-1,
							group.ID);
						if (AddGroupAdditionalFileIdToEntry(ref group, "File10", ref entry))
						{
							entries.Add(entry);
						}
					}

					success = true;
					break;
				case SearchCategories.Position:
					// This is the only case whose value can come from two sources: the Position
					// information through GetInfoNumericContent, or the group's sort number.
					object o = GetInfoNumericContent(group, InfoTypes.Position);

					// Convert.ToInt32 returns 0 for null and rounds doubles to the nearest
					// integer, with halves going to the even neighbour. So 0.4 and 0.5 both count
					// as zero and fall back to the sort number, while 2.7 is kept as 2.7. A
					// non-numeric string throws FormatException.
					if (Convert.ToInt32(o) == 0)
					{
						// Fallback to the group's sort number, converted to double: a SortNo of 3
						// yields 3.0. Only this branch forces a double; otherwise o keeps the type
						// GetInfoNumericContent returned.
						o = Convert.ToDouble(group.SortNo);
					}

					foreach (int langId in langIds)
					{
						// The same resolved value goes into every language row.
						SearchTableEntry entry = new SearchTableEntry(articleId, langId, part, searchCategory, o, group.ID);
						entries.Add(entry);
					}

					success = true;
					break;
				default:
					// This is the only place success stays false, and no rows are added.
					success = false;
					break;
			}

			if (!success)
			{
				// The key combines part and category, so one category reached under two different
				// parts is recorded twice, once per part.
				KeyValuePair<ProductParts, SearchCategories> key = new KeyValuePair<ProductParts, SearchCategories>(part, searchCategory);

				// _unimplementedCombinations is an instance field, so it accumulates across calls
				// on the same manager. The Contains check keeps each pair in it at most once.
				if (!_unimplementedCombinations.Contains(key))
				{
					_unimplementedCombinations.Add(key);
				}
			}
		}
		#endregion
	}
}
