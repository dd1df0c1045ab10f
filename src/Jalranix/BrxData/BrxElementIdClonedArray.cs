/*
 * Keeps a list of initial/new id pairs so that ids recorded before a copy can be translated to the
 * ids the copy produced. An entry is added either with only its initial id (and optionally the ids
 * it refers to) or with both ids, and setElementNew fills in the new id later, keyed by the
 * initial id. The getElementNew overloads rewrite a caller's id or element list in place, and
 * getElementNewReferences maps an entry's recorded references to their new ids.
 */
namespace Jalranix.BrxData
{
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class BrxElementIdClonedArray : BrxArray
    {
        public BrxElementIdClonedArray()
        {
        }

        /// <summary>
        /// Records an entry whose new id is still empty; the given references are added to the
        /// entry's own array, and a null list leaves that array empty.
        /// </summary>
        public ResultStatus addElementInitial(BrxElementId elemIdInitial, BrxElementIdArray elemIdInitialReferences)
        {
            if (elemIdInitial == null)
            {
                return ResultStatus.kInvalidData;
            }
            BrxElementIdCloned cloned = new BrxElementIdCloned();
            cloned.InitialId.setElement(elemIdInitial);
            if (elemIdInitialReferences != null)
            {
                cloned.InitialIdReferences.add(elemIdInitialReferences);
            }
            return this.add(cloned);
        }

        public ResultStatus addElementInitialAndNew(BrxElementId elemIdInitial, BrxElementId elemIdNew)
        {
            if (elemIdInitial == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (elemIdNew == null)
            {
                return ResultStatus.kInvalidData;
            }
            BrxElementIdCloned cloned = new BrxElementIdCloned();
            cloned.InitialId.setElement(elemIdInitial);
            cloned.NewId.setElement(elemIdNew);
            return this.add(cloned);
        }

        /// <summary>
        /// Replaces in place each id that has an entry with a non-null new id, keeping its
        /// position; ids without such an entry stay as they are. Example: [A, B] with A mapped to
        /// A2 becomes [A2, B]. When nothing is replaced the list is left untouched and the last add
        /// status is returned (kOk for an empty list). Null ids are dropped only when at least one
        /// id was replaced, since only then is the list rebuilt.
        /// </summary>
        public ResultStatus getElementNew(BrxElementIdArray elementArray)
        {
            using (BrxElementIdArray newArray = new BrxElementIdArray())
            {
                if (elementArray == null)
                {
                    return ResultStatus.kInvalidData;
                }
                ResultStatus status = ResultStatus.kOk;
                bool bChanged = false;
                int count = elementArray.Size;
                for (int i = 0; i < count; i++)
                {
                    ElementId elemId = elementArray.getElementIdAt(i);
                    if (elemId != null)
                    {
                        BrxElementIdCloned cloned = this.get(elemId) as BrxElementIdCloned;
                        if (cloned != null && !cloned.NewId.isNull())
                        {
                            status = newArray.add(cloned.NewId.ElementId);
                            bChanged = true;
                        }
                        else
                        {
                            status = newArray.add(elemId);
                        }
                    }
                }
                if (!bChanged)
                {
                    return status;
                }
                elementArray.clear();
                elementArray.add(newArray);
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Converts the elements to ids and remaps them with the id overload. The caller's list is
        /// then always cleared and refilled, even when nothing changed, and the remap status is
        /// passed through.
        /// </summary>
        public ResultStatus getElementNew(ElementArray elementArray)
        {
            using (BrxElementIdArray elemIdArray = new BrxElementIdArray())
            {
                if (elementArray == null)
                {
                    return ResultStatus.kInvalidData;
                }
                elemIdArray.add(elementArray);
                ResultStatus status = this.getElementNew(elemIdArray);
                elementArray.Clear();
                elemIdArray.convertToElementArray(elementArray);
                return status;
            }
        }

        /// <summary>
        /// Finds the entry by initial id when one is given, otherwise by new id. For each recorded
        /// reference that has its own entry, it appends that entry's new id to elemIdNewReferences;
        /// references without an entry are skipped. The output is not cleared first, and ids are
        /// appended in the reverse of the recorded order.
        /// </summary>
        public ResultStatus getElementNewReferences(BrxElementId elemIdInitial, BrxElementId elemIdNew, BrxElementIdArray elemIdNewReferences)
        {
            if (elemIdNewReferences == null)
            {
                return ResultStatus.kInvalidData;
            }
            BrxElementIdCloned cloned = null;
            if (elemIdInitial != null)
            {
                cloned = this.get(elemIdInitial) as BrxElementIdCloned;
            }
            else if (elemIdNew != null)
            {
                // Scanning from the end means that when several entries share a new id, the one
                // added last is used.
                for (int i = this.size() - 1; i >= 0; i--)
                {
                    BrxElementIdCloned item = this.getAt(i) as BrxElementIdCloned;
                    if (item != null && item.NewId.CompareTo(elemIdNew) == 0)
                    {
                        cloned = item;
                        break;
                    }
                }
            }
            if (cloned == null)
            {
                return ResultStatus.kInvalidData;
            }
            for (int i = cloned.InitialIdReferences.Size - 1; i >= 0; i--)
            {
                BrxElementIdCloned reference = this.get(cloned.InitialIdReferences.op_Subscript(i)) as BrxElementIdCloned;
                if (reference != null)
                {
                    elemIdNewReferences.add(reference.NewId.ElementId);
                }
            }
            return ResultStatus.kOk;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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

        private void releaseResources()
        {
        }

        /// <summary>
        /// Overwrites the new id of an existing entry. When the initial id has no entry it returns
        /// kInvalidData and adds nothing; elemIdNew is passed to setElement without a null check.
        /// </summary>
        public ResultStatus setElementNew(BrxElementId elemIdInitial, BrxElementId elemIdNew)
        {
            if (elemIdInitial == null)
            {
                return ResultStatus.kInvalidData;
            }
            BrxElementIdCloned cloned = this.get(elemIdInitial) as BrxElementIdCloned;
            if (cloned == null)
            {
                return ResultStatus.kInvalidData;
            }
            cloned.NewId.setElement(elemIdNew);
            return ResultStatus.kOk;
        }
    }
}
