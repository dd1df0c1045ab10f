using System.Windows.Forms;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Text cell of the text-box-button column. Its callers (BrxUiFactory, BrxUiTextBoxButtonColumn)
    /// only create it; no Brx grid shows one, so the button strip and its editor are not here.
    /// </summary>
    public class BrxUiTextBoxButtonCell : DataGridViewTextBoxCell
    {
        public BrxUiTextBoxButtonCell()
        {
            base.Style.Format = "s";
        }
    }
}
