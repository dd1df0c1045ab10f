namespace Jalranix.BrxUtils
{
    /// 5000 Breaking changes in .NET API
    /// 6000,6100 No breaking change
    /// @ingroup managed
    /// @brief Class BrxUtil.

    public partial class BrxUtil : BrxUtilDb
    {
        /// @brief Check validity.
        /// @param elemId Element id for check.
        /// @return True or false.
        public static bool isValidElementId(Autodesk.Revit.DB.ElementId elemId) { System.Boolean valid = true;
        
        
        // A null id counts as invalid, the same as the host's invalid-id marker.
        if (elemId == null) return false; 
        valid = elemId.Compare(Autodesk.Revit.DB.ElementId.InvalidElementId) != 0;

        return valid; 
        }
        /// @brief Create family instance.
        /// @param location XYZ.
        /// @param famSym Family symbol.
        /// @param level Level.
        /// @param structuralType Structural type.
        /// @param familyInstance Family instance will be created.
        ///  return error code; a failed creation returns kError with a null instance.
        public static Jalranix.BrxEnums.ResultStatus createFamilyInstance(Autodesk.Revit.DB.XYZ location, Autodesk.Revit.DB.FamilySymbol famSym, Autodesk.Revit.DB.Level level, Autodesk.Revit.DB.Structure.StructuralType structuralType, ref Autodesk.Revit.DB.FamilyInstance familyInstance) { 
        
        
        Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;
        
        // Missing inputs return Invalid before the output is touched, so the caller's reference
        // keeps its old value.
        if (famSym == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        if (location == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        if (level == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        // Past the checks the output starts as null, so a failure in activation or creation leaves
        // it null.
        familyInstance = null;
        try {
            // A symbol must be active before an instance of it can be placed; activation is tried
            // once and checked again.
            if (!famSym.IsActive) famSym.Activate();

            // An exception in activation or creation returns kError, with the output left null.
            if (famSym.IsActive) 
                familyInstance = BrxContext.currentContext().document().Create.NewFamilyInstance(location, famSym, level, structuralType);
            else ret = Jalranix.BrxEnums.ResultStatus.kError;
        }
        catch(System.Exception) { ret = Jalranix.BrxEnums.ResultStatus.kError; }

        
        return ret; 
        }
    }
}

namespace Jalranix.BrxData
{
    /// 5000 Breaking changes in .NET API
    /// 6000,6100 No breaking change
    /// @ingroup managed
    /// @brief Class BrxPersistencyContext.

    public class BrxPersistencyContext : System.IDisposable
    {
        /// @brief Assignment operator by reference.
        /// @param data Reference of data.

        [System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(BrxPersistencyContext data) { 
        
        // Fields are shared by reference, not copied; OwnerData and UpdateSchedule are left as
        // they were.
        if (data != null) {
            mBufferData = data.mBufferData;
            mElement = data.mElement;
            mXMLParser = data.mXMLParser;
            mDataType = data.mDataType;
            mType = data.mType;
            mAdditionalData = data.mAdditionalData;
        } 
        }
        /// @brief Set entity parameters.
        /// @param arr Item array.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus setParameters(Jalranix.BrxUtils.BrxArray arr) { 
        
        
        if (arr == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        
        
        
        
        // Items that do not implement BrxIPersistency are skipped; each persistent item writes
        // into this same context.
        for (int it=0; it < arr.size(); it++) {
            BrxIPersistency el = arr.getAt(it) as BrxIPersistency;
            if (el != null) el.setParameters(this);

        } 
        
        // Succeeded is returned even when some items were skipped or returned an error.
        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Property for BufferData.
        public Jalranix.BrxParameters.BrxParameterBufferData BufferData { get { return mBufferData; } set { mBufferData = value; } }
        /// @brief Property for Element.
        public Autodesk.Revit.DB.Element Element { get { return mElement; } set { mElement = value; } }
        /// @brief Property for XMLParser.
        public Jalranix.BrxDataManagers.BrxXMLParser XMLParser { get { return mXMLParser; } set { mXMLParser = value; } }
        /// @brief Property for DataType.
        public int DataType { get { return mDataType; } set { mDataType = value; } }
        /// @brief Property for Type.
        public Jalranix.BrxEnums.PersistencyType Type { get { return mType; } set { mType = value; } }
        /// @brief Property for AdditionalData.
        public object AdditionalData { get { return mAdditionalData; } set { mAdditionalData = value; } }
        /// @brief Property for OwnerData.
        public object OwnerData { get { return mOwnerData; } set { mOwnerData = value; } }
        /// @brief Property for UpdateSchedule.
        public System.Boolean UpdateSchedule { get { return mbUpdateSchedule; } set { mbUpdateSchedule = value; } }
        /// @brief Constructor.
        /// @param type Identify persistency type.
        public BrxPersistencyContext(Jalranix.BrxEnums.PersistencyType type) { 
        
        mBufferData =null;
        mElement = null;
        mXMLParser = null;
        // -1 marks a data type that has not been set yet.
        mDataType =-1;
        mType = type;
        mAdditionalData = null;
        mOwnerData = null; 
        }
        protected Jalranix.BrxParameters.BrxParameterBufferData mBufferData;
        protected Autodesk.Revit.DB.Element mElement;
        protected Jalranix.BrxDataManagers.BrxXMLParser mXMLParser;
        protected int mDataType;
        protected Jalranix.BrxEnums.PersistencyType mType;
        protected object mAdditionalData;
        protected object mOwnerData;
        protected System.Boolean mbUpdateSchedule;
        /// @brief Destructor.
        private void destroy() { 
        
        }
        protected virtual void Dispose(System.Boolean disposing) { if (disposing) destroy(); }
        /// @brief Implementation of IDisposable.
        public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }
    }
}

namespace Jalranix.BrxData
{
    /// 5000 Breaking changes in .NET API
    /// 6000,6100 No breaking change
    /// @ingroup managed
    /// @brief class BrxElementIdArray
    /// This class encapsulates <c>ElementId</c> array.

    public partial class BrxElementIdArray : System.IComparable, System.Collections.IEnumerable, BrxIPersistency, System.IDisposable
    {
        readonly Jalranix.BrxUtils.BrxIntSortedArray mIds;
        /// @brief Destructor.
        private void destroy() { 
        
        }
        /// @brief ToString.
        /// @return The items to be separated by default string separator. 
        public override string ToString() { return mIds.ToString(); }
        /// @brief GetEnumerator.
        /// @return IEnumerator.
        public virtual System.Collections.IEnumerator GetEnumerator() { BrxElementIdArrayIterator ret = new BrxElementIdArrayIterator(this); return ret == null ? null : ret; }
        /// @brief CompareTo.
        /// @param obj Another object. Object can be a BrxElementIdArray or a Autodesk::Revit::DB::ElementArray or a list of Autodesk::Revit::DB::ElementId or an Autodesk::Revit::DB::Element or an Autodesk::Revit::DB::ElementId.
        /// @return Compare result.
        public virtual int CompareTo(object obj) { 
        
        BrxElementIdArray _arr, listArr;
        
        
        _arr =null; listArr=null;

        if (obj == null) return 1; 
        if (obj.GetType() == typeof(BrxElementIdArray)) {
            // A shorter array sorts first regardless of content; items are compared only when
            // counts match, e.g. three ids versus four gives a negative result.
            if (this.mIds.Count != ((BrxElementIdArray)obj).mIds.Count) return this.mIds.Count.CompareTo(((BrxElementIdArray)obj).mIds.Count);

            for (int i = 0; i < this.mIds.Count; ++i) {
                int res = this.mIds[i].CompareTo(((BrxElementIdArray)obj).mIds[i]);
                if (res != 0) return res;
            }
            return 0;
        }

        System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> vector = obj as System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>;
        if (vector != null) {
            if (this.mIds.Count != vector.Count) return this.mIds.Count.CompareTo(vector.Count);

            // The list is copied into a temporary array so both sides are read through the same
            // integer view; disposing it releases the copy's id store.
            using (listArr = new BrxElementIdArray()) {
                listArr.add(vector);
                for (int i = 0; i < this.mIds.Count; ++i) {
                    // op_Subscript cannot return -1 here because the counts already match and the
                    // index stays below the count.
                    int res = this.mIds[i].CompareTo(listArr.op_Subscript(i));
                    if (res != 0) return res;
                }
            }
            return 0;
        }

        if (obj.GetType() == typeof(Autodesk.Revit.DB.ElementArray)) {
            if (this.mIds.Count != ((Autodesk.Revit.DB.ElementArray)obj).Size) return this.mIds.Count.CompareTo(((Autodesk.Revit.DB.ElementArray)obj).Size);

            using (_arr = new BrxElementIdArray()) {
                _arr.add((Autodesk.Revit.DB.ElementArray)obj);
                for (int i = 0; i < this.mIds.Count; ++i) {
                    int res = this.mIds[i].CompareTo(_arr.op_Subscript(i));
                    if (res != 0) return res;
                }
            }
            return 0;
        } 

        // Only a one-item array can be compared with a single Element or ElementId; any other
        // count falls through and returns 1.
        if (this.mIds.Count == 1) {
            if (obj.GetType() == typeof(Autodesk.Revit.DB.Element) || obj.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.Element))) {
                if (((Autodesk.Revit.DB.Element)obj).Id == null) return 1;
                // A single-item array holding 42 compared with an element whose id is 42 returns
                // 0.
                return this.mIds[0].CompareTo(((Autodesk.Revit.DB.Element)obj).Id.IntegerValue);
            } else if (obj.GetType() == typeof(Autodesk.Revit.DB.ElementId)) {
                if ((Autodesk.Revit.DB.ElementId)obj == null) return 1;
                return this.mIds[0].CompareTo(((Autodesk.Revit.DB.ElementId)obj).IntegerValue);
            }
        }



        // Every unmatched type, and single targets against arrays of other sizes, compare as
        // greater, so this is never 0 for those inputs.
        return 1; 
        }
        /// @brief Get parameters.
        /// @param context BrxPersistencyContext.
        /// @return Error code.
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(Jalranix.BrxData.BrxPersistencyContext context) { using(Autodesk.Revit.DB.ElementArray arr =new Autodesk.Revit.DB.ElementArray())
 { 
        
        
        if (context == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        Jalranix.BrxParameters.BrxParameterBufferData storeData = context.BufferData;
        if (storeData == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        
        Autodesk.Revit.DB.ElementArray paramArr = arr;
        // The stored element array is read into a fresh array and its element ids are appended to
        // this array's current items.
        storeData.getParameter(ref paramArr);
        return add(arr); 

        } }
        /// @brief Set parameters.
        /// @param context BrxPersistencyContext.
        /// @return Error code.
        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context) { using(Autodesk.Revit.DB.ElementArray arr =new Autodesk.Revit.DB.ElementArray())
 { 
        
        
        if (context == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        Jalranix.BrxParameters.BrxParameterBufferData storeData = context.BufferData;
        if (storeData == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        

        // Only ids that still resolve to elements are written, since the conversion drops
        // unresolved ones.
        this.convertToElementArray(arr);
        return storeData.addParameter(arr); } 
        }
        /// @brief Overloaded operator [].
        /// @param item Index to search ElementId.
        /// @return Integer value of the ElementId, or -1.

        [System.Runtime.CompilerServices.SpecialName]
        public int op_Subscript(int item) { 
        
        // Valid indices run from 0 to Count-1; out of range yields -1, which callers treat as "no
        // element".
        if (item >= 0 && item < this.mIds.Count) return this.mIds[item]; 
        return -1; 
        }
        /// @brief Copy from data.
        /// @param data Data.
        public void copyFrom(BrxElementIdArray data) { 
        
        // The source ids replace the current ones; a null source leaves this array untouched.
        if (data != null) { this.mIds.Clear(); this.mIds.AddRange(data.mIds); } 
        }
        /// @brief Add Elements from Element Set.
        /// @param elemSet Element Set.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementSet elemSet) { 
        
        Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;
        
        if (elemSet == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        
        System.Collections.IEnumerator it = elemSet.GetEnumerator();


        try {
            // Only the status of the last add is returned; an earlier failure is overwritten by a
            // later success.
            while (it.MoveNext()) { Autodesk.Revit.DB.Element el = (Autodesk.Revit.DB.Element)it.Current; if (el == null) continue; ret = this.add(el); }
        }
        finally { System.IDisposable disp = it as System.IDisposable; if (disp != null) disp.Dispose(); }

        return ret; 
        }
        /// @brief Add Element id.
        /// @param item Item to be added.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus add(BrxElementId item) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        return this.add(item.ElementId); 
        }
        /// @brief Add ElementId.
        /// @param item Item to be added.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus add(System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> item) { 
        
        Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;

        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        // Null entries are skipped; the result reflects only the last id added.
        foreach(Autodesk.Revit.DB.ElementId el in item) { if (el == null) continue; ret = this.add(el.IntegerValue); }

        return ret; 
        }
        /// @brief Add Autodesk::Revit::DB::ElementArray.
        /// @param item Item to be added.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementArray item) { 
        
        Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;

        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        System.Collections.IEnumerator it = item.GetEnumerator();
        
        try {
            while (it.MoveNext()) {
                Autodesk.Revit.DB.Element el = (Autodesk.Revit.DB.Element)it.Current;
                if (el == null) continue;
                if (el.Id == null) continue;
                
                // Elements with no id are skipped, and the result again reflects only the last
                // add.
                ret = this.add(el.Id.IntegerValue);
            }
        }
        finally { System.IDisposable disp = it as System.IDisposable; if (disp != null) disp.Dispose(); }
        return ret; 
        }
        /// @brief Append item.
        /// @param item Item to be added.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus Append(Autodesk.Revit.DB.Element item) { return add(item); }
        /// @brief Add element id at index.
        /// @param item Item to be added.
        /// @param index Index.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus addAt(Autodesk.Revit.DB.ElementId item, int index) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        // Index equal to Count appends at the end; anything outside 0..Count returns Outside and
        // leaves the array unchanged.
        if (index >= 0 && index <= this.mIds.Count) { if (this.mIds.Count == 0) this.mIds.Add(item.IntegerValue); else this.mIds.Insert(index, item.IntegerValue); return Jalranix.BrxEnums.ResultStatus.kOk; } return Jalranix.BrxEnums.ResultStatus.kOutOfRange; 
        }
        /// @brief Add element at index.
        /// @param item Item to be added.
        /// @param index Index.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus addAt(Autodesk.Revit.DB.Element item, int index) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        if (item.Id == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        if (index >= 0 && index <= this.mIds.Count) { if (this.mIds.Count == 0) this.mIds.Add(item.Id.IntegerValue); else this.mIds.Insert(index, item.Id.IntegerValue); return Jalranix.BrxEnums.ResultStatus.kOk; } return Jalranix.BrxEnums.ResultStatus.kOutOfRange; 
        }
        /// @brief Add element in map.
        /// @param elem Element.
        /// @param key Key.
        /// @param map Map.
        /// @return Error code.
        public static Jalranix.BrxEnums.ResultStatus addElementInMap(Autodesk.Revit.DB.Element elem, System.IComparable key, Jalranix.BrxUtils.BrxMap map) { 
        
        
        
        if (elem == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        if (key == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        if (map == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        BrxElementIdArray arr = null;
        object obj = map.getValue(key);
        // The first element for a key creates and stores a new array, so later elements with the
        // same key join it.
        if (obj == null) { 
            arr = new BrxElementIdArray(); 
            if (arr == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput; 
            map.add(key,arr); 
        } else { 
            // A value stored under the key that is not an id array makes the call fail without
            // altering the map.
            arr = obj as BrxElementIdArray; 
            if (arr == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput; 
        }
        arr.add(elem);

        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Get element.
        /// @param item Index.
        /// @return Element.
        public Autodesk.Revit.DB.Element getElementAt(int item) { 
        
        int id = this.op_Subscript(item);
        // A negative result means the index was outside the array, so no lookup is attempted.
        if (id < 0) return null;

        return BrxElementId.getElement(id); 
        }
        /// @brief Get element id.
        /// @param item Index.
        /// @return Element id.
        public Autodesk.Revit.DB.ElementId getElementIdAt(int item) { 
        
        int id = this.op_Subscript(item);
        if (id < 0) return null;

        Autodesk.Revit.DB.ElementId elementId = new Autodesk.Revit.DB.ElementId(id);
        if (elementId == null) return null;

        return elementId; 
        }
        /// @brief Remove items.
        /// @param item Array of items to be removed.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus remove(BrxElementIdArray item) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        System.Int32 index = -1;
        // Each stored id is looked up in the other array; the index found there is not used.
        for (int i = this.mIds.Count - 1 ; i >= 0; --i) {
            int id = this.mIds[i];
			
            // Iterating from the end keeps the remaining indices valid after RemoveAt shifts later
            // items down.
            if (item.mIds.find(id, 0, ref index)) this.mIds.RemoveAt(i);
        }
        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Remove items.
        /// @param item Array of items to be removed.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.ElementArray item) { 
        
        Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;

        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        System.Collections.IEnumerator it = item.GetEnumerator();

        try {
            while (it.MoveNext()) {
                Autodesk.Revit.DB.Element el = (Autodesk.Revit.DB.Element)it.Current;
                if (el == null) continue;
                if (el.Id == null) continue;
                
                // Only the status of the last removal is returned.
                ret = this.remove(el.Id.IntegerValue);
            }
        }
        finally { System.IDisposable disp = it as System.IDisposable; if (disp != null) disp.Dispose(); }
        return ret; 
        }
        /// @brief Remove element at index.
        /// @param index Index.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus removeAt(int index) { 
        
        if (index >= 0 && index < this.mIds.Count) { this.mIds.RemoveAt(index); return Jalranix.BrxEnums.ResultStatus.kOk; } return Jalranix.BrxEnums.ResultStatus.kOutOfRange; 
        }
        /// @brief Clear.

        public void clear() { this.mIds.Clear(); }
        /// @brief Clear.

        public void Clear() { this.mIds.Clear(); }
        /// @brief Find.
        /// @param item Item to be searched.
        /// @param index Index.
        /// @return True or false.
        public System.Boolean find(int item, ref int index) { return mIds.find(item, 0, ref index); }
        /// @brief Find.
        /// @param item ElementId to be searched.
        /// @param index Index.
        /// @return True or false.

        public System.Boolean find(Autodesk.Revit.DB.ElementId item, ref int index) { 
        if (item == null) return false;
        int id = item.IntegerValue;
        return mIds.find(id, 0, ref index); 
        }
        /// @brief Find.
        /// @param item Item to be searched.
        /// @param index Index.
        /// @return True or false.
        public System.Boolean find(Autodesk.Revit.DB.Element item, ref int index) { 
        if (item == null) return false;
        if (item.Id == null) return false;
        int id = item.Id.IntegerValue;

        return mIds.find(id, 0, ref index); 
        }
        /// @brief Convert to array.
        /// @param item Array to hold result.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus convertToElementArray(Autodesk.Revit.DB.ElementArray item) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        // The target is cleared first, so its previous contents are replaced rather than merged.
        item.Clear();

        for (int ix = 0; ix < this.mIds.Count; ++ix)
        {
            // Ids with no resolvable element are skipped, so the output can hold fewer items than
            // Count.
            Autodesk.Revit.DB.Element elem = BrxElementId.getElement(this.mIds[ix]);
            if (elem != null) { item.Append(elem); }
        }

        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Convert to ElementId list.
        /// @param item List to hold result.
        /// @return Error code.

        public Jalranix.BrxEnums.ResultStatus convertToElementIdList(System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> item) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        item.Clear();

        for (int ix = 0; ix < this.mIds.Count; ++ix)
        {
            // Every stored id is converted without checking that an element exists, unlike the
            // element-based conversions.
            Autodesk.Revit.DB.ElementId elementId  = new Autodesk.Revit.DB.ElementId(this.mIds[ix]);
            if (elementId != null) item.Add(elementId);
        }

        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Convert to element set.
        /// @param item Set to hold result.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus convertToElementSet(Autodesk.Revit.DB.ElementSet item) { 
        
        if (item == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        item.Clear();
        for (int ix = 0; ix < this.mIds.Count; ++ix)
        {
            Autodesk.Revit.DB.Element elem = BrxElementId.getElement(this.mIds[ix]);
            if (elem != null) 
                item.Insert(elem);
        }

        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Check elements.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus checkElements() { 
        
        // Walking backwards lets items be removed in place without skipping the one that slides
        // into the removed slot.
        for (int ix = this.mIds.Count - 1; ix >= 0 ; --ix)
        {
            int id = this.op_Subscript(ix);
            // Ids whose element no longer resolves are dropped, so afterwards every stored id maps
            // to a live element.
            Autodesk.Revit.DB.Element el = id < 0 ? null : BrxElementId.getElement(id);
            if (el == null) this.mIds.RemoveAt(ix);
        }
        return Jalranix.BrxEnums.ResultStatus.kOk; 
        }
        /// @brief Intersect.
        /// @param idArray Array.
        /// @param result Result.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus intersect(Jalranix.BrxData.BrxElementIdArray idArray, Jalranix.BrxData.BrxElementIdArray result) { 
        if (idArray == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        if (result == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        return mIds.intersect(idArray.mIds, result.mIds); 
        }
        /// @brief Difference.
        /// @param idArray Array.
        /// @param result Result.
        /// @return Error code.
        public Jalranix.BrxEnums.ResultStatus difference(Jalranix.BrxData.BrxElementIdArray idArray, Jalranix.BrxData.BrxElementIdArray result) { 
        if (idArray == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        if (result == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

        return mIds.difference(idArray.mIds, result.mIds); 
        }
        /// @brief Property for count of items.
        public int Count { get { return mIds.Count; } }
        /// @brief Property for size of array.
        public int Size { get { return mIds.Count; } }
        /// @brief Property for List.
        public Jalranix.BrxUtils.BrxIntArray List { get { return mIds; } }
        /// @brief Overloaded operator [].
        /// @param index Index of item searched.
        /// @return Element.
        public Autodesk.Revit.DB.Element this[int index] { get { return getElementAt(index); } }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(System.Boolean disposing) { if (disposing) { try { destroy(); } finally { mIds.Dispose(); } } }
        /// @brief Implementation of IDisposable.
        public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }
    }
}

namespace Jalranix.BrxData
{
    /// 5000 Breaking changes in .NET API
    /// 6000,6100 No breaking change
    /// @ingroup managed
    /// @brief class BrxElementIdArrayIterator
    /// ElementId iterator for BrxElementIdArray.

    public class BrxElementIdArrayIterator : System.Collections.IEnumerator, System.IDisposable
    {
        private BrxElementIdArray mArray;
        private int mnIndex;
        /// @brief Constructor.
        /// @param arr Reference to Array.
        public BrxElementIdArrayIterator(Jalranix.BrxData.BrxElementIdArray arr) { 
        
        mArray = arr;
        // The cursor starts before the first item, so MoveNext must be called before reading
        // Current.
        mnIndex = -1; 
        }
        /// @brief Destructor.
        private void destroy() { 
        
        }
        /// @brief Get current item.
        public virtual object Current { get { 
        
        int id;
        Jalranix.BrxData.BrxElementIdArray arr = mArray;
        if (arr == null) return null;


        // An index outside the array gives -1 and Current returns null; an id with no resolvable
        // element also gives null.
        id = arr.op_Subscript(mnIndex); 
        return id < 0 ? null : BrxElementId.getElement(id);

        } }
        /// @brief Move to next item.
        /// @return True or false.
        public virtual System.Boolean MoveNext() { 
        int index;

        Jalranix.BrxData.BrxElementIdArray arr = mArray;
        if (arr == null) return false;
        if (arr.Count <= 0) return false;

        index = mnIndex + 1;

        // The cursor does not move past the last item, so repeated calls at the end keep returning
        // false.
        if (index < mArray.Count) { mnIndex = index; return true; } return false; 
        }
        /// @brief Reset to initial position.

        public virtual void Reset() { mnIndex = -1; }
        protected virtual void Dispose(System.Boolean disposing) { if (disposing) destroy(); }
        /// @brief Implementation of IDisposable.
        public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }
    }
}
