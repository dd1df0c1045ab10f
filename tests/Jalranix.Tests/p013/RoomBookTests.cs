using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RoomBookTests
    {
        /// <summary>The data a property list edits; it takes every modification.</summary>
        private class StyleData : RrxIDataProperties
        {
            public int CompareTo(object obj, int context) { return CompareTo(obj); }
            public int CompareTo(object obj) { return ReferenceEquals(this, obj) ? 0 : 1; }
            public object getDataId(int context) { return this; }
            public object createNew() { return new StyleData(); }
            public void copyFrom(object obj, int context) { }
            public ResultStatus createProperties(RrxPropertyArrayArray properties) { return ResultStatus.kOk; }
            public ResultStatus onPropertyModified(RrxPropertyBase propertyModified) { return ResultStatus.kOk; }
            public ResultStatus highlight(object obj) { return ResultStatus.kOk; }
            public ResultStatus getDataFromDialog(RrxPropertyArrayArray properties) { return ResultStatus.kOk; }
            public ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd) { return ResultStatus.kOk; }
        }

        [Fact]
        public void TotalsAreKeptOncePerNameAndOnlyAddingMarksThemUsed()
        {
            RrxMap map = new RrxMap();
            RrxARQTotalsData wall = RrxARQTotalsData.getTotalFromMap("Plaster", map);
            Assert.Same(wall, RrxARQTotalsData.getTotalFromMap("Plaster", map));
            Assert.Null(RrxARQTotalsData.getTotalFromMap(null, map));

            wall.substract(2.5, 0.5);
            Assert.False(wall.AddUsed);
            wall.add(10.0, 1.0);
            Assert.True(wall.AddUsed);
            Assert.Equal(7.5, wall.Area, 6);
            Assert.Equal(0.5, wall.InnerReveals, 6);
        }

        [Fact]
        public void CalculationStyleButtonIsLiveOnlyWithNothingSelected()
        {
            RrxCalculationStyleCmdAvailability availability = new RrxCalculationStyleCmdAvailability();
            Autodesk.Revit.ApplicationServices.Application revit = new Autodesk.Revit.ApplicationServices.Application();
            UIApplication app = new UIApplication(revit);
            CategorySet selected = new CategorySet();
            Assert.True(availability.IsCommandAvailable(app, selected));
            selected.Insert(revit.NewProjectDocument(null).Settings.Categories.get_Item(BuiltInCategory.OST_Walls));
            Assert.False(availability.IsCommandAvailable(app, selected));
            Assert.False(availability.IsCommandAvailable(null, new CategorySet()));
        }

        [Fact]
        public void PropertyListShowsGroupAndPropertyRowsTakesEditsAndGreysReadOnlyRows()
        {
            using (RrxUiPropertyListView list = new RrxUiPropertyListView())
            {
                list.PropertyArrayArray.WorkWithData = new StyleData();
                RrxPropertyArray group = null;
                list.PropertyArrayArray.createPropertyArray(ref group, "Calculation", 0);
                RrxPropertyString name = RrxPropertyString.createProperty("Name", group, 0, true);
                name.Values.add(new RrxPropertyValue("Standard"));
                Assert.Equal(ResultStatus.kOk, list.init());

                Assert.Equal(2, list.ColumnCount);
                Assert.Equal(2, list.RowCount);
                Assert.Equal("Calculation", list.Rows[0].Cells[0].Value);
                Assert.Equal("Name", list.Rows[1].Cells[0].Value);
                DataGridViewCell cell = list.getCell(name);
                Assert.Same(list.Rows[1].Cells[1], cell);

                cell.Value = "Custom";
                Assert.Equal("Custom", name.Value.ValueCurrent);

                list.setStatus(name, PropertyStatus.kUiReadOnly, true);
                Assert.True(name.Value[PropertyStatus.kUiReadOnly]);
                Assert.True(list.Rows[1].Cells[0].ReadOnly && cell.ReadOnly);
            }
        }
    }
}
