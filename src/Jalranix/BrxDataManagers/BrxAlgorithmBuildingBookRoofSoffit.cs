/*
 * Builds building-book quantity records for roof soffit elements from geometry that was cached
 * earlier in the calculation context. runAlgorithmStandard walks the context's roof soffit ids,
 * checks each cached entry, and creates one roof soffit record per element, with layer records
 * under it and subarea records under each layer. It then reconciles the new records with those of
 * the previous calculation type. Layers go through computeRoofSoffitLayer and computeSubareas,
 * which slices part solids in computeRoofSoffitLayerGeometry and merges matching subareas in
 * groupSubarea before addSubarea. The instance fields carry subarea name counters and a
 * per-element part counter across these calls.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmBuildingBookRoofSoffit : BrxAlgorithmStandard
	{
		/// <summary>
		/// Per-category counters used by groupSubarea to number the names of new subareas; being an
		/// instance field, numbering continues across elements, and Dispose releases it.
		/// </summary>
		protected readonly BrxMap mSubareaNames = new BrxMap();

		/// <summary>
		/// Element whose layer parts are being numbered; getRoofSoffitLayerPartIndex restarts
		/// mLayerIndexParts when a different id arrives.
		/// </summary>
		protected ElementId mLayerIndexRoofSoffitId;

		protected int mLayerIndexParts;

		/// <summary>
		/// Factory hook: ignores newDataType and always returns a fresh, unregistered instance.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmBuildingBookRoofSoffit();
		}

		/// <summary>
		/// Called twice with different purposes: a priority query only reports the algorithm
		/// priority, and any other call registers a new instance under kBbiRoofSoffit.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			// With no algorithm cache, registration is silently skipped.
			BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (cacheAlgorithmData != null)
			{
				cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiRoofSoffit, new BrxAlgorithmBuildingBookRoofSoffit());
			}
		}

		/// <summary>
		/// Declares one main progress step, which runAlgorithmStandard consumes with makeStep once
		/// all records are updated.
		/// </summary>
		public override ResultStatus init()
		{
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns kError when a prerequisite is missing, kOk when there are no roof soffit ids,
		/// and otherwise the result of updating the RoofsSoffit array. Elements that cannot be
		/// resolved are skipped without a record.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookRoofSoffit::runAlgorithmStandard");
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			BrxIntArray arrAffectedIndexes = null;
			string buffer = null;
			CompoundStructure structure = null;
			Level level = null;
			int nNbrEmbeddedInPlace = 0;
			int nNbrInPlace = 0;
			if (BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase) == null)
			{
				return ResultStatus.kError;
			}
			if (calculationContextData == null)
			{
				return ResultStatus.kError;
			}
			BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
			if (currentCalculationType == null)
			{
				return ResultStatus.kError;
			}
			BrxElementIdArray roofSoffitIds = calculationContextData.RoofSoffitIds;
			if (roofSoffitIds == null)
			{
				return ResultStatus.kError;
			}
			// An empty id list ends here with kOk, before the progress bar is touched.
			int nCount = roofSoffitIds.Size;
			if (nCount <= 0)
			{
				return ResultStatus.kOk;
			}
			resetProgressBar2(nCount, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeRoofSoffits));
			if (currentCalculationType.SelectionFilter == null)
			{
				return ResultStatus.kError;
			}
			// The previous calculation type's records, used after the loop as the baseline for
			// update.
			BrxQuantityDataArray roofsSoffit = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.RoofsSoffit;
			_ = roofsSoffit.size();
			// Both name counters are shared by the valid and invalid paths, so numbering runs
			// continuously over the whole loop; nNbrEmbeddedInPlace counts elements whose
			// IsInPlace is true, and nNbrInPlace counts the others.
			for (int i = 0; i < nCount; i++)
			{
				// The secondary progress bar advances once per id, including ids skipped below.
				makeStep2();
				ElementId elementId = roofSoffitIds.getElementIdAt(i);
				if (elementId == null)
				{
					continue;
				}
				using (BrxLogWriter brxLogWriter = new BrxLogWriter(("compute roof soffit=" + " ElementId = ") + elementId.ToString()))
				{
					Element element = roofSoffitIds.getElementAt(i);
					if (element == null)
					{
						continue;
					}
					// Only floor-style cache entries are handled; any other cache type is skipped.
					BrxCacheFloorData brxCacheFloorData = calculationContextData.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
					if (brxCacheFloorData == null)
					{
						continue;
					}
					level = null;
					BrxUtil.getLevel(element, ref level);
					Ceiling ceiling = element as Ceiling;
					// Plausibility check for single-layer ceilings: if the top faces of the cached
					// solid cover less than 90% of Revit's computed area, the cached geometry is
					// treated as invalid. Example: computed 100 and top faces 85 gives 85 < 90, so
					// IsValid becomes false; top faces 95 keeps it valid. Areas at or below 1e-5
					// skip the check.
					if (brxCacheFloorData.IsValid && !brxCacheFloorData.IsVoidInPlace && BrxSolid.isValid(brxCacheFloorData.Solid))
					{
						CeilingType ceilingType = null;
						if (ceiling != null)
						{
							ceilingType = (BrxContext.currentContext().document().GetElement(ceiling.GetTypeId()) as CeilingType);
						}
						if (ceilingType != null && ceilingType.GetCompoundStructure() != null && ceilingType.GetCompoundStructure().LayerCount == 1)
						{
							double dTopFacesArea = 0.0;
							double dComputedArea = 0.0;
							using (FaceArray facesAtTop = new FaceArray())
							{
								brxCacheFloorData.Solid.getFacesOnTopOfCurve(null, null, true, false, facesAtTop);
								foreach (Face item in facesAtTop)
								{
									if (item != null)
									{
										dTopFacesArea += item.Area;
									}
								}
								Parameter parameter = ceiling.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
								if (parameter != null)
								{
									dComputedArea = parameter.AsDouble();
								}
								if (dTopFacesArea > 1E-05 && dComputedArea > 1E-05 && !(dTopFacesArea >= dComputedArea * 0.9))
								{
									brxCacheFloorData.IsValid = false;
								}
							}
						}
					}
					// Read before the invalid branch, though it is only used for the parts check
					// after it.
					bool bAllPartsExcluded = brxCacheFloorData.isAllPartsExcluded();
					// Invalid, non-void entries take one of two paths: with measurable material
					// data they get a full record from Revit's material quantities; otherwise a
					// bare record is added and counted as invalid.
					if (!brxCacheFloorData.IsValid && !brxCacheFloorData.IsVoidInPlace)
					{
						if (hasMaterialData(brxCacheFloorData))
						{
							computeInvalidRoofSoffit(brxCacheFloorData, currentCalculationType.BuildingData, ref nNbrInPlace);
							continue;
						}
						BrxRoofSoffitData brxRoofSoffitData = BrxRoofSoffitData.createInstance();
						if (brxRoofSoffitData == null)
						{
							continue;
						}
						brxRoofSoffitData.ElementId.setElement(elementId);
						brxRoofSoffitData.ElementTypeId.setElement(element.GetTypeId());
						// The placeholder record's id is offset by kFirstViewportFormsId, placing
						// it in a separate id range from the valid records, which use NextDataID
						// directly.
						brxRoofSoffitData.Id = currentCalculationType.BuildingData.NextDataID + (int)ReservedId.kFirstViewportFormsId;
						Element invalidElement = brxRoofSoffitData.ElementId.getElement();
						if (brxCacheFloorData.IsInPlace)
						{
							nNbrEmbeddedInPlace++;
							buffer = string.Empty;
							BrxBuildingBookManager.instance().formatElementName(invalidElement, nNbrEmbeddedInPlace, ref buffer);
						}
						else
						{
							nNbrInPlace++;
							buffer = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(invalidElement, EElementCategory.kRoofsSoffit, true, nNbrInPlace);
						}
						brxRoofSoffitData.setFieldValue(0, buffer);
						// Field 2 of the placeholder is set to -2.0, and no layers are attached.
						brxRoofSoffitData.setFieldValue(2, -2.0);
						brxRoofSoffitData.setSharedStringLevelType(invalidElement, level, null, currentCalculationType.BuildingData);
						brxRoofSoffitData.ParentData = currentCalculationType.BuildingData;
						brxCacheFloorData.Computed = true;
						currentCalculationType.BuildingData.addQuantityData(EElementCategory.kRoofsSoffit, brxRoofSoffitData);
						// Slot 20 of the invalid-element counters is incremented for each roof
						// soffit placeholder.
						calculationContextData.InvalidElements[20]++;
						continue;
					}
					// An element split into parts whose parts are all excluded produces no record
					// and is left unmarked as Computed.
					if (brxCacheFloorData.OriginalWithParts && bAllPartsExcluded && !brxCacheFloorData.IsVoidInPlace)
					{
						continue;
					}
					BrxRoofSoffitData roofSoffitData = BrxRoofSoffitData.createInstance();
					if (roofSoffitData == null)
					{
						continue;
					}
					roofSoffitData.ElementId.setElement(elementId);
					roofSoffitData.ElementTypeId.setElement(element.GetTypeId());
					roofSoffitData.Id = currentCalculationType.BuildingData.NextDataID;
					Element roofSoffitElement = roofSoffitData.ElementId.getElement();
					if (brxCacheFloorData.IsInPlace)
					{
						nNbrEmbeddedInPlace++;
						buffer = string.Empty;
						BrxBuildingBookManager.instance().formatElementName(roofSoffitElement, nNbrEmbeddedInPlace, ref buffer);
					}
					else
					{
						nNbrInPlace++;
						buffer = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(roofSoffitElement, EElementCategory.kRoofsSoffit, false, nNbrInPlace);
					}
					roofSoffitData.setFieldValue(0, buffer);
					// structure is declared outside the loop and passed by ref, and its current
					// value is handed to each computeRoofSoffitLayer call.
					roofSoffitData.setSharedStringLevelType(roofSoffitElement, level, null, currentCalculationType.BuildingData, ref structure);
					roofSoffitData.setQuantityId(roofSoffitElement, true);
					// Field 7 of the roof soffit yields the index array that layers and subareas
					// receive as roofSoffitQIds.
					roofSoffitData.getFieldValue(7, ref arrAffectedIndexes);
					// The flag's value from before this run is passed on, so
					// computeRoofSoffitLayer adds the synthetic membrane part only the first time
					// this cache entry is processed; setting it now prevents a second membrane
					// part if the entry is visited again.
					bool bMembraneLayerSet = brxCacheFloorData.MembraneLayerSet;
					if (!bMembraneLayerSet)
					{
						brxCacheFloorData.MembraneLayerSet = true;
					}
					// Layer results are not checked; a failing layer just contributes no records.
					int count = brxCacheFloorData.Layers.Count;
					for (int j = 0; j < count; j++)
					{
						computeRoofSoffitLayer(roofSoffitElement, roofSoffitData, brxCacheFloorData, arrAffectedIndexes, structure, bMembraneLayerSet, j, currentCalculationType);
					}
					roofSoffitData.ParentData = currentCalculationType.BuildingData;
					roofSoffitData.process(ProcessType.kCreate, null);
					brxCacheFloorData.Computed = true;
					currentCalculationType.BuildingData.addQuantityData(EElementCategory.kRoofsSoffit, roofSoffitData);
				}
			}
			// The backup property values are passed as extra data to update, which matches the new
			// RoofsSoffit records against the previous ones.
			BrxPropertiesContext brxPropertiesContext = new BrxPropertiesContext();
			using (brxPropertiesContext)
			{
				brxPropertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
				ResultStatus result = currentCalculationType.BuildingData.RoofsSoffit.update(roofsSoffit, brxPropertiesContext);
				completeProgressBar2();
				makeStep();
				BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookRoofSoffit::runAlgorithmStandard done");
				return result;
			}
		}

		/// <summary>
		/// Adds the subarea, then lets every registered custom algorithm react, from the last array
		/// entry to the first. Each one gets kProcessPostAdd, whose result is discarded, then
		/// kProcessSubareaCreate. The returned status is that of the last custom algorithm
		/// processed, which is the lowest-index one, or the add result when there are none.
		/// </summary>
		public ResultStatus addSubarea(BrxRoofSoffitLayerSubareaData subareaData, BrxQuantityDataArray quantityDataArray)
		{
			if (subareaData == null)
			{
				return ResultStatus.kError;
			}
			if (quantityDataArray == null)
			{
				return ResultStatus.kError;
			}
			ResultStatus result = quantityDataArray.add(subareaData);
			for (int num = mAlgorithmCustomArray.Size - 1; num >= 0; num--)
			{
				if (mAlgorithmCustomArray[num] is BrxAlgorithmCustom brxAlgorithmCustom)
				{
					brxAlgorithmCustom.process(ProcessType.kProcessPostAdd, subareaData);
					result = brxAlgorithmCustom.process(ProcessType.kProcessSubareaCreate, subareaData);
				}
			}
			return result;
		}

		/// <summary>
		/// Either merges the new subarea into an existing one in quantityDataArray and returns
		/// kOKNotEditable, or names it, adds it through addSubarea and returns kAdded. Identity is
		/// taken from the first element id of each subarea.
		/// </summary>
		public ResultStatus groupSubarea(BrxRoofSoffitLayerSubareaData roofSoffitLayerSubareaData, BrxQuantityDataArray quantityDataArray)
		{
			double dValue = 0.0;
			double dOtherValue = 0.0;
			Element element = roofSoffitLayerSubareaData.ElementIds.getElementAt(0);
			if (element == null)
			{
				return ResultStatus.kError;
			}
			string familyName = null;
			BrxUiUtil.getElementFamilyName(element, ref familyName);
			int nIndex = 0;
			// The array is scanned in order and the first match wins.
			int nSize = quantityDataArray.size();
			if (nIndex < nSize)
			{
				do
				{
					BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData = quantityDataArray.getAt(nIndex) as BrxRoofSoffitLayerSubareaData;
					Element otherElement = brxRoofSoffitLayerSubareaData.ElementIds.getElementAt(0);
					// A match needs the same category, family name and element name, and fields 3
					// to 7 equal within tolerance: 1e-5, or 1e-4 for field 5. In
					// computeInvalidRoofSoffit these fields hold thickness, area, volume, 0 and a
					// parameter value. Example: areas 10.0 and 10.000004 differ by 4e-6 and still
					// match.
					if (otherElement != null && element.Category.Id.IntegerValue == otherElement.Category.Id.IntegerValue)
					{
						string otherFamilyName = null;
						BrxUiUtil.getElementFamilyName(otherElement, ref otherFamilyName);
						if (string.Compare(familyName, otherFamilyName) == 0 && string.Compare(element.Name, otherElement.Name) == 0)
						{
							dValue = 0.0;
							dOtherValue = 0.0;
							roofSoffitLayerSubareaData.getFieldValue(3, ref dValue);
							brxRoofSoffitLayerSubareaData.getFieldValue(3, ref dOtherValue);
							if (!(Math.Abs(dValue - dOtherValue) > 1E-05))
							{
								roofSoffitLayerSubareaData.getFieldValue(4, ref dValue);
								brxRoofSoffitLayerSubareaData.getFieldValue(4, ref dOtherValue);
								if (!(Math.Abs(dValue - dOtherValue) > 1E-05))
								{
									roofSoffitLayerSubareaData.getFieldValue(5, ref dValue);
									brxRoofSoffitLayerSubareaData.getFieldValue(5, ref dOtherValue);
									if (!(Math.Abs(dValue - dOtherValue) > 0.0001))
									{
										roofSoffitLayerSubareaData.getFieldValue(6, ref dValue);
										brxRoofSoffitLayerSubareaData.getFieldValue(6, ref dOtherValue);
										if (!(Math.Abs(dValue - dOtherValue) > 1E-05))
										{
											roofSoffitLayerSubareaData.getFieldValue(7, ref dValue);
											brxRoofSoffitLayerSubareaData.getFieldValue(7, ref dOtherValue);
											if (!(Math.Abs(dValue - dOtherValue) > 1E-05))
											{
												// On a match, the new subarea's element, indexes,
												// geometry and grid lines are folded into the
												// existing record; the new subarea is not added.
												brxRoofSoffitLayerSubareaData.ElementIds.add(element.Id);
												BrxIntArray sourceIndexes = null;
												BrxIntArray targetIndexes = null;
												// Field 8 holds the affected index array; a sorted
												// target keeps its order through addSorted,
												// otherwise indexes are appended.
												roofSoffitLayerSubareaData.getFieldValue(8, ref sourceIndexes);
												brxRoofSoffitLayerSubareaData.getFieldValue(8, ref targetIndexes);
												if (sourceIndexes != null && targetIndexes != null)
												{
													BrxIntSortedArray brxIntSortedArray = targetIndexes as BrxIntSortedArray;
													if (brxIntSortedArray != null)
													{
														brxIntSortedArray.addSorted(sourceIndexes);
													}
													else
													{
														targetIndexes.AddRange(sourceIndexes);
													}
												}
												// Faces and solids are copied only when the first
												// entry of the source collection is present.
												if (roofSoffitLayerSubareaData.Faces != null && roofSoffitLayerSubareaData.Faces.Count > 0 && roofSoffitLayerSubareaData.Faces[0] != null)
												{
													brxRoofSoffitLayerSubareaData.Faces.copyFrom(roofSoffitLayerSubareaData.Faces);
												}
												if (roofSoffitLayerSubareaData.Solids != null && roofSoffitLayerSubareaData.Solids.Count > 0 && roofSoffitLayerSubareaData.Solids[0] != null)
												{
													brxRoofSoffitLayerSubareaData.Solids.copyFrom(roofSoffitLayerSubareaData.Solids);
													brxRoofSoffitLayerSubareaData.SolidSolids.AddRange(roofSoffitLayerSubareaData.SolidSolids);
												}
												// Side-area faces are copied one by one into new
												// BrxFaceData objects, not shared with the source.
												if (roofSoffitLayerSubareaData.FacesSideArea != null)
												{
													foreach (BrxFaceData item in roofSoffitLayerSubareaData.FacesSideArea)
													{
														if (item != null)
														{
															BrxFaceData brxFaceData = new BrxFaceData();
															if (brxFaceData != null)
															{
																brxFaceData.copyFrom(item);
																brxRoofSoffitLayerSubareaData.FacesSideArea.Add(brxFaceData);
															}
														}
													}
												}
												// The target grid-line array is created on demand so
												// that appending cannot fail on a missing
												// collection.
												if (brxRoofSoffitLayerSubareaData.FaceCircumference.GridLines == null)
												{
													brxRoofSoffitLayerSubareaData.FaceCircumference.GridLines = new CurveArray();
												}
												if (roofSoffitLayerSubareaData.FaceCircumference.GridLines != null)
												{
													foreach (Curve gridLine in roofSoffitLayerSubareaData.FaceCircumference.GridLines)
													{
														brxRoofSoffitLayerSubareaData.FaceCircumference.GridLines.Append(gridLine);
													}
												}
												// Field 0 counts how many subareas the record stands
												// for; computeInvalidRoofSoffit starts it at 1, so
												// one merge raises it to 2.
												int nSubareaCount = 0;
												brxRoofSoffitLayerSubareaData.getFieldValue(0, ref nSubareaCount);
												nSubareaCount++;
												brxRoofSoffitLayerSubareaData.setFieldValue(0, nSubareaCount);
												return ResultStatus.kOKNotEditable;
											}
										}
									}
								}
							}
						}
					}
					nIndex++;
				}
				while (nIndex < nSize);
			}
			// Unmatched subareas get a numbered name per category: the first gets Count 1, the
			// next 2, and so on.
			BrxOutputTotalsData totalFromMap = BrxOutputTotalsData.getTotalFromMap(BrxUiCmnStringResources.instance().getElementNameByCategory(element), mSubareaNames);
			if (totalFromMap != null)
			{
				string elementName = null;
				int nTotal = (totalFromMap.Count = totalFromMap.Count + 1);
				BrxBuildingBookManager.instance().formatElementName(element, nTotal, ref elementName);
				roofSoffitLayerSubareaData.setFieldValue(1, elementName);
			}
			addSubarea(roofSoffitLayerSubareaData, quantityDataArray);
			return ResultStatus.kAdded;
		}

		/// <summary>
		/// Creates one layer record per non-excluded part of the layer at nLayerIndex, attaches it
		/// under the roof soffit's field 1 array, and fills its subareas. Returns kError on missing
		/// inputs, otherwise kOk even if some parts were skipped.
		/// </summary>
		protected ResultStatus computeRoofSoffitLayer(Element elemRoofSoffit, BrxRoofSoffitData roofSoffitData, BrxCacheFloorData cacheRoofSoffitData, BrxIntArray roofSoffitQIds, CompoundStructure structure, bool bMembraneLayerSet, int nLayerIndex, BrxBuildingBookCalculationTypeData typeData)
		{
			BrxQuantityDataArray quantityDataArray = null;
			Level level = null;
			if (cacheRoofSoffitData == null)
			{
				return ResultStatus.kError;
			}
			if (typeData == null)
			{
				return ResultStatus.kError;
			}
			BrxCacheLayerData brxCacheLayerData = cacheRoofSoffitData.Layers[nLayerIndex];
			if (brxCacheLayerData == null)
			{
				return ResultStatus.kError;
			}
			if (roofSoffitQIds == null)
			{
				return ResultStatus.kError;
			}
			// Membrane layers get an extra part flagged IsMembraneLayer, so that the loop below
			// emits a layer record for them; computeRoofSoffitLayerGeometry returns at once for
			// such parts.
			if (brxCacheLayerData.TypeLayerData != null && brxCacheLayerData.TypeLayerData.isMembraneLayer() && !bMembraneLayerSet)
			{
				BrxCachePartData brxCachePartData = new BrxCachePartData();
				if (brxCachePartData == null)
				{
					return ResultStatus.kError;
				}
				brxCachePartData.IsMembraneLayer = true;
				brxCacheLayerData.Parts.Add(brxCachePartData);
			}
			int i = 0;
			for (int count = brxCacheLayerData.Parts.Count; i < count; i++)
			{
				BrxCachePartData part = brxCacheLayerData.Parts[i];
				if (part == null || part.IsExcluded)
				{
					continue;
				}
				BrxRoofSoffitLayerData brxRoofSoffitLayerData = BrxRoofSoffitLayerData.createInstance();
				if (brxRoofSoffitLayerData == null)
				{
					continue;
				}
				// quantityDataArray is reused below for the layer's own children, so it is fetched
				// again from the roof soffit on each pass.
				roofSoffitData.getFieldValue(1, ref quantityDataArray);
				if (quantityDataArray == null)
				{
					continue;
				}
				brxRoofSoffitLayerData.Id = typeData.BuildingData.NextDataID;
				brxRoofSoffitLayerData.IsFromOriginalPart = cacheRoofSoffitData.OriginalWithParts;
				brxRoofSoffitLayerData.IsInPlace = cacheRoofSoffitData.IsInPlace;
				// Parts are numbered 1, 2, 3… across all layers of one element: two layers with
				// two and one parts get 1, 2 and 3.
				brxRoofSoffitLayerData.LayerIndex = getRoofSoffitLayerPartIndex(elemRoofSoffit.Id);
				// Construction text is kept only for layers without type layer data; typed layers
				// record their function instead.
				brxRoofSoffitLayerData.PartConstruction = "";
				if (brxCacheLayerData.TypeLayerData != null)
				{
					brxRoofSoffitLayerData.LayerFunction = (byte)brxCacheLayerData.TypeLayerData.Function;
				}
				else
				{
					brxRoofSoffitLayerData.PartConstruction = part.Construction;
				}
				// Material choice: elements split into parts use the part's material, left unset
				// when absent; in-place elements use the part's material when present; everything
				// else, including in-place parts without material, uses the original part's
				// material, then the type layer's.
				if (cacheRoofSoffitData.OriginalWithParts)
				{
					if (part.Material != null)
					{
						brxRoofSoffitLayerData.setFieldValue(0, part.Material.ElementId);
					}
				}
				else if (cacheRoofSoffitData.IsInPlace && part.Material != null)
				{
					brxRoofSoffitLayerData.setFieldValue(0, part.Material.ElementId);
				}
				else
				{
					ElementId materialId;
					if (part.MaterialFromOriginalPart != null)
					{
						materialId = part.MaterialFromOriginalPart.ElementId;
					}
					else
					{
						materialId = brxCacheLayerData.TypeLayerData?.MaterialId.ElementId;
					}
					brxRoofSoffitLayerData.setFieldValue(0, materialId);
				}
				// Field 6 is set to false and field 7 to 2 on each new layer record.
				brxRoofSoffitLayerData.setFieldValue(6, false);
				brxRoofSoffitLayerData.setFieldValue(7, 2);
				if (cacheRoofSoffitData.OriginalWithParts && part.PartIds != null && part.PartIds.Size > 0)
				{
					brxRoofSoffitLayerData.OriginalPartElement.setElement(part.PartIds.getElementIdAt(0));
				}
				brxRoofSoffitLayerData.ParentData = roofSoffitData;
				quantityDataArray.add(brxRoofSoffitLayerData);
				// From here quantityDataArray refers to the layer's subarea array.
				brxRoofSoffitLayerData.getFieldValue(1, ref quantityDataArray);
				if (quantityDataArray != null)
				{
					level = null;
					BrxUtil.getLevel(elemRoofSoffit, ref level);
					// The layer's field values are calculated only after its subareas exist.
					computeSubareas(cacheRoofSoffitData, brxRoofSoffitLayerData, part, quantityDataArray, brxCacheLayerData, level, roofSoffitQIds);
					brxRoofSoffitLayerData.calculateAllFieldValues(null, null);
					// For in-place layers the not-set flag of field 5 is cleared after
					// calculation.
					if (brxRoofSoffitLayerData.IsInPlace)
					{
						brxRoofSoffitLayerData.reset_ValueNotSet_FieldFlag(5);
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The part's gross subarea and one subtracted subarea per cutting insert, measured as for
		/// every floor-like layer (BrxLayerSubareaUtil.computeSubareas).
		/// </summary>
		protected ResultStatus computeSubareas(BrxCacheFloorData cacheRoofSoffitData, BrxRoofSoffitLayerData layerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheLayerData cacheLayerData, Level level, BrxIntArray roofSoffitQIds)
		{
			// The geometry callback passes false, so slicing starts from the part's unsubtracted
			// solid; groupSubarea is the callback that merges or adds each subarea.
			return BrxLayerSubareaUtil.computeSubareas(cacheRoofSoffitData, layerData, cachePartData, quantityDataArray, cacheLayerData, roofSoffitQIds, ResultStatus.kError, true,
				() => computeRoofSoffitLayerGeometry(cacheRoofSoffitData, cacheLayerData, cachePartData, false),
				BrxRoofSoffitLayerSubareaData.createInstance, subarea => subarea.ElementIds, subarea => subarea.FacesSideArea, subarea => subarea.FaceCircumference, groupSubarea);
		}

		/// <summary>
		/// Prepares slice data on cachePartData: a slice line and normal, the sliced solids and
		/// their faces on the slice. With bIsSinglePartModified it works from the part's Solid and
		/// slices through its centroid; otherwise from the unsubtracted solid, at an offset from
		/// the element's vertical projection.
		/// </summary>
		protected ResultStatus computeRoofSoffitLayerGeometry(BrxCacheFloorData cacheRoofSoffitData, BrxCacheLayerData cacheLayerData, BrxCachePartData cachePartData, bool bIsSinglePartModified)
		{
			if (cacheRoofSoffitData == null)
			{
				return ResultStatus.kError;
			}
			if (cachePartData == null)
			{
				return ResultStatus.kError;
			}
			if (cacheLayerData == null)
			{
				return ResultStatus.kError;
			}
			if (cacheRoofSoffitData.Element == null)
			{
				return ResultStatus.kError;
			}
			Ceiling ceiling = cacheRoofSoffitData.Element as Ceiling;
			// Membrane parts, in-place elements and entries already marked Computed return kOk
			// with no slice data; in this class Computed is set only after all layers of an
			// element are processed.
			if (cachePartData.IsMembraneLayer || cacheRoofSoffitData.IsInPlace || cacheRoofSoffitData.Computed)
			{
				return ResultStatus.kOk;
			}
			if (cachePartData.SolidWithoutSubstraction == null)
			{
				return ResultStatus.kError;
			}
			// The inside point, taken from the chosen solid or from the whole element solid,
			// selects where the element's vertical projection gives origin and normal; only
			// Ceiling elements get a projection.
			BrxSolid brxSolid = ((!bIsSinglePartModified) ? cachePartData.SolidWithoutSubstraction : cachePartData.Solid);
			XYZ origin = null;
			XYZ normal = null;
			if (ceiling != null && brxSolid != null)
			{
				XYZ ptInside = ((!bIsSinglePartModified) ? brxSolid.getPointInsideSolid() : cacheRoofSoffitData.SolidWithoutSubtractions.getPointInsideSolid());
				cacheRoofSoffitData.SolidWithoutSubtractions.getVerticalProjection(true, ptInside, ref origin, ref normal);
			}
			// Without a projection, the else branch leaves the slice unset and uses the
			// unsubtracted solid as its own sliced form.
			if (origin != null && normal != null)
			{
				if (brxSolid == null)
				{
					return ResultStatus.kError;
				}
				double dOffset;
				// For layered, non-part elements the offset reaches the middle of this layer: half
				// its thickness plus the thicknesses of all typed layers before it. Example:
				// layers 0.02, 0.10 and 0.05; for the third, 0.025 + 0.02 + 0.10 = 0.145.
				if (!cacheRoofSoffitData.OriginalWithParts && cacheLayerData.TypeLayerData != null)
				{
					dOffset = cacheLayerData.TypeLayerData.Thickness * 0.5;
					int i = 0;
					for (int count = cacheRoofSoffitData.Layers.Count; i < count; i++)
					{
						BrxCacheLayerData brxCacheLayerData = cacheRoofSoffitData.Layers[i];
						if (brxCacheLayerData != null && brxCacheLayerData.TypeLayerData != null)
						{
							if (brxCacheLayerData == cacheLayerData)
							{
								break;
							}
							dOffset = brxCacheLayerData.TypeLayerData.Thickness + dOffset;
						}
					}
				}
				else
				{
					// For parts or untyped layers, the offset is the distance from the solid's
					// centroid to the projection plane.
					using (BrxPlane brxPlane = new BrxPlane(normal, origin))
					{
						dOffset = brxPlane.project(brxSolid.Centroid).DistanceTo(brxSolid.Centroid);
					}
				}
				// The origin is moved by the offset against the normal, unless only a single part
				// changed, in which case the centroid is used directly.
				origin = ((!bIsSinglePartModified) ? (origin - normal * dOffset) : brxSolid.Centroid);
				Plane plane = Plane.CreateByNormalAndOrigin(normal, origin);
				if (plane == null)
				{
					return ResultStatus.kError;
				}
				Line sliceLine = null;
				// The slice line lies along the plane's X axis, centred on the origin, with a
				// length equal to the bounding box's MinMaxDistance, so it spans the solid.
				double dHalfLength = brxSolid.BoundingBox.MinMaxDistance * 0.5;
				BrxGeometryUtils.createNewLine(origin + plane.XVec * dHalfLength, origin - plane.XVec * dHalfLength, ref sliceLine);
				if (sliceLine == null)
				{
					return ResultStatus.kError;
				}
				cachePartData.SliceCurve = sliceLine;
				cachePartData.SliceNormal = plane.YVec;
				if (!bIsSinglePartModified)
				{
					BrxSolid solidOut = null;
					BrxSolid solidOut2 = null;
					// Only the first piece of the unsubtracted slice is kept; a missing piece is
					// an error.
					cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref solidOut, ref solidOut2);
					if (solidOut == null)
					{
						return ResultStatus.kError;
					}
					cachePartData.SolidWithoutSubstractionSliced = solidOut;
				}
				BrxSolid solidSliced = null;
				if (cachePartData.Solid != null)
				{
					BrxSolid solidOther = null;
					// If slicing the subtracted solid is degenerate and yields a single piece, the
					// code retries: it slices the unsubtracted solid and intersects both halves
					// with the overlap of the two solids.
					if (cachePartData.Solid.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref solidSliced, ref solidOther) == ResultStatus.kDegenerate && solidSliced != null && solidOther == null)
					{
						BrxSolid solidBoolOperation = cachePartData.SolidWithoutSubstraction.boolOper(cachePartData.Solid, BrxBoolOperType.kBoolOperIntersect);
						if (solidBoolOperation != null)
						{
							BrxSolid solidPart1 = null;
							BrxSolid solidPart2 = null;
							if (cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref solidPart1, ref solidPart2) == ResultStatus.kOk && solidPart1 != null && solidPart2 != null && solidPart1.boolOper2(solidBoolOperation, BrxBoolOperType.kBoolOperIntersect) == ResultStatus.kOk && solidPart2.boolOper2(solidBoolOperation, BrxBoolOperType.kBoolOperIntersect) == ResultStatus.kOk)
							{
								solidSliced = solidPart1;
								solidOther = solidPart2;
							}
						}
					}
					// Of the two pieces, the one with the larger volume is kept, or the other when
					// the first is missing.
					if (solidSliced == null || (solidOther != null && solidSliced.Volume < solidOther.Volume))
					{
						solidSliced = solidOther;
					}
				}
				if (solidSliced != null)
				{
					cachePartData.SolidSliced = solidSliced;
					solidSliced.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesSliced);
				}
			}
			else
			{
				cachePartData.SliceCurve = null;
				cachePartData.SliceNormal = null;
				cachePartData.SolidWithoutSubstractionSliced = cachePartData.SolidWithoutSubstraction;
			}
			// Faces of the unsubtracted sliced solid are collected only in the non-single-part
			// mode, which is also the only mode that sets that solid when a projection exists.
			if (!bIsSinglePartModified)
			{
				cachePartData.SolidWithoutSubstractionSliced.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesWithoutSubstractionSliced);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// True when any non-null layer has measurable volume: the first part's volume for layers
		/// with parts, or the element's volume in the type layer's material for layers without. The
		/// threshold is 1e-6, and only Parts[0] of each layer is checked.
		/// </summary>
		protected bool hasMaterialData(BrxCacheFloorData cacheRoofSoffitData)
		{
			if (cacheRoofSoffitData == null)
			{
				return false;
			}
			Element element = cacheRoofSoffitData.Element;
			foreach (BrxCacheLayerData layer in cacheRoofSoffitData.Layers)
			{
				if (layer == null)
				{
					continue;
				}
				if (layer.Parts.Count > 0)
				{
					if (layer.Parts[0].Volume > 1E-06)
					{
						return true;
					}
				}
				else if (layer.TypeLayerData != null && layer.TypeLayerData.MaterialId != null && element.GetMaterialVolume(layer.TypeLayerData.MaterialId.ElementId) > 1E-06)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a full record for an element whose cached geometry is invalid, with one layer
		/// record and exactly one subarea per non-null layer. Areas and volumes come from cached
		/// part values or Revit's material quantities rather than from slicing. The caller's name
		/// counter is pre-incremented, so the first such element is numbered from the caller's
		/// count plus one.
		/// </summary>
		protected ResultStatus computeInvalidRoofSoffit(BrxCacheFloorData cacheRoofSoffitData, BrxBuildingData buildingData, ref int RoofSoffitIndex)
		{
			if (cacheRoofSoffitData == null)
			{
				return ResultStatus.kError;
			}
			if (buildingData == null)
			{
				return ResultStatus.kError;
			}
			BrxQuantityDataArray quantityDataArray = null;
			Element element = cacheRoofSoffitData.Element;
			BrxIntArray arrAffectedIndexes = null;
			CompoundStructure structure = null;
			Level level = null;
			BrxRoofSoffitData brxRoofSoffitData = BrxRoofSoffitData.createInstance();
			if (brxRoofSoffitData == null)
			{
				return ResultStatus.kError;
			}
			brxRoofSoffitData.ElementId.setElement(cacheRoofSoffitData.ElementId);
			brxRoofSoffitData.ElementTypeId.setElement(element.GetTypeId());
			brxRoofSoffitData.Id = buildingData.NextDataID;
			element = brxRoofSoffitData.ElementId.getElement();
			string name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(element, EElementCategory.kRoofsSoffit, false, ++RoofSoffitIndex);
			brxRoofSoffitData.setFieldValue(0, name);
			BrxUtil.getLevel(element, ref level);
			brxRoofSoffitData.setSharedStringLevelType(element, level, null, buildingData, ref structure);
			brxRoofSoffitData.setQuantityId(element, true);
			brxRoofSoffitData.getFieldValue(7, ref arrAffectedIndexes);
			// Read once per element; its value goes into field 7 of every subarea created below,
			// or 0 when the parameter is absent.
			Parameter parameter = element.get_Parameter((BuiltInParameter)(-1001953));
			int nLayer = 0;
			for (int count = cacheRoofSoffitData.Layers.Count; nLayer < count; nLayer++)
			{
				BrxCacheLayerData brxCacheLayerData = cacheRoofSoffitData.Layers[nLayer];
				if (brxCacheLayerData == null)
				{
					continue;
				}
				BrxRoofSoffitLayerData brxRoofSoffitLayerData = BrxRoofSoffitLayerData.createInstance();
				if (brxRoofSoffitLayerData == null)
				{
					continue;
				}
				brxRoofSoffitData.getFieldValue(1, ref quantityDataArray);
				if (quantityDataArray == null)
				{
					continue;
				}
				brxRoofSoffitLayerData.Id = buildingData.NextDataID;
				brxRoofSoffitLayerData.IsFromOriginalPart = cacheRoofSoffitData.OriginalWithParts;
				brxRoofSoffitLayerData.IsInPlace = cacheRoofSoffitData.IsInPlace;
				brxRoofSoffitLayerData.LayerIndex = getRoofSoffitLayerPartIndex(element.Id);
				brxRoofSoffitLayerData.PartConstruction = "";
				if (brxCacheLayerData.TypeLayerData != null)
				{
					brxRoofSoffitLayerData.LayerFunction = (byte)brxCacheLayerData.TypeLayerData.Function;
				}
				if (brxCacheLayerData.TypeLayerData != null)
				{
					brxRoofSoffitLayerData.setFieldValue(0, brxCacheLayerData.TypeLayerData.MaterialId.ElementId);
				}
				brxRoofSoffitLayerData.setFieldValue(6, false);
				brxRoofSoffitLayerData.setFieldValue(7, 2);
				brxRoofSoffitLayerData.ParentData = brxRoofSoffitData;
				quantityDataArray.add(brxRoofSoffitLayerData);
				brxRoofSoffitLayerData.getFieldValue(1, ref quantityDataArray);
				if (quantityDataArray == null)
				{
					continue;
				}
				BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData = BrxRoofSoffitLayerSubareaData.createInstance();
				if (brxRoofSoffitLayerSubareaData == null)
				{
					continue;
				}
				brxRoofSoffitLayerSubareaData.Id = buildingData.NextDataID;
				brxRoofSoffitLayerSubareaData.ElementIds.add(element.Id);
				double dArea = 0.0;
				double dVolume = 0.0;
				double dParameterValue = 0.0;
				double dThickness = 0.0;
				brxRoofSoffitLayerSubareaData.Id = buildingData.NextDataID;
				brxRoofSoffitLayerSubareaData.ElementIds.add(element.Id);
				// With parts, the first part's cached area and volume are used; otherwise Revit's
				// per-material area, without paint, and volume for the type layer's material.
				// Layers with neither keep 0.
				if (brxCacheLayerData.Parts.Count > 0)
				{
					BrxCachePartData brxCachePartData = brxCacheLayerData.Parts[0];
					dArea = brxCachePartData.Area;
					dVolume = brxCachePartData.Volume;
				}
				else if (brxCacheLayerData.TypeLayerData != null && brxCacheLayerData.TypeLayerData.MaterialId != null)
				{
					dArea = element.GetMaterialArea(brxCacheLayerData.TypeLayerData.MaterialId.ElementId, false) + 0.0;
					dVolume = element.GetMaterialVolume(brxCacheLayerData.TypeLayerData.MaterialId.ElementId) + 0.0;
				}
				if (parameter != null)
				{
					dParameterValue = parameter.AsDouble();
				}
				if (brxCacheLayerData.TypeLayerData != null)
				{
					dThickness = brxCacheLayerData.TypeLayerData.Thickness;
				}
				// Field 0 starts the merge count at 1, and field 8 shares the roof soffit's
				// affected-index array.
				brxRoofSoffitLayerSubareaData.setFieldValue(0, 1);
				BrxUiCmnStringResources.instance();
				brxRoofSoffitLayerSubareaData.setFieldValue(1, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kBbDefaultSubareaLabel));
				brxRoofSoffitLayerSubareaData.setFieldValue(2, true);
				brxRoofSoffitLayerSubareaData.setFieldValue(3, dThickness);
				brxRoofSoffitLayerSubareaData.setFieldValue(4, dArea);
				brxRoofSoffitLayerSubareaData.setFieldValue(5, dVolume);
				brxRoofSoffitLayerSubareaData.setFieldValue(6, 0.0);
				brxRoofSoffitLayerSubareaData.setFieldValue(7, dParameterValue);
				brxRoofSoffitLayerSubareaData.setFieldValue(8, arrAffectedIndexes);
				brxRoofSoffitLayerSubareaData.setFieldValue(9, false);
				brxRoofSoffitLayerSubareaData.setFieldValue(10, 3);
				brxRoofSoffitLayerSubareaData.ParentData = brxRoofSoffitLayerData;
				// Added directly, without groupSubarea, so these subareas are never merged or
				// numbered by name.
				addSubarea(brxRoofSoffitLayerSubareaData, quantityDataArray);
				brxRoofSoffitLayerData.calculateAllFieldValues(null, null);
			}
			brxRoofSoffitData.ParentData = buildingData;
			brxRoofSoffitData.process(ProcessType.kCreate, null);
			cacheRoofSoffitData.Computed = true;
			return buildingData.addQuantityData(EElementCategory.kRoofsSoffit, brxRoofSoffitData);
		}

		/// <summary>
		/// Returns a 1-based running index that restarts whenever the element id differs from the
		/// previous call. Example: ids A, A, B, A give 1, 2, 1, 1.
		/// </summary>
		protected int getRoofSoffitLayerPartIndex(ElementId elId)
		{
			if (elId != mLayerIndexRoofSoffitId)
			{
				mLayerIndexParts = 0;
				mLayerIndexRoofSoffitId = elId;
			}
			return ++mLayerIndexParts;
		}

		/// <summary>
		/// In the disposing path, the finally block releases mSubareaNames even if the base
		/// disposal throws; the finalizer path only calls the base.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					mSubareaNames.Dispose();
				}
				return;
			}
			base.Dispose(false);
		}

		/// <summary>
		/// Used by createNew and registerData; the field initializers create the subarea name map.
		/// </summary>
		public BrxAlgorithmBuildingBookRoofSoffit()
		{
		}
	}
}
