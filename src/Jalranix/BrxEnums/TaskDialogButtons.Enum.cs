namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum TaskDialogButtons
    {
        /// <summary>
        /// The buttons are bit flags, so kInvalid uses -10 to stay apart from any mix of them.
        /// </summary>
        kInvalid = -10,
        kNone = 0,
        kOk = 1,
        kYes = 2,
        kNo = 4,
        kCancel = 8,
        kRetry = 16,
        kClose = 32,
        kOption1 = 64,
        kOption2 = 128,
        kOption3 = 256,
        kOption4 = 512,

        /// <summary>
        /// The combinations are ORs of single flags; test one button with a bitwise AND, not with
        /// equality.
        /// </summary>
        kYesNo = kYes | kNo,
        kYesNoCancel = kYes | kNo | kCancel,
        kRetryCancel = kRetry | kCancel,
        kOkCancel = kOk | kCancel,
        kButtonAll = 1024,
        kYesAll = 2048
    }
}
