/*
 * Models one sub-room row of a room group and binds it to a property grid. createProperties runs
 * first, building a context menu and one property group with Number, Name, Living Area and Level
 * rows. Each row is keyed by the localized label from getPropertyName. setDataToDialog then fills
 * those rows from this object and the Revit room's state, and getDataFromDialog reads them back,
 * skipping rows that getPropertyReadOnly marks read-only. updateGridRow reapplies the read-only
 * flags to an existing grid. DrxRoomGroupSubRoomDataArray holds a list of these rows and hands the
 * shared default instance to its base.
 */
using System;
using System.Windows.Forms;
using Jalranix.DrxDataManagers;
using SysWin = System.Windows;
using Jalranix.DrxData.DrxProperties;

/// <summary>
/// Room data.
/// </summary>
namespace Jalranix.DrxData
{
[System.Runtime.InteropServices.Guid("759AC3A2-725D-4c4b-B789-2AD6E5CF6243")]
public class DrxRoomGroupSubRoomData : DrxRoomBaseData, DrxProperties.DrxIDataProperties
{
	public DrxRoomGroupSubRoomData()
		: base()
	{
		mNumber = String.Empty;
		mLevel = String.Empty;
		mnID = 0;
	}

	/// <summary>
	/// Copies only when data is a DrxRoomGroupSubRoomData. Any other type leaves this object
	/// unchanged, base fields included. mnID is not copied, so a copy keeps the ID its constructor
	/// gave it.
	/// </summary>
	public override void copyFrom(DrxParametersData data)
	{
		DrxRoomGroupSubRoomData subRoomGroupData = data as DrxRoomGroupSubRoomData;
		if (subRoomGroupData != null)
		{
			base.copyFrom(data);

			mNumber = subRoomGroupData.mNumber;
			mLevel = subRoomGroupData.mLevel;
		}
	}

	#region DrxProperties.DrxIDataProperties Members
	/// <summary>
	/// Lays out the grid: installs the context menu, then creates the group and its four rows, each
	/// tagged with its EProperty value as an int. The context-menu result is ignored, so a failing
	/// menu does not stop the rows. The method returns kOk even when createPropertyArray yields no
	/// array.
	/// </summary>
	public virtual DrxEnums.ResultStatus createProperties(DrxPropertiesContext context)
	{
		DrxProperties.DrxPropertyArray propertyArray = null;

		if (context == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		DrxProperties.DrxPropertyArrayArray propertiesArray = context.Properties;
		if (propertiesArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		if (propertiesArray.DataGridView == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		// Create the content of the property array.
		propertyArray = null;

		createContextMenu(propertiesArray);

		// Create the room property
		propertiesArray.createPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup), 0);
		if (propertyArray != null)
		{
			// Number
			DrxPropertyString.createProperty(getPropertyName(EProperty.kNumber), propertyArray, (int)EProperty.kNumber, false);

			// Name
			DrxPropertyString.createProperty(getPropertyName(EProperty.kName), propertyArray, (int)EProperty.kName, false);

			// Living Area
			DrxPropertyFloat.createProperty(getPropertyName(EProperty.kLArea), propertyArray, (int)EProperty.kLArea, 
				(DrxEnums.Units.kArea), false);

			// Level Name
			DrxPropertyString.createProperty(getPropertyName(EProperty.kLevel), propertyArray, (int)EProperty.kLevel, false);
		}
		
		return DrxEnums.ResultStatus.kOk;
	}

	/// <summary>
	/// Requires Element to be a Revit Room; anything else returns kInvalidInput before any row is
	/// written. The room state from DrxRoomManager decides the status text shown with the living
	/// area. Rows are located by their localized labels, so they must match those used in
	/// createProperties.
	/// </summary>
	public virtual DrxEnums.ResultStatus setDataToDialog(DrxPropertiesContext context)
	{
		DrxPropertyParameters dataPointParameters;
		DrxPropertyArray propertyArray = null;
		dataPointParameters = null;

		if (context == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		bool add = context.Add;
		DrxPropertyArrayArray propertiesArray = context.Properties;
		if (propertiesArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		propertyArray = null;

		#region Room State

		Autodesk.Revit.DB.Element elem = Element;
		if (elem == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		Autodesk.Revit.DB.Architecture.Room revitRoom = elem as Autodesk.Revit.DB.Architecture.Room;
		if (revitRoom == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		DrxEnums.RoomState roomState;

		roomState = DrxRoomManager.instance().getRoomState(revitRoom);

		#endregion

		// One parameters object is reused for all four rows, and each set call overwrites the
		// previous value before setPropertyValue consumes it. The finally block disposes it even
		// if a call throws.
		try
		{
			dataPointParameters = new DrxPropertyParameters();

			// The add flag from the context is passed here and again with every value set below.
			propertiesArray.beginSetingData(this, add);

			// Get the property array that will contain our own properties 
			propertiesArray.getPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup));
			if (propertyArray != null)
			{
				dataPointParameters.setStringValue(Number, add, getPropertyReadOnly(EProperty.kNumber), false);
				DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kNumber), propertyArray, dataPointParameters);

				dataPointParameters.setStringValue(Name, add, getPropertyReadOnly(EProperty.kName), false);
				DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kName), propertyArray, dataPointParameters);

				string status;
				// Status text is set only for states above kInvalid other than kValid. For
				// example, kValid and kInvalid both pass null, so the area is shown with no
				// status.
				if (roomState > DrxEnums.RoomState.kInvalid && roomState != DrxEnums.RoomState.kValid)
					status = DrxRoomManager.getRoomStateName(roomState);
				else
					status = null;
				// Set the room data static. Some apps may not receive new data...
				dataPointParameters.setFloatValue(LivingArea, add, getPropertyReadOnly(EProperty.kLArea), false, status);
				DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kLArea), propertyArray, dataPointParameters);

