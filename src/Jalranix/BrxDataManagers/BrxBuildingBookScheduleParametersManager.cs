using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Process-wide holder of the building book schedule parameters (as the family's other schedule
    /// parameter managers): every setter resolves the shared definition of the parameter id and
    /// writes the value through it.
    /// </summary>
    public class BrxBuildingBookScheduleParametersManager
    {
        static BrxBuildingBookScheduleParametersManager mpManager = null;

        int mStandard = (int)BuildingBookStandard.kInternational;

        public static BrxBuildingBookScheduleParametersManager instance()
        {
            if (mpManager == null)
                mpManager = new BrxBuildingBookScheduleParametersManager();
            return mpManager;
        }

        public ResultStatus setParameter(Element elem, Parameters param, ElementId val)
        {
            BrxParameterDefinitionShared definition = getDefinition(elem, param);
            return definition == null ? ResultStatus.kInvalidInput : definition.setParameter(elem, val);
        }

        public ResultStatus setParameter(Element elem, Parameters param, double val)
        {
            BrxParameterDefinitionShared definition = getDefinition(elem, param);
            return definition == null ? ResultStatus.kInvalidInput : definition.setParameter(elem, val);
        }

        public ResultStatus setParameter(Element elem, Parameters param, int val)
        {
            BrxParameterDefinitionShared definition = getDefinition(elem, param);
            return definition == null ? ResultStatus.kInvalidInput : definition.setParameter(elem, val);
        }

        public ResultStatus setParameter(Element elem, Parameters param, string val)
        {
            BrxParameterDefinitionShared definition = getDefinition(elem, param);
            return definition == null ? ResultStatus.kInvalidInput : definition.setParameter(elem, val);
        }

        /// <summary>
        /// Checks (and binds where missing) the definitions of the schedule parameters of the
        /// standard the project uses: the international ones, and the German ones too for kDeu.
        /// </summary>
        public ResultStatus checkDefinitionParameter()
        {
            BrxParametersManager manager = BrxParametersManager.instance();
            checkDefinitions(manager, Parameters.kBuildingBookScheduleFirst, Parameters.kBuildingBookScheduleLast);
            if (mStandard == (int)BuildingBookStandard.kDeu)
                checkDefinitions(manager, Parameters.kBuildingBookScheduleDEUFirst, Parameters.kBuildingBookScheduleDEULast);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Keeps the standard the project was reset to; checkDefinitionParameter follows it.
        /// </summary>
        public ResultStatus resetStandardByProject(int standardNew)
        {
            mStandard = standardNew;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The name of the element's material for its schedule label (from its type when
        /// bFromType); empty when the element has none.
        /// </summary>
        public ResultStatus GetMaterialLabelName(Element elem, int quantityId, int labelType, bool bFromType, ref string name)
        {
            name = string.Empty;
            if (elem == null)
                return ResultStatus.kInvalidInput;

            Material material = null;
            ResultStatus ret = BrxQuantityElementBaseData.getElementMaterial(elem, bFromType, ref material);
            if (material != null)
                name = material.Name;
            return ret;
        }

        static void checkDefinitions(BrxParametersManager manager, Parameters first, Parameters last)
        {
            for (Parameters id = first; id <= last; id = id + 1)
            {
                BrxParameterDefinitionShared definition = null;
                if (manager.getParameterDefinition(id, ref definition) == ResultStatus.kOk)
                    manager.checkParameterDefinition(definition, true);
            }
        }

        static BrxParameterDefinitionShared getDefinition(Element elem, Parameters param)
        {
            if (elem == null)
                return null;
            BrxParameterDefinitionShared definition = null;
            BrxParametersManager.instance().getParameterDefinition(param, ref definition);
            return definition;
        }
    }
}
