using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxParameters
{
    public partial class BrxParameterBufferData
    {
        /// <summary>
        /// Writes the buffer, as a string, to the element's parameter of the definition. The last
        /// character marks the part: "0" ends the chain getParameters follows, so the whole buffer
        /// goes into the one parameter.
        /// </summary>
        protected ResultStatus setParameters(Element elem, BrxParameterDefinitionShared parameterDefinition)
        {
            if (elem == null || parameterDefinition == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Parameter param = null;
            ResultStatus retVal = parameterDefinition.getParameter(elem, true, ref param);
            if (retVal != ResultStatus.kOk || param == null)
            {
                return ResultStatus.kParameterNotInitialized;
            }

            param.Set(encodeBufferToString() + "0");
            return ResultStatus.kOk;
        }
    }
}
