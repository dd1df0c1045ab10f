/*
 * Holds the state passed along with one properties operation: the property arrays, the
 * data-properties objects, a context type, an integer and an object payload, a list of extra
 * objects, and several flags. Both constructors set every flag to false, the type to kInvalid and
 * the payloads to empty. They differ only in whether the property arrays are supplied. op_Assign
 * copies another context into this one, and Dispose routes through a virtual Dispose(bool) so
 * derived contexts can add cleanup.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData {
  public class BrxPropertiesContext : IDisposable {
    protected BrxPropertyArrayArray mProperties;
    protected bool mAdd;
    protected PropertiesContextType mType;
    protected int mIntData;
    protected object mExtraData;
    /// <summary>
    /// The field is readonly, so this list instance lasts as long as the context. Callers holding
    /// it through ExtraDataArray see whatever op_Assign writes into it.
    /// </summary>
    protected readonly List<object> mExtraDataArray = new List<object>();
    protected bool mbDefaultData;
    protected bool mbDataNotAvailable;
    protected bool mbSkipCalculation;
    protected bool mbIgnoreData;
    protected bool mbIsFieldOverrideConflict;
    protected BrxIDataProperties mDataProperties;
    protected BrxIDataProperties mParentDataProperties;

    // Public Functions...
    public BrxPropertiesContext() {
      mProperties = null;
      mAdd = false;
      mType = PropertiesContextType.kInvalid;
      mIntData = 0;
      mExtraData = null;
      mbDefaultData = false;
      mbDataNotAvailable = false;
      mbSkipCalculation = false;
      mbIgnoreData = false;
      mDataProperties = null;
      mbIsFieldOverrideConflict=false;
    }

    /// <summary>
    /// The given property array is stored by reference, so later changes to it show through
    /// Properties.
    /// </summary>
    public BrxPropertiesContext(BrxPropertyArrayArray properties) {
      mProperties = properties;
      mAdd = false;
      mType = PropertiesContextType.kInvalid;
      mIntData = 0;
      mExtraData = null;
      mbDefaultData = false;
      mbDataNotAvailable = false;
      mbSkipCalculation = false;
      mbIgnoreData = false;
      mDataProperties = null;
      mbIsFieldOverrideConflict=false;
    }

    // Assignment operator...
    public void op_Assign(BrxPropertiesContext data) {
      // A null source leaves every field unchanged. After the copy, the reference fields point at
      // the same property arrays and data-properties objects as the source.
      if(data != null) {
        mProperties = data.mProperties;
        mDataProperties = data.mDataProperties;
        mParentDataProperties = data.mParentDataProperties;
        mAdd = data.mAdd;
        mType = data.mType;
        mExtraData = data.mExtraData;
        mIntData = data.mIntData;
        mbSkipCalculation = data.mbSkipCalculation;
        mbIgnoreData = data.mbIgnoreData;
        mbDataNotAvailable = data.mbDataNotAvailable;
        mbDefaultData = data.mbDefaultData;
        mbIsFieldOverrideConflict = data.mbIsFieldOverrideConflict;

        // The list is refilled in place, because the field is readonly. For example, copying from
        // a source whose list holds two objects leaves exactly those two objects here, whatever
        // this list held before.
        mExtraDataArray.Clear();
        mExtraDataArray.AddRange(data.mExtraDataArray);

        GC.KeepAlive(this);
      }
    }

    public BrxPropertyArrayArray Properties {
      get { return mProperties; }
      set { mProperties = value; }
    }

    public bool Add {
      get { return mAdd; }
      set { mAdd = value; }
    }

    public PropertiesContextType Type {
      get { return mType; }
      set { mType = value; }
    }

    public object ExtraData {
      get { return mExtraData; }
      set { mExtraData = value; }
    }

    public bool DefaultData {
      get { return mbDefaultData; }
      set { mbDefaultData = value; }
    }

    public bool DataNotAvailable {
      get { return mbDataNotAvailable; }
      set { mbDataNotAvailable = value; }
    }

    public int IntData {
      get { return mIntData; }
      set { mIntData = value; }
    }

    public bool SkipCalculation {
      get { return mbSkipCalculation; }
      set { mbSkipCalculation = value; }
    }

    public bool IgnoreData {
      get { return mbIgnoreData; }
      set { mbIgnoreData = value; }
    }

    public bool IsFieldOverrideConflict {
      get { return mbIsFieldOverrideConflict; }
      set { mbIsFieldOverrideConflict = value; }
    }

    public BrxIDataProperties DataProperties {
      get { return mDataProperties; }
      set { mDataProperties = value; }
    }

    public BrxIDataProperties ParentDataProperties {
      get { return mParentDataProperties; }
      set { mParentDataProperties = value; }
    }

    /// <summary>
    /// Returns the live list, so adding to it changes this context directly.
    /// </summary>
    public List<object> ExtraDataArray => mExtraDataArray;

    protected virtual void Dispose(bool disposing) {
      if(disposing)
        op_Assign(null);
    }

    public void Dispose() {
      // Passes true so that overrides in derived contexts run before finalization is suppressed.
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
