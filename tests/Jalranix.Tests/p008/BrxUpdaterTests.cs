/*
 * Runs the building book calculation on a one-wall model and raises the wall in a transaction of
 * its own. It then fetches the wall's body data from the updater manager and raises idling until
 * that body reads updated. The calculation must come first, and the test relies on the idle
 * passes, not the commit, to bring the body up to date.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxUpdaterTests
    {
        [Fact]
        public void AfterACalculationAChangedWallsBodyFollowsAtIdling()
        {
            Host.Open("<model title=\"p008\"><material id=\"10\" name=\"Concrete\"/><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\" material=\"10\"/></wallType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
                + "<view id=\"500\" name=\"Level 1\" level=\"20\" active=\"true\"/></model>", uiapp =>
            {
                string message = "";
                // A failed calculation stops the test here, before the wall is changed.
                Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationTests.ComputeCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // The wall is raised from 10 to 20 ft, as a user would after the calculation.
                Document document = uiapp.ActiveUIDocument.Document;
                Element wall = document.GetElement(new ElementId(100));
                using (Transaction transaction = new Transaction(document, "Raise"))
                {
                    transaction.Start();
                    // The height is given in feet, from the model's 10 to 20.
                    wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(20.0);
                    transaction.Commit();
                }
                BrxUpdaterElementData data = null;
                Assert.Equal(ResultStatus.kOk, BrxUpdaterManager.instance().getElementData(wall, BrxUpdaterManager.EDataType.kElementBodyData, ref data));
                // Its body is the raised wall's: 30 ft by 0.5 ft by 20 ft. Each idle pass updates
                // one document (another test's may come first).
                BrxUpdaterElementBodyData body = Assert.IsType<BrxUpdaterElementBodyData>(data);
                // At most 20 passes; the loop ends early once the body reads updated, and if it
                // never does the next assertion fails.
                for (int i = 0; i < 20 && body.getUpdateStatus() != UpdateStatus.kUpdated; i++)
                    uiapp.RaiseIdling();
                Assert.Equal(UpdateStatus.kUpdated, body.getUpdateStatus());
                // Before the raise the same body would hold 30 x 0.5 x 10 = 150 cubic ft, so 300
                // to six places shows the raised height was taken up.
                Assert.Equal(300, body.Body.Volume, 6);
            }, new BrxBuildingBookApp());
        }
    }
}
