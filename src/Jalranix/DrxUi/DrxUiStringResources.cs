using System;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
  /// <summary>
  /// String table singleton for the DrxUi module.
  /// </summary>
  public class DrxUiStringResources : IDisposable
  {
    /// <summary>
    /// The string keys of all Strings in this String - Table.These values are set to the corresponding DrxResourxceManager and this needs to be done first.They are stored in a System.Array.
    /// </summary>
    private Array mStringKeys;
    /// <summary>
    /// The string resources (translated strings from the DrxResourxceManager) of all Strings in this String - Table.They are stored in a System.Array.All Entries are empty at the beginning and are then filled whenever a String is requested.
    /// </summary>
    private Array mStringResources;
    /// <summary>
    /// Drx resource manager object which ensures String-Table with the current local language active.This is a link to the singleton resource manager and must NOT be deleted.
    /// </summary>
    private DrxResourceManager mResourceManager;
    /// <summary>
    /// The singleton instance.
    /// </summary>
    private static DrxUiStringResources mInstance= new DrxUiStringResources();
    /// <summary>
    /// Constructor for this class.Initializes the Resource(if not already available) and sets the String Keys to the local array of Strings.
    /// </summary>
    public DrxUiStringResources()
    {
      // The module's resource manager is fetched once here and kept until resetStrings replaces
      // it. Both arrays are sized by kSize, so every member from kStandard_PropInternational up to
      // the one before kSize has a slot, and the enum's ordinal is the array index.
      mResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      // Each key must be stored at the index of its own enum member, not in declaration order. A
      // member left without a key keeps a null slot, and getString then returns null for it.
      mStringKeys = Array.CreateInstance(typeof(string), (int) EStrings.kSize);
      // The translation cache starts with every slot null. Slots are filled lazily by getString,
      // one key at a time.
      mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);

      // Setting up translated strings
      mStringKeys.SetValue("Standard_PropInternational", (int)EStrings.kStandard_PropInternational);
      mStringKeys.SetValue("Standard_PropInternationalDetailed", (int)EStrings.kStandard_PropInternationalDetailed);
      mStringKeys.SetValue("Standard_PropDeu", (int)EStrings.kStandard_PropDeu);
      mStringKeys.SetValue("Standard_PropDeuDetailed", (int)EStrings.kStandard_PropDeuDetailed);
      mStringKeys.SetValue("Standard_PropDeuDIN_277_2016", (int)EStrings.kStandard_PropDeuDIN_277_2016);
      mStringKeys.SetValue("Standard_PropDeuDIN_277_2016Detailed", (int)EStrings.kStandard_PropDeuDIN_277_2016Detailed);
      mStringKeys.SetValue("Positive", (int)EStrings.kPositive);
      mStringKeys.SetValue("Negative", (int)EStrings.kNegative);
      mStringKeys.SetValue("AreaCalculationType_DefaultDictionaryItemName", (int)EStrings.kAreaCalculationType_DefaultDictionaryItemName);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupHeightLines", (int)EStrings.kAreaCalculationOptions_PropGroupHeightLines);
      mStringKeys.SetValue("AreaCalculationOptions_PropHeightLine1", (int)EStrings.kAreaCalculationOptions_PropHeightLine1);
      mStringKeys.SetValue("AreaCalculationOptions_PropHeightLine2", (int)EStrings.kAreaCalculationOptions_PropHeightLine2);
      mStringKeys.SetValue("AreaCalculationOptions_PropUseHeightLine2", (int)EStrings.kAreaCalculationOptions_PropUseHeightLine2);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupFactors", (int)EStrings.kAreaCalculationOptions_PropGroupFactors);
      mStringKeys.SetValue("AreaCalculationOptions_PropUnderH1", (int)EStrings.kAreaCalculationOptions_PropUnderH1);
      mStringKeys.SetValue("AreaCalculationOptions_PropBetweenH1andH2", (int)EStrings.kAreaCalculationOptions_PropBetweenH1andH2);
      mStringKeys.SetValue("AreaCalculationOptions_PropAboveH2", (int)EStrings.kAreaCalculationOptions_PropAboveH2);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupIgnoreByArea", (int)EStrings.kAreaCalculationOptions_PropGroupIgnoreByArea);
      mStringKeys.SetValue("AreaCalculationOptions_PropIgnore", (int)EStrings.kAreaCalculationOptions_PropIgnore);
      mStringKeys.SetValue("AreaCalculationOptions_PropAreaMin", (int)EStrings.kAreaCalculationOptions_PropAreaMin);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupIgnoreByHeight", (int)EStrings.kAreaCalculationOptions_PropGroupIgnoreByHeight);
      mStringKeys.SetValue("AreaCalculationOptions_PropHeightMin", (int)EStrings.kAreaCalculationOptions_PropHeightMin);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupIgnoreByRiserNumber", (int)EStrings.kAreaCalculationOptions_PropGroupIgnoreByRiserNumber);
      mStringKeys.SetValue("AreaCalculationOptions_PropRiserNumberMin", (int)EStrings.kAreaCalculationOptions_PropRiserNumberMin);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupIgnoreByNicheDepth", (int)EStrings.kAreaCalculationOptions_PropGroupIgnoreByNicheDepth);
      mStringKeys.SetValue("AreaCalculationOptions_PropNicheDepthMin", (int)EStrings.kAreaCalculationOptions_PropNicheDepthMin);
      mStringKeys.SetValue("AreaCalculationOptions_PropGroupWorkingFamilies", (int)EStrings.kAreaCalculationOptions_PropGroupWorkingFamilies);
      mStringKeys.SetValue("AreaCalculationOptions_PropRoomAssignmentType", (int)EStrings.kAreaCalculationOptions_PropRoomAssignmentType);
      // Each output-type member is bound to its key by name, so the order of these calls does not
      // have to match the order of the enum members.
      mStringKeys.SetValue("AreaCalculationType__PropOutputTypeExcel", (int)EStrings.kAreaCalculationType_PropOutputTypeExcel);
      mStringKeys.SetValue("AreaCalculationType__PropOutputTypeQTO", (int)EStrings.kAreaCalculationType_PropOutputTypeQTO);
      mStringKeys.SetValue("AreaCalculationType__PropOutputTypeCSV", (int)EStrings.kAreaCalculationType_PropOutputTypeCSV);
      // The four area output kinds use keys with a different naming scheme from the rest of the
      // table. outputTypeToString and stringToOutputType both depend on these four slots.
      mStringKeys.SetValue("OUTPUT_2BV", (int)EStrings.kAreaCalculationType_PropOutputType2BV);
      mStringKeys.SetValue("OUTPUT_NFA", (int)EStrings.kAreaCalculationType_PropOutputTypeNFA);
      mStringKeys.SetValue("OUTPUT_GFA", (int)EStrings.kAreaCalculationType_PropOutputTypeGFA);
      mStringKeys.SetValue("OUTPUT_NRA", (int)EStrings.kAreaCalculationType_PropOutputTypeNRA);
      mStringKeys.SetValue("RoomAssignmentType_DefaultDictionaryItemName", (int)EStrings.kRoomAssignmentType_DefaultDictionaryItemName);
      mStringKeys.SetValue("PropGrid_Category_Room", (int)EStrings.kRoomEditCatRoom);
      mStringKeys.SetValue("PropGrid_Property_Room_Type", (int)EStrings.kRoomEditPropRoomType);
      mStringKeys.SetValue("PropGrid_Property_Room_Factor", (int)EStrings.kRoomEditPropRoomFactor);
      mStringKeys.SetValue("PropGrid_Property_Room_Sector", (int)EStrings.kRoomEditPropRoomSector);
      mStringKeys.SetValue("PropGrid_Category_Reduction", (int)EStrings.kRoomEditCatReduction);
      mStringKeys.SetValue("PropGrid_Property_Room_ReductionType", (int)EStrings.kRoomEditPropReductionType);
      mStringKeys.SetValue("PropGrid_Property_Room_ReductionProportional", (int)EStrings.kRoomEditPropReductionProp);
      mStringKeys.SetValue("PropGrid_Property_Room_ReductionFixed", (int)EStrings.kRoomEditPropReductionFixed);
      mStringKeys.SetValue("PropGrid_Category_DIN277_1", (int)EStrings.kRoomEditCat_DIN277_1);
      mStringKeys.SetValue("PropGrid_Property_DIN277_1_Usage", (int)EStrings.kRoomEditProp_DIN277_1_Usage);
      mStringKeys.SetValue("PropGrid_Category_DIN277_2", (int)EStrings.kRoomEditCat_DIN277_2);
      mStringKeys.SetValue("PropGrid_Property_DIN277_2_Usage", (int)EStrings.kRoomEditProp_DIN277_2_Usage);
      mStringKeys.SetValue("PropGrid_Property_DIN277_2_NFADiv", (int)EStrings.kRoomEditProp_DIN277_2_NFADiv);
      mStringKeys.SetValue("PropGrid_Category_DIN277_2016", (int)EStrings.kRoomEditCat_DIN277_2016);
      mStringKeys.SetValue("PropGrid_Property_Room_Enclosure", (int)EStrings.kRoomEditEnclosure);
      mStringKeys.SetValue("PropGrid_Property_Room_AreaTypeDIN277_2016", (int)EStrings.kRoomEditAreaTypeDIN277_2016);
      mStringKeys.SetValue("PropGrid_Property_Room_NRASubdivisionDIN277_2016", (int)EStrings.kRoomEditNRASubdivisionDIN277_2016);
      mStringKeys.SetValue("PropGrid_Category_Comments", (int)EStrings.kRoomEditCatComments);
      mStringKeys.SetValue("PropGrid_Property_Comments", (int)EStrings.kRoomEditPropComments);
      mStringKeys.SetValue("PropGrid_Property_RoomGroupName", (int)EStrings.kRoomEditPropRoomGroupName);
      mStringKeys.SetValue("PropGridNFAPropGroup", (int)EStrings.kNFAPropertyGroup);
      mStringKeys.SetValue("PropGridNFALevel", (int)EStrings.kNFALevel);
      mStringKeys.SetValue("PropGridNFANumber", (int)EStrings.kNFANumber);
      mStringKeys.SetValue("PropGridNFAName", (int)EStrings.kNFAName);
      mStringKeys.SetValue("PropGridNFATotal", (int)EStrings.kNFANFA);
      mStringKeys.SetValue("PropGridNFASector", (int)EStrings.kNFASector);
      mStringKeys.SetValue("PropGridNFADin277_1_Usage", (int)EStrings.kNFADin277_1_Usage);
      mStringKeys.SetValue("PropGridNFADin277_2_UsageGroup", (int)EStrings.kNFADin277_2_UsageGroup);
      mStringKeys.SetValue("PropGridNFADin277_2_NFADiv", (int)EStrings.kNFADin277_2_NFADiv);
      mStringKeys.SetValue("PropGridNRATotal", (int)EStrings.kNFANRA);
      mStringKeys.SetValue("PropGridNRAEnclosure", (int)EStrings.kNFAEnclosure);
      mStringKeys.SetValue("PropGridNRADin277_1_Area_TypeDIN277_2016", (int)EStrings.kNFAAreaTypeDIN277_2016);
      mStringKeys.SetValue("PropGridNRADin277_1_NRA_SubdivisionDIN277_2016", (int)EStrings.kNFANRASubdivisionDIN277_2016);
      mStringKeys.SetValue("PropGridNFAPropReduction", (int)EStrings.kNFAPropReduction);
      mStringKeys.SetValue("PropGridNFAFixedReduction", (int)EStrings.kNFAFixedReduction);
      mStringKeys.SetValue("PropGridNFAComment", (int)EStrings.kNFAComment);
      mStringKeys.SetValue("PropGrid_Category_RoomAssignments", (int)EStrings.kRoomAssignmentGroup);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsRoomType", (int)EStrings.kRoomAssignmentRoomType);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsCalculationFactor", (int)EStrings.kRoomAssignmentCalculationFactor);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsComments", (int)EStrings.kRoomAssignmentComments);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsSector", (int)EStrings.kRoomAssignmentSector);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentEnclosure", (int)EStrings.kRoomAssignmentEnclosure);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentAreaTypeDIN277_2016", (int)EStrings.kRoomAssignmentAreaTypeDIN277_2016);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentNRASubdivisionDIN277_2016", (int)EStrings.kRoomAssignmentNRASubdivisionDIN277_2016);

      // outdated / no longer required, left in for compatability for now
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsAreaTypeDIN277-1", (int)EStrings.kRoomAssignmentAreaTypeDIN277_1);
      // These keys still fill their slots. If they were removed, getString would return null for
      // the matching enum members.
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsUseTypeDIN277-2", (int)EStrings.kRoomAssignmentUseTypeDIN277_2);
      mStringKeys.SetValue("PropGrid_Property_RoomAssignmentsNFADivisionDIN277-2", (int)EStrings.kRoomAssignmentNFADivisionDIN277_2);
    }


    /// <summary>
    /// Gets the right string by a given key using its singleton object.If the string is called the first time, the resource manager is queried and the string is stored in the local array, otherwise it is returned from there. 
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public static string getString(EStrings key)
    {
      // key is used directly as an array index. kInvalid (-1) and kSize are outside the array, so
      // Array.GetValue throws IndexOutOfRangeException for them instead of returning null.
      string resource = (string)mInstance.mStringResources.GetValue((int)key);
      // An empty cached string counts as not cached. A translation that really is empty is
      // therefore looked up again on every call.
      if (string.IsNullOrEmpty(resource))
      {
        // Every null return below leaves the slot empty, so a later call tries the lookup again
        // instead of remembering the failure.
        if (mInstance.mResourceManager == null)
          return null;
        string stringKey = (string)mInstance.mStringKeys.GetValue((int)key);
        if (stringKey == null)
          return null;
        // The translation comes from whichever manager is current at the time of this call. After
        // resetStrings, that is the newly provided one.
        resource = mInstance.mResourceManager.getString(stringKey);
        if(resource == null)
          return null;
        // Only a non-null result reaches the cache. From then on, this key is served from the
        // array without asking the manager.
        mInstance.mStringResources.SetValue(resource, (int)key);
      }
      // This value is always the cached or just-cached translation, never the raw key.
      return resource;
    }

    /// <summary>
    /// Resets the resource manager and clears the cached strings, so that the newly loaded resource manager is referenced.
    /// </summary>
    public static void resetStrings()
    {
      // The manager is fetched again from the provider, so strings are looked up in whatever
      // language is active after the reload.
      mInstance.mResourceManager = null;
      mInstance.mResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      // A new, all-null array throws away every cached translation. The key array is kept, because
      // the keys do not depend on language.
      mInstance.mStringResources = null;
      // Until an entry is requested again, it is rebuilt on demand by getString from the new
      // manager.
      mInstance.mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
    }

    /// <summary>
    /// Releases the resources of this object.
    /// </summary>
    public void Dispose()
    {
      // Dispose(bool) releases nothing, so this call has no effect beyond stopping finalization.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the resources of this object.
    /// </summary>
    /// <param name="disposing">if set to <c>true</c> called from <see cref="Dispose()"/>.</param>
    protected virtual void Dispose(bool disposing)
    {
    }

    #region enums
    /// <summary>
    /// String-Table for DrxUi, containing all strings that are required in this module.
    /// </summary>
    public enum EStrings
    {
    /// <summary>
    /// The invalid
    /// </summary>
    kInvalid = -1,
    /// <summary>
    /// The international
    /// </summary>
    kStandard_PropInternational,
    /// <summary>
    /// The international detailed
    /// </summary>
    kStandard_PropInternationalDetailed,
    /// <summary>
    /// The deu
    /// </summary>
    kStandard_PropDeu,
    /// <summary>
    /// The deu detailed
    /// </summary>
    kStandard_PropDeuDetailed,
    /// <summary>
    /// The deu din277 2016
    /// </summary>
    kStandard_PropDeuDIN_277_2016,
    /// <summary>
    /// The deu din277 2016 detailed
    /// </summary>
    kStandard_PropDeuDIN_277_2016Detailed,
    /// <summary>
    /// The positive
    /// </summary>
    kPositive,
    /// <summary>
    /// The negative
    /// </summary>
    kNegative,
    /// <summary>
    /// The group height lines property
    /// </summary>
    kAreaCalculationOptions_PropGroupHeightLines,
    /// <summary>
    /// The height line1 property
    /// </summary>
    kAreaCalculationOptions_PropHeightLine1,
    /// <summary>
    /// The height line2 property
    /// </summary>
    kAreaCalculationOptions_PropHeightLine2,
    /// <summary>
    /// The use height line2 property
    /// </summary>
    kAreaCalculationOptions_PropUseHeightLine2,
    /// <summary>
    /// The group factors property
    /// </summary>
    kAreaCalculationOptions_PropGroupFactors,
    /// <summary>
    /// The under h1 property
    /// </summary>
    kAreaCalculationOptions_PropUnderH1,
    /// <summary>
    /// The betw h1 and h2 property
    /// </summary>
    kAreaCalculationOptions_PropBetweenH1andH2,
    /// <summary>
    /// The above h2 property
    /// </summary>
    kAreaCalculationOptions_PropAboveH2,
    /// <summary>
    /// The group ignore by area property
    /// </summary>
    kAreaCalculationOptions_PropGroupIgnoreByArea,
    /// <summary>
    /// The k EString ignore
    /// </summary>
    kAreaCalculationOptions_PropIgnore,
    /// <summary>
    /// The k EString area min
    /// </summary>
    kAreaCalculationOptions_PropAreaMin,
    /// <summary>
    /// The k EString group ignore by height
    /// </summary>
    kAreaCalculationOptions_PropGroupIgnoreByHeight,
    /// <summary>
    /// The k EString height min
    /// </summary>
    kAreaCalculationOptions_PropHeightMin,
    /// <summary>
    /// The k EString group ignore by riser number
    /// </summary>
    kAreaCalculationOptions_PropGroupIgnoreByRiserNumber,
    /// <summary>
    /// The k EString riser number min
    /// </summary>
    kAreaCalculationOptions_PropRiserNumberMin,
    /// <summary>
    /// The k EString group ignore by niche depth
    /// </summary>
    kAreaCalculationOptions_PropGroupIgnoreByNicheDepth,
    /// <summary>
    /// The k EString niche depth min
    /// </summary>
    kAreaCalculationOptions_PropNicheDepthMin,
    /// <summary>
    /// The k EString group working families
    /// </summary>
    kAreaCalculationOptions_PropGroupWorkingFamilies,
    /// <summary>
    /// The k EString room assignment type
    /// </summary>
    kAreaCalculationOptions_PropRoomAssignmentType,
    /// <summary>
    /// The tool enum item
    /// </summary>
    kAreaCalculationType_DefaultDictionaryItemName,
    /// <summary>
    /// The k EString property output type excel
    /// </summary>
    kAreaCalculationType_PropOutputTypeExcel,
    /// <summary>
    /// The k EString property output type csv
    /// </summary>
    kAreaCalculationType_PropOutputTypeCSV,
    /// <summary>
    /// The k EString property output type qto
    /// </summary>
    kAreaCalculationType_PropOutputTypeQTO,
    /// <summary>
    /// The k EString property output type2 BV
    /// </summary>
    kAreaCalculationType_PropOutputType2BV,
    /// <summary>
    /// The k EString property output type nfa
    /// </summary>
    kAreaCalculationType_PropOutputTypeNFA,
    /// <summary>
    /// The k EString property output type gfa
    /// </summary>
    kAreaCalculationType_PropOutputTypeGFA,
    /// <summary>
    /// The k EString property output type nra
    /// </summary>
    kAreaCalculationType_PropOutputTypeNRA,
    // kRoomAssignmentType
    /// <summary>
    /// The k EString enum item
    /// </summary>
    kRoomAssignmentType_DefaultDictionaryItemName,

    // EditPackage string ids
    /// <summary>
    /// The k room edit category room
    /// </summary>
    kRoomEditCatRoom,
    /// <summary>
    /// The k room edit property room type
    /// </summary>
    kRoomEditPropRoomType,
    /// <summary>
    /// The k room edit property room factor
    /// </summary>
    kRoomEditPropRoomFactor,
    /// <summary>
    /// The k room edit property room sector
    /// </summary>
    kRoomEditPropRoomSector,
    /// <summary>
    /// The k room edit category reduction
    /// </summary>
    kRoomEditCatReduction,
    /// <summary>
    /// The k room edit property reduction type
    /// </summary>
    kRoomEditPropReductionType,
    /// <summary>
    /// The k room edit property reduction property
    /// </summary>
    kRoomEditPropReductionProp,
    /// <summary>
    /// The k room edit property reduction fixed
    /// </summary>
    kRoomEditPropReductionFixed,
    /// <summary>
    /// The k room edit cat din277 1
    /// </summary>
    kRoomEditCat_DIN277_1,
    /// <summary>
    /// The k room edit property din277 1 usage
    /// </summary>
    kRoomEditProp_DIN277_1_Usage,
    /// <summary>
    /// The k room edit cat din277 2
    /// </summary>
    kRoomEditCat_DIN277_2,
    /// <summary>
    /// The k room edit property din277 2 usage
    /// </summary>
    kRoomEditProp_DIN277_2_Usage,
    /// <summary>
    /// The k room edit property din277 2 NFA div
    /// </summary>
    kRoomEditProp_DIN277_2_NFADiv,
    /// <summary>
    /// The k room edit cat din277 2016
    /// </summary>
    kRoomEditCat_DIN277_2016,
    /// <summary>
    /// The k room edit enclosure
    /// </summary>
    kRoomEditEnclosure,
    /// <summary>
    /// The k room edit area type din277 2016
    /// </summary>
    kRoomEditAreaTypeDIN277_2016,
    /// <summary>
    /// The k room edit nra subdivision din277 2016
    /// </summary>
    kRoomEditNRASubdivisionDIN277_2016,
    /// <summary>
    /// The k room edit cat comments
    /// </summary>
    kRoomEditCatComments,
    /// <summary>
    /// The k room edit property comments
    /// </summary>
    kRoomEditPropComments,
    /// <summary>
    /// The k room edit property room group name
    /// </summary>
    kRoomEditPropRoomGroupName,
    /// <summary>
    /// Area list string ID: Property Group
    /// </summary>
    kNFAPropertyGroup,
    /// <summary>
    /// Area list string ID: Level
    /// </summary>
    kNFALevel,
    /// <summary>
    /// Area list string ID: Number
    /// </summary>
    kNFANumber,
    /// <summary>
    /// Area list string ID: Name
    /// </summary>
    kNFAName,
    /// <summary>
    /// Area list string ID: NFA
    /// </summary>
    kNFANFA,
    /// <summary>
    /// Area list string ID: Sector
    /// </summary>
    kNFASector,
    /// <summary>
    /// Area list string ID: DIN 277-1 Usage
    /// </summary>
    kNFADin277_1_Usage,
    /// <summary>
    /// Area list string ID: DIN 277-2 Usage Group
    /// </summary>
    kNFADin277_2_UsageGroup,
    /// <summary>
    /// Area list string ID: DIN 277-2 NFA Div
    /// </summary>
    kNFADin277_2_NFADiv,
    /// <summary>
    /// Area list string ID: DIN 277-2 NRA
    /// </summary>
    kNFANRA,
    /// <summary>
    /// Area list string ID: DIN 277-2 Enclosure
    /// </summary>
    kNFAEnclosure,
    /// <summary>
    /// Area list string ID: DIN 277-2 Area Type
    /// </summary>
    kNFAAreaTypeDIN277_2016,
    /// <summary>
    /// Area list string ID: DIN 277-2 NRA Subdivision
    /// </summary>
    kNFANRASubdivisionDIN277_2016,
    /// <summary>
    /// Area list string ID: Prop Reduction
    /// </summary>
    kNFAPropReduction,
    /// <summary>
    /// Area list string ID: Fixed Reduction
    /// </summary>
    kNFAFixedReduction,
    /// <summary>
    /// Area list string ID: Comment
    /// </summary>
    kNFAComment,

    // Room assignment package string ids
    /// <summary>
    /// The k room assignment group
    /// </summary>
    kRoomAssignmentGroup,
    /// <summary>
    /// The k room assignment room type
    /// </summary>
    kRoomAssignmentRoomType,
    /// <summary>
    /// The k room assignment calculation factor
    /// </summary>
    kRoomAssignmentCalculationFactor,
    /// <summary>
    /// The k room assignment comments
    /// </summary>
    kRoomAssignmentComments,
    /// <summary>
    /// The k room assignment sector
    /// </summary>
    kRoomAssignmentSector,
    /// <summary>
    /// The k room assignment area type din277 1
    /// </summary>
    kRoomAssignmentAreaTypeDIN277_1,
    /// <summary>
    /// The k room assignment use type din277 2
    /// </summary>
    kRoomAssignmentUseTypeDIN277_2,
    /// <summary>
    /// The k room assignment NFA division din277 2
    /// </summary>
    kRoomAssignmentNFADivisionDIN277_2,
    /// <summary>
    /// The k room assignment enclosure
    /// </summary>
    kRoomAssignmentEnclosure,
    /// <summary>
    /// The k room assignment area type din277 2016
    /// </summary>
    kRoomAssignmentAreaTypeDIN277_2016,
    /// <summary>
    /// The k room assignment nra subdivision din277 2016
    /// </summary>
    kRoomAssignmentNRASubdivisionDIN277_2016,
    /// <summary>
    /// The k size
    /// </summary>
    kSize
    };
    #endregion
  };
}
