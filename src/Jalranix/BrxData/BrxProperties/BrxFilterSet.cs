using Jalranix.BrxEnums;
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
namespace Jalranix.BrxData.BrxProperties;
/// <summary>
/// One filter condition. It is persisted per user as four values under a single registry key.
/// </summary>
public class BrxPropertyFilter : IDisposable {
    /// <summary>
    ///     PropertyIndex
    /// </summary>
    protected int mnPropertyIndex;

    /// <summary>
    ///     Operator
    /// </summary>
    protected FilterOperator mOperator;

    /// <summary>
    ///     Value
    /// </summary>
    protected string msValue;

    /// <summary>
    ///     Property name for names prioritzed reference
    /// </summary>
    protected string msPropertyName;

    /// <summary>
    ///     Level
    /// </summary>
    protected int mnLevel;

    /// <summary>
    ///     Constructor
    /// </summary>
    public BrxPropertyFilter() {
        clear();
    }

    /// <summary>
    ///     Save PropertyFilter to Registry
    /// </summary>
    /// <param name="registryPath"></param>
    /// <returns></returns>
    public ResultStatus saveToReg(string registryPath) {
        var _key = Registry.CurrentUser.CreateSubKey(registryPath);
        if (_key == null) {
            GC.KeepAlive(this);
            return ResultStatus.kNullReference;
        }

        // Only the property name is stored, never PropertyIndex, so the index has to be set again
        // after loading.
        _key.SetValue("PropertyName", msPropertyName, RegistryValueKind.String);
        _key.SetValue("Operator", (int)mOperator, RegistryValueKind.DWord);
        _key.SetValue("Value", msValue, RegistryValueKind.String);
        _key.SetValue("Level", mnLevel, RegistryValueKind.DWord);
        GC.KeepAlive(this);
        return ResultStatus.kOk;
    }

    /// <summary>
    ///     Load PropertyFilter from Registry
    /// </summary>
    /// <param name="registryPath"></param>
    /// <returns></returns>
    public ResultStatus loadFromReg(string registryPath) {
        var _key = Registry.CurrentUser.OpenSubKey(registryPath);
        // If the key is missing, every field keeps its current value and the result is still kOk.
        if (_key != null) {
            // Each missing value falls back to the field's current value, so a partly written key
            // changes only the values it holds.
            var _sName = _key.GetValue("PropertyName", msPropertyName) as string;
            var _nOp = (int)_key.GetValue("Operator", mOperator);
            var _sValue = _key.GetValue("Value", msValue) as string;
            var _nLevel = (int)_key.GetValue("Level", mnLevel);
            msPropertyName = _sName;
            mOperator = (FilterOperator)_nOp;
            msValue = _sValue;
            mnLevel = _nLevel;
        }

        return ResultStatus.kOk;
    }

    /// <summary>
    ///     Clear PropertyFilter
    /// </summary>
    public void clear() {
        // An index and level of -1 and an operator of kUndefined mark a filter with no condition
        // set.
        mnPropertyIndex = -1;
        msPropertyName = "";
        mOperator = FilterOperator.kUndefined;
        msValue = "";
        mnLevel = -1;
    }

    /// <summary>
    ///     Property index within the properties list
    /// </summary>
    public int PropertyIndex {
        get => mnPropertyIndex;
        set => mnPropertyIndex = value;
    }

    /// <summary>
    ///     Name of the property
    /// </summary>
    public string PropertyName {
        get => msPropertyName;
        set => msPropertyName = value;
    }

    /// <summary>
    ///     Filter Operator
    /// </summary>
    public FilterOperator Operator {
        get => mOperator;
        set => mOperator = value;
    }

    /// <summary>
    ///     Value for comparison
    /// </summary>
    public string Value {
        get => msValue;
        set => msValue = value;
    }

    /// <summary>
    ///     Validity level
    /// </summary>
    public int Level {
        get => mnLevel;
        set => mnLevel = value;
    }

    /// <summary>
    ///     Dispose the filter instance.
    /// </summary>
    /// <param name="bDisposing">True when called from Dispose().</param>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing) {
    }

    /// <summary>
    ///     Implementation of IDisposable
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}

