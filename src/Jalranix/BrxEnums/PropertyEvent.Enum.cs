namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PropertyEvent
    {
        /// <summary>
        /// Negative sentinel; real events start at 0.
        /// </summary>
        kInvalid = -1,

        kPropertyModified = 0,
        /// <summary>
        /// Start and finish bracket a menu action, so handlers can act before and after it.
        /// </summary>
        kMenuItemStart,
        kMenuItemFinish,
        kPropertyDialogComboBoxFamilyChanged,
        kPropertyDialogComboBoxTypeChanged,
        kPropertyDialogButtonLoadClick,
        kPropertyDialogButtonDuplicateClick,
        kPropertyDialogButtonRenameClick,
        kPropertyDialogButtonDeleteClick,
        /// <summary>
        /// Before-delete and before-rename are separate from the click events, so a handler can run
        /// before the action.
        /// </summary>
        kPropertyDialogButtonClick_BeforeDelete,
        kPropertyDialogButtonClick_BeforeRename,
        kContextMenuItemClicked,
        kMenuItemClicked,
        kPropertyClicked,
        kPropertyCommand,
        kRibbonChange
    }
}
