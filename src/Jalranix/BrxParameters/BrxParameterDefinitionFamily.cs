using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxParameters
{
    /// <summary>
    /// Family parameter definition. It has no Guid and is resolved on an element by name.
    /// </summary>
    public class BrxParameterDefinitionFamily : BrxParameterDefinition
    {
        public BrxParameterDefinitionFamily()
        {
        }

        public override ResultStatus getParameter(
            Autodesk.Revit.DB.Element elem,
            [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist,
            ref Autodesk.Revit.DB.Parameter parameter)
        {
            /// If there isn't a definition at the moment we look up the
            /// parameter of the element by its name.
            if (mDefinition == null)
            {
                if (elem == null)
                {
                    return (ResultStatus.kInvalidInput);
                }

                if (BrxUtil.getParameterByName(elem, mName.StringValue, 
                    ref parameter) != ResultStatus.kOk || parameter == null)
                {
                    return (ResultStatus.kNotFound);
                }

                Autodesk.Revit.DB.Definition parameterDefinition = parameter.Definition;
                // mDefinition is assigned before the null check, so a null definition is stored
                // and the lookup by name runs again next time.
                mDefinition = parameterDefinition;
                if (parameterDefinition == null)
                {
                    return (ResultStatus.kInvalidInput);
                }
            }

            if (elem == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // get_Parameter returns null when the element lacks the parameter, which is reported
            // as not found, as on the first lookup. bCreateIfNotExist is not used.
            parameter = elem.get_Parameter(mDefinition);
            return (parameter != null ? ResultStatus.kOk : ResultStatus.kNotFound);
        }

    }
}
