/*
 * Holds surface subarea entries and runs two bulk operations over them: copying from another
 * array, and processing each entry. Copying from another array in a non-4 context rebuilds the
 * contents from clones and passes this array's parent face data down to every copy and to the
 * subareas inside each copy's component data. Set ParentData before such a copy, or the copies get
 * a null parent. When processing builds a surface map, each entry is registered in the map before
 * it is processed.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.RrxData
{
    public class RrxSurfaceSubareaDataArray : RrxArray
    {
        /// <summary>
        /// Face data given to each copied subarea as its parent; null after construction until
        /// ParentData is set.
        /// </summary>
        protected RrxFaceData mParentData;

        public RrxSurfaceSubareaDataArray(
            [MarshalAs(UnmanagedType.U1)] bool bSorted,
            [MarshalAs(UnmanagedType.U1)] bool bUniqueNames,
            int context) :
            base(bSorted, bUniqueNames, context)
        {
            // The flag stays false only if the body throws, so the finally block then disposes the
            // base before the exception leaves the constructor.
            bool flag = false;
            try
            {
                this.mParentData = null;
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        public RrxSurfaceSubareaDataArray()
        {
            bool flag = false;
            try
            {
                this.mParentData = null;
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        private void ReleaseManaged()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Managed cleanup runs first; the finally block makes sure base disposal happens even
            // if that cleanup throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        public override void copyFrom(object obj, int context)
        {
            int index;
            int num;
            int subareaIndex;
            // In context 4, obj is one subarea, and it is copied into every subarea entry already
            // here; the entry count stays the same. Any other kind of obj does nothing.
            if (context == 4)
            {
                RrxSurfaceSubareaData subarea = obj as RrxSurfaceSubareaData;
                if (subarea != null)
                {
                    for (index = 0; index <= this.size() - 1; ++index)
                    {
                        RrxSurfaceSubareaData at = this.getAt(index) as RrxSurfaceSubareaData;
                        if (at != null)
                            at.copyFrom(subarea, 4);
                    }
                }
            }
            else
            {
                RrxArray rrxArray = obj as RrxArray;
                if (rrxArray != null)
                {
                    // Existing entries are dropped only once obj is known to be an array; a
                    // non-array obj leaves this array untouched.
                    this.removeAll();
                    // A null parent is only logged; copying still goes on and gives the copies a
                    // null parent.
                    if (this.mParentData == null)
                        RrxUtil.dbgMessage("RrxSurfaceSubareaDataArray mParentData member is null!");
                    for (num = 0; num <= rrxArray.size() - 1; ++num)
                    {
                        RrxSurfaceSubareaData at = rrxArray.getAt(num) as RrxSurfaceSubareaData;
                        if (at != null)
                        {
                            // For example, a source array holding two subareas, one whose
                            // component data holds three subareas, gives two new entries here and
                            // reparents those three nested subareas. Source entries that are not
                            // subarea data are skipped.
                            RrxSurfaceSubareaData copy = at.clone() as RrxSurfaceSubareaData;
                            if (copy != null)
                            {
                                copy.copyFrom(at, context);
                                copy.ParentData = this.mParentData;
                                if (copy.ComponentData != null)
                                {
                                    // Subareas nested in the copy's component data get the same
                                    // parent as the copy.
                                    for (subareaIndex = 0; subareaIndex <= copy.ComponentData.Subareas.size() - 1; ++subareaIndex)
                                    {
                                        RrxSurfaceSubareaData componentSubarea = copy.ComponentData.Subareas.getAt(subareaIndex) as RrxSurfaceSubareaData;
                                        if (componentSubarea != null)
                                            componentSubarea.ParentData = this.mParentData;
                                    }
                                }
                                this.add(copy);
                            }
                        }
                    }
                }
            }
        }

        public ResultStatus process(ProcessType processType, object data)
        {
            // The kFail start value is returned when the array has no subarea entries.
            ResultStatus resultStatus = ResultStatus.kFail;
            RrxMap rrxMap = null;
            // A surface map run needs data to be an RrxMap; a subarea-sum request fails at once
            // without touching any entry.
            if (processType == ProcessType.kComputeSurfaceMap)
            {
                rrxMap = data as RrxMap;
                if (rrxMap == null)
                    return ResultStatus.kInvalidInput;
            }
            else if (processType == ProcessType.kSumSubarea)
                return ResultStatus.kFail;
            for (int index = 0; index <= this.size() - 1; ++index)
            {
                RrxSurfaceSubareaData at = this.getAt(index) as RrxSurfaceSubareaData;
                if (at != null)
                {
                    if (processType == ProcessType.kComputeSurfaceMap)
                        rrxMap.add(at, this);
                    // Each call overwrites the status, so the result is the status of the last
                    // subarea processed. Earlier failures do not stop the loop.
                    resultStatus = at.process(processType, data);
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Set this before copying from another array so the copies get a parent.
        /// </summary>
        public RrxFaceData ParentData
        {
            get
            {
                return this.mParentData;
            }
            set
            {
                this.mParentData = value;
            }
        }
    }
}
