namespace Jalranix.BrxUi
{
    /// <summary>
    /// Maps building part type numbers to localized text from the building book resources. Only the
    /// numerical type and the automatic group get text; every other type yields null.
    /// </summary>
    public class BrxBuildingPartTypeEnumHandleData : BrxEnumHandleData
    {
        public BrxBuildingPartTypeEnumHandleData()
            : base()
        { }

        /// <summary>
        /// Return the GNERIC_BuildingPartType enum item as a friendly name
        /// </summary>
        public override string convertEnumItemToString(int item)
        {
            // Use special string resource manager for building book
            Jalranix.BrxDataManagers.BrxResourceManager stringResourcesManager =
                Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);

            // The building book resource manager is required here. Without it, debug builds stop
            // on the assert and release builds return null, the same result as an unknown part
            // type.
            if (stringResourcesManager == null)
            {
                System.Diagnostics.Debug.Assert(false);
                return null;
            }

            switch (item)
            {
                // avoid to show "Automatic (Concrete)" when the part type is defined automatically
                case (int)(Jalranix.BrxEnums.BuildingPartType.kElementAutomatic):
                // All four of these cases share the one "automatic" label. The concrete type
                // counts as automatic here, so no separate concrete text is shown.
                case (int)(Jalranix.BrxEnums.BuildingPartType.kLayerAutomatic):
                case (int)(Jalranix.BrxEnums.BuildingPartType.kMainSubAreaAutomatic):
                case (int)(Jalranix.BrxEnums.BuildingPartType.kSubAreaAutomatic):
                    return stringResourcesManager.getString("BuildingPartTypeAutomatic");

                case (int)(Jalranix.BrxEnums.BuildingPartType.kSubAreaNumerical):
                    return stringResourcesManager.getString("BuildingPartTypeNumerical");

                default:
                    return null;
            }
        }

        /// <summary>
        /// Convert the friendly string to a GNERIC_BuildingPartType enum item
        /// </summary>
        public override int convertStringToEnumItem(string str)
        {
            // This converter is display only. Parsing text back into a part type is never
            // expected, and 0 is returned only so release builds keep going.
            System.Diagnostics.Debug.Assert(false);               // only numerical part types can be edited, see BrxBuildingPartInfoUI.
            return 0;
        }
    };
}
