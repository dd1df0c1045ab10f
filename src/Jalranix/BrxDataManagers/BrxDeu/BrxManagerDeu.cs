/*
 * Lazily created singleton implementing the German standard's custom manager hooks. createData
 * sizes options and quantity data to 202 fields. createAlgorithm maps standard algorithm numbers
 * to the cached wall or floor prototype, clones it, and links the clone to its standard algorithm
 * in both directions. getOptionData looks up option data by DeuComponents index, and several other
 * interface members return fixed statuses.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Jalranix.BrxEnums.BrxDeu;

namespace Jalranix.BrxDataManagers.BrxDeu
{
    public class BrxManagerDeu : BrxICustomManager, IDisposable
    {
        protected readonly BrxMap mAlgorithmMap = new BrxMap();
        /// <summary>
        /// Indexed by the integer value of DeuComponents in getOptionData. Both this array and
        /// mAlgorithmMap are released by Dispose(bool).
        /// </summary>
        protected readonly BrxArray mOptionsDataArray = new BrxArray();
        /// <summary>
        /// Created on the first instance() call and not cleared by any code here.
        /// </summary>
        private static BrxManagerDeu mInstance = null;

        public virtual ResultStatus registerProjectResourceHandler(BrxProjectResourceHandlerArray projectResourceHandlerArray)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// This, areProjectResourceCreated and readOptionsDataFromPreviousVersion return
        /// kInvalidInput whatever their arguments.
        /// </summary>
        public virtual ResultStatus purgeProjectResourceData(Modules module)
        {
            return ResultStatus.kInvalidInput;
        }

        public virtual ResultStatus areProjectResourceCreated([MarshalAs(UnmanagedType.U1)] bool bCheckForCurrentCulture, Culture culture)
        {
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// A type mismatch for a handled dataType returns kInvalidInput. Unhandled data types
        /// return kOk without touching data, and customData is never assigned.
        /// </summary>
        public virtual ResultStatus createData(BrxIData data, ref BrxCustomData customData, DataType dataType)
        {
            if ((dataType) == DataType.kBbiOptionsData)
            {
                BrxBuildingBookOptionsData buildingBookOptionsData = (object)data as BrxBuildingBookOptionsData;
                if (buildingBookOptionsData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                else
                {
                    buildingBookOptionsData.createFields(202);
                }
            }
            else
            {
                // Covers the wall, wall layer subarea, foundation slab, opening, window, door and
                // curtain wall data types, each of which must be a BrxQuantityData.
                if ((dataType) == DataType.kBbiWallData || (dataType) == DataType.kBbiWallLayerSubareaData ||
                    (dataType) == DataType.kBbiFoundationSlabData || (dataType) == DataType.kBbiFoundationSlabData ||
                    (dataType) == DataType.kBbiOpenings || (dataType) == DataType.kBbiOpenings ||
                    (dataType) == DataType.kBbiWindows || (dataType) == DataType.kBbiDoors ||
                    (dataType) == DataType.kBbiCurtainWallData || (dataType) == DataType.kBbiCurtainWallData)
                {
                    BrxQuantityData quantityData = (object)data as BrxQuantityData;
                    if (quantityData == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    else
                    {
                        quantityData.createFields(202);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// For example, algorithmType 15 maps to kBbiDeuFloor and 1 maps to kBbiDeuWall. Any other
        /// number returns kOk with algorithm left as passed in.
        /// </summary>
        public virtual ResultStatus createAlgorithm(BrxAlgorithmStandard standardAlgorithm, ref BrxAlgorithmCustom algorithm, int algorithmType)
        {
            BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
            if (cacheAlgorithmData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            AlgorithmType innerAlgorithmType;
            if ((algorithmType) == 1)
            {
                innerAlgorithmType = AlgorithmType.kBbiDeuWall;
            }
            else if ((algorithmType) == 14 || (algorithmType) == 15 || (algorithmType) == 21 || (algorithmType) == 22)
            {
                innerAlgorithmType = AlgorithmType.kBbiDeuFloor;
            }
            else
            {
                return ResultStatus.kOk;
            }

            // Cleared so that a cache miss, or a prototype that is not a BrxAlgorithmCustom, ends
            // in the kInvalidInput check below.
            algorithm = null;
            BrxAlgorithm algoDeu = cacheAlgorithmData.getAlgorithm(innerAlgorithmType);
            if (algoDeu != null)
            {
                algorithm = algoDeu.createNew(NewDataType.kNewInstance) as BrxAlgorithmCustom;
            }
            // Checked only after the clone is made, so algorithm may already hold the new instance
            // when this returns kInvalidInput.
            if (standardAlgorithm == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (algorithm == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Links the clone and the standard algorithm to each other, so the standard's custom
            // array holds the clone that was just created.
            algorithm.AlgorithmStandard = standardAlgorithm;
            standardAlgorithm.AlgorithmCustomArray.addAlgorithm(algorithm);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus checkCustomDataDependencies()
        {
            return ResultStatus.kOk;
        }

        public virtual void reset()
        {
        }

        public virtual ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion)
        {
            return ResultStatus.kInvalidInput;
        }

        public BrxCustomData getOptionData(DeuComponents type)
        {
            // The range check is inclusive from unknown to buildingBook. Indexes outside it, and
            // entries that are not BrxCustomData, give null.
            if ((type >= DeuComponents.unknown) && (type <= DeuComponents.buildingBook))
            {
                BrxCustomData customData = (object)mOptionsDataArray.getAt((int)type) as BrxCustomData;
                if (customData == null)
                {
                    return null;
                }

                return customData;
            }

            return null;
        }

        /// <summary>
        /// Only the opening and closing markers of the German standard section are written, with
        /// nothing between them.
        /// </summary>
        public void writeSettingsToJournalFile()
        {
            BrxJournal.writeText("<German Standard");
            BrxBuildingBookOptionsData buildingBookOptionsData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
            BrxJournal.writeText(">");
        }

        public ResultStatus getCustomDataParameter(BrxStandardData standardData, DeuParameters param, ref object value)
        {
            // Only validates standardData. value is left unchanged and param is not read.
            return standardData != null ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        public static BrxManagerDeu instance()
        {
            if (mInstance == null)
            {
                mInstance = new BrxManagerDeu();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }

        /// <summary>
        /// The finally block ensures the algorithm map is disposed even if disposing the options
        /// array throws. With disposing false, nothing is released.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ((IDisposable)mOptionsDataArray).Dispose();
                }
                finally
                {
                    ((IDisposable)mAlgorithmMap).Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
