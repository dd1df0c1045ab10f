using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;

namespace Jalranix.DrxParameters
{
  public class DrxParameterDefinitionFamily : DrxParameterDefinition
  {
    public DrxParameterDefinitionFamily()
    {
    }

    /// <summary>
    /// When no definition is cached, the parameter is found by its name in the current culture, and
    /// its definition is cached for the next calls. bCreateIfNotExist_ is ignored, so this class
    /// never creates a parameter.
    /// </summary>
    public override ResultStatus getParameter(Element elem_, bool bCreateIfNotExist_, ref Parameter parameter_)
    {
      if(mDefinition == null)
      {
        if(elem_ == null)
        {
          return ResultStatus.kInvalidInput;
        }
        DrxUtil.getParameterByName(elem_, mName.StringValue, ref parameter_);
        if(parameter_ == null)
        {
          return ResultStatus.kParameterNotInitialized;
        }
        var parameterDef = parameter_.Definition;
        mDefinition = parameterDef;
        if(parameterDef == null)
        {
          return ResultStatus.kInvalidInput;
        }
      }
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // Once a definition is cached, the lookup goes by definition; an element without that
      // parameter gives null, reported as on the first lookup.
      parameter_ = elem_.get_Parameter(mDefinition);
      return parameter_ != null ? ResultStatus.kOk : ResultStatus.kParameterNotInitialized;
    }
  }
}
