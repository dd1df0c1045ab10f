/*
 * Keeps a named set of dictionary items, loads it from and saves it to the current document's
 * project information, and edits the items by name. Each new item is built from the template item:
 * it gets a fresh id on its handle, and this dictionary becomes its owner. open reads parameters
 * into the set and, where a default item is required, adds it to an empty set. The add, duplicate,
 * delete and rename methods check names in the item set's name context before they change it.
 * Comparison and data id both use the dictionary name, so a plain string finds the dictionary in a
 * collection.
 */
namespace Jalranix.RrxData {
    using System;
    using System.Runtime.InteropServices;
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    
    
    public class RrxDictionaryBaseData : RrxIPersistency, RrxIData, System.IDisposable {
        
        /// <summary>
        /// Key of the dictionary: CompareTo and getDataId use only this name, so it must be
        /// non-null before any comparison.
        /// </summary>
        protected internal string msDictionaryName;
        
        /// <summary>
        /// Starts as kParInvalid; in this class only copyFrom and the ParameterId property touch
        /// it.
        /// </summary>
        protected Jalranix.RrxEnums.Parameters mParameterId;
        
        /// <summary>
        /// Template for new items; while it is null, createNewItem returns null and
        /// createDefaultItem, addItem and duplicateItem fail with kError.
        /// </summary>
        protected RrxDictionaryItemData mWorkWithData;
        
        /// <summary>
        /// Readonly, so copyFrom copies entries into this instance rather than replacing it;
        /// Dispose disposes it.
        /// </summary>
        protected internal readonly Jalranix.RrxUtils.RrxArrayContext mDictionaryItems;
        
        /// <summary>
        /// When true, open adds a default item to an empty set, and deleteItem refuses to remove
        /// the last remaining item.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] 
        protected bool mbHasDefaultDictionaryItem;
        
        /// <summary>
        /// Set true only by open after a successful load; reset clears it, so the manager's next
        /// getDictionary call with open set loads again.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] 
        protected bool mbOpened;
        
        /// <summary>
        /// Name that createDefaultItem gives the default item; it is null until DefaultItemName
        /// sets it.
        /// </summary>
        protected internal string msDefaultItemName;
        
        /// <summary>
        /// In this class it is only copied by copyFrom; the family methods below do not read it.
        /// </summary>
        protected string msActiveFamilyDictionary;
        
        /// <summary>
        /// The items are kept unique under two contexts: -1, the item's own comparison, and -2, its
        /// name. New items are cloned from workWithData.
        /// </summary>
        public RrxDictionaryBaseData(string dictionaryName, RrxDictionaryItemData workWithData) {
            this.msDictionaryName = dictionaryName;
            this.mWorkWithData = workWithData;
            this.mParameterId = Jalranix.RrxEnums.Parameters.kParInvalid;
            this.mDictionaryItems = new Jalranix.RrxUtils.RrxArrayContext(true, -1, true, -2);
            this.mbHasDefaultDictionaryItem = false;
            this.mbOpened = false;
        }
        
