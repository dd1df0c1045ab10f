/*
 * Support for the room quantities prompts: FilterType names the six kinds of manual plane picks,
 * shared with RrxPlanePromptFilter, and filterPromptText maps each to its prompt string.
 * checkFamilyFiles builds the list of families a command needs. A family counts as missing when it
 * is neither loaded nor present as a file in the library folder registered as "Roombook Library".
 * All missing names are reported in a single dialog.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
  public class RrxRoomQuantitiesPrompt : RrxPrompt
  {
    /// <summary>
    /// The first three values are whole-surface picks and the last three sub-area picks;
    /// RrxPlanePromptFilter relies on that grouping.
    /// </summary>
    public enum FilterType
    {
      kAreaWallSurface = 0,
      kAreaFloorSurface,
      kAreaCeilingSurface,
      kSubAreaWall,
      kSubAreaFloor,
      kSubAreaCeiling
    };

    public static ResultStatus checkFamilyFiles(bool bMaterialStyle, bool bExportSchedule)
    {
      List<RrxFamily> rfc = new List<RrxFamily>();

      // Material style mode needs only the default material style family. Otherwise the quantity
      // id, finish symbol and highlight families are needed, plus the finish material family when
      // a schedule is exported.
      if (bMaterialStyle)
      {
        rfc.Add(RrxMaterialsManager.instance().RoomMaterialStyleFamilyGroupDefaultFamily);
      }
      else
      {
        rfc.Add(RrxQuantityIdManager.instance().QuantityIdFamily);
        if (bExportSchedule)
        {
          rfc.Add(RrxQuantityIdManager.instance().FinishMaterialFamily);
        }
        rfc.Add(RrxQuantityIdManager.instance().FinishSymbolFamily);

        // adding the highlight elements family.
        RrxFamily rrxFamilyFillHighlight = new RrxFamily("RbiFileFamily_FillHighlight", string.Empty, RrxFamily.Type.kSpecialtyEquipmentType);
        rfc.Add(rrxFamilyFillHighlight);
      }

      ResultStatus ers = ResultStatus.kOk;

      string stMissingFamilyNameList = string.Empty;
      int _nbMissing = 0;

      foreach (RrxFamily _rfm in rfc)
      {
        // Null entries are skipped.
        if (_rfm != null && _rfm.isFamilyLoaded() == false && familyFileExist(_rfm) == false)
        {
          ers = ResultStatus.kFail;

          // adding the missing family Name in the list of missing families
          if (_nbMissing > 0)
          {
            // A newline goes before every name but the first, and each name is indented by four
            // spaces: missing A and B give "    A", a newline, then "    B".
            stMissingFamilyNameList += System.Environment.NewLine;
          }
          stMissingFamilyNameList += ("    ");
          stMissingFamilyNameList += (_rfm.Name);

          ++_nbMissing;
        }
      }

      if (ers == ResultStatus.kFail)
      {
        RrxResourceManager _rrmLocal = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
        RrxResourceManager _rrmBase = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);

        // A missing resource manager returns kNullReference without any dialog, replacing the
        // kFail result.
        if (_rrmLocal == null)
          return ResultStatus.kNullReference;
        if (_rrmBase == null)
          return ResultStatus.kNullReference;

        // report the user
        System.Collections.Generic.IDictionary<string, string> d = RrxUtils.RrxContext.currentContext().application().GetLibraryPaths();
        if (d == null)
          return ResultStatus.kNullReference;
        // With the library key, the dialog lists the library path and the missing names; without
        // it, the user is told the library itself is not set.
        if (d.ContainsKey("Roombook Library"))
        {
          if (bMaterialStyle)
          {
            string _stLibraryName = string.Format(_rrmLocal.getString("ERROR_MissingFamily_RoomQuantitiesDetails"), d["Roombook Library"], stMissingFamilyNameList);
            RrxUiManager.instance().showTaskDialog_InstructionContent(RrxUiManager.instance().getCurrentDialog(),
            _rrmLocal.getString("TaskDialog_Title_MissingFamily_RoomQuantities"),
            _rrmLocal.getString("ERROR_MissingFamily_RoomQuantities_SurfaceMaterialType"),
            _stLibraryName,
        TaskDialogButtons.kOk);
          }
          else
          {
            string _stLibraryName = string.Format(_rrmLocal.getString("ERROR_MissingFamily_RoomQuantitiesDetails"), d["Roombook Library"], stMissingFamilyNameList);

            RrxUiManager.instance().showTaskDialog_InstructionContent(
                RrxUiManager.instance().getCurrentDialog(),
          _rrmLocal.getString("TaskDialog_Title_MissingFamily_RoomQuantities_SurfaceMaterialType"),
          _rrmLocal.getString("ERROR_MissingFamily_RoomQuantities_Calculation"),
          _stLibraryName,
      TaskDialogButtons.kOk);
          }

        }
        else
        {
          RrxUiManager.instance().showTaskDialog_InstructionContent(
              RrxUiManager.instance().getCurrentDialog(),
              _rrmBase.getString("TaskDialog_Title_MissingRoombookLibraryName"),
              _rrmBase.getString("ERROR_MissingRoombookLibraryName"),
              _rrmBase.getString("ERROR_MissingRoombookLibraryName_Details"),
              TaskDialogButtons.kOk);
        }
      }

      return ers;
    }

    public static string filterPromptText(FilterType ft)
    {
      RrxResourceManager _rrm = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
      // Returns an empty string when the resource manager is unavailable or the FilterType value
      // is unknown.
      if (_rrm == null)
        return string.Empty;

      switch (ft)
      {
        case FilterType.kAreaWallSurface:
          return _rrm.getString("PROMPT_ManualPlanesWallArea");
        case FilterType.kAreaFloorSurface:
          return _rrm.getString("PROMPT_ManualPlanesFloorArea");
        case FilterType.kAreaCeilingSurface:
          return _rrm.getString("PROMPT_ManualPlanesCeilingArea");
        case FilterType.kSubAreaWall:
          return _rrm.getString("PROMPT_ManualPlanesWallSubArea");
        case FilterType.kSubAreaFloor:
          return _rrm.getString("PROMPT_ManualPlanesFloorSubArea");
        case FilterType.kSubAreaCeiling:
          return _rrm.getString("PROMPT_ManualPlanesCeilingSubArea");
        default:
          return String.Empty;
      }
    }

    /// <summary>
    /// True when the family's file lies in the room book library.
    /// </summary>
    static bool familyFileExist(RrxFamily family)
    {
      IDictionary<string, string> paths = RrxContext.currentContext().application().GetLibraryPaths();
      string library = null;
      if (family == null || family.Name == null || paths == null || !paths.TryGetValue("Roombook Library", out library))
        return false;
      // The family name is used as the file name directly inside the library folder; subfolders
      // are not searched.
      return System.IO.File.Exists(System.IO.Path.Combine(library, family.Name));
    }
  }
}
