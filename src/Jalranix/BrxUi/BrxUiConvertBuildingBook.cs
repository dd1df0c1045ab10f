/*
 * Converts building-book settings between enum values and the localized text shown in dialogs, and
 * supplies labels for progress steps. The to-text methods pick a resource key or string id for a
 * value and read the text either from BrxUiStringResources or from a manager that
 * BrxResourceManagerProvider returns for the building-book or room-book module. The
 * string-to-value methods read the same texts again and return the value whose text equals the
 * input, testing in a fixed order. The list fillers clear a BrxArray and add the choice texts, so
 * an entry a user picks can be passed straight to the matching string-to-value method. The class
 * keeps no state and caches no manager or text between calls. Unmapped values give null, or an
 * empty string for progress steps, and null or unmatched text gives an undefined or invalid enum
 * member.
 */
namespace Jalranix
{
  namespace BrxUi
  {
    using System.Runtime.InteropServices;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Maps building-book option values to localized display text and back. The string-to-value
    /// methods compare the given text with the text the resources return at call time, using C#
    /// string equality, which is exact and case-sensitive. Text saved under another UI language
    /// therefore does not map back and yields the invalid value.
    /// </summary>
    public class BrxUiConvertBuildingBook : BrxUiConvert
    {
      /// <summary>
      /// Returns the text for one progress step, read from the building-book resource manager. It
      /// returns an empty string, never null, both when that manager is unavailable and when the
      /// step has no case below, so callers can show the result without a null check.
      /// </summary>
      static public string               progressOperationString ( BrxData.EProgressOperations value )
      {
        // The local is set from the provider on the next step. Nothing in this class keeps a
        // manager between calls, so each call looks it up again.
        Jalranix.BrxDataManagers.BrxResourceManager resman = null;

        // Only the building-book module's manager is used here, so progress text is unavailable
        // whenever that module's resources are not registered, even if other modules' resources
        // are.
        resman = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kBuildingBookInternational );

        // Every case of the switch dereferences resman, so this return has to come before it.
        // Returning an empty string rather than null keeps the result non-null on this path as
        // well.
        if ( resman == null )
        {
          return ( string.Empty );
        }

