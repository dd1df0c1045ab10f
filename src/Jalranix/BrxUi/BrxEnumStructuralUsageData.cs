/*
 * Maps integer values of the Revit StructuralInstanceUsage enum to localized labels for display.
 * The single override compares the incoming integer against each enum member cast to int, in a
 * fixed chain, and returns the string stored under the matching "StructuralUsage_" resource key in
 * the base UI resource manager. This class overrides only the number-to-text direction.
 */
using System.Windows.Forms;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;

namespace Jalranix.BrxUi
{
    public class BrxEnumStructuralUsageData : BrxEnumHandleData
    {
        public override string convertEnumItemToString(int item)
        {
            BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            // Null here is the same result as an unknown value, so a caller cannot tell a missing
            // resource manager from an unlisted usage.
            if (pResourceManager == null)
            {
                return null;
            }

            // Each branch compares against the member cast to int, so the caller must pass the raw
            // underlying value, for example (int)StructuralInstanceUsage.Column, not a position in
            // a list.
            if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Undefined)
            {
                return pResourceManager.getString("StructuralUsage_Undefined");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Wall)
            {
                return pResourceManager.getString("StructuralUsage_Wall");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Column)
            {
                return pResourceManager.getString("StructuralUsage_Column");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Girder)
            {
                return pResourceManager.getString("StructuralUsage_Girder");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Joist)
            {
                return pResourceManager.getString("StructuralUsage_Joist");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Purlin)
            {
                return pResourceManager.getString("StructuralUsage_Purlin");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Other)
            {
                return pResourceManager.getString("StructuralUsage_Other");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Brace)
            {
                return pResourceManager.getString("StructuralUsage_Brace");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.HorizontalBracing)
            {
                return pResourceManager.getString("StructuralUsage_HorizontalBracing");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.KickerBracing)
            {
                return pResourceManager.getString("StructuralUsage_KickerBracing");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.Automatic)
            {
                return pResourceManager.getString("StructuralUsage_Automatic");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.TrussChord)
            {
                return pResourceManager.getString("StructuralUsage_TrussChord");
            }
            else if (item == (int)Autodesk.Revit.DB.Structure.StructuralInstanceUsage.TrussWeb)
            {
                return pResourceManager.getString("StructuralUsage_TrussWeb");
            }

            // Integers that match none of the thirteen listed members return null.
            return null;
        }

    }
}
