/*
 * Wraps one Revit room group element and a selected flag so the group can appear as a row in a
 * property grid. createProperties builds a property group holding a checkbox and three text
 * entries, and attaches a context menu to the grid. setDataToDialog fills those entries from the
 * element's description, number and level, and getDataFromDialog reads back only the checkbox into
 * the flag. Every method finds the group and its entries by localized strings from the base
 * resource manager, so the same resource keys must be used throughout. CompareTo and getDataId
 * identify and order rows by the element's integer id.
 */
using Autodesk.Revit.DB;
using System;
using System.Windows.Forms;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers;
using Jalranix.DrxUi;
using Jalranix.DrxEnums;
using Jalranix.DrxData.DrxProperties;
using System.Runtime.InteropServices;
#nullable disable

namespace Jalranix.DrxData
{
  public class DrxRoomGroupSelectionData : DrxIDataProperties, IDisposable
  {
    /// <summary>
    /// Shared instance created with no room group; while its RoomGroup stays null, its CompareTo
    /// and getDataId both return -10.
    /// </summary>
    public static DrxRoomGroupSelectionData mDefaultData = new DrxRoomGroupSelectionData();
    private Element mRoomGroup;
    private bool mbSelected;

    public DrxRoomGroupSelectionData()
    {
      this.mRoomGroup = (Element) null;
      this.mbSelected = false;
    }

    private void releaseResources()
    {
    }

    public Element RoomGroup
    {
      get => this.mRoomGroup;
      set => this.mRoomGroup = value;
    }

    public bool Selected
    {
      [return: MarshalAs(UnmanagedType.U1)] get => this.mbSelected;
      [param: MarshalAs(UnmanagedType.U1)] set => this.mbSelected = value;
    }

    /// <summary>
    /// Only context -1 leads to a real comparison; any other context returns -10 without looking at
    /// obj.
    /// </summary>
    public virtual int CompareTo(object obj, int context)
    {
      if (context == -1)
        return this.CompareTo(obj);
      return -10;
    }

    /// <summary>
    /// Rows are ordered by element id, so ids 120 and 345 give a negative result. Objects that are
    /// not this type are compared against the element through DrxUtil.compare. When either side has
    /// no room group, the result is -10.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      Element mRoomGroup = this.mRoomGroup;
      if (mRoomGroup == null)
        return -10;
      if (!(obj is DrxRoomGroupSelectionData data))
        return (int)DrxUtil.compare(mRoomGroup, obj);
      Element roomGroup = data.mRoomGroup;
      if (roomGroup == null)
        return -10;
      return mRoomGroup.Id.IntegerValue.CompareTo(roomGroup.Id.IntegerValue);
    }

    /// <summary>
    /// Returns the element id boxed as an int, or -10 when no room group is set, matching the key
    /// that CompareTo orders by.
    /// </summary>
    public virtual object getDataId(int context)
    {
      return this.mRoomGroup == null ? (object) -10 : (object) this.mRoomGroup.Id.IntegerValue;
    }

    public virtual object createNew() => null;

    public virtual void copyFrom(object obj, int context)
    {
    }

    /// <summary>
    /// The context menu is built first, and its result is ignored, so a grid without menu support
    /// still gets its properties. The four entries take positions 0 to 3, and only the status from
    /// creating the group array is returned.
    /// </summary>
    public virtual ResultStatus createProperties(DrxPropertiesContext context)
    {
      if (context == null)
        return ResultStatus.kFail;
      DrxPropertyArrayArray properties = context.Properties;
      if (properties == null)
        return ResultStatus.kFail;
      DrxResourceManager drxResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (drxResourceManager == null)
        return ResultStatus.kFail;
      this.createContextMenu(properties);
      DrxPropertyArray propertyArray = null;
      ResultStatus status = properties.createPropertyArray(ref propertyArray, drxResourceManager.getString("RoomGroupSelectionData_PropGroup"), 0);
      if (propertyArray != null)
      {
        DrxPropertyCheckBox.createProperty(drxResourceManager.getString("RoomGroupSelectionData_PropSelected"), propertyArray, 0, true);
        DrxPropertyString.createProperty(drxResourceManager.getString("RoomGroupSelectionData_PropNumber"), propertyArray, 1, false);
        DrxPropertyString.createProperty(drxResourceManager.getString("RoomGroupSelectionData_PropDescription"), propertyArray, 2, false);
        DrxPropertyString.createProperty(drxResourceManager.getString("RoomGroupSelectionData_PropLevel"), propertyArray, 3, false);
      }
      return status;
    }

