/*
 * Edits two per-category visibility flags kept in a building-book options object: one for quantity
 * IDs and one for material IDs. It shows them in a two-level tree grid. setDataToDialog reads the
 * flags from CalculationOptions into the shared mHideShowDataArray, first as root rows and then as
 * level-1 children under five remembered parent rows. getDataById turns a category id into its row
 * by position arithmetic, and getDataFromDialog, toggleAll and getCheckCounts all reach rows
 * through it by walking the categAll_Result id list. The check-all and check-none buttons change
 * the row objects, rebuild the grid and recompute which buttons are enabled. Apply writes the
 * flags back, applies visibility through the quantity-id manager and commits a transaction.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxUi;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// The BrxIDataPropertiesEditor members further down do no work; each returns kEmptyArray or
    /// null, so the dialog's real behaviour lives in the BrxUiDialog overrides and the button
    /// handlers.
    /// </summary>
    public class BrxUiDialogBbiHideShowByCategory : Jalranix.BrxUi.BrxUiDialog, Jalranix.BrxData.BrxProperties.BrxIDataPropertiesEditor
    {
        private ImageList bitBtnImgList;
        private ToolTip toolTip;
        private Button btnHelp;
        private Button btnCancel;
        private Button btnOk;
        /// <summary>
        /// Tree grid bound to mHideShowDataArray; updateGridData rebuilds it from that array, and
        /// addControlsToWindowState registers it for automatic window-state saving.
        /// </summary>
        private BrxUiPropertyTreeGridView mGridCategory;
        /// <summary>
        /// The four check buttons below have their Enabled state recomputed by setButtonsEnableFlag
        /// after loading and after every bulk toggle.
        /// </summary>
        private Button mBtnQidCheckNone;
        private Button mBtnQidCheckAll;
        private Button mBtnMatIdCheckAll;
        private Button mBtnMatIdCheckNone;
        private Label label1;
        private Label label3;
        private Label label4;
        private IContainer components;
        /// <summary>
        /// Options object that is both read and written; while it is null, setDataToDialog and
        /// getDataFromDialog do nothing.
        /// </summary>
        private BrxBuildingBookOptionsData mCalculationOptions;
        /// <summary>
        /// Its Enabled state is what MustApplyChanges reports, so anything that enables or disables
        /// it changes the dirty flag.
        /// </summary>
        private Button mBtnApply;

        /// <summary>
        /// Holds the root rows in insertion order, and each of the five group parents holds its
        /// children in its Subelements list; Dispose releases it after the base dialog.
        /// </summary>
        private readonly BrxBbiHideShowByCategoryDataArray mHideShowDataArray = new BrxBbiHideShowByCategoryDataArray();

        /// <summary>
        /// Empty body; Dispose calls it first inside a try, so the nested finally blocks still run
        /// if it ever throws.
        /// </summary>
        private void bui()
        {

        }

        /// <summary>
        /// The resource name "DialogHideShowByCategory" and the prompt and help objects go straight
        /// to the base dialog.
        /// </summary>
        public BrxUiDialogBbiHideShowByCategory(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
            : base("DialogHideShowByCategory", prompt, helpExecutor)
        {
            try
            {
                InitializeComponent();

                initValidation(btnOk, btnCancel, btnHelp);
            }
            catch
            {
                // A failure during construction disposes whatever InitializeComponent already
                // created, and then rethrows so the caller still sees the original exception.
                Dispose(true);
                throw;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Only the disposing path touches managed state such as the data array.
            if (disposing)
            {
                try
                {
                    bui();
                }
                finally
                {
                    try
                    {
                        // Base disposal runs before the data array is released, and the nested
                        // finally blocks make the array dispose even if the base throws.
                        base.Dispose(true);
                    }
                    finally
                    {
                        (this.mHideShowDataArray as System.IDisposable).Dispose();
                    }
                }
            }
            else
            {
                // The finalizer path forwards to the base alone and leaves mHideShowDataArray
                // untouched.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// The highlight, selection and subdialog-closed hooks have empty bodies, so the dialog
        /// does not react to any of them.
        /// </summary>
        public override void doHighlight(object obj)
        {
        }

        public override void doSelection()
        {
        }

        public override void subdialogClosed(BrxUiDialog dlg, DialogResult res)
        {
        }

        // setDataToDialog and getDataFromDialog are the main entry points for BrxUiDialog-inherited classes
        // to interact with their dialogs.
        // setDataToDialog typically copies saved state values to support dialog controls.
        // getDataFromDialog saves state from dialog controls.
        public override void setDataToDialog()
        {
            // A single list variable is reused for every category query; each call passes it by
            // ref and overwrites it.
            BrxIntArray itemList = null;

            if (null != mCalculationOptions)
            {
                // The array is unsorted while rows are appended so positions stay in insertion
                // order, which getDataById depends on for root lookups.
                mHideShowDataArray.IsSorted = false;

                // These five references hold the group parent rows found in the root pass, so the
                // later passes can attach children to them.
                BrxBbiHideShowByCategoryData rootInPlace = null;
                BrxBbiHideShowByCategoryData rootInPlacePart = null;
                BrxBbiHideShowByCategoryData rootInPlaceSubassembly = null;
                BrxBbiHideShowByCategoryData rootInPlacePartSubassembly = null;
                BrxBbiHideShowByCategoryData rootWayFinding = null;
                // This instance is used only to turn integer category ids into display text for
                // each row.
                BrxBuildingbookFilterCategoryEnumHandleData catEnumHandle = new BrxBuildingbookFilterCategoryEnumHandleData();

                itemList = null;
                // The root rows come from the categModel_Result list.
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref itemList);
                if (null != itemList)
                {
                    for (int idx = 0; idx < itemList.Count; idx++)
                    {
                        // The id is kept as an int for the text conversion and comparisons, and
                        // cast to EFilterCategory for the options lookups.
                        int itemKey = itemList[idx];

                        BrxBbiHideShowByCategoryData item = new BrxBbiHideShowByCategoryData();
                        if (null != item)
                        {
                            // Each row takes its display text and both current flags from the
                            // options, and stores its category so the flags can be written back
                            // later.
                            item.SelectionCategory = catEnumHandle.convertEnumItemToString(itemKey);
                            item.ShowQuantityID = mCalculationOptions.get_QuantityIdVisibilityByCategory((EFilterCategory)itemKey);
                            item.ShowMaterialID = mCalculationOptions[(EFilterCategory)itemKey];
                            item.FilterCategory = (EFilterCategory)itemKey;
                            // The row is appended before the parent checks, so each group parent
                            // is also an ordinary root row at its own position.
                            mHideShowDataArray.add(item);

                            // The five group parents are remembered here so their child rows can
                            // be attached after the root pass; other root items need no reference.
                            if ((int)EFilterCategory.kWalls == itemKey)
                            {
                                rootInPlace = item;
                                continue;
                            }
                            if ((int)EFilterCategory.kOpenings == itemKey)
                            {
                                rootInPlacePart = item;
                                continue;
                            }
                            else if ((int)EFilterCategory.kCeilings_Result == itemKey)
                            {
                                rootInPlaceSubassembly = item;
                                continue;
                            }
                            else if ((int)EFilterCategory.kRoofs_Result == itemKey)
                            {
                                rootInPlacePartSubassembly = item;
                                continue;
                            }
                            else if ((int)EFilterCategory.kStructural_Result == itemKey)
                            {
                                rootWayFinding = item;
                                continue;
                            }
                        }
                    }

                    // Each later list is fetched only when the one before it came back non-null,
                    // so a null list for any group leaves all following groups unfilled and the
                    // grid never initialised.
                    BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kWalls, ref itemList);
                    if (null != itemList)
                    {
                        for (int idx = 0; idx < itemList.Count; idx++)
                        {
                            int itemKey = itemList[idx];

                            // Child rows are filled exactly like root rows; the only difference is
                            // Level.
                            BrxBbiHideShowByCategoryData subelementInplaced = new BrxBbiHideShowByCategoryData();
                            if (null != subelementInplaced)
                            {
                                subelementInplaced.SelectionCategory = catEnumHandle.convertEnumItemToString(itemKey);
                                subelementInplaced.ShowQuantityID = mCalculationOptions.get_QuantityIdVisibilityByCategory((EFilterCategory)itemKey);
                                subelementInplaced.ShowMaterialID = mCalculationOptions[(EFilterCategory)itemKey];
                                subelementInplaced.FilterCategory = (EFilterCategory)itemKey;
                                // Level 1 marks these rows as children so the tree grid nests them
                                // under their root row.
                                subelementInplaced.Level = 1;
                                // Relies on the root pass having seen the in-place key; if the
                                // root list lacked it, rootInPlace is still null and this line
                                // throws.
                                rootInPlace.Subelements.add(subelementInplaced);
                            }
                        }

                        BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kOpenings, ref itemList);
                        if (null != itemList)
                        {
                            for (int idx = 0; idx < itemList.Count; idx++)
                            {
                                int itemKey = itemList[idx];

                                BrxBbiHideShowByCategoryData subelementInplaced = new BrxBbiHideShowByCategoryData();
                                if (null != subelementInplaced)
                                {
                                    subelementInplaced.SelectionCategory = catEnumHandle.convertEnumItemToString(itemKey);
                                    subelementInplaced.ShowQuantityID = mCalculationOptions.get_QuantityIdVisibilityByCategory((EFilterCategory)itemKey);
                                    subelementInplaced.ShowMaterialID = mCalculationOptions[(EFilterCategory)itemKey];
                                    subelementInplaced.FilterCategory = (EFilterCategory)itemKey;
                                    subelementInplaced.Level = 1;
                                    // Children from the kOpenings list go under the parent row
                                    // remembered for that key.
                                    rootInPlacePart.Subelements.add(subelementInplaced);
                                }
                            }

                            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kCeilings_Result, ref itemList);
                            if (null != itemList)
                            {
                                for (int idx = 0; idx < itemList.Count; idx++)
                                {
                                    int itemKey = itemList[idx];

                                    BrxBbiHideShowByCategoryData subelementInplaced = new BrxBbiHideShowByCategoryData();
                                    if (null != subelementInplaced)
                                    {
                                        subelementInplaced.SelectionCategory = catEnumHandle.convertEnumItemToString(itemKey);
                                        subelementInplaced.ShowQuantityID = mCalculationOptions.get_QuantityIdVisibilityByCategory((EFilterCategory)(itemKey));
                                        subelementInplaced.ShowMaterialID = mCalculationOptions[(EFilterCategory)itemKey];
                                        subelementInplaced.FilterCategory = (EFilterCategory)(itemKey);
                                        subelementInplaced.Level = 1;
                                        // Children from the kCeilings_Result list go under their
                                        // own remembered parent.
                                        rootInPlaceSubassembly.Subelements.add(subelementInplaced);
                                    }
                                }

                                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kRoofs_Result, ref itemList);
                                if (null != itemList)
                                {
                                    for (int idx = 0; idx < itemList.Count; idx++)
                                    {
                                        int itemKey = itemList[idx];

                                        BrxBbiHideShowByCategoryData subelementInplaced = new BrxBbiHideShowByCategoryData();
                                        if (null != subelementInplaced)
                                        {
                                            subelementInplaced.SelectionCategory = catEnumHandle.convertEnumItemToString(itemKey);
                                            subelementInplaced.ShowQuantityID = mCalculationOptions.get_QuantityIdVisibilityByCategory((EFilterCategory)(itemKey));
                                            subelementInplaced.ShowMaterialID = mCalculationOptions[(EFilterCategory)itemKey];
                                            subelementInplaced.FilterCategory = (EFilterCategory)(itemKey);
                                            subelementInplaced.Level = 1;
                                            // Children from the kRoofs_Result list go under the
                                            // parent remembered for that key.
                                            rootInPlacePartSubassembly.Subelements.add(subelementInplaced);
                                        }
                                    }
                                    
                                    BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kStructural_Result, ref itemList);
                                    if (null != itemList)
                                    {
                                        for (int idx = 0; idx < itemList.Count; idx++)
                                        {
                                            int itemKey = itemList[idx];

                                            BrxBbiHideShowByCategoryData subelementInplaced = new BrxBbiHideShowByCategoryData();
                                            if (null != subelementInplaced)
                                            {
                                                subelementInplaced.SelectionCategory = catEnumHandle.convertEnumItemToString(itemKey);
                                                subelementInplaced.ShowQuantityID = mCalculationOptions.get_QuantityIdVisibilityByCategory((EFilterCategory)(itemKey));
                                                subelementInplaced.ShowMaterialID = mCalculationOptions[(EFilterCategory)itemKey];
                                                subelementInplaced.FilterCategory = (EFilterCategory)(itemKey);
                                                subelementInplaced.Level = 1;
                                                // Children from the kStructural_Result list go under
                                                // the last remembered parent.
                                                rootWayFinding.Subelements.add(subelementInplaced);
                                            }
                                        }

                                        // The grid, expansion and button states are set up only
                                        // when every group list was found, because this sits
                                        // inside the deepest nested block.
                                        mGridCategory.init(mHideShowDataArray);
                                        // Expanding every node shows the child rows as soon as the
                                        // dialog opens.
                                        mGridCategory.expandAll();

                                        // The button states are computed from the flags just
                                        // loaded; the Apply button is not changed here.
                                        setButtonsEnableFlag();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // setDataToDialog and getDataFromDialog are the main entry points for BrxUiDialog-inherited classes
        // to interact with their dialogs.
        // setDataToDialog typically copies saved state values to support dialog controls.
        // getDataFromDialog saves state from dialog controls.
        public override void getDataFromDialog()
        {
            // With no options object there is nowhere to write, so the grid state is discarded.
            if (null != mCalculationOptions)
            {
                BrxIntArray itemList = null;
                // Writing back walks the UserDefinedTags id list rather than the tree, so only
                // categories in that list are saved; rows without a matching id are ignored.
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref itemList);
                if (null != itemList)
                {
                    for (int idx = 0; idx < itemList.Count; idx++)
                    {
                        // The ids arrive as integers and are cast back to the enum for both the
                        // row lookup and the option setters.
                        EFilterCategory itemKey = (EFilterCategory)itemList[idx];
                        BrxBbiHideShowByCategoryData data = getDataById(itemKey);
                        if (null != data)
                        {
                            // The quantity tag visibility is stored through its dedicated setter,
                            // keyed by category.
                            mCalculationOptions.set_QuantityIdVisibilityByCategory(itemKey, data.ShowQuantityID);
                            // The options indexer holds the material tag visibility, while
                            // quantity tag visibility uses its own setter.
                            mCalculationOptions[itemKey] = data.ShowMaterialID;
                        }
                    }
                }
            }
        }

        // dialogShown is called prior to the dialog being exposed to the user.
        // It is the appropriate place to initialize dialog state such as control
        // visibility or pre-set control values.
        public override void dialogShown()
        {
        }

        /// <summary>
        /// Returns null when the module's resource manager is unavailable; otherwise returns the
        /// help id string stored under the resource key.
        /// </summary>
        public override string getHelpContextId()
        {
            BrxResourceManager res = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (null == res)
                return null;

            return res.getString("Help_HideShowIDsByCategory");
        }

        /// <summary>
        /// Registering the grid lets the window-state mechanism save and restore its layout
        /// together with the dialog.
        /// </summary>
        public override void addControlsToWindowState()
        {
            this.mWindowState.AddControlForAutoSave(this.mGridCategory);
        }

        /// <summary>
        /// The properties-editor members report kEmptyArray and supply no data, because this dialog
        /// edits its rows through the grid and the buttons.
        /// </summary>
        virtual public ResultStatus getCurrentData(ref BrxIDataProperties data)
        {
            return ResultStatus.kEmptyArray;
        }

        virtual public ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kEmptyArray;
        }

        virtual public ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, Jalranix.BrxEnums.PropertyEvent propEvent, ref object result)
        {
            return ResultStatus.kEmptyArray;
        }

        /// <summary>
        /// The out array is set to null so a caller never sees a stale reference next to the
        /// kEmptyArray status.
        /// </summary>
        virtual public ResultStatus getSubDataArray(BrxIDataProperties data, ref BrxArray dataArr)
        {
            dataArr = null;
            return ResultStatus.kEmptyArray;
        }

        /// <summary>
        /// Returns no backup array, so there are no property values to restore.
        /// </summary>
        virtual public BrxIntInfoSortedArray getPropertyValueBackupArray()
        {
            return null;
        }

        /// <summary>
        /// The setter stores the reference it is given, so getDataFromDialog writes straight into
        /// the caller's options object.
        /// </summary>
        public BrxBuildingBookOptionsData CalculationOptions
        {
            get { return mCalculationOptions; }
            set { mCalculationOptions = value; }
        }

        /// <summary>
        /// The Apply button's enabled state doubles as the unsaved-changes flag.
        /// </summary>
        public bool MustApplyChanges
        {
            // In the code shown, toggleAll sets the button enabled and mBtnApply_Click disables
            // it.
            get { return mBtnApply.Enabled; }
        }

        /// <summary>
        /// Example: if three categories are found and two show quantity IDs, the quantity check-all
        /// button is enabled (one unchecked) and so is check-none (two checked).
        /// </summary>
        private void setButtonsEnableFlag()
        {
            int cntQIDCheck, cntQIDUnCheck, cntMatIDCheck, cntMatIDUnCheck;
            // The counts come from the same categAll_Result walk that getDataFromDialog uses, so
            // only rows reachable by id affect the buttons.
            getCheckCounts(out cntQIDCheck, out cntQIDUnCheck, out cntMatIDCheck, out cntMatIDUnCheck);

            // A check-all button is enabled only while at least one item is unchecked, and
            // check-none only while at least one is checked, so with no items all four stay
            // disabled.
            mBtnQidCheckAll.Enabled = cntQIDUnCheck > 0;
            mBtnQidCheckNone.Enabled = cntQIDCheck > 0;
            mBtnMatIdCheckAll.Enabled = cntMatIDUnCheck > 0;
            mBtnMatIdCheckNone.Enabled = cntMatIDCheck > 0;
        }
        /// <summary>
        /// Resolves a category id to its row. Example: id 25 falls in the 24 to 30 range, finds its
        /// parent through the kOpenings lookup, and returns that parent's child at position 25 - 24
        /// = 1.
        /// </summary>
        private BrxBbiHideShowByCategoryData getDataById(Jalranix.BrxData.EFilterCategory itemID)
        {
            BrxBbiHideShowByCategoryData foundData = null;
            // Root categories are looked up by position, so this only holds while setDataToDialog
            // adds the root list in enum order starting at value 0; a root list in any other order
            // returns the wrong row here.
            if ((int)itemID >= 0 && (int)itemID < 21) { /* root items */
                // The as-cast yields null if the stored object is not a category row, so callers
                // see null rather than an exception.
                foundData = mHideShowDataArray.getAt((int)itemID) as BrxBbiHideShowByCategoryData;
            }
            else if ((int)itemID >= 21 && (int)itemID < 24) { /* 3 in-place subelements */
                // Subelement lookups recurse once to find their parent root row; the parent id
                // must fall in the 0 to 20 range or the recursion would not end in the root
                // branch.
                BrxBbiHideShowByCategoryData dataInplace = getDataById(EFilterCategory.kWalls);
                // A missing parent or a parent without a Subelements list also yields null, so a
                // partly built tree makes lookups return null instead of failing.
                if (null == dataInplace)
                    return null;
                if (null == dataInplace.Subelements)
                    return null;

                // Subelement ids map to positions inside their parent's list by subtracting the
                // first id of the range, e.g. id 22 gives position 1 under the in-place row.
                int indexInplace = (int)itemID - 21;
                // The upper test allows an index equal to size(), one past the last element, so
                // the result at that position depends on what getAt returns there.
                if (indexInplace >= 0 && indexInplace <= dataInplace.Subelements.size())
                {
                    foundData = dataInplace.Subelements.getAt(indexInplace) as BrxBbiHideShowByCategoryData;
                }
                else
                    foundData = null;
            }
            else if ((int)itemID >= 24 && (int)itemID < 31) { /* 7 in-place part subelements */
                // This range and the ones after it each use their own parent key and subtract
                // their own starting id.
                BrxBbiHideShowByCategoryData dataInplacePart = getDataById(EFilterCategory.kOpenings);
                if (null == dataInplacePart)
                    return null;
                if (null == dataInplacePart.Subelements)
                    return null;

                int indexInplacePart = (int)itemID - 24;
                if (indexInplacePart >= 0 && indexInplacePart <= dataInplacePart.Subelements.size())
                {
                    foundData = dataInplacePart.Subelements.getAt(indexInplacePart) as BrxBbiHideShowByCategoryData;
                }
                else
                    foundData = null;
            }
            else if ((int)itemID >= 31 && (int)itemID < 33)
            { /* 2 in-place subassembly subelements */
                // Example: id 32 becomes position 1 under the row found for kCeilings_Result.
                BrxBbiHideShowByCategoryData dataInplaceSub = getDataById(EFilterCategory.kCeilings_Result);
                if (null == dataInplaceSub)
                    return null;
                if (null == dataInplaceSub.Subelements)
                    return null;

                int indexInplaceSub = (int)itemID - 31;
                if (indexInplaceSub >= 0 && indexInplaceSub <= dataInplaceSub.Subelements.size())
                {
                    foundData = dataInplaceSub.Subelements.getAt(indexInplaceSub) as BrxBbiHideShowByCategoryData;
                }
                else
                    foundData = null;
            }
            else if ((int)itemID >= 33 && (int)itemID < 35)
            { /* 2 in-place part subassembly subelements */
                // Example: id 33 becomes position 0 under the row found for kRoofs_Result.
                BrxBbiHideShowByCategoryData dataInplacePartSub = getDataById(EFilterCategory.kRoofs_Result);
                if (null == dataInplacePartSub)
                    return null;
                if (null == dataInplacePartSub.Subelements)
                    return null;

                int indexInplacePartSub = (int)itemID - 33;
                if (indexInplacePartSub >= 0 && indexInplacePartSub <= dataInplacePartSub.Subelements.size())
                {
                    foundData = dataInplacePartSub.Subelements.getAt(indexInplacePartSub) as BrxBbiHideShowByCategoryData;
                }
                else
                    foundData = null;
            }
            else if ((int)itemID >= 35 && (int)itemID < 37)
            { /* 2 wayfinding subelements */
                // Example: id 36 becomes position 1 under the row found for kStructural_Result.
                BrxBbiHideShowByCategoryData dataWayFind = getDataById(EFilterCategory.kStructural_Result);
                if (null == dataWayFind)
                    return null;
                if (null == dataWayFind.Subelements)
                    return null;

                int indexWayFind = (int)itemID - 35;
                if (indexWayFind >= 0 && indexWayFind <= dataWayFind.Subelements.size())
                {
                    foundData = dataWayFind.Subelements.getAt(indexWayFind) as BrxBbiHideShowByCategoryData;
                }
                else
                    foundData = null;
            }
            // Ids outside every range, including negative ones and 37 or above, fall through and
            // yield null, which callers treat as "no row" and skip.
            return foundData;
        }

        /// <summary>
        /// bCheck is the value to set, and bQid picks the flag: true sets the quantity ID flag,
        /// false the material ID flag. For example, check-none for material IDs calls this with
        /// false and false.
        /// </summary>
        private void toggleAll(bool bCheck, bool bQid)
        {
            BrxIntArray itemList = null;

            // Only rows whose ids are in the categAll_Result list change; any other row keeps its
            // flag.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref itemList);
            // If no id list comes back, nothing changes and the Apply button keeps its current
            // state.
            if (null != itemList)
            {
                for (int idx = 0; idx < itemList.Count; idx++)
                {
                    EFilterCategory itemKey = (EFilterCategory)itemList[idx];
                    BrxBbiHideShowByCategoryData data = getDataById(itemKey);
                    if (null != data)
                    {
                        if (bQid)
                            data.ShowQuantityID = bCheck;
                        else
                            data.ShowMaterialID = bCheck;
                    }
                }
                // The grid is rebuilt from the data array because the toggles change the data
                // objects directly, not the grid cells.
                updateGridData();
                // Example: after quantity check-all, no quantity flag is unchecked, so that
                // check-all button disables and check-none enables.
                setButtonsEnableFlag();
                // Any bulk toggle marks the dialog dirty, even if every value already matched, so
                // MustApplyChanges reports true until Apply runs.
                mBtnApply.Enabled = true;
            }
        }

        /// <summary>
        /// All four counters start at zero. Each resolved row adds one to exactly one counter in
        /// each pair, so checked plus unchecked equals the number of resolved ids for both flags,
        /// and an id listed twice is counted twice.
        /// </summary>
        private void getCheckCounts(out int cntQIDChecked, out int cntQIDUnchecked, out int cntMatIDChecked, out int cntMatIDUnchecked)
        {
            cntMatIDUnchecked = cntMatIDChecked = cntQIDUnchecked = cntQIDChecked = 0;
            BrxIntArray itemList = null;

            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref itemList);
            if (null != itemList)
            {
                for (int idx = 0; idx < itemList.Count; idx++)
                {
                    EFilterCategory itemKey = (EFilterCategory)itemList[idx];
                    BrxBbiHideShowByCategoryData data = getDataById(itemKey);
                    if (null != data)
                    {
                        if (data.ShowQuantityID) cntQIDChecked = cntQIDChecked+1; else cntQIDUnchecked = cntQIDUnchecked+1;
                        if (data.ShowMaterialID) cntMatIDChecked = cntMatIDChecked+1; else cntMatIDUnchecked = cntMatIDUnchecked+1;
                    }
                }
            }
        }

        /// <summary>
        /// The order matters: the state is saved before clearing, and restored only after init has
        /// rebuilt the rows it refers to.
        /// </summary>
        private void updateGridData()
        {
            // Saving and restoring grid state around the rebuild keeps the user's expansion and
            // scroll position instead of resetting the tree.
            mGridCategory.saveGridState();
            // Clearing first drops the old rows, so init does not add a second copy of each row.
            mGridCategory.clear(true);
            mGridCategory.init(mHideShowDataArray);
            mGridCategory.restoreGridState();
        }

        // UI Implementation Area
        #region UI Implementation Area

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiHideShowByCategory));
            this.mGridCategory = new Jalranix.BrxUi.BrxUiPropertyTreeGridView();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mBtnMatIdCheckAll = new System.Windows.Forms.Button();
            this.mBtnQidCheckNone = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.mBtnQidCheckAll = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.mBtnMatIdCheckNone = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.mBtnApply = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mGridCategory)).BeginInit();
            this.SuspendLayout();
            // 
            // mGridCategory
            // 
            this.mGridCategory.AllowUserToAddRows = false;
            this.mGridCategory.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mGridCategory, "mGridCategory");
            this.mGridCategory.DefaultColWidths = "";
            this.mGridCategory.FirstRowDataId = null;
            this.mGridCategory.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.mGridCategory.HideRowHeader = false;
            this.mGridCategory.MessageWhenEmpty = "";
            this.mGridCategory.Name = "mGridCategory";
            this.mGridCategory.RowHeightAdjustment = 0;
            this.mGridCategory.ShowChangedCells = false;
            this.mGridCategory.ShowMessageWhenEmpty = false;
            // 
            // bitBtnImgList
            // 
            this.bitBtnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bitBtnImgList.ImageStream")));
            this.bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.bitBtnImgList.Images.SetKeyName(0, "load");
            this.bitBtnImgList.Images.SetKeyName(1, "duplicate");
            this.bitBtnImgList.Images.SetKeyName(2, "rename");
            this.bitBtnImgList.Images.SetKeyName(3, "delete");
            // 
            // mBtnMatIdCheckAll
            // 
            resources.ApplyResources(this.mBtnMatIdCheckAll, "mBtnMatIdCheckAll");
            this.mBtnMatIdCheckAll.Name = "mBtnMatIdCheckAll";
            this.toolTip.SetToolTip(this.mBtnMatIdCheckAll, resources.GetString("mBtnMatIdCheckAll.ToolTip"));
            this.mBtnMatIdCheckAll.UseVisualStyleBackColor = true;
            this.mBtnMatIdCheckAll.Click += new System.EventHandler(this.mBtnMatIdCheckAll_Click);
            // 
            // mBtnQidCheckNone
            // 
            resources.ApplyResources(this.mBtnQidCheckNone, "mBtnQidCheckNone");
            this.mBtnQidCheckNone.Name = "mBtnQidCheckNone";
            this.mBtnQidCheckNone.UseVisualStyleBackColor = true;
            this.mBtnQidCheckNone.Click += new System.EventHandler(this.mBtnQidCheckNone_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.OK_Click);
            // 
            // mBtnQidCheckAll
            // 
            resources.ApplyResources(this.mBtnQidCheckAll, "mBtnQidCheckAll");
            this.mBtnQidCheckAll.Name = "mBtnQidCheckAll";
            this.mBtnQidCheckAll.UseVisualStyleBackColor = true;
            this.mBtnQidCheckAll.Click += new System.EventHandler(this.mBtnQidCheckAll_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // mBtnMatIdCheckNone
            // 
            resources.ApplyResources(this.mBtnMatIdCheckNone, "mBtnMatIdCheckNone");
            this.mBtnMatIdCheckNone.Name = "mBtnMatIdCheckNone";
            this.mBtnMatIdCheckNone.UseVisualStyleBackColor = true;
            this.mBtnMatIdCheckNone.Click += new System.EventHandler(this.mBtnMatIdCheckNone_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // mBtnApply
            // 
            resources.ApplyResources(this.mBtnApply, "mBtnApply");
            this.mBtnApply.Name = "mBtnApply";
            this.mBtnApply.UseVisualStyleBackColor = true;
            this.mBtnApply.Click += new System.EventHandler(this.mBtnApply_Click);
            // 
            // BrxUiDialogBbiHideShowByCategory
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.mBtnApply);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mBtnMatIdCheckNone);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.mBtnMatIdCheckAll);
            this.Controls.Add(this.mBtnQidCheckAll);
            this.Controls.Add(this.mGridCategory);
            this.Controls.Add(this.mBtnQidCheckNone);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrxUiDialogBbiHideShowByCategory";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.mGridCategory)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Empty handler; closing with OK comes from the DialogResult assigned to btnOk in
        /// InitializeComponent.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// The four check handlers differ only in the two arguments they pass to toggleAll: the
        /// value to set, then whether the quantity flag is the target.
        /// </summary>
        private void mBtnQidCheckAll_Click(object sender, EventArgs e)
        {
            toggleAll(true, true);
        }

        private void mBtnQidCheckNone_Click(object sender, EventArgs e)
        {
            toggleAll(false, true);
        }

        private void mBtnMatIdCheckAll_Click(object sender, EventArgs e)
        {
            toggleAll(true, false);
        }

        private void mBtnMatIdCheckNone_Click(object sender, EventArgs e)
        {
            toggleAll(false, false);
        }
        /// <summary>
        /// Apply pushes the current flags into the model without closing the dialog.
        /// </summary>
        private void mBtnApply_Click(object sender, EventArgs e)
        {

            // Options are written back first so applyVisibility works from the values now shown in
            // the grid.
            getDataFromDialog();
            // A new checker is created for each Apply and passed to applyVisibility.
            BrxBbiTagsVisibilityChecker qidCheck = new BrxBbiTagsVisibilityChecker();
            // The visibility is applied through the manager's shared instance, reading the options
            // that getDataFromDialog has just updated.
            BrxBbiQuantityIdManager.instance().applyVisibility(true, true, qidCheck);
            // The visibility change is committed and a new transaction started at once, so Apply
            // can run repeatedly while the dialog stays open.
            Jalranix.BrxApplication.BrxTransaction.transactionComitAndNew(BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculation"), false);

            // Disabling Apply clears MustApplyChanges, signalling that the model matches the
            // dialog.
            mBtnApply.Enabled = false;


        }

    }
}
