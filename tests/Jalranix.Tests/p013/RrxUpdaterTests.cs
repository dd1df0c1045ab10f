/*
 * Runs a calculation through its dialog, then moves a wall twice and checks the body data that the
 * updater manager keeps for that wall. Each move is committed in its own transaction, and the body
 * is then fetched from the manager. It counts as up to date only after idling events have been
 * raised. The expected minimum X is traced from the wall's start at 31 ft.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxUpdaterTests
    {
        [Fact]
        public void AfterACalculationAMovedWallsBodyFollowsAtIdling()
        {
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                Dialogs.Answer(form =>
                {
                    RrxCalculationTests.tickRanges(form, "CSV");
                    Dialogs.Press(form, "mButtonCompute");
                    Dialogs.Press(form, "OK");
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // The Store's east wall (31 to 32 ft) is moved 2 ft east, twice: its body follows
                // at the next idle each time (the second time from a body already up to date).
                Element wall = document.GetElement(new ElementId(101));
                // The body's minimum X starts at 31 ft, so it is 31 + 2 = 33 after the first move
                // and 33 + 2 = 35 after the second.
                foreach (double minX in new[] { 33.0, 35.0 })
                {
                    using (Transaction transaction = new Transaction(document, "Move"))
                    {
                        transaction.Start();
                        wall.Location.Move(new XYZ(2, 0, 0));
                        transaction.Commit();
                    }
                    RrxUpdaterElementData data = null;
                    // The data is fetched after the commit. The kOk status and the type check show
                    // that the manager holds body data for the moved wall.
                    Assert.Equal(ResultStatus.kOk, RrxUpdaterManager.instance().getElementData(wall, RrxUpdaterManager.EDataType.kElementBodyData, ref data));
                    RrxUpdaterElementBodyData body = Assert.IsType<RrxUpdaterElementBodyData>(data);
                    // Each idle pass updates at least one pending body of the document.
                    for (int i = 0; i < 20 && body.getUpdateStatus() != UpdateStatus.kUpdated; i++)
                        uiapp.RaiseIdling();
                    // The loop stops after twenty idle passes, so a body that stays pending fails
                    // here instead of hanging the test.
                    Assert.Equal(UpdateStatus.kUpdated, body.getUpdateStatus());
                    Assert.Equal(minX, body.Body.BoundingBox.Min.X, 6);
                }
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }
    }
}
