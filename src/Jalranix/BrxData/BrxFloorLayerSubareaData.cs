/*
 * Holds the quantity data of one subarea of a floor layer: the element ids it came from, its
 * side-area faces, its circumference face, and field values such as surface, volume, thickness and
 * the ignore flag, which are read through the base class. A static registration step defines the
 * field group, each field's column and data index, and how surface, volume, side area and
 * circumference link to the matching floor layer calculations through the sign, count and VOB
 * filter fields. Instances are made through createInstance or createNew and filled through
 * addFacesSideArea and addFacesSideAreaExtra. They then serve the property grid, highlighting and
 * process queries. Highlighting and the ignore handling walk up to the parent floor layer and its
 * floor. After a task dialog, toggling ignore on one subarea can spread to subareas with the same
 * quantity id in the floor's other layers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using System.Windows.Forms;

namespace Jalranix.BrxData
{
	/// <summary>
	/// GuidAttribute fixes the GUID this type reports for COM interop and reflection, so it stays
	/// the same across builds.
	/// </summary>
	[Guid("5AFA61C6-61F4-414C-8F0B-176D4A330279")]
	public class BrxFloorLayerSubareaData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// Data indexes of the fields handled by this class, which registerFields maps each field
		/// definition's DataIndex onto. kCount starts at 0 and the members after it count up by
		/// one, so kName is 1, kSurface 4, kIgnore 9, kHostQuantityId 11 and kSize 12.
		/// registerFields defines no field at kSize; it marks where the common indexes end.
		/// </summary>
		public enum EFields
		{
			// fields common to building parts and subareas
			kNone = -1,
			kCount = 0,
			kName,
			kSign,
			kThickness,
			kSurface,
			kVolume,
			kSideArea,
			kCircumference,
			kQuantityId,
			kIgnore,
			kQuantityType,
			kHostQuantityId,
			kSize,
			/// <summary>
			/// Continues after the last DEU index. EFieldsDEU.kSize is 14, so kRentalOat is 14 and
			/// kUsableOat is 15, which keeps these indexes clear of both the common fields and the
			/// DEU fields.
			/// </summary>
			kRentalOat = EFieldsDEU.kSize,
			kUsableOat
		}

		/// <summary>
		/// Extra data indexes that start at EFields.kSize, so kSurfaceVOB is 12, kVolumeVOB 13 and
		/// kSize 14, directly after the last common index 11. registerData lists the two fields
		/// only under BuildingBookStandard.kDeu.
		/// </summary>
		public enum EFieldsDEU
		{
			kSurfaceVOB = EFields.kSize,
			kVolumeVOB,

			kSize
		}

		///////////////////////////////////////////////////////////////////////

		private const int kQuantityTypeSubarea   = 3;
		/// <summary>
		/// These are values of the kQuantityType field that the class branches on.
		/// kQuantityTypeSubarea (3) takes the parent floor layer or floor element for quantity
		/// highlighting, and in kIsProcessReadOnly it sets IntValue to 1 only for the ignore field.
		/// kQuantityTypeOccurence (5) is left out of highlight value updates, visibility toggles
		/// and ignore propagation.
		/// </summary>
		private const int kQuantityTypeOccurence = 5;

		///////////////////////////////////////////////////////////////////////

		protected readonly BrxElementIdArray  mElementIds = new BrxElementIdArray();
		/// <summary>
		/// Solids of the subarea, kept here, refilled by copyFrom and exposed through SolidSolids.
		/// </summary>
		protected readonly List<BrxSolid>     mSolidSolids = new List<BrxSolid>();
		/// <summary>
		/// Side-area faces filled by addFacesSideArea and addFacesSideAreaExtra. highlight draws
		/// each of them for kSideArea, and in counting mode adds their number to the context's face
		/// total.
		/// </summary>
		protected readonly List<BrxFaceData>  mFacesSideArea = new List<BrxFaceData>();
		/// <summary>
		/// Single face whose GridLines are drawn for kCircumference highlighting; counting mode
		/// adds 1 for it only when GridLines exist and hold at least one curve. Because the field
		/// is readonly, copyFrom fills it in place, and Dispose releases it.
		/// </summary>
		protected readonly BrxFaceData        mFaceCircumference = new BrxFaceData();

		///////////////////////////////////////////////////////////////////////

		private void bop() { }

		/// <summary>
		/// The nested try/finally blocks make each later step run even when an earlier one throws:
		/// base disposal first, then the circumference face, then the element id array. A call with
		/// disposing false passes only to the base and leaves the owned members alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					bop();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						try
						{
							mFaceCircumference.Dispose();
						}
						finally
						{
							mElementIds.Dispose();
						}
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		///////////////////////////////////////////////////////////////////////

		public override object createNew(NewDataType newDataType)
		{
			// kNewInstance gives a bare object built by the constructor. Every other request goes
			// through the standard manager, which decides what to build for
			// kBbiFloorLayerSubareaData. If there is no manager, or the result isn't this class, a
			// debug message is logged and null is returned.
			if (NewDataType.kNewInstance == newDataType)
			{
				return new BrxFloorLayerSubareaData();
			}

			var pData = (BrxIData)null;

			var pStandardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (null == pStandardManager)
			{
				BrxUtil.dbgMessage($"{nameof(BrxFloorLayerSubareaData)}::createInstance; standard manager not set!");
				return null;
			}

			pStandardManager.createData(ref pData, DataType.kBbiFloorLayerSubareaData);
			var pThis = pData as BrxFloorLayerSubareaData;
			if (null == pThis)
			{
				BrxUtil.dbgMessage($"{nameof(BrxFloorLayerSubareaData)}::createInstance; failed!");
				return null;
			}

			return pThis;
		}

		public override object getDataId(int context)
		{
			// Context 2 (the field group) is keyed by the element ids; every other context uses the
			// numeric id.
			if (2 == context)
			{
				return mElementIds;
			}
			return mnId;
		}


		/// <summary>
		/// Only a BrxFloorLayerSubareaData source is copied; any other object is ignored entirely,
		/// including its base part. The containers are readonly, so they are cleared and refilled
		/// rather than reassigned. Own data is copied first and the base part last.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			var pDataSrc = obj as BrxFloorLayerSubareaData;
			if (null != pDataSrc)
			{
				///////////////////////////////////////////////////////////////
				// Copy own data

				this.mElementIds.clear();
				this.mElementIds.add(pDataSrc.mElementIds);
				this.mSolidSolids.Clear();
				this.mSolidSolids.AddRange(pDataSrc.mSolidSolids);
				this.mFacesSideArea.Clear();
				this.mFacesSideArea.AddRange(pDataSrc.mFacesSideArea);
				this.mFaceCircumference.copyFrom(pDataSrc.mFaceCircumference);

				///////////////////////////////////////////////////////////////
				// Copy data of parent
				base.copyFrom(obj, context);
			}
		}

		/// <summary>
		/// Outside context 5, or against an object of another type, the base result is returned
		/// unchanged. In context 5 the base result is kept as soon as one of surface, volume, side
		/// area, circumference, sign, thickness or ignore differs, and 0 is returned only when all
		/// seven agree. Example: the base gives -1 and both sides have surface 12.0, volume 3.6 and
		/// every other field equal, so the result is 0; change one volume to 4.0 and the result
		/// stays -1.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int nCompare = base.CompareTo(obj, context);
			if (5 != context)
			{
				return nCompare;
			}

			BrxFloorLayerSubareaData pBrxFloorLayerSubareaData = obj as BrxFloorLayerSubareaData;
			if (null == pBrxFloorLayerSubareaData)
			{
				return nCompare;
			}

			double x   = 0.0;
			double y   = 0.0;
			bool   bx  = false;
			bool   by  = false;

			///////////////////////////////////////////////////////////////////
			// sort by surface

			this.getFieldValue((int)EFields.kSurface, ref x);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kSurface, ref y);
			if (BrxUtilDb.compare(x, y) != CompareStatus.kEquals)
			{
				return nCompare;
			}

			///////////////////////////////////////////////////////////////////
			// sort by volume

			this.getFieldValue((int)EFields.kVolume, ref x);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kVolume, ref y);
			if (BrxUtilDb.compare(x, y) != CompareStatus.kEquals)
			{
				return nCompare;
			}

			///////////////////////////////////////////////////////////////////
			// sort by side area

			this.getFieldValue((int)EFields.kSideArea, ref x);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kSideArea, ref y);
			if (BrxUtilDb.compare(x, y) != CompareStatus.kEquals)
			{
				return nCompare;
			}

			///////////////////////////////////////////////////////////////////
			// sort by circumference

			this.getFieldValue((int)EFields.kCircumference, ref x);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kCircumference, ref y);
			if (BrxUtilDb.compare(x, y) != CompareStatus.kEquals)
			{
				return nCompare;
			}

			///////////////////////////////////////////////////////////////////
			// sort by sign

			this.getFieldValue((int)EFields.kSign, ref bx);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kSign, ref by);
			// The booleans are turned into 1 and 0 so the same numeric compare routine can test
			// them.
			if (BrxUtilDb.compare(bx ? 1 : 0, by ? 1 : 0) != CompareStatus.kEquals)
			{
				return nCompare;
			}

			///////////////////////////////////////////////////////////////////
			// sort by thickness

			this.getFieldValue((int)EFields.kThickness, ref x);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kThickness, ref y);
			if (BrxUtilDb.compare(x, y) != CompareStatus.kEquals)
			{
				return nCompare;
			}

			///////////////////////////////////////////////////////////////////
			// sort by ignore

			this.getFieldValue((int)EFields.kIgnore, ref bx);
			pBrxFloorLayerSubareaData.getFieldValue((int)EFields.kIgnore, ref by);
			// Reaching this step means every earlier field matched, so an equal ignore flag makes
			// the two entries equal (0) whatever the base said.
			return (BrxUtilDb.compare(bx ? 1 : 0, by ? 1 : 0) == CompareStatus.kEquals ? 0 : nCompare);
		}


		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			// Each link of the chain (context, its Properties, their DataGridView) must exist
			// before anything is added to the grid; if one is missing, nothing is created and
			// kFail is returned.
			if (null == context)
			{
				return ResultStatus.kFail;
			}
			if (null == context.Properties)
			{
				return ResultStatus.kFail;
			}
			if (null == context.Properties.DataGridView)
			{
				return ResultStatus.kFail;
			}

			///////////////////////////////////////////////////////////////////
			// Create properties with context menu

			createContextMenu(context, true, true, true, false, false, false, true);
			base.createProperties(context);

			///////////////////////////////////////////////////////////////////
			// Create properties with invisible data

			var pInvisibleColumnDataBrxFloorLayerSubareaData = new BrxInvisibleColumnsData();
			// The group name matches the one registerFields gives the field group. The result of
			// this call is what the method returns, and the base result is not checked.
			return createInvisiblePropertiesToDialog("FieldGroupBbiFloorLayerSubarea", context, pInvisibleColumnDataBrxFloorLayerSubareaData);
		}


		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			if (null == propertyModified)
			{
				return ResultStatus.kFail;
			}

			if (null == propertyModified.Parent)
			{
				return ResultStatus.kFail;
			}

			// The modified property's grandparent is the property array array that owns the grid
			// view and the current row's data. Every link on the way must be present, and the grid
			// must be a BrxUiPropertyGridView, or kFail is returned.
			var pPropertyArrayArray = propertyModified.Parent.Parent;
			if (null == pPropertyArrayArray)
			{
				return ResultStatus.kFail;
			}
			if (null == pPropertyArrayArray.DataGridView)
			{
				return ResultStatus.kFail;
			}

			var pDataGridView = pPropertyArrayArray.DataGridView as BrxUiPropertyGridView;
			if (null == pDataGridView)
			{
				return ResultStatus.kFail;
			}

			// Only edits of the ignore field get extra handling here; every other field goes
			// straight to the base handler.
			if (Fields.kBbiFloorLayerSubareaIgnore == propertyModified.DataField)
			{
				///////////////////////////////////////////
				// check if this is occurence of object
				//
				BrxFloorLayerSubareaData pBrxFloorLayerSubareaData = pPropertyArrayArray.CurrentData as BrxFloorLayerSubareaData;
				if (null == pBrxFloorLayerSubareaData)
				{
					return ResultStatus.kFail;
				}

				if (PropertiesContextType.kTaskDialog == context.Type)
				{
					// allSubareas && allSelected == BrxUiManager::showTaskDialog
					// !allSubareas && allSelected == BrxUiManager::showTaskDialog
					// allSubareas && !allSelected == BrxUiManager::showTaskDialog
					// !allSubareas && !allSelected == "simple" celledit ect

					var eDlgRes = TaskDialogButtons.kNone;
					if (null != pDataGridView.Tag)
					{
						eDlgRes = (TaskDialogButtons)pDataGridView.Tag;
					}

					// get current state
					bool bIgnored = false;
					this.getFieldValue((int)EFields.kIgnore, ref bIgnored);
					// The new ignore value is the opposite of this object's current one; for
					// example, a subarea that is now ignored (true) is being switched to
					// considered (false).
					bool bIgnore = !bIgnored;

					// task dialog when needed
					pBrxFloorLayerSubareaData.handleIgnore(bIgnore, ref eDlgRes);
					// The answer is written back to the Tag so the next row's call sees it.
					// kCancel aborts the transaction and skips the base handler, while kYes and
					// kNo both fall through to it.
					pDataGridView.Tag = eDlgRes;
					if (TaskDialogButtons.kCancel == eDlgRes)
					{
						return ResultStatus.kTransactionAborted;
					}
				}
			}

			// Reached for every other field, for contexts other than the task dialog, and after
			// any answer except kCancel.
			return base.onPropertyModified(propertyModified, context);
		}


		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			// Base data is written to the dialog first; any status other than kOk is passed back,
			// and the invisible columns are not added.
			var eStatus = base.setDataToDialog(context);
			if (ResultStatus.kOk != eStatus)
			{
				return eStatus;
			}

			///////////////////////////////////////////////////////////////////
			// Set properties with invisible data

			var pInvisibleColumnDataBrxFloorLayerSubareaData = new BrxInvisibleColumnsData();
			return addInvisiblePropertiesToDialog("FieldGroupBbiFloorLayerSubarea", context, pInvisibleColumnDataBrxFloorLayerSubareaData);
		}

		public override void registerData(BrxRegisterContextData registerContextData)
		{
			// A priority query only reports kSubelementData and registers nothing. Any other call
			// builds the quantity configuration, registers it and then runs registerFields, so the
			// field definitions are registered again on each such call.
			if (null != registerContextData && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
			}
			else
			{
				var pQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
				if (null != pQuantityConfigurationData)
				{
					// The common fields are listed under the international standard, and the two
					// VOB flags follow under kDeu only.
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaCount);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaName);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaSign);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaThickness);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaSurface);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaVolume);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaSideArea);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaCircumference);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaQuantityId);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaIgnore);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaQuantityType);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareaHostQuantityId);
					// DEU
					pQuantityConfigurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiFloorLayerSubareaSurfaceVOB);
					pQuantityConfigurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiFloorLayerSubareaVolumeVOB);
				}

				registerData(registerContextData, pQuantityConfigurationData);
				registerFields();
			}
		}


		/// <summary>
		/// Handles several modes on one shared context: counting faces, highlighting elements or
		/// curves by method, and isolating other elements. Some branches change flags on the
		/// context and restore them afterwards, so the context is both input and output. A null
		/// context fails.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			// nQuantityType stays -1 unless the kQuantity branch reads it. Only kQuantity clears
			// bShouldCallParentClass, and then the base highlight is not called at the end.
			int     nQuantityType          = -1;
			var     pHighlightContext      = obj as BrxHighlightContext;
			bool    bShouldCallParentClass = true;

			using (var pCurveArray = new CurveArray())
			{
				if (null == pHighlightContext)
				{
					return ResultStatus.kFail;
				}

				///////////////////////////////////////////////////////////////////////
				// count area
				if (pHighlightContext.CountFacesForHighlightEnabled)
				{
					// Counting mode only tallies faces for a later pass and returns kOk without
					// drawing anything or calling the base. Example: three side-area faces add 3
					// under kSideArea; under kCircumference a face with grid lines adds 1; other
					// methods add nothing.
					if (pHighlightContext.HighlightMethod == HighlightMethod.kSideArea)
					{
						// count all faces so we can colorize them and later count them
						pHighlightContext.TotalCountOfFacesForHighlight += this.mFacesSideArea.Count;
					}
					else if (pHighlightContext.HighlightMethod == HighlightMethod.kCircumference
						&& null != mFaceCircumference.GridLines
						&& mFaceCircumference.GridLines.Size > 0)
					{
						pHighlightContext.TotalCountOfFacesForHighlight += 1;
					}

					return ResultStatus.kOk;
				}


				///////////////////////////////////////////////////////////////////////
				if (true == pHighlightContext.HighlightElements)
				{
					///////////////////////////////////////////////////////////////////
					// first highlight storey
					if (pHighlightContext.HighlightMethod == HighlightMethod.kQuantity)
					{
						// Quantity highlighting selects model elements instead of drawing curves,
						// and it skips both the related-element search and the base call.
						bShouldCallParentClass = false;

						// bksrel3 
						bool bOriginalPartHighlighted = false;
						this.getFieldValue((int)EFields.kQuantityType, ref nQuantityType);
						// A subarea whose parent floor layer comes from an original part
						// highlights that part's element instead of its own ids. With any other
						// quantity type or parent, the loop below adds each non-null entry of
						// mElementIds.
						if (nQuantityType == kQuantityTypeSubarea)
						{
							// get storey floor layer
							var pFloorLayerData = ParentData as BrxFloorLayerData;
							if (null != pFloorLayerData && pFloorLayerData.IsFromOriginalPart)
							{
								pHighlightContext.ElementIds.add(pFloorLayerData.OriginalPartElement.ElementId);
								bOriginalPartHighlighted = true;
							}
						}

						if (!bOriginalPartHighlighted)
						{
							for (int i = 0, nElementIds = mElementIds.Size; i < nElementIds; ++i)
							{
								var pElementId = mElementIds.getElementAt(i);
								if (null != pElementId)
								{
									pHighlightContext.ElementIds.add(pElementId.Id);
								}
							}
						}
					}
					else if (pHighlightContext.HighlightMethod == HighlightMethod.kSideArea)
					{
						// The same pCurveArray is passed to every face, and each face generates
						// its hash lines into it before they are added with arrows.
						foreach (var faceSideArea in mFacesSideArea)
						{
							// add element
							faceSideArea.generateHashLines(pHighlightContext, pCurveArray);
							pHighlightContext.addCurves(pCurveArray, (int)HighlightEffectTypes.kWithArrows);
						}
					}
					else if (pHighlightContext.HighlightMethod == HighlightMethod.kCircumference && null != mFaceCircumference.GridLines)
					{
						// The circumference face's grid lines are drawn with arrows; without grid
						// lines nothing is drawn for it.
						pHighlightContext.addCurves(mFaceCircumference.GridLines, true, (int)HighlightEffectTypes.kWithArrows);
					}

					///////////////////////////////////////////////////////////////
					// search related components for all but occurence
					if (bShouldCallParentClass)
					{
						// Reached for side area, circumference and kUndefined. With a defined
						// method the parent floor layer is highlighted as well; with kUndefined,
						// related elements are collected instead.
						if (HighlightMethod.kQuantity != pHighlightContext.HighlightMethod)
						{
							// stop recursion
							if (HighlightMethod.kUndefined != pHighlightContext.HighlightMethod)
							{
								// check if object is inside object was already highlighted
								var pParentFloorLayer = ParentData as BrxFloorLayerData;

								if (null != pParentFloorLayer)
								{
									// save highlight method and replace it with none to stop recursion
									HighlightMethod eHighlightMethod = pHighlightContext.HighlightMethod;
									pHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
									bool bIsolateMethod = pHighlightContext.IsolateElements;
									pHighlightContext.IsolateElements = false;
									pParentFloorLayer.highlight(pHighlightContext);
									// restore status
									pHighlightContext.HighlightMethod = eHighlightMethod;
									pHighlightContext.IsolateElements = bIsolateMethod;
								}
							}
							else
							{
								// aux starts with the ids already marked for transparency, gains
								// the related elements of every element id, and then drops the ids
								// it started with, so only new ids reach getElementsForIsolate.
								// Example: transparency holds {A} and the related elements are A
								// and B, so aux ends as {B}.
								using (BrxElementIdArray aux = new BrxElementIdArray())
								{
									aux.copyFrom(pHighlightContext.ElementToSetTransparencyIds);
									for (int i = 0; i < mElementIds.Count; ++i)
									{
										// fill it first
										BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, aux);
									}
									aux.remove(pHighlightContext.ElementToSetTransparencyIds);
									BrxBuildingBookManager.instance().getElementsForIsolate(aux, pHighlightContext.ElementToSetTransparencyIds);
								}
							}
						}
					}
				}

				///////////////////////////////////////////////////////////////////////
				// isolate others
				//
				if (pHighlightContext.IsolateElements && pHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kOthersThanObject)
				{
					// When HighlightElements is set and the parent is a floor layer, the parent
					// does the isolate step. It is called with HighlightElements false, the flag
					// is then set back to true, and the base highlight follows only when
					// bShouldCallParentClass is still set. That status becomes the result.
					var pFloorLayerData = pHighlightContext.HighlightElements ? ParentData as BrxFloorLayerData : null;
					if (null != pFloorLayerData)
					{
						pHighlightContext.HighlightElements = false;
						var eStatus = pFloorLayerData.highlight(pHighlightContext);
						pHighlightContext.HighlightElements = true;

						// if highlight should call down to highlight children, call it essentially before isolate
						if (bShouldCallParentClass)
						{
							////////////////////////////////////////
							// INFO: call base highlight which will
							// do the isolate after the hightlight of parent really done.
							//
							eStatus = base.highlight(obj);
						}
						return eStatus;
					}

					// Without such a parent, or when HighlightElements was false, the same
					// collect-and-subtract steps as in the transparency branch fill
					// ElementToIsolateIds with related elements not yet listed there.
					using (var aux = new BrxElementIdArray())
					{
						aux.copyFrom(pHighlightContext.ElementToIsolateIds);
						for (int i = 0; i < mElementIds.Count; ++i)
						{
							BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, aux);
						}
						aux.remove(pHighlightContext.ElementToIsolateIds);
						BrxBuildingBookManager.instance().getElementsForIsolate(aux, pHighlightContext.ElementToIsolateIds);
					}
				}

				// The base highlight's status is not used, and this path always ends with kOk.
				if (true == bShouldCallParentClass)
				{
					base.highlight(obj);
				}

				return ResultStatus.kOk;
			}
		}


		public override DataType getDataType()
		{
			return DataType.kBbiFloorLayerSubareaData;
		}

		/// <summary>
		/// Answers process queries by type, mostly through context.IntValue or context.ExtraData
		/// rather than the return value. Occurrence subareas are treated differently in several of
		/// them.
		/// </summary>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			// The background colour update is delegated to the base, but kOk is returned whatever
			// the base reported.
			if (processType == ProcessType.kUpdateBackgroundColor)
			{
				base.process(ProcessType.kUpdateBackgroundColor, context);
			}
			else if (processType == ProcessType.kUpdateFieldValueToHighlight)
			{
				/////////////////////////////////////////////////
				// bksrel3 
				// check that subarea is not an occurence
				int nQuantityType = -1;
				base.getFieldValue((int)EFields.kQuantityType, ref nQuantityType);
				// Occurrences report kNotProcessed and leave the highlight value alone.
				if (nQuantityType == kQuantityTypeOccurence)
				{
					return ResultStatus.kNotProcessed;
				}

				/////////////////////////////////////////////////
				// update value
				var eHighlightMethod = (HighlightMethod)context.IntValue;
				if (eHighlightMethod == HighlightMethod.kQuantity)
				{
					// For a subarea, the element checked is the floor's, reached as the parent of
					// the parent. Otherwise the loop ends holding the last entry of mElementIds,
					// or null when the array is empty. A null element gives kFailedToGetRawData,
					// and a found one gives kOk.
					Element pElement = null;
					// bksrel3 
					if (nQuantityType == kQuantityTypeSubarea)
					{
						var pParentFloorLayer = mParentData as BrxQuantityElementBaseData;
						if (null == pParentFloorLayer)
						{
							return ResultStatus.kFail;
						}
						if (null == pParentFloorLayer.ParentData)
						{
							return ResultStatus.kFail;
						}
						var pFloorData = pParentFloorLayer.ParentData as BrxQuantityElementBaseData;
						pElement = pFloorData.ElementId.getElement();
					}
					else
					{
						for (int i = 0, nElementIds = mElementIds.Size; i < nElementIds; ++i)
						{
							pElement = mElementIds.getElementAt(i);
						}
					}
					if (null == pElement)
					{
						return ResultStatus.kFailedToGetRawData;
					}
				}
				else
				{
					return base.process(processType, context);
				}
			}
			else if (processType == ProcessType.kIsOnOffVisible)
			{
				///////////////////////////////////////////////
				// bksrel3 - check that subarea is not an occurence
				int nQuantityType = -1;
				// Visibility is answered through context.IntValue. It is 0 for occurrences and for
				// fields other than the five measurement fields, and 1 for side area, surface,
				// circumference, thickness and volume. A failed read of the quantity type returns
				// that status and leaves IntValue unchanged.
				var eStatus = base.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kQuantityType, ref nQuantityType);
				if (ResultStatus.kOk != eStatus)
				{
					return eStatus;
				}
				if (nQuantityType == kQuantityTypeOccurence)
				{
					// do not process this object
					context.IntValue = 0;
				}
				else
				{
					if (null == context)
					{
						return ResultStatus.kFail;
					}
					var p_pFieldDefinition = context.FieldDefinitionData;
					if (null == p_pFieldDefinition)
					{
						return ResultStatus.kFail;
					}

					Fields eItemModifiedField = p_pFieldDefinition.DataField;
					switch (eItemModifiedField)
					{
						case Fields.kBbiFloorLayerSubareaSideArea:
						case Fields.kBbiFloorLayerSubareaSurface:
						case Fields.kBbiFloorLayerSubareaCircumference:
						case Fields.kBbiFloorLayerSubareaThickness:
						case Fields.kBbiFloorLayerSubareaVolume:
							{
								context.IntValue = 1;
								return ResultStatus.kOk;
							}
					}

					// do not process this object
					context.IntValue = 0;
				}
			}
			else if (processType == ProcessType.kIsProcessReadOnly)
			{
				// get type of root of current object
				int nTopParentId = -1;
				if (null == context)
				{
					return ResultStatus.kFail;
				}
				var pFieldDefinition = context.FieldDefinitionData;
				if (null == pFieldDefinition)
				{
					return ResultStatus.kFail;
				}
				Fields eField = pFieldDefinition.DataField;

				// For occurrences, IntValue is set to 1 only for thickness; for subareas, only for
				// ignore; every other field gets 0. Other quantity types leave IntValue as the
				// caller set it.
				var eStatus = base.getFieldValue((int)EFields.kQuantityType, ref nTopParentId);
				if (eStatus != ResultStatus.kOk)
				{
					return eStatus;
				}
				if (nTopParentId == kQuantityTypeOccurence)
				{
					if (Fields.kBbiFloorLayerSubareaThickness == eField)
					{
						context.IntValue = 1;
					}
					else
					{
						context.IntValue = 0;
					}
				}
				else if (nTopParentId == kQuantityTypeSubarea)
				{
					if (Fields.kBbiFloorLayerSubareaIgnore == eField)
					{
						context.IntValue = 1;
					}
					else
					{
						context.IntValue = 0;
					}
				}

				// The surface check runs for every quantity type after the choice above and can
				// only raise IntValue to 1: this happens for the surface field when the stored
				// surface compares equal to -9999.0. A failed surface read returns that status,
				// even though IntValue may already be set.
				double dSurface = -1.0;
				eStatus = base.getFieldValue((int)EFields.kSurface, ref dSurface);
				if (eStatus != ResultStatus.kOk)
				{
					return eStatus;
				}
				if (Fields.kBbiFloorLayerSubareaSurface == eField &&
					BrxUtilDb.compare(dSurface, -9999.0) == CompareStatus.kEquals)
				{
					context.IntValue = 1;
				}
			}
			else if (processType == ProcessType.kUpdateFieldNameIfNeeded)
			{
				///////////////////////////////////////////
				// define all fields that should be processed
				var vIntArray = new BrxIntArray();
				// The listed numbers are handed back through context.ExtraData in this order. 4 is
				// inserted only when context.FoundData is set, which gives 5, 1, 4, 8, 15 or 5, 1,
				// 8, 15.
				vIntArray.Add(5);
				vIntArray.Add(1);
				if (context.FoundData)
				{
					vIntArray.Add(4);
				}
				vIntArray.Add(8);
				vIntArray.Add(15);
				context.ExtraData = vIntArray;
			}

			// Process types not handled above, and the branches that don't return early, end here
			// with kOk.
			return ResultStatus.kOk;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			// Only the four measurement indexes are answered, each by reading the same index
			// through the base. Any other index, such as kThickness, gives kNotImplementedYet.
			switch (nIndex)
			{
				case (int)EFields.kSurface:
					{
						return base.getFieldValueExt((int)EFields.kSurface, ref dValue);
					}
				case (int)EFields.kVolume:
					{
						return base.getFieldValueExt((int)EFields.kVolume, ref dValue);
					}
				case (int)EFields.kSideArea:
					{
						return base.getFieldValueExt((int)EFields.kSideArea, ref dValue);
					}
				case (int)EFields.kCircumference:
					{
						return base.getFieldValueExt((int)EFields.kCircumference, ref dValue);
					}
			}
			return ResultStatus.kNotImplementedYet;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
		{
			// The int overload answers only kQuantityType, and the bool overload below answers
			// only kIgnore; each reads the same index through the base.
			if (nIndex == (int)EFields.kQuantityType)
			{
				return base.getFieldValueExt((int)EFields.kQuantityType, ref dValue);
			}
			return ResultStatus.kNotImplementedYet;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			if (nIndex == (int)EFields.kIgnore)
			{
				return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
			}
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// A null faceArray fails before anything changes. Otherwise the loops are reworked in
		/// place in a fixed order: curves become lines and arcs, closed loops are formed, the loops
		/// are oriented, and collinear pieces are joined. Each step works on the array as the
		/// previous step left it.
		/// </summary>
		public ResultStatus addFacesSideArea(CurveArrArray faceArray, Curve curve, XYZ normal)
		{
			// check input
			Curve curveOriginal = curve;
			if (null == faceArray)
				return ResultStatus.kFail;

			// first convert all to lines
			BrxGeometryUtils.convertCurveArrayToLinesAndArcs(faceArray);

			// now get curve loops for all closed regions
			BrxGeometryUtils.getCurveLoops(faceArray, true);

			// faceArray is not anymore oriented
			// -orient curves to be oriented left to right in storey coordinate system from point of view of the top view
			BrxGeometryUtils.orientCurves(faceArray);

			// The join receives a clone of curve by reference, so whatever it does to that
			// argument does not reach the curve stored on the face below.
			Curve curveOriginalCloned = curve.Clone();
			BrxGeometryUtils.joinCollinearCurves(faceArray, true, true, ref curveOriginalCloned);

			// fill brx data with face
			var pData = new BrxFaceData();
			// All non-null loops go into one BrxFaceData, so a single call adds exactly one
			// side-area face, however many loops the array holds.
			foreach (CurveArray curveArray in faceArray)
			{
				if (null == curveArray)
					continue;
				pData.addLoop(curveArray);
			}

			// update data to be passed to PM
			pData.Curve = curveOriginal;
			// normal is of sidearea
			pData.Normal = normal.Normalize();
			// add to container
			mFacesSideArea.Add(pData);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Each non-null loop becomes its own face holding the loop as GridLines, and a non-null
		/// face adds one more entry built from its geometry. Example: two loops and a face add
		/// three entries to mFacesSideArea; null for both adds none and still returns kOk.
		/// </summary>
		public ResultStatus addFacesSideAreaExtra(CurveArrArray curves, Face face)
		{
			if (null != curves)
			{
				foreach (CurveArray loop in curves)
				{
					if (null == loop)
						continue;
					var data = new BrxFaceData();
					if (null == data)
						continue;
					data.GridLines = loop;
					mFacesSideArea.Add(data);
				}
			}
			if (null != face)
			{
				var data = new BrxFaceData();
				if (null == data)
					return ResultStatus.kFail;
				// process this face
				data.setGeometry(face);
				mFacesSideArea.Add(data);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Registers the field group and its field definitions with the fields manager. The count,
		/// sign and VOB definitions are created before the measurement fields because the
		/// calculation data of surface, volume, side area and circumference point to them. eStatus
		/// is overwritten by every registration, so the status returned is that of the last
		/// addFieldDefinition, the circumference one.
		/// </summary>
		public static ResultStatus registerFields()
		{
			// get fields manager
			var pFieldsManager = BrxFieldsManager.instance();

			var eStatus = ResultStatus.kOk;

			// initialization of needed strings
			var strValueNotAvailable = new BrxStringResource();
			if (null == strValueNotAvailable)
			{
				return ResultStatus.kFail;
			}
			// strValueNotAvailable is shared by thickness, host quantity id and circumference,
			// which all show it when their value is not set.
			strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);

			///////////////////////////////////////////////////////////////////
			// create common fields for floor subareas
			if (null == pFieldsManager)
			{
				return ResultStatus.kFail;
			}

			///////////////////////////////////////////////////////////////////
			// create FieldDefinitionGroupData for fieldgroup "FieldGroupBbiFloorLayerSubarea"
			var pGroupDefinition = new BrxFieldDefinitionGroupData();
			if (null != pGroupDefinition)
			{
				pGroupDefinition.Name.set("FieldGroupBbiFloorLayerSubarea", false, Modules.kNone, Culture.kInvalid);
				pGroupDefinition.Index = 0;

				// add connection fieldgroup with this data
				eStatus = pFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiFloorLayerSubarea, DataType.kBbiFloorLayerSubareaData, pGroupDefinition);

				// now add fields with registered kFieldGroupBbiFloorLayerSubarea
				var pDefinitionDataCount = new BrxFieldDefinitionDataInteger();
				if (null != pDefinitionDataCount)
				{
					pDefinitionDataCount.Name.set("FieldCount", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataCount.UiGroupData = pGroupDefinition;
					// UiIndex fixes the column order: count 1, name 2, sign 3, thickness 6,
					// surface 7, surface VOB 8, volume 9, volume VOB 10, side area 11,
					// circumference 12, quantity id 14, ignore 15, quantity type 16, host quantity
					// id 17. Each VOB flag therefore sits right after its measurement. DataIndex
					// links the column to the EFields or EFieldsDEU index the data stores it
					// under.
					pDefinitionDataCount.UiIndex = 1;
					pDefinitionDataCount.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kCount;
					pDefinitionDataCount.UiEditable = true;
					pDefinitionDataCount.UIColumnCanBeHidden = false;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaCount, pDefinitionDataCount);
				}

				var pDefinitionDataString = new BrxFieldDefinitionDataString();
				if (null != pDefinitionDataString)
				{
					pDefinitionDataString.Name.set("FieldElement", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataString.UiGroupData = pGroupDefinition;
					pDefinitionDataString.UiIndex = 2;
					pDefinitionDataString.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kName;
					// set properties for property grid
					pDefinitionDataString.UiEditable = true;
					pDefinitionDataString.UiProcessModified = false;
					pDefinitionDataString.UiReadOnly = false;
					pDefinitionDataString.UiProcessReadOnly = true;
					pDefinitionDataString.UiMultiEdit = true;
					pDefinitionDataString.UIColumnCanBeHidden = false;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaName, pDefinitionDataString);
				}

				var pDefinitionDataBoolean = new BrxFieldDefinitionDataBoolean();
				if (null != pDefinitionDataBoolean)
				{
					pDefinitionDataBoolean.Name.set("FieldSign", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataBoolean.UiGroupData = pGroupDefinition;
					pDefinitionDataBoolean.UiIndex = 3;
					pDefinitionDataBoolean.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kSign;
					pDefinitionDataBoolean.UiEditable = true;
					pDefinitionDataBoolean.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
					pDefinitionDataBoolean.UiReadOnly = false;
					pDefinitionDataBoolean.UiProcessReadOnly = true;
					pDefinitionDataBoolean.UiMultiEdit = true;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaSign, pDefinitionDataBoolean);
				}

				var pDefinitionDataThickness = new BrxFieldDefinitionDataDouble();
				if (null != pDefinitionDataThickness)
				{
					pDefinitionDataThickness.Name.set("FieldThickness", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataThickness.UiGroupData = pGroupDefinition;
					pDefinitionDataThickness.UiIndex = 6;
					pDefinitionDataThickness.DataIndex = (int)EFields.kThickness;
					// set properties for property grid
					pDefinitionDataThickness.UiEditable = true;
					pDefinitionDataThickness.UiProcessNotAvailable = true;
					pDefinitionDataThickness.UiUnits = BrxEnums.Units.kLength;
					pDefinitionDataThickness.UiFilterValue = true;
					pDefinitionDataThickness.UiProcessModified = true;
					pDefinitionDataThickness.UiCanBeOverriden = true;
					pDefinitionDataThickness.UiReadOnly = true;
					pDefinitionDataThickness.UiProcessReadOnly = true;
					// show -2 but with value
					pDefinitionDataThickness.UIFilterMask = -2.0;
					// add validators
					pDefinitionDataThickness.UiShowWhenValueNotSet = strValueNotAvailable;
					pDefinitionDataThickness.UiValidationArray.add(pFieldsManager.ValidatorLength);

					BrxStringResource strVariableFilterValue = new BrxStringResource();
					if (null == strVariableFilterValue)
					{
						return ResultStatus.kFail;
					}
					strVariableFilterValue.set("Variable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					pDefinitionDataThickness.UiShowWhenFilteredValue = strVariableFilterValue;

					// add to manager
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaThickness, pDefinitionDataThickness);
				}

				var pDefinitionDataQuantityId = new BrxFieldDefinitionDataIntegerArray();
				if (null != pDefinitionDataQuantityId)
				{
					pDefinitionDataQuantityId.Name.set("FieldQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataQuantityId.UiGroupData = pGroupDefinition;
					pDefinitionDataQuantityId.UiIndex = 14;
					pDefinitionDataQuantityId.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kQuantityId;
					// set properties for property grid
					pDefinitionDataQuantityId.UiEditable = true;
					// Sorted is set on this definition. handleIgnore later matches subareas by
					// comparing the text of these quantity id arrays.
					pDefinitionDataQuantityId.Sorted = true;
					// add to manager
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaQuantityId, pDefinitionDataQuantityId);
				}

				var pDefinitionDataIgnore = new BrxFieldDefinitionDataBoolean();
				if (null != pDefinitionDataIgnore)
				{
					pDefinitionDataIgnore.Name.set("FieldIgnore", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataIgnore.UiGroupData = pGroupDefinition;
					pDefinitionDataIgnore.UiIndex = 15;
					pDefinitionDataIgnore.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kIgnore;
					pDefinitionDataIgnore.UiEditable = true;
					pDefinitionDataIgnore.UiReadOnly = false;
					pDefinitionDataIgnore.UiProcessModified = true;
					pDefinitionDataIgnore.UiProcessReadOnly = true;
					pDefinitionDataIgnore.UiProcessNotAvailable = true;
					pDefinitionDataIgnore.UiMultiEdit = true;
					pDefinitionDataIgnore.UiValidationArray.add(pFieldsManager.ValidatorBool);
					pDefinitionDataIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
					pDefinitionDataIgnore.UIColumnCanBeHidden = false;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaIgnore, pDefinitionDataIgnore);
					// The group keeps a reference to this definition as its ignore field.
					pGroupDefinition.IgnoreFieldDefinitionData = pDefinitionDataIgnore;
				}

				var pDefinitionDataQuantityType = new BrxFieldDefinitionDataInteger();
				if (null != pDefinitionDataQuantityType)
				{
					pDefinitionDataQuantityType.Name.set("FieldQuantityType", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataQuantityType.UiGroupData = pGroupDefinition;
					pDefinitionDataQuantityType.UiIndex = 16;
					pDefinitionDataQuantityType.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kQuantityType;
					pDefinitionDataQuantityType.UiEditable = true;
					pDefinitionDataQuantityType.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
					pDefinitionDataQuantityType.EnumHandleData = new BrxBuildingPartTypeEnumHandleData();
					// MainDataIdValue is the subarea quantity type, 3. This definition also
					// becomes the group's child data type field, and its values are shown as enum
					// items.
					pDefinitionDataQuantityType.MainDataIdValue = kQuantityTypeSubarea;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaQuantityType, pDefinitionDataQuantityType);
					pGroupDefinition.ChildDataTypeFieldDefinitionData = pDefinitionDataQuantityType;
				}

				var pDefinitionDataHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
				if (null != pDefinitionDataHostQuantityId)
				{
					pDefinitionDataHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataHostQuantityId.UiGroupData = pGroupDefinition;
					pDefinitionDataHostQuantityId.UiIndex = 17;
					pDefinitionDataHostQuantityId.DataIndex = (int)BrxFloorLayerSubareaData.EFields.kHostQuantityId;
					pDefinitionDataHostQuantityId.UiEditable = false;
					// add validators
					pDefinitionDataHostQuantityId.UiShowWhenValueNotSet = strValueNotAvailable;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaHostQuantityId, pDefinitionDataHostQuantityId);
				}

				var pDefinitionDataSurfaceVOB = new BrxFieldDefinitionDataBoolean();
				if (null != pDefinitionDataSurfaceVOB)
				{
					pDefinitionDataSurfaceVOB.Name.set("FieldSurfaceVOB", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataSurfaceVOB.UiGroupData = pGroupDefinition;
					pDefinitionDataSurfaceVOB.UiIndex = 8;
					pDefinitionDataSurfaceVOB.DataIndex = (int)EFieldsDEU.kSurfaceVOB;
					pDefinitionDataSurfaceVOB.UiEditable = true;
					pDefinitionDataSurfaceVOB.UiReadOnly = false;
					pDefinitionDataSurfaceVOB.UiProcessReadOnly = true;
					pDefinitionDataSurfaceVOB.UiMultiEdit = true;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaSurfaceVOB, pDefinitionDataSurfaceVOB);
				}

				var pDefinitionDataVolumeVOB = new BrxFieldDefinitionDataBoolean();
				if (null != pDefinitionDataVolumeVOB)
				{
					pDefinitionDataVolumeVOB.Name.set("FieldVolumeVOB", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataVolumeVOB.UiGroupData = pGroupDefinition;
					pDefinitionDataVolumeVOB.UiIndex = 10;
					pDefinitionDataVolumeVOB.DataIndex = (int)EFieldsDEU.kVolumeVOB;
					pDefinitionDataVolumeVOB.UiEditable = true;
					pDefinitionDataVolumeVOB.UiReadOnly = false;
					pDefinitionDataVolumeVOB.UiProcessReadOnly = true;
					pDefinitionDataVolumeVOB.UiMultiEdit = true;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaVolumeVOB, pDefinitionDataVolumeVOB);
				}

				//////////////////////////////////////////////////////////

				var pDefinitionDataFieldSurface = new BrxFieldDefinitionDataDouble();
				// Calculation data ties the floor layer surface field to this subarea surface,
				// with the sign, count and surface VOB definitions as the child sign, count and
				// filter fields. kIgnoreSignCountFilter is the type used for all four
				// measurements. When no calculation data comes back, the field is still registered
				// without it.
				BrxFieldCalculationData pDefinitionFieldSurfaceCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerSurface, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
				if (null != pDefinitionFieldSurfaceCalculationData)
				{
					pDefinitionFieldSurfaceCalculationData.ChildFieldDefinitionData = pDefinitionDataFieldSurface;
					pDefinitionFieldSurfaceCalculationData.ChildSignFieldDefinitionData = pDefinitionDataBoolean;
					pDefinitionFieldSurfaceCalculationData.ChildCountFieldDefinitionData = pDefinitionDataCount;
					pDefinitionFieldSurfaceCalculationData.ChildCalculationFilterFieldDefinitionData = pDefinitionDataSurfaceVOB;
				}
				if (null != pDefinitionDataFieldSurface)
				{
					pDefinitionDataFieldSurface.Name.set("FieldSurface", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataFieldSurface.UiGroupData = pGroupDefinition;
					pDefinitionDataFieldSurface.UiIndex = 7;
					pDefinitionDataFieldSurface.DataIndex = (int)EFields.kSurface;
					pDefinitionDataFieldSurface.UiEditable = true;
					pDefinitionDataFieldSurface.UiProcessModified = true;
					pDefinitionDataFieldSurface.UiCanBeOverriden = true;
					pDefinitionDataFieldSurface.UiProcessCanBeOverriden = true;
					pDefinitionDataFieldSurface.UiReadOnly = true;
					pDefinitionDataFieldSurface.UiProcessReadOnly = true;
					pDefinitionDataFieldSurface.UiProcessNotAvailable = true;
					pDefinitionDataFieldSurface.UiValidationArray.add(pFieldsManager.ValidatorArea);
					pDefinitionDataFieldSurface.UiUnits = BrxEnums.Units.kArea;
					pDefinitionDataFieldSurface.UiMultiEdit = true;
					// add calculation data to field definition
					pDefinitionDataFieldSurface.FieldCalculationData = pDefinitionFieldSurfaceCalculationData;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaSurface, pDefinitionDataFieldSurface);
				}

				var pDefinitionDataFieldVolume = new BrxFieldDefinitionDataDouble();
				BrxFieldCalculationData pDefinitionFieldVolumeCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerVolume, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
				if (null != pDefinitionFieldVolumeCalculationData)
				{
					pDefinitionFieldVolumeCalculationData.ChildFieldDefinitionData = pDefinitionDataFieldVolume;
					pDefinitionFieldVolumeCalculationData.ChildSignFieldDefinitionData = pDefinitionDataBoolean;
					pDefinitionFieldVolumeCalculationData.ChildCountFieldDefinitionData = pDefinitionDataCount;
					// Volume is the only measurement filtered by the volume VOB flag; side area
					// and circumference reuse the surface VOB flag.
					pDefinitionFieldVolumeCalculationData.ChildCalculationFilterFieldDefinitionData = pDefinitionDataVolumeVOB;
				}
				if (null != pDefinitionDataFieldVolume)
				{
					pDefinitionDataFieldVolume.Name.set("FieldVolume", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataFieldVolume.UiGroupData = pGroupDefinition;
					pDefinitionDataFieldVolume.UiIndex = 9;
					pDefinitionDataFieldVolume.DataIndex = (int)EFields.kVolume;
					pDefinitionDataFieldVolume.UiEditable = true;
					pDefinitionDataFieldVolume.UiProcessModified = true;
					pDefinitionDataFieldVolume.UiCanBeOverriden = true;
					pDefinitionDataFieldVolume.UiProcessCanBeOverriden = true;
					pDefinitionDataFieldVolume.UiReadOnly = true;
					pDefinitionDataFieldVolume.UiProcessReadOnly = true;
					pDefinitionDataFieldVolume.UiValidationArray.add(pFieldsManager.ValidatorVolume);
					pDefinitionDataFieldVolume.UiUnits = BrxEnums.Units.kVolume;
					pDefinitionDataFieldVolume.UiMultiEdit = true;
					// add calculation data to field definition
					pDefinitionDataFieldVolume.FieldCalculationData = pDefinitionFieldVolumeCalculationData;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaVolume, pDefinitionDataFieldVolume);
				}

				var pDefinitionDataFieldSideArea = new BrxFieldDefinitionDataDouble();
				BrxFieldCalculationData pDefinitionFieldSideAreaCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerSideArea, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
				if (null != pDefinitionFieldSideAreaCalculationData)
				{
					pDefinitionFieldSideAreaCalculationData.ChildFieldDefinitionData = pDefinitionDataFieldSideArea;
					pDefinitionFieldSideAreaCalculationData.ChildSignFieldDefinitionData = pDefinitionDataBoolean;
					pDefinitionFieldSideAreaCalculationData.ChildCountFieldDefinitionData = pDefinitionDataCount;
					pDefinitionFieldSideAreaCalculationData.ChildCalculationFilterFieldDefinitionData = pDefinitionDataSurfaceVOB;
				}
				if (null != pDefinitionDataFieldSideArea)
				{
					pDefinitionDataFieldSideArea.Name.set("FieldSideArea", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataFieldSideArea.UiGroupData = pGroupDefinition;
					pDefinitionDataFieldSideArea.UiIndex = 11;
					pDefinitionDataFieldSideArea.DataIndex = (int)EFields.kSideArea;
					pDefinitionDataFieldSideArea.UiEditable = true;
					pDefinitionDataFieldSideArea.UiProcessModified = true;
					pDefinitionDataFieldSideArea.UiCanBeOverriden = true;
					pDefinitionDataFieldSideArea.UiProcessCanBeOverriden = true;
					pDefinitionDataFieldSideArea.UiReadOnly = true;
					pDefinitionDataFieldSideArea.UiProcessReadOnly = true;
					pDefinitionDataFieldSideArea.UiValidationArray.add(pFieldsManager.ValidatorArea);
					pDefinitionDataFieldSideArea.UiUnits = BrxEnums.Units.kArea;
					pDefinitionDataFieldSideArea.UiMultiEdit = true;
					// add calculation data to field definition
					pDefinitionDataFieldSideArea.FieldCalculationData = pDefinitionFieldSideAreaCalculationData;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaSideArea, pDefinitionDataFieldSideArea);
				}

				var pDefinitionDataFieldCircumference = new BrxFieldDefinitionDataDouble();
				BrxFieldCalculationData pDefinitionFieldCircumferenceCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerCircumference, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
				if (null != pDefinitionFieldCircumferenceCalculationData)
				{
					pDefinitionFieldCircumferenceCalculationData.ChildFieldDefinitionData = pDefinitionDataFieldCircumference;
					pDefinitionFieldCircumferenceCalculationData.ChildSignFieldDefinitionData = pDefinitionDataBoolean;
					pDefinitionFieldCircumferenceCalculationData.ChildCountFieldDefinitionData = pDefinitionDataCount;
					pDefinitionFieldCircumferenceCalculationData.ChildCalculationFilterFieldDefinitionData = pDefinitionDataSurfaceVOB;
				}
				if (null != pDefinitionDataFieldCircumference)
				{
					pDefinitionDataFieldCircumference.Name.set("FieldCircumference", true, Modules.kBrxBase, Culture.kInvalid);
					pDefinitionDataFieldCircumference.UiGroupData = pGroupDefinition;
					pDefinitionDataFieldCircumference.UiIndex = 12;
					pDefinitionDataFieldCircumference.DataIndex = (int)EFields.kCircumference;
					pDefinitionDataFieldCircumference.UiEditable = true;
					pDefinitionDataFieldCircumference.UiUnits = BrxEnums.Units.kLength;
					pDefinitionDataFieldCircumference.UiProcessModified = true;
					pDefinitionDataFieldCircumference.UiCanBeOverriden = true;
					pDefinitionDataFieldCircumference.UiProcessCanBeOverriden = true;
					pDefinitionDataFieldCircumference.UiReadOnly = true;
					pDefinitionDataFieldCircumference.UiProcessReadOnly = true;
					pDefinitionDataFieldCircumference.UiProcessNotAvailable = true;
					pDefinitionDataFieldCircumference.UiShowWhenValueNotSet = strValueNotAvailable;
					pDefinitionDataFieldCircumference.UiValidationArray.add(pFieldsManager.ValidatorLength);
					pDefinitionDataFieldCircumference.FieldCalculationData = pDefinitionFieldCircumferenceCalculationData;
					eStatus = pFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareaCircumference, pDefinitionDataFieldCircumference);
				}
			}

			return eStatus;
		}

		/// <summary>
		/// The cached object serves only as a prototype. A new object is made through createNew
		/// with kNewCompleteData, so the standard manager builds it. Null is returned when the
		/// cache has no subarea object or creation fails.
		/// </summary>
		public static BrxFloorLayerSubareaData createInstance()
		{
			var pThis = BrxCacheManager.getObject(DataType.kBbiFloorLayerSubareaData) as BrxFloorLayerSubareaData;
			if (null == pThis)
			{
				return null;
			}

			return pThis.createNew(NewDataType.kNewCompleteData) as BrxFloorLayerSubareaData;
		}

		/// <summary>
		/// The property getters return the readonly containers themselves, so callers add to and
		/// clear them in place.
		/// </summary>
		public BrxElementIdArray ElementIds { get { return mElementIds; } }

		public List<BrxSolid> SolidSolids { get { return mSolidSolids; } }

		public List<BrxFaceData> FacesSideArea { get { return mFacesSideArea; } }

		public BrxFaceData FaceCircumference { get { return mFaceCircumference; } }

		/// <summary>
		/// Decides whether an ignore change applies to this subarea alone or to every subarea
		/// sharing its quantity id across the floor's layers. It needs a parent floor layer and a
		/// grandparent floor. It returns early without a dialog for occurrences, for floors with at
		/// most one layer, and for ids found in at most one layer. dlgRes works both ways: a prior
		/// kYes, kNo or kCancel is reused without asking again, and anything else shows the dialog
		/// and stores its answer.
		/// </summary>
		protected ResultStatus handleIgnore(bool bIgnore, ref TaskDialogButtons dlgRes)
		{
			// all subareas && all selected == BrxUiManager::showTaskDialog
			// !allSubareas && all selected == BrxUiManager::showTaskDialog
			// allSubareas && !all selected == BrxUiManager::showTaskDialog
			// !allSubareas && !all selected == "simple" celledit etc

			var pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (null == pResourceManager)
			{
				return ResultStatus.kFail;
			}

			var pFloorLayerData = mParentData as BrxFloorLayerData;
			if (null == pFloorLayerData)
			{
				return ResultStatus.kFail;
			}

			// check all floorlayers
			var pFloorData = pFloorLayerData.ParentData as BrxFloorData;
			if (null == pFloorData)
			{
				return ResultStatus.kFail;
			}

			int nQuantityType = -1;
			// The pFloorLayerData variable is reused below as the loop variable for every layer of
			// the floor, so it no longer points to this subarea's own layer after the scan.
			BrxIntArray pElementIds = null;
			BrxIntArray qId = null;
			BrxQuantityDataArray pFloorLayersForFloor = null;
			BrxQuantityDataArray pSubareasForFloorLayer = null;

			var eStatus = this.getFieldValue((int)EFields.kQuantityType, ref nQuantityType);
			// add #2134 do not process if occurence
			if (nQuantityType == kQuantityTypeOccurence)
			{
				return ResultStatus.kOk;
			}

			// get sign of slabs for specific floor
			eStatus = pFloorData.getFieldValue((int)BrxFloorData.EFields.kLayers, ref pFloorLayersForFloor);
			// A floor with a single layer has no other layer to share an id with, so the status of
			// the layers read is returned.
			if (null != pFloorLayersForFloor && pFloorLayersForFloor.size() <= 1)
			{
				return eStatus;
			}
			int nQuantityId = 0;
			eStatus = this.getFieldValue((int)EFields.kQuantityId, ref pElementIds);
			if (null == pElementIds)
			{
				return ResultStatus.kFail;
			}
			// Each layer counts at most once: the inner loop stops at the first subarea with a
			// matching quantity id, and the outer loop stops when the count passes 1. Example:
			// three layers with matches in the first two give nQuantityId 2 and lead to the
			// dialog; a match in one layer only gives 1 and no dialog. A subarea whose quantity id
			// can't be read fails the whole call.
			for (int i = 0, size = pFloorLayersForFloor.size(); i < size; ++i)
			{
				pFloorLayerData = pFloorLayersForFloor.getAt(i) as BrxFloorLayerData;
				if (null != pFloorLayerData)
				{
					eStatus = pFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kSubareas, ref pSubareasForFloorLayer);
					if (null != pSubareasForFloorLayer)
					{
						for (int j = 0, jj = pSubareasForFloorLayer.size(); j < jj; ++j)
						{
							var pFloorLayerSubareaData = pSubareasForFloorLayer.getAt(j) as BrxFloorLayerSubareaData;
							if (null != pFloorLayerSubareaData)
							{
								eStatus = pFloorLayerSubareaData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kQuantityId, ref qId);
								if (null == qId)
								{
									return ResultStatus.kFail;
								}
								// Quantity ids are matched by the text of the two arrays, not
								// element by element.
								if (string.Compare(pElementIds.ToString(), qId.ToString()) == 0)
								{
									++nQuantityId;
									break;
								}
							}
						}
						if (nQuantityId > 1)
						{
							break;
						}
					}
				}
			}
			if (nQuantityId <= 1)
			{
				return eStatus;
			}

			var eLastDlgRes = dlgRes;
			// An answer already given is kept. Only kNone or another value shows a dialog, with
			// the ignore texts or the consider texts chosen by bIgnore.
			switch (eLastDlgRes)
			{
				case TaskDialogButtons.kYes:
					break;
				case TaskDialogButtons.kNo:
					break;
				case TaskDialogButtons.kCancel:
					break;
				default:
					{
						dlgRes = TaskDialogButtons.kNone;
						if (bIgnore)
						{
							dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(),
								pResourceManager.getString("TaskDialog_Title_IgnoreSubarea"),
								pResourceManager.getString("TaskDialog_IgnoreSubarea_MainInstructions"),
									null,
									TaskDialogButtons.kNo,
									pResourceManager.getString("TaskDialog_IgnoreSubareaAllComponents"),
									pResourceManager.getString("TaskDialog_IgnoreSubareaAllComponentsDetailed"),
									pResourceManager.getString("TaskDialog_IgnoreSubareaThisComponent"),
									pResourceManager.getString("TaskDialog_IgnoreSubareaThisComponentDetailed"),
									null,
									null,
									null,
									null,
								TaskDialogButtons.kCancel
								);
						}
						else
						{
							dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(),
								pResourceManager.getString("TaskDialog_Title_ConsiderSubarea"),
								pResourceManager.getString("TaskDialog_ConsiderSubarea_MainInstructions"),
									null,
									TaskDialogButtons.kNo,
									pResourceManager.getString("TaskDialog_ConsiderSubareaAllComponents"),
									pResourceManager.getString("TaskDialog_ConsiderSubareaAllComponentsDetailed"),
									pResourceManager.getString("TaskDialog_ConsiderSubareaThisComponent"),
									pResourceManager.getString("TaskDialog_ConsiderSubareaThisComponentDetailed"),
									null,
									null,
									null,
									null,
								TaskDialogButtons.kCancel
								);
						}
					}
					break;
			}

			// Only kYes changes other subareas. The same scan runs again, and in each layer the
			// first subarea with a matching quantity id gets kIgnore set to bIgnore, and the
			// ignore field is added to its ModifiedFields. kNo leaves them untouched, and
			// onPropertyModified then passes the edited row to the base handler alone.
			if (TaskDialogButtons.kYes == dlgRes)
			{
				// not yet but user said yes - update all other components
				eStatus = this.getFieldValue((int)EFields.kQuantityId, ref pElementIds);
				if (null == pElementIds)
				{
					return ResultStatus.kFail;
				}

				for (int i = 0, size = pFloorLayersForFloor.size(); i < size; ++i)
				{
					pFloorLayerData = pFloorLayersForFloor.getAt(i) as BrxFloorLayerData;
					if (null != pFloorLayerData)
					{
						eStatus = pFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kSubareas, ref pSubareasForFloorLayer);
						if (null != pSubareasForFloorLayer)
						{
							for (int j = 0, jj = pSubareasForFloorLayer.size(); j < jj; ++j)
							{
								var pFloorLayerSubareaData = pSubareasForFloorLayer.getAt(j) as BrxFloorLayerSubareaData;
								if (null != pFloorLayerSubareaData)
								{
									eStatus = pFloorLayerSubareaData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kQuantityId, ref qId);
									if (null == qId)
									{
										return ResultStatus.kFail;
									}
									if (string.Compare(pElementIds.ToString(), qId.ToString()) == 0)
									{
										// setfieldvalue
										pFloorLayerSubareaData.setFieldValue((int)BrxFloorLayerSubareaData.EFields.kIgnore, bIgnore);
										pFloorLayerSubareaData.ModifiedFields.addSorted((int)Fields.kBbiFloorLayerSubareaIgnore);
										break;
									}
								}
							}
						}
					}
				}
			}

			// The status of the last field read is returned; the dialog answer itself is reported
			// only through dlgRes.
			return eStatus;
		}
	}
}
