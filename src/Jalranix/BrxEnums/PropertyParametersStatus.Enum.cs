namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PropertyParametersStatus
    {
        kInvalid = -1,

        /// <summary>
        /// kFirst and kNone share 0, and kSize counts the members from kFirst.
        /// </summary>
        kFirst,
        kNone = kFirst,
        kReadOnly,
        kUiReadOnlyNotShown,
        kAdd,
        kNotAvailable,
        kUiTextBoxBtnReadOnly,
        kUiTextBoxBtnEnableButton,
        kUiTextBoxBtnBold,
        kShowModifiedValue,
        kForceValueModified,
        kIgnoreValidation,
        kCanBeOverriden,
        kInitialValueNotSet,

        /// <summary>
        /// kSize is one past the last flag; keep it last so it stays usable as an array length.
        /// </summary>
        kSize,
    }
}
