namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PropertyStatus
    {
        kInvalid = -1,

        /// <summary>
        /// kFirst and kNone share 0; kSize counts the statuses and must stay last.
        /// </summary>
        kFirst,
        kNone = kFirst,
        kModified,
        kUiReadOnly,
        kUiReadOnlyNotShown,
        kUiVisible,
        kUiCustomValue,
        kUiTextBoxBtnReadOnly,
        kUiTextBoxBtnEnableButton,
        kUiTextBoxBtnBold,
        kNotAvailable,
        kShowModifiedValue,
        kForceValueModified,
        kIgnoreValidation,
        kCanBeOverriden,
        kInitialValueNotSet,

        /// <summary>
        /// Many names match PropertyParametersStatus but the numbers differ, so converting between
        /// the two by cast pairs up different names.
        /// </summary>
        kSize,
    }
}
