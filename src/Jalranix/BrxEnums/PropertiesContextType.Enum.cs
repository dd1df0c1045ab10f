/*
 * Enumerates the contexts in which property handling runs, such as dialog transfer, validation,
 * grid events, override menu items, multi-edit and export. Only the first two members have fixed
 * values; every other member is numbered by its position.
 */
namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PropertiesContextType
    {
        /// <summary>
        /// kInvalid at -1 and kNone at 0 keep the real contexts at 1 and above, so
        /// kPropertyModifiedSetDataToDialog is 1.
        /// </summary>
        kInvalid = -1,
        kNone = 0,

        kPropertyModifiedSetDataToDialog,
        kPropertyModifiedValidate,
        kPropertyRestoreOldData,
        kEventValidating,
        kEventHandleMultiEdit,
        kEventGetPropertyValue,
        kEventCompareTo,
        kEventSortCompare,
        kEventMenuItemSetOverride_CheckFieldOverrideConflict,
        kEventMenuItemSetOverride_ShowDialogFieldOverrideConflict,
        kEventMenuItemSetOverride,
        kEventMenuItemRemoveOverride,
        /// <summary>
        /// Every member here is implicitly numbered, so inserting one shifts the value of each
        /// member below it.
        /// </summary>
        kPropertyModifiedProgramaticaly,
        kInitContext,
        kRedisplayGridData,
        kChangeModified,
        kCommon,
        kDeleteComponents,
        kDeleteData,
        kDialog,
        kEditHost,
        kElementParameterConnectToComponent,
        kExport,
        kHidden,
        kModify,
        kMultiEdit,
        kMultiEditOverride,
        kMultiEditProperties,
        kObjectInfo,
        kObjectOrientedPropertiesContext,
        kPartConstruction,
        kPostProcess,
        kProperties,
        kPropertiesContextRoofLayersDialog,
        kPropertiesContextRoofLayersDialogExt,
        kPropertiesModified,
        kPropertiesModifiedMultiEdit,
        kPropertiesSet,
        kQuantityValues,
        kQuickEditProperties,
        kQuickEditPropertiesUpdate,
        kRevitFamily,
        kSetAll,
        kTaskDialog,
        kUpdateProperties
    };
}
