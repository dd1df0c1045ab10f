/*
 * Copies parameter values between a Revit family's types and DrxParameterDataArray objects.
 * getParametersFromFamilyTypes builds one array per family symbol and adds it to the caller's
 * DrxArray. setParametersFromFamilyTypes finds the symbol whose name equals an array's Name and
 * writes that array back into it. Both run the array through a fresh kElementParametersImport
 * context whose element is the symbol, so arrays and types are paired only by type name.
 */
using System;

using Array = Jalranix.DrxUtils.DrxArray;
using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;

using DBDocument = Autodesk.Revit.DB.Document;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace Jalranix
{
    namespace DrxParameters
    {
        /// <summary>
        /// Holds no state; Dispose does nothing beyond suppressing finalization.
        /// </summary>
        public class DrxParameterUtil : IDisposable
        {
            public DrxParameterUtil() { }

            /// <summary>
            /// Reads the parameters of each type of the family into one DrxParameterDataArray per
            /// type (named after the type), added to typeDataArray.
            /// </summary>
            public static EnumDefs.ResultStatus getParametersFromFamilyTypes(Autodesk.Revit.DB.Family family, EnumDefs.FamilyId familyId, Array typeDataArray)
            {
                // Nothing is added when either argument is null.
                if (family == null || typeDataArray == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                DBDocument document = family.Document;
                // Symbols are resolved in the family's own document, not the current context
                // document.
                foreach (Autodesk.Revit.DB.ElementId symbolId in family.GetFamilySymbolIds())
                {
                    Autodesk.Revit.DB.Element symbol = document.GetElement(symbolId);
                    if (symbol == null)
                        continue;
                    DrxParameterDataArray typeData = new DrxParameterDataArray();
                    typeData.Name = symbol.Name;
                    typeData.FamilyId = familyId;
                    // Each type gets its own context, which is disposed right after capture.
                    using (Jalranix.DrxData.DrxPersistencyContext context = new Jalranix.DrxData.DrxPersistencyContext(EnumDefs.PersistencyType.kElementParametersImport))
                    {
                        context.Element = symbol;
                        // The capture result is ignored, so the array is added even if it came
                        // back empty.
                        typeData.getParameters(context);
                    }
                    typeDataArray.add(typeData);
                }
                // A family with no types still returns kOk and leaves typeDataArray unchanged.
                return EnumDefs.ResultStatus.kOk;
            }

            /// <summary>
            /// Writes the saved parameters back to the family type of the same name.
            /// </summary>
            public static EnumDefs.ResultStatus setParametersFromFamilyTypes(Jalranix.DrxUtils.DrxIElementHandler elementHandler, DrxParameterDataArray typeData)
            {
                // Only a DrxFamily handler can be used; any other handler gives kInvalidInput.
                Jalranix.DrxUtils.DrxFamily family = elementHandler as Jalranix.DrxUtils.DrxFamily;
                if (family == null || family.DBFamily == null || typeData == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                DBDocument document = family.DBFamily.Document;
                foreach (Autodesk.Revit.DB.ElementId symbolId in family.DBFamily.GetFamilySymbolIds())
                {
                    Autodesk.Revit.DB.Element symbol = document.GetElement(symbolId);
                    // Names are compared with the ordinal, case-sensitive string operator.
                    if (symbol == null || symbol.Name != typeData.Name)
                        continue;
                    using (Jalranix.DrxData.DrxPersistencyContext context = new Jalranix.DrxData.DrxPersistencyContext(EnumDefs.PersistencyType.kElementParametersImport))
                    {
                        context.Element = symbol;
                        // Returns on the first matching type and passes through the array's own
                        // status, so later types with the same name are not written.
                        return typeData.setParameters(context);
                    }
                }
                return EnumDefs.ResultStatus.kNotFound;
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
