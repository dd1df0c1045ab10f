/*
 * Holds quantity data for a column element in a Revit model. Scalar values such as volume, height,
 * width, depth, circumference, girthed area and footing area sit in base-class field slots
 * numbered as in EFields, and three face collections keep geometry for highlighting. registerData
 * and registerFields publish the field definitions and a quantity configuration, and
 * getGeneralFieldValueExt maps general field numbers onto the local slots. process recomputes
 * volume from the layer array and answers per-field queries, and update calls it after a base
 * update. highlight turns faces, layers and related elements into curves, transparency sets or
 * isolation sets on a highlight context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
	/// <summary>
	/// GuidAttribute fixes the COM identity of this class, so changing the value changes how it is
	/// seen through interop.
	/// </summary>
	[Guid("55BD0776-6C7A-4CBC-BE57-CBB2D14F4E2D")]
	public class BrxColumnData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// Each value is the local data slot number passed to getFieldValue, getFieldValueExt and
		/// setFieldValue, and used as DataIndex in registerFields. For example, kVolume is slot 1
		/// and kHeight is slot 9. The methods below use the raw numbers, so renumbering a member
		/// here breaks them silently.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kName = 0,
			kVolume = 1,
			kIgnore = 2,
			kLayers = 3,
			kCircumference = 4,
			kGirthedArea = 5,
			kFootingArea = 6,
			kQuantityId = 7,
			kHostQuantityId = 8,
			kHeight = 9,
			kWidth = 10,
			kDepth = 11,
			kSize = 12
		}

		/// <summary>
		/// Backing flag for IsStructural. copyFrom copies it from the source column.
		/// </summary>
		protected bool mbIsStructural;

		/// <summary>
		/// Faces collected by addFacesFootingArea. highlight draws their hash lines for method 10.
		/// </summary>
		protected readonly List<BrxFaceData> mFacesFootingArea = new List<BrxFaceData>();

		/// <summary>
		/// Faces collected by both addFacesGirthedArea overloads. highlight draws their hash lines
		/// for method 9.
		/// </summary>
		protected readonly List<BrxFaceData> mFacesGirthedArea = new List<BrxFaceData>();

		/// <summary>
		/// Face whose GridLines highlight draws for method 15 and counts in face-counting mode.
		/// Dispose disposes it.
		/// </summary>
		protected readonly BrxFaceData mFaceCircumference = new BrxFaceData();

		public bool IsStructural
		{
			// The bool is marshalled as a single byte in both directions for interop callers.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mbIsStructural;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mbIsStructural = value;
			}
		}

		/// <summary>
		/// Returns the live list and not a copy, so callers that add or clear items change this
		/// object's footing faces directly.
		/// </summary>
		public List<BrxFaceData> FacesFootingArea
		{
			get
			{
				return this.mFacesFootingArea;
			}
		}

		/// <summary>
		/// Returns the live girthed-area list, which the addFacesGirthedArea overloads append to.
		/// </summary>
		public List<BrxFaceData> FacesGirthedArea
		{
			get
			{
				return this.mFacesGirthedArea;
			}
		}

		public BrxFaceData FaceCircumference
		{
			get
			{
				return this.mFaceCircumference;
			}
		}

		/// <summary>
		/// When disposing is true, the nested finally blocks make each step run even if an earlier
		/// one throws: the managed release first, then the base dispose, then the circumference
		/// face. The finaliser path only forwards to the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.releaseManagedResources();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						((IDisposable)this.mFaceCircumference).Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void releaseManagedResources()
		{
		}

		/// <summary>
		/// Only context 5 gets the column-specific comparison, and every other context returns the
		/// base result unchanged. In context 5, overrides decide first. Then volume, height, width,
		/// depth, circumference, footing area and girthed area are compared in that order. Any
		/// mismatch returns the base result and not a sign of its own. Example: two columns alike
		/// except width 0.30 against 0.40 stop at the width check and return whatever
		/// base.CompareTo gave.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int num = base.CompareTo(obj, context);
			if (context != 5)
			{
				return num;
			}
			int overridesResult = this.CompareOverrides(obj);
			if (overridesResult != 0)
			{
				return overridesResult;
			}
			// A non-column object skips the field checks and keeps the base ordering.
			BrxColumnData that = obj as BrxColumnData;
			if (that == null)
			{
				return num;
			}
			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxQuantityDataArray otherLayers = null;
			double thisValue = 0.0;
			double otherValue = 0.0;
			base.getFieldValue(1, ref thisValue);
			that.getFieldValue(1, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			base.getFieldValue(9, ref thisValue);
			that.getFieldValue(9, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			base.getFieldValue(10, ref thisValue);
			that.getFieldValue(10, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			base.getFieldValue(11, ref thisValue);
			that.getFieldValue(11, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			base.getFieldValue(4, ref thisValue);
			that.getFieldValue(4, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			base.getFieldValue(6, ref thisValue);
			that.getFieldValue(6, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			base.getFieldValue(5, ref thisValue);
			that.getFieldValue(5, ref otherValue);
			if (BrxUtilDb.compare(thisValue, otherValue) != 0)
			{
				return num;
			}
			// Element type is compared only after all scalar fields match, and a non-zero result
			// is returned as it stands.
			int elementTypeResult = this.compareElementType(that, true);
			if (elementTypeResult != 0)
			{
				return elementTypeResult;
			}
			base.getFieldValue(3, ref brxQuantityDataArray);
			that.getFieldValue(3, ref otherLayers);
			// A missing layer array on either side returns -1, whichever side it is.
			if (brxQuantityDataArray == null)
			{
				return -1;
			}
			if (otherLayers == null)
			{
				return -1;
			}
			if (BrxUtilDb.compare(brxQuantityDataArray.size(), otherLayers.size()) != 0)
			{
				return num;
			}
			// Layers are compared pairwise by position with context 5. A pair where either entry
			// is not a BrxStructuralFramingLayerData is skipped, so only typed layer pairs can
			// cause a mismatch.
			int i = 0;
			int layerCount = brxQuantityDataArray.size();
			while (i < layerCount)
			{
				BrxStructuralFramingLayerData brxStructuralFramingLayerData = brxQuantityDataArray.getAt(i) as BrxStructuralFramingLayerData;
				if (brxStructuralFramingLayerData != null)
				{
					BrxStructuralFramingLayerData otherLayer = otherLayers.getAt(i) as BrxStructuralFramingLayerData;
					if (otherLayer != null)
					{
						if (brxStructuralFramingLayerData.CompareTo(otherLayer, 5) != 0)
						{
							return num;
						}
					}
				}
				i++;
			}
			// Zero is returned only when every check above found the two columns equal.
			return 0;
		}

		/// <summary>
		/// NewDataType 0 gives a plain new instance. Any other value asks the standard manager for
		/// data type 23, the same value getDataType returns, so the manager can return a
		/// standard-specific subclass. The method returns null, after a debug message, when no
		/// manager is set or when the manager does not yield a BrxColumnData.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			if (newDataType == 0)
			{
				return new BrxColumnData();
			}
			BrxIData brxIData = null;
			BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxColumnData"));
				return null;
			}
			standardManager.createData(ref brxIData, (DataType)23);
			BrxColumnData brxColumnData = brxIData as BrxColumnData;
			if (brxColumnData == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxColumnData"));
				return null;
			}
			return brxColumnData;
		}

		/// <summary>
		/// Objects that are not a BrxColumnData are ignored without an error. After the base copy,
		/// the layer array in slot 3 belongs to this object, so each structural layer's ParentData
		/// is pointed back here instead of at the source.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			BrxColumnData brxColumnData = obj as BrxColumnData;
			if (brxColumnData == null)
			{
				return;
			}
			this.mbIsStructural = brxColumnData.mbIsStructural;
			base.copyFrom(obj, context);
			BrxQuantityDataArray brxQuantityDataArray = null;
			base.getFieldValue(3, ref brxQuantityDataArray);
			if (brxQuantityDataArray != null)
			{
				int i = 0;
				int num = brxQuantityDataArray.size();
				if (0 < num)
				{
					do
					{
						BrxStructuralFramingLayerData brxStructuralFramingLayerData = brxQuantityDataArray.getAt(i) as BrxStructuralFramingLayerData;
						if (brxStructuralFramingLayerData != null)
						{
							brxStructuralFramingLayerData.ParentData = this;
						}
						i++;
					}
					while (i < num);
				}
				// Faces are copied only when a layer array is present. AddRange adds the source's
				// BrxFaceData references, so both columns then share the same face objects.
				this.mFaceCircumference.copyFrom(brxColumnData.mFaceCircumference);
				this.mbIsStructural = brxColumnData.mbIsStructural;
				this.mFacesFootingArea.Clear();
				this.mFacesFootingArea.AddRange(brxColumnData.mFacesFootingArea);
				this.mFacesGirthedArea.Clear();
				this.mFacesGirthedArea.AddRange(brxColumnData.mFacesGirthedArea);
			}
		}

		/// <summary>
		/// A null context, property set or grid returns status 3 before anything is built. After
		/// that, each step's non-zero status stops the chain in order: context menu, base
		/// properties, then the level parameter in the structural frame group.
		/// </summary>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null)
			{
				return (ResultStatus)3;
			}
			if (context.Properties == null)
			{
				return (ResultStatus)3;
			}
			if (context.Properties.DataGridView == null)
			{
				return (ResultStatus)3;
			}
			ResultStatus resultStatus = this.createContextMenu(context, false, false, true, true, true, true, true);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			resultStatus = base.createProperties(context);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			resultStatus = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiStructuralFrame", 15);
			// The result of adding the invisible properties is not checked, so the returned status
			// is the level parameter's.
			this.createInvisiblePropertiesToDialog("FieldGroupBbiStructuralFrame", context);
			return resultStatus;
		}

		/// <summary>
		/// The base handler runs first and its failure wins. Then each missing link in the chain
		/// from property to parent array, grid and current value returns status 3. Otherwise the
		/// method returns 0 without further changes.
		/// </summary>
		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			if (propertyModified == null)
			{
				return (ResultStatus)3;
			}
			if (propertyModified.Parent == null)
			{
				return (ResultStatus)3;
			}
			BrxPropertyArrayArray parent = propertyModified.Parent.Parent;
			if (parent == null)
			{
				return (ResultStatus)3;
			}
			if (parent.DataGridView == null)
			{
				return (ResultStatus)3;
			}
			if (propertyModified.Value == null)
			{
				return (ResultStatus)3;
			}
			if (propertyModified.Value.ValueCurrent == null)
			{
				return (ResultStatus)3;
			}
			_ = parent.CurrentData;
			return 0;
		}

		/// <summary>
		/// Delegates to the base. The column-specific dialog values are written in
		/// setAdditionalDataToDialog.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			return base.setDataToDialog(context);
		}

		/// <summary>
		/// The CurveArray is one scratch buffer reused by every face in the girthed and footing
		/// branches and disposed when the method leaves the using block. A context that is not a
		/// BrxHighlightContext returns status 3.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;
			using (Autodesk.Revit.DB.CurveArray curveArray = new Autodesk.Revit.DB.CurveArray())
			{
				if (brxHighlightContext == null)
				{
					return (ResultStatus)3;
				}
				// Counting mode for method 15 only tallies faces. It adds one when the
				// circumference has at least one grid line and returns without highlighting or
				// calling the base.
				if (brxHighlightContext.CountFacesForHighlightEnabled && brxHighlightContext.HighlightMethod == (HighlightMethod)15)
				{
					if (this.mFaceCircumference.GridLines != null && this.mFaceCircumference.GridLines.Size > 0)
					{
						brxHighlightContext.TotalCountOfFacesForHighlight = brxHighlightContext.TotalCountOfFacesForHighlight + 1;
					}
					return 0;
				}
				if (brxHighlightContext.HighlightElements)
				{
					// Methods 0 and 4 fall to the else branch and highlight only the layer array.
					// Methods 9, 10 and 15 draw girthed faces, footing faces or circumference grid
					// lines. Method 5 highlights the layers and also the element itself when there
					// are no layers.
					if (brxHighlightContext.HighlightMethod != 0 && brxHighlightContext.HighlightMethod != (HighlightMethod)4)
					{
						if (brxHighlightContext.HighlightMethod == (HighlightMethod)9)
						{
							foreach (BrxFaceData current in this.FacesGirthedArea)
							{
								current.generateHashLines(obj, curveArray);
								brxHighlightContext.addCurves(curveArray, 1);
							}
						}
						else if (brxHighlightContext.HighlightMethod == (HighlightMethod)10)
						{
							foreach (BrxFaceData footingFace in this.FacesFootingArea)
							{
								footingFace.generateHashLines(obj, curveArray);
								brxHighlightContext.addCurves(curveArray, 1);
							}
						}
						else if (brxHighlightContext.HighlightMethod == (HighlightMethod)15)
						{
							if (this.mFaceCircumference.GridLines != null)
							{
								brxHighlightContext.addCurves(this.mFaceCircumference.GridLines, true, 1);
							}
						}
						else if (brxHighlightContext.HighlightMethod == (HighlightMethod)5)
						{
							BrxQuantityDataArray brxQuantityDataArray = null;
							base.getFieldValue(3, ref brxQuantityDataArray);
							brxHighlightContext.highlightQuantityDataArray(brxQuantityDataArray, false, false);
							if (brxQuantityDataArray == null || brxQuantityDataArray.size() == 0)
							{
								brxHighlightContext.ElementIds.add(base.ElementId.ElementId);
							}
						}
					}
					else
					{
						BrxQuantityDataArray layers = null;
						base.getFieldValue(3, ref layers);
						brxHighlightContext.highlightQuantityDataArray(layers, false, false);
					}
					// For every method except 5, the element, its associated parts and the solids
					// cutting it are added to the transparency set. The temporary id array is
					// disposed in the finally block.
					if (brxHighlightContext.HighlightMethod != (HighlightMethod)5)
					{
						ElementId elementId = this.mElementId.ElementId;
						if (elementId != null)
						{
							brxHighlightContext.ElementToSetTransparencyIds.add(elementId);
							BrxElementIdArray brxElementIdArray = new BrxElementIdArray();
							try
							{
								BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(elementId, brxElementIdArray);
								brxHighlightContext.ElementToSetTransparencyIds.add(brxElementIdArray);
								Element element = this.mElementId.getElement();
								if (element != null)
								{
									brxHighlightContext.ElementToSetTransparencyIds.add(SolidSolidCutUtils.GetCuttingSolids(element));
								}
							}
							finally
							{
								((IDisposable)brxElementIdArray).Dispose();
							}
						}
					}
				}
				// Isolation with method 1 collects the element, its quantity-id element and tag
				// when the manager finds them, its associated parts and its cutting solids. It
				// then returns without calling base.highlight.
				if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == (HighlightIsolateMethod)1)
				{
					ElementId elementId = this.mElementId.ElementId;
					if (elementId != null)
					{
						brxHighlightContext.ElementToIsolateIds.add(elementId);
						BrxBbiQuantityIdData brxBbiQuantityIdData = null;
						if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(this.mElementId.ElementId, ref brxBbiQuantityIdData) == 0 && brxBbiQuantityIdData != null)
						{
							if (brxBbiQuantityIdData.ElementId != null)
							{
								brxHighlightContext.ElementToIsolateIds.add(brxBbiQuantityIdData.ElementId.ElementId);
							}
							if (brxBbiQuantityIdData.TagElement != null)
							{
								brxHighlightContext.ElementToIsolateIds.add(brxBbiQuantityIdData.TagElement.Id);
							}
						}
						BrxElementIdArray brxElementIdArray = new BrxElementIdArray();
						try
						{
							BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(elementId, brxElementIdArray);
							brxHighlightContext.ElementToIsolateIds.add(brxElementIdArray);
							Element element = this.mElementId.getElement();
							if (element != null)
							{
								brxHighlightContext.ElementToIsolateIds.add(SolidSolidCutUtils.GetCuttingSolids(element));
							}
						}
						finally
						{
							((IDisposable)brxElementIdArray).Dispose();
						}
					}
					return 0;
				}
				// This point is reached only when isolation with method 1 was not requested.
				base.highlight(obj);
				return 0;
			}
		}

		/// <summary>
		/// A context of type 0 only sets priority 2. Any other context, null included, registers a
		/// configuration of the listed fields under standard 201 and then the field definitions
		/// from registerFields. Fields 240 to 244 and 248 to 250 are the ones registerFields
		/// defines.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == 0)
			{
				registerContextData.Priority = (BrxRegisterContextData.EPriority)2;
			}
			else
			{
				Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
				if (brxQuantityConfigurationData != null)
				{
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)191);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)201);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)202);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)192);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)240);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)241);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)242);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)243);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)244);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)248);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)249);
					brxQuantityConfigurationData.addField((BuildingBookStandard)201, (Fields)250);
				}
				this.registerData(registerContextData, brxQuantityConfigurationData);
				BrxColumnData.registerFields();
			}
		}

		/// <summary>
		/// Process types 6, 12, 14 and 16 are handled here, and all others go to the base.
		/// </summary>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			// Type 6 sums the volume of every structural layer whose flag field 2 reads false and
			// stores the sum in slot 1. Example: layers of 0.4 and 0.6 with neither flagged give
			// 1.0. A null layer array returns status 3, and an empty array leaves the stored
			// volume unchanged.
			if (processType == (ProcessType)6)
			{
				BrxQuantityDataArray brxQuantityDataArray = null;
				double totalVolume = 0.0;
				bool flag = true;
				double layerVolume = 0.0;
				base.getFieldValue(3, ref brxQuantityDataArray);
				if (brxQuantityDataArray == null)
				{
					return (ResultStatus)3;
				}
				int i = 0;
				int layerCount = brxQuantityDataArray.size();
				if (0 < layerCount)
				{
					do
					{
						BrxStructuralFramingLayerData brxStructuralFramingLayerData = brxQuantityDataArray.getAt(i) as BrxStructuralFramingLayerData;
						if (brxStructuralFramingLayerData != null)
						{
							brxStructuralFramingLayerData.getFieldValue(2, ref flag);
							if (!flag)
							{
								brxStructuralFramingLayerData.getFieldValue(1, ref layerVolume);
								totalVolume = layerVolume + totalVolume;
							}
						}
						i++;
					}
					while (i < layerCount);
				}
				if (brxQuantityDataArray.size() > 0)
				{
					base.setFieldValue(1, totalVolume);
				}
			}
			else if (processType == (ProcessType)12)
			{
				// Type 12 answers 1 for field 201 and defers every other field to the base.
				if (context.FieldDefinitionData.DataField == (Fields)201)
				{
					context.IntValue = 1;
				}
				else
				{
					base.process((ProcessType)12, context);
				}
			}
			else if (processType == (ProcessType)14)
			{
				// Type 14 answers 0 for in-place void elements. Otherwise it answers 1 only for
				// the height, width, depth, circumference, girthed area and footing area fields
				// that registerFields defines, and 0 for the rest.
				if (BrxUtil.isElementInPlaceVoid(this.ElementId.getElement()))
				{
					context.IntValue = 0;
				}
				else if (context.FieldDefinitionData.DataField == (Fields)249 || context.FieldDefinitionData.DataField == (Fields)248 || context.FieldDefinitionData.DataField == (Fields)250 || context.FieldDefinitionData.DataField == (Fields)242 || context.FieldDefinitionData.DataField == (Fields)241 || context.FieldDefinitionData.DataField == (Fields)240)
				{
					context.IntValue = 1;
				}
				else
				{
					context.IntValue = 0;
				}
			}
			else if (processType == (ProcessType)16)
			{
				// Type 16 always offers 5 and adds 0, 4, 9, 10 and 15 when data was found. These
				// are the same numbers highlight branches on for its highlight method.
				BrxIntArray brxIntArray = new BrxIntArray();
				brxIntArray.Add(5);
				if (context.FoundData)
				{
					brxIntArray.Add(0);
					brxIntArray.Add(4);
					brxIntArray.Add(9);
					brxIntArray.Add(10);
					brxIntArray.Add(15);
				}
				context.ExtraData = brxIntArray;
			}
			else
			{
				return base.process(processType, context);
			}
			return 0;
		}

		public override DataType getDataType()
		{
			return (DataType)23;
		}

		/// <summary>
		/// General index 473 is served from the name slot 0. Other indices go to the base.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			if (nIndex == 473)
			{
				return base.getFieldValueExt(0, ref sValue);
			}
			return base.getGeneralFieldValueExt(nIndex, ref sValue);
		}

		/// <summary>
		/// Only index 485, the layer array in slot 3, is served. Other indices return status 5
		/// without consulting the base.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
		{
			if (nIndex == 485)
			{
				return base.getFieldValueExt(3, ref arr);
			}
			return (ResultStatus)5;
		}

		/// <summary>
		/// Index 475 maps to the quantity ids in slot 7 and 489 to the host quantity ids in slot 8.
		/// Anything else returns status 5.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
		{
			if (nIndex == 475)
			{
				return base.getFieldValueExt(7, ref intArray);
			}
			if (nIndex == 489)
			{
				return base.getFieldValueExt(8, ref intArray);
			}
			return (ResultStatus)5;
		}

		/// <summary>
		/// Indices 480, 497, 498 and 507 map to volume, footing area, girthed area and
		/// circumference. Index 476 is answered with a fixed 1.0 rather than from a stored slot.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (nIndex == 480)
			{
				return base.getFieldValueExt(1, ref dValue);
			}
			if (nIndex == 476)
			{
				dValue = 1.0;
				return 0;
			}
			if (nIndex == 497)
			{
				return base.getFieldValueExt(6, ref dValue);
			}
			if (nIndex == 498)
			{
				return base.getFieldValueExt(5, ref dValue);
			}
			if (nIndex == 507)
			{
				return base.getFieldValueExt(4, ref dValue);
			}
			return (ResultStatus)5;
		}

		/// <summary>
		/// Index 484 reads the ignore flag in slot 2. Other indices return status 5.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, [MarshalAs(UnmanagedType.U1)] ref bool bValue)
		{
			if (nIndex == 484)
			{
				return base.getFieldValueExt(2, ref bValue);
			}
			return (ResultStatus)5;
		}

		/// <summary>
		/// When the element type changed, the method returns 0 without copying anything. Otherwise,
		/// after the base update, volume is recomputed from the layers. process type 6 does not
		/// read its context, so passing null is acceptable there.
		/// </summary>
		public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
		{
			BrxColumnData brxColumnData = oldData as BrxColumnData;
			if (brxColumnData == null)
			{
				return (ResultStatus)3;
			}
			if (this.mElementTypeId.CompareTo(brxColumnData.mElementTypeId) != 0)
			{
				return 0;
			}
			base.update(oldData, context);
			this.process((ProcessType)6, null);
			return 0;
		}

		/// <summary>
		/// Writes the level parameter and invisible properties under the same group name that
		/// createProperties used. Only the second step's status is returned.
		/// </summary>
		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiStructuralFrame", this.mElementId.getElement(), true);
			return this.addInvisiblePropertiesToDialog("FieldGroupBbiStructuralFrame", context);
		}

		/// <summary>
		/// The new face is added to the list before its loops are filled. The curve array is then
		/// normalised in place: converted to lines and arcs, gathered into loops, oriented, and
		/// stripped of collinear joints. The join step can replace the reference curve, which
		/// starts as baseCurve and is stored on the face afterwards. Info is reset to 0.
		/// </summary>
		public virtual ResultStatus addFacesFootingArea(Autodesk.Revit.DB.CurveArrArray cvArr, Autodesk.Revit.DB.Curve baseCurve, XYZ normal)
		{
			BrxFaceData brxFaceData = new BrxFaceData();
			Autodesk.Revit.DB.Curve curve = baseCurve;
			if (cvArr == null)
			{
				return (ResultStatus)3;
			}
			if (brxFaceData == null)
			{
				return (ResultStatus)3;
			}
			this.mFacesFootingArea.Add(brxFaceData);
			BrxGeometryUtils.convertCurveArrayToLinesAndArcs(cvArr);
			BrxGeometryUtils.getCurveLoops(cvArr, true);
			BrxGeometryUtils.orientCurves(cvArr);
			BrxGeometryUtils.joinCollinearCurves(cvArr, true, true, ref curve);
			// Each non-null CurveArray becomes one loop of the same face, so several loops form
			// one footing face.
			IEnumerator enumerator = cvArr.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Autodesk.Revit.DB.CurveArray curveArray = (Autodesk.Revit.DB.CurveArray)enumerator.Current;
					if (curveArray != null)
					{
						brxFaceData.addLoop(curveArray);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			brxFaceData.Curve = curve;
			brxFaceData.Normal = normal;
			brxFaceData.Info = 0;
			return 0;
		}

		/// <summary>
		/// Normalisation matches addFacesFootingArea, but the face's Curve and Normal come from
		/// geometry. The first loop that yields a plane sets Curve to a line from the plane origin
		/// along XVec and Normal to YVec.
		/// </summary>
		public virtual ResultStatus addFacesGirthedArea(Autodesk.Revit.DB.CurveArrArray curveArrArray)
		{
			BrxFaceData brxFaceData = new BrxFaceData();
			Autodesk.Revit.DB.Plane plane = null;
			Autodesk.Revit.DB.Curve curve = null;
			if (curveArrArray == null)
			{
				return (ResultStatus)3;
			}
			if (brxFaceData == null)
			{
				return (ResultStatus)3;
			}
			this.mFacesGirthedArea.Add(brxFaceData);
			BrxGeometryUtils.convertCurveArrayToLinesAndArcs(curveArrArray);
			BrxGeometryUtils.getCurveLoops(curveArrArray, true);
			BrxGeometryUtils.orientCurves(curveArrArray);
			BrxGeometryUtils.joinCollinearCurves(curveArrArray, true, true, ref curve);
			IEnumerator enumerator = curveArrArray.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Autodesk.Revit.DB.CurveArray curveArray = (Autodesk.Revit.DB.CurveArray)enumerator.Current;
					if (curveArray != null)
					{
						brxFaceData.addLoop(curveArray);
						if (brxFaceData.Curve == null || brxFaceData.Normal == null)
						{
							// Revit application exceptions from plane fitting or line creation are
							// swallowed, so a degenerate loop is skipped and a later loop can
							// still supply Curve and Normal.
							try
							{
								plane = null;
								BrxGeometryUtils.getPlaneFromCurves(curveArray, ref plane);
								if (plane != null)
								{
									brxFaceData.Curve = Line.CreateBound(plane.Origin, plane.Origin + plane.XVec);
									brxFaceData.Normal = plane.YVec;
								}
							}
							catch (Autodesk.Revit.Exceptions.ApplicationException)
							{
							}
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return 0;
		}

		/// <summary>
		/// The face is appended only when setGeometry succeeds. Its status is returned as it
		/// stands, so a failed face leaves the list unchanged.
		/// </summary>
		public virtual ResultStatus addFacesGirthedArea(Autodesk.Revit.DB.Face face)
		{
			if (face == null)
			{
				return (ResultStatus)3;
			}
			BrxFaceData brxFaceData = new BrxFaceData();
			if (brxFaceData == null)
			{
				return (ResultStatus)3;
			}
			ResultStatus result = brxFaceData.setGeometry(face);
			if (result != 0)
			{
				return result;
			}
			this.mFacesGirthedArea.Add(brxFaceData);
			return 0;
		}

		/// <summary>
		/// Fetches the cached object for data type 23 and asks it for a new instance with
		/// NewDataType 1. The result therefore always comes through the standard manager path of
		/// createNew and is null when either step fails.
		/// </summary>
		public static BrxColumnData createInstance()
		{
			BrxColumnData brxColumnData = BrxCacheManager.getObject((DataType)23) as BrxColumnData;
			if (brxColumnData == null)
			{
				return null;
			}
			return brxColumnData.createNew((NewDataType)1) as BrxColumnData;
		}

		/// <summary>
		/// The group is registered under field group 24 for data type 23, and each definition's
		/// DataIndex ties it to an EFields slot. For example, field 240 maps to slot 4 and field
		/// 248 maps to slot 9. result holds only the status of the latest add call, so the returned
		/// value reflects the depth definition.
		/// </summary>
		public static ResultStatus registerFields()
		{
			BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();
			BrxStringResource brxStringResource = new BrxStringResource();
			if (brxFieldsManager == null)
			{
				return (ResultStatus)3;
			}
			if (brxStringResource == null)
			{
				return (ResultStatus)3;
			}
			// The one string resource is shared by every definition below as the text shown when a
			// value is not set.
			brxStringResource.set("StrValueNotAvailable", true, (Modules)2, 0);
			BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();
			ResultStatus result = 0;
			if (brxFieldDefinitionGroupData != null)
			{
				brxFieldDefinitionGroupData.Name.set("FieldGroupBbiStructuralFrame", false, (Modules)(-1), (Culture)(-1));
				brxFieldDefinitionGroupData.Index = 0;
				brxFieldDefinitionGroupData.TreeLevels = 0;
				result = brxFieldsManager.addFieldDefinitionGroup((FieldGroups)24, (DataType)23, brxFieldDefinitionGroupData);
				// The child array definition is taken from field 192, which registerData also
				// lists in the configuration.
				brxFieldDefinitionGroupData.ChildDataArrayFieldDefinitionData = brxFieldsManager.getFieldDefinition((Fields)192);
				BrxFieldDefinitionDataDouble brxFieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();
				if (brxFieldDefinitionDataDouble != null)
				{
					// UiIndex sets display order separately from DataIndex. Circumference shows
					// tenth while girthed area, footing area, height, width and depth take places
					// five to nine.
					brxFieldDefinitionDataDouble.Name.set("FieldCircumference", true, (Modules)2, 0);
					brxFieldDefinitionDataDouble.UiGroupData = brxFieldDefinitionGroupData;
					brxFieldDefinitionDataDouble.UiIndex = 10;
					brxFieldDefinitionDataDouble.DataIndex = 4;
					brxFieldDefinitionDataDouble.UiEditable = true;
					brxFieldDefinitionDataDouble.UiProcessModified = true;
					brxFieldDefinitionDataDouble.UiCanBeOverriden = true;
					brxFieldDefinitionDataDouble.UiProcessCanBeOverriden = true;
					brxFieldDefinitionDataDouble.UiReadOnly = true;
					brxFieldDefinitionDataDouble.UiProcessReadOnly = true;
					brxFieldDefinitionDataDouble.UiUnits = (Jalranix.BrxEnums.Units)7;
					brxFieldDefinitionDataDouble.UiProcessNotAvailable = true;
					brxFieldDefinitionDataDouble.UiShowWhenValueNotSet = brxStringResource;
					brxFieldDefinitionDataDouble.UiValidationArray.add(brxFieldsManager.ValidatorLength);
					result = brxFieldsManager.addFieldDefinition((Fields)240, brxFieldDefinitionDataDouble);
				}
				BrxFieldDefinitionDataDouble fieldGirthedArea = new BrxFieldDefinitionDataDouble();
				if (fieldGirthedArea != null)
				{
					fieldGirthedArea.Name.set("FieldGirthedArea", true, (Modules)2, 0);
					fieldGirthedArea.UiGroupData = brxFieldDefinitionGroupData;
					fieldGirthedArea.UiIndex = 5;
					fieldGirthedArea.DataIndex = 5;
					fieldGirthedArea.UiEditable = true;
					fieldGirthedArea.UiProcessReadOnly = true;
					fieldGirthedArea.UiProcessModified = true;
					fieldGirthedArea.UiCanBeOverriden = true;
					fieldGirthedArea.UiProcessCanBeOverriden = true;
					fieldGirthedArea.UiReadOnly = true;
					// Area fields use units 8 with the area validator, while length fields such as
					// circumference, height, width and depth use units 7 with the length
					// validator.
					fieldGirthedArea.UiUnits = (Jalranix.BrxEnums.Units)8;
					fieldGirthedArea.UiProcessNotAvailable = true;
					fieldGirthedArea.UiShowWhenValueNotSet = brxStringResource;
					fieldGirthedArea.UiValidationArray.add(brxFieldsManager.ValidatorArea);
					result = brxFieldsManager.addFieldDefinition((Fields)241, fieldGirthedArea);
				}
				BrxFieldDefinitionDataDouble fieldFootingArea = new BrxFieldDefinitionDataDouble();
				if (fieldFootingArea != null)
				{
					fieldFootingArea.Name.set("FieldFootingArea", true, (Modules)2, 0);
					fieldFootingArea.UiGroupData = brxFieldDefinitionGroupData;
					fieldFootingArea.UiIndex = 6;
					fieldFootingArea.DataIndex = 6;
					fieldFootingArea.UiEditable = true;
					fieldFootingArea.UiProcessReadOnly = true;
					fieldFootingArea.UiProcessModified = true;
					fieldFootingArea.UiCanBeOverriden = true;
					fieldFootingArea.UiProcessCanBeOverriden = true;
					fieldFootingArea.UiReadOnly = true;
					fieldFootingArea.UiUnits = (Jalranix.BrxEnums.Units)8;
					fieldFootingArea.UiProcessNotAvailable = true;
					fieldFootingArea.UiShowWhenValueNotSet = brxStringResource;
					fieldFootingArea.UiValidationArray.add(brxFieldsManager.ValidatorArea);
					result = brxFieldsManager.addFieldDefinition((Fields)242, fieldFootingArea);
				}
				BrxFieldDefinitionDataIntegerArray brxFieldDefinitionDataIntegerArray = new BrxFieldDefinitionDataIntegerArray();
				if (brxFieldDefinitionDataIntegerArray != null)
				{
					brxFieldDefinitionDataIntegerArray.Name.set("FieldQuantityId", true, (Modules)2, 0);
					brxFieldDefinitionDataIntegerArray.UiGroupData = brxFieldDefinitionGroupData;
					brxFieldDefinitionDataIntegerArray.UiIndex = 14;
					brxFieldDefinitionDataIntegerArray.DataIndex = 7;
					brxFieldDefinitionDataIntegerArray.UiEditable = true;
					// Only the quantity id array is marked Sorted, and the host quantity id array
					// below is not.
					brxFieldDefinitionDataIntegerArray.Sorted = true;
					brxFieldDefinitionDataIntegerArray.UiShowWhenValueNotSet = brxStringResource;
					result = brxFieldsManager.addFieldDefinition((Fields)243, brxFieldDefinitionDataIntegerArray);
				}
				BrxFieldDefinitionDataIntegerArray fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
				if (fieldHostQuantityId != null)
				{
					fieldHostQuantityId.Name.set("FieldHostQuantityId", true, (Modules)2, 0);
					fieldHostQuantityId.UiGroupData = brxFieldDefinitionGroupData;
					fieldHostQuantityId.UiIndex = 18;
					fieldHostQuantityId.DataIndex = 8;
					fieldHostQuantityId.UiEditable = true;
					fieldHostQuantityId.UiShowWhenValueNotSet = brxStringResource;
					result = brxFieldsManager.addFieldDefinition((Fields)244, fieldHostQuantityId);
				}
				// Height, width and depth are defined alike apart from name, UI position, data
				// slot and field id, so a change to one usually applies to all three.
				BrxFieldDefinitionDataDouble fieldHeight = new BrxFieldDefinitionDataDouble();
				if (fieldHeight != null)
				{
					fieldHeight.Name.set("FieldHeight", true, (Modules)2, 0);
					fieldHeight.UiGroupData = brxFieldDefinitionGroupData;
					fieldHeight.UiIndex = 7;
					fieldHeight.DataIndex = 9;
					fieldHeight.UiEditable = true;
					fieldHeight.UiCanBeOverriden = true;
					fieldHeight.UiProcessCanBeOverriden = true;
					fieldHeight.UiReadOnly = true;
					fieldHeight.UiProcessReadOnly = true;
					fieldHeight.UiUnits = (Jalranix.BrxEnums.Units)7;
					fieldHeight.UiProcessModified = true;
					fieldHeight.UiShowWhenValueNotSet = brxStringResource;
					fieldHeight.UiValidationArray.add(brxFieldsManager.ValidatorLength);
					result = brxFieldsManager.addFieldDefinition((Fields)248, fieldHeight);
				}
				BrxFieldDefinitionDataDouble fieldWidth = new BrxFieldDefinitionDataDouble();
				if (fieldWidth != null)
				{
					fieldWidth.Name.set("FieldWidth", true, (Modules)2, 0);
					fieldWidth.UiGroupData = brxFieldDefinitionGroupData;
					fieldWidth.UiIndex = 8;
					fieldWidth.DataIndex = 10;
					fieldWidth.UiEditable = true;
					fieldWidth.UiCanBeOverriden = true;
					fieldWidth.UiProcessCanBeOverriden = true;
					fieldWidth.UiReadOnly = true;
					fieldWidth.UiProcessReadOnly = true;
					fieldWidth.UiUnits = (Jalranix.BrxEnums.Units)7;
					fieldWidth.UiProcessModified = true;
					fieldWidth.UiShowWhenValueNotSet = brxStringResource;
					fieldWidth.UiValidationArray.add(brxFieldsManager.ValidatorLength);
					result = brxFieldsManager.addFieldDefinition((Fields)249, fieldWidth);
				}
				BrxFieldDefinitionDataDouble fieldDepth = new BrxFieldDefinitionDataDouble();
				if (fieldDepth != null)
				{
					fieldDepth.Name.set("FieldDepth", true, (Modules)2, 0);
					fieldDepth.UiGroupData = brxFieldDefinitionGroupData;
					fieldDepth.UiIndex = 9;
					fieldDepth.DataIndex = 11;
					fieldDepth.UiEditable = true;
					fieldDepth.UiCanBeOverriden = true;
					fieldDepth.UiProcessCanBeOverriden = true;
					fieldDepth.UiReadOnly = true;
					fieldDepth.UiProcessReadOnly = true;
					fieldDepth.UiUnits = (Jalranix.BrxEnums.Units)7;
					fieldDepth.UiProcessModified = true;
					fieldDepth.UiShowWhenValueNotSet = brxStringResource;
					fieldDepth.UiValidationArray.add(brxFieldsManager.ValidatorLength);
					result = brxFieldsManager.addFieldDefinition((Fields)250, fieldDepth);
				}
			}
			return result;
		}
	}
}
