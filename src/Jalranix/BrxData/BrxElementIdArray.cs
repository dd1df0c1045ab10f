namespace Jalranix.BrxData
{
    /// <summary>
    /// The part of BrxElementIdArray that holds the ids: they stand sorted, each once.
    /// </summary>
    public partial class BrxElementIdArray
    {
        public BrxElementIdArray()
        {
            mIds = new Jalranix.BrxUtils.BrxIntSortedArray();
        }

        public BrxElementIdArray(BrxElementIdArray data) : this()
        {
            copyFrom(data);
        }

        /// <summary>
        /// kAlreadyInList when the id stands in the array already.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus add(int item)
        {
            return (mIds.addSorted(item) < 0) ? Jalranix.BrxEnums.ResultStatus.kAlreadyInList : Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementId item)
        {
            if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            return add(item.IntegerValue);
        }

        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.Element item)
        {
            if (item == null || item.Id == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            return add(item.Id.IntegerValue);
        }

        /// <summary>
        /// kNotFound when the id does not stand in the array.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus remove(int item)
        {
            int index = 0;
            if (!mIds.find(item, 0, ref index)) return Jalranix.BrxEnums.ResultStatus.kNotFound;
            mIds.RemoveAt(index);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Adds the ids of the other array; kInvalidInput for null.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus add(BrxElementIdArray item)
        {
            if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            foreach (int id in item.mIds) mIds.addSorted(id);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.ElementId item)
        {
            if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            return remove(item.IntegerValue);
        }

        public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.Element item)
        {
            if (item == null || item.Id == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            return remove(item.Id.IntegerValue);
        }
    }
}
