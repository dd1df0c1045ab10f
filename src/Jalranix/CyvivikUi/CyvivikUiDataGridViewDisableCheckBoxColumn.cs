/*
 * Provides a DataGridView check box column whose new cells are cloned from a
 * BrxUiDataGridViewDisableCheckBoxCell template.
 */
namespace Jalranix.CyvivikUi
{
    using System.Windows.Forms;

    public class CyvivikUiDataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public CyvivikUiDataGridViewDisableCheckBoxColumn()
        :base ()
        {
            // If assigning the template throws, the base column is disposed before the exception
            // leaves the constructor.
            bool constructed = false;

            try
            {
                this.CellTemplate = new Jalranix.BrxUi.BrxUiDataGridViewDisableCheckBoxCell();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
    }
}
