/*
 * Turns a column-style enum value into its localized display text by looking up a fixed resource
 * key in the base UI resource manager, returning null when that manager is missing or the value
 * has no matching key.
 */
using System.Windows.Forms;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxData;

namespace Jalranix.BrxUi
{
    public class BrxEnumColumnStyleData : BrxEnumHandleData
    {
        public override string convertEnumItemToString(int item)
        {
            BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (pResourceManager == null)
            {
                return null;
            }

            if (item == (int)BrxHandleQuantificationDefinition.ColumnStyle.Vertical)
            {
                return pResourceManager.getString("ColumnStyle_Vertical");
            }
            else if (item == (int)BrxHandleQuantificationDefinition.ColumnStyle.Slanted_Angle)
            {
                return pResourceManager.getString("ColumnStyle_Slanted_Angle");
            }
            else if (item == (int)BrxHandleQuantificationDefinition.ColumnStyle.Slanted_EndPoint)
            {
                return pResourceManager.getString("ColumnStyle_Slanted_EndPoint");
            }

            // Any other integer, such as a style value not listed above, falls through to null
            // rather than to a default label.
            return null;
        }

    }
}