/// <summary>
/// Up to two filter conditions, stored in the sub-keys Filter1 and Filter2.
/// </summary>
public class BrxPropertyFilterSet : IDisposable {
    /// <summary>
    ///     Filter 1
    /// </summary>
    protected BrxPropertyFilter mFilter1;

    /// <summary>
    ///     Filter 2
    /// </summary>
    protected BrxPropertyFilter mFilter2;

    /// <summary>
    ///     Has been applied?
    /// </summary>
    protected bool mbApplied;

    /// <summary>
    ///     Constructor
    /// </summary>
    public BrxPropertyFilterSet() {
        mFilter1 = new BrxPropertyFilter();
        mFilter2 = new BrxPropertyFilter();
        // Applied is never written to or read from the registry, so a new or reloaded set always
        // starts unapplied.
        mbApplied = false;
    }

    /// <summary>
    ///     Save PropertyFilter to Registry
    /// </summary>
    /// <param name="registryPath"></param>
    /// <returns></returns>
    public ResultStatus saveToReg(string registryPath) {
        string _keyname;
        // A path containing "Software" anywhere, in any case, is used as given under
        // HKEY_CURRENT_USER. Any other path goes below the add-in root, so "Walls" becomes
        // SOFTWARE\Autodesk\BuildingbookRevit\27.0\Walls\Filter1 and ...\Filter2. A name like
        // "MySoftwareView" also counts as a full path.
        if (registryPath.IndexOf("Software", StringComparison.InvariantCultureIgnoreCase) >= 0) {
            _keyname = registryPath;
        }
        else {
            const string asRoot = @"SOFTWARE\Autodesk\BuildingbookRevit\27.0";
            _keyname = asRoot + @"\" + registryPath;
        }

        // A filter set to null is skipped. Per-filter results are ignored, so this always returns
        // kOk.
        if (mFilter1 != null) {
            var _subkey = _keyname + @"\Filter1";
            mFilter1.saveToReg(_subkey);
        }

        if (mFilter2 != null) {
            var _subkey = _keyname + @"\Filter2";
            mFilter2.saveToReg(_subkey);
        }

        GC.KeepAlive(this);
        return ResultStatus.kOk;
    }

    /// <summary>
    ///     Load PropertyFilter from Registry
    /// </summary>
    /// <param name="registryPath"></param>
    /// <returns></returns>
    public ResultStatus loadFromReg(string registryPath) {
        string _keyname;
        // This must resolve paths the same way as saveToReg, or loading reads a different key than
        // saving wrote.
        if (registryPath.IndexOf("Software", StringComparison.InvariantCultureIgnoreCase) >= 0) {
            _keyname = registryPath;
        }
        else {
            const string asRoot = @"SOFTWARE\Autodesk\BuildingbookRevit\27.0";
            _keyname = asRoot + @"\" + registryPath;
        }

        if (mFilter1 != null) {
            var _subkey = _keyname + @"\Filter1";
            mFilter1.loadFromReg(_subkey);
        }

        if (mFilter2 != null) {
            var _subkey = _keyname + @"\Filter2";
            mFilter2.loadFromReg(_subkey);
        }

        GC.KeepAlive(this);
        return ResultStatus.kOk;
    }

    /// <summary>
    ///     Clear PropertyFilter
    /// </summary>
    public void clear() {
        // Clearing keeps both filter objects in place and resets only their conditions. Applied is
        // left as it is.
        mFilter1?.clear();
        mFilter2?.clear();
        GC.KeepAlive(this);
    }

    /// <summary>
    ///     Filter #1
    /// </summary>
    public BrxPropertyFilter Filter1 {
        get => mFilter1;
        set => mFilter1 = value;
    }

    /// <summary>
    ///     Filter #2
    /// </summary>
    public BrxPropertyFilter Filter2 {
        get => mFilter2;
        set => mFilter2 = value;
    }

    /// <summary>
    ///     Has this filter set been applied?
    /// </summary>
    public bool Applied {
        [return: MarshalAs(UnmanagedType.U1)]
        get => mbApplied;
        [param: MarshalAs(UnmanagedType.U1)]
        set => mbApplied = value;
    }

    /// <summary>
    ///     Dispose the filter set instance.
    /// </summary>
    /// <param name="bDisposing">True when called from Dispose().</param>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing) {
    }

    /// <summary>
    ///     Implementation of IDisposable
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
