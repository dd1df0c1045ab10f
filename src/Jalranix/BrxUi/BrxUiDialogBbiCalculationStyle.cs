/*
 * Edits building-book calculation types in a property grid, handing type management and OK, Cancel
 * and Help to a BrxUiDialogPropertiesData helper. Filter buttons in the grid open subdialogs, and
 * the filter is snapshotted first so subdialogClosed can tell whether earlier results are stale.
 * Compute detects elements and runs the calculation. Results backs up the type and opens a viewer,
 * and the backup is restored on a non-OK close. Output writes Excel or CSV. The update* helpers
 * and enableDisableGrid derive grid locks and button states from the type's CalculationUpdated and
 * UiUpdated flags and the skip check box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUi
{
	public class BrxUiDialogBbiCalculationStyle : BrxUiDialog, BrxIDataPropertiesEditor
	{
		#region IDataPropertiesEditor Members

		protected System.Windows.Forms.Button mButtonOutput;
		protected System.Windows.Forms.GroupBox mGroupBoxAditionalButtons;
		protected System.Windows.Forms.Button mButtonCompute;
		protected System.Windows.Forms.Button Cancel;
		protected System.Windows.Forms.Button OK;
		protected System.Windows.Forms.Button Help;
		protected BrxUiPropertyListView mDataGridView;
		protected System.Windows.Forms.Button mButtonLoad;
		protected System.Windows.Forms.Button mButtonDelete;
		protected System.Windows.Forms.Button mButtonRename;
		protected System.Windows.Forms.Button mButtonDuplicate;
		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended mComboBoxType;
		protected System.Windows.Forms.Label mLblType;
		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended mComboBoxFamily;
		protected System.Windows.Forms.Label mLblFamily;
		protected System.Windows.Forms.ImageList bitBtnImgList;
		protected System.Windows.Forms.ToolTip toolTip;
		protected System.Windows.Forms.Button mButtonResults;
		/// <summary>
		/// When checked, Results and Output reuse the last calculation without recomputing; its
		/// handler near the end of the class then disables Compute and locks the grid.
		/// </summary>
		private System.Windows.Forms.CheckBox mCheckBoxSkipCalculation;

		//Private members
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Helper that owns family and type switching and the grid contents; most public members
		/// below forward to it and fall back to a neutral result when it is null.
		/// </summary>
		private Jalranix.BrxUi.BrxUiDialogPropertiesData mDialogPropertiesData = null;
		private Jalranix.BrxUi.BrxUiDialogBbiGraphicalSelection mDialogSelection = null;
		private Jalranix.BrxUi.BrxUiDialogBbiLevels mDialogLevels = null;
		private Jalranix.BrxUi.BrxUiDialogBbiViewResults mDialogViewResults = null;
		private Jalranix.BrxUi.BrxUiDialogBbiEditFilter mDialogEditFilter = null;
		private Jalranix.BrxUi.BrxUiDialogBbiScheduleEditFilter mDialogScheduleEditFilter = null;
		/// <summary>
		/// Snapshot of the type's selected levels, taken just before the levels subdialog opens and
		/// compared when it closes.
		/// </summary>
		private readonly Jalranix.BrxData.BrxElementIdArray mPreviousSelectedLevels = new Jalranix.BrxData.BrxElementIdArray();
		/// <summary>
		/// Snapshot of the twenty family-and-type lists, concatenated in a fixed order, taken
		/// before the edit-filter subdialog opens.
		/// </summary>
		private readonly Jalranix.BrxData.BrxElementIdArray mPreviousSelectedElementFamilyAndTypes = new Jalranix.BrxData.BrxElementIdArray();
		/// <summary>
		/// Category check flags saved with the family-and-type snapshot; seven of them are compared
		/// when the edit-filter subdialog closes.
		/// </summary>
		private readonly BrxBitFlag mPreviousElementCategoryChecked = new BrxBitFlag(37);
		/// <summary>
		/// Snapshot of the graphically selected elements taken before the graphical selection
		/// subdialog opens.
		/// </summary>
		private readonly Jalranix.BrxData.BrxElementIdArray mPreviousSelectedElements = new Jalranix.BrxData.BrxElementIdArray();
		/// <summary>
		/// Copy of the current type made when the results viewer opens; copied back into the type
		/// if the viewer closes without OK, and cleared on every viewer close.
		/// </summary>
		private Jalranix.BrxData.BrxBuildingBookCalculationTypeData mTypeDataBackup = null;
		/// <summary>
		/// Copy of the helper's property-value backup array, made and restored together with
		/// mTypeDataBackup.
		/// </summary>
		private Jalranix.BrxUtils.BrxIntInfoSortedArray mBackupBackup = null;
		/// <summary>
		/// Summary shared by the results viewer and output; Compute clears its Calculated flag, and
		/// a viewer closing with OK copies its calculated summary in.
		/// </summary>
		private Jalranix.BrxData.BrxCalculationSummaryData mCalculationSummary;

		private void releaseResources()
		{
		}

		public BrxUiDialogBbiCalculationStyle(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
			: base("DialogCalculationStyle", prompt, helpExecutor)
		{
			// If building the controls or the helper throws, the partly built form is disposed
			// before the exception is rethrown.
			try
			{
				InitializeComponent();

				// The calculation types are edited through the properties data, as the other
				// families' style dialogs do (it sets up the OK, Cancel and Help validation too).
				mDialogPropertiesData = new BrxUiDialogPropertiesData(this, this);
				mDialogPropertiesData.setDialogControls(OK, Cancel, Help, mComboBoxFamily, mComboBoxType,
					mButtonLoad, mButtonDuplicate, mButtonRename, mButtonDelete, mDataGridView);
				// Created once per dialog and reused; only its contents change through copyFrom
				// and Calculated.
				mCalculationSummary = new Jalranix.BrxData.BrxCalculationSummaryData();
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Highlighting and direct selection are not used by this dialog, so both overrides do
		/// nothing.
		/// </summary>
		public override void doHighlight(object obj){}

		public override void doSelection(){}

		/// <summary>
		/// Each branch matches the closing dialog by reference to the instance stored when it was
		/// opened, sets bNeedCompute when the edited selection differs from its snapshot, and
		/// refreshes only the grid string that dialog could change. The helper is notified last in
		/// every path except the early return below.
		/// </summary>
		public override void subdialogClosed(Jalranix.BrxUi.BrxUiDialog dlg, System.Windows.Forms.DialogResult res)
		{
			Jalranix.BrxData.BrxElementIdArray selection = null;
			Jalranix.BrxData.BrxProperties.BrxPropertyParameters data = new Jalranix.BrxData.BrxProperties.BrxPropertyParameters();
			bool bNeedCompute = false;

			if( object.ReferenceEquals(dlg, mDialogLevels) && res == System.Windows.Forms.DialogResult.OK )
			{
				// Any difference from the snapshot taken in startSubdialog makes results stale;
				// the levels string is refreshed even when nothing changed.
				if( mPreviousSelectedLevels.CompareTo(mDialogLevels.SelectionFilter.SelectedLevels) != 0 )
					bNeedCompute = true;
				updateStringButtons(true, false, false, false);
			}
			else if( object.ReferenceEquals(dlg, mDialogEditFilter) && res == System.Windows.Forms.DialogResult.OK )
			{
				// Lists are added in the same order as the snapshot in startSubdialog, so an
				// unchanged selection builds an array equal to the snapshot.
				using( selection = new Jalranix.BrxData.BrxElementIdArray() )
				{
					selection.add(mDialogEditFilter.SelectionFilter.SelectedWallFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedWindowFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedDoorFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedOpeningGenericModelFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedFloorFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedColumnFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedStructuralColumnFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedStructuralFramingFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedTrussesFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedBeamSystemFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedCeilingBasicFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedCeilingCompoundFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedRoofBasicFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedRoofGlazingFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedRoofSoffitFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedFoundationSlabFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedIsolatedFoundationFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedStairFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedRampFamiliesAndTypes);
					selection.add(mDialogEditFilter.SelectionFilter.SelectedRailingFamiliesAndTypes);

					// Results are also stale when any of these seven category check boxes changed,
					// even with no family or type list changed; for example turning kStairs on
					// alone still sets bNeedCompute.
					if( mPreviousSelectedElementFamilyAndTypes.CompareTo(selection) != 0
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kWalls) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kWalls]
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kFloors) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kFloors]
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kCeilings_Result) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kCeilings_Result]
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kRoofs_Result) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kRoofs_Result]
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kStructural_Result) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kStructural_Result]
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kStairs) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kStairs]
						|| mPreviousElementCategoryChecked.isSetFlag( (uint) Jalranix.BrxData.EFilterCategory.kRailings) !=  mDialogEditFilter.SelectionFilter[Jalranix.BrxData.EFilterCategory.kRailings] )
						bNeedCompute = true;
					
					updateStringButtons(false, true, false, false);
				}
			}
			else if( object.ReferenceEquals(dlg, mDialogScheduleEditFilter) && res == System.Windows.Forms.DialogResult.OK )
			{
				// This branch never sets bNeedCompute; it only refreshes the schedule category
				// string.
				updateStringButtons(false, false, false, true);
			}
			else if( object.ReferenceEquals(dlg, mDialogSelection) && res == System.Windows.Forms.DialogResult.OK )
			{
				if( mPreviousSelectedElements.CompareTo(mDialogSelection.SelectionFilter.SelectedElements) != 0 )
					bNeedCompute = true;
				updateStringButtons(false, false, true, false);
			}
			else if( object.ReferenceEquals(dlg, mDialogViewResults) )
			{
				// OK keeps whatever summary the viewer has; any other result rolls the type back
				// to the copy taken in mButtonResults_Click.
				if( res == System.Windows.Forms.DialogResult.OK )
				{
					// Keep the calculation summary of the results dialog
					if( mDialogViewResults.mCalculationSummary != null && mDialogViewResults.mCalculationSummary.Calculated )
						mCalculationSummary.copyFrom(mDialogViewResults.mCalculationSummary);
					else
						mCalculationSummary.Calculated = false;
				}
				else if( mTypeDataBackup != null && mCheckBoxSkipCalculation.Checked == false)
				{
					// The rollback is skipped while the skip box is checked; when it runs, the
					// type data and the helper's property-value backup array both get their saved
					// copies.
					BrxBuildingBookCalculationTypeData to = getCurrentCalculationType();
					if( to == null )
					{
						// Without a current type there is nothing to restore into, so data is
						// disposed and the method leaves before the helper is notified.
						data.Dispose();
						return;
					}
					to.copyFrom(mTypeDataBackup, -99);

					if( mBackupBackup != null )
					{
						BrxIntInfoSortedArray array = getPropertyValueBackupArray();
						if( array != null )
							array.copyFrom(mBackupBackup);
					}
				}
				// Cleared on every viewer close, so a later close cannot restore an older copy.
				mTypeDataBackup = null;
			}

			// Selection changed, results are outdated
			if( bNeedCompute )
			{
				// Stale results must not be viewed, written out or reused; Compute or
				// updateResultsButtons re-enable these once results exist again.
				mButtonResults.Enabled = false;
				mButtonOutput.Enabled = false;
				mCheckBoxSkipCalculation.Enabled = false;
			}

			// Notify user interface container
			if( mDialogPropertiesData != null )
				mDialogPropertiesData.subdialogClosed(dlg, res);

			data.Dispose();
		}

		// *************************************************************************************************
		// Summary:		Dialog closed
		// *************************************************************************************************
		public override void dialogClosed()
		{
			// The base close runs first, then the quantity id manager deletes the ids it has
			// marked.
			base.dialogClosed();
			BrxBbiQuantityIdManager.instance().deleteMarkedQids();
		}

		// ***********************************************************
		// Summary:		Once the dialog data is set do an initial check too
		// ***********************************************************
		public override void setDataToDialog()
		{
			// Without the module's resource manager nothing is loaded, not even the helper's data,
			// and no state is updated.
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null)
				return;

			// When the calculation-type dictionary is found it replaces mData; otherwise mData
			// keeps what it held.
			BrxDictionaryBaseData dictionary = BrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE");
			if (dictionary != null)
				mData = dictionary;
			if( mDialogPropertiesData != null )
				mDialogPropertiesData.FamilyName = resourceManager.getString("BuildingBookType_Dialog_FamilyName");
			var propertiesData = mDialogPropertiesData;
			if (propertiesData != null)
			{
				BrxIDataProperties curCalculationType = null;
				// The helper fills the grid first, so getCurrentData then yields the selected
				// type, which is published to the manager as the edited type; null is published
				// when the selection is not a calculation type.
				propertiesData.setDataToDialog();
				getCurrentData(ref curCalculationType);
				var current = curCalculationType as Jalranix.BrxData.BrxBuildingBookCalculationTypeData;
				BrxBuildingBookManager.instance().CurrentEditedCalculationType = current;
			}

			// These run after the grid is filled because each looks up properties by group and
			// name in it; all four string buttons are refreshed from the type's filters.
			updateTemplateState();
			updateSelectionState();
			updateStringButtons(true, true, true, true);
			updateResultsButtons();
		}

		public override void getDataFromDialog()
		{
			// Commits the grid through the helper, then passes the current type, which may be
			// null, to the export-to-schedule update.
			if (mDialogPropertiesData != null)
			{
				mDialogPropertiesData.getDataFromDialog();
			}
			BrxAlgorithmExportToSchedule.updateExportToScheduleData(this.getCurrentCalculationType());
		}

		public override void dialogShown()
		{
			if (mDialogPropertiesData != null)
			{
				mDialogPropertiesData.dialogShown();
			}
		}

		/// <summary>
		/// Returns null when the module resources are missing, otherwise the localized help context
		/// id.
		/// </summary>
		public override string getHelpContextId()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null)
				return null;
			return resourceManager.getString("Help_CalculationType");
		}

		public override void addControlsToWindowState()
		{
			if (mDialogPropertiesData != null)
				mDialogPropertiesData.addControlsToWindowState();
		}

		/// <summary>
		/// Without a helper this reports kOk and leaves data untouched, so callers must still check
		/// data for null, as getCurrentCalculationType does.
		/// </summary>
		public virtual BrxEnums.ResultStatus getCurrentData(ref BrxIDataProperties data)
		{
			if (mDialogPropertiesData != null)
			{
				return mDialogPropertiesData.getCurrentData(ref data);
			}
			else
				return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// Opens the subdialog for a clicked string-button property after snapshotting the part of
		/// the type's filter it can edit. A null or non-string-button value, or an unmatched name,
		/// returns kOk without opening anything; only a missing type or a property lacking parent
		/// or grandparent gives kFail.
		/// </summary>
		public virtual BrxEnums.ResultStatus startSubdialog(object value)
		{
			BrxBuildingBookCalculationTypeData data;
			BrxPropertyBase propBase =value as BrxPropertyBase;
			data = getCurrentCalculationType();
			if (data == null)
				return BrxEnums.ResultStatus.kFail;

			if( propBase!=null )
			{
				if( propBase.Parent == null ) return BrxEnums.ResultStatus.kFail;
				if( propBase.Parent.Parent == null ) return BrxEnums.ResultStatus.kFail;

				Jalranix.BrxData.BrxProperties.BrxPropertyStringButton propertyStringButton = propBase as Jalranix.BrxData.BrxProperties.BrxPropertyStringButton;
				if( propertyStringButton != null )
				{
					// Buttons are told apart by their localized display names, so a name must
					// match the resource string exactly.
					if( propertyStringButton.Name == BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter) )
					{
						// Clearing before adding keeps only this opening's levels in the snapshot.
						this.mPreviousSelectedLevels.clear();
						this.mPreviousSelectedLevels.add(data.SelectionFilter.SelectedLevels);

						// Each subdialog is created anew and stored in its field; subdialogClosed
						// identifies it by that reference, and it is handed the type's own
						// SelectionFilter.
						this.mDialogLevels = new BrxUiDialogBbiLevels(BrxBbiPrompt.mDefaultData, BrxUtil.getHelpExecutor());
						this.mDialogLevels.SelectionFilter = data.SelectionFilter;
						this.mDialogLevels.showDialog();
					}
					else if( propertyStringButton.Name == BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter) )
					{
						this.mPreviousSelectedElementFamilyAndTypes.clear();
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedWallFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedWindowFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedDoorFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedOpeningGenericModelFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedFloorFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedColumnFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedStructuralColumnFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedStructuralFramingFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedTrussesFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedBeamSystemFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedCeilingBasicFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedCeilingCompoundFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedRoofBasicFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedRoofGlazingFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedRoofSoffitFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedFoundationSlabFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedIsolatedFoundationFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedStairFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedRampFamiliesAndTypes);
						this.mPreviousSelectedElementFamilyAndTypes.add(data.SelectionFilter.SelectedRailingFamiliesAndTypes);
						// The category check flags are saved too, since subdialogClosed compares
						// seven of them.
						this.mPreviousElementCategoryChecked.op_Assign(data.SelectionFilter.getElementCategoryCheckedBitFlags());

						this.mDialogEditFilter = new BrxUiDialogBbiEditFilter(BrxBbiPrompt.mDefaultData, BrxUtil.getHelpExecutor());
						this.mDialogEditFilter.SelectionFilter = data.SelectionFilter;
						this.mDialogEditFilter.showDialog();
					}
					else if (propertyStringButton.Name == BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter))
					{
						// No snapshot is taken here; the schedule filter dialog receives the whole
						// type rather than its selection filter.
						mDialogScheduleEditFilter = new BrxUiDialogBbiScheduleEditFilter(BrxBbiPrompt.mDefaultData, BrxUtil.getHelpExecutor());
						mDialogScheduleEditFilter.CalculationTypeData = data;
						mDialogScheduleEditFilter.showDialog();
					}
					else if( propertyStringButton.Name == BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems) )
					{
						this.mPreviousSelectedElements.clear();
						this.mPreviousSelectedElements.add(data.SelectionFilter.SelectedElements);

						this.mDialogSelection = new BrxUiDialogBbiGraphicalSelection(BrxBbiPrompt.mDefaultData, BrxUtil.getHelpExecutor());
						this.mDialogSelection.SelectionFilter = data.SelectionFilter;
						this.mDialogSelection.showDialog();
					}
				}
			}

			return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// Handles grid events. A modified property in the selection, range or export-to-schedule
		/// group invalidates results: Results, Output and the skip box are disabled and the type's
		/// CalculationUpdated and UiUpdated flags are cleared. A click resets the skip box and
		/// rebuilds all states; a command refreshes states and grid locks.
		/// </summary>
		public virtual BrxEnums.ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, BrxEnums.PropertyEvent propEvent, ref object result)
		{
			BrxEnums.ResultStatus ret = BrxEnums.ResultStatus.kOk;

			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			// A missing resource manager fails every event, including those that use no strings.
			if (resourceManager == null)
				return BrxEnums.ResultStatus.kFail;

			if (propEvent == BrxEnums.PropertyEvent.kPropertyModified)
			{
				Jalranix.BrxData.BrxProperties.BrxPropertyBase propertyBase = obj as Jalranix.BrxData.BrxProperties.BrxPropertyBase;
				if (propertyBase == null)
					return BrxEnums.ResultStatus.kFail;

				// Selection filter changed
				if( BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection) == propertyBase.Parent.Name &&
					(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethod) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems) == propertyBase.Name ) )
				{
					// The selection method decides which filter buttons are editable, so their
					// locks are recomputed before results are invalidated.
					if( BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethod) == propertyBase.Name )
						updateSelectionState();
					mButtonResults.Enabled = false;
					mButtonOutput.Enabled = false;
					mCheckBoxSkipCalculation.Enabled = false;

					BrxBuildingBookCalculationTypeData curTypeData = getCurrentCalculationType();
					if (curTypeData == null)
						return BrxEnums.ResultStatus.kFail;
					// With both flags false, updateResultsButtons keeps the skip box, Results and
					// Output disabled until a new compute sets UiUpdated.
					curTypeData.CalculationUpdated = false;
					curTypeData.UiUpdated = false;
				}
				// Range filter changed
				else if( true == (BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupRange) == propertyBase.Parent.Name &&
					(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevel) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidth) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderExistingParts) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderWallWrap) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderStructuralDeck) == propertyBase.Name ||
						BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropReverseDoorStop) == propertyBase.Name ) ) )
				{
					// Range options get the same invalidation as selection changes.
					mButtonResults.Enabled = false;
					mButtonOutput.Enabled = false;
					mCheckBoxSkipCalculation.Enabled = false;

					BrxBuildingBookCalculationTypeData curTypeData = getCurrentCalculationType();
					if (curTypeData == null)
						return BrxEnums.ResultStatus.kFail;
					curTypeData.CalculationUpdated = false;
					curTypeData.UiUpdated = false;
				}
				// Export to schedule perties changed
				else if (BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule) == propertyBase.Parent.Name
					&& (BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule) == propertyBase.Name
						|| BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter) == propertyBase.Name))
				{
					// bRet turns false only when the user declines to enable the export; the
					// method then returns kTransactionAborted before any invalidation.
					bool bRet = true;
					// Export to schedule switched
					if (BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule) == propertyBase.Name)
					{
						bool newValue = (bool)propertyBase.Value.ValueCurrent;
						bool bReadOnly = true;
						// Turning the export on needs confirmation and only Option1 continues and
						// unlocks the category filter; turning it off keeps bReadOnly true, so the
						// filter is locked without asking.
						if (newValue)
						{
							// Warn the user before enabling the export
							if( TaskDialogButtons.kOption1 == BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(),
								resourceManager.getString("TaskDialog_Title_EnableGenerateProjectData"),
								resourceManager.getString("WARNING_EnableGenerateProjectData"),
								null, TaskDialogButtons.kOption2,
								resourceManager.getString("Task_Dialog_ContinueAndEnableGenerateProjectData"),
								resourceManager.getString("Task_Dialog_ContinueAndEnableGenerateProjectDataDetailed"),
								resourceManager.getString("Task_Dialog_ReturnAndDisableGenerateProjectData"),
								resourceManager.getString("Task_Dialog_ReturnAndDisableGenerateProjectDataDetailed"),
								null, null, null, null, TaskDialogButtons.kCancel ) )
							{
								ret = BrxEnums.ResultStatus.kOk;
								bReadOnly = false;
							}
							else
							{
								ret = BrxEnums.ResultStatus.kTransactionAborted;
								bRet = false;
							}
						}
						// Runs for both directions so the filter's lock follows the final answer;
						// with the skip box checked the filter stays locked anyway.
						updateExportToScheduleFlagsState(bReadOnly);
						if (!bRet)
							return ret;
					}

					// Refresh
					mButtonResults.Enabled = false;
					mButtonOutput.Enabled = false;
					mCheckBoxSkipCalculation.Enabled = false;

					BrxBuildingBookCalculationTypeData curTypeData = getCurrentCalculationType();
					if (curTypeData == null)
						return BrxEnums.ResultStatus.kFail;
					curTypeData.CalculationUpdated = false;
					curTypeData.UiUpdated = false;
				}
				// Update template state
				else if( BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormat) == propertyBase.Name )
					updateTemplateState();
			}
			else if( propEvent == BrxEnums.PropertyEvent.kPropertyClicked )
			{
				updateTemplateState();

				if( getCurrentCalculationType() != null )
				{
					// Unchecking raises CheckedChanged only if the box was checked;
					// updateResultsButtons runs last so its enablement overrides what that handler
					// set.
					mCheckBoxSkipCalculation.Checked = false;
					mButtonCompute.Enabled = true;

					enableDisableGrid(true);
					updateSelectionState();
					updateResultsButtons();
				}
			}
			else if( propEvent == BrxEnums.PropertyEvent.kPropertyCommand )
			{
				updateSelectionState();
				updateTemplateState();

				// The grid stays locked while the skip box is checked.
				enableDisableGrid(mCheckBoxSkipCalculation.Checked == false ? true : false);
			}

			return ret;
		}

		// **********************************
		// Summary: this editor provides no sub data array
		// **********************************
		public virtual BrxEnums.ResultStatus getSubDataArray(Jalranix.BrxData.BrxProperties.BrxIDataProperties data, ref BrxArray dataArr)
		{
			dataArr = null;
			return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// Returns null without the helper; this array is saved with the type in
		/// mButtonResults_Click and restored in subdialogClosed.
		/// </summary>
		public virtual Jalranix.BrxUtils.BrxIntInfoSortedArray getPropertyValueBackupArray()
		{
			if (mDialogPropertiesData != null)
			{
				return mDialogPropertiesData.getPropertyValueBackupArray();
			}
			return null;
		}

		/// <summary>
		/// Narrows the helper's current data to a calculation type; a failing status, null data or
		/// another data kind all give null.
		/// </summary>
		public BrxBuildingBookCalculationTypeData getCurrentCalculationType()
		{
			BrxIDataProperties data = null;
			if (this.getCurrentData(ref data) != BrxEnums.ResultStatus.kOk)
				return null;
			BrxBuildingBookCalculationTypeData typeData = data as BrxBuildingBookCalculationTypeData;
			if (typeData == null)
				return null;
			return typeData;
		}

		/// <summary>
		/// Syncs the output group with the type: the output property switches to its Excel or CSV
		/// template entry and is locked when no usable Excel template applies, and include-sketch
		/// is locked for CSV. Nothing happens if any looked-up property is missing.
		/// </summary>
		protected void updateTemplateState()
		{
			BrxPropertyArray array = null;
			BrxPropertyMultiple propertyOutputFormat;
			BrxPropertyCheckBox propertyIncludeSketch;
			bool bIsXLTMissing = false;

			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null) return;

			BrxUiDialogPropertiesData propData = mDialogPropertiesData;
			// A helper with an empty current type name means no type is selected, so there is
			// nothing to sync.
			if (propData == null || !string.IsNullOrEmpty(propData.CurrentTypeName))
			{
				BrxBuildingBookCalculationTypeData data = getCurrentCalculationType();
				if (data != null)
				{
					mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupOutput));
					if (array != null)
					{
						propertyOutputFormat = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropOutput)) as BrxPropertyMultiple;
						if (propertyOutputFormat != null)
						{
							propertyIncludeSketch = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropOutputIncludeSketch)) as BrxPropertyCheckBox;
							if (propertyIncludeSketch != null)
							{
								// For example kExcel with the path equal to the Excel no-template
								// string gives true and locks the output property, and kCSV always
								// gives true.
								if (data.OutputFormat != BrxBuildingBookCalculationTypeData.EOutputFormat.kExcel ||
									string.IsNullOrEmpty(data.OutputTemplate.Path) || data.OutputTemplate.Path == resourceManager.getString("EXCEL_NoTemplate") || data.OutputTemplate.Path == resourceManager.getString("CSV_NoTemplate"))
									bIsXLTMissing = true;

								// Formats other than Excel and CSV leave the property's current
								// entry unchanged.
								if (data.OutputFormat == BrxBuildingBookCalculationTypeData.EOutputFormat.kExcel)
									propertyOutputFormat.setCurrentProperty("Template_Excel");
								else if (data.OutputFormat == BrxBuildingBookCalculationTypeData.EOutputFormat.kCSV)
									propertyOutputFormat.setCurrentProperty("Template_CSV");

								mDataGridView.setStatus(propertyOutputFormat, BrxEnums.PropertyStatus.kUiReadOnly, bIsXLTMissing);

								if (data.OutputFormat == BrxBuildingBookCalculationTypeData.EOutputFormat.kCSV)
								{
									mDataGridView.setStatus(propertyIncludeSketch, BrxEnums.PropertyStatus.kUiReadOnly, true);
								}
								else
								{
									mDataGridView.setStatus(propertyIncludeSketch, BrxEnums.PropertyStatus.kUiReadOnly, false);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The flags passed to setStatus are read-only states, so false means editable.
		/// kFilterElementsOnDialog leaves levels and family-type editable and locks graphical
		/// selection, kSelectGraphicallyInProject does the reverse, and any other method leaves all
		/// three editable.
		/// </summary>
		protected void updateSelectionState()
		{
			BrxPropertyArray array = null;
			bool bEnable = false;
			bool bEnableGraphicalSelection = false;

			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null) return;

			BrxUiDialogPropertiesData propData = mDialogPropertiesData;
			if (propData == null || !string.IsNullOrEmpty(propData.CurrentTypeName))
			{
				BrxBuildingBookCalculationTypeData data = getCurrentCalculationType();
				if (data != null)
				{
					mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection));
					if (array != null)
					{
						BrxPropertyStringButton propertySelecFamilyType = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter)) as BrxPropertyStringButton;
						if (propertySelecFamilyType != null)
						{
							BrxPropertyStringButton propertySelecLevels = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter)) as BrxPropertyStringButton;
							if (propertySelecLevels != null)
							{
								BrxPropertyStringButton propertySelecGraphically = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems)) as BrxPropertyStringButton;
								if (propertySelecGraphically != null)
								{
									if (data.SelectionFilter.SelectionMethod == BrxEnums.BuildingBookSelectionMethod.kFilterElementsOnDialog)
									{
										// Enable selection by element family type and level
										bEnable = false;

										// Disable graphical selection
										bEnableGraphicalSelection = true;
									}
									else if (data.SelectionFilter.SelectionMethod == BrxEnums.BuildingBookSelectionMethod.kSelectGraphicallyInProject)
									{
										// Disable selection by element family type
										bEnable = true;

										// Enable graphical selection
										bEnableGraphicalSelection = false;
									}
									mDataGridView.setStatus(propertySelecLevels, BrxEnums.PropertyStatus.kUiReadOnly, bEnable);
									mDataGridView.setStatus(propertySelecFamilyType, BrxEnums.PropertyStatus.kUiReadOnly, bEnable);
									mDataGridView.setStatus(propertySelecGraphically, BrxEnums.PropertyStatus.kUiReadOnly, bEnableGraphicalSelection);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Locks the schedule category filter unless bReadOnly is false and the skip box is clear;
		/// for example bReadOnly false with the box checked still gives 1, locked. The export
		/// switch itself is handled in enableDisableGrid.
		/// </summary>
		protected void updateExportToScheduleFlagsState([MarshalAs(UnmanagedType.U1)] bool bReadOnly)
		{
			BrxPropertyArray array = null;
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null) return;

			BrxUiDialogPropertiesData propData = mDialogPropertiesData;
			if (propData == null || !string.IsNullOrEmpty(propData.CurrentTypeName))
			{
				BrxBuildingBookCalculationTypeData data = getCurrentCalculationType();
				if (data != null)
				{
					mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule));
					if (array != null)
					{
						int readOnlyStatus;
						if (!bReadOnly && mCheckBoxSkipCalculation.Checked == false)
							readOnlyStatus = 0;
						else
							readOnlyStatus = 1;

						// Set the Schedule Filter
						BrxPropertyBase propertyScheduleFilter = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter)) as BrxPropertyBase;
						if (propertyScheduleFilter != null)
						{
							mDataGridView.setStatus(propertyScheduleFilter, BrxEnums.PropertyStatus.kUiReadOnly, readOnlyStatus != 0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the current type's filter summaries into the grid's string-button cells; each
		/// flag selects one cell, so callers refresh only what a subdialog could change.
		/// </summary>
		protected void updateStringButtons(bool updateSelectedLevels, bool updateSelectedElementFamiliesAndTypes, bool updateGraphicallySelElements, bool updateScheduleCategFiler)
		{
			BrxPropertyArray array = null;

			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			if (resourceManager == null) return;

			BrxUiDialogPropertiesData propData = mDialogPropertiesData;
			if (propData == null || !string.IsNullOrEmpty(propData.CurrentTypeName))
			{
				BrxBuildingBookCalculationTypeData data = getCurrentCalculationType();
				if (data != null)
				{
					mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection));
					if (array != null)
					{
						using (BrxPropertiesContext context = new BrxPropertiesContext())
						{
							// We do a general Update as we can't access the filter after we close the dialog
							context.Type = BrxEnums.PropertiesContextType.kPropertyModifiedSetDataToDialog;
							if (updateSelectedLevels)
							{
								string levels = data.SelectionFilter.getSelectedLevelsAsString();
								BrxPropertyBase.setPropertyValueCurrent(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter), array, levels, context);
							}
							if (updateSelectedElementFamiliesAndTypes)
							{
								string familiesAndTypes = data.SelectionFilter.getSelectedElementFamilyAndTypesAsString();
								BrxPropertyBase.setPropertyValueCurrent(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter), array, familiesAndTypes, context);
							}
							if (updateGraphicallySelElements)
							{
								string selElems = data.SelectionFilter.getGraphicalSelectionAsString();
								BrxPropertyBase.setPropertyValueCurrent(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems), array, selElems, context);
							}

							// array is reused for the export group, so every selection-group write
							// must come before this lookup.
							mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule));
							if (array != null)
							{
								if (updateScheduleCategFiler)
								{
									string schedCategFilter = data.getSelectedScheduleCategorieFilterAsString();
									BrxPropertyBase.setPropertyValueCurrent(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter), array, schedCategFilter, context);
									// After a category edit the filter lock is reapplied: locked
									// while the export is off, otherwise as the skip box allows.
									updateExportToScheduleFlagsState(!(data.ExportToSchedule));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Locks or unlocks the selection, range and export-to-schedule properties together. A
		/// missing property ends the method there and leaves later groups as they were.
		/// </summary>
		protected void enableDisableGrid([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			BrxPropertyArray array = null;
			// Locked unless enable is true and the skip box is clear; for example enable true with
			// the box checked still gives true and locks everything.
			bool bDisableSel = (enable == true && mCheckBoxSkipCalculation.Checked == false) ? false : true;

			// Selection group
			mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection));
			if (array == null)
				return;

			BrxPropertyBase propSelMethod = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethod)) as BrxPropertyBase;
			if (propSelMethod == null)
				return;

			mDataGridView.setStatus(propSelMethod, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);
			// When unlocking, the three filter buttons are not forced editable;
			// updateSelectionState decides which stays locked for the selection method.
			if (bDisableSel == false)
				updateSelectionState();
			else
			{
				BrxPropertyBase propElementFamilyTypeFilter = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter)) as BrxPropertyBase;
				if (propElementFamilyTypeFilter == null)
					return;
				mDataGridView.setStatus(propElementFamilyTypeFilter, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

				BrxPropertyBase propFilter = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter)) as BrxPropertyBase;
				if (propFilter == null)
					return;
				mDataGridView.setStatus(propFilter, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

				BrxPropertyBase propSelGraph = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems)) as BrxPropertyBase;
				if (propSelGraph == null)
					return;
				mDataGridView.setStatus(propSelGraph, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);
			}

			// Range  group
			array = null;
			mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupRange));
			if (array == null)
				return;

			BrxPropertyBase propDetailLevel = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevel)) as BrxPropertyBase;
			if (propDetailLevel == null)
				return;
			mDataGridView.setStatus(propDetailLevel, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

			BrxPropertyBase propSelConsideredHeightWidth = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidth)) as BrxPropertyBase;
			if (propSelConsideredHeightWidth == null)
				return;
			mDataGridView.setStatus(propSelConsideredHeightWidth, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

			BrxPropertyBase propSelConsiderExistParts = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderExistingParts)) as BrxPropertyBase;
			if (propSelConsiderExistParts == null)
				return;
			mDataGridView.setStatus(propSelConsiderExistParts, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

			BrxPropertyBase propReverseDoorStop = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropReverseDoorStop)) as BrxPropertyBase;
			if (propReverseDoorStop == null)
				return;
			mDataGridView.setStatus(propReverseDoorStop, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

			BrxPropertyBase propConsiderWallWrap = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderWallWrap)) as BrxPropertyBase;
			if (propConsiderWallWrap == null)
				return;
			mDataGridView.setStatus(propConsiderWallWrap, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

			BrxPropertyBase propConsiderDeck = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderStructuralDeck)) as BrxPropertyBase;
			if (propConsiderDeck == null)
				return;
			mDataGridView.setStatus(propConsiderDeck, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);

			// Export to schedule
			array = null;
			mDataGridView.getPropertyArrayArray().getPropertyArray(ref array, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule));
			if (array == null)
				return;

			BrxPropertyBase propExportToSchedule = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule)) as BrxPropertyBase;
			if (propExportToSchedule == null)
				return;

			mDataGridView.setStatus(propExportToSchedule, BrxEnums.PropertyStatus.kUiReadOnly, bDisableSel);
			bool currentValue = false;
			// The value counts as on only when it is really a true bool; anything else counts as
			// off.
			if (propExportToSchedule.Value != null && propExportToSchedule.Value.ValueCurrent != null && propExportToSchedule.Value.ValueCurrent.GetType() == typeof(bool))
				currentValue = (bool)propExportToSchedule.Value.ValueCurrent;

			// On
			int enableExportToSchedule;
			// The category filter is editable only with the grid unlocked and the export on;
			// export off gives 1, locked.
			if (bDisableSel == false && currentValue)
				enableExportToSchedule = 0;
			else
				enableExportToSchedule = 1;

			BrxPropertyBase propSelScheduleFilter = array.get(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter)) as BrxPropertyBase;
			if (propSelScheduleFilter != null)
			{
				mDataGridView.setStatus(propSelScheduleFilter, BrxEnums.PropertyStatus.kUiReadOnly, enableExportToSchedule != 0);
			}
		}

		/// <summary>
		/// Starts from all three disabled. The skip box is offered only when the type holds
		/// quantities with CalculationUpdated true and UiUpdated false; Results and Output need
		/// UiUpdated and at least one calculated element.
		/// </summary>
		protected void updateResultsButtons()
		{
			mCheckBoxSkipCalculation.Enabled = false;
			mButtonResults.Enabled = false;
			mButtonOutput.Enabled = false;

			BrxBuildingBookCalculationTypeData data = getCurrentCalculationType();
			if (data != null)
			{
				if (typeHasData(data))
				{
					if (data.CalculationUpdated == true && data.UiUpdated == false)
					{
						mCheckBoxSkipCalculation.Enabled = true;
					}
				}

				if (data.UiUpdated == true && data.BuildingData != null && data.BuildingData.TotalCalculatedElements > 0)
				{
					mButtonResults.Enabled = true;
					mButtonOutput.Enabled = true;
				}
			}

		}

		/// <summary>
		/// Family files must pass first. Detection then reports four conditions; only when all hold
		/// is the calculation run and UiUpdated set, else one message names the first failed
		/// condition. After a run, invalid elements per category are reported with a link to the
		/// viewer.
		/// </summary>
		protected virtual void mButtonCompute_Click(System.Object sender, System.EventArgs e)
		{
			BrxBuildingBookCalculationTypeData data;
			BrxBuildingBookCalculationContextData context = BrxBuildingBookManager.instance().CalculationContextData;
			BrxAlgorithmDetectElements algoDetectElements = null;

			data = getCurrentCalculationType();
			if (data != null)
			{
				BrxBuildingBookManager.instance().CurrentEditedCalculationType = data;
				if (BrxBbiPrompt.checkFamilyFiles(data.ExportToSchedule) == BrxEnums.ResultStatus.kOk)
				{
					BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
					if (resourceManager != null)
					{
						int returnElem;
						string instruction, mainInstruction;
						bool hasElementTypes = true;
						bool hasLevels = true;
						bool hasDocumentElements = true;
						bool hasGraphicallySelectedElements = true;
						TaskDialogButtons button;

						// The shared calculation context is reset and given the helper's backup
						// array before detection fills it.
						context.reset();
						context.PropertyValueBackupArray = getPropertyValueBackupArray();

						// The body manager is reset only when UiUpdated is false; with UiUpdated
						// true its contents are kept for this run.
						if (!data.UiUpdated)
							BrxBodyManager.instance().reset();

						using (BrxAlgorithmDetectElements algo = new BrxAlgorithmDetectElements())
						{
							algoDetectElements = algo;
							algoDetectElements.detectElements(context, ref hasElementTypes, ref hasDocumentElements, ref hasLevels, ref hasGraphicallySelectedElements);
							if (hasLevels && hasElementTypes && hasDocumentElements && hasGraphicallySelectedElements)
							{
								BrxBuildingBookManager.instance().computeBuildingBookCalculation(data);
								data.UiUpdated = true; //Have UI Components enabled

								// New results make any earlier summary stale, so output will
								// rebuild it.
								mCalculationSummary.Calculated = false;

								// Zero calculated elements: the user is told and the result
								// controls stay disabled, with the skip box cleared.
								if (data.BuildingData.TotalCalculatedElements <= 0)
								{
									BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_NoElementsCalculated_Title"), resourceManager.getString("TaskDialog_NoElementsCalculated"), BrxEnums.TaskDialogButtons.kOk);
									mButtonResults.Enabled = false;
									mButtonOutput.Enabled = false;
									mCheckBoxSkipCalculation.Checked = false;
									mCheckBoxSkipCalculation.Enabled = false;
								}
								else
								{
									mCheckBoxSkipCalculation.Checked = false;
									mCheckBoxSkipCalculation.Enabled = false;
									mButtonResults.Enabled = true;
									mButtonOutput.Enabled = true;
								}

								// InvalidElements is summed over all categories; for example 2 in
								// one category and 3 in another give 5 and a message with two name
								// : count lines.
								returnElem = 0;
								BrxBuildingbookFilterCategoryEnumHandleData buildingbookFilterCategoryEnumHandleData = new BrxBuildingbookFilterCategoryEnumHandleData();

								for (int i = 0; i < (int)BrxData.EElementCategory.kSize; i++)
									returnElem += context.InvalidElements[i];

								//Show Dialog if there are any
								if (returnElem > 0)
								{
									instruction = resourceManager.getString("TaskDialog_InvalidElements_Context");
									for (int j = 0; j < (int)BrxData.EElementCategory.kSize; j++)
									{
										if (context.InvalidElements[j] > 0)
										{
											instruction += System.Environment.NewLine;
											instruction += string.Format("{0} : {1}", buildingbookFilterCategoryEnumHandleData.convertEnumItemToString((int)BrxBuildingbookFilterCategoryEnumHandleData.elementCategoryToFilterCategory((BrxData.EElementCategory)j)), context.InvalidElements[j]);
										}
									}

									button = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_InvalidElements"), resourceManager.getString("TaskDialog_InvalidElements_MainInstructions"), instruction, BrxEnums.TaskDialogButtons.kOption1, resourceManager.getString("TaskDialog_InvalidElements_OpenViewEdit"), resourceManager.getString("TaskDialog_InvalidElements_OpenViewEditDetailed"), null, null, null, null, null, null, BrxEnums.TaskDialogButtons.kOk);
									// Option1 opens the viewer through the Results handler, so the
									// type is backed up first as for a normal click.
									if (button == BrxEnums.TaskDialogButtons.kOption1)
									{
										mButtonResults_Click(null, null);
									}
								}
							}
							else
							{
								// Conditions are checked in a fixed order, so only the first
								// missing one is reported; instruction holds the title string and
								// mainInstruction the message.
								instruction = string.Empty;
								mainInstruction = string.Empty;
								if (!hasElementTypes)
								{
									mainInstruction = resourceManager.getString("TaskDialog_NoElementTypeSelected");
									instruction = resourceManager.getString("TaskDialog_NoElementTypeSelected_Title");
								}
								else if (!hasLevels)
								{
									mainInstruction = resourceManager.getString("TaskDialog_NoLevelsSelectedOrEmpty");
									instruction = resourceManager.getString("TaskDialog_NoLevelsSelectedOrEmpty_Title");
								}
								else if (!hasDocumentElements)
								{
									mainInstruction = resourceManager.getString("TaskDialog_NoElementsInDocument");
									instruction = resourceManager.getString("TaskDialog_NoElementsInDocument_Title");
								}
								else if (!hasGraphicallySelectedElements)
								{
									mainInstruction = resourceManager.getString("TaskDialog_NoElementsSelectedGraphically");
									instruction = resourceManager.getString("TaskDialog_NoElementsSelectedGraphically_Title");
								}

								BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(), instruction, mainInstruction, BrxEnums.TaskDialogButtons.kOk);
								mButtonResults.Enabled = false;
								mButtonOutput.Enabled = false;
							}
						}
					}
				}
			}
		}

		// ************************************************************
		// Summary: show the results dialog, warning first when the calculation update is skipped
		// ************************************************************
		protected virtual void mButtonResults_Click(System.Object sender, System.EventArgs e)
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			BrxBuildingBookCalculationTypeData curTypeData;
			BrxResourceManager rmEngine = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBrxBase);

			// With the skip box checked the results come from an earlier calculation, so the user
			// must confirm; Option2 or Cancel returns before anything is backed up.
			if (mCheckBoxSkipCalculation.Checked && resourceManager != null && rmEngine != null)
			{
				TaskDialogButtons tempTD = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_SkipUpdate"), resourceManager.getString("WARNING_SkipUpdate"), null, TaskDialogButtons.kOption2, rmEngine.getString("TaskDialog_Continue"), resourceManager.getString("Task_Dialog_SkipUpdate_ContinueDetailed"), rmEngine.getString("TaskDialog_Return"), resourceManager.getString("Task_Dialog_SkipUpdate_ReturnDetailed"), null, null, null, null, TaskDialogButtons.kCancel);
				if (tempTD == TaskDialogButtons.kOption2 || tempTD == TaskDialogButtons.kCancel)
				{
					return;
				}
			}

			curTypeData = getCurrentCalculationType();
			if (curTypeData != null)
			{
				// The type and the helper's backup array are copied before the viewer opens,
				// because subdialogClosed puts them back unless the viewer ends with OK or the
				// skip box is checked.
				mTypeDataBackup = new BrxBuildingBookCalculationTypeData();
				if (mTypeDataBackup != null)
				{
					mTypeDataBackup.copyFrom(curTypeData, -99);

					mBackupBackup = new BrxIntInfoSortedArray();
					if (mBackupBackup != null)
					{
						mBackupBackup.copyFrom(getPropertyValueBackupArray());

						BrxBuildingBookManager.instance().CurrentEditedCalculationType = curTypeData;

						this.mDialogViewResults = new BrxUiDialogBbiViewResults(BrxBbiPrompt.mDefaultData, BrxUtil.getHelpExecutor());
						// A summary kept from an earlier viewer session is handed to the new
						// viewer; after a compute Calculated is false and none is handed over.
						if (mCalculationSummary.Calculated)
							mDialogViewResults.mCalculationSummary.copyFrom(mCalculationSummary);
						this.mDialogViewResults.Data = curTypeData.BuildingData;
						this.mDialogViewResults.showDialog();
					}
				}
			}
		}

		/// <summary>
		/// Compute, Results and the grid are locked while output runs and unlocked afterwards, with
		/// Compute left off while the skip box is checked. Exceptions are shown in a message box
		/// and Excel is stopped.
		/// </summary>
		protected virtual void mButtonOutput_Click(System.Object sender, System.EventArgs e)
		{
			string filename;
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
			BrxBuildingBookCalculationTypeData data;
			string path;
			ResultStatus returnCode;
			string currentFolderPath = "";
			bool accreditedFileName = true;

			BrxResourceManager rmEngine = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBrxBase);

			if (resourceManager == null || rmEngine == null)
				return;

			// This warning depends on the skip box being enabled, not checked; Option2 or Cancel
			// returns before anything is locked.
			if (mCheckBoxSkipCalculation.Enabled)
			{
				TaskDialogButtons tempTD = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_SkipUpdate"), resourceManager.getString("WARNING_SkipUpdate"), null, TaskDialogButtons.kOption2, rmEngine.getString("TaskDialog_Continue"), resourceManager.getString("Task_Dialog_SkipUpdate_ContinueDetailed"), rmEngine.getString("TaskDialog_Return"), resourceManager.getString("Task_Dialog_SkipUpdate_ReturnDetailed"), null, null, null, null, TaskDialogButtons.kCancel);
				if (tempTD == TaskDialogButtons.kOption2 || tempTD == TaskDialogButtons.kCancel)
				{
					return;
				}
			}

			this.mButtonCompute.Enabled = false;
			this.mButtonResults.Enabled = false;
			this.enableDisableGrid(false);

			try
			{
				// CSV state is cleared on every run, so it holds values only when the CSV branch
				// of this run sets them.
				BrxCSVExportManager.instance().CSVFileName = "";
				BrxCSVExportManager.instance().IsCSVOutput = false;
				data = getCurrentCalculationType();
				if (data == null)
					return;

				// With no quantities in any category an info dialog is shown and the controls are
				// unlocked here, because this return skips the unlock at the end.
				if (!typeHasData(data))
				{
					string instruction, mainInstruction;
					instruction = resourceManager.getString("TaskDialog_NoElementsToOutput_Title");
					mainInstruction = resourceManager.getString("TaskDialog_NoElementsToOutput");
					BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(), instruction, mainInstruction, BrxEnums.TaskDialogButtons.kOk);
					this.mButtonResults.Enabled = true;
					if (this.mCheckBoxSkipCalculation.Checked == true)
						this.mButtonCompute.Enabled = false;
					else
						this.mButtonCompute.Enabled = true;
					this.enableDisableGrid(true);
					return;
				}

				// The summary is computed here only while its Calculated flag is clear.
				if (mCalculationSummary.Calculated == false)
					BrxCalculationSummaryDataManager.instance().computeSummary(data, mCalculationSummary);

				filename = BrxOutputManager.instance().getOutputFullPath();
				path = "";
				if (data.OutputFormat == BrxBuildingBookCalculationTypeData.EOutputFormat.kExcel)
				{
					TaskDialogButtons button;
					string instruction;
					button = TaskDialogButtons.kYes;
					// A real template path is joined to the output folder, for example folder F
					// and template T.xltx give F\T.xltx; otherwise the user decides whether to
					// output anyway, and Yes keeps path empty.
					if( data.OutputTemplate.Path != resourceManager.getString("EXCEL_NoTemplate") && string.IsNullOrEmpty(data.OutputTemplate.Path) == false )
						path = filename + "\\" + data.OutputTemplate.Path;
					else
					{
						instruction = string.Format(resourceManager.getString("ERROR_XLT_Missing_Content"), Environment.NewLine, BrxOutputManager.instance().getOutputFullPath());
						button = BrxUiManager.instance().showTaskDialog_InstructionContent(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_XLTMissing"), resourceManager.getString("ERROR_XLT_Missing_Instructions"), instruction, BrxEnums.TaskDialogButtons.kYes | BrxEnums.TaskDialogButtons.kNo);
					}

					if (button == TaskDialogButtons.kYes)
					{
						// The geometry view's crop box is toggled and restored right before the
						// Excel output.
						this.fix3dView();
						returnCode = BrxOutputManager.instance().doOutput(path, data, mCalculationSummary);
					}
				}
				else if (data.OutputFormat == BrxBuildingBookCalculationTypeData.EOutputFormat.kCSV)
				{
					// The save dialog is shown again as long as doOutput fails; closing it with
					// anything but OK leaves the loop without output.
					do
					{
						// the file dialog is blocking
						SaveFileDialog openFileDialog = new SaveFileDialog();
						currentFolderPath = Jalranix.BrxUtils.BrxContext.currentContext().document().Title;
						accreditedFileName = true;
						returnCode = ResultStatus.kOk;

						// The proposed name is the document title without a .rvt or .rte extension
						// plus the type name, for example Tower.rvt and type Base give Tower_Base.
						currentFolderPath = currentFolderPath.Replace(".rvt", "");
						currentFolderPath = currentFolderPath.Replace(".RVT", "");
						currentFolderPath = currentFolderPath.Replace(".rte", "");
						currentFolderPath = currentFolderPath.Replace(".RTE", "");
						currentFolderPath = currentFolderPath + "_" + this.mComboBoxType.Text;

						openFileDialog.FileName = currentFolderPath;

						string currentFilePath;
						// The start folder is Export\CSV two levels above the returned application
						// path, created if missing; for example ...\A\B\C gives ...\A\Export\CSV\.
						currentFilePath = BrxUtilDb.getRevitExtendedApplicationPath();
						currentFilePath = Directory.GetParent(currentFilePath).Parent.FullName;
						currentFilePath = currentFilePath + @"\Export\CSV\";
						if (!Directory.Exists(currentFilePath))
						{
							Directory.CreateDirectory(currentFilePath);
						}

						openFileDialog.InitialDirectory = currentFilePath;
						openFileDialog.Title = resourceManager.getString("CHOOSE_CSV_PREFIX");
						openFileDialog.Filter = "CSV files (*.csv)|*.csv";
						openFileDialog.FilterIndex = 1;
						openFileDialog.RestoreDirectory = false;
						openFileDialog.AddExtension = false;
						//open the file dialog
						if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						{
							break;
						}
						else
						{
							currentFolderPath = openFileDialog.FileName;

							// The chosen name is stored without its .csv extension as the CSV
							// path, while path itself stays empty for CSV output.
							currentFolderPath = currentFolderPath.Replace(".csv", "");
							currentFolderPath = currentFolderPath.Replace(".CSV", "");

							BrxCSVExportManager.instance().CSVPath = currentFolderPath;
							BrxCSVExportManager.instance().IsCSVOutput = true;
						}
						returnCode = BrxOutputManager.instance().doOutput(path, data, mCalculationSummary);
						if (returnCode != ResultStatus.kOk)
						{
							accreditedFileName = false;
						}
					} while (accreditedFileName == false);
				}
			}
			catch (System.Exception doOut)
			{
				MessageBox.Show(doOut.ToString());
				BrxExcelManager.stopExcel();
			}
			this.mButtonResults.Enabled = true;

			if (this.mCheckBoxSkipCalculation.Checked == true)
				this.mButtonCompute.Enabled = false;
			else
				this.mButtonCompute.Enabled = true;
			this.enableDisableGrid(true);
		}

		protected void resetCaches()
		{
		}

		// ********************************************
		// Summary: toggle the crop box of the geometry options view and restore it
		// ********************************************
		protected BrxEnums.ResultStatus fix3dView()
		{
			// Returns kFail without geometry options or their view; otherwise the crop box ends in
			// its original state.
			Autodesk.Revit.DB.Options options = BrxBodyManager.instance().getGeometryOptions();
			if (options == null)
				return BrxEnums.ResultStatus.kFail;

			if (options.View == null)
				return BrxEnums.ResultStatus.kFail;

			bool back = options.View.CropBoxActive;
			options.View.CropBoxActive = !back;
			options.View.CropBoxActive = back;

			return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// Walks the categories from kFirst up to but not including kSize and returns true at the
		/// first one whose quantity array is non-empty; a null type gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool typeHasData(BrxBuildingBookCalculationTypeData typeData)
		{
			if (typeData == null)
				return false;

			for (BrxData.EElementCategory i = Jalranix.BrxData.EElementCategory.kFirst; i != Jalranix.BrxData.EElementCategory.kSize; i++)
			{
				BrxQuantityDataArray array = typeData.BuildingData[i];
				if (array != null && array.size() > 0)
				{
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Control texts, positions and images come from the resource file; OK and Cancel return
		/// their DialogResult and are also the form's accept and cancel buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiCalculationStyle));
			this.mButtonOutput = new System.Windows.Forms.Button();
			this.mGroupBoxAditionalButtons = new System.Windows.Forms.GroupBox();
			this.mCheckBoxSkipCalculation = new System.Windows.Forms.CheckBox();
			this.mButtonResults = new System.Windows.Forms.Button();
			this.mButtonCompute = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.Help = new System.Windows.Forms.Button();
			this.mDataGridView = new Jalranix.BrxUi.BrxUiPropertyListView();
			this.mButtonDelete = new System.Windows.Forms.Button();
			this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
			this.mButtonRename = new System.Windows.Forms.Button();
			this.mButtonDuplicate = new System.Windows.Forms.Button();
			this.mComboBoxType = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
			this.mLblType = new System.Windows.Forms.Label();
			this.mComboBoxFamily = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
			this.mLblFamily = new System.Windows.Forms.Label();
			this.mButtonLoad = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.mGroupBoxAditionalButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// mButtonOutput
			// 
			resources.ApplyResources(this.mButtonOutput, "mButtonOutput");
			this.mButtonOutput.Name = "mButtonOutput";
			this.mButtonOutput.UseVisualStyleBackColor = true;
			this.mButtonOutput.Click += new System.EventHandler(this.mButtonOutput_Click);
			// 
			// mGroupBoxAditionalButtons
			// 
			resources.ApplyResources(this.mGroupBoxAditionalButtons, "mGroupBoxAditionalButtons");
			this.mGroupBoxAditionalButtons.Controls.Add(this.mCheckBoxSkipCalculation);
			this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonOutput);
			this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonResults);
			this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCompute);
			this.mGroupBoxAditionalButtons.Name = "mGroupBoxAditionalButtons";
			this.mGroupBoxAditionalButtons.TabStop = false;
			// 
			// mCheckBoxSkipCalculation
			// 
			resources.ApplyResources(this.mCheckBoxSkipCalculation, "mCheckBoxSkipCalculation");
			this.mCheckBoxSkipCalculation.Name = "mCheckBoxSkipCalculation";
			this.mCheckBoxSkipCalculation.UseVisualStyleBackColor = true;
			this.mCheckBoxSkipCalculation.CheckedChanged += new System.EventHandler(this.mCheckBoxSkipCalculation_CheckedChanged);
			// 
			// mButtonResults
			// 
			resources.ApplyResources(this.mButtonResults, "mButtonResults");
			this.mButtonResults.Name = "mButtonResults";
			this.mButtonResults.UseVisualStyleBackColor = true;
			this.mButtonResults.Click += new System.EventHandler(this.mButtonResults_Click);
			// 
			// mButtonCompute
			// 
			resources.ApplyResources(this.mButtonCompute, "mButtonCompute");
			this.mButtonCompute.Name = "mButtonCompute";
			this.mButtonCompute.UseVisualStyleBackColor = true;
			this.mButtonCompute.Click += new System.EventHandler(this.mButtonCompute_Click);
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// OK
			// 
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Help
			// 
			resources.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.UseVisualStyleBackColor = true;
			// 
			// mDataGridView
			// 
			resources.ApplyResources(this.mDataGridView, "mDataGridView");
			this.mDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mDataGridView.MessageWhenEmpty = "";
			this.mDataGridView.Name = "mDataGridView";
			this.mDataGridView.ShowChangedCells = false;
			this.mDataGridView.ShowMessageWhenEmpty = false;
			// 
			// mButtonDelete
			// 
			resources.ApplyResources(this.mButtonDelete, "mButtonDelete");
			this.mButtonDelete.FlatAppearance.BorderSize = 0;
			this.mButtonDelete.ImageList = this.bitBtnImgList;
			this.mButtonDelete.Name = "mButtonDelete";
			this.toolTip.SetToolTip(this.mButtonDelete, resources.GetString("mButtonDelete.ToolTip"));
			this.mButtonDelete.UseVisualStyleBackColor = true;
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
			// mButtonRename
			// 
			resources.ApplyResources(this.mButtonRename, "mButtonRename");
			this.mButtonRename.FlatAppearance.BorderSize = 0;
			this.mButtonRename.ImageList = this.bitBtnImgList;
			this.mButtonRename.Name = "mButtonRename";
			this.toolTip.SetToolTip(this.mButtonRename, resources.GetString("mButtonRename.ToolTip"));
			this.mButtonRename.UseVisualStyleBackColor = true;
			// 
			// mButtonDuplicate
			// 
			resources.ApplyResources(this.mButtonDuplicate, "mButtonDuplicate");
			this.mButtonDuplicate.FlatAppearance.BorderSize = 0;
			this.mButtonDuplicate.ImageList = this.bitBtnImgList;
			this.mButtonDuplicate.Name = "mButtonDuplicate";
			this.toolTip.SetToolTip(this.mButtonDuplicate, resources.GetString("mButtonDuplicate.ToolTip"));
			this.mButtonDuplicate.UseVisualStyleBackColor = true;
			// 
			// mComboBoxType
			// 
			resources.ApplyResources(this.mComboBoxType, "mComboBoxType");
			this.mComboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mComboBoxType.FormattingEnabled = true;
			this.mComboBoxType.ImgList = null;
			this.mComboBoxType.Name = "mComboBoxType";
			this.mComboBoxType.OwnerDraw = false;
			this.mComboBoxType.Sorted = true;
			// 
			// mLblType
			// 
			resources.ApplyResources(this.mLblType, "mLblType");
			this.mLblType.Name = "mLblType";
			// 
			// mComboBoxFamily
			// 
			resources.ApplyResources(this.mComboBoxFamily, "mComboBoxFamily");
			this.mComboBoxFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mComboBoxFamily.FormattingEnabled = true;
			this.mComboBoxFamily.ImgList = null;
			this.mComboBoxFamily.Name = "mComboBoxFamily";
			this.mComboBoxFamily.OwnerDraw = false;
			// 
			// mLblFamily
			// 
			resources.ApplyResources(this.mLblFamily, "mLblFamily");
			this.mLblFamily.Name = "mLblFamily";
			// 
			// mButtonLoad
			// 
			resources.ApplyResources(this.mButtonLoad, "mButtonLoad");
			this.mButtonLoad.FlatAppearance.BorderSize = 0;
			this.mButtonLoad.ImageList = this.bitBtnImgList;
			this.mButtonLoad.Name = "mButtonLoad";
			this.toolTip.SetToolTip(this.mButtonLoad, resources.GetString("mButtonLoad.ToolTip"));
			this.mButtonLoad.UseVisualStyleBackColor = true;
			// 
			// BrxUiDialogBbiCalculationStyle
			// 
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.mButtonLoad);
			this.Controls.Add(this.mGroupBoxAditionalButtons);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Help);
			this.Controls.Add(this.mDataGridView);
			this.Controls.Add(this.mButtonDelete);
			this.Controls.Add(this.mButtonRename);
			this.Controls.Add(this.mButtonDuplicate);
			this.Controls.Add(this.mComboBoxType);
			this.Controls.Add(this.mLblType);
			this.Controls.Add(this.mComboBoxFamily);
			this.Controls.Add(this.mLblFamily);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrxUiDialogBbiCalculationStyle";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.mGroupBoxAditionalButtons.ResumeLayout(false);
			this.mGroupBoxAditionalButtons.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region My windows code
		/// <summary>
		/// Checking switches to the last results: Results and Output on, Compute off, grid locked.
		/// Clearing reverses all four, so Results and Output stay off until a compute or
		/// updateResultsButtons enables them.
		/// </summary>
		private void mCheckBoxSkipCalculation_CheckedChanged(object sender, EventArgs e)
		{
			if (this.mCheckBoxSkipCalculation.Checked)
			{
				this.mButtonResults.Enabled = true;
				this.mButtonOutput.Enabled = true;
				this.mButtonCompute.Enabled = false;
				this.enableDisableGrid(false);
			}
			else
			{
				this.mButtonResults.Enabled = false;
				this.mButtonOutput.Enabled = false;
				this.mButtonCompute.Enabled = true;
				this.enableDisableGrid(true);
			}
		}
		#endregion

		#region My Windows Code
		/// <summary>
		/// Each step is nested in finally so a throwing step does not skip the rest:
		/// releaseResources, the base dispose, then the four snapshot objects. When not disposing,
		/// only the base dispose runs.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.releaseResources();
				}
				finally
				{
					try
					{
						base.Dispose(disposing);
					}
					finally
					{
						try
						{
							this.mPreviousSelectedElements.Dispose();
						}
						finally
						{
							try
							{
								this.mPreviousElementCategoryChecked.Dispose();
							}
							finally
							{
								try
								{
									this.mPreviousSelectedElementFamilyAndTypes.Dispose();
								}
								finally
								{
									try
									{
										this.mPreviousSelectedLevels.Dispose();
									}
									finally
									{
									}
								}
							}
						}
					}
				}
			}
			else base.Dispose(disposing);
		}
		#endregion
	}
}
