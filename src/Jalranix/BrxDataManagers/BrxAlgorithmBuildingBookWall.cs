/*
 * Computes building-book wall quantities from the Revit model. Each wall id in the shared
 * calculation context becomes a wall record, with one layer record per non-excluded cached part.
 * Each layer record gets a gross subarea and one subtracted subarea per insert that cuts the part,
 * with reveal areas added. runAlgorithmStandard drives computeWallLayer, computeSubareas and
 * computeWallLayerGeometry. groupSubarea merges subareas whose category, family, name and measures
 * match, and addSubarea hands new ones to the custom algorithms. Walls that are neither valid nor
 * void in-place go to computeInvalidWall, or get a placeholder when they carry no material. Name
 * counters and the subarea name map live on the instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmBuildingBookWall : BrxAlgorithmStandard
	{
		/// <summary>
		/// Returns a fresh instance whatever newDataType asks for, so each created algorithm starts
		/// with its own subarea name map and zeroed layer counters.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmBuildingBookWall();
		}

		/// <summary>
		/// A priority query only sets the algorithm priority and returns. Any other call, including
		/// one with a null context, registers a new instance under AlgorithmType.kBbiWall, provided
		/// the cached algorithm data exists.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			BrxCacheAlgorithmData brxCacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (brxCacheAlgorithmData != null)
			{
				brxCacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiWall, new BrxAlgorithmBuildingBookWall());
			}
		}

		/// <summary>
		/// Only sets the step count to 1 and reports success.
		/// </summary>
		public override ResultStatus init()
		{
			this.mStepNumber = 1;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Delegates cleanup to the base class but reports kOk whatever the base does.
		/// </summary>
		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Walks the context's wall ids in order, adds one quantity record per wall to the current
		/// calculation type's building data, then updates that wall list. A missing resource
		/// manager, context, current type, wall id array or selection filter yields kNotFound. An
		/// empty id array yields kOk without a progress bar. The two counters below number in-place
		/// walls and family walls separately over the whole run, so the order of the ids fixes the
		/// names.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookWall::runAlgorithmStandard");
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			BrxIntArray wallQIds = null;
			string name = null;
			Level level = null;
			CompoundStructure structure = null;
			int inPlaceWallIndex = 0;
			int familyWallIndex = 0;
			ResultStatus result;
			if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (calculationContextData == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
					if (currentCalculationType == null)
					{
						result = ResultStatus.kNotFound;
					}
					else
					{
						BrxElementIdArray wallIds = calculationContextData.WallIds;
						if (wallIds == null)
						{
							result = ResultStatus.kNotFound;
						}
						else
						{
							int size = wallIds.Size;
							if (size <= 0)
							{
								result = ResultStatus.kOk;
							}
							else
							{
								// The secondary progress bar is sized to the wall count and
								// advanced at the top of each iteration, so ids skipped further
								// down still move it forward.
								base.resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeWalls));
								if (currentCalculationType.SelectionFilter == null)
								{
									result = ResultStatus.kNotFound;
								}
								else
								{
									ResultStatus resultStatus;
									// The previous calculation type's wall list is read before the
									// loop and passed to the update of the new wall list once
									// every wall has been processed.
									BrxQuantityDataArray walls = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.Walls;
									for (int i = 0; i < size; i++)
									{
										base.makeStep2();
										ElementId elementId = wallIds.getElementIdAt(i);
										if (elementId == null)
										{
											continue;
										}
										// The log writer is scoped to one wall; each continue
										// inside leaves the using block, so the writer is disposed
										// for skipped walls as well.
										using (BrxLogWriter logWriter = new BrxLogWriter("compute wall=" + " ElementId = " + elementId.ToString()))
										{
											Element element = wallIds.getElementAt(i);
											if (element == null)
											{
												continue;
											}
											// Only ids with cached wall data are computed; that
											// cache entry holds the layers, parts, inserts and
											// flags that choose the path below.
											BrxCacheWallData brxCacheWallData = calculationContextData.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
											if (brxCacheWallData == null)
											{
												continue;
											}
											// level is cleared for each wall before getLevel fills
											// it by reference; the placeholder and the full record
											// both use it.
											level = null;
											BrxUtil.getLevel(element, ref level);
											bool allPartsExcluded = brxCacheWallData.isAllPartsExcluded();
											bool computeLayers;
											// Trace: a valid wall whose OriginalWithParts differs
											// from allPartsExcluded, or a valid void in-place
											// wall, computes its layers. A valid wall with
											// OriginalWithParts true and every part excluded falls
											// through and gets computeLayers false, so it is
											// skipped. A valid wall with OriginalWithParts false
											// and not all parts excluded also falls through but
											// gets true. Invalid, non-void walls become a
											// placeholder when hasMaterialData finds nothing;
											// otherwise they go to computeInvalidWall.
											if ((brxCacheWallData.OriginalWithParts != allPartsExcluded || brxCacheWallData.IsVoidInPlace) && brxCacheWallData.IsValid)
											{
												computeLayers = true;
											}
											else if (brxCacheWallData.IsValid || brxCacheWallData.IsVoidInPlace)
											{
												// Reached by a valid wall that did not qualify
												// above, or by an invalid void in-place wall. Layers
												// are computed unless every part is excluded, and
												// void in-place walls compute regardless.
												computeLayers = !allPartsExcluded || brxCacheWallData.IsVoidInPlace;
											}
											else if (!this.hasMaterialData(brxCacheWallData))
											{
												// Placeholder for an invalid wall with no measurable
												// material: a wall record without layers, marked
												// Computed like a full record and counted as invalid
												// below.
												BrxWallData placeholderData = BrxWallData.createInstance();
												if (placeholderData == null)
												{
													continue;
												}
												placeholderData.ElementId.setElement(elementId);
												placeholderData.ElementTypeId.setElement(element.GetTypeId());
												placeholderData.Id = currentCalculationType.BuildingData.NextDataID;
												// The placeholder's id is NextDataID shifted by the
												// reserved kFirstViewportFormsId offset, whereas the
												// full record below takes NextDataID unchanged.
												placeholderData.Id += (int)ReservedId.kFirstViewportFormsId;
												Element placeholderElement = placeholderData.ElementId.getElement();
												ElementType elementType = BrxUtil.getElementType(placeholderElement);
												// Placeholders share the in-place and family
												// counters with full records, so a placeholder takes
												// the next name number of its kind.
												if (brxCacheWallData.IsInPlace)
												{
													inPlaceWallIndex++;
													name = string.Empty;
													BrxBuildingBookManager.instance().formatElementName(placeholderElement, inPlaceWallIndex, ref name);
												}
												else
												{
													familyWallIndex++;
													name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(placeholderElement, EElementCategory.kFirst, true, familyWallIndex);
												}
												placeholderData.setFieldValue(0, name);
												placeholderData.setFieldValue(2, -2.0);
												placeholderData.setSharedStringLevelType(placeholderElement, level, elementType, currentCalculationType.BuildingData);
												placeholderData.ParentData = currentCalculationType.BuildingData;
												brxCacheWallData.Computed = true;
												currentCalculationType.BuildingData.addQuantityData(EElementCategory.kFirst, placeholderData);
												// Each placeholder adds one to the first
												// invalid-element counter; computeInvalidWall does
												// not touch this counter.
												calculationContextData.InvalidElements[0] = calculationContextData.InvalidElements[0] + 1;
												continue;
											}
											else
											{
												// An invalid wall that still has material gets a
												// full set of invalid records. familyWallIndex is
												// passed by ref, so its name continues the family
												// numbering even for an in-place wall.
												this.computeInvalidWall(brxCacheWallData, currentCalculationType.BuildingData, ref familyWallIndex);
												continue;
											}
											// Reached only from the first two branches; the other
											// two end the iteration with continue.
											if (!computeLayers)
											{
												continue;
											}
											BrxWallData wallData = BrxWallData.createInstance();
											if (wallData == null)
											{
												continue;
											}
											wallData.ElementId.setElement(elementId);
											wallData.ElementTypeId.setElement(element.GetTypeId());
											wallData.Id = currentCalculationType.BuildingData.NextDataID;
											Element wallElement = wallData.ElementId.getElement();
											if (brxCacheWallData.IsInPlace)
											{
												inPlaceWallIndex++;
												name = string.Empty;
												BrxBuildingBookManager.instance().formatElementName(wallElement, inPlaceWallIndex, ref name);
											}
											else
											{
												familyWallIndex++;
												name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(wallElement, EElementCategory.kFirst, false, familyWallIndex);
											}
											wallData.setFieldValue(0, name);
											// setSharedStringLevelType also fills structure by
											// ref, and that compound structure is what
											// computeWallLayer passes on for membrane geometry.
											wallData.setSharedStringLevelType(wallElement, level, null, currentCalculationType.BuildingData, ref structure);
											wallData.setQuantityId(wallElement, true);
											// setQuantityId runs before field 7 is read. The
											// wallQIds read from that field are stored in every
											// subarea of this wall, and computeWallLayer returns
											// kNotFound without them.
											wallData.getFieldValue(7, ref wallQIds);
											// A wall with no Location at all is skipped here: its
											// record was created but is never added, and its cache
											// entry stays uncomputed.
											if (wallElement.Location == null)
											{
												continue;
											}
											// A wall placed by a non-curve location gets a null
											// curve. computeWallLayerGeometry then clears the
											// part's slice curve and measures the unsliced solid.
											LocationCurve locationCurve = wallElement.Location as LocationCurve;
											Curve wallLocationCurve;
											if (locationCurve != null)
											{
												wallLocationCurve = locationCurve.Curve;
												brxCacheWallData.WallHasLocationCurve = true;
											}
											else
											{
												wallLocationCurve = null;
											}
											// The flag is read before it is set, so
											// computeWallLayer sees false only on the first
											// computation of this cache entry. Membrane parts are
											// therefore appended once, and a later pass over the
											// same entry does not add them again.
											bool membraneLayerSet = brxCacheWallData.MembraneLayerSet;
											if (!membraneLayerSet)
											{
												brxCacheWallData.MembraneLayerSet = true;
											}
											// Every cached layer is visited by index, sweeps
											// included; computeWallLayer returns at once for sweep
											// layers.
											int layerCount = brxCacheWallData.Layers.Count;
											for (int j = 0; j < layerCount; j++)
											{
												this.computeWallLayer(wallElement, wallData, brxCacheWallData, wallLocationCurve, wallQIds, structure, membraneLayerSet, j, currentCalculationType);
											}
											wallData.ParentData = currentCalculationType.BuildingData;
											wallData.process(ProcessType.kProcessQuantity, null);
											// Computed is set only after all layers ran.
											// computeWallLayerGeometry checks the same flag, so
											// slicing happens during this first pass and is
											// skipped once the flag is on.
											brxCacheWallData.Computed = true;
											currentCalculationType.BuildingData.addQuantityData(EElementCategory.kFirst, wallData);
										}
									}
									// After the last wall, the new wall list is updated against
									// the previous type's walls, with the property value backup
									// passed as the context's extra data. The update status
									// becomes the method result. The progress bar is completed and
									// the main step advances only here.
									using (BrxPropertiesContext propertiesContext = new BrxPropertiesContext())
									{
										propertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
										resultStatus = currentCalculationType.BuildingData.Walls.update(walls, propertiesContext);
										base.completeProgressBar2();
										base.makeStep();
										BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookWall::runAlgorithmStandard done");
									}
									result = resultStatus;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends the subarea to the array before any custom algorithm is notified, so they see it
		/// already stored. A null subarea or array returns kNotFound and adds nothing.
		/// </summary>
		public ResultStatus addSubarea(BrxWallLayerSubareaData subareaData, BrxQuantityDataArray quantityDataArray)
		{
			ResultStatus result;
			if (subareaData == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (quantityDataArray == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					ResultStatus resultStatus = quantityDataArray.add(subareaData);
					// Custom algorithms are notified in reverse order; the returned status is the
					// one from the last notified algorithm (index 0), or the add result if none
					// are custom. They fill the subarea's data first (a standard's rule for which
					// openings the layer's area and volume deduct).
					int i = this.mAlgorithmCustomArray.Size - 1;
					while (i >= 0)
					{
						BrxAlgorithmCustom brxAlgorithmCustom = this.mAlgorithmCustomArray[i] as BrxAlgorithmCustom;
						if (brxAlgorithmCustom != null)
						{
							brxAlgorithmCustom.process(ProcessType.kFillBuildingBookWallLayerSubareaData, subareaData);
							brxAlgorithmCustom.process(ProcessType.kFillGDBookWallLayerSubareaData, subareaData);
							brxAlgorithmCustom.process(ProcessType.kAddNewQuantityMappingKey, subareaData);
							resultStatus = brxAlgorithmCustom.process(ProcessType.kAddNewQuantityElement, subareaData);
						}
						i--;
					}
					result = resultStatus;
				}
			}
			return result;
		}

		/// <summary>
		/// Either folds the new subarea into a matching one already in quantityDataArray and
		/// returns kRemoved, in which case the new object is not stored, or names it and appends it
		/// through addSubarea and returns kFound. A match needs the same category id, family name
		/// and element Name on the first element of each, plus fields 3 to 9 equal within 1e-5
		/// (field 7 within 1e-4). The first match in array order wins.
		/// </summary>
		public ResultStatus groupSubarea(BrxWallLayerSubareaData wallLayerSubareaData, BrxQuantityDataArray quantityDataArray)
		{
			BrxWallLayerSubareaData existing = null;
			string familyName = null;
			string existingFamilyName = null;
			BrxIntArray quantityIds = null;
			BrxIntArray existingQuantityIds = null;
			string name = null;
			// Only the first element of each subarea is compared. If the new subarea's first
			// element does not resolve, the method returns kNotFound and the subarea is not added
			// at all.
			Element element = wallLayerSubareaData.ElementIds.getElementAt(0);
			ResultStatus result;
			if (element == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				familyName = null;
				BrxUiUtil.getElementFamilyName(element, ref familyName);
				bool found = false;
				int i = 0;
				int size = quantityDataArray.size();
				while (i < size)
				{
					existing = (quantityDataArray.getAt(i) as BrxWallLayerSubareaData);
					Element existingElement = existing.ElementIds.getElementAt(0);
					if (existingElement != null && element.Category.Id.IntegerValue == existingElement.Category.Id.IntegerValue)
					{
						existingFamilyName = null;
						BrxUiUtil.getElementFamilyName(existingElement, ref existingFamilyName);
						if (string.Compare(familyName, existingFamilyName) == 0 && string.Compare(element.Name, existingElement.Name) == 0)
						{
							double value = 0.0;
							double existingValue = 0.0;
							wallLayerSubareaData.getFieldValue(3, ref value);
							existing.getFieldValue(3, ref existingValue);
							// Example: field 3 values 0.25 and 0.250004 differ by 4e-6 and pass;
							// 0.25 and 0.2502 differ by 2e-4 and end the comparison for this
							// entry.
							if (!(Math.Abs(value - existingValue) > 1E-05))
							{
								wallLayerSubareaData.getFieldValue(4, ref value);
								existing.getFieldValue(4, ref existingValue);
								if (!(Math.Abs(value - existingValue) > 1E-05))
								{
									wallLayerSubareaData.getFieldValue(5, ref value);
									existing.getFieldValue(5, ref existingValue);
									if (!(Math.Abs(value - existingValue) > 1E-05))
									{
										wallLayerSubareaData.getFieldValue(6, ref value);
										existing.getFieldValue(6, ref existingValue);
										if (!(Math.Abs(value - existingValue) > 1E-05))
										{
											wallLayerSubareaData.getFieldValue(7, ref value);
											existing.getFieldValue(7, ref existingValue);
											// Field 7 alone uses the looser 1e-4 tolerance, so
											// 1.00000 and 1.00008 still match here.
											if (!(Math.Abs(value - existingValue) > 0.0001))
											{
												wallLayerSubareaData.getFieldValue(8, ref value);
												existing.getFieldValue(8, ref existingValue);
												if (!(Math.Abs(value - existingValue) > 1E-05))
												{
													wallLayerSubareaData.getFieldValue(9, ref value);
													existing.getFieldValue(9, ref existingValue);
													if (!(Math.Abs(value - existingValue) > 1E-05))
													{
														found = true;
													}
												}
											}
										}
									}
								}
							}
						}
					}
					if (found)
					{
						break;
					}
					i++;
				}
				if (found)
				{
					// Merging: the new subarea's element joins the existing one, and its quantity
					// ids are appended to the existing list when both lists exist. Its faces,
					// solids and reveal faces are then added, so the surviving subarea covers
					// every grouped element.
					existing.ElementIds.add(element.Id);
					quantityIds = null;
					existingQuantityIds = null;
					wallLayerSubareaData.getFieldValue(10, ref quantityIds);
					existing.getFieldValue(10, ref existingQuantityIds);
					if (quantityIds != null && existingQuantityIds != null)
					{
						existingQuantityIds.AddRange(quantityIds);
					}
					if (wallLayerSubareaData.Faces != null && wallLayerSubareaData.Faces.Count > 0 && wallLayerSubareaData.Faces[0] != null)
					{
						existing.Faces.copyFrom(wallLayerSubareaData.Faces);
					}
					if (wallLayerSubareaData.Solids != null && wallLayerSubareaData.Solids.Count > 0 && wallLayerSubareaData.Solids[0] != null)
					{
						existing.Solids.copyFrom(wallLayerSubareaData.Solids);
						existing.SolidSolids.AddRange(wallLayerSubareaData.SolidSolids);
					}
					// Each non-null reveal face is copied into a new BrxFaceData before it is
					// added, so the surviving subarea does not hold the instances of the one being
					// dropped.
					if (wallLayerSubareaData.FacesInnerReveals != null)
					{
						foreach (BrxFaceData reveal in wallLayerSubareaData.FacesInnerReveals)
						{
							if (reveal != null)
							{
								BrxFaceData copy = new BrxFaceData();
								copy.copyFrom(reveal);
								existing.FacesInnerReveals.Add(copy);
							}
						}
					}
					if (wallLayerSubareaData.FacesOuterReveals != null)
					{
						foreach (BrxFaceData reveal in wallLayerSubareaData.FacesOuterReveals)
						{
							if (reveal != null)
							{
								BrxFaceData copy = new BrxFaceData();
								copy.copyFrom(reveal);
								existing.FacesOuterReveals.Add(copy);
							}
						}
					}
					// Field 0 of the surviving entry is incremented, e.g. from 2 to 3, while its
					// measure fields keep the values it already had.
					int count = 0;
					existing.getFieldValue(0, ref count);
					count++;
					existing.setFieldValue(0, count);
					return ResultStatus.kRemoved;
				}
				// Unmatched subareas are numbered per category name through mSubareaNames: the
				// first of a category gets 1, the next unmatched one 2, and so on for the life of
				// this instance. With no map entry, field 1 keeps whatever it already held.
				BrxOutputTotalsData totalFromMap = BrxOutputTotalsData.getTotalFromMap(BrxUiCmnStringResources.instance().getElementNameByCategory(element), this.mSubareaNames);
				if (totalFromMap != null)
				{
					name = null;
					int nameIndex = totalFromMap.Count + 1;
					totalFromMap.Count = nameIndex;
					BrxBuildingBookManager.instance().formatElementName(element, nameIndex, ref name);
					wallLayerSubareaData.setFieldValue(1, name);
				}
				// The addSubarea status is dropped; the caller learns only that a new entry was
				// made.
				this.addSubarea(wallLayerSubareaData, quantityDataArray);
				result = ResultStatus.kFound;
			}
			return result;
		}

		/// <summary>
		/// The reveal faces where the two solids touch, added to the subarea as outer (bOuter) or
		/// inner reveals; dArea gets their area.
		/// </summary>
		public ResultStatus getTouchingFacesReveals(BrxWallLayerSubareaData subareaData, BrxSolid solid1, BrxSolid solid2, Element elemWall, Element elemInsert, bool bNoHorizontalFaces, bool bOuter, ref double dArea)
		{
			List<CurveArrArray> faceCurvesTouching = new List<CurveArrArray>();
			List<Curve> faceCurves = new List<Curve>();
			List<XYZ> faceNormals = new List<XYZ>();
			List<CurveArrArray> extraCurves = new List<CurveArrArray>();
			FaceArray extraFaces = new FaceArray();
			ResultStatus result = this.getTouchingFacesReveals(solid1, solid2, elemWall, elemInsert, bNoHorizontalFaces, ref dArea, faceCurvesTouching, faceCurves, faceNormals, extraCurves, extraFaces);
			// With no subarea the call only measures: dArea and the status are returned and
			// nothing is stored.
			if (subareaData == null)
				return result;
			for (int i = 0; i < faceCurvesTouching.Count && i < faceCurves.Count && i < faceNormals.Count; i++)
				subareaData.addFacesReveals(faceCurvesTouching[i], faceCurves[i], faceNormals[i], bOuter);
			// Mesh loops are paired with extra faces by index. When the two counts differ, the
			// surplus is not added to the subarea, although its area is already in dArea.
			for (int i = 0; i < extraCurves.Count && i < extraFaces.Size; i++)
				subareaData.addFacesRevealsExtra(extraCurves[i], extraFaces[i], bOuter);
			return result;
		}

		/// <summary>
		/// Measures where solid1 touches solid2. The caller's lists receive the kept face loops,
		/// one edge and in-plane edge normal per loop, mesh loops and extra faces. dArea is reset
		/// to 0 on entry, so callers add the returned value to their own totals. Any null solid or
		/// null list returns kNotFound with dArea at 0.
		/// </summary>
		public ResultStatus getTouchingFacesReveals(BrxSolid solid1, BrxSolid solid2, Element elemWall, Element elemInsert, [MarshalAs(UnmanagedType.U1)] bool bNoHorizontalFaces, ref double dArea, IList<CurveArrArray> faceCurvesTouching, IList<Curve> faceCurves, IList<XYZ> faceNormals, IList<CurveArrArray> extraCurves, FaceArray extraFaces)
		{
			dArea = 0.0;
			ResultStatus result;
			if (solid1 == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (solid2 == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					if (faceCurvesTouching == null)
					{
						result = ResultStatus.kNotFound;
					}
					else
					{
						if (faceCurves == null)
						{
							result = ResultStatus.kNotFound;
						}
						else
						{
							if (faceNormals == null)
							{
								result = ResultStatus.kNotFound;
							}
							else
							{
								if (extraCurves == null)
								{
									result = ResultStatus.kNotFound;
								}
								else
								{
									// These four lists are cleared first; extraFaces is not
									// cleared here and is the array getTouchingAreaOfFaces fills.
									faceCurvesTouching.Clear();
									faceCurves.Clear();
									faceNormals.Clear();
									extraCurves.Clear();
									bool atExterior = false;
									XYZ basisZ = XYZ.BasisZ;
									double nicheDepth = 0.0;
									BrxWDOCalculationManager.instance();
									// For a niche, faces along the insert's facing orientation are
									// dropped below. This applies only to a FamilyInstance in a
									// wall whose location is a straight Line; otherwise
									// isNicheInsert is turned off and every face is considered.
									bool isNicheInsert = BrxWDOCalculationManager.isNiche(elemWall as Wall, elemInsert, ref atExterior, ref nicheDepth);
									XYZ facing = null;
									if (elemWall != null && isNicheInsert)
									{
										FamilyInstance familyInstance = elemInsert as FamilyInstance;
										LocationCurve locationCurve = elemWall.Location as LocationCurve;
										if (familyInstance != null && familyInstance.FacingOrientation != null && locationCurve != null && locationCurve.Curve != null && locationCurve.Curve.GetType() == typeof(Autodesk.Revit.DB.Line))
										{
											facing = familyInstance.FacingOrientation;
										}
										else
										{
											isNicheInsert = false;
										}
									}
									List<double> areas = new List<double>();
									List<double> meshAreas = new List<double>();
									List<CurveArrArray> profiles = new List<CurveArrArray>();
									List<CurveArrArray> meshCurves = new List<CurveArrArray>();
									ResultStatus resultStatus = solid1.getTouchingAreaOfFaces(solid2, HatchDetailLevel.kWithAccumulatedPoints, true, areas, profiles, meshAreas, meshCurves, extraFaces);
									// Planar results are used only when areas and profiles pair up
									// one to one; if the counts differ, none of them add to dArea.
									if (areas.Count == profiles.Count)
									{
										int i = 0;
										int count = areas.Count;
										while (i < count)
										{
											XYZ faceNormal = null;
											BrxGeometryUtils.getPlaneNormalFromCurves(profiles[i], ref faceNormal);
											// A planar face is dropped when, in a niche, its
											// normal equals facing or -facing, or when
											// bNoHorizontalFaces is set and its normal is parallel
											// to Z. Faces whose normal cannot be derived are kept.
											if (!isNicheInsert || faceNormal == null || (BrxUtil.compare(facing, faceNormal) != CompareStatus.kEquals && BrxUtil.compare(facing, -faceNormal) != CompareStatus.kEquals))
											{
												if (!bNoHorizontalFaces || faceNormal == null || !BrxGeometryUtils.isVectorsParallel(faceNormal, basisZ))
												{
													dArea = areas[i] + dArea;
													faceCurvesTouching.Add(profiles[i]);
												}
											}
											i++;
										}
									}
									// Mesh results are not filtered by orientation: when the
									// counts match, each pair adds its area and loop.
									if (meshAreas.Count == meshCurves.Count)
									{
										int j = 0;
										int count = meshAreas.Count;
										while (j < count)
										{
											dArea = meshAreas[j] + dArea;
											extraCurves.Add(meshCurves[j]);
											j++;
										}
									}
									// Extra faces add their area; null entries are skipped.
									// Example: kept planar faces of 0.30 and 0.12, one mesh area
									// of 0.05 and no extra faces give dArea 0.47.
									foreach (Face face in extraFaces)
									{
										if (!(face == null))
										{
											dArea = face.Area + dArea;
										}
									}
									// For each kept loop, the first curve of its first loop serves
									// as the edge. Its direction crossed with the face normal
									// gives a unit vector in the face, perpendicular to the edge.
									// Example: an edge from (0,0,0) to (1,0,0) on a face with
									// normal (0,1,0) gives (0,0,1).
									foreach (CurveArrArray curveArrArray in faceCurvesTouching)
									{
										Curve curve = null;
										XYZ edgeNormal = null;
										if (curveArrArray != null && curveArrArray.Size > 0 && curveArrArray[0].Size > 1)
										{
											BrxGeometryUtils.getPlaneNormalFromCurves(curveArrArray, ref edgeNormal);
											curve = curveArrArray[0][0];
											XYZ edgeEnd = curve.GetEndPoint(1);
											XYZ edgeStart = curve.GetEndPoint(0);
											edgeNormal = (edgeEnd - edgeStart).Normalize().CrossProduct(edgeNormal).Normalize();
										}
										// Loops too small to use still get null entries, so
										// faceCurves and faceNormals stay index-aligned with
										// faceCurvesTouching.
										faceCurves.Add(curve);
										faceNormals.Add(edgeNormal);
									}
									result = resultStatus;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds one insert's reveal areas to a subarea: field 8 grows by the inner reveal area and
		/// field 9 by the outer one. The touching faces are stored on the subarea as inner or outer
		/// reveals. A null subarea or null cache data returns kNotFound; otherwise the result is
		/// kOk even when nothing was measured.
		/// </summary>
		public ResultStatus computeInnerOuterReveals(BrxWallLayerSubareaData wallLayerSubareaData, Element insert, BrxCacheInsertData cacheInsertData, BrxCacheWallData cacheWallData, BrxCacheLayerData cacheLayerData, BrxCachePartData cachePartData)
		{
			double innerRevealArea = 0.0;
			double outerRevealArea = 0.0;
			ResultStatus result;
			if (wallLayerSubareaData == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (cacheInsertData == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					if (cacheWallData == null)
					{
						result = ResultStatus.kNotFound;
					}
					else
					{
						if (cacheLayerData == null)
						{
							result = ResultStatus.kNotFound;
						}
						else
						{
							if (cachePartData == null)
							{
								result = ResultStatus.kNotFound;
							}
							else
							{
								bool countsInsert = false;
								// Reveals count for windows, doors, openings and embedded curtain
								// walls, and for family instances that are in-place or are walls,
								// columns or floors. For any other insert both areas stay 0, so
								// the fields keep their values.
								if (!BrxUtil.isWindow(insert) && !BrxUtil.isDoor(insert) && !BrxUtil.isOpening(insert) && !BrxUtil.isElementEmbededCurtainWall(insert))
								{
									bool isInPlace = BrxUtil.isElementInPlace(insert);
									if (insert is FamilyInstance && (isInPlace || BrxUtil.isWall(insert) || BrxUtil.isColumnOrStructuralColumn(insert) || BrxUtil.isFloor(insert)))
									{
										countsInsert = true;
									}
								}
								else
								{
									countsInsert = true;
								}
								Element element = cacheWallData.Element;
								BrxSolid partSolid = cachePartData.Solid;
								if (countsInsert)
								{
									// If either reveal solid's centroid lies inside the part, the
									// insert body is first subtracted from the part, so the reveal
									// meets the hollow instead of lying inside solid material.
									if ((BrxSolid.isValid(cacheInsertData.SolidIntReveal) && partSolid.isPointInsideSolid(cacheInsertData.SolidIntReveal.Centroid)) || (BrxSolid.isValid(cacheInsertData.SolidExtReveal) && partSolid.isPointInsideSolid(cacheInsertData.SolidExtReveal.Centroid)))
									{
										partSolid = partSolid.boolOper(cacheInsertData.Solid, BrxBoolOperType.kBoolOperSubtract);
									}
									if (cacheInsertData.SolidIntReveal != null)
									{
										this.getTouchingFacesReveals(wallLayerSubareaData, partSolid, cacheInsertData.SolidIntReveal, element, insert, false, false, ref innerRevealArea);
										// The reveal is then clipped to the part's gross solid.
										// When that piece is valid, the faces it touches on the
										// parts of every other non-sweep layer (each with the
										// insert body subtracted) are measured too, so a reveal
										// crossing several layers is counted on each.
										BrxSolid intRevealInPart = cacheInsertData.SolidIntReveal.boolOper(cachePartData.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperIntersect);
										if (BrxSolid.isValid(intRevealInPart))
										{
											double otherPartArea = 0.0;
											using (List<BrxCacheLayerData>.Enumerator layerEnumerator = cacheWallData.Layers.GetEnumerator())
											{
												while (layerEnumerator.MoveNext())
												{
													BrxCacheLayerData layer = layerEnumerator.Current;
													if (layer != null && layer != cacheLayerData && !layer.isWallSweep())
													{
														using (List<BrxCachePartData>.Enumerator partEnumerator = layer.Parts.GetEnumerator())
														{
															while (partEnumerator.MoveNext())
															{
																BrxCachePartData part = partEnumerator.Current;
																if (part != null)
																{
																	BrxSolid otherPartSolid = part.Solid.boolOper(cacheInsertData.Solid, BrxBoolOperType.kBoolOperSubtract);
																	// otherPartArea is reset by the callee, so each part
																	// contributes only its own touching area. Example:
																	// 0.30 on this part plus 0.08 and 0.04 on two parts
																	// of other layers gives an inner reveal area of
																	// 0.42.
																	this.getTouchingFacesReveals(wallLayerSubareaData, otherPartSolid, intRevealInPart, element, insert, false, false, ref otherPartArea);
																	innerRevealArea += otherPartArea;
																}
															}
														}
													}
												}
											}
										}
									}
									// The same procedure for the exterior reveal, with the faces
									// stored as outer reveals.
									if (cacheInsertData.SolidExtReveal != null)
									{
										this.getTouchingFacesReveals(wallLayerSubareaData, partSolid, cacheInsertData.SolidExtReveal, element, insert, false, true, ref outerRevealArea);
										BrxSolid extRevealInPart = cacheInsertData.SolidExtReveal.boolOper(cachePartData.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperIntersect);
										if (BrxSolid.isValid(extRevealInPart))
										{
											double otherPartArea = 0.0;
											using (List<BrxCacheLayerData>.Enumerator layerEnumerator = cacheWallData.Layers.GetEnumerator())
											{
												while (layerEnumerator.MoveNext())
												{
													BrxCacheLayerData layer = layerEnumerator.Current;
													if (layer != null && layer != cacheLayerData && !layer.isWallSweep())
													{
														using (List<BrxCachePartData>.Enumerator partEnumerator = layer.Parts.GetEnumerator())
														{
															while (partEnumerator.MoveNext())
															{
																BrxCachePartData part = partEnumerator.Current;
																if (part != null)
																{
																	BrxSolid otherPartSolid = part.Solid.boolOper(cacheInsertData.Solid, BrxBoolOperType.kBoolOperSubtract);
																	this.getTouchingFacesReveals(wallLayerSubareaData, otherPartSolid, extRevealInPart, element, insert, false, true, ref otherPartArea);
																	outerRevealArea += otherPartArea;
																}
															}
														}
													}
												}
											}
										}
									}
								}
								// The reveal areas are added to the fields instead of overwriting
								// them; computeSubareas sets both fields to 0 before calling here.
								double value = 0.0;
								wallLayerSubareaData.getFieldValue(8, ref value);
								wallLayerSubareaData.setFieldValue(8, value + innerRevealArea);
								wallLayerSubareaData.getFieldValue(9, ref value);
								wallLayerSubareaData.setFieldValue(9, value + outerRevealArea);
								result = ResultStatus.kOk;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Collects the hosts of a quantity item. Field 8 of quantityData is read as a list of host
		/// quantity ids. Each host that resolves to an element adds that element, its associated
		/// parts and any stacked wall to the isolate set or the transparency set, chosen by
		/// bForIsolate. The method then recurses on the host, so hosts of hosts are added too. Any
		/// null argument or missing host list returns kNotFound.
		/// </summary>
		public static ResultStatus highlightIsolateHost(BrxBuildingData buildingData, BrxQuantityElementBaseData quantityData, [MarshalAs(UnmanagedType.U1)] bool bForIsolate, BrxHighlightContext highlightContext)
		{
			BrxIntArray hostQIds = null;
			BrxQuantityElementBaseData hostData = null;
			ResultStatus result;
			if (buildingData == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (quantityData == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					if (highlightContext == null)
					{
						result = ResultStatus.kNotFound;
					}
					else
					{
						Element element = null;
						ResultStatus status = quantityData.getFieldValue(8, ref hostQIds);
						if (hostQIds == null)
						{
							result = ResultStatus.kNotFound;
						}
						else
						{
							using (List<int>.Enumerator enumerator = hostQIds.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									int quantityId = enumerator.Current;
									// The result is the status of the last lookup or recursive
									// call, so a host without its own host list makes the result
									// kNotFound even though elements were added.
									status = buildingData.getElementByQuantityID(quantityId, ref hostData);
									if (status == ResultStatus.kOk && hostData != null)
									{
										element = hostData.ElementId.getElement();
									}
									else
									{
										element = null;
									}
									if (element != null)
									{
										if (bForIsolate)
										{
											highlightContext.ElementToIsolateIds.add(element.Id);
										}
										else
										{
											highlightContext.ElementToSetTransparencyIds.add(element.Id);
										}
									}
									if (element == null)
									{
										continue;
									}
									using (BrxElementIdArray partIds = new BrxElementIdArray())
									{
										// element is not null here; quantity ids that do not
										// resolve are skipped above.
										BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(element.Id, partIds);
										if (bForIsolate)
										{
											highlightContext.ElementToIsolateIds.add(partIds);
										}
										else
										{
											highlightContext.ElementToSetTransparencyIds.add(partIds);
										}
										Element stackedWall = null;
										// When the cache reports a stacked wall for this element,
										// its id goes to the same set as the element itself.
										BrxCacheManager.instance().getWallStackedWall(element, ref stackedWall);
										if (stackedWall != null)
										{
											if (bForIsolate)
											{
												highlightContext.ElementToIsolateIds.add(stackedWall.Id);
											}
											else
											{
												highlightContext.ElementToSetTransparencyIds.add(stackedWall.Id);
											}
										}
										status = BrxAlgorithmBuildingBookWall.highlightIsolateHost(buildingData, hostData, bForIsolate, highlightContext);
									}
								}
							}
							result = status;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Turns one cached layer into layer records, one per part that is not excluded. Each
		/// record is appended to the wall's field 1 list and gets its subareas through
		/// computeSubareas. A sweep layer produces nothing and returns kOk. Null cache data, type
		/// data, layer or quantity ids return kNotFound.
		/// </summary>
		protected ResultStatus computeWallLayer(Element elemWall, BrxWallData wallData, BrxCacheWallData cacheWallData, Curve wallLocationCurve, BrxIntArray wallQIds, CompoundStructure structure, [MarshalAs(UnmanagedType.U1)] bool bMembraneLayerSet, int nLayerIndex, BrxBuildingBookCalculationTypeData typeData)
		{
			ResultStatus result;
			if (cacheWallData == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (typeData == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					// nLayerIndex must lie within Layers; the same index is passed on to the
					// membrane geometry.
					BrxCacheLayerData cacheLayerData = cacheWallData.Layers[nLayerIndex];
					if (cacheLayerData == null)
					{
						result = ResultStatus.kNotFound;
					}
					else
					{
						if (wallQIds == null)
						{
							result = ResultStatus.kNotFound;
						}
						else
						{
							if (cacheLayerData.isWallSweep())
							{
								result = ResultStatus.kOk;
							}
							else
							{
								// A membrane layer gets a part of its own on the first
								// computation, when bMembraneLayerSet is false. The part is
								// appended before the part count is read, so the loop below
								// processes it.
								if (cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.isMembraneLayer() && !bMembraneLayerSet)
								{
									BrxCachePartData membranePart = new BrxCachePartData();
									membranePart.computeGeometryForMembraneLayer(cacheWallData, wallLocationCurve, structure, nLayerIndex);
									cacheLayerData.Parts.Add(membranePart);
								}
								int i = 0;
								int count = cacheLayerData.Parts.Count;
								while (i < count)
								{
									BrxCachePartData part = cacheLayerData.Parts[i];
									if (part != null && !part.IsExcluded)
									{
										BrxWallLayerData layerData = BrxWallLayerData.createInstance();
										if (layerData != null)
										{
											BrxQuantityDataArray quantityDataArray = null;
											wallData.getFieldValue(1, ref quantityDataArray);
											if (quantityDataArray != null)
											{
												layerData.Id = typeData.BuildingData.NextDataID;
												if (cacheLayerData.TypeLayerData != null)
												{
													layerData.IsLayer = cacheLayerData.TypeLayerData.Type == BrxCacheTypeLayerData.EType.kLayer;
												}
												else
												{
													layerData.IsLayer = true;
												}
												layerData.IsFromOriginalPart = cacheWallData.OriginalWithParts;
												layerData.IsInPlace = cacheWallData.IsInPlace;
												// LayerIndex is the 1-based position in the wall's
												// list, taken before the add: with two layer records
												// already present, the new one gets 3.
												layerData.LayerIndex = quantityDataArray.size() + 1;
												// NameIndex counts layers and non-layers separately
												// per wall through getWallLayerPartIndex, e.g. a
												// layer, a layer and a non-layer part get 1, 2 and
												// 1.
												layerData.NameIndex = this.getWallLayerPartIndex(elemWall.Id, layerData.IsLayer);
												layerData.PartConstruction = "";
												// Parts with type layer data record the layer
												// function; parts without it record their
												// construction string instead.
												if (cacheLayerData.TypeLayerData != null)
												{
													layerData.LayerFunction = (byte)cacheLayerData.TypeLayerData.Function;
												}
												else
												{
													layerData.PartConstruction = part.Construction;
												}
												// Material choice: walls made of parts use the
												// part's material and set none when it is missing.
												// In-place walls use the part's material when
												// present. Every other case takes the original
												// part's material, falling back to the type layer's
												// material, which is null when there is no type
												// layer data.
												if (cacheWallData.OriginalWithParts)
												{
													if (part.Material != null)
													{
														layerData.setFieldValue(0, part.Material.ElementId);
													}
												}
												else if (cacheWallData.IsInPlace && part.Material != null)
												{
													layerData.setFieldValue(0, part.Material.ElementId);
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
														materialId = cacheLayerData.TypeLayerData?.MaterialId.ElementId;
													}
													layerData.setFieldValue(0, materialId);
												}
												layerData.setFieldValue(6, false);
												layerData.setFieldValue(7, 2);
												// For walls made of parts, the first part element id
												// is kept as the original part reference, when one
												// exists.
												if (cacheWallData.OriginalWithParts)
												{
													if (part.PartIds != null && part.PartIds.Size > 0)
													{
														layerData.OriginalPartElement.setElement(part.PartIds.getElementIdAt(0));
													}
												}
												layerData.ParentData = wallData;
												quantityDataArray.add(layerData);
												// quantityDataArray is reused here: after the add it
												// becomes the new layer record's own field 1 list,
												// which receives the subareas. The layer's values
												// are then calculated from those subareas.
												layerData.getFieldValue(1, ref quantityDataArray);
												if (quantityDataArray != null)
												{
													Level level = null;
													BrxUtil.getLevel(elemWall, ref level);
													// The level is read again from the wall element for
													// each part.
													this.computeSubareas(cacheWallData, wallLocationCurve, layerData, part, quantityDataArray, cacheLayerData, level, wallQIds);
													layerData.calculateAllFieldValues(null, null);
												}
											}
										}
									}
									i++;
								}
								result = ResultStatus.kOk;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The part's own subarea measured gross (slice of the solid without subtractions along the
		/// location curve: area, volume, length along the slice, height), then one subtracted subarea
		/// per insert whose opening body cuts the part, with its reveals. A membrane part has no solid:
		/// its area is where its neighbour layers touch, and it gets no opening subareas.
		/// </summary>
		protected ResultStatus computeSubareas(BrxCacheWallData cacheWallData, Curve wallLocationCurve, BrxWallLayerData layerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheLayerData cacheLayerData, Level level, BrxIntArray wallQIds)
		{
			// A missing cache object, layer record or subarea list returns kNotFound before
			// anything is measured.
			if (cacheWallData == null || layerData == null || cachePartData == null || quantityDataArray == null || cacheLayerData == null)
			{
				return ResultStatus.kNotFound;
			}
			Element element = cacheWallData.Element;
			BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
			if (element == null || contextData == null || contextData.CurrentCalculationType == null)
			{
				return ResultStatus.kNotFound;
			}
			BrxBuildingData buildingData = contextData.CurrentCalculationType.BuildingData;
			// Slices the part, on the first computation only, so that SliceCurve and the sliced
			// gross solid read below are filled in.
			this.computeWallLayerGeometry(cacheWallData, wallLocationCurve, cacheLayerData, cachePartData, false);
			double thickness = 0.0;
			if (cacheLayerData.TypeLayerData != null)
			{
				thickness = cacheLayerData.TypeLayerData.Thickness;
			}
			BrxWallLayerSubareaData subarea = BrxWallLayerSubareaData.createInstance();
			if (subarea == null)
			{
				return ResultStatus.kNotFound;
			}
			subarea.Id = buildingData.NextDataID;
			subarea.ElementIds.add(element.Id);
			subarea.ParentData = layerData;
			double area = 0.0;
			double volume = 0.0;
			double length = 0.0;
			double height = 0.0;
			XYZ alongNormal = null;
			// A membrane's length is the length of the wall location curve, and its height then
			// comes out of area divided by that length.
			if (cachePartData.IsMembraneLayer)
			{
				using (CurveArrArray curves = new CurveArrArray())
				{
					cacheLayerData.getWallWrapFacesForMembrane(cacheWallData, cacheWallData.Layers.IndexOf(cacheLayerData), subarea, wallLocationCurve, ref area, curves);
				}
				if (wallLocationCurve != null)
				{
					length = wallLocationCurve.Length;
				}
			}
			else if (cachePartData.SolidWithoutSubstraction != null)
			{
				// slice cuts by the plane through the curve's start with the normal given, so the
				// cut along the slice curve takes the curve's horizontal perpendicular as its normal
				// (as the Rrx room boxes cut along a line); its faces on the curve are the area.
				FaceArray slicedFaces = cachePartData.FacesWithoutSubstractionSliced;
				if (cachePartData.SliceCurve != null)
				{
					alongNormal = (cachePartData.SliceCurve.GetEndPoint(1) - cachePartData.SliceCurve.GetEndPoint(0)).CrossProduct(XYZ.BasisZ).Normalize();
					BrxSolid half = null;
					cachePartData.SolidWithoutSubstractionSliced.slice(cachePartData.SliceCurve, alongNormal, ref half);
					slicedFaces = new FaceArray();
					half.getFacesOnTopOfCurve(cachePartData.SliceCurve, XYZ.BasisZ, true, true, slicedFaces);
				}
				// The area sums the faces of the gross half that lie on the slice curve. With no
				// slice curve, the faces cached by computeWallLayerGeometry are used.
				foreach (Face face in slicedFaces)
				{
					area += face.Area;
				}
				subarea.addFaces(slicedFaces, cachePartData.SliceCurve, XYZ.BasisZ, EFaceType.kElementSlice);
				// The volume is that of the whole gross solid, not of the sliced half.
				volume = cachePartData.SolidWithoutSubstraction.Volume;
				if (cachePartData.SliceCurve != null)
				{
					length = cachePartData.SliceCurve.Length;
				}
				subarea.setGeometry(cachePartData.SolidWithoutSubstraction, false);
			}
			// Height is derived: an area of 6.0 over a length of 2.5 gives 2.4. A length at or
			// below 1e-5 leaves the height at 0, which avoids dividing by zero.
			if (length > 1E-05)
			{
				height = area / length;
			}
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kCount, 1);
			// kSign is true here and false for the opening subareas below, which are the
			// subtracted ones.
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kSign, true);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kThickness, thickness);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kLength, length);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kHeight, height);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kArea, area);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kVolume, volume);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kInnerReveals, 0.0);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kOuterReveals, 0.0);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, wallQIds);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, false);
			subarea.setFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, 3);
			// groupSubarea may merge this gross subarea into an equal one already in the layer's
			// list; either way the list accounts for it afterwards.
			this.groupSubarea(subarea, quantityDataArray);
			// Membrane parts and parts without a gross solid get no opening subareas.
			if (cachePartData.IsMembraneLayer || cachePartData.SolidWithoutSubstraction == null)
			{
				return ResultStatus.kOk;
			}
			// Openings: the part of each insert body inside the part, measured on the same slice.
			foreach ((BrxCacheInsertData insertData, BrxSolid cut) in BrxLayerSubareaUtil.getInsertCuts(cacheWallData.Inserts, cachePartData.SolidWithoutSubstraction))
			{
				BrxWallLayerSubareaData opening = BrxWallLayerSubareaData.createInstance();
				if (opening == null)
				{
					continue;
				}
				opening.Id = buildingData.NextDataID;
				opening.ElementIds.add(insertData.Element.Id);
				opening.ParentData = layerData;
				// openingArea stays 0 when the part has no slice curve or the cut cannot be
				// sliced; the opening still records its volume and height.
				double openingArea = 0.0;
				BrxSolid cutSliced = null;
				if (cachePartData.SliceCurve != null)
				{
					cut.slice(cachePartData.SliceCurve, alongNormal, ref cutSliced);
				}
				if (cutSliced != null)
				{
					// The opening stands above the slice curve: its faces on the slice lie along the
					// curve raised to the opening's foot.
					Curve openingCurve = cachePartData.SliceCurve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (cut.BoundingBox.Min.Z - cachePartData.SliceCurve.GetEndPoint(0).Z)));
					using (FaceArray faces = new FaceArray())
					{
						cutSliced.getFacesOnTopOfCurve(openingCurve, XYZ.BasisZ, true, false, faces);
						foreach (Face face in faces)
						{
							openingArea += face.Area;
						}
						opening.addFaces(faces, openingCurve, XYZ.BasisZ, EFaceType.kElementSlice);
					}
				}
				opening.setGeometry(cut, false);
				// Opening length is area divided by the cut's bounding-box height: an area of 2.0
				// over a height of 2.2 gives about 0.91. A height at or below 1e-5 leaves the
				// length at 0.
				double openingHeight = cut.BoundingBox.Height;
				double openingLength = 0.0;
				if (openingHeight > 1E-05)
				{
					openingLength = openingArea / openingHeight;
				}
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kCount, 1);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kSign, false);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kThickness, thickness);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kLength, openingLength);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kHeight, openingHeight);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kArea, openingArea);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kVolume, cut.Volume);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kInnerReveals, 0.0);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kOuterReveals, 0.0);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, wallQIds);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, false);
				opening.setFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, 5);
				// Reveals are added before grouping. Because fields 8 and 9 are among those
				// compared, two openings merge only when their reveal areas also agree.
				this.computeInnerOuterReveals(opening, insertData.Element, insertData, cacheWallData, cacheLayerData, cachePartData);
				this.groupSubarea(opening, quantityDataArray);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Prepares one part's sliced geometry on the wall's first computation only: membrane
		/// parts, in-place walls and walls already marked Computed return kOk unchanged. The slice
		/// curve is the location curve moved onto the axis of the part solid. The gross solid, the
		/// net solid and, when there are wraps, the unwrapped solid are cut along it, and the faces
		/// on the curve go to FacesSliced and FacesWithoutSubstractionSliced. bIsSinglePartModified
		/// limits the work to the net solid and its faces.
		/// </summary>
		protected ResultStatus computeWallLayerGeometry(BrxCacheWallData cacheWallData, Curve wallLocationCurve, BrxCacheLayerData cacheLayerData, BrxCachePartData cachePartData, [MarshalAs(UnmanagedType.U1)] bool bIsSinglePartModified)
		{
			BrxSolid sliced = null;
			BrxSolid otherHalf = null;
			BrxSolid fallbackHalf = null;
			Curve sliceCurve = null;
			BrxSolid fallbackOtherHalf = null;
			ResultStatus result;
			if (cacheWallData == null)
			{
				result = ResultStatus.kNotFound;
			}
			else
			{
				if (cachePartData == null)
				{
					result = ResultStatus.kNotFound;
				}
				else
				{
					if (cacheLayerData == null)
					{
						result = ResultStatus.kNotFound;
					}
					else
					{
						if (!cachePartData.IsMembraneLayer && !cacheWallData.IsInPlace && !cacheWallData.Computed)
						{
							if (cachePartData.SolidWithoutSubstraction == null)
							{
								return ResultStatus.kNotFound;
							}
							if (wallLocationCurve != null)
							{
								BrxSolid axisSolid = cachePartData.SolidWithoutWrap;
								if (bIsSinglePartModified)
								{
									axisSolid = cachePartData.Solid;
								}
								else
								{
									if (axisSolid == null)
									{
										axisSolid = cachePartData.SolidWithoutSubstraction;
									}
								}
								// The axis is taken from the unwrapped solid, from the net solid
								// when a single part was modified, or from the gross solid when
								// there is no unwrapped one. A failed offset returns kNotFound
								// before anything is cached.
								BrxGeometryUtils.getLocationCurveOffset(wallLocationCurve, axisSolid, Jalranix.BrxEnums.Location.kOnAxis, 0.0, false, ref sliceCurve);
								if (sliceCurve == null)
								{
									return ResultStatus.kNotFound;
								}
								cachePartData.SliceCurve = sliceCurve;
								if (!bIsSinglePartModified)
								{
									sliced = null;
									cachePartData.SolidWithoutSubstraction.slice(sliceCurve, XYZ.BasisZ, ref sliced);
									if (sliced == null)
									{
										return ResultStatus.kNotFound;
									}
									// Wall wraps are added to the sliced gross solid, and the
									// unwrapped solid is sliced separately only when wraps exist.
									if (cacheLayerData.WallWrapDataArray.Count > 0)
									{
										cacheLayerData.addWallWrapGeometry(ref sliced);
									}
									cachePartData.SolidWithoutSubstractionSliced = sliced;
									if (cachePartData.SolidWithoutWrap != null && cacheLayerData.WallWrapDataArray.Count > 0)
									{
										sliced = null;
										cachePartData.SolidWithoutWrap.slice(sliceCurve, XYZ.BasisZ, ref sliced);
										cachePartData.SolidSlicedWithoutWrap = sliced;
									}
								}
								sliced = null;
								if (cachePartData.Solid != null)
								{
									otherHalf = null;
									ResultStatus sliceStatus = cachePartData.Solid.slice(cachePartData.SliceCurve, XYZ.BasisZ, true, ref sliced, ref otherHalf);
									// Fallback when the slice aborts with only one half: the
									// removed volume (gross minus net) is subtracted from each
									// half of the sliced gross solid. If any step of that fails,
									// the single half from the direct slice is kept.
									if (sliceStatus == ResultStatus.kTransactionAborted && sliced != null && otherHalf == null)
									{
										BrxSolid difference = cachePartData.SolidWithoutSubstraction.boolOper(cachePartData.Solid, BrxBoolOperType.kBoolOperSubtract);
										if (difference != null)
										{
											fallbackHalf = null;
											fallbackOtherHalf = null;
											if (cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, XYZ.BasisZ, true, ref fallbackHalf, ref fallbackOtherHalf) == ResultStatus.kOk && fallbackHalf != null && fallbackOtherHalf != null && fallbackHalf.boolOper2(difference, BrxBoolOperType.kBoolOperSubtract) == ResultStatus.kOk && fallbackOtherHalf.boolOper2(difference, BrxBoolOperType.kBoolOperSubtract) == ResultStatus.kOk)
											{
												sliced = fallbackHalf;
												otherHalf = fallbackOtherHalf;
											}
										}
									}
									// The larger half is kept, the first one on a tie: volumes of
									// 0.4 and 0.6 keep the second. A lone half, whichever side it
									// is on, is kept as it is.
									bool keepFirstHalf = sliced != null && (otherHalf == null || !(sliced.Volume < otherHalf.Volume));
									if (!keepFirstHalf)
									{
										sliced = otherHalf;
									}
								}
								if (sliced != null)
								{
									if (!bIsSinglePartModified && cacheLayerData.WallWrapDataArray.Count > 0)
									{
										cacheLayerData.addWallWrapGeometry(ref sliced);
									}
									cachePartData.SolidSliced = sliced;
									sliced.getFacesOnTopOfCurve(cachePartData.SliceCurve, XYZ.BasisZ, true, false, cachePartData.FacesSliced);
								}
							}
							else
							{
								// Without a location curve there is no slice: the slice curve is
								// cleared and the gross solid is used as its own sliced form.
								cachePartData.SliceCurve = null;
								cachePartData.SolidWithoutSubstractionSliced = cachePartData.SolidWithoutSubstraction;
							}
							// The gross faces are collected last, so they cover both the sliced
							// and the unsliced case.
							if (!bIsSinglePartModified)
							{
								cachePartData.SolidWithoutSubstractionSliced.getFacesOnTopOfCurve(cachePartData.SliceCurve, XYZ.BasisZ, true, true, cachePartData.FacesWithoutSubstractionSliced);
							}
						}
						result = ResultStatus.kOk;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Tells whether an invalid wall still has measurable material. A layer counts when its
		/// first part has a volume above 1e-6. A layer without parts counts when the wall element
		/// reports more than 1e-6 of the type layer's material. Only the first part of each layer
		/// is looked at, and a null cache gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool hasMaterialData(BrxCacheWallData cacheWallData)
		{
			if (cacheWallData == null)
			{
				return false;
			}
			Element element = cacheWallData.Element;
			foreach (BrxCacheLayerData layer in cacheWallData.Layers)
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
		/// Records a wall that is not valid but has material. The wall record, each non-null
		/// layer's record and one subarea per layer are all marked invalid. Measures come from the
		/// cache or from the element's material queries instead of sliced geometry. Each subarea is
		/// named with the invalid-element string and added through addSubarea without grouping.
		/// wallIndex advances by one for the wall name.
		/// </summary>
		protected ResultStatus computeInvalidWall(BrxCacheWallData cacheWallData, BrxBuildingData buildingData, ref int wallIndex)
		{
			BrxQuantityDataArray quantityDataArray = null;
			BrxIntArray wallQIds = null;
			CompoundStructure structure = null;
			Level level = null;
			if (cacheWallData == null)
			{
				return ResultStatus.kNotFound;
			}
			if (buildingData == null)
			{
				return ResultStatus.kNotFound;
			}
			Element element = cacheWallData.Element;
			BrxWallData wallData = BrxWallData.createInstance();
			if (wallData == null)
			{
				return ResultStatus.kNotFound;
			}
			wallData.ElementId.setElement(cacheWallData.ElementId);
			wallData.ElementTypeId.setElement(element.GetTypeId());
			wallData.Id = buildingData.NextDataID;
			wallData.IsValid = false;
			element = wallData.ElementId.getElement();
			wallIndex++;
			string name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(element, EElementCategory.kFirst, false, wallIndex);
			BrxUtil.getLevel(element, ref level);
			wallData.setSharedStringLevelType(element, level, null, buildingData, ref structure);
			wallData.setFieldValue(0, name);
			wallData.SharedStringsFamily = -1;
			wallData.setQuantityId(element, true);
			wallData.getFieldValue(7, ref wallQIds);
			// One layer record per cached layer, not per part as in computeWallLayer.
			int count = cacheWallData.Layers.Count;
			for (int i = 0; i < count; i++)
			{
				BrxCacheLayerData layer = cacheWallData.Layers[i];
				if (layer == null)
				{
					continue;
				}
				BrxWallLayerData layerData = BrxWallLayerData.createInstance();
				if (layerData == null)
				{
					continue;
				}
				layerData.IsValid = false;
				wallData.getFieldValue(1, ref quantityDataArray);
				if (quantityDataArray == null)
				{
					continue;
				}
				layerData.Id = buildingData.NextDataID;
				if (layer.TypeLayerData != null)
				{
					layerData.IsLayer = layer.TypeLayerData.Type == BrxCacheTypeLayerData.EType.kLayer;
				}
				else
				{
					layerData.IsLayer = true;
				}
				layerData.IsFromOriginalPart = cacheWallData.OriginalWithParts;
				layerData.IsInPlace = cacheWallData.IsInPlace;
				layerData.LayerIndex = quantityDataArray.size() + 1;
				layerData.NameIndex = this.getWallLayerPartIndex(element.Id, layerData.IsLayer);
				layerData.PartConstruction = "";
				if (layer.TypeLayerData != null)
				{
					layerData.LayerFunction = (byte)layer.TypeLayerData.Function;
				}
				layerData.setFieldValue(0, layer.TypeLayerData.MaterialId.ElementId);
				layerData.setFieldValue(6, false);
				layerData.setFieldValue(7, 2);
				layerData.ParentData = wallData;
				quantityDataArray.add(layerData);
				layerData.getFieldValue(1, ref quantityDataArray);
				if (quantityDataArray == null)
				{
					continue;
				}
				BrxWallLayerSubareaData subareaData = BrxWallLayerSubareaData.createInstance();
				if (subareaData == null)
				{
					return ResultStatus.kNotFound;
				}
				subareaData.Id = buildingData.NextDataID;
				subareaData.ElementIds.add(element.Id);
				subareaData.IsValid = false;
				double area = 0.0;
				double volume = 0.0;
				double length = 0.0;
				double height = 0.0;
				double thickness = 0.0;
				subareaData.Id = buildingData.NextDataID;
				subareaData.ElementIds.add(element.Id);
				// Area and volume are the first cached part's values when the layer has parts;
				// otherwise they are the element's area and volume for the type layer's material.
				if (layer.Parts.Count > 0)
				{
					BrxCachePartData partData = layer.Parts[0];
					area = partData.Area;
					volume = partData.Volume;
				}
				else if (layer.TypeLayerData != null && layer.TypeLayerData.MaterialId != null)
				{
					area = element.GetMaterialArea(layer.TypeLayerData.MaterialId.ElementId, false) + 0.0;
					volume = element.GetMaterialVolume(layer.TypeLayerData.MaterialId.ElementId) + 0.0;
				}
				// Length is that of the full location curve and height is the wall solid's
				// bounding-box height, so both are the same for every layer.
				LocationCurve locationCurve = element.Location as LocationCurve;
				if (locationCurve != null && locationCurve.Curve != null)
				{
					length = locationCurve.Curve.Length;
				}
				if (BrxSolid.isValid(cacheWallData.Solid))
				{
					height = cacheWallData.Solid.BoundingBox.Height;
				}
				if (layer.TypeLayerData != null)
				{
					thickness = layer.TypeLayerData.Thickness;
				}
				subareaData.setFieldValue(0, 1);
				BrxUiCmnStringResources.instance();
				subareaData.setFieldValue(1, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementInvalid));
				subareaData.setFieldValue(2, true);
				subareaData.setFieldValue(3, thickness);
				subareaData.setFieldValue(4, length);
				subareaData.setFieldValue(5, height);
				subareaData.setFieldValue(6, area);
				subareaData.setFieldValue(7, volume);
				subareaData.setFieldValue(8, 0.0);
				subareaData.setFieldValue(9, 0.0);
				subareaData.setFieldValue(10, wallQIds);
				subareaData.setFieldValue(11, false);
				subareaData.setFieldValue(12, 3);
				subareaData.ParentData = layerData;
				this.addSubarea(subareaData, quantityDataArray);
				layerData.calculateAllFieldValues(null, null);
			}
			wallData.ParentData = buildingData;
			wallData.process(ProcessType.kProcessQuantity, null);
			cacheWallData.Computed = true;
			return buildingData.addQuantityData(EElementCategory.kFirst, wallData);
		}

		/// <summary>
		/// Numbers layer records within one wall. The counters reset whenever the wall id differs
		/// from the last one seen, then layers and non-layers count up separately. Example: on wall
		/// A, a layer, a layer and a non-layer return 1, 2, 1; a layer on wall B then returns 1.
		/// Interleaving two walls restarts the numbering each time the wall changes.
		/// </summary>
		protected int getWallLayerPartIndex(ElementId elId, [MarshalAs(UnmanagedType.U1)] bool bIsLayer)
		{
			if (elId != this.mLayerIndexWallId)
			{
				this.mLayerIndexParts = 0;
				this.mLayerIndexSweeps = 0;
				this.mLayerIndexWallId = elId;
			}
			if (bIsLayer)
			{
				this.mLayerIndexParts++;
				return this.mLayerIndexParts;
			}
			this.mLayerIndexSweeps++;
			return this.mLayerIndexSweeps;
		}

		/// <summary>
		/// Releases mSubareaNames only on explicit disposal, in a finally block, so the map is
		/// disposed even when base disposal throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					this.mSubareaNames.Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// The null wall id makes the first getWallLayerPartIndex call reset the counters.
		/// </summary>
		public BrxAlgorithmBuildingBookWall()
		{
			this.mSubareaNames = new BrxMap();
			this.mLayerIndexWallId = null;
			this.mLayerIndexParts = 0;
			this.mLayerIndexSweeps = 0;
		}

		/// <summary>
		/// Per-category totals whose Count numbers the unmatched subareas in groupSubarea; the
		/// numbering continues across walls on this instance.
		/// </summary>
		protected readonly BrxMap mSubareaNames;

		/// <summary>
		/// The wall whose layer records are being numbered; null until the first call.
		/// </summary>
		protected ElementId mLayerIndexWallId;

		/// <summary>
		/// Count of layer records numbered so far for the current wall.
		/// </summary>
		protected int mLayerIndexParts;

		/// <summary>
		/// Count of non-layer records numbered so far for the current wall.
		/// </summary>
		protected int mLayerIndexSweeps;
	}
}
