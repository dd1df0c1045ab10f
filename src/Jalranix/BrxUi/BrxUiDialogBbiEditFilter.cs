/*
 * Edits a selection filter through a checkable tree of element categories, families and types.
 * setDataToDialog reads the available types into per-category lists sorted by name, records which
 * typeless categories have elements, builds the tree from mSelectionFilter and keeps a backup copy
 * of the filter. getDataFromDialog walks the category enum groups and writes the checked nodes
 * back into the filter: element ids of type nodes go into its arrays, and check states go into its
 * boolean flags. Nodes are found by position (getNode), so the tree must be built in enum order.
 * The AfterCheck handler spreads a check down to children and up to parents; during bulk updates
 * it is unsubscribed and blocked by static flags. dialogClosed restores the backup unless the
 * dialog ended with OK.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
    // BrxUiDialogBbiEditFilter class implementation
    public partial class BrxUiDialogBbiEditFilter : Jalranix.BrxUi.BrxUiDialog, Jalranix.BrxData.BrxProperties.BrxIDataPropertiesEditor
    {
        /// <summary>
        /// Builds the controls and registers OK, Cancel and Help with the base validation. If
        /// either step throws, the dialog disposes itself before rethrowing, so partly created
        /// components are released. SelectionFilter must be assigned before setDataToDialog runs,
        /// because that method reads mSelectionFilter without a null check.
        /// </summary>
        public BrxUiDialogBbiEditFilter(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
            : base("DialogEditFilter", prompt, helpExecutor)
        {
            try
            {
                InitializeComponent();

                initValidation(btnOK, btnCancel, btnHelp);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Controls how type nodes get their checks while they are built. kNone takes them from the
        /// filter arrays. kCheckAll checks every type node and also overrides the hide-unchecked
        /// skip, so hidden types come back. toggleChecks treats any value other than kCheckAll as
        /// "clear".
        /// </summary>
        enum CheckType
        {
            kNone = 0,
            kCheckAll,
            kCheckNone
        }

        protected System.Windows.Forms.Button btnOK;
        protected System.Windows.Forms.Button btnHelp;
        protected System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.GroupBox groupBoxCalculatedQuantities;
        protected System.Windows.Forms.ToolTip toolTipImageButtons;
        protected System.Windows.Forms.ImageList bitBtnImgList;
        protected BrxUiTreeViewExtended mTreeView;
        protected System.Windows.Forms.CheckBox checkBoxAutocheck;
        protected System.Windows.Forms.Button mButtonCheckNone;
        protected System.Windows.Forms.Button mButtonCheckAll;
        protected System.Windows.Forms.CheckBox checkBoxHideUncheckedTypes;
        protected System.Windows.Forms.Button mBtnCollapseAll;
        protected System.Windows.Forms.Button mBtnExpandAll;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The filter edited in place: getDataFromDialog and the hide checkbox handler write into
        /// it before the dialog closes, which is why a backup is kept.
        /// </summary>
        private BrxSelectionFilterData mSelectionFilter;
        /// <summary>
        /// A copy taken at the end of setDataToDialog; dialogClosed copies it back over
        /// mSelectionFilter when the result is not OK.
        /// </summary>
        private BrxSelectionFilterData mSelectionFilterBackup;

        /// <summary>
        /// Type lists for each category, filled in name order by setDataToDialog and read by the
        /// node builders every time the tree's children are rebuilt.
        /// </summary>
        private readonly List<Element> basicWallTypes = new List<Element>();
        private readonly List<Element> stackedWallTypes = new List<Element>();
        private readonly List<Element> curtainWallTypes = new List<Element>();
        private readonly List<Element> curtainSystemTypes = new List<Element>();
        /// <summary>
        /// FamilySymbol lists are ordered by "Family : Type", so the types of one family sit next
        /// to each other; addNodesFromFamilySymbolList relies on this to make one family node per
        /// run.
        /// </summary>
        private readonly List<FamilySymbol> curtainPanelTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> curtainMullionTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> windowTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> doorTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> openingGenericModelTypes = new List<FamilySymbol>();
        private readonly List<Element> floorTypes = new List<Element>();
        private readonly List<FamilySymbol> columnTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> structuralColumnTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> structuralFramingTypes = new List<FamilySymbol>();
        private readonly List<FamilySymbol> trussTypes = new List<FamilySymbol>();
        private readonly List<Element> beamTypes = new List<Element>();
        private readonly List<Element> ceilingBasicTypes = new List<Element>();
        private readonly List<Element> ceilingCompoundTypes = new List<Element>();
        private readonly List<Element> roofBasicTypes = new List<Element>();
        private readonly List<Element> roofGlazingTypes = new List<Element>();
        private readonly List<Element> roofSoffitTypes = new List<Element>();
        private readonly List<Element> structuralFoundationSlabTypes = new List<Element>();
        private readonly List<FamilySymbol> structuralFoundationUserTypes = new List<FamilySymbol>();
        private readonly List<Element> stairTypes = new List<Element>();
        private readonly List<Element> rampTypes = new List<Element>();
        private readonly List<Element> railingTypes = new List<Element>();
        /// <summary>
        /// One bit per EFilterCategory value below kNbr. detectElements sets the bits, and
        /// addNodesForType reads them to decide whether a typeless category shows its own checkbox
        /// or a "not detected" entry.
        /// </summary>
        private readonly BrxBitFlag mElementsDetected = new BrxBitFlag((uint)EFilterCategory.kNbr);

        // guards against re-entrance while the check state of the tree is updated
        private static bool sUpdatingMainNode;
        /// <summary>
        /// Set while mTreeView_AfterCheck runs. Setting Checked on other nodes inside the handler
        /// raises AfterCheck again, and this flag makes those nested calls return at once. It is
        /// static, so it is shared by all instances.
        /// </summary>
        private static bool sProcessingAfterCheck;

        public override void setDataToDialog()
        {
            using (BrxElementIdArray elementIdsWallTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsStackedWallTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsCurtainWallTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsCurtainSystemTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsCurtainPanelTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsCurtainMullionTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsWindowTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsDoorTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsOpeningGenericModelTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsFloorTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsColumnTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsStructuralColumnTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsStructuralFramingTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsTrussTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsBeamTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsCeilingBasicTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsCeilingCompoundTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsRoofBasicTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsRoofGlazingTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsRoofSoffitTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsStructuralFoundationSlabTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsStructuralFoundationUserTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsStairTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsRampTypes = new BrxElementIdArray())
            using (BrxElementIdArray elementIdsRailingTypes = new BrxElementIdArray())
            {
                // The checkbox states are set before the tree is built, because the node builders
                // read checkBoxHideUncheckedTypes.Checked to decide which types to skip.
                checkBoxAutocheck.Checked = mSelectionFilter.AutocheckNewUsedElementFamiliesAndTypes;
                checkBoxHideUncheckedTypes.Checked = mSelectionFilter.HideUncheckedTypes;

                // Fills each id array with the element types available for its category; the
                // arrays are disposed when the using block ends, after their contents have been
                // copied into the sorted lists.
                BrxSelectionFilterData.readAvailableElementFamilyAndTypes(elementIdsWallTypes, elementIdsCurtainWallTypes, elementIdsStackedWallTypes,
                                                                          elementIdsCurtainSystemTypes, elementIdsCurtainPanelTypes, elementIdsCurtainMullionTypes,
                                                                          elementIdsWindowTypes, elementIdsDoorTypes, elementIdsOpeningGenericModelTypes,
                                                                          elementIdsFloorTypes, elementIdsColumnTypes, elementIdsStructuralColumnTypes,
                                                                          elementIdsStructuralFramingTypes, elementIdsTrussTypes, elementIdsBeamTypes,
                                                                          elementIdsCeilingBasicTypes, elementIdsCeilingCompoundTypes, elementIdsRoofBasicTypes,
                                                                          elementIdsRoofGlazingTypes, elementIdsRoofSoffitTypes, elementIdsStructuralFoundationSlabTypes,
                                                                          elementIdsStructuralFoundationUserTypes, elementIdsStairTypes,
                                                                          elementIdsRampTypes, elementIdsRailingTypes);

                // Copies each id array into its sorted field list. Element categories sort by type
                // name; family-symbol categories sort by "Family : Type".
                sortElementTypes(elementIdsWallTypes, basicWallTypes);
                sortElementTypes(elementIdsStackedWallTypes, stackedWallTypes);
                sortElementTypes(elementIdsCurtainWallTypes, curtainWallTypes);
                sortElementTypes(elementIdsCurtainSystemTypes, curtainSystemTypes);
                sortFamilySymbolTypes(elementIdsCurtainPanelTypes, curtainPanelTypes);
                sortFamilySymbolTypes(elementIdsCurtainMullionTypes, curtainMullionTypes);
                sortFamilySymbolTypes(elementIdsWindowTypes, windowTypes);
                sortFamilySymbolTypes(elementIdsDoorTypes, doorTypes);
                sortFamilySymbolTypes(elementIdsOpeningGenericModelTypes, openingGenericModelTypes);
                sortElementTypes(elementIdsFloorTypes, floorTypes);
                sortFamilySymbolTypes(elementIdsColumnTypes, columnTypes);
                sortFamilySymbolTypes(elementIdsStructuralColumnTypes, structuralColumnTypes);
                sortFamilySymbolTypes(elementIdsStructuralFramingTypes, structuralFramingTypes);
                sortFamilySymbolTypes(elementIdsTrussTypes, trussTypes);
                sortElementTypes(elementIdsBeamTypes, beamTypes);
                sortElementTypes(elementIdsCeilingBasicTypes, ceilingBasicTypes);
                sortElementTypes(elementIdsCeilingCompoundTypes, ceilingCompoundTypes);
                sortElementTypes(elementIdsRoofBasicTypes, roofBasicTypes);
                sortElementTypes(elementIdsRoofGlazingTypes, roofGlazingTypes);
                sortElementTypes(elementIdsRoofSoffitTypes, roofSoffitTypes);
                sortElementTypes(elementIdsStructuralFoundationSlabTypes, structuralFoundationSlabTypes);
                sortFamilySymbolTypes(elementIdsStructuralFoundationUserTypes, structuralFoundationUserTypes);
                sortElementTypes(elementIdsStairTypes, stairTypes);
                sortElementTypes(elementIdsRampTypes, rampTypes);
                sortElementTypes(elementIdsRailingTypes, railingTypes);

                // Must run before the tree is built, because the typeless category nodes take
                // their checkbox visibility from mElementsDetected.
                detectElements();

                // Recreates the root nodes (bCreateParent) and takes check states from the filter
                // flags rather than from whether the arrays are empty (bFromSetDataInDlg).
                updateTreeItems(true, true, CheckType.kNone);

                // Enables Check all only when some checkbox node is unchecked, and Check none only
                // when some checkbox node is checked.
                setButtonsEnableFlag( );
                // AfterCheck is already wired in InitializeComponent. It is unwired first so that the
                // handler stays subscribed exactly once.
                toggleAfterCheck(false);
                toggleAfterCheck(true);

                // save the current selection filter, because cancel option need to restore previous one
                mSelectionFilterBackup = new BrxSelectionFilterData();
                // The backup is taken after the tree is built, so it holds the filter exactly as
                // it was passed in; nothing above writes to mSelectionFilter.
                mSelectionFilterBackup.copyFrom(mSelectionFilter, -1);
            }
        }

        /// <summary>
        /// Writes the tree back into mSelectionFilter group by group: top-level categories, wall
        /// subcategories, ceiling and roof subcategories, the two foundation kinds, scheduled
        /// opening generic models, then the toggled category flags and the two checkbox settings.
        /// Each later group is reached only if the lookup for the group before it returned a list,
        /// because the blocks are nested.
        /// </summary>
        public override void getDataFromDialog()
        {
           // read the current data from the dialog controls and place it in our data structure
            BrxIntArray checkedCatIndices = null;
            // Fills checkedCatIndices with the enum indices that belong to the given group; the
            // null checks cover the case where it is left null.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref checkedCatIndices);
            if (checkedCatIndices != null)
            {
                for(int i = 0; i < checkedCatIndices.Count; i++)
                {
                    EFilterCategory catIndex = (EFilterCategory)checkedCatIndices[i];

                    // Categories that have a filter array get the checked type ids; for the others
                    // (null array) the typeless overload copies the node's check state into a
                    // filter flag.
                    BrxElementIdArray arr = getArrayForElementType(catIndex);
                    if (arr != null)
                        getDataFromNode(catIndex, arr);
                    else
                        getDataFromNode(catIndex);
                }

                // The same variable is reused for the wall subcategories, whose arrays are
                // refilled from their nodes under the walls root.
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kWalls, ref checkedCatIndices);
                if (checkedCatIndices != null)
                {
                    for(int i = 0; i < checkedCatIndices.Count; i++)
                    {
                        EFilterCategory catIndex = (EFilterCategory)checkedCatIndices[i];
                        BrxElementIdArray arrWallTypes = getArrayForElementType(catIndex);
                        getDataFromNode(catIndex, arrWallTypes);
                    }

                    // Ceiling subcategories, found under the ceilings root by their position.
                    BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kCeilings_Result, ref checkedCatIndices);
                    if (checkedCatIndices != null)
                    {
                        for(int i = 0; i < checkedCatIndices.Count; i++)
                        {
                            EFilterCategory catIndex = (EFilterCategory)checkedCatIndices[i];
                            BrxElementIdArray arrCeilingTypes = getArrayForElementType(catIndex);
                            getDataFromNode(catIndex, arrCeilingTypes);
                        }

                        // Roof subcategories. getArrayForElementType returns null for some of
                        // these, and getDataFromNode returns at once for a null array.
                        BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kRoofs_Result, ref checkedCatIndices);
                        if (checkedCatIndices != null)
                        {
                            for(int i = 0; i < checkedCatIndices.Count; i++)
                            {
                                EFilterCategory catIndex = (EFilterCategory)checkedCatIndices[i];
                                BrxElementIdArray arrRoofTypes = getArrayForElementType(catIndex);
                                getDataFromNode(catIndex, arrRoofTypes);
                            }

                            // The two foundation kinds share the structural node. Foundation slabs
                            // read their own child node; isolated foundations are redirected to
                            // the whole structural node with the slab subtree skipped.
                            BrxElementIdArray arrFoundationSlabTypes = getArrayForElementType(EFilterCategory.kFoundation_Slabs);
                            getDataFromNode(EFilterCategory.kFoundation_Slabs, arrFoundationSlabTypes);

                            BrxElementIdArray arrIsolatedFoundationTypes = getArrayForElementType(EFilterCategory.kIsolated_Foundations);
                            getDataFromNode(EFilterCategory.kIsolated_Foundations, arrIsolatedFoundationTypes);

                            BrxElementIdArray arrOpeningGenericModelTypes = getArrayForElementType(EFilterCategory.kScheduledOpeningGenericModel);
                            getDataFromNode(EFilterCategory.kScheduledOpeningGenericModel, arrOpeningGenericModelTypes);

                            // Each toggled category becomes a boolean flag equal to the check
                            // state of its node; a category with no node reads as false.
                            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kToggledCategories, ref checkedCatIndices);
                            if (checkedCatIndices != null)
                            {
                                for(int i = 0; i < checkedCatIndices.Count; i++)
                                {
                                    EFilterCategory index = (EFilterCategory)checkedCatIndices[i];
                                    mSelectionFilter[index] = isNodeChecked(index);
                                }

                                // The checkbox settings are stored last, inside the innermost
                                // block, so they are saved only when every group lookup above
                                // succeeded.
                                mSelectionFilter.AutocheckNewUsedElementFamiliesAndTypes = checkBoxAutocheck.Checked;
                                mSelectionFilter.HideUncheckedTypes = checkBoxHideUncheckedTypes.Checked;
                            }
                        }
                    }
                }
            }
        }

        public override void dialogShown()
        {
        }

        public override String getHelpContextId()
        {
            // The help topic id comes from the base UI resource strings, not from a constant.
            BrxResourceManager dlgResourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            return dlgResourceManager.getString("Help_CategoriesFilter");
        }

        public override void addControlsToWindowState()
        {
            // Registers the tree with the window state so its saved state is handled together with
            // the dialog's.
            mWindowState.AddControlForAutoSave(mTreeView);
        }

        public override void doHighlight(object obj)
        {
        }

        public override void doSelection()
        {
        }

        public override void subdialogClosed(BrxUiDialog dlg, System.Windows.Forms.DialogResult res)
        {
        }

        public override void dialogClosed()
        {
            // if the user clicks cancel, we need to restore the previous selection filter
            if (DialogResult != DialogResult.OK)
            {
                // Also undoes writes made while the dialog was open, such as those from
                // checkBoxHideUncheckedTypes_Click, which calls getDataFromDialog.
                mSelectionFilter.copyFrom(mSelectionFilterBackup, -1);
            }

            // The base handling runs after the restore, so it sees the filter as it should remain.
            base.dialogClosed();
        }

        public BrxSelectionFilterData SelectionFilter
        {
            // Returns the same object the dialog edits, not a copy; the caller sees every change
            // made through getDataFromDialog.
            get { return mSelectionFilter; }
            set { mSelectionFilter = value; }
        }

	    //*************************************************************************
	    // Implementation of BrxIDataPropertiesEditor method
	    //*************************************************************************

        public virtual ResultStatus getCurrentData(ref Jalranix.BrxData.BrxProperties.BrxIDataProperties data)
        {
            // This editor exposes no property data; it reports an empty array and does not touch
            // data.
            return ResultStatus.kEmptyArray;
        }

        public virtual ResultStatus startSubdialog(Object value)
        {
            return ResultStatus.kOk;
        }

        public virtual ResultStatus onPropertyEvent(Control ctrl, Object obj, PropertyEvent propEvent, ref Object result)
        {
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getSubDataArray(Jalranix.BrxData.BrxProperties.BrxIDataProperties data, ref BrxArray dataArr)
        {
            // Sub-data arrays are not supported here; dataArr is left unchanged.
            return ResultStatus.kNotExecutable;
        }

        ///<summary> Returns the array with the initial values of the properties </summary>
        ///<returns>the array with the initial values of the properties.</returns>
        public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
        {
            // No backup array is kept for properties; the filter backup lives in
            // mSelectionFilterBackup instead.
            return null;
        }

        /// <summary>
        /// Runs in three passes. Optionally it recreates one root node per top-level category,
        /// tagged with its enum index. It then fills each root's children through addNodesForType.
        /// Finally it walks every category and applies check states from the filter arrays or
        /// flags. The check-state pass only ever sets nodes to checked, so it relies on the
        /// builders having set the states first.
        /// </summary>
        private void updateTreeItems(bool bCreateParent, bool bFromSetDataInDlg, CheckType checkType)
        {
            BrxIntArray catIndices = null;
            // Unsubscribes so that the many programmatic Checked changes below do not start
            // propagation or hiding.
            toggleAfterCheck(false);

            BrxBuildingbookFilterCategoryEnumHandleData enumHandleData = new BrxBuildingbookFilterCategoryEnumHandleData();
            if (bCreateParent)
            {
                // Clearing the roots drops all children as well; the second pass rebuilds them.
                mTreeView.Nodes.Clear();
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref catIndices);
                if (catIndices == null)
                    return;

                for (int i = 0; i < catIndices.Count; i++)
                {
                    int catIndex = catIndices[i];
                    // A non-negative Tag marks a top-level category node; updateMainNode and
                    // mTreeView_AfterCheck climb upward only through parents with such tags.
                    BrxUiTreeNodeExtended node = new BrxUiTreeNodeExtended(enumHandleData.convertEnumItemToString(catIndex));
                    node.Tag = catIndex;
                    mTreeView.Nodes.Add(node);
                }
            }

            // Runs whether or not the roots were just created, so an existing tree gets its
            // children rebuilt with the given checkType.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref catIndices);
            if (catIndices == null)
                return;

            for (int i = 0; i < catIndices.Count; i++)
            {
                int catIndex = catIndices[i];
                // The root is picked by using its enum value as a position. This works only
                // because the roots were added in the order of categModel_Result and their values
                // match their positions, the same assumption getNode makes.
                BrxUiTreeNodeExtended node = mTreeView.Nodes[catIndex] as BrxUiTreeNodeExtended;
                if (node != null)
                    addNodesForType((EFilterCategory)catIndex, node, checkType);
            }

            // categAll_Result covers subcategories too, so nested nodes such as the wall kinds
            // also get their checks.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref catIndices);
            if (catIndices == null)
                return;

            for (int i = 0; i < catIndices.Count; i++)
            {
                EFilterCategory index = (EFilterCategory)catIndices[i];
                // A non-null array means the category has types; null means it is typeless or a
                // group, and only its flag applies.
                BrxElementIdArray arr = getArrayForElementType(index);
                if (arr != null)
                    setDataToNode(index, arr);
                else
                    setDataToNode(index);

                TreeNode node = getNode(index);
                // Isolated foundations are skipped here; their families are added directly into
                // the structural node by addNodesForType instead of at their own position.
                if (node != null && index != EFilterCategory.kIsolated_Foundations)
                {
                    bool bCheck;
                    // From setDataToDialog the saved flag decides. After a rebuild (Check all or
                    // un-hide), a category counts as checked when its array holds at least one id.
                    // For a typeless category the array is null, so it is not checked by this
                    // step.
                    if (bFromSetDataInDlg)
                        bCheck = mSelectionFilter[index];
                    else
                        bCheck = arr != null && arr.Size > 0;

                    if (bCheck)
                        node.Checked = true;
                }
            }

            // Resubscribes the handler removed at the start. The early returns above leave before
            // reaching this line.
            toggleAfterCheck(true);
        }

        /// <summary>
        /// Adds one node per sub-category of a group, in enum order (getNode finds them by
        /// position), each filled by addNodesForType; the group is checked when a child is.
        /// </summary>
        private ResultStatus addNodesForSubitems(EFilterCategory parentEnumIndex, BrxUiTreeNodeExtended node, CheckType checkType)
        {
            // With no parent node there is nothing to fill; the caller ignores the status.
            if (node == null)
                return ResultStatus.kNullReference;

            // Clears the old children first so a rebuild does not duplicate them.
            node.Nodes.Clear();
            BrxIntArray children = null;
            BrxBuildingbookFilterCategoryEnumHandleData eHandler = new BrxBuildingbookFilterCategoryEnumHandleData();
            // The child categories of the group, in enum order, which getNode's positional lookup
            // depends on.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(parentEnumIndex, ref children);
            if (children == null)
                return ResultStatus.kNullReference;

            bool bChildChecked = false;
            for (int index = 0; index < children.Count; index++)
            {
                int enumIndex = children[index];
                BrxUiTreeNodeExtended childNode = new BrxUiTreeNodeExtended(eHandler.convertEnumItemToString(enumIndex));
                // Tag -1 marks a nested node.
                childNode.Tag = -1;
                node.Nodes.Add(childNode);
                addNodesForType((EFilterCategory)enumIndex, childNode, checkType);
                // The group node ends up checked when at least one child node was checked by its
                // builder.
                bChildChecked |= childNode.Checked;
            }
            node.Checked = bChildChecked;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Dispatches on the category. Groups recurse through addNodesForSubitems, family-symbol
        /// categories use addNodesFromFamilySymbolList, element categories use
        /// addNodesFromElementList, and typeless categories get a single entry. A category not
        /// listed gets no children. The result is kOk even when a helper failed, except when the
        /// curtain-system resource lookup fails.
        /// </summary>
        private ResultStatus addNodesForType(EFilterCategory enumIndex, BrxUiTreeNodeExtended node, CheckType checkType)
        {
            switch (enumIndex)
            {
                case EFilterCategory.kWalls:
                    addNodesForSubitems(EFilterCategory.kWalls, node, checkType);
                    break;
                case EFilterCategory.kBasic_Walls:
                    addNodesFromElementList(EFilterCategory.kBasic_Walls, basicWallTypes, node, mSelectionFilter.SelectedWallFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kStacked_Walls:
                    addNodesFromElementList(EFilterCategory.kStacked_Walls, stackedWallTypes, node, mSelectionFilter.SelectedStackedWallFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kCurtain_Walls:
                    addNodesFromElementList(EFilterCategory.kCurtain_Walls, curtainWallTypes, node, mSelectionFilter.SelectedCurtainWallFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kCurtain_Systems:
                    {
                        // Curtain systems get an extra family level: an unchecked-by-default node
                        // named from a resource string, holding the types.
                        BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                        if (resourceManager == null)
                            return ResultStatus.kNullReference;

                        BrxUiTreeNodeExtended familyNode = new BrxUiTreeNodeExtended(resourceManager.getString("FamilyCurtainSystem"));
                        familyNode.Tag = -1;
                        node.Nodes.Clear();
                        node.Nodes.Add(familyNode);
                        addNodesFromElementList(EFilterCategory.kCurtain_Systems, curtainSystemTypes, familyNode, mSelectionFilter.SelectedCurtainSystemFamiliesAndTypes, checkType);
                        // The category node copies the family node's check state, which the
                        // element builder sets when any type is checked.
                        node.Checked = familyNode.Checked;
                    }
                    break;
                case EFilterCategory.kPanels:
                    addNodesFromFamilySymbolList(EFilterCategory.kPanels, curtainPanelTypes, node, mSelectionFilter.SelectedCurtainPanelFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kMullions:
                    addNodesFromFamilySymbolList(EFilterCategory.kMullions, curtainMullionTypes, node, mSelectionFilter.SelectedCurtainMullionFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kMiscellaneous:
                case EFilterCategory.kWall_Openings:
                case EFilterCategory.kFloor_Openings:
                case EFilterCategory.kRoofOpening_Openings:
                case EFilterCategory.kCeilingOpenings:
                case EFilterCategory.kStructuralOpenings:
                case EFilterCategory.kShaft_Openings:
                    // Typeless categories: the detected flag decides whether the entry gets a
                    // checkbox, and the filter flag decides its check state.
                    addNodeForTypelessItem(enumIndex, node, mElementsDetected.isSetFlag((uint)enumIndex), mSelectionFilter[enumIndex]);
                    break;
                case EFilterCategory.kWindows:
                    addNodesFromFamilySymbolList(EFilterCategory.kWindows, windowTypes, node, mSelectionFilter.SelectedWindowFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kDoors:
                    addNodesFromFamilySymbolList(EFilterCategory.kDoors, doorTypes, node, mSelectionFilter.SelectedDoorFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kOpenings:
                    addNodesForSubitems(EFilterCategory.kOpenings, node, checkType);
                    break;
                case EFilterCategory.kScheduledOpeningGenericModel:
                    addNodesFromFamilySymbolList(EFilterCategory.kScheduledOpeningGenericModel, openingGenericModelTypes, node, mSelectionFilter.SelectedOpeningGenericModelFamiliesAndTypes, checkType);
                    break;
                // Floors and beam systems are wrapped in one extra node named after their element
                // category before the types are listed.
                case EFilterCategory.kFloors:
                    addNodesForSystemFamilyItems(EFilterCategory.kFloors, floorTypes, node, mSelectionFilter.SelectedFloorFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kColumns:
                    addNodesFromFamilySymbolList(EFilterCategory.kColumns, columnTypes, node, mSelectionFilter.SelectedColumnFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kStructuralColumns:
                    addNodesFromFamilySymbolList(EFilterCategory.kStructuralColumns, structuralColumnTypes, node, mSelectionFilter.SelectedStructuralColumnFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kStructuralFramings:
                    addNodesFromFamilySymbolList(EFilterCategory.kStructuralFramings, structuralFramingTypes, node, mSelectionFilter.SelectedStructuralFramingFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kTrusses:
                    addNodesFromFamilySymbolList(EFilterCategory.kTrusses, trussTypes, node, mSelectionFilter.SelectedTrussesFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kBeamSystems:
                    addNodesForSystemFamilyItems(EFilterCategory.kBeamSystems, beamTypes, node, mSelectionFilter.SelectedBeamSystemFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kCeilings_Result:
                    addNodesForSubitems(EFilterCategory.kCeilings_Result, node, checkType);
                    break;
                case EFilterCategory.kCeilings_Basic:
                    addNodesFromElementList(EFilterCategory.kCeilings_Basic, ceilingBasicTypes, node, mSelectionFilter.SelectedCeilingBasicFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kCeilings_Compound:
                    addNodesFromElementList(EFilterCategory.kCeilings_Compound, ceilingCompoundTypes, node, mSelectionFilter.SelectedCeilingCompoundFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kRoofs_Result:
                    addNodesForSubitems(EFilterCategory.kRoofs_Result, node, checkType);
                    break;
                case EFilterCategory.kRoofs_Basic:
                    addNodesFromElementList(EFilterCategory.kRoofs_Basic, roofBasicTypes, node, mSelectionFilter.SelectedRoofBasicFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kRoofs_Glazing:
                    addNodesFromElementList(EFilterCategory.kRoofs_Glazing, roofGlazingTypes, node, mSelectionFilter.SelectedRoofGlazingFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kRoofs_Soffit:
                    addNodesFromElementList(EFilterCategory.kRoofs_Soffit, roofSoffitTypes, node, mSelectionFilter.SelectedRoofSoffitFamiliesAndTypes, checkType);
                    break;
                // The structural node first gets its subgroup nodes, such as foundation slabs. The
                // isolated foundation families are then appended to the same node. Passing
                // kStructural_Result keeps the subgroup nodes from being cleared and formats the
                // family names with the isolated-foundation pattern.
                case EFilterCategory.kStructural_Result:
                    addNodesForSubitems(EFilterCategory.kStructural_Result, node, checkType);
                    addNodesFromFamilySymbolList(EFilterCategory.kStructural_Result, structuralFoundationUserTypes, node, mSelectionFilter.SelectedIsolatedFoundationFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kFoundation_Slabs:
                    addNodesFromElementList(EFilterCategory.kFoundation_Slabs, structuralFoundationSlabTypes, node, mSelectionFilter.SelectedFoundationSlabFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kStairs:
                    addNodesFromElementList(EFilterCategory.kStairs, stairTypes, node, mSelectionFilter.SelectedStairFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kRamps:
                    addNodesFromElementList(EFilterCategory.kRamps, rampTypes, node, mSelectionFilter.SelectedRampFamiliesAndTypes, checkType);
                    break;
                case EFilterCategory.kRailings:
                    addNodesFromElementList(EFilterCategory.kRailings, railingTypes, node, mSelectionFilter.SelectedRailingFamiliesAndTypes, checkType);
                    break;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The enabled state of mButtonCheckNone also serves as the "anything checked" test in
        /// BrxUiDialogBbiEditFilter_FormClosing.
        /// </summary>
        private void setButtonsEnableFlag()
        {
            int checkedCount = 0;
            int uncheckedCount = 0;
            // Counts cover the whole tree except nodes without a checkbox and everything below
            // them.
            getNodesCheckCount(mTreeView.Nodes, ref checkedCount, ref uncheckedCount);

            mButtonCheckAll.Enabled = uncheckedCount > 0;
            mButtonCheckNone.Enabled = checkedCount > 0;
        }

        /// <summary>
        /// Resets both counters and then adds one for each checkbox node in the collection and in
        /// its subtrees. The recursion uses fresh locals, so the reset does not lose the parent's
        /// totals. Example: a checked root with one checked and one unchecked child gives checked 2
        /// and unchecked 1.
        /// </summary>
        private ResultStatus getNodesCheckCount(TreeNodeCollection nodes, ref int @checked, ref int @unchecked)
        {
            @unchecked = 0;
            @checked = 0;

            for (int i = 0; i < nodes.Count; i++)
            {
                TreeNode node = nodes[i];
                if (node == null)
                    continue;

                BrxUiTreeNodeExtended extendedNode = node as BrxUiTreeNodeExtended;
                // "Not detected" placeholders have no checkbox and are left out of both counts.
                if (extendedNode != null && !extendedNode.ShowCheckbox)
                    continue;

                if (node.Checked)
                    @checked++;
                else
                    @unchecked++;

                int subChecked = 0;
                int subUnchecked = 0;
                getNodesCheckCount(node.Nodes, ref subChecked, ref subUnchecked);
                @checked += subChecked;
                @unchecked += subUnchecked;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets the node to checked when at least one direct child is checked, and unchecked
        /// otherwise, then repeats for its parent. The climb stops at the root, or at a parent
        /// whose Tag is negative, such as a nested group node tagged -1.
        /// </summary>
        private void updateMainNode(TreeNode clickedNode)
        {
            if (clickedNode == null || clickedNode.Nodes == null || sUpdatingMainNode)
                return;

            bool bAnyChecked = false;
            for (int i = 0; i < clickedNode.Nodes.Count; i++)
            {
                if (clickedNode.Nodes[i].Checked)
                {
                    bAnyChecked = true;
                    break;
                }
            }

            // The guard spans only the assignment. That assignment raises AfterCheck, and a nested
            // call during it returns early instead of recalculating.
            sUpdatingMainNode = true;
            clickedNode.Checked = bAnyChecked;
            sUpdatingMainNode = false;

            if (clickedNode.Parent != null && (int)clickedNode.Parent.Tag >= 0)
                updateMainNode(clickedNode.Parent);
        }

        /// <summary>
        /// Copies the clicked node's state to every descendant, depth first, including placeholder
        /// nodes that show no checkbox.
        /// </summary>
        private void updateSubNodes(TreeNode clickedNode)
        {
            for (int i = 0; i < clickedNode.Nodes.Count; i++)
            {
                TreeNode subNode = clickedNode.Nodes[i];
                if (subNode == null)
                    continue;

                subNode.Checked = clickedNode.Checked;
                if (subNode.Nodes.Count > 0)
                    updateSubNodes(subNode);
            }
        }

        /// <summary>
        /// Does nothing unless hiding is on. It removes unchecked nodes below the root level whose
        /// Tag is a number other than -1 (type nodes and top-level tags), and descends into the
        /// others, such as family nodes with no Tag. A removed node stays gone until
        /// updateTreeItems rebuilds the children.
        /// </summary>
        private void hideUncheckedNodes(TreeNodeCollection nodes)
        {
            if (!checkBoxHideUncheckedTypes.Checked || nodes == null)
                return;

            // Walks backwards so RemoveAt does not shift nodes that have not been visited yet.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                TreeNode node = nodes[i];
                if (node == null)
                    continue;

                BrxUiTreeNodeExtended extendedNode = node as BrxUiTreeNodeExtended;
                if (extendedNode != null && !extendedNode.ShowCheckbox)
                    continue;

                if (node.Tag != null && (int)node.Tag != -1 && !node.Checked && node.Level > 0)
                    nodes.RemoveAt(i);
                else
                    hideUncheckedNodes(node.Nodes);
            }
        }

        /// <summary>
        /// Removing works with a new delegate instance because delegates with the same target and
        /// method compare equal; removing one that is not subscribed does nothing. Each += adds
        /// another subscription, so enable and disable calls must be balanced to keep a single
        /// handler.
        /// </summary>
        private void toggleAfterCheck(bool bEnable)
        {
            if (bEnable)
                mTreeView.AfterCheck += new TreeViewEventHandler(mTreeView_AfterCheck);
            else
                mTreeView.AfterCheck -= new TreeViewEventHandler(mTreeView_AfterCheck);
        }

        /// <summary>
        /// Insertion sort by Name. Each element goes after all existing ones whose name compares
        /// less or equal, so equal names keep their input order. Example: [A, C] plus B stops at C
        /// and gives [A, B, C]. Null elements are dropped.
        /// </summary>
        private void sortElementTypes(BrxElementIdArray arrIn, List<Element> arrOut)
        {
            if (arrIn == null || arrOut == null)
                return;

            foreach (Element element in arrIn)
            {
                if (element == null)
                    continue;

                int pos = 0;
                // string.CompareTo uses culture-sensitive comparison, so the order follows the
                // current culture's rules.
                while (pos < arrOut.Count && arrOut[pos].Name.CompareTo(element.Name) <= 0)
                    pos++;

                arrOut.Insert(pos, element);
            }
        }

        /// <summary>
        /// Insertion sort on the key "Family : Type", or just the type name when Family is null.
        /// Elements that are not FamilySymbol are dropped. A new symbol goes before the first
        /// existing key that compares greater, so equal keys keep their input order.
        /// </summary>
        private void sortFamilySymbolTypes(BrxElementIdArray famSymbolArray, List<FamilySymbol> famSymbolTypes)
        {
            if (famSymbolArray == null || famSymbolTypes == null)
                return;

            foreach (Element element in famSymbolArray)
            {
                if (element == null)
                    continue;

                FamilySymbol famSymbol = element as FamilySymbol;
                if (famSymbol == null)
                    continue;

                string newName = String.Empty;
                if (famSymbol.Family != null)
                    newName = famSymbol.Family.Name + " : ";
                newName += famSymbol.Name;

                int pos = 0;
                while (pos < famSymbolTypes.Count)
                {
                    string existingName = String.Empty;
                    if (famSymbolTypes[pos].Family != null)
                        existingName = famSymbolTypes[pos].Family.Name + " : ";
                    existingName += famSymbolTypes[pos].Name;

                    // Only a strictly greater key stops the search; equal keys are passed over.
                    if (existingName.CompareTo(newName) > 0)
                        break;

                    pos++;
                }

                famSymbolTypes.Insert(pos, famSymbol);
            }
        }

        /// <summary>
        /// Collects the Tag of every checked checkbox node below the given node, skipping Tag -1
        /// and null (group and family nodes). When asked, the foundation slab subtree is skipped;
        /// that node is recognised by its display text. The recursion continues through the
        /// collection overload.
        /// </summary>
        private void getCheckedNodes(TreeNode node, bool bSkipFoundationSlabs, BrxElementIdArray selectedNodes)
        {
            if (node == null || node.Nodes == null)
                return;

            string foundationSlabText = new BrxBuildingbookFilterCategoryEnumHandleData().convertEnumItemToString((int)EFilterCategory.kFoundation_Slabs);
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                TreeNode subNode = node.Nodes[i];
                if (subNode == null)
                    continue;

                BrxUiTreeNodeExtended extendedNode = subNode as BrxUiTreeNodeExtended;
                if (extendedNode != null && !extendedNode.ShowCheckbox)
                    continue;

                if (bSkipFoundationSlabs && subNode.Text == foundationSlabText)
                    continue;

                // The parent node's own Tag is not collected; only descendants are.
                if (subNode.Checked && subNode.Tag != null && (int)subNode.Tag != -1)
                    selectedNodes.add((int)subNode.Tag);

                getCheckedNodes(subNode.Nodes, bSkipFoundationSlabs, selectedNodes);
            }
        }

        /// <summary>
        /// Same walk as the node overload, starting from a collection; both apply the same skips
        /// and recurse into every subtree whose node was not skipped.
        /// </summary>
        private void getCheckedNodes(TreeNodeCollection nodes, bool bSkipFoundationSlabs, BrxElementIdArray selectedNodes)
        {
            if (nodes == null)
                return;

            string foundationSlabText = new BrxBuildingbookFilterCategoryEnumHandleData().convertEnumItemToString((int)EFilterCategory.kFoundation_Slabs);
            for (int i = 0; i < nodes.Count; i++)
            {
                TreeNode node = nodes[i];
                if (node == null)
                    continue;

                BrxUiTreeNodeExtended extendedNode = node as BrxUiTreeNodeExtended;
                if (extendedNode != null && !extendedNode.ShowCheckbox)
                    continue;

                if (bSkipFoundationSlabs && node.Text == foundationSlabText)
                    continue;

                if (node.Checked && node.Tag != null && (int)node.Tag != -1)
                    selectedNodes.add((int)node.Tag);

                getCheckedNodes(node.Nodes, bSkipFoundationSlabs, selectedNodes);
            }
        }

        /// <summary>
        /// Builds family nodes from runs of consecutive symbols that share a Family Id, so the list
        /// must be sorted by family. Each type node is tagged with its element id. A family node is
        /// checked when any of its types is checked. The main node is set to checked when anything
        /// under it is checked, and is never cleared here.
        /// </summary>
        private void addNodesFromFamilySymbolList(EFilterCategory enumIndex, List<FamilySymbol> famSymbolList, BrxUiTreeNodeExtended mainNode, BrxElementIdArray selectedNodes, CheckType checkType)
        {
            if (famSymbolList == null || mainNode == null || selectedNodes == null)
                return;

            BrxUiTreeNodeExtended familyNode = null;
            int checkedCount = 0;
            int familyCheckedCount = 0;
            int foundIndex = 0;
            ElementId lastFamilyId = ElementId.InvalidElementId;

            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
                return;

            // For the structural node the subgroup children added just before must stay, so only
            // other categories are cleared.
            if (enumIndex != EFilterCategory.kStructural_Result)
                mainNode.Nodes.Clear();

            foreach (FamilySymbol famSymbol in famSymbolList)
            {
                if (famSymbol == null)
                    continue;

                // With hiding on, types not in the filter are left out unless kCheckAll is
                // building the tree.
                if (checkBoxHideUncheckedTypes.Checked && !selectedNodes.find(famSymbol.Id, ref foundIndex) && checkType != CheckType.kCheckAll)
                    continue;

                if (famSymbol.Family == null)
                    continue;

                // lastFamilyId starts invalid, so the first symbol with a family always opens a
                // family node. Compare returns 0 only for the same id.
                if (lastFamilyId.Compare(famSymbol.Family.Id) != 0)
                {
                    // The previous family's check state is settled when its run ends, because only
                    // then is the count of checked types known.
                    if (familyNode != null && familyCheckedCount > 0)
                        familyNode.Checked = true;

                    string familyName = famSymbol.Family.Name;
                    if (enumIndex == EFilterCategory.kStructural_Result)
                        familyName = String.Format(resourceManager.getString("IsolatedFoundationDialogFormat"), familyName);

                    familyNode = new BrxUiTreeNodeExtended(familyName);
                    familyNode.Checked = false;
                    mainNode.Nodes.Add(familyNode);
                    lastFamilyId = famSymbol.Family.Id;
                    familyCheckedCount = 0;
                }

                BrxUiTreeNodeExtended typeNode = new BrxUiTreeNodeExtended(famSymbol.Name);
                // The integer id in Tag is what getCheckedNodes later collects and setDataToNode
                // matches.
                typeNode.Tag = famSymbol.Id.IntegerValue;

                bool bChecked = selectedNodes.find(famSymbol, ref foundIndex) || checkType == CheckType.kCheckAll;
                typeNode.Checked = bChecked;
                if (bChecked)
                {
                    checkedCount++;
                    familyCheckedCount++;
                }

                familyNode.Nodes.Add(typeNode);
            }

            if (familyNode != null && familyCheckedCount > 0)
                familyNode.Checked = true;

            // Tests the full list, not the visible nodes, so a category whose types are all hidden
            // gets no placeholder.
            if (famSymbolList.Count <= 0)
            {
                BrxUiTreeNodeExtended notDetectedNode = new BrxUiTreeNodeExtended(resourceManager.getString("EditFilter_NotDetected"));
                notDetectedNode.Tag = -1;
                notDetectedNode.ShowCheckbox = false;
                mainNode.Nodes.Add(notDetectedNode);

                // With no types present, the category still shows as checked when the filter flag
                // for it is set.
                if (mSelectionFilter[enumIndex])
                    checkedCount++;
            }

            if (checkedCount > 0)
                mainNode.Checked = true;
        }

        /// <summary>
        /// Uses three layouts. Stairs are grouped under family nodes named by a parameter value.
        /// Ramps, railings and roof soffits wrap each type in its own node named after the
        /// category. Everything else lists types directly. Type nodes carry their element id in
        /// Tag. The main node is only ever set to checked here, never cleared.
        /// </summary>
        private void addNodesFromElementList(EFilterCategory enumIndex, List<Element> elemList, BrxUiTreeNodeExtended mainNode, BrxElementIdArray selectedNodes, CheckType checkType)
        {
            if (elemList == null || mainNode == null || selectedNodes == null)
                return;

            int checkedCount = 0;
            int foundIndex = 0;
            string nodeText = "-";

            BrxBuildingbookFilterCategoryEnumHandleData categoryEnumHandleData = new BrxBuildingbookFilterCategoryEnumHandleData();

            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
                return;

            // Categories grouped by category name get one wrapper node per element, all sharing
            // the same text.
            bool bGroupedByCategory = enumIndex == EFilterCategory.kRamps || enumIndex == EFilterCategory.kRailings || enumIndex == EFilterCategory.kRoofs_Soffit;

            mainNode.Nodes.Clear();
            foreach (Element element in elemList)
            {
                if (element == null)
                    continue;

                if (checkBoxHideUncheckedTypes.Checked && !selectedNodes.find(element.Id, ref foundIndex) && checkType != CheckType.kCheckAll)
                    continue;

                if (enumIndex == EFilterCategory.kStairs)
                {
                    // Reads the family name from a built-in parameter given by its number. If it
                    // is missing, nodeText keeps the previous element's value, or "-" for the
                    // first one.
                    Parameter familyNameParam = element.get_Parameter((BuiltInParameter)(-1002002));
                    if (familyNameParam != null && familyNameParam.HasValue)
                        nodeText = familyNameParam.AsString();

                    BrxUiTreeNodeExtended familyNode;
                    // Reuses an existing family node for later stairs of the same family instead
                    // of adding another.
                    TreeNode[] foundNodes = mainNode.Nodes.Find(nodeText, false);
                    if (foundNodes != null && foundNodes.Length > 0)
                    {
                        familyNode = foundNodes[0] as BrxUiTreeNodeExtended;
                    }
                    else
                    {
                        familyNode = new BrxUiTreeNodeExtended(nodeText);
                        // A new family node takes the check state of the first element that
                        // created it.
                        bool bFamilyChecked = selectedNodes.find(element, ref foundIndex) || checkType == CheckType.kCheckAll;
                        familyNode.Checked = bFamilyChecked;
                        if (bFamilyChecked)
                            checkedCount++;
                        mainNode.Nodes.Add(familyNode);
                    }

                    BrxUiTreeNodeExtended typeNode = new BrxUiTreeNodeExtended(element.Name);
                    typeNode.Tag = element.Id.IntegerValue;
                    bool bChecked = selectedNodes.find(element, ref foundIndex) || checkType == CheckType.kCheckAll;
                    typeNode.Checked = bChecked;
                    if (bChecked)
                        checkedCount++;
                    familyNode.Nodes.Add(typeNode);
                }
                else if (bGroupedByCategory)
                {
                    nodeText = categoryEnumHandleData.convertEnumItemToString((int)enumIndex);
                    // The wrapper and its single type node share the same check state.
                    bool bChecked = selectedNodes.find(element, ref foundIndex) || checkType == CheckType.kCheckAll;

                    BrxUiTreeNodeExtended categoryNode = new BrxUiTreeNodeExtended(nodeText);
                    categoryNode.Checked = bChecked;
                    mainNode.Nodes.Add(categoryNode);

                    BrxUiTreeNodeExtended typeNode = new BrxUiTreeNodeExtended(element.Name);
                    typeNode.Tag = element.Id.IntegerValue;
                    typeNode.Checked = bChecked;
                    if (bChecked)
                        checkedCount++;
                    categoryNode.Nodes.Add(typeNode);
                }
                else
                {
                    BrxUiTreeNodeExtended typeNode = new BrxUiTreeNodeExtended(element.Name);
                    typeNode.Tag = element.Id.IntegerValue;
                    bool bChecked = selectedNodes.find(element, ref foundIndex) || checkType == CheckType.kCheckAll;
                    typeNode.Checked = bChecked;
                    if (bChecked)
                        checkedCount++;
                    mainNode.Nodes.Add(typeNode);
                }
            }

            // With no types at all, a placeholder without a checkbox is shown. The category counts
            // as checked when its filter flag is set.
            if (elemList.Count <= 0)
            {
                string notDetectedText = resourceManager.getString("EditFilter_NotDetected");
                if (mSelectionFilter[enumIndex])
                    checkedCount++;

                // Stairs and the grouped categories keep their extra level even when empty, so the
                // placeholder sits under a category-named node.
                if (bGroupedByCategory || enumIndex == EFilterCategory.kStairs)
                {
                    nodeText = categoryEnumHandleData.convertEnumItemToString((int)enumIndex);
                    BrxUiTreeNodeExtended categoryNode = new BrxUiTreeNodeExtended(nodeText);
                    categoryNode.Checked = checkedCount > 0;
                    mainNode.Nodes.Add(categoryNode);

                    BrxUiTreeNodeExtended notDetectedNode = new BrxUiTreeNodeExtended(notDetectedText);
                    notDetectedNode.Tag = -1;
                    notDetectedNode.ShowCheckbox = false;
                    categoryNode.Nodes.Add(notDetectedNode);
                }
                else
                {
                    BrxUiTreeNodeExtended notDetectedNode = new BrxUiTreeNodeExtended(notDetectedText);
                    notDetectedNode.Tag = -1;
                    notDetectedNode.ShowCheckbox = false;
                    mainNode.Nodes.Add(notDetectedNode);
                }
            }

            if (checkedCount > 0)
                mainNode.Checked = true;
        }

        /// <summary>
        /// Replaces the children with one entry. When detected, the entry repeats the category text
        /// and shows a checkbox; otherwise it reads "not detected" and hides it. Both the entry and
        /// the category node take bChecked from the filter flag.
        /// </summary>
        private void addNodeForTypelessItem(EFilterCategory enumIndex, BrxUiTreeNodeExtended mainNode, bool bHasBeenDetected, bool bChecked)
        {
            if (mainNode == null)
                return;

            mainNode.Nodes.Clear();

            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
                return;

            string nodeText;
            if (bHasBeenDetected)
                nodeText = mainNode.Text;
            else
                nodeText = resourceManager.getString("EditFilter_NotDetected");

            BrxUiTreeNodeExtended itemNode = new BrxUiTreeNodeExtended(nodeText);
            itemNode.Tag = -1;
            itemNode.ShowCheckbox = bHasBeenDetected;
            itemNode.Checked = bChecked;
            mainNode.Nodes.Add(itemNode);
            mainNode.Checked = bChecked;
        }

        /// <summary>
        /// Checks every checkbox node only for kCheckAll and clears it for any other value. Nodes
        /// without a checkbox, and their subtrees, are skipped.
        /// </summary>
        private void toggleChecks(TreeNodeCollection nodes, CheckType checkType)
        {
            if (nodes == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                TreeNode node = nodes[i];
                if (node == null)
                    continue;

                BrxUiTreeNodeExtended extendedNode = node as BrxUiTreeNodeExtended;
                if (extendedNode != null && !extendedNode.ShowCheckbox)
                    continue;

                node.Checked = checkType == CheckType.kCheckAll;
                toggleChecks(node.Nodes, checkType);
            }
        }

        /// <summary>
        /// Adds a wrapper node named after the filter category mapped from the element category
        /// (kFloors or kBeamSystems, otherwise kFirst) and lists the types in it. The category node
        /// then copies the wrapper's check state. mainNode's existing children are not cleared
        /// before the wrapper is added.
        /// </summary>
        private ResultStatus addNodesForSystemFamilyItems(EFilterCategory enumIndex, List<Element> elemList, BrxUiTreeNodeExtended mainNode, BrxElementIdArray selectedNodes, CheckType checkType)
        {
            BrxBuildingbookFilterCategoryEnumHandleData categoryEnumHandleData = new BrxBuildingbookFilterCategoryEnumHandleData();

            EElementCategory elementCategory = EElementCategory.kFirst;
            if (enumIndex == EFilterCategory.kFloors)
                elementCategory = EElementCategory.kFloors;
            else if (enumIndex == EFilterCategory.kBeamSystems)
                elementCategory = EElementCategory.kBeamSystems;

            BrxUiTreeNodeExtended familyNode = new BrxUiTreeNodeExtended(categoryEnumHandleData.convertEnumItemToString((int)BrxBuildingbookFilterCategoryEnumHandleData.elementCategoryToFilterCategory(elementCategory)));
            familyNode.Tag = -1;
            mainNode.Nodes.Add(familyNode);

            addNodesFromElementList(enumIndex, elemList, familyNode, selectedNodes, checkType);
            mainNode.Checked = familyNode.Checked;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// A category without a node reads as unchecked, so its flag is saved as false.
        /// </summary>
        private bool isNodeChecked(EFilterCategory index)
        {
            TreeNode node = getNode(index);
            if (node == null)
                return false;

            return node.Checked;
        }

        /// <summary>
        /// Only the typeless categories are written here; for any other index the node is found but
        /// nothing changes.
        /// </summary>
        private void getDataFromNode(EFilterCategory index)
        {
            TreeNode node = getNode(index);
            if (node == null)
                return;

            switch (index)
            {
                case EFilterCategory.kWall_Openings:
                case EFilterCategory.kFloor_Openings:
                case EFilterCategory.kRoofOpening_Openings:
                case EFilterCategory.kCeilingOpenings:
                case EFilterCategory.kStructuralOpenings:
                case EFilterCategory.kShaft_Openings:
                case EFilterCategory.kMiscellaneous:
                    mSelectionFilter[index] = node.Checked;
                    break;
            }
        }

        /// <summary>
        /// Replaces the array contents with the ids of checked type nodes under the category. An
        /// unchecked category node leaves the array empty, even if some children are still checked.
        /// </summary>
        private void getDataFromNode(EFilterCategory index, BrxElementIdArray arr)
        {
            if (arr == null)
                return;

            // the isolated foundations share the node of the structural foundations with the foundation slabs
            bool bSkipFoundationSlabs = index == EFilterCategory.kIsolated_Foundations;
            // Isolated foundation types live directly under the structural node, so that node is
            // read with the foundation slab subtree excluded.
            if (bSkipFoundationSlabs)
                index = EFilterCategory.kStructural_Result;

            TreeNode node = getNode(index);
            if (node == null)
                return;

            // The array is the filter's own object from getArrayForElementType, so clearing it
            // changes the filter at once.
            arr.clear();
            if (node.Checked)
            {
                using (BrxElementIdArray checkedIds = new BrxElementIdArray())
                {
                    getCheckedNodes(node, bSkipFoundationSlabs, checkedIds);
                    arr.add(checkedIds);
                }
            }
        }

        /// <summary>
        /// Mirror of the typeless getDataFromNode: the filter flag sets the node's check state for
        /// the same seven categories.
        /// </summary>
        private void setDataToNode(EFilterCategory index)
        {
            TreeNode node = getNode(index);
            if (node == null)
                return;

            switch (index)
            {
                case EFilterCategory.kWall_Openings:
                case EFilterCategory.kFloor_Openings:
                case EFilterCategory.kRoofOpening_Openings:
                case EFilterCategory.kCeilingOpenings:
                case EFilterCategory.kStructuralOpenings:
                case EFilterCategory.kShaft_Openings:
                case EFilterCategory.kMiscellaneous:
                    node.Checked = mSelectionFilter[index];
                    break;
            }
        }

        /// <summary>
        /// Checks the direct children whose integer Tag is in arr. Deeper nodes are not visited,
        /// and nothing is unchecked here.
        /// </summary>
        private void setDataToNode(EFilterCategory index, BrxElementIdArray arr)
        {
            TreeNode node = getNode(index);
            int foundIndex = 0;
            if (node == null || arr == null)
                return;

            for (int i = 0; i < node.Nodes.Count; i++)
            {
                TreeNode subNode = node.Nodes[i];
                if (subNode == null)
                    continue;

                BrxUiTreeNodeExtended extendedNode = subNode as BrxUiTreeNodeExtended;
                if (extendedNode != null && !extendedNode.ShowCheckbox)
                    continue;

                // Children without a Tag, such as family nodes, are passed over before the cast.
                if (subNode.Tag != null && arr.find((int)subNode.Tag, ref foundIndex))
                    subNode.Checked = true;
            }
        }

        /// <summary>
        /// Maps a category to its node by position. Top-level categories (kWalls up to
        /// kBasic_Walls) are root positions. Each subcategory range maps to a child of its group
        /// root at index minus the range's first value; for example, firstSubIndex + 2 is the
        /// group's third child. Returns null when a position is out of range or the index is in no
        /// range.
        /// </summary>
        private TreeNode getNode(EFilterCategory index)
        {
            if (mTreeView.Nodes == null)
                return null;

            // This assumes the enum places the top-level categories first, in tree order, with
            // each group's subcategories in contiguous blocks after them.
            if (index >= EFilterCategory.kWalls && index < EFilterCategory.kBasic_Walls)
            {
                if ((int)index >= mTreeView.Nodes.Count)
                    return null;

                return mTreeView.Nodes[(int)index];
            }

            EFilterCategory parentIndex;
            EFilterCategory firstSubIndex;
            if (index >= EFilterCategory.kBasic_Walls && index < EFilterCategory.kWall_Openings)
            {
                parentIndex = EFilterCategory.kWalls;
                firstSubIndex = EFilterCategory.kBasic_Walls;
            }
            else if (index >= EFilterCategory.kWall_Openings && index < EFilterCategory.kCeilings_Basic)
            {
                parentIndex = EFilterCategory.kOpenings;
                firstSubIndex = EFilterCategory.kWall_Openings;
            }
            else if (index >= EFilterCategory.kCeilings_Basic && index < EFilterCategory.kRoofs_Basic)
            {
                parentIndex = EFilterCategory.kCeilings_Result;
                firstSubIndex = EFilterCategory.kCeilings_Basic;
            }
            else if (index >= EFilterCategory.kRoofs_Basic && index < EFilterCategory.kFoundation_Slabs)
            {
                parentIndex = EFilterCategory.kRoofs_Result;
                firstSubIndex = EFilterCategory.kRoofs_Basic;
            }
            else if (index >= EFilterCategory.kFoundation_Slabs && index <= EFilterCategory.kIsolated_Foundations)
            {
                parentIndex = EFilterCategory.kStructural_Result;
                firstSubIndex = EFilterCategory.kFoundation_Slabs;
            }
            else
            {
                return null;
            }

            TreeNode parentNode = getNode(parentIndex);
            if (parentNode == null)
                return null;

            // Only correct while the group's children are built in enum order with nothing
            // inserted before them; addNodesForType appends isolated foundation families after the
            // subgroups.
            int subPos = (int)index - (int)firstSubIndex;
            if (subPos >= parentNode.Nodes.Count)
                return null;

            return parentNode.Nodes[subPos];
        }

        /// <summary>
        /// Returns the filter's own array for a type-based category, so callers modify the filter
        /// directly. Groups and typeless categories get null, which callers use to pick the
        /// flag-based overloads.
        /// </summary>
        private BrxElementIdArray getArrayForElementType(EFilterCategory index)
        {
            switch (index)
            {
                case EFilterCategory.kBasic_Walls:
                    return mSelectionFilter.SelectedWallFamiliesAndTypes;
                case EFilterCategory.kCurtain_Walls:
                    return mSelectionFilter.SelectedCurtainWallFamiliesAndTypes;
                case EFilterCategory.kStacked_Walls:
                    return mSelectionFilter.SelectedStackedWallFamiliesAndTypes;
                case EFilterCategory.kWindows:
                    return mSelectionFilter.SelectedWindowFamiliesAndTypes;
                case EFilterCategory.kDoors:
                    return mSelectionFilter.SelectedDoorFamiliesAndTypes;
                case EFilterCategory.kCurtain_Systems:
                    return mSelectionFilter.SelectedCurtainSystemFamiliesAndTypes;
                case EFilterCategory.kPanels:
                    return mSelectionFilter.SelectedCurtainPanelFamiliesAndTypes;
                case EFilterCategory.kMullions:
                    return mSelectionFilter.SelectedCurtainMullionFamiliesAndTypes;
                case EFilterCategory.kScheduledOpeningGenericModel:
                    return mSelectionFilter.SelectedOpeningGenericModelFamiliesAndTypes;
                case EFilterCategory.kFloors:
                    return mSelectionFilter.SelectedFloorFamiliesAndTypes;
                case EFilterCategory.kColumns:
                    return mSelectionFilter.SelectedColumnFamiliesAndTypes;
                case EFilterCategory.kStructuralColumns:
                    return mSelectionFilter.SelectedStructuralColumnFamiliesAndTypes;
                case EFilterCategory.kStructuralFramings:
                    return mSelectionFilter.SelectedStructuralFramingFamiliesAndTypes;
                case EFilterCategory.kTrusses:
                    return mSelectionFilter.SelectedTrussesFamiliesAndTypes;
                case EFilterCategory.kBeamSystems:
                    return mSelectionFilter.SelectedBeamSystemFamiliesAndTypes;
                case EFilterCategory.kRoofs_Soffit:
                    return mSelectionFilter.SelectedRoofSoffitFamiliesAndTypes;
                case EFilterCategory.kStairs:
                    return mSelectionFilter.SelectedStairFamiliesAndTypes;
                case EFilterCategory.kRamps:
                    return mSelectionFilter.SelectedRampFamiliesAndTypes;
                case EFilterCategory.kRailings:
                    return mSelectionFilter.SelectedRailingFamiliesAndTypes;
                case EFilterCategory.kCeilings_Basic:
                    return mSelectionFilter.SelectedCeilingBasicFamiliesAndTypes;
                case EFilterCategory.kCeilings_Compound:
                    return mSelectionFilter.SelectedCeilingCompoundFamiliesAndTypes;
                case EFilterCategory.kRoofs_Basic:
                    return mSelectionFilter.SelectedRoofBasicFamiliesAndTypes;
                case EFilterCategory.kRoofs_Glazing:
                    return mSelectionFilter.SelectedRoofGlazingFamiliesAndTypes;
                case EFilterCategory.kFoundation_Slabs:
                    return mSelectionFilter.SelectedFoundationSlabFamiliesAndTypes;
                case EFilterCategory.kIsolated_Foundations:
                    return mSelectionFilter.SelectedIsolatedFoundationFamiliesAndTypes;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Clears all flags, then for each category queries the cache for elements of one or two
        /// built-in categories into a shared array, sets the flag when anything was found, and
        /// clears the array for the next query.
        /// </summary>
        private void detectElements()
        {
            using (BrxElementIdArray elementIds = new BrxElementIdArray())
            {
                mElementsDetected.setAllFlags(false);

                // Both categories are gathered before the size test, so elements in either one set
                // the flag.
                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2000997), true, false, elementIds);
                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2000999), true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kWall_Openings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_FloorOpening, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kFloor_Openings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_RoofOpening, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kRoofOpening_Openings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_FloorOpening, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kRoofOpening_Openings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CeilingOpening, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kCeilingOpenings, true);
                elementIds.clear();

                // Two more categories combine into one flag in the same way.
                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2000994), true, false, elementIds);
                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2000995), true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kStructuralOpenings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_ShaftOpening, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kShaft_Openings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2000269), true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kMiscellaneous, true);
                elementIds.clear();

                // These categories also get flags from the same cache queries.
                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Floors, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kFloors, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Columns, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kColumns, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_StructuralColumns, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kStructuralColumns, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_StructuralFraming, true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kStructuralFramings, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2009600), true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kTrusses, true);
                elementIds.clear();

                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2005130), true, false, elementIds);
                if (elementIds.Size > 0)
                    mElementsDetected.setFlag((uint)EFilterCategory.kBeamSystems, true);
                elementIds.clear();
            }
        }

        /// <summary>
        /// Designer-style setup; it subscribes mTreeView_AfterCheck, which setDataToDialog
        /// unsubscribes and resubscribes once.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiEditFilter));
            this.groupBoxCalculatedQuantities = new System.Windows.Forms.GroupBox();
            this.mBtnCollapseAll = new System.Windows.Forms.Button();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.mBtnExpandAll = new System.Windows.Forms.Button();
            this.checkBoxHideUncheckedTypes = new System.Windows.Forms.CheckBox();
            this.checkBoxAutocheck = new System.Windows.Forms.CheckBox();
            this.mButtonCheckNone = new System.Windows.Forms.Button();
            this.mButtonCheckAll = new System.Windows.Forms.Button();
            this.mTreeView = new BrxUiTreeViewExtended();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.toolTipImageButtons = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxCalculatedQuantities.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxCalculatedQuantities
            // 
            resources.ApplyResources(this.groupBoxCalculatedQuantities, "groupBoxCalculatedQuantities");
            this.groupBoxCalculatedQuantities.Controls.Add(this.mBtnCollapseAll);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mBtnExpandAll);
            this.groupBoxCalculatedQuantities.Controls.Add(this.checkBoxHideUncheckedTypes);
            this.groupBoxCalculatedQuantities.Controls.Add(this.checkBoxAutocheck);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mButtonCheckNone);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mButtonCheckAll);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mTreeView);
            this.groupBoxCalculatedQuantities.Name = "groupBoxCalculatedQuantities";
            this.groupBoxCalculatedQuantities.TabStop = false;
            // 
            // mBtnCollapseAll
            // 
            this.mBtnCollapseAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnCollapseAll, "mBtnCollapseAll");
            this.mBtnCollapseAll.ImageList = this.bitBtnImgList;
            this.mBtnCollapseAll.Name = "mBtnCollapseAll";
            this.toolTipImageButtons.SetToolTip(this.mBtnCollapseAll, resources.GetString("mBtnCollapseAll.ToolTip"));
            this.mBtnCollapseAll.UseVisualStyleBackColor = true;
            this.mBtnCollapseAll.Click += new System.EventHandler(this.mBtnCollapseAll_Click);
            // 
            // bitBtnImgList
            // 
            this.bitBtnImgList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("bitBtnImgList.ImageStream");
            this.bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.bitBtnImgList.Images.SetKeyName(0, "items_del.png");
            this.bitBtnImgList.Images.SetKeyName(1, "expand.bmp");
            // 
            // mBtnExpandAll
            // 
            this.mBtnExpandAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnExpandAll, "mBtnExpandAll");
            this.mBtnExpandAll.ImageList = this.bitBtnImgList;
            this.mBtnExpandAll.Name = "mBtnExpandAll";
            this.toolTipImageButtons.SetToolTip(this.mBtnExpandAll, resources.GetString("mBtnExpandAll.ToolTip"));
            this.mBtnExpandAll.UseVisualStyleBackColor = true;
            this.mBtnExpandAll.Click += new System.EventHandler(this.mBtnExpandAll_Click);
            // 
            // checkBoxHideUncheckedTypes
            // 
            resources.ApplyResources(this.checkBoxHideUncheckedTypes, "checkBoxHideUncheckedTypes");
            this.checkBoxHideUncheckedTypes.Name = "checkBoxHideUncheckedTypes";
            this.checkBoxHideUncheckedTypes.UseVisualStyleBackColor = true;
            this.checkBoxHideUncheckedTypes.Click += new System.EventHandler(this.checkBoxHideUncheckedTypes_Click);
            // 
            // checkBoxAutocheck
            // 
            resources.ApplyResources(this.checkBoxAutocheck, "checkBoxAutocheck");
            this.checkBoxAutocheck.Name = "checkBoxAutocheck";
            this.checkBoxAutocheck.UseVisualStyleBackColor = true;
            // 
            // mButtonCheckNone
            // 
            resources.ApplyResources(this.mButtonCheckNone, "mButtonCheckNone");
            this.mButtonCheckNone.Name = "mButtonCheckNone";
            this.mButtonCheckNone.UseVisualStyleBackColor = true;
            this.mButtonCheckNone.Click += new System.EventHandler(this.mButtonCheckNone_Click);
            // 
            // mButtonCheckAll
            // 
            resources.ApplyResources(this.mButtonCheckAll, "mButtonCheckAll");
            this.mButtonCheckAll.Name = "mButtonCheckAll";
            this.mButtonCheckAll.UseVisualStyleBackColor = true;
            this.mButtonCheckAll.Click += new System.EventHandler(this.mButtonCheckAll_Click);
            // 
            // mTreeView
            // 
            resources.ApplyResources(this.mTreeView, "mTreeView");
            this.mTreeView.CheckBoxes = true;
            this.mTreeView.Name = "mTreeView";
            this.mTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterCheck);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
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
            // BrxUiDialogBbiEditFilter
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBoxCalculatedQuantities);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrxUiDialogBbiEditFilter";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrxUiDialogBbiEditFilter_FormClosing);
            this.groupBoxCalculatedQuantities.ResumeLayout(false);
            this.groupBoxCalculatedQuantities.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the children with kCheckAll so that hidden types come back checked, then checks
        /// every checkbox node and refreshes the buttons.
        /// </summary>
        private void mButtonCheckAll_Click(object sender, EventArgs e)
        {
            toggleAfterCheck(false);
            updateTreeItems(false, false, CheckType.kCheckAll);
            toggleChecks(mTreeView.Nodes, CheckType.kCheckAll);
            toggleAfterCheck(true);
            setButtonsEnableFlag();
        }

        /// <summary>
        /// Clears every checkbox node without rebuilding, so nodes removed by hiding stay removed.
        /// </summary>
        private void mButtonCheckNone_Click(object sender, EventArgs e)
        {
            toggleAfterCheck(false);
            toggleChecks(mTreeView.Nodes, CheckType.kCheckNone);
            toggleAfterCheck(true);
            setButtonsEnableFlag();
        }

        /// <summary>
        /// For a node with children, copies its state down and then updates its group parent when
        /// that parent's Tag is non-negative; for a leaf, updates its parent. Afterwards it
        /// reapplies hiding, so a node unchecked while hiding is on disappears, and then refreshes
        /// the buttons.
        /// </summary>
        private void mTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Programmatic Checked changes made below raise this event again; the flag stops that
            // recursion.
            if (sProcessingAfterCheck)
                return;

            sProcessingAfterCheck = true;
            if (e.Node.Nodes.Count > 0)
            {
                updateSubNodes(e.Node);
                if (e.Node.Parent != null && (int)e.Node.Parent.Tag >= 0)
                    updateMainNode(e.Node.Parent);
            }
            else
            {
                // For a top-level leaf the parent is null, and updateMainNode returns at once.
                updateMainNode(e.Node.Parent);
            }

            hideUncheckedNodes(mTreeView.Nodes);
            setButtonsEnableFlag();
            sProcessingAfterCheck = false;
        }

        /// <summary>
        /// Turning hide on first saves the current state to the filter so that rebuilding later can
        /// restore the checks; turning it off saves the checks changed meanwhile to the filter and
        /// rebuilds the tree from it.
        /// </summary>
        private void checkBoxHideUncheckedTypes_Click(object sender, EventArgs e)
        {
            if (checkBoxHideUncheckedTypes.Checked)
            {
                getDataFromDialog();
                hideUncheckedNodes(mTreeView.Nodes);
            }
            else
            {
                getDataFromDialog();
                // Rebuilds from the freshly saved arrays, checking a category when its array is
                // not empty.
                updateTreeItems(false, false, CheckType.kNone);
            }

            setButtonsEnableFlag();
        }

        private void mBtnExpandAll_Click(object sender, EventArgs e)
        {
            mTreeView.ExpandAll();
            // Scrolls back to the first root after expanding, so the view does not stay at the
            // last expanded node.
            if (mTreeView.Nodes != null && mTreeView.Nodes.Count > 0)
                mTreeView.Nodes[0].EnsureVisible();
        }

        private void mBtnCollapseAll_Click(object sender, EventArgs e)
        {
            mTreeView.CollapseAll();
            if (mTreeView.Nodes != null && mTreeView.Nodes.Count > 0)
                mTreeView.Nodes[0].EnsureVisible();
        }

        /// <summary>
        /// Refuses to close with OK when nothing is checked, because a disabled Check none button
        /// means the tree has no checked checkbox node. A message is shown and the close is
        /// cancelled. If the resource manager is missing, the close goes ahead.
        /// </summary>
        private void BrxUiDialogBbiEditFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            // an empty filter is not accepted
            if (DialogResult == DialogResult.OK && !mButtonCheckNone.Enabled)
            {
                BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
                if (resourceManager != null)
                {
                    BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(),
                                                                      resourceManager.getString("TaskDialog_Title_Empty_FamilyAndTypeFilter"),
                                                                      resourceManager.getString("TaskDialog_MainInstr_Empty_FamilyAndTypeFilter"),
                                                                      TaskDialogButtons.kClose);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Disposes in nested finally blocks, so the base dialog and mElementsDetected are still
        /// disposed if an earlier step throws. A finaliser call (disposing false) reaches only the
        /// base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        // The flag set is disposed last, after the controls that might still read
                        // it.
                        mElementsDetected.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
