/*
 * Registers the building-book options quantity record. When asked, it reports its registration
 * priority. It puts a complete instance into the cache under its data type and passes that type to
 * the internationalization manager. It then registers a quantity configuration for the type and
 * gives that configuration eight wall and floor fields, ignore-by-area and ignore-by-volume, under
 * the international standard. getDataType supplies the key that every one of these registration
 * steps uses.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
    /// <summary>
    /// The fixed GUID gives the type a stable identity for COM interop.
    /// </summary>
    [Guid("181D8AEB-1A9E-4FD7-B677-0371628FDE9F")]
    public class BrxBuildingBookOptionsQuantityData : BrxQuantityData
    {
        public BrxBuildingBookOptionsQuantityData()
        {
        }

        /// <summary>
        /// Returns a fresh, empty instance whatever newDataType asks for; registerData uses it to
        /// produce the instance that goes into the cache.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            return new BrxBuildingBookOptionsQuantityData();
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null)
            {
                // The priority is set only on a priority query; the registration below still runs
                // on every call, including one with a null context.
                if(registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            }

            DataType eDataType = getDataType();
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData configuration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

            BrxCacheManager.registerObject(
                eDataType,
                this.createNew(NewDataType.kNewCompleteData));

            if (registerContextData != null)
            {
							if (registerContextData.InternationalizationManager != null)
								registerContextData.InternationalizationManager.registerQuantityData(eDataType);
            }
            
            // The configuration is handed to the manager before its fields are added below.
            Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().registerQuantityData(eDataType, configuration);

            if (configuration != null)
            {
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsWallIgnoreByAreaEnabled);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsWallIgnoreByAreaMaxValue);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsWallIgnoreByVolumeEnabled);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsWallIgnoreByVolumeMaxValue);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsFloorIgnoreByAreaEnabled);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsFloorIgnoreByAreaMaxValue);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsFloorIgnoreByVolumeEnabled);
							configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiDeuOptionsFloorIgnoreByVolumeMaxValue);
            }
        }

        public override DataType getDataType()
        {
            return DataType.kBbiOptionsQuantityData;
        }
    }
}