        // Every case shown builds its key as "Progress_" plus the enum member name without the
        // leading k. For example, kComputeWalls reads "Progress_ComputeWalls". A new step needs
        // both a case here and a resource entry under the matching key.
        switch ( value )
        {
          // Case order does not affect the result, because a switch jumps straight to the matching
          // label. The detection steps are simply listed first.
          case BrxData.EProgressOperations.kDetectWallElements :
            return ( resman.getString ( "Progress_DetectWallElements" ) );

          case BrxData.EProgressOperations.kDetectWindowElements :
            return ( resman.getString ( "Progress_DetectWindowElements" ) );

          case BrxData.EProgressOperations.kDetectDoorElements :
            return ( resman.getString ( "Progress_DetectDoorElements" ) );

          case BrxData.EProgressOperations.kDetectOpeningElements :
            return ( resman.getString ( "Progress_DetectOpeningElements" ) );

          case BrxData.EProgressOperations.kDetectShaftOpeningElements :
            return ( resman.getString ( "Progress_DetectShaftOpeningElements" ) );

          case BrxData.EProgressOperations.kDetectCurtainMullionElements :
            return ( resman.getString ( "Progress_DetectCurtainMullionElements" ) );

          case BrxData.EProgressOperations.kDetectCurtainSystemElements :
            return ( resman.getString ( "Progress_DetectCurtainSystemElements" ) );

          case BrxData.EProgressOperations.kDetectCurtainPanelElements :
            return ( resman.getString ( "Progress_DetectCurtainPanelElements" ) );

          case BrxData.EProgressOperations.kDetectMultiPartElements :
            return ( resman.getString ( "Progress_DetectMultiPartElements" ) );

          case BrxData.EProgressOperations.kDetectFloorElements :
            return ( resman.getString ( "Progress_DetectFloorElements" ) );

          case BrxData.EProgressOperations.kDetectStructuralFrameElements :
            return ( resman.getString ( "Progress_DetectStructuralFrameElements" ) );

          case BrxData.EProgressOperations.kDetectBeamSystemElements :
            return ( resman.getString ( "Progress_DetectBeamSystemElements" ) );

          case BrxData.EProgressOperations.kDetectTrussElements :
            return ( resman.getString ( "Progress_DetectTrussElements" ) );

          case BrxData.EProgressOperations.kDetectColumnElements :
            return ( resman.getString ( "Progress_DetectColumnElements" ) );

          case BrxData.EProgressOperations.kDetectStructuralColumnElements :
            return ( resman.getString ( "Progress_DetectStructuralColumnElements" ) );

          case BrxData.EProgressOperations.kDetectCeilingElements :
            return ( resman.getString ( "Progress_DetectCeilingElements" ) );

          case BrxData.EProgressOperations.kDetectRoofSoffitElements :
            return ( resman.getString ( "Progress_DetectRoofSoffitElements" ) );

          case BrxData.EProgressOperations.kDetectRoofElements :
            return ( resman.getString ( "Progress_DetectRoofElements" ) );

          case BrxData.EProgressOperations.kDetectStairElements :
            return ( resman.getString ( "Progress_DetectStairElements" ) );

          case BrxData.EProgressOperations.kDetectRailingElements :
            return ( resman.getString ( "Progress_DetectRailingElements" ) );

          case BrxData.EProgressOperations.kDetectRampElements :
            return ( resman.getString ( "Progress_DetectRampElements" ) );

          case BrxData.EProgressOperations.kDetectSubComponentElements :
            return ( resman.getString ( "Progress_DetectSubComponentElements" ) );

          case BrxData.EProgressOperations.kDetectGraphicallySelectionElements :
            return ( resman.getString ( "Progress_DetectGraphicallySelectionElements" ) );

          // These geometry cases are separate from the later geometry group. Each enum member may
          // appear only once, because a duplicate case label is a compile error.
          case BrxData.EProgressOperations.kGetWallGeometry :
            return ( resman.getString ( "Progress_GetWallGeometry" ) );

          case BrxData.EProgressOperations.kGetGeometryForInserts :
            return ( resman.getString ( "Progress_GetGeometryForInserts" ) );

          case BrxData.EProgressOperations.kGetGeometryForExistingParts :
            return ( resman.getString ( "Progress_GetGeometryForExistingParts" ) );

          case BrxData.EProgressOperations.kGetCrossedWalls :
            return ( resman.getString ( "Progress_GetCrossedWalls" ) );

          case BrxData.EProgressOperations.kGetWallGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetWallGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetSubareaGeometry :
            return ( resman.getString ( "Progress_GetSubareaGeometry" ) );

          case BrxData.EProgressOperations.kGetSubareaGeometrySpecial :
            return ( resman.getString ( "Progress_GetSubareaGeometrySpecial" ) );

          case BrxData.EProgressOperations.kGetWallsIntersectingElements :
            return ( resman.getString ( "Progress_GetWallsIntersectingElements" ) );

          case BrxData.EProgressOperations.kGetWallsWrappingGeometry :
            return ( resman.getString ( "Progress_GetWallsWrappingGeometry" ) );

          case BrxData.EProgressOperations.kGetFloorsIntersectingElements :
            return ( resman.getString ( "Progress_GetFloorsIntersectingElements" ) );

          case BrxData.EProgressOperations.kGetCeilingsIntersectingElements :
            return ( resman.getString ( "Progress_GetCeilingsIntersectingElements" ) );

          case BrxData.EProgressOperations.kGetRoofsIntersectingElements :
            return ( resman.getString ( "Progress_GetRoofsIntersectingElements" ) );

          case BrxData.EProgressOperations.kGetFoundationSlabsIntersectingElements :
            return ( resman.getString ( "Progress_GetFoundationSlabsIntersectingElements" ) );

          // Compute steps, one per element kind, each mapped by the same key rule as the detection
          // steps.
          case BrxData.EProgressOperations.kComputeWalls :
            return ( resman.getString ( "Progress_ComputeWalls" ) );

          case BrxData.EProgressOperations.kComputeStackedWalls :
            return ( resman.getString ( "Progress_ComputeStackedWalls" ) );

          case BrxData.EProgressOperations.kComputeCurtainWalls :
            return ( resman.getString ( "Progress_ComputeCurtainWalls" ) );

          case BrxData.EProgressOperations.kComputeCurtainSystems :
            return ( resman.getString ( "Progress_ComputeCurtainSystems" ) );

          case BrxData.EProgressOperations.kComputeCurtainMullions :
            return ( resman.getString ( "Progress_ComputeCurtainMullions" ) );

          case BrxData.EProgressOperations.kComputeCurtainPanels :
            return ( resman.getString ( "Progress_ComputeCurtainPanels" ) );

          case BrxData.EProgressOperations.kComputeMultiElementParts :
            return ( resman.getString ( "Progress_ComputeMultiElementParts" ) );

          case BrxData.EProgressOperations.kComputeWindows :
            return ( resman.getString ( "Progress_ComputeWindows" ) );

          case BrxData.EProgressOperations.kComputeDoors :
            return ( resman.getString ( "Progress_ComputeDoors" ) );

          case BrxData.EProgressOperations.kComputeOpenings :
            return ( resman.getString ( "Progress_ComputeOpenings" ) );

          case BrxData.EProgressOperations.kComputeFloors :
            return ( resman.getString ( "Progress_ComputeFloors" ) );

          case BrxData.EProgressOperations.kComputeStructuralFrames :
            return ( resman.getString ( "Progress_ComputeStructuralFrames" ) );

          case BrxData.EProgressOperations.kComputeColumns :
            return ( resman.getString ( "Progress_ComputeColumns" ) );

          case BrxData.EProgressOperations.kComputeStructuralColumns :
            return ( resman.getString ( "Progress_ComputeStructuralColumns" ) );

          case BrxData.EProgressOperations.kComputeBasicCeilings :
            return ( resman.getString ( "Progress_ComputeBasicCeilings" ) );

          case BrxData.EProgressOperations.kComputeCompoundCeilings :
            return ( resman.getString ( "Progress_ComputeCompoundCeilings" ) );

          case BrxData.EProgressOperations.kComputeBasicRoofs :
            return ( resman.getString ( "Progress_ComputeBasicRoofs" ) );

          case BrxData.EProgressOperations.kComputeGlazingRoofs :
            return ( resman.getString ( "Progress_ComputeGlazingRoofs" ) );

          case BrxData.EProgressOperations.kComputeRoofSoffits :
            return ( resman.getString ( "Progress_ComputeRoofSoffits" ) );

          case BrxData.EProgressOperations.kComputeStairs :
            return ( resman.getString ( "Progress_ComputeStairs" ) );

          case BrxData.EProgressOperations.kComputeRamps :
            return ( resman.getString ( "Progress_ComputeRamps" ) );

          case BrxData.EProgressOperations.kComputeRailings :
            return ( resman.getString ( "Progress_ComputeRailings" ) );

          case BrxData.EProgressOperations.kComputeFoundationSlabs :
            return ( resman.getString ( "Progress_ComputeFoundationSlabs" ) );

          case BrxData.EProgressOperations.kComputeIsolatedFoundations :
            return ( resman.getString ( "Progress_ComputeIsolatedFoundations" ) );

          // The geometry steps resume after the compute group, and their keys follow the same
          // naming rule as the earlier ones.
          case BrxData.EProgressOperations.kGetCurtainMullionGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetCurtainMullionGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetFloorGeometry :
            return ( resman.getString ( "Progress_GetFloorGeometry" ) );

          case BrxData.EProgressOperations.kGetFloorGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetFloorGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetFloorStructuralDeckLayerGeometry :
            return ( resman.getString ( "Progress_GetFloorStructuralDeckLayerGeometry" ) );

          case BrxData.EProgressOperations.kGetColumnAndStructuralFramingGeometry :
            return ( resman.getString ( "Progress_GetColumnAndStructuralFramingGeometry" ) );

          case BrxData.EProgressOperations.kGetInsertRefPlanesFromFamilies :
            return ( resman.getString ( "Progress_GetInsertRefPlanesFromFamilies" ) );

          case BrxData.EProgressOperations.kGetProfileCurvesFromFamilies :
            return ( resman.getString ( "Progress_GetProfileCurvesFromFamilies" ) );

          case BrxData.EProgressOperations.kGetBasicCeilingGeometry :
            return ( resman.getString ( "Progress_GetBasicCeilingGeometry" ) );

          case BrxData.EProgressOperations.kGetBasicCeilingGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetBasicCeilingGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetCompoundCeilingGeometry :
            return ( resman.getString ( "Progress_GetCompoundCeilingGeometry" ) );

          case BrxData.EProgressOperations.kGetCompoundCeilingGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetCompoundCeilingGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetBasicRoofGeometry :
            return ( resman.getString ( "Progress_GetBasicRoofGeometry" ) );

          case BrxData.EProgressOperations.kGetBasicRoofGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetBasicRoofGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetBasicRoofLayerGeometry :
            return ( resman.getString ( "Progress_GetBasicRoofLayerGeometry" ) );

          case BrxData.EProgressOperations.kGetGlazingRoofGeometry :
            return ( resman.getString ( "Progress_GetGlazingRoofGeometry" ) );

          case BrxData.EProgressOperations.kGetRoofSoffitGeometry :
            return ( resman.getString ( "Progress_GetRoofSoffitGeometry" ) );

          case BrxData.EProgressOperations.kGetRoofSoffitGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetRoofSoffitGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetRoofSoffitIntersectingElements :
            return ( resman.getString ( "Progress_GetRoofSoffitIntersectingElements" ) );

          case BrxData.EProgressOperations.kGetStructuralFramingIntersectingElements :
            return ( resman.getString ( "Progress_GetStructuralFramingIntersectingElements" ) );

          case BrxData.EProgressOperations.kGetFoundationSlabGeometry :
            return ( resman.getString ( "Progress_GetFoundationSlabGeometry" ) );

          case BrxData.EProgressOperations.kGetFoundationSlabGeometryWithoutSubstractions :
            return ( resman.getString ( "Progress_GetFoundationSlabGeometryWithoutSubstractions" ) );

          case BrxData.EProgressOperations.kGetFoundationSlabStructuralDeckLayerGeometry :
            return ( resman.getString ( "Progress_GetFoundationSlabStructuralDeckLayerGeometry" ) );
        }

