namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Status values for a property, 0 to 12 with kSize 13 as the count; kFirst and kNone alias 0.
    /// Same-named members of PropertyParametersStatus carry other numbers, such as
    /// kIgnoreValidation 12 here and 10 there.
    /// </summary>
    public enum PropertyStatus
    {
        kInvalid = -1,
        kFirst = 0,
        kNone = 0,
        kModified = 1,
        kUiReadOnly = 2,
        kUiReadOnlyNotShown = 3,
        kUiVisible = 4,
        kUiCustomValue = 5,
        kUiTextBoxBtnReadOnly = 6,
        kUiTextBoxBtnEnableButton = 7,
        kUiTextBoxBtnBold = 8,
        kNotAvailable = 9,
        kShowModifiedValue = 10,
        kForceValueModified = 11,
        kIgnoreValidation = 12,
        kSize = 13
    }
}
