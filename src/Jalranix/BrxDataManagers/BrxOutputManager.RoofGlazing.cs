/*
 * Builds a level-by-type summary of glazing roofs for output. It empties the output array, then
 * places each glazing roof whose ignore field is false under a level node keyed by level name and,
 * beneath it, an item keyed by type name. Each roof is added to the item's quantity array. When
 * that add reports anything other than kOk, the roof is folded into the entry already stored at
 * the returned position. Per-entry BrxOutputExtraData collects a count, host and quantity ids,
 * names and instance comments, and each component is merged by index into the matching stored
 * component.
 */
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	/// <summary>
	/// The BrxOutputManager class.
	/// </summary>
	public partial class BrxOutputManager : BrxIBuildingBookOutputManager
	{
		/// <summary>
		/// Generates the output quantity data items for the Roof Glazing
		/// </summary>
		/// <param name="typeData">building/cost centre/dwelling quantity data to use.</param>
		/// <param name="elemDataArr">output container for the quantity data.</param>
		/// <returns>the status of the operation.</returns>
		public BrxEnums.ResultStatus computeRoofGlazingOutputData(BrxData.BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
		{
			BrxEnums.ResultStatus lRes;

			string lHostCategoryName, lCategoryName, lLevelName, lLevelHostName, lString;

			lHostCategoryName = null;
			lLevelHostName = null;
			lCategoryName = null;
			lLevelName = null;
			lString = null;
			Element lCategoryElement, lTypeElement;
			BrxData.BrxOutputLevelData lLevelElement;
			BrxIntArray lIDs, lHostIDs;
			BrxBbiQuantityIdData lQuantityIdData;
			BrxResourceManager lResources;
			BrxResourceManager lResourcesGeneric;

			BrxData.BrxQuantityDataArray lStoredValues = null, lValues = null;
			lValues = null;
			lStoredValues = null;
			lIDs = null;
			lHostIDs = null;
			lQuantityIdData = null;

			// Any missing input, including a null RoofsGlazing list, returns kInvalidInput before
			// elemDataArr is touched, so the caller's array is cleared only when all inputs are
			// present.
			if (typeData == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			if (typeData.BuildingData == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			if (typeData.BuildingData.RoofsGlazing == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			if (elemDataArr == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			// Clearing first means each call rebuilds the level tree from scratch, so every level
			// and item found by the lookups below was added during this call.
			elemDataArr.removeAll();

			lRes = BrxEnums.ResultStatus.kOk;
			lTypeElement = null;
			lCategoryName = null;
			lLevelHostName = null;
			lHostCategoryName = null;
			lCategoryElement = null;
			lStoredValues = null;
			lValues = null;
			lHostIDs = null;
			lIDs = null;
			lQuantityIdData = null;

			// This resource manager supplies the label used for both level and type when a roof's
			// element can no longer be found in the model.
			lResources = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);

			if (lResources == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			lResourcesGeneric = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);

			if (lResourcesGeneric == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			for (int lIx = 0; lIx < typeData.BuildingData.RoofsGlazing.size(); ++lIx)
			{
				BrxData.BrxGlazingRoofData lGlazingRoofData;

				lGlazingRoofData = typeData.BuildingData.RoofsGlazing.getAt(lIx) as BrxData.BrxGlazingRoofData;

				if (lGlazingRoofData != null)
				{
					bool lIsOpening = false;
					// A true ignore field skips the roof entirely; the status of this read is
					// overwritten later and never stops the loop.
					lRes = lGlazingRoofData.getFieldValue((int)BrxData.BrxGlazingRoofData.EFields.kIgnore, ref lIsOpening);

					if (!lIsOpening) // no opening inside this glazing roof
					{
						int lDeleteMe = 0;
						lCategoryElement = lGlazingRoofData.ElementId.getElement();
						if (lCategoryElement != null)
						{
							lLevelName = BrxUtil.getLevelAsString(lCategoryElement);
						}
						else
						{
							lLevelName = lResources.getString("FieldValue_DeletedElement");
						}

						// find level node
						if (elemDataArr.find(lLevelName, ref lDeleteMe))
						{
							lLevelElement = elemDataArr.getAt(lDeleteMe) as BrxData.BrxOutputLevelData;
						}
						else
						{
							lLevelElement = new BrxData.BrxOutputLevelData(lLevelName);
							elemDataArr.add(lLevelElement);
						}

						if (lLevelElement != null && lLevelElement.Items != null)
						{
							BrxData.BrxOutputItemData lRoofTypeItem;

							if (lCategoryElement != null)
							{
								lTypeElement = BrxData.BrxElementId.getElement(lCategoryElement.GetTypeId());
								if (lTypeElement != null)
									lCategoryName = lTypeElement.Name;
							}
							else
							{
								lCategoryName = lResources.getString("FieldValue_DeletedElement");
							}

							// find the level category for this level
							if (lLevelElement.Items.find(lCategoryName, ref lDeleteMe))
							{
								lRoofTypeItem = lLevelElement.Items.getAt(lDeleteMe) as BrxData.BrxOutputItemData;
							}
							else
							{
								// A new item's two descriptive columns come from the type:
								// FUNCTION_PARAM converted through the WallFunction enum, and the
								// model description. Without a type, both read "---".
								if (lTypeElement != null)
								{
									Parameter lMaterialParameter;
									Parameter lFunctionParameter = lTypeElement.get_Parameter(BuiltInParameter.FUNCTION_PARAM);

									if (lFunctionParameter != null)
									{
										BrxUtil.convertWallFunctionToString((WallFunction)lFunctionParameter.AsInteger(), ref lHostCategoryName);
									}

									lMaterialParameter = lTypeElement.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);

									if (lMaterialParameter != null)
										lLevelHostName = lMaterialParameter.AsString();
								}
								else
								{
									string lDash = "---";
									lLevelHostName = lDash;
									lHostCategoryName = lDash;
								}

								lRoofTypeItem = new BrxData.BrxOutputItemData(lCategoryName, lLevelHostName, lHostCategoryName);

								lLevelElement.Items.add(lRoofTypeItem);
							}

							// kOk means the roof was stored as a new entry (lMod true). Any other
							// result is taken to mean a matching entry already sits at lDeleteMe,
							// and this roof's data is merged into that stored entry.
							lRes = lRoofTypeItem.QuantityDataArray.add(lGlazingRoofData, ref lDeleteMe);

							BrxData.BrxGlazingRoofData lStoredGlazingRoofData = null;
							BrxOutputExtraData lGlazingRoofData2 = null;
							bool lMod = false;

							if (lRes != BrxEnums.ResultStatus.kOk)
							{
								lMod = false;
								lStoredGlazingRoofData = lRoofTypeItem.QuantityDataArray.getAt(lDeleteMe) as BrxData.BrxGlazingRoofData;
							}
							else
							{
								lMod = true;
								lStoredGlazingRoofData = null;
							}

							BrxOutputExtraData lStoredExtraData;
							if (lMod)
								lStoredExtraData = lGlazingRoofData.ExtraData as BrxOutputExtraData;
							else
								lStoredExtraData = lStoredGlazingRoofData.ExtraData as BrxOutputExtraData;

							// Extra data is attached to whichever object owns the entry: the
							// incoming roof when it was newly stored, otherwise the stored roof.
							if (lStoredExtraData == null)
							{
								lStoredExtraData = new BrxData.BrxOutputExtraData();
								if (lMod)
									lGlazingRoofData.ExtraData = lStoredExtraData;
								else
									lStoredGlazingRoofData.ExtraData = lStoredExtraData;

								if (lStoredExtraData == null)
									continue;
							}
							if (lMod)
								lStoredExtraData.reset();
							// The first roof of an entry resets its data, and every later matching
							// roof adds one, so Count tracks how many roofs were folded into the
							// entry.
							++lStoredExtraData.Count;

							lGlazingRoofData.getFieldValue((int)BrxData.BrxGlazingRoofData.EFields.kHostQuantityId, ref lHostIDs);
							lGlazingRoofData.getFieldValue((int)BrxData.BrxGlazingRoofData.EFields.kQuantityId, ref lIDs);

							// A new entry replaces its host ids, ids and name strings with this
							// roof's values; a merged entry only appends ids, keeping what earlier
							// roofs added.
							if (lMod)
							{
								if (lHostIDs != null)
								{
									lStoredExtraData.HostIDs.Clear();
									lStoredExtraData.HostIDs.addRange(lHostIDs, true);
								}
								else
								{
									lStoredExtraData.HostIDs.Clear();
								}

								if (lIDs != null)
								{
									lStoredExtraData.IDs.Clear();
									lStoredExtraData.IDs.addRange(lIDs, true);
								}
								else
								{
									lStoredExtraData.IDs.Clear();
								}

								lStoredExtraData.Strings.clear();
							}
							else
							{
								if (lHostIDs != null)
									lStoredExtraData.HostIDs.addRange(lHostIDs, true);

								if (lIDs != null)
									lStoredExtraData.IDs.addRange(lIDs, true);
							}

							lGlazingRoofData.getFieldValue((int)BrxData.BrxGlazingRoofData.EFields.kName, ref lString);

							// The roof's name is stored with its quantity id when one is
							// registered for the element, otherwise with a null id; the shared
							// comparer keeps Strings sorted.
							if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lGlazingRoofData.ElementId.ElementId, ref lQuantityIdData) == BrxEnums.ResultStatus.kOk &&
								lQuantityIdData != null)
							{
								lStoredExtraData.Strings.insertSorted(lString, lQuantityIdData.Id, BrxUtils.BrxStringArray.getStringComparer());
							}
							else
							{
								lStoredExtraData.Strings.insertSorted(lString, null, BrxUtils.BrxStringArray.getStringComparer());
							}

							lCategoryElement = lGlazingRoofData.ElementId.getElement();

							if (lCategoryElement != null)
							{
								lRes = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lCategoryElement.Id, ref lQuantityIdData);

								// Without quantity id data for the element, the rest of this roof
								// is skipped, including its components.
								if (lQuantityIdData == null)
									continue;

								Parameter lTagParameter;
								lTagParameter = lCategoryElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

								// A missing comment becomes a single space, so the entry still
								// gets an ExtraStrings row keyed by the quantity id whenever the
								// lookup succeeded.
								if (lTagParameter != null && lTagParameter.HasValue == true)
									lString = lTagParameter.AsString();
								else
									lString = " ";

								if (lRes == BrxEnums.ResultStatus.kOk && lQuantityIdData != null)
									lStoredExtraData.ExtraStrings.insertSorted(lString, lQuantityIdData.Id, BrxUtils.BrxStringArray.getStringComparer());
							}

							lRes = lGlazingRoofData.getFieldValue((int)BrxData.BrxGlazingRoofData.EFields.kComponents, ref lValues);

							if (lValues != null)
							{
								// When merging, the stored roof must have a components list; if it
								// has none, the incoming roof's components are dropped.
								if (lStoredGlazingRoofData != null)
								{
									lRes = lStoredGlazingRoofData.getFieldValue((int)BrxData.BrxGlazingRoofData.EFields.kComponents, ref lStoredValues);
									if (lStoredValues == null)
										continue;
								}
								else
								{
									lStoredValues = null;
								}

								for (int lIx2 = 0; lIx2 < lValues.size(); ++lIx2)
								{
									BrxData.BrxSubcomponentData lGlazingRoofSubData;

									lGlazingRoofSubData = lValues.getAt(lIx2) as BrxData.BrxSubcomponentData;

									if (lGlazingRoofSubData != null)
									{
										BrxData.BrxSubcomponentData lStoredGlazingRoofSubData;

										// Components are matched purely by position: component 2
										// of this roof merges into component 2 of the stored roof.
										// Components past the stored list's end keep their data on
										// themselves.
										if (lStoredValues != null && lStoredValues.size() > lIx2)
										{
											lStoredGlazingRoofSubData = lStoredValues.getAt(lIx2) as BrxData.BrxSubcomponentData;

											if (lStoredGlazingRoofSubData == null)
												continue;
										}
										else
											lStoredGlazingRoofSubData = null;

										if (lStoredGlazingRoofSubData != null)
											lGlazingRoofData2 = lStoredGlazingRoofSubData.ExtraData as BrxOutputExtraData;
										else
											lGlazingRoofData2 = lGlazingRoofSubData.ExtraData as BrxOutputExtraData;

										if (lGlazingRoofData2 == null)
										{
											lGlazingRoofData2 = new BrxData.BrxOutputExtraData();

											if (lStoredGlazingRoofSubData != null)
												lStoredGlazingRoofSubData.ExtraData = lGlazingRoofData2;
											else
												lGlazingRoofSubData.ExtraData = lGlazingRoofData2;

											if (lGlazingRoofData2 == null)
												continue;
										}
										if (lMod)
											lGlazingRoofData2.reset();

										lGlazingRoofSubData.getFieldValue((int)BrxData.BrxSubcomponentData.EFields.kQuantityId, ref lIDs);
										if (lIDs != null)
										{
											// Unlike the roof-level Count, a component's Count
											// adds the number of its quantity ids; for example,
											// two merged roofs whose component holds 3 ids each
											// add 6.
											lGlazingRoofData2.Count += lIDs.Count;
											lGlazingRoofData2.IDs.addRange(lIDs, true);
										}
										else
										{
											// A component with no ids zeroes the Count and the ids
											// gathered so far for that component.
											lGlazingRoofData2.Count = 0;
											lGlazingRoofData2.IDs.Clear();
										}

										// A null name is stored as an empty string, so
										// insertSorted always receives a value.
										lRes = lGlazingRoofSubData.getFieldValue((int)BrxData.BrxSubcomponentData.EFields.kName, ref lString);
										if (lString == null)
											lString = "";

										lGlazingRoofData2.Strings.insertSorted(lString, null, BrxUtils.BrxStringArray.getStringComparer());

										// Each element of the component adds its comment to
										// ExtraStrings, keyed by its quantity id. Elements without
										// quantity id data are skipped, while a blank comment
										// still counts because it becomes a space.
										for (int lIx3 = 0; lIx3 < lGlazingRoofSubData.ElementIds.Size; ++lIx3)
										{
											lCategoryElement = lGlazingRoofSubData.ElementIds.getElementAt(lIx3);

											if (lCategoryElement != null)
											{
												lRes = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lCategoryElement.Id, ref lQuantityIdData);

												if (lQuantityIdData == null)
													continue;

												Parameter lTagParameter;
												lTagParameter = lCategoryElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

												if (lTagParameter != null && lTagParameter.HasValue == true)
													lString = lTagParameter.AsString();
												else
													lString = " ";

												if (lRes == BrxEnums.ResultStatus.kOk && lQuantityIdData != null && !string.IsNullOrEmpty(lString))
													lGlazingRoofData2.ExtraStrings.insertSorted(lString, lQuantityIdData.Id, BrxUtils.BrxStringArray.getStringComparer());
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The status returned is the last one assigned inside the loop, not a summary over all
			// roofs; with no roofs it stays kOk.
			return lRes;
		}
	}
}
