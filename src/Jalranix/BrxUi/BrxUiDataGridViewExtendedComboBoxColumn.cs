/*
 * A column whose cells are created from a BrxUiDataGridViewExtendedComboBoxCell template.
 */
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
    public class BrxUiDataGridViewExtendedComboBoxColumn : DataGridViewComboBoxColumn
    {
        public BrxUiDataGridViewExtendedComboBoxColumn() : base()
        {
            this.CellTemplate = new BrxUiDataGridViewExtendedComboBoxCell();
        }
    }
}