        private void destroy() {
        }
        
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // The finally block disposes the item set even if destroy throws; when disposing is
            // false, the items are left alone.
            if (disposing) {
                try {
                    this.destroy();
                } finally {
                    ((System.IDisposable)(this.mDictionaryItems)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Both contexts compare by dictionary name, so the context is ignored.
        /// </summary>
        public virtual int CompareTo(object obj, int context) {
            return this.CompareTo(obj);
        }
        
        /// <summary>
        /// Accepts another dictionary or a bare name string; anything else, including null, gives
        /// -1. For example, a dictionary named "B" compared with "A" gives a positive result by
        /// string comparison.
        /// </summary>
        public virtual int CompareTo(object obj) {
            RrxDictionaryBaseData other = (obj as RrxDictionaryBaseData);
            if ((other != null)) {
                return this.msDictionaryName.CompareTo(other.msDictionaryName);
            }
            string name = (obj as string);
            if ((name != null)) {
                return this.msDictionaryName.CompareTo(name);
            }
            return -1;
        }
        
        /// <summary>
        /// Every context identifies the dictionary by its name.
        /// </summary>
        public virtual object getDataId(int context) {
            return this.msDictionaryName;
        }
        
        /// <summary>
        /// The base returns null, so a base dictionary cannot create a copy of itself through this
        /// method.
        /// </summary>
        public virtual object createNew() {
            return null;
        }
        
        /// <summary>
        /// Objects that are not dictionaries are ignored. The template is shared by reference, and
        /// the items are copied into the existing set with the given context.
        /// </summary>
        public virtual void copyFrom(object obj, int context) {
            RrxDictionaryBaseData other = (obj as RrxDictionaryBaseData);
            if ((other != null)) {
                this.msDictionaryName = other.msDictionaryName;
                this.mWorkWithData = other.mWorkWithData;
                this.mDictionaryItems.copyFrom(other.mDictionaryItems, context);
                this.mbHasDefaultDictionaryItem = other.mbHasDefaultDictionaryItem;
                this.mbOpened = other.mbOpened;
                this.msDefaultItemName = other.msDefaultItemName;
                this.msActiveFamilyDictionary = other.msActiveFamilyDictionary;
                this.mParameterId = other.mParameterId;
            }
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus getParameters(RrxPersistencyContext context) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus setParameters(RrxPersistencyContext context) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        /// <summary>
        /// createNewItem. Creating a new Dictionary item.
        /// </summary>
        public virtual RrxDictionaryItemData createNewItem() {
            // The item is not added to the set here; createDefaultItem, addItem and duplicateItem
            // each add it after setting its name.
            RrxDictionaryItemData workWithData = this.mWorkWithData;
            if ((workWithData == null)) {
                return null;
            }
            RrxDictionaryItemData item = (workWithData.createNew() as RrxDictionaryItemData);
            if ((item == null)) {
                return null;
            }
            item.getHandle().setNewId();
            item.OwnerDictionary = this;
            return item;
        }
        
        /// <summary>
        /// The default item gets msDefaultItemName, which may be null if DefaultItemName was never
        /// set.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus createDefaultItem() {
            if ((this.mWorkWithData == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            RrxDictionaryItemData item = this.createNewItem();
            if ((item == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            item.Name = this.msDefaultItemName;
            this.mDictionaryItems.add(item);
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }
        
        /// <summary>
        /// Reads through a kElementParameters persistency context on the current document's
        /// ProjectInformation, with contextType stored as its DataType. The context is disposed in
        /// finally on every path, including the early return and exceptions.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus open(int contextType) {
            RrxPersistencyContext context = null;
            Jalranix.RrxEnums.ResultStatus status;
            try {
                RrxPersistencyContext created = new RrxPersistencyContext(Jalranix.RrxEnums.PersistencyType.kElementParameters);
                context = created;
                context.Element = Jalranix.RrxUtils.RrxContext.currentContext().document().ProjectInformation;
                context.DataType = contextType;
                status = this.getParameters(context);
                // On a failed load mbOpened stays false, so a later getDictionary call with open
                // set tries again. The base getParameters always returns kNotImplementedYet, so a
                // derived class must override it to open at all.
                if ((status == Jalranix.RrxEnums.ResultStatus.kOk) == false) {
                    return status;
                }
                // The default item is added only after a successful load and only if the load left
                // no items. If creating it fails, its status is returned, but mbOpened is still
                // set, so no later call retries.
                if ((this.mbHasDefaultDictionaryItem 
                            && (this.mDictionaryItems.size() == 0))) {
                    status = this.createDefaultItem();
                }
                this.mbOpened = true;
                return status;
            }
            finally {
                // context is still null only if the persistency context constructor threw.
                if (((context == null) 
                            == false)) {
                    ((System.IDisposable)(context)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// -1 is the same value the manager passes when it calls this overload, so both paths give
        /// the context a DataType of -1.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus open() {
            return this.open(-1);
        }
        
        /// <summary>
        /// Writes through setParameters to the same ProjectInformation element that open reads. The
        /// base setParameters returns kNotImplementedYet.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus save() {
            // Unlike open, no DataType is set on this context.
            RrxPersistencyContext context = null;
            Jalranix.RrxEnums.ResultStatus status;
            try {
                RrxPersistencyContext created = new RrxPersistencyContext(Jalranix.RrxEnums.PersistencyType.kElementParameters);
                context = created;
                context.Element = Jalranix.RrxUtils.RrxContext.currentContext().document().ProjectInformation;
                status = this.setParameters(context);
                if ((status == Jalranix.RrxEnums.ResultStatus.kOk) == false) {
                    return status;
                }
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
            finally {
                if (((context == null) 
                            == false)) {
                    ((System.IDisposable)(context)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// addItem.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus addItem(string dictionaryItemName, RrxDictionaryItemData dictionaryItemData) {
            // The name must be new in context -2. The payload is copied first and the name is set
            // after, so the given name replaces any name that copyFrom brought in. The result is
            // the set's own add status.
            RrxDictionaryItemData existing = (this.mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData);
            if ((existing != null)) {
                return Jalranix.RrxEnums.ResultStatus.kAlreadyInList;
            }
            RrxDictionaryItemData item = this.createNewItem();
            if ((item == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            item.copyFrom(dictionaryItemData, -1);
            item.Name = dictionaryItemName;
            return this.mDictionaryItems.add(item);
        }
        
        /// <summary>
        /// duplicateItem.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus duplicateItem(string dictionaryItemName, string dictionaryItemNewName) {
            // The source is looked up before the new name is checked, so a missing source gives
            // kError even if the new name is also taken. Duplicating "A" to "A" gives
            // kAlreadyInList.
            if ((dictionaryItemName == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            if ((dictionaryItemNewName == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            RrxDictionaryItemData source = (this.mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData);
            if ((source == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            RrxDictionaryItemData existing = (this.mDictionaryItems.get(dictionaryItemNewName, -2) as RrxDictionaryItemData);
            if ((existing != null)) {
                return Jalranix.RrxEnums.ResultStatus.kAlreadyInList;
            }
            RrxDictionaryItemData item = this.createNewItem();
            if ((item == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            item.copyFrom(source, -1);
            item.Name = dictionaryItemNewName;
            return this.mDictionaryItems.add(item);
        }
        
        /// <summary>
        /// deleteItem.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus deleteItem(string dictionaryItemName) {
            // The size check comes before the name lookup. With a default item and only one item
            // left, any name, even an unknown one, gives kNotExecutable. With two items, deleting
            // one works.
            if ((dictionaryItemName == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            if ((this.mbHasDefaultDictionaryItem 
                        && (this.mDictionaryItems.size() < 2))) {
                return Jalranix.RrxEnums.ResultStatus.kNotExecutable;
            }
            RrxDictionaryItemData item = (this.mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData);
            if ((item == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            return this.mDictionaryItems.remove(item);
        }
        
        /// <summary>
        /// renameItem.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus renameItem(string dictionaryItemName, string dictionaryItemNewName) {
            // Renaming an item to its own current name finds it as existing and gives
            // kAlreadyInList.
            if ((dictionaryItemName == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            if ((dictionaryItemNewName == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            RrxDictionaryItemData item = (this.mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData);
            if ((item == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            RrxDictionaryItemData existing = (this.mDictionaryItems.get(dictionaryItemNewName, -2) as RrxDictionaryItemData);
            if ((existing != null)) {
                return Jalranix.RrxEnums.ResultStatus.kAlreadyInList;
            }
            // The item is taken out before its Name changes and put back afterwards, so the set
            // files it under its new name. The statuses of remove and add are not passed on.
            this.mDictionaryItems.remove(item);
            item.Name = dictionaryItemNewName;
            this.mDictionaryItems.add(item);
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }
        
        /// <summary>
        /// getItemNames.
        /// </summary>
        public virtual Jalranix.RrxUtils.RrxArray getItemNames([MarshalAs(UnmanagedType.U1)] bool bForEditing) {
            // Reads the items through the context -2 index. Entries that are not dictionary items
            // are skipped, so the result can be shorter than the set.
            int i;
            Jalranix.RrxUtils.RrxArray names = new Jalranix.RrxUtils.RrxArray();
            if ((names == null)) {
                return null;
            }
            int count = this.mDictionaryItems.size();
            for (i = 0; (i < count); i = (i + 1)) {
                RrxDictionaryItemData item = (this.mDictionaryItems.getAt(i, -2) as RrxDictionaryItemData);
                if ((item == null)) {
                    continue;
                }
                names.add(item.Name);
            }
            return names;
        }
        
        /// <summary>
        /// getFamilyNames.
        /// </summary>
        public virtual Jalranix.RrxUtils.RrxArray getFamilyNames() {
            return null;
        }
        
        /// <summary>
        /// isCreated.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isCreated() {
            // The manager's isCreated forwards here, so a base dictionary always reports false.
            return false;
        }
        
        /// <summary>
        /// Registration and template are kept. The next open reloads, and it adds the default item
        /// again if one is required.
        /// </summary>
        public virtual void reset() {
            this.mDictionaryItems.deleteAll();
            this.mbOpened = false;
        }
        
        /// <summary>
        /// toString.
        /// </summary>
        public void toString(ref string str) {
            // A null str stays null and nothing is appended. Otherwise each item appends its own
            // text followed by a newline, in the set's default order.
            if ((str == null)) {
                return;
            }
            int count = this.mDictionaryItems.size();
            for (int i = 0; (i < count); i = (i + 1)) {
                RrxDictionaryItemData item = (this.mDictionaryItems.getAt(i) as RrxDictionaryItemData);
                if ((item == null)) {
                    continue;
                }
                item.toString(ref str);
                str = (str + System.Environment.NewLine);
            }
        }
        
        /// <summary>
        /// changeActiveFamilyDictionary.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool changeActiveFamilyDictionary(string familyDictionaryName) {
            return false;
        }
        
        /// <summary>
        /// getActiveFamilyDictionaryName.
        /// </summary>
        public virtual string getActiveFamilyDictionaryName() {
            return string.Empty;
        }
        
        /// <summary>
        /// getActiveFamilyDictionary.
        /// </summary>
        public virtual RrxDictionaryBaseData getActiveFamilyDictionary() {
            return null;
        }
        
        /// <summary>
        /// getDictionaryItemByName.
        /// </summary>
        public virtual RrxDictionaryItemData getDictionaryItemByName(string name) {
            // The base returns null; the other methods of this class find items by name with
            // mDictionaryItems.get in context -2.
            return null;
        }
        
        /// <summary>
        /// isFamilyGroup.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isFamilyGroup() {
            return false;
        }
        
        /// <summary>
        /// Returns kNotImplementable, not the kNotImplementedYet that the persistency stubs return.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus loadFamilyInFamilyGroup(string familyPath) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementable;
        }
        
        /// <summary>
        /// The manager reads this to avoid opening a dictionary that is already open.
        /// </summary>
        public bool Opened {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return this.mbOpened;
            }
        }
        
        public bool HasDefaultItem {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return this.mbHasDefaultDictionaryItem;
            }
        }
        
        /// <summary>
        /// Returns the dictionary's own item set, not a copy.
        /// </summary>
        public Jalranix.RrxUtils.RrxArrayContext DictionaryItems {
            get {
                return this.mDictionaryItems;
            }
        }
        
        public RrxDictionaryItemData WorkWithData {
            get {
                return this.mWorkWithData;
            }
        }
        
        /// <summary>
        /// CompareTo uses this name, so setting it changes which string the manager's lookup
        /// matches.
        /// </summary>
        public string DictionaryName {
            get {
                return this.msDictionaryName;
            }
            set {
                this.msDictionaryName = value;
            }
        }
        
        public string DefaultItemName {
            get {
                return this.msDefaultItemName;
            }
            set {
                this.msDefaultItemName = value;
            }
        }
        
        public Jalranix.RrxEnums.Parameters ParameterId {
            get {
                return this.mParameterId;
            }
            set {
                this.mParameterId = value;
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
