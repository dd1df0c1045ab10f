/*
 * Edits category assignments in a grid, one category at a time. The combo lists the categories
 * held in the dialog data, and the grid shows the assignment array of the category named in the
 * combo. Before the grid is rebuilt or the dialog is read back, grid edits are written into that
 * array with getDataFromDialog, so changes survive a rebuild. The filter button's image index is
 * its state: 0 means off, 1 means the text changed after a filter was applied, 2 means on. Event
 * handlers do nothing until setDataToDialog sets mbInitialized.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;


namespace Jalranix.BrxUi
{
	public class BrxUiDialogCategoryAssignment : BrxUiDialog, BrxIDataPropertiesEditor
	{
		public BrxUiDialogCategoryAssignment(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor) : base("BbiCategoryAssignment", prompt, helpExecutor)
		{
			// Kept false until setDataToDialog ends, so change events raised while controls are
			// filled do not rebuild the grid or reset the filter.
			this.mbInitialized = false;

		    this.InitializeComponent();

			base.initValidation(this.btnOK, this.btnCancel, this.btnHelp);
			DataGridView dataGridView = this.mGridBbi;
			BrxUiUtil.fixDataGridView(ref dataGridView);
			// This fires chkHideUnused_CheckedChanged, which returns at once because mbInitialized
			// is false; setDataToDialog later replaces the value with the stored HideUnusedItems.
			this.chkHideUnused.Checked = true;

		}

		public override void setDataToDialog()
		{
			BrxBuildingbookCategoryAssignmentData brxBuildingbookCategoryAssignmentData = this.mData as BrxBuildingbookCategoryAssignmentData;
			if (brxBuildingbookCategoryAssignmentData != null && this.cmbCategory != null)
			{
				BrxQuantityDataArray brxQuantityDataArray = null;
				BrxCategoryAssignmentEnumHandleData brxCategoryAssignmentEnumHandleData = new BrxCategoryAssignmentEnumHandleData();
				int category = -1;
				brxBuildingbookCategoryAssignmentData.getParameters(null);
				// Field 0 holds one BrxCategoryAssignmentDataArray per category; field 0 of each
				// holds the category's enum value, which is turned into its display text.
				brxBuildingbookCategoryAssignmentData.getFieldValue(0, ref brxQuantityDataArray);
				if (brxQuantityDataArray != null)
				{
					int size = brxQuantityDataArray.size();
					for (int i = 0; i < size; i++)
					{
						BrxCategoryAssignmentDataArray brxCategoryAssignmentDataArray = brxQuantityDataArray.getAt(i) as BrxCategoryAssignmentDataArray;
						if (brxCategoryAssignmentDataArray != null)
						{
							brxCategoryAssignmentDataArray.getFieldValue(0, ref category);
							string text = brxCategoryAssignmentEnumHandleData.convertEnumItemToString(category);
							// A category whose enum value yields null or empty text gets no combo
							// entry, so it can't be chosen.
							if (!string.IsNullOrEmpty(text))
							{
								this.cmbCategory.Items.Add(text);
							}
						}
					}
					if (this.cmbCategory.Items.Count > 0)
					{
						// Selects the first category; updateGrid(null) below reads the combo text
						// to find which array to show.
						this.cmbCategory.Text = (this.cmbCategory.Items[0] as string);
					}
				}
				if (this.chkHideUnused != null)
				{
					// Set before the first updateGrid so the first grid build already honours the
					// stored hide-unused choice.
					this.chkHideUnused.Checked = brxBuildingbookCategoryAssignmentData.HideUnusedItems;
				}
				this.updateGrid(null);
			}
			this.updateFilterButtonImage(0);
			this.mbInitialized = true;
		}

		public override void getDataFromDialog()
		{
			// Grid edits go back into the array of the category now named in the combo.
			BrxQuantityDataArray currentCategoryAssignmentDataArray = this.getCurrentCategoryAssignmentDataArray();
			if (currentCategoryAssignmentDataArray != null)
			{
				BrxUiPropertyGridView brxUiPropertyGridView = this.mGridBbi;
				if (brxUiPropertyGridView != null)
				{
					brxUiPropertyGridView.getPropertyArrayArray().getDataFromDialog(currentCategoryAssignmentDataArray);
				}
			}
			BrxBuildingbookCategoryAssignmentData brxBuildingbookCategoryAssignmentData = this.mData as BrxBuildingbookCategoryAssignmentData;
			if (brxBuildingbookCategoryAssignmentData != null)
			{
				CheckBox checkBox = this.chkHideUnused;
				if (checkBox != null)
				{
					brxBuildingbookCategoryAssignmentData.HideUnusedItems = checkBox.Checked;
				}
			}
		}

		public override void dialogShown()
		{
		}

		public override string getHelpContextId()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (resourceManager == null)
			{
				return null;
			}
			return resourceManager.getString("Help_CategoryAssignment");
		}

		public override void addControlsToWindowState()
		{
			this.mWindowState.AddControlForAutoSave(this.mGridBbi);
			this.mWindowState.AddControlForAutoSave(this.chkHideUnused);
		}

		public override BrxUiPropertyGridView getPropertyGridView()
		{
			return this.mGridBbi;
		}

		/// <summary>
		/// These interface members return fixed results: no current data, no sub data array and no
		/// value backup array.
		/// </summary>
		public virtual ResultStatus getCurrentData(ref BrxIDataProperties data)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus startSubdialog(object value)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus getSubDataArray(BrxIDataProperties data, ref BrxArray dataArr)
		{
			return ResultStatus.kNotExecutable;
		}

		public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
		{
			return null;
		}

		private void disposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		/// <summary>
		/// A null argument means the current category's array; if none is found the grid is left as
		/// it is. With hide unused checked, the grid gets a new array with the same DefaultData and
		/// only the entries flagged IsUsedInProject. For example, five entries with two in use show
		/// two rows. Otherwise the whole array is shown.
		/// </summary>
		private void updateGrid(BrxQuantityDataArray quantityDataArray)
		{
			if (quantityDataArray == null)
			{
				quantityDataArray = this.getCurrentCategoryAssignmentDataArray();
				if (quantityDataArray == null)
				{
					return;
				}
			}
			if (this.mGridBbi != null)
			{
				CheckBox checkBox = this.chkHideUnused;
				if (checkBox != null)
				{
					BrxQuantityDataArray brxQuantityDataArray;
					if (checkBox.Checked)
					{
						brxQuantityDataArray = new BrxQuantityDataArray();
						if (brxQuantityDataArray == null)
						{
							return;
						}
						brxQuantityDataArray.DefaultData = quantityDataArray.DefaultData;
						int num = 0;
						int size = quantityDataArray.size();
						if (num < size)
						{
							do
							{
								BrxCategoryAssignmentData brxCategoryAssignmentData = quantityDataArray.getAt(num) as BrxCategoryAssignmentData;
								if (brxCategoryAssignmentData != null && brxCategoryAssignmentData.IsUsedInProject)
								{
									brxQuantityDataArray.add(brxCategoryAssignmentData);
								}
								num++;
							}
							while (num < size);
						}
					}
					else
					{
						brxQuantityDataArray = quantityDataArray;
					}
					this.mGridBbi.init(brxQuantityDataArray);
				}
			}
		}

		private void updateFilterButtonImage(int imageIndex)
		{
			// The partial state (1) applies only while a filter is active. Typing with the filter
			// off keeps index 0 and the reset button disabled, while typing after applying the
			// filter (2) gives 1 and leaves reset enabled.
			if (imageIndex == 1 && this.btnFilter.ImageIndex == 0)
			{
				imageIndex = 0;
			}
			this.btnFilter.ImageIndex = imageIndex;
			this.btnFilterReset.Enabled = (imageIndex != 0);
		}

		/// <summary>
		/// Turns the combo text into the category enum and reads field 1 of that category's data.
		/// Returns null when the data, combo or grid is missing or the category has no array.
		/// </summary>
		private BrxQuantityDataArray getCurrentCategoryAssignmentDataArray()
		{
			BrxBuildingbookCategoryAssignmentData brxBuildingbookCategoryAssignmentData = this.mData as BrxBuildingbookCategoryAssignmentData;
			BrxQuantityDataArray arr = null;
			if (brxBuildingbookCategoryAssignmentData != null && this.cmbCategory != null && this.mGridBbi != null)
			{
				BrxCategoryAssignmentEnumHandleData brxCategoryAssignmentEnumHandleData = new BrxCategoryAssignmentEnumHandleData();
				int category = brxCategoryAssignmentEnumHandleData.convertStringToEnumItem(this.cmbCategory.Text);
				BrxCategoryAssignmentDataArray categoryAssignmentDataArray = brxBuildingbookCategoryAssignmentData.getCategoryAssignmentDataArray((ECategoryAssignment)category);
				if (categoryAssignmentDataArray != null)
				{
					categoryAssignmentDataArray.getFieldValue(1, ref arr);
				}
			}
			return arr;
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.mGridBbi = new BrxUiPropertyGridView();
			this.groupBoxDefinition = new GroupBox();
			this.chkHideUnused = new CheckBox();
			this.txtFilter = new TextBox();
			this.btnFilter = new Button();
			this.bitBtnImgList = new ImageList(this.components);
			this.lblCategory = new Label();
			this.cmbCategory = new ComboBox();
			this.btnFilterCopyText = new Button();
			this.btnFilterReset = new Button();
			this.btnOK = new Button();
			this.btnHelp = new Button();
			this.btnCancel = new Button();
			this.toolTipImageButtons = new ToolTip(this.components);
			this.btnRestoreDefaults = new Button();
			((ISupportInitialize)this.mGridBbi).BeginInit();
			this.groupBoxDefinition.SuspendLayout();
			base.SuspendLayout();
			this.mGridBbi.AllowUserToAddRows = false;
			this.mGridBbi.AllowUserToDeleteRows = false;
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BrxUiDialogCategoryAssignment));
			componentResourceManager.ApplyResources(this.mGridBbi, "mGridBbi");
			this.mGridBbi.BackgroundColor = SystemColors.Window;
			this.mGridBbi.BorderStyle = BorderStyle.Fixed3D;
			this.mGridBbi.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			this.mGridBbi.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.mGridBbi.DefaultColWidths = "";
			this.mGridBbi.EnableHeadersVisualStyles = false;
			this.mGridBbi.FirstRowDataId = null;
			this.mGridBbi.HeaderAlignment = DataGridViewContentAlignment.MiddleLeft;
			this.mGridBbi.HideRowHeader = false;
			this.mGridBbi.MessageWhenEmpty = "";
			this.mGridBbi.Name = "mGridBbi";
			this.mGridBbi.OverrideSupportEnabled = true;
			this.mGridBbi.RowHeightAdjustment = 0;
			this.mGridBbi.ShowChangedCells = false;
			this.mGridBbi.ShowMessageWhenEmpty = false;
			this.mGridBbi.UserAlternateColors = true;
			this.mGridBbi.VirtualMode = true;
			componentResourceManager.ApplyResources(this.groupBoxDefinition, "groupBoxDefinition");
			this.groupBoxDefinition.Controls.Add(this.chkHideUnused);
			this.groupBoxDefinition.Controls.Add(this.txtFilter);
			this.groupBoxDefinition.Controls.Add(this.btnFilter);
			this.groupBoxDefinition.Controls.Add(this.lblCategory);
			this.groupBoxDefinition.Controls.Add(this.cmbCategory);
			this.groupBoxDefinition.Controls.Add(this.btnFilterCopyText);
			this.groupBoxDefinition.Controls.Add(this.btnFilterReset);
			this.groupBoxDefinition.Controls.Add(this.mGridBbi);
			this.groupBoxDefinition.Name = "groupBoxDefinition";
			this.groupBoxDefinition.TabStop = false;
			componentResourceManager.ApplyResources(this.chkHideUnused, "chkHideUnused");
			this.chkHideUnused.Name = "chkHideUnused";
			this.chkHideUnused.UseVisualStyleBackColor = true;
			this.chkHideUnused.CheckedChanged += this.chkHideUnused_CheckedChanged;
			componentResourceManager.ApplyResources(this.txtFilter, "txtFilter");
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.TextChanged += this.txtFilter_TextChanged;
			componentResourceManager.ApplyResources(this.btnFilter, "btnFilter");
			this.btnFilter.FlatAppearance.BorderSize = 0;
			this.btnFilter.ImageList = this.bitBtnImgList;
			this.btnFilter.Name = "btnFilter";
			this.btnFilter.TabStop = false;
			this.toolTipImageButtons.SetToolTip(this.btnFilter, componentResourceManager.GetString("btnFilter.ToolTip"));
			this.btnFilter.UseVisualStyleBackColor = true;
			this.btnFilter.Click += this.btnFilter_Click;
			this.bitBtnImgList.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("bitBtnImgList.ImageStream");
			this.bitBtnImgList.TransparentColor = Color.Transparent;
			this.bitBtnImgList.Images.SetKeyName(0, "filter off");
			this.bitBtnImgList.Images.SetKeyName(1, "filter partial");
			this.bitBtnImgList.Images.SetKeyName(2, "filter on");
			this.bitBtnImgList.Images.SetKeyName(3, "filter reset");
			this.bitBtnImgList.Images.SetKeyName(4, "filter copy name");
			componentResourceManager.ApplyResources(this.lblCategory, "lblCategory");
			this.lblCategory.Name = "lblCategory";
			componentResourceManager.ApplyResources(this.cmbCategory, "cmbCategory");
			this.cmbCategory.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbCategory.FormattingEnabled = true;
			this.cmbCategory.Name = "cmbCategory";
			this.cmbCategory.SelectedIndexChanged += this.cmbCategory_SelectedIndexChanged;
			componentResourceManager.ApplyResources(this.btnFilterCopyText, "btnFilterCopyText");
			this.btnFilterCopyText.FlatAppearance.BorderSize = 0;
			this.btnFilterCopyText.ImageList = this.bitBtnImgList;
			this.btnFilterCopyText.Name = "btnFilterCopyText";
			this.toolTipImageButtons.SetToolTip(this.btnFilterCopyText, componentResourceManager.GetString("btnFilterCopyText.ToolTip"));
			this.btnFilterCopyText.UseVisualStyleBackColor = true;
			this.btnFilterCopyText.Click += this.btnFilterCopyText_Click;
			componentResourceManager.ApplyResources(this.btnFilterReset, "btnFilterReset");
			this.btnFilterReset.FlatAppearance.BorderSize = 0;
			this.btnFilterReset.ImageList = this.bitBtnImgList;
			this.btnFilterReset.Name = "btnFilterReset";
			this.toolTipImageButtons.SetToolTip(this.btnFilterReset, componentResourceManager.GetString("btnFilterReset.ToolTip"));
			this.btnFilterReset.UseVisualStyleBackColor = true;
			this.btnFilterReset.Click += this.btnFilterReset_Click;
			componentResourceManager.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.btnHelp, "btnHelp");
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.btnRestoreDefaults, "btnRestoreDefaults");
			this.btnRestoreDefaults.Name = "btnRestoreDefaults";
			this.btnRestoreDefaults.UseVisualStyleBackColor = true;
			this.btnRestoreDefaults.Click += this.btnRestoreDefaults_Click;
			base.AcceptButton = this.btnOK;
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.btnCancel;
			base.Controls.Add(this.btnRestoreDefaults);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.btnHelp);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.groupBoxDefinition);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "BrxUiDialogCategoryAssignment";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			((ISupportInitialize)this.mGridBbi).EndInit();
			this.groupBoxDefinition.ResumeLayout(false);
			this.groupBoxDefinition.PerformLayout();
			base.ResumeLayout(false);
		}

		private void cmbCategory_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only sets the filter button back to off; the grid is not rebuilt by this handler.
			if (this.mbInitialized)
			{
				this.updateFilterButtonImage(0);
			}
		}

		private void chkHideUnused_CheckedChanged(object sender, EventArgs e)
		{
			if (this.mbInitialized)
			{
				BrxQuantityDataArray currentCategoryAssignmentDataArray = this.getCurrentCategoryAssignmentDataArray();
				if (currentCategoryAssignmentDataArray != null && this.mGridBbi != null)
				{
					CheckBox checkBox = this.chkHideUnused;
					if (checkBox != null)
					{
						BrxDataGridViewState brxDataGridViewState = new BrxDataGridViewState();
						BrxDataGridViewState brxDataGridViewState2 = brxDataGridViewState;
						// The view state is saved first and restored after the rebuild, and edits
						// are written back before clear so they are not lost.
						this.mGridBbi.getDataGridViewState(ref brxDataGridViewState2);
						this.mGridBbi.getPropertyArrayArray().getDataFromDialog(currentCategoryAssignmentDataArray);
						this.mGridBbi.clear(false);
						this.updateGrid(currentCategoryAssignmentDataArray);
						this.mGridBbi.setDataGridViewState(brxDataGridViewState);
					}
				}
				// A fully applied filter is reapplied to the rebuilt grid; btnFilter_Click sets
				// the image back to 2.
				if (this.btnFilter.ImageIndex == 2)
				{
					this.btnFilter_Click(null, null);
				}
			}
		}

		private void btnRestoreDefaults_Click(object sender, EventArgs e)
		{
			BrxQuantityDataArray currentCategoryAssignmentDataArray = this.getCurrentCategoryAssignmentDataArray();
			if (currentCategoryAssignmentDataArray != null && this.mGridBbi != null)
			{
				BrxDataGridViewState brxDataGridViewState = new BrxDataGridViewState();
				BrxDataGridViewState brxDataGridViewState2 = brxDataGridViewState;
				this.mGridBbi.getDataGridViewState(ref brxDataGridViewState2);
				// Edits are saved into the array before the reset, so rows of other fields keep
				// the user's changes.
				this.mGridBbi.getPropertyArrayArray().getDataFromDialog(currentCategoryAssignmentDataArray);
				int num = 0;
				int size = currentCategoryAssignmentDataArray.size();
				if (num < size)
				{
					do
					{
						BrxCategoryAssignmentData brxCategoryAssignmentData = currentCategoryAssignmentDataArray.getAt(num) as BrxCategoryAssignmentData;
						if (brxCategoryAssignmentData != null)
						{
							// Sets field 1 to 2 on every entry of the current category, including
							// entries hidden by the hide-unused option.
							brxCategoryAssignmentData.setFieldValue(1, 2);
						}
						num++;
					}
					while (num < size);
				}
				this.mGridBbi.clear(false);
				this.updateGrid(currentCategoryAssignmentDataArray);
				this.mGridBbi.setDataGridViewState(brxDataGridViewState);
			}
			// If the box was unchecked, this fires chkHideUnused_CheckedChanged, which writes the
			// grid back and rebuilds it filtered.
			this.chkHideUnused.Checked = true;
			this.updateFilterButtonImage(0);
		}

		private void btnFilter_Click(object sender, EventArgs e)
		{
			// Builds a single filter where the first column must contain the text box value. It is
			// applied to the grid and the button is set to on. If the resource manager is missing,
			// nothing is filtered and the button state stays the same.
			using (BrxPropertyFilterSet brxPropertyFilterSet = new BrxPropertyFilterSet())
			{
				BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
				if (resourceManager != null)
				{
					brxPropertyFilterSet.Applied = (this.btnFilter.ImageIndex == 2);
					brxPropertyFilterSet.Filter1.PropertyIndex = 0;
					brxPropertyFilterSet.Filter1.PropertyName = resourceManager.getString("FieldFamily");
					brxPropertyFilterSet.Filter1.Value = this.txtFilter.Text;
					brxPropertyFilterSet.Filter1.Operator = FilterOperator.kContains;
					int num = 0;
					this.mGridBbi.applyFilter(brxPropertyFilterSet, ref num);
					this.updateFilterButtonImage(2);
				}
			}
		}

		private void btnFilterReset_Click(object sender, EventArgs e)
		{
			this.mGridBbi.resetFilter();
			this.updateFilterButtonImage(0);
		}

		private void btnFilterCopyText_Click(object sender, EventArgs e)
		{
			DataGridViewCell currentCell = this.mGridBbi.CurrentCell;
			// Only first-column cells are copied. The new text fires txtFilter_TextChanged, so an
			// applied filter shows as partial.
			if (currentCell != null && currentCell.ColumnIndex == 0)
			{
				this.txtFilter.Text = (currentCell.Value as string);
			}
		}

		private void txtFilter_TextChanged(object sender, EventArgs e)
		{
			this.updateFilterButtonImage(1);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finally block runs base disposal even if disposing the component container
				// (image list, tooltip) throws.
				try
				{
					this.disposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}

		protected Button btnOK;

		protected Button btnHelp;

		protected Button btnCancel;

		protected GroupBox groupBoxDefinition;

		protected ToolTip toolTipImageButtons;

		protected BrxUiPropertyGridView mGridBbi;

		protected Button btnFilter;

		protected Button btnFilterReset;

		protected Button btnFilterCopyText;

		protected CheckBox chkHideUnused;

		protected TextBox txtFilter;

		protected Label lblCategory;

		protected ComboBox cmbCategory;

		protected Button btnRestoreDefaults;

		protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbHighlightIsolateType;

		protected ImageList bitBtnImgList;

		private IContainer components;

		/// <summary>
		/// Set only at the end of setDataToDialog; the change handlers check it before they act.
		/// </summary>
		private bool mbInitialized;
	}
}
