/*
 * Checks RrxUiPropertyGridView with several data objects: one column per property and one row per
 * object. The property object sits in the column Tag, and the current row set on the property
 * array decides which row's value that property reports. Cell edits and setValueCurrent on the
 * selection should reach only the rows they concern, and getSelectedData should map selected rows
 * back to their data objects.
 */
using System;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p016
{
    public class RrxUiPropertyGridViewTests
    {
        /// <summary>
        /// A data row with one text property, as the Room Book data classes put theirs.
        /// </summary>
        private class NamedData : RrxIDataProperties
        {
            private readonly Guid mId = Guid.NewGuid();
            public string Name;

            public NamedData(string name) { Name = name; }
            public int CompareTo(object obj, int context) { return CompareTo(obj); }
            public int CompareTo(object obj) { return mId.CompareTo(obj is NamedData d ? d.mId : obj); }
            public object getDataId(int context) { return mId; }
            /// <summary>
            /// createNew returns an object with a null Name, built the same way as the WorkWithData
            /// object in the test.
            /// </summary>
            public object createNew() { return new NamedData(null); }
            public void copyFrom(object obj, int context) { }
            public ResultStatus createProperties(RrxPropertyArrayArray properties) { return ResultStatus.kOk; }
            public ResultStatus onPropertyModified(RrxPropertyBase propertyModified) { return ResultStatus.kOk; }
            public ResultStatus highlight(object obj) { return ResultStatus.kOk; }
            public ResultStatus getDataFromDialog(RrxPropertyArrayArray properties) { return ResultStatus.kOk; }

            public ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
            {
                RrxPropertyArray array = null;
                properties.createPropertyArray(ref array, "Room", 0);
                RrxPropertyString name = RrxPropertyString.createProperty("Name", array, 0, true);
                properties.beginSetingData(this, bAdd);
                return name.Values.add(new RrxPropertyValue(Name));
            }
        }

        [Fact]
        public void GridShowsOneRowPerDataTakesEditsAndGivesTheSelectedData()
        {
            using (RrxUiPropertyGridView grid = new RrxUiPropertyGridView())
            {
                grid.PropertyArrayArray.EditMode = EditMode.kGridMultiEdit;
                // WorkWithData is a blank NamedData, while the data shown in the rows comes from
                // the array passed to init.
                grid.PropertyArrayArray.WorkWithData = new NamedData(null);
                RrxArray data = new RrxArray(false, false, -1);
                data.add(new NamedData("Kitchen"));
                data.add(new NamedData("Bath"));
                Assert.Equal(ResultStatus.kOk, grid.init(data));

                Assert.Equal(1, grid.ColumnCount);
                Assert.Equal("Name", grid.Columns[0].HeaderText);
                // The rows follow the order of the data array: Kitchen, then Bath.
                Assert.Equal(2, grid.RowCount);
                Assert.Equal("Kitchen", grid.Rows[0].Cells[0].Value);
                Assert.Equal("Bath", grid.Rows[1].Cells[0].Value);

                // An edit in a cell goes to the property's value for that row only.
                grid.Rows[1].Cells[0].Value = "Store";
                // In this grid the property sits in the column Tag, not the cell Tag, so
                // setCurrentRowByIndex is needed to pick which row's value it reports.
                RrxPropertyBase name = grid.Columns[0].Tag as RrxPropertyBase;
                grid.PropertyArrayArray.setCurrentRowByIndex(1);
                Assert.Equal("Store", name.Value.ValueCurrent);
                grid.PropertyArrayArray.setCurrentRowByIndex(0);
                // Row 0 still holds "Kitchen", because the edit changed only row 1.
                Assert.Equal("Kitchen", name.Value.ValueCurrent);

                grid.Rows[1].Selected = true;
                RrxArray selected = new RrxArray(false, false, -1);
                // Only row 1 is selected, so the result holds the Bath object. Its Name field
                // still reads "Bath", because the edit went to the property value and not to the
                // object.
                grid.getSelectedData(data, selected);
                Assert.Equal(1, selected.size());
                Assert.Equal("Bath", ((NamedData)selected.getAt(0)).Name);

                // A value applied to the selected rows reaches their properties only.
                grid.setValueCurrent("Name", "Hall", true);
                // The current row is still 0, as set before the selection.
                Assert.Equal("Kitchen", name.Value.ValueCurrent);
                grid.PropertyArrayArray.setCurrentRowByIndex(1);
                Assert.Equal("Hall", name.Value.ValueCurrent);
            }
        }
    }
}
