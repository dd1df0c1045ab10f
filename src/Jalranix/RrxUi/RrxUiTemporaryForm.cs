using System;
using System.Windows.Forms;

/// <summary>
/// This class is for provide a form to catch the keyboard.
/// </summary>
namespace Jalranix.RrxUi
{
    /// <summary>
    /// Form that closes itself as soon as it is shown and skips painting, so it never draws
    /// anything.
    /// </summary>
    public class RrxUiTemporaryForm : Form 
    {
        public RrxUiTemporaryForm()
        {
        }

        protected override void OnShown(EventArgs e)
        {
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            return;
        }
    }
}
