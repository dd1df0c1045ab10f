namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Status values for property parameters, 0 to 10, with kSize 11 as the count. Same-named
    /// members differ from PropertyStatus, for example kUiReadOnlyNotShown is 2 here and 3 there,
    /// so convert by name and never by casting.
    /// </summary>
    public enum PropertyParametersStatus
    {
        kInvalid = -1,
        kFirst = 0,
        kNone = 0,
        kReadOnly = 1,
        kUiReadOnlyNotShown = 2,
        kAdd = 3,
        kNotAvailable = 4,
        kUiTextBoxBtnReadOnly = 5,
        kUiTextBoxBtnEnableButton = 6,
        kUiTextBoxBtnBold = 7,
        kShowModifiedValue = 8,
        kForceValueModified = 9,
        kIgnoreValidation = 10,
        kSize = 11
    }
}