    /// <summary>
    /// The using block disposes the shared parameters on every return path. Missing text or a
    /// missing level fails before any grid value is written. If the property group cannot be found,
    /// the method still returns kOk and writes nothing.
    /// </summary>
    public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
    {
      using (DrxPropertyParameters parameters = new DrxPropertyParameters())
      {
        if (context == null)
          return ResultStatus.kFail;
        DrxPropertyArrayArray properties = context.Properties;
        bool add = context.Add;
        if (properties == null || this.mRoomGroup == null)
          return ResultStatus.kFail;
        DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        if (resourceManager == null)
          return ResultStatus.kFail;
        properties.beginSetingData(this, context.Add);
        string description = null;
        string number = null;
        // The manager fills the description first and the number second, so the order of
        // the two ref arguments matters for the grid rows below.
        ResultStatus resultStatus = DrxRoomGroupManagerBase.instanceBase().getRoomGroupDataParameters(this.mRoomGroup, ref description, ref number);
        // The null check comes before the status check, so a null description or number reports
        // kFail even if the manager returned another status.
        if (description == null || number == null)
          return ResultStatus.kFail;
        if (resultStatus != ResultStatus.kOk)
          return resultStatus;
        Level level = null;
        resultStatus = DrxUtil.getLevel(this.mRoomGroup, true, ref level);
        if (resultStatus != ResultStatus.kOk)
          return resultStatus;
        if (level == null)
          return ResultStatus.kFail;
        DrxPropertyArray propertyArray = null;
        properties.getPropertyArray(ref propertyArray, resourceManager.getString("RoomGroupSelectionData_PropGroup"));
        if (propertyArray == null)
          return ResultStatus.kOk;
        // One parameters object is reused for all four rows. Each set call overwrites the pending
        // value, so it must come directly before the setPropertyValue that consumes it.
        parameters.setValue((object) this.mbSelected, add, false, false, (object) null);
        DrxPropertyBase.setPropertyValue(resourceManager.getString("RoomGroupSelectionData_PropSelected"), propertyArray, parameters);
        parameters.setStringValue(number, add, true, false);
        DrxPropertyBase.setPropertyValue(resourceManager.getString("RoomGroupSelectionData_PropNumber"), propertyArray, parameters);
        parameters.setStringValue(description, add, true, false);
        DrxPropertyBase.setPropertyValue(resourceManager.getString("RoomGroupSelectionData_PropDescription"), propertyArray, parameters);
        parameters.setStringValue(level.Name, add, true, false);
        DrxPropertyBase.setPropertyValue(resourceManager.getString("RoomGroupSelectionData_PropLevel"), propertyArray, parameters);
        return ResultStatus.kOk;
      }
    }

    /// <summary>
    /// Number, description and level are display-only and are rebuilt from the element each time,
    /// so the checkbox is the only value copied back. If the property group is missing, mbSelected
    /// stays unchanged and the method still returns kOk.
    /// </summary>
    public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
    {
      if (context == null)
        return ResultStatus.kFail;
      DrxPropertyArrayArray properties = context.Properties;
      if (properties == null || this.mRoomGroup == null)
        return ResultStatus.kFail;
      DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (resourceManager == null)
        return ResultStatus.kFail;
      properties.beginGettingData(this);
      DrxPropertyArray propertyArray = null;
      properties.getPropertyArray(ref propertyArray, resourceManager.getString("RoomGroupSelectionData_PropGroup"));
      if (propertyArray != null)
        DrxPropertyCheckBox.getPropertyValue(ref this.mbSelected, resourceManager.getString("RoomGroupSelectionData_PropSelected"), propertyArray);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Any non-null change is accepted, and the stored state is not changed here.
    /// </summary>
    public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
    {
      return propertyModified != null ? ResultStatus.kOk : ResultStatus.kFail;
    }

    /// <summary>
    /// Lets callers reach the selection checkbox of a grid without an instance. It returns null for
    /// a null or empty array, a missing resource manager, a missing group, or an entry that is not
    /// a checkbox.
    /// </summary>
    public static DrxPropertyCheckBox getPropertyRoomGroupSelected(
      DrxPropertyArrayArray propertyArrayArray)
    {
      if (propertyArrayArray == null)
        return (DrxPropertyCheckBox) null;
      DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (resourceManager == null || propertyArrayArray.size() == 0L)
        return (DrxPropertyCheckBox) null;
      DrxPropertyArray propertyArray = null;
      propertyArrayArray.getPropertyArray(ref propertyArray, resourceManager.getString("RoomGroupSelectionData_PropGroup"));
      return propertyArray == null ? (DrxPropertyCheckBox) null : propertyArray.get((object) resourceManager.getString("RoomGroupSelectionData_PropSelected")) as DrxPropertyCheckBox;
    }

    /// <summary>
    /// The grid itself must implement DrxIUiContextMenu, because it is the handler handed to the
    /// Highlight item. Each call builds a fresh menu and replaces the grid's current
    /// ContextMenuStrip.
    /// </summary>
    public ResultStatus createContextMenu(DrxPropertyArrayArray propertyArrayArray)
    {
      DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (propertyArrayArray == null || propertyArrayArray.DataGridView == null || resourceManager == null)
        return ResultStatus.kFail;
      DrxIUiContextMenu dataGridView = propertyArrayArray.DataGridView as DrxIUiContextMenu;
      if (dataGridView == null)
        return ResultStatus.kFail;
      ContextMenuStrip menu = new ContextMenuStrip();
      if (menu == null)
        return ResultStatus.kFail;
      DrxUiMenuItem.addMenuItem(menu, dataGridView, resourceManager.getString("MenuItem_Highlight"), MenuItems.kHighlight);
      propertyArrayArray.DataGridView.ContextMenuStrip = menu;
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Resources are released only on an explicit Dispose, where disposing is true.
    /// </summary>
    protected virtual void Dispose(
      [MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
        this.releaseResources();
    }

    /// <summary>
    /// After cleanup, finalization is suppressed, so Dispose(false) is never reached through the
    /// finalizer for this object.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
