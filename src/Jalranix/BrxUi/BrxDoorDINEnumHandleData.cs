/*
 * Converts door handing values to localized labels taken from the international building book
 * resources. Only kLeft and kRight have labels. Any other value, or a missing resource manager,
 * gives null.
 */
using System;
using System.Windows.Forms;


using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
    public class BrxDoorDINEnumHandleData : BrxEnumHandleData
    {
        public BrxDoorDINEnumHandleData()
            : base()
        {
        }

        public override String convertEnumItemToString(int item)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
                return null;

            switch ((WDODoorDIN)item)
            {
                case WDODoorDIN.kLeft:
                    return resourceManager.getString("DOOR_DIN_Left");
                case WDODoorDIN.kRight:
                    return resourceManager.getString("DOOR_DIN_Right");
                default: return null;
            }
        }

        public override int convertStringToEnumItem(String str)
        {
            return (int)WDODoorDIN.kRight;
        }
    }
}
