/*
 * Holds one row of a graphical-selection category tree shown in a property grid: a category label,
 * a selected flag, a count, a nesting level and a list of child rows. createProperties defines the
 * three-column "GraphicalSelectionGroup" array. setDataToDialog writes this row at its Level and
 * then recurses into each child row. getDataFromDialog reads back only the Selected checkbox.
 * CompareTo orders rows by category text, and a static default instance is handed to each
 * BrxBbiGraphSelCategoryDataArray that gets constructed.
 */
namespace Jalranix.BrxUi {
    using System;
    
    
    /// <summary>
    /// Implements the property-data contract so that a property context can create, fill and read
    /// back one tree row through the methods below.
    /// </summary>
    public class BrxBbiGraphSelCategoryData : Jalranix.BrxData.BrxProperties.BrxIDataProperties, IDisposable {
        
        private string msSelectionCategory;
        
        private bool mbSelected;
        
        private int mnCount;
        
        /// <summary>
        /// Nesting depth handed to beginSetingData. The constructor starts it at 0, and it is only
        /// changed through the Level setter.
        /// </summary>
        private int mnLevel;
        
        /// <summary>
        /// Child rows. The constructor always creates this array, but the setter can replace it
        /// with null, and setDataToDialog tolerates that.
        /// </summary>
        private BrxBbiGraphSelCategoryDataArray mSubelements;
        
        /// <summary>
        /// Used only as the row identity: getDataId returns it cast to int.
        /// </summary>
        private Jalranix.BrxData.EFilterCategory mFilterCategory;
        
        public string SelectionCategory {
            get {
                return msSelectionCategory;
            }
            set {
                msSelectionCategory = value;
            }
        }
        
        public Jalranix.BrxData.EFilterCategory FilterCategory {
            get {
                return mFilterCategory;
            }
            set {
                mFilterCategory = value;
            }
        }
        
        public bool Selected {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
            get {
                return mbSelected;
            }
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
            set {
                mbSelected = value;
            }
        }
        
        public int Count {
            get {
                return mnCount;
            }
            set {
                mnCount = value;
            }
        }
        
        public BrxBbiGraphSelCategoryDataArray Subelements {
            get {
                return mSubelements;
            }
            set {
                mSubelements = value;
            }
        }
        
        public int Level {
            get {
                return mnLevel;
            }
            set {
                mnLevel = value;
            }
        }
        
        /// <summary>
        /// A new row starts with empty text, unselected, a count of 0, level 0 and an empty child
        /// array marked as not sorted.
        /// </summary>
        public BrxBbiGraphSelCategoryData() {
            this.msSelectionCategory = System.String.Empty;
            this.mbSelected = false;
            this.mnCount = 0;
            this.mnLevel = 0;
            Jalranix.BrxUi.BrxBbiGraphSelCategoryDataArray subelements = new Jalranix.BrxUi.BrxBbiGraphSelCategoryDataArray();
            this.mSubelements = subelements;
            this.mSubelements.IsSorted = false;
        }
        
        /// <summary>
        /// Only the explicit dispose path runs callDestructor, which is empty. A call with false
        /// does nothing.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if ((disposing == true)) {
                this.callDestructor();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Only context -1 falls through to the category comparison. Any other context returns the
        /// fixed value -10 whatever obj is; for example, context 0 gives -10.
        /// </summary>
        public virtual int CompareTo(object obj, int context) {
            if ((context == -1)) {
                return this.CompareTo(obj);
            }
            return -10;
        }
        
        /// <summary>
        /// A null category on this row sorts first (-1), even when the other row's category is also
        /// null. A non-row obj, or a row with null text, sorts after this row (1). Otherwise
        /// String.Compare is used, so "Doors" against "Walls" gives a negative value.
        /// </summary>
        public virtual int CompareTo(object obj) {
            if ((this.msSelectionCategory == null)) {
                return -1;
            }
            Jalranix.BrxUi.BrxBbiGraphSelCategoryData other = obj as Jalranix.BrxUi.BrxBbiGraphSelCategoryData;
            if ((other == null)) {
                return 1;
            }
            if ((other.msSelectionCategory == null)) {
                return 1;
            }
            return System.String.Compare(this.msSelectionCategory, other.msSelectionCategory);
        }
        
        /// <summary>
        /// The context is ignored. A row with the same filter category always yields the same boxed
        /// int.
        /// </summary>
        public virtual object getDataId(int context) {
            return ((int)(this.mFilterCategory));
        }
        
        public virtual object createNew(Jalranix.BrxEnums.NewDataType newDataType) {
            return null;
        }
        
        public virtual void copyFrom(object obj, int context) {
        }
        
