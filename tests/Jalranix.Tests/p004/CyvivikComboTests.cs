/*
 * Checks that the combo's drop-down width grows to fit its longest item and falls back to the
 * control's width once that item is gone.
 */
using System.Windows.Forms;
using Jalranix.CyvivikUi;
using Xunit;

namespace Jalranix.Tests.p004
{
    [Collection("p004 WinForms")]
    public class CyvivikComboTests
    {
        [Fact]
        public void DropDownWidensToTheLongestItemAndShrinksWhenCleared()
        {
            using (var combo = new CyvivikUiComboBoxExtended { Width = 40 })
            {
                combo.addItem("a");
                // A short item leaves the drop-down at the control's width of 40.
                Assert.Equal(40, combo.DropDownWidth);
                string longText = "a rather long building part name";
                combo.addItem(longText);
                Assert.True(combo.DropDownWidth >= TextRenderer.MeasureText(longText, combo.Font).Width);
                combo.removeItem(longText);
                // Removing the long item brings the width back to 40, and clearing all items
                // leaves it at 40.
                Assert.Equal(40, combo.DropDownWidth);
                combo.clear();
                Assert.Equal(40, combo.DropDownWidth);
            }
        }
    }
}
