/*
 * Stateless helpers that convert between booleans or YesNo values and their display strings. The
 * yes/no texts come from the base UI resource manager, and signs are written as "+" and "-". Each
 * conversion from string treats null, and anything not recognised as yes or "+", as false or kNo.
 */
#pragma warning disable 1591

using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxUi {
  public class DrxUiConvert : System.IDisposable {
    public DrxUiConvert() {
    }
    public static string boolToYesNo(bool value) {
      DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

      if (pResMan == null)
        return null;
      // Returns null when no resource manager is available, so callers must handle a missing text.
      return value ? pResMan.getString("TaskDialog_Yes") : pResMan.getString("TaskDialog_No");
    }
    /// <summary>
    /// Accepts the "yes" text in both the current culture and the neutral culture. A value saved
    /// under one UI language still reads as true after the language changes. If either resource
    /// manager is missing, the result is false.
    /// </summary>
    public static bool yesNoToBool(string value) {
      DrxResourceManager pResManLocated = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      DrxResourceManager pResManInvariant = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi, Culture.kNeutral);

      if (pResManLocated == null)
        return false;
      if (pResManInvariant == null)
        return false;
      if (value == null)
        return false;
      if (!(value == pResManLocated.getString("TaskDialog_Yes") || value == pResManInvariant.getString("TaskDialog_Yes")))
        return false;
      return true;
    }
    public static string signToString(bool bPositive) {
      return (bPositive) ? "+" : "-";
    }
    /// <summary>
    /// Only exactly "+" gives true. Null, "" or "-" give false.
    /// </summary>
    public static bool stringToSign(string value) {
      if (value == null)
        return false;
      return (value == "+") ? true : false;
    }
    public static string signYesNoToString(YesNo value) {
      return (YesNo.kYes == value) ? "+" : "-";
    }
    /// <summary>
    /// Same rule as stringToSign, but returns a YesNo: only "+" gives kYes.
    /// </summary>
    public static YesNo stringToSignYesNo(string value) {
      if (value == null)
        return YesNo.kNo;
      return (value == "+") ? YesNo.kYes : YesNo.kNo;
    }

    public static string yesNoToString(YesNo value) {
      DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      if (pResMan == null)
        return null;
      return (YesNo.kYes == value) ? pResMan.getString("TaskDialog_Yes") : pResMan.getString("TaskDialog_No");
    }
    /// <summary>
    /// Unlike yesNoToBool, only the current-culture "yes" text is accepted here. The neutral text
    /// returns kNo.
    /// </summary>
    public static YesNo stringToYesNo(string value) {
      DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      if (value == null)
        return YesNo.kNo;
      if (pResMan == null)
        return YesNo.kNo;
      return (value == pResMan.getString("TaskDialog_Yes")) ? YesNo.kYes : YesNo.kNo;
    }

    protected virtual void Dispose(bool bDestructor) {
    }
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }
}
#pragma warning restore 1591
// eof
