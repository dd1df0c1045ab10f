using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Autodesk.Revit.DB;

using Jalranix.RrxApplication;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    /// <summary>
    /// The build numbers a project was worked on with, per module, kept in the module's build
    /// number parameter of the project information as "version,versionText,build" entries
    /// separated by ';', oldest first.
    /// </summary>
    public partial class RrxBuildNumberData
    {
        /// <summary>
        /// The module's build number parameter; null for modules without one or when it is not
        /// registered.
        /// </summary>
        public RrxParameterDefinition ParameterDefinition
        {
            get
            {
                Parameters parameterId = getBuildNumberParameter(mModule);
                if (parameterId == Parameters.kParInvalid)
                    return null;
                return RrxParametersManager.instance().ParameterDefinitionGroupArray.ParameterDefinitionArray.get_ItemById(parameterId);
            }
        }

        public static Parameters getBuildNumberParameter(Modules module)
        {
            if (module == Modules.kRoomQuantities)
                return Parameters.kParRmqBuildNumber;
            if (module == Modules.kRoomBookInternational)
                return Parameters.kParRbiBuildNumber;
            if (module == Modules.kAreaCalculation)
                return Parameters.kParAreaCalculationBuildNumber;
            if (module == Modules.kWinderStair)
                return Parameters.kParWinderStairBuildNumber;
            return Parameters.kParInvalid;
        }

        /// <summary>
        /// Reads the history stored on elem; entries that cannot be read are skipped.
        /// </summary>
        public override ResultStatus getParameters(Element elem)
        {
            RrxParameterDefinition definition = ParameterDefinition;
            if (definition == null)
                return ResultStatus.kSharedParameterDefinitionNotFound;
            string text = null;
            ResultStatus status = definition.getParameter(elem, false, ref text);
            if (status != ResultStatus.kOk)
                return status;
            mHistory.Clear();
            foreach (string entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(',');
                int nVersion;
                int nBuildNumber;
                if (fields.Length == 3
                    && int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out nVersion)
                    && int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out nBuildNumber))
                {
                    mHistory.Add(new RrxBuildNumberHistoryData(nVersion, fields[1], nBuildNumber));
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the history to elem, the current build appended when it is not the last entry.
        /// </summary>
        public override ResultStatus setParameters(Element elem)
        {
            RrxParameterDefinition definition = ParameterDefinition;
            if (definition == null)
                return ResultStatus.kSharedParameterDefinitionNotFound;
            if (!isCurrentBuildStored())
                mHistory.Add(new RrxBuildNumberHistoryData(mnCurrentDachExtensionsVersion, msCurrentDachExtensionsVersionStr, mnCurrentBuildNumber));
            StringBuilder text = new StringBuilder();
            foreach (RrxBuildNumberHistoryData entry in mHistory)
            {
                if (text.Length > 0)
                    text.Append(';');
                text.Append(entry.DachExtensionVersion.ToString(CultureInfo.InvariantCulture)).Append(',')
                    .Append(entry.DachExtensionVersionStr).Append(',')
                    .Append(entry.BuildNumber.ToString(CultureInfo.InvariantCulture));
            }
            return definition.setParameter(elem, text.ToString());
        }

        /// <summary>
        /// True when the last stored entry is the build running now.
        /// </summary>
        public bool isCurrentBuildStored()
        {
            if (mHistory.Count == 0)
                return false;
            RrxBuildNumberHistoryData last = mHistory[mHistory.Count - 1];
            return last.BuildNumber == mnCurrentBuildNumber && last.DachExtensionVersion == mnCurrentDachExtensionsVersion;
        }

        /// <summary>
        /// Fills in the current build number where str has a {0} placeholder, and adds one line per
        /// stored entry to strDetails. With bMain the stored history replaces nothing in str.
        /// </summary>
        public void getBuildNumberToString(ref string str, ref string strDetails, bool bMain)
        {
            if (bMain && str != null && str.Contains("{0}"))
                str = str.Replace("{0}", mnCurrentBuildNumber.ToString(CultureInfo.InvariantCulture));
            StringBuilder details = new StringBuilder(strDetails ?? string.Empty);
            foreach (RrxBuildNumberHistoryData entry in mHistory)
            {
                if (details.Length > 0)
                    details.AppendLine();
                details.Append(entry.DachExtensionVersionStr).Append(' ').Append(entry.BuildNumber.ToString(CultureInfo.InvariantCulture));
            }
            strDetails = details.ToString();
        }

        /// <summary>
        /// Records the running build of every registered module in the project information when it
        /// is not stored there yet. Writing needs the document to accept a transaction; where it
        /// does not (read-only documents, or inside a change notification, where Revit refuses to
        /// start one) nothing is written.
        /// </summary>
        public void setBuildNumberForAllModules()
        {
            RrxContext context = RrxContext.currentContext();
            Document document = context != null ? context.document() : null;
            if (document == null || document.IsReadOnly || document.IsFamilyDocument)
                return;
            List<RrxExternalApplication> applications = RrxApplicationManager.instance().Applications;
            if (applications == null)
                return;
            foreach (RrxExternalApplication application in applications)
            {
                if (application == null)
                    continue;
                using (RrxBuildNumberData data = new RrxBuildNumberData(application.module()))
                {
                    if (data.ParameterDefinition == null)
                        continue;
                    data.getParameters(document.ProjectInformation);
                    if (data.isCurrentBuildStored())
                        continue;
                    try
                    {
                        if (document.IsModifiable)
                        {
                            data.setParameters(document.ProjectInformation);
                        }
                        else
                        {
                            using (Transaction transaction = new Transaction(document, "Build number"))
                            {
                                // A write that fails is rolled back: an empty commit would
                                // notify a change that brings this handler back.
                                if (transaction.Start() == TransactionStatus.Started
                                    && data.setParameters(document.ProjectInformation) == ResultStatus.kOk)
                                {
                                    transaction.Commit();
                                }
                            }
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                    }
                }
            }
        }
    }
}
