using System;
using System.IO;

using Autodesk.Revit.DB;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxParameters
{
    /// <summary>
    /// Holds the registered parameter definitions, the project culture their names are read in
    /// and the shared parameter file. A shared definition the document lacks is created in the
    /// shared parameter file shipped next to the add-in and bound to the definition's categories.
    /// </summary>
    public class BrxParametersManager : IDisposable
    {
        private static BrxParametersManager mpManager = null;
        private readonly BrxParameterDefinitionGroupArray mParameterDefinitionGroupArray = new BrxParameterDefinitionGroupArray();
        private DefinitionFile mDefinitionFile;
        private Culture mProjectCulture = Culture.kNeutral;

        public static BrxParametersManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new BrxParametersManager();
            }
            return mpManager;
        }

        public BrxParameterDefinitionGroupArray ParameterDefinitionGroupArray
        {
            get { return mParameterDefinitionGroupArray; }
        }

        /// <summary>
        /// The culture the shared definitions are named and found in.
        /// </summary>
        public Culture ProjectCulture
        {
            get { return mProjectCulture; }
            set { mProjectCulture = value; }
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
        /// The registered shared definition of the id; kSharedParameterDefinitionNotFound when
        /// none is registered.
        /// </summary>
        public ResultStatus getParameterDefinition(Parameters parameterId, ref BrxParameterDefinitionShared definition)
        {
            BrxParameterDefinition found = null;
            mParameterDefinitionGroupArray.getDefinition(parameterId, ref found);
            definition = found as BrxParameterDefinitionShared;
            return (definition != null) ? ResultStatus.kOk : ResultStatus.kSharedParameterDefinitionNotFound;
        }

        /// <summary>
        /// Resolves the definition's Revit definition from the document's parameter bindings, by
        /// name; kNotFound when the document has none (createParameterDefinition binds it).
        /// bGeneratesWarnings is not read.
        /// </summary>
        public ResultStatus checkParameterDefinition(BrxParameterDefinitionShared definition, bool bGeneratesWarnings)
        {
            if (definition == null || definition.Name == null)
                return ResultStatus.kInvalidInput;
            if (definition.Definition != null)
                return ResultStatus.kOk;

            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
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
        /// Creates the definition in the shared parameter file (when the file lacks it) and binds
        /// it to the document; the definition then holds it.
        /// </summary>
        public ResultStatus createParameterDefinition(BrxParameterDefinitionShared definition)
        {
            if (definition == null || definition.Name == null)
                return ResultStatus.kInvalidInput;
            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
                return ResultStatus.kNullReference;

            ResultStatus status = getSharedParametersFile();
            if (status != ResultStatus.kOk)
                return status;

            string groupName = (definition.ParameterGroup != null && definition.ParameterGroup.Name != null) ? definition.ParameterGroup.Name : "Jalranix";
            DefinitionGroup definitionGroup = mDefinitionFile.Groups.get_Item(groupName);
            if (definitionGroup == null)
                definitionGroup = mDefinitionFile.Groups.Create(groupName);

            Definition externalDefinition = definitionGroup.Definitions.get_Item(definition.Name);
            if (externalDefinition == null)
            {
                ExternalDefinitionCreationOptions options = new ExternalDefinitionCreationOptions(definition.Name, definition.Type);
                options.Visible = definition.Visible;
                object guid = definition[mProjectCulture];
                if (guid != null && (Guid)guid != Guid.Empty)
                    options.GUID = (Guid)guid;
                externalDefinition = definitionGroup.Definitions.Create(options);
            }

            CategorySet categorySet = definition.Categoryset;
            if (categorySet == null)
                return ResultStatus.kNotFound;
            InstanceBinding binding = context.application().Create.NewInstanceBinding(categorySet);
            document.ParameterBindings.Insert(externalDefinition, binding, definition.RevitParameterGroup);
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
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project);
            if (resourceManager == null)
                return ResultStatus.kNullReference;
            string fileName = BrxUtilDb.getRevitExtendedApplicationPath() + resourceManager.getString("FileTxtSharedParameters");
            if (!File.Exists(fileName))
                return ResultStatus.kSharedParameterFileNotfound;
            BrxContext context = BrxContext.currentContext();
            if (context == null || !context.isApplicationValid())
                return ResultStatus.kNullReference;
            context.application().SharedParametersFilename = fileName;
            mDefinitionFile = context.application().OpenSharedParameterFile();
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
