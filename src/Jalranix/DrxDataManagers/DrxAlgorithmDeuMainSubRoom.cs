/*
 * Custom area calculation algorithm that decides, for one measured value at a time, whether a
 * sub-room, stair or niche value is ignored, using the options data that DrxManagerDeu returns.
 * init, run and end do nothing and return kOk. All the work is in process, which reads mdValue and
 * mSubRoomType from a DrxAlgorithmContextData and compares mdValue with a limit from the options
 * through DrxUtilDb.compare. It writes the outcome to mbIgnore, and the process type selects which
 * limit and option flag apply.
 */
using System;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxDataManagers.DrxDeu;

namespace Jalranix.DrxDataManagers
{
    public class DrxAlgorithmDeuMainSubRoom : DrxAlgorithmCustom
    {
        public DrxAlgorithmDeuMainSubRoom()
        {
        }

        private void destroy()
        {
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                try
                {
                    destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        public override ResultStatus init()
        {
            return ResultStatus.kOk;
        }

        public override ResultStatus run()
        {
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            return ResultStatus.kOk;
        }

        public override ResultStatus process(ProcessType processType, object data)
        {
            if (data == null)
                return ResultStatus.kInvalidInput;

            // kFail is what remains for a process type that has no branch here, or for data that
            // is not a DrxAlgorithmContextData.
            ResultStatus returnStatus = ResultStatus.kFail;

            // The options are fetched on every call, before the process type is checked; null
            // options give kInvalidInput for every process type.
            DrxDeuAreaCalculationOptionsData deuAreaCalculationOptionsData =
                DrxManagerDeu.instance().getDeuAreaCalculationOptionsData(null);

            if (deuAreaCalculationOptionsData == null)
                return ResultStatus.kInvalidInput;

            if (processType == ProcessType.kIgnoreSubRoomAreaMin)
            {
                DrxAlgorithmContextData algorithmContextData = data as DrxAlgorithmContextData;
                if (algorithmContextData != null)
                {
                    // Main areas are never ignored. Other sub-rooms at or below SubRoomAreaMin
                    // take the IgnoreSubRoomAreaMin flag: with a minimum of 1.0, a value of 0.8 or
                    // 1.0 is ignored only if the flag is set, while 1.2 is kept.
                    if (algorithmContextData.mSubRoomType == SubRoomType.kMainArea)
                        algorithmContextData.mbIgnore = false;
                    else
                        algorithmContextData.mbIgnore = DrxUtilDb.compare(algorithmContextData.mdValue, deuAreaCalculationOptionsData.SubRoomAreaMin) == CompareStatus.kEquals ||
                                                DrxUtilDb.compare(algorithmContextData.mdValue, deuAreaCalculationOptionsData.SubRoomAreaMin) == CompareStatus.kSmaller ?
                                                deuAreaCalculationOptionsData.IgnoreSubRoomAreaMin : false;

                    returnStatus = ResultStatus.kOk;
                }
            }
            else if (processType == ProcessType.kIgnoreSubRoomHeightMin)
            {
                DrxAlgorithmContextData algorithmContextData = data as DrxAlgorithmContextData;
                if (algorithmContextData != null)
                {
                    // When IgnoreSubRoomHeightMin is set, the configured SubRoomHeightMin is the
                    // limit; otherwise a fixed 1.5 metres, converted to feet length, replaces it.
                    // A value at or below the limit is ignored in either case.
                    CompareStatus cpr = DrxUtilDb.compare(algorithmContextData.mdValue, deuAreaCalculationOptionsData.SubRoomHeightMin);

                    if (!deuAreaCalculationOptionsData.IgnoreSubRoomHeightMin)
                        cpr = DrxUtilDb.compare(algorithmContextData.mdValue, DrxContext.currentContext().units().convertMeterToFeetLength(1.5));

                    algorithmContextData.mbIgnore = cpr == CompareStatus.kEquals || cpr == CompareStatus.kSmaller ? true : false;

                    returnStatus = ResultStatus.kOk;
                }
            }
            else if (processType == ProcessType.kRuledComputationHeightValue)
            {
                DrxAlgorithmContextData algorithmContextData = data as DrxAlgorithmContextData;
                if (algorithmContextData != null)
                {
                    // StairRiserNumber is compared as a double; a value at or below it takes the
                    // IgnoreStairRiserNumber flag, and a larger value is kept.
                    CompareStatus cpr = DrxUtilDb.compare(algorithmContextData.mdValue, (Double)deuAreaCalculationOptionsData.StairRiserNumber);

                    algorithmContextData.mbIgnore = cpr == CompareStatus.kEquals || cpr == CompareStatus.kSmaller ?
                        deuAreaCalculationOptionsData.IgnoreStairRiserNumber : false;

                    returnStatus = ResultStatus.kOk;
                }
            }
            else if (processType == ProcessType.kRuledComputationHeightValue)
            {
                DrxAlgorithmContextData algorithmContextData = data as DrxAlgorithmContextData;
                if (algorithmContextData != null)
                {
                    CompareStatus cpr = DrxUtilDb.compare(algorithmContextData.mdValue, (Double)deuAreaCalculationOptionsData.StairRiserNumber);

                    algorithmContextData.mbIgnore = cpr == CompareStatus.kSmaller && deuAreaCalculationOptionsData.IgnoreStairRiserNumber ?
                        true : false;

                    returnStatus = ResultStatus.kOk;
                }
            }
            else if (processType == ProcessType.kIncludeNichesGreater)
            {
                DrxAlgorithmContextData algorithmContextData = data as DrxAlgorithmContextData;
                if (algorithmContextData != null)
                {
                    // Niches at or below NichesHeightMin are ignored only when
                    // IncludeNichesGreater is set; taller niches, and any niche while the flag is
                    // off, are kept.
                    CompareStatus cpr = DrxUtilDb.compare(algorithmContextData.mdValue, deuAreaCalculationOptionsData.NichesHeightMin);

                    algorithmContextData.mbIgnore = (cpr == CompareStatus.kEquals || cpr == CompareStatus.kSmaller) && deuAreaCalculationOptionsData.IncludeNichesGreater ?
                        true : false;

                    returnStatus = ResultStatus.kOk;
                }
            }

            return returnStatus;
        }
    }
}
