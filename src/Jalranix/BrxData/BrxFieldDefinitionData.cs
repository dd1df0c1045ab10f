/*
 * Describes one data field: the Fields entry and FieldTypes it stores, its data and UI ordering,
 * and UI flags that tell a properties dialog whether it is editable, read-only, available or
 * overridable. The persistence, dialog and copy hooks are virtual stubs that return
 * kNotImplementedYet, null or nothing, and subclasses override them. getProperty finds this
 * field's dialog property in two steps: the group's property array, chosen by the group Index,
 * then the entry keyed by this field's name. The isUi* methods combine fixed flags with an
 * optional per-quantity query through BrxQuantityData.process, where a nonzero IntValue in the
 * process context means yes.
 */
using System;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
	public class BrxFieldDefinitionData : BrxIPersistency, BrxIDataProperties, IDisposable
	{
		/// <summary>
		/// Shared instance created when the type is initialised. The field is not readonly, so any
		/// caller can replace it, and every user sees the change.
		/// </summary>
		public static BrxFieldDefinitionData mDefaultData = new BrxFieldDefinitionData();

		/// <summary>
		/// Owned by this object and disposed in Dispose. Its StringValue is the key getProperty
		/// uses to find this field's property.
		/// </summary>
		protected readonly BrxStringResource mName = new BrxStringResource();
		protected Fields mDataField;
		protected FieldTypes mFieldType;
		protected int mnDataIndex;
		/// <summary>
		/// When this is null and the properties context has SkipCalculation set, isUiReadOnly
		/// reports the field as read-only before any other check.
		/// </summary>
		protected BrxFieldCalculationData mFieldCalculationData;
		protected bool mbUiEditable;
		protected int mnUiIndex;
		protected BrxFieldDefinitionGroupData mUiGroupData;
		protected Units mUiUnits;
		protected bool mbUiMultiEdit;
		protected bool mbUiReadOnly;
		/// <summary>
		/// When true, isUiReadOnly asks the quantity through process(kUiReadOnly) instead of
		/// trusting mbUiReadOnly alone.
		/// </summary>
		protected bool mbUiProcessReadOnly;
		protected bool mbUiNotAvailable;
		/// <summary>
		/// When true, isUiNotAvailable asks the quantity through process(kUiNotAvailable);
		/// mbUiNotAvailable still wins when it is set.
		/// </summary>
		protected bool mbUiProcessNotAvailable;
		protected bool mbUiCanBeOverriden;
		/// <summary>
		/// Only consulted when mbUiCanBeOverriden is also true; it makes isUiOverridable ask the
		/// quantity rather than answer true directly.
		/// </summary>
		protected bool mbUiProcessCanBeOverriden;
		protected bool mbUiProcessModified;
		/// <summary>
		/// Owned by this object and disposed in Dispose before mName.
		/// </summary>
		protected readonly BrxDataValidationArray mUiValidationArray = new BrxDataValidationArray();
		protected object mUiShowWhenValueNotSet;
		protected object mMainDataIdValue;
		protected bool mbUIVisibleByDefault;
		protected bool mbUIColumnCanBeHidden;
		protected object mUIFilterMask;
		protected bool mbUiFilterValue;
		protected object mUiShowWhenFilteredValue;
		protected Fields mUiApplyToSubDataField;
		protected ProcessType mUiApplyToSubDataProcessType;
		protected int mnComponentCountIndex;

		/// <summary>
		/// Context-aware comparison: the base always returns -1, whatever the arguments.
		/// </summary>
		public virtual int CompareTo(object obj, int context)
		{
			return -1;
		}

		/// <summary>
		/// Orders definitions by the integer value of their DataField. Example: this has DataField
		/// 3 and the other has 5, so 3.CompareTo(5) gives -1 and this sorts first. A null or
		/// non-definition argument returns 1, which places this instance after it.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			BrxFieldDefinitionData fieldDefinitionData = obj as BrxFieldDefinitionData;
			if (fieldDefinitionData == null)
			{
				return 1;
			}
			int dataField = (int)fieldDefinitionData.mDataField;
			int dataField2 = (int)mDataField;
			return dataField2.CompareTo(dataField);
		}

		public virtual object getDataId(int context)
		{
			return null;
		}

		public virtual object createNew(NewDataType newDataType)
		{
			return null;
		}

		public virtual void copyFrom(object obj, int context)
		{
		}

		public virtual ResultStatus createProperties(BrxPropertiesContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus getDataFromDialog(BrxPropertiesContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus highlight(object obj)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus getParameters(BrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus setParameters(BrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Each missing link returns null: no context, no property arrays, no UI group, or no array
		/// at the group's Index. The final lookup is by this field's name string, and the as-cast
		/// also yields null if the stored entry is not a BrxPropertyBase.
		/// </summary>
		public BrxPropertyBase getProperty(BrxPropertiesContext context)
		{
			BrxPropertyBase result = null;
			if (context == null)
			{
				return result;
			}
			BrxPropertyArrayArray properties = context.Properties;
			if (properties == null)
			{
				return null;
			}
			BrxFieldDefinitionGroupData groupData = mUiGroupData;
			if (groupData == null)
			{
				return null;
			}
			// value starts as null and is checked after the call, so a lookup that leaves it
			// unassigned is treated as "no array for this group".
			BrxPropertyArray value = null;
			properties.getPropertyArray(ref value, groupData.Index);
			if (value == null)
			{
				return null;
			}
			return value.get(mName.StringValue) as BrxPropertyBase;
		}

		public bool UiEditable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiEditable;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiEditable = value;
			}
		}

		public int UiIndex
		{
			get
			{
				return mnUiIndex;
			}
			set
			{
				mnUiIndex = value;
			}
		}

		public BrxFieldDefinitionGroupData UiGroupData
		{
			get
			{
				return mUiGroupData;
			}
			set
			{
				mUiGroupData = value;
			}
		}

		public BrxStringResource Name
		{
			get
			{
				return mName;
			}
		}

		public FieldTypes FieldType
		{
			get
			{
				return mFieldType;
			}
			set
			{
				mFieldType = value;
			}
		}

		public int DataIndex
		{
			get
			{
				return mnDataIndex;
			}
			set
			{
				mnDataIndex = value;
			}
		}

		public Fields DataField
		{
			get
			{
				return mDataField;
			}
			set
			{
				mDataField = value;
			}
		}

		public object MainDataIdValue
		{
			get
			{
				return mMainDataIdValue;
			}
			set
			{
				mMainDataIdValue = value;
			}
		}

		public BrxFieldCalculationData FieldCalculationData
		{
			get
			{
				return mFieldCalculationData;
			}
			set
			{
				mFieldCalculationData = value;
			}
		}

		public int ComponentCountIndex
		{
			get
			{
				return mnComponentCountIndex;
			}
			set
			{
				mnComponentCountIndex = value;
			}
		}

		public Units UiUnits
		{
			get
			{
				return mUiUnits;
			}
			set
			{
				mUiUnits = value;
			}
		}

		public bool UiMultiEdit
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiMultiEdit;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiMultiEdit = value;
			}
		}

		public bool UiReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiReadOnly;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiReadOnly = value;
			}
		}

		public bool UiNotAvailable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiNotAvailable;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiNotAvailable = value;
			}
		}

		public bool UiProcessReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiProcessReadOnly;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiProcessReadOnly = value;
			}
		}

		public bool UiProcessCanBeOverriden
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiProcessCanBeOverriden;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiProcessCanBeOverriden = value;
			}
		}

		public bool UiProcessNotAvailable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiProcessNotAvailable;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiProcessNotAvailable = value;
			}
		}

		public bool UiProcessModified
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiProcessModified;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiProcessModified = value;
			}
		}

		public BrxDataValidationArray UiValidationArray
		{
			get
			{
				return mUiValidationArray;
			}
		}

		public object UiShowWhenValueNotSet
		{
			get
			{
				return mUiShowWhenValueNotSet;
			}
			set
			{
				mUiShowWhenValueNotSet = value;
			}
		}

		public Fields UiApplyToSubDataField
		{
			get
			{
				return mUiApplyToSubDataField;
			}
			set
			{
				mUiApplyToSubDataField = value;
			}
		}

		public ProcessType UiApplyToSubDataProcessType
		{
			get
			{
				return mUiApplyToSubDataProcessType;
			}
			set
			{
				mUiApplyToSubDataProcessType = value;
			}
		}

		public bool UIVisibleByDefault
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUIVisibleByDefault;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUIVisibleByDefault = value;
			}
		}

		public bool UIColumnCanBeHidden
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUIColumnCanBeHidden;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUIColumnCanBeHidden = value;
			}
		}

		public bool UiFilterValue
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiFilterValue;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiFilterValue = value;
			}
		}

		public object UIFilterMask
		{
			get
			{
				return mUIFilterMask;
			}
			set
			{
				mUIFilterMask = value;
			}
		}

		public object UiShowWhenFilteredValue
		{
			get
			{
				return mUiShowWhenFilteredValue;
			}
			set
			{
				mUiShowWhenFilteredValue = value;
			}
		}

		public bool UiCanBeOverriden
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbUiCanBeOverriden;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbUiCanBeOverriden = value;
			}
		}

		/// <summary>
		/// context is dereferenced first, so it must not be null. A quantityData of null is only
		/// checked inside the process branch.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isUiReadOnly(BrxQuantityData quantityData, BrxPropertiesContext context)
		{
			// A field with no calculation data cannot be shown as editable while calculation is
			// skipped.
			if (context.SkipCalculation && mFieldCalculationData == null)
			{
				return true;
			}
			if (mbUiProcessReadOnly)
			{
				// Built fresh for each call and carries this definition and the dialog context, so
				// the quantity can tell which field it is being asked about.
				BrxProcessContextData brxProcessContextData = new BrxProcessContextData();
				brxProcessContextData.FieldDefinitionData = this;
				brxProcessContextData.PropertiesContext = context;
				if (quantityData == null)
				{
					return true;
				}
				// If process does not return kOk, control falls through to the fixed mbUiReadOnly
				// flag. Example: process returns kOk with IntValue 0, so the result is false even
				// when mbUiReadOnly is true.
				if (quantityData.process(ProcessType.kUiReadOnly, brxProcessContextData) == ResultStatus.kOk)
				{
					return brxProcessContextData.IntValue != 0;
				}
			}
			return mbUiReadOnly;
		}

		/// <summary>
		/// The fixed flag takes priority. The process query only runs when mbUiNotAvailable is
		/// false and mbUiProcessNotAvailable is true. A failed query yields false (available).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isUiNotAvailable(BrxQuantityData quantityData)
		{
			if (mbUiNotAvailable)
			{
				return true;
			}
			if (mbUiProcessNotAvailable)
			{
				BrxProcessContextData brxProcessContextData = new BrxProcessContextData();
				brxProcessContextData.FieldDefinitionData = this;
				// Without a quantity to ask, the field is treated as not available.
				if (quantityData == null)
				{
					return true;
				}
				if (quantityData.process(ProcessType.kUiNotAvailable, brxProcessContextData) == ResultStatus.kOk)
				{
					return brxProcessContextData.IntValue != 0;
				}
			}
			return false;
		}

		/// <summary>
		/// context must not be null, because IgnoreData is read first. If mbUiCanBeOverriden is
		/// false, the result is false whatever mbUiProcessCanBeOverriden holds.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isUiOverridable(BrxQuantityData quantityData, BrxPropertiesContext context)
		{
			if (context.IgnoreData)
			{
				return false;
			}
			bool flag = mbUiCanBeOverriden;
			// Overridable without a per-quantity check: true immediately.
			if (flag && !mbUiProcessCanBeOverriden)
			{
				return true;
			}
			if (flag && mbUiProcessCanBeOverriden)
			{
				BrxProcessContextData brxProcessContextData = new BrxProcessContextData();
				brxProcessContextData.FieldDefinitionData = this;
				brxProcessContextData.PropertiesContext = context;
				if (quantityData == null)
				{
					return true;
				}
				// A process result other than kOk falls through to false, so a failed query means
				// not overridable.
				if (quantityData.process(ProcessType.kUiCanBeOverriden, brxProcessContextData) == ResultStatus.kOk)
				{
					return brxProcessContextData.IntValue != 0;
				}
			}
			return false;
		}

		/// <summary>
		/// Base returns null, so callers must handle a missing field data object.
		/// </summary>
		public virtual BrxFieldData createFieldData()
		{
			return null;
		}

		/// <summary>
		/// Base does nothing; overrides decide how data moves from fieldDataFrom to fieldDataTo.
		/// </summary>
		public virtual void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
		{
		}

		public virtual ResultStatus applyToSubDataField(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Only mUiValidationArray and mName are released here. mName is disposed in a finally
		/// block so it is freed even if the validation array's Dispose throws. Referenced objects
		/// such as mUiGroupData and mFieldCalculationData are not disposed.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					((IDisposable)mUiValidationArray).Dispose();
				}
				finally
				{
					((IDisposable)mName).Dispose();
				}
			}
		}

		/// <summary>
		/// Runs the managed cleanup once, then calls GC.SuppressFinalize so the garbage collector
		/// skips finalisation for this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
