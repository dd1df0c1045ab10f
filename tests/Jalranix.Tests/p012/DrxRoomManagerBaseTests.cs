using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p012
{
    public class DrxRoomManagerBaseTests
    {
        // Only placed rooms are found and counted (other elements are not); a placed, enclosed room is
        // valid, a room with no boundary is not placed.
        [Fact]
        public void RoomsAreCountedAndTheirStateTold()
        {
            // A unique temp file name, so concurrent runs do not collide; it is deleted in
            // finally.
            string path = Path.Combine(Path.GetTempPath(), "p012_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p012\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
                + "<room id=\"20\" name=\"Office\" number=\"1\" level=\"10\"><loop>"
                + "<segment><line from=\"0,0,0\" to=\"4,0,0\"/></segment><segment><line from=\"4,0,0\" to=\"4,3,0\"/></segment>"
                + "<segment><line from=\"4,3,0\" to=\"0,3,0\"/></segment><segment><line from=\"0,3,0\" to=\"0,0,0\"/></segment>"
                + "</loop></room><room id=\"21\" name=\"Store\" number=\"2\" level=\"10\"/></model>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    DrxRoomManagerBase manager = new DrxRoomManagerBase();
                    ElementArray rooms = new ElementArray();
                    Assert.Equal(ResultStatus.kOk, manager.getAllRoomsInProject(rooms));
                    // Only room 20 is placed, because room 21 has no boundary.
                    Assert.Equal(1, rooms.Size);
                    // Appends a level so the count is seen to skip an element that is not a room.
                    rooms.Append(document.GetElement(new ElementId(10)));
                    Assert.Equal(1, manager.countNotDeletedRooms(rooms));
                    Assert.Equal(RoomState.kValid, manager.getRoomState((Room)document.GetElement(new ElementId(20))));
                    Assert.Equal(RoomState.kNotPlaced, manager.getRoomState((Room)document.GetElement(new ElementId(21))));
                    // A null room gives Invalid rather than an error.
                    Assert.Equal(RoomState.kInvalid, manager.getRoomState(null));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
