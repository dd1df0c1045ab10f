/*
 * Holds the quantities of one roof-soffit layer and its list of subareas. Values are read and
 * written by data index through the base class: 0 material, 1 subareas, 2 surface, 3 volume, 4
 * side area, 5 circumference, 6 ignore and 7 quantity type. registerFields defines these indexes
 * for the field manager, and setDataToDialog and onPropertyModified connect them to the property
 * grid. CompareTo, copyFrom and update compare, copy or carry over layer data, and update moves
 * the subareas of quantity type 5 from an older layer into this one. Each subarea is a
 * BrxRoofSoffitLayerSubareaData whose ParentData is this layer, and this layer's ParentData is
 * cast to a BrxRoofSoffitData whose own parent is cast to a BrxBuildingData. highlight turns the
 * subareas into faces, loops, solids, hash lines or grid lines, then passes the context on to the
 * subareas and the parent.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Jalranix.BrxData
{
	[Guid("5D4642F7-C6CA-4282-BB01-C35C3DC52A4C")]
	public class BrxRoofSoffitLayerData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// These values match the DataIndex values given in registerFields (0 to 7) and the literal
		/// indexes passed to getFieldValue throughout this class. kSize sits one past the last
		/// registered index.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kMaterial = 0,
			kSubareas = 1,
			kSurface = 2,
			kVolume = 3,
			kSideArea = 4,
			kCircumference = 5,
			kIgnore = 6,
			kQuantityType = 7,
			kSize = 8
		}

		/// <summary>
		/// Numbering starts where EFields ends: kFirst equals EFields.kSize (8), and kSize adds one
		/// more slot at 9.
		/// </summary>
		public enum EFieldsDEU
		{
			kFirst = 8,
			kSize = 9
		}

		/// <summary>
		/// Shown in the layer name built by getLayerName, and returned as the data id when
		/// getDataId is asked for context 2.
		/// </summary>
		protected int mnLayerIndex;
		/// <summary>
		/// When set, getLayerName uses the original-part label and msPartConstruction, and
		/// per-element highlighting adds mOriginalPartElement instead of the parent's element. It
		/// takes precedence over mbIsInPlace in getLayerName.
		/// </summary>
		protected bool mbIsFromOriginalPart;
		/// <summary>
		/// When set, getLayerName never appends function text, and curve-loop highlighting attaches
		/// each subarea face only to a layer face that matches its plane or arc, rather than to
		/// every face with Info 1.
		/// </summary>
		protected bool mbIsInPlace;
		/// <summary>
		/// Stored as a byte and cast to MaterialFunctionAssignment wherever it is turned into text,
		/// both in getLayerName and in field 493.
		/// </summary>
		protected byte mLayerFunction;
		/// <summary>
		/// Text used in place of the material function, both for original-part layer names and for
		/// field 493 when it is not empty.
		/// </summary>
		protected string msPartConstruction;
		/// <summary>
		/// This object is never replaced: copyFrom changes its element through setElement, and
		/// Dispose disposes it after the base class.
		/// </summary>
		protected readonly BrxElementId mOriginalPartElement = new BrxElementId();

		public int LayerIndex
		{
			get
			{
				return this.mnLayerIndex;
			}
			set
			{
				this.mnLayerIndex = value;
			}
		}

		public bool IsFromOriginalPart
		{
			// The MarshalAs U1 attributes make this bool marshal as a one-byte value.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mbIsFromOriginalPart;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mbIsFromOriginalPart = value;
			}
		}

		public bool IsInPlace
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mbIsInPlace;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mbIsInPlace = value;
			}
		}

		public byte LayerFunction
		{
			get
			{
				return this.mLayerFunction;
			}
			set
			{
				this.mLayerFunction = value;
			}
		}

		public string PartConstruction
		{
			get
			{
				return this.msPartConstruction;
			}
			set
			{
				this.msPartConstruction = value;
			}
		}

		/// <summary>
		/// There is no setter, so changes go through the returned object itself, as copyFrom does
		/// with setElement.
		/// </summary>
		public BrxElementId OriginalPartElement
		{
			get
			{
				return this.mOriginalPartElement;
			}
		}

		/// <summary>
		/// Runs the base dialog fill first and stops on any status other than kOk. It then requires
		/// a context, its Properties and the international resource manager, and returns
		/// kInvalidInput if any of them is null. If the FieldGroupBbiRoofSoffit group is missing,
		/// the element name is skipped and the base status is returned after the invisible columns
		/// are added.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			ResultStatus status = base.setDataToDialog(context);
			if (status != ResultStatus.kOk)
			{
				return status;
			}
			// The using block disposes the parameter object on every return path, including the
			// three kInvalidInput returns.
			using (BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters())
			{
				if (context != null)
				{
					if (context.Properties != null)
					{
						BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
						if (resourceManager != null)
						{
							BrxPropertyArray group = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiRoofSoffit");
							if (group != null)
							{
								// The name includes the function text. Passing null as the element
								// means the function text comes from
								// convertMaterialFunctionToString without a Revit element.
								string layerName = this.getLayerName(null, true);
								brxPropertyParameters.setStringValue(layerName, false, true, false);
								BrxPropertyBase brxPropertyBase = group.get(resourceManager.getString("FieldElement")) as BrxPropertyBase;
								if (brxPropertyBase != null)
								{
									// Moves the grid to the last row of the FieldElement property
									// before writing, so the name goes into the newest row. For
									// example, a property with 3 values selects row index 2.
									context.Properties.setCurrentRowByIndex(brxPropertyBase.Values.size() - 1);
								}
								// The status of this write replaces the base status and is the
								// value returned below.
								status = BrxPropertyBase.setPropertyValue(resourceManager.getString("FieldElement"), group, brxPropertyParameters);
							}
							BrxInvisibleColumnsData brxInvisibleColumnsDatum = new BrxInvisibleColumnsData(true, false, false, true, true);
							this.addInvisiblePropertiesToDialog("FieldGroupBbiRoofSoffit", context, brxInvisibleColumnsDatum);
							return status;
						}
						else
						{
							return ResultStatus.kInvalidInput;
						}
					}
					else
					{
						return ResultStatus.kInvalidInput;
					}
				}
				else
				{
					return ResultStatus.kInvalidInput;
				}
			}
		}

		/// <summary>
		/// Unlike setDataToDialog, the context, its Properties and its DataGridView are all checked
		/// before the base call. Once the base succeeds, the result is kOk whatever happens while
		/// the invisible columns are created.
		/// </summary>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (context.Properties == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (context.Properties.DataGridView == null)
			{
				return ResultStatus.kInvalidInput;
			}
			ResultStatus resultStatu = base.createProperties(context);
			if (resultStatu != ResultStatus.kOk)
			{
				return resultStatu;
			}
			BrxInvisibleColumnsData brxInvisibleColumnsDatum = new BrxInvisibleColumnsData(true, false, false, true, true);
			this.createInvisiblePropertiesToDialog("FieldGroupBbiRoofSoffit", context, brxInvisibleColumnsDatum);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Outside context 5 this returns the base result unchanged. In context 5 it returns 0 only
		/// when every check below matches, and otherwise falls back to the base result. The checks
		/// run in this order: surface, volume, side area, circumference, ignore flag, quantity
		/// type, layer name without function, layer function, material name, subarea count and then
		/// each pair of subareas. It returns -1 when either layer has no subarea array.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int baseResult = base.CompareTo(obj, context);
			if (context != 5)
			{
				return baseResult;
			}
			BrxRoofSoffitLayerData brxRoofSoffitLayerDatum = obj as BrxRoofSoffitLayerData;
			if (brxRoofSoffitLayerDatum == null)
			{
				return baseResult;
			}
			// thisValue and otherValue are reused for each of the four double fields read below.
			double thisValue = 0;
			double otherValue = 0;
			ElementId elementId = null;
			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxQuantityDataArray otherSubareas = null;
			base.getFieldValue(2, ref thisValue);
			brxRoofSoffitLayerDatum.getFieldValue(2, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			base.getFieldValue(3, ref thisValue);
			brxRoofSoffitLayerDatum.getFieldValue(3, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			base.getFieldValue(4, ref thisValue);
			brxRoofSoffitLayerDatum.getFieldValue(4, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			base.getFieldValue(5, ref thisValue);
			brxRoofSoffitLayerDatum.getFieldValue(5, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			bool thisIgnore = false;
			bool otherIgnore = false;
			base.getFieldValue(6, ref thisIgnore);
			brxRoofSoffitLayerDatum.getFieldValue(6, ref otherIgnore);
			// The ignore flags are compared as 0 or 1 through the integer overload of
			// BrxUtilDb.compare.
			if (BrxUtilDb.compare((thisIgnore ? 1 : 0), (otherIgnore ? 1 : 0)) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			int thisQuantityType = 0;
			int otherQuantityType = 0;
			base.getFieldValue(7, ref thisQuantityType);
			brxRoofSoffitLayerDatum.getFieldValue(7, ref otherQuantityType);
			if (BrxUtilDb.compare(thisQuantityType, otherQuantityType) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			// Names are built without function text, so layers differ here only by their label and
			// layer index. The function itself is compared on its own just below.
			string thisName = this.getLayerName(null, false);
			string otherName = brxRoofSoffitLayerDatum.getLayerName(null, false);
			if (BrxUtilDb.compare(thisName, otherName) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			if (BrxUtilDb.compare(this.mLayerFunction, brxRoofSoffitLayerDatum.mLayerFunction) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			// The materials are compared by the Name of the element each id resolves to, not by
			// id. Two different materials with the same name therefore count as equal, and a
			// material that no longer resolves compares as an empty name.
			base.getFieldValue(0, ref elementId);
			BrxElementId brxElementId = new BrxElementId(elementId);
			Element element = brxElementId.getElement();
			if (element == null)
			{
				thisName = string.Empty;
			}
			else
			{
				thisName = element.Name;
			}
			brxRoofSoffitLayerDatum.getFieldValue(0, ref elementId);
			brxElementId = new BrxElementId(elementId);
			element = brxElementId.getElement();
			if (element == null)
			{
				otherName = string.Empty;
			}
			else
			{
				otherName = element.Name;
			}
			if (BrxUtilDb.compare(thisName, otherName) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			base.getFieldValue(1, ref brxQuantityDataArray);
			brxRoofSoffitLayerDatum.getFieldValue(1, ref otherSubareas);
			if (brxQuantityDataArray == null)
			{
				return -1;
			}
			if (otherSubareas == null)
			{
				return -1;
			}
			if (BrxUtilDb.compare(brxQuantityDataArray.size(), otherSubareas.size()) != CompareStatus.kEquals)
			{
				return baseResult;
			}
			// Pairs whose entry on either side is not a BrxRoofSoffitLayerSubareaData are skipped
			// and count as equal. The loop breaks at the first pair whose context-5 comparison is
			// not 0.
			int subareaIndex = 0;
			while (subareaIndex < brxQuantityDataArray.size())
			{
				BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaDatum = brxQuantityDataArray.getAt(subareaIndex) as BrxRoofSoffitLayerSubareaData;
				if (brxRoofSoffitLayerSubareaDatum != null)
				{
					BrxRoofSoffitLayerSubareaData otherSubarea = otherSubareas.getAt(subareaIndex) as BrxRoofSoffitLayerSubareaData;
					if (otherSubarea != null && brxRoofSoffitLayerSubareaDatum.CompareTo(otherSubarea, 5) != 0)
					{
						break;
					}
				}
				subareaIndex++;
			}
			// An early break leaves the index below the size. For example, with 3 subareas where
			// the second pair differs, the loop breaks at 1, and 1 != 3 returns the base result.
			if (subareaIndex != brxQuantityDataArray.size())
			{
				return baseResult;
			}
			return 0;
		}

		/// <summary>
		/// A new instance is a plain object. Every other request goes through the standard
		/// manager, so the concrete subclass for the current building standard is created. Returns
		/// null when no standard manager is set or the created object is not a roof-soffit layer.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			if (newDataType == NewDataType.kNewInstance)
			{
				return new BrxRoofSoffitLayerData();
			}
			BrxIData brxRoofSoffitLayerDatum = null;
			BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxRoofSoffitLayerData"));
				return null;
			}
			standardManager.createData(ref brxRoofSoffitLayerDatum, DataType.kBbiRoofSoffitLayerData);
			BrxRoofSoffitLayerData createdLayer = brxRoofSoffitLayerDatum as BrxRoofSoffitLayerData;
			if (createdLayer == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxRoofSoffitLayerData"));
				return null;
			}
			else
			{
				return createdLayer;
			}
		}

		/// <summary>
		/// The base copy runs for any source object. The layer fields and the re-parenting below
		/// run only when the source is a roof-soffit layer.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxRoofSoffitLayerData brxRoofSoffitLayerDatum = obj as BrxRoofSoffitLayerData;
			base.copyFrom(obj, context);
			if (brxRoofSoffitLayerDatum != null)
			{
				this.mnLayerIndex = brxRoofSoffitLayerDatum.mnLayerIndex;
				this.mbIsFromOriginalPart = brxRoofSoffitLayerDatum.mbIsFromOriginalPart;
				this.mbIsInPlace = brxRoofSoffitLayerDatum.mbIsInPlace;
				this.mLayerFunction = brxRoofSoffitLayerDatum.mLayerFunction;
				this.msPartConstruction = brxRoofSoffitLayerDatum.msPartConstruction;
				// The element is copied into the existing owned id through setElement, so the
				// readonly field keeps its own object.
				this.mOriginalPartElement.setElement(brxRoofSoffitLayerDatum.mOriginalPartElement);
				brxQuantityDataArray = null;
				// Field 1 is read after base.copyFrom, and every subarea now held there gets this
				// layer as ParentData. Later lookups through ParentData (highlight,
				// getUserAreaName callers, update) then reach this instance.
				base.getFieldValue(1, ref brxQuantityDataArray);
				if (brxQuantityDataArray != null)
				{
					int subareaIndex = 0;
					int subareaCount = brxQuantityDataArray.size();
					while (subareaIndex < subareaCount)
					{
						BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaDatum = brxQuantityDataArray.getAt(subareaIndex) as BrxRoofSoffitLayerSubareaData;
						if (brxRoofSoffitLayerSubareaDatum != null)
						{
							brxRoofSoffitLayerSubareaDatum.ParentData = this;
						}
						subareaIndex++;
					}
				}
			}
		}

		/// <summary>
		/// Context 2 returns the layer index and any other context returns mnId. For example, a
		/// layer with index 3 and id 57 gives 3 for context 2 and 57 otherwise.
		/// </summary>
		public override object getDataId(int context)
		{
			if (context == 2)
			{
				return this.mnLayerIndex;
			}
			return this.mnId;
		}

		/// <summary>
		/// There are two modes. When CountFacesForHighlightEnabled is set, it only adds to
		/// TotalCountOfFacesForHighlight and calls the base. Otherwise, when HighlightElements is
		/// set, it builds geometry for the current HighlightMethod and highlights the subareas and
		/// the parent. The isolation step and the base call follow. curveArray is created before
		/// the try so the finally disposes it on every return, including the kInvalidInput one.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext brxHighlightContext;
			CurveArray curveArray = new CurveArray();
			try
			{
				// Only the kMatPerElement branch clears this flag, which skips the final
				// base.highlight call.
				bool callBaseHighlight = true;
				brxHighlightContext = obj as BrxHighlightContext;
				if (brxHighlightContext == null)
				{
					return ResultStatus.kInvalidInput;
				}
				else
				{
					if (brxHighlightContext.CountFacesForHighlightEnabled)
					{
						if (brxHighlightContext.HighlightMethod == HighlightMethod.kSideArea)
						{
							BrxQuantityDataArray brxQuantityDataArray = null;
							base.getFieldValue(1, ref brxQuantityDataArray);
							if (brxQuantityDataArray != null)
							{
								int subareaIndex = 0;
								int subareaCount = brxQuantityDataArray.size();
								while (subareaIndex < subareaCount)
								{
									if (brxQuantityDataArray.getAt(subareaIndex) is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaDatum)
									{
										// Adds the number of side-area faces of each subarea. For
										// example, subareas with 2 and 3 such faces raise the
										// total by 5.
										brxHighlightContext.TotalCountOfFacesForHighlight = brxRoofSoffitLayerSubareaDatum.FacesSideArea.Count + brxHighlightContext.TotalCountOfFacesForHighlight;
									}
									subareaIndex++;
								}
							}
						}
						else if (brxHighlightContext.HighlightMethod == HighlightMethod.kCircumference)
						{
							BrxQuantityDataArray subareas = null;
							base.getFieldValue(1, ref subareas);
							if (subareas != null)
							{
								for (int i = 0; i < subareas.size(); i++)
								{
									// A subarea adds exactly 1 when it has at least one grid line,
									// however many lines it holds.
									if (subareas.getAt(i) is BrxRoofSoffitLayerSubareaData circumferenceSubarea && circumferenceSubarea.FaceCircumference.GridLines != null && circumferenceSubarea.FaceCircumference.GridLines.Size > 0)
									{
										brxHighlightContext.TotalCountOfFacesForHighlight = brxHighlightContext.TotalCountOfFacesForHighlight + 1;
									}
								}
							}
						}
						base.highlight(obj);
						return ResultStatus.kOk;
					}
					else
					{
						if (brxHighlightContext.HighlightElements)
						{
							bool isInternationalStandard = false;
							// When the options data is null the standard counts as
							// non-international. Fields 12 and 13 are then never read, and
							// countsSurface and countsVolume keep their default of true.
							BrxBuildingBookOptionsData buildingBookOptionsData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
							if (buildingBookOptionsData != null)
							{
								isInternationalStandard = buildingBookOptionsData.CurrentStandard == (int)BuildingBookStandard.kInternational;
							}
							if (brxHighlightContext.HighlightMethod == HighlightMethod.kMatPerElement)
							{
								callBaseHighlight = false;
								// An original-part layer highlights its own stored element. Any
								// other layer highlights the element of its BrxRoofSoffitData
								// parent, and nothing is added if the parent is of another type.
								if (this.mbIsFromOriginalPart)
								{
									brxHighlightContext.ElementIds.add(this.mOriginalPartElement.ElementId);
								}
								else
								{
									BrxRoofSoffitData parentData = this.mParentData as BrxRoofSoffitData;
									if (parentData != null)
									{
										brxHighlightContext.ElementIds.add(parentData.ElementId.ElementId);
									}
								}
							}
							else if (brxHighlightContext.HighlightMethod == HighlightMethod.kMatCurveLoops)
							{
								BrxQuantityDataArray subareas = null;
								base.getFieldValue(1, ref subareas);
								// Runs only when there is at least one subarea and this layer's
								// Faces are missing, empty, or have a first face whose Info is not
								// 3.
								if (subareas != null && subareas.size() > 0 && (Faces == null || Faces.Count == 0 || Faces[0].Info != 3))
								{
									if (this.Faces == null)
									{
										this.Faces = new BrxFaceDataArray();
									}
									// The faces of subarea 0 replace this layer's faces as the
									// base. Subareas from index 1 on then contribute extra loops.
									BrxRoofSoffitLayerSubareaData item = subareas.getAt(0) as BrxRoofSoffitLayerSubareaData;
									Faces.Clear();
									if (item.Faces != null)
									{
										this.Faces.copyFrom(item.Faces);
									}
									bool isInPlace = IsInPlace;
									bool loopsAdded = false;
									for (int j = 1; j < subareas.size(); j++)
									{
										item = subareas.getAt(j) as BrxRoofSoffitLayerSubareaData;
										if (item != null)
										{
											bool isIgnored = false;
											bool countsSurface = true;
											// Field 9 is the subarea's ignore flag. Field 12 is
											// read only under the international standard, so
											// elsewhere every non-ignored subarea with faces
											// counts.
											item.getFieldValue(9, ref isIgnored);
											if (isInternationalStandard)
											{
												item.getFieldValue(12, ref countsSurface);
											}
											if (!isIgnored && countsSurface && item.Faces != null)
											{
												loopsAdded = true;
												// When the layer is not in place, every layer face
												// with Info 1 gets a copy of every loop of every
												// face of the subarea. For example, 2 such faces and
												// a subarea face with 2 loops add 4 loops in all, 2
												// to each face.
												if (!isInPlace)
												{
													foreach (BrxFaceData face in Faces)
													{
														if (face.Info != 1)
														{
															continue;
														}
														foreach (BrxFaceData brxFaceDatum in item.Faces)
														{
															foreach (BrxLoop loop in brxFaceDatum.Loops)
															{
																face.Loops.Add(new BrxLoop(loop.CurveArray));
															}
														}
													}
												}
												else
												{
													// When the layer is in place, each subarea face's
													// loops go only to the first layer face with Info 1
													// that matches its geometry. That face is chosen
													// through the nums list.
													foreach (BrxFaceData subareaFace in item.Faces)
													{
														BrxPlane subareaPlane = new BrxPlane();
														try
														{
															BrxPlane layerPlane = new BrxPlane();
															try
															{
																Arc info = null;
																bool isLine = subareaFace.Curve != null && subareaFace.Curve.GetType() == typeof(Line);
																bool isArc = subareaFace.Curve != null && subareaFace.Curve.GetType() == typeof(Arc);
																if (isLine)
																{
																	// The plane normal is the line direction crossed
																	// with the face normal, through the line's start
																	// point. That gives the plane containing the line
																	// and the face normal, which is compared with the
																	// same plane built for each layer face.
																	subareaPlane.set(((subareaFace.Curve as Line).Direction.CrossProduct(subareaFace.Normal)), subareaFace.Curve.GetEndPoint(0));
																}
																if (isArc)
																{
																	info = subareaFace.Curve as Arc;
																}
																List<int> nums = new List<int>();
																for (int count = 0; count < Faces.Count; count++)
																{
																	BrxFaceData layerFace = Faces[count];
																	// A layer face with Info 1 but no curve matches any
																	// subarea face. If the subarea face's curve is
																	// neither a Line nor an Arc, every Info-1 face
																	// passes, so the first Info-1 face receives the
																	// loops.
																	if (layerFace.Info == 1)
																	{
																		if (isLine && layerFace.Curve != null)
																		{
																			if (layerFace.Curve is not Line)
																			{
																				continue;
																			}
																			layerPlane.set(((layerFace.Curve as Line).Direction.CrossProduct(layerFace.Normal)), layerFace.Curve.GetEndPoint(0));
																			if (!subareaPlane.IsEqualTo(layerPlane))
																			{
																				continue;
																			}
																		}
																		if (isArc && layerFace.Curve != null)
																		{
																			Arc curve = layerFace.Curve as Arc;
																			if (curve == null)
																			{
																				continue;
																			}
																			// Skips the layer arc if any of three tests fails:
																			// the radii differ, the normals are neither equal
																			// nor opposite, or the offset between the centers is
																			// not along plus or minus the subarea arc's normal.
																			// The && operators bind tighter than the ||, so each
																			// pair of normal checks acts as one either-direction
																			// test.
																			if (BrxUtilDb.compare(info.Radius, curve.Radius) != CompareStatus.kEquals || BrxUtil.compare(info.Normal, curve.Normal) != CompareStatus.kEquals && BrxUtil.compare(info.Normal, -curve.Normal) != CompareStatus.kEquals || BrxUtil.compare((info.Center - curve.Center).Normalize(), info.Normal) != CompareStatus.kEquals && BrxUtil.compare((info.Center - curve.Center).Normalize(), -info.Normal) != CompareStatus.kEquals)
																			{
																				continue;
																			}
																		}
																		nums.Add(count);
																	}
																}
																if (nums.Count > 0)
																{
																	// Only the first matching face receives the loops;
																	// any later matches in nums are not used.
																	BrxFaceData targetFace = Faces[nums[0]];
																	foreach (BrxLoop loop in subareaFace.Loops)
																	{
																		targetFace.Loops.Add(new BrxLoop(loop.CurveArray));
																	}
																}
															}
															finally
															{
																((IDisposable)layerPlane).Dispose();
															}
														}
														finally
														{
															((IDisposable)subareaPlane).Dispose();
														}
													}
												}
											}
										}
									}
									// Runs only when at least one subarea contributed loops. The
									// loops of each Info-1 face are gathered into a CurveArrArray
									// for cutOverlapingSegmentsFromCurvesOfLoops, and the array is
									// disposed right after.
									if (loopsAdded)
									{
										foreach (BrxFaceData face in Faces)
										{
											if (face.Info != 1)
											{
												continue;
											}
											CurveArrArray curveArrArray = new CurveArrArray();
											try
											{
												foreach (BrxLoop loop in face.Loops)
												{
													curveArrArray.Append(loop.CurveArray);
												}
												BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(curveArrArray);
											}
											finally
											{
												((IDisposable)curveArrArray).Dispose();
											}
										}
									}
								}
							}
							else if (brxHighlightContext.HighlightMethod == HighlightMethod.kMatSolidSolids)
							{
								BrxQuantityDataArray subareas = null;
								base.getFieldValue(1, ref subareas);
								// Needs at least two subareas, so a layer with a single subarea
								// leaves Solids as they were. Nothing changes either when subarea
								// 0 has no solids.
								if (subareas != null && subareas.size() > 1)
								{
									BrxRoofSoffitLayerSubareaData subarea = subareas.getAt(0) as BrxRoofSoffitLayerSubareaData;
									if (subarea.SolidSolids.Count > 0)
									{
										BrxSolid brxSolid = new BrxSolid();
										// The working solid starts from subarea 0's first solid.
										// The solids of each later subarea that is not ignored and
										// counts volume (field 13, international only) are
										// subtracted from it. For example, with subareas 0, 1 and
										// 2 where 2 is ignored, only subarea 1's solids are
										// subtracted.
										brxSolid.op_Assign(subarea.SolidSolids[0]);
										for (int k = 1; k < subareas.size(); k++)
										{
											subarea = subareas.getAt(k) as BrxRoofSoffitLayerSubareaData;
											if (subarea != null)
											{
												bool isIgnored = false;
												bool countsVolume = true;
												subarea.getFieldValue(9, ref isIgnored);
												if (isInternationalStandard)
												{
													subarea.getFieldValue(13, ref countsVolume);
												}
												if (!isIgnored && countsVolume)
												{
													foreach (BrxSolid solidSolid in subarea.SolidSolids)
													{
														brxSolid.boolOper2(solidSolid, BrxBoolOperType.kBoolOperSubtract);
													}
												}
											}
										}
										// The result replaces this layer's Solids, so the base
										// highlight at the end works with the subtracted solid.
										this.Solids.Clear();
										this.Solids.setGeometry(brxSolid);
									}
								}
							}
							else if (brxHighlightContext.HighlightMethod == HighlightMethod.kSideArea)
							{
								BrxQuantityDataArray subareas = null;
								base.getFieldValue(1, ref subareas);
								if (subareas != null)
								{
									for (int l = 0; l < subareas.size(); l++)
									{
										// Unlike the curve-loop and solid modes, this loop
										// includes subarea 0. The volume flag (field 13), not the
										// surface flag, decides whether a subarea's side-area
										// faces count.
										if (subareas.getAt(l) is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaDatum)
										{
											bool isIgnored = false;
											bool countsVolume = true;
											brxRoofSoffitLayerSubareaDatum.getFieldValue(9, ref isIgnored);
											if (isInternationalStandard)
											{
												brxRoofSoffitLayerSubareaDatum.getFieldValue(13, ref countsVolume);
											}
											if (!isIgnored && countsVolume)
											{
												foreach (BrxFaceData brxFaceDatum in brxRoofSoffitLayerSubareaDatum.FacesSideArea)
												{
													// One curveArray is shared by all faces: each face
													// generates its hash lines into it, and they are
													// handed to the context straight away.
													brxFaceDatum.generateHashLines(brxHighlightContext, curveArray);
													brxHighlightContext.addCurves(curveArray, 1);
												}
											}
										}
									}
								}
							}
							else if (brxHighlightContext.HighlightMethod == HighlightMethod.kCircumference)
							{
								BrxQuantityDataArray subareas = null;
								base.getFieldValue(1, ref subareas);
								if (subareas != null)
								{
									for (int m = 0; m < subareas.size(); m++)
									{
										// Subarea 0 is included here as well. Grid lines are added
										// when the subarea is not ignored and, under the
										// international standard, field 12 is set.
										if (subareas.getAt(m) is BrxRoofSoffitLayerSubareaData circumferenceSubarea)
										{
											bool isIgnored = false;
											bool countsSurface = true;
											circumferenceSubarea.getFieldValue(9, ref isIgnored);
											if (isInternationalStandard)
											{
												circumferenceSubarea.getFieldValue(12, ref countsSurface);
											}
											if (!isIgnored && countsSurface)
											{
												brxHighlightContext.addCurves(circumferenceSubarea.FaceCircumference.GridLines, true, 1);
											}
										}
									}
								}
							}
							// The method and the isolate flag are set aside while the subareas are
							// highlighted, then restored, so the caller's context is unchanged
							// afterwards.
							if (brxHighlightContext.HighlightMethod != HighlightMethod.kMatPerElement)
							{
								HighlightMethod highlightMethod = brxHighlightContext.HighlightMethod;
								brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
								bool isolateElements = brxHighlightContext.IsolateElements;
								brxHighlightContext.IsolateElements = false;
								BrxQuantityDataArray subareas = null;
								base.getFieldValue(1, ref subareas);
								brxHighlightContext.highlightQuantityDataArray(subareas, false, false);
								brxHighlightContext.HighlightMethod = highlightMethod;
								brxHighlightContext.IsolateElements = isolateElements;
								// Checks the restored method, so a caller that came in with
								// kUndefined skips the parent. The parent is highlighted under the
								// same set-aside-and-restore steps.
								if (brxHighlightContext.HighlightMethod != HighlightMethod.kUndefined)
								{
									BrxRoofSoffitData parentData = this.mParentData as BrxRoofSoffitData;
									if (parentData != null)
									{
										highlightMethod = brxHighlightContext.HighlightMethod;
										brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
										isolateElements = brxHighlightContext.IsolateElements;
										brxHighlightContext.IsolateElements = false;
										parentData.highlight(brxHighlightContext);
										brxHighlightContext.HighlightMethod = highlightMethod;
										brxHighlightContext.IsolateElements = isolateElements;
									}
								}
							}
						}
						// Runs whether or not HighlightElements was set. It isolates the subareas,
						// then highlights the parent with HighlightElements switched off for the
						// call and restored afterwards.
						if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateQuantityIdData)
						{
							BrxQuantityDataArray subareas = null;
							base.getFieldValue(1, ref subareas);
							brxHighlightContext.highlightQuantityDataArray(subareas, true, false);
							BrxRoofSoffitData brxRoofSoffitDatum = this.mParentData as BrxRoofSoffitData;
							if (brxRoofSoffitDatum != null)
							{
								bool highlightElements = brxHighlightContext.HighlightElements;
								brxHighlightContext.HighlightElements = false;
								brxRoofSoffitDatum.highlight(brxHighlightContext);
								brxHighlightContext.HighlightElements = highlightElements;
							}
						}
						if (!callBaseHighlight)
						{
							return ResultStatus.kOk;
						}
						base.highlight(obj);
						return ResultStatus.kOk;
					}
				}
			}
			finally
			{
				((IDisposable)curveArray).Dispose();
			}
		}

		/// <summary>
		/// After a successful base call, a change to volume or side area in the properties or
		/// quick-edit grid recalculates the parent roof soffit and rewrites the parent's row. Quick
		/// edit first reads the dialog into this layer so the recalculation sees the new value.
		/// Afterwards context.Type stays kQuickEditPropertiesUpdate and the grid returns to the row
		/// it was on.
		/// </summary>
		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus resultStatu = base.onPropertyModified(propertyModified, context);
			if (resultStatu != ResultStatus.kOk)
			{
				return resultStatu;
			}
			if (context != null && propertyModified != null && (context.Type == PropertiesContextType.kProperties || context.Type == PropertiesContextType.kQuickEditProperties) && (propertyModified.DataField == Fields.kBbiRoofSoffitLayerVolume || propertyModified.DataField == Fields.kBbiRoofSoffitLayerSideArea))
			{
				BrxRoofSoffitData brxRoofSoffitDatum = base.ParentData as BrxRoofSoffitData;
				if (brxRoofSoffitDatum != null)
				{
					if (context.Type == PropertiesContextType.kQuickEditProperties)
					{
						this.getDataFromDialog(context);
					}
					brxRoofSoffitDatum.process(ProcessType.kCalculateFields, null);
					BrxPropertyArrayArray properties = context.Properties;
					if (properties == null)
					{
						return ResultStatus.kInvalidInput;
					}
					else
					{
						int currentRow = properties.CurrentRow;
						// The parent's row is found by its data id. The saved row index is
						// restored once the parent has written its values.
						properties.setCurrentRowById(brxRoofSoffitDatum.getDataId(-1));
						context.Type = PropertiesContextType.kQuickEditPropertiesUpdate;
						brxRoofSoffitDatum.setDataToDialog(context);
						properties.setCurrentRowByIndex(currentRow);
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A priority query is answered with kLayerData and returns without registering anything.
		/// Any other call registers eight layer fields for the international standard and then adds
		/// the field definitions through registerFields.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kLayerData;
				return;
			}
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationDatum = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			if (brxQuantityConfigurationDatum != null)
			{
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerMaterial);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareas);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSurface);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerVolume);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSideArea);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerCircumference);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerIgnore);
				brxQuantityConfigurationDatum.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerQuantityType);
			}
			this.registerData(registerContextData, brxQuantityConfigurationDatum);
			BrxRoofSoffitLayerData.registerFields();
		}

		/// <summary>
		/// kCalculateFields recalculates all fields and works with a null context, which
		/// onPropertyModified and update rely on. kGetDataLocation reports location 1. Unhandled
		/// process types return kOk without action.
		/// </summary>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			if (processType == ProcessType.kCalculateFields)
			{
				base.calculateAllFieldValues(null, null);
			}
			else if (processType == ProcessType.kGetSubProcessedData)
			{
				context.FoundData = true;
				base.process(ProcessType.kGetSubProcessedData, context);
				return ResultStatus.kOk;
			}
			else
			{
				if (processType == ProcessType.kGetDataLocation)
				{
					context.IntValue = 1;
					return ResultStatus.kOk;
				}
				else
				{
					if (processType == ProcessType.kGetDataForDataWithLocation)
					{
						// For location 5, the layer is valid when it has no roof-soffit parent, or
						// when the parent's element still resolves and the parent is valid. A
						// parent whose element is gone or that is invalid gives kFail.
						if (context.IntValue != 5)
						{
							return base.process(ProcessType.kGetDataForDataWithLocation, context);
						}
						else
						{
							BrxRoofSoffitData brxRoofSoffitDatum = base.ParentData as BrxRoofSoffitData;
							if (brxRoofSoffitDatum == null || (brxRoofSoffitDatum.ElementId.getElement() != null && brxRoofSoffitDatum.IsValid))
							{
								return ResultStatus.kOk;
							}
							else
							{
								return ResultStatus.kFail;
							}
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		public override DataType getDataType()
		{
			return DataType.kBbiRoofSoffitLayerData;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			// Field 493 gives the part construction when it is set, and otherwise the function
			// text of the parent element's layer. The result is empty when neither is available.
			// It returns kNotSet (a computed value, kOk through getGeneralFieldValue); other
			// indexes return kNotImplementedYet.
			if (nIndex == 493)
			{
				sValue = "";
				if (!string.IsNullOrEmpty(this.PartConstruction))
				{
					sValue = this.PartConstruction;
				}
				else
				{
					BrxRoofSoffitData brxRoofSoffitDatum = this.mParentData as BrxRoofSoffitData;
					if (brxRoofSoffitDatum != null)
					{
						Element element = brxRoofSoffitDatum.ElementId.getElement();
						if (element != null)
						{
							// The byte layer function is cast to the Revit
							// MaterialFunctionAssignment enum before conversion.
							BrxUtil.convertMaterialFunctionToString(element, (MaterialFunctionAssignment)this.LayerFunction, ref sValue);
						}
					}
				}
				return ResultStatus.kNotSet;
			}
			return ResultStatus.kNotImplementedYet;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
		{
			// General field 485 maps to this layer's subarea array (data index 1).
			if (nIndex == 485)
			{
				return base.getFieldValueExt(1, ref arr);
			}
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Maps the general double fields to this layer's own data indexes: 477 to surface (2), 480
		/// to volume (3), 483 to side area (4) and 507 to circumference (5).
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (nIndex == 477)
			{
				return base.getFieldValueExt(2, ref dValue);
			}
			if (nIndex == 480)
			{
				return base.getFieldValueExt(3, ref dValue);
			}
			if (nIndex == 483)
			{
				return base.getFieldValueExt(4, ref dValue);
			}
			if (nIndex == 507)
			{
				return base.getFieldValueExt(5, ref dValue);
			}
			return ResultStatus.kNotImplementedYet;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			BrxQuantityDataArray brxQuantityDataArray = null;
			// General field 484 maps to the ignore flag (data index 6).
			if (nIndex == 484)
			{
				return base.getFieldValueExt(6, ref bValue);
			}
			// Field 494 is true when the layer has more than one subarea, that is, at least one
			// beyond subarea 0. For example, 1 subarea gives false and 2 give true. A missing
			// array gives false with kInvalidInput.
			if (nIndex == 494)
			{
				bValue = false;
				brxQuantityDataArray = null;
				base.getFieldValue(1, ref brxQuantityDataArray);
				if (brxQuantityDataArray == null)
				{
					return ResultStatus.kInvalidInput;
				}
				else
				{
					bValue = brxQuantityDataArray.size() > 1;
					return ResultStatus.kOk;
				}
			}
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Appends a new numerically entered subarea and returns it along with any quantity id
		/// created for it. Both outputs are reset to null first. The method needs a roof-soffit
		/// parent, its field 7 array, a building grandparent and this layer's subarea array, and
		/// returns kInvalidInput as soon as one is missing. Once the subarea exists, it always
		/// returns kOk.
		/// </summary>
		public ResultStatus addSubareaNumerical(ref BrxRoofSoffitLayerSubareaData wallLayerSubareaData, ref BrxBbiQuantityIdData quantityIdData)
		{
			BrxRoofSoffitData brxRoofSoffitDatum;
			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxIntArray brxIntArray = null;
			wallLayerSubareaData = null;
			quantityIdData = null;
			brxRoofSoffitDatum = this.mParentData as BrxRoofSoffitData;
			if (brxRoofSoffitDatum == null)
			{
				return ResultStatus.kInvalidInput;
			}
			brxRoofSoffitDatum.getFieldValue(7, ref brxIntArray);
			if (brxIntArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxBuildingData parentData = brxRoofSoffitDatum.ParentData as BrxBuildingData;
			if (parentData == null)
			{
				return ResultStatus.kInvalidInput;
			}
			ResultStatus fieldValue = base.getFieldValue(1, ref brxQuantityDataArray);
			if (brxQuantityDataArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			wallLayerSubareaData = BrxRoofSoffitLayerSubareaData.createInstance();
			if (wallLayerSubareaData == null)
			{
				return ResultStatus.kInvalidInput;
			}
			wallLayerSubareaData.ParentData = this;
			// The id comes from the building's NextDataID, so numbering runs through the building
			// rather than through this layer.
			wallLayerSubareaData.Id = parentData.NextDataID;
			string userAreaName = this.getUserAreaName(brxQuantityDataArray);
			BrxIntArray quantityIds = new BrxIntArray();
			int quantityId = -1;
			Element element = brxRoofSoffitDatum.ElementId.getElement();
			if (element != null)
			{
				Level levelData = null;
				BrxUtil.getLevel(element, ref levelData);
				// A quantity id is created only when the parent's Revit element resolves. Without
				// the element, fieldValue keeps the status of the subarea-array read.
				fieldValue = BrxBbiQuantityIdManager.instance().createQuantityId(element, levelData, ref quantityIdData);
			}
			if (fieldValue == ResultStatus.kOk)
			{
				if (quantityIdData != null)
				{
					quantityId = quantityIdData.Id;
				}
			}
			// The list always holds exactly one entry. It is -1 when no element was found,
			// creation did not return kOk or no quantity id data came back.
			quantityIds.Add(quantityId);
			// New subarea defaults: a count of 1 in field 0, the free user-area name, all
			// measurements zero and ignore off. Quantity type 5 in field 10 is the value update
			// checks to carry the subarea over to a new layer. Field 11 shares the parent's field
			// 7 array.
			wallLayerSubareaData.setFieldValue(0, 1);
			wallLayerSubareaData.setFieldValue(1, userAreaName);
			wallLayerSubareaData.setFieldValue(2, false);
			wallLayerSubareaData.setFieldValue(3, 0.0);
			wallLayerSubareaData.setFieldValue(4, 0.0);
			wallLayerSubareaData.setFieldValue(5, 0.0);
			wallLayerSubareaData.setFieldValue(6, 0.0);
			wallLayerSubareaData.setFieldValue(7, 0.0);
			wallLayerSubareaData.setFieldValue(8, quantityIds);
			wallLayerSubareaData.setFieldValue(9, false);
			wallLayerSubareaData.setFieldValue(10, 5);
			wallLayerSubareaData.setFieldValue(11, brxIntArray);
			if (BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard == (int)BuildingBookStandard.kInternational)
			{
				// Under the international standard the subarea counts toward surface (field 12)
				// and volume (field 13), the flags highlight checks.
				wallLayerSubareaData.setFieldValue(12, true);
				wallLayerSubareaData.setFieldValue(13, true);
			}
			// New subareas go to the end of the array, so subarea 0 stays the base that highlight
			// builds on.
			brxQuantityDataArray.add(wallLayerSubareaData);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// When disposing, the base is disposed first and the owned element id is disposed in a
		/// finally, so it goes even if the base throws. Finalizer calls only reach the base.
		/// </summary>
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
					((IDisposable)this.mOriginalPartElement).Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Defines the FieldGroupBbiRoofSoffitLayer group and its eight field definitions with the
		/// field manager. Each DataIndex matches EFields, and the UiIndex values 4 to 9, 12 and 13
		/// set the column order. resultStatu is overwritten by every add, so the returned status is
		/// only that of the last one, the quantity-type field. A null field manager returns
		/// kInvalidInput before anything is added.
		/// </summary>
		public static ResultStatus registerFields()
		{
			ResultStatus resultStatu = ResultStatus.kOk;
			BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();
			BrxUi.BrxBuildingPartTypeEnumHandleData brxBuildingPartTypeEnumHandleDatum = new BrxUi.BrxBuildingPartTypeEnumHandleData();
			BrxStringResource brxStringResource = new BrxStringResource();
			if (brxStringResource == null)
			{
				return ResultStatus.kInvalidInput;
			}
			else
			{
				// This one "value not available" string is shared by the volume, side-area and
				// circumference definitions and shown when their value is not set.
				brxStringResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);
				if (brxFieldsManager == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxFieldDefinitionGroupData brxFieldDefinitionGroupDatum = new BrxFieldDefinitionGroupData();
				if (brxFieldDefinitionGroupDatum != null)
				{
					brxFieldDefinitionGroupDatum.Name.set("FieldGroupBbiRoofSoffitLayer", false, Modules.kNone, Culture.kInvalid);
					brxFieldDefinitionGroupDatum.Index = 1;
					brxFieldDefinitionGroupDatum.TreeLevels = 1;
					resultStatu = brxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiRoofSoffitLayer, DataType.kBbiRoofSoffitLayerData, brxFieldDefinitionGroupDatum);
					BrxFieldDefinitionDataElementId fieldMaterial = new BrxFieldDefinitionDataElementId();
					if (fieldMaterial != null)
					{
						fieldMaterial.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						fieldMaterial.UiGroupData = brxFieldDefinitionGroupDatum;
						fieldMaterial.UiIndex = 4;
						fieldMaterial.DataIndex = 0;
						fieldMaterial.UiEditable = true;
						fieldMaterial.UiReadOnly = true;
						fieldMaterial.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerMaterial, fieldMaterial);
					}
					BrxFieldDefinitionQuantityDataArray brxFieldDefinitionQuantityDataArray = new BrxFieldDefinitionQuantityDataArray();
					if (brxFieldDefinitionQuantityDataArray != null)
					{
						brxFieldDefinitionQuantityDataArray.Name.set("FieldSubareas", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						brxFieldDefinitionQuantityDataArray.UiGroupData = brxFieldDefinitionGroupDatum;
						brxFieldDefinitionQuantityDataArray.UiIndex = 5;
						brxFieldDefinitionQuantityDataArray.DataIndex = 1;
						brxFieldDefinitionQuantityDataArray.UiEditable = true;
						brxFieldDefinitionQuantityDataArray.DefaultDataType = DataType.kBbiRoofSoffitLayerSubareaData;
						brxFieldDefinitionQuantityDataArray.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kSize;
						brxFieldDefinitionQuantityDataArray.UiReadOnly = false;
						brxFieldDefinitionQuantityDataArray.UiProcessReadOnly = true;
						brxFieldDefinitionQuantityDataArray.UIColumnCanBeHidden = false;
						brxFieldDefinitionQuantityDataArray.UiText.set("...", false, Modules.kBuildingBookInternational, Culture.kNeutral);
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareas, brxFieldDefinitionQuantityDataArray);
						// The subarea array field becomes the group's child data-array field,
						// which links the group to its subarea rows.
						brxFieldDefinitionGroupDatum.ChildDataArrayFieldDefinitionData = brxFieldDefinitionQuantityDataArray;
					}
					BrxFieldDefinitionDataDouble brxFieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();
					// Each double field is paired with a calculation over the matching subarea
					// field. The calculation's ParentFieldDefinitionData points back to the
					// definition before the definition is registered.
					BrxFieldCalculationData brxFieldCalculationDatum = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaSurface, BrxFieldCalculationData.EType.kArea);
					if (brxFieldCalculationDatum != null)
					{
						brxFieldCalculationDatum.ParentFieldDefinitionData = brxFieldDefinitionDataDouble;
					}
					if (brxFieldDefinitionDataDouble != null)
					{
						brxFieldDefinitionDataDouble.Name.set("FieldSurface", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						brxFieldDefinitionDataDouble.UiGroupData = brxFieldDefinitionGroupDatum;
						brxFieldDefinitionDataDouble.UiIndex = 6;
						brxFieldDefinitionDataDouble.DataIndex = 2;
						brxFieldDefinitionDataDouble.UiEditable = true;
						brxFieldDefinitionDataDouble.UiProcessReadOnly = true;
						brxFieldDefinitionDataDouble.UiProcessModified = true;
						brxFieldDefinitionDataDouble.UiCanBeOverriden = true;
						brxFieldDefinitionDataDouble.UiProcessCanBeOverriden = true;
						brxFieldDefinitionDataDouble.UiReadOnly = true;
						brxFieldDefinitionDataDouble.UiUnits = Jalranix.BrxEnums.Units.kArea;
						brxFieldDefinitionDataDouble.UiProcessNotAvailable = true;
						brxFieldDefinitionDataDouble.UiValidationArray.add(brxFieldsManager.ValidatorArea);
						// Surface, volume and side area name the subarea field as
						// UiApplyToSubDataField with kCalculateFields as the process type.
						// Circumference sets neither.
						brxFieldDefinitionDataDouble.UiApplyToSubDataField = Fields.kBbiRoofSoffitLayerSubareas;
						brxFieldDefinitionDataDouble.UiApplyToSubDataProcessType = ProcessType.kCalculateFields;
						brxFieldDefinitionDataDouble.FieldCalculationData = brxFieldCalculationDatum;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSurface, brxFieldDefinitionDataDouble);
					}
					BrxFieldDefinitionDataDouble fieldVolume = new BrxFieldDefinitionDataDouble();
					BrxFieldCalculationData volumeCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaVolume, BrxFieldCalculationData.EType.kArea);
					if (volumeCalculation != null)
					{
						volumeCalculation.ParentFieldDefinitionData = fieldVolume;
					}
					if (fieldVolume != null)
					{
						fieldVolume.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						fieldVolume.UiGroupData = brxFieldDefinitionGroupDatum;
						fieldVolume.UiIndex = 7;
						fieldVolume.DataIndex = 3;
						fieldVolume.UiEditable = true;
						fieldVolume.UiProcessModified = true;
						fieldVolume.UiCanBeOverriden = true;
						fieldVolume.UiProcessCanBeOverriden = true;
						fieldVolume.UiReadOnly = true;
						fieldVolume.UiProcessReadOnly = true;
						fieldVolume.UiUnits = Jalranix.BrxEnums.Units.kVolume;
						fieldVolume.UiValidationArray.add(brxFieldsManager.ValidatorVolume);
						fieldVolume.UiApplyToSubDataField = Fields.kBbiRoofSoffitLayerSubareas;
						fieldVolume.UiApplyToSubDataProcessType = ProcessType.kCalculateFields;
						fieldVolume.FieldCalculationData = volumeCalculation;
						fieldVolume.UiShowWhenValueNotSet = brxStringResource;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerVolume, fieldVolume);
					}
					BrxFieldDefinitionDataDouble fieldSideArea = new BrxFieldDefinitionDataDouble();
					BrxFieldCalculationData sideAreaCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaSideArea, BrxFieldCalculationData.EType.kSideArea);
					if (sideAreaCalculation != null)
					{
						sideAreaCalculation.ParentFieldDefinitionData = fieldSideArea;
					}
					if (fieldSideArea != null)
					{
						fieldSideArea.Name.set("FieldSideArea", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						fieldSideArea.UiGroupData = brxFieldDefinitionGroupDatum;
						fieldSideArea.UiIndex = 8;
						fieldSideArea.DataIndex = 4;
						fieldSideArea.UiEditable = true;
						fieldSideArea.UiProcessModified = true;
						fieldSideArea.UiCanBeOverriden = true;
						fieldSideArea.UiProcessCanBeOverriden = true;
						fieldSideArea.UiReadOnly = true;
						fieldSideArea.UiProcessReadOnly = true;
						fieldSideArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
						fieldSideArea.UiValidationArray.add(brxFieldsManager.ValidatorArea);
						fieldSideArea.UiApplyToSubDataField = Fields.kBbiRoofSoffitLayerSubareas;
						fieldSideArea.UiApplyToSubDataProcessType = ProcessType.kCalculateFields;
						fieldSideArea.FieldCalculationData = sideAreaCalculation;
						fieldSideArea.UiShowWhenValueNotSet = brxStringResource;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSideArea, fieldSideArea);
					}
					BrxFieldDefinitionDataDouble fieldCircumference = new BrxFieldDefinitionDataDouble();
					BrxFieldCalculationData circumferenceCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaCircumference, BrxFieldCalculationData.EType.kSideArea);
					if (circumferenceCalculation != null)
					{
						circumferenceCalculation.ParentFieldDefinitionData = fieldCircumference;
					}
					if (fieldCircumference != null)
					{
						fieldCircumference.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						fieldCircumference.UiGroupData = brxFieldDefinitionGroupDatum;
						fieldCircumference.UiIndex = 9;
						fieldCircumference.DataIndex = 5;
						fieldCircumference.UiEditable = true;
						fieldCircumference.UiProcessModified = true;
						fieldCircumference.UiCanBeOverriden = true;
						fieldCircumference.UiReadOnly = true;
						fieldCircumference.UiProcessReadOnly = true;
						fieldCircumference.UiUnits = Jalranix.BrxEnums.Units.kLength;
						fieldCircumference.UiProcessNotAvailable = true;
						fieldCircumference.UiShowWhenValueNotSet = brxStringResource;
						fieldCircumference.UiValidationArray.add(brxFieldsManager.ValidatorLength);
						fieldCircumference.FieldCalculationData = circumferenceCalculation;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerCircumference, fieldCircumference);
					}
					BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();
					if (fieldIgnore != null)
					{
						fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						fieldIgnore.UiGroupData = brxFieldDefinitionGroupDatum;
						fieldIgnore.UiIndex = 12;
						fieldIgnore.DataIndex = 6;
						fieldIgnore.UiEditable = true;
						fieldIgnore.UiReadOnly = false;
						fieldIgnore.UiProcessReadOnly = true;
						fieldIgnore.UiProcessModified = true;
						fieldIgnore.UiMultiEdit = true;
						fieldIgnore.UiValidationArray.add(brxFieldsManager.ValidatorBool);
						fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kOk;
						fieldIgnore.UiApplyToSubDataField = Fields.kBbiRoofSoffitLayerSubareas;
						fieldIgnore.UIColumnCanBeHidden = false;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerIgnore, fieldIgnore);
						// The ignore definition is also stored as the group's ignore field, and it
						// applies to the subareas as well.
						brxFieldDefinitionGroupDatum.IgnoreFieldDefinitionData = fieldIgnore;
					}
					BrxFieldDefinitionDataInteger brxFieldDefinitionDataInteger = new BrxFieldDefinitionDataInteger();
					if (brxFieldDefinitionDataInteger != null)
					{
						brxFieldDefinitionDataInteger.Name.set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kNeutral);
						brxFieldDefinitionDataInteger.UiGroupData = brxFieldDefinitionGroupDatum;
						brxFieldDefinitionDataInteger.UiIndex = 13;
						brxFieldDefinitionDataInteger.DataIndex = 7;
						brxFieldDefinitionDataInteger.UiEditable = false;
						brxFieldDefinitionDataInteger.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kText;
						// The quantity type is shown as text through the building-part-type enum
						// handler and cannot be edited.
						brxFieldDefinitionDataInteger.EnumHandleData = brxBuildingPartTypeEnumHandleDatum;
						resultStatu = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerQuantityType, brxFieldDefinitionDataInteger);
					}
				}
				return resultStatu;
			}
		}

		/// <summary>
		/// Takes the cached prototype for this data type and asks it for complete data. That goes
		/// through createNew and the standard manager, so the result can be a standard-specific
		/// subclass. It is null when there is no prototype or creation fails.
		/// </summary>
		public static BrxRoofSoffitLayerData createInstance()
		{
			BrxRoofSoffitLayerData brxRoofSoffitLayerDatum = BrxCacheManager.getObject(DataType.kBbiRoofSoffitLayerData) as BrxRoofSoffitLayerData;
			if (brxRoofSoffitLayerDatum == null)
			{
				return null;
			}
			else
			{
				return brxRoofSoffitLayerDatum.createNew(NewDataType.kNewCompleteData) as BrxRoofSoffitLayerData;
			}
		}

		/// <summary>
		/// Runs the base update before any check. Every subarea of the old layer with quantity type
		/// 5, which addSubareaNumerical assigns, is moved into this layer's array. The layer is
		/// then recalculated. The status returned is the last one read from the old data: the final
		/// subarea's field 10 read, or the old subarea-array read if there are no subareas.
		/// </summary>
		public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
		{
			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxQuantityDataArray oldSubareas = null;
			int quantityType = -1;
			int foundIndex = 0;
			string str = null;
			BrxRoofSoffitLayerData brxRoofSoffitLayerDatum = oldData as BrxRoofSoffitLayerData;
			base.update(oldData, context);
			if (brxRoofSoffitLayerDatum == null)
			{
				return ResultStatus.kInvalidInput;
			}
			base.getFieldValue(1, ref brxQuantityDataArray);
			if (brxQuantityDataArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			ResultStatus fieldValue = brxRoofSoffitLayerDatum.getFieldValue(1, ref oldSubareas);
			if (oldSubareas == null)
			{
				return ResultStatus.kInvalidInput;
			}
			for (int i = 0; i < oldSubareas.size(); i++)
			{
				if (oldSubareas.getAt(i) is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaDatum)
				{
					fieldValue = brxRoofSoffitLayerSubareaDatum.getFieldValue(10, ref quantityType);
					if (quantityType == 5)
					{
						// Moved subareas have their id raised by 100000. For example, id 7 becomes
						// 100007.
						brxRoofSoffitLayerSubareaDatum.Id = brxRoofSoffitLayerSubareaDatum.Id + 100000;
						brxQuantityDataArray.add(brxRoofSoffitLayerSubareaDatum);
						BrxIntArray brxIntArray = null;
						brxRoofSoffitLayerSubareaDatum.getFieldValue(8, ref brxIntArray);
						if (brxIntArray != null && brxIntArray.Count > 0)
						{
							BrxBbiQuantityIdData brxBbiQuantityIdDatum = null;
							// The first quantity id of the moved subarea is looked up and marked
							// as existing.
							BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(brxIntArray[0], ref brxBbiQuantityIdDatum);
							if (brxBbiQuantityIdDatum != null)
							{
								brxBbiQuantityIdDatum.markAsExisting();
							}
						}
						// Unless field 397 is among the subarea's modified fields, the name is
						// rebuilt from the current user-area text plus the first run of digits in
						// the old name. For example, an old name holding 12 becomes the user-area
						// text followed by " 12". Names without digits are kept.
						if (!brxRoofSoffitLayerSubareaDatum.ModifiedFields.find(397, 0, ref foundIndex))
						{
							brxRoofSoffitLayerSubareaDatum.getFieldValue(1, ref str);
							Match match = Regex.Match(str, "(\\d+)");
							if (match.Success)
							{
								str = string.Concat(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea), " ", match.Groups[1].Value);
								brxRoofSoffitLayerSubareaDatum.setFieldValue(1, str);
							}
						}
						// The moved subarea now points to this layer, which matters for highlight
						// and later updates.
						brxRoofSoffitLayerSubareaDatum.ParentData = this;
					}
				}
			}
			this.process(ProcessType.kCalculateFields, null);
			return fieldValue;
		}

		/// <summary>
		/// The label is chosen by flag: original part first, then in place, then general. Function
		/// text is added only when requested and the layer is not in place. An original part uses
		/// msPartConstruction (null becomes empty), and other layers use the material function
		/// looked up through elem. For example, the general label with index 2 and function text F
		/// gives "&lt;label&gt; 2: F", or "&lt;label&gt; 2" without the function.
		/// </summary>
		public string getLayerName(Element elem, [MarshalAs(UnmanagedType.U1)] bool bIncludeFunction)
		{
			string sString;
			string functionText = null;
			if (this.mbIsFromOriginalPart)
			{
				BrxUiCmnStringResources.instance();
				sString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerNameOriginal);
			}
			else if (this.mbIsInPlace)
			{
				BrxUiCmnStringResources.instance();
				sString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerNameInPlace);
			}
			else
			{
				BrxUiCmnStringResources.instance();
				sString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerNameGeneral);
			}
			string layerName = null;
			if (bIncludeFunction && !this.mbIsInPlace)
			{
				if (this.mbIsFromOriginalPart)
				{
					functionText = this.msPartConstruction;
					if (functionText == null)
					{
						functionText = "";
					}
				}
				else
				{
					BrxUtil.convertMaterialFunctionToString(elem, (MaterialFunctionAssignment)this.mLayerFunction, ref functionText);
				}
				layerName = string.Format("{0} {1}: {2}", sString, this.mnLayerIndex, functionText);
			}
			else
			{
				layerName = string.Format("{0} {1}", sString, this.mnLayerIndex);
			}
			return layerName;
		}

		/// <summary>
		/// Returns the first name of the form user-area text, a space and a number, starting at 1,
		/// that no subarea's field 1 equals under string.Compare. For example, with subareas named
		/// "&lt;text&gt; 1" and "&lt;text&gt; 3", 1 is taken and 2 is free, so "&lt;text&gt; 2" is
		/// returned. An empty array gives "&lt;text&gt; 1". Entries that are not roof-soffit layer
		/// subareas are ignored, and the array must not be null.
		/// </summary>
		public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
		{
			string candidateName = null;
			string subareaName = null;
			string userArea = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea);
			for (int i = 1; i >= 1; i++)
			{
				candidateName = string.Concat(string.Concat(userArea, " "), i);
				int subareaIndex = 0;
				int subareaCount = quantityDataArray.size();
				while (subareaIndex < subareaCount)
				{
					if (quantityDataArray.getAt(subareaIndex) is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaDatum)
					{
						subareaName = null;
						brxRoofSoffitLayerSubareaDatum.getFieldValue(1, ref subareaName);
						if (string.Compare(candidateName, subareaName) == 0)
						{
							break;
						}
					}
					subareaIndex++;
				}
				// The inner loop ends at the count only when no subarea matched, which means the
				// candidate is free.
				if (subareaIndex == subareaCount)
				{
					return candidateName;
				}
			}
			return candidateName;
		}
	}
}
