/*
 * Adds a door step to the building-book window, door and opening calculation. registerData either
 * gives a context algorithm priority or registers a new instance in the algorithm cache under the
 * door algorithm type. When run, the algorithm reads the door ids from the current calculation
 * context and passes them to the WDO calculation manager, which builds door data records. It fills
 * each record's DIN field from its door's facing and hand orientations. init declares one step,
 * and the run advances it with makeStep.
 */
namespace Jalranix.BrxDataManagers
{
    using Jalranix.BrxData;
    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;

    public class BrxAlgorithmBuildingBookWDODoor : BrxAlgorithmStandard
    {
        public BrxAlgorithmBuildingBookWDODoor()
        {
        }

        private void releaseResources()
        {
        }

        public override object createNew(NewDataType newDataType)
        {
            // Ignores newDataType and returns a separate instance for each call.
            return new BrxAlgorithmBuildingBookWDODoor();
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A type 0 context only gets the algorithm priority. Any other context, including
            // null, registers a new instance, but only when the cache holds algorithm data.
            if (registerContextData != null && registerContextData.Type == 0)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
            else
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData != null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiWDODoor, new BrxAlgorithmBuildingBookWDODoor());
                }
            }
        }

        public override ResultStatus init()
        {
            // Matches the single makeStep call made at the end of runAlgorithmStandard.
            mStepNumber = 1;
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The calculation's doors, each with its opening's measures and its DIN side.
        /// </summary>
        public override ResultStatus runAlgorithmStandard()
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookWDODoor::runAlgorithmStandard");
            BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            // With no context there are no door ids, so nothing is computed and no step is made.
            if (contextData == null)
            {
                return ResultStatus.kNotFound;
            }
            // The callback gets a record with its door and stores the DIN side as its integer enum
            // value in the kDIN field.
            ResultStatus status = BrxWDOCalculationManager.instance().computeWindowsDoors(contextData.DoorIds, EElementCategory.kDoors, BrxWDODoorData.createInstance,
                (data, door) => data.setFieldValue((int)BrxWDODoorData.EFields.kDIN, (int)computeDoorDINLeftRight(door)));
            // The step is made even when computeWindowsDoors fails, and its status is returned
            // unchanged.
            base.makeStep();
            return status;
        }

        protected WDODoorDIN computeDoorDINLeftRight(FamilyInstance door)
        {
            if (door == null)
            {
                return WDODoorDIN.kInvalid;
            }
            WDODoorDIN none = WDODoorDIN.kInvalid;
            // Only X and Y are kept, so the side is judged in plan.
            UV facing = new UV(door.FacingOrientation.X, door.FacingOrientation.Y);
            UV hand = new UV(door.HandOrientation.X, door.HandOrientation.Y);
            double angle = facing.AngleTo(hand);
            // The angle turns counter-clockwise from the facing to the hand: a hand a quarter turn
            // left of the facing (pi/2, as a mirrored door has it) returns LEFT, one right of it
            // (3pi/2) RIGHT; a facing of (0,1) and a hand of (0,-1) give pi, which returns NONE.
            CompareStatus side = BrxUtilDb.compare(angle, 3.1415926535897931);
            return ((side == CompareStatus.kEquals) ? none : ((side == CompareStatus.kSmaller) ? WDODoorDIN.kLeft : WDODoorDIN.kRight));
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finally block disposes the base class even if releaseResources throws.
            if (disposing)
            {
                try
                {
                    this.releaseResources();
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
    }
}
