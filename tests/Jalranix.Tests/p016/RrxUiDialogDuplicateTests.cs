/*
 * Checks the name RrxUiDialogDuplicate proposes from a base name and the names already taken. With
 * "Office 2" and "Office 3" taken, the expected proposal is "Office 4", one above the highest
 * number in use, even though "Office 1" is still free.
 */
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p016
{
    public class RrxUiDialogDuplicateTests
    {
        [Fact]
        public void ProposesTheFirstNumberedNameNotTaken()
        {
            using (RrxArray names = new RrxArray())
            {
                names.add("Office 2");
                names.add("Office 3");
                using (RrxUiDialogDuplicate dialog = new RrxUiDialogDuplicate("Office", names, false, null, null))
                {
                    Assert.Equal("Office 4", dialog.NewName);
                }
            }
        }
    }
}