        /// <summary>
        /// A null context or a null Properties returns kInvalidInput before any array is created.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus createProperties(Jalranix.BrxData.BrxPropertiesContext context) {
            Jalranix.BrxData.BrxProperties.BrxPropertyArray pArray = null;
            if ((context == null)) {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if ((context.Properties == null)) {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // The status of createPropertyArray is returned unchanged. The columns are added only
            // when an array actually came back.
            Jalranix.BrxEnums.ResultStatus rs = context.Properties.createPropertyArray(ref pArray, "GraphicalSelectionGroup", 0);
            if ((pArray != null)) {
                // Column 0 is the tree-grid category, column 1 the Selected checkbox and column 2
                // the integer count. Only the checkbox passes true as the last argument, and
                // sorting is switched off on all three columns.
                Jalranix.BrxData.BrxProperties.BrxPropertyTreeGrid.createProperty(Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Category), pArray, 0, false).Sortable = false;
                Jalranix.BrxData.BrxProperties.BrxPropertyCheckBox.createProperty(Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Selected), pArray, 1, true).Sortable = false;
                Jalranix.BrxData.BrxProperties.BrxPropertyInteger.createProperty(Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Count), pArray, 2, false).Sortable = false;
            }
            return rs;
        }
        
        public virtual Jalranix.BrxEnums.ResultStatus setDataToDialog(Jalranix.BrxData.BrxPropertiesContext context) {
            // The parameter object is created before the null checks, so the using block also
            // disposes it on the early kInvalidInput returns.
            using (Jalranix.BrxData.BrxProperties.BrxPropertyParameters prop = new Jalranix.BrxData.BrxProperties.BrxPropertyParameters()) {
                if ((context == null)) {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                if ((context.Properties == null)) {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                int nLevel = this.mnLevel;
                // Opens this row in the grid at its own nesting level. Child rows open their own
                // entries later, each with their own Level.
                context.Properties.beginSetingData(this, context.Add, nLevel);
                Jalranix.BrxData.BrxProperties.BrxPropertyArray pArray = null;
                context.Properties.getPropertyArray(ref pArray, "GraphicalSelectionGroup");
                if ((pArray != null)) {
                    // The shared parameter object is reused for all three columns in turn.
                    // Category and Count are explicitly marked read-only after their values are
                    // set, and Selected is written first without that mark.
                    prop.setValue(this.mbSelected, context.Add, false, false, null);
                    Jalranix.BrxData.BrxProperties.BrxPropertyBase.setPropertyValue(Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Selected), pArray, prop);
                    prop.setStringValue(this.msSelectionCategory, context.Add, true, false);
                    prop[Jalranix.BrxEnums.PropertyParametersStatus.kReadOnly] = true;
                    Jalranix.BrxData.BrxProperties.BrxPropertyBase.setPropertyValue(Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Category), pArray, prop);
                    prop.setIntValue(this.mnCount, context.Add, true, false, null);
                    prop[Jalranix.BrxEnums.PropertyParametersStatus.kReadOnly] = true;
                    Jalranix.BrxData.BrxProperties.BrxPropertyBase.setPropertyValue(Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Count), pArray, prop);
                    if (((this.mSubelements == null) 
                                == false)) {
                        if ((this.mSubelements.size() > 0)) {
                            prop.setStringValue("", true, true, true);
                            int nIndex = 0;
                            int nCount = this.mSubelements.size();
                            // Each child row recurses with the same context, so a whole subtree is
                            // written depth-first. Elements that are not category rows are
                            // skipped, and the children's return statuses are ignored.
                            for (
                            ; (nIndex < nCount); 
                            nIndex = (nIndex + 1)) {
                                Jalranix.BrxUi.BrxBbiGraphSelCategoryData subData = this.mSubelements.getAt(nIndex) as Jalranix.BrxUi.BrxBbiGraphSelCategoryData;
                                if ((subData == null) 
                                            == false) {
                                    subData.setDataToDialog(context);
                                }
                            }
                        }
                    }
                }
                // After the null checks this returns kOk, even when the "GraphicalSelectionGroup"
                // array was not found.
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }
        }
        
        /// <summary>
        /// Reads back only the Selected checkbox, directly into mbSelected by reference. Category,
        /// count and child rows are not read from the dialog.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getDataFromDialog(Jalranix.BrxData.BrxPropertiesContext context) {
            using (Jalranix.BrxData.BrxHandle handle = new Jalranix.BrxData.BrxHandle(true)) {
                Jalranix.BrxData.BrxProperties.BrxPropertyArray pArray = null;
                if ((context.Properties == null)) {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                context.Properties.beginGettingData(this);
                context.Properties.getPropertyArray(ref pArray, "GraphicalSelectionGroup");
                if ((pArray != null)) {
                    Jalranix.BrxData.BrxProperties.BrxPropertyCheckBox.getPropertyValue(ref this.mbSelected, Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kBuildingBookGraphicalSelection_Selected), pArray);
                }
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }
        }
        
        /// <summary>
        /// Accepts any non-null property as kOk without changing any state. A null property gives
        /// kInvalidInput.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus onPropertyModified(Jalranix.BrxData.BrxProperties.BrxPropertyBase propertyModified, Jalranix.BrxData.BrxPropertiesContext context) {
            if ((propertyModified != null)) {
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }
            return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Always reports kNotImplementedYet, whatever obj is.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus highlight(object obj) {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        /// <summary>
        /// Built during static initialization of this class. Its constructor in turn runs the array
        /// constructor, which reads this same field.
        /// </summary>
        public static Jalranix.BrxUi.BrxBbiGraphSelCategoryData mDefaultData = new Jalranix.BrxUi.BrxBbiGraphSelCategoryData();

        private void callDestructor() {
        }
    }
}
