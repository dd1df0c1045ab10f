/*
 * Shows building-book calculation results in a Windows Forms dialog. It has a category tree, a
 * property tree grid of quantities, two-level filters, highlight options over Revit views and a
 * project summary grid. setDataToDialog fills the combo boxes, restores saved highlight choices
 * and wires both grids to this editor. getDataFromDialog writes grid states and filter sets per
 * result category to the window state. startSubdialog opens a subareas dialog for quantity buttons
 * and first runs getDataFromDialog. mCurrentFilterCategory selects which slot of mFilters and
 * which grid state are read, and mbHighlightFromGrid selects where highlight data comes from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.BrxUi
{
	public partial class BrxUiDialogBbiViewResults : BrxUiDialog, BrxIDataPropertiesEditor
	{
		/// <summary>
		/// Passes the "DialogViewResults" key to the base dialog. If InitializeComponent or
		/// initValidation throws, the partly built form is disposed first, and the bare throw then
		/// rethrows the original exception with its stack intact.
		/// </summary>
		public BrxUiDialogBbiViewResults(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
			: base("DialogViewResults", prompt, helpExecutor)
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

		// One filter set per category, indexed by the category value: every category a tree node
		// can carry (the project's root node's, kProject, lay past kBrxDocumentName).
		public readonly List<BrxPropertyFilterSet> mFilters = Enumerable.Range(0, System.Enum.GetValues(typeof(EFilterCategory)).Cast<int>().Max() + 1).Select(i => new BrxPropertyFilterSet()).ToList();

		public BrxCalculationSummaryData mCalculationSummary = new BrxCalculationSummaryData();

		/// <summary>
		/// Readonly and shared. doHighlight refills this same instance before every highlight
		/// instead of creating a new context.
		/// </summary>
		public readonly BrxHighlightContext mHighlightContext = new BrxHighlightContext();

		protected Button btnOK;

		protected Button btnHelp;

		protected Button btnCancel;

		protected ToolTip toolTipImageButtons;

		protected ImageList bitBtnImgList;

		protected BrxUiTabControlExtended tabCtrl;

		protected TabPage tabCalcQnt;

		protected TabPage tabMatTotals;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbHighlightIsolateType;

		protected Label lblIsolate;

		protected Button mBtnExpandAll;

		protected Button mBtnCollapseAll;

		protected Button mBtnGoToElement;

		protected Button mBtnGoToHost;

		protected Button mBtnSetOverride;

		protected Button mBtnRemoveOveride;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbUseView;

		protected Label lblUseView;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbHighlightType;

		protected Label lblHighlight;

		protected BrxUiPropertyTreeGridView mGridBbi;

		protected CheckBox chkShowGridOverrideDifferentColor;

		protected BrxUiExpandableGroupBox grpTotals;

		protected Label lblTotalNrElements;

		protected Label lblComputedCount;

		protected Label lblInvalidPartText;

		protected Label lblInvalidPartCount;

		protected Label lblHaveOverridesCount;

		protected Label lblHaveOverridesText;

		protected SplitContainer splitContainer1;

		protected TableLayoutPanel tabLayoutTree;

		protected GroupBox grpCategory;

		protected BrxUiTreeViewExtended mTreeCategory;

		protected Label mLblTreeFilter;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended mCmbTreeFilter;

		protected Button mBtnHighlightTreeItem;

		protected Button mBtnCollapseTree;

		protected Button mBtnExpandTree;

		protected CheckBox chkHideEmptyNodes;

		protected Label lblFilter;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterField;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterValue;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterOperator;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterLevel;

		protected Label lblFilter2;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterField2;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterValue2;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterOperator2;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbFilterLevel2;

		protected Button btnFilter;

		/// <summary>
		/// Shows the filter state on the filter button: image 8 (filter off), 9 (partial), 10 (on).
		/// </summary>
		protected void updateFilterButtonImage(int imageIndex)
		{
			btnFilter.ImageIndex = imageIndex;
		}

		protected Button btnResetFilter;

		protected ContextMenuStrip mMnuTreeContext;

		protected ToolStripMenuItem mnuTreeHighlight;

		protected ToolStripMenuItem mnuTreeExpand;

		protected ToolStripMenuItem mnuTreeCollapse;

		protected BrxUiExpandableGroupBox grpHighlight;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended mCmbViewDisplayStyle;

		protected Label mLblOptionsDisplayStyle;

		protected Label mLblHighlightDetails;

		protected TrackBar mTrack;

		protected Label lblMore;

		protected Label lblLess;

		protected BrxUiPropertyTreeGridView grdProjectSummary;

		protected Button btnProjSummaryExpandAll;

		protected Button btnProjSummaryCollapseAll;

		protected CheckBox chkAutoHideSummaryColumns;

		protected Button mBtnExpandCollapse;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Indexes mFilters and selects the grid state in getDataFromDialog and startSubdialog.
		/// setDataToDialog sets it to kMultiElments. A negative value skips reading the filter set.
		/// </summary>
		protected EFilterCategory mCurrentFilterCategory;

		protected BrxUiDialogSubareas mDialogSubareas;

		/// <summary>
		/// Each module-supported view is appended here in the same loop step that adds its UI name
		/// to cmbUseView.
		/// </summary>
		protected readonly List<BrxViewData> mViews = new List<BrxViewData>();

		protected BrxQuantityData mQntDataBackup;

		protected BrxQuantityData mQntCurrentEditedData;

		protected bool mbInitialized;

		protected bool mbTreeStateSaved;

		/// <summary>
		/// When true, getDataArray takes quantities from the grid; otherwise it takes them from the
		/// tree selection.
		/// </summary>
		protected bool mbHighlightFromGrid;

		protected bool mbTabControlBugHandling;

		protected bool mbUpdatingData;

		protected readonly BrxMap mGrdDatas = new BrxMap();

		/// <summary>
		/// Restored from the saved "HighlightType" value, with anything outside 0..22 reset to 0.
		/// It is written back only when the dialog closes with OK.
		/// </summary>
		protected int mHighlightMethodSelected;

		protected int mOldTreeCategoryFilter;

		/// <summary>
		/// Replaced in every startSubdialog with a copy of getPropertyValueBackupArray, taken after
		/// the quantity recalculation and before the subareas dialog is shown.
		/// </summary>
		protected BrxIntInfoSortedArray mBackupBackup;

		protected readonly BrxIntArray mSummaryColumnContainsData;

		protected BrxArray mSelectedTreeData = new BrxArray(false, false, -1);

		/// <summary>
		/// Does nothing unless both the module's resource manager and the results grid's property
		/// array exist. The steps run in order: combos are filled, the saved isolate type is
		/// applied, the view is chosen, then the tree filter index is set once mbInitialized is
		/// true.
		/// </summary>
		public override void setDataToDialog()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);

			if (resourceManager != null)
			{
				// Makes this dialog the data property editor of the results grid and gives the
				// grid the button image list.
				BrxPropertyArrayArray parentByClass = mGridBbi.getPropertyArrayArray();
				if (parentByClass != null)
				{
					parentByClass.DataPropertyEditor = this;
					parentByClass.ImageList = bitBtnImgList;
					BrxBuildingBookCalculationTypeData currentEditedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
					cmbHighlightIsolateType.clear();
					// Two entries, with kNone at index 0 as the default until a saved value
					// replaces it.
					cmbHighlightIsolateType.Items.Add(BrxUiConvertBuildingBook.highlightIsolateMethodToString(HighlightIsolateMethod.kNone));
					cmbHighlightIsolateType.Items.Add(BrxUiConvertBuildingBook.highlightIsolateMethodToString(HighlightIsolateMethod.kRelatedElements));
					cmbHighlightIsolateType.SelectedIndex = 0;
					mCmbViewDisplayStyle.clear();
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.Wireframe));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.HLR));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.Shading));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.ShadingWithEdges));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.Rendering));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.FlatColors));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.Realistic));
					mCmbViewDisplayStyle.addItem(BrxViewsManager.getDisplayStyleName(DisplayStyle.RealisticWithEdges));
					// The tree groupings in the order of BrxBuildingBookCategoryTreeFilter, so the
					// selected index is the filter.
					mCmbTreeFilter.clear();
					mCmbTreeFilter.Items.Add(resourceManager.getString("Tree_Filter_ByLevel"));
					mCmbTreeFilter.Items.Add(resourceManager.getString("Tree_Filter_ByLevelAndType"));
					mCmbTreeFilter.Items.Add(resourceManager.getString("Tree_Filter_ByDiscipline"));
					mCmbTreeFilter.Items.Add(resourceManager.getString("Tree_Filter_ByDocument"));
					cmbUseView.clear();
					// Only views the view manager reports as kOk for this module are offered.
					foreach (BrxViewData view in BrxViewsManager.instance().Views)
					{
						if (BrxViewsManager.instance().checkViewSupportByModule(view.viewType, Jalranix.BrxEnums.Modules.kBuildingBookInternational) == ResultStatus.kOk)
						{
							cmbUseView.Items.Add(view.nameForUi);
							mViews.Add(view);
						}
					}
					// Selects the active view by its UI name. If no listed view has that name, the
					// fallback below picks the first listed view. With an empty list the index
					// stays at -1.
					cmbUseView.Text = BrxViewsManager.instance().getActiveViewNameForUi();
					int value = 0;
					// A negative saved value becomes kNone, so -3 shows kNone. Other values are
					// cast as they stand and shown through the string conversion.
					if (base.mWindowState.loadInt("HighlightIsolateType", ref value))
					{
						HighlightIsolateMethod highlightIsolateType = (HighlightIsolateMethod)value;
						highlightIsolateType = ((value < 0) ? HighlightIsolateMethod.kNone : highlightIsolateType);
						cmbHighlightIsolateType.Text = BrxUiConvertBuildingBook.highlightIsolateMethodToString(highlightIsolateType);
					}
					if (cmbUseView.SelectedIndex == -1 && cmbUseView.Items.Count > 0)
					{
						cmbUseView.SelectedIndex = 0;
					}
					BrxBuildingbookElementCategoryEnumHandleData brxBuildingbookElementCategoryEnumHandleData = new BrxBuildingbookElementCategoryEnumHandleData();
					mCurrentFilterCategory = EFilterCategory.kMultiElments;
					// Makes the calculation context's current type the calculation type being
					// edited.
					BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType = currentEditedCalculationType;
					mbInitialized = true;
					// Index 1 is the "by level and type" grouping in the order filled above.
					mCmbTreeFilter.SelectedIndex = 1;
					updateElementCount();
					updateControls(false);
					BrxPropertyArrayArray propertyArrayArray = this.grdProjectSummary.getPropertyArrayArray();
					if (propertyArrayArray != null)
					{
						propertyArrayArray.DataPropertyEditor = this;
						// The summary grid edits BrxCalculationSummarySubData.mDefaultData through
						// this editor.
						propertyArrayArray.WorkWithData = BrxCalculationSummarySubData.mDefaultData;
						int value2 = 0;
						if (base.mWindowState.loadInt("HighlightType", ref value2))
						{
							mHighlightMethodSelected = value2;
							// Example: a saved 25 becomes 0 and a saved 7 is kept. If nothing is
							// saved, the field keeps its current value.
							if (value2 < 0 || value2 > 22)
							{
								mHighlightMethodSelected = 0;
							}
						}
						// Both override buttons start disabled.
						mBtnSetOverride.Enabled = false;
						mBtnRemoveOveride.Enabled = false;
						// Overrides are disabled only when an edited calculation type exists and
						// its UiUpdated is false. A null type or UiUpdated true enables them.
						byte overrideSupportEnabled = (byte)((currentEditedCalculationType != null && !currentEditedCalculationType.UiUpdated) ? 0u : 1u);
						mGridBbi.OverrideSupportEnabled = (overrideSupportEnabled != 0);
						mGridBbi.ShowMessageWhenEmpty = true;
						this.grdProjectSummary.ShowMessageWhenEmpty = true;
						this.grdProjectSummary.MessageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForMultiSelection");
						mTreeCategory.expandToLevel(2);
					}
				}
			}
		}

		/// <summary>
		/// Reads the dialog data, stores the results grid's state into the current category's state
		/// object and reads the current filter set into its mFilters slot. Then, for each category
		/// value in the categAll_Result list, it saves that category's grid state under "&lt;grid
		/// name&gt;_&lt;category&gt;" and its filter set under "BbiViewResults\&lt;grid
		/// name&gt;_&lt;category&gt;".
		/// </summary>
		public override void getDataFromDialog()
		{
			getDlgData();
			BrxDataGridViewState brxDataGridViewState = null;
			brxDataGridViewState = getGrdState(mCurrentFilterCategory);
			if (brxDataGridViewState != null)
			{
				// The grid state is captured only when getGrdState returned an object for the
				// current category.
				mGridBbi.getDataGridViewState(ref brxDataGridViewState);
			}
			BrxPropertyFilterSet brxPropertyFilterSet = null;
			EFilterCategory eFilterCategory = mCurrentFilterCategory;
			if ((int)eFilterCategory >= 0)
			{
				brxPropertyFilterSet = mFilters[(int)eFilterCategory];
				getFilterSetFromDlg(ref brxPropertyFilterSet);
			}
			BrxIntArray list = null;
			// Each entry of the returned list is used directly as a category value to index
			// mFilters. A null list means nothing is saved.
			BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref list);
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					int num = list[i];
					brxDataGridViewState = getGrdState((EFilterCategory)num);
					BrxBuildingbookFilterCategoryEnumHandleData brxBuildingbookFilterCategoryEnumHandleData = new BrxBuildingbookFilterCategoryEnumHandleData();
					// The category's string form keeps each category's saved grid state under its
					// own name.
					string itemName = mGridBbi.Name + "_" + brxBuildingbookFilterCategoryEnumHandleData.convertEnumItemToString(num);
					base.mWindowState.saveGridStateToReg(itemName, brxDataGridViewState);
					if (mFilters[num] != null)
					{
						string text = string.Concat("BbiViewResults", "\\", mGridBbi.Name, "_", brxBuildingbookFilterCategoryEnumHandleData.convertEnumItemToString(num));
						mFilters[num].saveToReg(text);
					}
				}
			}
		}

		public override void dialogShown()
		{
		}

		/// <summary>
		/// Returns null without a resource manager. The results tab maps to its own help key, and
		/// any other tab maps to the material totals help.
		/// </summary>
		public override string getHelpContextId()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null)
			{
				return null;
			}
			if (tabCtrl.SelectedTab == tabCalcQnt)
			{
				return resourceManager.getString("Help_CalculationTypeResults");
			}
			return resourceManager.getString("Help_CalculationTypeMaterialTotals");
		}

		/// <summary>
		/// Lists the controls whose state mWindowState saves and restores for this dialog,
		/// including the tree filter combo and the summary grid.
		/// </summary>
		public override void addControlsToWindowState()
		{
			base.mWindowState.AddControlForAutoSave(chkShowGridOverrideDifferentColor);
			base.mWindowState.AddControlForAutoSave(splitContainer1);
			base.mWindowState.AddControlForAutoSave(mTrack);
			base.mWindowState.AddControlForAutoSave(grpHighlight);
			base.mWindowState.AddControlForAutoSave(grpTotals);
			base.mWindowState.AddControlForAutoSave(chkHideEmptyNodes);
			base.mWindowState.AddControlForAutoSave(mCmbTreeFilter);
			base.mWindowState.AddControlForAutoSave(chkAutoHideSummaryColumns);
			base.mWindowState.AddControlForAutoSave(grdProjectSummary);
		}

		/// <summary>
		/// The argument is ignored. The shared context is refilled, then passed to the base
		/// highlight.
		/// </summary>
		public override void doHighlight(object obj)
		{
			initHighlightContext(this.mHighlightContext);
			base.doHighlight(this.mHighlightContext);
		}

		public override void doSelection()
		{
		}

		/// <summary>
		/// Any result other than OK, such as Cancel or closing the window, calls undoDeleteQids
		/// when the edited calculation type has UiUpdated set. Only OK saves the highlight method
		/// index and the isolate method, converted from the combo text, for the next
		/// setDataToDialog.
		/// </summary>
		public override void dialogClosed()
		{
			base.dialogClosed();
			if (base.DialogResult != DialogResult.OK)
			{
				BrxBuildingBookCalculationTypeData currentEditedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
				if (currentEditedCalculationType != null && currentEditedCalculationType.UiUpdated)
				{
					BrxBbiQuantityIdManager.instance().undoDeleteQids();
				}
			}
			if (base.DialogResult == DialogResult.OK)
			{
				base.mWindowState.saveInt("HighlightType", ref mHighlightMethodSelected);
				int value = (int)BrxUiConvertBuildingBook.stringToHighlightIsolateMethod(cmbHighlightIsolateType.Text);
				base.mWindowState.saveInt("HighlightIsolateType", ref value);
			}
		}

		public override BrxUiPropertyGridView getPropertyGridView()
		{
			return mGridBbi;
		}

		/// <summary>
		/// Opening categories go through getOpeningsByCategory. Every other category is mapped to
		/// an element category and used to index the building data. A category mapping to kNone
		/// returns null.
		/// </summary>
		protected BrxArray getDataArray(EFilterCategory surfType)
		{
			BrxArray brxArray = null;
			BrxBuildingData brxBuildingData = this.mData as BrxBuildingData;
			switch (surfType)
			{
			case EFilterCategory.kOpenings:
			case EFilterCategory.kFloor_Openings:
			case EFilterCategory.kShaft_Openings:
			case EFilterCategory.kWall_Openings:
			case EFilterCategory.kCornice_Openings:
			case EFilterCategory.kStringerCut_Openings:
			case EFilterCategory.kRoofOpening_Openings:
				brxArray = getOpeningsByCategory(surfType);
				break;
			default:
			{
				EElementCategory elementCategory = BrxBuildingbookFilterCategoryEnumHandleData.filterCategoryToElementCategory(surfType);
				brxArray = ((elementCategory != EElementCategory.kNone) ? brxBuildingData[elementCategory] : null);
				break;
			}
			}
			return brxArray;
		}

		/// <summary>
		/// Passes true to the tree variant when the highlight does not come from the grid.
		/// </summary>
		public override BrxArray getDataArray()
		{
			if (mbHighlightFromGrid)
			{
				return getCurrentQuantityDataArray();
			}
			return getCurrentQuantityDataArrayFromTree(true);
		}

		/// <summary>
		/// Leaves data untouched and always reports kNotExecutable.
		/// </summary>
		public virtual ResultStatus getCurrentData(ref BrxIDataProperties data)
		{
			return ResultStatus.kNotExecutable;
		}

		/// <summary>
		/// Returns kInvalidInput for a property without a parent or grandparent array. Returns kOk
		/// without doing anything for non-properties, non-buttons and buttons outside the nine
		/// quantity fields listed below. For those nine fields it opens the subareas dialog on the
		/// button's value.
		/// </summary>
		public virtual ResultStatus startSubdialog(object value)
		{
			if (value is BrxPropertyBase brxPropertyBase)
			{
				if (brxPropertyBase.Parent == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxPropertyArrayArray parent = brxPropertyBase.Parent.Parent;
				if (parent == null)
				{
					return ResultStatus.kInvalidInput;
				}
				if (!(brxPropertyBase is BrxPropertyButton brxPropertyButton))
				{
					return ResultStatus.kOk;
				}
				if (brxPropertyButton.DataField != Fields.kAreaQTO && brxPropertyButton.DataField != Fields.kSlopedLengthQTO && brxPropertyButton.DataField != Fields.kVolumeQTO && brxPropertyButton.DataField != Fields.kNrElemsQTO && brxPropertyButton.DataField != Fields.kNrInvalidPartsQTO && brxPropertyButton.DataField != Fields.kDimensionsQTO && brxPropertyButton.DataField != Fields.kNrHaveOverridesQTO && brxPropertyButton.DataField != Fields.kNrComputedQTO && brxPropertyButton.DataField != Fields.kNrLayersQTO)
				{
					return ResultStatus.kOk;
				}
				DataType dataType = DataType.kInvalid;
				// Runs first, so grid states and filter sets are saved before the subdialog opens.
				getDataFromDialog();
				mDialogSubareas = new BrxUiDialogSubareas(BrxPrompt.mDefaultData, BrxUtil.getHelpExecutor());
				if (mDialogSubareas == null)
				{
					return ResultStatus.kInvalidInput;
				}
				mDialogSubareas.DialogParent = this;
				mDialogSubareas.ShowGridOverrideDifferentColor = chkShowGridOverrideDifferentColor.Checked;
				// Becomes null when the button's current value is not a BrxArray.
				BrxArray quantityArray = brxPropertyButton.Value.ValueCurrent as BrxArray;
				mDialogSubareas.HighlightIsolateMethod = BrxUiConvertBuildingBook.stringToHighlightIsolateMethod(cmbHighlightIsolateType.Text);
				mDialogSubareas.HighlightMethod = BrxUiConvertBuildingBook.stringToHighlightMethod(cmbHighlightType.Text);
				mDialogSubareas.UseView = cmbUseView.Text;
				saveBackupQntData();
				BrxPropertyFilterSet brxPropertyFilterSet = null;
				EFilterCategory eFilterCategory = mCurrentFilterCategory;
				if ((int)eFilterCategory >= 0)
				{
					brxPropertyFilterSet = mFilters[(int)eFilterCategory];
					getFilterSetFromDlg(ref brxPropertyFilterSet);
				}
				mDialogSubareas.Data = quantityArray;
				// Maps the clicked quantity field to its summarized data type. For example,
				// kVolumeQTO gives kBdVolumeSummarized, and kNrComputedQTO is handled by the final
				// branch.
				if (brxPropertyButton.DataField == Fields.kAreaQTO)
				{
					dataType = DataType.kBdFloatSummarized;
				}
				else if (brxPropertyButton.DataField == Fields.kSlopedLengthQTO)
				{
					dataType = DataType.kBdLengthSummarized;
				}
				else if (brxPropertyButton.DataField == Fields.kVolumeQTO)
				{
					dataType = DataType.kBdVolumeSummarized;
				}
				else if (brxPropertyButton.DataField == Fields.kNrElemsQTO)
				{
					dataType = DataType.kBdNrElemsSummarize;
				}
				else if (brxPropertyButton.DataField == Fields.kNrInvalidPartsQTO)
				{
					dataType = DataType.kBdNrInvalidPartsSummary;
				}
				else if (brxPropertyButton.DataField == Fields.kDimensionsQTO)
				{
					dataType = DataType.kBdDimensionsSummarize;
				}
				else if (brxPropertyButton.DataField == Fields.kNrHaveOverridesQTO)
				{
					dataType = DataType.kBdNrHaveOverridesSummarized;
				}
				else if (brxPropertyButton.DataField == Fields.kNrLayersQTO)
				{
					dataType = DataType.kBdNrLayersSummarized;
				}
				else
				{
					dataType = brxPropertyButton.DataField == Fields.kNrComputedQTO ? DataType.kBdNrComputedSummarized : dataType;
				}
				BrxCacheManager.instance();
				// Becomes null if the cached object for that data type is not a
				// BrxQuantityElementBaseData.
				mDialogSubareas.WorkWithData = BrxCacheManager.getObject(dataType) as BrxQuantityElementBaseData;
				bool flag2 = dataType != DataType.kInvalid;
				if (flag2)
				{
					// All field values of the grandparent array's current quantity data are
					// recalculated within a context for that array. The context is disposed even
					// on the early kInvalidInput return.
					BrxQuantityData brxQuantityData = parent.CurrentData as BrxQuantityData;
					using (BrxPropertiesContext context = new BrxPropertiesContext(parent))
					{
						if (brxQuantityData == null)
						{
							return ResultStatus.kInvalidInput;
						}
						brxQuantityData.calculateAllFieldValues(null, context);
					}
				}
				mBackupBackup = new BrxIntInfoSortedArray();
				if (mBackupBackup == null)
				{
					return ResultStatus.kInvalidInput;
				}
				mBackupBackup.copyFrom(getPropertyValueBackupArray());
				// kOk is returned once showDialog returns.
				mDialogSubareas.showDialog();
			}
			return ResultStatus.kOk;
		}
	}
}
