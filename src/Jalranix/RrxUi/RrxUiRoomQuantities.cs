/*
 * Implements the room quantities dialog: a room tree grouped by level on one side, and on the
 * other a Revit preview tab and a details tab with an editable property grid for the selected tree
 * item. Selecting a node copies its tag into mCurrentData, writes pending grid edits back into the
 * data shown before (tracked by mLastData), and rebuilds the grid and total through updateData.
 * Highlighting runs on a duplicate of the chosen view kept in mViewClone, and mHighlightContext is
 * shared by the base highlight, the dynamic preview and zoom-to-fit. The subarea and material
 * subdialogs report back through subdialogClosed. Quantity ids created between dialogShown and
 * dialogClosed are kept only when the dialog ends with OK.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using System.ComponentModel;
using System.Windows.Forms;

using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxParameters;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using View = Autodesk.Revit.DB.View;
using Units = Jalranix.RrxEnums.Units;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// This class extends RrxUiDialog to define calculation room quantity UI
    /// </summary>
    public partial class RrxUiRoomQuantities : RrxUiDialog, RrxIDataPropertiesEditor
    {
        private Button mBtnOK;
        private Button mBtnHelp;
        private Button mBtnCancel;
        private SplitContainer mSplitter;
        private TableLayoutPanel mTablayoutTree;
        private System.Windows.Forms.GroupBox mGrpTree;
        private RrxUiExpandableGroupBox mGrpOptions;
        private RrxUiExpandableGroupBox mGrpEdit;
        private System.Windows.Forms.Button mBtnExpandCollapse;
        private TabControl mTabCtrl;
        private TabPage mTabPreview;
        private TabPage mTabDetails;
        /// <summary>
        /// Public change flag. This class only ever sets it to false: after grid edits, row
        /// deletions, material override removal, ignore changes, and any subdialog closed with OK.
        /// </summary>
        public bool bNothingChanged;
        private Label mLblTreeFilter;
        private Button mBtnExpandTree;
        private Button mBtnCollapseTree;
        private Button mBtnRenameTreeItem;
        private Button mBtnHighlightTreeItem;
        private RrxUiTreeViewExtended mTreeRooms;
        private Button mBtnFilterApply;
        private Button mBtnFilterReset;
        private Button mBtnFilterCopyTreeItem;
        private TextBox mEdtFilter;
        private Label mLblOptionsDisplayStyle;
        private RrxUiComboBoxExtended mCmbViewDisplayStyle;
        private Label mLblOptionsUseView;
        private RrxUiComboBoxExtended mCmbUseView;
        private Label mLblOptionsHighlightFilter;
        private RrxUiComboBoxExtended mCmbHighlightFilter;
        private Label mLblOptionsHighlightMode;
        private RrxUiComboBoxExtended mCmbHighlightMode;
        private Label mLblOptionsIsolate;
        private RrxUiComboBoxExtended mCmbIsolateMethod;
        private Label lblTrackMore;
        private Label lblTrackLess;
        private Label mLblHighlightDetails;
        private RrxUiComboBoxExtended mCmbTreeFilter;
        private TrackBar mTrack;
        private CheckBox mChkHideIgnoredItems;
        private Button mBtnAddFaces;
        private Button mBtnAddQuantities;
        private Button mBtnUnignore;
        private Button mBtnIgnore;
        /// <summary>
        /// Non-null only while the subarea dialog opened from a face's edit button is pending.
        /// subdialogClosed uses it to tell which subdialog closed and then clears it, and while it
        /// is set changeSelectedView also recreates the view duplicate.
        /// </summary>
        private RrxUiDialogSurfaceSubAreas mDialogSubAreas;
        private Button mBtnSeparator;
        /// <summary>
        /// Tree data of the node selected last: level, room, surface type, surface and face.
        /// AfterSelect overwrites it with op_Assign, and the grid, total, height reduction and
        /// button-state code read their selection from it.
        /// </summary>
        private readonly RrxUiRoomQuantitiesTreeData mCurrentData;
        /// <summary>
        /// Tree data whose quantities the grid currently shows. On the next switch, updateData
        /// writes pending grid edits and the typed wall height reduction back into it. It is
        /// cleared when the new selection has no grid data, so nothing is written into data that is
        /// no longer shown.
        /// </summary>
        private readonly RrxUiRoomQuantitiesTreeData mLastData;
        /// <summary>
        /// Face whose subareas are open in the subarea dialog. While it is set, updateSurfaceData
        /// only touches this face's materials, and subdialogClosed writes the accepted subareas
        /// into it.
        /// </summary>
        private RrxFaceData mLastSurfaceDataSubareasEdited;
        /// <summary>
        /// Grid layout states keyed by the surface type name. getGrdState creates them lazily,
        /// AfterSelect and updateData apply them, and getDataFromDialog saves one entry per surface
        /// type to the registry.
        /// </summary>
        private readonly RrxMap mGrdDatas;
        private RrxUiDialogElementSelection mDialogMaterialsSelection;
        /// <summary>
        /// Materials cell of the grid that opened the material selection dialog. subdialogClosed
        /// uses its name to write the chosen material names back into the current row.
        /// </summary>
        private RrxPropertyStringButton mPropertyStringButton;
        /// <summary>
        /// Element ids of the materials in the cell when the material dialog opened. On OK they are
        /// compared with the dialog's result, and only a different selection is applied to the
        /// faces.
        /// </summary>
        private readonly RrxElementIdArray mMaterials;
        /// <summary>
        /// Set while the dialog fills controls itself, in setDataToDialog and around restoreState
        /// in Shown. During that time AfterSelect only records the selection without rebuilding the
        /// grid, and the height reduction Validated handler does nothing.
        /// </summary>
        private bool mbUpdatingUI;
        /// <summary>
        /// Set while changeSelectedView changes the use-view and display-style combo boxes. Their
        /// SelectedIndexChanged handlers then do not switch views again or write a style back into
        /// the view.
        /// </summary>
        private bool mbUpdatingViewSelection;
        /// <summary>
        /// Stays false until setDataToDialog has filled the grid. Until then updateHeightReduction
        /// ignores the text box, because the box is still being filled rather than edited.
        /// </summary>
        private bool mbInitialize;
        /// <summary>
        /// True from Shown until FormClosing. Preview updates, tree filter application, hatch
        /// toggling and view duplication on view changes wait for it.
        /// </summary>
        private bool mbShown;
        /// <summary>
        /// When true, stored quantities are shown without recalculation. This also keeps the wall
        /// height box, row deletion and override removal disabled, keeps deleted rooms in the tree,
        /// and skips restoring deleted quantity ids on cancel.
        /// </summary>
        private bool mbSkipCalculation;
        /// <summary>
        /// Set just before base.startSelection: true asks for whole elements to be added, false for
        /// faces.
        /// </summary>
        private bool mbSelectElements;
        /// <summary>
        /// True once the preview highlight matches lastPreviewNode. deleteHighlightData clears it,
        /// so the next shouldHighlightBeDone call asks for a rebuild.
        /// </summary>
        private bool mbPreviewUpdated;
        /// <summary>
        /// Cancels exactly one FormClosing. It is set when Return is pressed in the filter text box
        /// and cleared by the closing handler that it cancels.
        /// </summary>
        private bool mbStopFromClosing;
        private System.Windows.Forms.Integration.ElementHost mCtrlPreview;
        private CheckBox mChkDynamicPreview;
        private CheckBox mChkAutoZoomToFit;
        private Button mBtnResetPreview;
        /// <summary>
        /// Mirrors the dynamic preview check box. While it is false,
        /// updateHighlightOnPreviewControl only runs for forced calls, and doHighlight never takes
        /// its quick re-show path.
        /// </summary>
        private bool mbDynamicPreviewActive;
        /// <summary>
        /// True when the last highlight request came from the grid's highlight button rather than
        /// the tree. doHighlight then always rebuilds the highlight data instead of re-showing the
        /// stored elements.
        /// </summary>
        bool mbHighlightUseGrid ;
        /// <summary>
        /// Set whenever a highlight is started from a button or the grid's highlight menu item. It
        /// is reset to false at the end of Shown.
        /// </summary>
        bool mbHighlightPrompt;
        /// <summary>
        /// Set when the dialog closes with Retry. The next Shown then keeps the existing view
        /// duplicate instead of creating another one.
        /// </summary>
        bool mbPromptShowed ;
        private GroupBox mGrpCalcQnt;
        private Button mBtnExpandAll;
        private Button mBtnCollapseAll;
        private Button mBtnDelMatOverride;
        private Button mBtnDelRow;
        private RrxUiPropertyTreeGridView mGrdQuatities;
        private Label mLblWallHeightReduction;
        private TextBox mTxtWallHeightReduction;
        private Button mBtnQuantitiesHighlight;
        private Label mLblTotalValue;
        private ToolTip mTipImageButtons;

        private ImageList mImgLst16x16;
        /// <summary>
        /// Tree node the preview highlight was last built for. Together with mbPreviewUpdated, it
        /// lets shouldHighlightBeDone skip rebuilding for an unchanged selection.
        /// </summary>
        private TreeNode lastPreviewNode;
        private ContextMenuStrip mMnuTreeContext;
        private ToolStripMenuItem mnuTreeHighlight;
        private ToolStripSeparator mnuTreeSeparator1;
        private ToolStripMenuItem mnuTreeExpand;
        private ToolStripMenuItem mnuTreeCollapse;
        private ToolStripSeparator mnuTreeSeparator2;
        private ToolStripMenuItem mnuTreeAddFace;
        private ToolStripMenuItem mnuTreeAddElement;
        private ToolStripMenuItem mnuTreeIgnore;
        private ToolStripMenuItem mnuTreeUnignore;
        private ToolStripSeparator mnuTreeSeparator3;
        private ToolStripMenuItem mnuCopyTextToFilter;
        /// <summary>
        /// Element id of the duplicated view used by the preview, or null. getSelectedView falls
        /// back to the real view when it is null or its element no longer exists.
        /// </summary>
        private ElementId mViewClone;
        /// <summary>
        /// Highlight settings and selection data shared by doHighlight, the preview update and
        /// zoom-to-fit. It is refilled by initHighlightContext and initHighlightSelectionData,
        /// emptied by deleteHighlightData, and disposed with the dialog.
        /// </summary>
        private readonly RrxHighlightContext mHighlightContext ;
        private IContainer components;
        /// <summary>
        /// View data parallel to the items of mCmbUseView, index for index. getSelectedRealView,
        /// changeSelectedView and the display style handler all index it with the combo box's
        /// selected index.
        /// </summary>
        private readonly List<RrxViewData> mViews;
        

        /// <summary>
        /// skipCalculation shows the stored quantities of the style without calculating them
        /// again.
        /// </summary>
        public RrxUiRoomQuantities(RrxIFormatQuantityData prompt, bool skipCalculation)
            : base("RoomQuantities", prompt)
        {
            // The owned holders are created before any control code runs, because initOptions
            // fills mViews and Dispose releases the highlight context, material list and
            // grid-state map.
            mCurrentData = new RrxUiRoomQuantitiesTreeData();
            mLastData = new RrxUiRoomQuantitiesTreeData();
            mGrdDatas = new RrxMap();
            mMaterials = new RrxElementIdArray();
            mHighlightContext = new RrxHighlightContext();
            mViews = new List<RrxViewData>();
            mbSkipCalculation = skipCalculation;
            try
            {
                // Builds the controls first; initValidation can only receive the OK, Cancel and
                // Help buttons once they exist.
                InitializeComponent();
                initValidation(mBtnOK, mBtnCancel, mBtnHelp);
                // Fills the option combo boxes and selects the initial view from the views
                // manager.
                initOptions();
            }
            catch
            {
                // If any setup step throws, the partly built dialog is disposed before the
                // exception is passed on, so its components and owned data are released even
                // though no caller gets the object.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Fills the preview options: the highlight filter, mode and isolate method (the first of
        /// each until the saved one is loaded), the display styles, and the views the room book
        /// supports, mViews parallel to the "use view" items; the view used last (or the active
        /// one, else the first) is selected. The views are needed before the dialog is shown
        /// (resetViewDisplay).
        /// </summary>
        private void initOptions()
        {
            // The highlight filter list gets two entries in this order, room-and-selected and then
            // selected-only. Index 0 below makes the first one the default until the saved value
            // is loaded.
            foreach (HighlightFilter filter in new[] { HighlightFilter.kRoomAndSelected, HighlightFilter.kSelectedOnly })
                mCmbHighlightFilter.addItem(RrxUiConvert.highlightFilterToString(filter));
            foreach (HighlightMode mode in new[] { HighlightMode.kLines, HighlightMode.kFill })
                mCmbHighlightMode.addItem(RrxUiConvert.highlightModeToString(mode));
            // Every isolate method from kNone to kRoomIsolateOnly is listed by stepping through
            // the enum. The item order therefore follows the enum order, and these two values must
            // bound the wanted range.
            for (IsolateAndSectionBox method = IsolateAndSectionBox.kNone; method <= IsolateAndSectionBox.kRoomIsolateOnly; method++)
                mCmbIsolateMethod.addItem(RrxUiConvert.isolateAndSectionBoxToString(method));
            // All three lists start at index 0. They are registered for autosave in
            // addControlsToWindowState, so a stored choice can replace this default.
            mCmbHighlightFilter.SelectedIndex = mCmbHighlightMode.SelectedIndex = mCmbIsolateMethod.SelectedIndex = 0;
            foreach (DisplayStyle style in new[] { DisplayStyle.Wireframe, DisplayStyle.HLR, DisplayStyle.Shading, DisplayStyle.ShadingWithEdges,
                DisplayStyle.Rendering, DisplayStyle.FlatColors, DisplayStyle.Realistic, DisplayStyle.RealisticWithEdges })
                mCmbViewDisplayStyle.addItem(RrxViewsManager.getDisplayStyleName(style));
            // Only views that the views manager reports as supported by the room quantities module
            // get an item. Each added name gets its view data at the same position in mViews,
            // which keeps the two lists parallel.
            foreach (RrxViewData view in RrxViewsManager.instance().Views)
            {
                if (RrxViewsManager.instance().checkViewSupportByModule(view.viewType, Modules.kRoomQuantities) == ResultStatus.kOk)
                {
                    mCmbUseView.addItem(view.nameForUi);
                    mViews.Add(view);
                }
            }
            // The saved name defaults to the active view's name. If neither the saved nor the
            // active name is listed, the first view is used. With no views at all idx stays -1,
            // and changeSelectedView then does nothing. Example: a saved name that is no longer
            // listed, with the active view at index 2, gives idx 2.
            string activeViewName = RrxViewsManager.instance().getActiveViewNameForUi(), viewName = activeViewName;
            mWindowState.loadStringFromReg(mCmbUseView.Name, "Value", ref viewName, activeViewName);
            int idx = mCmbUseView.Items.IndexOf(viewName);
            if (idx < 0)
                idx = mCmbUseView.Items.IndexOf(activeViewName);
            if (idx < 0 && mViews.Count > 0)
                idx = 0;
            // Called with bFromViewsDialog false. The combo box starts at -1, so any valid index
            // counts as a change and syncs the display style. No duplicate is made yet, because
            // mbShown is still false.
            changeSelectedView(false, idx);
        }

        #region RrxIDataPropertiesEditor Members

        /// <summary>
        /// Restores the tree depth from the stored filter index (0, 1, 2 give 3, 4, 5 visible
        /// levels; default index 1), builds the tree, applies the hide-ignored filter and fills the
        /// grid.
        /// </summary>
        public override void setDataToDialog()
        {
            // Only a room quantity calculation style can be shown; any other data leaves the tree
            // and grid unfilled.
            if (mData is RrxRoomQuantityCalculationStyle)
            {
                RrxPropertyArrayArray dataPropertyArray;
                // While this is set, tree selections made during building and expanding only
                // update mCurrentData. The grid is filled once at the end instead.
                mbUpdatingUI = true;
                // loadControl returns false when nothing was stored, and index 1, four visible
                // levels, is then used.
                if (!mWindowState.loadControl(mCmbTreeFilter))
                {
                    mCmbTreeFilter.SelectedIndex = 1;
                }
                if (mCmbTreeFilter.SelectedIndex == 0)
                {
                    mTreeRooms.VisibleLevels = 3;
                }
                else if (mCmbTreeFilter.SelectedIndex == 1)
                {
                    mTreeRooms.VisibleLevels = 4;
                }
                else if (mCmbTreeFilter.SelectedIndex == 2)
                {
                    mTreeRooms.VisibleLevels = 5;
                }
                // Builds the tree without reapplying a filter, because the hide-ignored filter is
                // applied right below.
                updateRoomTree(false);

                if (!mWindowState.loadControl(mChkHideIgnoredItems))
                {
                    mChkHideIgnoredItems.Checked = false;
                }
                // Filter 1 hides nodes whose NodeType is 1, which addSurfaceTypeNode gives to
                // ignored surfaces and faces.
                if (mChkHideIgnoredItems.Checked)
                {
                    mTreeRooms.filter(1, null);
                }
                else
                {
                    mTreeRooms.filter(-123, null);
                }
                // Expands the tree to level 1, then recomputes surface areas without copying face
                // materials from their main subareas.
                mTreeRooms.expandToLevel(1);
                updateSurfaceData(false);

				// The grid's property array gets this dialog as its properties editor and the
				// shared 16x16 image list. With no property array, nothing below runs, and
				// mbUpdatingUI and mbInitialize keep their earlier values.
				dataPropertyArray = mGrdQuatities.PropertyArrayArray;
				if (dataPropertyArray != null) {
					dataPropertyArray.DataPropertyEditor = this;
                    dataPropertyArray.ImageList = mImgLst16x16;

                    // The wall height reduction of the room already in mCurrentData is formatted
                    // in length units for the text box.
                    if (mCurrentData.RoomQuantityData != null)
                    {
                        string szText = null ;
                        RrxUtilDb.unitConverter.toString( Units.kLength, mCurrentData.RoomQuantityData.WallHeightReduction, ref szText ); 
                        mTxtWallHeightReduction.Text = szText ;
                    }

                    // The first fill rebuilds the grid and clears its stored states. getDialogData
                    // is false, because the grid holds no user edits yet.
                    updateData(true, true, false);
                    RrxDataGridViewState poGridState;
                    poGridState = getGrdState(mCurrentData.SurfaceType);
                    if (poGridState != null)
                    {
                        mGrdQuatities.setDataGridViewState(poGridState);
                        mGrdQuatities.Invalidate();
                    }
                    mbUpdatingUI = false;
                    // From this point, changes to wall height reduction are applied to the
                    // quantities.
                    mbInitialize = true; // wall height reduction can update quantities
                }
            }
        }

        /// <summary>
        /// Writes grid edits back for the current surface type and saves the grid layout of every
        /// surface type under the grid name plus the type name.
        /// </summary>
        public override void getDataFromDialog()
        {
            RrxDataGridViewState poGridState = null;
            // Grid edits are written back only when a room and a valid surface type are shown. A
            // level or invalid selection has no grid data to take.
            if (mCurrentData.RoomQuantityData != null && mCurrentData.SurfaceType != RoomSurfaceType.kInvalid)
            {
                getDlgData();
            }
            // The grid's live layout is copied into the state of the type shown now, before the
            // states of all five types are saved.
            poGridState = getGrdState(mCurrentData.SurfaceType);
            if (poGridState != null)
            {
                mGrdQuatities.getDataGridViewState(ref poGridState);
            }
            // Each surface type's layout is saved under the grid name, an underscore and the
            // type's name, with the value name ColumnWidths. Types never shown save the empty
            // state that getGrdState creates for them.
            string szListName;
            poGridState = getGrdState(RoomSurfaceType.kWall);
			szListName = mGrdQuatities.Name + "_" + RrxUiConvertRmq.roomSurfaceTypeToString(RoomSurfaceType.kWall); 
			mWindowState.saveGridStateToReg(szListName, "ColumnWidths", poGridState); 
			poGridState = getGrdState(RoomSurfaceType.kFloor);
			szListName = mGrdQuatities.Name + "_" + RrxUiConvertRmq.roomSurfaceTypeToString(RoomSurfaceType.kFloor);
			mWindowState.saveGridStateToReg(szListName, "ColumnWidths", poGridState); 
			poGridState = getGrdState(RoomSurfaceType.kCeiling);
			szListName = mGrdQuatities.Name + "_" + RrxUiConvertRmq.roomSurfaceTypeToString(RoomSurfaceType.kCeiling);
			mWindowState.saveGridStateToReg(szListName, "ColumnWidths", poGridState); 
			poGridState = getGrdState(RoomSurfaceType.kRoomCircumference);
			szListName = mGrdQuatities.Name + "_" + RrxUiConvertRmq.roomSurfaceTypeToString(RoomSurfaceType.kRoomCircumference);
			mWindowState.saveGridStateToReg(szListName, "ColumnWidths", poGridState); 
			poGridState = getGrdState(RoomSurfaceType.kFurnitureObjects);
			szListName = mGrdQuatities.Name + "_" + RrxUiConvertRmq.roomSurfaceTypeToString(RoomSurfaceType.kFurnitureObjects);
			mWindowState.saveGridStateToReg(szListName, "ColumnWidths", poGridState); 

			// The chosen view name is stored; initOptions reads it back under the same key the
			// next time the dialog opens.
			mWindowState.saveStringToReg(mCmbUseView.Name, "Value", mCmbUseView.Text);  
        }

        /// <summary>
        /// Starts recording the quantity ids created while the dialog is open. dialogClosed ends
        /// the recording and discards the ids unless the dialog ends with OK.
        /// </summary>
        public override void dialogShown()
        {
            RrxQuantityIdManager.instance().startRecordingNewIds() ;
        }

        /// <summary>
        /// Fills both output values from the room quantities resources. The page depends on the
        /// selected tab: preview or details. If the resources are missing nothing is set, and a
        /// null file name leaves helpPage untouched.
        /// </summary>
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                string str = resourceManager.getString("Help_FileName"); 
                helpFileName = str;
                if (str != null)
                {
                    if (mTabCtrl.SelectedTab == mTabPreview)
                    {
                        helpPage = resourceManager.getString("Help_CalculationTypeResults_TabPreview");
                    }
                    else
                    {
                        helpPage = resourceManager.getString("Help_CalculationTypeResults_TabDetails");
                    }
                }
            }
        }

        /// <summary>
        /// Registers the splitter, both expandable group boxes, the two preview check boxes, the
        /// three highlight option lists and the hatch track bar, so the window state saves and
        /// restores them automatically.
        /// </summary>
        public override void addControlsToWindowState()
        {
            mWindowState.AddControlForAutoSave(mSplitter );
            mWindowState.AddControlForAutoSave(mGrpOptions );
            mWindowState.AddControlForAutoSave(mGrpEdit );
            mWindowState.AddControlForAutoSave(mChkDynamicPreview); 
            mWindowState.AddControlForAutoSave(mChkAutoZoomToFit); 
            mWindowState.AddControlForAutoSave(mCmbHighlightFilter); 
            mWindowState.AddControlForAutoSave(mCmbIsolateMethod); 
            mWindowState.AddControlForAutoSave(mCmbHighlightMode); 
            mWindowState.AddControlForAutoSave(mTrack); 
        }

        /// <summary>
        /// Overrides the base highlight. It either re-shows the elements already collected in
        /// mHighlightContext, or rebuilds the context from the tree selection and runs the base
        /// highlight on it.
        /// </summary>
        public override void doHighlight(object obj)
        {
            // When the selection is unchanged and the preview is already up to date, the dynamic
            // preview only re-shows the collected elements instead of rebuilding highlight data.
            if ((!(shouldHighlightBeDone()) && (mbDynamicPreviewActive)) && (!(mbHighlightUseGrid)))
            {
                // Uses the view duplicate when it exists, otherwise the chosen real view; with no
                // view there is nothing to show.
                View activeView = getSelectedView();
                if (activeView == null)
                {
                    return;
                }
                bool bIsInView = false;
                ICollection<ElementId> viewElements = null;
                // All element ids of the view are collected once, so each element's visibility
                // check below is a single Contains call.
                if (mHighlightContext.CheckViewVisibility)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document(), activeView.Id);
                    if (collector == null)
                    {
                        return;
                    }
                    viewElements = collector.ToElementIds();
                    if (viewElements == null)
                    {
                        return;
                    }
                }
                // The element array is built inside a using block. showElements only runs when
                // something passed the visibility check, while the cross selection runs even for
                // an empty array.
                using (ElementArray outArray = new ElementArray())
                {
                    int nSelectionDataCount = mHighlightContext.SelectionData.Count;
                    for (int i = 0; i < nSelectionDataCount; i++)
                    {
                        RrxSelectionData selectionData = mHighlightContext.SelectionData[i];
                        if (selectionData != null)
                        {
                            foreach (Element element in selectionData.ElementIds)
                            {
                                if (element != null)
                                {
                                    // With view-visibility checking on, only elements collected in
                                    // the selected view are shown; the view elements are gathered
                                    // once per call.
                                    bIsInView = (!mHighlightContext.CheckViewVisibility) || viewElements.Contains(element.Id);
                                    if (bIsInView)
                                    {
                                        outArray.Append(element);
                                    }
                                }
                            }
                        }
                    }
                    if (outArray.Size > 0)
                    {
                        RrxPrompt.showElements(outArray);
                    }
                    RrxPrompt.runCrossSelectionForHighlight(outArray);
                }
            }
            else
            {
                // Highlight data is cleared before and after the base highlight so nothing from an
                // earlier selection is left in the view.
                deleteHighlightData(false);
                // Without a current room only the clearing above happens, and nothing new is
                // highlighted.
                if (mCurrentData.RoomQuantityData != null)
                {
                    // The context is rebuilt with bHighlightElements false, gets one selection per
                    // selected surface or face, and is handed to the base highlight.
                    initHighlightContext(mHighlightContext, false);
                    initHighlightSelectionData(mHighlightContext);
                    base.doHighlight(mHighlightContext);
                    deleteHighlightData(false);
                }
            }
        }

        /// <summary>
        /// The edit button of a face opens its subareas (a copy, so Cancel leaves the face as it
        /// was), the materials button the material selection; subdialogClosed takes the result
        /// back.
        /// </summary>
        public virtual ResultStatus startSubdialog(object value)
        {
            // Only property objects can open a subdialog. The button is identified by its
            // localized property name, so both names must match the strings the grid used when
            // building the row.
            RrxPropertyBase property = value as RrxPropertyBase;
            if (property == null)
            {
                return ResultStatus.kNullReference;
            }
            if (property is RrxPropertyButton && property.Name == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropEdit))
            {
                // The current grid row must hold a face; a surface row or no row gives
                // kNullReference, and no dialog opens.
                RrxFaceData face = mGrdQuatities.PropertyArrayArray.getCurrentData(null) as RrxFaceData;
                if (face == null)
                {
                    return ResultStatus.kNullReference;
                }
                // The face is kept for subdialogClosed, which writes the result into it, and for
                // updateSurfaceData, which limits itself to this face while the edit is open.
                mLastSurfaceDataSubareasEdited = face;
                RrxSurfaceSubareaDataArray subareas = new RrxSurfaceSubareaDataArray();
                subareas.copyFrom(face.Subareas, -1);
                mDialogSubAreas = new RrxUiDialogSurfaceSubAreas(RrxPrompt.mDefaultData);
                mDialogSubAreas.RoomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle;
                mDialogSubAreas.DialogParent = this;
                mDialogSubAreas.Data = subareas;
                // The dialog's result is taken back in subdialogClosed. There, the non-null
                // mDialogSubAreas shows that this dialog was the one opened.
                mDialogSubAreas.showDialog();
                return ResultStatus.kOk;
            }
            RrxPropertyStringButton stringButton = property as RrxPropertyStringButton;
            if (stringButton != null && stringButton.Name == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropMaterials))
            {
                // Titles come from the room book resources and the material help page from the
                // base resources. If either manager is missing, no dialog opens and kInvalidInput
                // is returned.
                RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
                RrxResourceManager generalResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                if (resourceManager == null || generalResourceManager == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                mPropertyStringButton = stringButton;
                // mMaterials keeps the opening selection so subdialogClosed can tell whether the
                // user changed it.
                mMaterials.Clear();
                // The cell's current text is a list of material names, converted here into element
                // ids.
                RrxMaterialsManager.instance().convertMaterialNamesToElementArray(stringButton.Value.ValueCurrent as string, mMaterials);
                using (RrxElementIdArray materials = new RrxElementIdArray())
                {
                    // The dialog works on its own id array filled from mMaterials, so mMaterials
                    // keeps the opening selection for the comparison on close.
                    materials.add(mMaterials);
                    mDialogMaterialsSelection = new RrxUiDialogElementSelection(
                        RrxPrompt.mDefaultData,
                        resourceManager.getString("Dialog_MaterialSelection_Title"),
                        resourceManager.getString("Dialog_MaterialSelection_TitleAll"),
                        resourceManager.getString("Dialog_MaterialSelection_TitleSelection"),
                        resourceManager.getString("Help_FileName"),
                        generalResourceManager.getString("Help_MaterialSelection"));
                    mDialogMaterialsSelection.Data = materials;
                    mDialogMaterialsSelection.showDialog();
                }
            }
            // Properties other than the two buttons fall through here with kOk and open nothing.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Handles the results of both subdialogs that startSubdialog can open, then refreshes the
        /// grid once for whichever closed. Without the room quantities resources nothing is done.
        /// </summary>
        public override void subdialogClosed(Jalranix.RrxUi.RrxUiDialog dlg, System.Windows.Forms.DialogResult res)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                // Becomes true only when subarea changes are taken over. It then tells updateData
                // to rebuild the grid rows.
                bool bUpdate = false;
                if (mCurrentData.RoomQuantityData != null)
                {
                    if ((mLastSurfaceDataSubareasEdited != null) && (mDialogSubAreas != null))
                    {
                        // Row 0 of the property array is the property set for the current row;
                        // changing the current row changes which values these properties read and
                        // write.
                        RrxPropertyArray currentRow = (mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray);
                        if (currentRow != null)
                        {
                            RrxPropertyBase mainAreaProperty = currentRow.get(RrxUiStringResources.getString(Jalranix.RrxUi.RrxUiStringResources.EStrings.kSurface_PropArea)) as RrxPropertyBase;
                            // Subarea changes are accepted only on OK and only when the
                            // calculation style is marked updated.
                            if (res == System.Windows.Forms.DialogResult.OK && RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated)
                            {
                                RrxArray subAreaArray;
                                RrxFaceData data;
                                // A missing dialog or subarea array ends the method at once.
                                if (dlg == null || (subAreaArray = (dlg.Data as Jalranix.RrxUtils.RrxArray)) == null)
                                {
                                    return;
                                }
                                data = mLastSurfaceDataSubareasEdited;
                                // Sets the parent link before copying, so the subareas can reach
                                // their face while the area is recomputed.
                                data.Subareas.ParentData = data;
                                mLastSurfaceDataSubareasEdited.Subareas.copyFrom(subAreaArray, -1);
                                // The face's area is recomputed from its new subareas, then the
                                // wall height reduction from the text box is applied again to the
                                // current room.
                                mLastSurfaceDataSubareasEdited.updateArea();
                                updateHeightReduction(mCurrentData.RoomQuantityData);
                                if (mainAreaProperty != null)
                                {
                                    // The area cell of the current row, which is the face being
                                    // edited, shows the face's new area.
                                    mainAreaProperty.setValueCurrent(mLastSurfaceDataSubareasEdited.Area);
                                }
                                // true copies each face's materials from its automatic main
                                // subarea into the face and its materials cell. Only the edited
                                // face is affected, because mLastSurfaceDataSubareasEdited is
                                // still set here.
                                updateSurfaceData(true);
                                bUpdate = true;
                            }
                        }
                        // Both references are cleared whatever the result, which ends the subarea
                        // edit; updateSurfaceData then covers all faces again.
                        mLastSurfaceDataSubareasEdited = null;
                        mDialogSubAreas = null;
                    }
                    if (((mDialogMaterialsSelection != null) && (mPropertyStringButton != null)))
                    {
                        if (res == System.Windows.Forms.DialogResult.OK)
                        {
                            RrxElementIdArray retData;
                            RrxFaceData face;
                            retData = mDialogMaterialsSelection.Data as Jalranix.RrxData.RrxElementIdArray;
                            // Materials are applied only when the selection differs from the
                            // previous one; an empty result is shown as "not available".
                            if ((retData != null) && (mMaterials.CompareTo(retData) != 0))
                            {
                                RrxArray dataArray;
                                // The chosen ids are turned back into a material name list for the
                                // cell.
                                string materialNames = retData.toString();
                                if (string.IsNullOrEmpty(materialNames))
                                {
                                    materialNames = resourceManager.getString("Str_Material_NotAvailable");
                                }
                                // The new names are written into the materials cell of the current
                                // row before the face data itself is changed.
                                mGrdQuatities.setValueCurrent(mPropertyStringButton.Name, materialNames, true);
                                using (dataArray = new RrxArray())
                                {
                                    mGrdQuatities.getSelectedData(getCurrentDataForGrid(false), dataArray);
                                    // With no multi-row selection, the edit applies to the current
                                    // row only.
                                    if (dataArray.size() == 0)
                                    {
                                        dataArray.add(mGrdQuatities.PropertyArrayArray.getCurrentData(null) as IComparable);
                                    }
                                    // Every selected face gets the chosen materials as an override
                                    // and passes them on to its subareas. Selected rows that are
                                    // not faces, such as surfaces, are skipped.
                                    for (int i = dataArray.size() - 1; i >= 0; i--)
                                    {
                                        face = dataArray.getAt(i) as RrxFaceData;
                                        if (face != null)
                                        {
                                            face.MaterialsData.Materials.Clear();
                                            face.MaterialsData.Materials.add(retData);
                                            face.HasMaterialsDataOverride = true ;
                                            face.setMaterialsToSubAreas();
                                        }
                                    }
                                }
                            }
                        }
                        // Both references are cleared for any result, so the next closed subdialog
                        // is not taken for a material selection.
                        mDialogMaterialsSelection = null;
                        mPropertyStringButton = null;
                    }
                    // Any subdialog closed with OK marks the dialog as changed, even if the data
                    // ended up the same.
                    if( res == DialogResult.OK )
                    {
                        bNothingChanged = false ; 
                    }
                    // getDialogData is true, so remaining grid edits are written back before the
                    // refresh; the grid rows are rebuilt only if subareas changed.
                    updateData(bUpdate, false, true);
                    // The grid first restores its own saved state, then gets the stored column
                    // layout of the current surface type.
                    mGrdQuatities.restoreGridState();
                    RrxDataGridViewState poGridState;
                    poGridState = getGrdState(mCurrentData.SurfaceType);
                    if (poGridState != null)
                    {
                        mGrdQuatities.setDataGridViewState(poGridState);
                        mGrdQuatities.Invalidate();
                    }
                }
            }
        }

        public override void dialogClosed()
        {
            base.dialogClosed();
            // Quantity ids recorded since the dialog opened are discarded unless the dialog ends
            // with OK.
            RrxQuantityIdManager.instance().endRecordingNewIds(DialogResult != System.Windows.Forms.DialogResult.OK);
            // On OK, the rows the grid recorded as removed during the session have their tags
            // taken off their elements.
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (mGrdQuatities != null && mGrdQuatities.PropertyArrayArray != null)
                {//enable removal of old tag
                    // On OK, tags of rows removed in the grid are taken off their elements.
                    RrxRoomQuantityCalculationManager.instance().removeTagsFromElements(mGrdQuatities.PropertyArrayArray.DataInfoRemovedArray);
                }
            }
            else
            {
                // On cancel, deleted quantity ids are restored, but only when calculation was not
                // skipped.
                if (!mbSkipCalculation)
                {
                    RrxQuantityIdManager.instance().undoDeleteQids();
                }
            }
        }
        /// <summary>
        /// This editor does not offer a current data object; kNotImplementable is always returned.
        /// </summary>
        public virtual ResultStatus getCurrentData(ref RrxIDataProperties data)
        {
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Dispatches grid events: the start and finish of menu commands, and edits of single
        /// properties. Any path that does not return early ends by marking the dialog as changed.
        /// </summary>
        public virtual ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            if (propEvent == PropertyEvent.kMenuItemStart)
            {
                // For menu events, obj is the menu item that was chosen.
                MenuItems poMenuItem = (MenuItems)obj;
                if (poMenuItem == MenuItems.kAddSelection)
                {
                    // Both add items start the base selection. The flag tells whether whole
                    // elements or single faces should be added.
                    mbSelectElements = true;
                    base.startSelection();
                }
                else if (poMenuItem == MenuItems.kAddFaceSelection)
                {
                    mbSelectElements = false;
                    base.startSelection();
                }
                else if (poMenuItem == MenuItems.kDelete)
                {
                    // result is the grid's array of rows to delete; doDeleteRows changes it in
                    // place before the grid removes them.
                    doDeleteRows(ref result);
                }
                else if (poMenuItem == MenuItems.kHighlight)
                {
                    // Starts the base highlight from the grid menu with the prompt flag set.
                    mbHighlightPrompt = true ;
                    base.startHighlight();
                }
                else if (poMenuItem == MenuItems.kDeleteOverrides	)
                {
                    doDeleteMaterialOverrides();
                }
            }
            else if (propEvent == PropertyEvent.kMenuItemFinish)
            {
                if ((MenuItems)obj == MenuItems.kDelete)
                {
                    // After a delete, the grid data is reread, the tree is rebuilt with its filter
                    // reapplied, and surface areas are recomputed without copying materials.
                    updateData(false, false, true);
                    updateRoomTree(true);
                    updateSurfaceData(false);
                }
            }
            else if (propEvent == PropertyEvent.kPropertyModified)
            {
                // Property events raised by the ignore loop below, while it writes face cells, are
                // ignored here.
                if (Module1.bWritingQuantitiesCell)
                {
                    return ResultStatus.kOk;
                }
                RrxPropertyBase property = obj as RrxPropertyBase;
                if (property == null)
                {
                    return ResultStatus.kFail;
                }
                // Only the exact button type returns here; edit buttons open subdialogs and change
                // no data by themselves.
                if (property.GetType() == typeof(RrxPropertyButton))
                {
                    return ResultStatus.kOk;
                }
                // Circumference rows and string-list edits change totals immediately, so the grid
                // data is reread at once.
                if (mCurrentData.SurfaceType == RoomSurfaceType.kRoomCircumference || obj.GetType() == typeof(RrxPropertyStringList))
                {
                    updateData(false, false, true);
                }
                if (property.Name == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropIgnore))
                {
                    // Sets the read-only states of the current row from the new ignore value
                    // before the faces are walked.
                    updateRow();
                    RrxSurfaceData surface;
                    RrxFaceData face;
                    RrxPropertyArray row;
                    // The current row index, the surface or face, and the row's property set are
                    // read before the loop moves the current row.
                    int currRow = this.mGrdQuatities.PropertyArrayArray.CurrentRow;
                    surface = this.mGrdQuatities.PropertyArrayArray.getCurrentData(null) as RrxSurfaceData;
                    face = this.mGrdQuatities.PropertyArrayArray.getCurrentData(null) as RrxFaceData;
                    row = this.mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray;
                    RrxPropertyBase prop;
                    prop = obj as RrxPropertyBase;
                    if (prop == null)
                    {
                        return ResultStatus.kFail;
                    }
                    // All faces of a surface take the surface's ignore state, and their ignore
                    // check boxes become read-only while ignored.
                    bool bIgnore = (bool)prop.Value.ValueCurrent;
                    if (surface != null && surface.FaceArray.size() > 0)
                    {
                        // Module1.bWritingQuantitiesCell suppresses the nested kTextChanged events that
                        // setValueCurrent raises on each sub-row; it must be reset afterwards, or
                        // later edits would be ignored.
                        Module1.bWritingQuantitiesCell = true;
                        surface.Ignore = bIgnore;
                        RrxFaceData faceData;
                        // Example: a wall surface at row 4 with two faces writes rows 5 and 6,
                        // returning to row 4 after each face, so row 4 is current when the loop
                        // ends.
                        for (int lvi = 0; lvi < surface.FaceArray.size(); lvi++)
                        {
                            faceData = surface.FaceArray.getAt(lvi) as RrxFaceData;
                            faceData.Ignore = bIgnore;
                            // Face rows follow the surface row directly, so the face at index lvi
                            // is at currRow + 1 + lvi.
                            mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(currRow + 1 + lvi);
                            row = this.mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray;
                            RrxPropertyCheckBox subPropIgnore = row.get(Jalranix.RrxUi.RrxUiStringResources.getString(Jalranix.RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_PropIgnore)) as RrxPropertyCheckBox;
                            if (subPropIgnore != null)
                            {
                                subPropIgnore.setValueCurrent(bIgnore);
                                mGrdQuatities.setStatus(subPropIgnore, PropertyStatus.kUiReadOnly, bIgnore);
                                updateRow();
                            }
                            // Returns to the surface row after each face so the next offset is
                            // counted from it.
                            mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(currRow);
                        }
                        Module1.bWritingQuantitiesCell = false;
                    }
                    else if (face != null)
                    {
                        // A single face only changes its own flag. Its parent surface is taken so
                        // that the surface area below is recomputed.
                        face.Ignore = bIgnore;
                        surface = face.ParentData;

                    }
                    else if (surface != null)
                    {
                        // A surface without faces only changes its own flag.
                        surface.Ignore = bIgnore;
                    }


                    // row may still point to the last face row visited above, so the area value is
                    // written after moving the current row to the surface by id.
                    RrxPropertyBase areaProperty = (row.get(RrxUiStringResources.getString( RrxUiStringResources.EStrings.kSurface_PropArea)) as RrxPropertyBase);
                    // The surface area is recomputed and written into the surface row's area cell,
                    // and for floors the threshold area as well. The index current before is
                    // restored afterwards.
                    if (surface != null && areaProperty != null)
                    {
                        surface.updateArea();
                        int idRow = mGrdQuatities.PropertyArrayArray.CurrentRow;
                        mGrdQuatities.PropertyArrayArray.setCurrentRowById(surface.ID);
                        areaProperty.setValueCurrent(surface.Area);
                        
                        Jalranix.RrxData.RrxFloorSurfaceData floorSurface = surface as RrxFloorSurfaceData;
                        RrxPropertyBase floorAreaProperty = (row.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFloorSurface_PropThresholdArea)) as RrxPropertyBase);
                        if (floorAreaProperty != null && floorSurface != null)
                        {
                            floorAreaProperty.setValueCurrent(floorSurface.ThresholdArea);
                        }
                        mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(idRow);
                    }
                    // The tree is rebuilt so ignored nodes get their ignored style and node type,
                    // and any active filter is applied again.
                    updateRoomTree(true);

                    if (mChkHideIgnoredItems.Checked)
                    {
                        // With ignored items hidden, the grid rows are filtered to match the tree.
                        mGrdQuatities.filterRowsUsingTreeView();
                    }

                    // Rereads the grid data without rebuilding rows; dialog data is written back
                    // first if the style is updated.
                    updateData(false, false, true);
                }

                // A change on a surface marks all its faces as modified in the dialog rather than
                // the surface itself.
                RrxSurfaceBaseData baseData = mGrdQuatities.PropertyArrayArray.getCurrentData(null) as RrxSurfaceBaseData;

                // A surface row marks each of its faces; a face or any other row marks only
                // itself.
                if (baseData != null)
                {
                    RrxSurfaceData surface = baseData as RrxSurfaceData;
                    if (surface != null)
                    {
                        for (Int32 i = surface.FaceArray.size() - 1; i >= 0; i--)
                        {
                            baseData = surface.FaceArray.getAt(i) as RrxSurfaceBaseData;
                            if (baseData != null)
                            {
                                baseData.DataModifiedInDialog = true;
                            }
                        }
                    }
                    else
                    {
                        baseData.DataModifiedInDialog = true;
                    }
                }

                // A description change renames the tree node, so the dialog data is saved first
                // and then the names below the selected node are refreshed.
                if (property.Name == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription))
                {
                    // getDataFromDialog writes the grid edits, including the new description, into
                    // the data and saves the grid states before the tree text is refreshed.
                    getDataFromDialog();
                    RrxUiTreeNodeExtended selNode = null;
                    selNode = mTreeRooms.SelectedNode as RrxUiTreeNodeExtended;
                    // If no node counts as selected, a multi-selection that holds exactly one node
                    // is used instead.
                    if (selNode == null && mTreeRooms.SelectedNodes != null &&  mTreeRooms.SelectedNodes.size() == 1 )
                    {
                        selNode = mTreeRooms.SelectedNodes.getAt(0) as RrxUiTreeNodeExtended;
                    }
                    updateRoomTreeNames(selNode); 
                    // Asks for the partly applied filter image; updateFilterButtonImage keeps the
                    // no-filter image when no filter is active.
                    updateFilterButtonImage(9);
                }
            }
            bNothingChanged = false ;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gives the grid the faces of a surface as its child rows. Other data has no children and
        /// returns kFail, leaving dataArr unchanged.
        /// </summary>
        public virtual ResultStatus getSubDataArray(RrxIDataProperties data, ref RrxArray dataArr)
        {
            RrxSurfaceData surface = data as RrxSurfaceData;
            if (surface == null)
            {
                return ResultStatus.kFail;
            }
            dataArr = surface.FaceArray;
            return ResultStatus.kOk;
        }

        #endregion

        /// <summary>
        /// Components, base resources and owned data are released in nested finally blocks, so a
        /// failure in one step still runs the later steps.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        if (mHighlightContext != null)
                        {
                            mHighlightContext.Dispose();
                        }
                        if (mMaterials != null)
                        {
                            mMaterials.Dispose();
                        }
                        if (mGrdDatas != null)
                        {
                            mGrdDatas.Dispose();
                        }
                    }
                }
            }
            else
            {
                // Finalizer path: only the base class releases its resources, and the owned
                // members are not touched.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Unhides in the shown view either the fill hatch (in fill mode) or the elements whose ids
        /// the highlight context keeps in ElementToDeleteIds. With no view, or no ids, nothing is
        /// unhidden.
        /// </summary>
        public void tempShowHighlight()
        {
            List<ElementId> toShowIds = new List<ElementId>();
            View view = getSelectedView();
            if (mHighlightContext.HighlightMode == HighlightMode.kFill)
            {
                this.toggleFillHatch(true);
            }
            else
            {
                mHighlightContext.ElementToDeleteIds.convertToElementIdList(toShowIds);
                if ((view != null) && (toShowIds.Count > 0))
                {
                    view.UnhideElements(toShowIds);
                }
            }
        }

        public View getSelectedView()
        {
            // Falls back to the real selected view when there is no clone or the clone element no
            // longer exists.
            View view = RrxElementId.getElement(mViewClone) as View;
            if (view == null)
            {
                return this.getSelectedRealView();
            }
            return view;
        }

        public void changeSelectedView([MarshalAs(UnmanagedType.U1)] bool bFromViewsDialog, int idx)
        {
            // The check allows idx equal to mViews.Count, which lies past the last index, so
            // callers must pass an index within the list.
            if (idx >= 0 && idx <= mViews.Count)
            {
                mbUpdatingViewSelection = true;
                bool bSelectedViewChanged = false;
                // bFromViewsDialog forces the refresh even when the index is unchanged, as when
                // the combo box handler calls in with the index the user just picked.
                if (mCmbUseView.SelectedIndex != idx || bFromViewsDialog)
                {
                    mCmbUseView.SelectedIndex = idx;

                    bSelectedViewChanged = true;
                }
                // The view duplicate is recreated after the dialog is shown and also while the
                // subarea dialog is open, because that dialog also works with the duplicate.
                if( mbShown || mDialogSubAreas != null )
                { // the subarea dialog also works with the view duplicate
                    createViewDuplicate();
                }
                // The display style combo box is synced to the style stored with the chosen view.
                // mbUpdatingViewSelection keeps its handler from writing that style back into the
                // view.
                if (bSelectedViewChanged)
                {
                    RrxViewData availableView = mViews[idx];
                    if ((availableView != null) && (string.Compare(mCmbViewDisplayStyle.Text, availableView.displayStyleForUi) != 0))
                    {
                        mCmbViewDisplayStyle.Text = availableView.displayStyleForUi;
                    }
                }
                mbUpdatingViewSelection = false;
            }
        }

        public void deleteViewDuplicate()
        {
            // The real view is activated before the clone is deleted, since an active view cannot
            // be deleted; any failure is ignored and the id is always cleared.
            if (mViewClone != null)
            {
                try
                {
                    // The real selected view is made active before the duplicate is deleted.
                    View activeView = getSelectedRealView();
                    RrxViewsManager.instance().setActiveView(activeView, true);
                    RrxContext.currentContext().document().Delete(mViewClone);
                }
                catch (Exception)
                {
                }
                finally
                {
                    mViewClone = null;
                }
            }
        }

        /// <summary>
        /// Sets the highlight context up from the dialog's preview settings: the view shown, the
        /// highlight mode, filter and isolate method, and the track bar's hatch density.
        /// </summary>
        public void initHighlightContext(RrxHighlightContext context, [MarshalAs(UnmanagedType.U1)] bool bHighlightElements)
        {
            // reset drops the selection data and settings of any earlier highlight before the new
            // settings are filled in.
            if (context == null)
                return;
            context.reset();
            context.ViewId.setElement(getSelectedView());
            context.HighlightMode = RrxUiConvert.stringToHighlightMode(mCmbHighlightMode.Text);
            context.HighlightFilter = RrxUiConvert.stringToHighlightFilter(mCmbHighlightFilter.Text);
            context.IsolateAndSectionBox = RrxUiConvert.stringToIsolateAndSectionBox(mCmbIsolateMethod.Text);
            // The track bar value is cast straight to HatchDetailLevel, so the bar's range must
            // match the enum's values.
            context.HatchDetailLevel = (HatchDetailLevel)mTrack.Value;
            context.HighlightElements = bHighlightElements;
            context.CheckViewVisibility = true;
        }

        /// <summary>
        /// One selection per surface or face selected in the room tree, holding its elements.
        /// </summary>
        private void initHighlightSelectionData(RrxHighlightContext context)
        {
            if (context == null || mTreeRooms.SelectedNodes == null)
                return;
            // Doubles are excluded, so a node whose selected ancestor is also selected adds its
            // data only once.
            using (RrxArray dataArray = new RrxArray(false, false, -1))
            {
                for (int i = 0; i < mTreeRooms.SelectedNodes.size(); i++)
                    getSurfaceAndFaceArrayForTreeItem(mTreeRooms.SelectedNodes.getAt(i) as TreeNode, false, dataArray);
                for (int i = 0; i < dataArray.size(); i++)
                {
                    // Items that are not RrxSurfaceBaseData are skipped and get no selection.
                    RrxSurfaceBaseData surface = dataArray.getAt(i) as RrxSurfaceBaseData;
                    if (surface == null)
                        continue;
                    RrxSelectionData selectionData = new RrxSelectionData(context);
                    selectionData.ElementIds.add(surface.Elements);
                    context.SelectionData.Add(selectionData);
                }
            }
        }

        /// <summary>
        /// Drops the highlight data of the last preview; bDeleteFillHatch also removes the fill
        /// hatch instance.
        /// </summary>
        public void deleteHighlightData([MarshalAs(UnmanagedType.U1)] bool bDeleteFillHatch)
        {
            // Clearing mbPreviewUpdated makes the next shouldHighlightBeDone call ask for a
            // rebuild.
            mHighlightContext.reset();
            if (bDeleteFillHatch)
                RrxAlgorithmHighlight.resetFillHighlight();
            mbPreviewUpdated = false;
        }

        /// <summary>
        /// The preview works on a duplicate of the selected view, so the user's view keeps its
        /// isolation and section box.
        /// </summary>
        private void createViewDuplicate()
        {
            // Any older duplicate is removed first, so at most one duplicate exists. If the real
            // view cannot be duplicated, mViewClone stays null and the real view is used.
            deleteViewDuplicate();
            View view = getSelectedRealView();
            if (view == null || !view.CanViewBeDuplicated(ViewDuplicateOption.Duplicate))
                return;
            // The new view's id is kept, and the current transaction is committed and a new one
            // started.
            mViewClone = view.Duplicate(ViewDuplicateOption.Duplicate);
            RrxUtil.transactionComitAndNew("PreviewControl update");
        }

        /// <summary>
        /// Turns off the section box the preview put on the shown 3D view.
        /// </summary>
        private void undoSectionBox([MarshalAs(UnmanagedType.U1)] bool bCommit)
        {
            // Only 3D views have a section box; other views, or a box already off, return at once.
            View3D view = getSelectedView() as View3D;
            if (view == null || !view.IsSectionBoxActive)
                return;
            view.IsSectionBoxActive = false;
            // bCommit false leaves committing to the caller, as resetViewDisplay does.
            if (bCommit)
                RrxUtil.transactionComitAndNew("PreviewControl update");
        }

        /// <summary>
        /// Shows or hides the fill hatch instance in the shown view.
        /// </summary>
        private void toggleFillHatch([MarshalAs(UnmanagedType.U1)] bool bShow)
        {
            View view = getSelectedView();
            if (view == null || RrxAlgorithmHighlight.mHatchInstance == null)
                return;
            // The hatch is a single element, hidden or unhidden by its id, and the change is
            // committed right away.
            List<ElementId> ids = new List<ElementId> { RrxAlgorithmHighlight.mHatchInstance.Id };
            if (bShow)
                view.UnhideElements(ids);
            else
                view.HideElements(ids);
            RrxUtil.transactionComitAndNew("Highlight");
        }

        /// <summary>
        /// Redraws the preview: with bRebuild the highlight of the tree selection is made again
        /// (only with the dynamic preview on, unless bForce), and the preview zooms to it when
        /// asked to.
        /// </summary>
        private void updateHighlightOnPreviewControl([MarshalAs(UnmanagedType.U1)] bool bRebuild, [MarshalAs(UnmanagedType.U1)] bool bForce)
        {
            // Nothing happens before Shown. Without the dynamic preview, only forced calls pass.
            if (!mbShown || (!mbDynamicPreviewActive && !bForce))
                return;
            if (bRebuild)
            {
                // The old highlight data is dropped even when nothing can be highlighted, which
                // leaves the preview without the earlier highlight.
                deleteHighlightData(false);
                if (canHighlight())
                {
                    initHighlightContext(mHighlightContext, false);
                    initHighlightSelectionData(mHighlightContext);
                    base.doHighlight(mHighlightContext);
                }
            }
            // Remembers the node and marks the preview as current, so a repeat request for the
            // same node is skipped.
            lastPreviewNode = mTreeRooms.SelectedNode;
            mbPreviewUpdated = true;
            // With auto zoom on, the preview zooms to the highlight; otherwise the pending changes
            // are only committed.
            if (mChkAutoZoomToFit.Checked)
                zoomToFitInPreviewControl();
            else
                RrxUtil.transactionComitAndNew("PreviewControl update");
        }

        private void mCmbViewDisplayStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The display style chosen goes to the shown view and to its entry in the view list.
            View view = getSelectedView();
            if (view == null || mbUpdatingViewSelection)
                return;
            // mViews is indexed by the use-view combo box. The chosen style is stored with that
            // view, and changeSelectedView restores it the next time the view is chosen.
            RrxViewData viewData = mViews[mCmbUseView.SelectedIndex];
            if (viewData != null)
                viewData.displayStyleForUi = mCmbViewDisplayStyle.Text;
            view.DisplayStyle = RrxViewsManager.getDisplayStyleFromString(mCmbViewDisplayStyle.Text);
            RrxUtil.transactionComitAndNew("PreviewControl update");
        }

        /// <summary>
        /// Undoes preview effects on the shown view: the section box is turned off, temporary hide
        /// or isolate is turned off, and the highlight data is dropped. The section box change is
        /// committed only together with the isolation change.
        /// </summary>
        public void resetViewDisplay()
        {
            undoSectionBox(false);
            View view = getSelectedView();
            if (view != null)
            {
                bool isActive = view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);

                // Temporary hide or isolate is turned off only if the view supports it and it is
                // active; the change is committed in its own transaction.
                if (view.CanUseTemporaryVisibilityModes() && isActive)
                {
                    view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                    RrxUtil.transactionComitAndNew("PreviewControl update");
                }
                deleteHighlightData(false);
            }
        }

        /// <summary>
        /// Refreshes the grid, total label, height reduction box and button states for
        /// mCurrentData. updateGrid rebuilds the rows, clearGridStates is passed to the grid's
        /// clear, and getDialogData writes the data shown before back first when the style is
        /// updated. Missing resources skip everything.
        /// </summary>
        private void updateData([MarshalAs(UnmanagedType.U1)] bool updateGrid, [MarshalAs(UnmanagedType.U1)] bool clearGridStates, [MarshalAs(UnmanagedType.U1)] bool getDialogData)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                string szTotal = null;
                string totalFormat = resourceManager.getString("Dialog_RoomQuantities_Total");
                RrxArray currentQuantitiesArray = null;
                // The height reduction box is disabled by default and enabled below only for walls
                // with grid data when calculation is not skipped.
                mTxtWallHeightReduction.Enabled = false;

                if (mTreeRooms.Nodes != null && mTreeRooms.Nodes.Count > 0)
                {
                    // Level nodes and invalid selections show the message asking for a surface,
                    // element or face selection.
                    if (mCurrentData.RoomQuantityData != null && mCurrentData.TreeLevel != RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kInvalid && mCurrentData.TreeLevel != RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFirst)
                    {
                        // Room nodes and multi-selections also give the selection message and a
                        // zero total.
                        if (mCurrentData.TreeLevel != RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kRoom && mTreeRooms.SelectedNodes.size() == 1)
                        {
                            mGrdQuatities.MessageWhenEmpty = resourceManager.getString("Info_QuantityNoDataInGrid");  //Means no Data For Grid in message..
                            if (mLastData.RoomQuantityData != null && mLastData.SurfaceType != RoomSurfaceType.kInvalid)
                            {
                                // Grid edits are written back into the previously shown data
                                // before the grid is rebuilt for the new selection; otherwise
                                // those edits would be lost.
                                if (getDialogData && RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated )
                                {
                                    getDlgData();
                                }
                                if (mLastData.SurfaceType == RoomSurfaceType.kWall)
                                {
                                    // A wall reduction typed for the previous data is applied to
                                    // that room before the switch.
                                    updateHeightReduction(mLastData.RoomQuantityData);
                                }
                            }
                            // currentQuantitiesArray is null when the selected level yields no
                            // grid data or the surface type has no default data; in that case the
                            // last-shown data is cleared and the total shows a length of zero.
                            currentQuantitiesArray = getCurrentDataForGrid(false);

                            if (currentQuantitiesArray == null  )  
                            {
                                // Clearing mLastData here means the next change of selection does
                                // not write dialog values back into data that is no longer shown.
                                mLastData.op_Assign(null);
                                string s = null;
                                RrxUtilDb.unitConverter.toString( Units.kLength, 0.0, ref s );
                                mLblTotalValue.Text = string.Format(resourceManager.getString("Dialog_RoomQuantities_Total"), s);
                                szTotal = s;
                            }
                            else
                            {
                                if (mCurrentData.SurfaceType == RoomSurfaceType.kWall)
                                {
                                    mTxtWallHeightReduction.Enabled = !mbSkipCalculation;
                                }
                                if (updateGrid)
                                {
                                    // The grid is cleared and filled from the new array, then gets
                                    // the stored column layout of the surface type.
                                    mGrdQuatities.clear(clearGridStates);
                                    mGrdQuatities.init(currentQuantitiesArray);
									RrxDataGridViewState poGridState;
									poGridState = getGrdState(mCurrentData.SurfaceType);
									if (poGridState != null)
									{
										mGrdQuatities.setDataGridViewState(poGridState);
										mGrdQuatities.Invalidate();
									}
								}
                                // Walls, floors and ceilings total their area, furniture counts
                                // its items, and circumferences total their length. Each choice
                                // also picks its own format string for the label.
                                if (mCurrentData.SurfaceType == RoomSurfaceType.kWall)
                                {
                                    RrxUtilDb.unitConverter.toString( Units.kArea, RrxRoomQuantityCalculationManager.instance().getTotalArea(currentQuantitiesArray), ref szTotal ); 
                                    totalFormat = resourceManager.getString("Dialog_RoomQuantities_Total_Area");
                                }
                                else if (mCurrentData.SurfaceType == RoomSurfaceType.kFloor)
                                {
                                    RrxUtilDb.unitConverter.toString( Units.kArea, RrxRoomQuantityCalculationManager.instance().getTotalArea(currentQuantitiesArray), ref szTotal ); 
                                    totalFormat = resourceManager.getString("Dialog_RoomQuantities_Total_Area");
                                }
                                else if (mCurrentData.SurfaceType == RoomSurfaceType.kCeiling)
                                {
                                    RrxUtilDb.unitConverter.toString(Units.kArea, RrxRoomQuantityCalculationManager.instance().getTotalArea(currentQuantitiesArray), ref szTotal); 
                                    totalFormat = resourceManager.getString("Dialog_RoomQuantities_Total_Area");
                                }
                                else if (mCurrentData.SurfaceType == RoomSurfaceType.kFurnitureObjects)
                                {
                                    int nCount = RrxRoomQuantityCalculationManager.instance().getTotalNumber(currentQuantitiesArray);
                                    szTotal = nCount.ToString();
                                    totalFormat = resourceManager.getString("Dialog_RoomQuantities_Total_Count");
                                }
                                else if (mCurrentData.SurfaceType == RoomSurfaceType.kRoomCircumference)
                                {
                                    RrxUtilDb.unitConverter.toString( Units.kLength, RrxRoomQuantityCalculationManager.instance().getTotalLength(currentQuantitiesArray), ref szTotal ); 
                                    totalFormat = resourceManager.getString("Dialog_RoomQuantities_Total_Length");
                                }
                                // The height reduction text still belongs to the previously shown
                                // wall data, so it is stored there before the text box is refilled
                                // from the current data.
                                if (mLastData.RoomQuantityData != null && mLastData.SurfaceType == RoomSurfaceType.kWall)
                                {
                                    double wallHeightReduction;
                                    wallHeightReduction = 0.0;
                                    RrxUtilDb.unitConverter.fromString( Units.kLength, mTxtWallHeightReduction.Text, ref wallHeightReduction ); 
                                    mLastData.RoomQuantityData.WallHeightReduction = wallHeightReduction;
                                }
                                if (mCurrentData.SurfaceType == RoomSurfaceType.kWall)
                                {
                                	string szStr = null ;
                                    RrxUtilDb.unitConverter.toString( Units.kLength, mCurrentData.RoomQuantityData.WallHeightReduction, ref szStr  ); 
                                    mTxtWallHeightReduction.Text = szStr ;

                                }
                                // mLastData now tracks the data shown in the grid; the next call
                                // writes back into this data.
                                mLastData.op_Assign(mCurrentData);
                            }
                            // Example: walls whose areas total 12.5 show the area-total format
                            // filled with 12.5 formatted as an area.
                            mLblTotalValue.Text = string.Format(totalFormat, szTotal);
                        }
                        else
                        {
                            mGrdQuatities.clear(true);
                            mGrdQuatities.MessageWhenEmpty = resourceManager.getString("Info_QuantityNoSelectSurfaceElementFace" ); //Means no Data For Grid because of no selection.
                            string szStr = null ;

                            RrxUtilDb.unitConverter.toString( Units.kLength, 0.0, ref szStr  ); 

                            mLblTotalValue.Text = string.Format(resourceManager.getString("Dialog_RoomQuantities_Total"), szStr);
                            mGrdQuatities.Invalidate();
                        }
                    }
                    else
                    {
                        mGrdQuatities.clear(true);
                        mGrdQuatities.MessageWhenEmpty = resourceManager.getString("Info_QuantityNoSelectSurfaceElementFace");  //Means no Data For Grid
                            string szStr = null ;

                            RrxUtilDb.unitConverter.toString( Units.kLength, 0.0, ref szStr  ); 

                            mLblTotalValue.Text = string.Format(resourceManager.getString("Dialog_RoomQuantities_Total"), szStr);
                        mGrdQuatities.Invalidate();
                    }
                }
                else
                {
                    mGrdQuatities.clear(true);
                    mGrdQuatities.MessageWhenEmpty = resourceManager.getString("Info_QuantityDataNotAvailable");   //Means for No Selection.
                    mGrdQuatities.Invalidate();
                }
                // Highlight stays enabled when the array is null and is disabled only for an
                // empty, non-null array.
                if ((currentQuantitiesArray != null) && (currentQuantitiesArray.size() <= 0))
                {
                    mBtnQuantitiesHighlight.Enabled = false;
                }
                else
                {
                    mBtnQuantitiesHighlight.Enabled = true;
                }
                // Single-surface actions need a surface type, element or face level; furniture and
                // circumference rows have no faces to expand, so expand and collapse are disabled
                // for them.
                bool bEnableSingleSurface = mCurrentData.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType || mCurrentData.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement || mCurrentData.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace;
                bool bEnable = bEnableSingleSurface && mCurrentData.SurfaceType != RoomSurfaceType.kFurnitureObjects && mCurrentData.SurfaceType != RoomSurfaceType.kRoomCircumference;
                // Removing material overrides also requires an updated calculation style and is
                // not offered for furniture.
                bool bUpdateFilter = bEnableSingleSurface && !mbSkipCalculation && RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated && mCurrentData.SurfaceType != RoomSurfaceType.kFurnitureObjects;
                mBtnExpandAll.Enabled = bEnable;
                mBtnCollapseAll.Enabled = bEnable;
                mBtnDelMatOverride.Enabled = bUpdateFilter;
                // Row deletion needs a surface-type, element or face selection and calculated
                // data, but unlike override removal it also works for furniture.
                mBtnDelRow.Enabled = bEnableSingleSurface && !mbSkipCalculation;

                // The tree's buttons and menu items are refreshed to match the new selection.
                updateControlStates();
            }
        }

        /// <summary>
        /// Grid states are kept per surface type and created on first use; an empty key, as for a
        /// type with no name, gives null.
        /// </summary>
        private RrxDataGridViewState getGrdState(RrxEnums.RoomSurfaceType surfType)
        {
            RrxDataGridViewState grdState;
            string key = RrxUiConvertRmq.roomSurfaceTypeToString(surfType); 
            grdState = mGrdDatas.getValue(key) as RrxDataGridViewState;
            if (null == grdState )  
            {
                if (!string.IsNullOrEmpty(key))
                {
                    grdState = new RrxDataGridViewState();
                    // The new state is stored, so later calls for the same type return the same
                    // object.
                    mGrdDatas.add(key, grdState);
                }
            }
            return grdState;
        }

        private void updateHeightReduction(RrxRoomQuantityData data)
        {
            // The height reduction is applied only after initialisation and only when the
            // calculation style is updated; before that the text box is just being filled.
            if (data != null && mbInitialize && RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated)
            {
                double wallHeightReduction = 0;
                // The reduction is parsed from the text box rather than taken from the data, then
                // stored in the room and applied through the room's own update.
                RrxUtilDb.unitConverter.fromString( Units.kLength, mTxtWallHeightReduction.Text, ref wallHeightReduction ); 
                data.WallHeightReduction = wallHeightReduction;
                data.updateHeightReduction(true);
            }
        }

        /// <summary>
        /// Walks the current grid data. For each surface, it recomputes the area into the surface
        /// row's area cell. With the flag set, it takes each face's materials from the face's
        /// automatic main subarea into the face and its materials cell.
        /// </summary>
        private void updateSurfaceData([MarshalAs(UnmanagedType.U1)] bool updateFaceMaterialsFromMain)
        {
            RrxFaceData face;
            RrxSurfaceData surface;
            RrxArray dataArray = getCurrentDataForGrid(false);
            // Surface areas are recomputed and, on request, face materials are copied from the
            // automatic main subarea whenever they differ, which marks the face as overridden.
            if (RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated   && dataArray != null)
            {
                RrxPropertyArray currentRow = (this.mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray);
                if (currentRow != null)
                {
                    RrxPropertyBase mainAreaProperty = currentRow.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropArea)) as RrxPropertyBase;
                    RrxPropertyStringButton prop = currentRow.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropMaterials)) as RrxPropertyStringButton;
                    // The current row is kept so it can be restored after the loop, which moves it
                    // by id.
                    int row = this.mGrdQuatities.PropertyArrayArray.CurrentRow;
                    for (int i = 0; i < dataArray.size(); i++)
                    {
                        surface = dataArray.getAt(i) as RrxSurfaceData;
                        face = dataArray.getAt(i) as RrxFaceData;
                        if (surface != null && surface.FaceArray != null)
                        {
                            // The surface row is made current, so the shared area property writes
                            // into that row.
                            this.mGrdQuatities.PropertyArrayArray.setCurrentRowById(surface.ID);
                            surface.updateArea();
                            if (mainAreaProperty != null)
                            {
                                mainAreaProperty.setValueCurrent(surface.Area);
                            }
                            for (int j = 0; j < surface.FaceArray.size(); j++)
                            {
                                face = surface.FaceArray.getAt(j) as RrxFaceData;
                                if (face != null)
                                {
                                    RrxFaceData faceSubareaEdited;
                                    faceSubareaEdited = mLastSurfaceDataSubareasEdited;
                                    // While subareas of one face are being edited, only that face
                                    // is updated; with no edit in progress all faces are updated.
                                    if (faceSubareaEdited == null || face.ID == faceSubareaEdited.ID)
                                    {
                                        RrxSurfaceSubareaData subArea;

                                        subArea = face.getSubAreaAutomaticMain();

                                        if (subArea != null && updateFaceMaterialsFromMain)
                                        {
                                            RrxMaterialsData materialsDataMain = subArea.MaterialsData;
                                            string mainMaterial = materialsDataMain.Materials.toString();
                                            string faceMaterial = face.MaterialsData.Materials.toString();
                                            if( mainMaterial.CompareTo( faceMaterial ) != 0 )
                                            {
                                                face.MaterialsData.copyFrom(materialsDataMain);
                                                face.HasMaterialsDataOverride = true;
                                                face.setMaterialsToSubAreas();
                                            }
                                            // The face row is made current before its materials
                                            // cell is written. The cell shows the main subarea's
                                            // materials even when they already matched.
                                            mGrdQuatities.PropertyArrayArray.setCurrentRowById(face.ID);
                                            if (prop != null)
                                            {
                                                prop.setValueCurrent(mainMaterial);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else if (face != null)
                        {

                            // A face shown on its own, at face level, gets the same material
                            // handling, without a surface area update.
                            RrxSurfaceSubareaData sub = face.getSubAreaAutomaticMain();
                            if (sub != null && updateFaceMaterialsFromMain)
                            {
                                RrxMaterialsData materialsDataMain = sub.MaterialsData;
                                string mainMaterial = materialsDataMain.Materials.toString();
                                string faceMaterial = face.MaterialsData.Materials.toString();
                                if (mainMaterial.CompareTo(faceMaterial) != 0)
                                {
                                    face.MaterialsData.copyFrom(materialsDataMain);
                                    face.HasMaterialsDataOverride = true;
                                    face.setMaterialsToSubAreas();
                                }
                                mGrdQuatities.PropertyArrayArray.setCurrentRowById(face.ID);
                                if (prop != null)
                                {
                                    prop.setValueCurrent(mainMaterial);
                                }

                            }
                        }
                    }
                    // The loop moves the current row by id, so the original row is restored at the
                    // end.
                    this.mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(row);
                }
            }
        }

        /// <summary>
        /// Read-only states of material, edit, sign, area, calculation and description cells follow
        /// the current row's ignore flag and the data's own rules.
        /// </summary>
        private void updateRow()
        {
            RrxPropertyArray data = null;
            bool bSub = false;
            string szGroup = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropGroup);
            // The property group name depends on the surface type; walls use the default group.
            if (mCurrentData.SurfaceType == RoomSurfaceType.kFloor || mCurrentData.SurfaceType == RoomSurfaceType.kCeiling)
            {
                szGroup = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFloorSurface_PropGroup);
            }
            else if (mCurrentData.SurfaceType == RoomSurfaceType.kFurnitureObjects)
            {
                szGroup = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureSurface_PropGroup);
            }
            else if (mCurrentData.SurfaceType == RoomSurfaceType.kRoomCircumference)
            {
                szGroup = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCircumferenceSurface_PropGroup);
            }
            // Reads the property set of the current row for the group matching the surface type.
            mGrdQuatities.PropertyArrayArray.getPropertyArray(ref data, szGroup);
            if (data != null)
            {
                // kNotFound means the group has no ignore column, and no states change; otherwise
                // bSub holds the row's ignore value.
                if (  RrxPropertyCheckBox.getPropertyValue( ref bSub, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropIgnore), data ) !=  ResultStatus.kNotFound) 
                {
                    RrxSurfaceBaseData surfaceOrFase;
                    surfaceOrFase = mGrdQuatities.PropertyArrayArray.getCurrentData(null) as RrxSurfaceBaseData;
                    RrxPropertyStringButton prop33 = data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropMaterials)) as RrxPropertyStringButton;
                    if (prop33 != null)
                    {
                        // getPropertyReadOnly decides for each property from the row's data and
                        // the ignore value.
                        mGrdQuatities.setStatus(prop33, PropertyStatus.kUiReadOnly, surfaceOrFase.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kMaterials, true, bSub));
                    }
                    RrxPropertyButton prop2 = data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropEdit)) as RrxPropertyButton;
                    if (prop2 != null)
                    {
                        // The edit button is read-only exactly when the row is ignored.
                        mGrdQuatities.setStatus(prop2, PropertyStatus.kUiReadOnly, bSub);
                    }
                    RrxPropertyStringList prop3 = data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign)) as RrxPropertyStringList;
                    if (prop3 != null)
                    {
                        mGrdQuatities.setStatus(prop3, PropertyStatus.kUiReadOnly, surfaceOrFase.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kSign, true, bSub));
                    }
                    RrxPropertyFloat prop4 = data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropArea)) as RrxPropertyFloat;
                    if (prop4 != null)
                    {
                        mGrdQuatities.setStatus(prop4, PropertyStatus.kUiReadOnly, surfaceOrFase.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kArea, true, bSub));
                    }
                    RrxPropertyStringList prop5 = data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropCalculationVOB)) as RrxPropertyStringList;
                    if (prop5 != null)
                    {
                        mGrdQuatities.setStatus(prop5, PropertyStatus.kUiReadOnly, surfaceOrFase.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kCalculationVOB, true, bSub));
                    }
                    RrxPropertyString prop6 = data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription)) as RrxPropertyString;
                    if (prop6 != null)
                    {
                        mGrdQuatities.setStatus(prop6, PropertyStatus.kUiReadOnly, surfaceOrFase.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kDescription, true, bSub));
                    }
                }
            }
        }

        private ResultStatus getDlgData()
        {
            int index = 0;
            RrxArray arrData = null;
            using (arrData = new RrxArray(false, false, -1))
            {
                // Writes the grid back into the full surface array of the current type, whatever
                // tree level is selected, and then removes the rows deleted in the grid from the
                // data model.
                RrxArray dataArray = getCurrentDataForGrid(true);
                // The flat surface-then-faces order matches the grid rows, which the grid writes
                // into item by item.
                getSurfaceAndFaceArray(dataArray, arrData);
                ResultStatus status;
                status = mGrdQuatities.PropertyArrayArray.getDataFromDialog(arrData);
                if (dataArray != null)
                {
                    // Deleted faces are removed from their owning surface; deleted surfaces are
                    // removed from the surface array, and the current surface is cleared if it was
                    // one of them.
                    for (int i = mGrdQuatities.PropertyArrayArray.DataInfoRemovedArray.size() - 1; i >= 0; i--)
                    {
                        // Removed rows are walked from the end, and each entry is a face or a
                        // surface.
                        RrxPropertyDataInfo data = mGrdQuatities.PropertyArrayArray.DataInfoRemovedArray.getAt(i) as RrxPropertyDataInfo;
                        if (data != null)
                        {
                            RrxFaceData faceData = data.Data as RrxFaceData;
                            if (faceData != null)
                            {
                                for (int j = 0; j < dataArray.size(); j++)
                                {
                                    RrxSurfaceData surfaceData = dataArray.getAt(j) as RrxSurfaceData;
                                    if ((surfaceData != null) && surfaceData.FaceArray.find(faceData, ref index))
                                    {
                                        // Only the first surface holding the face loses it, and
                                        // the search then stops.
                                        surfaceData.FaceArray.removeAt(index);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                RrxSurfaceData surface = data.Data as RrxSurfaceData;
                                if (surface != null)
                                {
                                    if (dataArray.find(surface, ref index))
                                    {
                                        dataArray.remove(surface, ref index);
                                    }
                                    // Dropping the current surface reference keeps mCurrentData
                                    // from pointing at removed data.
                                    if (mCurrentData.SurfaceData != null && mCurrentData.SurfaceData == surface)
                                    {
                                        mCurrentData.SurfaceData = null;
                                    }
                                }
                            }
                        }
                    }
                  
                }
                // The status of the grid write-back is returned; the removal steps do not change
                // it.
                return status;
            }
        }

        /// <summary>
        /// Produces a flat list with each surface followed by its faces, matching the row order of
        /// the tree grid; face materials are pushed to subareas on the way.
        /// </summary>
        private ResultStatus getSurfaceAndFaceArray(RrxArray surfaceDataArray, RrxArray dataArray)
        {
            // With no source array, kFail is returned. dataArray is only appended to, never
            // cleared.
            if (surfaceDataArray == null)
            {
                return ResultStatus.kFail;
            }
            RrxFaceData faceData;
            int surfaceCount = surfaceDataArray.size();
            for (int i = 0; i < surfaceCount; i++)
            {
                RrxSurfaceData surfaceData;
                surfaceData = surfaceDataArray.getAt(i) as RrxSurfaceData;
                if (surfaceData != null)
                {
                    dataArray.add(surfaceData);
                    int faceCount = surfaceData.FaceArray.size();
                    for (int j = 0; j < faceCount; j++)
                    {
                        faceData = surfaceData.FaceArray.getAt(j) as RrxFaceData;
                        faceData.setMaterialsToSubAreas();
                        if (faceData != null)
                        {
                            dataArray.add(faceData);
                        }
                    }
                }
                else
                {
                    // Items that are already faces, as at face level, are added as they are.
                    faceData = surfaceDataArray.getAt(i) as RrxFaceData;
                    if (faceData != null)
                    {
                        dataArray.add(faceData);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        private ResultStatus getSurfaceAndFaceArrayForTreeItem(TreeNode node, [MarshalAs(UnmanagedType.U1)]bool includeDoubles, RrxArray dataArray)
        {
            int index = 0;
            // With includeDoubles true, every node contributes, as canHighlight needs for its
            // check.
            if (node == null)
            {
                return ResultStatus.kFail;
            }
            if (!includeDoubles)
            {

                // Without doubles, a node whose parent, grandparent or great-grandparent is also
                // selected contributes nothing, because that ancestor already adds this node's
                // data; this prevents the same surface from being counted twice.
                if ((node.Level > 0) &&
                    (node.Parent != null) &&
                    (mTreeRooms.SelectedNodes.find(node.Parent, ref index)))
                {
                    return ResultStatus.kOk;
                }
                if ((node.Level > 1) &&
                    (node.Parent != null) &&
                    (node.Parent.Parent != null) &&
                    (mTreeRooms.SelectedNodes.find(node.Parent.Parent, ref index)))
                {
                    return ResultStatus.kOk;
                }
                if ((node.Level > 2) &&
                    (node.Parent != null) &&
                    (node.Parent.Parent != null) &&
                    (node.Parent.Parent.Parent != null) &&
                    (mTreeRooms.SelectedNodes.find(node.Parent.Parent.Parent, ref index)))
                {
                    return ResultStatus.kOk;
                }
            }
            // Nodes without tree data or room data, which includes level nodes, add nothing and
            // return kFail.
            RrxUiRoomQuantitiesTreeData tag = node.Tag as RrxUiRoomQuantitiesTreeData;
            if (tag == null)
            {
                return ResultStatus.kFail;
            }
            if (tag.RoomQuantityData == null)
            {
                return ResultStatus.kFail;
            }
            // Each tree level adds data of a different granularity: the whole room, all surfaces
            // of one type, a single surface, or a single face.
            if (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kRoom)
            {
                // A room node adds the room data itself, not its surfaces.
                dataArray.add(tag.RoomQuantityData);
            }
            else if (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType)
            {
                dataArray.addArray(tag.RoomQuantityData.get_SurfaceDataArray(tag.SurfaceType));
            }
            else if (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement )
            {
                dataArray.add(tag.SurfaceData);
            }
            else if (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace )
            {
                dataArray.add(tag.FaceData);
            }
            else
            {
                return ResultStatus.kNotImplementable;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sums face areas by moving the current row to each face in turn, so the shared ignore and
        /// calculation properties read that face's cells.
        /// </summary>
        private ResultStatus refreshSurfaceArea(RrxSurfaceData surfaceData)
        {
            int j = 0;
            RrxPropertyArray data = this.mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray;
            // Sums the areas of faces that are not ignored and, when a calculation column exists,
            // only those marked yes; the text result goes into the surface row's area cell.
            RrxPropertyBase NullOrProperty = (data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropCalculationVOB)) as RrxPropertyBase);
            RrxPropertyBase prop = (data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropIgnore)) as RrxPropertyBase);
            double area;
            bool bit;
            area = 0.0;
            if (prop != null)
            {
                int faceCount = surfaceData.FaceArray.size();
                for (int i = 0; i < faceCount; i++)
                {
                    RrxFaceData faceData = surfaceData.FaceArray.getAt(i) as RrxFaceData;
                    if (faceData != null)
                    {
                        mGrdQuatities.PropertyArrayArray.setCurrentRowById(faceData.getDataId(-1));
                        if (!(bool)prop.Value.ValueCurrent)
                        {
                            if (NullOrProperty != null)
                            {
                                bit = RrxUiConvert.yesNoToBool( NullOrProperty.Value.ValueCurrent as string);  
                                if (!bit)
                                {
                                    continue;
                                }
                            }
                            // Example: faces of 4.0 (used), 2.0 (ignored) and 3.0 (calculation no)
                            // give 4.0.
                            area += faceData.Area;
                        }
                    }
                }
                // The surface row is found by its data id and made current before its area cell
                // gets the formatted sum; the current row is left on the surface.
                if (mGrdQuatities.PropertyArrayArray.findDataId(surfaceData.getDataId(-1), ref j))
                {
                    mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(j);
                    if (data != null)
                    {
                        RrxPropertyBase baseProp = (data.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropArea)) as RrxPropertyBase);
                        if (baseProp != null)
                        {
							string szArea = null;
                            RrxUtilDb.unitConverter.toString( Units.kArea, area, ref szArea ); 
                            baseProp.setValueCurrent(szArea);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Rebuilds the virtual room tree from the style's room list. Rooms are grouped by level in
        /// rising elevation. Each room gets one node per calculated surface type, with surfaces and
        /// faces below.
        /// </summary>
        private void updateRoomTree([MarshalAs(UnmanagedType.U1)] bool bReApplyFilter)
        {
            string name = null;
            RrxMap rmMap = null;
            RrxUiVirtualTreeNode node, roomNode;
            int index = 0;
            RrxRoomQuantityData data;
            RrxEnums.RoomSurfaceType surfaceType;
            string szRoomNameNumber;
            RrxArray dataArray;
            string szLinkInstance;
            string szText = null;
            IComparable comparable = null;
            object arrVal = null;
            Autodesk.Revit.DB.Level levelParam = null;
            Autodesk.Revit.DB.Level levelParam2 = null;
            Autodesk.Revit.DB.Architecture.Room room = null;
            // The temporary level map is disposed when the method ends. Its arrays keep the rooms
            // of each level in the order of the style's room list.
            using (rmMap = new RrxMap(false, true, -1))
            {
                RrxArray arrData = null;
                RrxRoomQuantityCalculationStyle roomQuantityCalculationStyle = mData as Jalranix.RrxData.RrxRoomQuantityCalculationStyle;

                RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                if (resourceManager == null)
                {
                    return;
                }
                int roomCount = roomQuantityCalculationStyle.RoomQuantityDataArray.size();
                for (int i = 0; i < roomCount; i++)
                {
                    RrxRoomQuantityData roomData = roomQuantityCalculationStyle.RoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                    if (roomData == null)
                    {
                        continue;
                    }
                    // Rooms are grouped by level name; the first room seen for a level decides
                    // where the group is inserted, and rooms without a level share one group named
                    // by the resource string.
                    room = roomData.Room;
                    if (room == null)
                    {
                        continue;
                    }
                    // With calculation skipped, rooms reported as deleted stay in the tree;
                    // otherwise only rooms that are not deleted are grouped.
                    if (mbSkipCalculation || RrxRoomManagerBase.instanceBase().isRoomNotDeleted(room))
                    {
                        //Level component 
                        RrxUtil.getLevel(room, ref levelParam);
                        if (levelParam != null)
                        {
                            name = levelParam.Name;
                        }
                        else
                        {
                            name = resourceManager.getString("Level_NonAssociated");
                        }
                        // A room on a level already seen joins that level's array.
                        if (rmMap.find(name))
                        {
                            dataArray = rmMap.getValue(name) as RrxArray;
                        }
                        else
                        {
                            // A new level group is placed before the first existing group whose
                            // level is higher or has no level, so groups stay sorted by ascending
                            // elevation and unassigned rooms stay last. Example: groups at 0.0 and
                            // 6.0 with a new level at 3.0 give index 1.
                            dataArray = new RrxArray(true, false, -1);
                            if (levelParam != null)
                            {
                                index = 0;
                                int levelCount = rmMap.size();
                                for (int k = 0; k < levelCount; k++)
                                {
                                    rmMap.getAt(k, ref comparable, ref arrVal);
                                    RrxArray arr = arrVal as RrxArray;

                                    if( arr != null )
                                    {
                                        RrxRoomQuantityData qData;
                                        // A group's elevation is taken from the level of its first
                                        // room.
                                        qData = arr.getAt(0) as RrxRoomQuantityData;
                                        if( qData != null )
                                        {
                                            RrxUtil.getLevel(qData.Room, ref levelParam2);
                                            // A null level on an existing group also stops the
                                            // scan, so groups with a level are always inserted
                                            // ahead of the unassigned group.
                                            if ((levelParam2 == null) || (levelParam2.Elevation > levelParam.Elevation))
                                            {
                                                break;
                                            }
                                            index++;
                                        }
                                    }
                                }
                                rmMap.addAt(index, name, dataArray);
                            }
                            else
                            {
                                // Rooms without a level always go to the end of the map.
                                rmMap.add(name, dataArray);
                            }
                        }
                        if (dataArray != null)
                        {
                            dataArray.add(roomData);
                        }
                    }
                }
                // Existing virtual nodes are kept and reused when an equal node is found; only
                // nodes not touched again in this pass are removed by removeDeletedNodes, which
                // preserves expansion and selection across rebuilds.
                mTreeRooms.VirtualNodes.markAllForDeletion();
                int mapCount = rmMap.size();
                for (int i = 0; i < mapCount; i++)
                {
                    rmMap.getAt(i, ref comparable, ref arrVal);
                    name = comparable.ToString() ;

                    arrData = arrVal as RrxArray;
                    if (arrData == null)
                    {
                        continue;
                    }

                    // The level node's label uses the level format string. Its tag has level
                    // kFirst and no room data, so it never feeds the grid.
                    node = new RrxUiVirtualTreeNode(0, name, resourceManager.getString("Tree_Level_NameFormat"));
                    node.Data = new RrxUiRoomQuantitiesTreeData(RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFirst, null, RoomSurfaceType.kInvalid);

                    if (mTreeRooms.VirtualNodes.find(node, ref index))
                    {
                        // The freshly built probe node is disposed immediately because the
                        // matching existing node replaces it.
                        using (node as IDisposable) { };                                
                        node = mTreeRooms.VirtualNodes.getAt(index) as RrxUiVirtualTreeNode;
                    }
                    else
                    {
                        mTreeRooms.VirtualNodes.add(node);
                    }
                    int levelRoomCount = arrData.size();
                    for (int j = 0; j < levelRoomCount; j++)
                    {
                        data = arrData.getAt(j) as RrxRoomQuantityData;
                        if (data == null)
                        {
                            continue;
                        }
                        room = data.Room;
                        if (room == null)
                        {
                            continue;
                        }
                        // The label is the room name and number, plus the room state when the room
                        // is not placed or not enclosed, plus the link instance name for linked
                        // rooms. Example: name Kitchen, number 12, not enclosed gives "Kitchen :
                        // 12 (" followed by the state name and ")".
                        RrxParametersManager.instance().getParameter(room, "Name", ref szText);                           
                        string configuration = room.Number; 
                        szRoomNameNumber = string.Format("{0} : {1}", szText, configuration);
                        RoomState eRoomState = RrxRoomManagerBase.instanceBase().getRoomState(room);
                        if (eRoomState == RoomState.kNotPlaced || eRoomState == RoomState.kNotEnclosed)
                        {
                            szRoomNameNumber += (" (" + RrxRoomManagerBase.getRoomStateName(eRoomState) + ")");
                        }
                        if (data.LinkInstance != null)
                        {
                            szLinkInstance = RrxUtil.getFormatedLinkInstanceName(data.LinkInstance);
                            szRoomNameNumber += (" : " + szLinkInstance);
                        }
                        roomNode = new RrxUiVirtualTreeNode(0, szRoomNameNumber);
                        roomNode.Data = new RrxUiRoomQuantitiesTreeData(RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kRoom, data, RoomSurfaceType.kInvalid);
                        if (node.Nodes.find(roomNode, ref index))
                        {
                            using (roomNode as IDisposable)
                            {
                            }
                            roomNode = node.Nodes.getAt(index) as RrxUiVirtualTreeNode;
                        }
                        else
                        {
                            node.Nodes.add(roomNode);
                        }
                        // Iterates the surface types from kWall up to, but not including, enum
                        // value 5, so the loop relies on the RoomSurfaceType ordering; a new type
                        // added after value 4 would not get a tree node.
                        surfaceType = RoomSurfaceType.kWall;
                        do
                        {
                            // Only surface types that the calculation range style marks for
                            // calculation get a node.
                            if (roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(surfaceType))
                            {
                                addSurfaceTypeNode(roomNode, data, surfaceType);
                            }
                            surfaceType++;
                        }
                        while ((int)surfaceType < 5);
                    }
                }
                mTreeRooms.VirtualNodes.removeDeletedNodes();
                if (bReApplyFilter)
                {
                    // The filter is reapplied only on request; setDataToDialog applies its own
                    // filter right after building.
                    mTreeRooms.reapplyFilter(true, false);
                }
                // Asks for the partly applied filter image, which stays at no-filter when no
                // filter is active.
                updateFilterButtonImage(9);
            }
        }

        private void updateRoomTreeNames(RrxUiTreeNodeExtended modifiedNode)
        {
            if (modifiedNode != null)
            {
                _updateRoomTreeNames(modifiedNode.VirtualNode);
                // Image index 8 means the filter was applied from the text box, so the reapply
                // restores that state.
                bool bUseRestore = (mBtnFilterApply.ImageIndex == 8);
                mTreeRooms.reapplyFilter(true, bUseRestore);
            }
        }

        /// <summary>
        /// Recurses over all child nodes so renamed surfaces and faces below the node get their
        /// current descriptions.
        /// </summary>
        private void _updateRoomTreeNames(RrxUiVirtualTreeNode modifiedVirtualNode)
        {
            if (modifiedVirtualNode != null)
            {
                if (modifiedVirtualNode.Nodes != null)
                {
                    int subCount = modifiedVirtualNode.Nodes.size();
                    for (int i = 0; i < subCount; i++)
                    {
                        RrxUiVirtualTreeNode sub = modifiedVirtualNode.Nodes.getAt(i) as RrxUiVirtualTreeNode;
                        if (sub != null) {
                            _updateRoomTreeNames(sub);
                        }
                    }
                }

                // Children are renamed before the node itself. Only element and face nodes take
                // their text from the data; other levels keep theirs.
                RrxUiRoomQuantitiesTreeData data = modifiedVirtualNode.Data as RrxUiRoomQuantitiesTreeData;
                
                if (data != null)
                {
                    if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement)
                    {
                        if (data.SurfaceData != null)
                        {
                            modifiedVirtualNode.Text = data.SurfaceData.Description;
                        }
                    }
                    else if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace)
                    {
                        if (data.FaceData != null)
                        {
                            modifiedVirtualNode.Text = data.FaceData.Description;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reuses an existing surface-type node when an equal one exists; walls, floors and
        /// ceilings also get face nodes, while circumferences and furniture do not.
        /// </summary>
        private RrxUiVirtualTreeNode addSurfaceTypeNode(RrxUiVirtualTreeNode node, RrxRoomQuantityData roomQuantityData, RrxEnums.RoomSurfaceType surfaceType)
        {
            RrxUiVirtualTreeNode surfaceTypeNode;
            if (roomQuantityData == null)
            {
                return null;
            }
            RrxUiVirtualTreeNode elementNode, faceNode;
            int index = 0;
            RrxSurfaceDataArray array;
            string name;
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager == null)
            {
                return null;
            }
            string surfaceStr;
            bool bHasSubs = false;
            // Each type picks its surface array and label format. Walls, floors and ceilings also
            // get face nodes, circumferences use the plain "{0}" format, and other types return
            // null.
            if (surfaceType == RoomSurfaceType.kWall)
            {
                array = roomQuantityData.WallSurfaces;
                surfaceStr = resourceManager.getString("Tree_SurfaceType_NameFormat_Walls");
                bHasSubs = true;
            }
            else if (surfaceType == RoomSurfaceType.kFloor)
            {
                array = roomQuantityData.FloorSurfaces;
                surfaceStr = resourceManager.getString("Tree_SurfaceType_NameFormat_Floors");
                bHasSubs = true;
            }
            else if (surfaceType == RoomSurfaceType.kCeiling)
            {
                surfaceStr = resourceManager.getString("Tree_SurfaceType_NameFormat_Ceilings");
                array = roomQuantityData.SlabSurfaces;
                bHasSubs = true;
            }
            else if (surfaceType == RoomSurfaceType.kRoomCircumference)
            {
                surfaceStr = "{0}";
                array = roomQuantityData.Circumferences;
            }
            else if (surfaceType == RoomSurfaceType.kFurnitureObjects)
            {
                surfaceStr = resourceManager.getString("Tree_SurfaceType_NameFormat_Furniture");
                array = roomQuantityData.FurnishingObjects;
            }
            else
            {
                return null;
            }
            if (array == null)
            {
                return null;
            }
            RrxFaceDataArray faceArray;
            string surfaceTypStr = RrxUiConvertRmq.roomSurfaceTypeToString(surfaceType); 
            surfaceTypeNode = new RrxUiVirtualTreeNode(0, surfaceTypStr, surfaceStr);
            surfaceTypeNode.Data = new RrxUiRoomQuantitiesTreeData(RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType, roomQuantityData, surfaceType);
            // An existing equal node is reused and the probe is disposed, as for level and room
            // nodes.
            if (node.Nodes.find(surfaceTypeNode, ref index))
            {
                using (surfaceTypeNode as IDisposable) { };
                surfaceTypeNode = node.Nodes.getAt(index) as RrxUiVirtualTreeNode;
            }
            else
            {
                node.Nodes.add(surfaceTypeNode);
            }
            if (surfaceTypeNode == null)
            {
                return null;
            }
            int surfaceCount = array.size();
            for (int i = 0; i < surfaceCount; i++)
            {
                RrxSurfaceData surfaceData;
                surfaceData = array.getAt(i) as RrxSurfaceData;
                if (surfaceData == null)
                {
                    continue;
                }
                // Element nodes are labelled by the surface description, which renames in the tree
                // also change.
                name = surfaceData.Description;
                elementNode = new RrxUiVirtualTreeNode(0, name);
                elementNode.Data = new RrxUiRoomQuantitiesTreeData(RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement, roomQuantityData, surfaceData, surfaceType);
                if (surfaceTypeNode.Nodes.find(elementNode, ref index))
                {
                    using (elementNode as IDisposable)
                    {
                    }
                    elementNode = surfaceTypeNode.Nodes.getAt(index) as RrxUiVirtualTreeNode;
                }
                else
                {
                    surfaceTypeNode.Nodes.add(elementNode);
                }
                if (elementNode == null)
                {
                    continue;
                }
                // Ignored items get node type 1, which the hide-ignored filter (filter 1) uses to
                // hide them.
                if (surfaceData.Ignore)
                {
                    elementNode.NodeType = 1;
                    elementNode.DisplayType = RrxUiVirtualTreeNode.NodeDisplayType.kIgnored;
                }
                else
                {
                    elementNode.NodeType = 0;
                    elementNode.DisplayType = RrxUiVirtualTreeNode.NodeDisplayType.kNormal;
                }
                // Only walls, floors and ceilings add face nodes, each labelled by its face
                // description.
                if (bHasSubs)
                {
                    faceArray = surfaceData.FaceArray;
                    if (faceArray != null)
                    {
                        int faceCount = faceArray.size();
                        for (int j = 0; j < faceCount; j++)
                        {
                            RrxFaceData faceData;
                            faceData = faceArray.getAt(j) as RrxFaceData;
                            if (faceData != null)
                            {
                                name = faceData.Description;
                                faceNode = new RrxUiVirtualTreeNode(0, name);
                                faceNode.Data = new RrxUiRoomQuantitiesTreeData(RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace, roomQuantityData, surfaceData, faceData, surfaceType);
                                if (elementNode.Nodes.find(faceNode, ref index))
                                {
                                    using (faceNode as IDisposable)
                                    {
                                    }
                                    faceNode = elementNode.Nodes.getAt(index) as RrxUiVirtualTreeNode;
                                }
                                else
                                {
                                    elementNode.Nodes.add(faceNode);
                                }
                                if (faceNode != null)
                                {
                                    if (faceData.Ignore)
                                    {
                                        faceNode.NodeType = 1;
                                        faceNode.DisplayType = RrxUiVirtualTreeNode.NodeDisplayType.kIgnored;
                                    }
                                    else
                                    {
                                        faceNode.NodeType = 0;
                                        faceNode.DisplayType = RrxUiVirtualTreeNode.NodeDisplayType.kNormal;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return surfaceTypeNode;
        }

        private void updateFilterButtonImage(int imageIndex)
        {
            int index = imageIndex;
            // Image index 9 marks a filter that is partly applied and 7 marks no filter; a request
            // for 9 while no filter is active leaves the button at 7, so an edit without an active
            // filter does not mark the tree as filtered.
            if (imageIndex == 9 && mBtnFilterApply.ImageIndex == 7)
            {
                index = 7;
            }
            // Example: a rename while no filter is active asks for 9, keeps 7, and leaves reset
            // disabled.
            mBtnFilterApply.ImageIndex = index;
            // Reset is enabled whenever any filter state other than "no filter" is shown.
            mBtnFilterReset.Enabled = (index != 7);
        }

        /// <summary>
        /// Highlight is possible when at least one selected node yields data; doubles are included
        /// so nodes under a selected parent also count.
        /// </summary>
        private bool canHighlight()
        {
            if (mTreeRooms == null || mTreeRooms.SelectedNodes == null || mTreeRooms.SelectedNodes.size() <= 0)
            {
                return false;
            }
            using (RrxArray dataArray = new RrxArray())
            {
                int nodeCount = mTreeRooms.SelectedNodes.size();
                for (int i = 0; i < nodeCount; i++)
                {
                    RrxUiTreeNodeExtended node = mTreeRooms.SelectedNodes.getAt(i) as RrxUiTreeNodeExtended;
                    if (node != null)
                    {
                        // dataArray collects across nodes, so the first node that adds anything
                        // ends the search with true.
                        getSurfaceAndFaceArrayForTreeItem(node, true, dataArray);
                        if (dataArray.size() > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Selecting the first root node triggers AfterSelect, which refills the grid; an empty
        /// tree shows the "no data" message instead.
        /// </summary>
        private void updateTreeSelection()
        {
            if (mTreeRooms.Nodes != null && mTreeRooms.Nodes.Count > 0)
            {
                // Setting SelectedNode raises AfterSelect, which rebuilds the grid and the preview
                // for that node.
                mTreeRooms.SelectedNode = mTreeRooms.Nodes[0];
            }
            else
            {
                RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                mGrdQuatities.clear(true);
                mGrdQuatities.MessageWhenEmpty = resourceManager.getString("Info_QuantityDataNotAvailable");
                mGrdQuatities.Invalidate();
            }
        }

        /// <summary>
        /// Returns null when the surface type has no default data, which also happens for level and
        /// room nodes because their surface type is kNone.
        /// </summary>
        private RrxArray getCurrentDataForGrid([MarshalAs(UnmanagedType.U1)] bool bAlwaysSurfaceArray)
        {
            RrxArray dataArray = null;
            RrxIDataProperties defaultData = null;
            // bAlwaysSurfaceArray gives the room's own surface array of the current type, which
            // getDlgData changes in place. Element and face levels get a new array holding one
            // item.
            if (bAlwaysSurfaceArray || mCurrentData.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType)
            {
                // This branch reads RoomQuantityData without a null check, so it requires a room
                // to be set.
                dataArray = mCurrentData.RoomQuantityData.get_SurfaceDataArray(mCurrentData.SurfaceType);
            }
            else if (mCurrentData.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement)
            {
                if (mCurrentData.SurfaceData != null)
                {
                    dataArray = new RrxArray();
                    dataArray.add(mCurrentData.SurfaceData);
                }
            }
            else if (mCurrentData.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace && mCurrentData.FaceData != null)
            {
                dataArray = new RrxArray();
                dataArray.add(mCurrentData.FaceData);
            }
            if (mCurrentData.SurfaceType == RoomSurfaceType.kWall)
            {
                defaultData = RrxWallFaceData.mDefaultData;
            }
            else if (mCurrentData.SurfaceType == RoomSurfaceType.kFloor)
            {
                defaultData = RrxFloorFaceData.mDefaultData;
            }
            else if (mCurrentData.SurfaceType == RoomSurfaceType.kCeiling)
            {
                defaultData = RrxSlabFaceData.mDefaultData;
            }
            else if (mCurrentData.SurfaceType == RoomSurfaceType.kFurnitureObjects)
            {
                defaultData = RrxFurnishingObjectData.mDefaultData;
            }
            else if (mCurrentData.SurfaceType == RoomSurfaceType.kRoomCircumference)
            {
                defaultData = RrxRoomCircumferenceData.mDefaultData;
            }
            if (dataArray == null || defaultData == null)
            {
                return null;
            }
            // The default data is only set when the array has none, so an existing default is
            // kept.
            if (dataArray.DefaultData == null)
            {
                dataArray.DefaultData = defaultData;
            }
            return dataArray;
        }

        private void updateControlStates()
        {
            if (mTreeRooms.SelectedNodes == null)
            {
                return;
            }
            // Every action starts enabled except expanding and collapsing the selected nodes,
            // which the node scan below turns on.
            bool bExpandTree = true;
            bool bCollapseTree = true;
            bool bHighlight = true;
            bool bAddFace = true;
            bool bAddElement = true;
            bool bIgnore = true;
            bool bUnignore = true;
            bool bRename = true;
            bool bCopyText = true;
            bool bExpand = false;
            bool bCollapse = false;
            // An empty tree disables every tree action, including expand and collapse of the whole
            // tree.
            if (mTreeRooms.Nodes != null && mTreeRooms.Nodes.Count <= 0)
            {
                bCollapse = false;
                bExpand = false;
                bCopyText = false;
                bRename = false;
                bUnignore = false;
                bIgnore = false;
                bAddElement = false;
                bAddFace = false;
                bHighlight = false;
                bCollapseTree = false;
                bExpandTree = false;
            }
            else
            {
                // Editing actions need an updated calculation style; highlight and navigation
                // remain available.
                if (!RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated)
                {
                    bRename = false;
                    bUnignore = false;
                    bIgnore = false;
                    bAddElement = false;
                    bAddFace = false;
                }
                if (mTreeRooms.SelectedNodes.size() > 1)
                {
                    bCopyText = false;
                    bRename = false;
                }
                if (mTreeRooms.SelectedNodes.size() <= 0)
                {
                    bCollapse = false;
                    bExpand = false;
                    bCopyText = false;
                    bRename = false;
                    bUnignore = false;
                    bIgnore = false;
                    bAddElement = false;
                    bAddFace = false;
                    bHighlight = false;
                }
                else
                {
                    // kInvalid means no surface node has been seen yet, so the first surface type
                    // cannot conflict.
                    RoomSurfaceType lastSurfaceType = RoomSurfaceType.kInvalid;
                    int nodeCount = mTreeRooms.SelectedNodes.size();
                    for (int i = 0; i < nodeCount; i++)
                    {
                        TreeNode node = mTreeRooms.SelectedNodes.getAt(i) as TreeNode;
                        if (node == null)
                        {
                            continue;
                        }
                        RrxUiRoomQuantitiesTreeData data = node.Tag as RrxUiRoomQuantitiesTreeData;
                        if (data == null)
                        {
                            continue;
                        }
                        // Any expanded selected node allows collapse, and any collapsed selected
                        // node with children allows expand.
                        if (node.IsExpanded)
                        {
                            bCollapse = true;
                        }
                        if (!node.IsExpanded && node.Nodes != null && node.Nodes.Count > 0)
                        {
                            bExpand = true;
                        }
                        // Level nodes support only expand and collapse.
                        if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFirst)
                        {
                            bUnignore = false;
                            bIgnore = false;
                            bAddElement = false;
                            bAddFace = false;
                            bHighlight = false;
                            bRename = false;
                        }
                        else
                        {
                            if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kRoom)
                            {
                                bAddElement = false;
                                bAddFace = false;
                                bRename = false;
                            }
                            else if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType || data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement || data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace)
                            {
                                if (data.SurfaceType == RoomSurfaceType.kRoomCircumference || data.SurfaceType == RoomSurfaceType.kFurnitureObjects)
                                {
                                    bAddFace = false;
                                }
                                if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType)
                                {
                                    bRename = false;
                                }
                                // Selected nodes of mixed surface types cannot be edited together,
                                // so add and ignore actions are turned off.
                                if (data.SurfaceType != lastSurfaceType && lastSurfaceType != RoomSurfaceType.kInvalid)
                                {
                                    bUnignore = false;
                                    bIgnore = false;
                                    bAddElement = false;
                                    bAddFace = false;
                                }
                                lastSurfaceType = data.SurfaceType;
                                if (bRename)
                                {
                                    if ((data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement && data.SurfaceData != null && data.SurfaceData.Ignore) ||
                                        (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace && data.FaceData != null && data.FaceData.Ignore))
                                    {
                                        bRename = false;
                                    }
                                }
                            }
                            // While any editing flag remains true the loop continues to all nodes,
                            // so later nodes can still turn flags off; it stops early only when
                            // nothing is left to disable and expand and collapse are both known.
                            if (bHighlight || bAddFace || bAddElement || bIgnore || bUnignore)
                            {
                                continue;
                            }
                        }
                        if (bExpand && bCollapse)
                        {
                            break;
                        }
                    }
                }
            }
            // The results go to the context menu items and the matching buttons. Expanding and
            // collapsing the whole tree depend only on whether the tree is empty.
            mnuTreeHighlight.Enabled = bHighlight;
            mnuTreeExpand.Enabled = bExpand;
            mnuTreeCollapse.Enabled = bCollapse;
            mnuTreeAddFace.Enabled = bAddFace;
            mnuTreeAddElement.Enabled = bAddElement;
            mnuTreeIgnore.Enabled = bIgnore;
            mnuTreeUnignore.Enabled = bUnignore;
            mnuCopyTextToFilter.Enabled = bCopyText;
            mBtnHighlightTreeItem.Enabled = bHighlight;
            mBtnRenameTreeItem.Enabled = bRename;
            mBtnAddFaces.Enabled = bAddFace;
            mBtnAddQuantities.Enabled = bAddElement;
            mBtnUnignore.Enabled = bUnignore;
            mBtnIgnore.Enabled = bIgnore;
            mBtnExpandTree.Enabled = bExpandTree;
            mBtnCollapseTree.Enabled = bCollapseTree;
        }

        /// <summary>
        /// Grid state is saved and grid edits are written back first, because updateData rebuilds
        /// the grid from the changed data.
        /// </summary>
        private void setIgnoreFlagForTreeSelection([MarshalAs(UnmanagedType.U1)] bool bIgnored)
        {
            RrxDataGridViewState poGridState = getGrdState(mCurrentData.SurfaceType);
            if (poGridState != null)
            {
                mGrdQuatities.getDataGridViewState(ref poGridState);
            }
            // saveGridState pairs with restoreGridState at the end, so the grid's own state
            // survives the rebuild.
            mGrdQuatities.saveGridState();
            // Pending grid edits are written into the data before the flags change.
            getDlgData();
            int nodeCount = mTreeRooms.SelectedNodes.size();
            for (int i = 0; i < nodeCount; i++)
            {
                TreeNode node = mTreeRooms.SelectedNodes.getAt(i) as TreeNode;
                if (node == null)
                {
                    continue;
                }
                RrxUiRoomQuantitiesTreeData data = node.Tag as RrxUiRoomQuantitiesTreeData;
                if (data == null)
                {
                    continue;
                }
                // A level node in the selection stops the whole operation; any nodes already
                // processed keep their new flag but the tree and grid are not refreshed.
                if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFirst)
                {
                    return;
                }
                if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kRoom)
                {
                    // Rooms and surface types go through the calculation manager. A single element
                    // is wrapped in a temporary array for the same call.
                    RrxRoomQuantityCalculationManager.instance().setIgnoreFlag(data.RoomQuantityData, bIgnored);
                }
                else if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kSurfaceType)
                {
                    RrxRoomQuantityCalculationManager.instance().setIgnoreFlag(data.RoomQuantityData.get_SurfaceDataArray(data.SurfaceType), bIgnored);
                }
                else if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement)
                {
                    using (RrxSurfaceDataArray surfaceArray = new RrxSurfaceDataArray())
                    {
                        surfaceArray.add(data.SurfaceData);
                        RrxRoomQuantityCalculationManager.instance().setIgnoreFlag(surfaceArray, bIgnored);
                    }
                }
                else if (data.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace && data.FaceData != null && !data.SurfaceData.Ignore)
                {
                    // A face changes only when its surface is not ignored, and its kIgnore
                    // modified field is marked.
                    data.FaceData.Ignore = bIgnored;
                    data.FaceData[RoomSurfaceModifiedFields.kIgnore] = true;
                }
            }
            // The tree is rebuilt with its filter, then the grid with getDialogData false, since
            // the edits were already written back above.
            updateRoomTree(true);
            updateData(true, false, false);
            mTreeRooms.Invalidate();
            mGrdQuatities.restoreGridState();
            bNothingChanged = false;
        }

        /// <summary>
        /// The old preview control is disposed before a new one is built for the current view; a
        /// call made from Shown only commits instead of highlighting.
        /// </summary>
        private void resetPreviewControl([MarshalAs(UnmanagedType.U1)] bool bFromOnShown)
        {
            Autodesk.Revit.UI.PreviewControl control = mCtrlPreview.Child as Autodesk.Revit.UI.PreviewControl;
            if (control != null)
            {
                // The previous preview control is disposed before a new one replaces it in the
                // host.
                control.Dispose();
            }
            View view = getSelectedView();
            if (view != null)
            {
                // The new control shows the selected view, which is the duplicate when one exists.
                mCtrlPreview.Child = new Autodesk.Revit.UI.PreviewControl(RrxContext.currentContext().document(), view.Id);
                if (shouldHighlightBeDone() && !bFromOnShown)
                {
                    updateHighlightOnPreviewControl(true, false);
                }
                else
                {
                    RrxUtil.transactionComitAndNew("PreviewControl update");
                }
            }
        }

        /// <summary>
        /// Collects the highlighted elements visible in the view, adds the hatch instance in hatch
        /// mode, and zooms the preview to them.
        /// </summary>
        private void zoomToFitInPreviewControl()
        {
            if (mbDynamicPreviewActive && mChkAutoZoomToFit.Checked)
            {
                using (ElementArray outArray = new ElementArray())
                {
                    bool bHasData = false;
                    View activeView = getSelectedView();
                    if (activeView == null)
                    {
                        return;
                    }
                    ICollection<ElementId> viewElements = null;
                    if (mHighlightContext.CheckViewVisibility)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document(), activeView.Id);
                        if (collector == null)
                        {
                            return;
                        }
                        viewElements = collector.ToElementIds();
                        if (viewElements == null)
                        {
                            return;
                        }
                    }
                    int nSelectionDataCount = mHighlightContext.SelectionData.Count;
                    for (int i = 0; i < nSelectionDataCount; i++)
                    {
                        RrxSelectionData selectionData = mHighlightContext.SelectionData[i];
                        if (selectionData == null)
                        {
                            continue;
                        }
                        // Selections with elements contribute those visible in the view.
                        // Selections with only other data just note that something was
                        // highlighted.
                        if (selectionData.ElementIds.Count > 0)
                        {
                            foreach (Element element in selectionData.ElementIds)
                            {
                                if (element != null && (!mHighlightContext.CheckViewVisibility || viewElements.Contains(element.Id)))
                                {
                                    outArray.Append(element);
                                }
                            }
                            continue;
                        }
                        if (selectionData.Data != null && selectionData.Data.Count > 0)
                        {
                            bHasData = true;
                        }
                    }
                    if (bHasData || outArray.Size > 0)
                    {
                        // In fill mode, the hatch instance is added when something was highlighted
                        // and it is visible, so the zoom also covers the hatch.
                        if (mHighlightContext.HighlightMode == HighlightMode.kFill && RrxAlgorithmHighlight.mHatchInstance != null && (!mHighlightContext.CheckViewVisibility || viewElements.Contains(RrxAlgorithmHighlight.mHatchInstance.Id)))
                        {
                            outArray.Append(RrxAlgorithmHighlight.mHatchInstance);
                        }
                    }
                    if (outArray.Size > 0)
                    {
                        RrxPrompt.showElements(outArray);
                    }
                }
            }
        }

        private View getSelectedRealView()
        {
            // A null view entry at the selected index means the document's active view is used.
            RrxViewData viewData = mViews[mCmbUseView.SelectedIndex];
            View view = RrxContext.currentContext().uiDocument().ActiveView;
            if (viewData != null)
            {
                // The stored view is looked up by unique id and cast with as, so a missing
                // element, or one that is not a view, gives null.
                view = RrxElementId.getElement(viewData.uniqueId) as View;
            }
            return view;
        }

        /// <summary>
        /// A highlight is skipped only when the same tree node was already previewed and the
        /// preview is current.
        /// </summary>
        private bool shouldHighlightBeDone()
        {
            if (mTreeRooms.SelectedNode != null && lastPreviewNode != null && mTreeRooms.SelectedNode == lastPreviewNode && mbPreviewUpdated)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the controls, applies the localized resources, names the sixteen image list keys
        /// whose indices the filter button uses (7, 8 and 9 for the filter images), and wires the
        /// event handlers. Layout is suspended during setup and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {

            components = new Container();

            ComponentResourceManager resources = new ComponentResourceManager(typeof(RrxUiRoomQuantities));
            mGrpCalcQnt = new GroupBox();
            mBtnQuantitiesHighlight = new Button();
            mImgLst16x16 = new System.Windows.Forms.ImageList(this.components);
            mBtnDelRow = new Button();
            mBtnDelMatOverride = new Button();
            mBtnExpandAll = new Button();
            mBtnCollapseAll = new Button();
            mGrdQuatities = new RrxUiPropertyTreeGridView();
            mGrpOptions = new RrxUiExpandableGroupBox();
            mLblOptionsHighlightFilter = new Label();
            mLblOptionsHighlightMode = new Label();
            lblTrackMore = new Label(); 
            mLblOptionsDisplayStyle = new Label();
            mLblOptionsIsolate = new Label();
            lblTrackLess = new Label();
            mCmbHighlightMode = new RrxUiComboBoxExtended();
            mCmbHighlightFilter = new RrxUiComboBoxExtended();
            mLblOptionsUseView = new Label();
            mCmbViewDisplayStyle = new RrxUiComboBoxExtended();
            mCmbIsolateMethod = new RrxUiComboBoxExtended();
            mCmbUseView = new RrxUiComboBoxExtended();
            mLblHighlightDetails = new Label();
            mTrack = new TrackBar();
            mChkHideIgnoredItems = new CheckBox();
            mBtnAddFaces = new Button();
            mBtnAddQuantities = new Button();
            mLblWallHeightReduction = new Label();
            mTxtWallHeightReduction = new TextBox();
            mBtnOK = new System.Windows.Forms.Button();
            mBtnHelp = new System.Windows.Forms.Button();
            mBtnCancel = new System.Windows.Forms.Button();
            mLblTotalValue = new System.Windows.Forms.Label(); 
            mTipImageButtons = new System.Windows.Forms.ToolTip(this.components);
            mBtnExpandTree = new System.Windows.Forms.Button();
            mBtnCollapseTree = new System.Windows.Forms.Button();
            mBtnFilterApply = new System.Windows.Forms.Button();
            mBtnFilterReset = new System.Windows.Forms.Button();
            mBtnFilterCopyTreeItem = new System.Windows.Forms.Button();
            mBtnHighlightTreeItem = new System.Windows.Forms.Button();
            mBtnIgnore = new System.Windows.Forms.Button();
            mBtnUnignore = new System.Windows.Forms.Button();
            mBtnRenameTreeItem = new System.Windows.Forms.Button();
            mBtnSeparator = new System.Windows.Forms.Button();
            mGrpTree = new GroupBox();
            mCmbTreeFilter = new RrxUiComboBoxExtended();
            mLblTreeFilter = new Label();
            mTreeRooms = new RrxUiTreeViewExtended();
            mMnuTreeContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            mnuTreeHighlight = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            mnuTreeExpand = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeCollapse = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            mnuTreeAddElement = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeAddFace = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeIgnore = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeUnignore = new System.Windows.Forms.ToolStripMenuItem();
            mnuTreeSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            mnuCopyTextToFilter = new System.Windows.Forms.ToolStripMenuItem();
            mEdtFilter = new System.Windows.Forms.TextBox();
            mBtnExpandCollapse = new Button();
            mSplitter = new SplitContainer();
            mTablayoutTree = new TableLayoutPanel();
            mGrpEdit = new Jalranix.RrxUi.RrxUiExpandableGroupBox();
            mTabCtrl = new TabControl();
            mTabPreview = new TabPage();
            mChkAutoZoomToFit = new CheckBox();
            mBtnResetPreview = new Button();
            mChkDynamicPreview = new CheckBox();
            mCtrlPreview = new System.Windows.Forms.Integration.ElementHost();
            mTabDetails = new TabPage();
            mGrpCalcQnt.SuspendLayout();
            (mGrdQuatities as ISupportInitialize).BeginInit();
            mGrpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mTrack)).BeginInit();
            mGrpTree.SuspendLayout();
            this.mMnuTreeContext.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mSplitter)).BeginInit();
            mSplitter.Panel1.SuspendLayout();
            mSplitter.Panel2.SuspendLayout();
            this.mSplitter.SuspendLayout();
            this.mTablayoutTree.SuspendLayout();
            this.mGrpEdit.SuspendLayout();
            mTabCtrl.SuspendLayout();
            mTabPreview.SuspendLayout();
            mTabDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // mGrpCalcQnt
            // 
            resources.ApplyResources(this.mGrpCalcQnt, "mGrpCalcQnt");
            this.mGrpCalcQnt.Controls.Add(this.mBtnQuantitiesHighlight);
            this.mGrpCalcQnt.Controls.Add(this.mBtnDelRow);
            this.mGrpCalcQnt.Controls.Add(this.mBtnDelMatOverride);
            this.mGrpCalcQnt.Controls.Add(this.mBtnExpandAll);
            this.mGrpCalcQnt.Controls.Add(this.mBtnCollapseAll);
            this.mGrpCalcQnt.Controls.Add(this.mGrdQuatities);
            this.mGrpCalcQnt.Name = "mGrpCalcQnt";
            this.mGrpCalcQnt.TabStop = false;
            // 
            // mBtnQuantitiesHighlight
            // 
            this.mBtnQuantitiesHighlight.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.mBtnQuantitiesHighlight.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnQuantitiesHighlight, "mBtnQuantitiesHighlight");
            this.mBtnQuantitiesHighlight.ImageList = this.mImgLst16x16;
            this.mBtnQuantitiesHighlight.Name = "mBtnQuantitiesHighlight";
            this.mBtnQuantitiesHighlight.TabStop = false;
            this.mTipImageButtons.SetToolTip(this.mBtnQuantitiesHighlight, resources.GetString("mBtnQuantitiesHighlight.ToolTip"));
            this.mBtnQuantitiesHighlight.UseVisualStyleBackColor = false;
            this.mBtnQuantitiesHighlight.Click += new System.EventHandler(this.mBtnQuantitiesHighlight_Click);
            // 
            // mImgLst16x16
            // 
            this.mImgLst16x16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImgLst16x16.ImageStream")));
            this.mImgLst16x16.TransparentColor = System.Drawing.Color.Transparent;
            this.mImgLst16x16.Images.SetKeyName(0, "highlight");
            this.mImgLst16x16.Images.SetKeyName(1, "expand");
            this.mImgLst16x16.Images.SetKeyName(2, "collapse");
            this.mImgLst16x16.Images.SetKeyName(3, "item_new");
            this.mImgLst16x16.Images.SetKeyName(4, "item_del");
            this.mImgLst16x16.Images.SetKeyName(5, "item_deloverride");
            this.mImgLst16x16.Images.SetKeyName(6, "item_rename");
            this.mImgLst16x16.Images.SetKeyName(7, "filter");
            this.mImgLst16x16.Images.SetKeyName(8, "filter_on");
            this.mImgLst16x16.Images.SetKeyName(9, "filter_partial");
            this.mImgLst16x16.Images.SetKeyName(10, "filter_reset");
            this.mImgLst16x16.Images.SetKeyName(11, "item_filter_copy_name");
            this.mImgLst16x16.Images.SetKeyName(12, "select_face");
            this.mImgLst16x16.Images.SetKeyName(13, "select_element");
            this.mImgLst16x16.Images.SetKeyName(14, "face_minus");
            this.mImgLst16x16.Images.SetKeyName(15, "face_plus");
            // 
            // mBtnDelRow
            // 
            resources.ApplyResources(this.mBtnDelRow, "mBtnDelRow");
            this.mBtnDelRow.FlatAppearance.BorderSize = 0;
            this.mBtnDelRow.ImageList = this.mImgLst16x16;
            this.mBtnDelRow.Name = "mBtnDelRow";
            this.mTipImageButtons.SetToolTip(this.mBtnDelRow, resources.GetString("mBtnDelRow.ToolTip"));
            this.mBtnDelRow.UseVisualStyleBackColor = true;
            this.mBtnDelRow.Click += new System.EventHandler(this.mBtnDelRow_Click);
            // 
            // mBtnDelMatOverride
            // 
            resources.ApplyResources(this.mBtnDelMatOverride, "mBtnDelMatOverride");
            this.mBtnDelMatOverride.FlatAppearance.BorderSize = 0;
            this.mBtnDelMatOverride.ImageList = this.mImgLst16x16;
            this.mBtnDelMatOverride.Name = "mBtnDelMatOverride";
            this.mTipImageButtons.SetToolTip(this.mBtnDelMatOverride, resources.GetString("mBtnDelMatOverride.ToolTip"));
            this.mBtnDelMatOverride.UseVisualStyleBackColor = true;
            this.mBtnDelMatOverride.Click += new System.EventHandler(this.mBtnDelMatOverride_Click);
            // 
            // mBtnExpandAll
            // 
            this.mBtnExpandAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnExpandAll, "mBtnExpandAll");
            this.mBtnExpandAll.ImageList = this.mImgLst16x16;
            this.mBtnExpandAll.Name = "mBtnExpandAll";
            this.mTipImageButtons.SetToolTip(this.mBtnExpandAll, resources.GetString("mBtnExpandAll.ToolTip"));
            this.mBtnExpandAll.UseVisualStyleBackColor = true;
            this.mBtnExpandAll.Click += new EventHandler(this.mBtnExpandeAll_Click);
            // 
            // mBtnCollapseAll
            // 
            this.mBtnCollapseAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnCollapseAll, "mBtnCollapseAll");
            this.mBtnCollapseAll.ImageList = this.mImgLst16x16;
            this.mBtnCollapseAll.Name = "mBtnCollapseAll";
            this.mTipImageButtons.SetToolTip(this.mBtnCollapseAll, resources.GetString("mBtnCollapseAll.ToolTip"));
            this.mBtnCollapseAll.UseVisualStyleBackColor = true;
            this.mBtnCollapseAll.Click += new EventHandler(this.mBtnCollapseAll_Click);
            // 
            // mGrdQuatities
            // 
            this.mGrdQuatities.AllowUserToAddRows = false;
            this.mGrdQuatities.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mGrdQuatities, "mGrdQuatities");
            this.mGrdQuatities.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mGrdQuatities.BorderStyle = BorderStyle.Fixed3D;
            this.mGrdQuatities.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.mGrdQuatities.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            mGrdQuatities.DefaultColWidths = "";
            this.mGrdQuatities.EnableHeadersVisualStyles = false;
            this.mGrdQuatities.FirstRowDataId = null ;
            this.mGrdQuatities.HeaderAlignment = DataGridViewContentAlignment.MiddleLeft;
            this.mGrdQuatities.HideRowHeader = false;
            mGrdQuatities.MessageWhenEmpty = "";
            this.mGrdQuatities.Name = "mGrdQuatities";
            this.mGrdQuatities.RowHeightAdjustment = 0;
            this.mGrdQuatities.ShowChangedCells = false;
            this.mGrdQuatities.ShowMessageWhenEmpty = false;
            this.mGrdQuatities.TreeViewExtended = null;
            this.mGrdQuatities.TreeViewExtendedRootNode = null;
            // 
            // mGrpOptions
            // 
            resources.ApplyResources(this.mGrpOptions, "mGrpOptions");
            this.mGrpOptions.Collapsed = false;
            this.mGrpOptions.Controls.Add(this.mLblOptionsHighlightFilter);
            this.mGrpOptions.Controls.Add(this.mLblOptionsHighlightMode);
            this.mGrpOptions.Controls.Add(this.lblTrackMore);
            this.mGrpOptions.Controls.Add(this.mLblOptionsDisplayStyle);
            this.mGrpOptions.Controls.Add(this.mLblOptionsIsolate);
            this.mGrpOptions.Controls.Add(this.lblTrackLess);
            this.mGrpOptions.Controls.Add(this.mCmbHighlightMode);
            this.mGrpOptions.Controls.Add(this.mCmbHighlightFilter);
            this.mGrpOptions.Controls.Add(this.mLblOptionsUseView);
            this.mGrpOptions.Controls.Add(this.mCmbViewDisplayStyle);
            this.mGrpOptions.Controls.Add(this.mCmbIsolateMethod);
            this.mGrpOptions.Controls.Add(this.mCmbUseView);
            this.mGrpOptions.Controls.Add(this.mLblHighlightDetails);
            this.mGrpOptions.Controls.Add(this.mTrack);
            this.mGrpOptions.Name = "mGrpOptions";
            this.mGrpOptions.TabStop = false;
            // 
            // mLblOptionsHighlightFilter
            // 
            resources.ApplyResources(this.mLblOptionsHighlightFilter, "mLblOptionsHighlightFilter");
            this.mLblOptionsHighlightFilter.Name = "mLblOptionsHighlightFilter";
            // 
            // mLblOptionsHighlightMode
            // 
            resources.ApplyResources(this.mLblOptionsHighlightMode, "mLblOptionsHighlightMode");
            this.mLblOptionsHighlightMode.Name = "mLblOptionsHighlightMode";
            // 
            // lblTrackMore
            // 
            resources.ApplyResources(this.lblTrackMore, "lblTrackMore");
            this.lblTrackMore.Name = "lblTrackMore";
            // 
            //  mLblOptionsDisplayStyle
            // 
            resources.ApplyResources(this.mLblOptionsDisplayStyle, "mLblOptionsDisplayStyle");
            this.mLblOptionsDisplayStyle.Name = "mLblOptionsDisplayStyle";
            // 
            // mLblOptionsIsolate
            // 
            resources.ApplyResources(this.mLblOptionsIsolate, "mLblOptionsIsolate");
            this.mLblOptionsIsolate.Name = "mLblOptionsIsolate";
            // 
            // lblTrackLess
            // 
            resources.ApplyResources(this.lblTrackLess, "lblTrackLess");
            this.lblTrackLess.Name = "lblTrackLess";
            // 
            // mCmbHighlightMode
            // 
            resources.ApplyResources(this.mCmbHighlightMode, "mCmbHighlightMode");
            this.mCmbHighlightMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mCmbHighlightMode.FormattingEnabled = true;
            this.mCmbHighlightMode.ImgList = null;
            this.mCmbHighlightMode.Name = "mCmbHighlightMode";
            this.mCmbHighlightMode.OwnerDraw = false;
            this.mCmbHighlightMode.SelectedIndexChanged += new System.EventHandler(this.mCmbHighlightMode_SelectedIndexChanged);
            // 
            // mCmbHighlightFilter
            // 
            resources.ApplyResources(this.mCmbHighlightFilter, "mCmbHighlightFilter");
            this.mCmbHighlightFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mCmbHighlightFilter.FormattingEnabled = true;
            this.mCmbHighlightFilter.ImgList = null;
            this.mCmbHighlightFilter.Name = "mCmbHighlightFilter";
            this.mCmbHighlightFilter.OwnerDraw = false;
            this.mCmbHighlightFilter.SelectedIndexChanged += new System.EventHandler(this.mCmbHighlightFilter_SelectedIndexChanged);
            // 
            // mLblOptionsUseView
            // 
            resources.ApplyResources(this.mLblOptionsUseView, "mLblOptionsUseView");
            this.mLblOptionsUseView.Name = "mLblOptionsUseView";
            // 
            // mCmbViewDisplayStyle
            // 
            resources.ApplyResources(this.mCmbViewDisplayStyle, "mCmbViewDisplayStyle");
            this.mCmbViewDisplayStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mCmbViewDisplayStyle.FormattingEnabled = true;
            this.mCmbViewDisplayStyle.ImgList = null;
            this.mCmbViewDisplayStyle.Name = "mCmbViewDisplayStyle";
            this.mCmbViewDisplayStyle.OwnerDraw = false;
            this.mCmbViewDisplayStyle.SelectedIndexChanged += new System.EventHandler(this.mCmbViewDisplayStyle_SelectedIndexChanged);
            // 
            // mCmbIsolateMethod
            // 
            resources.ApplyResources(this.mCmbIsolateMethod, "mCmbIsolateMethod");
            this.mCmbIsolateMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mCmbIsolateMethod.FormattingEnabled = true;
            this.mCmbIsolateMethod.ImgList = null;
            this.mCmbIsolateMethod.Name = "mCmbIsolateMethod";
            this.mCmbIsolateMethod.OwnerDraw = false;
            this.mCmbIsolateMethod.SelectedIndexChanged += new System.EventHandler(this.mCmbIsolateMethod_SelectedIndexChanged);
            // 
            // mCmbUseView
            // 
            resources.ApplyResources(this.mCmbUseView, "mCmbUseView");
            this.mCmbUseView.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mCmbUseView.FormattingEnabled = true;
            this.mCmbUseView.ImgList = null;
            this.mCmbUseView.Name = "mCmbUseView";
            this.mCmbUseView.OwnerDraw = false;
            this.mCmbUseView.SelectedIndexChanged += new System.EventHandler(this.mCmbUseView_SelectedIndexChanged);
            // 
            // mLblHighlightDetails
            // 
            resources.ApplyResources(this.mLblHighlightDetails, "mLblHighlightDetails");
            this.mLblHighlightDetails.Name = "mLblHighlightDetails";
            // 
            // mTrack
            // 
            resources.ApplyResources(this.mTrack, "mTrack");
            this.mTrack.LargeChange = 1;
            this.mTrack.Name = "mTrack";
            this.mTrack.Scroll += new EventHandler(this.mTrack_Scroll);
            this.mTrack.MouseUp += new MouseEventHandler(this.mTrack_MouseUp);
            // 
            // mChkHideIgnoredItems
            // 
            resources.ApplyResources(this.mChkHideIgnoredItems, "mChkHideIgnoredItems");
            this.mChkHideIgnoredItems.Name = "mChkHideIgnoredItems";
            this.mChkHideIgnoredItems.UseVisualStyleBackColor = true;
            this.mChkHideIgnoredItems.CheckedChanged += new System.EventHandler(this.mChkHideIgnoredItems_CheckedChanged);
            // 
            // mBtnAddFaces
            // 
            resources.ApplyResources(this.mBtnAddFaces, "mBtnAddFaces");
            this.mBtnAddFaces.ImageList = this.mImgLst16x16;
            this.mBtnAddFaces.Name = "mBtnAddFaces";
            this.mTipImageButtons.SetToolTip(this.mBtnAddFaces, resources.GetString("mBtnAddFaces.ToolTip"));
            this.mBtnAddFaces.UseVisualStyleBackColor = true;
            this.mBtnAddFaces.Click += new EventHandler(this.mBtnAddFaces_Click);
            // 
            // mBtnAddQuantities
            // 
            resources.ApplyResources(this.mBtnAddQuantities, "mBtnAddQuantities");
            this.mBtnAddQuantities.ImageList = this.mImgLst16x16;
            this.mBtnAddQuantities.Name = "mBtnAddQuantities";
            this.mTipImageButtons.SetToolTip(this.mBtnAddQuantities, resources.GetString("mBtnAddQuantities.ToolTip"));
            this.mBtnAddQuantities.UseVisualStyleBackColor = true;
            this.mBtnAddQuantities.Click += new EventHandler(this.mBtnAddQuantities_Click);
            // 
            // mLblWallHeightReduction
            // 
            resources.ApplyResources(this.mLblWallHeightReduction, "mLblWallHeightReduction");
            this.mLblWallHeightReduction.Name = "mLblWallHeightReduction";
            // 
            // mTxtWallHeightReduction
            // 
            resources.ApplyResources(this.mTxtWallHeightReduction, "mTxtWallHeightReduction");
            this.mTxtWallHeightReduction.Name = "mTxtWallHeightReduction";
            this.mTxtWallHeightReduction.Validating += new System.ComponentModel.CancelEventHandler(this.mTxtWallHeightReduction_Validating);
            this.mTxtWallHeightReduction.Validated += new System.EventHandler(this.mTxtWallHeightReduction_Validated);
            // 
            // mBtnOK
            // 
            resources.ApplyResources(this.mBtnOK, "mBtnOK");
            this.mBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mBtnOK.Name = "mBtnOK";
            this.mBtnOK.UseVisualStyleBackColor = true;
            // 
            // mBtnHelp
            // 
            resources.ApplyResources(this.mBtnHelp, "mBtnHelp");
            this.mBtnHelp.Name = "mBtnHelp";
            this.mBtnHelp.UseVisualStyleBackColor = true;
            // 
            // mBtnCancel
            // 
            resources.ApplyResources(this.mBtnCancel, "mBtnCancel");
            this.mBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mBtnCancel.Name = "mBtnCancel";
            this.mBtnCancel.UseVisualStyleBackColor = true;
            // 
            // mLblTotalValue
            // 
            resources.ApplyResources(this.mLblTotalValue, "mLblTotalValue");
            this.mLblTotalValue.Name = "mLblTotalValue";
            // 
            // mBtnExpandTree
            // 
            this.mBtnExpandTree.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnExpandTree, "mBtnExpandTree");
            this.mBtnExpandTree.ImageList = this.mImgLst16x16;
            this.mBtnExpandTree.Name = "mBtnExpandTree";
            this.mTipImageButtons.SetToolTip(this.mBtnExpandTree, resources.GetString("mBtnExpandTree.ToolTip"));
            this.mBtnExpandTree.UseVisualStyleBackColor = true;
            this.mBtnExpandTree.Click += new EventHandler(this.mBtnExpandTree_Click);
            // 
            // mBtnCollapseTree
            // 
            this.mBtnCollapseTree.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnCollapseTree, "mBtnCollapseTree");
            this.mBtnCollapseTree.ImageList = this.mImgLst16x16;
            this.mBtnCollapseTree.Name = "mBtnCollapseTree";
            this.mTipImageButtons.SetToolTip(this.mBtnCollapseTree, resources.GetString("mBtnCollapseTree.ToolTip"));
            this.mBtnCollapseTree.UseVisualStyleBackColor = true;
            this.mBtnCollapseTree.Click += new EventHandler(this.mBtnCollapseTree_Click);
            // 
            // mBtnFilterApply
            // 
            resources.ApplyResources(this.mBtnFilterApply, "mBtnFilterApply");
            this.mBtnFilterApply.FlatAppearance.BorderSize = 0;
            this.mBtnFilterApply.ImageList = this.mImgLst16x16;
            this.mBtnFilterApply.Name = "mBtnFilterApply";
            this.mTipImageButtons.SetToolTip(this.mBtnFilterApply, resources.GetString("mBtnFilterApply.ToolTip"));
            this.mBtnFilterApply.UseVisualStyleBackColor = true;
            this.mBtnFilterApply.Click += new EventHandler(this.mBtnFilterApply_Click);
            // 
            // mBtnFilterReset
            // 
            resources.ApplyResources(this.mBtnFilterReset, "mBtnFilterReset");
            this.mBtnFilterReset.FlatAppearance.BorderSize = 0;
            this.mBtnFilterReset.ImageList = this.mImgLst16x16;
            this.mBtnFilterReset.Name = "mBtnFilterReset";
            this.mTipImageButtons.SetToolTip(this.mBtnFilterReset, resources.GetString("mBtnFilterReset.ToolTip"));
            this.mBtnFilterReset.UseVisualStyleBackColor = true;
            this.mBtnFilterReset.Click += new EventHandler(this.mBtnFilterReset_Click);
            // 
            // mBtnFilterCopyTreeItem
            // 
            resources.ApplyResources(this.mBtnFilterCopyTreeItem, "mBtnFilterCopyTreeItem");
            this.mBtnFilterCopyTreeItem.FlatAppearance.BorderSize = 0;
            this.mBtnFilterCopyTreeItem.ImageList = this.mImgLst16x16;
            this.mBtnFilterCopyTreeItem.Name = "mBtnFilterCopyTreeItem";
            this.mTipImageButtons.SetToolTip(this.mBtnFilterCopyTreeItem, resources.GetString("mBtnFilterCopyTreeItem.ToolTip"));
            this.mBtnFilterCopyTreeItem.UseVisualStyleBackColor = true;
            this.mBtnFilterCopyTreeItem.Click += new EventHandler(this.mBtnFilterCopyTreeItem_Click);
            // 
            // mBtnHighlightTreeItem
            // 
            resources.ApplyResources(this.mBtnHighlightTreeItem, "mBtnHighlightTreeItem");
            this.mBtnHighlightTreeItem.FlatAppearance.BorderSize = 0;
            this.mBtnHighlightTreeItem.ImageList = this.mImgLst16x16;
            this.mBtnHighlightTreeItem.Name = "mBtnHighlightTreeItem";
            this.mTipImageButtons.SetToolTip(this.mBtnHighlightTreeItem, resources.GetString("mBtnHighlightTreeItem.ToolTip"));
            this.mBtnHighlightTreeItem.UseVisualStyleBackColor = true;
            this.mBtnHighlightTreeItem.Click += new EventHandler(this.mBtnHighlightTreeItem_Click);
            // 
            // mBtnIgnore
            // 
            resources.ApplyResources(this.mBtnIgnore, "mBtnIgnore");
            this.mBtnIgnore.ImageList = this.mImgLst16x16;
            this.mBtnIgnore.Name = "mBtnIgnore";
            this.mTipImageButtons.SetToolTip(this.mBtnIgnore, resources.GetString("mBtnIgnore.ToolTip"));
            this.mBtnIgnore.UseVisualStyleBackColor = true;
            this.mBtnIgnore.Click += new EventHandler(this.mBtnIgnore_Click);
            // 
            // mBtnUnignore
            // 
            resources.ApplyResources(this.mBtnUnignore, "mBtnUnignore");
            this.mBtnUnignore.ImageList = this.mImgLst16x16;
            this.mBtnUnignore.Name = "mBtnUnignore";
            this.mTipImageButtons.SetToolTip(this.mBtnUnignore, resources.GetString("mBtnUnignore.ToolTip"));
            this.mBtnUnignore.UseVisualStyleBackColor = true;
            this.mBtnUnignore.Click += new EventHandler(this.mBtnUnignore_Click);
            // 
            // mBtnRenameTreeItem
            // 
            resources.ApplyResources(this.mBtnRenameTreeItem, "mBtnRenameTreeItem");
            this.mBtnRenameTreeItem.FlatAppearance.BorderSize = 0;
            this.mBtnRenameTreeItem.ImageList = this.mImgLst16x16;
            this.mBtnRenameTreeItem.Name = "mBtnRenameTreeItem";
            this.mTipImageButtons.SetToolTip(this.mBtnRenameTreeItem, resources.GetString("mBtnRenameTreeItem.ToolTip"));
            this.mBtnRenameTreeItem.UseVisualStyleBackColor = true;
            this.mBtnRenameTreeItem.Click += new EventHandler(this.mBtnRenameTreeItem_Click);
            // 
            // mBtnSeparator
            // 
            this.mBtnSeparator.BackColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.mBtnSeparator, "mBtnSeparator");
            this.mBtnSeparator.Name = "mBtnSeparator";
            this.mBtnSeparator.UseVisualStyleBackColor = false;
            // 
            // mGrpTree
            // 
            resources.ApplyResources(this.mGrpTree, "mGrpTree");
            this.mGrpTree.Controls.Add(this.mBtnRenameTreeItem);
            this.mGrpTree.Controls.Add(this.mCmbTreeFilter);
            this.mGrpTree.Controls.Add(this.mLblTreeFilter);
            this.mGrpTree.Controls.Add(this.mBtnHighlightTreeItem);
            this.mGrpTree.Controls.Add(this.mBtnCollapseTree);
            this.mGrpTree.Controls.Add(this.mBtnFilterCopyTreeItem);
            this.mGrpTree.Controls.Add(this.mBtnExpandTree);
            this.mGrpTree.Controls.Add(this.mBtnFilterApply);
            this.mGrpTree.Controls.Add(this.mBtnFilterReset);
            this.mGrpTree.Controls.Add(this.mTreeRooms);
            this.mGrpTree.Controls.Add(this.mEdtFilter);
            this.mGrpTree.Name = "mGrpTree";
            this.mGrpTree.TabStop = false;
            // 
            // mCmbTreeFilter
            //
            resources.ApplyResources(this.mCmbTreeFilter, "mCmbTreeFilter");
            this.mCmbTreeFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mCmbTreeFilter.FormattingEnabled = true;
            this.mCmbTreeFilter.ImgList = null;
            this.mCmbTreeFilter.Name = "mCmbTreeFilter";
            this.mCmbTreeFilter.OwnerDraw = false;
            this.mCmbTreeFilter.SelectedIndexChanged += new System.EventHandler(this.mCmbTreeFilter_SelectedIndexChanged);
            // 
            // mLblTreeFilter
            // 
            resources.ApplyResources(this.mLblTreeFilter, "mLblTreeFilter");
            this.mLblTreeFilter.Name = "mLblTreeFilter";
            // 
            // mTreeRooms
            // 
            resources.ApplyResources(this.mTreeRooms, "mTreeRooms");
            this.mTreeRooms.ContextMenuStrip = this.mMnuTreeContext;
            this.mTreeRooms.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.mTreeRooms.HideSelection = false;
            this.mTreeRooms.LabelEdit = true;
            this.mTreeRooms.Name = "mTreeRooms";
            this.mTreeRooms.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.mTreeRooms_BeforeLabelEdit);
            this.mTreeRooms.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.mTreeRooms_AfterLabelEdit);
            this.mTreeRooms.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.mTreeRooms_AfterCollapse);
            this.mTreeRooms.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.mTreeRooms_AfterExpand);
            this.mTreeRooms.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mTreeRooms_AfterSelect);
            this.mTreeRooms.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mTreeRooms_KeyUp);
            // 
            // mMnuTreeContext
            // 
            this.mMnuTreeContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTreeHighlight,
            this.mnuTreeSeparator1,
            this.mnuTreeExpand,
            this.mnuTreeCollapse,
            this.mnuTreeSeparator2,
            this.mnuTreeAddElement,
            this.mnuTreeAddFace,
            this.mnuTreeIgnore,
            this.mnuTreeUnignore,
            this.mnuTreeSeparator3,
            this.mnuCopyTextToFilter});
            this.mMnuTreeContext.Name = "mMnuTreeContext";
            resources.ApplyResources(this.mMnuTreeContext, "mMnuTreeContext");
            // 
            // mnuTreeHighlight
            // 
            resources.ApplyResources(this.mnuTreeHighlight, "mnuTreeHighlight");
            this.mnuTreeHighlight.Name = "mnuTreeHighlight";
            this.mnuTreeHighlight.Click += new System.EventHandler(this.mBtnHighlightTreeItem_Click);
            // 
            // mnuTreeSeparator1
            // 
            this.mnuTreeSeparator1.Name = "mnuTreeSeparator1";
            resources.ApplyResources(this.mnuTreeSeparator1, "mnuTreeSeparator1");
            // 
            // mnuTreeExpand
            // 
            resources.ApplyResources(this.mnuTreeExpand, "mnuTreeExpand");
            this.mnuTreeExpand.Name = "mnuTreeExpand";
            this.mnuTreeExpand.Click += new System.EventHandler(this.mnuTreeExpand_Click);
            // 
            // mnuTreeCollapse
            // 
            resources.ApplyResources(this.mnuTreeCollapse, "mnuTreeCollapse");
            this.mnuTreeCollapse.Name = "mnuTreeCollapse";
            this.mnuTreeCollapse.Click += new System.EventHandler(this.mnuTreeCollapse_Click);
            // 
            // mnuTreeSeparator2
            // 
            this.mnuTreeSeparator2.Name = "mnuTreeSeparator2";
            resources.ApplyResources(this.mnuTreeSeparator2, "mnuTreeSeparator2");
            // 
            // mnuTreeAddElement
            // 
            resources.ApplyResources(this.mnuTreeAddElement, "mnuTreeAddElement");
            this.mnuTreeAddElement.Name = "mnuTreeAddElement";
            this.mnuTreeAddElement.Click += new System.EventHandler(this.mBtnAddQuantities_Click);
            // 
            // mnuTreeAddFace
            // 
            resources.ApplyResources(this.mnuTreeAddFace, "mnuTreeAddFace");
            this.mnuTreeAddFace.Name = "mnuTreeAddFace";
            this.mnuTreeAddFace.Click += new System.EventHandler(this.mBtnAddFaces_Click);
            // 
            // mnuTreeIgnore
            // 
            resources.ApplyResources(this.mnuTreeIgnore, "mnuTreeIgnore");
            this.mnuTreeIgnore.Name = "mnuTreeIgnore";
            this.mnuTreeIgnore.Click += new System.EventHandler(this.mnuTreeIgnore_Click);
            // 
            // mnuTreeUnignore
            // 
            resources.ApplyResources(this.mnuTreeUnignore, "mnuTreeUnignore");
            this.mnuTreeUnignore.Name = "mnuTreeUnignore";
            this.mnuTreeUnignore.Click += new System.EventHandler(this.mnuTreeUnignore_Click);
            // 
            // mnuTreeSeparator3
            // 
            this.mnuTreeSeparator3.Name = "mnuTreeSeparator3";
            resources.ApplyResources(this.mnuTreeSeparator3, "mnuTreeSeparator3");
            // 
            // mnuCopyTextToFilter
            // 
            resources.ApplyResources(this.mnuCopyTextToFilter, "mnuCopyTextToFilter");
            this.mnuCopyTextToFilter.Name = "mnuCopyTextToFilter";
            this.mnuCopyTextToFilter.Click += new System.EventHandler(this.mBtnFilterCopyTreeItem_Click);
            // 
            // mEdtFilter
            // 
            resources.ApplyResources(this.mEdtFilter, "mEdtFilter");
            this.mEdtFilter.Name = "mEdtFilter";
            this.mEdtFilter.TextChanged += new System.EventHandler(this.mEdtFilter_TextChanged);
            this.mEdtFilter.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.mEdtFilter_PreviewKeyDown);
            // 
            // mBtnExpandCollapse
            // 
            resources.ApplyResources(this.mBtnExpandCollapse, "mBtnExpandCollapse");
            this.mBtnExpandCollapse.Name = "mBtnExpandCollapse";
            this.mBtnExpandCollapse.UseVisualStyleBackColor = true;
            this.mBtnExpandCollapse.Click += new EventHandler(this.mBtnExpandCollapse_Click);
            // 
            // mSplitter
            // 
            resources.ApplyResources(this.mSplitter, "mSplitter");
            this.mSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mSplitter.Name = "mSplitter";
            // 
            // mSplitter.Panel1
            // 
            this.mSplitter.Panel1.Controls.Add(this.mTablayoutTree);
            this.mSplitter.Panel1.Controls.Add(this.mBtnExpandCollapse);
            // 
            // mSplitter.Panel2
            // 
            this.mSplitter.Panel2.Controls.Add(this.mTabCtrl);
            // 
            // mTablayoutTree
            // 
            resources.ApplyResources(this.mTablayoutTree, "mTablayoutTree");
            this.mTablayoutTree.Controls.Add(this.mGrpTree, 0, 0);
            this.mTablayoutTree.Controls.Add(this.mGrpOptions, 0, 1);
            this.mTablayoutTree.Controls.Add(this.mGrpEdit, 0, 2);
            this.mTablayoutTree.Name = "mTablayoutTree";
            // 
            // mGrpEdit
            // 
            resources.ApplyResources(this.mGrpEdit, "mGrpEdit");
            this.mGrpEdit.Collapsed = false;
            this.mGrpEdit.Controls.Add(this.mBtnUnignore);
            this.mGrpEdit.Controls.Add(this.mBtnIgnore);
            this.mGrpEdit.Controls.Add(this.mChkHideIgnoredItems);
            this.mGrpEdit.Controls.Add(this.mBtnAddFaces);
            this.mGrpEdit.Controls.Add(this.mBtnAddQuantities);
            this.mGrpEdit.Controls.Add(this.mBtnSeparator);
            this.mGrpEdit.Name = "mGrpEdit";
            this.mGrpEdit.TabStop = false;
            // 
            // mTabCtrl
            //
            resources.ApplyResources(this.mTabCtrl, "mTabCtrl");
            this.mTabCtrl.Controls.Add(this.mTabPreview);
            this.mTabCtrl.Controls.Add(this.mTabDetails);
            this.mTabCtrl.Name = "mTabCtrl";
            this.mTabCtrl.SelectedIndex = 0;
            this.mTabCtrl.SelectedIndexChanged += new EventHandler(this.mTabCtrl_SelectedIndexChanged);
            // 
            // mTabPreview
            // 
            this.mTabPreview.Controls.Add(this.mChkAutoZoomToFit);
            this.mTabPreview.Controls.Add(this.mBtnResetPreview);
            this.mTabPreview.Controls.Add(this.mChkDynamicPreview);
            this.mTabPreview.Controls.Add(this.mCtrlPreview);
            resources.ApplyResources(this.mTabPreview, "mTabPreview");
            this.mTabPreview.Name = "mTabPreview";
            this.mTabPreview.UseVisualStyleBackColor = true;
            // 
            // mChkAutoZoomToFit
            // 
            resources.ApplyResources(this.mChkAutoZoomToFit, "mChkAutoZoomToFit");
            this.mChkAutoZoomToFit.Name = "mChkAutoZoomToFit";
            this.mChkAutoZoomToFit.UseVisualStyleBackColor = true;
            this.mChkAutoZoomToFit.CheckedChanged += new System.EventHandler(this.mChkAutoZoomToFit_CheckedChanged);
            // 
            // mBtnResetPreview
            // 
            resources.ApplyResources(this.mBtnResetPreview, "mBtnResetPreview");
            this.mBtnResetPreview.Name = "mBtnResetPreview";
            this.mBtnResetPreview.UseVisualStyleBackColor = true;
            this.mBtnResetPreview.Click += new System.EventHandler(this.mBtnResetPreview_Click);
            // 
            // mChkDynamicPreview
            // 
            resources.ApplyResources(this.mChkDynamicPreview, "mChkDynamicPreview");
            this.mChkDynamicPreview.Name = "mChkDynamicPreview";
            this.mChkDynamicPreview.UseVisualStyleBackColor = true;
            this.mChkDynamicPreview.CheckedChanged += new System.EventHandler(this.mChkDynamicPreview_CheckedChanged);
            // 
            // mCtrlPreview
            // 
            resources.ApplyResources(this.mCtrlPreview, "mCtrlPreview");
            this.mCtrlPreview.Name = "mCtrlPreview";
            this.mCtrlPreview.Child = null;
            // 
            // mTabDetails
            // 
            this.mTabDetails.Controls.Add(this.mGrpCalcQnt);
            this.mTabDetails.Controls.Add(this.mLblWallHeightReduction);
            this.mTabDetails.Controls.Add(this.mTxtWallHeightReduction);
            this.mTabDetails.Controls.Add(this.mLblTotalValue);
            resources.ApplyResources(this.mTabDetails, "mTabDetails");
            this.mTabDetails.Name = "mTabDetails";
            this.mTabDetails.UseVisualStyleBackColor = true;
            // 
            // RrxUiRoomQuantities
            // 
            this.AcceptButton = this.mBtnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = mBtnCancel;
            this.Controls.Add(this.mSplitter);
            this.Controls.Add(this.mBtnOK);
            this.Controls.Add(this.mBtnHelp);
            this.Controls.Add(this.mBtnCancel);
            this.MinimizeBox = false;
            this.Name = "RrxUiRoomQuantities";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RrxUiRoomQuantities_FormClosing);
            this.Shown += new System.EventHandler(this.RrxUiRoomQuantities_Shown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.RrxUiRoomQuantities_Paint);
            this.mGrpCalcQnt.ResumeLayout(false);
            (this.mGrdQuatities as ISupportInitialize).EndInit();
            this.mGrpOptions.ResumeLayout(false);
            this.mGrpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mTrack)).EndInit();
            this.mGrpTree.ResumeLayout(false);
            this.mGrpTree.PerformLayout();
            this.mMnuTreeContext.ResumeLayout(false);
            this.mSplitter.Panel1.ResumeLayout(false);
            this.mSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mSplitter)).EndInit();
            this.mSplitter.ResumeLayout(false);
            this.mTablayoutTree.ResumeLayout(false);
            this.mGrpEdit.ResumeLayout(false);
            this.mGrpEdit.PerformLayout();
            this.mTabCtrl.ResumeLayout(false);
            this.mTabPreview.ResumeLayout(false);
            this.mTabPreview.PerformLayout();
            this.mTabDetails.ResumeLayout(false);
            this.mTabDetails.PerformLayout();
            this.ResumeLayout(false);

        }

        private  void doDeleteRows(ref object result)
        {
            // The dialog is marked as changed even when nothing turns out to be deletable.
            this.bNothingChanged = false;
            RrxArray dataArray = result as RrxArray;
            // The result array is changed in place: automatic items are removed and faces of the
            // deleted surfaces are appended, so the caller receives the final set of rows to
            // remove.
            if (this.mCurrentData.RoomQuantityData == null || dataArray == null)
            {
                return;
            }
            int index = 0;
            bool bDeletable = false;
            bool bHasFaces = false;
            // Iterates backwards because removeAt and add change the array while it is being
            // walked; appended faces lie past the start index and are not visited again.
            for (int removeIndex = dataArray.size() - 1; removeIndex >= 0; removeIndex--)
            {
                // Entries that are not surface or face data are left in the array untouched.
                RrxSurfaceBaseData surfaceOrFaceData = dataArray.getAt(removeIndex) as RrxSurfaceBaseData;
                if (surfaceOrFaceData == null)
                {
                    continue;
                }
                RrxSurfaceData surface = surfaceOrFaceData as RrxSurfaceData;
                // Automatic quantities cannot be deleted; if every selected item is automatic,
                // bDeletable stays false and the user sees the "cannot delete" dialog.
                if (surfaceOrFaceData.IsAutomatic)
                {
                    dataArray.removeAt(removeIndex);
                }
                else
                {
                    if (surface != null)
                    {
                        int faceCount = surface.FaceArray.size();
                        for (int j = 0; j < faceCount; j++)
                        {
                            RrxFaceData face = surface.FaceArray.getAt(j) as RrxFaceData;
                            if (face != null)
                            {
                                dataArray.add(face);
                            }
                        }
                    }
                    else
                    {
                        bHasFaces = true;
                    }
                    bDeletable = true;
                }
            }
            // When single faces are deleted, the parent surface is also removed once all its faces
            // are selected; otherwise only the surface's quantity id column is refreshed without
            // the removed faces' ids.
            if (bHasFaces)
            {
                // array is the property set of the current row, used to write the remaining
                // quantity ids of a surface.
                RrxPropertyArray array = this.mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray;
                int row = this.mGrdQuatities.PropertyArrayArray.CurrentRow;
                for (int i = dataArray.size() - 1; i >= 0; i--)
                {
                    RrxFaceData faceData = dataArray.getAt(i) as RrxFaceData;
                    if (faceData == null)
                    {
                        continue;
                    }
                    // Each face left in the array is checked against its parent surface.
                    RrxSurfaceData surfaceData = faceData.ParentData;
                    // The surface is skipped if it is already being deleted, since its faces were
                    // added by the first pass.
                    if (dataArray.find(surfaceData, ref index))
                    {
                        continue;
                    }
                    bool bAllFacesDeleted = true;
                    int faceCount = surfaceData.FaceArray.size();
                    for (int j = 0; j < faceCount; j++)
                    {
                        RrxFaceData face = surfaceData.FaceArray.getAt(j) as RrxFaceData;
                        if (face == null)
                        {
                            continue;
                        }
                        if (!dataArray.find(face, ref index))
                        {
                            bAllFacesDeleted = false;
                        }
                        else
                        {
                            // Quantity ids of deleted faces are removed from the parent, so the
                            // parent's id list shows only the faces that remain.
                            foreach (int quantityId in face.QuantityIds)
                            {
                                // Example: a surface with ids 1, 2 and 3 whose face holding id 2
                                // is deleted keeps ids 1 and 3.
                                surfaceData.QuantityIds.Remove(quantityId);
                            }
                        }
                    }
                    if (bAllFacesDeleted)
                    {
                        // When all its faces are selected, the surface is appended too; the loop
                        // walks backwards from the old end, so the appended surface is not
                        // visited.
                        dataArray.add(surfaceData);
                    }
                    else if (array != null)
                    {
                        RrxPropertyBase propertyBase = (array.get(Jalranix.RrxUi.RrxUiStringResources.getString(Jalranix.RrxUi.RrxUiStringResources.EStrings.kSurface_PropId)) as RrxPropertyBase);
                        if (propertyBase != null)
                        {
                            this.mGrdQuatities.PropertyArrayArray.setCurrentRowById(surfaceData.ID);
                            string szQuantityIds = RrxSurfaceBaseData.quantityIdsToString(surfaceData.QuantityIds) ;
                            propertyBase.setValueCurrent(szQuantityIds);
                        }
                    }
                }
                // Restores the row that was current before the loop, because setCurrentRowById
                // moved it.
                this.mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(row);
            }
            if (bDeletable)
            {
                updateFilterButtonImage(9);
            }
            else
            {
                RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                if (resourceManager != null)
                {
                    // Only automatic items were selected, so the user is told they cannot be
                    // deleted.
                    RrxUiManager.instance().showTaskDialog_Instruction(RrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_CannotDeleteQuantity" ), resourceManager.getString("TaskDialog_CannotDeleteAutomaticQuantity" ), TaskDialogButtons.kOk);  
                }
            }
        }

        private  void doDeleteMaterialOverrides()
        {
            RrxArray dataArray = null;
            string szMaterialName = null;
            this.bNothingChanged = false;
            using (dataArray = new RrxArray())
            {
                int index = 0;
                RrxPropertyArray array = this.mGrdQuatities.PropertyArrayArray.getAt(0) as RrxPropertyArray;
                RrxPropertyBase property = null;
                // Collects the grid's selected rows for the current data.
                this.mGrdQuatities.getSelectedData(this.getCurrentDataForGrid(false), dataArray);
                if (array != null)
                {
                    property = (array.get(Jalranix.RrxUi.RrxUiStringResources.getString(Jalranix.RrxUi.RrxUiStringResources.EStrings.kSurface_PropMaterials)) as RrxPropertyBase);
                }
                // Without a materials column there is nothing to reset.
                if (property == null)
                {
                    return;
                }
                int row = this.mGrdQuatities.PropertyArrayArray.CurrentRow;
                for (int i = dataArray.size() - 1; i >= 0; i--)
                {
                    RrxFaceData data = dataArray.getAt(i) as RrxFaceData;
                    if (data != null)
                    {
                        // Faces that are not shown in the grid are skipped, since their row
                        // properties cannot be updated.
                        if (!this.mGrdQuatities.PropertyArrayArray.findDataId(data.getDataId(-1), ref index))
                        {
                            continue;
                        }
                        // The face's materials are reset, passed to its subareas, and read back as
                        // names for the cell.
                        data.resetMaterials();
                        data.setMaterialsToSubAreas();
                        data.getMaterialNames(ref szMaterialName );
                    }
                    else
                    {
                        RrxRoomCircumferenceData circumferenceData = dataArray.getAt(i) as RrxRoomCircumferenceData;
                        if (circumferenceData == null || !this.mGrdQuatities.PropertyArrayArray.findDataId(circumferenceData.getDataId(-1), ref index))
                        {
                            continue;
                        }
                        // Circumferences have no subareas; their materials are only reset and read
                        // back.
                        circumferenceData.resetMaterials();
                        circumferenceData.getMaterialNames(ref szMaterialName);
                    }
                    this.mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(index);
                    // The reset value becomes both the initial and the current value with default
                    // status, so the cell no longer shows as changed.
                    property.Value[Jalranix.RrxEnums.PropertyStatus.kNone] = false;
                    property.Value.ValueInitial = szMaterialName;
                    property.setValueCurrent(szMaterialName);
                }
                // Restores the row that was current before the loop.
                this.mGrdQuatities.PropertyArrayArray.setCurrentRowByIndex(row);
            }
        }

        private void mBtnQuantitiesHighlight_Click(object sender, EventArgs e)
        {
            // A highlight from the grid makes doHighlight rebuild its data. The grid decides
            // through canRunMenuCommand whether a highlight is possible.
            mbHighlightUseGrid = true;
            mbHighlightPrompt = true;
            if (mGrdQuatities.canRunMenuCommand(MenuItems.kHighlight, true))
            {
                base.startHighlight();
            }
        }
        
        /// <summary>
        /// The accepted range is plus or minus 1000000 divided by the length scale, so it is
        /// checked in display units; invalid input keeps the focus and shows the limits.
        /// </summary>
        private void mTxtWallHeightReduction_Validating(object sender, CancelEventArgs e)
        {
            RrxDataValidationFloatRange range = null;
            RrxTaskDlgResult result;
            ResultStatus status;
            string hi, lo ;
            hi = lo = null;
            string text;
            // Example: with a length scale of 1000, the limits are -1000 and 1000, both open.
            using (var range2 = new RrxDataValidationFloatRange( -1000000 / RrxContext.currentContext().units().getScaleLength() , 1000000 / RrxContext.currentContext().units().getScaleLength(), ValidationRangeType.kLeftOpenedRightOpened, true, Units.kLength))
            {
              object val = null;
                range = range2;
                status = range.validate(mTxtWallHeightReduction.Text, ref val);
                if (status != ResultStatus.kOk)
                {
                    hi = lo = null;
                    RrxUtilDb.unitConverter.toString( Units.kLength, -1000000 / RrxContext.currentContext().units().getScaleLength(), ref lo ); 
                    RrxUtilDb.unitConverter.toString( Units.kLength, 1000000 / RrxContext.currentContext().units().getScaleLength(), ref hi ); 
                    result = new RrxTaskDlgResult();
                    result.toString(status, lo, hi, ValidationRangeType.kLeftOpenedRightOpened);
                    RrxUiManager.instance().showTaskDialog_InstructionContent(RrxUiManager.instance().getCurrentDialog(), result.Title, result.MainInstruction, result.ContentText, TaskDialogButtons.kOk);
                    // Cancelling the event keeps the focus in the box until the text is valid.
                    e.Cancel = true;
                }
                else
                {
                    text = null;
                    // Valid input is rewritten in the formatted length form.
                    RrxUtilDb.unitConverter.toString( Units.kLength, range.InterpretedValue, ref text );  
                    mTxtWallHeightReduction.Text = text;
                }
            }
        }
        
        private void mTxtWallHeightReduction_Validated(object sender, EventArgs e)
        {
            RrxDataGridViewState poGridState = null;
            // Changes made while the dialog fills itself are ignored.
            if (!mbUpdatingUI)
            {
                // The reduction is applied directly only when the current room differs from the
                // last one; for the same room updateData stores it through mLastData.
                if (mCurrentData.RoomQuantityData != mLastData.RoomQuantityData)
                {
                    updateHeightReduction( mCurrentData.RoomQuantityData);
                }

                poGridState = null;
                poGridState = getGrdState(mCurrentData.SurfaceType);
                if (poGridState != null)
                {
                    mGrdQuatities.getDataGridViewState(ref poGridState);
                }
                // The grid's own state is saved and restored around the rebuild, and the type's
                // column layout is copied first.
                mGrdQuatities.saveGridState(); 
                // getDialogData true also stores the new reduction in mLastData when it holds wall
                // data.
                updateData(true, false, true);
                mGrdQuatities.restoreGridState();
            }
        }
        
        private void mBtnExpandeAll_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView dataGridView = mGrdQuatities;
            if (dataGridView != null)
            {
                // Runs the grid's expand-all command, the same one its own menu offers.
                dataGridView.OnMenuItemClick(MenuItems.kExpandAll);
            }
        }
        
        private void mBtnCollapseAll_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView dataGridView = mGrdQuatities;
            if (dataGridView != null)
            {
                // Runs the grid's collapse-all command.
                dataGridView.OnMenuItemClick(MenuItems.kCollapseAll);
            }
        }
        
        private void mBtnDelRow_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView dataGridView = mGrdQuatities;
            if (dataGridView != null)
            {
                // Runs the grid's own delete command on the selected rows.
                dataGridView.OnMenuItemClick(MenuItems.kDelete);
            }
        }
        
        private void mBtnDelMatOverride_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView dataGridView = mGrdQuatities;
            if (dataGridView != null)
            {
                // Runs the grid's command that removes material overrides.
                dataGridView.OnMenuItemClick(MenuItems.kDeleteOverrides);
            }
        }
            
        private void mBtnExpandCollapse_Click(object sender, EventArgs e)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                // toggleCollapse and mbExpanded belong to the base dialog. Expanding also rebuilds
                // a preview that is not current.
                toggleCollapse();
                if (mbExpanded)
                {
                    mBtnExpandCollapse.Text = resourceManager.getString("UiRoomQuantities_ToggleButton_Collapse"); 
                    if (!mbPreviewUpdated)
                    {
                        updateHighlightOnPreviewControl(true, false);
                    }
                }
                else
                {
                    mBtnExpandCollapse.Text = resourceManager.getString("UiRoomQuantities_ToggleButton_Expand"); 
                }
            }
        }
        
        private void mBtnAddQuantities_Click(object sender, EventArgs e)
        {
            mbSelectElements = true;
            // Starts the base selection for whole elements.
            base.startSelection();
        }
        
        private void mBtnAddFaces_Click(object sender, EventArgs e)
        {
            mbSelectElements = false;
            // Starts the base selection for faces.
            base.startSelection();
        }
        
        private void mBtnIgnore_Click(object sender, EventArgs e)
        {
            setIgnoreFlagForTreeSelection(true);
        }
        
        private void mBtnUnignore_Click(object sender, EventArgs e)
        {
            setIgnoreFlagForTreeSelection(false);
        }

        private void mBtnExpandTree_Click(object sender, EventArgs e)
        {
            // Expands every node of the tree.
            mTreeRooms.ExpandAllExt();
        }
        
        private void mBtnCollapseTree_Click(object sender, EventArgs e)
        {
            mTreeRooms.CollapseAll();
        }
        
        private void mBtnRenameTreeItem_Click(object sender, EventArgs e)
        {
            if (mTreeRooms.SelectedNode != null)
            {
                // BeginEdit raises BeforeLabelEdit, which can still cancel the rename.
                mTreeRooms.SelectedNode.BeginEdit();
            }
        }
        
        private void mBtnHighlightTreeItem_Click(object sender, EventArgs e)
        {
            // If no selected node yields data, a task dialog explains this instead of
            // highlighting.
            if (  canHighlight() )
            {
                mbHighlightUseGrid = false;
                mbHighlightPrompt = true;
                base.startHighlight();
            }
            else
            {
                RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                if (resourceManager != null)
                {
                    RrxUiManager.instance().showTaskDialog_Instruction(RrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_CannotHighlightTreeItem" ), resourceManager.getString("TaskDialog_CannotHighlightTreeItem" ), TaskDialogButtons.kOk);
                }
            }
        }
        
        private void mBtnFilterApply_Click(object sender, EventArgs e)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                // Applies the text in the filter box, selects the first root node, and shows the
                // filter-on image 8.
                mTreeRooms.filter(-123, mEdtFilter.Text);
                updateTreeSelection();
                updateFilterButtonImage(8);
                updateControlStates();
            }
        }
        
        private void mBtnFilterReset_Click(object sender, EventArgs e)
        {
            // Refilters the tree without the restore option, selects the first root node, and
            // shows image 7 for no text filter.
            mTreeRooms.reapplyFilter(true, false);
            updateTreeSelection();
            updateFilterButtonImage(7);
            updateControlStates();
        }
        
        private void mBtnFilterCopyTreeItem_Click(object sender, EventArgs e)
        {
            string str = string.Empty;
            if (mTreeRooms.SelectedNode != null)
            {
                str = mTreeRooms.SelectedNode.Text;
            }
            // With no selected node, the filter box is emptied.
            mEdtFilter.Text = str;
        }
        
        /// <summary>
        /// mbStopFromClosing swallows one closing request, which is the one caused when Return in
        /// the filter box triggers the accept button.
        /// </summary>
        private void RrxUiRoomQuantities_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mbStopFromClosing)
            {
                e.Cancel = true;
                mbStopFromClosing = false;
            }
            else
            {
                // Retry keeps the highlight data and tree contents and marks the prompt as shown,
                // so Shown does not create a second view duplicate.
                if (base.DialogResult != DialogResult.Retry)
                {
                    deleteHighlightData(false);
                    mTreeRooms.reset();
                }
                else
                {
                    mbPromptShowed = true;
                }
                // The tree state is saved on every real close and read back by restoreState in
                // Shown.
                mTreeRooms.saveState();
                // The preview control is disposed and removed from the host, so a later Shown
                // builds a new one.
                Autodesk.Revit.UI.PreviewControl control = mCtrlPreview.Child as Autodesk.Revit.UI.PreviewControl;
                if (control != null)
                {
                    control.Dispose();
                    mCtrlPreview.Child = null;
                }
                mbShown = false;

                // Tree filter and hide-ignored settings are saved only on OK.
                if (this.DialogResult == DialogResult.OK)
                {
                    this.mWindowState.saveControl(this.mCmbTreeFilter);
                    this.mWindowState.saveControl(this.mChkHideIgnoredItems);
                }
            }
        }

        private void RrxUiRoomQuantities_Shown(object sender, EventArgs e)
        {
            // mbShown enables preview work. mbUpdatingUI keeps AfterSelect from refilling the grid
            // while the tree state is restored.
            mbShown = true;
            mbHighlightUseGrid = false;
            mbUpdatingUI = true;
            mTreeRooms.restoreState();
            mbUpdatingUI = false;
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                if (mbExpanded)
                {
                    mBtnExpandCollapse.Text = resourceManager.getString("UiRoomQuantities_ToggleButton_Collapse"); 
                }
                else
                {
                    mBtnExpandCollapse.Text = resourceManager.getString("UiRoomQuantities_ToggleButton_Expand"); 
                }
                // The view duplicate is created only on the first show and not after a Retry.
                if (!mbPromptShowed && (mViewClone == null))
                {
                    createViewDuplicate();
                }
                // true only commits; no highlight is drawn yet.
                resetPreviewControl(true);
                mbHighlightPrompt = false;

                if (!mbDynamicPreviewActive)
                {
                    // Without the dynamic preview, the fill hatch is hidden.
                    toggleFillHatch(false);
                }
                else
                {
                    // Resetting the counter makes the next paint zoom to fit once.
                    mnForceZoomToFit = 0;
                }
            }
        }

        private void mCmbTreeFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mCmbTreeFilter.SelectedIndex == 0)
            {
                mTreeRooms.VisibleLevels = 3;
            }
            else if (mCmbTreeFilter.SelectedIndex == 1)
            {
                mTreeRooms.VisibleLevels = 4;
            }
            else if (mCmbTreeFilter.SelectedIndex == 2)
            {
                mTreeRooms.VisibleLevels = 5;
            }
            // Before Shown, only the level count is set; setDataToDialog builds the tree with it.
            if (mbShown)
            {
                mTreeRooms.reapplyFilter(true, true);
            }
        }

        private void mEdtFilter_TextChanged(object sender, EventArgs e)
        {
            // Typing marks an applied filter as partly out of date; with no filter active, the
            // image stays 7.
            if (mBtnFilterApply.ImageIndex != 7)
            {
                updateFilterButtonImage(9);
            }
        }


        private void mEdtFilter_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                TextBox box = sender as TextBox;
                // Return in the filter box must not close the dialog, so closing is blocked even
                // when the box is empty.
                mbStopFromClosing = true;
                if ((box != null) && !string.IsNullOrEmpty(box.Text))
                {
                    // A non-empty box applies its text as a filter.
                    mBtnFilterApply_Click(null, null);
                }
            }
        }

        private void mCmbUseView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The view change is skipped while changeSelectedView itself sets the index, avoiding
            // recursion.
            if ((mCmbUseView.Items.Count > 0) && !mbUpdatingViewSelection)
            {
                // mbUpdating belongs to the base dialog and is set only around the view switch and
                // the preview reset.
                mbUpdating = true;
                this.changeSelectedView(true,mCmbUseView.SelectedIndex);
                resetPreviewControl(false);
                mbUpdating = false;
                // The highlight colours go onto the newly shown view (the highlight algorithm holds
                // no separate step for that).
                updateHighlightOnPreviewControl(true, false);
            }
        }

        private void mCmbIsolateMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of option rebuilds the preview highlight.
            updateHighlightOnPreviewControl(true, false);
        }

        private void mCmbHighlightFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateHighlightOnPreviewControl(true, false);
        }

        private void mCmbHighlightMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateHighlightOnPreviewControl(true, false);
            // The hatch density track bar and its labels apply only outside fill mode. Once the
            // dialog is shown, fill mode also shows the hatch instance.
            bool flag = RrxUiConvert.stringToHighlightMode(mCmbHighlightMode.Text) != HighlightMode.kFill;
            this.mTrack.Enabled = flag;
            this.lblTrackLess.Enabled = flag;
            this.lblTrackMore.Enabled = flag;
            if (mbShown)
            {
                bool bShowHatch = !flag;
                this.toggleFillHatch(bShowHatch);
            }
        }

        private void mChkHideHighlightHatch_CheckedChanged(object sender, EventArgs e)
        {
            // Redraws the preview without rebuilding the highlight data.
            updateHighlightOnPreviewControl(false, false);
        }

        private void mChkHideIgnoredItems_CheckedChanged(object sender, EventArgs e)
        {
            // -123 stands for no filter and 1 for hiding ignored items; before the dialog is shown
            // the filter is only stored, not applied.
            int nFilter = -123;
            if (mChkHideIgnoredItems.Checked)
            {
                nFilter = 1;
            }
            if (mbShown)
            {
                mTreeRooms.filter(nFilter, null);
                updateTreeSelection();
            }
            else
            {
                // setActiveFilter stores the filter in the tree without applying it yet.
                mTreeRooms.setActiveFilter(nFilter, null);
            }
        }

        private void mChkDynamicPreview_CheckedChanged(object sender, EventArgs e)
        {
            if (mChkDynamicPreview.Checked)
            {
                mbDynamicPreviewActive = true;
            }
            else
            {
                mbDynamicPreviewActive = false;

                // Turning the dynamic preview off hides the fill hatch. Once the dialog is shown,
                // a forced update runs, which rebuilds even with the dynamic preview off.
                toggleFillHatch(false);

            }
            if (mbShown)
            {
                updateHighlightOnPreviewControl(true, true);
            }
        }

        private void mChkAutoZoomToFit_CheckedChanged(object sender, EventArgs e)
        {
            if ((mbShown && mbDynamicPreviewActive))
            {
                // Rebuilds the preview, which zooms when the box is checked.
                updateHighlightOnPreviewControl(true, false);
            }
        }


        private void mBtnResetPreview_Click(object sender, EventArgs e)
        {
            resetPreviewControl(false);
        }

        private void mnuTreeExpand_Click(object sender, EventArgs e)
        {
            if (mTreeRooms.SelectedNodes != null)
            {
                System.Windows.Forms.TreeNode node;
                int nodeCount = mTreeRooms.SelectedNodes.size();
                for (int i = 0; i < nodeCount; i++)
                {
                    node = mTreeRooms.SelectedNodes.getAt(i) as System.Windows.Forms.TreeNode;
                    if (node != null)
                    {
                        // Expands each selected node with all nodes below it.
                        node.ExpandAll();
                    }
                }
            }
        }
        
        private void mnuTreeCollapse_Click(object sender, EventArgs e)
        {
            if (mTreeRooms.SelectedNodes != null)
            {
                System.Windows.Forms.TreeNode node;
                int nodeCount = mTreeRooms.SelectedNodes.size();
                for (int i = 0; i < nodeCount; i++)
                {
                    node = mTreeRooms.SelectedNodes.getAt(i) as System.Windows.Forms.TreeNode;
                    if (node != null)
                    {
                        // Collapses each selected node.
                        node.Collapse();
                    }
                }
            }
        }
        
        private void mnuTreeIgnore_Click(object sender, EventArgs e)
        {
            // Ignores the selected tree items.
            setIgnoreFlagForTreeSelection(true);
        }
        
        private void mnuTreeUnignore_Click(object sender, EventArgs e)
        {
            // Unignores the selected tree items.
            setIgnoreFlagForTreeSelection(false);
        }
            
        /// <summary>
        /// Saves the grid layout of the previous type and writes grid edits back before switching
        /// to the newly selected node's data.
        /// </summary>
        private void mTreeRooms_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            RrxDataGridViewState poGridState = null;
            if (e.Node != null)
            {
                poGridState = null;
                // ColumnCount greater than zero means the grid holds a layout worth saving.
                if (mCurrentData.SurfaceType != RoomSurfaceType.kInvalid && mGrdQuatities.ColumnCount > 0)
                {
                    poGridState = getGrdState(mCurrentData.SurfaceType);
                    if (poGridState != null)
                    {
                        mGrdQuatities.getDataGridViewState(ref poGridState);
                    }
                }
                // The grid's edits go back to the data shown before (none before the first
                // selection), as getDataFromDialog writes them.
                if (mCurrentData.RoomQuantityData != null && mCurrentData.SurfaceType != RoomSurfaceType.kInvalid)
                {
                    getDlgData();
                }
                RrxUiRoomQuantitiesTreeData variant;
                variant = e.Node.Tag as RrxUiRoomQuantitiesTreeData;
                if (variant != null)
                {
                    // mCurrentData takes over the new node's tree data.
                    mCurrentData.op_Assign( variant );
                    if (!mbUpdatingUI)
                    {
                        // The grid is linked to the tree and to the selected node, which
                        // filterRowsUsingTreeView later follows.
                        mGrdQuatities.TreeViewExtended = mTreeRooms;
                        if (e.Node is RrxUiTreeNodeExtended)
                        {
                            mGrdQuatities.TreeViewExtendedRootNode = (e.Node as RrxUiTreeNodeExtended).VirtualNode;
                        }
                        // clearGridStates is true and getDialogData false, since the edits were
                        // written back just above.
                        updateData(true, true, false);
                        poGridState = getGrdState(mCurrentData.SurfaceType);
                        if ((poGridState != null) && (mGrdQuatities.ColumnCount > 0))
                        {
                            mGrdQuatities.setDataGridViewState(poGridState);
                        }
                        // The grid starts collapsed after each selection and the preview follows
                        // the tree, not the grid.
                        mGrdQuatities.collapseAll();
                        mbHighlightUseGrid = false;
                        // Rebuilds the preview highlight for the new node, if the dynamic preview
                        // is on.
                        updateHighlightOnPreviewControl(true, false);
                    }
                 }
            }
        }

        private void mTreeRooms_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node != null)
            {
                if (mTreeRooms.SelectedNodes != null)
                {
                    // Renaming is allowed only for a single selected element or face node that is
                    // not ignored.
                    if ((mTreeRooms.SelectedNodes.size() < 0) || (mTreeRooms.SelectedNodes.size() > 1))
                    {
                        e.CancelEdit = true;
                        return;
                    }
                }
                // Only element and face nodes can be renamed, and not while they are ignored;
                // other levels cancel the edit.
                RrxUiRoomQuantitiesTreeData tag = e.Node.Tag as RrxUiRoomQuantitiesTreeData;
                if (tag != null)
                {
                    if ((tag.TreeLevel != RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement) && (tag.TreeLevel != RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace))
                    {
                        e.CancelEdit = true;
                    }
                    else if ((tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace && tag.FaceData.Ignore) || (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement && tag.SurfaceData.Ignore))
                    {
                        e.CancelEdit = true;
                    }
                }
            }
        }

        private void mTreeRooms_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A null label means the edit was cancelled, and nothing changes.
            if (e.Node != null && e.Label != null)
            {
                RrxUiRoomQuantitiesTreeData tag = e.Node.Tag as RrxUiRoomQuantitiesTreeData;
                if (tag != null)
                {
                    RrxUiTreeNodeExtended extended = e.Node as RrxUiTreeNodeExtended;
                    if (extended != null && extended.VirtualNode != null)
                    {
                        if (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kElement && tag.SurfaceData != null)
                        {
                            extended.VirtualNode.Text = e.Label;
                            tag.SurfaceData.Description = e.Label;
                            // Marks the description as changed by the user so it is kept.
                            tag.SurfaceData[RoomSurfaceModifiedFields.kFirst] = true;
                        }
                        else if (tag.TreeLevel == RrxUiRoomQuantitiesTreeData.RoomQuantitiesTreeLevel.kFace && tag.FaceData != null)
                        {
                            extended.VirtualNode.Text = e.Label;
                            tag.FaceData.Description = e.Label;
                            tag.FaceData[RoomSurfaceModifiedFields.kFirst] = true;
                        }
                        else
                        {
                            return;
                        }
                        // The rename may change which nodes match the filter, so the filter button
                        // shows partial when a filter is active.
                        updateFilterButtonImage(9);
                    }
                }
            }
        }

        private void mTreeRooms_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Expansion changes which expand and collapse actions apply to the selection.
            updateControlStates();
        }
        
        private void mTreeRooms_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            updateControlStates();
        }
        
        private void mTreeRooms_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Delete ignores the selection and Shift+Delete unignores it, each only when the
            // matching menu item is enabled.
            if ((e.KeyCode == Keys.Delete) && !e.Shift && mnuTreeIgnore.Enabled)
            {
                // Plain Delete ignores the selection.
                setIgnoreFlagForTreeSelection(true);
            }
            if (e.Shift && (e.KeyCode == Keys.Delete) && mnuTreeUnignore.Enabled)
            {
                setIgnoreFlagForTreeSelection(false);
            }
        }
        
        private void mTabCtrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching tabs redraws the preview only when the selection changed or the preview is
            // not current.
            if (shouldHighlightBeDone())
            {
                updateHighlightOnPreviewControl(true, false);
            }
        }

        private void mTrack_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the track bar rebuilds the highlight with the new hatch density.
            updateHighlightOnPreviewControl(true, false);
        }

        private void mTrack_Scroll(object sender, EventArgs e)
        {
            // While the mouse is held on the track bar the preview is not redrawn; MouseUp handles
            // it.
            if (MouseButtons == MouseButtons.None)
            {
                updateHighlightOnPreviewControl(true, false);
            }
        }

        /// <summary>
        /// Zoom-to-fit counter. Example: Shown sets it to 0, the first paint zooms and makes it 1,
        /// and the second paint sets it to -1.
        /// </summary>
        int mnForceZoomToFit = 0 ;

        /// <summary>
        /// The counter causes one zoom-to-fit on the first paint after show and then sets itself to
        /// -1, so later paints do nothing.
        /// </summary>
        private void RrxUiRoomQuantities_Paint(object sender, PaintEventArgs e)
        {
            // Any negative value means the one zoom after show is already done.
            int nForceZoomToFit = mnForceZoomToFit;
            if (nForceZoomToFit >= 0)
            {
                if (nForceZoomToFit >= 1)
                {
                    mnForceZoomToFit = -1;
                }
                else
                {
                    zoomToFitInPreviewControl();
                    mnForceZoomToFit++;
                }
            }
        }
        
        public bool SkipCalculation
        {
            // When true, the tree includes rooms the manager reports as deleted, and delete and
            // wall-reduction editing are disabled.
            get
            {
                // Read by outside callers; the setter does not refresh controls that were already
                // set up.
                return mbSkipCalculation;
            }
            set
            {
                mbSkipCalculation = value;
            }
        }
        
        /// <summary>
        /// Element id of the view duplicate used by the preview; null when none exists.
        /// </summary>
        public ElementId ViewClone
        {
            get
            {
                return mViewClone;
            }
            set
            {
                mViewClone = value;
            }
        }

    }
}
