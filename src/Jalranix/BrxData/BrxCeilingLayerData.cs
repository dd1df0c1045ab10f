/*
 * Holds the quantity data of one ceiling layer: its index, whether it comes from the original part
 * or is in-place, its material function and part construction text, and the id of the original
 * part element. The layer's subareas are BrxCeilingLayerSubareaData entries in the kSubareas
 * field, and copyFrom, update and addSubareaNumerical point each entry's ParentData back at this
 * layer. The owning ceiling is reached through the parent data as BrxCeilingData and supplies the
 * element, the element ids and, through its own parent, the building that hands out new data ids.
 * registerFields defines the field group whose DataIndex values are the EFields members, so
 * getFieldValue calls by EFields index read those fields. highlight turns the subareas into faces,
 * a solid or curves, depending on the highlight method, and then passes the subareas and the
 * parent ceiling on to the highlight context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;


namespace Jalranix.BrxData
{
	// BrxCeilingLayerData
	[Guid("DDCAB93E-4BB6-40C8-9FD8-D89BA0F8BC8A")]
	public class BrxCeilingLayerData : BrxQuantityElementBaseData
	{
		#region Fields

		/// <summary>
		/// Number shown in the layer name and returned as the data id in context 2; -1 until a
		/// caller sets it.
		/// </summary>
		protected int mnLayerIndex;
		/// <summary>
		/// When true, getLayerName uses the core-layer label and the part construction text, and
		/// element highlighting adds mOriginalPartElement instead of the parent ceiling's element.
		/// </summary>
		protected bool mbIsFromOriginalPart;
		/// <summary>
		/// In-place flag: selects the in-place label, drops the function suffix from the layer
		/// name, and makes face highlighting merge loops only into matching slice faces.
		/// </summary>
		protected bool mbIsInPlace;
		/// <summary>
		/// A MaterialFunctionAssignment value stored as a byte; it is cast back for text conversion
		/// and compared as a number when sorting.
		/// </summary>
		protected byte mLayerFunction;
		/// <summary>
		/// Part construction text; getLayerName treats null as an empty string, and
		/// getGeneralFieldValueExt falls back to the material function when it is null or empty.
		/// </summary>
		protected string msPartConstruction;
		/// <summary>
		/// The reference never changes after construction: copyFrom retargets it with setElement,
		/// and Dispose releases it.
		/// </summary>
		protected readonly BrxElementId mOriginalPartElement;

		#endregion

		#region Constructors

		/// <summary>
		/// Defaults: index -1, both flags false, function Other, no part construction and a new
		/// element id object.
		/// </summary>
		public BrxCeilingLayerData()
		{
			mnLayerIndex = -1;
			mbIsFromOriginalPart = false;
			mbIsInPlace = false;
			mLayerFunction = (byte)MaterialFunctionAssignment.Other;
			msPartConstruction = null;
			mOriginalPartElement = new BrxElementId();
		}

		#endregion

		#region Methods

		public int LayerIndex
		{
			get { return mnLayerIndex; }
			set { mnLayerIndex = value; }
		}

		public bool IsFromOriginalPart
		{
			get { return mbIsFromOriginalPart; }
			set { mbIsFromOriginalPart = value; }
		}

		public bool IsInPlace
		{
			get { return mbIsInPlace; }
			set { mbIsInPlace = value; }
		}

		public byte LayerFunction
		{
			get { return mLayerFunction; }
			set { mLayerFunction = value; }
		}

		public String PartConstruction
		{
			get {  return msPartConstruction; }
			set { msPartConstruction = value; }
		}

		public BrxElementId OriginalPartElement
		{
			get { return mOriginalPartElement; }
		}

		/// <summary>
		/// On the disposing path the base is disposed first, and the finally block still disposes
		/// the owned element id if the base throws; the finalizer path only calls the base and
		/// leaves the element id alone.
		/// </summary>
		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					mOriginalPartElement.Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Runs the base first and stops on any failure; then writes the layer name, with its
		/// function, into the element column of the ceiling field group and adds the hidden
		/// columns. val is disposed in the finally block on every return path after it is created.
		/// </summary>
		override public ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			BrxPropertyParameters val = null;
			ResultStatus status = base.setDataToDialog(context);
			if (status != ResultStatus.kOk)
				return status;
			try
			{
				val = new BrxPropertyParameters();
				if (val == null || context == null || context.Properties == null)
				{
					return ResultStatus.kInvalidInput;
				}
				if (BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi)==null)
				{
					return ResultStatus.kInvalidInput;
				}

				BrxPropertyArray groupArray = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiCeiling");
				if (groupArray != null)
				{
					// Passing true appends the function or the part construction, e.g. "<skin
					// label> 2: <function text>"; the element argument is null here.
					string sValue = getLayerName(null,true);
					val.setStringValue(sValue, false, true, false);

					BrxPropertyBase colArrayBase = groupArray.get(BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi).getString("FieldElement")) as BrxPropertyBase;
					if (colArrayBase != null)
					{
						// Makes the last row of the element column current before the value is
						// written; with three values in the column, row index 2 becomes current.
						context.Properties.setCurrentRowByIndex(colArrayBase.Values.size() - 1);
					}

					//set the value
					status = BrxPropertyBase.setPropertyValue(BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi).getString("FieldElement"), groupArray, val);
				}

				//add invisible columns
				BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData(true, false, false, true, true);
				// Uses the same column flags as createProperties, so the hidden columns filled
				// here match the ones created there.
				addInvisiblePropertiesToDialog("FieldGroupBbiCeiling", context, invisibleColumns);


				return status;
			}
			finally
			{
				val.Dispose();
			}
		}

		/// <summary>
		/// Checks context, properties and grid before the base runs, so the base never sees a
		/// missing grid; after the base succeeds, the hidden columns of the ceiling group are
		/// created.
		/// </summary>
		override public ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null)
				return ResultStatus.kInvalidInput;
			if (context.Properties == null)
				return ResultStatus.kInvalidInput;
			if (context.Properties.DataGridView == null)
				return ResultStatus.kInvalidInput;

			ResultStatus status = base.createProperties(context);
			if (status != ResultStatus.kOk)
				return status;

			// create invisible data
			BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData(true, false, false, true, true);
			createInvisiblePropertiesToDialog("FieldGroupBbiCeiling", context, invisibleColumns);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// In any context other than sorting, only the base result is returned. When sorting, the
		/// two layers are checked in turn by surface, volume, side area, circumference, ignore
		/// flag, quantity type, layer name without function, function, material name, subarea count
		/// and each subarea pair. The first field that differs returns the base result. If every
		/// check passes, 0 is returned, so two layers with equal quantities and subareas sort as
		/// equal whatever the base says.
		/// </summary>
		override public int CompareTo(object obj, int context)
		{
			int nCompareResult = base.CompareTo(obj, context);

			if (context != (int)QuantityDataContextTypes.kSorting)
				return nCompareResult;

			BrxCeilingLayerData otherCeilingLayerData = obj as BrxCeilingLayerData;
			if (otherCeilingLayerData == null)
				return nCompareResult;

			// These locals are reused for both layers at each step, and each getFieldValue call
			// overwrites the previous value.
			double dFieldValue = 0, dOtherFieldValue = 0;
			ElementId fieldValue = null;
			BrxQuantityDataArray fieldValues = null;
			BrxQuantityDataArray otherFieldValues = null;

			getFieldValue((int)BrxCeilingLayerData.EFields.kSurface, ref dFieldValue);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kSurface, ref dOtherFieldValue);
			if (Jalranix.BrxUtils.BrxUtilDb.compare(dFieldValue, dOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;

			getFieldValue((int)BrxCeilingLayerData.EFields.kVolume, ref dFieldValue);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kVolume, ref dOtherFieldValue);
			if (Jalranix.BrxUtils.BrxUtilDb.compare(dFieldValue, dOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;

			getFieldValue((int)BrxCeilingLayerData.EFields.kSideArea, ref dFieldValue);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kSideArea, ref dOtherFieldValue);
			if (Jalranix.BrxUtils.BrxUtilDb.compare(dFieldValue, dOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;

			getFieldValue((int)BrxCeilingLayerData.EFields.kCircumference, ref dFieldValue);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kCircumference, ref dOtherFieldValue);
			if (Jalranix.BrxUtils.BrxUtilDb.compare(dFieldValue, dOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;

			bool bFieldValue = false, bOtherFieldValue = false;
			getFieldValue((int)BrxCeilingLayerData.EFields.kIgnore, ref bFieldValue);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kIgnore, ref bOtherFieldValue);
			// The flags are mapped to 1 and 0 so that the numeric compare can be used.
			if (Jalranix.BrxUtils.BrxUtilDb.compare(bFieldValue ? 1 : 0, bOtherFieldValue ? 1 : 0) != CompareStatus.kEquals)
				return nCompareResult;

			int nFieldValue = 0, nOtherFieldValue = 0;
			getFieldValue((int)BrxCeilingLayerData.EFields.kQuantityType, ref nFieldValue);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kQuantityType, ref nOtherFieldValue);
			if (Jalranix.BrxUtils.BrxUtilDb.compare(nFieldValue, nOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;			
			
			string sFieldValue, sOtherFieldValue;
			// Without the function suffix, only the label and the index are compared, e.g. "<skin
			// label> 1" against "<skin label> 2".
			sFieldValue = getLayerName(null, false);
			sOtherFieldValue = otherCeilingLayerData.getLayerName(null, false);
			if (Jalranix.BrxUtils.BrxUtilDb.compare(sFieldValue, sOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;

			if (Jalranix.BrxUtils.BrxUtilDb.compare(mLayerFunction, otherCeilingLayerData.mLayerFunction) != CompareStatus.kEquals)
				return nCompareResult;

			// Materials are compared by element name; an id that resolves to no element gives an
			// empty name, so two layers without a resolvable material match at this step.
			getFieldValue((int)BrxCeilingLayerData.EFields.kMaterial, ref fieldValue);
			BrxElementId elementId = new BrxElementId(fieldValue);
			Element element = elementId.getElement();
			if (element != null)
				sFieldValue = element.Name;
			else
				sFieldValue = String.Empty;
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kMaterial, ref fieldValue);
			elementId = new BrxElementId(fieldValue);
			element = elementId.getElement();
			if (element != null)
				sOtherFieldValue = element.Name;
			else
				sOtherFieldValue = String.Empty;
			if (Jalranix.BrxUtils.BrxUtilDb.compare(sFieldValue, sOtherFieldValue) != CompareStatus.kEquals)
				return nCompareResult;
			
			getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref fieldValues);
			otherCeilingLayerData.getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref otherFieldValues);
			// If either layer has no subarea array, -1 is returned instead of the base result.
			if (fieldValues == null)
				return -1;
			if (otherFieldValues == null)
				return -1;
			// The counts must match before the entries are compared pair by pair by position, so
			// the order of subareas matters.
			if (Jalranix.BrxUtils.BrxUtilDb.compare(fieldValues.size(), otherFieldValues.size()) != CompareStatus.kEquals)
				return nCompareResult;

			int nIndex = 0;
			for(; nIndex < fieldValues.size(); nIndex++)
			{
				// An entry that is not a ceiling layer subarea, on either side, is skipped and
				// counts as equal.
				BrxCeilingLayerSubareaData currentSubareaData = fieldValues.getAt(nIndex) as BrxCeilingLayerSubareaData;
				if (currentSubareaData == null)
					continue;
				BrxCeilingLayerSubareaData otherSubareaData = otherFieldValues.getAt(nIndex) as BrxCeilingLayerSubareaData;
				if (otherSubareaData == null)
					continue;

				if (currentSubareaData.CompareTo(otherSubareaData, (int)QuantityDataContextTypes.kSorting) != 0)
					return nCompareResult;
			}

			return 0;
		}

		override public object createNew(NewDataType newDataType)
		{
			// A new instance is a plain new object. Every other kind is created by the standard
			// manager, so the type that fits the active standard is used. null is returned if no
			// manager is set or the result is not a ceiling layer.
			if (newDataType == NewDataType.kNewInstance)
			{
				return new BrxCeilingLayerData();
			}

			else
			{
				BrxIData data = null;

				// get data from the BuildingBook standard manager
				BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
				if (standardManager == null)
				{
					BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxCeilingLayerData"));
					return null;
				}

				// The manager fills data by ref with whatever type it creates for the current
				// standard; the cast below keeps only a ceiling layer.
				standardManager.createData(ref data, DataType.kBbiCompoundCeilingLayerData);
				//get a ceilingLayerData
				BrxCeilingLayerData ceilingLayerData = data as BrxCeilingLayerData;
				if (ceilingLayerData == null)
				{
					BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxCeilingLayerData"));
					return null;
				}

				return ceilingLayerData;
			}
		}

		/// <summary>
		/// The base copy runs first and the layer fields are copied only when the source is a
		/// ceiling layer. The element id object keeps its identity and only its target changes.
		/// </summary>
		override public void copyFrom(object obj, int context)
		{
			// get the other data
			BrxCeilingLayerData otherCeilingLayerData = obj as BrxCeilingLayerData;

			base.copyFrom(obj, context);
			if (otherCeilingLayerData != null)
			{
				mnLayerIndex = otherCeilingLayerData.mnLayerIndex;
				mbIsFromOriginalPart = otherCeilingLayerData.mbIsFromOriginalPart;
				mbIsInPlace = otherCeilingLayerData.mbIsInPlace;
				mLayerFunction = otherCeilingLayerData.mLayerFunction;
				msPartConstruction = otherCeilingLayerData.msPartConstruction;
				mOriginalPartElement.setElement(otherCeilingLayerData.mOriginalPartElement);

				// Every subarea this layer now holds is pointed back at this layer, so none of
				// them keeps the source layer as its parent.
				BrxQuantityDataArray fieldValues = null;
				getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref fieldValues);
				if (fieldValues != null)
				{
					for (int i = 0, nSize = fieldValues.size(); i < nSize; i++)
					{
						BrxCeilingLayerSubareaData currentSubareaData = fieldValues.getAt(i) as BrxCeilingLayerSubareaData;
						if (currentSubareaData != null)
							currentSubareaData.ParentData = this;
					}
				}
			}
		}

		override public object getDataId(int context)
		{
			// In context 2 (model elements) the id is the layer index, which is -1 until set. In every other
			// context it is the data id.
			if (context == 2)
			{
				return mnLayerIndex;
			}
			return mnId;
		}

		/// <summary>
		/// Anything other than a BrxHighlightContext is rejected. The steps run in a fixed order:
		/// an optional counting pass that returns early, then geometry for the current method, then
		/// isolation, then the base call. tmpCurveArray is reused for every side-area face and is
		/// disposed in the finally block.
		/// </summary>
		override public ResultStatus highlight(object obj)
		{
			BrxHighlightContext highlightContext = obj as BrxHighlightContext;
			if (highlightContext == null)
				return ResultStatus.kInvalidInput;
			
			CurveArray tmpCurveArray = new CurveArray();
			try
			{
				// Cleared only by the element method, which adds the element ids itself; every
				// other path ends in the base highlight.
				bool bCallBaseHighlight = true;

				// The counting pass only adds to TotalCountOfFacesForHighlight and returns after
				// the base call, without building geometry. For example, side area with subareas
				// that have 2 and 3 side faces adds 5; circumference adds 1 for each subarea whose
				// grid lines are not empty.
				if (highlightContext.CountFacesForHighlightEnabled)
				{
					//get count of all entities
					if (highlightContext.HighlightMethod == HighlightMethod.kSideArea)
					{
						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						if (totalQuantityDataArray != null)
						{
							for (int nIndex = 0, nCount = totalQuantityDataArray.size(); nIndex < nCount; nIndex++)
							{
								BrxCeilingLayerSubareaData ceilingLayerSubareaData = totalQuantityDataArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
								if (ceilingLayerSubareaData == null)
									continue;

								highlightContext.TotalCountOfFacesForHighlight += ceilingLayerSubareaData.FacesSideArea.Count;
							}
						}
					}

					else if (highlightContext.HighlightMethod == HighlightMethod.kCircumference)
					{
						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						if (totalQuantityDataArray != null)
						{
							for (int nIndex = 0, nCount = totalQuantityDataArray.size(); nIndex < nCount; nIndex++)
							{
								BrxCeilingLayerSubareaData ceilingLayerSubareaData = totalQuantityDataArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
								if (ceilingLayerSubareaData == null)
									continue;
								if (ceilingLayerSubareaData.FaceCircumference.GridLines != null &&
									ceilingLayerSubareaData.FaceCircumference.GridLines.Size > 0)
								{
									highlightContext.TotalCountOfFacesForHighlight++;
								}
							}
						}
					}
					base.highlight(obj);
					return ResultStatus.kOk;
				}

				//show or not the elements
				if (highlightContext.HighlightElements)
				{
					// True only when the current standard is kDeu; then each subarea's hatch line
					// or override flag also decides whether that subarea is drawn.
					bool shouldPutSolidsAsFaces = false;
					BrxBuildingBookOptionsData buildingBookOptionsData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
					if (buildingBookOptionsData != null)
					{
						shouldPutSolidsAsFaces = buildingBookOptionsData.CurrentStandard == (int)BuildingBookStandard.kDeu;
					}

					// An original-part layer adds its own part element; any other layer adds its
					// parent ceiling's element id.
					if (highlightContext.HighlightMethod == HighlightMethod.kElement)
					{
						bCallBaseHighlight = false;
						if (mbIsFromOriginalPart)
							highlightContext.ElementIds.add(mOriginalPartElement.ElementId);
						else
						{
							BrxCeilingData ceilingElementData = mParentData as BrxCeilingData;
							if (ceilingElementData != null)
								highlightContext.ElementIds.add(ceilingElementData.ElementId.ElementId);
						}
					}
					else if (highlightContext.HighlightMethod == HighlightMethod.kFaces)
					{
						// Rebuilds Faces from the first subarea's faces and adds to them the loops
						// of every other subarea that is drawn.
						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						if (totalQuantityDataArray != null)
						{
							// Runs only when there are subareas and Faces is null, empty, or does
							// not start with a kElementSliceNoSubtract face; otherwise the
							// existing faces stay as they are.
							if (totalQuantityDataArray.size() > 0 &&
								(Faces == null || Faces.Count == 0 || Faces[0].Info != (int)EFaceType.kElementSliceNoSubtract))
							{
								if (Faces == null)
									Faces = new BrxFaceDataArray();

								// Index 0 supplies the base faces; the loop below starts at 1, so
								// the first subarea never adds loops to itself.
								BrxCeilingLayerSubareaData wallLayerSubareaData = totalQuantityDataArray.getAt(0) as BrxCeilingLayerSubareaData;
								Faces.Clear();
								if (wallLayerSubareaData.Faces != null)
									Faces.copyFrom(wallLayerSubareaData.Faces);
								bool isInPlace = IsInPlace;

								bool bShouldUseContextOpenings = false;
								for (int nIndex = 1, nCount = totalQuantityDataArray.size() ; nIndex < nCount ; nIndex++)
								{
									wallLayerSubareaData = totalQuantityDataArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
									if (wallLayerSubareaData == null)
										continue;
									bool bIgnoreSubarea = false;
									//tag 4484095423841868, check if highlight is active
									bool highlight = true;
									// A subarea is used when it is not ignored and, under kDeu,
									// its hatch line flag is set; the flag defaults to true for
									// the other standards.
									wallLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kIgnore, ref bIgnoreSubarea);
									if (shouldPutSolidsAsFaces)
										wallLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kHatchLine, ref highlight);
									if (!bIgnoreSubarea && highlight && wallLayerSubareaData.Faces != null)
									{
										// Set as soon as one subarea contributes loops, which
										// triggers the overlap cutting after the loop.
										bShouldUseContextOpenings = true;
										
										// When the layer is not in-place, every loop of the
										// subarea's faces is appended to every kElementSlice face.
										if (!isInPlace)
										{
											foreach (BrxFaceData brxFaceData in Faces)
											{
												if (brxFaceData.Info == (int)EFaceType.kElementSlice)
												{
													foreach (BrxFaceData subareaFaceData in wallLayerSubareaData.Faces)
													{
														foreach (BrxLoop loop in subareaFaceData.Loops)
														{
															brxFaceData.Loops.Add(new BrxLoop(loop.CurveArray));
														}
													}
												}
											}
										}
										else
										{
											// When the layer is in-place, each subarea face adds
											// its loops only to the first kElementSlice face that
											// matches its line plane or arc.
											foreach (BrxFaceData faceData in wallLayerSubareaData.Faces)
											{
												using (BrxPlane origFacePlane = new BrxPlane())
												using (BrxPlane secondFacePlane = new BrxPlane())
												{
													bool bIsLineType = false;
													if(faceData.Curve != null &&
															faceData.Curve.GetType() == typeof(Line))
													{
														bIsLineType = true;
														// The plane normal is the line direction crossed
														// with the face normal, through the curve start;
														// e.g. direction (1,0,0) and normal (0,0,1) give
														// normal (0,-1,0).
														origFacePlane.set(((Line)faceData.Curve).Direction.CrossProduct(faceData.Normal),
															faceData.Curve.GetEndPoint(0));
													}
													bool bIsArcType = false;
													if (faceData.Curve != null &&
															faceData.Curve.GetType() == typeof(Arc))
													{
														bIsArcType = true;
													}
													Arc circleFace = null;
													if (bIsArcType)
													{
														circleFace = faceData.Curve as Arc;
													}
													// Indices of the slice faces that match; only the
													// first one is used.
													List<int> lsSuitableFaces = new List<int>();
													for(int counter = 0; counter < Faces.Count; counter++)
													{
														BrxFaceData face = Faces[counter];
														if (face.Info == (int)EFaceType.kElementSlice)
														{
															if (bIsLineType && face.Curve != null)
															{
																Line secondLine = face.Curve as Line;
																if (secondLine == null)
																	continue;
																secondFacePlane.set(secondLine.Direction.CrossProduct(face.Normal),
																	face.Curve.GetEndPoint(0));
																if (origFacePlane.IsEqualTo(secondFacePlane) == false)
																	continue;
															}
															//first we need to match the face normal, after that we need
															// to match the circle data (radius, center, normal)
															if(bIsArcType && face.Curve != null)
															{
																Arc circleSecondFace = face.Curve as Arc;
																// Arcs match only with equal radius and with normals
																// that are equal or exactly opposite; the center
																// offset is checked against the normal as well.
																if (circleSecondFace == null
																	|| BrxUtilDb.compare(circleFace.Radius, circleSecondFace.Radius) != Jalranix.BrxEnums.CompareStatus.kEquals
																	|| BrxUtil.compare(circleFace.Normal, circleSecondFace.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals &&
																		BrxUtil.compare(circleFace.Normal, -circleSecondFace.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals
																	|| BrxUtil.compare((circleFace.Center - circleSecondFace.Center).Normalize(), circleFace.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals &&
																		BrxUtil.compare((circleFace.Center - circleSecondFace.Center).Normalize(), circleFace.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals)
																	continue;
															}
															
															lsSuitableFaces.Add(counter);
														}
													}
													// If no slice face matches, the loops of this
													// subarea face are not added anywhere.
													if (lsSuitableFaces.Count > 0)
													{
														BrxFaceData suitableBrxFaceData = Faces[lsSuitableFaces[0]];

														foreach (BrxLoop loop in faceData.Loops)
														{
															suitableBrxFaceData.Loops.Add(new BrxLoop(loop.CurveArray));
														}
													}
												}
											}
										}
									}
								}
								// For each slice face, all its loops are collected into one
								// CurveArrArray and passed to
								// cutOverlapingSegmentsFromCurvesOfLoops; the array is disposed
								// even if the call throws.
								if (bShouldUseContextOpenings)
								{
									foreach (BrxFaceData innerFace in Faces)
									{
										if (innerFace.Info == (int)EFaceType.kElementSlice)
										{
											CurveArrArray innerLoopArr = new CurveArrArray();
											try
											{
												foreach (BrxLoop loop in innerFace.Loops)
													innerLoopArr.Append(loop.CurveArray);
												//cutOverlapingSegmentsFromCurvesOfLoops
												BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(innerLoopArr);
											}
											finally
											{
												innerLoopArr.Dispose();
											}
										}
									}
								}
							}
						}
					}

					else if(highlightContext.HighlightMethod == HighlightMethod.kSolids)
					{
						// Needs at least two subareas and a solid on the first one; a clone of
						// that first solid is the running result, and the solids of each later
						// subarea that is drawn are subtracted from it. With a single subarea,
						// Solids is left unchanged.
						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						if (totalQuantityDataArray != null)
						{
							if (totalQuantityDataArray.size() > 1)
							{
								BrxCeilingLayerSubareaData wallLayerSubareaData = totalQuantityDataArray.getAt(0) as BrxCeilingLayerSubareaData;
								if (wallLayerSubareaData.SolidSolids.Count > 0)
								{
									BrxSolid summarySolid = wallLayerSubareaData.SolidSolids[0].clone();
									for (int nIndex = 1, nCount = totalQuantityDataArray.size(); nIndex < nCount; nIndex++)
									{
										wallLayerSubareaData = totalQuantityDataArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
										if (wallLayerSubareaData == null)
											continue;
										bool bIgnoreSubarea = false;
										//tag 4484095423841868, check if highlight is active
										bool highlight = true;
										wallLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kIgnore, ref bIgnoreSubarea);
										if (shouldPutSolidsAsFaces)
											wallLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kOverride, ref highlight);
										if (!bIgnoreSubarea && highlight)
										{
											foreach (BrxSolid brxOpeningSolid in wallLayerSubareaData.SolidSolids)
												summarySolid.boolOper2(brxOpeningSolid, BrxBoolOperType.kBoolOperSubtract);
										}
									}
									Solids.Clear();
									Solids.setGeometry(summarySolid);
								}
							}
						}
					}

					else if (highlightContext.HighlightMethod == HighlightMethod.kSideArea)
					{
						// Each side face of a subarea that is drawn writes its hatch lines into
						// the shared tmpCurveArray, and these are added as entity curves before
						// the next face reuses the array.
						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						if (totalQuantityDataArray != null)
						{
							for (int nIndex = 0, nCount = totalQuantityDataArray.size(); nIndex < nCount; nIndex++)
							{
								BrxCeilingLayerSubareaData ceilingLayerSubareaData = totalQuantityDataArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
								if (ceilingLayerSubareaData == null)
									continue;
								bool bIgnoreSubarea = false;
								//tag 4484095423841868, check if highlight is active
								bool highlight = true;
								ceilingLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kIgnore, ref bIgnoreSubarea);
								if (shouldPutSolidsAsFaces)
									ceilingLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kOverride, ref highlight);
								if (!bIgnoreSubarea && highlight)
								{
									foreach (BrxFaceData brxSurfaceData in ceilingLayerSubareaData.FacesSideArea)
									{
										brxSurfaceData.generateHashLines(highlightContext, tmpCurveArray);
										highlightContext.addCurves(tmpCurveArray, (int)HighlightObjectType.eEntityCurve);
									}
								}
							}
						}
					}
					else if (highlightContext.HighlightMethod == HighlightMethod.kCircumference)
					{
						// The circumference grid lines of each subarea that is drawn are added
						// directly as entity curves.
						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						if (totalQuantityDataArray != null)
						{
							for (int nIndex = 0, nCount = totalQuantityDataArray.size(); nIndex < nCount; nIndex++)
							{
								BrxCeilingLayerSubareaData ceilingLayerSubareaData = totalQuantityDataArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
								if (ceilingLayerSubareaData == null)
									continue;
								bool bIgnoreSubarea = false;
								//tag 4484095423841868, check if highlight is active
								bool highlight = true;
								ceilingLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kIgnore, ref bIgnoreSubarea);
								if (shouldPutSolidsAsFaces)
									ceilingLayerSubareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kHatchLine, ref highlight);
								if (!bIgnoreSubarea && highlight)
								{
									// get the translated curve
									highlightContext.addCurves(ceilingLayerSubareaData.FaceCircumference.GridLines, true, (int)HighlightObjectType.eEntityCurve);
								}
							}
						}
					}

					// The subareas, and then the parent ceiling, are highlighted with the method
					// set to undefined and isolation off. The caller's method and isolation flag
					// are restored after each nested call, so this method returns with the context
					// settings it was given.
					if (highlightContext.HighlightMethod != HighlightMethod.kElement)
					{
						HighlightMethod currentHighlightMethod = highlightContext.HighlightMethod;
						highlightContext.HighlightMethod = HighlightMethod.kUndefined;

						bool bHighlightIsolate = highlightContext.IsolateElements;
						highlightContext.IsolateElements = false;

						BrxQuantityDataArray totalQuantityDataArray = null;
						getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

						highlightContext.highlightQuantityDataArray(totalQuantityDataArray, false, false);

						highlightContext.HighlightMethod = currentHighlightMethod;
						highlightContext.IsolateElements = bHighlightIsolate;

						// After the restore, this holds unless the caller's own method was
						// undefined.
						if (highlightContext.HighlightMethod != HighlightMethod.kUndefined)
						{
							BrxCeilingData ceilingData = mParentData as BrxCeilingData;
							if (ceilingData != null)
							{
								currentHighlightMethod = highlightContext.HighlightMethod;
								highlightContext.HighlightMethod = HighlightMethod.kUndefined;

								bHighlightIsolate = highlightContext.IsolateElements;
								highlightContext.IsolateElements = false;

								ceilingData.highlight(highlightContext);

								highlightContext.HighlightMethod = currentHighlightMethod;
								highlightContext.IsolateElements = bHighlightIsolate;
							}
						}
					}
				}

				// Isolated-area mode highlights the subareas with isolation requested, then
				// highlights the parent ceiling with HighlightElements switched off and restores
				// the flag afterwards.
				if (highlightContext.IsolateElements && highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kIsolatedAreas)
				{
					BrxQuantityDataArray totalQuantityDataArray = null;
					getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref totalQuantityDataArray);

					highlightContext.highlightQuantityDataArray(totalQuantityDataArray, true, false);

					BrxCeilingData ceilingData = mParentData as BrxCeilingData;
					if (ceilingData != null)
					{
						bool bHighlightElements = highlightContext.HighlightElements;
						highlightContext.HighlightElements = false;

						ceilingData.highlight(highlightContext);

						highlightContext.HighlightElements = bHighlightElements;
					}
				}

				if (bCallBaseHighlight)
					base.highlight(obj);

				return ResultStatus.kOk;
			}
			finally
			{
				tmpCurveArray.Dispose();
			}
		}

		/// <summary>
		/// The base runs first and a failure is returned as is. Only a volume or side area edit in
		/// a properties or multi-edit context recalculates the parent ceiling and refreshes that
		/// ceiling's row in the dialog; every other edit returns kOk with no further work.
		/// </summary>
		override public ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus status = base.onPropertyModified(propertyModified, context);
			if (status != ResultStatus.kOk)
				return status;

			if (context != null && propertyModified != null)
			{
				if (context.Type == PropertiesContextType.kProperties || context.Type == PropertiesContextType.kEventHandleMultiEdit)
				{
					if ((int)propertyModified.DataField == (int)Fields.kBbiCeilingLayerVolume ||
						(int)propertyModified.DataField == (int)Fields.kBbiCeilingLayerSideArea)
					{
						// if the dialog is multi-edit, get the data from dialog
						if (context.Type == PropertiesContextType.kEventHandleMultiEdit)
							getDataFromDialog(context);

						BrxCeilingData ceilingData = ParentData as BrxCeilingData;
						if (ceilingData != null)
						{
							// Recalculation runs on the parent ceiling, so its totals take in the
							// edited layer value before the dialog is refreshed.
							ceilingData.process(ProcessType.kCalculateFields, null);

							BrxPropertyArrayArray properties = context.Properties;
							if (properties == null)
								return ResultStatus.kInvalidInput;

							// save the current row
							int nCurrentRow = properties.CurrentRow;
							
							// The ceiling's row is found by the id it reports for the
							// kUpdateDataChange context.
							properties.setCurrentRowById(ceilingData.getDataId((int)NewDataAdditionalContext.kUpdateDataChange));
							
							// update the dialog
							context.Type = PropertiesContextType.kUpdateProperties;
							// context.Type stays kUpdateProperties after this method returns.
							ceilingData.setDataToDialog(context);
							
							// re-set the current row
							properties.setCurrentRowByIndex(nCurrentRow);						
						}
					}
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// A priority query is answered with the layer priority and nothing else. Any other call
		/// registers the eight layer fields under the international standard, from material through
		/// quantity type, and then the field definitions.
		/// </summary>
		override public void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
				registerContextData.Priority = BrxRegisterContextData.EPriority.kLayerData;
			else
			{
				Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
				if (configurationData != null)
				{
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerMaterial);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerSubareas);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerSurface);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerVolume);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerSideArea);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerCircumference);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerIgnore);
					configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayerQuantityType);
				}
				registerData(registerContextData, configurationData);

				registerFields();
			}
		}

		/// <summary>
		/// Each process type is handled on its own. kCalculateFields recalculates through the base.
		/// kGetDataByElementId marks the data as found before the base runs. kIsPositionedElement
		/// answers 1. A delete operation may report removal, and other operations go to the base.
		/// Any other type returns kOk without touching the base.
		/// </summary>
		override public ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			if (processType == ProcessType.kCalculateFields)
			{
				base.calculateAllFieldValues(null, null);
			}

			else if (processType == ProcessType.kGetDataByElementId)
			{
				context.FoundData = true;

				base.process(ProcessType.kGetDataByElementId, context);
			}

			else if (processType == ProcessType.kIsPositionedElement)
			{
				context.IntValue = 1;
				return ResultStatus.kOk;
			}
			else if (processType == ProcessType.kPerformOperationOnGivenElementId)
			{
				if (context.IntValue == (int)Operations.kDelete)
				{
					BrxCeilingData ceilingData = ParentData as BrxCeilingData;
					// kRemoved is returned when a parent ceiling exists and its element no longer
					// resolves or it is no longer valid; with no parent ceiling, or with a live
					// and valid one, the result is kOk.
					if (
						ceilingData != null && !
						(
							ceilingData.ElementId.getElement() != null && ceilingData.IsValid
						)
						)
					{
						return ResultStatus.kRemoved;
					}
				}
				else
				{
					return base.process(ProcessType.kPerformOperationOnGivenElementId, context);
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Used by the cache lookup in createInstance and by the standard manager in createNew.
		/// </summary>
		override public Jalranix.BrxEnums.DataType getDataType()
		{
			return DataType.kBbiCompoundCeilingLayerData;
		}

		/// <summary>
		/// For part construction, stored text wins; otherwise the layer function is converted to
		/// text using the parent ceiling's element, and sValue stays empty when neither is
		/// available. kNotSet is returned in every case, and sValue carries the result.
		/// </summary>
		override public ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			if (nIndex == (int)GeneralFields.kPartConstruction)
			{
				sValue = "";
				if (!String.IsNullOrEmpty(PartConstruction))
				{
					sValue = PartConstruction;
				}
				else
				{
					BrxCeilingData ceilingData = mParentData as BrxCeilingData;
					if (ceilingData != null)
					{
						Element ceilingElement = ceilingData.ElementId.getElement();
						if (ceilingElement != null)
						{
							BrxUtil.convertMaterialFunctionToString(ceilingElement, (MaterialFunctionAssignment)LayerFunction, ref sValue);
						}
					}
				}
			}

			return (ResultStatus.kNotSet);
		}

		/// <summary>
		/// The general sub-data array is the subareas field.
		/// </summary>
		override public ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
		{
			if (nIndex == (int)GeneralFields.kSubDataArray)
			{
				return getFieldValueExt((int)BrxCeilingLayerData.EFields.kSubareas, ref arr);
			}

			return (ResultStatus.kNotSet);
		}

		/// <summary>
		/// Maps each general quantity index to the layer field of the same quantity; any other
		/// index gives kNotSet without touching dValue.
		/// </summary>
		override public ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (nIndex == (int)GeneralFields.kSurface)
			{
				return getFieldValueExt((int)EFields.kSurface, ref dValue);
			}
			else if (nIndex == (int)GeneralFields.kVolume)
			{
				return getFieldValueExt((int)EFields.kVolume, ref dValue);
			}
			else if (nIndex == (int)GeneralFields.kSideArea)
			{
				return getFieldValueExt((int)EFields.kSideArea, ref dValue);
			}
			else if (nIndex == (int)GeneralFields.kCircumference)
			{
				return getFieldValueExt((int)EFields.kCircumference, ref dValue);
			}

			return (ResultStatus.kNotSet);
		}

		/// <summary>
		/// The enable flag is true only with more than one subarea: two subareas give true, one
		/// gives false, and a missing array gives false with kInvalidInput.
		/// </summary>
		override public ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			if (nIndex == (int)GeneralFields.kIgnore)
			{
				return getFieldValueExt((int)EFields.kIgnore, ref bValue);
			}
			else if (nIndex == (int)GeneralFields.kEnableHallucalc)
			{
				bValue = false;
				BrxQuantityDataArray fieldValues = null;
				getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref fieldValues);
				if (fieldValues == null)
					return ResultStatus.kInvalidInput;

				bValue = fieldValues.size() > 1;
				return ResultStatus.kOk;
			}

			return (ResultStatus.kNotSet);
		}

		#region MEMBERS

		/// <summary>
		/// Both out values are cleared first, so every early return leaves them null. It needs a
		/// parent ceiling with element ids, a building above that ceiling and a subarea array. The
		/// new user-defined subarea gets the next building data id, the first free user-area name
		/// and zeroed quantities, and it is appended to the subareas.
		/// </summary>
		public ResultStatus addSubareaNumerical(ref BrxCeilingLayerSubareaData wallLayerSubareaData, ref BrxBbiQuantityIdData quantityIdData)
		{
			Level level = null;
			BrxQuantityDataArray fieldValues = null;
			BrxIntArray elementIds = null;

			wallLayerSubareaData = null;
			quantityIdData = null;

			BrxCeilingData ceilingData = mParentData as BrxCeilingData;
			if (ceilingData == null)
				return ResultStatus.kInvalidInput;

			ceilingData.getFieldValue((int)BrxCeilingData.EFields.kElementIds, ref elementIds);
			if (elementIds == null)
				return ResultStatus.kInvalidInput;
			BrxBuildingData buildingData = ceilingData.ParentData as BrxBuildingData;
			if (buildingData == null)
				return ResultStatus.kInvalidInput;

			// get the subareas array
			ResultStatus eStatus = getFieldValue((int)EFields.kSubareas, ref fieldValues);
			if (fieldValues == null)
				return ResultStatus.kInvalidInput;


			// set this as the parent to the new instance
			BrxCeilingLayerSubareaData newWallLayerSubareaData = BrxCeilingLayerSubareaData.createInstance();
			wallLayerSubareaData = newWallLayerSubareaData;
			if (newWallLayerSubareaData == null)
				return ResultStatus.kInvalidInput;

			newWallLayerSubareaData.ParentData = this;

			if (wallLayerSubareaData == null)
				return ResultStatus.kInvalidInput;

			// generate id for the new data
			wallLayerSubareaData.Id = buildingData.NextDataID;

			string sName = getUserAreaName(fieldValues);
	
			// set the default values

			BrxIntArray qIds = new BrxIntArray();
			// Stays -1 when the ceiling element does not resolve or no quantity id is created.
			// Without an element, eStatus still holds the subarea lookup status, but
			// quantityIdData is still null, so -1 is kept.
			int nQantityId = -1;

			// get the element id
			Element element = ceilingData.ElementId.getElement();

			// get the level of the ceiling
			if (element != null)
			{
				level = null;
				BrxUtil.getLevel(element, ref level);

				// create new quantity id
				eStatus = BrxBbiQuantityIdManager.instance().createQuantityId(element, level, ref quantityIdData);
			}

			// get the quantity id
			if (eStatus == ResultStatus.kOk)
			{
				BrxBbiQuantityIdData bbiQuantityIdData = quantityIdData;
				if (bbiQuantityIdData != null)
				{
					nQantityId = bbiQuantityIdData.Id;
				}
			}

			qIds.Add(nQantityId);

			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kFormat, 1);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kName, sName);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kIgnore, false);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kSurface, (double)0);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kGrossSurface, (double)0);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kVolume, (double)0);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kWeight, (double)0);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kLength, (double)0);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityId, qIds);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kIgnore, false);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityType, (int)QuantityType.eUserDefined);
			wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityId, elementIds);
			// Under kDeu, hatch line and override are set, and highlight reads exactly these
			// flags, so the new subarea is drawn by default.
			if (BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard == (int)BuildingBookStandard.kDeu)
			{
				wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kHatchLine, true);
				wallLayerSubareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kOverride, true);
			}
			//add the value
			fieldValues.add(wallLayerSubareaData);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Registers one field group and eight field definitions. Their DataIndex values are the
		/// EFields members, and their UI positions are 4 to 9, 12 and 13. Only the status of the
		/// last add is returned, and a failed group or field add does not stop the rest.
		/// </summary>
		public static ResultStatus registerFields()
		{
			ResultStatus eStatus = ResultStatus.kOk;

			BrxFieldsManager fm = BrxFieldsManager.instance();

			BrxFieldDefinitionData fieldDefinitionData;
			BrxFieldDefinitionDataInteger fieldDefinitionDataInteger;
			BrxFieldDefinitionDataElementId fieldDefinitionDataElementId;
			BrxFieldDefinitionDataBoolean fieldDefinitionDataBoolean;
			BrxFieldDefinitionGroupData groupFieldDefinitionData;
			BrxFieldDefinitionQuantityDataArray fieldDefinitionDataQuantityArray;
			// Text shown for volume, side area and circumference when their value is not set.
			BrxStringResource stErrorNotAvailable = new BrxStringResource();
			if(stErrorNotAvailable == null)
				return ResultStatus.kInvalidInput;
			stErrorNotAvailable.set("StrValueNotAvailable", true, Modules.kBaseUi, Culture.kInvalid);


			BrxFieldCalculationData cdArea;
			BrxFieldCalculationData cdVolume;
			BrxFieldCalculationData cdSideArea;
			BrxFieldCalculationData cdCircumference;

			// Supplies the enum items for the quantity type column.
			BrxBuildingPartTypeEnumHandleData quantityTypeEnumHandleData = new BrxBuildingPartTypeEnumHandleData();

			if (fm == null)
				return ResultStatus.kInvalidInput;

			// add the group data
			groupFieldDefinitionData = new BrxFieldDefinitionGroupData();
			if (groupFieldDefinitionData != null)
			{
				groupFieldDefinitionData.Name.set("FieldGroupBbiCeilingLayer", false,	Modules.kNone, Culture.kInvalid);
				groupFieldDefinitionData.Index = 1;
				groupFieldDefinitionData.TreeLevels = 1;

				eStatus = fm.addFieldDefinitionGroup(FieldGroups.kBbiCompoundCeilingLayer, DataType.kBbiCompoundCeilingLayerData, groupFieldDefinitionData);

				// add the field definitions to the group

				// material

				fieldDefinitionDataElementId = new BrxFieldDefinitionDataElementId();
				if (fieldDefinitionDataElementId != null)
				{
					fieldDefinitionDataElementId.Name.set("FieldMaterial", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionDataElementId.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionDataElementId.UiIndex = 4;
					fieldDefinitionDataElementId.DataIndex = (int)EFields.kMaterial;
					fieldDefinitionDataElementId.UiEditable = true;
					fieldDefinitionDataElementId.UiReadOnly = true;
					fieldDefinitionDataElementId.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;

					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerMaterial, fieldDefinitionDataElementId);
				}

				// subareas

				fieldDefinitionDataQuantityArray = new BrxFieldDefinitionQuantityDataArray();
				if (fieldDefinitionDataQuantityArray != null)
				{
					fieldDefinitionDataQuantityArray.Name.set("FieldSubareas", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionDataQuantityArray.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionDataQuantityArray.UiIndex = 5;
					fieldDefinitionDataQuantityArray.DataIndex = (int)EFields.kSubareas;
					fieldDefinitionDataQuantityArray.UiEditable = true;
					fieldDefinitionDataQuantityArray.DefaultDataType = DataType.kBbiCompoundCeilingLayerSubareaData;
					fieldDefinitionDataQuantityArray.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kDataString;
					fieldDefinitionDataQuantityArray.UiReadOnly = false;
					fieldDefinitionDataQuantityArray.UiProcessReadOnly = true;
					fieldDefinitionDataQuantityArray.UIColumnCanBeHidden = false;
					fieldDefinitionDataQuantityArray.UiText.set("...", false, Modules.kBaseUi, Culture.kInvalid);

					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerSubareas, fieldDefinitionDataQuantityArray);


					// Links the group to the subareas definition as its child data array.
					groupFieldDefinitionData.ChildDataArrayFieldDefinitionData = fieldDefinitionDataQuantityArray;
				}

				// surface

				fieldDefinitionData = new BrxFieldDefinitionDataDouble();
				// Surface and volume use kSimpleMinMax over the matching subarea fields, while
				// side area and circumference use kRelatedMinMax; each calculation is linked back
				// to the field definition it fills.
				cdArea = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaSurface, BrxFieldCalculationData.EType.kSimpleMinMax);
				if (cdArea != null)
				{
					cdArea.ParentFieldDefinitionData = fieldDefinitionData;
				}
				if (fieldDefinitionData != null)
				{
					fieldDefinitionData.Name.set("FieldSurface", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionData.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionData.UiIndex = 6;
					fieldDefinitionData.DataIndex = (int)EFields.kSurface;
					fieldDefinitionData.UiEditable = true;
					fieldDefinitionData.UiProcessReadOnly = true;
					fieldDefinitionData.UiProcessModified = true;
					fieldDefinitionData.UiCanBeOverriden = true;
					fieldDefinitionData.UiProcessCanBeOverriden = true;
					fieldDefinitionData.UiReadOnly = true;
					fieldDefinitionData.UiUnits = Jalranix.BrxEnums.Units.kArea;
					fieldDefinitionData.UiProcessNotAvailable = true;
					fieldDefinitionData.UiValidationArray.add(fm.ValidatorArea);
					fieldDefinitionData.UiApplyToSubDataField = Fields.kBbiCeilingLayerSubareas;
					fieldDefinitionData.UiApplyToSubDataProcessType = ProcessType.kCalculateFields;
					fieldDefinitionData.FieldCalculationData = cdArea;

					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerSurface, fieldDefinitionData);
				}

				// volume

				fieldDefinitionData = new BrxFieldDefinitionDataDouble();
				cdVolume = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaVolume, BrxFieldCalculationData.EType.kSimpleMinMax);
				if (cdVolume != null)
				{
					cdVolume.ParentFieldDefinitionData = fieldDefinitionData;
				}
				if (fieldDefinitionData != null)
				{
					fieldDefinitionData.Name.set("FieldVolume", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionData.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionData.UiIndex = 7;
					fieldDefinitionData.DataIndex = (int)EFields.kVolume;
					fieldDefinitionData.UiEditable = true;
					fieldDefinitionData.UiProcessModified = true;
					fieldDefinitionData.UiCanBeOverriden = true;
					fieldDefinitionData.UiProcessCanBeOverriden = true;
					fieldDefinitionData.UiReadOnly = true;
					fieldDefinitionData.UiProcessReadOnly = true;
					fieldDefinitionData.UiUnits = Jalranix.BrxEnums.Units.kVolume;
					fieldDefinitionData.UiValidationArray.add(fm.ValidatorVolume);
					fieldDefinitionData.UiApplyToSubDataField = Fields.kBbiCeilingLayerSubareas;
					fieldDefinitionData.UiApplyToSubDataProcessType = ProcessType.kCalculateFields;
					fieldDefinitionData.FieldCalculationData = cdVolume;
					fieldDefinitionData.UiShowWhenValueNotSet = stErrorNotAvailable;
					
					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerVolume, fieldDefinitionData);
				}

				// side area

				fieldDefinitionData = new BrxFieldDefinitionDataDouble();
				cdSideArea = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaSideArea, BrxFieldCalculationData.EType.kRelatedMinMax);
				if (cdSideArea != null)
				{
					cdSideArea.ParentFieldDefinitionData = fieldDefinitionData;
				}
				if (fieldDefinitionData != null)
				{
					fieldDefinitionData.Name.set("FieldSideArea", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionData.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionData.UiIndex = 8;
					fieldDefinitionData.DataIndex = (int)EFields.kSideArea;
					fieldDefinitionData.UiEditable = true;
					fieldDefinitionData.UiProcessModified = true;
					fieldDefinitionData.UiCanBeOverriden = true;
					fieldDefinitionData.UiProcessCanBeOverriden = true;
					fieldDefinitionData.UiReadOnly = true;
					fieldDefinitionData.UiProcessReadOnly = true;
					fieldDefinitionData.UiUnits = Jalranix.BrxEnums.Units.kArea;
					fieldDefinitionData.UiValidationArray.add(fm.ValidatorArea);
					fieldDefinitionData.UiApplyToSubDataField = Fields.kBbiCeilingLayerSubareas;
					fieldDefinitionData.UiApplyToSubDataProcessType = ProcessType.kCalculateFields;
					fieldDefinitionData.FieldCalculationData = cdSideArea;
					fieldDefinitionData.UiShowWhenValueNotSet = stErrorNotAvailable;
						
					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerSideArea, fieldDefinitionData);
				}

				// circumference

				fieldDefinitionData = new BrxFieldDefinitionDataDouble();
				cdCircumference = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaCircumference, BrxFieldCalculationData.EType.kRelatedMinMax);
				if (cdCircumference != null)
				{
					cdCircumference.ParentFieldDefinitionData = fieldDefinitionData;
				}
				if (fieldDefinitionData != null)
				{
					fieldDefinitionData.Name.set("FieldCircumference", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionData.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionData.UiIndex = 9;
					fieldDefinitionData.DataIndex = (int)EFields.kCircumference;
					fieldDefinitionData.UiEditable = true;
					fieldDefinitionData.UiProcessModified = true;
					fieldDefinitionData.UiCanBeOverriden = true;
					fieldDefinitionData.UiReadOnly = true;
					fieldDefinitionData.UiProcessReadOnly = true;
					fieldDefinitionData.UiUnits = Jalranix.BrxEnums.Units.kLength;
					fieldDefinitionData.UiProcessNotAvailable = true;
					fieldDefinitionData.UiShowWhenValueNotSet = stErrorNotAvailable;
					fieldDefinitionData.UiValidationArray.add(fm.ValidatorLength);
					fieldDefinitionData.FieldCalculationData = cdCircumference;

					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerCircumference, fieldDefinitionData);
				}


				// ignore

				fieldDefinitionDataBoolean = new BrxFieldDefinitionDataBoolean();
				if (fieldDefinitionDataBoolean != null)
				{
					fieldDefinitionDataBoolean.Name.set("FieldIgnore", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionDataBoolean.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionDataBoolean.UiIndex = 12;
					fieldDefinitionDataBoolean.DataIndex = (int)EFields.kIgnore;
					fieldDefinitionDataBoolean.UiEditable = true;
					fieldDefinitionDataBoolean.UiReadOnly = false;
					fieldDefinitionDataBoolean.UiProcessReadOnly = true;
					fieldDefinitionDataBoolean.UiProcessModified = true;
					fieldDefinitionDataBoolean.UiMultiEdit = true;
					fieldDefinitionDataBoolean.UiValidationArray.add(fm.ValidatorBool);
					fieldDefinitionDataBoolean.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
					fieldDefinitionDataBoolean.UiApplyToSubDataField = Fields.kBbiCeilingLayerSubareas;
					fieldDefinitionDataBoolean.UIColumnCanBeHidden = false;

					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerIgnore, fieldDefinitionDataBoolean);

					// Registers this field as the group's ignore field.
					groupFieldDefinitionData.IgnoreFieldDefinitionData = fieldDefinitionDataBoolean;
				}

				// quantity type

				fieldDefinitionDataInteger = new BrxFieldDefinitionDataInteger();
				if (fieldDefinitionDataInteger != null)
				{
					fieldDefinitionDataInteger.Name.set("FieldQuantityType", true, Modules.kBaseUi, Culture.kInvalid);
					fieldDefinitionDataInteger.UiGroupData = groupFieldDefinitionData;
					fieldDefinitionDataInteger.UiIndex = 13;
					fieldDefinitionDataInteger.DataIndex = (int)EFields.kQuantityType;
					fieldDefinitionDataInteger.UiEditable = false;
					fieldDefinitionDataInteger.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
					fieldDefinitionDataInteger.EnumHandleData = quantityTypeEnumHandleData;

					eStatus = fm.addFieldDefinition(Fields.kBbiCeilingLayerQuantityType, fieldDefinitionDataInteger);
				}
			}

			return eStatus;
		}

		/// <summary>
		/// Uses the cached object for the layer type only as a factory; createNew with complete
		/// data then asks the standard manager for the object. Returns null if nothing is cached
		/// for the type.
		/// </summary>
		public static BrxCeilingLayerData createInstance()
		{
			BrxCeilingLayerData cacheData = BrxCacheManager.getObject(DataType.kBbiCompoundCeilingLayerData) as BrxCeilingLayerData;
			if (cacheData == null)
				return null;
			return cacheData.createNew(NewDataType.kNewCompleteData) as BrxCeilingLayerData;
		}

		/// <summary>
		/// After the base update, every user-defined subarea of the old layer is moved into this
		/// layer's subareas. Each one gets a shifted id, its quantity id is marked existing, its
		/// default name is renumbered and its parent is set to this layer. The layer is then
		/// recalculated. The status returned is the one from the last field read.
		/// </summary>
		override public ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
		{
			BrxQuantityDataArray allSubareasArray = null;
			BrxQuantityDataArray thisSubareasArray = null;
			ResultStatus eStatus;

			BrxCeilingLayerData otherCeilingLayerData = oldData as BrxCeilingLayerData;
			int nQuantityType = -1;
			string currentSubareaName = null;

			base.update(oldData, context);

			if (otherCeilingLayerData == null)
				return ResultStatus.kInvalidInput;

			getFieldValue((int)EFields.kSubareas, ref allSubareasArray);
			if (allSubareasArray == null)
				return ResultStatus.kInvalidInput;

			eStatus = otherCeilingLayerData.getFieldValue((int)EFields.kSubareas, ref thisSubareasArray);
			if (thisSubareasArray == null)
				return ResultStatus.kInvalidInput;

			int nFoundIndex = 0;
			for (int nIndex = 0, nSize = thisSubareasArray.size(); nIndex < nSize; nIndex++)
			{
				BrxCeilingLayerSubareaData subareaData = thisSubareasArray.getAt(nIndex) as BrxCeilingLayerSubareaData;
				if (subareaData != null)
				{
					eStatus=subareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityType, ref nQuantityType);
					// manual area
					if (nQuantityType == (int)QuantityType.eUserDefined)
					{
						// Adds 100000 to the carried-over id, e.g. 12 becomes 100012.
						subareaData.Id = subareaData.Id + 100000;

						allSubareasArray.add(subareaData);

						BrxIntArray qIds = null;
						subareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityId, ref qIds);
						if (qIds != null && qIds.Count > 0)
						{
							BrxBbiQuantityIdData quantityIdData = null;
							BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(qIds[0], ref quantityIdData);

							if (quantityIdData != null)
								quantityIdData.markAsExisting();
						}
						// The name is rewritten only when the user has not modified it, keeping
						// the first run of digits; e.g. "Area 3b" becomes "<user area label> 3". A
						// name without digits is left as it is.
						if(!subareaData.ModifiedFields.find((int)Fields.kBbiCeilingLayerSubareaName, 0, ref nFoundIndex))
						{
							subareaData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kName, ref currentSubareaName);
							Match match = Regex.Match(currentSubareaName, @"(\d+)");

							if (match.Success)
							{
								currentSubareaName = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea) + " " + match.Groups[1].Value;
								subareaData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kName, currentSubareaName);
							}
						}
						
						subareaData.ParentData = this;
					}
				}
			}

			// process
			process(ProcessType.kCalculateFields, null);


			return eStatus;
		}

		/// <summary>
		/// The label comes from the flags, with original part checked before in-place, and is
		/// followed by the index. The function or part construction suffix is added only when
		/// requested and the layer is not in-place; e.g. an in-place layer 1 always gives
		/// "&lt;in-place label&gt; 1".
		/// </summary>
		public String getLayerName(Element elem, bool bIncludeFunction)
		{
			String sLayerDescription;
			string sValue = null;
			if (mbIsFromOriginalPart)
			{
				BrxUiCmnStringResources.instance();
				sLayerDescription = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kCoreLayer);
			}
			else
			{
				if (mbIsInPlace)
				{
					BrxUiCmnStringResources.instance();
					sLayerDescription = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kInplaceLayer);
				}
				else
				{
					BrxUiCmnStringResources.instance();
					sLayerDescription = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kSkinLayer);
				}
			}

			if (bIncludeFunction && !mbIsInPlace)
			{
				if (mbIsFromOriginalPart)
				{
					sValue = msPartConstruction;
					if (sValue == null)
						sValue = "";
				}
				else
				{
					// The function text comes from the given element, which is null for the
					// callers in this class.
					BrxUtil.convertMaterialFunctionToString(elem, (MaterialFunctionAssignment)mLayerFunction, ref sValue);
				}

				return String.Format("{0} {1}: {2}", sLayerDescription, mnLayerIndex, sValue);
			}
			else
			{
				return String.Format("{0} {1}", sLayerDescription, mnLayerIndex);
			}
		}


		/// <summary>
		/// Returns the first "&lt;user area label&gt; n", counting from 1, that no subarea uses.
		/// Each match raises n and rescans all subareas, so the order of the subareas does not
		/// matter. For example, names 1 and 2 give 3, a lone 2 gives 1, and names 1 and 3 give 2.
		/// </summary>
		public String getUserAreaName(BrxQuantityDataArray quantityDataArray)
		{
			int nIndex = 1;
			int nOldIndex;
			String sExpectedQuantityName = String.Format("{0} {1}", BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea), nIndex);

			String sSubareaName=null;
			do
			{
				nOldIndex = nIndex;
				sExpectedQuantityName = String.Format("{0} {1}", BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea), nIndex);

				BrxCeilingLayerSubareaData quantityData;
				for (int nSubareaIndex = 0, nSubareaCount = quantityDataArray.size(); nSubareaIndex < nSubareaCount; nSubareaIndex++)
				{
					quantityData = quantityDataArray.getAt(nSubareaIndex) as BrxCeilingLayerSubareaData;
					if (quantityData != null)
					{
						sSubareaName=null;
						quantityData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kName, ref sSubareaName);
						if (String.Compare(sExpectedQuantityName, sSubareaName) == 0)
						{
							nIndex++;
							break;
						}
					}
				}
			}
			while (nOldIndex != nIndex && nIndex > 0);
			return sExpectedQuantityName;
		}
		#endregion

		#region MEMBERS

		/// <summary>
		/// Numbering continues after the common fields: kFirst equals EFields.kSize (8) and this
		/// kSize is 9.
		/// </summary>
		public enum EFieldsDEU
		{
			kFirst = EFields.kSize,
			kSize,
		}

		/// <summary>
		/// Data indexes of the layer fields, used in registerFields and in getFieldValue calls:
		/// kMaterial 0 through kQuantityType 7, with kSize 8 as the count and kNone -1.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kMaterial = 0,
			kSubareas,
			kSurface,
			kVolume,
			kSideArea,
			kCircumference,
			kIgnore,
			kQuantityType,
			kSize,
		}
		#endregion
		#endregion
	}
}
