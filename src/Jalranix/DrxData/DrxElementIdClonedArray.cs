/*
 * Collects DrxElementIdCloned pairs in a DrxArray and remaps ids from their initial value to their
 * new one. Pairs are usually recorded first with addElementInitial and completed with
 * setElementNew, or added whole with addElementInitialAndNew. Lookups by initial id go through the
 * base get. getElementNewReferences translates a pair's recorded references into new ids, and the
 * getElementNew overloads rewrite a caller's array in place.
 */
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxData
{
    public class DrxElementIdClonedArray : DrxArray
    {
        private void disposeManaged()
        {
        }

        /// <summary>
        /// Records a copy of the initial id value plus optional references; the new id stays empty
        /// until setElementNew.
        /// </summary>
        public ResultStatus addElementInitial(DrxElementId elemIdInitial, DrxElementIdArray elemIdInitialReferences)
        {
            if(elemIdInitial == null)
                return ResultStatus.kNullReference;

            var newElement = new DrxElementIdCloned();
            if (newElement == null)
                return ResultStatus.kNullReference;

            newElement.InitialId.setElement(elemIdInitial);
            if (elemIdInitialReferences != null)
            {
                newElement.InitialIdReferences.add(elemIdInitialReferences);
            }

            return add(newElement);   
        }

        /// <summary>
        /// Sets new element id for an existing initial element id
        /// </summary>
        public ResultStatus setElementNew(DrxElementId elemIdInitial, DrxElementId elemIdNew)
        {
            if(elemIdInitial == null)
                return ResultStatus.kNullReference;

            // Returns kNullReference when no pair matches this initial id.
            DrxElementIdCloned elemIdNewPair = this.get(elemIdInitial) as DrxElementIdCloned;
            if (elemIdNewPair == null)
                return ResultStatus.kNullReference;

            // A null elemIdNew leaves the pair unchanged, yet kOk is still returned because
            // setElement ignores null.
            elemIdNewPair.NewId.setElement(elemIdNew);
            return ResultStatus.kOk;
        }

        public ResultStatus addElementInitialAndNew(DrxElementId elemIdInitial, DrxElementId elemIdNew)
        {
            if(elemIdInitial == null)
                return ResultStatus.kNullReference;
            if(elemIdNew == null)
                return ResultStatus.kNullReference;

            var newElement = new DrxElementIdCloned();
            if (newElement == null)
                return ResultStatus.kNullReference;

            newElement.InitialId.setElement(elemIdInitial);
            newElement.NewId.setElement(elemIdNew);

            return add(newElement);   
        }

        /// <summary>
        /// The pair is found by initial id when one is given, otherwise by new id. Each of its
        /// references that has a pair of its own contributes that pair's new id, appended to
        /// elemIdNewReferences rather than replacing its contents.
        /// </summary>
        public ResultStatus getElementNewReferences(DrxElementId elemIdInitial, DrxElementId elemIdNew, DrxElementIdArray elemIdNewReferences)
        {
            DrxElementIdCloned elemIdNewPair = null;
            if (elemIdNewReferences == null)
                return ResultStatus.kNullReference;

            if (elemIdInitial != null)
            {
                elemIdNewPair = this.get(elemIdInitial) as DrxElementIdCloned;
            }
            else if (elemIdNew != null)
            {
                // Searches from the end, so when several pairs share a new id the last one added
                // wins.
                for (int i = this.size() - 1; i >= 0; i--)
                {
                    DrxElementIdCloned obj = this.getAt(i) as DrxElementIdCloned;
                    if (obj != null && obj.NewId.CompareTo(elemIdNew) == 0)
                    {
                        elemIdNewPair = obj;
                        break;
                    }
                }
            }

            if (elemIdNewPair == null)
                return ResultStatus.kNullReference;


            // References are visited last to first, so the output lists them in reverse order;
            // references with no pair are skipped.
            for (int i = elemIdNewPair.InitialIdReferences.Size - 1; i >= 0; i--)
            {
                DrxElementIdCloned obj = this.get(elemIdNewPair.InitialIdReferences[i]) as DrxElementIdCloned;
                if (obj != null)
                {
                    elemIdNewReferences.add(obj.NewId.ElementId);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Example: input [5, 7] with pair 5→12 becomes [12, 7] and returns kFound. Null ids are
        /// dropped from the rebuilt array. If nothing was replaced, the input is left as is and the
        /// status of the last add is returned, which is kOk for an empty input.
        /// </summary>
        public ResultStatus getElementNew(DrxElementIdArray elementArray)
        {
            using(var newElementArray = new DrxElementIdArray())
            {
                if (elementArray == null)
                    return ResultStatus.kNullReference;

                ResultStatus stat = ResultStatus.kOk;

                bool newElemFound = false;
                int iCount = elementArray.Size;
                for (int i = 0; i < iCount; i++)
                {
                    Autodesk.Revit.DB.ElementId idx = elementArray.getElementIdAt(i);
                    if (idx == null)
                        continue;

                    DrxElementIdCloned clonedElementObj = this.get(idx) as DrxElementIdCloned;
                    if (clonedElementObj != null && clonedElementObj.NewId.isNull() == false)
                    {
                        stat = newElementArray.add(clonedElementObj.NewId.ElementId);
                        newElemFound = true;
                    }
                    else
                    {
                        stat = newElementArray.add(idx);
                    }
                }

                if (newElemFound == false)
                {
                    return stat;
                }

                elementArray.clear();
                elementArray.add(newElementArray);
                return ResultStatus.kFound;
            }
        }

        /// <summary>
        /// Converts elements to ids and remaps them, then clears and refills elementArray from the
        /// id array even when nothing changed; the remap status is returned.
        /// </summary>
        public ResultStatus getElementNew(ElementArray elementArray)
        {
            using(var elementIdArray = new DrxElementIdArray())
            {
                if (elementArray == null)
                    return ResultStatus.kNullReference;

                elementIdArray.add(elementArray);
                var stat = getElementNew(elementIdArray);
                elementArray.Clear();
                elementIdArray.convertToElementArray(elementArray);
                return stat;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The return inside try still runs the finally, so base.Dispose(true) runs once and
        /// base.Dispose(false) is reached only when disposing is false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.disposeManaged();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        #endregion
    }
}
