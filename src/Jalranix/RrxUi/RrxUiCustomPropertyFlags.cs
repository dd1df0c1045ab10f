/*
 * Defines the two custom property flag values.
 */
namespace Jalranix.RrxUi {
  //
  //**********************************************************************
  /// <summary>Custom property flags.</summary>
  //**********************************************************************
  //
  public enum RrxUiCustomPropertyFlags {
    /// <summary>
    /// Zero, so an unset flag defaults to this.
    /// </summary>
    kDropDownList = 0x0,
    kDropDown = 0x1
  };
}
