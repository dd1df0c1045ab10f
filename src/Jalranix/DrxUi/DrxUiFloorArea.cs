/*
 * A three-tab Windows Forms dialog edits the gross (GFA), construction (CFA) and net (NFA) floor
 * areas held by one DrxFloorData object, each tab pairing a property grid of entries with radio
 * buttons that switch that area between selection-based and formula-based calculation. Assigning
 * FloorData syncs the radios and fills all three grids. After that, each edit (picking contours,
 * deleting rows, changing a sign, sector or enclosure cell, refreshing rooms, switching method)
 * writes grid contents back into the floor data, calls computeAreas under a kForEdit calculation
 * context, and redraws through applyDataGrid. The selection buttons only store the area kind,
 * prompt type, filter and view in fields and call startSelection; doSelection reads those fields
 * later to run the prompt. Extra total labels for the two German standards are shown only when
 * that standard is current.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;
using Units = Jalranix.DrxEnums.Units;

namespace Jalranix.DrxUi
{
	public class DrxUiFloorArea : DrxUiDialog, DrxIDataPropertiesEditor
	{
		/// <summary>
		/// Floor data being edited; the grids are built from its GFA, CFA and NFA selection arrays,
		/// and computeAreas on it produces every total shown.
		/// </summary>
		private DrxFloorData mFloorData;

		/// <summary>
		/// How the GFA prompt asks for elements, set by the GFA buttons and passed to
		/// selectGFAContours in doSelection; the CFA path does not read it.
		/// </summary>
		private PromptType mPromptType;

		/// <summary>
		/// Which area the pending selection is for; starts at -1, and doSelection returns without
		/// prompting unless it is kGFA or kCFA.
		/// </summary>
		private FloorAreaType mFloorAreaType;

		/// <summary>
		/// View chosen in the GFA/CFA combo at the last selection click; it stays as it was when
		/// the combo has no selection.
		/// </summary>
		private DrxViewData mUseView;

		/// <summary>
		/// Views listed in the GFA and CFA combo boxes, in the same order, so a combo's
		/// SelectedIndex indexes this list directly.
		/// </summary>
		private readonly List<DrxViewData> mViews;

		private List<ElementId> mElementsToHighlight;

		private List<DrxGeRing> mContoursToHighlight;

		private ElementSet mFirstContourElements;

		/// <summary>
		/// Element filter for the CFA prompt; automatic detection leaves it as the previous CFA
		/// button set it, starting at kConstructionElements.
		/// </summary>
		private DrxAreasPrompt.SelectCFAElementsFilterType mCFAElementsFilterType;

		/// <summary>
		/// False until the first setDataToDialog call, which only arms it; every later call
		/// rebuilds the grids.
		/// </summary>
		private bool mbAfterSetDataInDialog;

		/// <summary>
		/// Which grid the last highlight request came from, starting at -1; set before
		/// startHighlight runs.
		/// </summary>
		private FloorAreaType mActiveGrid;

		private Button btnCancel;

		private Button btnOk;

		private TabControl tabCtrl;

		private TabPage pageGrossFA;

		private TabPage pageNetFa;

		private TabPage pageConstructionFa;

		private GroupBox groupBoxGFACalcMethod;

		private Button butGFASelAutomaticDetection;

		private GroupBox groupBoxCFACalcMethod;

		private GroupBox groupBoxNFACalcMethod;

		private Button butNFASel;

		private DrxUiPropertyGridView gridCFA;

		private DrxUiPropertyGridView gridGFA;

		private DrxUiPropertyGridView gridNFA;

		private ContextMenuStrip cmsGridCFA;

		private ToolStripMenuItem cmsItemCFAAddRow;

		private ToolStripMenuItem cmsItemCFADeleteRow;

		private ContextMenuStrip cmsGridNFA;

		private ToolStripMenuItem cmsItemNFADeleteRow;

		private RadioButton rbGFASelect;

		private RadioButton rbCFAFormula;

		private RadioButton rbCFASelect;

		private RadioButton rbGFAFormula;

		private RadioButton rbNFAFormula;

		private RadioButton rbNFATotalRegisteredRooms;

		private Button butGFASelContours;

		private Button butCFASelConstructionElements;

		private Button butCFASelClosedContours;

		private Button butCFASelAutomaticDetection;

		private ToolTip toolTipImageButtons;

		private Label labelGFA_Total_A;

		private Label labelGFA_Total_B;

		private Label labelGFA_Total_C;

		private Label labelGFA_Total_R;

		private Label labelGFA_Total_S;

		private Label labelGFA_Total;

		private Label labelCFA_Total_A;

		private Label labelCFA_Total_B;

		private Label labelCFA_Total_C;

		private Label labelCFA_Total_R;

		private Label labelCFA_Total_S;

		private Label labelCFA_Total;

		private Label labelNFA_Total_A;

		private Label labelNFA_Total_B;

		private Label labelNFA_Total_C;

		private Label labelNFA_Total_R;

		private Label labelNFA_Total_S;

		private Label labelNFA_Total;

		private Label labelTagLocation;

		private ToolStripMenuItem cmsItemCFAAddRowClosedContours;

		private ToolStripMenuItem cmsItemCFAAddRowConstructionElements;

		private ToolStripMenuItem cmsItemCFAAddRowCurveContourAutomaticDetection;

		private Button Help;

		private GroupBox groupBox1;

		private DrxUiComboBoxExtended cbGFAUseView;

		private Label lblUseView;

		private GroupBox groupBox2;

		private DrxUiComboBoxExtended cbCFAUseView;

		private Label label1;

		private GroupBox groupBox3;

		private DrxUiComboBoxExtended cbNFAUseView;

		private Label label2;

		private ToolStripMenuItem cmsItemCFAHighlight;

		private ToolStripMenuItem cmsItemNFAHighlight;

		private Button btnCFAHighlight;

		private Button btnGFAHighlight;

		private Button btnNFAHighlight;

		private ContextMenuStrip cmsGridGFA;

		private ToolStripMenuItem addRowToolStripMenuItem;

		private ToolStripMenuItem cmsItemGFAAddRowWallAndCurveContourAutomaticDetection;

		private ToolStripMenuItem cmsItemGFAAddRowCurveContour;

		private ToolStripMenuItem cmsItemGFADeleteRow;

		private ToolStripMenuItem cmsItemGFAHighlight;

		private Label labelGFAMethodOfCalculation;

		private Label labelCFAMethodOfCalculation;

		private Label labelNFAMethodOfCalculation;

		private ToolTip toolTip1;

		protected ImageList bitBtnImgList;

		private Button btnDeleteGFA;

		private GroupBox groupBox4;

		private GroupBox groupBox5;

		private Button btnDeleteCFA;

		private GroupBox groupBox6;

		private Button button3;

		private Button btnDeleteNFA;

		/// <summary>
		/// Container for the tooltips, image list and context menus built in InitializeComponent,
		/// released by disposeComponents.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The setter ignores null and keeps the previous floor data, so the grids and radios are
		/// not cleared by a null assignment.
		/// </summary>
		public DrxFloorData FloorData
		{
			get
			{
				return mFloorData;
			}
			set
			{
				if (value != null)
				{
					mFloorData = value;
					// Radios are synced first, with their handlers detached inside, so loading
					// data never triggers the confirm-and-clear logic of the method switch.
					updateRbCheckedStatus();
					// All three tabs are rebuilt from scratch (kYes) because every grid belongs to
					// the newly assigned data.
					applyDataGFAGrid(YesNo.kYes);
					applyDataCFAGrid(YesNo.kYes);
					applyDataNFAGrid(YesNo.kYes);
				}
			}
		}

		public PromptType PromptType
		{
			get
			{
				return mPromptType;
			}
			set
			{
				mPromptType = value;
			}
		}

		public FloorAreaType FloorAreaType
		{
			get
			{
				return mFloorAreaType;
			}
			set
			{
				mFloorAreaType = value;
			}
		}

		public DrxViewData UseView
		{
			get
			{
				return mUseView;
			}
			set
			{
				mUseView = value;
			}
		}

		public List<ElementId> ElementsToHighlight
		{
			get
			{
				return mElementsToHighlight;
			}
			set
			{
				mElementsToHighlight = value;
			}
		}

		public List<DrxGeRing> ContoursToHighlight
		{
			get
			{
				return mContoursToHighlight;
			}
			set
			{
				mContoursToHighlight = value;
			}
		}

		public ElementSet FirstContourElements
		{
			get
			{
				return mFirstContourElements;
			}
			set
			{
				mFirstContourElements = value;
			}
		}

		public DrxAreasPrompt.SelectCFAElementsFilterType CFAElementsFilterType
		{
			get
			{
				return mCFAElementsFilterType;
			}
			set
			{
				mCFAElementsFilterType = value;
			}
		}

		/// <summary>
		/// Builds the controls, wires the three grids to this editor, fills the view combos, and
		/// adapts labels to the current area calculation standard; any exception disposes the
		/// half-built form and is rethrown.
		/// </summary>
		public DrxUiFloorArea(string sTagLocation, DrxIFormatQuantityData prompt)
			: base("FloorArea", prompt)
		{
			mViews = new List<DrxViewData>();
			try
			{
				InitializeComponent();
				mbAfterSetDataInDialog = false;
				// -1 is outside the enum's named values and marks that no grid has requested a
				// highlight yet.
				mActiveGrid = (FloorAreaType)(-1);
				DataGridView gfaGridView = gridGFA;
				DrxUiUtil.fixDataGridView(ref gfaGridView);
				// Registering this dialog as the grid's data property editor lets the grid call
				// back into its DrxIDataPropertiesEditor members.
				gridGFA.PropertyArrayArray.DataPropertyEditor = this;
				DataGridView cfaGridView = gridCFA;
				DrxUiUtil.fixDataGridView(ref cfaGridView);
				gridCFA.PropertyArrayArray.DataPropertyEditor = this;
				DataGridView nfaGridView = gridNFA;
				DrxUiUtil.fixDataGridView(ref nfaGridView);
				gridNFA.PropertyArrayArray.DataPropertyEditor = this;
				DrxUtil.makeTransparentBitmapButton(butGFASelAutomaticDetection, 1, 1);
				DrxUtil.makeTransparentBitmapButton(butGFASelContours, 1, 1);
				DrxUtil.makeTransparentBitmapButton(butCFASelConstructionElements, 1, 1);
				DrxUtil.makeTransparentBitmapButton(butCFASelClosedContours, 1, 1);
				DrxUtil.makeTransparentBitmapButton(butCFASelAutomaticDetection, 1, 1);
				DrxUtil.makeTransparentBitmapButton(butNFASel, 15, 1);
				DrxUtil.makeTransparentBitmapButton(btnGFAHighlight, 1, 1);
				DrxUtil.makeTransparentBitmapButton(btnCFAHighlight, 1, 1);
				DrxUtil.makeTransparentBitmapButton(btnNFAHighlight, 1, 1);
				DrxUiManager.instance().fixButtonImage(butGFASelAutomaticDetection);
				DrxUiManager.instance().fixButtonImage(butGFASelContours);
				DrxUiManager.instance().fixButtonImage(butCFASelConstructionElements);
				DrxUiManager.instance().fixButtonImage(butCFASelClosedContours);
				DrxUiManager.instance().fixButtonImage(butCFASelAutomaticDetection);
				DrxUiManager.instance().fixButtonImage(butNFASel);
				// No floor data yet; FloorData must be assigned before any handler that reads
				// mFloorData runs.
				mFloorData = null;
				mFloorAreaType = (FloorAreaType)(-1);
				mPromptType = (PromptType)(-1);
				mCFAElementsFilterType = DrxAreasPrompt.SelectCFAElementsFilterType.kConstructionElements;
				// The tag location is appended to the label's designer text; an empty string
				// blanks the label, and a null one throws on Length and lands in the catch below.
				string text = ((sTagLocation.Length <= 0) ? string.Empty : (labelTagLocation.Text + sTagLocation));
				labelTagLocation.Text = text;
				// Only views that the area calculation module supports are offered; adding to both
				// combos and mViews in the same loop keeps their indexes aligned.
				foreach (DrxViewData view in DrxViewsManager.instance().Views)
				{
					if (DrxViewsManager.instance().checkViewSupportByModule(view.viewType, Modules.kAreaCalculationInternational) == ResultStatus.kOk)
					{
						cbGFAUseView.Items.Add(view.nameForUi);
						cbCFAUseView.Items.Add(view.nameForUi);
						mViews.Add(view);
					}
				}
				// Setting Text on a DropDownList combo selects the matching entry, so the active
				// view is preselected when it is one of those listed.
				cbGFAUseView.Text = DrxViewsManager.instance().getActiveViewNameForUi();
				cbCFAUseView.Text = DrxViewsManager.instance().getActiveViewNameForUi();
				// The NFA combo holds only the item loaded from resources, so it is just pointed
				// at its first entry when one exists.
				if (cbNFAUseView.Items.Count > 0)
				{
					cbNFAUseView.SelectedIndex = 0;
				}
				mElementsToHighlight = new List<ElementId>();
				mContoursToHighlight = new List<DrxGeRing>();
				mFirstContourElements = null;
				// Range labels a, b and c are only meaningful under the kDeu standard and are
				// hidden otherwise.
				if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard != AreaCalculationStandard.kDeu)
				{
					labelGFA_Total_A.Visible = false;
					labelGFA_Total_B.Visible = false;
					labelGFA_Total_C.Visible = false;
					labelCFA_Total_A.Visible = false;
					labelCFA_Total_B.Visible = false;
					labelCFA_Total_C.Visible = false;
					labelNFA_Total_A.Visible = false;
					labelNFA_Total_B.Visible = false;
					labelNFA_Total_C.Visible = false;
				}
				// Enclosure labels R and S apply only under DIN 277 2016, which also swaps several
				// NFA and method texts for resource strings.
				if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard != AreaCalculationStandard.kDeuDIN277_2016)
				{
					labelGFA_Total_R.Visible = false;
					labelGFA_Total_S.Visible = false;
					labelCFA_Total_R.Visible = false;
					labelCFA_Total_S.Visible = false;
					labelNFA_Total_R.Visible = false;
					labelNFA_Total_S.Visible = false;
				}
				else
				{
					DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
					if (resourceManager == null)
					{
						// Without a resource manager the constructor stops here, before the active
						// control and validation buttons are set.
						return;
					}
					rbGFAFormula.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_GFAMethodFormula");
					rbCFAFormula.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_CFAMethodFormula");
					pageNetFa.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_NRAPageTitle");
					rbNFATotalRegisteredRooms.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_NRAMethodTotalRooms");
					rbNFAFormula.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_NRAMethodFormula");
					groupBox3.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_NRAGroupAdd");
					groupBox6.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_NRAGroupGrid");
					groupBoxNFACalcMethod.Text = resourceManager.getString("Task_Dialog_FloorArea_DIN2016_NFAGroupBox");
				}
				ActiveControl = rbGFASelect;
				// Connects OK, Cancel and Help to the base dialog's validation handling; it runs
				// only when construction got this far.
				initValidation(btnOk, btnCancel, Help);
			}
			catch
			{
				// The partly built form is disposed before the exception propagates, since the
				// caller never receives the instance to dispose it.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Disposes the component container and with it the tooltips, image list and context menus
		/// it owns; a null container is skipped.
		/// </summary>
		private void disposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// Rebuilds grids only, not totals or button states; those come from the apply methods.
		/// </summary>
		public override void setDataToDialog()
		{
			if (mbAfterSetDataInDialog)
			{
				// Each grid is cleared before init so rows from the previous state are not kept
				// alongside the new ones.
				gridGFA.clear();
				gridGFA.init(mFloorData.GFASelectionData);
				gridCFA.clear();
				gridCFA.init(mFloorData.CFASelectionData);
				gridNFA.clear();
				gridNFA.init(mFloorData.NFASelectionData);
			}
			mbAfterSetDataInDialog = true;
		}

		/// <summary>
		/// Copies edited grid values back into the three selection arrays; a grid without a
		/// property array is skipped by the null-conditional.
		/// </summary>
		public override void getDataFromDialog()
		{
			gridGFA.PropertyArrayArray?.getDataFromDialog(mFloorData.GFASelectionData);
			gridCFA.PropertyArrayArray?.getDataFromDialog(mFloorData.CFASelectionData);
			gridNFA.PropertyArrayArray?.getDataFromDialog(mFloorData.NFASelectionData);
		}

		public override void dialogShown()
		{
		}

		/// <summary>
		/// Runs the selection the gross or construction floor area buttons started, in the view
		/// chosen for it (the grids were read back before), and shows the entries it added with the
		/// new totals.
		/// </summary>
		public override void doSelection()
		{
			// Only GFA and CFA go through the interactive prompt; NFA rooms are refreshed directly
			// by butNFASel_Click.
			if (mFloorAreaType != FloorAreaType.kGFA && mFloorAreaType != FloorAreaType.kCFA)
			{
				return;
			}
			// With no chosen view, useView stays null and that null is what setActiveView
			// receives.
			Autodesk.Revit.DB.View useView = null;
			if (mUseView != null)
			{
				DrxViewsManager.instance().getViewByNameForUi(mUseView.nameForUi, ref useView);
			}
			DrxViewsManager.instance().setActiveView(useView, true);
			// GFA prompts use the stored prompt type, CFA prompts the stored element filter, so
			// each button's choice reaches the right selector.
			ResultStatus status = (mFloorAreaType == FloorAreaType.kGFA) ? DrxAreasPrompt.selectGFAContours(mFloorData, mPromptType)
				: DrxAreasPrompt.selectCFAContours(mFloorData, mCFAElementsFilterType);
			// Totals and grids are only refreshed when the prompt returned kOk; otherwise the data
			// stays as the grids were read back before the prompt.
			if (status == ResultStatus.kOk)
			{
				using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				// kYes rebuilds the modified grid so the newly added entries appear as rows.
				applyDataGrid(mFloorAreaType, YesNo.kYes);
			}
		}

		/// <summary>
		/// Chooses the help topic by the selected tab; without a resource manager both ref values
		/// are left as the caller passed them.
		/// </summary>
		public override void getHelpPage(ref string helpFileName, ref string helpPage)
		{
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			if (resourceManager != null)
			{
				helpFileName = resourceManager.getString("HELP_FILENAME");
				if (tabCtrl.SelectedTab == pageGrossFA)
				{
					helpPage = resourceManager.getString("HELP_PAGE_FLOOR_AREAS_ADD_GFA");
				}
				else if (tabCtrl.SelectedTab == pageConstructionFa)
				{
					helpPage = resourceManager.getString("HELP_PAGE_FLOOR_AREAS_ADD_CFA");
				}
				else if (tabCtrl.SelectedTab == pageNetFa)
				{
					helpPage = resourceManager.getString("HELP_PAGE_FLOOR_AREAS_ADD_NFA");
				}
			}
		}

		/// <summary>
		/// The three grids are registered with the base window state for automatic saving.
		/// </summary>
		public override void addControlsToWindowState()
		{
			mWindowState.AddControlForAutoSave(gridGFA);
			mWindowState.AddControlForAutoSave(gridCFA);
			mWindowState.AddControlForAutoSave(gridNFA);
		}

		public override void subdialogClosed(DrxUiDialog dlg, DialogResult res)
		{
		}

		/// <summary>
		/// Editor callback that reports success without changing data.
		/// </summary>
		public virtual ResultStatus getCurrentData(ref DrxIDataProperties data)
		{
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Editor callback; no subdialog is opened and success is reported.
		/// </summary>
		public virtual ResultStatus startSubdialog(object value)
		{
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Recomputes areas when a grid cell that affects totals changes: sign always, sector under
		/// kDeu, enclosure under DIN 277 2016. GFA and CFA cells are matched by the CFA property
		/// names, NFA cells by UI string resources. Grids are told apart by control Name, and the
		/// computeAreas status is returned.
		/// </summary>
		public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
		{
			if (DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational) == null)
			{
				// Checked before anything else so the method reports kInvalidInput when no
				// resource strings are available.
				return ResultStatus.kInvalidInput;
			}
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			bool isDeu = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeu;
			bool isDeuDIN277_2016 = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeuDIN277_2016;
			// Only the event whose value is 0 leads to recalculation; every other event is
			// accepted unchanged.
			if (propEvent != 0)
			{
				return ResultStatus.kOk;
			}
			if (!(obj is DrxPropertyBase drxPropertyBase))
			{
				return ResultStatus.kInvalidInput;
			}
			// Both the GFA and CFA branches use the CFA property names, so a sign, sector or
			// enclosure column in either grid triggers the recalculation.
			if (DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSign) == drxPropertyBase.Name || (isDeu && DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSector) == drxPropertyBase.Name) || (isDeuDIN277_2016 && DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kEnclosure) == drxPropertyBase.Name))
			{
				if (ctrl.Name == gridGFA.Name)
				{
					gridGFA.PropertyArrayArray?.getDataFromDialog(mFloorData.GFASelectionData);
					ResultStatus status = mFloorData.computeAreas(drxFloorAreaCalculationContext);
					// kNo keeps the edited grid's rows as they are and refreshes only its totals
					// and buttons, while tabs on a formula are still rebuilt by applyDataGrid.
					applyDataGrid(FloorAreaType.kGFA, YesNo.kNo);
					return status;
				}
				if (ctrl.Name == gridCFA.Name)
				{
					gridCFA.PropertyArrayArray?.getDataFromDialog(mFloorData.CFASelectionData);
					ResultStatus status = mFloorData.computeAreas(drxFloorAreaCalculationContext);
					applyDataGrid(FloorAreaType.kCFA, YesNo.kNo);
					return status;
				}
			}
			// NFA sector cells count only under kDeu, and the enclosure cell below only under DIN
			// 277 2016; other NFA edits leave totals untouched.
			if (DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFASector) == drxPropertyBase.Name && ctrl.Name == gridNFA.Name && isDeu)
			{
				gridNFA.PropertyArrayArray?.getDataFromDialog(mFloorData.NFASelectionData);
				ResultStatus status = mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kNFA, YesNo.kNo);
				return status;
			}
			if (DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAEnclosure) == drxPropertyBase.Name && ctrl.Name == gridNFA.Name && isDeuDIN277_2016)
			{
				gridNFA.PropertyArrayArray?.getDataFromDialog(mFloorData.NFASelectionData);
				ResultStatus status = mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kNFA, YesNo.kNo);
				return status;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// No sub-array is provided; dataArr is always set to null.
		/// </summary>
		public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr)
		{
			dataArr = null;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Designer layout for the three tabs. Several events share handlers: the context menu
		/// add-row items reuse the matching selection button handlers, the delete buttons reuse the
		/// context menu delete handlers, and each highlight button shares its handler with its menu
		/// item. Only rbGFASelect, rbCFASelect and rbNFATotalRegisteredRooms have CheckedChanged
		/// handlers, so switching method raises one event per tab.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Jalranix.DrxUi.DrxUiFloorArea));
			pageConstructionFa = new System.Windows.Forms.TabPage();
			btnCFAHighlight = new System.Windows.Forms.Button();
			groupBox2 = new System.Windows.Forms.GroupBox();
			cbCFAUseView = new DrxUiComboBoxExtended();
			butCFASelAutomaticDetection = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			butCFASelConstructionElements = new System.Windows.Forms.Button();
			butCFASelClosedContours = new System.Windows.Forms.Button();
			labelCFA_Total_A = new System.Windows.Forms.Label();
			labelCFA_Total_B = new System.Windows.Forms.Label();
			labelCFA_Total_C = new System.Windows.Forms.Label();
			labelCFA_Total_R = new System.Windows.Forms.Label();
			labelCFA_Total_S = new System.Windows.Forms.Label();
			labelCFA_Total = new System.Windows.Forms.Label();
			gridCFA = new Jalranix.DrxUi.DrxUiPropertyGridView();
			cmsGridCFA = new System.Windows.Forms.ContextMenuStrip(components);
			cmsItemCFAAddRow = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemCFAAddRowConstructionElements = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemCFAAddRowCurveContourAutomaticDetection = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemCFAAddRowClosedContours = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemCFADeleteRow = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemCFAHighlight = new System.Windows.Forms.ToolStripMenuItem();
			groupBoxCFACalcMethod = new System.Windows.Forms.GroupBox();
			labelCFAMethodOfCalculation = new System.Windows.Forms.Label();
			rbCFAFormula = new System.Windows.Forms.RadioButton();
			rbCFASelect = new System.Windows.Forms.RadioButton();
			groupBox5 = new System.Windows.Forms.GroupBox();
			btnDeleteCFA = new System.Windows.Forms.Button();
			bitBtnImgList = new System.Windows.Forms.ImageList(components);
			gridGFA = new Jalranix.DrxUi.DrxUiPropertyGridView();
			cmsGridGFA = new System.Windows.Forms.ContextMenuStrip(components);
			addRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemGFAAddRowWallAndCurveContourAutomaticDetection = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemGFAAddRowCurveContour = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemGFADeleteRow = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemGFAHighlight = new System.Windows.Forms.ToolStripMenuItem();
			gridNFA = new Jalranix.DrxUi.DrxUiPropertyGridView();
			cmsGridNFA = new System.Windows.Forms.ContextMenuStrip(components);
			cmsItemNFADeleteRow = new System.Windows.Forms.ToolStripMenuItem();
			cmsItemNFAHighlight = new System.Windows.Forms.ToolStripMenuItem();
			btnCancel = new System.Windows.Forms.Button();
			btnOk = new System.Windows.Forms.Button();
			tabCtrl = new System.Windows.Forms.TabControl();
			pageGrossFA = new System.Windows.Forms.TabPage();
			groupBox1 = new System.Windows.Forms.GroupBox();
			cbGFAUseView = new DrxUiComboBoxExtended();
			butGFASelContours = new System.Windows.Forms.Button();
			lblUseView = new System.Windows.Forms.Label();
			butGFASelAutomaticDetection = new System.Windows.Forms.Button();
			labelGFA_Total_A = new System.Windows.Forms.Label();
			labelGFA_Total_B = new System.Windows.Forms.Label();
			labelGFA_Total_C = new System.Windows.Forms.Label();
			labelGFA_Total_R = new System.Windows.Forms.Label();
			labelGFA_Total_S = new System.Windows.Forms.Label();
			labelGFA_Total = new System.Windows.Forms.Label();
			btnGFAHighlight = new System.Windows.Forms.Button();
			groupBoxGFACalcMethod = new System.Windows.Forms.GroupBox();
			labelGFAMethodOfCalculation = new System.Windows.Forms.Label();
			rbGFAFormula = new System.Windows.Forms.RadioButton();
			rbGFASelect = new System.Windows.Forms.RadioButton();
			groupBox4 = new System.Windows.Forms.GroupBox();
			btnDeleteGFA = new System.Windows.Forms.Button();
			pageNetFa = new System.Windows.Forms.TabPage();
			btnNFAHighlight = new System.Windows.Forms.Button();
			groupBox3 = new System.Windows.Forms.GroupBox();
			cbNFAUseView = new DrxUiComboBoxExtended();
			label2 = new System.Windows.Forms.Label();
			butNFASel = new System.Windows.Forms.Button();
			labelNFA_Total_A = new System.Windows.Forms.Label();
			labelNFA_Total_B = new System.Windows.Forms.Label();
			labelNFA_Total_C = new System.Windows.Forms.Label();
			labelNFA_Total_R = new System.Windows.Forms.Label();
			labelNFA_Total_S = new System.Windows.Forms.Label();
			labelNFA_Total = new System.Windows.Forms.Label();
			groupBoxNFACalcMethod = new System.Windows.Forms.GroupBox();
			labelNFAMethodOfCalculation = new System.Windows.Forms.Label();
			rbNFAFormula = new System.Windows.Forms.RadioButton();
			rbNFATotalRegisteredRooms = new System.Windows.Forms.RadioButton();
			groupBox6 = new System.Windows.Forms.GroupBox();
			btnDeleteNFA = new System.Windows.Forms.Button();
			toolTipImageButtons = new System.Windows.Forms.ToolTip(components);
			button3 = new System.Windows.Forms.Button();
			labelTagLocation = new System.Windows.Forms.Label();
			Help = new System.Windows.Forms.Button();
			toolTip1 = new System.Windows.Forms.ToolTip(components);
			pageConstructionFa.SuspendLayout();
			groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)gridCFA).BeginInit();
			cmsGridCFA.SuspendLayout();
			groupBoxCFACalcMethod.SuspendLayout();
			groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)gridGFA).BeginInit();
			cmsGridGFA.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)gridNFA).BeginInit();
			cmsGridNFA.SuspendLayout();
			tabCtrl.SuspendLayout();
			pageGrossFA.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBoxGFACalcMethod.SuspendLayout();
			groupBox4.SuspendLayout();
			pageNetFa.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBoxNFACalcMethod.SuspendLayout();
			groupBox6.SuspendLayout();
			base.SuspendLayout();
			pageConstructionFa.Controls.Add(btnCFAHighlight);
			pageConstructionFa.Controls.Add(groupBox2);
			pageConstructionFa.Controls.Add(labelCFA_Total_A);
			pageConstructionFa.Controls.Add(labelCFA_Total_B);
			pageConstructionFa.Controls.Add(labelCFA_Total_C);
			pageConstructionFa.Controls.Add(labelCFA_Total_R);
			pageConstructionFa.Controls.Add(labelCFA_Total_S);
			pageConstructionFa.Controls.Add(labelCFA_Total);
			pageConstructionFa.Controls.Add(gridCFA);
			pageConstructionFa.Controls.Add(groupBoxCFACalcMethod);
			pageConstructionFa.Controls.Add(groupBox5);
			resources.ApplyResources(pageConstructionFa, "pageConstructionFa");
			pageConstructionFa.Name = "pageConstructionFa";
			pageConstructionFa.UseVisualStyleBackColor = true;
			btnCFAHighlight.BackColor = System.Drawing.SystemColors.Control;
			btnCFAHighlight.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(btnCFAHighlight, "btnCFAHighlight");
			btnCFAHighlight.Name = "btnCFAHighlight";
			toolTipImageButtons.SetToolTip(btnCFAHighlight, resources.GetString("btnCFAHighlight.ToolTip"));
			btnCFAHighlight.UseVisualStyleBackColor = false;
			btnCFAHighlight.Click += new System.EventHandler(doHighlightCFA);
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Controls.Add(cbCFAUseView);
			groupBox2.Controls.Add(butCFASelAutomaticDetection);
			groupBox2.Controls.Add(label1);
			groupBox2.Controls.Add(butCFASelConstructionElements);
			groupBox2.Controls.Add(butCFASelClosedContours);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			resources.ApplyResources(cbCFAUseView, "cbCFAUseView");
			cbCFAUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbCFAUseView.FormattingEnabled = true;
			cbCFAUseView.Name = "cbCFAUseView";
			cbCFAUseView.SelectedIndexChanged += new System.EventHandler(cbCFAUseView_SelectedIndexChanged);
			resources.ApplyResources(butCFASelAutomaticDetection, "butCFASelAutomaticDetection");
			butCFASelAutomaticDetection.Name = "butCFASelAutomaticDetection";
			toolTipImageButtons.SetToolTip(butCFASelAutomaticDetection, resources.GetString("butCFASelAutomaticDetection.ToolTip"));
			butCFASelAutomaticDetection.UseVisualStyleBackColor = true;
			butCFASelAutomaticDetection.Click += new System.EventHandler(butCFASelAutomaticDetection_Click);
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(butCFASelConstructionElements, "butCFASelConstructionElements");
			butCFASelConstructionElements.Name = "butCFASelConstructionElements";
			toolTipImageButtons.SetToolTip(butCFASelConstructionElements, resources.GetString("butCFASelConstructionElements.ToolTip"));
			butCFASelConstructionElements.UseVisualStyleBackColor = true;
			butCFASelConstructionElements.Click += new System.EventHandler(butCFASelConstructionElements_Click);
			resources.ApplyResources(butCFASelClosedContours, "butCFASelClosedContours");
			butCFASelClosedContours.Name = "butCFASelClosedContours";
			toolTipImageButtons.SetToolTip(butCFASelClosedContours, resources.GetString("butCFASelClosedContours.ToolTip"));
			butCFASelClosedContours.UseVisualStyleBackColor = true;
			butCFASelClosedContours.Click += new System.EventHandler(butCFASelClosedContours_Click);
			resources.ApplyResources(labelCFA_Total_S, "labelCFA_Total_S");
			labelCFA_Total_S.Name = "labelCFA_Total_S";
			resources.ApplyResources(labelCFA_Total_R, "labelCFA_Total_R");
			labelCFA_Total_R.Name = "labelCFA_Total_R";
			resources.ApplyResources(labelCFA_Total_C, "labelCFA_Total_C");
			labelCFA_Total_C.Name = "labelCFA_Total_C";
			resources.ApplyResources(labelCFA_Total_B, "labelCFA_Total_B");
			labelCFA_Total_B.Name = "labelCFA_Total_B";
			resources.ApplyResources(labelCFA_Total_A, "labelCFA_Total_A");
			labelCFA_Total_A.Name = "labelCFA_Total_A";
			resources.ApplyResources(labelCFA_Total, "labelCFA_Total");
			labelCFA_Total.Name = "labelCFA_Total";
			gridCFA.AllowUserToAddRows = false;
			gridCFA.AllowUserToDeleteRows = false;
			resources.ApplyResources(gridCFA, "gridCFA");
			gridCFA.BackgroundColor = System.Drawing.SystemColors.Window;
			gridCFA.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			gridCFA.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			gridCFA.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			gridCFA.ContextMenuStrip = cmsGridCFA;
			gridCFA.DefaultColWidths = "90,139,50,80";
			gridCFA.EnableHeadersVisualStyles = false;
			gridCFA.FirstRowDataId = null;
			gridCFA.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			gridCFA.MessageWhenEmpty = "";
			gridCFA.Name = "gridCFA";
			gridCFA.RowHeightAdjustment = 0;
			gridCFA.ShowChangedCells = false;
			gridCFA.ShowMessageWhenEmpty = false;
			cmsGridCFA.Items.AddRange(new System.Windows.Forms.ToolStripItem[3] { cmsItemCFAAddRow, cmsItemCFADeleteRow, cmsItemCFAHighlight });
			cmsGridCFA.Name = "cmsGrdRooms";
			resources.ApplyResources(cmsGridCFA, "cmsGridCFA");
			cmsItemCFAAddRow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[3] { cmsItemCFAAddRowConstructionElements, cmsItemCFAAddRowCurveContourAutomaticDetection, cmsItemCFAAddRowClosedContours });
			cmsItemCFAAddRow.Name = "cmsItemCFAAddRow";
			resources.ApplyResources(cmsItemCFAAddRow, "cmsItemCFAAddRow");
			cmsItemCFAAddRowConstructionElements.Name = "cmsItemCFAAddRowConstructionElements";
			resources.ApplyResources(cmsItemCFAAddRowConstructionElements, "cmsItemCFAAddRowConstructionElements");
			cmsItemCFAAddRowConstructionElements.Click += new System.EventHandler(butCFASelConstructionElements_Click);
			cmsItemCFAAddRowCurveContourAutomaticDetection.Name = "cmsItemCFAAddRowCurveContourAutomaticDetection";
			resources.ApplyResources(cmsItemCFAAddRowCurveContourAutomaticDetection, "cmsItemCFAAddRowCurveContourAutomaticDetection");
			cmsItemCFAAddRowCurveContourAutomaticDetection.Click += new System.EventHandler(butCFASelAutomaticDetection_Click);
			cmsItemCFAAddRowClosedContours.Name = "cmsItemCFAAddRowClosedContours";
			resources.ApplyResources(cmsItemCFAAddRowClosedContours, "cmsItemCFAAddRowClosedContours");
			cmsItemCFAAddRowClosedContours.Click += new System.EventHandler(butCFASelClosedContours_Click);
			cmsItemCFADeleteRow.Name = "cmsItemCFADeleteRow";
			resources.ApplyResources(cmsItemCFADeleteRow, "cmsItemCFADeleteRow");
			cmsItemCFADeleteRow.Click += new System.EventHandler(cmsItemCFADeleteRow_Click);
			cmsItemCFAHighlight.Name = "cmsItemCFAHighlight";
			resources.ApplyResources(cmsItemCFAHighlight, "cmsItemCFAHighlight");
			cmsItemCFAHighlight.Click += new System.EventHandler(doHighlightCFA);
			resources.ApplyResources(groupBoxCFACalcMethod, "groupBoxCFACalcMethod");
			groupBoxCFACalcMethod.Controls.Add(labelCFAMethodOfCalculation);
			groupBoxCFACalcMethod.Controls.Add(rbCFAFormula);
			groupBoxCFACalcMethod.Controls.Add(rbCFASelect);
			groupBoxCFACalcMethod.Name = "groupBoxCFACalcMethod";
			groupBoxCFACalcMethod.TabStop = false;
			resources.ApplyResources(labelCFAMethodOfCalculation, "labelCFAMethodOfCalculation");
			labelCFAMethodOfCalculation.Name = "labelCFAMethodOfCalculation";
			resources.ApplyResources(rbCFAFormula, "rbCFAFormula");
			rbCFAFormula.Name = "rbCFAFormula";
			rbCFAFormula.TabStop = true;
			rbCFAFormula.UseVisualStyleBackColor = true;
			resources.ApplyResources(rbCFASelect, "rbCFASelect");
			rbCFASelect.Checked = true;
			rbCFASelect.Name = "rbCFASelect";
			rbCFASelect.TabStop = true;
			rbCFASelect.UseVisualStyleBackColor = true;
			rbCFASelect.CheckedChanged += new System.EventHandler(rbCFASelect_CheckedChanged);
			resources.ApplyResources(groupBox5, "groupBox5");
			groupBox5.Controls.Add(btnDeleteCFA);
			groupBox5.Name = "groupBox5";
			groupBox5.TabStop = false;
			resources.ApplyResources(btnDeleteCFA, "btnDeleteCFA");
			btnDeleteCFA.ImageList = bitBtnImgList;
			btnDeleteCFA.Name = "btnDeleteCFA";
			toolTipImageButtons.SetToolTip(btnDeleteCFA, resources.GetString("btnDeleteCFA.ToolTip"));
			btnDeleteCFA.UseVisualStyleBackColor = true;
			btnDeleteCFA.Click += new System.EventHandler(cmsItemCFADeleteRow_Click);
			bitBtnImgList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("bitBtnImgList.ImageStream");
			bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
			bitBtnImgList.Images.SetKeyName(0, "items_del.png");
			bitBtnImgList.Images.SetKeyName(1, "expand.bmp");
			bitBtnImgList.Images.SetKeyName(2, "collapse.bmp");
			bitBtnImgList.Images.SetKeyName(3, "");
			bitBtnImgList.Images.SetKeyName(4, "");
			gridGFA.AllowUserToAddRows = false;
			gridGFA.AllowUserToDeleteRows = false;
			resources.ApplyResources(gridGFA, "gridGFA");
			gridGFA.BackgroundColor = System.Drawing.SystemColors.Window;
			gridGFA.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			gridGFA.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			gridGFA.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			gridGFA.ContextMenuStrip = cmsGridGFA;
			gridGFA.DefaultColWidths = "79,130,30,50,70";
			gridGFA.EnableHeadersVisualStyles = false;
			gridGFA.FirstRowDataId = null;
			gridGFA.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			gridGFA.MessageWhenEmpty = "";
			gridGFA.Name = "gridGFA";
			gridGFA.RowHeightAdjustment = 0;
			gridGFA.ShowChangedCells = false;
			gridGFA.ShowMessageWhenEmpty = false;
			cmsGridGFA.Items.AddRange(new System.Windows.Forms.ToolStripItem[3] { addRowToolStripMenuItem, cmsItemGFADeleteRow, cmsItemGFAHighlight });
			cmsGridGFA.Name = "cmsGridGFA";
			resources.ApplyResources(cmsGridGFA, "cmsGridGFA");
			addRowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[2] { cmsItemGFAAddRowWallAndCurveContourAutomaticDetection, cmsItemGFAAddRowCurveContour });
			addRowToolStripMenuItem.Name = "addRowToolStripMenuItem";
			resources.ApplyResources(addRowToolStripMenuItem, "addRowToolStripMenuItem");
			cmsItemGFAAddRowWallAndCurveContourAutomaticDetection.Name = "cmsItemGFAAddRowWallAndCurveContourAutomaticDetection";
			resources.ApplyResources(cmsItemGFAAddRowWallAndCurveContourAutomaticDetection, "cmsItemGFAAddRowWallAndCurveContourAutomaticDetection");
			cmsItemGFAAddRowWallAndCurveContourAutomaticDetection.Click += new System.EventHandler(butGFASelAutomaticDetection_Click);
			cmsItemGFAAddRowCurveContour.Name = "cmsItemGFAAddRowCurveContour";
			resources.ApplyResources(cmsItemGFAAddRowCurveContour, "cmsItemGFAAddRowCurveContour");
			cmsItemGFAAddRowCurveContour.Click += new System.EventHandler(butGFASelContours_Click);
			cmsItemGFADeleteRow.Name = "cmsItemGFADeleteRow";
			resources.ApplyResources(cmsItemGFADeleteRow, "cmsItemGFADeleteRow");
			cmsItemGFADeleteRow.Click += new System.EventHandler(cmsItemGFADeleteRow_Click);
			cmsItemGFAHighlight.Name = "cmsItemGFAHighlight";
			resources.ApplyResources(cmsItemGFAHighlight, "cmsItemGFAHighlight");
			cmsItemGFAHighlight.Click += new System.EventHandler(doHighlightGFA);
			gridNFA.AllowUserToAddRows = false;
			gridNFA.AllowUserToDeleteRows = false;
			resources.ApplyResources(gridNFA, "gridNFA");
			gridNFA.BackgroundColor = System.Drawing.SystemColors.Window;
			gridNFA.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			gridNFA.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			gridNFA.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			gridNFA.ContextMenuStrip = cmsGridNFA;
			gridNFA.DefaultColWidths = "60,100,80,50,50";
			gridNFA.EnableHeadersVisualStyles = false;
			gridNFA.FirstRowDataId = null;
			gridNFA.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			gridNFA.MessageWhenEmpty = "";
			gridNFA.Name = "gridNFA";
			gridNFA.RowHeightAdjustment = 0;
			gridNFA.ShowChangedCells = false;
			gridNFA.ShowMessageWhenEmpty = false;
			cmsGridNFA.Items.AddRange(new System.Windows.Forms.ToolStripItem[2] { cmsItemNFADeleteRow, cmsItemNFAHighlight });
			cmsGridNFA.Name = "cmsGrdRooms";
			resources.ApplyResources(cmsGridNFA, "cmsGridNFA");
			cmsItemNFADeleteRow.Name = "cmsItemNFADeleteRow";
			resources.ApplyResources(cmsItemNFADeleteRow, "cmsItemNFADeleteRow");
			cmsItemNFADeleteRow.Click += new System.EventHandler(cmsItemNFADeleteRow_Click);
			cmsItemNFAHighlight.Name = "cmsItemNFAHighlight";
			resources.ApplyResources(cmsItemNFAHighlight, "cmsItemNFAHighlight");
			cmsItemNFAHighlight.Click += new System.EventHandler(doHighlightNFA);
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Name = "btnCancel";
			btnCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(btnOk, "btnOk");
			btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			btnOk.Name = "btnOk";
			btnOk.UseVisualStyleBackColor = true;
			resources.ApplyResources(tabCtrl, "tabCtrl");
			tabCtrl.Controls.Add(pageGrossFA);
			tabCtrl.Controls.Add(pageConstructionFa);
			tabCtrl.Controls.Add(pageNetFa);
			tabCtrl.Name = "tabCtrl";
			tabCtrl.SelectedIndex = 0;
			pageGrossFA.Controls.Add(groupBox1);
			pageGrossFA.Controls.Add(labelGFA_Total_A);
			pageGrossFA.Controls.Add(labelGFA_Total_B);
			pageGrossFA.Controls.Add(labelGFA_Total_C);
			pageGrossFA.Controls.Add(labelGFA_Total_R);
			pageGrossFA.Controls.Add(labelGFA_Total_S);
			pageGrossFA.Controls.Add(labelGFA_Total);
			pageGrossFA.Controls.Add(btnGFAHighlight);
			pageGrossFA.Controls.Add(gridGFA);
			pageGrossFA.Controls.Add(groupBoxGFACalcMethod);
			pageGrossFA.Controls.Add(groupBox4);
			resources.ApplyResources(pageGrossFA, "pageGrossFA");
			pageGrossFA.Name = "pageGrossFA";
			pageGrossFA.UseVisualStyleBackColor = true;
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(cbGFAUseView);
			groupBox1.Controls.Add(butGFASelContours);
			groupBox1.Controls.Add(lblUseView);
			groupBox1.Controls.Add(butGFASelAutomaticDetection);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			resources.ApplyResources(cbGFAUseView, "cbGFAUseView");
			cbGFAUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbGFAUseView.FormattingEnabled = true;
			cbGFAUseView.Name = "cbGFAUseView";
			cbGFAUseView.SelectedIndexChanged += new System.EventHandler(cbGFAUseView_SelectedIndexChanged);
			resources.ApplyResources(butGFASelContours, "butGFASelContours");
			butGFASelContours.Name = "butGFASelContours";
			toolTipImageButtons.SetToolTip(butGFASelContours, resources.GetString("butGFASelContours.ToolTip"));
			butGFASelContours.UseVisualStyleBackColor = true;
			butGFASelContours.Click += new System.EventHandler(butGFASelContours_Click);
			resources.ApplyResources(lblUseView, "lblUseView");
			lblUseView.Name = "lblUseView";
			resources.ApplyResources(butGFASelAutomaticDetection, "butGFASelAutomaticDetection");
			butGFASelAutomaticDetection.Name = "butGFASelAutomaticDetection";
			toolTipImageButtons.SetToolTip(butGFASelAutomaticDetection, resources.GetString("butGFASelAutomaticDetection.ToolTip"));
			butGFASelAutomaticDetection.UseVisualStyleBackColor = true;
			butGFASelAutomaticDetection.Click += new System.EventHandler(butGFASelAutomaticDetection_Click);
			resources.ApplyResources(labelGFA_Total_S, "labelGFA_Total_S");
			labelGFA_Total_S.Name = "labelGFA_Total_S";
			resources.ApplyResources(labelGFA_Total_R, "labelGFA_Total_R");
			labelGFA_Total_R.Name = "labelGFA_Total_R";
			resources.ApplyResources(labelGFA_Total_C, "labelGFA_Total_C");
			labelGFA_Total_C.Name = "labelGFA_Total_C";
			resources.ApplyResources(labelGFA_Total_B, "labelGFA_Total_B");
			labelGFA_Total_B.Name = "labelGFA_Total_B";
			resources.ApplyResources(labelGFA_Total_A, "labelGFA_Total_A");
			labelGFA_Total_A.Name = "labelGFA_Total_A";
			resources.ApplyResources(labelGFA_Total, "labelGFA_Total");
			labelGFA_Total.Name = "labelGFA_Total";
			btnGFAHighlight.BackColor = System.Drawing.SystemColors.Control;
			btnGFAHighlight.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(btnGFAHighlight, "btnGFAHighlight");
			btnGFAHighlight.Name = "btnGFAHighlight";
			toolTipImageButtons.SetToolTip(btnGFAHighlight, resources.GetString("btnGFAHighlight.ToolTip"));
			btnGFAHighlight.UseVisualStyleBackColor = false;
			btnGFAHighlight.Click += new System.EventHandler(doHighlightGFA);
			resources.ApplyResources(groupBoxGFACalcMethod, "groupBoxGFACalcMethod");
			groupBoxGFACalcMethod.Controls.Add(labelGFAMethodOfCalculation);
			groupBoxGFACalcMethod.Controls.Add(rbGFAFormula);
			groupBoxGFACalcMethod.Controls.Add(rbGFASelect);
			groupBoxGFACalcMethod.Name = "groupBoxGFACalcMethod";
			groupBoxGFACalcMethod.TabStop = false;
			resources.ApplyResources(labelGFAMethodOfCalculation, "labelGFAMethodOfCalculation");
			labelGFAMethodOfCalculation.Name = "labelGFAMethodOfCalculation";
			resources.ApplyResources(rbGFAFormula, "rbGFAFormula");
			rbGFAFormula.Name = "rbGFAFormula";
			rbGFAFormula.TabStop = true;
			rbGFAFormula.UseVisualStyleBackColor = true;
			resources.ApplyResources(rbGFASelect, "rbGFASelect");
			rbGFASelect.Checked = true;
			rbGFASelect.Name = "rbGFASelect";
			rbGFASelect.TabStop = true;
			rbGFASelect.UseVisualStyleBackColor = true;
			rbGFASelect.CheckedChanged += new System.EventHandler(rbGFASelect_CheckedChanged);
			resources.ApplyResources(groupBox4, "groupBox4");
			groupBox4.Controls.Add(btnDeleteGFA);
			groupBox4.Name = "groupBox4";
			groupBox4.TabStop = false;
			resources.ApplyResources(btnDeleteGFA, "btnDeleteGFA");
			btnDeleteGFA.ImageList = bitBtnImgList;
			btnDeleteGFA.Name = "btnDeleteGFA";
			toolTipImageButtons.SetToolTip(btnDeleteGFA, resources.GetString("btnDeleteGFA.ToolTip"));
			btnDeleteGFA.UseVisualStyleBackColor = true;
			btnDeleteGFA.Click += new System.EventHandler(cmsItemGFADeleteRow_Click);
			pageNetFa.Controls.Add(btnNFAHighlight);
			pageNetFa.Controls.Add(groupBox3);
			pageNetFa.Controls.Add(labelNFA_Total_A);
			pageNetFa.Controls.Add(labelNFA_Total_B);
			pageNetFa.Controls.Add(labelNFA_Total_C);
			pageNetFa.Controls.Add(labelNFA_Total_R);
			pageNetFa.Controls.Add(labelNFA_Total_S);
			pageNetFa.Controls.Add(labelNFA_Total);
			pageNetFa.Controls.Add(gridNFA);
			pageNetFa.Controls.Add(groupBoxNFACalcMethod);
			pageNetFa.Controls.Add(groupBox6);
			resources.ApplyResources(pageNetFa, "pageNetFa");
			pageNetFa.Name = "pageNetFa";
			pageNetFa.UseVisualStyleBackColor = true;
			btnNFAHighlight.BackColor = System.Drawing.SystemColors.Control;
			btnNFAHighlight.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(btnNFAHighlight, "btnNFAHighlight");
			btnNFAHighlight.Name = "btnNFAHighlight";
			toolTipImageButtons.SetToolTip(btnNFAHighlight, resources.GetString("btnNFAHighlight.ToolTip"));
			btnNFAHighlight.UseVisualStyleBackColor = false;
			btnNFAHighlight.Click += new System.EventHandler(doHighlightNFA);
			resources.ApplyResources(groupBox3, "groupBox3");
			groupBox3.Controls.Add(cbNFAUseView);
			groupBox3.Controls.Add(label2);
			groupBox3.Controls.Add(butNFASel);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;
			resources.ApplyResources(cbNFAUseView, "cbNFAUseView");
			cbNFAUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbNFAUseView.FormattingEnabled = true;
			cbNFAUseView.Items.AddRange(new object[1] { resources.GetString("cbNFAUseView.Items") });
			cbNFAUseView.Name = "cbNFAUseView";
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			resources.ApplyResources(butNFASel, "butNFASel");
			butNFASel.Name = "butNFASel";
			toolTipImageButtons.SetToolTip(butNFASel, resources.GetString("butNFASel.ToolTip"));
			butNFASel.UseVisualStyleBackColor = true;
			butNFASel.Click += new System.EventHandler(butNFASel_Click);
			resources.ApplyResources(labelNFA_Total_S, "labelNFA_Total_S");
			labelNFA_Total_S.Name = "labelNFA_Total_S";
			resources.ApplyResources(labelNFA_Total_R, "labelNFA_Total_R");
			labelNFA_Total_R.Name = "labelNFA_Total_R";
			resources.ApplyResources(labelNFA_Total_C, "labelNFA_Total_C");
			labelNFA_Total_C.Name = "labelNFA_Total_C";
			resources.ApplyResources(labelNFA_Total_B, "labelNFA_Total_B");
			labelNFA_Total_B.Name = "labelNFA_Total_B";
			resources.ApplyResources(labelNFA_Total_A, "labelNFA_Total_A");
			labelNFA_Total_A.Name = "labelNFA_Total_A";
			resources.ApplyResources(labelNFA_Total, "labelNFA_Total");
			labelNFA_Total.Name = "labelNFA_Total";
			resources.ApplyResources(groupBoxNFACalcMethod, "groupBoxNFACalcMethod");
			groupBoxNFACalcMethod.Controls.Add(labelNFAMethodOfCalculation);
			groupBoxNFACalcMethod.Controls.Add(rbNFAFormula);
			groupBoxNFACalcMethod.Controls.Add(rbNFATotalRegisteredRooms);
			groupBoxNFACalcMethod.Name = "groupBoxNFACalcMethod";
			groupBoxNFACalcMethod.TabStop = false;
			resources.ApplyResources(labelNFAMethodOfCalculation, "labelNFAMethodOfCalculation");
			labelNFAMethodOfCalculation.Name = "labelNFAMethodOfCalculation";
			resources.ApplyResources(rbNFAFormula, "rbNFAFormula");
			rbNFAFormula.Name = "rbNFAFormula";
			rbNFAFormula.TabStop = true;
			rbNFAFormula.UseVisualStyleBackColor = true;
			resources.ApplyResources(rbNFATotalRegisteredRooms, "rbNFATotalRegisteredRooms");
			rbNFATotalRegisteredRooms.Checked = true;
			rbNFATotalRegisteredRooms.Name = "rbNFATotalRegisteredRooms";
			rbNFATotalRegisteredRooms.TabStop = true;
			rbNFATotalRegisteredRooms.UseVisualStyleBackColor = true;
			rbNFATotalRegisteredRooms.CheckedChanged += new System.EventHandler(rbNFATotalRegisteredRooms_CheckedChanged);
			resources.ApplyResources(groupBox6, "groupBox6");
			groupBox6.Controls.Add(btnDeleteNFA);
			groupBox6.Name = "groupBox6";
			groupBox6.TabStop = false;
			resources.ApplyResources(btnDeleteNFA, "btnDeleteNFA");
			btnDeleteNFA.ImageList = bitBtnImgList;
			btnDeleteNFA.Name = "btnDeleteNFA";
			toolTipImageButtons.SetToolTip(btnDeleteNFA, resources.GetString("btnDeleteNFA.ToolTip"));
			btnDeleteNFA.UseVisualStyleBackColor = true;
			btnDeleteNFA.Click += new System.EventHandler(cmsItemNFADeleteRow_Click);
			resources.ApplyResources(button3, "button3");
			button3.ImageList = bitBtnImgList;
			button3.Name = "button3";
			toolTipImageButtons.SetToolTip(button3, resources.GetString("button3.ToolTip"));
			button3.UseVisualStyleBackColor = true;
			resources.ApplyResources(labelTagLocation, "labelTagLocation");
			labelTagLocation.Name = "labelTagLocation";
			resources.ApplyResources(Help, "Help");
			Help.Name = "Help";
			Help.UseVisualStyleBackColor = true;
			AcceptButton = btnOk;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = btnCancel;
			base.Controls.Add(labelTagLocation);
			base.Controls.Add(Help);
			base.Controls.Add(btnCancel);
			base.Controls.Add(btnOk);
			base.Controls.Add(tabCtrl);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DrxUiFloorArea";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			pageConstructionFa.ResumeLayout(false);
			pageConstructionFa.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)gridCFA).EndInit();
			cmsGridCFA.ResumeLayout(false);
			groupBoxCFACalcMethod.ResumeLayout(false);
			groupBoxCFACalcMethod.PerformLayout();
			groupBox5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)gridGFA).EndInit();
			cmsGridGFA.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)gridNFA).EndInit();
			cmsGridNFA.ResumeLayout(false);
			tabCtrl.ResumeLayout(false);
			pageGrossFA.ResumeLayout(false);
			pageGrossFA.PerformLayout();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBoxGFACalcMethod.ResumeLayout(false);
			groupBoxGFACalcMethod.PerformLayout();
			groupBox4.ResumeLayout(false);
			pageNetFa.ResumeLayout(false);
			pageNetFa.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox3.PerformLayout();
			groupBoxNFACalcMethod.ResumeLayout(false);
			groupBoxNFACalcMethod.PerformLayout();
			groupBox6.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// GFA automatic detection uses kSelectElements; the view is taken only when the combo
		/// index is within mViews, otherwise the previous mUseView stays.
		/// </summary>
		private void butGFASelAutomaticDetection_Click(object sender, EventArgs e)
		{
			mFloorAreaType = FloorAreaType.kGFA;
			mPromptType = PromptType.kSelectElements;
			if (cbGFAUseView.SelectedIndex >= 0 && cbGFAUseView.SelectedIndex < mViews.Count)
			{
				mUseView = mViews[cbGFAUseView.SelectedIndex];
			}
			// Grid edits are written back before the prompt starts, because doSelection recomputes
			// from the floor data and rebuilds the grid afterwards.
			getDataFromDialog();
			startSelection();
		}

		/// <summary>
		/// Same as automatic detection but with kPickOneElement, so the GFA prompt picks a single
		/// contour element.
		/// </summary>
		private void butGFASelContours_Click(object sender, EventArgs e)
		{
			mFloorAreaType = FloorAreaType.kGFA;
			mPromptType = PromptType.kPickOneElement;
			if (cbGFAUseView.SelectedIndex >= 0 && cbGFAUseView.SelectedIndex < mViews.Count)
			{
				mUseView = mViews[cbGFAUseView.SelectedIndex];
			}
			getDataFromDialog();
			startSelection();
		}

		/// <summary>
		/// Closed-contour CFA selection; the filter stored here is what selectCFAContours receives
		/// in doSelection.
		/// </summary>
		private void butCFASelClosedContours_Click(object sender, EventArgs e)
		{
			mFloorAreaType = FloorAreaType.kCFA;
			mPromptType = PromptType.kSelectElements;
			mCFAElementsFilterType = DrxAreasPrompt.SelectCFAElementsFilterType.kClosedContours;
			if (cbCFAUseView.SelectedIndex >= 0 && cbCFAUseView.SelectedIndex < mViews.Count)
			{
				mUseView = mViews[cbCFAUseView.SelectedIndex];
			}
			getDataFromDialog();
			startSelection();
		}

		/// <summary>
		/// CFA selection of construction elements, storing the kConstructionElements filter for
		/// doSelection.
		/// </summary>
		private void butCFASelConstructionElements_Click(object sender, EventArgs e)
		{
			mFloorAreaType = FloorAreaType.kCFA;
			mPromptType = PromptType.kSelectElements;
			mCFAElementsFilterType = DrxAreasPrompt.SelectCFAElementsFilterType.kConstructionElements;
			if (cbCFAUseView.SelectedIndex >= 0 && cbCFAUseView.SelectedIndex < mViews.Count)
			{
				mUseView = mViews[cbCFAUseView.SelectedIndex];
			}
			getDataFromDialog();
			startSelection();
		}

		/// <summary>
		/// No filter is assigned here, so the CFA prompt uses the filter left by the last
		/// closed-contour or construction-element click, kConstructionElements at first.
		/// </summary>
		private void butCFASelAutomaticDetection_Click(object sender, EventArgs e)
		{
			mFloorAreaType = FloorAreaType.kCFA;
			mPromptType = PromptType.kSelectElements;
			if (cbCFAUseView.SelectedIndex >= 0 && cbCFAUseView.SelectedIndex < mViews.Count)
			{
				mUseView = mViews[cbCFAUseView.SelectedIndex];
			}
			getDataFromDialog();
			startSelection();
		}

		/// <summary>
		/// Net area needs no prompt: all rooms in the NFA data are refreshed, areas recomputed, and
		/// the NFA grid rebuilt along with any formula tabs.
		/// </summary>
		private void butNFASel_Click(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			mFloorData.NFASelectionData.refreshAllRooms();
			mFloorData.computeAreas(drxFloorAreaCalculationContext);
			applyDataGrid(FloorAreaType.kNFA, YesNo.kYes);
		}

		/// <summary>
		/// Deletes selected GFA rows by copying all entries to a temporary array, clearing the
		/// data, and re-adding unselected ones with ids renumbered from 0. Example: entries 0..3
		/// with rows tagged 1 and 3 selected give list {1,3}; entry 0 returns with id 0 and entry 2
		/// with id 1.
		/// </summary>
		private void cmsItemGFADeleteRow_Click(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			// With no full row selected, a message is shown when resources exist and nothing is
			// deleted.
			if (gridGFA.SelectedRows.Count == 0)
			{
				DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
				if (resourceManager != null)
				{
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_NoRowsSelected"), resourceManager.getString("ERROR_Delete_SelectEntireRow"), TaskDialogButtons.kOk);
				}
			}
			else
			{
				using DrxFloorAreaGFADataArray drxFloorAreaGFADataArray = new DrxFloorAreaGFADataArray();
				List<int> list = new List<int>();
				int i = 0;
				for (int size = mFloorData.GFASelectionData.size(); i < size; i++)
				{
					if (mFloorData.GFASelectionData.getAt(i) is DrxFloorAreaGFAData item)
					{
						drxFloorAreaGFADataArray.add(item);
					}
				}
				foreach (DataGridViewRow selectedRow in gridGFA.SelectedRows)
				{
					// Row tags hold the entry's position in GFASelectionData; the cast throws if a
					// tag is not an int.
					int rowTag = (int)selectedRow.Tag;
					// Tags above the entry count are dropped from the delete list.
					if (rowTag <= mFloorData.GFASelectionData.size())
					{
						list.Add(rowTag);
					}
				}
				// Clearing and re-adding, rather than removing in place, keeps ids equal to
				// positions so later row tags still match.
				mFloorData.GFASelectionData.removeAll();
				int j = 0;
				for (int size2 = drxFloorAreaGFADataArray.size(); j < size2; j++)
				{
					if (drxFloorAreaGFADataArray.getAt(j) is DrxFloorAreaGFAData drxFloorAreaGFAData && list.IndexOf(j) < 0)
					{
						drxFloorAreaGFAData.setDataId(mFloorData.GFASelectionData.size());
						mFloorData.GFASelectionData.add(drxFloorAreaGFAData);
					}
				}
				// With nothing to delete the entries were still re-added in their original order
				// and renumbered; the recomputation and redraw are skipped.
				if (list.Count <= 0)
				{
					return;
				}
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kGFA, YesNo.kYes);
			}
		}

		/// <summary>
		/// Same delete procedure for CFA entries: copy, collect tagged positions, clear, re-add the
		/// rest with ids from 0. Example: three entries with row 0 selected leave entries 1 and 2
		/// as ids 0 and 1.
		/// </summary>
		private void cmsItemCFADeleteRow_Click(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			if (gridCFA.SelectedRows.Count == 0)
			{
				DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
				if (resourceManager != null)
				{
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_NoRowsSelected"), resourceManager.getString("ERROR_Delete_SelectEntireRow"), TaskDialogButtons.kOk);
				}
			}
			else
			{
				using DrxFloorAreaCFADataArray drxFloorAreaCFADataArray = new DrxFloorAreaCFADataArray();
				List<int> list = new List<int>();
				int i = 0;
				for (int size = mFloorData.CFASelectionData.size(); i < size; i++)
				{
					if (mFloorData.CFASelectionData.getAt(i) is DrxFloorAreaCFAData item)
					{
						drxFloorAreaCFADataArray.add(item);
					}
				}
				foreach (DataGridViewRow selectedRow in gridCFA.SelectedRows)
				{
					int rowTag = (int)selectedRow.Tag;
					if (rowTag <= mFloorData.CFASelectionData.size())
					{
						list.Add(rowTag);
					}
				}
				mFloorData.CFASelectionData.removeAll();
				int j = 0;
				for (int size2 = drxFloorAreaCFADataArray.size(); j < size2; j++)
				{
					if (drxFloorAreaCFADataArray.getAt(j) is DrxFloorAreaCFAData drxFloorAreaCFAData && list.IndexOf(j) < 0)
					{
						drxFloorAreaCFAData.setDataId(mFloorData.CFASelectionData.size());
						mFloorData.CFASelectionData.add(drxFloorAreaCFAData);
					}
				}
				if (list.Count <= 0)
				{
					return;
				}
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kCFA, YesNo.kYes);
			}
		}

		/// <summary>
		/// NFA deletion matches row tags against each room's data id instead of its position, and
		/// re-adds the remaining rooms without renumbering. Example: rooms with ids 7, 12 and 15
		/// and the row tagged 12 selected keep rooms 7 and 15 with their ids.
		/// </summary>
		private void cmsItemNFADeleteRow_Click(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			if (gridNFA.SelectedRows.Count == 0)
			{
				DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
				if (resourceManager != null)
				{
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_NoRowsSelected"), resourceManager.getString("ERROR_Delete_SelectEntireRow"), TaskDialogButtons.kOk);
				}
			}
			else
			{
				using DrxFloorAreaNFADataArray drxFloorAreaNFADataArray = new DrxFloorAreaNFADataArray();
				List<int> list = new List<int>();
				int i = 0;
				for (int size = mFloorData.NFASelectionData.size(); i < size; i++)
				{
					if (mFloorData.NFASelectionData.getAt(i) is PrilavelRoomData item)
					{
						drxFloorAreaNFADataArray.add(item);
					}
				}
				foreach (DataGridViewRow selectedRow in gridNFA.SelectedRows)
				{
					int rowTag = (int)selectedRow.Tag;
					list.Add(rowTag);
				}
				mFloorData.NFASelectionData.removeAll();
				int j = 0;
				for (int size2 = drxFloorAreaNFADataArray.size(); j < size2; j++)
				{
					if (!(drxFloorAreaNFADataArray.getAt(j) is PrilavelRoomData drxRoomData))
					{
						continue;
					}
					// getDataId is asked with -1 and the result cast to int for comparison with
					// the row tags.
					int roomId = (int)drxRoomData.getDataId(-1);
					if (list.IndexOf(roomId) < 0)
					{
						mFloorData.NFASelectionData.add(drxRoomData);
					}
				}
				// An empty list means nothing matched a selection, so no recalculation is needed
				// even though the rooms were re-added.
				if (list.Count <= 0)
				{
					return;
				}
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kNFA, YesNo.kYes);
			}
		}

		/// <summary>
		/// Fires once per GFA method switch, since only rbGFASelect carries the handler. The switch
		/// is allowed only while CFA and NFA both use selection, which keeps at most one area on a
		/// formula; existing entries are discarded after the user confirms.
		/// </summary>
		private void rbGFASelect_CheckedChanged(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			// Without resources the handler leaves without touching data, so the radio shows the
			// new method while UseSelection keeps the old one.
			if (resourceManager == null)
			{
				return;
			}
			if (mFloorData.CFAData.UseSelection != YesNo.kNo && mFloorData.NFAData.UseSelection != YesNo.kNo)
			{
				// Confirmation is asked only when entries exist; any answer but kOption1 (delete
				// and start again) reverts the radios. Example: two GFA entries and Cancel keep
				// both entries and the previous method.
				if (mFloorData.GFASelectionData.size() > 0 && TaskDialogButtons.kOption1 != DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_ChangeFloorArea"), resourceManager.getString("WARNING_DeleteFloorAreaMakeNew"), null, TaskDialogButtons.kCancel, resourceManager.getString("Task_Dialog_DeleteFloorAreaMakeNew"), resourceManager.getString("Task_Dialog_LeaveFloorArea"), null, null, TaskDialogButtons.kOption2))
				{
					// The handler is detached while reverting so flipping the radio back does not
					// re-enter this logic.
					rbGFASelect.CheckedChanged -= rbGFASelect_CheckedChanged;
					if (rbGFASelect.Checked)
					{
						rbGFAFormula.Checked = true;
					}
					else if (rbGFAFormula.Checked)
					{
						rbGFASelect.Checked = true;
					}
					rbGFASelect.CheckedChanged += rbGFASelect_CheckedChanged;
					return;
				}
				if (rbGFASelect.Checked)
				{
					mFloorData.GFAData.UseSelection = YesNo.kYes;
				}
				else
				{
					mFloorData.GFAData.UseSelection = YesNo.kNo;
				}
				// Entries are discarded on every allowed switch, since they belong to the method
				// being left.
				mFloorData.GFASelectionData.removeAll();
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kGFA, YesNo.kYes);
				// The add/delete/highlight menu is only attached in selection mode, so a
				// formula-based grid offers no row operations.
				if (rbGFASelect.Checked)
				{
					gridGFA.ContextMenuStrip = cmsGridGFA;
				}
				else
				{
					gridGFA.ContextMenuStrip = null;
				}
			}
			else
			{
				// Another area already uses a formula, so the user is told and the radio is
				// flipped back without changing data.
				DrxUiManager.instance().showTaskDialog_InstructionContent(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_FLAFormulaAlreadyUsed"), resourceManager.getString("ERROR_FloorAreaFormulaAlreadyUsed"), resourceManager.getString("ERROR_FloorAreaFormulaAlreadyUsed_Hint"), TaskDialogButtons.kOk);
				rbGFASelect.CheckedChanged -= rbGFASelect_CheckedChanged;
				if (rbGFASelect.Checked)
				{
					rbGFAFormula.Checked = true;
				}
				else if (rbGFAFormula.Checked)
				{
					rbGFASelect.Checked = true;
				}
				rbGFASelect.CheckedChanged += rbGFASelect_CheckedChanged;
			}
		}

		/// <summary>
		/// CFA counterpart of the GFA method switch: allowed only while GFA and NFA both use
		/// selection, confirmed when entries exist, and reverted with the handler detached
		/// otherwise.
		/// </summary>
		private void rbCFASelect_CheckedChanged(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			if (resourceManager == null)
			{
				return;
			}
			if (mFloorData.GFAData.UseSelection != YesNo.kNo && mFloorData.NFAData.UseSelection != YesNo.kNo)
			{
				if (mFloorData.CFASelectionData.size() > 0 && TaskDialogButtons.kOption1 != DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_ChangeFloorArea"), resourceManager.getString("WARNING_DeleteFloorAreaMakeNew"), null, TaskDialogButtons.kCancel, resourceManager.getString("Task_Dialog_DeleteFloorAreaMakeNew"), resourceManager.getString("Task_Dialog_LeaveFloorArea"), null, null, TaskDialogButtons.kOption2))
				{
					rbCFASelect.CheckedChanged -= rbCFASelect_CheckedChanged;
					if (rbCFASelect.Checked)
					{
						rbCFAFormula.Checked = true;
					}
					else if (rbCFAFormula.Checked)
					{
						rbCFASelect.Checked = true;
					}
					rbCFASelect.CheckedChanged += rbCFASelect_CheckedChanged;
					return;
				}
				if (rbCFASelect.Checked)
				{
					mFloorData.CFAData.UseSelection = YesNo.kYes;
				}
				else
				{
					mFloorData.CFAData.UseSelection = YesNo.kNo;
				}
				// Switching CFA method drops all CFA entries before recomputing, so the grid is
				// rebuilt empty.
				mFloorData.CFASelectionData.removeAll();
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kCFA, YesNo.kYes);
				if (rbCFASelect.Checked)
				{
					gridCFA.ContextMenuStrip = cmsGridCFA;
				}
				else
				{
					gridCFA.ContextMenuStrip = null;
				}
			}
			else
			{
				DrxUiManager.instance().showTaskDialog_InstructionContent(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_FLAFormulaAlreadyUsed"), resourceManager.getString("ERROR_FloorAreaFormulaAlreadyUsed"), resourceManager.getString("ERROR_FloorAreaFormulaAlreadyUsed_Hint"), TaskDialogButtons.kOk);
				rbCFASelect.CheckedChanged -= rbCFASelect_CheckedChanged;
				if (rbCFASelect.Checked)
				{
					rbCFAFormula.Checked = true;
				}
				else if (rbCFAFormula.Checked)
				{
					rbCFASelect.Checked = true;
				}
				rbCFASelect.CheckedChanged += rbCFASelect_CheckedChanged;
			}
		}

		/// <summary>
		/// NFA counterpart: the registered-rooms radio means selection mode, allowed only while GFA
		/// and CFA both use selection.
		/// </summary>
		private void rbNFATotalRegisteredRooms_CheckedChanged(object sender, EventArgs e)
		{
			using DrxFloorAreaCalculationContext drxFloorAreaCalculationContext = new DrxFloorAreaCalculationContext(FloorAreaCalculationType.kForEdit);
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			if (resourceManager == null)
			{
				return;
			}
			if (mFloorData.GFAData.UseSelection != YesNo.kNo && mFloorData.CFAData.UseSelection != YesNo.kNo)
			{
				if (mFloorData.NFASelectionData.size() > 0 && TaskDialogButtons.kOption1 != DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_ChangeFloorArea"), resourceManager.getString("WARNING_DeleteFloorAreaMakeNew"), null, TaskDialogButtons.kCancel, resourceManager.getString("Task_Dialog_DeleteFloorAreaMakeNew"), resourceManager.getString("Task_Dialog_LeaveFloorArea"), null, null, TaskDialogButtons.kOption2))
				{
					rbNFATotalRegisteredRooms.CheckedChanged -= rbNFATotalRegisteredRooms_CheckedChanged;
					if (rbNFATotalRegisteredRooms.Checked)
					{
						rbNFAFormula.Checked = true;
					}
					else if (rbNFAFormula.Checked)
					{
						rbNFATotalRegisteredRooms.Checked = true;
					}
					rbNFATotalRegisteredRooms.CheckedChanged += rbNFATotalRegisteredRooms_CheckedChanged;
					return;
				}
				if (rbNFATotalRegisteredRooms.Checked)
				{
					mFloorData.NFAData.UseSelection = YesNo.kYes;
				}
				else
				{
					mFloorData.NFAData.UseSelection = YesNo.kNo;
				}
				mFloorData.NFASelectionData.removeAll();
				mFloorData.computeAreas(drxFloorAreaCalculationContext);
				applyDataGrid(FloorAreaType.kNFA, YesNo.kYes);
				if (rbNFATotalRegisteredRooms.Checked)
				{
					// The room grid's delete/highlight menu only makes sense while rooms are
					// listed, so it follows the radio.
					gridNFA.ContextMenuStrip = cmsGridNFA;
				}
				else
				{
					gridNFA.ContextMenuStrip = null;
				}
			}
			else
			{
				DrxUiManager.instance().showTaskDialog_InstructionContent(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_FLAFormulaAlreadyUsed"), resourceManager.getString("ERROR_FloorAreaFormulaAlreadyUsed"), resourceManager.getString("ERROR_FloorAreaFormulaAlreadyUsed_Hint"), TaskDialogButtons.kOk);
				rbNFATotalRegisteredRooms.CheckedChanged -= rbNFATotalRegisteredRooms_CheckedChanged;
				if (rbNFATotalRegisteredRooms.Checked)
				{
					rbNFAFormula.Checked = true;
				}
				else if (rbNFAFormula.Checked)
				{
					rbNFATotalRegisteredRooms.Checked = true;
				}
				rbNFATotalRegisteredRooms.CheckedChanged += rbNFATotalRegisteredRooms_CheckedChanged;
			}
		}

		/// <summary>
		/// Refreshes the GFA tab from floor data: optionally rebuilds rows, rewrites totals, and
		/// enables the selection controls only in selection mode. Highlight and delete also need at
		/// least one row; an empty grid disables them.
		/// </summary>
		private void applyDataGFAGrid(YesNo updateGrid)
		{
			if (updateGrid == YesNo.kYes)
			{
				gridGFA.clear();
				gridGFA.init(mFloorData.GFASelectionData);
			}
			updateTotals(FloorAreaType.kGFA);
			butGFASelAutomaticDetection.Enabled = mFloorData.GFAData.UseSelection == YesNo.kYes;
			butGFASelContours.Enabled = mFloorData.GFAData.UseSelection == YesNo.kYes;
			if (mFloorData.GFAData.UseSelection == YesNo.kYes)
			{
				bool enabled = gridGFA.Rows.Count > 0;
				btnGFAHighlight.Enabled = enabled;
				cmsItemGFAHighlight.Enabled = enabled;
				cmsItemGFADeleteRow.Enabled = enabled;
				btnDeleteGFA.Enabled = enabled;
			}
			else
			{
				btnGFAHighlight.Enabled = false;
				btnDeleteGFA.Enabled = false;
			}
			cbGFAUseView.Enabled = mFloorData.GFAData.UseSelection == YesNo.kYes;
		}

		/// <summary>
		/// CFA version of the tab refresh; all three selection buttons and the view combo follow
		/// UseSelection.
		/// </summary>
		private void applyDataCFAGrid(YesNo updateGrid)
		{
			if (updateGrid == YesNo.kYes)
			{
				gridCFA.clear();
				gridCFA.init(mFloorData.CFASelectionData);
			}
			updateTotals(FloorAreaType.kCFA);
			butCFASelClosedContours.Enabled = mFloorData.CFAData.UseSelection == YesNo.kYes;
			butCFASelConstructionElements.Enabled = mFloorData.CFAData.UseSelection == YesNo.kYes;
			butCFASelAutomaticDetection.Enabled = mFloorData.CFAData.UseSelection == YesNo.kYes;
			if (mFloorData.CFAData.UseSelection == YesNo.kYes)
			{
				bool enabled = gridCFA.Rows.Count > 0;
				btnCFAHighlight.Enabled = enabled;
				cmsItemCFAHighlight.Enabled = enabled;
				cmsItemCFADeleteRow.Enabled = enabled;
				btnDeleteCFA.Enabled = enabled;
			}
			else
			{
				btnCFAHighlight.Enabled = false;
				btnDeleteCFA.Enabled = false;
			}
			cbCFAUseView.Enabled = mFloorData.CFAData.UseSelection == YesNo.kYes;
		}

		/// <summary>
		/// NFA version of the tab refresh; the NFA view combo is not touched here.
		/// </summary>
		private void applyDataNFAGrid(YesNo updateGrid)
		{
			if (updateGrid == YesNo.kYes)
			{
				gridNFA.clear();
				gridNFA.init(mFloorData.NFASelectionData);
			}
			updateTotals(FloorAreaType.kNFA);
			butNFASel.Enabled = mFloorData.NFAData.UseSelection == YesNo.kYes;
			if (mFloorData.NFAData.UseSelection == YesNo.kYes)
			{
				bool enabled = gridNFA.Rows.Count > 0;
				btnNFAHighlight.Enabled = enabled;
				cmsItemNFAHighlight.Enabled = enabled;
				cmsItemNFADeleteRow.Enabled = enabled;
				btnDeleteNFA.Enabled = enabled;
			}
			else
			{
				btnNFAHighlight.Enabled = false;
				btnDeleteNFA.Enabled = false;
			}
		}

		/// <summary>
		/// Refreshes the tab that changed, using the caller's flag for its grid, and rebuilds every
		/// other tab whose UseSelection is kNo so formula-based values follow the recalculation.
		/// Example: a CFA edit with GFA on a formula refreshes CFA and rebuilds GFA, while NFA on
		/// selection is left alone.
		/// </summary>
		private void applyDataGrid(FloorAreaType modifiedFloorAreaType, YesNo updateModifiedGrid)
		{
			if (modifiedFloorAreaType == FloorAreaType.kGFA)
			{
				applyDataGFAGrid(updateModifiedGrid);
				if (mFloorData.CFAData.UseSelection == YesNo.kNo)
				{
					applyDataCFAGrid(YesNo.kYes);
				}
				if (mFloorData.NFAData.UseSelection == YesNo.kNo)
				{
					applyDataNFAGrid(YesNo.kYes);
				}
			}
			else if (modifiedFloorAreaType == FloorAreaType.kCFA)
			{
				applyDataCFAGrid(updateModifiedGrid);
				if (mFloorData.GFAData.UseSelection == YesNo.kNo)
				{
					applyDataGFAGrid(YesNo.kYes);
				}
				if (mFloorData.NFAData.UseSelection == YesNo.kNo)
				{
					applyDataNFAGrid(YesNo.kYes);
				}
			}
			else if (modifiedFloorAreaType == FloorAreaType.kNFA)
			{
				applyDataNFAGrid(updateModifiedGrid);
				if (mFloorData.GFAData.UseSelection == YesNo.kNo)
				{
					applyDataGFAGrid(YesNo.kYes);
				}
				if (mFloorData.CFAData.UseSelection == YesNo.kNo)
				{
					applyDataCFAGrid(YesNo.kYes);
				}
			}
		}

		/// <summary>
		/// Sets each radio pair from UseSelection with handlers detached, so loading data does not
		/// trigger confirmation or clearing; each formula radio is set to the inverse of its select
		/// radio.
		/// </summary>
		private void updateRbCheckedStatus()
		{
			rbGFASelect.CheckedChanged -= rbGFASelect_CheckedChanged;
			rbGFASelect.Checked = mFloorData.GFAData.UseSelection == YesNo.kYes;
			rbGFAFormula.Checked = !rbGFASelect.Checked;
			rbGFASelect.CheckedChanged += rbGFASelect_CheckedChanged;
			rbCFASelect.CheckedChanged -= rbCFASelect_CheckedChanged;
			rbCFASelect.Checked = mFloorData.CFAData.UseSelection == YesNo.kYes;
			rbCFAFormula.Checked = !rbCFASelect.Checked;
			rbCFASelect.CheckedChanged += rbCFASelect_CheckedChanged;
			rbNFATotalRegisteredRooms.CheckedChanged -= rbNFATotalRegisteredRooms_CheckedChanged;
			rbNFATotalRegisteredRooms.Checked = mFloorData.NFAData.UseSelection == YesNo.kYes;
			rbNFAFormula.Checked = !rbNFATotalRegisteredRooms.Checked;
			rbNFATotalRegisteredRooms.CheckedChanged += rbNFATotalRegisteredRooms_CheckedChanged;
			// Context menus are attached only for tabs in selection mode, matching what the
			// method-switch handlers do.
			if (rbGFASelect.Checked)
			{
				gridGFA.ContextMenuStrip = cmsGridGFA;
			}
			else
			{
				gridGFA.ContextMenuStrip = null;
			}
			if (rbCFASelect.Checked)
			{
				gridCFA.ContextMenuStrip = cmsGridCFA;
			}
			else
			{
				gridCFA.ContextMenuStrip = null;
			}
			if (rbNFATotalRegisteredRooms.Checked)
			{
				gridNFA.ContextMenuStrip = cmsGridNFA;
			}
			else
			{
				gridNFA.ContextMenuStrip = null;
			}
		}

		/// <summary>
		/// Writes the formatted total for one area, then the standard-specific subtotals. Nothing
		/// is updated without a resource manager.
		/// </summary>
		private void updateTotals(FloorAreaType modifiedFloorAreaType)
		{
			string text = null;
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			if (resourceManager != null)
			{
				text = null;
				switch (modifiedFloorAreaType)
				{
				case FloorAreaType.kGFA:
					// The unit converter formats the area into text, giving a label of the form
					// "<total text>: <area text>".
					DrxUtilDb.unitConverter.toString(Units.kArea, mFloorData.GFAData.Area, ref text);
					labelGFA_Total.Text = resourceManager.getString("StrFloorAreaTotal") + ": " + text;
					break;
				case FloorAreaType.kCFA:
					DrxUtilDb.unitConverter.toString(Units.kArea, mFloorData.CFAData.Area, ref text);
					labelCFA_Total.Text = resourceManager.getString("StrFloorAreaTotal") + ": " + text;
					break;
				case FloorAreaType.kNFA:
					DrxUtilDb.unitConverter.toString(Units.kArea, mFloorData.NFAData.Area, ref text);
					labelNFA_Total.Text = resourceManager.getString("StrFloorAreaTotal") + ": " + text;
					break;
				}
				// All three areas must carry DrxDeuFloorDataBase as their first custom data, or
				// none of the range labels are updated, even for the tab being refreshed.
				if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeu)
				{
					if (!(mFloorData.GFAData.CustomDataArray.getAt(0) is DrxDeuFloorDataBase gfaDeuData) || !(mFloorData.CFAData.CustomDataArray.getAt(0) is DrxDeuFloorDataBase cfaDeuData) || !(mFloorData.NFAData.CustomDataArray.getAt(0) is DrxDeuFloorDataBase nfaDeuData))
					{
						return;
					}
					switch (modifiedFloorAreaType)
					{
					case FloorAreaType.kGFA:
						DrxUtilDb.unitConverter.toString(Units.kArea, gfaDeuData.AreaRangeA, ref text);
						labelGFA_Total_A.Text = "a: " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, gfaDeuData.AreaRangeB, ref text);
						labelGFA_Total_B.Text = "b: " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, gfaDeuData.AreaRangeC, ref text);
						labelGFA_Total_C.Text = "c: " + text;
						break;
					case FloorAreaType.kCFA:
						DrxUtilDb.unitConverter.toString(Units.kArea, cfaDeuData.AreaRangeA, ref text);
						labelCFA_Total_A.Text = "a: " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, cfaDeuData.AreaRangeB, ref text);
						labelCFA_Total_B.Text = "b: " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, cfaDeuData.AreaRangeC, ref text);
						labelCFA_Total_C.Text = "c: " + text;
						break;
					case FloorAreaType.kNFA:
						DrxUtilDb.unitConverter.toString(Units.kArea, nfaDeuData.AreaRangeA, ref text);
						labelNFA_Total_A.Text = "a: " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, nfaDeuData.AreaRangeB, ref text);
						labelNFA_Total_B.Text = "b: " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, nfaDeuData.AreaRangeC, ref text);
						labelNFA_Total_C.Text = "c: " + text;
						break;
					}
				}
				// kDeu and kDeuDIN277_2016 are different values of one setting, so at most one of
				// these two blocks writes labels per call.
				if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeuDIN277_2016)
				{
					// As with the range labels, all three areas must carry DIN 277 2016 data
					// first, or the R/S labels keep their previous text.
					if (!(mFloorData.GFAData.CustomDataArray.getAt(0) is DrxDeuFloorDataBaseDIN277_2016 drxDeuFloorDataBaseDIN277_2016) || !(mFloorData.CFAData.CustomDataArray.getAt(0) is DrxDeuFloorDataBaseDIN277_2016 drxDeuFloorDataBaseDIN277_2016prev) || !(mFloorData.NFAData.CustomDataArray.getAt(0) is DrxDeuFloorDataBaseDIN277_2016 drxDeuFloorDataBaseDIN277_2016prev2))
					{
						return;
					}
					switch (modifiedFloorAreaType)
					{
					case FloorAreaType.kGFA:
						DrxUtilDb.unitConverter.toString(Units.kArea, drxDeuFloorDataBaseDIN277_2016.AreaEnclosureR, ref text);
						labelGFA_Total_R.Text = "(R): " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, drxDeuFloorDataBaseDIN277_2016.AreaEnclosureS, ref text);
						labelGFA_Total_S.Text = "(S): " + text;
						break;
					case FloorAreaType.kCFA:
						DrxUtilDb.unitConverter.toString(Units.kArea, drxDeuFloorDataBaseDIN277_2016prev.AreaEnclosureR, ref text);
						labelCFA_Total_R.Text = "(R): " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, drxDeuFloorDataBaseDIN277_2016prev.AreaEnclosureS, ref text);
						labelCFA_Total_S.Text = "(S): " + text;
						break;
					case FloorAreaType.kNFA:
						DrxUtilDb.unitConverter.toString(Units.kArea, drxDeuFloorDataBaseDIN277_2016prev2.AreaEnclosureR, ref text);
						labelNFA_Total_R.Text = "(R): " + text;
						DrxUtilDb.unitConverter.toString(Units.kArea, drxDeuFloorDataBaseDIN277_2016prev2.AreaEnclosureS, ref text);
						labelNFA_Total_S.Text = "(S): " + text;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the GFA and CFA view choices in step; both lists were filled identically, so the
		/// same index names the same view.
		/// </summary>
		private void cbGFAUseView_SelectedIndexChanged(object sender, EventArgs e)
		{
			cbCFAUseView.SelectedIndex = cbGFAUseView.SelectedIndex;
		}

		/// <summary>
		/// Mirror of the GFA handler, so choosing a view on either tab sets it for both.
		/// </summary>
		private void cbCFAUseView_SelectedIndexChanged(object sender, EventArgs e)
		{
			cbGFAUseView.SelectedIndex = cbCFAUseView.SelectedIndex;
		}

		/// <summary>
		/// Records GFA as the highlight source before startHighlight; highlighting requires at
		/// least one whole row to be selected.
		/// </summary>
		private void doHighlightGFA(object sender, EventArgs e)
		{
			mActiveGrid = FloorAreaType.kGFA;
			if (gridGFA.SelectedRows.Count == 0)
			{
				DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
				if (resourceManager != null)
				{
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_NoRowsSelected"), resourceManager.getString("ERROR_Highlight_SelectEntireRow"), TaskDialogButtons.kOk);
				}
			}
			else
			{
				startHighlight();
			}
		}

		/// <summary>
		/// CFA highlight request; same whole-row requirement and message as GFA.
		/// </summary>
		private void doHighlightCFA(object sender, EventArgs e)
		{
			mActiveGrid = FloorAreaType.kCFA;
			if (gridCFA.SelectedRows.Count == 0)
			{
				DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
				if (resourceManager != null)
				{
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_NoRowsSelected"), resourceManager.getString("ERROR_Highlight_SelectEntireRow"), TaskDialogButtons.kOk);
				}
			}
			else
			{
				startHighlight();
			}
		}

		/// <summary>
		/// NFA highlight request; same whole-row requirement and message as GFA.
		/// </summary>
		private void doHighlightNFA(object sender, EventArgs e)
		{
			mActiveGrid = FloorAreaType.kNFA;
			if (gridNFA.SelectedRows.Count == 0)
			{
				DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
				if (resourceManager != null)
				{
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_NoRowsSelected"), resourceManager.getString("ERROR_Highlight_SelectEntireRow"), TaskDialogButtons.kOk);
				}
			}
			else
			{
				startHighlight();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing, the components are released first and base disposal runs in finally,
			// so it still happens if component disposal throws; the return inside try does not
			// skip finally.
			if (disposing)
			{
				try
				{
					disposeComponents();
					return;
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			// Finalizer path: only the base class is disposed, without touching the managed
			// components.
			base.Dispose(disposing: false);
		}
	}
}
