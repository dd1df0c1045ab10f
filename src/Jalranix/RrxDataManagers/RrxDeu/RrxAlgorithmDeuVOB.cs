/*
 * Adds VOB custom data to the wall or floor/slab surfaces of every selected room in the current
 * calculation style. The algorithm's mnType chooses the surfaces, and getOptionsData finds the
 * options entry whose Type matches it. run walks rooms, then surfaces, then faces, then subareas,
 * recursing into component faces. For each subarea it takes a custom-data object, computes its VOB
 * values with those options and appends it to the subarea. init and end only forward to the base
 * class.
 */
namespace Jalranix.RrxDataManagers.RrxDeu
{
    using Jalranix.RrxData;
    using Jalranix.RrxData.RrxDeu;
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using System;
    using System.Collections;
    using System.Runtime.ExceptionServices;

    public class RrxAlgorithmDeuVOB : RrxAlgorithmCustom
    {
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The try is empty, so the finally only guarantees that base disposal runs on the
                // managed path.
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        public override ResultStatus init()
        {
            // The base result is discarded, so init reports kOk whatever the base returns.
            base.init();
            return ResultStatus.kOk;
        }

        public override ResultStatus run()
        {
            int faceIndex;
            RrxSurfaceData surfaceData;
            RrxFaceData faceData;
            // Seeds the returned status, so a run that reaches no faces returns the base result.
            ResultStatus resultStatus = base.run();
            RrxRoomQuantityCalculationStyle currentRoomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
            if (currentRoomQuantityCalculationStyle == null)
            {
                return ResultStatus.kFail;
            }
            IEnumerator enumerator = currentRoomQuantityCalculationStyle.Selection.RoomSelection.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    RrxArray surfaces;
                    // Selection entries that are not Room instances are skipped rather than
                    // failing the run.
                    Room room = enumerator.Current as Room;
                    if (room == null)
                    {
                        continue;
                    }
                    RrxRoomQuantityData roomQuantityData = currentRoomQuantityCalculationStyle.getRoomQuantityData(room, true);
                    if (roomQuantityData == null)
                    {
                        continue;
                    }
                    // Type 0 takes wall surfaces and type 1 floor-type surfaces; any other type
                    // leaves surfaces null, so every room is skipped and nothing is changed.
                    switch (this.mnType)
                    {
                        case 0:
                            surfaces = roomQuantityData.WallSurfaces;
                            break;

                        case 1:
                            // With standard Id 3, type 1 works on slab surfaces instead of floor
                            // surfaces.
                            if (this.AlgorithmStandard.Id == 3)
                            {
                                surfaces = roomQuantityData.SlabSurfaces;
                            }
                            else
                            {
                                surfaces = roomQuantityData.FloorSurfaces;
                            }
                            break;

                        default:
                            surfaces = null;
                            break;
                    }
                    if (surfaces == null)
                    {
                        continue;
                    }
                    int nIndex = 0;
                    int surfaceCount = surfaces.size();
                    while (nIndex < surfaceCount)
                    {
                        surfaceData = surfaces.getAt(nIndex) as RrxSurfaceData;
                        faceIndex = 0;
                        int faceCount = surfaceData.FaceArray.size();
                        while (faceIndex < faceCount)
                        {
                            faceData = surfaceData.FaceArray.getAt(faceIndex) as RrxFaceData;
                            // Overwritten for every face, so the method returns the status of the
                            // last face processed, not a combined result.
                            resultStatus = this.setVOBOnSurfaceData(faceData);
                            faceIndex++;
                        }
                        nIndex++;
                    }
                }
            }
            finally
            {
                // Disposes the enumerator if it supports it, the same cleanup a foreach loop
                // performs.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return resultStatus;
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        public override RrxCustomData getOptionsData()
        {
            int index;
            // mOptionsData caches the match, so the options array is searched at most once per
            // successful lookup.
            RrxCustomData standardOptionsData = this.mOptionsData;
            if (standardOptionsData == null)
            {
                RrxOptionDeuVOBData optionData;
                RrxStandardData calculationOptions = RrxRoomQuantityCalculationManager.instance().CalculationOptions;
                if (calculationOptions == null)
                {
                    return null;
                }
                for (index = 0; index < calculationOptions.CustomDataArray.size(); index++)
                {
                    optionData = calculationOptions.CustomDataArray.getAt(index) as RrxOptionDeuVOBData;
                    // Takes the first option entry whose Type equals mnType; createData stores
                    // wall options as Type 0 and floor options as Type 1, matching the two handled
                    // algorithm types.
                    if ((optionData != null) && (optionData.Type == this.mnType))
                    {
                        this.mOptionsData = optionData;
                        break;
                    }
                }
                standardOptionsData = this.mOptionsData;
                // When nothing matches, the cache stays null and the next call searches again.
                if (standardOptionsData == null)
                {
                    return null;
                }
            }
            return standardOptionsData;
        }

        protected ResultStatus setVOBOnSurfaceSubareaData(RrxSurfaceSubareaData surfaceSubareaData)
        {
            if (surfaceSubareaData == null)
            {
                return ResultStatus.kFail;
            }
            // Fails when the subarea has no custom data for this type, or when that data is not
            // VOB data; in either case nothing is appended.
            RrxDeuVOBData data = surfaceSubareaData.getCustomData(null, this.mnType) as RrxDeuVOBData;
            if (data == null)
            {
                return ResultStatus.kFail;
            }
            data.Type = this.mnType;
            data.ParentStandardData = surfaceSubareaData;
            // The options may be null here if none matched mnType; they are passed on unchanged.
            data.setCalculationVOB(surfaceSubareaData, getOptionsData() as RrxOptionDeuVOBData);
            // Appended after the calculation, so the subarea's custom data grows by one entry per
            // successful call.
            surfaceSubareaData.CustomDataArray.add(data);
            return ResultStatus.kOk;
        }

        protected ResultStatus setVOBOnSurfaceData(RrxFaceData surfaceData)
        {
            if (surfaceData == null)
            {
                return ResultStatus.kFail;
            }
            for (int i = 0; i < surfaceData.Subareas.size(); i++)
            {
                RrxSurfaceSubareaData surfaceSubareaData = surfaceData.Subareas.getAt(i) as RrxSurfaceSubareaData;
                // The subarea's status is ignored; a failing subarea does not stop the loop or
                // change the returned kOk.
                setVOBOnSurfaceSubareaData(surfaceSubareaData);
                if (surfaceSubareaData.ComponentData != null)
                {
                    // Recurses into the component face so its subareas receive the same treatment
                    // at every nesting level.
                    setVOBOnSurfaceData(surfaceSubareaData.ComponentData);
                }
            }
            return ResultStatus.kOk;
        }
    }
}
