using System;
using System.Windows.Forms;

namespace Jalranix.RrxUi {
   public partial class RrxUiDialogAssert {
      /// <summary>
      /// showDialog has set the text before the form loads; the dialog opens on top of its owner.
      /// </summary>
      private void RrxUiDialogAssert_Load(object sender, EventArgs e) {
         Activate();
      }

      /// <summary>
      /// Closing by the title bar or Escape keeps the result set last, kIgnore by default.
      /// </summary>
      private void RrxUiDialogAssert_FormClosing(object sender, FormClosingEventArgs e) {
      }
   }
}
