/*
 * Checks that RrxUiPropertyListView, given one data object, builds a two-column list. It has a
 * read-only group row followed by one row per property. The property behind each value cell is
 * kept in that cell's Tag, and the test reads it back to see that cell edits and status changes
 * reach the right property. RoomData is a minimal RrxIDataProperties whose only working member is
 * setDataToDialog; its other members return kOk or do nothing.
 */
using System;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Xunit;

namespace Jalranix.Tests.p014
{
    public class RrxUiPropertyListViewTests
    {
        /// <summary>
        /// One data object with two text properties in a named group, as RrxDialogSimpleData fills
        /// the list.
        /// </summary>
        private class RoomData : RrxIDataProperties
        {
            private readonly Guid mId = Guid.NewGuid();
            public string Name = "Kitchen";
            public string Number = "1.01";

            public int CompareTo(object obj, int context) { return CompareTo(obj); }
            /// <summary>
            /// Ids are compared through Guid.CompareTo. Each instance draws its own Guid, so an
            /// instance compares equal only to itself.
            /// </summary>
            public int CompareTo(object obj) { return mId.CompareTo(obj is RoomData d ? d.mId : obj); }
            public object getDataId(int context) { return mId; }
            public object createNew() { return new RoomData(); }
            public void copyFrom(object obj, int context) { }
            public ResultStatus createProperties(RrxPropertyArrayArray properties) { return ResultStatus.kOk; }
            public ResultStatus onPropertyModified(RrxPropertyBase propertyModified) { return ResultStatus.kOk; }
            public ResultStatus highlight(object obj) { return ResultStatus.kOk; }
            public ResultStatus getDataFromDialog(RrxPropertyArrayArray properties) { return ResultStatus.kOk; }

            public ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
            {
                RrxPropertyArray array = null;
                // The group caption "Room" becomes the list's first row. createProperty then
                // places Name at index 0 and Number at index 1, which matches the order of rows 1
                // and 2.
                properties.createPropertyArray(ref array, "Room", 0);
                RrxPropertyString name = RrxPropertyString.createProperty("Name", array, 0, true);
                RrxPropertyString number = RrxPropertyString.createProperty("Number", array, 1, true);
                // The values are added only after beginSetingData(this, bAdd). The value given to
                // each property is what the list's value column shows.
                properties.beginSetingData(this, bAdd);
                name.Values.add(new RrxPropertyValue(Name));
                // The method returns the status of the last add; the status of the first add is
                // not checked.
                return number.Values.add(new RrxPropertyValue(Number));
            }
        }

        [Fact]
        public void ListShowsAGroupRowAndOneRowPerPropertyAndTakesEdits()
        {
            using (RrxUiPropertyListView list = new RrxUiPropertyListView())
            {
                RoomData room = new RoomData();
                // The properties, EditMode and WorkWithData are all set before init, because the
                // rows the assertions check come from this content.
                room.setDataToDialog(list.PropertyArrayArray, true);
                list.PropertyArrayArray.EditMode = EditMode.kGridMultiEdit;
                list.PropertyArrayArray.WorkWithData = room;
                Assert.Equal(ResultStatus.kOk, list.init());

                Assert.Equal(2, list.ColumnCount);
                // Three rows: the "Room" group row, then Name, then Number.
                Assert.Equal(3, list.RowCount);
                Assert.Equal("Room", list.Rows[0].Cells[0].Value);
                Assert.True(list.Rows[0].ReadOnly);
                Assert.Equal("Name", list.Rows[1].Cells[0].Value);
                Assert.Equal("Kitchen", list.Rows[1].Cells[1].Value);
                Assert.Equal("1.01", list.Rows[2].Cells[1].Value);

                // An edit in a value cell goes to that property of the one data object.
                list.Rows[2].Cells[1].Value = "1.02";
                // Reading the Tags shows that the edit in row 2 changed only Number, while Name in
                // row 1 still holds "Kitchen".
                RrxPropertyBase number = list.Rows[2].Cells[1].Tag as RrxPropertyBase;
                Assert.Equal("1.02", number.Value.ValueCurrent);
                RrxPropertyBase name = list.Rows[1].Cells[1].Tag as RrxPropertyBase;
                Assert.Equal("Kitchen", name.Value.ValueCurrent);

                // A read-only status locks the value cell.
                list.setStatus(name, PropertyStatus.kUiReadOnly, true);
                Assert.True(list.Rows[1].Cells[1].ReadOnly);
            }
        }
    }
}
