using Autodesk.Revit.DB;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Jalranix.BrxUtils {
  /// <summary>
  /// Returns the underlying ElementId, with an assertion that
  /// helps catch a missing id.
  /// </summary>
  partial class ElementIdHolder : IDisposable {
    public ElementId GetElementId() {
      // Checked only in debug builds; release builds can return null unchecked.
      Debug.Assert(pointer_ != null);
      return pointer_;
    }
  }
}
