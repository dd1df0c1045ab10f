namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Events raised while editing properties: a modification, start and finish of a menu item, and
    /// the dialog's combo box and button actions. The before-delete (9) and before-rename (10)
    /// values are separate from the delete (8) and rename (7) clicks.
    /// </summary>
    public enum PropertyEvent
    {
        kInvalid = -1,
        kPropertyModified = 0,
        kMenuItemStart = 1,
        kMenuItemFinish = 2,
        kPropertyDialogComboBoxFamilyChanged = 3,
        kPropertyDialogComboBoxTypeChanged = 4,
        kPropertyDialogButtonLoadClick = 5,
        kPropertyDialogButtonDuplicateClick = 6,
        kPropertyDialogButtonRenameClick = 7,
        kPropertyDialogButtonDeleteClick = 8,
        kPropertyDialogButtonClick_BeforeDelete = 9,
        kPropertyDialogButtonClick_BeforeRename = 10
    }
}
