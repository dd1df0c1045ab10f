/*
 * Opens a page of an offline help file for a help-topic key. The constructor fills a fixed map
 * from topic keys to page names. On its first run, runHelp reads the help file name from the base
 * module's resources and caches it. It then looks for that file in a Help folder two levels above
 * the extended application path.
 */
namespace Jalranix.DrxUtils
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Windows.Forms;
  using Jalranix.DrxDataManagers;
  using Jalranix.DrxEnums;

  public class DrxOfflineHelpExecutor : DrxIHelpExecutor
  {
    protected string helpFile;
    /// <summary>
    /// Keys are topic IDs. Each value is the page name passed to Help.ShowHelp as its keyword.
    /// </summary>
    protected Dictionary<string, string> webPages;

    public DrxOfflineHelpExecutor()
    {
      // Null means the name has not been read yet, so runHelp fetches it once and reuses it after
      // that.
      helpFile = null;
      webPages = new Dictionary<string, string>();
      // Dictionary.Add throws on a repeated key, so each topic ID may appear only once.
      webPages.Add("HID_DRX_CHANGE_LANGUAGE", "09_change_language.htm");
      webPages.Add("HID_DRX_EDIT_ROOM_OFFSET_BYEDGES", "03_edit_room_offset_byedges.htm");
      webPages.Add("HID_DRX_CALCULATE_AREAS", "02_calculate_areas.htm");
      webPages.Add("HID_DRX_EXPORT_DWF", "06_export_dwf.htm");
      webPages.Add("HID_DRX_FLOORAREA_CONSTRUCTION", "05_floorarea_construction.htm");
      webPages.Add("HID_DRX_FLOORAREA_GROSS", "05_floorarea_gross.htm");
      webPages.Add("HID_DRX_FLOORAREA_NET", "05_floorarea_net.htm");
      webPages.Add("HID_DRX_EDIT_ROOM", "03_edit_room.htm");
      webPages.Add("HID_DRX_EDIT_ROOM_SUBAREAS", "03_edit_room_subareas.htm");
      webPages.Add("HID_DRX_ADD_ROOMGROUP", "04_add_roomgroup.htm");
      webPages.Add("HID_DRX_EDIT_ROOMGROUP", "04_edit_roomgroup.htm");
      webPages.Add("HID_DRX_ROOM_ASSIGNMENT", "07_room_assignment.htm");
      webPages.Add("HID_DRX_CALCSETTINGS_STANDARD", "01_calcsettings_standard.htm");
      webPages.Add("HID_DRX_CALCSETTINGS_VIEWS", "01_calcsettings_views.htm");
      webPages.Add("HID_DRX_CALCSETTINGS_STANDARD_CHANGE", "01_calcsettings_standard_change.htm");
      webPages.Add("HID_DRX_CALCULATE_AREAS_SELECTION", "02_calculate_areas_selection.htm");
      webPages.Add("HID_DRX_CALCULATE_AREAS_ROOMHIGHLIGHT", "_calculate_areas_roomhighlight.htm");
    }


    public virtual void runHelp(string helpPage)
    {
      if (this.helpFile == null)
      {
        DrxResourceManager manager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        this.helpFile = manager.getString("HELP_FILENAME");
      }

      string path = DrxUtilDb.getRevitExtendedApplicationPath();
      // from this path we get the \Help\ folder
      path = path.ToLower();
      // For "c:\tools\ext\bin", GetParent gives "c:\tools\ext" and its Parent gives "c:\tools".
      // The file is then "c:\tools\Help\" plus the help file name.
      DirectoryInfo parentInfo = Directory.GetParent(path);
      parentInfo = parentInfo.Parent;

      string filePath = parentInfo.FullName + "\\Help\\" + this.helpFile;
      // A key that is not in the map opens nothing and returns silently.
      if (this.webPages.ContainsKey(helpPage))
      {
        // offline help
        Help.ShowHelp(null, filePath, this.webPages[helpPage]);
      }
      return;
    }

  }
}
