/*
 * Groups instances of one family by type id and then, within each type, by equal parameter values.
 * add files an instance into the BrxWDOGroupDataFamilyType with its type id and creates one group
 * per new type id. When no FamilyManager is given, add only records the instance in AllElements.
 * groupInstances loads the family manager parameter names into the shared sorted array, then sorts
 * every recorded element the same way. Type groups read ParameterDefinitionIdArray and
 * FamilyManagerParameterNames from this object when comparing instances.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
    public class BrxWDOGroupDataFamily : IDisposable
    {
        public BrxWDOGroupDataFamily()
        {
            mFamilyTypes = new List<BrxWDOGroupDataFamilyType>();
            mAllElements = new BrxElementIdArray();
            mParameterDefinitionIdArray = new Jalranix.BrxUtils.BrxArray();
            mFamilyManagerParameterNames = new Jalranix.BrxUtils.BrxStringSortedArray();
        }

        void denit()
        {
        }

        public Jalranix.BrxEnums.ResultStatus add(Element elem, FamilyManager famManager)
        {
            // Null input gives kInvalidInput and a non-FamilyInstance gives kNotThatKindOfElement;
            // neither is stored.
            if (null == elem)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            FamilyInstance famInst = elem as FamilyInstance;
            if (null == famInst)
            {
                return Jalranix.BrxEnums.ResultStatus.kNotThatKindOfElement;
            }

            // Without a FamilyManager the element is only recorded in mAllElements for a later
            // groupInstances pass, and the status of that add is returned.
            if (null == famManager)
            {
                return mAllElements.add(elem);
            }

            // The first group with an equal type id takes the element and its status is returned.
            // Matches are searched before any new group is made, so each type id gets at most one
            // group.
            foreach (BrxWDOGroupDataFamilyType type in mFamilyTypes)
            {
                if (null != type)
                {
                    if (null != type.TypeId)
                    {
                        // type comparison avoids too many BrxWDOGroupDataFamilyType elements
                        if (0 == type.TypeId.Compare(famInst.GetTypeId()))
                        {
                            return type.add(elem, this);
                        }
                    }
                }
            }

            // element not in list, create new object
            BrxWDOGroupDataFamilyType newFamType = new BrxWDOGroupDataFamilyType();
            // This point is reached for the first instance of a type. The type id is set before
            // the add so that later instances of that type match this group.
            newFamType.TypeId = famInst.GetTypeId();
            mFamilyTypes.Add(newFamType);

            return newFamType.add(elem, this);
        }
        
        public Jalranix.BrxEnums.ResultStatus groupInstances(FamilyManager mFamManager)
        {
            // The local refers to the field's array. Names are loaded before the loop because each
            // type group's add reads them.
            Jalranix.BrxUtils.BrxStringSortedArray FamManagerParameterNames = mFamilyManagerParameterNames;
            BrxParameterArray.add(mFamManager, ref FamManagerParameterNames);

            System.Collections.IEnumerator iter_allElements = mAllElements.GetEnumerator();
            try
            {
                while (iter_allElements.MoveNext()) {
                    Element elem = (Element)iter_allElements.Current;

                    // Null entries and entries that are not a FamilyInstance are skipped.
                    if (null == elem)
                        { continue; }
                    FamilyInstance famInst = elem as FamilyInstance;
                    if (null == famInst)
                        { continue; }

                    bool bFound = false;
                    // Same matching as add: the first group with an equal type id takes the
                    // element.
                    System.Collections.Generic.List<Jalranix.BrxData.BrxWDOGroupDataFamilyType>.Enumerator iter_mFamilyTypes = mFamilyTypes.GetEnumerator ();
                    while (iter_mFamilyTypes.MoveNext ()) {
                        BrxWDOGroupDataFamilyType type = iter_mFamilyTypes.Current;

                        if (null == type)
                        { continue; }

                        if (null == type.TypeId)
                        { continue; }

                        // type comparison avoids too many BrxWDOGroupDataFamilyType elements
                        if (0 == type.TypeId.Compare(famInst.GetTypeId()))
                        {
                            type.add(elem, this);
                            bFound = true;
                            break;
                        }
                    }

                    // With no match, a new group with this type id is created, so the next
                    // instance of that type joins it.
                    if (false == bFound)
                    {
                        // type not in list, create new object
                        BrxWDOGroupDataFamilyType newFamType = new BrxWDOGroupDataFamilyType();
                        newFamType.TypeId = famInst.GetTypeId();
                        mFamilyTypes.Add(newFamType);
                        newFamType.add(elem, this);
                    }
                }
            }
            finally
            {
                // The non-generic enumerator is released if it implements IDisposable, even when
                // grouping throws.
                IDisposable disposableIter = iter_allElements as IDisposable;
                if (null != disposableIter)
                {
                    disposableIter.Dispose();
                }
            }

            // kOk is returned whenever the loop completes.
            return  Jalranix.BrxEnums.ResultStatus.kOk;
        }

        // Here all BrxWDOGroupDataFamilyType are stored.
        public List<BrxWDOGroupDataFamilyType> FamilyTypes { get { return mFamilyTypes; } }

        public ElementId FamilyId { get { return mFamilyId; } set { mFamilyId = value; } }

        public BrxElementIdArray AllElements { get { return mAllElements; } }

        public Jalranix.BrxUtils.BrxArray ParameterDefinitionIdArray { get { return mParameterDefinitionIdArray; } }

        public Jalranix.BrxUtils.BrxStringSortedArray FamilyManagerParameterNames { get { return mFamilyManagerParameterNames; } }

        #region OVERRIDE

        /// <summary>
        /// Releases the name array, then the definition id array inside a finally, so the second
        /// runs even if the first throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    denit();
                }
                finally
                {
                    try
                    {
                        mFamilyManagerParameterNames.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mParameterDefinitionIdArray.Dispose();
                        }
                        finally
                        {

                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        private List<BrxWDOGroupDataFamilyType> mFamilyTypes;

        private ElementId mFamilyId;

        private BrxElementIdArray mAllElements;

        private readonly Jalranix.BrxUtils.BrxArray mParameterDefinitionIdArray;

        // This one contains all family manager parameter names
        private readonly Jalranix.BrxUtils.BrxStringSortedArray mFamilyManagerParameterNames;
    }
}
