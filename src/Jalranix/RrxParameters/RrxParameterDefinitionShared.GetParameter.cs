namespace Jalranix.RrxParameters
{
    using Autodesk.Revit.DB;
    using Jalranix.RrxEnums;

    public partial class RrxParameterDefinitionShared
    {
        /// <summary>
        /// Finds the element's parameter of this definition. When the element lacks it and
        /// bCreateIfNotExist is set, the shared parameter is created and bound first; kNotFound
        /// when there is still none.
        /// </summary>
        public override ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref Parameter parameter)
        {
            parameter = null;
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (mDefinition == null)
            {
                RrxParametersManager.instance().checkDefinitionParameter(this);
            }
            if (mDefinition != null)
            {
                parameter = elem.get_Parameter(mDefinition);
            }
            if (parameter == null && bCreateIfNotExist)
            {
                // A definition resolved in another document is not bound in this one: it is
                // looked up again among this document's bindings, and bound when missing.
                mDefinition = null;
                if (RrxParametersManager.instance().createParameterDefinition(this) == ResultStatus.kOk && mDefinition != null)
                {
                    parameter = elem.get_Parameter(mDefinition);
                }
            }
            return parameter != null ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
    }
}
