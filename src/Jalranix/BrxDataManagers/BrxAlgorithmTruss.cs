/*
 * Builds building-book quantity records for each truss listed in the calculation context.
 * runAlgorithmStandard first checks, in order, the resource manager, the context, the current
 * calculation type, the truss id list and the selection filter. For each truss it then fills a
 * BrxTrussData with id, name, level, geometry measures, contour faces and qualifying
 * subcomponents, and adds it to the trusses category. After the loop, the new truss list is
 * updated against the previous calculation's trusses, and the progress bars are closed.
 * Registration stores an instance under kBbiTruss, and disposal releases nothing locally before
 * the base runs.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace BrxTrussUtils
{
	using Autodesk.Revit.DB;
	using Jalranix.BrxDataManagers;
	using Jalranix.BrxData;
	using Jalranix.BrxDiagnosis;
	using Jalranix.BrxEnums;
	using Jalranix.BrxGeometry;
	using Jalranix.BrxUtils;
	using Jalranix.BrxUi;
	using System;
	using System.Windows.Forms;

	//*****************************************************
	// class trussGeometryData_t
	//*****************************************************
	internal class trussGeometryData_t
	{
		/// <summary>
		/// Plain public holder fields with no checks. Each stays 0.0 until a caller assigns it.
		/// </summary>
		public double Length;
		public double Height;
		public double Perimeter;
		public double Area;
	}
}

namespace Jalranix.BrxDataManagers
{
	//*****************************************************
	// class BrxAlgorithmTruss
	//*****************************************************
	public class BrxAlgorithmTruss : BrxAlgorithmStandard
	{
		//*****************************************************
		// Constructor. 
		//*****************************************************
		public BrxAlgorithmTruss()
		{
		}
		//*****************************************************
		// releaseUnmanagedResources. 
		//*****************************************************
		private void releaseUnmanagedResources()
		{
		}
		//*****************************************************
		// createNew
		//*****************************************************
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmTruss();
		}
		//*****************************************************
		// Register your data type and algorithm to cache. 
		//*****************************************************
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			// A non-null kRegisterData context only receives the kAlgorithm priority. A null
			// context or another type registers a new instance, if the cache has algorithm data.
			if (registerContextData != null)
			{
				if (registerContextData.Type == BrxRegisterContextData.EType.kRegisterData) 
				{
					registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm; 
					return;
				}
			}
			BrxCacheAlgorithmData brxCacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (brxCacheAlgorithmData != null)
			{
				brxCacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiTruss, new BrxAlgorithmTruss());
			}
		}
		//*****************************************************
		// Init. 
		//*****************************************************
		public override ResultStatus init()
		{
			// base.init runs before the step number is set, so the value 1 set here replaces
			// anything the base assigned.
			base.init();
			this.mStepNumber = 1; 
			return ResultStatus.kOk;
		}
		//*****************************************************
		// End. 
		//*****************************************************
		public override ResultStatus end()
		{
			// Unlike a discarded result, the base status is passed back unchanged.
			return base.end();
		}
		//*****************************************************
		// runAlgorithmStandard. 
		//*****************************************************
		public override ResultStatus runAlgorithmStandard()
		{
			BrxElementIdArray brxElementIdArray = null;
			BrxTrussData brxNewTrussData;
			BrxLogWriter brxLogWriter = null;
			Truss truss;
			Element element;
			BrxBuildingBookCalculationTypeData brxBuildingBookCalculationTypeData;
			BrxTrussGeometryUtils.trussGeometryData_t trussGeometryData;
			Curve curve;
			int size;
			BrxQuantityDataArray brxOldTrussDataArray = null;
			BrxQuantityDataArray brxSubcomponentDataArray = null;
			ElementId trussId;
			BrxElementIdArray trussIds;
			BrxPropertiesContext brxPropertiesContext = null;
			CurveArrArray curveArrArray = null;
			BrxIntArray brxIntArray = null;
			Level levelStructures;
			BrxBuildingBookCalculationContextData brxBuildingBookCalculationContextData;
			BrxCacheColumnData brxCacheColumnData;
			string str = null;
			int num = 0;
			// Allocated before the try so the finally block can always dispose it. It is cleared
			// and refilled for each truss.
			brxElementIdArray = new BrxElementIdArray();
			ResultStatus resultStatus = ResultStatus.kOk;

			try
			{
				// Each guard that fails sets kInvalidInput and skips all later work without
				// throwing.
				if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
				{
					resultStatus = ResultStatus.kInvalidInput;
				}
				else
				{
					brxBuildingBookCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
					if (brxBuildingBookCalculationContextData == null)
					{
						resultStatus = ResultStatus.kInvalidInput;
					}
					else
					{
						brxBuildingBookCalculationTypeData = brxBuildingBookCalculationContextData.CurrentCalculationType;
						if (brxBuildingBookCalculationTypeData == null)
						{
							resultStatus = ResultStatus.kInvalidInput;
						}
						else
						{
							trussIds = brxBuildingBookCalculationContextData.TrussIds;
							if (trussIds == null)
							{
								resultStatus = ResultStatus.kInvalidInput;
							}
							else
							{
								size = trussIds.Size;
								// An empty id list is not an error. The result stays kOk, no
								// progress bar starts, and the final update against the old
								// trusses is skipped.
								if (size <= 0)
								{
									resultStatus = ResultStatus.kOk;
								}
								else
								{
									// The previous calculation's truss list, kept for the update
									// that runs after the loop.
									brxOldTrussDataArray = brxBuildingBookCalculationContextData.OldCalculationType.BuildingData.Trusses;
									// The progress bar is sized to the full id count before the
									// selection-filter check. A missing filter therefore returns
									// kInvalidInput with the bar already reset.
									base.resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeStructuralFrames));
									if (brxBuildingBookCalculationTypeData.SelectionFilter == null)
									{
										resultStatus = ResultStatus.kInvalidInput;
									}
									else
									{
										for (int i = 0; i < size; i++)
										{
											// Called for every index, including ones later skipped
											// for a null id, a null element or a non-truss
											// element. For example, 10 ids with 2 null entries
											// still make 10 steps.
											base.makeStep2();
											trussId = trussIds.getElementIdAt(i);
											if (trussId == null)
											{
												continue;
											}
											// Scopes the log writer to one truss. A continue
											// inside the block still disposes it.
											using (brxLogWriter = new BrxLogWriter(string.Concat(string.Concat("compute truss=", " ElementId = "), trussId.ToString())))
											{
												element = trussIds.getElementAt(i);
												if (element == null)
												{
													continue;
												}
												// A failed creation skips the truss before num is
												// incremented, so it consumes no number.
												brxNewTrussData = BrxTrussData.createInstance();
												if (brxNewTrussData == null)
												{
													continue;
												}
												brxNewTrussData.ElementId.setElement(trussId);
												brxNewTrussData.ElementTypeId.setElement(element.GetTypeId());
												brxNewTrussData.Id = brxBuildingBookCalculationTypeData.BuildingData.NextDataID;
												// num counts only trusses that got a record, so
												// names are numbered without gaps. For example, if
												// index 0 has a null element, index 1 is named with
												// number 1.
												num++;
												BrxBuildingBookManager.instance().formatElementName(element, num, ref str);
												brxNewTrussData.setFieldValue(0, str);
												brxNewTrussData.setQuantityId(element, true);
												brxNewTrussData.getFieldValue(7, ref brxIntArray);
												levelStructures = BrxUtil.getLevelStructures(element);
												resultStatus = brxNewTrussData.setSharedStringLevelTypeFamily(element, levelStructures, null, brxBuildingBookCalculationTypeData.BuildingData);
												brxNewTrussData.ParentData = brxBuildingBookCalculationTypeData.BuildingData;
												// The record is already filled when this cast runs.
												// A non-Truss element is dropped here, but num has
												// already advanced, so its number is not reused.
												truss = element as Truss;
												if (truss == null)
												{
													continue;
												}
												curve = null;
												// Without a location the curve stays null. In that
												// case the geometry call gets null, and faces are
												// added without a path curve.
												if (truss.Location != null)
												{
													curve = ((LocationCurve)truss.Location).Curve;
												}
												trussGeometryData = new BrxTrussGeometryUtils.trussGeometryData_t();
												// The filled holder feeds fields 3 (perimeter), 2
												// (area), 4 (length) and 5 (height) of the record.
												Module1.computeTrussGeometry(truss, curve, trussGeometryData);
												brxNewTrussData.setFieldValue(3, trussGeometryData.Perimeter);
												brxNewTrussData.setFieldValue(2, trussGeometryData.Area);
												brxNewTrussData.setFieldValue(4, trussGeometryData.Length);
												brxNewTrussData.setFieldValue(5, trussGeometryData.Height);
												if (truss.Curves != null)
												{
													using (curveArrArray = new CurveArrArray())
													{
														CurveArrArray trussCurves = curveArrArray;
														// Writes the outside contour of the truss curves
														// into the array. With a location curve, faces are
														// added relative to that curve and the global Z axis
														// as kElementSlice; otherwise they are added as
														// kNone.
														Module1.getTrussOutsideContour(truss.Curves, ref trussCurves);
														XYZ basisZ = XYZ.BasisZ;
														if (curve != null)
														{
															brxNewTrussData.addFaces(curveArrArray, curve, basisZ, EFaceType.kElementSlice, false);
														}
														else
														{
															brxNewTrussData.addFaces(curveArrArray, EFaceType.kNone);
														}
													}
												}
												brxElementIdArray.clear();
												// A member is kept as a subcomponent only if its
												// cached column data exists and it is either in
												// place or has at least one part.
												foreach (ElementId current in truss.Members)
												{
													brxCacheColumnData = BrxCacheColumnData.getCacheColumnData(current, false);
													if (brxCacheColumnData == null)
													{
														continue;
													}
													if (!brxCacheColumnData.IsInPlace && brxCacheColumnData.Parts.Count <= 0)
													{
														continue;
													}
													brxElementIdArray.add(current);
												}
												// The host map receives all of truss.Members, not
												// only the filtered ids.
												brxBuildingBookCalculationContextData.ElementHostIdToSubComponentIdsMap.add(truss.Id, truss.Members);
												resultStatus = brxNewTrussData.getFieldValue(1, ref brxSubcomponentDataArray);
												// If field 1 yields no array, the truss never enters
												// the building data, although its host-to-members
												// mapping is already recorded.
												if (brxSubcomponentDataArray == null)
												{
													continue;
												}
												// Subcomponents are attached through the
												// curtain-wall helper before the truss record itself
												// is added to the kTrusses category.
												BrxAlgorithmCurtainWall.addElementSubcomponents(brxNewTrussData, trussIds, brxElementIdArray, brxSubcomponentDataArray, brxBuildingBookCalculationTypeData, false);
												resultStatus = brxBuildingBookCalculationTypeData.BuildingData.addQuantityData(EElementCategory.kTrusses, brxNewTrussData);
											}
										}
										// Runs once after the loop. It updates the new truss list
										// against the old one, passing the property backup array
										// as ExtraData.
										using (brxPropertiesContext = new BrxPropertiesContext())
										{
											brxPropertiesContext.ExtraData = brxBuildingBookCalculationContextData.PropertyValueBackupArray;
											brxBuildingBookCalculationContextData.CurrentCalculationType.BuildingData.Trusses.update(brxOldTrussDataArray, brxPropertiesContext);
											// The secondary bar completes only after that update,
											// and then the main step advances.
											base.completeProgressBar2();
											base.makeStep();
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				// Runs on every path, including early guard exits and exceptions.
				brxElementIdArray.Dispose();
			}
			return resultStatus;
		}
		//*****************************************************
		// Dispose. 
		//*****************************************************
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					releaseUnmanagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
