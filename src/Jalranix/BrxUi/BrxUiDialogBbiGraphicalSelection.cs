/*
 * Lets the user pick elements graphically and shows, in a two-level category tree grid, how many
 * picked elements fall into each filter category. setDataToDialog builds the category tree, seeds
 * the picked set from the selection filter and counts it. doSelection adds elements chosen in the
 * prompt, and Reset empties the picked set. Both go through updateElementCounts, which zeroes
 * every count, tallies each element into the category that getDataById returns, sums each parent
 * from its checked children and refreshes the total label. Check-all and check-none set the
 * Selected flag of the categories, and those two buttons are enabled from the resulting checked
 * and unchecked counts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    /**
    * @class  BrxUiDialogBbiGraphicalSelection
    *
    * @brief  Selection dialog graphical page. Implement the Windows Form Designer code in the corresponding ".Designer" file.
    */
    public partial class BrxUiDialogBbiGraphicalSelection : BrxUiDialog, BrxIDataPropertiesEditor
    {
        /// <summary>
        /// The page id string goes to the base dialog; the OK, Cancel and Help buttons are handed
        /// to initValidation only after InitializeComponent has created them.
        /// </summary>
        public BrxUiDialogBbiGraphicalSelection(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
            : base("DialogGraphicalSelection", prompt, helpExecutor)
        {
            try
            {
                InitializeComponent();

                initValidation(btnOk, btnCancel, btnHelp);
            }
            catch
            {
                // A failed construction runs the same cleanup as a normal dispose: base form
                // first, then the two data holders, each in a finally so a throw in one does not
                // skip the others. The exception is then rethrown unchanged.
                Dispose(true);
                throw;
            }
        }

        #region --- Event implementations ---

        private void OK_Click(object sender, EventArgs e)
        {
            
        }

        private void mButtonCheckAll_Click(object sender, EventArgs e)
        {
            // toggleAll refreshes the grid, the buttons and the parent counts but not the total
            // label. updateTotals must come after it, because it sums the parent counts that
            // toggleAll has just recomputed.
            toggleAll(true);
            updateTotals();
        }

        private void mButtonCheckNone_Click(object sender, EventArgs e)
        {
            toggleAll(false);
            updateTotals();
        }

        private void mButtonSelectItems_Click(object sender, System.EventArgs e)
        {
            this.startSelection();
        }

        private void mButtonReset_Click(object sender, System.EventArgs e)
        {
            // Emptying the picked set and recounting with bCount false sets every category count
            // to zero and reloads the grid. The checked flags are left as they were.
            mSelectedElements.Clear();
            updateElementCounts(false, true);
            setButtonsEnableFlag();
        }
        #endregion

        /// <summary>
        /// Sets each category's count to the number of picked elements of that category (all
        /// zero without bCount), then the parents' totals; with bUpdateGrid the grid is reloaded.
        /// </summary>
        private void updateElementCounts(bool bCount, bool bUpdateGrid)
        {
            // Only the top-level categories and their direct children are visited, matching the
            // one-level-deep lookup in getDataById.
            Jalranix.BrxUtils.BrxIntArray parentIds = null;
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(Jalranix.BrxData.EFilterCategory.kTopLevel, ref parentIds);
            if (parentIds == null)
            {
                return;
            }
            for (int i = 0; i < parentIds.Count; i++)
            {
                BrxBbiGraphSelCategoryData parent = getDataById((Jalranix.BrxData.EFilterCategory)parentIds[i]);
                if (parent == null)
                {
                    continue;
                }
                // All counts are zeroed before tallying, so each call rebuilds the counts from the
                // whole picked set rather than adding to earlier results.
                parent.Count = 0;
                for (int j = 0; parent.Subelements != null && j < parent.Subelements.size(); j++)
                {
                    if (parent.Subelements.getAt(j) is BrxBbiGraphSelCategoryData child)
                    {
                        child.Count = 0;
                    }
                }
            }
            if (bCount)
            {
                // Each picked element raises by one the count of the category returned for its
                // filter category. An element whose category id lies outside 0 to 36, or has no
                // entry, is skipped. If the id names a parent, that count is overwritten by the
                // parent totals below.
                for (int i = 0; i < mSelectedElements.Size; i++)
                {
                    Autodesk.Revit.DB.Element element = mSelectedElements.getElementAt(i);
                    if (element == null)
                    {
                        continue;
                    }
                    BrxBbiGraphSelCategoryData item = getDataById(Jalranix.BrxUtils.BrxBuildingbookUtil.getElementFilterCategory(element));
                    if (item != null)
                    {
                        item.Count++;
                    }
                }
            }
            // Parents are totalled only after every child is counted, and updateTotals runs last
            // because it reads those parent counts. Example: Elements children with counts 3 and
            // 5, only the first checked, give the parent 3; the label adds that 3 only if Elements
            // itself is checked.
            for (int i = 0; i < parentIds.Count; i++)
            {
                updateCategoryTotal((Jalranix.BrxData.EFilterCategory)parentIds[i]);
            }
            updateTotals();
            // setDataToDialog passes false here because it initialises and expands the grid itself
            // right after counting.
            if (bUpdateGrid)
            {
                updateGridData();
            }
        }

        /// <summary>A parent category's count: the total of its checked sub-categories.</summary>
        private void updateCategoryTotal(Jalranix.BrxData.EFilterCategory parentId)
        {
            BrxBbiGraphSelCategoryData parent = getDataById(parentId);
            if (parent == null || parent.Subelements == null)
            {
                return;
            }
            int total = 0;
            // Unchecked children and entries of another type add nothing. A parent without a
            // sub-list returns early and keeps its previous count.
            for (int j = 0; j < parent.Subelements.size(); j++)
            {
                if (parent.Subelements.getAt(j) is BrxBbiGraphSelCategoryData child && child.Selected)
                {
                    total += child.Count;
                }
            }
            parent.Count = total;
        }

        public override void doHighlight(object obj)
        {
            
        }

        public override void doSelection()
        {
            BrxViewData currentView = null;
            // A combo index outside the view list leaves currentView null, so null is passed as
            // the active view.
            if (mComboUseView.SelectedIndex >= 0 && mComboUseView.SelectedIndex < mViews.Count)
            {
                currentView = mViews[mComboUseView.SelectedIndex];
            }

            // The as cast yields null when the stored id resolves to something other than a view.
            BrxViewsManager.instance().setActiveView(currentView != null ? BrxElementId.getElement(currentView.uniqueId) as Autodesk.Revit.DB.View : null);

            IList<Autodesk.Revit.DB.Reference> refs = null;
            var result = BrxBbiPrompt.selectElements(ref refs);
            // References are added only when the prompt reports kOk and returns a list; null
            // entries are skipped. The recount covers the whole picked set, not just the new
            // references.
            if(result == ResultStatus.kOk && refs != null)
            {
                foreach(var reference in refs)
                {
                    if(null == reference)
                    {
                        continue;
                    }
                    mSelectedElements.add(reference.ElementId);
                }
                updateElementCounts(true, true);
            }
            // Runs whatever the prompt returned, since the enabled state depends only on the
            // checked flags.
            setButtonsEnableFlag();
        }
            
        public override void subdialogClosed(BrxUiDialog dlg, System.Windows.Forms.DialogResult res)
        {
        }

        /**
        * @brief  All categories start out unselected and counts are reset.
        *         A one time structure is created that contains all items from the element data arrays.
        *         Included with this structure are all of the pertinent categories (häppchen).
        *
        *         Then the current selection is obtained and the counts used with the newly created structure.
        */
        public override void setDataToDialog()
        {
            // getDataById reads a top-level category at the list position equal to its id. This
            // list therefore has to keep the kTopLevel order in which the loop below adds entries.
            mSelectionData.IsSorted = false;

            BrxBbiGraphSelCategoryData parentElements = null;
            BrxBbiGraphSelCategoryData parentFamilies = null;
            BrxBbiGraphSelCategoryData parentModels = null;
            BrxBbiGraphSelCategoryData parentReserved = null;
            BrxBbiGraphSelCategoryData parentScan3D = null;

            // Create a category specifier for every category
            BrxBuildingbookFilterCategoryEnumHandleData handleData = new BrxBuildingbookFilterCategoryEnumHandleData();
            Jalranix.BrxUtils.BrxIntArray indexArr = null;
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                Jalranix.BrxData.EFilterCategory.kTopLevel,
                ref indexArr);

            if (indexArr != null)
            {
                for (int i = 0; i < indexArr.Count; i++)
                {
                    // Every top-level entry starts unchecked. The five parent entries are kept in
                    // locals so their children can be attached below.
                    Jalranix.BrxData.EFilterCategory enumKeyConverted = (Jalranix.BrxData.EFilterCategory)indexArr[i];
                    var categoryObj = new BrxBbiGraphSelCategoryData();
                    
                    if(categoryObj != null)
                    {
                        // Top level of hierarchy
                        categoryObj.SelectionCategory = handleData.convertEnumItemToString((int)enumKeyConverted);
                        categoryObj.Selected = false;
                        
                        categoryObj.FilterCategory = enumKeyConverted;
                        mSelectionData.add(categoryObj);
                        
                        // Get the last parent item so that children hierarchy can be built
                        if(enumKeyConverted == Jalranix.BrxData.EFilterCategory.kElements)
                        {
                            parentElements = categoryObj;
                        }
                        else if(enumKeyConverted == Jalranix.BrxData.EFilterCategory.kFamilies)
                        {
                            parentFamilies = categoryObj;
                        }
                        else if (enumKeyConverted == Jalranix.BrxData.EFilterCategory.kModel)
                        {
                            parentModels = categoryObj;
                        }
                        else if (enumKeyConverted == Jalranix.BrxData.EFilterCategory.kReserved)
                        {
                            parentReserved = categoryObj;
                        }
                        else if (enumKeyConverted == Jalranix.BrxData.EFilterCategory.kScan3D)
                        {
                            parentScan3D = categoryObj;
                        }
                    }
                }

                Jalranix.BrxUtils.BrxIntArray elementArray = null;
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                    Jalranix.BrxData.EFilterCategory.kElements,
                    ref elementArray);
                // Handle the Elements sub-tree
                if (elementArray != null)
                {
                    // getDataById finds a child at position id minus the parent's first child id,
                    // so each child list must arrive in ascending order without gaps. Example: id
                    // 26 is Families child 26 - 24 = 2.
                    for (int j = 0; j < elementArray.Count; j++)
                    {
                        int childEnumIdx = elementArray[j];

                        var childObj = new BrxBbiGraphSelCategoryData();
                        if (childObj != null)
                        {
                            childObj.SelectionCategory = handleData.convertEnumItemToString(childEnumIdx);
                            childObj.Selected = false;
                            childObj.FilterCategory = (Jalranix.BrxData.EFilterCategory)childEnumIdx;
                            // Second level of hierarchy
                            childObj.Level = 1;
                            // parentElements is set only by the top-level loop, so the kTopLevel
                            // list must contain kElements. The same holds for each parent used
                            // below.
                            parentElements.Subelements.add(childObj);
                        }
                    }

                    // Handle the Families sub-tree
                    Jalranix.BrxUtils.BrxIntArray familiesArray = null;
                    BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                        Jalranix.BrxData.EFilterCategory.kFamilies,
                        ref familiesArray);
                    // Each later sub-tree is built only inside the block of the one before it. A
                    // null list therefore stops all later sub-trees and the final setup.
                    if (familiesArray != null)
                    {
                        for (int j = 0; j < familiesArray.Count; j++)
                        {
                            int childEnumIdx = familiesArray[j];

                            var childObj = new BrxBbiGraphSelCategoryData();
                            if (childObj != null)
                            {
                                childObj.SelectionCategory = handleData.convertEnumItemToString(childEnumIdx);
                                childObj.Selected = false;
                                childObj.FilterCategory = (Jalranix.BrxData.EFilterCategory)childEnumIdx;
                                // Second level of hierarchy
                                childObj.Level = 1;
                                parentFamilies.Subelements.add(childObj);
                            }
                        }

                        // Handle the Model sub-tree
                        Jalranix.BrxUtils.BrxIntArray modelArray = null;
                        BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                            Jalranix.BrxData.EFilterCategory.kModel,
                            ref modelArray);
                        if (modelArray != null)
                        {
                            for (int j = 0; j < modelArray.Count; j++)
                            {
                                int childEnumIdx = modelArray[j];

                                var childObj = new BrxBbiGraphSelCategoryData();
                                if (childObj != null)
                                {
                                    childObj.SelectionCategory = handleData.convertEnumItemToString(childEnumIdx);
                                    childObj.Selected = false;
                                    childObj.FilterCategory = (Jalranix.BrxData.EFilterCategory)childEnumIdx;
                                    // Second level of hierarchy
                                    childObj.Level = 1;
                                    parentModels.Subelements.add(childObj);
                                }
                            }

                            // Handle the Reserved sub-tree
                            Jalranix.BrxUtils.BrxIntArray reservedArray = null;
                            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                                Jalranix.BrxData.EFilterCategory.kReserved,
                                ref reservedArray);
                            if (reservedArray != null)
                            {
                                for (int j = 0; j < reservedArray.Count; j++)
                                {
                                    int childEnumIdx = reservedArray[j];

                                    var childObj = new BrxBbiGraphSelCategoryData();
                                    if (childObj != null)
                                    {
                                        childObj.SelectionCategory = handleData.convertEnumItemToString(childEnumIdx);
                                        childObj.Selected = false;
                                        childObj.FilterCategory = (Jalranix.BrxData.EFilterCategory)childEnumIdx;
                                        // Second level of hierarchy
                                        childObj.Level = 1;
                                        parentReserved.Subelements.add(childObj);
                                    }
                                }

                                // Handle the Scan3D sub-tree
                                Jalranix.BrxUtils.BrxIntArray scan3DArray = null;
                                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                                    Jalranix.BrxData.EFilterCategory.kScan3D,
                                    ref scan3DArray);
                                if (scan3DArray != null)
                                {
                                    for (int j = 0; j < scan3DArray.Count; j++)
                                    {
                                        int childEnumIdx = scan3DArray[j];

                                        var childObj = new BrxBbiGraphSelCategoryData();
                                        if (childObj != null)
                                        {
                                            childObj.SelectionCategory = handleData.convertEnumItemToString(childEnumIdx);
                                            childObj.Selected = false;
                                            childObj.FilterCategory = (Jalranix.BrxData.EFilterCategory)childEnumIdx;
                                            // Second level of hierarchy
                                            childObj.Level = 1;
                                            parentScan3D.Subelements.add(childObj);
                                        }
                                    }

                                    // SelectionFilter must be assigned before this runs, since its
                                    // selected elements seed the picked set. Counting skips the
                                    // grid reload because init below fills the grid from
                                    // mSelectionData and expands every parent.
                                    mSelectedElements.add(mSelectionFilter.SelectedElements);

                                    updateElementCounts(true, false);
                                    mGridCategory.init(mSelectionData);
                                    mGridCategory.expandAll();
                                    setButtonsEnableFlag();
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void dialogShown()
        {
        }

        public override string getHelpContextId()
        {
            var resource = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            
            // Without the module's resource manager, no help context id is returned.
            if (resource == null)
            {
                return null;
            }

            return resource.getString("Help_SelectGraphically");
        }

        public override void addControlsToWindowState()
        {
            // The category grid is the only control registered with mWindowState here.
            mWindowState.AddControlForAutoSave(mGridCategory);
        }

        #region BrxIDataPropertiesEditor Interface

        /// <summary>
        /// The editor interface members accept every call with kOk and supply no data:
        /// getSubDataArray hands back a null array, and the backup array is null.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getCurrentData(ref BrxIDataProperties data)
        {
            return ResultStatus.kOk;
        }

        public virtual Jalranix.BrxEnums.ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kOk;
        }

        public virtual Jalranix.BrxEnums.ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, Jalranix.BrxEnums.PropertyEvent propEvent, ref object result)
        {
            return ResultStatus.kOk;
        }

        public virtual Jalranix.BrxEnums.ResultStatus getSubDataArray(BrxIDataProperties data, ref BrxArray dataArr)
        {
            dataArr = null;
            return ResultStatus.kOk;
        }

        public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
        {
            return null;
        }


        #endregion

    }
}