        // Any step not listed in the switch, including steps added to the enum later, falls
        // through to here and shows as empty text rather than failing.
        return ( string.Empty );
      }

      static public string               signYesNoToString ( BrxEnums.YesNo value )
      {
        return ( null );
      }

      /// <summary>
      /// Uses the complete set, so each automatic sub-area kind gets its own name.
      /// </summary>
      static public string               subareaTypeToString ( BrxEnums.SubRoomType value )
      {
        // Passing true means the overload skips its shared-label switch. Example: kMainArea passes
        // the automatic and manual checks, skips that switch and returns the room-book
        // "StrMainArea" text.
        return ( subareaTypeToString ( value, true ) );
      }

      /// <summary>
      /// completeSet false collapses the main area, height-under-roof, height-under-stair and niche
      /// kinds into the single "automatic" text. Those kinds cannot be told apart from the text in
      /// that mode. The bool is marshalled as one byte.
      /// </summary>
      static public string               subareaTypeToString ( BrxEnums.SubRoomType value, [ MarshalAsAttribute ( UnmanagedType.U1 ) ] bool completeSet )
      {
        // resman supplies only the automatic label. resman1 supplies the manual label and all of
        // the full sub-area names.
        Jalranix.BrxDataManagers.BrxResourceManager resman = null;
        Jalranix.BrxDataManagers.BrxResourceManager resman1 = null;

        // The automatic text comes from the building-book resources and every other name from the
        // room-book resources. Both managers must be available: if either is missing the method
        // returns null, even for values that need only the other one.
        resman = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kBuildingBookInternational );
        resman1 = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kRoomBookInternational );
        if ( resman == null )
        {
          return ( null );
        }

