using System.Globalization;
using System.Threading;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p002
{
    public class BrxUtilsTests
    {
        [Fact]
        public void CsvFilerWritesRowsInRowOrderAndRemovesColumns()
        {
            // The expected text uses commas, so the test runs under the invariant culture; finally
            // restores the old one for other tests.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (var csv = new BrxCsvFiler())
                {
                    // Row 1 is written before row 0, yet the output still starts with row 0.
                    csv.insertStr(1, 0, "b");
                    csv.insertStr(0, 0, "a");
                    csv.insertStr(0, 2, "c");
                    // Column 1 is empty in both rows; removing it moves "c" from column 2 to
                    // column 1.
                    Assert.Equal(ResultStatus.kOk, csv.removeColumn(1));
                    csv.writeToStringBuilder();
                    string[] lines = csv.StringBuilderContent.ToString().Split('\n');
                    // StartsWith leaves the blank cells at the row end unchecked.
                    Assert.StartsWith("a,c, ,", lines[0]);
                    Assert.StartsWith("b, ,", lines[1]);
                    Assert.Equal(2, csv.RowCount);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void RangeGrowsIntersectsAndScalesAboutItsMiddle()
        {
            var range = new BrxRange();
            range.add(10.0);
            range.add(0.0);
            range.add(5.0);
            Assert.Equal(0.0, range.Min);
            Assert.Equal(10.0, range.Max);
            Assert.True(range.contains(10.0));
            Assert.False(range.contains(10.5));

            var other = new BrxRange();
            other.add(5.0);
            other.add(20.0);
            BrxRange overlap = null;
            Assert.True(range.intersect(other, ref overlap));
            Assert.Equal(5.0, overlap.Min);
            Assert.Equal(10.0, overlap.Max);

            // Scaling by 2 about the middle 5 doubles the half-width from 5 to 10: 0..10 becomes
            // -5..15.
            range.scale(2.0);
            Assert.Equal(-5.0, range.Min);
            Assert.Equal(15.0, range.Max);
        }
    }
}
