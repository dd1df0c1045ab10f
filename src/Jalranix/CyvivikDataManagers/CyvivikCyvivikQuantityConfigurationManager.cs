/*
 * Collects data-registration objects for each module and stores up to 50 quantity configurations
 * indexed by DataType. collectRegisterDataForModule builds the objects by reflection from a
 * module's types. registerData, called from the application manager's one-time registration, runs
 * those objects in priority rounds and then calls checkQuantityData on every stored configuration.
 * registerQuantityData fills the slots and getQuantityConfigurationData reads them.
 */
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using System;
using Jalranix.CyvivikData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.CyvivikDataManagers
{
    public class CyvivikCyvivikQuantityConfigurationManager
    {
        /// <summary>
        /// Filled with 50 nulls by the constructor and never grown, so valid DataType values run
        /// from 0 to 49.
        /// </summary>
        protected readonly System.Collections.Generic.List<CyvivikQuantityConfigurationData> mDataTypeArray = new System.Collections.Generic.List<CyvivikQuantityConfigurationData>();
        /// <summary>
        /// One entry per module; each list built by collectRegisterDataForModule holds a single
        /// array.
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<Modules, System.Collections.Generic.List<BrxRegisterDataArray>> mRegisterDataArrayArray = new System.Collections.Generic.Dictionary<Modules, System.Collections.Generic.List<BrxRegisterDataArray>>();
        public CyvivikCyvivikQuantityConfigurationManager()
        {
            for (int i = 50; i > 0; i--) { mDataTypeArray.Add(null); }
        }
        private static CyvivikCyvivikQuantityConfigurationManager mInstance = null;
        public static CyvivikCyvivikQuantityConfigurationManager instance()
        {
            if (null == mInstance)
            {
                mInstance = new CyvivikCyvivikQuantityConfigurationManager();

                if (null == mInstance)
                {
                    return null;
                }
            }

            return mInstance;
        }
        /// <summary>
        /// An out-of-range DataType or null data is ignored without any error. An existing entry is
        /// replaced, and the new object's DataType is set to its slot. For example, DataType 3
        /// fills slot 3, while 50 or a negative value changes nothing.
        /// </summary>
        public void registerQuantityData(DataType dataType, CyvivikQuantityConfigurationData quantityConfigurationData)
        {
            if (0 <= dataType && dataType < (DataType)mDataTypeArray.Count && null != quantityConfigurationData)
            {
                CyvivikQuantityConfigurationData existingData = mDataTypeArray[(int)dataType];
                mDataTypeArray[(int)dataType] = quantityConfigurationData;
                quantityConfigurationData.DataType = dataType;
            }
        }

        /// <summary>
        /// Returns null both for an out-of-range DataType and for an empty slot.
        /// </summary>
        public CyvivikQuantityConfigurationData getQuantityConfigurationData(DataType dataType)
        {
            if (0 <= dataType && dataType < (DataType)mDataTypeArray.Count)
            {
                return mDataTypeArray[(int)dataType];
            }
            return null;
        }

        /// <summary>
        /// Registers the collected data of every module, in priority order: each object is first
        /// asked its registration priority, then registered in the round of that priority. The
        /// quantity data is checked afterwards.
        /// </summary>
        public ResultStatus registerData()
        {
            // In every round each object is asked for its priority with a fresh context, and it is
            // registered only in the round whose priority matches its answer. For example, with
            // three priorities an object reporting the second one is asked three times and
            // registered once, in round two. An object reporting a value outside kSubelementData
            // up to kSize is never registered.
            for (BrxRegisterContextData.EPriority priority = BrxRegisterContextData.EPriority.kSubelementData; priority < BrxRegisterContextData.EPriority.kSize; priority++)
            {
                foreach (System.Collections.Generic.KeyValuePair<Modules, System.Collections.Generic.List<BrxRegisterDataArray>> moduleData in mRegisterDataArrayArray)
                {
                    // When no application is registered for the module, the context carries a null
                    // internationalization manager.
                    BrxExternalApplication application = Jalranix.CyvivikApplication.CyvivikApplicationManager.instance()[moduleData.Key];
                    BrxInternationalizationManager internationalization = (null != application) ? application.getInternationalizationManager() : null;

                    foreach (BrxRegisterDataArray regArray in moduleData.Value)
                    {
                        foreach (BrxIRegisterData regData in regArray)
                        {
                            BrxRegisterContextData context = new BrxRegisterContextData();
                            context.InternationalizationManager = internationalization;
                            context.Type = BrxRegisterContextData.EType.kGetRegistrationPriority;
                            regData.registerData(context);
                            if (context.Priority != priority)
                            {
                                continue;
                            }
                            context.Type = BrxRegisterContextData.EType.kRegisterData;
                            regData.registerData(context);
                        }
                    }
                }
            }

            // Quantity data is checked only after all priority rounds have finished.
            checkQuantityData();

            return ResultStatus.kOk;
        }

        public void checkQuantityData()
        {
            for (int index = 0; index < mDataTypeArray.Count; index++)
            {
                CyvivikQuantityConfigurationData quantityConfigurationData = mDataTypeArray[index];
                if (null != quantityConfigurationData)
                {
                    quantityConfigurationData.checkQuantityData();
                }
            }
        }

        /// <summary>
        /// Creates one instance of every given type that implements BrxIRegisterData, calling
        /// its parameterless constructor (public or not).
        /// </summary>
        public ResultStatus collectRegisterDataForModule(Modules module, System.Type[] types)
        {
            // GetInterface matches the interface by its simple name. A type implementing a
            // different interface with the same name passes this test, but the as cast then gives
            // null and the object is skipped.
            string searchClass = typeof(BrxIRegisterData).Name;

            BrxRegisterDataArray regArray = new BrxRegisterDataArray();

            System.Collections.Generic.List<BrxRegisterDataArray> regArrays = new System.Collections.Generic.List<BrxRegisterDataArray>();

            if (null == types)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == regArray)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == regArrays)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == searchClass)
            {
                return ResultStatus.kInvalidInput;
            }

            for (int j = 0; j < types.Length; j++)
            {
                System.Type type = types[j];

                if (null != type && null != type.GetInterface(searchClass))
                {
                    // CreateInstance with no arguments calls the parameterless constructor. If a
                    // type has none, the call throws and nothing is stored for the module.
                    BrxIRegisterData regData = type.InvokeMember(null, System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.CreateInstance, null, null, null) as BrxIRegisterData;
                    if (null != regData)
                    {
                        regArray.Add(regData);
                    }
                }
            }

            regArrays.Add(regArray);

            // Dictionary.Add throws if the module was already collected, so each module can be
            // collected only once.
            mRegisterDataArrayArray.Add(module, regArrays);

            return ResultStatus.kOk;
        }
    }
}