        if ( resman1 == null )
        {
          return ( null );
        }

        // Automatic and manual are checked before completeSet, so these two texts are the same in
        // both modes.
        if ( value == BrxEnums.SubRoomType.kSubArea )
        {
          // kSubArea is the one kind that always reads "DLG_SubRoom_Automatic", whatever
          // completeSet is.
          return ( resman.getString ( "DLG_SubRoom_Automatic" ) );
        }

        else if ( value == BrxEnums.SubRoomType.kManualArea )
        {
          // Manual comes from the room-book key "StrManual", so its label does not change with
          // completeSet either.
          return ( resman1.getString ( "StrManual" ) );
        }

        else if ( !completeSet )
        {
          // In the reduced set these four kinds share the automatic label. Any other value skips
          // this switch and continues to the full-name checks below.
          switch ( value )
          {
            // Example: kNicheArea with completeSet false returns the automatic text here. With
            // completeSet true the same value reaches the niche check further down and returns
            // "StrNicheSubArea".
            case BrxEnums.SubRoomType.kMainArea :
            case BrxEnums.SubRoomType.kHeightUnderRoofArea :
            case BrxEnums.SubRoomType.kHeightUnderStairArea :
            case BrxEnums.SubRoomType.kNicheArea :
              return ( resman.getString ( "DLG_SubRoom_Automatic" ) );
          }
        }

        // With completeSet true, any remaining value is tested here. With completeSet false, the
        // four kinds below have already returned, so these checks can no longer match and such
        // calls end at the null return.
        if ( value == BrxEnums.SubRoomType.kMainArea )
        {
          return ( resman1.getString ( "StrMainArea" ) );
        }

        else if ( value == BrxEnums.SubRoomType.kHeightUnderRoofArea )
        {
          return ( resman1.getString ( "StrHeightUnderRoofSubArea" ) );
        }

        else if ( value == BrxEnums.SubRoomType.kHeightUnderStairArea )
        {
          // Example: kHeightUnderStairArea with completeSet true fails the main-area and roof
          // checks and returns the "StrHeightUnderStairSubArea" text here.
          return ( resman1.getString ( "StrHeightUnderStairSubArea" ) );
        }

        else if ( value == BrxEnums.SubRoomType.kNicheArea )
        {
          return ( resman1.getString ( "StrNicheSubArea" ) );
        }

