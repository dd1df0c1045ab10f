using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// The grid rows of the room selection: every room and every room group of the project,
    /// checked when the calculation type selects it.
    /// </summary>
    public partial class DrxUiDialogRoomSelection
    {
        /// <summary>
        /// The room selection dialog with the prompt of its caller; its window state is kept
        /// under its own name.
        /// </summary>
        public DrxUiDialogRoomSelection(DrxIFormatQuantityData prompt)
            : base("DrxUiDialogRoomSelection", prompt)
        {
            InitializeComponent();
        }

        private void getAllRoomSelectionData(DrxRoomSelectionDataArray roomSelectionData, ElementArray selectedRooms)
        {
            using (ElementArray rooms = new ElementArray())
            {
                DrxRoomManager.instance().getAllRoomsInProject(rooms);
                foreach (Element element in rooms)
                {
                    Room room = element as Room;
                    if (room == null)
                        continue;
                    DrxRoomSelectionData data = new DrxRoomSelectionData();
                    data.Room = room;
                    data.Selected = isIn(selectedRooms, room);
                    roomSelectionData.add(data);
                }
            }
        }

        private void getAllRoomGroupSelectionData(DrxArray roomGroupSelectionData, ElementArray selectedRoomGroups)
        {
            using (ElementArray roomGroups = new ElementArray())
            {
                DrxRoomGroupManager.instance().getAllRoomGroupsInProject(roomGroups);
                foreach (Element roomGroup in roomGroups)
                {
                    DrxRoomGroupSelectionData data = new DrxRoomGroupSelectionData();
                    data.RoomGroup = roomGroup;
                    data.Selected = isIn(selectedRoomGroups, roomGroup);
                    roomGroupSelectionData.add(data);
                }
            }
        }

        private static bool isIn(ElementArray elements, Element element)
        {
            if (elements == null)
                return false;
            foreach (Element each in elements)
            {
                if (each != null && each.Id == element.Id)
                    return true;
            }
            return false;
        }
    }
}