				dataPointParameters.setStringValue(Level, add, getPropertyReadOnly(EProperty.kLevel), false);
				DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kLevel), propertyArray, dataPointParameters);
			}
		}
		finally
		{
			((IDisposable)dataPointParameters).Dispose();
		}
		return DrxEnums.ResultStatus.kOk;
	}

	/// <summary>
	/// A field is assigned only when its row is writable and the lookup returns kOk, so a missing
	/// row leaves the field as it was. sValue is shared and overwritten by each string read.
	/// </summary>
	public virtual DrxEnums.ResultStatus getDataFromDialog(DrxPropertiesContext context)
	{
		DrxPropertyArray propertyArray;
		String sValue = null;
		propertyArray = null;

		sValue = String.Empty;

		propertyArray = null;

		if (context == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		DrxPropertyArrayArray propertiesArray = context.Properties;
		if (propertiesArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		propertiesArray.beginGettingData(this);

		// Get the property array that will receive our own properties 
		propertiesArray.getPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup));
		if (propertyArray != null)
		{
			// Number
			if (!getPropertyReadOnly(EProperty.kNumber))
				if (DrxPropertyString.getPropertyValue(ref sValue, getPropertyName(EProperty.kNumber), propertyArray) == DrxEnums.ResultStatus.kOk)
					Number = sValue;

			// Name
			if (!getPropertyReadOnly(EProperty.kName))
				if (DrxPropertyString.getPropertyValue(ref sValue, getPropertyName(EProperty.kName), propertyArray) == DrxEnums.ResultStatus.kOk)
					Name = sValue;

			// Living Area
			if (!getPropertyReadOnly(EProperty.kLArea))
			{
				double dValue = LivingArea;
				DrxPropertyFloat.getPropertyValue(ref dValue, getPropertyName(EProperty.kLArea), propertyArray);
			}

			if (!getPropertyReadOnly(EProperty.kLevel))
				if (DrxPropertyString.getPropertyValue(ref sValue, getPropertyName(EProperty.kLevel), propertyArray) == DrxEnums.ResultStatus.kOk)
					Level = sValue;
		}
		return DrxEnums.ResultStatus.kOk;
	}

	public virtual DrxEnums.ResultStatus onPropertyModified(DrxProperties.DrxPropertyBase propertyModified)
	{
		return DrxEnums.ResultStatus.kOk;
	}

	#endregion

	#region DrxRevitData members.
	#region DrxIData members

	/// <summary>
	/// Returns a fresh, empty instance of this exact type, not a copy; clone returns a copy.
	/// </summary>
	public override object createNew()
	{
		return new DrxRoomGroupSubRoomData();
	}
	#endregion
	#endregion

	#region Custom Functions.

	/// <summary>
	/// Replaces the grid's context menu with three items: add row, delete row and highlight. Each
	/// item is wired to the grid's DrxIUiContextMenu implementation with its MenuItems code. If the
	/// grid does not implement that interface, or any input is missing, the method returns
	/// kInvalidInput and the current menu stays.
	/// </summary>
	public Jalranix.DrxEnums.ResultStatus createContextMenu(DrxPropertyArrayArray propertyArrayArray)
	{
		SysWin.Forms.ContextMenuStrip menu;
		Jalranix.DrxDataManagers.DrxResourceManager resources = Jalranix.DrxDataManagers.DrxResourceManagerProvider.getResourceManager(DrxEnums.Modules.kAreaCalculationInternational);

		if (propertyArrayArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		if (propertyArrayArray.DataGridView == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		if (resources == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		// create context menu
		DrxUi.DrxIUiContextMenu uiContextMenu = propertyArrayArray.DataGridView as DrxUi.DrxIUiContextMenu;
		if (uiContextMenu == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		menu = new SysWin.Forms.ContextMenuStrip();
		if (menu == null)
			return DrxEnums.ResultStatus.kInvalidInput;
		DrxUi.DrxUiMenuItem.addMenuItem(menu, uiContextMenu, resources.getString("MenuItem_AddRow"), DrxEnums.MenuItems.kAdd);
		DrxUi.DrxUiMenuItem.addMenuItem(menu, uiContextMenu, resources.getString("MenuItem_DeleteRow"), DrxEnums.MenuItems.kDelete);
		DrxUi.DrxUiMenuItem.addMenuItem(menu, uiContextMenu, resources.getString("MenuItem_Highlight"), DrxEnums.MenuItems.kHighlight);

		propertyArrayArray.DataGridView.ContextMenuStrip = menu;

		return DrxEnums.ResultStatus.kOk;
	}

	public Jalranix.DrxEnums.ResultStatus validateData(DrxAreaCalculationContext context)
	{
		return DrxEnums.ResultStatus.kOk;
	}

	/// <summary>
	/// Protects the original data & function while cloning the data.
	/// </summary>
	/// <returns>Clone.</returns>
	public DrxRoomGroupSubRoomData clone()
	{
		DrxRoomGroupSubRoomData dupData = new DrxRoomGroupSubRoomData();
		if (dupData == null)
			return null;

		dupData.copyFrom(this);

		return dupData;
	}

	/// <summary>
	/// Update the given property array arrays with new data.
	/// </summary>
	/// <param name="propertyArrayArray">A property array array.</param>
	public Jalranix.DrxEnums.ResultStatus updateGridRow(DrxPropertyArrayArray propertyArrayArray)
	{
		if (propertyArrayArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		DrxPropertyArray propertyArray = null;

		// result holds the status of this lookup and is returned unchanged when every later check
		// passes.
		Jalranix.DrxEnums.ResultStatus result = propertyArrayArray.getPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup));
		if (propertyArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		DrxUi.DrxUiPropertyGridView AreaCalculationGrid = propertyArrayArray.DataGridView as DrxUi.DrxUiPropertyGridView;
		if (AreaCalculationGrid == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		// Each row is found by its localized label, and its UI read-only flag is set from
		// getPropertyReadOnly. Rows that are not found, or are not DrxPropertyString, are skipped.
		DrxProperties.DrxPropertyString number = propertyArray.get(getPropertyName(EProperty.kNumber)) as DrxProperties.DrxPropertyString;
		if (number != null)
			AreaCalculationGrid.setStatus(number, DrxEnums.PropertyStatus.kUiReadOnly, getPropertyReadOnly(EProperty.kNumber));

		DrxProperties.DrxPropertyString name = propertyArray.get(getPropertyName(EProperty.kName)) as DrxProperties.DrxPropertyString;
		if (name != null)
			AreaCalculationGrid.setStatus(name, DrxEnums.PropertyStatus.kUiReadOnly, getPropertyReadOnly(EProperty.kName));

		DrxProperties.DrxPropertyString livingArea = propertyArray.get(getPropertyName(EProperty.kLArea)) as DrxProperties.DrxPropertyString;
		if (livingArea != null)
			AreaCalculationGrid.setStatus(livingArea, DrxEnums.PropertyStatus.kUiReadOnly, getPropertyReadOnly(EProperty.kLArea));

		DrxProperties.DrxPropertyString levelName = propertyArray.get(getPropertyName(EProperty.kLevel)) as DrxProperties.DrxPropertyString;
		if (levelName != null)
			AreaCalculationGrid.setStatus(levelName, DrxEnums.PropertyStatus.kUiReadOnly, getPropertyReadOnly(EProperty.kLevel));

		return result;
	}

	#endregion

	#region Accessors

	//
	// Property Access
	//
	public enum EProperty
	{
		/// <summary>
		/// kInvalid is -1, so kPropertyGroup is 0 and the rows run from kName at 1 to kLevel at 4.
		/// kSize is 5, the count of entries from kPropertyGroup to kLevel.
		/// </summary>
		kInvalid = -1,
		kPropertyGroup,
		kName,
		kNumber,
		kLArea,
		kLevel,
		kSize,
	};

	/// <summary>
	/// Returns true for every property. In the shown code, every row is therefore marked read-only,
	/// and getDataFromDialog reads none back.
	/// </summary>
	public bool getPropertyReadOnly(EProperty prop)
	{
		return (true);
	}

	/// <summary>
	/// Maps each row property to its label from the area-calculation resources. kPropertyGroup,
	/// kInvalid and kSize fall through to an empty string, as does every property when no resource
	/// manager is available. The group is therefore created and found under an empty name.
	/// </summary>
	public static string getPropertyName(EProperty prop)
	{
		DrxResourceManager iDrxRoomManager = DrxResourceManagerProvider.getResourceManager(DrxEnums.Modules.kAreaCalculationInternational);
		if (iDrxRoomManager == null)
			return ("");

		// Strings
		if (prop == EProperty.kName)
			return (iDrxRoomManager.getString("RoomGroupSubRooms_Name"));
		if (prop == EProperty.kNumber)
			return (iDrxRoomManager.getString("RoomGroupSubRooms_Number"));
		if (prop == EProperty.kLArea)
			return (iDrxRoomManager.getString("RoomGroupSubRooms_LArea"));
		if (prop == EProperty.kLevel)
			return (iDrxRoomManager.getString("RoomGroupSubRooms_Level"));
		return ("");
	}

	public String Number
	{
		get { return mNumber; }
		set { mNumber = value; }
	}

	public String Level
	{
		get { return mLevel; }
		set { mLevel = value; }
	}

	public int ID
	{
		get { return mnID; }
		set { mnID = value; }
	}
	#endregion

	#region Members

	private String mNumber;
	private String mLevel;
	private int mnID;

	/// <summary>
	/// Shared instance created once when the class is first used. The array constructor below
	/// passes it to its base as mDefaultData.
	/// </summary>
	public static DrxRoomGroupSubRoomData mDefaultData = new DrxRoomGroupSubRoomData();

	#endregion
}

/// <summary>
/// Unsorted list of sub-room entries that accepts duplicates and uses the shared default instance.
/// </summary>
public class DrxRoomGroupSubRoomDataArray : Jalranix.DrxUtils.DrxArray
{
	public DrxRoomGroupSubRoomDataArray()
		: base()
	{
		mbIsSorted = false;
		UniqueItems = false;
		mDefaultData = DrxRoomGroupSubRoomData.mDefaultData;
	}

	#region Copy
	/// <summary>
	/// Copy the given sub room data array to this object.
	/// </summary>
	/// <param name="subRoomDataArray">sub room data array</param>
	public void copyFrom(DrxRoomGroupSubRoomDataArray subRoomDataArray)
	{
		// Copy the data
		if (subRoomDataArray == null)
			return;

		// Cleared first so the result holds only the source's entries; a null source returns above
		// and leaves this array untouched.
		removeAll();

		add(subRoomDataArray);
	}
	#endregion

	#region Implementation

	private void Free()
	{
	}

	#region CLeanup
	/// <summary>
	/// Free runs first. base.Dispose(true) sits in finally, so the base still releases its state if
	/// Free throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Releae managed resources.
			try
			{
				Free();
			}
			finally
			{
				// finally is executed even though an exception may occur.
				//
				// Release unmanaged resources here in all cases.
				base.Dispose(true);
			}
		}
		else
		{
			// Release unmanaged resources
			base.Dispose(false);
		}
	}
	#endregion
	#endregion
}

} // namespace Jalranix.DrxData