        // Values with no name here, such as an invalid kind, return null. This differs from the
        // empty string returned by progressOperationString.
        return ( null );
      }

      /// <summary>
      /// Returns null for values other than the two selection methods, including kInvalid.
      /// </summary>
      static public string               selectionMethodToString ( BrxEnums.BuildingBookSelectionMethod value )
      {
        // Text comes from BrxUiStringResources by string id rather than from a module resource
        // manager, so this method has no manager lookup and no null-manager path.
        if ( BrxEnums.BuildingBookSelectionMethod.kFilterElementsOnDialog == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethodFilterElementsOnDialog ) );
        }

        else if ( BrxEnums.BuildingBookSelectionMethod.kSelectGraphicallyInProject == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethodSelectGraphicallyInProject ) );
        }

        // Reached for kUndefined and for any value other than the two methods. A caller showing
        // this result must allow for null.
        return ( null );
      }

      /// <summary>
      /// Inverse of selectionMethodToString. Null or unmatched text gives kInvalid instead of an
      /// exception, so callers must test for kInvalid.
      /// </summary>
      static public BrxEnums.BuildingBookSelectionMethod stringToSelectionMethod ( string value )
      {
        // Null input returns kUndefined before any resource is read. This early return also keeps
        // a null input from matching a lookup that returned null, because == between two null
        // strings is true.
        if ( value == null )
        {
          return ( BrxEnums.BuildingBookSelectionMethod.kUndefined );
        }

        // String == compares content exactly, ordinal and case-sensitive. Each call fetches the
        // resource text again, so the comparison uses the current language's wording.
        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethodFilterElementsOnDialog ) )
        {
          return ( BrxEnums.BuildingBookSelectionMethod.kFilterElementsOnDialog );
        }

        // Example: text equal to the graphical-selection resource fails the first test and returns
        // kSelectGraphicallyInProject here.
        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethodSelectGraphicallyInProject ) )
        {
          return ( BrxEnums.BuildingBookSelectionMethod.kSelectGraphicallyInProject );
        }

        // Empty text, text that differs only in case or spacing, and text from another UI language
        // all end here with kUndefined.
        return ( BrxEnums.BuildingBookSelectionMethod.kUndefined );
      }

      /// <summary>
      /// Refills arr with the choice texts in the same wording that stringToSelectionMethod
      /// accepts, so a chosen entry maps back to its value. A null arr is ignored. Any previous
      /// contents are removed first, so repeated calls do not duplicate entries.
      /// </summary>
      static public void               selectionMethods ( BrxUtils.BrxArray arr )
      {
        if ( arr != null )
        {
          // Clearing before adding makes the array hold exactly the two choices, whatever it held
          // before.
          arr.removeAll (  );
          // Entries are added in the same order as the checks in stringToSelectionMethod.
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethodFilterElementsOnDialog ) );
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethodSelectGraphicallyInProject ) );
        }

        return;
      }

      /// <summary>
      /// Only Excel and CSV have text. Other values, including kInvalid, return null.
      /// </summary>
      static public string               outputFormatToString ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat value )
      {
        // Like the selection texts, these come from BrxUiStringResources by id, so there is no
        // resource-manager null path.
        if ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat.kExcel == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormatExcel ) );
        }

        else if ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat.kCSV == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormatCSV ) );
        }

        // kInvalid and any other format value end here with null.
        return ( null );
      }

      /// <summary>
      /// Null or unmatched text gives kInvalid. The comparison texts are the same resource strings
      /// that outputFormats lists.
      /// </summary>
      static public BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat stringToOutputFormat ( string value )
      {
        // Null input returns kInvalid before any resource is read, which also stops null from
        // equalling a null resource text.
        if ( value == null )
        {
          return ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat.kInvalid );
        }

        // Exact, case-sensitive comparison against the current Excel text. Example: the text that
        // outputFormats adds first maps to kExcel here.
        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormatExcel ) )
        {
          return ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat.kExcel );
        }

        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormatCSV ) )
        {
          return ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat.kCSV );
        }

        // Any other text, including empty text, gives kInvalid.
        return ( BrxData.BrxBuildingBookCalculationTypeData.EOutputFormat.kInvalid );
      }

      /// <summary>
      /// Clears arr and lists Excel first, then CSV. This is the only filler in this class that
      /// sets IsSorted to false; the others leave the array's sort setting as it was.
      /// </summary>
      static public void               outputFormats ( BrxUtils.BrxArray arr )
      {
        if ( arr != null )
        {
          // Clearing first leaves exactly the two format entries after the adds.
          arr.removeAll (  );
          // IsSorted is switched off before the adds, so both entries are added with it already
          // false.
          arr.IsSorted = false;
          // Excel is added before CSV, which matches the order of the checks in
          // stringToOutputFormat.
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormatExcel ) );
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormatCSV ) );
        }

        return;
      }

      /// <summary>
      /// Only Medium and Fine are offered. Coarse and Undefined return null.
      /// </summary>
      static public string               detailLevelToString ( ViewDetailLevel value )
      {
        // ViewDetailLevel is the Revit API's detail-level enum. Only Medium and Fine map to
        // BrxUiStringResources text here.
        if ( ViewDetailLevel.Medium == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevelMedium ) );
        }

        else if ( ViewDetailLevel.Fine == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevelFine ) );
        }

        // Coarse, Undefined or any other value returns null, so a Coarse setting has no display
        // text and is not among the choices that detailLevels lists.
        return ( null );
      }

      /// <summary>
      /// Null or unmatched text gives ViewDetailLevel.Undefined, which callers use as the "no valid
      /// choice" result.
      /// </summary>
      static public ViewDetailLevel stringToDetailLevel ( string value )
      {
        // Undefined is a member of the Revit enum, not of this program's enums. Here it stands for
        // null or unmatched text.
        if ( value == null )
        {
          return ( ViewDetailLevel.Undefined );
        }

        // Example: the Fine text fails this Medium test, is matched by the next one and returns
        // ViewDetailLevel.Fine.
        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevelMedium ) )
        {
          return ( ViewDetailLevel.Medium );
        }

        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevelFine ) )
        {
          return ( ViewDetailLevel.Fine );
        }

        // Any text other than the current Medium and Fine resource texts ends here.
        return ( ViewDetailLevel.Undefined );
      }

      /// <summary>
      /// Lists Medium before Fine. A null arr is ignored, and earlier entries are cleared.
      /// </summary>
      static public void               detailLevels ( BrxUtils.BrxArray arr )
      {
        if ( arr != null )
        {
          // Clearing first leaves exactly two entries, the only levels that detailLevelToString
          // and stringToDetailLevel handle.
          arr.removeAll (  );
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevelMedium ) );
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevelFine ) );
        }

        return;
      }

      /// <summary>
      /// Covers the three opening size modes. Any other value returns null.
      /// </summary>
      static public string               consideredHeightWidthToString ( BrxEnums.BuildingBookConsideredHeightWidth value )
      {
        // Three separate BrxUiStringResources ids are used, so kHeightWidth, kRoughHeightWidth and
        // kGeometryBased each read their own text.
        if ( BrxEnums.BuildingBookConsideredHeightWidth.kHeightWidth == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthHeightWidth ) );
        }

        else if ( BrxEnums.BuildingBookConsideredHeightWidth.kRoughHeightWidth == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthRoughHeightWidth ) );
        }

        else if ( BrxEnums.BuildingBookConsideredHeightWidth.kGeometryBased == value )
        {
          return ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthGeometryBased ) );
        }

        // kUndefined and any other value return null.
        return ( null );
      }

      /// <summary>
      /// Null or unmatched text gives kInvalid. If two of the resource texts were ever identical,
      /// the earlier check would win.
      /// </summary>
      static public BrxEnums.BuildingBookConsideredHeightWidth stringToConsideredHeightWidth ( string value )
      {
        // Null input returns kUndefined before any resource is read, so it cannot equal a null
        // resource text.
        if ( value == null )
        {
          return ( BrxEnums.BuildingBookConsideredHeightWidth.kUndefined );
        }

        // Tests run in the same order as the entries that consideredHeightWidths adds. Example:
        // the rough height/width text fails this test and matches the next one.
        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthHeightWidth ) )
        {
          return ( BrxEnums.BuildingBookConsideredHeightWidth.kHeightWidth );
        }

        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthRoughHeightWidth ) )
        {
          return ( BrxEnums.BuildingBookConsideredHeightWidth.kRoughHeightWidth );
        }

        if ( value == BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthGeometryBased ) )
        {
          return ( BrxEnums.BuildingBookConsideredHeightWidth.kGeometryBased );
        }

        // Unmatched text, including empty text or another language's wording, gives kUndefined.
        return ( BrxEnums.BuildingBookConsideredHeightWidth.kUndefined );
      }

      /// <summary>
      /// Fills the list in the order height/width, rough height/width, geometry based, using the
      /// same strings that stringToConsideredHeightWidth compares against.
      /// </summary>
      static public void               consideredHeightWidths ( BrxUtils.BrxArray arr )
      {
        if ( arr != null )
        {
          // Clearing first leaves exactly the three size-mode entries after the adds.
          arr.removeAll (  );
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthHeightWidth ) );
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthRoughHeightWidth ) );
          // Geometry based is added last and is also tested last in stringToConsideredHeightWidth.
          arr.add ( BrxUiStringResources.getString ( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidthGeometryBased ) );
        }

        return;
      }

      /// <summary>
      /// Returns null when the building-book resource manager is unavailable or the value has no
      /// case below. The keys here must stay identical to those in stringToHighlightMethod, or the
      /// round trip breaks.
      /// </summary>
      static public string               highlightMethodToString ( BrxEnums.HighlightMethod value )
      {
        // Unlike the BrxUiStringResources-based converters above, highlight texts come from the
        // building-book module's resource manager, which is looked up again on each call.
        Jalranix.BrxDataManagers.BrxResourceManager resman = null;

        resman = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kBuildingBookInternational );
        // Every branch below dereferences resman, so a missing manager returns null before any
        // value is tested. This null is the same result as for an unmapped value.
        if ( resman == null )
        {
          return ( null );
        }

        // Each branch maps one value to one key; for example, kVolume reads "HIGHTLIGHT_VOLUME".
        // Keys are passed exactly as written, so a change to a key's spelling here needs the same
        // change in the resource entries and in stringToHighlightMethod.
        if ( BrxEnums.HighlightMethod.kArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_AREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kSurface == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_SURFACE" ) );
        }

        else if ( BrxEnums.HighlightMethod.kExteriorSurface == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_EXTERIORSURFACE" ) );
        }

        else if ( BrxEnums.HighlightMethod.kInteriorSurface == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_INTERIORSURFACE" ) );
        }

        else if ( BrxEnums.HighlightMethod.kVolume == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_VOLUME" ) );
        }

        else if ( BrxEnums.HighlightMethod.kElement == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_ELEMENT" ) );
        }

        else if ( BrxEnums.HighlightMethod.kInnerReveals == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_INNERREVEALS" ) );
        }

        else if ( BrxEnums.HighlightMethod.kOuterReveals == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_OUTERREVEALS" ) );
        }

        else if ( BrxEnums.HighlightMethod.kSideArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_SIDEAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kFootingArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_FOOTINGAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kFootprintArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_FOOTPRINTAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kGirthedArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_GIRTHEDAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kFrontFacesArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_FRONTFACESAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kFreeFacesArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_FREEFACESAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kFreeSurface == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_FREESURFACE" ) );
        }

        else if ( BrxEnums.HighlightMethod.kUpperFacesArea == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_UPPERFACESAREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kCircumference == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_CIRCUMFERENCE" ) );
        }

        else if ( BrxEnums.HighlightMethod.kGableLength == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_GABLELENGTH" ) );
        }

        else if ( BrxEnums.HighlightMethod.kEaveLength == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_EAVELENGTH" ) );
        }

        else if ( BrxEnums.HighlightMethod.kRidgeLength == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_RIDGELENGTH" ) );
        }

        else if ( BrxEnums.HighlightMethod.kHipRafterLength == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_HIPRAFTERLENGTH" ) );
        }

        else if ( BrxEnums.HighlightMethod.kValleyLength == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_VALLEYLENGTH" ) );
        }

        else if ( BrxEnums.HighlightMethod.kVerticalArea == value )
        {
          // This key is formed differently from the keys around it. stringToHighlightMethod uses
          // the same form, which is what lets the vertical-area text map back.
          return ( resman.getString ( "HIGHLIGHT_VERTICAL_AREA" ) );
        }

        else if ( BrxEnums.HighlightMethod.kOnlySolidElements == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_ONLYSOLIDELEMENTS" ) );
        }

        else if ( BrxEnums.HighlightMethod.kOnlySolidVoids == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_ONLYSOLIDVOIDS" ) );
        }

        // Values with no branch, such as kUndefined, return null.
        return ( null );
      }

      /// <summary>
      /// Checks run in order and the first equal text wins. Null input and a missing resource
      /// manager both give kInvalidMethod.
      /// </summary>
      static public BrxEnums.HighlightMethod stringToHighlightMethod ( string value )
      {
        Jalranix.BrxDataManagers.BrxResourceManager resman = null;

        // The manager is fetched before the null-text check, so a null input still causes a
        // provider lookup before it returns.
        resman = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kBuildingBookInternational );
        // Null input returns kUndefined. This also stops null from equalling a null resource text
        // in the comparisons below.
        if ( value == null )
        {
          return ( BrxEnums.HighlightMethod.kUndefined );
        }

        // Every comparison below calls resman, so a missing manager must return before them. It
        // yields kUndefined, the same result as unmatched text.
        if ( resman == null )
        {
          return ( BrxEnums.HighlightMethod.kUndefined );
        }

        // This must be the same key as the one used in highlightMethodToString for kArea, so the
        // text produced there maps back here.
        if ( value == resman.getString ( "HIGHTLIGHT_AREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kArea );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_SURFACE" ) )
        {
          return ( BrxEnums.HighlightMethod.kSurface );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_EXTERIORSURFACE" ) )
        {
          return ( BrxEnums.HighlightMethod.kExteriorSurface );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_INTERIORSURFACE" ) )
        {
          return ( BrxEnums.HighlightMethod.kInteriorSurface );
        }

        // Example: the text produced for kVolume fails the area, surface, exterior and interior
        // tests and returns kVolume here.
        if ( value == resman.getString ( "HIGHTLIGHT_VOLUME" ) )
        {
          return ( BrxEnums.HighlightMethod.kVolume );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_ELEMENT" ) )
        {
          return ( BrxEnums.HighlightMethod.kElement );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_INNERREVEALS" ) )
        {
          return ( BrxEnums.HighlightMethod.kInnerReveals );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_OUTERREVEALS" ) )
        {
          return ( BrxEnums.HighlightMethod.kOuterReveals );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_SIDEAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kSideArea );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_FOOTINGAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kFootingArea );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_FOOTPRINTAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kFootprintArea );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_GIRTHEDAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kGirthedArea );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_FRONTFACESAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kFrontFacesArea );
        }

        // The upper-faces key is tested before the free-faces keys, which is the reverse of their
        // order in highlightMethodToString. Order only matters if two resource texts are equal.
        if ( value == resman.getString ( "HIGHTLIGHT_UPPERFACESAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kUpperFacesArea );
        }

        // Example: the free-faces text fails every earlier test, including upper faces, and
        // returns kFreeFacesArea here.
        if ( value == resman.getString ( "HIGHTLIGHT_FREEFACESAREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kFreeFacesArea );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_FREESURFACE" ) )
        {
          return ( BrxEnums.HighlightMethod.kFreeSurface );
        }

        // The length measures follow. Each key matches the one highlightMethodToString uses for
        // the same value.
        if ( value == resman.getString ( "HIGHTLIGHT_CIRCUMFERENCE" ) )
        {
          return ( BrxEnums.HighlightMethod.kCircumference );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_GABLELENGTH" ) )
        {
          return ( BrxEnums.HighlightMethod.kGableLength );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_EAVELENGTH" ) )
        {
          return ( BrxEnums.HighlightMethod.kEaveLength );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_RIDGELENGTH" ) )
        {
          return ( BrxEnums.HighlightMethod.kRidgeLength );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_HIPRAFTERLENGTH" ) )
        {
          return ( BrxEnums.HighlightMethod.kHipRafterLength );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_VALLEYLENGTH" ) )
        {
          return ( BrxEnums.HighlightMethod.kValleyLength );
        }

        // A second resource key also maps to kFootprintArea. highlightMethodToString never
        // produces this key's text, so only text taken from elsewhere reaches this branch. If its
        // text equals the earlier footprint text, the earlier check has already returned the same
        // value.
        if ( value == resman.getString ( "HIGHLIGHT_FOOTPRINT_AREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kFootprintArea );
        }

        // This key has the same form as in the vertical-area branch of highlightMethodToString, so
        // that text round-trips.
        if ( value == resman.getString ( "HIGHLIGHT_VERTICAL_AREA" ) )
        {
          return ( BrxEnums.HighlightMethod.kVerticalArea );
        }

        // The two solid-only options are tested last, matching their place at the end of
        // highlightMethodToString.
        if ( value == resman.getString ( "HIGHTLIGHT_ONLYSOLIDELEMENTS" ) )
        {
          return ( BrxEnums.HighlightMethod.kOnlySolidElements );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_ONLYSOLIDVOIDS" ) )
        {
          return ( BrxEnums.HighlightMethod.kOnlySolidVoids );
        }

        // Any other text, including another language's wording, ends here with kUndefined.
        return ( BrxEnums.HighlightMethod.kUndefined );
      }

      /// <summary>
      /// Only the two isolate options have text. Other values, or a missing resource manager,
      /// return null.
      /// </summary>
      static public string               highlightIsolateMethodToString ( BrxEnums.HighlightIsolateMethod value )
      {
        Jalranix.BrxDataManagers.BrxResourceManager resman = null;

        // This is the same building-book manager the highlight methods use, and it is fetched on
        // each call.
        resman = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kBuildingBookInternational );
        // Both branches dereference resman, so a missing manager returns null first.
        if ( resman == null )
        {
          return ( null );
        }

        // kNone has its own resource text, so "no isolation" is a listed choice with a label
        // rather than a null result.
        if ( BrxEnums.HighlightIsolateMethod.kNone == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_ISOLATE_NONE" ) );
        }

        else if ( BrxEnums.HighlightIsolateMethod.kRelatedElements == value )
        {
          return ( resman.getString ( "HIGHTLIGHT_ISOLATE_RELATED_ELEMENTS" ) );
        }

        // kUndefined and any other value return null.
        return ( null );
      }

      /// <summary>
      /// Null text and a missing resource manager both give kInvalid. The texts compared are the
      /// same two keys that highlightIsolateMethodToString uses.
      /// </summary>
      static public BrxEnums.HighlightIsolateMethod stringToHighlightIsolateMethod ( string value )
      {
        Jalranix.BrxDataManagers.BrxResourceManager resman = null;

        // Fetched before the null-text check, as in stringToHighlightMethod.
        resman = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager ( BrxEnums.Modules.kBuildingBookInternational );
        // Null input returns kUndefined before any comparison, so it cannot match a null resource
        // text.
        if ( value == null )
        {
          return ( BrxEnums.HighlightIsolateMethod.kUndefined );
        }

        // The comparisons call resman, so a missing manager returns kUndefined first.
        if ( resman == null )
        {
          return ( BrxEnums.HighlightIsolateMethod.kUndefined );
        }

        // Example: the text returned for kNone matches here and maps back to kNone. The
        // related-elements text fails this test and matches the next one.
        if ( value == resman.getString ( "HIGHTLIGHT_ISOLATE_NONE" ) )
        {
          return ( BrxEnums.HighlightIsolateMethod.kNone );
        }

        if ( value == resman.getString ( "HIGHTLIGHT_ISOLATE_RELATED_ELEMENTS" ) )
        {
          return ( BrxEnums.HighlightIsolateMethod.kRelatedElements );
        }

        // Unmatched text, including empty text, gives kUndefined.
        return ( BrxEnums.HighlightIsolateMethod.kUndefined );
      }

    }

  }
}
