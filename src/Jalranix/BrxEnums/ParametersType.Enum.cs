namespace Jalranix.BrxEnums
{
    // Enum                        : kDlgSomeName
    // Else must be, start with    : kDlg SomeName
    // Else mustn't, start with    : k  SomeName
    public enum ParametersType
    {
        /// <summary>
        /// kInvalid lies outside the dialog values, which start at 0.
        /// </summary>
        kInvalid = -1,

        // Same as BrxPropery PropertyDlgType enum
        kDlgRoomEdit = 0,
        /// <summary>
        /// Values must stay in step with the PropertyDlgType enum, since the two are matched by
        /// number.
        /// </summary>
        kDlgNFA,
        kDlgGFA,
        kDlgCFA
    };
}
