/*
 * Provides the shared set of common UI strings, indexed by EStrings. Each string is loaded from
 * the base UI resource manager on first use and then cached. setUiCulture clears the cache so the
 * strings reload in the new culture. getElementNameByCategory maps an element to one of these
 * strings, using special checks first and a category-id map filled on first use.
 * getTransactionName resolves transaction names, with fixed English fallbacks.
 */
#pragma warning disable 1591

using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.DrxUi {
  public class DrxUiCmnStringResources : System.IDisposable {
    /// <summary>
    /// Each value from kElementWall onward is an index into mStringKeys and mStringResources. kSize
    /// is the entry count, and kInvalid (-1) is not a valid index.
    /// </summary>
    public enum EStrings {
      kInvalid = -1,
      kElementWall,
      kElementStackedWall,
      kElementCurtainSystem,
      kElementColumn,
      kElementStructuralColumn,
      kElementDoor,
      kElementWindow,
      kElementOpening,
      kElementShaftOpening,
      kElementFloor,
      kElementRoof,
      kElementRoomSeparation,
      kElementFurniture,
      kElementPolyLine,
      kElementCeiling,
      kElementPlumbingFixtures,
      kElementSpecialityEquipment,
      kElementBeam,
      kElementBrace,
      kElementEmbededCurtainWall,
      kElementSweep,
      kElementReveal,
      kElementCasework,
      kElementElectricalEquipment,
      kElementElectricalFixtures,
      kElementEntourage,
      kElementFurnitureSystems,
      kElementGenericModel,
      kElementLightingFixtures,
      kElementMass,
      kElementMechanicalEquipment,
      kElementParking,
      kElementPlanting,
      kElementSite,
      kElementStructuralFoundation,
      kElementStructuralFraming,
      kElementTopography,
      kElementStair,

      kStrMain,
      kStrLength,

      kSize
    }
    static DrxUiCmnStringResources mInstance = null;

    /// <summary>
    /// Resource key names, indexed by EStrings, that are used to look up each string.
    /// </summary>
    System.Array mStringKeys;
    /// <summary>
    /// Cache of resolved strings, indexed by EStrings. An empty or null slot means the string has
    /// not been loaded yet.
    /// </summary>
    System.Array mStringResources;
    /// <summary>
    /// Maps a category id to an EStrings value. It is filled once, the first time it is found
    /// empty.
    /// </summary>
    readonly DrxMap mCategoryToElementNameMap = new DrxMap();
    /// <summary>
    /// Creates the shared instance on first call and returns that same instance afterwards.
    /// </summary>
    public static DrxUiCmnStringResources instance() {
      if (null == mInstance) {
        mInstance = new DrxUiCmnStringResources();
        if (null == mInstance)
          return null;
      }
      return mInstance;
    }
    /// <summary>
    /// Reads the cache first, and only falls back to the resource manager when the slot is null or
    /// empty. A found string is stored, so a second call for the same key skips the lookup. Any
    /// missing manager, key name or resource returns null and leaves the slot empty.
    /// </summary>
    public string getString(EStrings key) {
      string pStringBuffer = mStringResources.GetValue((int)key) as string;
      if (System.String.IsNullOrEmpty(pStringBuffer)) {
        DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
        if (null == pResMan)
          return null;
        string pName = mStringKeys.GetValue((int)key) as string;
        if (pName == null)
          return null;
        pStringBuffer = pResMan.getString(pName);
        if (pStringBuffer == null)
          return null;
        // Keep for runtime storage.
        mStringResources.SetValue(pStringBuffer, (int)key);
      }
      return pStringBuffer;
    }
    public string getElementNameByCategory(Element elem) {
      if (elem == null)
        return null;
      if (elem.Category == null)
        return null;

      // The size check makes the fill happen only once. Several category ids map to the same
      // string, as the five ids for kElementOpening do.
      if (0 == mCategoryToElementNameMap.size()) {
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Walls, EStrings.kElementWall);
        mCategoryToElementNameMap.add(-2003500, EStrings.kElementStackedWall);
        mCategoryToElementNameMap.add(-2000090, EStrings.kElementCurtainSystem);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Columns, EStrings.kElementColumn);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralColumns, EStrings.kElementStructuralColumn);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Doors, EStrings.kElementDoor);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Windows, EStrings.kElementWindow);
        mCategoryToElementNameMap.add(-2000997, EStrings.kElementOpening);
        mCategoryToElementNameMap.add(-2000999, EStrings.kElementOpening);
        mCategoryToElementNameMap.add(-2000898, EStrings.kElementOpening);
        mCategoryToElementNameMap.add(-2000899, EStrings.kElementOpening);
        mCategoryToElementNameMap.add(-2000897, EStrings.kElementOpening);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ShaftOpening, EStrings.kElementShaftOpening);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Floors, EStrings.kElementFloor);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Roofs, EStrings.kElementRoof);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_RoomSeparationLines, EStrings.kElementRoomSeparation);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Furniture, EStrings.kElementFurniture);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Lines, EStrings.kElementPolyLine);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Ceilings, EStrings.kElementCeiling);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_PlumbingFixtures, EStrings.kElementPlumbingFixtures);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_SpecialityEquipment, EStrings.kElementSpecialityEquipment);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Reveals, EStrings.kElementReveal);
        mCategoryToElementNameMap.add(-2000181, EStrings.kElementSweep);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Casework, EStrings.kElementCasework);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ElectricalEquipment, EStrings.kElementElectricalEquipment);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ElectricalFixtures, EStrings.kElementElectricalFixtures);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Entourage, EStrings.kElementEntourage);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_FurnitureSystems, EStrings.kElementFurnitureSystems);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_GenericModel, EStrings.kElementGenericModel);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_LightingFixtures, EStrings.kElementLightingFixtures);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Mass, EStrings.kElementMass);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_MechanicalEquipment, EStrings.kElementMechanicalEquipment);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Parking, EStrings.kElementParking);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Planting, EStrings.kElementPlanting);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Site, EStrings.kElementSite);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralFoundation, EStrings.kElementStructuralFoundation);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralFraming, EStrings.kElementStructuralFraming);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Topography, EStrings.kElementTopography);
        mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Stairs, EStrings.kElementStair);
      }

      EStrings element;
      // These checks come before the category lookup, so a beam, brace or embedded curtain wall
      // gets its own name whatever its category id.
      if (DrxUtil.isElementBeam(elem))
        element = EStrings.kElementBeam;
      else if (DrxUtil.isElementBrace(elem))
        element = EStrings.kElementBrace;
      else if (DrxUtil.isElementEmbededCurtainWall(elem))
        element = EStrings.kElementEmbededCurtainWall;
      else {
        System.Object ret = mCategoryToElementNameMap.getValue(elem.Category.Id.IntegerValue);
        // Categories not in the map give null, not an error.
        if (ret == null)
          return null;
        element = (EStrings)ret;
      }
      return getString(element);
    }
    /// <summary>
    /// Looks up resKey in the base UI resources. If the lookup fails, the listed keys fall back to
    /// fixed English names. For any other key, the method returns whatever value the failed lookup
    /// left in resString. A null manager or null key returns null.
    /// </summary>
    public static string getTransactionName(string resKey) {
      string resString = "";
      DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      // Reset to null before the lookup, which overwrites it through ref.
      resString = null;
      if (null == pResMan)
        return null;
      if (null == resKey)
        return null;
      if (ResultStatus.kOk != pResMan.getString(resKey, ref resString)) {
        if (resKey == "TransactionAreaCalculation")
          resString = "Area Calculation";
        else if (resKey == "TransactionAreaCalculationCommandEditRoomAssignments")
          resString = "Room Assignments Edit";
        else if (resKey == "TransactionAreaCalculationCommandEditRoom")
          resString = "Room Edit";
        else if (resKey == "TransactionAreaCalculationCommandAddRoomGroup")
          resString = "Room Group Add";
        else if (resKey == "TransactionAreaCalculationCommandEditRoomGroup")
          resString = "Room Group Edit";
        else if (resKey == "TransactionAreaCalculationCommandFloorArea")
          resString = "Floor Area";
        else if (resKey == "TransactionAreaCalculationOptions")
          resString = "Area Calculation Options";
        else if (resKey == "TransactionAreaCalculationCommandChangeUILanguage")
          resString = "Change UI Language";
        else if (resKey == "TransactionAreaCalculationCommandToggleIDs")
          resString = "Show/Hide Area Calculation IDs";
      }
      return resString;
    }
    /// <summary>
    /// newCulture is not used here. Clearing every cached slot makes each later getString call
    /// fetch again from the resource manager. For example, kStrMain becomes null here and is
    /// reloaded on its next request.
    /// </summary>
    public ResultStatus setUiCulture(Culture newCulture) {
      System.Array pStrings = mStringResources;
      if (pStrings == null)
        return ResultStatus.kInvalidInput;
      System.Array.Clear(mStringResources, 0, pStrings.Length);
      return ResultStatus.kOk;
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool bDestructor) {
      if (bDestructor) {
        try { }
        finally {
          // Disposes only the category map. The string arrays are not touched.
          mCategoryToElementNameMap.Dispose();
          // Releasing manage resources
        }
      }
    }
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }
}
#pragma warning restore 1591
// eof
