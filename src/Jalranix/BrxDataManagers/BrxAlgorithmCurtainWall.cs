/*
 * Computes quantity data for curtain walls in the current building-book calculation and attaches
 * their panels and mullions as subcomponent records. For each wall, area and perimeter come from a
 * profile projected from the cached wall solid, and two parameters are read. The wall's panel and
 * mullion ids are then grouped by category and type, and addSubcomponentData adds one record per
 * group. Walls lacking components, a grid or mullions are still added, but flagged. After the
 * loop, the new curtain-wall array is updated against the previous one. addElementSubcomponents
 * applies the same grouping, split further by name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers {

	public class BrxAlgorithmCurtainWall : BrxAlgorithmStandard {

		public BrxAlgorithmCurtainWall() {
		}

		void destroy() {
			
		}
		
		public override object createNew(NewDataType newDataType) {
			return new BrxAlgorithmCurtainWall();
		}

		/// <summary>
		/// A priority query only sets the priority. Anything else registers a new instance under
		/// the curtain-wall algorithm type.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData) {
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority) {
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			else {
				BrxCacheAlgorithmData cacheAlgorithmData;
				cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
				if (cacheAlgorithmData != null) {
					cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiCurtainWall, new BrxAlgorithmCurtainWall());
				}
				return;
			}
		}

		public override ResultStatus init() {
			// One main step, matching the single makeStep call after the loop.
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		public override ResultStatus end() {
			base.end();
			return ResultStatus.kOk;
		}

		public override ResultStatus runAlgorithmStandard() {
			BrxCurtainWallData curtainWallData;
			BrxElementIdArray curtainWallIds;
			Autodesk.Revit.DB.Wall curtainWall;
			BrxBuildingBookCalculationContextData calcContext;
			BrxBuildingBookCalculationTypeData calcPageType;
			BrxQuantityDataArray oldCurtainWalls;
			bool skip;
			Curve curve;
			int count;
			int j;
			BrxGeProfile profile;
			double profileOffset;
			double area;
			double perimeter;
			List<CurveArrArray> curveArrays;
			ICollection<ElementId> mullionIds;
			Autodesk.Revit.DB.Level level;
			BrxQuantityDataArray quantityDataArray;
			ResultStatus resultStatus;
			BrxLogManager.instance().WriteLine("BrxAlgorithmCurtainWall::runAlgorithmStandard");
			calcContext = BrxBuildingBookManager.instance().CalculationContextData;
			// elementIds is shared by every wall in the loop and cleared before each use. The
			// using block disposes it on every return path, the early kFail returns included.
			using (BrxElementIdArray elementIds = new BrxElementIdArray()) {
				List<BrxElementIdArray> sortedElementIds = new List<BrxElementIdArray>();
				quantityDataArray = null;
				level = null;
				profileOffset = 0.0;
				perimeter = 0.0;
				profile = null;
				curveArrays = null;
				BrxResourceManager resourceManager;
				resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
				new BrxBuildingbookElementCategoryEnumHandleData();
				// A missing resource manager, context, calculation type, id array or selection
				// filter fails the whole run before any progress is shown. An empty id list
				// instead succeeds.
				if (resourceManager == null) {
					return ResultStatus.kFail;
				}
				if (calcContext == null) {
					return ResultStatus.kFail;
				}
				calcPageType = calcContext.CurrentCalculationType;
				if (calcPageType == null) {
					return ResultStatus.kFail;
				}
				curtainWallIds = calcContext.CurtainWallIds;
				if (curtainWallIds == null) {
					return ResultStatus.kFail;
				}
				if (calcPageType.SelectionFilter == null) {
					return ResultStatus.kFail;
				}
				count = curtainWallIds.Size;
				if (count <= 0) {
					return ResultStatus.kOk;
				}
				resetProgressBar2(count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeCurtainWalls));
				// Read before any new curtain wall is added, for the update after the loop.
				oldCurtainWalls = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.CurtainWalls;
				for (j = 0; j < count; j = j + 1) {
					makeStep2();
					// Reset per wall, so a wall without a profile records 0 rather than the
					// previous wall's values.
					area = 0.0;
					perimeter = 0.0;
					curtainWall = curtainWallIds.getElementAt(j) as Autodesk.Revit.DB.Wall;
					if (curtainWall != null) {
						using (BrxLogWriter log = new BrxLogWriter("compute curtain wall=" + " ElementId = " + curtainWall.Id.ToString())) {
							curtainWallData = BrxCurtainWallData.createInstance();
							if (curtainWallData != null) {
								curtainWallData.ElementId.setElement(curtainWall);
								curtainWallData.ElementTypeId.setElement(curtainWall.GetTypeId());
								curtainWallData.Id = calcPageType.BuildingData.NextDataID;
								curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kIsUnique, false);
								// Geometry comes from the cached data for this wall. Without cache
								// data the wall gets no quantity record at all.
								BrxCacheWallData elementCacheData = calcContext.getElementCacheData(curtainWall.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
								if (elementCacheData != null) {
									BrxSolid solid = elementCacheData.Solid;
									LocationCurve locationCurve = curtainWall.Location as LocationCurve;
									curve = null;
									profile = null;
									if (locationCurve != null) {
										curve = locationCurve.Curve;
									}
									if (curve != null && solid != null) {
										XYZ origin = curve.GetEndPoint(0);
										// Rotates a quarter turn (π/2 radians) about the direction
										// from the curve's start to its end, through the start
										// point. The face curves are taken with this transform
										// before projection to a profile.
										Transform transform = Transform.CreateRotationAtPoint(curve.GetEndPoint(1) - curve.GetEndPoint(0), 1.57079633, origin);
										curveArrays = null;
										BrxFullGeometryManager.instance().getCurvesFromFaces(solid.getFaceArray(), ref curveArrays, transform);

										if (curveArrays != null) {
											// Only reached when face curves were produced.
											// Otherwise profile stays null, and area and length
											// are stored as 0.
											BrxFullGeometryManager.instance().projectCurvesToProfile(curveArrays, ref profile, ref profileOffset);
										}
									}
									if (profile != null) {
										area = profile.Area;
										perimeter = profile.Perimeter;
									}
									curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kArea, area);
									curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kLength, perimeter);
									// Each of these two fields is set only when the wall has the
									// parameter; otherwise it is not set here.
									Parameter lengthParameter = curtainWall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
									if (lengthParameter != null) {
										curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kHeight, lengthParameter.AsDouble());
									}
									Parameter baseOffsetParameter = curtainWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
									if (baseOffsetParameter != null) {
										curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kWidth, baseOffsetParameter.AsDouble());
									}
									// skip marks a wall whose subcomponents could not be fully
									// collected: no component array, no curtain grid, or no
									// mullion ids.
									skip = false;
									curtainWallData.getFieldValue((int)BrxCurtainWallData.EFields.kComponents, ref quantityDataArray);
									CurtainGrid curtainGrid = BrxUtil.getWallCurtainGrid(curtainWall);

									if (quantityDataArray != null && curtainGrid != null) {
										elementIds.clear();
										// Panels are collected and recorded in the
										// host-to-subcomponent map first. Mullions are then
										// appended to the same id array and mapped too, so the
										// sort below sees panels and mullions together.
										BrxCacheManager.instance().getCurtainWallCurtainPanels(curtainWall.Id, true, true, elementIds);
										calcContext.ElementHostIdToSubComponentIdsMap.add(curtainWall.Id, elementIds);
										mullionIds = BrxUtil.getCurtainGridMullionIds(curtainGrid);
										if (mullionIds != null) {
											elementIds.add(mullionIds);
											calcContext.ElementHostIdToSubComponentIdsMap.add(curtainWall.Id, mullionIds);
										}
										else {
											// Missing mullions flag the wall, but the panels
											// already collected are still grouped and added as
											// subcomponents.
											skip = true;
										}
										// Each resulting group holds elements of one category and
										// type, and each group becomes one subcomponent record.
										BrxBuildingbookUtil.sortElementsByCategoryAndType(elementIds, sortedElementIds);
										int k;
										int sortedCount;
										sortedCount = sortedElementIds.Count;
										for (k = 0; k < sortedCount; k = k + 1) {
											BrxElementIdArray groupIds = sortedElementIds[k];
											if (groupIds != null) {
												// curtainWallIds is passed as the component list, so
												// new quantity ids are created only for group
												// elements that are themselves in it.
												addSubcomponentData(curtainWallData, groupIds, curtainWallIds, quantityDataArray, calcPageType);
											}
										}
									}
									else {
										skip = true;
									}
									// Parent and level are set for flagged and unflagged walls
									// alike.
									curtainWallData.ParentData = calcPageType.BuildingData;
									level = null;
									BrxUtil.getLevel(curtainWall, ref level);
									curtainWallData.setSharedStringLevelType(curtainWall, level, null, calcPageType.BuildingData);
									if (skip) {
										// A flagged wall gets its id shifted by the reserved
										// offset and all four dimensions zeroed, instead of
										// receiving a quantity id.
										curtainWallData.Id = curtainWallData.Id + (int)ReservedId.kFirstViewportFormsId;
										curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kLength, 0.0);
										curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kArea, 0.0);
										curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kWidth, 0.0);
										curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kHeight, 0.0);
									}
									else {
										curtainWallData.setQuantityId(curtainWall, true);
									}
									string formatNameParameterCategoryIndexFamilyType;
									// The name uses the 1-based position j + 1 and the skip flag.
									formatNameParameterCategoryIndexFamilyType = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(curtainWall, EElementCategory.kCurtainWalls, skip, j + 1);
									curtainWallData.setFieldValue((int)BrxCurtainWallData.EFields.kName, formatNameParameterCategoryIndexFamilyType);
									if (skip) {
										// Each flagged wall adds one to the counter at index 1 of
										// the context's invalid-element array.
										calcContext.InvalidElements[1] = calcContext.InvalidElements[1] + 1;
									}
									// The wall is added whether or not it was flagged.
									calcPageType.BuildingData.addQuantityData(EElementCategory.kCurtainWalls, curtainWallData);
								}
							}
						}
					}
				}
				using (BrxPropertiesContext propsContext = new BrxPropertiesContext()) {
					propsContext.ExtraData = calcContext.PropertyValueBackupArray;
					// This update's status becomes the method's result. The progress calls and the
					// final log line run before the properties context is disposed.
					resultStatus = calcPageType.BuildingData.CurtainWalls.update(oldCurtainWalls, propsContext);
					completeProgressBar2();
					makeStep();
					BrxLogManager.instance().WriteLine("BrxAlgorithmCurtainWall::runAlgorithmStandard done");
				}
				return resultStatus;
			}
		}

		/// <summary>
		/// Builds one subcomponent record for a group of elements, appends it to quantityDataArray
		/// and returns the add's status. The first element supplies the name: family and type when
		/// that call yields one, otherwise a category-and-type name. Each element's quantity id
		/// goes into a sorted array. An element without an existing id gets a new one only when its
		/// id is in componentElementIds; otherwise it is left out.
		/// </summary>
		public static ResultStatus addSubcomponentData(BrxQuantityData parentQuantityData, BrxElementIdArray elementIds, BrxElementIdArray componentElementIds, BrxQuantityDataArray quantityDataArray, BrxBuildingBookCalculationTypeData typeData) {
			BrxResourceManager resourceManager;
			resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			new BrxBuildingbookElementCategoryEnumHandleData();
			string name;
			name = null;
			BrxBbiQuantityIdData quantityIdData;
			quantityIdData = null;
			Autodesk.Revit.DB.Level level;
			level = null;
			// Any null argument, a null first element, or a failed instance creation returns kFail
			// before anything is added.
			if (parentQuantityData == null || quantityDataArray == null || elementIds == null || typeData == null || resourceManager == null) {
				return ResultStatus.kFail;
			}
			Element element;
			element = elementIds.getElementAt(0);
			if (element == null) {
				return ResultStatus.kFail;
			}
			BrxUtil.getElementType(element);
			BrxSubcomponentData subcomponentData;
			subcomponentData = BrxSubcomponentData.createInstance();
			if (subcomponentData == null) {
				return ResultStatus.kFail;
			}
			subcomponentData.ElementIds.add(elementIds);
			subcomponentData.Id = typeData.BuildingData.NextDataID;
			subcomponentData.ParentData = parentQuantityData;
			BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(element, ref name);
			if (name == null) {
				name = BrxBuildingbookUtil.formatNameParameterCategoryType(element, EElementCategory.kNone);
			}
			subcomponentData.setFieldValue((int)BrxSubcomponentData.EFields.kName, name);
			BrxIntSortedArray quantityIds;
			quantityIds = new BrxIntSortedArray();
			if (quantityIds != null) {
				foreach (Element subElement in elementIds) {
					if (subElement == null) {
						// A null element inside the group aborts with kFail, and the record built
						// so far is not added.
						return ResultStatus.kFail;
					}
					BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(subElement.Id, ref quantityIdData);
					if (quantityIdData == null) {
						// Looked up by integer id value. A newly created quantity id uses the
						// element's own level.
						if (componentElementIds.List.Contains(subElement.Id.IntegerValue)) {
							level = null;
							BrxUtil.getLevel(subElement, ref level);
							BrxBbiQuantityIdManager.instance().createQuantityId(subElement, level, ref quantityIdData);
						}
						if (quantityIdData == null) {
							continue;
						}
					}
					quantityIds.addSorted(quantityIdData.Id);
					// Reset so that the next element's lookup starts from null and a missing id is
					// detected.
					quantityIdData = null;
				}
				subcomponentData.setFieldValue((int)BrxSubcomponentData.EFields.kQuantityId, quantityIds);
			}
			return quantityDataArray.add(subcomponentData);
		}

		/// <summary>
		/// Sorts subcomponentsIds by category and type, then groups each sorted group by name. For
		/// every name group it calls addSubcomponentData, with elementIds as the component list.
		/// When overrideComponentName is set, the last record in quantityDataArray is renamed to
		/// the group's name key. A null elementData, subcomponentsIds, quantityDataArray or
		/// calcContextData makes the method do nothing.
		/// </summary>
		public static void addElementSubcomponents(BrxQuantityElementBaseData elementData, BrxElementIdArray elementIds, BrxElementIdArray subcomponentsIds, BrxQuantityDataArray quantityDataArray, BrxBuildingBookCalculationTypeData calcContextData, [MarshalAs(UnmanagedType.U1)] bool overrideComponentName) {
			if (elementData != null) {
				if (subcomponentsIds != null) {
					if (quantityDataArray != null) {
						if (calcContextData != null) {
							List<BrxElementIdArray> sortedElementIds = new List<BrxElementIdArray>();
							BrxBuildingbookUtil.sortElementsByCategoryAndType(subcomponentsIds, sortedElementIds);
							int i;
							// The same dictionary is passed to every grouping call and enumerated
							// in full after each one.
							Dictionary<string, BrxElementIdArray> dictionary = new Dictionary<string, BrxElementIdArray>();
							for (i = 0; i < sortedElementIds.Count; i = i + 1) {
								BrxBuildingbookUtil.groupElementCollectionByName(sortedElementIds[i], dictionary);
								using (Dictionary<string, BrxElementIdArray>.Enumerator enumerator = dictionary.GetEnumerator()) {
									while (enumerator.MoveNext()) {
										KeyValuePair<string, BrxElementIdArray> keyValuePair = enumerator.Current;
										addSubcomponentData(elementData, keyValuePair.Value, elementIds, quantityDataArray, calcContextData);
										if (overrideComponentName && quantityDataArray.size() >= 1) {
											BrxSubcomponentData subcomponentData = quantityDataArray.getAt(quantityDataArray.size() - 1) as BrxSubcomponentData;
											if (subcomponentData != null) {
												subcomponentData.setFieldValue((int)BrxSubcomponentData.EFields.kName, keyValuePair.Key);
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

		/**
		 * Dispose.
		 * @param disposing If true, all resources are released.
		 */
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {

			// base.Dispose runs in finally, so the base class is released even if destroy throws.
			if (disposing) {
				try {
					destroy();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
	}
}
