/*
 * Computes foundation-slab quantity records for the building book and registers itself as the
 * algorithm for AlgorithmType.kBbiFoundationSlab. runAlgorithmStandard walks the foundation slab
 * ids in the calculation context, reads each slab's cached floor data and first decides whether
 * the slab is valid. A valid slab becomes a BrxFoundationSlabData with one layer record per
 * non-excluded part (computeSlabLayer), and each layer gets subareas from BrxLayerSubareaUtil,
 * which calls back into computeSlabLayerGeometry for slicing and into groupSubarea to merge
 * matching subareas. Invalid slabs get a simplified record, either through computeInvalidSlab or a
 * name-only record. Instance fields carry the per-category subarea name counters and the per-slab
 * layer index counter across these calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmFoundationSlab : BrxAlgorithmStandard
	{
		/// <summary>
		/// Keyed by the category display name from getElementNameByCategory. Each entry's Count is
		/// the last number handed out for subareas that were not grouped. The map lives with the
		/// instance, so numbering keeps going across slabs and across calls. It is disposed in
		/// Dispose.
		/// </summary>
		protected readonly BrxMap mSubareaNames = new BrxMap();

		/// <summary>
		/// Slab whose layer records are being numbered by getSlabLayerPartIndex. When a different
		/// id arrives, the counter below restarts.
		/// </summary>
		protected Autodesk.Revit.DB.ElementId mLayerIndexSlabId;

		/// <summary>
		/// Last layer index handed out for mLayerIndexSlabId. Indices start at 1 for each new slab.
		/// </summary>
		protected int mLayerIndexParts;

		private void disposeManagedResources()
		{
		}

		/// <summary>
		/// Ignores newDataType and always returns a fresh, unregistered instance with empty
		/// counters.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmFoundationSlab();
		}

		/// <summary>
		/// The registration framework calls this twice. A priority query (kGetRegistrationPriority)
		/// is answered with kAlgorithm and returns before anything is registered. Any other call,
		/// including a null context, registers a new instance with the algorithm cache if that
		/// cache exists.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (cacheAlgorithmData != null)
			{
				cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiFoundationSlab, new BrxAlgorithmFoundationSlab());
			}
		}

		/// <summary>
		/// Sets the step count to 1 because runAlgorithmStandard advances the main progress by a
		/// single makeStep after all slabs are done.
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
		/// Order: validate context, reset the secondary progress bar, build one record per slab,
		/// then merge the new FoundationSlabs array with the previous calculation's array through
		/// update. Missing resource manager, context, calculation type, id array or selection
		/// filter yields kInvalidData. An empty id array returns kOk before the progress bar is
		/// touched.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			BrxIntArray brxIntArray = null;
			string text = null;
			CompoundStructure cs = null;
			Level levelP = null;
			BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookSlab::runAlgorithmStandard");
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			brxIntArray = null;
			text = null;
			cs = null;
			// nameIndex numbers ordinary slabs and inPlaceNameIndex numbers in-place slabs.
			// nameIndex is passed by ref into computeInvalidSlab so both paths share one sequence.
			// For example, valid, invalid, valid slabs are named with 1, 2, 3.
			int nameIndex = 0;
			int inPlaceNameIndex = 0;
			if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (calculationContextData == null)
			{
				return ResultStatus.kInvalidData;
			}
			BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
			if (currentCalculationType == null)
			{
				return ResultStatus.kInvalidData;
			}
			BrxElementIdArray foundationSlabIds = calculationContextData.FoundationSlabIds;
			if (foundationSlabIds == null)
			{
				return ResultStatus.kInvalidData;
			}
			int size = foundationSlabIds.Size;
			if (size <= 0)
			{
				return ResultStatus.kOk;
			}
			// Sized to the slab count. makeStep2 runs at the top of every iteration, before any
			// skip, so the bar reaches the end even when slabs are dropped.
			resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeFoundationSlabs));
			if (currentCalculationType.SelectionFilter == null)
			{
				return ResultStatus.kInvalidData;
			}
			// Captured before the loop adds anything. The update at the end receives the previous
			// calculation's foundation slabs as its reference.
			BrxQuantityDataArray oldFoundationSlabs = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.FoundationSlabs;
			oldFoundationSlabs.size();
			levelP = null;
			for (int i = 0; i < size; i++)
			{
				makeStep2();
				ElementId elementIdAt = foundationSlabIds.getElementIdAt(i);
				if (elementIdAt == null)
				{
					continue;
				}
				string logMessage = "compute floor=";
				logMessage += " ElementId = ";
				logMessage += elementIdAt.ToString();
				using (BrxLogWriter brxLogWriter = new BrxLogWriter(logMessage))
				{
					Element element = foundationSlabIds.getElementAt(i);
					if (element == null)
					{
						continue;
					}
					// Slabs without a BrxCacheFloorData entry of that type are skipped silently
					// and produce no record.
					BrxCacheFloorData brxCacheFloorData = calculationContextData.getElementCacheData(elementIdAt, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
					if (brxCacheFloorData == null)
					{
						continue;
					}
					levelP = null;
					BrxUtil.getLevel(element, ref levelP);
					Floor floor = element as Floor;
					if (floor != null && floor.SlabShapeEditor != null)
					{
						_ = floor.SlabShapeEditor.IsEnabled;
					}
					// The area check applies only to a cached-valid, non-void slab that has a
					// valid solid and is a Floor whose type has exactly one compound layer.
					if (brxCacheFloorData.IsValid && !brxCacheFloorData.IsVoidInPlace && BrxSolid.isValid(brxCacheFloorData.Solid) && floor != null && floor.FloorType != null && floor.FloorType.GetCompoundStructure() != null && floor.FloorType.GetCompoundStructure().LayerCount == 1)
					{
						// Sums the areas of the cached solid's top faces and compares the sum with
						// the computed host area. If both are above 1E-05 and the top total is
						// under 90% of the host area, the slab is marked invalid. For example, a
						// top total of 40 against a host area of 50 is below 45, so the slab
						// becomes invalid; a top total of 46 keeps it valid.
						double topFacesArea = 0.0;
						double hostArea = 0.0;
						using (FaceArray faceArray = new FaceArray())
						{
							brxCacheFloorData.Solid.getFacesOnTopOfCurve(null, null, true, false, faceArray);
							foreach (Face face in faceArray)
							{
								if (face != null)
								{
									topFacesArea = face.Area + topFacesArea;
								}
							}
							Parameter parameter = floor.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
							if (parameter != null)
							{
								hostArea = parameter.AsDouble();
							}
							if (topFacesArea > 1E-05 && hostArea > 1E-05 && topFacesArea < hostArea * 0.9)
							{
								brxCacheFloorData.IsValid = false;
							}
						}
					}
					// Read after the area check and used only by the parts-exclusion skip further
					// down.
					bool allPartsExcluded = brxCacheFloorData.isAllPartsExcluded();
					// Void in-place slabs never take the invalid path, even when IsValid is false;
					// they fall through to the normal layer computation.
					if (!brxCacheFloorData.IsValid && !brxCacheFloorData.IsVoidInPlace)
					{
						// If any layer still has measurable volume, the slab is computed with
						// per-layer material quantities in computeInvalidSlab. Otherwise only a
						// named record with no layers is stored.
						if (hasMaterialData(brxCacheFloorData))
						{
							computeInvalidSlab(brxCacheFloorData, currentCalculationType.BuildingData, ref nameIndex);
							continue;
						}
						BrxFoundationSlabData brxFoundationSlabData = BrxFoundationSlabData.createInstance();
						if (brxFoundationSlabData != null)
						{
							brxFoundationSlabData.ElementId.setElement(elementIdAt);
							brxFoundationSlabData.ElementTypeId.setElement(element.GetTypeId());
							brxFoundationSlabData.Id = currentCalculationType.BuildingData.NextDataID;
							// Only this record's id is shifted by
							// ReservedId.kFirstViewportFormsId. The valid path and
							// computeInvalidSlab use NextDataID unchanged.
							brxFoundationSlabData.Id += (int)ReservedId.kFirstViewportFormsId;
							Element invalidSlabElement = brxFoundationSlabData.ElementId.getElement();
							// In-place elements are named by formatElementName with their own
							// counter. Other slabs are formatted under the kFloors category here,
							// while the valid path and computeInvalidSlab use kFoundationSlabs.
							if (brxCacheFloorData.IsInPlace)
							{
								inPlaceNameIndex++;
								text = string.Empty;
								BrxBuildingBookManager.instance().formatElementName(invalidSlabElement, inPlaceNameIndex, ref text);
							}
							else
							{
								nameIndex++;
								text = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(invalidSlabElement, EElementCategory.kFloors, true, nameIndex);
							}
							brxFoundationSlabData.setFieldValue(0, text);
							// Only this name-only path writes field 2 with -2.0, and it also skips
							// setQuantityId and process.
							brxFoundationSlabData.setFieldValue(2, -2.0);
							brxFoundationSlabData.setSharedStringLevelType(invalidSlabElement, levelP, null, currentCalculationType.BuildingData);
							brxFoundationSlabData.ParentData = currentCalculationType.BuildingData;
							// Marking the cache entry Computed also stops computeSlabLayerGeometry
							// from slicing this slab later.
							brxCacheFloorData.Computed = true;
							currentCalculationType.BuildingData.addQuantityData(EElementCategory.kFoundationSlabs, brxFoundationSlabData);
							calculationContextData.InvalidElements[21]++;
						}
						continue;
					}
					// An original slab split into parts with every part excluded produces no
					// record and stays not Computed, unless it is a void in-place element.
					if (brxCacheFloorData.OriginalWithParts && allPartsExcluded && !brxCacheFloorData.IsVoidInPlace)
					{
						continue;
					}
					BrxFoundationSlabData foundationSlabData = BrxFoundationSlabData.createInstance();
					if (foundationSlabData == null)
					{
						continue;
					}
					foundationSlabData.ElementId.setElement(elementIdAt);
					foundationSlabData.ElementTypeId.setElement(element.GetTypeId());
					// NextDataID is read again for each record; slab, layer and subarea records
					// all draw ids from the same building data.
					foundationSlabData.Id = currentCalculationType.BuildingData.NextDataID;
					Element slabElement = foundationSlabData.ElementId.getElement();
					if (brxCacheFloorData.IsInPlace)
					{
						inPlaceNameIndex++;
						text = string.Empty;
						BrxBuildingBookManager.instance().formatElementName(slabElement, inPlaceNameIndex, ref text);
					}
					else
					{
						nameIndex++;
						text = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(slabElement, EElementCategory.kFoundationSlabs, false, nameIndex);
					}
					foundationSlabData.setFieldValue(0, text);
					levelP = null;
					BrxUtil.getLevel(slabElement, ref levelP);
					// cs is passed by ref here and later handed to every computeSlabLayer call for
					// this slab.
					foundationSlabData.setSharedStringLevelType(slabElement, levelP, null, currentCalculationType.BuildingData, ref cs);
					foundationSlabData.setQuantityId(slabElement, true);
					// Fetches the slab's integer array from field 7. computeSlabLayer passes it on
					// to the subareas, and a null array makes every layer call return
					// kInvalidData.
					foundationSlabData.getFieldValue(7, ref brxIntArray);
					// The value is read before the flag is set, so only the first computation of
					// this cache entry adds a synthetic membrane part to the layers. Later runs on
					// the same cache reuse that part instead of adding another.
					bool membraneLayerAlreadySet = brxCacheFloorData.MembraneLayerSet;
					if (!membraneLayerAlreadySet)
					{
						brxCacheFloorData.MembraneLayerSet = true;
					}
					// Each computeSlabLayer result is ignored. A failing layer only leaves that
					// layer out of the slab record.
					int j = 0;
					for (int layerCount = brxCacheFloorData.Layers.Count; j < layerCount; j++)
					{
						computeSlabLayer(slabElement, foundationSlabData, brxCacheFloorData, brxIntArray, cs, membraneLayerAlreadySet, j, currentCalculationType);
					}
					foundationSlabData.ParentData = currentCalculationType.BuildingData;
					// Runs after all layers are attached, so the slab-level processing sees the
					// complete layer and subarea tree.
					foundationSlabData.process(ProcessType.kAll, null);
					brxCacheFloorData.Computed = true;
					currentCalculationType.BuildingData.addQuantityData(EElementCategory.kFoundationSlabs, foundationSlabData);
				}
			}
			ResultStatus result;
			// The property backup array goes in as ExtraData so update can match new records
			// against the old ones. The update result becomes the method result even though both
			// progress bars are finished first.
			using (BrxPropertiesContext brxPropertiesContext = new BrxPropertiesContext())
			{
				brxPropertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
				result = currentCalculationType.BuildingData.FoundationSlabs.update(oldFoundationSlabs, brxPropertiesContext);
				base.completeProgressBar2();
				base.makeStep();
				BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookSlab::runAlgorithmStandard done");
			}
			return result;
		}

		/// <summary>
		/// Adds first, then notifies custom algorithms from last to first, each with an add event
		/// followed by an add-result event. The result is overwritten by each add-result event, so
		/// the one from the lowest-indexed custom algorithm wins. With no custom algorithms, the
		/// add result is returned unchanged.
		/// </summary>
		public ResultStatus addSubarea(BrxFoundationSlabLayerSubareaData subareaData, BrxQuantityDataArray quantityDataArray)
		{
			if (subareaData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (quantityDataArray == null)
			{
				return ResultStatus.kInvalidData;
			}
			ResultStatus result = quantityDataArray.add(subareaData);
			int num = mAlgorithmCustomArray.Size - 1;
			if (num >= 0)
			{
				do
				{
					BrxAlgorithmCustom brxAlgorithmCustom = mAlgorithmCustomArray[num] as BrxAlgorithmCustom;
					if (brxAlgorithmCustom != null)
					{
						brxAlgorithmCustom.process(ProcessType.kFloorSubareaDataArrayAdd, subareaData);
						result = brxAlgorithmCustom.process(ProcessType.kFloorSubareaDataArrayAddResult, subareaData);
					}
					num--;
				}
				while (num >= 0);
			}
			return result;
		}

		/// <summary>
		/// Merges the new subarea into the first existing subarea of the array that matches it,
		/// returning kDataGrouped, or names it and appends it through addSubarea, returning
		/// kDataNotGrouped. Only the first element of each ElementIds list is compared. A null
		/// first element in the new subarea returns kInvalidData, and a null quantityDataArray is
		/// not checked.
		/// </summary>
		public ResultStatus groupSubarea(BrxFoundationSlabLayerSubareaData slabLayerSubareaData, BrxQuantityDataArray quantityDataArray)
		{
			string familyName = null;
			string otherFamilyName = null;
			BrxIntArray ids = null;
			BrxIntArray otherIds = null;
			string subareaName = null;
			Element element = slabLayerSubareaData.ElementIds.getElementAt(0);
			if (element == null)
			{
				return ResultStatus.kInvalidData;
			}
			familyName = null;
			BrxUiUtil.getElementFamilyName(element, ref familyName);
			int i = 0;
			for (int size = quantityDataArray.size(); i < size; i++)
			{
				BrxFoundationSlabLayerSubareaData brxFoundationSlabLayerSubareaData = quantityDataArray.getAt(i) as BrxFoundationSlabLayerSubareaData;
				if (brxFoundationSlabLayerSubareaData != null)
				{
					Element otherElement = brxFoundationSlabLayerSubareaData.ElementIds.getElementAt(0);
					// A match needs the same category id value, the same family name and the same
					// element name, compared case-sensitively with string.Compare.
					if (otherElement != null && element.Category.Id.IntegerValue == otherElement.Category.Id.IntegerValue)
					{
						otherFamilyName = null;
						BrxUiUtil.getElementFamilyName(otherElement, ref otherFamilyName);
						if (string.Compare(familyName, otherFamilyName) == 0 && string.Compare(element.Name, otherElement.Name) == 0)
						{
							double fieldValue = 0.0;
							double otherFieldValue = 0.0;
							// Fields 3, 4, 6 and 7 must agree within 1E-05 and field 5 within
							// 1E-04. For example, 0.12345 and 0.12350 differ by 5E-05, so they
							// fail the test for field 3 but would pass the test for field 5.
							slabLayerSubareaData.getFieldValue(3, ref fieldValue);
							brxFoundationSlabLayerSubareaData.getFieldValue(3, ref otherFieldValue);
							if (Math.Abs(fieldValue - otherFieldValue) <= 1E-05)
							{
								slabLayerSubareaData.getFieldValue(4, ref fieldValue);
								brxFoundationSlabLayerSubareaData.getFieldValue(4, ref otherFieldValue);
								if (Math.Abs(fieldValue - otherFieldValue) <= 1E-05)
								{
									slabLayerSubareaData.getFieldValue(5, ref fieldValue);
									brxFoundationSlabLayerSubareaData.getFieldValue(5, ref otherFieldValue);
									if (Math.Abs(fieldValue - otherFieldValue) <= 0.0001)
									{
										slabLayerSubareaData.getFieldValue(6, ref fieldValue);
										brxFoundationSlabLayerSubareaData.getFieldValue(6, ref otherFieldValue);
										if (Math.Abs(fieldValue - otherFieldValue) <= 1E-05)
										{
											slabLayerSubareaData.getFieldValue(7, ref fieldValue);
											brxFoundationSlabLayerSubareaData.getFieldValue(7, ref otherFieldValue);
											if (Math.Abs(fieldValue - otherFieldValue) <= 1E-05)
											{
												// The merge adds the element id, the field-8 integer
												// ids, faces, solids, copies of the side-area faces
												// and the circumference grid lines to the existing
												// subarea. The new subarea itself is never added to
												// the array.
												brxFoundationSlabLayerSubareaData.ElementIds.add(element.Id);
												ids = null;
												otherIds = null;
												slabLayerSubareaData.getFieldValue(8, ref ids);
												brxFoundationSlabLayerSubareaData.getFieldValue(8, ref otherIds);
												if (ids != null && otherIds != null)
												{
													// A sorted target array stays sorted through
													// addSorted; any other array just gets the ids
													// appended.
													if (otherIds is BrxIntSortedArray brxIntSortedArray)
													{
														brxIntSortedArray.addSorted(ids);
													}
													else
													{
														otherIds.AddRange(ids);
													}
												}
												// Faces and solids are copied only when the first
												// entry exists. SolidSolids are appended only
												// together with the solids.
												if (slabLayerSubareaData.Faces != null && slabLayerSubareaData.Faces.Count > 0 && slabLayerSubareaData.Faces[0] != null)
												{
													brxFoundationSlabLayerSubareaData.Faces.copyFrom(slabLayerSubareaData.Faces);
												}
												if (slabLayerSubareaData.Solids != null && slabLayerSubareaData.Solids.Count > 0 && slabLayerSubareaData.Solids[0] != null)
												{
													brxFoundationSlabLayerSubareaData.Solids.copyFrom(slabLayerSubareaData.Solids);
													brxFoundationSlabLayerSubareaData.SolidSolids.AddRange(slabLayerSubareaData.SolidSolids);
												}
												if (slabLayerSubareaData.FacesSideArea != null)
												{
													using (List<BrxFaceData>.Enumerator enumerator = slabLayerSubareaData.FacesSideArea.GetEnumerator())
													{
														while (enumerator.MoveNext())
														{
															BrxFaceData current = enumerator.Current;
															if (current != null)
															{
																BrxFaceData brxFaceData = new BrxFaceData();
																if (brxFaceData != null)
																{
																	brxFaceData.copyFrom(current);
																	brxFoundationSlabLayerSubareaData.FacesSideArea.Add(brxFaceData);
																}
															}
														}
													}
												}
												// Creates the target grid-line array on demand so
												// curves from the merged subarea always have
												// somewhere to go.
												if (brxFoundationSlabLayerSubareaData.FaceCircumference.GridLines == null)
												{
													brxFoundationSlabLayerSubareaData.FaceCircumference.GridLines = new CurveArray();
												}
												if (slabLayerSubareaData.FaceCircumference.GridLines != null)
												{
													foreach (Curve curve in slabLayerSubareaData.FaceCircumference.GridLines)
													{
														brxFoundationSlabLayerSubareaData.FaceCircumference.GridLines.Append(curve);
													}
												}
												// Field 0 counts merged subareas. computeInvalidSlab
												// starts it at 1, and each merge here adds one.
												int mergedCount = 0;
												brxFoundationSlabLayerSubareaData.getFieldValue(0, ref mergedCount);
												mergedCount++;
												brxFoundationSlabLayerSubareaData.setFieldValue(0, mergedCount);
												return ResultStatus.kDataGrouped;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The name number comes from the per-category counter in mSubareaNames. For example,
			// the third ungrouped subarea of one category is formatted with 3. If the map returns
			// nothing, field 1 keeps the name it already had.
			BrxOutputTotalsData totalFromMap = BrxOutputTotalsData.getTotalFromMap(BrxUiCmnStringResources.instance().getElementNameByCategory(element), mSubareaNames);
			if (totalFromMap != null)
			{
				subareaName = null;
				int num = ++totalFromMap.Count;
				BrxBuildingBookManager.instance().formatElementName(element, num, ref subareaName);
				slabLayerSubareaData.setFieldValue(1, subareaName);
			}
			addSubarea(slabLayerSubareaData, quantityDataArray);
			return ResultStatus.kDataNotGrouped;
		}

		/// <summary>
		/// Builds one layer record per non-excluded part of the layer at nLayerIndex and hangs it
		/// under the slab's field-1 array. Each layer record's own field-1 array then receives its
		/// subareas. Null cache, type data, layer or slabQIds return kInvalidData. Returning kOk
		/// does not mean every part produced a record.
		/// </summary>
		protected ResultStatus computeSlabLayer(Element elemSlab, BrxFoundationSlabData slabData, BrxCacheFloorData cacheSlabData, BrxIntArray slabQIds, CompoundStructure structure, [MarshalAs(UnmanagedType.U1)] bool bMembraneLayerSet, int nLayerIndex, BrxBuildingBookCalculationTypeData typeData)
		{
			BrxQuantityDataArray dataArray = null;
			Level levelP = null;
			if (cacheSlabData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (typeData == null)
			{
				return ResultStatus.kInvalidData;
			}
			BrxCacheLayerData brxCacheLayerData = cacheSlabData.Layers[nLayerIndex];
			if (brxCacheLayerData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (slabQIds == null)
			{
				return ResultStatus.kInvalidData;
			}
			// Membrane layers, and merged structural decks when decks are not considered, have no
			// part of their own. A synthetic part flagged IsMembraneLayer is added once, as long
			// as the slab has not been handled before. computeSlabLayerGeometry skips such parts.
			if (brxCacheLayerData.TypeLayerData != null && (brxCacheLayerData.TypeLayerData.isMembraneLayer() || (!typeData.ConsiderStructuralDeck && brxCacheLayerData.TypeLayerData.isStructuralDeck() && brxCacheLayerData.TypeLayerData.DeckType == StructDeckEmbeddingType.Merge)) && !bMembraneLayerSet)
			{
				BrxCachePartData brxCachePartData = new BrxCachePartData();
				if (brxCachePartData == null)
				{
					return ResultStatus.kInvalidData;
				}
				brxCachePartData.IsMembraneLayer = true;
				brxCacheLayerData.Parts.Add(brxCachePartData);
			}
			int i = 0;
			for (int num = brxCacheLayerData.Parts.Count; i < num; i++)
			{
				BrxCachePartData brxCachePartData = brxCacheLayerData.Parts[i];
				if (brxCachePartData == null || brxCachePartData.IsExcluded)
				{
					continue;
				}
				BrxFoundationSlabLayerData brxFoundationSlabLayerData = BrxFoundationSlabLayerData.createInstance();
				if (brxFoundationSlabLayerData == null)
				{
					continue;
				}
				// Re-read on every iteration because dataArray is reassigned to the layer's
				// subarea array further down.
				slabData.getFieldValue(1, ref dataArray);
				if (dataArray != null)
				{
					brxFoundationSlabLayerData.Id = typeData.BuildingData.NextDataID;
					brxFoundationSlabLayerData.IsFromOriginalPart = cacheSlabData.OriginalWithParts;
					brxFoundationSlabLayerData.IsInPlace = cacheSlabData.IsInPlace;
					// Layer records of the same slab are numbered 1, 2, 3 across all layers and
					// parts, in the order they are created here.
					brxFoundationSlabLayerData.LayerIndex = getSlabLayerPartIndex(elemSlab.Id);
					brxFoundationSlabLayerData.PartConstruction = "";
					if (brxCacheLayerData.TypeLayerData != null)
					{
						brxFoundationSlabLayerData.LayerFunction = (byte)brxCacheLayerData.TypeLayerData.Function;
					}
					else
					{
						brxFoundationSlabLayerData.PartConstruction = brxCachePartData.Construction;
					}
					// Material selection: split originals use the part material, and in-place
					// slabs use the part material if there is one. Otherwise the original-part
					// material is used, falling back to the type layer material.
					if (cacheSlabData.OriginalWithParts)
					{
						if (brxCachePartData.Material != null)
						{
							brxFoundationSlabLayerData.setFieldValue(0, brxCachePartData.Material.ElementId);
						}
					}
					else if (cacheSlabData.IsInPlace && brxCachePartData.Material != null)
					{
						brxFoundationSlabLayerData.setFieldValue(0, brxCachePartData.Material.ElementId);
					}
					else
					{
						// When TypeLayerData is null and there is no original part material, no
						// material is set.
						ElementId val = (brxCachePartData.MaterialFromOriginalPart != null) ? brxCachePartData.MaterialFromOriginalPart.ElementId : brxCacheLayerData.TypeLayerData?.MaterialId.ElementId;
						brxFoundationSlabLayerData.setFieldValue(0, val);
					}
					brxFoundationSlabLayerData.setFieldValue(6, false);
					brxFoundationSlabLayerData.setFieldValue(7, 2);
					// Only the first part id is kept as the original part element.
					if (cacheSlabData.OriginalWithParts && brxCachePartData.PartIds != null && brxCachePartData.PartIds.Size > 0)
					{
						brxFoundationSlabLayerData.OriginalPartElement.setElement(brxCachePartData.PartIds.getElementIdAt(0));
					}
					brxFoundationSlabLayerData.ParentData = slabData;
					dataArray.add(brxFoundationSlabLayerData);
					brxFoundationSlabLayerData.getFieldValue(1, ref dataArray);
					if (dataArray != null)
					{
						levelP = null;
						BrxUtil.getLevel(elemSlab, ref levelP);
						// Subareas are computed before calculateAllFieldValues so the layer totals
						// include them. In-place layers then have the ValueNotSet flag of field 5
						// cleared.
						computeSubareas(cacheSlabData, brxFoundationSlabLayerData, brxCachePartData, dataArray, brxCacheLayerData, levelP, slabQIds);
						brxFoundationSlabLayerData.calculateAllFieldValues(null, null);
						if (brxFoundationSlabLayerData.IsInPlace)
						{
							brxFoundationSlabLayerData.reset_ValueNotSet_FieldFlag(5);
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The part's gross subarea and one subtracted subarea per cutting insert, measured as for
		/// every floor-like layer (BrxLayerSubareaUtil.computeSubareas).
		/// </summary>
		protected ResultStatus computeSubareas(BrxCacheFloorData cacheSlabData, BrxFoundationSlabLayerData layerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheLayerData cacheLayerData, Level level, BrxIntArray slabQIds)
		{
			return BrxLayerSubareaUtil.computeSubareas(cacheSlabData, layerData, cachePartData, quantityDataArray, cacheLayerData, slabQIds, ResultStatus.kInvalidData, false,
				() => computeSlabLayerGeometry(cacheSlabData, cacheLayerData, cachePartData, false),
				BrxFoundationSlabLayerSubareaData.createInstance, subarea => subarea.ElementIds, subarea => subarea.FacesSideArea, subarea => subarea.FaceCircumference, groupSubarea);
		}

		/// <summary>
		/// Derives the slicing data a part needs: SliceCurve, SliceNormal, the sliced solids and
		/// their faces on the slice. Membrane parts, in-place slabs and slabs already marked
		/// Computed are left untouched and still return kOk. bIsSinglePartModified picks the part's
		/// current Solid over SolidWithoutSubstraction and takes the slice origin from the part
		/// centroid.
		/// </summary>
		protected ResultStatus computeSlabLayerGeometry(BrxCacheFloorData cacheSlabData, BrxCacheLayerData cacheLayerData, BrxCachePartData cachePartData, [MarshalAs(UnmanagedType.U1)] bool bIsSinglePartModified)
		{
			BrxSolid firstHalf = null;
			XYZ sliceOrigin = null;
			BrxSolid partSolid = null;
			BrxSolid slicedSolid = null;
			BrxSolid secondHalf = null;
			BrxSolid commonSolid = null;
			BrxSolid unusedHalf = null;
			if (cacheSlabData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (cachePartData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (cacheLayerData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (cacheSlabData.Element == null)
			{
				return ResultStatus.kInvalidData;
			}
			Floor floor = cacheSlabData.Element as Floor;
			// Computed is set by runAlgorithmStandard only after all layers are done, so slicing
			// runs during the first computation of a slab and not on later passes over it.
			if (!cachePartData.IsMembraneLayer && !cacheSlabData.IsInPlace && !cacheSlabData.Computed)
			{
				if (cachePartData.SolidWithoutSubstraction == null)
				{
					return ResultStatus.kInvalidData;
				}
				if (bIsSinglePartModified)
				{
					partSolid = cachePartData.Solid;
				}
				else
				{
					partSolid = cachePartData.SolidWithoutSubstraction;
				}
				sliceOrigin = null;
				XYZ topNormal = null;
				if (floor != null && partSolid != null)
				{
					XYZ pointInside;
					if (!bIsSinglePartModified)
					{
						pointInside = partSolid.getPointInsideSolid();
					}
					else
					{
						pointInside = cacheSlabData.SolidWithoutSubtractions.getPointInsideSolid();
					}
					// Projects an interior point onto the floor's top face, which gives the point
					// the slice plane starts from and the top normal at that point.
					sliceOrigin = floor.GetVerticalProjectionPoint(pointInside, FloorFace.Top);
					topNormal = floor.GetNormalAtVerticalProjectionPoint(pointInside, FloorFace.Top);
				}
				if (sliceOrigin != null && topNormal != null)
				{
					if (partSolid == null)
					{
						return ResultStatus.kInvalidData;
					}
					double offset;
					BrxPlane brxPlane;
					// For a typed layer of an unsplit slab that is not a merged deck, the depth is
					// half this layer's thickness plus the thicknesses of all typed layers listed
					// before it. For example, with layers of 0.1, 0.2 and 0.3 and the middle one
					// current, the offset is 0.1 + 0.1 = 0.2, which is the middle of that layer.
					if (!cacheSlabData.OriginalWithParts && cacheLayerData.TypeLayerData != null && (!cacheLayerData.TypeLayerData.isStructuralDeck() || cacheLayerData.TypeLayerData.DeckType != StructDeckEmbeddingType.Merge))
					{
						offset = cacheLayerData.TypeLayerData.Thickness * 0.5;
						int count = cacheSlabData.Layers.Count;
						for (int i = 0; i < count; i++)
						{
							BrxCacheLayerData brxCacheLayerData = cacheSlabData.Layers[i];
							if (brxCacheLayerData == null || brxCacheLayerData.TypeLayerData == null)
							{
								continue;
							}
							if (brxCacheLayerData != cacheLayerData)
							{
								offset = brxCacheLayerData.TypeLayerData.Thickness + offset;
								continue;
							}
							// The depth is replaced only when the next layer is a merged
							// structural deck with a part. The new depth is the distance from the
							// top plane to that part's centroid, minus half this layer's
							// thickness.
							if (i + 1 >= count)
							{
								break;
							}
							BrxCacheLayerData nextLayer = cacheSlabData.Layers[i + 1];
							if (nextLayer == null || nextLayer.TypeLayerData == null || !nextLayer.TypeLayerData.isStructuralDeck() || nextLayer.TypeLayerData.DeckType != StructDeckEmbeddingType.Merge || nextLayer.Parts.Count <= 0)
							{
								break;
							}
							BrxCachePartData brxCachePartData = nextLayer.Parts[0];
							if (brxCachePartData == null)
							{
								continue;
							}
							if (bIsSinglePartModified)
							{
								slicedSolid = brxCachePartData.Solid;
							}
							else
							{
								slicedSolid = brxCachePartData.SolidWithoutSubstraction;
							}
							if (slicedSolid != null)
							{
								brxPlane = new BrxPlane(topNormal, sliceOrigin);
								try
								{
									offset = brxPlane.project(slicedSolid.Centroid).DistanceTo(slicedSolid.Centroid);
									offset -= cacheLayerData.TypeLayerData.Thickness * 0.5;
								}
								finally
								{
									if (brxPlane != null)
									{
										((IDisposable)brxPlane).Dispose();
									}
								}
							}
							break;
						}
					}
					else
					{
						// Split originals, untyped layers and merged decks measure the depth
						// directly as the distance from the top plane to the part centroid.
						brxPlane = new BrxPlane(topNormal, sliceOrigin);
						try
						{
							offset = brxPlane.project(partSolid.Centroid).DistanceTo(partSolid.Centroid);
						}
						finally
						{
							if (brxPlane != null)
							{
								((IDisposable)brxPlane).Dispose();
							}
						}
					}
					if (!bIsSinglePartModified)
					{
						// Moves the origin against the top normal, into the slab, by the computed
						// depth.
						sliceOrigin = sliceOrigin - topNormal * offset;
					}
					else
					{
						sliceOrigin = partSolid.Centroid;
					}
					Plane plane = Plane.CreateByNormalAndOrigin(topNormal, sliceOrigin);
					if (plane == null)
					{
						return ResultStatus.kInvalidData;
					}
					Line line = null;
					// The slice line runs through the origin along the plane's X direction with a
					// total length of MinMaxDistance, half on each side. SliceNormal is the
					// plane's Y direction.
					double halfExtent = partSolid.BoundingBox.MinMaxDistance * 0.5;
					BrxGeometryUtils.createNewLine(sliceOrigin + plane.XVec * halfExtent, sliceOrigin - plane.XVec * halfExtent, ref line);
					if (line == null)
					{
						return ResultStatus.kInvalidData;
					}
					cachePartData.SliceCurve = line;
					cachePartData.SliceNormal = plane.YVec;
					if (!bIsSinglePartModified)
					{
						slicedSolid = null;
						unusedHalf = null;
						// The unsubtracted solid is sliced once, and only its first piece is kept
						// as SolidWithoutSubstractionSliced. A null piece aborts with
						// kInvalidData.
						cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref slicedSolid, ref unusedHalf);
						if (slicedSolid == null)
						{
							return ResultStatus.kInvalidData;
						}
						cachePartData.SolidWithoutSubstractionSliced = slicedSolid;
					}
					slicedSolid = null;
					if (cachePartData.Solid != null)
					{
						partSolid = null;
						// If slicing the subtracted solid yields a single piece with
						// kNotUniqueResults, the unsubtracted solid is sliced instead. Both halves
						// are then intersected with the common volume of the two solids to rebuild
						// two pieces.
						if (cachePartData.Solid.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref slicedSolid, ref partSolid) == ResultStatus.kNotUniqueResults && slicedSolid != null && partSolid == null)
						{
							commonSolid = cachePartData.SolidWithoutSubstraction.boolOper(cachePartData.Solid, BrxBoolOperType.kBoolOperIntersect);
							if (commonSolid != null)
							{
								firstHalf = null;
								secondHalf = null;
								if (cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref firstHalf, ref secondHalf) == ResultStatus.kOk && firstHalf != null && secondHalf != null && firstHalf.boolOper2(commonSolid, BrxBoolOperType.kBoolOperIntersect) == ResultStatus.kOk && secondHalf.boolOper2(commonSolid, BrxBoolOperType.kBoolOperIntersect) == ResultStatus.kOk)
								{
									slicedSolid = firstHalf;
									partSolid = secondHalf;
								}
							}
						}
						// Keeps the larger piece. For example, pieces of volume 2 and 5 leave the
						// 5 piece in slicedSolid.
						if (slicedSolid == null || (partSolid != null && slicedSolid.Volume < partSolid.Volume) || slicedSolid == null)
						{
							slicedSolid = partSolid;
						}
					}
					if (slicedSolid != null)
					{
						cachePartData.SolidSliced = slicedSolid;
						slicedSolid.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesSliced);
					}
				}
				else
				{
					// When no top point or normal is available, no slicing is done and the
					// unsliced solid stands in for the sliced one. The faces lookup below then
					// receives a null curve and normal.
					cachePartData.SliceCurve = null;
					cachePartData.SliceNormal = null;
					cachePartData.SolidWithoutSubstractionSliced = cachePartData.SolidWithoutSubstraction;
				}
				if (!bIsSinglePartModified)
				{
					cachePartData.SolidWithoutSubstractionSliced.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesWithoutSubstractionSliced);
				}
			}
			return ResultStatus.kOk;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool hasMaterialData(BrxCacheFloorData cacheSlabData)
		{
			if (cacheSlabData == null)
			{
				return false;
			}
			Element element = cacheSlabData.Element;
			foreach (BrxCacheLayerData brxCacheLayerData in cacheSlabData.Layers)
			{
				if (brxCacheLayerData == null)
				{
					continue;
				}
				if (brxCacheLayerData.Parts.Count > 0)
				{
					if (brxCacheLayerData.Parts[0].Volume > 1E-06)
					{
						return true;
					}
				}
				else if (brxCacheLayerData.TypeLayerData != null && brxCacheLayerData.TypeLayerData.MaterialId != null && element.GetMaterialVolume(brxCacheLayerData.TypeLayerData.MaterialId.ElementId) > 1E-06)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a full slab record for an invalid slab without geometry slicing. Every cached
		/// layer gets one layer record holding a single subarea. The subarea takes its area and
		/// volume from the layer's first part, or else from the element's material quantities, and
		/// takes the core thickness from the structural floor core thickness parameter (0 when
		/// missing). slabIndex is shared with the caller's naming counter.
		/// </summary>
		protected ResultStatus computeInvalidSlab(BrxCacheFloorData cacheSlabData, BrxBuildingData buildingData, ref int slabIndex)
		{
			if (cacheSlabData == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (buildingData == null)
			{
				return ResultStatus.kInvalidData;
			}
			BrxQuantityDataArray dataArray = null;
			Element element = cacheSlabData.Element;
			BrxIntArray brxIntArray = null;
			CompoundStructure cs = null;
			Level levelP = null;
			BrxFoundationSlabData brxFoundationSlabData = BrxFoundationSlabData.createInstance();
			if (brxFoundationSlabData == null)
			{
				return ResultStatus.kInvalidData;
			}
			brxFoundationSlabData.ElementId.setElement(cacheSlabData.ElementId);
			brxFoundationSlabData.ElementTypeId.setElement(element.GetTypeId());
			brxFoundationSlabData.Id = buildingData.NextDataID;
			element = brxFoundationSlabData.ElementId.getElement();
			// Pre-incremented, so the caller's next ordinary slab continues the same numbering.
			slabIndex++;
			int nIndex = slabIndex;
			string value = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(element, EElementCategory.kFoundationSlabs, false, nIndex);
			brxFoundationSlabData.setFieldValue(0, value);
			BrxUtil.getLevel(element, ref levelP);
			brxFoundationSlabData.setSharedStringLevelType(element, levelP, null, buildingData, ref cs);
			brxFoundationSlabData.setQuantityId(element, true);
			brxFoundationSlabData.getFieldValue(7, ref brxIntArray);
			Parameter parameter = element.get_Parameter(BuiltInParameter.STRUCTURAL_FLOOR_CORE_THICKNESS);
			int i = 0;
			for (int num = cacheSlabData.Layers.Count; i < num; i++)
			{
				BrxCacheLayerData brxCacheLayerData = cacheSlabData.Layers[i];
				if (brxCacheLayerData == null)
				{
					continue;
				}
				BrxFoundationSlabLayerData brxFoundationSlabLayerData = BrxFoundationSlabLayerData.createInstance();
				if (brxFoundationSlabLayerData == null)
				{
					continue;
				}
				brxFoundationSlabData.getFieldValue(1, ref dataArray);
				if (dataArray != null)
				{
					brxFoundationSlabLayerData.Id = buildingData.NextDataID;
					brxFoundationSlabLayerData.IsFromOriginalPart = cacheSlabData.OriginalWithParts;
					brxFoundationSlabLayerData.IsInPlace = cacheSlabData.IsInPlace;
					brxFoundationSlabLayerData.LayerIndex = getSlabLayerPartIndex(element.Id);
					brxFoundationSlabLayerData.PartConstruction = "";
					if (brxCacheLayerData.TypeLayerData != null)
					{
						brxFoundationSlabLayerData.LayerFunction = (byte)brxCacheLayerData.TypeLayerData.Function;
					}
					if (brxCacheLayerData.TypeLayerData != null)
					{
						// Unlike computeSlabLayer, no part or original-part material is
						// considered; the type layer material is the only source.
						brxFoundationSlabLayerData.setFieldValue(0, brxCacheLayerData.TypeLayerData.MaterialId.ElementId);
					}
					brxFoundationSlabLayerData.setFieldValue(6, false);
					brxFoundationSlabLayerData.setFieldValue(7, 2);
					brxFoundationSlabLayerData.ParentData = brxFoundationSlabData;
					dataArray.add(brxFoundationSlabLayerData);
					brxFoundationSlabLayerData.getFieldValue(1, ref dataArray);
					if (dataArray != null)
					{
						BrxFoundationSlabLayerSubareaData brxFoundationSlabLayerSubareaData = BrxFoundationSlabLayerSubareaData.createInstance();
						if (brxFoundationSlabLayerSubareaData == null)
						{
							continue;
						}
						brxFoundationSlabLayerSubareaData.Id = buildingData.NextDataID;
						brxFoundationSlabLayerSubareaData.ElementIds.add(element.Id);
						double area = 0.0;
						double volume = 0.0;
						double coreThickness = 0.0;
						double layerThickness = 0.0;
						brxFoundationSlabLayerSubareaData.Id = buildingData.NextDataID;
						brxFoundationSlabLayerSubareaData.ElementIds.add(element.Id);
						if (brxCacheLayerData.Parts.Count > 0)
						{
							BrxCachePartData brxCachePartData = brxCacheLayerData.Parts[0];
							area = brxCachePartData.Area;
							volume = brxCachePartData.Volume;
						}
						else if (brxCacheLayerData.TypeLayerData != null && brxCacheLayerData.TypeLayerData.MaterialId != null)
						{
							area = element.GetMaterialArea(brxCacheLayerData.TypeLayerData.MaterialId.ElementId, false) + 0.0;
							volume = element.GetMaterialVolume(brxCacheLayerData.TypeLayerData.MaterialId.ElementId) + 0.0;
						}
						if (parameter != null)
						{
							coreThickness = parameter.AsDouble();
						}
						if (brxCacheLayerData.TypeLayerData != null)
						{
							layerThickness = brxCacheLayerData.TypeLayerData.Thickness;
						}
						// Field 0 starts at 1, the merge count that groupSubarea increments.
						// Fields 3 to 7 take the layer thickness, area, volume, 0 and the core
						// thickness. The slab's field-7 ids go into field 8.
						brxFoundationSlabLayerSubareaData.setFieldValue(0, 1);
						BrxUiCmnStringResources.instance();
						brxFoundationSlabLayerSubareaData.setFieldValue(1, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kSlabLayer));
						brxFoundationSlabLayerSubareaData.setFieldValue(2, true);
						brxFoundationSlabLayerSubareaData.setFieldValue(3, layerThickness);
						brxFoundationSlabLayerSubareaData.setFieldValue(4, area);
						brxFoundationSlabLayerSubareaData.setFieldValue(5, volume);
						brxFoundationSlabLayerSubareaData.setFieldValue(6, 0.0);
						brxFoundationSlabLayerSubareaData.setFieldValue(7, coreThickness);
						brxFoundationSlabLayerSubareaData.setFieldValue(8, brxIntArray);
						brxFoundationSlabLayerSubareaData.setFieldValue(9, false);
						brxFoundationSlabLayerSubareaData.setFieldValue(10, 3);
						brxFoundationSlabLayerSubareaData.ParentData = brxFoundationSlabLayerData;
						// Goes through addSubarea directly, so the single subarea is never grouped
						// with others, but custom algorithms are still notified.
						addSubarea(brxFoundationSlabLayerSubareaData, dataArray);
						brxFoundationSlabLayerData.calculateAllFieldValues(null, null);
					}
				}
			}
			brxFoundationSlabData.ParentData = buildingData;
			brxFoundationSlabData.process(ProcessType.kAll, null);
			cacheSlabData.Computed = true;
			// The addQuantityData result is the method result. Computed is set before it, whatever
			// that result is.
			return buildingData.addQuantityData(EElementCategory.kFoundationSlabs, brxFoundationSlabData);
		}

		/// <summary>
		/// Returns 1, 2, 3 for successive calls with the same slab id and restarts at 1 when the id
		/// differs from the previous call. Calls for slab A, A, B, A return 1, 2, 1, 1.
		/// </summary>
		protected int getSlabLayerPartIndex(ElementId elId)
		{
			if (elId != mLayerIndexSlabId)
			{
				mLayerIndexParts = 0;
				mLayerIndexSlabId = elId;
			}
			int result = ++mLayerIndexParts;
			mLayerIndexParts = result;
			return result;
		}

		/// <summary>
		/// On explicit disposal the nested finally blocks make sure the base class and
		/// mSubareaNames are disposed even when an earlier step throws. The non-disposing path only
		/// forwards to the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					disposeManagedResources();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						((IDisposable)mSubareaNames).Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
