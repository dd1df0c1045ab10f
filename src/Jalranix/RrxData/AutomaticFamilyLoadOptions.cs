/*
 * Answers Revit's family-load callbacks so that a load goes ahead without prompting. Both
 * callbacks accept the incoming family and ask that its parameter values overwrite the existing
 * ones.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    class AutomaticFamilyLoadOptions : IFamilyLoadOptions
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool OnFamilyFound([MarshalAs(UnmanagedType.U1)] bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = true;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool OnSharedFamilyFound(Family sharedFamily, [MarshalAs(UnmanagedType.U1)] bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
        {
            // A shared nested family that is found is taken from the family being loaded.
            source = FamilySource.Family;
            overwriteParameterValues = true;
            return true;
        }
    }
}
