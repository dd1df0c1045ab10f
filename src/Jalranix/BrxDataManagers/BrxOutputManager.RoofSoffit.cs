/*
 * Builds the roof soffit output as a level-by-type tree. After clearing the output array, each
 * soffit whose ignore field is false is placed under a level node keyed by level name and an item
 * keyed by type name, then added to that item's quantity array. When the add returns anything
 * other than kOk, the soffit is merged into the entry already stored at the returned position,
 * appending to its BrxOutputExtraData rather than replacing it. Layers and their subareas are then
 * paired by index with the stored entry's layers and subareas. Each subarea's extra data collects
 * element ids and per-element comments, or a "---" marker when its bottom face finish reports no
 * elements.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;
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
		/// Computes the output quantity data items for the Roof Soffit
		/// </summary>
		/// <param name="typeData">building/cost centre/dwelling quantity data to use.</param>
		/// <param name="elemDataArr">output container for the quantity data.</param>
		/// <returns>the status of the operation.</returns>
		public BrxEnums.ResultStatus computeRoofSoffitOutputData(BrxData.BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
		{
			BrxEnums.ResultStatus lRes;
			string lHostCategoryName, lCategoryName, lLevelName, lLevelHostName, lString;

			lHostCategoryName = null;
			lLevelHostName = null;
			lCategoryName = null;
			lLevelName = null;
			lString = null;
			BrxData.BrxRoofSoffitLayerSubareaData lStoredSoffitLayerSubareaData;
			Element lCategoryElement, lTypeElement;
			BrxData.BrxOutputLevelData lLevelElement;
			BrxData.BrxQuantityDataArray lStoredValues = null;
			BrxData.BrxQuantityDataArray lStoredValues2 = null;
			BrxData.BrxQuantityDataArray lValues3 = null;
			BrxData.BrxQuantityDataArray lValues4 = null;
			BrxIntArray lIDs;
			BrxIntArray lHostIDs;
			BrxBbiQuantityIdData lQuantityIdData;
			BrxResourceManager lResources;
			BrxResourceManager lResourcesGeneric;
			
			lStoredValues = null;
			lStoredValues2 = null;
			lValues3 = null;
			lValues4 = null;
			lIDs = null;
			lHostIDs = null;
			lQuantityIdData = null;

			// Any missing input, including a null RoofsSoffit list, returns kInvalidInput before
			// elemDataArr is cleared.
			if (typeData == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			if (typeData.BuildingData == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			if (typeData.BuildingData.RoofsSoffit == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			if (elemDataArr == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			// The output array is emptied, so every level and item looked up below was created
			// during this call.
			elemDataArr.removeAll();

			lRes = BrxEnums.ResultStatus.kOk;
			lTypeElement = null;
			lStoredSoffitLayerSubareaData = null;

			// This resource manager provides the deleted-element label used when a soffit's
			// element cannot be fetched.
			lResources = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);

			if (lResources == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			lResourcesGeneric = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);

			if (lResourcesGeneric == null)
				return BrxEnums.ResultStatus.kInvalidInput;

			// lBottomFaceFinish starts at -1 and is overwritten by every subarea read below; the
			// name strings start empty rather than null.
			int lBottomFaceFinish = -1;
			lCategoryName = "";
			lLevelHostName = "";
			lHostCategoryName = "";
			lString = "";

			lStoredValues = null;
			lStoredValues2 = null;
			lValues3 = null;
			lValues4 = null;
			lHostIDs = null;
			lIDs = null;
			lQuantityIdData = null;

			for (int lIx = 0; lIx < typeData.BuildingData.RoofsSoffit.size(); ++lIx)
			{
				BrxData.BrxRoofSoffitData lRoofSoffitData;

				lRoofSoffitData = typeData.BuildingData.RoofsSoffit.getAt(lIx) as BrxData.BrxRoofSoffitData;

				if (lRoofSoffitData != null)
				{
					bool lShouldBeIgnored = false;
					// A true ignore field skips the soffit; the status of this read does not stop
					// the loop.
					lRes = lRoofSoffitData.getFieldValue((int)BrxData.BrxRoofSoffitData.EFields.kIgnore, ref lShouldBeIgnored);

					if (!lShouldBeIgnored) // don't ignore soffit
					{
						// Level and type name both come from the soffit's element; a missing
						// element labels both with the deleted-element string.
						lCategoryElement = lRoofSoffitData.ElementId.getElement();

						if (lCategoryElement != null)
						{
							lLevelName = BrxUtil.getLevelAsString(lCategoryElement);

							lTypeElement = BrxData.BrxElementId.getElement(lCategoryElement.GetTypeId());

							if (lTypeElement != null)
								lCategoryName = lTypeElement.Name;
						}
						else
						{
							lLevelName = lResources.getString("FieldValue_DeletedElement");
							lCategoryName = lResources.getString("FieldValue_DeletedElement");
						}

						// find level node
						int lPos = 0;
						// lPos is only a position out-parameter, reused for the item lookup and
						// the quantity add.
						if (elemDataArr.find(lLevelName, ref lPos))
						{
							lLevelElement = elemDataArr.getAt(lPos) as BrxData.BrxOutputLevelData;
						}
						else
						{
							lLevelElement = new BrxData.BrxOutputLevelData(lLevelName);
							elemDataArr.add(lLevelElement);
						}

						if (lLevelElement != null && lLevelElement.Items != null)
						{
							BrxData.BrxOutputItemData lSoffitTypeItem;

							// find the Soffit category for this level
							if (lLevelElement.Items.find(lCategoryName, ref lPos))
							{
								lSoffitTypeItem = lLevelElement.Items.getAt(lPos) as BrxData.BrxOutputItemData;
							}
							else
							{
								// A new item's host category is FUNCTION_PARAM converted through
								// the WallFunction enum. It is empty when the parameter exists
								// without a value, and "---" when the type lacks the parameter.
								// The description falls back to "---" the same way.
								if (lTypeElement != null)
								{
									Parameter lMaterialParameter;

									Parameter lFunctionParameter = lTypeElement.get_Parameter(BuiltInParameter.FUNCTION_PARAM);

									if (lFunctionParameter != null)
									{
										if (lFunctionParameter.HasValue)
											BrxUtil.convertWallFunctionToString((WallFunction)lFunctionParameter.AsInteger(), ref lHostCategoryName);
										else
											lHostCategoryName = "";
									}
									else
									{
										lHostCategoryName = "---";
									}
									lMaterialParameter = lTypeElement.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);

									if (lMaterialParameter != null)
										lLevelHostName = lMaterialParameter.AsString();
									else
										lLevelHostName = "---";
								}
                                else
                                {
									string lDash = "---";
                                    lLevelHostName = lDash;
									lHostCategoryName = lDash;
								}

								lSoffitTypeItem = new BrxData.BrxOutputItemData(lCategoryName, lLevelHostName, lHostCategoryName);

								lLevelElement.Items.add(lSoffitTypeItem);
							}

							// kOk means this soffit became a new entry (lMod true). Otherwise the
							// entry already at lPos is fetched, and this soffit's data is merged
							// into it.
							lRes = lSoffitTypeItem.QuantityDataArray.add(lRoofSoffitData, ref lPos);

							BrxData.BrxRoofSoffitData lStoredRoofSoffitData;
							bool lMod;
							if (lRes != BrxEnums.ResultStatus.kOk)
							{
								lMod = false;
								lStoredRoofSoffitData = lSoffitTypeItem.QuantityDataArray.getAt(lPos) as BrxData.BrxRoofSoffitData;
							}
							else
							{
								lMod = true;
								lStoredRoofSoffitData = null;
							}

							BrxOutputExtraData lStoredExtraData;
							if (lMod)
								lStoredExtraData = lRoofSoffitData.ExtraData as BrxOutputExtraData;
							else
								lStoredExtraData = lStoredRoofSoffitData.ExtraData as BrxOutputExtraData;

							// New extra data is attached to the entry's owner: the incoming soffit
							// when newly stored, otherwise the stored soffit.
							if (lStoredExtraData == null)
							{
								lStoredExtraData = new BrxData.BrxOutputExtraData();
								if (lMod)
									lRoofSoffitData.ExtraData = lStoredExtraData;
								else
									lStoredRoofSoffitData.ExtraData = lStoredExtraData;

								if (lStoredExtraData == null)
									continue;
							}
							if (lMod)
								lStoredExtraData.reset();
							// Each soffit merged into the entry adds one, so Count tracks the
							// soffits folded into it after the first one resets it.
							++lStoredExtraData.Count;

							lRoofSoffitData.getFieldValue((int)BrxData.BrxRoofSoffitData.EFields.kAllHostElementIds, ref lHostIDs);
							lRoofSoffitData.getFieldValue((int)BrxData.BrxRoofSoffitData.EFields.kAllElementIds, ref lIDs);

							// A new entry takes this soffit's host ids and ids and clears its name
							// strings; a merged entry appends instead.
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
								// When merging, a soffit without host ids or ids clears that list
								// on the stored entry, dropping what earlier soffits contributed.
								if (lHostIDs != null)
								{
									lStoredExtraData.HostIDs.addRange(lHostIDs, true);
								}
								else
								{
									lStoredExtraData.HostIDs.Clear();
								}
								if (lIDs != null)
								{
									lStoredExtraData.IDs.addRange(lIDs, true);
								}
								else
								{
									lStoredExtraData.IDs.Clear();
								}
							}

							lRoofSoffitData.getFieldValue((int)BrxData.BrxRoofSoffitData.EFields.kModelMark, ref lString);

							// The model mark is stored with the quantity id when the lookup
							// succeeds, otherwise with a null id. This lookup's status stays in
							// lRes and also decides whether the comment below reaches
							// ExtraStrings.
							lRes = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lRoofSoffitData.ElementId.ElementId, ref lQuantityIdData);
							if (lRes == BrxEnums.ResultStatus.kOk && lQuantityIdData != null)
							{
								lStoredExtraData.Strings.insertSorted(lString, lQuantityIdData.Id, BrxUtils.BrxStringArray.getStringComparer());
							}
							else
							{
								lStoredExtraData.Strings.insertSorted(lString, null, BrxUtils.BrxStringArray.getStringComparer());
							}

							// The comment defaults to a single space when there is no element or
							// no comment value.
							lString = " ";
							if (lCategoryElement != null)
							{
								Parameter lTagParameter;
								lTagParameter = lCategoryElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

								if (lTagParameter != null && lTagParameter.HasValue == true)
									lString = lTagParameter.AsString();
							}
							if (lRes == BrxEnums.ResultStatus.kOk && lQuantityIdData != null)
								lStoredExtraData.ExtraStrings.insertSorted(lString, lQuantityIdData.Id, BrxUtils.BrxStringArray.getStringComparer());

							// Layers are merged only when this soffit has a layer list.
							lRes = lRoofSoffitData.getFieldValue((int)BrxData.BrxRoofSoffitData.EFields.kLayers, ref lValues4);

							if (lValues4 != null)
							{
								// When merging, the stored soffit must have layers; otherwise the
								// loop moves on to the next soffit.
								if (lStoredRoofSoffitData != null)
								{
									lRes = lStoredRoofSoffitData.getFieldValue((int)BrxData.BrxRoofSoffitData.EFields.kLayers, ref lStoredValues);
									if (lStoredValues == null)
										continue;
								}
								else
								{
									lStoredValues = null;
								}

								for (int lIx2 = 0; lIx2 < lValues4.size(); ++lIx2)
								{
									BrxData.BrxRoofSoffitLayerData lExtraSoffitLayerData;

									lExtraSoffitLayerData = lValues4.getAt(lIx2) as BrxData.BrxRoofSoffitLayerData;

									if (lExtraSoffitLayerData != null)
									{
										BrxData.BrxRoofSoffitLayerData lStoredSoffitLayerData;

										// Layers pair by position with the stored soffit's layers;
										// a layer at an index present in the stored list whose
										// stored entry is not layer data is skipped.
										if (lStoredValues != null && lStoredValues.size() > lIx2)
										{
											lStoredSoffitLayerData = lStoredValues.getAt(lIx2) as BrxData.BrxRoofSoffitLayerData;

											if (lStoredSoffitLayerData == null)
												continue;
										}
										else
											lStoredSoffitLayerData = null;

										lRes = lExtraSoffitLayerData.getFieldValue((int)BrxData.BrxRoofSoffitLayerData.EFields.kSubareas, ref lValues3);

										if (lValues3 != null)
										{
											// A stored layer without a subarea list makes this
											// layer's subareas be skipped, continuing with the
											// next layer.
											if (lStoredSoffitLayerData != null)
											{
												lRes = lStoredSoffitLayerData.getFieldValue((int)BrxData.BrxRoofSoffitLayerData.EFields.kSubareas, ref lStoredValues2);
												if (lStoredValues2 == null)
													continue;
											}
											else
											{
												lStoredValues2 = null;
											}

											for (int lIx3 = 0; lIx3 < lValues3.size(); ++lIx3)
											{
												BrxData.BrxRoofSoffitLayerSubareaData lExtraSoffitLayerSubareaData;

												lExtraSoffitLayerSubareaData = lValues3.getAt(lIx3) as BrxData.BrxRoofSoffitLayerSubareaData;

												if (lExtraSoffitLayerSubareaData != null)
												{
													// lStoredSoffitLayerSubareaData is cleared past
													// the stored count, so extra subareas use their
													// own data.
													if (lStoredValues2 != null && lStoredValues2.size() > lIx3)
													{
														lStoredSoffitLayerSubareaData = lStoredValues2.getAt(lIx3) as BrxData.BrxRoofSoffitLayerSubareaData;

														if (lStoredSoffitLayerSubareaData == null)
															continue;
													}
													else
														lStoredSoffitLayerSubareaData = null;

													// For a newly stored soffit, each subarea gets a
													// fresh extra-data object, replacing any it held,
													// with Count equal to its id count. From here,
													// lStoredExtraData points at the subarea's data
													// rather than the soffit's.
													if (lMod)
													{
														lStoredExtraData = new BrxData.BrxOutputExtraData();

														lExtraSoffitLayerSubareaData.getFieldValue((int)BrxData.BrxRoofSoffitLayerSubareaData.EFields.kAllElementIds, ref lIDs);
														if (lIDs != null)
														{
															lStoredExtraData.Count = lIDs.Count;
															lStoredExtraData.IDs.Clear();
															lStoredExtraData.IDs.addRange(lIDs, true);
														}
														else
														{
															lStoredExtraData.Count = 0;
															lStoredExtraData.IDs.Clear();
														}
														lExtraSoffitLayerSubareaData.ExtraData = lStoredExtraData;
													}
													else
													{
														// When merging, the stored subarea's data is used,
														// or the subarea's own data past the stored count; a
														// subarea with neither is skipped. Its Count adds
														// the incoming id count, e.g. 4 stored ids plus 2
														// incoming gives 6.
														if (lStoredSoffitLayerSubareaData != null)
															lStoredExtraData = lStoredSoffitLayerSubareaData.ExtraData as BrxOutputExtraData;
														else
															lStoredExtraData = lExtraSoffitLayerSubareaData.ExtraData as BrxOutputExtraData;

														if (lStoredExtraData == null)
															continue;

														lExtraSoffitLayerSubareaData.getFieldValue((int)BrxData.BrxRoofSoffitLayerSubareaData.EFields.kAllElementIds, ref lIDs);
														if (lIDs != null)
														{
															lStoredExtraData.Count += lIDs.Count;
															lStoredExtraData.IDs.addRange(lIDs, true);
														}
														else
														{
															// A subarea without ids keeps the count and ids
															// gathered from earlier soffits.
														}
													}

													// the bottom face finish is a temporary enum, and one of its values is 3 when all the elements are omitted.
													lRes = lExtraSoffitLayerSubareaData.getFieldValue((int)BrxData.BrxRoofSoffitLayerSubareaData.EFields.kBottomFaceFinish, ref lBottomFaceFinish);
													// A subarea whose finish reports no elements records
													// a single "---" string with id -1 instead of
													// per-element comments.
													if (lBottomFaceFinish == (int)BrxData.TempBottomFaceFinish.BbiBottomFaceFinish_NoElements)
													{
														lStoredExtraData.Strings.insertSorted("---", -1, BrxUtils.BrxStringArray.getStringComparer());
													}

													else
													{
														// Otherwise each element's comment, or a space when
														// absent, goes into Strings rather than
														// ExtraStrings, keyed by its quantity id. Elements
														// whose quantity id lookup fails add nothing.
														for (int lIx4 = 0; lIx4 < lExtraSoffitLayerSubareaData.ElementIds.Size; ++lIx4)
														{
															lCategoryElement = lExtraSoffitLayerSubareaData.ElementIds.getElementAt(lIx4);

															if (lCategoryElement != null)
															{
																Parameter lTagParameter;

																lTagParameter = lCategoryElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

																if (lTagParameter != null && lTagParameter.HasValue == true)
																	lString = lTagParameter.AsString();
																else
																	lString = " ";

																lRes = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lCategoryElement.Id, ref lQuantityIdData);

																if (lRes == BrxEnums.ResultStatus.kOk && lQuantityIdData != null)
																	lStoredExtraData.Strings.insertSorted(lString, lQuantityIdData.Id, BrxUtils.BrxStringArray.getStringComparer());
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The returned status is whichever was assigned last inside the loops, not an overall
			// result; with no soffits it remains kOk.
			return lRes;
		}
	}
}
