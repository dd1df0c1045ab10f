/*
 * Revit external command that edits rooms one after another. run collects the rooms in the current
 * selection, or lets the user pick one when none is selected. For each room it fetches the data
 * from DrxRoomManager, shows it in the room edit dialog and writes the edited data back through an
 * XML persistency context. The availability class allows the command with an empty selection or
 * with a selection that includes rooms.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using Jalranix.DrxDataManagers;
using Jalranix.DrxUi;
using Jalranix.PrilavelData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxApplication
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class DrxRoomEditCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxRoomEditCmd()
        {
            this.mCommand = Commands.kAreabook_RoomEdit;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        /// <summary>
        /// Edits each selected room (or the one the user picks) in turn: its data in the room edit
        /// dialog, written back to the room on OK; a cancelled dialog cancels the command.
        /// </summary>
        public override Result run()
        {
            UIDocument uiDocument = Jalranix.DrxUtils.DrxContext.currentContext().uiDocument();
            // Without an active UI document there is nothing to select from, so the command fails
            // before it touches any element.
            if (uiDocument == null)
                return Result.Failed;
            System.Collections.Generic.List<Room> rooms = new System.Collections.Generic.List<Room>();
            // Selected elements that are not rooms are dropped silently; a selection of only
            // walls, for example, leaves the list empty and falls through to the pick below.
            foreach (ElementId id in uiDocument.Selection.GetElementIds())
            {
                Room selected = uiDocument.Document.GetElement(id) as Room;
                if (selected != null)
                    rooms.Add(selected);
            }
            if (rooms.Count == 0)
            {
                try
                {
                    // The pick accepts any element; a picked element that is not a room casts to
                    // null and is caught by the check after the try, which gives Failed.
                    rooms.Add(uiDocument.Document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element)) as Room);
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return Result.Cancelled;
                }
                if (rooms[0] == null)
                    return Result.Failed;
            }

            foreach (Room room in rooms)
            {
                PrilavelRoomData roomData = null;
                // Missing room data fails the whole command, even when rooms earlier in the list
                // were already edited.
                if (DrxRoomManager.instance().getRoomData(room, ref roomData) != ResultStatus.kOk || roomData == null)
                    return Result.Failed;
                using (DrxUiEditRoom dialog = new DrxUiEditRoom(roomData, DrxPrompt.mDefaultData))
                {
                    // If a later dialog is cancelled, the rooms before this one have already been
                    // written by setParameters.
                    if (dialog.showDialog() != System.Windows.Forms.DialogResult.OK)
                        return Result.Cancelled;
                    // The number and name typed in their fields, with the grids.
                    dialog.getDataFromDialog(false, roomData);
                }
                // Room data goes through the XML persistency type rather than element parameters,
                // with the room as the target element.
                using (Jalranix.DrxData.DrxPersistencyContext context = new Jalranix.DrxData.DrxPersistencyContext(PersistencyType.kXML))
                {
                    context.Element = room;
                    if (roomData.setParameters(context) != ResultStatus.kOk)
                        return Result.Failed;
                }
            }
            return Result.Succeeded;
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandEditRoom");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }
    }

    public class DrxRoomEditCmdAvailability : IExternalCommandAvailability
    {
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories == null)
                return false;

            // An empty category set means nothing is selected, which enables the command so that
            // run can fall back to picking a room.
            if (selectedCategories.IsEmpty)
                return true;

            // With a selection, at least one category must be the built-in rooms category; mixed
            // selections qualify, and run then skips the elements that are not rooms.
            foreach (Category category in selectedCategories)
            {
                if (category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
                    return true;
            }

            return false;
        }
    }
}
