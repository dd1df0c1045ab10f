/*
 * Checks how DrxRoomManagerBase finds, counts and judges rooms, and how PrilavelRoomData reads an
 * older room's proportional reduction. The first test writes a model to a temporary XML file,
 * opens it with a new application and deletes the file afterwards; the second opens its model
 * through Host with the area calculation app loaded. Both work inside a DrxContext on the opened
 * document.
 */
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;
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
            // The "N" format gives the GUID as 32 hex digits without hyphens, so each run writes
            // its own file.
            string path = Path.Combine(Path.GetTempPath(), "p012_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // Room 20 gets a closed 4 by 3 loop of four segments; room 21 has no loop at all.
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
                    // Both rooms exist in the model, but only room 20, the one with a boundary,
                    // comes back.
                    Assert.Equal(1, rooms.Size);
                    // Adding the level (id 10), which is no room, must not raise the count.
                    rooms.Append(document.GetElement(new ElementId(10)));
                    Assert.Equal(1, manager.countNotDeletedRooms(rooms));
                    Assert.Equal(RoomState.kValid, manager.getRoomState((Room)document.GetElement(new ElementId(20))));
                    Assert.Equal(RoomState.kNotPlaced, manager.getRoomState((Room)document.GetElement(new ElementId(21))));
                    // A null room yields kInvalid rather than an exception.
                    Assert.Equal(RoomState.kInvalid, manager.getRoomState(null));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary file never stays behind.
                File.Delete(path);
            }
        }

        // A room read from its shared parameters keeps the proportional reduction as a percentage:
        // saved with version 101 it held the fraction 0.15, read as 15; saved with version 102 it
        // held 15 already, which stays.
        [Fact]
        public void OldRoomsProportionalReductionIsReadAsAPercentage()
        {
            // The same two GUID attributes go on both the bindings and each room's parameters,
            // which ties a room's values to the bound shared parameters.
            const string version = "guid=\"be5261b7-d470-48e1-9a36-4bf7e9616f8b\"", reduction = "guid=\"0b6f921b-c94e-488a-bde0-4dc4145006c7\"";
            // Builds a placed 4 by 3 room whose Version parameter holds the saved version and
            // whose Proportional Reduction holds the given value as text.
            string room(int id, int saved, string value) => "<room id=\"" + id + "\" name=\"Office\" number=\"" + id + "\" level=\"10\"><loop>"
                + "<segment><line from=\"0,0,0\" to=\"4,0,0\"/></segment><segment><line from=\"4,0,0\" to=\"4,3,0\"/></segment>"
                + "<segment><line from=\"4,3,0\" to=\"0,3,0\"/></segment><segment><line from=\"0,3,0\" to=\"0,0,0\"/></segment></loop>"
                + "<param name=\"Version\" " + version + " type=\"int\" value=\"" + saved + "\"/>"
                + "<param name=\"Proportional Reduction\" " + reduction + " type=\"double\" value=\"" + value + "\"/></room>";
            Host.Open("<model title=\"p012\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
                + "<binding name=\"Version\" " + version + " type=\"int\" category=\"OST_Rooms\"/>"
                + "<binding name=\"Proportional Reduction\" " + reduction + " type=\"double\" category=\"OST_Rooms\"/>"
                + room(20, 101, "0.15") + room(21, 102, "15") + "</model>", uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                using (new DrxContext(document))
                {
                    foreach (int id in new[] { 20, 21 })
                    {
                        PrilavelRoomData data = new PrilavelRoomData();
                        // The context reads from element parameters; its Element must be set
                        // before getParameters, and it is disposed after each room.
                        using (DrxPersistencyContext context = new DrxPersistencyContext(PersistencyType.kElementParameters))
                        {
                            context.Element = document.GetElement(new ElementId(id));
                            data.getParameters(context);
                        }
                        // Compared to 9 decimal places: room 20 stored 0.15 under version 101 and
                        // room 21 stored 15 under version 102, and both must come out as 15.
                        Assert.Equal(15.0, data.ReductionData.ProportionalReduction, 9);
                    }
                }
            }, new DrxAreaCalculationApp());
        }
    }
}
