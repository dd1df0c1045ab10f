/*
 * Builds a property list view from one "Options" array holding a single string property in list
 * single-edit mode, then resets and refills it. The checks show that reset empties the rows, the
 * columns and the view's property arrays, and that a refill followed by init gives two rows and
 * two columns.
 */
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxUiPropertyListViewResetTests
    {
        // The calculation options dialog resets its list before filling it again: reset clears the
        // rows, the columns and the properties, and init builds the list anew.
        [Fact]
        public void ResetClearsTheListAndItsPropertiesForARefill()
        {
            using (RrxUiPropertyListView list = new RrxUiPropertyListView())
            {
                // Starts null and is passed by ref, so createPropertyArray hands back the array it
                // made for the property below to join.
                RrxPropertyArray array = null;
                list.PropertyArrayArray.createPropertyArray(ref array, "Options", 0);
                RrxPropertyString.createProperty("Name", array, 0, true);
                list.PropertyArrayArray.EditMode = EditMode.kListSingleEdit;
                Assert.Equal(ResultStatus.kOk, list.init());
                Assert.Equal(2, list.RowCount);

                Assert.Equal(ResultStatus.kOk, list.reset());
                Assert.Equal(0, list.RowCount);
                Assert.Equal(0, list.ColumnCount);
                Assert.Equal(0, list.PropertyArrayArray.size());

                // The refill repeats the first build except for EditMode, which is not set again.
                list.PropertyArrayArray.createPropertyArray(ref array, "Options", 0);
                RrxPropertyString.createProperty("Name", array, 0, true);
                Assert.Equal(ResultStatus.kOk, list.init());
                Assert.Equal(2, list.ColumnCount);
                Assert.Equal(2, list.RowCount);
            }
        }
    }
}
