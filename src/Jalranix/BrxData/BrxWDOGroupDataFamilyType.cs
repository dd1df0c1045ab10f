/*
 * Collects instances of one family type and splits them into groups whose parameter values compare
 * equal. add builds a parameter set for the element from the owning family's definition ids and
 * family manager parameter names. It then puts the element into the first group with an equal set,
 * or starts a new group keyed by that set.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxWDOGroupDataFamilyType : IDisposable
    {
        public BrxWDOGroupDataFamilyType()
        {
            mFamilyInstances = new List<BrxWDOGroupDataFamilyInstances>();
        }

        void denit()
        {
        }

        public Jalranix.BrxEnums.ResultStatus add(Element elem, BrxWDOGroupDataFamily groupDataFamily)
        {
            if (null == elem)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (null == groupDataFamily)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            FamilyInstance famInst = elem as FamilyInstance;
            if (null == famInst)
            {
                return Jalranix.BrxEnums.ResultStatus.kNotThatKindOfElement;
            }

            // The set is read through the owner's shared arrays, so every type of the family
            // compares the same parameters.
            BrxParameterArray elemParams = new BrxParameterArray();
            if (null == elemParams)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            elemParams.add(elem, groupDataFamily.ParameterDefinitionIdArray, groupDataFamily.FamilyManagerParameterNames);

            // The first equal match wins and null groups are skipped. For example, two instances
            // with equal values share one group, and a third with a different value starts a
            // second group.
            foreach (BrxWDOGroupDataFamilyInstances fam in mFamilyInstances)
            {
                if (null != fam && 0 == elemParams.CompareTo(fam.ElemParams))
                {
                    return fam.Elements.add(elem);
                }
            }

            // no attibutes found, create new object
            BrxWDOGroupDataFamilyInstances newFam = new BrxWDOGroupDataFamilyInstances();
            // The new group is added to the list before its key is set. It keeps elemParams as the
            // key for later comparisons.
            mFamilyInstances.Add(newFam);

            newFam.ElemParams = elemParams;

            return newFam.Elements.add(elem);
        }

        public List<BrxWDOGroupDataFamilyInstances> FamilyInstances { get { return mFamilyInstances; } }

        public ElementId TypeId { get { return mTypeId; } set { mTypeId = value; } }

        #region OVERRIDE

        protected virtual void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                denit();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        
        private List<BrxWDOGroupDataFamilyInstances> mFamilyInstances;

        private ElementId mTypeId;
    }
}
