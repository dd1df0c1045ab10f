/*
 * Adds two doors and two windows hosted in one wall to a family-and-type grouping, inside a
 * BrxContext on the document. It then checks how many groups result and how many elements each
 * holds. Adding the host wall itself returns kNotImplementedYet.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxWDOGroupingTests
    {
        // Two windows of one family in a plain wall share a group; two doors of one family never do.
        [Fact]
        public void WindowsOfOneFamilyShareAGroupAndEachDoorStandsAlone()
        {
            Host.Open("<model title=\"p008\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\"/></wallType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
                + "<family id=\"300\" name=\"Single-Flush\" category=\"OST_Doors\"><symbol id=\"301\" name=\"D\"/></family>"
                + "<family id=\"310\" name=\"Fixed\" category=\"OST_Windows\"><symbol id=\"311\" name=\"W\"/></family>"
                + "<instance id=\"400\" symbol=\"301\" host=\"100\" point=\"5,0,0\"/><instance id=\"401\" symbol=\"301\" host=\"100\" point=\"10,0,0\"/>"
                + "<instance id=\"402\" symbol=\"311\" host=\"100\" point=\"15,0,3\"/><instance id=\"403\" symbol=\"311\" host=\"100\" point=\"20,0,3\"/></model>", uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new Jalranix.BrxUtils.BrxContext(doc))
                using (BrxWDOGroupedElementsByFamilyAndType groups = new BrxWDOGroupedElementsByFamilyAndType())
                {
                    foreach (int id in new[] { 400, 401, 402, 403 })
                        Assert.Equal(ResultStatus.kOk, groups.add(doc.GetElement(new ElementId(id)), null));
                    // The wall is refused rather than grouped and adds no group, so the count
                    // below stays at three.
                    Assert.Equal(ResultStatus.kNotImplementedYet, groups.add(doc.GetElement(new ElementId(100)), null));

                    Assert.Equal(3, groups.Families.Count);
                    // Four elements make 1 + 1 + 2: each door alone, then both windows, in that
                    // order, so the window group is last.
                    Assert.Equal(new[] { 1, 1, 2 }, groups.Families.ConvertAll(f => f.AllElements.Count).ToArray());
                    // 310 is the window family in the model above, which confirms that the last
                    // group holds the pair.
                    Assert.Equal(310, groups.Families[2].FamilyId.IntegerValue);
                }
            });
        }
    }
}
