namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Dialog button flags: single buttons are powers of two and the combinations are their sums,
    /// for example kYesNoCancel 14 = kYes 2 + kNo 4 + kCancel 8; kInvalid is -10.
    /// </summary>
    public enum TaskDialogButtons
    {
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
        kYesNo = 6,
        kYesNoCancel = 14,
        kRetryCancel = 24,
        kOkCancel = 9
    }
}
