using System;
using System.IO;

using Autodesk.Revit.DB;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxParameters
{
    /// <summary>
    /// Holds the registered parameter definitions and reads and writes the add-in's shared
    /// parameters on elements. A shared parameter that an element lacks is created in the shared
    /// parameter file shipped next to the add-in and bound to the definition's category.
    /// </summary>
    public class RrxParametersManager : IDisposable
    {
        private static RrxParametersManager mpManager = null;
        private readonly RrxParameterDefinitionGroupArray mParameterDefinitionGroupArray = new RrxParameterDefinitionGroupArray();
        private DefinitionFile mDefinitionFile;

        public static RrxParametersManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new RrxParametersManager();
            }
            return mpManager;
        }

        public RrxParameterDefinitionGroupArray ParameterDefinitionGroupArray
        {
            get { return mParameterDefinitionGroupArray; }
        }

        /// <summary>
        /// A full reset also forgets the Revit definitions resolved for the registered
        /// definitions and the opened shared parameter file.
        /// </summary>
        public void reset(bool bFullReset)
        {
            if (bFullReset)
            {
                mParameterDefinitionGroupArray.ParameterDefinitionArray.reset();
                mDefinitionFile = null;
            }
        }

        /// <summary>
        /// Reads never create the parameter; an element without it gives kNotFound.
        /// </summary>
        public ResultStatus getParameter(Element elem, Parameters parameterId, ref string value)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            RrxParameterDefinition definition = mParameterDefinitionGroupArray.ParameterDefinitionArray.get_ItemById(parameterId);
            if (definition == null)
                return ResultStatus.kSharedParameterDefinitionNotFound;
            Parameter parameter = null;
            definition.getParameter(elem, false, ref parameter);
            if (parameter == null)
                return ResultStatus.kNotFound;
            value = parameter.AsString();
            if (value == null)
                value = string.Empty;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates the parameter on the element when it lacks it.
        /// </summary>
        public ResultStatus setParameter(Element elem, Parameters parameterId, string value)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            RrxParameterDefinition definition = mParameterDefinitionGroupArray.ParameterDefinitionArray.get_ItemById(parameterId);
            if (definition == null)
                return ResultStatus.kSharedParameterDefinitionNotFound;
            Parameter parameter = null;
            definition.getParameter(elem, true, ref parameter);
            if (parameter == null)
                return ResultStatus.kNotFound;
            if (parameter.IsReadOnly)
                return ResultStatus.kNotModified;
            parameter.Set(value);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The element's parameter of that name; kNotFound when it has none.
        /// </summary>
        public ResultStatus getParameter(Element elem, string name, ref string value)
        {
            Parameter parameter = elem == null ? null : elem.LookupParameter(name);
            if (parameter == null)
                return ResultStatus.kNotFound;
            value = parameter.AsString();
            if (value == null)
                value = string.Empty;
            return ResultStatus.kOk;
        }

        public ResultStatus getParameter(Element elem, string name, ref double value)
        {
            Parameter parameter = elem == null ? null : elem.LookupParameter(name);
            if (parameter == null)
                return ResultStatus.kNotFound;
            value = parameter.AsDouble();
            return ResultStatus.kOk;
        }

        public ResultStatus setParameter(Element elem, string name, string value)
        {
            Parameter parameter = elem == null ? null : elem.LookupParameter(name);
            if (parameter == null)
                return ResultStatus.kNotFound;
            if (parameter.IsReadOnly)
                return ResultStatus.kNotModified;
            parameter.Set(value);
            return ResultStatus.kOk;
        }

        public ResultStatus checkParameterDefinition(Element elem, Parameters parameterId)
        {
            return checkParameterDefinitions(elem, parameterId, parameterId);
        }

        /// <summary>
        /// Every id of the range must be registered.
        /// </summary>
        public ResultStatus checkParameterDefinitions(Element elem, Parameters rangeStart, Parameters rangeEnd)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            for (int id = (int)rangeStart; id <= (int)rangeEnd; id++)
            {
                if (mParameterDefinitionGroupArray.ParameterDefinitionArray.get_ItemById((Parameters)id) == null)
                    return ResultStatus.kSharedParameterDefinitionNotFound;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Resolves the Revit definition of a shared definition from the document's parameter
        /// bindings, by name; kNotFound when the document has no such parameter bound.
        /// </summary>
        public ResultStatus checkDefinitionParameter(RrxParameterDefinitionShared definition)
        {
            if (definition == null)
                return ResultStatus.kInvalidInput;
            if (definition.Definition != null)
                return ResultStatus.kOk;
            Document document = RrxContext.currentContext().document();
            if (document == null)
                return ResultStatus.kNullReference;
            DefinitionBindingMapIterator iterator = document.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                Definition revitDefinition = iterator.Key;
                if (revitDefinition != null && revitDefinition.Name == definition.Name)
                {
                    definition.Definition = revitDefinition;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Creates the definition in the shared parameter file, in the group of the definition's
        /// group name, and binds it to the definition's categories as an instance parameter.
        /// The document must be open for changes.
        /// </summary>
        public ResultStatus createParameterDefinition(RrxParameterDefinitionShared definition)
        {
            if (definition == null || definition.Name == null)
                return ResultStatus.kInvalidInput;
            if (checkDefinitionParameter(definition) == ResultStatus.kOk)
                return ResultStatus.kOk;
            if (!definition.CanCreateSharedParameterDefinition)
                return ResultStatus.kNotExecutable;
            ResultStatus status = getSharedParametersFile();
            if (status != ResultStatus.kOk)
                return status;

            string groupName = definition.ParameterGroup != null && definition.ParameterGroup.Name != null ? definition.ParameterGroup.Name : "Jalranix";
            DefinitionGroup definitionGroup = mDefinitionFile.Groups.get_Item(groupName);
            if (definitionGroup == null)
                definitionGroup = mDefinitionFile.Groups.Create(groupName);

            Definition externalDefinition = definitionGroup.Definitions.get_Item(definition.Name);
            if (externalDefinition == null)
            {
                ExternalDefinitionCreationOptions options = new ExternalDefinitionCreationOptions(definition.Name, definition.Type);
                options.Visible = definition.Visible;
                object guid = definition[RrxResourceManagerProvider.getProjectCulture()];
                if (guid != null && (Guid)guid != Guid.Empty)
                    options.GUID = (Guid)guid;
                externalDefinition = definitionGroup.Definitions.Create(options);
            }

            CategorySet categorySet = definition.Categoryset;
            if (categorySet == null)
                return ResultStatus.kNotFound;
            InstanceBinding binding = RrxContext.currentContext().application().Create.NewInstanceBinding(categorySet);
            RrxContext.currentContext().document().ParameterBindings.Insert(externalDefinition, binding, definition.RevitParameterGroup);
            definition.Definition = externalDefinition;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Opens the shared parameter file named by the project resources, next to the add-in;
        /// it becomes the application's shared parameter file.
        /// </summary>
        public ResultStatus getSharedParametersFile()
        {
            if (mDefinitionFile != null)
                return ResultStatus.kOk;
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly());
            if (resourceManager == null)
                return ResultStatus.kNullReference;
            string fileName = RrxUtilDb.getRevitExtendedApplicationPath() + resourceManager.getString("FileTxtSharedParameters");
            if (!File.Exists(fileName))
                return ResultStatus.kSharedParameterFileNotfound;
            if (!RrxContext.currentContext().isApplicationValid())
                return ResultStatus.kNullReference;
            RrxContext.currentContext().application().SharedParametersFilename = fileName;
            mDefinitionFile = RrxContext.currentContext().application().OpenSharedParameterFile();
            return mDefinitionFile != null ? ResultStatus.kOk : ResultStatus.kSharedParameterFileNotfound;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                mParameterDefinitionGroupArray.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
