using System;
using System.Collections.Generic;
using System.Globalization;

using Jalranix.BrxEnums;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// The build numbers a project was worked on with for one module: kept in the module's build
    /// number parameter of the project information as "version,versionText,build" entries
    /// separated by ';', oldest first.
    /// </summary>
    public class BrxBuildNumberData : IDisposable
    {
        private readonly Modules mModule;
        private readonly List<int> mBuildNumbers = new List<int>();

        public BrxBuildNumberData(Modules module)
        {
            mModule = module;
        }

        /// <summary>
        /// The module's build number parameter; kParInvalid for modules without one.
        /// </summary>
        public static Parameters getBuildNumberParameter(Modules module)
        {
            if (module == Modules.kBuildingBookInternational)
                return Parameters.kBbiBuildNumber;
            if (module == Modules.kBuildingPartQuantities)
                return Parameters.kParBPQBuildNumber;
            return Parameters.kParInvalid;
        }

        /// <summary>
        /// Reads the history stored on the context's element; entries that cannot be read are skipped.
        /// </summary>
        public ResultStatus getParameters(BrxPersistencyContext context)
        {
            if (context == null || context.Element == null)
                return ResultStatus.kInvalidInput;
            Parameters parameterId = getBuildNumberParameter(mModule);
            if (parameterId == Parameters.kParInvalid)
                return ResultStatus.kSharedParameterDefinitionNotFound;
            BrxParameterDefinition definition = BrxParametersManager.instance().ParameterDefinitionGroupArray.ParameterDefinitionArray.get_ItemById(parameterId);
            if (definition == null)
                return ResultStatus.kSharedParameterDefinitionNotFound;
            string text = null;
            ResultStatus status = definition.getParameter(context.Element, ref text);
            if (status != ResultStatus.kOk)
                return status;
            mBuildNumbers.Clear();
            foreach (string entry in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(',');
                int nBuildNumber;
                if (fields.Length == 3 && int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out nBuildNumber))
                    mBuildNumbers.Add(nBuildNumber);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The last stored build number as text; empty when none is stored.
        /// </summary>
        public void getLastBuildNumberToString(ref string str)
        {
            str = mBuildNumbers.Count > 0 ? mBuildNumbers[mBuildNumbers.Count - 1].ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        public void Dispose()
        {
        }
    }
}
