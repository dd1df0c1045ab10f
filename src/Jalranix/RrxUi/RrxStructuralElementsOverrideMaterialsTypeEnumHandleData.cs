/*
 * Maps the two items of the structural-elements override-materials option to localized strings
 * from the kRoomBookInternational module's resource manager, and back again. Item 0 is by element
 * and item 1 is by host. Each method fetches the resource manager afresh and gives null, -1 or no
 * change when it is missing.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Handles the "StructuralElementsOverrideMaterials" enum.
    /// </summary>
    public class RrxStructuralElementsOverrideMaterialsTypeEnumHandleData : RrxEnumHandleData
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public RrxStructuralElementsOverrideMaterialsTypeEnumHandleData()
        {
        }

        /// <summary>
        /// Gets the enum description
        /// </summary>
        public override string enumDescription()
        {
            RrxResourceManager pResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (pResourceManager == null)
            {
                return null;
            }

            return pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials");
        }

        /// <summary>
        /// Converts the specified enum item to its corresponding string
        /// </summary>
        public override string convertEnumItemToString(int item)
        {
            RrxResourceManager pResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (pResourceManager == null)
            {
                return null;
            }

            // Any item other than 0 or 1 gives null.
            switch (item)
            {
                case 0:
                    {
                        return pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials_ByElement");
                    }
                case 1:
                    {
                        return pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials_ByHost");
                    }
                default:
                    {
                        break;
                    }
            }

            return null;
        }

        /// <summary>
        /// Converts the specified string to its corresponding enum item
        /// </summary>
        public override int convertStringToEnumItem(string str)
        {
            RrxResourceManager pResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (pResourceManager == null)
            {
                return -1;
            }

            // Matching compares against the strings as currently localized, so text saved in
            // another language gives -1.
            if (pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials_ByElement") == str)
            {
                return 0;
            }
            if (pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials_ByHost") == str)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Gets all the enum item stings of this enum
        /// </summary>
        public override void getAllEnumItemStrings(RrxArray arr)
        {
            RrxResourceManager pResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (arr != null && pResourceManager != null)
            {
                // The list is cleared and filled in item order, so an entry's position equals its
                // item number; a null list or a missing manager leaves it untouched.
                arr.removeAll();
                arr.add(pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials_ByElement"));
                arr.add(pResourceManager.getString("CalculationType_PropStructuralElementsOverrideMaterials_ByHost"));
            }
        }
    }
}
