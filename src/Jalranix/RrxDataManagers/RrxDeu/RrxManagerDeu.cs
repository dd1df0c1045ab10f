/*
 * Keeps the German VOB data for one process behind a lazily created instance. It creates VOB
 * option data and per-subarea VOB data on request. It attaches default VOB data to the default
 * wall and floor/slab subareas. It looks up algorithms and option data, and writes the wall and
 * floor opening options to the journal. Two copy flags stay set until reset clears them.
 * Project-resource calls forward to the room quantity calculation manager.
 */
using System;

namespace Jalranix.RrxDataManagers.RrxDeu
{
    using Jalranix.RrxData;
    using Jalranix.RrxData.RrxDeu;
    using Jalranix.RrxDiagnosis;
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;


    public class RrxManagerDeu : RrxICustomManager, RrxIProjectResourceHandler, IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxManagerDeu()
        {
            mAlgorithmMap = new RrxMap();
            mOptionsDataArray = new RrxArray();
        }

        private static RrxManagerDeu mInstance = null;
        /// <summary>
        /// Algorithms keyed by their integer type; getAlgorithm reads it.
        /// </summary>
        protected readonly RrxMap mAlgorithmMap;
        /// <summary>
        /// Option data indexed by DeuComponents value; getOptionData checks it before falling back
        /// to the calculation options.
        /// </summary>
        protected readonly RrxArray mOptionsDataArray;
        /// <summary>
        /// Set only through CopyVobForWallArea and cleared by reset.
        /// </summary>
        private bool mbCopyVobForWallArea = false;
        private bool mbCopyVobForFloorSlabArea = false;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The nested try/finally blocks ensure the algorithm map is disposed even if
                    // disposing the options array throws. A call with disposing false releases
                    // nothing.
                    try
                    {
                        this.mOptionsDataArray.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            this.mAlgorithmMap.Dispose();
                        }
                        finally
                        {
                        }
                    }
                }
            }
        }

        public virtual ResultStatus resetProjectResource()
        {
            // Forwards the reset and reports kOk regardless of what the calculation manager does.
            RrxRoomQuantityCalculationManager.instance().resetProjectResource();

            return ResultStatus.kOk;
        }

        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            // The culture is passed straight to the calculation manager; the status is always kOk.
            RrxRoomQuantityCalculationManager.instance().setCultureToProjectResource(culture);

            return ResultStatus.kOk;
        }

        public virtual ResultStatus createData(RrxStandardData standardData, ref RrxCustomData data, int dataType)
        {
            // Type 0 adds a pair of option entries, wall as Type 0 and floor as Type 1. Types 2
            // and 3 add one VOB data entry for wall or floor with the VOB calculation switched on.
            // Any other value, including 1, returns kInvalidInput without touching standardData.
            switch (dataType)
            {
                case 0:
                    RrxOptionDeuVOBData wallOptionData = new RrxOptionDeuVOBData();
                    // A null standardData fails before anything is appended, so a failure never
                    // leaves only one entry of the pair behind.
                    if (standardData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    if (wallOptionData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    wallOptionData.Type = 0;
                    wallOptionData.ParentStandardData = standardData;
                    standardData.CustomDataArray.add(wallOptionData);
                    RrxOptionDeuVOBData floorOptionData = new RrxOptionDeuVOBData();
                    if (floorOptionData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    floorOptionData.Type = 1;
                    floorOptionData.ParentStandardData = standardData;
                    standardData.CustomDataArray.add(floorOptionData);
                    break;

                case 2:
                    RrxDeuVOBData wallVobData = new RrxDeuVOBData();
                    if (standardData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    if (wallVobData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    wallVobData.Type = 0;
                    wallVobData.CalculationVOB = YesNo.kYes;
                    wallVobData.ParentStandardData = standardData;
                    standardData.CustomDataArray.add(wallVobData);
                    break;

                case 3:
                    RrxDeuVOBData floorVobData = new RrxDeuVOBData();
                    if (standardData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    if (floorVobData == null)
                    {
                        return ResultStatus.kFail;
                    }
                    floorVobData.Type = 1;
                    floorVobData.CalculationVOB = YesNo.kYes;
                    floorVobData.ParentStandardData = standardData;
                    standardData.CustomDataArray.add(floorVobData);
                    break;

                default:
                    return ResultStatus.kInvalidInput;
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus checkCustomDataDependencies()
        {
            // Adds the shared default VOB data only when a default subarea has no custom data yet,
            // so repeated calls do not add duplicates.
            if (RrxWallSurfaceSubareaData.mDefaultData.CustomDataArray.size() == 0)
            {
                RrxWallSurfaceSubareaData.mDefaultData.CustomDataArray.add(RrxDeuVOBData.mDefaultData);
            }
            if (RrxFloorSlabSurfaceSubareaData.mDefaultData.CustomDataArray.size() == 0)
            {
                RrxFloorSlabSurfaceSubareaData.mDefaultData.CustomDataArray.add(RrxDeuVOBData.mDefaultData);
            }
            return ResultStatus.kOk;
        }

        public virtual void reset()
        {
            this.mbCopyVobForWallArea = false;
            this.mbCopyVobForFloorSlabArea = false;
        }

        public RrxAlgorithmDeuVOB getAlgorithm(int type)
        {
            this.mAlgorithmMap.size();
            // Returns null both when no algorithm is stored for the type and when the stored
            // object is not a RrxAlgorithmDeuVOB.
            RrxAlgorithmDeuVOB algorithm = this.mAlgorithmMap.get(type) as RrxAlgorithmDeuVOB;
            if (algorithm == null)
            {
                return null;
            }
            return algorithm;
        }

        public RrxCustomData getOptionData(DeuComponents type)
        {
            // Only component values 0 to 4 are looked up; anything outside that range returns
            // null.
            if (((int) type >= 0) && ((int) type < 5))
            {
                RrxCustomData data = this.mOptionsDataArray.getAt((int) type) as RrxCustomData;
                if (data == null)
                {
                    // When the local array holds nothing at that index, the calculation options
                    // are searched by type instead. The result is not stored, so each call repeats
                    // the search.
                    RrxStandardData calculationOptions = RrxRoomQuantityCalculationManager.instance().CalculationOptions;
                    if (calculationOptions == null)
                    {
                        return null;
                    }
                    data = calculationOptions.getCustomData(null, (int) type);
                    if (data == null)
                    {
                        return null;
                    }
                }
                return data;
            }
            return null;
        }

        public void writeSettingsToJournalFile()
        {
            string floorIgnoreText;
            string wallIgnoreText;
            // The settings block opens with a line starting with "<" and closes with ">". A
            // section for wall or floor openings appears only when its option data is found.
            RrxLogManager.instance().WriteLine("<VOB Standard (Germany)");
            RrxOptionDeuVOBData optionData = this.getOptionData(DeuComponents.kWallOpenings) as RrxOptionDeuVOBData;
            if (optionData != null)
            {
                // Any value other than kYes is logged as "false".
                if (optionData.IgnoreOpenings == YesNo.kYes)
                {
                    wallIgnoreText = "true";
                }
                else
                {
                    wallIgnoreText = "false";
                }
                RrxLogManager.instance().WriteLine("Ignore wall openings: " + wallIgnoreText);
                RrxLogManager.instance().WriteLine("Wall openings min area: " + optionData.MinArea);
            }
            RrxOptionDeuVOBData floorOptionData = this.getOptionData(DeuComponents.kFloorOpenings) as RrxOptionDeuVOBData;
            if (floorOptionData != null)
            {
                if (floorOptionData.IgnoreOpenings == YesNo.kYes)
                {
                    floorIgnoreText = "true";
                }
                else
                {
                    floorIgnoreText = "false";
                }
                RrxLogManager.instance().WriteLine("Ignore floor openings: " + floorIgnoreText);
                RrxLogManager.instance().WriteLine("Floor openings min area: " + floorOptionData.MinArea);
            }
            RrxLogManager.instance().WriteLine(">");
        }

        public bool CopyVobForWallArea
        {
            // The bool is marshalled as a single byte for interop callers; the same applies to the
            // setter and to CopyVobForFloorSlabArea.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbCopyVobForWallArea;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbCopyVobForWallArea = value;
            }
        }

        public bool CopyVobForFloorSlabArea
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbCopyVobForFloorSlabArea;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbCopyVobForFloorSlabArea = value;
            }
        }

        public static RrxManagerDeu instance()
        {
            // The instance is not thread-guarded. The two default data objects are registered with
            // the cache manager only when the instance is first created.
            if (mInstance == null)
            {
                mInstance = new RrxManagerDeu();
                if (mInstance == null)
                {
                    return null;
                }
                RrxCacheManager.instance().registerObject(RrxDeuVOBData.mDefaultData);
                RrxCacheManager.instance().registerObject(RrxOptionDeuVOBData.mDefaultData);
            }
            return mInstance;
        }

        public void Dispose()
        {
            // Releases the containers and suppresses finalization, so the disposal path with
            // disposing set to false is not reached for this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
