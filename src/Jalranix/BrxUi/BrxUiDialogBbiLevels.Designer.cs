using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.ExceptionServices;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;

using Application = Autodesk.Revit.ApplicationServices.Application;


namespace Jalranix.BrxUi
{
    public class BrxUiDialogBbiLevels : BrxUiDialog, BrxIDataPropertiesEditor
    {
        protected Button Cancel;
        protected Button OK;
        protected Button Help;
        protected ImageList bitBtnImgList;
        protected ToolTip toolTip;

		protected GroupBox	mGroupBoxAditionalButtons;

		protected CheckedListBox	mCheckListLevels;

		protected Button mButtonCheckAll;
		protected Button mButtonCheckNone;

		protected CheckBox checkBoxAutocheck;

		private IContainer components;

		private BrxSelectionFilterData mSelectionFilter;

        private readonly System.Collections.Generic.Dictionary<String, ElementId> levelDict = new Dictionary<string, ElementId>();

        #region Construnction

        public BrxUiDialogBbiLevels(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
            : base("DialogLevels", prompt, helpExecutor)
        {
            try
            {
                InitializeComponent();

                initValidation(OK, Cancel, Help);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public BrxUiDialogBbiLevels()
        {

        }

        #endregion Construnction.

        #region Dispose.

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void cleanup()
        {
        }

        #endregion Dispose.

        #region Overrides.

        public override void doHighlight(object obj)
        {
        }
        public override void doSelection()
        {
        }
        public override void subdialogClosed(BrxUiDialog dlg, DialogResult res)
        {
        }
        public override void dialogClosed()
        {
            base.dialogClosed();
        }
        #endregion Overrides.

        #region Dialog overrides.

        public override void setDataToDialog()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

			if (resourceManager == null)
				return;

			// Collect levels.
			IList<Element> levels = new FilteredElementCollector(BrxContext.currentContext().document()).OfClass(typeof(Autodesk.Revit.DB.Level)).ToElements();

            levelDict.Clear();

			String strNonAssociatedLevel = resourceManager.getString("Str_Non_Associated_Level");

			List<Autodesk.Revit.DB.Level>	collectLevels = new List<Autodesk.Revit.DB.Level>();

			// Sort By Elevation
			foreach (Autodesk.Revit.DB.Level currLevel in levels)
			{
				if (null == currLevel)
					continue;
				
				if (collectLevels.Count <= 0) // New Level => Collect
				{
					collectLevels.Add(currLevel);
					continue;
				}

				int	indexInserted = 0;

				foreach (Autodesk.Revit.DB.Level level in collectLevels)
				{
					if (null == level)
						continue;
				
					if (level.Elevation > currLevel.Elevation)
						break;
				
					++indexInserted;
				}

				collectLevels.Insert(indexInserted, currLevel);
			}

			// Fill list box.
			foreach (Autodesk.Revit.DB.Level currLevel in collectLevels)
			{
				if (null == currLevel)
					continue;

				CheckState nCheckState = CheckState.Unchecked;
				
				foreach (Autodesk.Revit.DB.Level Level in mSelectionFilter.SelectedLevels)
				{
					if (currLevel.Id.IntegerValue == Level.Id.IntegerValue)
					{
						nCheckState = CheckState.Checked;
						break;
					}
				}

				mCheckListLevels.Items.Add(currLevel.Name, nCheckState);
                levelDict.Add(currLevel.Name, currLevel.Id);

            }
			// Non-Associated level.
			CheckState checkStateNonAssociatedLevel = mSelectionFilter.NonAssociatedLevelChecked ? CheckState.Checked : CheckState.Unchecked;

			mCheckListLevels.Items.Add(strNonAssociatedLevel, checkStateNonAssociatedLevel);
            levelDict.Add(strNonAssociatedLevel, ElementId.InvalidElementId);

            setButtonsEnableFlag(-1, CheckState.Indeterminate);

			checkBoxAutocheck.Checked = mSelectionFilter.AutocheckNewLevels;
        }

        public override void getDataFromDialog()
		{
		}

		public override void dialogShown()
		{
		}

        public override string getHelpContextId()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

			if (resourceManager == null)
				return null;
			
			return resourceManager.getString("Help_LevelsFilter");
		}
        public override void addControlsToWindowState()
		{
		}
        #endregion Dialog overrides.

        #region inherited BrxIDataPropertiesEditor
        public virtual ResultStatus getCurrentData(ref BrxIDataProperties data)
        {
            return ResultStatus.kOk;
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
			dataArr = null;

			return ResultStatus.kOk;
		}
		public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
		{
			return null;
		}
        #endregion inherited BrxIDataPropertiesEditor

        #region Methods.

        public BrxSelectionFilterData SelectionFilter
        {
            get { return mSelectionFilter; }
            set { mSelectionFilter = value; }
        }

        #endregion Methods.

        #region Private methods.

        /// <summary>
        /// Component initializaion.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiLevels));
			this.Cancel = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.Help = new System.Windows.Forms.Button();
			this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.mGroupBoxAditionalButtons = new System.Windows.Forms.GroupBox();
			this.checkBoxAutocheck = new System.Windows.Forms.CheckBox();
			this.mButtonCheckNone = new System.Windows.Forms.Button();
			this.mCheckListLevels = new System.Windows.Forms.CheckedListBox();
			this.mButtonCheckAll = new System.Windows.Forms.Button();
			this.mGroupBoxAditionalButtons.SuspendLayout();
			this.SuspendLayout();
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
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Help
			// 
			resources.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.UseVisualStyleBackColor = true;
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
			// mGroupBoxAditionalButtons
			// 
			resources.ApplyResources(this.mGroupBoxAditionalButtons, "mGroupBoxAditionalButtons");
			this.mGroupBoxAditionalButtons.Controls.Add(this.checkBoxAutocheck);
			this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCheckNone);
			this.mGroupBoxAditionalButtons.Controls.Add(this.mCheckListLevels);
			this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCheckAll);
			this.mGroupBoxAditionalButtons.Name = "mGroupBoxAditionalButtons";
			this.mGroupBoxAditionalButtons.TabStop = false;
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
			// mCheckListLevels
			// 
			resources.ApplyResources(this.mCheckListLevels, "mCheckListLevels");
			this.mCheckListLevels.CheckOnClick = true;
			this.mCheckListLevels.FormattingEnabled = true;
			this.mCheckListLevels.Name = "mCheckListLevels";
			this.mCheckListLevels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mCheckListLevels_ItemCheck);
			// 
			// mButtonCheckAll
			// 
			resources.ApplyResources(this.mButtonCheckAll, "mButtonCheckAll");
			this.mButtonCheckAll.Name = "mButtonCheckAll";
			this.mButtonCheckAll.UseVisualStyleBackColor = true;
			this.mButtonCheckAll.Click += new System.EventHandler(this.mButtonCheckAll_Click);
			// 
			// BrxUiDialogBbiLevels
			// 
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.mGroupBoxAditionalButtons);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Help);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrxUiDialogBbiLevels";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrxUiDialogBbiLevels_FormClosing);
			this.mGroupBoxAditionalButtons.ResumeLayout(false);
			this.mGroupBoxAditionalButtons.PerformLayout();
			this.ResumeLayout(false);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

        }

		private void OK_Click(object sender, EventArgs e)
		{
            Autodesk.Revit.DB.ElementId id = null;
            if (mButtonCheckNone.Enabled)
			{
				IEnumerator enumerator = mCheckListLevels.CheckedItems.GetEnumerator();

				mSelectionFilter.SelectedLevels.Clear();

				mSelectionFilter.NonAssociatedLevelChecked = false;

				if (enumerator.MoveNext())
				{
					do
					{
						string selectedName = (string)enumerator.Current;

                        id = null;
                        levelDict.TryGetValue(selectedName, out id);
						 
						if (id != null)
						{
                            if (id.Compare(ElementId.InvalidElementId) == 0)
							{
								mSelectionFilter.NonAssociatedLevelChecked = true;
							}
							else
							{
								mSelectionFilter.SelectedLevels.add(id);
							}
						}
					}
					while (enumerator.MoveNext());
				}

				mSelectionFilter.AutocheckNewLevels = checkBoxAutocheck.Checked;
			}
		}

		private void mButtonCheckAll_Click(object sender, EventArgs e)
		{
			mCheckListLevels.ItemCheck -= new ItemCheckEventHandler(this.mCheckListLevels_ItemCheck);
	
			for (int i = 0; i < mCheckListLevels.Items.Count; ++i)
			{
				mCheckListLevels.SetItemChecked(i, true);
			}
	
			mCheckListLevels.ItemCheck += new ItemCheckEventHandler(this.mCheckListLevels_ItemCheck);
	
			setButtonsEnableFlag(-1, CheckState.Indeterminate);
		}
		private void mButtonCheckNone_Click(object sender, EventArgs e)
		{
			mCheckListLevels.ItemCheck -= new ItemCheckEventHandler(this.mCheckListLevels_ItemCheck);
	
			for (int i = 0; i < mCheckListLevels.Items.Count; ++i)
			{
				mCheckListLevels.SetItemChecked(i, false);
			}
	
			mCheckListLevels.ItemCheck += new ItemCheckEventHandler(this.mCheckListLevels_ItemCheck);

			setButtonsEnableFlag(-1, CheckState.Indeterminate);
		}
		private void mCheckListLevels_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			setButtonsEnableFlag(e.Index, e.NewValue);
		}
		private void setButtonsEnableFlag(int index, CheckState stateAtIndex)
		{
			// Get checked items number.
			int nCheckedItems = 0;
			int nUncheckedItems = 0;

			for (int nItem=0; nItem<mCheckListLevels.Items.Count; ++nItem)
			{
				if (nItem == index)
				{
					if (stateAtIndex == CheckState.Checked)
					{
						++nCheckedItems;
					}
					else
					{
						++nUncheckedItems;
					}
				}
				else if (mCheckListLevels.GetItemChecked(nItem))
				{
					++nCheckedItems;
				}
				else
				{
					++nUncheckedItems;
				}
			}
	
			mButtonCheckAll.Enabled  = nUncheckedItems > 0;
			mButtonCheckNone.Enabled = nCheckedItems > 0;
		}

		private void BrxUiDialogBbiLevels_FormClosing(object sender, FormClosingEventArgs e)
		{
			// We do not allow to unclick all checkboxes One level must be selected at least.
			if (DialogResult == DialogResult.OK &&
				!mButtonCheckNone.Enabled)
			{
				BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
				
				if (resourceManager != null)
				{
					BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(), 
																	   resourceManager.getString("TaskDialog_Title_Empty_Levels"), 
																	   resourceManager.getString("TaskDialog_MainInstr_Empty_Levels"), 
																	   TaskDialogButtons.kOk);
					
			
					e.Cancel = true;
				}
			}
		}

        #endregion Private methods.
    }
}
