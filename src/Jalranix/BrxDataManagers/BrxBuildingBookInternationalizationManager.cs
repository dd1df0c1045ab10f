using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxDataManagers.BrxDeu;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Singleton that links the building book standards, international or German, to their
    /// managers, XML prefixes and UI strings.
    /// </summary>
    public class BrxBuildingBookInternationalizationManager : BrxInternationalizationManager
    {
        private static BrxBuildingBookInternationalizationManager mInstance = null;

        // Release any resources used by BrxBuildingBookInternationalizationManager
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                base.Dispose(true);
                return;
            }
            base.Dispose(false);
        }

        /// <summary>
        /// DataObject class constructor.
        /// </summary>
        private BrxBuildingBookInternationalizationManager()
        {
            // If a field setup throws, base.Dispose releases the partly built object.
            bool bCheckOut = false;

            try
            {
                // Module id 3 and the standards XML file name tell this module apart from others.
                mnModuleUID = 3;
                msModuleXMLStandardFileName = "BuildingbookStandards.xml";

                mOptionsParameter = Jalranix.BrxEnums.Parameters.kBbiOptions;
                mOptionsDataType = Jalranix.BrxEnums.DataType.kBbiOptionsData;

                bCheckOut = true;
            }

            finally
            {
                if (!bCheckOut)
                    base.Dispose(true);
            }
        }

        public override Jalranix.BrxEnums.ResultStatus onCommandStarted()
        {
            base.onCommandStarted();

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Set the specific standard manager and the specific custom manager associated to the setted standard enumerate value
        /// </summary>
        /// <param name="value"> setted standard enumerate value </param>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus setStandardAndCustomManager(int value)
        {
            // Install specific standard manager according value
            if ((int)BuildingBookStandard.kInternational == value)
            {
                mStandardManager = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance();

                // The international standard has no custom manager, so a German custom manager
                // left from before is cleared.
                mCustomManager = null;
            }

            else if ((int)BuildingBookStandard.kDeu == value)
            {
                mStandardManager = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance();

                mCustomManager = BrxManagerDeu.instance();
            }

            else
            {
                // An unknown value keeps the previous managers but is still passed on to the base
                // class.
                Jalranix.BrxUtils.BrxUtil.dbgMessage("BrxBuildingBookInternationalizationManager::setStandarAndCustomManager; invalid standard value!");
            }

            return base.setStandardAndCustomManager(value);
        }

        /// <summary>
        /// Convert internal standard (as integer value) into string for XML file prefix
        /// </summary>
        /// <param name="value"> internal standard "as integer" value </param>
        /// <returns></returns>
        public override string convertStandardToPrefixString(int value)
        {
            if ((int)BuildingBookStandard.kInternational == value)
                return "international";

            if ((int)BuildingBookStandard.kDeu == value)
                return "vob";

            // An unknown standard gives null, so callers must check for it.
            return null;
        }

        /// <summary>
        /// Convert internal standard (as integer value) into string for options data tab
        /// </summary>
        /// <param name="value"> internal standard "as integer" value </param>
        /// <returns></returns>
        public override string convertStandardToString(int value)
        {
            if ((int)BuildingBookStandard.kInternational == value)
                return BrxUiStringResources.getString(BrxUiStringResources.EStrings.kStandard_PropInternational);

            if ((int)BuildingBookStandard.kDeu == value)
                return BrxUiStringResources.getString(BrxUiStringResources.EStrings.kStandard_PropDeu);

            return null;
        }

        /// <summary>
        /// Convert internal standard (as integer value) into detailed string used in standard selection page combobox
        /// </summary>
        /// <param name="value"> internal standard as integer value </param>
        /// <returns></returns>
        public override string convertStandardToDetailedString(int value)
        {
            if ((int)BuildingBookStandard.kInternational == value)
                return BrxUiStringResources.getString(BrxUiStringResources.EStrings.kStandard_PropInternationalDetailed);

            if ((int)BuildingBookStandard.kDeu == value)
                return BrxUiStringResources.getString(BrxUiStringResources.EStrings.kStandard_PropDeuDetailed);

            return null;
        }

        /// <summary>
        /// Convert internal standard string into internal standard as integer value
        /// </summary>
        /// <param name="value"> internal standard string </param>
        /// <returns></returns>
        public override int convertStringToStandard(string value)
        {
            if (null == value)
                return -1;

            // The match is against the localized display string, so a name saved under another UI
            // language will not be found.
            if (value == BrxUiStringResources.getString(BrxUiStringResources.EStrings.kStandard_PropInternational))
                return (int)BuildingBookStandard.kInternational;

            if (value == BrxUiStringResources.getString(BrxUiStringResources.EStrings.kStandard_PropDeu))
                return (int)BuildingBookStandard.kDeu;

            return -1;
        }


        /// <summary>
        /// Reset standard by current project into options data and for all insances managers
        /// </summary>
        /// <param name="standardNew"> standard selected into options data tab </param>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus resetStandardByProject(int standardNew)
        {
            // The base reset runs first, then the schedule parameters are reset to the same
            // standard.
            base.resetStandardByProject(standardNew);

            // reset schedule params
            BrxBuildingBookScheduleParametersManager.instance().resetStandardByProject(standardNew);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public override Jalranix.BrxEnums.ResultStatus createOptionsData()
        {
            // Base createOptionsData replaces mOptionsData, so the bitsets are backed up first and
            // copied back afterwards.
            BrxData.BrxBuildingBookOptionsData oldOptionsData = null;
            if (null != mOptionsData)
            {
                // backup data
                oldOptionsData = new BrxData.BrxBuildingBookOptionsData();
                // Context 4 is passed through to the base copyFrom unchanged.
                oldOptionsData.copyFrom(mOptionsData, 4);
            }

            // create new data reference
            base.createOptionsData();

            BrxData.BrxBuildingBookOptionsData newOptionsData = mOptionsData as BrxData.BrxBuildingBookOptionsData;

            if ((null != newOptionsData) && (null != oldOptionsData))
            {
                // copy to new data
                newOptionsData.copyFrom(oldOptionsData, 4);
                // The temporary backup is disposed only once its data has been copied. If the new
                // data is not of this type, the backup is not disposed.
                oldOptionsData.Dispose();
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Collect previous version that includes options data.
        /// </summary>
        /// <param name="previousModuleVersion"> previous module version </param>
        /// <param name="culture"> previous culture </param>
        /// <param name="standard"> previous standard </param>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus detectPreviousVersion(ref Jalranix.BrxEnums.Modules previousModuleVersion, ref Jalranix.BrxEnums.Culture culture, ref int standard)
        {
            // Always reports no previous version, so nothing is migrated.
            return Jalranix.BrxEnums.ResultStatus.kNotFound;
        }

        /// <summary>
        /// Read options data from old migration
        /// </summary>
        /// <param name="previousModuleVersion"> previous detected module version </param>
        /// <returns></returns>
        protected override Jalranix.BrxEnums.ResultStatus readOptionsDataFromPreviousVersion(ref Jalranix.BrxEnums.Modules previousModuleVersion)
        {

            return base.readOptionsDataFromPreviousVersion(ref previousModuleVersion);

        }

        /// <summary>
        /// Init standard and culture; invoked by the dedicated Revit Module at Revit Execute when no options data has been detected
        /// </summary>
        /// <returns></returns>
        protected override Jalranix.BrxEnums.ResultStatus init()
        {
            // Always kNotApplicable, so standard and culture are not set here.
            return Jalranix.BrxEnums.ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// Import option data from previous migrations
        /// </summary>
        ///  <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus importData(Jalranix.BrxEnums.Modules previousModuleVersion)
        {
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public BrxBuildingBookOptionsData BuildingBookOptionsData
        {
            get 
            {
                BrxBuildingBookOptionsData pCastData = mOptionsData as BrxBuildingBookOptionsData;

            if (null == pCastData)
                return null;

            return pCastData;
            }
        }

        /// <summary>
        /// Instance accessor
        /// </summary>
        /// <returns>The singleton instance of BrxBuildingBookInternationalizationManager</returns>
        public static BrxBuildingBookInternationalizationManager instance()
        {
            // Created lazily without locking, so it must be reached from a single thread.
            if (null == mInstance)
            {
                mInstance = new BrxBuildingBookInternationalizationManager();
                if (null == mInstance)
                    return null;
            }

            return mInstance;
        }
    }
}
