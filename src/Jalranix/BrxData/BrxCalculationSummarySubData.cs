/*
 * Holds one row of a calculation summary tree: a name, a grid depth, a filter category, a count,
 * twenty-one measured quantities, a flag set recording which of the 23 columns hold data, and a
 * list of child rows of the same type. A dialog first calls createProperties to build the
 * "Calculation Summary Group" with one property per column. It then calls setDataToDialog, which
 * writes this row's cells and recurses depth first into the children with the same context.
 * Unfilled columns show "-" and are hidden, while filled ones raise per-column counters in a
 * summary array taken from the context's ExtraDataArray. copyFrom rebuilds a whole row tree from
 * another row, CompareTo orders siblings by category or by name, and the dialog-to-row methods
 * return kNotImplementedYet.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummarySubData : BrxProperties.BrxIDataProperties, IDisposable
    {
        /// <summary>
        /// Each value from kName to kVerticalArea is both a property id in the grid and a bit index
        /// in FilledColumns. kSize (23) is the column count and kNone (-1) means no column.
        /// </summary>
        public enum EColumns {
            kNone   = -1,
            kFirst  = 0,
            /// <summary>
            /// kFirst and kName share 0, so iterating from kFirst starts at the name column.
            /// </summary>
            kName   = 0,
            /// <summary>
            /// Each later member takes the next integer, so kCount is 1, kArea 2, and so on up to
            /// kVerticalArea at 22. Inserting a member shifts every later property id and flag bit
            /// together, but the literal 22 in the indexer does not follow and would have to be
            /// changed by hand.
            /// </summary>
            kCount  ,
            kArea   ,
            kVolume ,
            kLength  ,
            kCircumference ,
            kInnerReveals ,
            kOuterReveals ,
            kSideArea ,
            kGirthedArea ,
            kFootingArea ,
            kFreeSurface ,
            kTouchingFace ,
            kFrontFaces ,
            kExteriorSurface ,
            kInteriorSurface ,
            kGableLength ,
            kEaveLength ,
            kRidgeLength ,
            kHipRafterLength ,
            kValleyLength ,
            kFootprintArea ,
            kVerticalArea ,
            /// <summary>
            /// Sizes the flag set in the constructor. It is one past the last real column, so it
            /// has to stay the final member for that size to cover every column.
            /// </summary>
            kSize,
        }

        /// <summary>
        /// Grid depth of a summary row: a category, then its families, types and materials.
        /// </summary>
        public enum ECategoryLevels {
            kCategory,
            kFamily,
            kType,
            kMaterial
        }

        /// <summary>
        /// Disposal with false releases nothing. With true, the flag set is disposed in a finally
        /// block, so it is released even if the step before it throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // bsc has an empty body, so at present the finally block is the only effect.
                    // Anything later placed in bsc runs while the flag set is still alive.
                    bsc();
                }
                finally
                {
                    ((IDisposable)(mFilledColumns)).Dispose();
                }
            }
        }


        /// <summary>
        /// This is the standard dispose pattern: managed cleanup runs, then finalization is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// This shared instance has the name "-" and count 0. Because it is static, any change made
        /// through it is seen everywhere.
        /// </summary>
        public static BrxCalculationSummarySubData mDefaultData = new BrxCalculationSummarySubData("-", 0);
        /// <summary>
        /// The name is the row's data id and the first cell written to the grid. It is also the
        /// sort key whenever category ordering does not apply.
        /// </summary>
        protected string msName;       
        /// <summary>
        /// This is an absolute depth. setDataToDialog subtracts context.IntData from it, and
        /// copyFrom replaces it with the source row's value.
        /// </summary>
        protected int mnGridLevel;


        /// <summary>
        /// Starts as kInvalid. CompareTo orders by category only when this row and the other row
        /// both hold a value in [kWalls, kNbr).
        /// </summary>
        protected EFilterCategory mFilterCategory;
        /// <summary>
        /// Written as an integer cell, and only when the kCount flag is set. Otherwise the cell
        /// shows "-" whatever number is stored here.
        /// </summary>
        protected int mnCount;
        /// <summary>
        /// Each measured value below starts at 0.0 and reaches the grid only when its EColumns flag
        /// is set. A nonzero value whose flag is clear still displays as "-".
        /// </summary>
        protected double mdArea;
        protected double mdVolume;
        protected double mdLength;
        protected double mdCircumference;
        protected double mdInnerReveals;
        protected double mdOuterReveals;
        protected double mdSideArea;
        protected double mdGirthedArea;
        protected double mdFootingArea;
        protected double mdFreeSurface;
        protected double mdTouchingFace;
        protected double mdFrontFaces;
        /// <summary>
        /// Field order here differs from EColumns order: interior comes before exterior, and
        /// footprint comes before the roof lengths. copyFrom and setDataToDialog pair fields with
        /// columns by name, so this declaration order has no effect on the grid.
        /// </summary>
        protected double mdInteriorSurfaces;
        protected double mdExteriorSurfaces;
        protected double mdFootprintArea;
        protected double mdGableLength;
        protected double mdEaveLength;
        protected double mdRidgeLength;
        protected double mdHipRafterLength;
        protected double mdValleyLength;
        protected double mdVerticalArea;
        /// <summary>
        /// The flag set is readonly and owned by this row. It is disposed in Dispose(bool) and its
        /// contents are overwritten in copyFrom.
        /// </summary>
        protected readonly BrxBitFlag mFilledColumns;



        /// <summary>
        /// The components are not disposed here; Dispose releases only the flag set.
        /// </summary>
        protected BrxCalculationSummarySubDataArray mComponents;


        /// <summary>
        /// Called from Dispose(true) inside the try block, before the flag set is disposed in the
        /// finally block.
        /// </summary>
        void bsc()
        {
        }

        /// <summary>
        /// A row named sName at grid depth nGridLevel, with no column filled and no sub-rows.
        /// </summary>
        public BrxCalculationSummarySubData(string sName, int nGridLevel)
        {
            msName = sName;
            mnGridLevel = nGridLevel;
            // No category until the caller gives one: such rows order by name among their siblings.
            mFilterCategory = EFilterCategory.kInvalid;
            // Sized from kSize, so every value from kName to kVerticalArea has a bit. A column
            // inserted before kSize gets its bit here with no further change.
            mFilledColumns = new BrxBitFlag((uint)EColumns.kSize);
            // Each row gets its own empty child array. copyFrom calls removeAll on it without a
            // null test, whereas setDataToDialog tests for null before recursing.
            mComponents = new BrxCalculationSummarySubDataArray();
        }


        /// <summary>
        /// This ordering always goes by name, unlike the one-argument overload, which can order by
        /// filter category.
        /// </summary>
        public virtual int CompareTo(object obj,int context )
        {            
            // The context argument is ignored and the name is compared directly with obj.
            return msName.CompareTo(obj);
        }

        /// <summary>
        /// Example: a row with category kWalls compared with a row still at kInvalid fails the
        /// range test on the second row, so the two are ordered by name even though one has a
        /// category.
        /// </summary>
        public virtual int CompareTo(Object obj)
        {
           
            // The as cast yields null for any object that is not a summary row, and that case
            // takes the final else branch.
            BrxCalculationSummarySubData c = obj as BrxCalculationSummarySubData;

            EFilterCategory lf;
            if (c!=null) 
            {                
                EFilterCategory iFilterCategoryOtherObj = c.mFilterCategory;
                // When both rows' categories fall in the range [kWalls, kNbr), rows are ordered
                // by category. Otherwise they are ordered by name.
                if (iFilterCategoryOtherObj >= EFilterCategory.kWalls && iFilterCategoryOtherObj < EFilterCategory.kNbr &&
                    mFilterCategory >= EFilterCategory.kWalls && mFilterCategory < EFilterCategory.kNbr)
                {
                    lf = iFilterCategoryOtherObj;
                    // In this branch the names are not consulted, so rows of the same category are
                    // not separated by name here.
                    return (int)BrxUtilDb.compare((int)mFilterCategory, (int)lf);
                }
                else
                {
                    // string.CompareTo(string) compares using the current culture, so the order of
                    // names can depend on the culture of the running thread.
                    return msName.CompareTo(c.msName);
                }
            }
            else
                return msName.CompareTo(obj);
        }

		/// <summary>
		/// The context argument is not read.
		/// </summary>
		public virtual Object getDataId(int context)
        {
            // The data id is the name, so rows with the same name share an id.
            return  msName;
        }

		/// <summary>
		/// This type does not create new items, so callers receive null.
		/// </summary>
		public virtual Object createNew(NewDataType newDataType)
        {
            return  null;
        }

		/// <summary>
		/// When this method returns, this row and obj share no child objects, because the children
		/// are rebuilt rather than copied by reference. The flag set is copied into this row's
		/// existing instance, so mFilledColumns stays the same readonly object that this row owns.
		/// </summary>
		public virtual void copyFrom(Object obj,int context )
        {
            BrxCalculationSummarySubData c = obj as BrxCalculationSummarySubData;
            // If the source is not this type, the call does nothing and this row keeps its current
            // state.
            if ( c != null)
            {
                msName = c.msName;
                mnGridLevel = c.mnGridLevel;              
                mFilterCategory = c.mFilterCategory;   
                mnCount = c.mnCount;
                mdArea = c.mdArea;
                mdVolume = c.mdVolume;
                mdLength = c.mdLength;
                mdCircumference = c.mdCircumference;
                mdInnerReveals = c.mdInnerReveals; 
                mdOuterReveals = c.mdOuterReveals;
                mdSideArea = c.mdSideArea ;
                mdGirthedArea = c.mdGirthedArea;
                mdFootingArea = c.mdFootingArea;
                mdFreeSurface = c.mdFreeSurface;
                mdTouchingFace = c.mdTouchingFace;
                mdFrontFaces = c.mdFrontFaces;
                mdInteriorSurfaces = c.mdInteriorSurfaces;
                mdExteriorSurfaces = c.mdExteriorSurfaces;
                mdGableLength = c.mdGableLength;
                mdEaveLength = c.mdEaveLength;
                mdRidgeLength = c.mdRidgeLength;
                mdHipRafterLength = c.mdHipRafterLength;
                mdValleyLength = c.mdValleyLength;
                mdFootprintArea = c.mdFootprintArea;
                mdVerticalArea = c.mdVerticalArea;
                // The filled-column flags are copied along with the values, so the copy shows and
                // hides the same columns as the source.
                mFilledColumns.op_Assign(c.mFilledColumns);

                // The sub-rows are replaced, not merged. Any existing components are removed
                // first, and each source child is deep-copied recursively into a new instance.
                mComponents.removeAll();
                // iSize is read once before the loop. Example: a source with three children, one
                // of another type, leaves this row with two children, each of them carrying its
                // own copied grandchildren.
                for (int i = 0, iSize = c.mComponents.size(); i < iSize; ++i)
                {
                    BrxCalculationSummarySubData iSourceLineDisplayData = c.mComponents.getAt(i) as BrxCalculationSummarySubData;
                    // Entries that are not BrxCalculationSummarySubData are skipped, so the copy
                    // can hold fewer components than the source.
                    if (iSourceLineDisplayData != null)
                    {
                        int count = iSourceLineDisplayData.mnCount;
                        // The constructor's second argument is a grid level. The value it receives
                        // here is replaced by the source child's level in the copyFrom call that
                        // follows, so the new child ends with the source child's name, level,
                        // values and flags.
                        BrxCalculationSummarySubData iLineDisplayData = new BrxCalculationSummarySubData(iSourceLineDisplayData.msName, count);
                        // The context -1 is passed down to the children; this method does not read
                        // its context argument.
                        iLineDisplayData.copyFrom(iSourceLineDisplayData, -1);
                        // Children are appended in source order, so the copy keeps the source's
                        // sibling order.
                        mComponents.add(iLineDisplayData);
                    }
                }               
            }
        }

        /// <summary>
        /// Renaming changes the data id and the name-based sort order together, because both read
        /// msName.
        /// </summary>
        public string Name
        {
            get { return msName; }
            set { msName = value; }
        }

        /// <summary>
        /// The grid receives this value minus context.IntData, so changing it moves the row's depth
        /// relative to the context's base level.
        /// </summary>
        public int GridLevel
        {
            get { return mnGridLevel; }
            set { mnGridLevel = value; }
        }

        /// <summary>
        /// Set a value in [kWalls, kNbr) to have CompareTo order this row by category against other
        /// rows that also have a category.
        /// </summary>
        public EFilterCategory FilterCategory
        {
            get { return mFilterCategory; }
            set { mFilterCategory = value; }
        }
        /// <summary>
        /// Setting Count does not mark the column as filled. The kCount flag must also be set
        /// through FilledColumns before the value is shown.
        /// </summary>
        public int Count
        {
            get { return mnCount; }
            set { mnCount = value; }
        }
        /// <summary>
        /// As with every measured value, assigning Area alone leaves the cell as "-".
        /// this[EColumns.kArea] must also be true for setDataToDialog to write the number.
        /// </summary>
        public double Area
        {
            get { return mdArea; }
            set { mdArea = value; }
        }
        public double Volume
        {
            get { return mdVolume; }
            set { mdVolume = value; }
        }
        public double Length
        {
            get { return mdLength; }
            set { mdLength = value; }
        }
        public double Circumference
        {
            get { return mdCircumference; }
            set { mdCircumference = value; }
        }

        public double InnerReveals
        {
            get { return mdInnerReveals; }
            set { mdInnerReveals = value; }
        }
        public double OuterReveals
        {
            get { return mdOuterReveals; }
            set { mdOuterReveals = value; }
        }

        public double SideArea
        {
            get { return mdSideArea; }
            set { mdSideArea = value; }
        }
        public double GirthedArea
        {
            get { return mdGirthedArea; }
            set { mdGirthedArea = value; }
        }

        public double FootingArea
        {
            get { return mdFootingArea; }
            set { mdFootingArea = value; }
        }
        public double FreeSurface
        {
            get { return mdFreeSurface; }
            set { mdFreeSurface = value; }
        }

        public double TouchingFace
        {
            get { return mdTouchingFace; }
            set { mdTouchingFace = value; }
        }
        public double FrontFaces
        {
            get { return mdFrontFaces; }
            set { mdFrontFaces = value; }
        }

        public double InteriorSurfaces
        {
            get { return mdInteriorSurfaces; }
            set { mdInteriorSurfaces = value; }
        }
        /// <summary>
        /// The plural property and field feed the column named kExteriorSurface. setDataToDialog
        /// makes that pairing.
        /// </summary>
        public double ExteriorSurfaces
        {
            get { return mdExteriorSurfaces; }
            set { mdExteriorSurfaces = value; }
        }
        public double GableLength
        {
            get { return mdGableLength; }
            set { mdGableLength = value; }
        }
        public double EaveLength
        {
            get { return mdEaveLength; }
            set { mdEaveLength = value; }
        }
        public double RidgeLength
        {
            get { return mdRidgeLength; }
            set { mdRidgeLength = value; }
        }
        public double HipRafterLength
        {
            get { return mdHipRafterLength; }
            set { mdHipRafterLength = value; }
        }
        public double ValleyLength
        {
            get { return mdValleyLength; }
            set { mdValleyLength = value; }
        }
        public double FootprintArea
        {
            get { return mdFootprintArea; }
            set { mdFootprintArea = value; }
        }
        public double VerticalArea
        {
            get { return mdVerticalArea; }
            set { mdVerticalArea = value; }
        }
        /// <summary>
        /// Replacing the component array swaps the reference only, so the previous array is left to
        /// its other holders.
        /// </summary>
        public BrxCalculationSummarySubDataArray Components
        {
            get { return mComponents; }
            // The array is replaced without being disposed or copied. setDataToDialog accepts null
            // here, but copyFrom calls removeAll on it directly.
            set { mComponents = value; }
        }






        /// <summary>
        /// The IndexerName attribute sets the name that languages without indexer syntax see. C#
        /// callers still write row[EColumns.kArea].
        /// </summary>
        [IndexerName("FilledColumns")]
        public bool this[EColumns column]
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result;
                // Columns 0 through 22 (kName through kVerticalArea) are the only ones tracked;
                // anything else, including kNone (-1, which becomes 4294967295 as uint) and kSize
                // (23), reads as not filled. The unsigned cast folds the negative check into one
                // comparison.
                if ((uint)column > 22u)
                {
                    result = false;
                }
                else
                {
                    // The getter reads isModified while setDataToDialog tests isSetFlag on the
                    // same bits; both take the column index as the flag position.
                    result =  mFilledColumns.isModified((uint)column);
                }
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Writes outside 0..22 are dropped silently, so setting kNone or kSize never
                // touches the flag set.
                if ((uint)column <= 22u)
                {
                    // The column's numeric value is used directly as the bit position in the
                    // 23-bit flag set.
                    mFilledColumns.setModified((uint)column, value);
                }
            }
        }



		/// <summary>
		/// Builds the layout the grid needs before any row writes data. It creates a context menu
		/// through a temporary BrxQuantityElementBaseData, then the "Calculation Summary Group"
		/// with one property per column, in EColumns order.
		/// </summary>
		public virtual ResultStatus createProperties(BrxPropertiesContext context)
        {
            // Each input is checked in turn and any missing piece returns eInvalidInput before the
            // context is changed.
            if(context==null)
                return ResultStatus.kInvalidInput;

            // lipa starts as null because getPropertyArray fills it by ref. If it is still null
            // after that call, the group is missing.
            BrxPropertyArray lipa = null;
            // setDataToDialog fetches the same module's resource manager. Both methods find each
            // property by the localized label returned for a key, so a key renamed in one method
            // must be renamed in the other.
            BrxResourceManager iResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (iResourceManager == null)
                return ResultStatus.kInvalidInput;


            BrxPropertyArrayArray ipas = context.Properties;
            if (ipas == null)
                return ResultStatus.kInvalidInput;



            // The context is tagged with this row before the context menu is built, so later
            // handlers can reach the row through ExtraData.
            context.ExtraData = this;
            ResultStatus iResultStatus;
            // The helper element is disposed once the properties are created, including on the
            // early return.
            using (var iLineDisplayData = new BrxQuantityElementBaseData())
            {
                // Only the fifth flag is true. A status other than eOk is returned before any
                // property is created.
                iResultStatus = iLineDisplayData.createContextMenu(context, false, false, false, true, false, false, false);
                if (iResultStatus != ResultStatus.kOk)
                    return iResultStatus;

                // The group is reused if it already exists and is created only if it is missing,
                // so repeat calls do not add a second group.
                ipas.getPropertyArray(ref lipa, "Calculation Summary Group");
                if (lipa == null)
                {//create a new one in this case
                    ipas.createPropertyArray(ref lipa, "Calculation Summary Group", 0);
                    // A failed group creation returns kInvalidInput after context.ExtraData
                    // already points at this row and the context menu has been built.
                    if (lipa == null)
                        return ResultStatus.kInvalidInput;
                }
                // The property ids are the EColumns values, so the grid columns and the
                // FilledColumns flags share one index space. Changing the enum order moves both
                // together.
                BrxPropertyBase p = BrxPropertyTreeGrid.createProperty(iResourceManager.getString("FieldName"), lipa, (int)EColumns.kName, false);
                // Name and count are the only columns that cannot be hidden; every measured column
                // can be hidden.
                p.CanBeHidden = false;
                // The count column is an integer property, matching the setIntValue call in
                // setDataToDialog.
                p = BrxPropertyInteger.createProperty(iResourceManager.getString("FieldCount"), lipa, (int)EColumns.kCount, false);
                p.CanBeHidden = false;
                // Every float column gets a unit. Thirteen use Units.kArea, seven use
                // Units.kLength and one uses Units.kVolume. These 21 measured columns, together
                // with name and count, make the 23 columns counted by kSize.
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldAreaSurface"), lipa, (int)EColumns.kArea, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldVolume"), lipa, (int)EColumns.kVolume, Units.kVolume, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldLength"), lipa, (int)EColumns.kLength, Units.kLength, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldCircumference"), lipa, (int)EColumns.kCircumference, Units.kLength, false);
                // Inner and outer reveals are created with the area unit, not the length unit.
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldInnerReveals"), lipa, (int)EColumns.kInnerReveals, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldOuterReveals"), lipa, (int)EColumns.kOuterReveals, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldSideArea"), lipa, (int)EColumns.kSideArea, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldGirthedArea"), lipa, (int)EColumns.kGirthedArea, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldFootingArea"), lipa, (int)EColumns.kFootingArea, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldFreeSurface"), lipa, (int)EColumns.kFreeSurface, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldTouchingFace"), lipa, (int)EColumns.kTouchingFace, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldFrontFaces"), lipa, (int)EColumns.kFrontFaces, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldExteriorSurface"), lipa, (int)EColumns.kExteriorSurface, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldInteriorSurface"), lipa, (int)EColumns.kInteriorSurface, Units.kArea, false);
                // The five roof edge columns, from gable length to valley length, all use the
                // length unit. Their property ids run from 16 to 20.
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldGableLength"), lipa, (int)EColumns.kGableLength, Units.kLength, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldEaveLength"), lipa, (int)EColumns.kEaveLength, Units.kLength, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldRidgeLength"), lipa, (int)EColumns.kRidgeLength, Units.kLength, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldHipRafterLength"), lipa, (int)EColumns.kHipRafterLength, Units.kLength, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldValleyLength"), lipa, (int)EColumns.kValleyLength, Units.kLength, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldFootprintArea"), lipa, (int)EColumns.kFootprintArea, Units.kArea, false);
                BrxPropertyFloat.createProperty(iResourceManager.getString("FieldVerticalArea"), lipa, (int)EColumns.kVerticalArea, Units.kArea, false);

            }
            // kOk is returned once all 23 create calls have been made. The values those calls
            // return are not examined.
            return ResultStatus.kOk;
        }

		/// <summary>
		/// Writes this row into the grid, then its children, in a fixed order: begin the row, write
		/// the name, write the other 22 columns in EColumns order, then recurse into each child.
		/// </summary>
		public virtual ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            using (BrxPropertyParameters iLineDisplayPropertyParameters = new BrxPropertyParameters())
            {
                // The null checks sit inside the using block, so the parameters object is disposed
                // on every early return as well.
                if (context == null)
                    return ResultStatus.kInvalidInput;
                BrxPropertyArrayArray ipas = context.Properties;
                if (ipas == null)
                    return ResultStatus.kInvalidInput;


                // Statistics are gathered only when the first ExtraDataArray entry is a
                // BrxCalculationSummarySubDataArray. Otherwise values are still written and
                // nothing is counted.
                BrxCalculationSummarySubDataArray liBrxCalculationSummarySubDataArray = null;
                // The null test and the Count > 0 test both guard the read at index 0, so a
                // missing or empty ExtraDataArray turns the statistics off.
                if (context.ExtraDataArray != null && context.ExtraDataArray.Count > 0)
                    liBrxCalculationSummarySubDataArray = context.ExtraDataArray[0] as BrxCalculationSummarySubDataArray;

                // The level handed to the grid is this row's GridLevel relative to
                // context.IntData. Example: a row at level 3 under a context value of 1 is placed
                // at relative level 2.
                ipas.beginSetingData(this, context.Add, (mnGridLevel - context.IntData));

                // The group and resource lookups come after beginSetingData, so an early return
                // from here on happens after the grid has already begun this row.
                BrxPropertyArray lipa = null;
                ipas.getPropertyArray(ref lipa, "Calculation Summary Group");
                // This method never creates the group. createProperties must already have built
                // "Calculation Summary Group", or this returns eInvalidInput.
                if (lipa == null)
                    return ResultStatus.kInvalidInput;

                BrxResourceManager iResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
                if (iResourceManager == null)
                    return ResultStatus.kInvalidInput;

                // The name is written with no flag test, so even a row with no filled columns
                // shows its name.
                iLineDisplayPropertyParameters.setStringValue(msName, context.Add, true, false);
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldName"), lipa, iLineDisplayPropertyParameters);

                // Each column follows the same pattern: if its flag is unset, the cell gets the
                // placeholder "-" and is hidden. If it is set, the value is shown and the column's
                // counter in the parent array's ColumnContainsData goes up by one. Name is the
                // exception and is always written, with no flag test.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kCount))
                {
                    // The placeholder is a string even for the integer column, so the value type
                    // handed to the count cell differs between filled and unfilled rows.
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    // The count uses setIntValue and every later column uses setFloatValue,
                    // matching the integer and float properties made in createProperties.
                    iLineDisplayPropertyParameters.setIntValue(mnCount, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kCount)
                    {
                        // The counter goes up once for each row whose column is filled, and that
                        // includes nested sub-rows. Example: a row with count filled and two
                        // filled sub-rows adds 3 to ColumnContainsData[1].
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kCount] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kCount] = iColumnCount;
                    }
                }
                // ePP_DONT_PROCESS is set again before every setPropertyValue, since the branches
                // above only touch ePP_DONT_SHOW. The same parameters object is reused for every
                // column, so whatever earlier columns set carries over unless it is overwritten.
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldCount"), lipa, iLineDisplayPropertyParameters);

                // Area is looked up by the key FieldAreaSurface, not FieldArea, in both this
                // method and createProperties.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kArea))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdArea, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kArea)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kArea] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kArea] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldAreaSurface"), lipa, iLineDisplayPropertyParameters);

                // Volume is the only column created with Units.kVolume. The stored double is
                // passed unchanged, and no conversion happens here.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kVolume))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdVolume, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kVolume)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kVolume] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kVolume] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldVolume"), lipa, iLineDisplayPropertyParameters);

                // Example: with kLength set and mdLength at 12.5, the cell receives 12.5 and is
                // shown. With the flag clear, the cell reads "-" whatever mdLength holds.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kLength))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdLength, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kLength)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kLength] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kLength] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldLength"), lipa, iLineDisplayPropertyParameters);

                // The counter index is (int)EColumns.kCircumference, which is 5, so the list needs
                // more than 5 entries for this column to be counted.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kCircumference))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdCircumference, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kCircumference)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kCircumference] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kCircumference] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldCircumference"), lipa, iLineDisplayPropertyParameters);

                // kUiReadOnlyNotShown is assigned on both branches of every column, so the hidden
                // state of the previous column never carries into this one.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kInnerReveals))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdInnerReveals, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kInnerReveals)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kInnerReveals] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kInnerReveals] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldInnerReveals"), lipa, iLineDisplayPropertyParameters);

                // Example across a tree: if a parent and its one child both have kOuterReveals
                // set, a single top-level call raises ColumnContainsData[7] by 2.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kOuterReveals))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdOuterReveals, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kOuterReveals)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kOuterReveals] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kOuterReveals] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldOuterReveals"), lipa, iLineDisplayPropertyParameters);

                // kSideArea is index 8. As in every block, the flag is tested with isSetFlag on
                // the same index that names the counter slot and the property id.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kSideArea))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdSideArea, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kSideArea)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kSideArea] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kSideArea] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldSideArea"), lipa, iLineDisplayPropertyParameters);

                // Counters are only ever increased in this method and never reset. Totals
                // therefore keep growing across repeated calls until the owner of the array clears
                // them.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kGirthedArea))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdGirthedArea, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kGirthedArea)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kGirthedArea] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kGirthedArea] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldGirthedArea"), lipa, iLineDisplayPropertyParameters);

                // kFootingArea is index 10, and its cell is created with the area unit.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kFootingArea))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdFootingArea, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kFootingArea)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFootingArea] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFootingArea] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldFootingArea"), lipa, iLineDisplayPropertyParameters);

                // kFreeSurface is index 11. The block repeats the same steps: flag test, value or
                // placeholder, visibility, counter, then the write.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kFreeSurface))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdFreeSurface, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kFreeSurface)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFreeSurface] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFreeSurface] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldFreeSurface"), lipa, iLineDisplayPropertyParameters);

                // kTouchingFace is index 12. A list with 12 or fewer entries leaves it uncounted,
                // while the value is still written.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kTouchingFace))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdTouchingFace, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kTouchingFace)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kTouchingFace] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kTouchingFace] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldTouchingFace"), lipa, iLineDisplayPropertyParameters);

                // kFrontFaces is index 13, and its cell is created with the area unit.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kFrontFaces))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdFrontFaces, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kFrontFaces)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFrontFaces] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFrontFaces] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldFrontFaces"), lipa, iLineDisplayPropertyParameters);

                // The value comes from the plural field mdExteriorSurfaces, while the column and
                // label key are the singular kExteriorSurface and FieldExteriorSurface.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kExteriorSurface))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdExteriorSurfaces, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kExteriorSurface)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kExteriorSurface] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kExteriorSurface] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldExteriorSurface"), lipa, iLineDisplayPropertyParameters);


                // In EColumns, exterior (14) comes before interior (15), and the cells are written
                // in that same order.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kInteriorSurface))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdInteriorSurfaces, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kInteriorSurface)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kInteriorSurface] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kInteriorSurface] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldInteriorSurface"), lipa, iLineDisplayPropertyParameters);


                // The five roof edge columns follow, indexes 16 to 20, each with the same pattern
                // as the columns above.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kGableLength))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdGableLength, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kGableLength)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kGableLength] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kGableLength] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldGableLength"), lipa, iLineDisplayPropertyParameters);

                // kEaveLength is index 17. Its value comes from mdEaveLength.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kEaveLength))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdEaveLength, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kEaveLength)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kEaveLength] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kEaveLength] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldEaveLength"), lipa, iLineDisplayPropertyParameters);

                // kRidgeLength is index 18.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kRidgeLength))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdRidgeLength, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kRidgeLength)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kRidgeLength] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kRidgeLength] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldRidgeLength"), lipa, iLineDisplayPropertyParameters);

                // kHipRafterLength is index 19. The list needs at least 20 entries for this column
                // to be counted.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kHipRafterLength))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdHipRafterLength, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kHipRafterLength)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kHipRafterLength] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kHipRafterLength] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldHipRafterLength"), lipa, iLineDisplayPropertyParameters);

                // kValleyLength is index 20, the last of the length-unit columns.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kValleyLength))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdValleyLength, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kValleyLength)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kValleyLength] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kValleyLength] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldValleyLength"), lipa, iLineDisplayPropertyParameters);

                // kFootprintArea is index 21, so the list needs at least 22 entries for it to be
                // counted.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kFootprintArea))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdFootprintArea, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kFootprintArea)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFootprintArea] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kFootprintArea] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldFootprintArea"), lipa, iLineDisplayPropertyParameters);

                // This is the last column, index 22. Only a counter list with all 23 entries
                // counts it, so a list sized from kSize covers every column.
                if (!mFilledColumns.isSetFlag((uint)EColumns.kVerticalArea))
                {
                    iLineDisplayPropertyParameters.setStringValue("-", context.Add, true, false);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = true;
                }
                else
                {
                    iLineDisplayPropertyParameters.setFloatValue(mdVerticalArea, context.Add, true, false, null);
                    iLineDisplayPropertyParameters[PropertyParametersStatus.kUiReadOnlyNotShown] = false;
                    //collect statistics
                    if (liBrxCalculationSummarySubDataArray != null && liBrxCalculationSummarySubDataArray.ColumnContainsData.Count > (uint)EColumns.kVerticalArea)
                    {
                        int iColumnCount = liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kVerticalArea] + 1;
                        liBrxCalculationSummarySubDataArray.ColumnContainsData[(int)EColumns.kVerticalArea] = iColumnCount;
                    }
                }
                iLineDisplayPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                BrxPropertyBase.setPropertyValue(iResourceManager.getString("FieldVerticalArea"), lipa, iLineDisplayPropertyParameters);

                // Sub-rows are written after all of this row's columns, depth first, each with the
                // same context. Their levels and statistics therefore go into the same grid and
                // the same counters.
                if (mComponents != null && mComponents.size() > 0)
                {
                    // iSize is taken once, so the loop covers the children present when it starts.
                    for (int i = 0, iSize = mComponents.size(); i < iSize; ++i)
                    {
                        // Entries of another type are skipped, as in copyFrom.
                        BrxCalculationSummarySubData iLineDisplayData = mComponents.getAt(i) as BrxCalculationSummarySubData;
                        if (iLineDisplayData != null)
                        {
                            // The status returned by a sub-row is ignored. A failing child does
                            // not stop its siblings or change this row's result.
                            iLineDisplayData.setDataToDialog(context);
                        }
                    }
                }
            }
            // Only the early returns above report a failure. A row that gets past the lookups
            // returns kOk.
            return ResultStatus.kOk;
        }


		/// <summary>
		/// Values only flow from the row to the dialog; edits are not read back.
		/// </summary>
		public virtual ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {

            // Callers get kNotImplementedYet rather than kOk, so a caller that checks for kOk sees
            // this call as failed.
            return ResultStatus.kNotImplementedYet;
        }

		/// <summary>
		/// Property edits are not handled and always report eNotImplementedYet.
		/// </summary>
		public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified,BrxPropertiesContext context)
        {
            // Neither argument is read.
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Highlighting is not supported for summary rows.
        /// </summary>
        public virtual ResultStatus highlight(Object obj)
        {
            // obj is not read, so the status is the same for any argument, including null.
            return ResultStatus.kNotImplementedYet;
        }
    }
}
