/*
 * A form that closes itself as soon as it is shown and paints nothing.
 */
using System;

namespace Jalranix.BrxUi
{
    public class BrxUiTemporaryForm : System.Windows.Forms.Form
    {
        protected override void OnShown(EventArgs e)
        {
            Close();
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
        }
    }
}
