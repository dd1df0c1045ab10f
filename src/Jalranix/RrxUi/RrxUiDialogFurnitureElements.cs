using System;
using System.ComponentModel;

using System.Drawing;
using System.Windows.Forms;

using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Dialog for choosing which furniture element types are included in the
    /// room quantity calculation, and whether linked elements are included.
    /// </summary>
    public class
        RrxUiDialogFurnitureElements : RrxUiDialog, RrxIDataPropertiesEditor
    {
        protected Button Cancel;
        protected Button OK;
        protected Button Help;
        protected ImageList bitBtnImgList;
        protected ToolTip toolTip;
        private IContainer components;
        private CheckedListBox mCheckListFurnitureElements;
        private Button mButtonCheckAll;
        private Button mButtonCheckNone;
        private RrxRoomQuantityCalculationStyle editedResultsStyle;
        private GroupBox mGroupBoxAditionalButtons;
        private CheckBox mChkLink;
        /// <summary>
        /// Has to be assigned before setDataToDialog runs; it is read there and written back in
        /// OK_Click.
        /// </summary>
        public RrxRoomQuantityCalculationStyle m_CurrentCalculationType;

        //*****************************************************************************
        /// <summary>
        /// Constructor for the dialog, takes the format object as an argument.
        /// This object is used for the prompt.
        /// </summary>
        //*****************************************************************************
        public RrxUiDialogFurnitureElements(RrxIFormatQuantityData prompt)
            : base("FurnitureElements", prompt)
        {
            // InitializeComponent and initValidation can throw part way through, leaving controls
            // already created.
            try
            {
                InitializeComponent();

                // OK, Cancel and Help must already exist, so this call has to come after
                // InitializeComponent.
                initValidation(OK, Cancel, Help);
            }
            catch
            {
                // If anything is thrown, make sure the object is disposed properly
                Dispose(true);
                // Rethrow the exception
                throw;
            }
        }


        /// <summary>
        /// Some internal stuff that's required for the window framework mechanism,
        /// when instances of classes derived from rrxuidialog are created.
        /// </summary>
        public RrxUiDialogFurnitureElements()
        {
        }


        #region Dialog Methods

        //*****************************************************************************
        /// <summary>
        /// This method needs to be implemented in any dialog that has specific areas
        /// that need highlighting, e.g. a treeview that contains items that can be
        /// hovered over, labels that are variables are being edited etc.
        /// </summary>
        /// <param name="obj">Object for which the hovering/highlighting is to be shown</param>
        //*****************************************************************************
        public override void doHighlight(object obj)
        {
        }


        //*****************************************************************************
        /// <summary>
        /// Implemented by any sub-frame which must respond to selection events. Start
        /// with the current active sub-frame and then throw up to the parent frame for
        /// doSelection if it is not processed by the subframe.
        /// </summary>
        //*****************************************************************************
        public override void doSelection()
        {
        }


        //*****************************************************************************
        /// <summary>
        /// Pure virtual method which is to be implemented by dialogs
        /// that can have subdialogs, which allows a dialog to respond correctly when a
        /// subdailog is closed. Even cancel closed shall be communicated to the parent dialog.
        /// </summary>
        /// <param name="dlg">Closed subdialog</param>
        /// <param name="res">Result returned from the closed subdialog</param>
        //*****************************************************************************
        public override void subdialogClosed(RrxUiDialog dlg, DialogResult res)
        {
        }


        //*****************************************************************************
        /// <summary>
        /// Called if the dialog is being closed.
        /// </summary>
        //*****************************************************************************
        public override void dialogClosed()
        {
            // The base class does the actual closing work; nothing is saved here, because saving
            // only happens in OK_Click.
            base.dialogClosed();
        }


        //*****************************************************************************
        /// <summary>
        /// This method is used when a dialog is shown to set the initial values in the
        /// dialog to what they should be. This can include setting the text of text
        /// boxes, setting check/radio boxes and other controls.
        /// </summary>
        //*****************************************************************************
        public override void setDataToDialog()
        {
            // The handler is detached while items are added, so setButtonsEnableFlag is not run
            // against a partly filled list.
            mCheckListFurnitureElements.ItemCheck -= this.mCheckListFurnitureElements_ItemCheck;

            // Unknown marks the end of the range and gets no list entry. The list is filled from
            // the first type in order, so item index equals (int)ft, and every other method
            // depends on that mapping.
            for (FurnitureType ft = FurnitureType.kFirst; ft < FurnitureType.kInvalid; ft++)
            {
                // Items are only ever added here, so this should run once per dialog; a second
                // call would append a duplicate set of entries.
                mCheckListFurnitureElements.Items.Add(RrxUiConvertRmq.furnitureTypeToString(ft),
                    m_CurrentCalculationType.CalculationRangeStyle[ft] ? CheckState.Checked : CheckState.Unchecked);
            }


            // Set while the ItemCheck handler is still detached; mChkLink does not use that
            // handler, so its position in this sequence has no effect on the counts.
            mChkLink.Checked = m_CurrentCalculationType.CalculationRangeStyle.IncludeLink;
            mCheckListFurnitureElements.ItemCheck += this.mCheckListFurnitureElements_ItemCheck;
            // One full recount after loading, instead of one per item.
            setButtonsEnableFlag(-1, CheckState.Indeterminate);
        }


        //*****************************************************************************
        /// <summary>
        /// This method is used when a dialog is cancelled or closed, to get any data
        /// from the dialog that is not retrieved via the doDialog method
        /// </summary>
        //*****************************************************************************
        public override void getDataFromDialog()
        {
        }


        //*****************************************************************************
        /// <summary>
        /// Called when the dialog has been shown and rendering is completed. This
        /// allows you to call methods that for some reasons don't work
        /// properly when called while the dialog is being shown.
        /// </summary>
        //*****************************************************************************
        public override void dialogShown()
        {
        }


        //*****************************************************************************
        /// <summary>
        /// When a dialog is shown and the user presses F1, this method is called to find
        /// out what the appropriate help page is for the dialog. To do this the dialog
        /// should return the name of the help file and the page to go to within that file.
        /// </summary>
        /// <param name="helpFileName">The file name of the help file</param>
        /// <param name="helpPage">The page or topic in the help file</param>
        //*****************************************************************************
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager m_ResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);

            // When no resource manager is available, both ref arguments keep the values the caller
            // passed in.
            if (m_ResourceManager != null)
            {
                // Assignment inside the condition: helpFileName takes the resource value even when
                // it is null, and helpPage is set only when a file name was found.
                if ((helpFileName = m_ResourceManager.getString("Help_FileName")) != null)
                {
                    helpPage = m_ResourceManager.getString("Help_CalculationType");
                }
            }
        }


        //*****************************************************************************
        /// <summary>
        /// Must be overridden by any dialog to ensure all dialog controls are added to the
        /// WindowState (for save and restore of window size/position). Example:
        /// m_WindowState.AddDialogControls(this.spaceTreeView)
        /// </summary>
        //*****************************************************************************
        public override void addControlsToWindowState()
        {
        }


        //*************************************************************************
        /// <summary>
        ///  Called from derived classes, which should return the current data
        /// attributes/values that are available for editing in the form.
        /// </summary>
        /// <returns>ResultStatus.kOk if successful</returns>
        //*************************************************************************
        public virtual ResultStatus getCurrentData(ref RrxIDataProperties data)
        {
            // data is left unchanged; the dialog edits m_CurrentCalculationType directly and not
            // through this interface.
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Called from derived classes, which should handle the opening of the new subdialog,
        /// such that kind of value is associated with the new subdialog if needed at this stage.
        /// Only called if openSubdialog() is used.
        /// </summary>
        public virtual ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kOk;
        }


        //************************************************************************
        /// <summary>
        /// Called from RrxPropertyEditor when a property event occurs. Allows
        /// custom processing for specific property values.
        /// </summary>
        /// <param name="ctrl">Control</param>
        /// <param name="obj">What the change happened with</param>
        /// <param name="propEvent">PropertyEvent enum</param>
        /// <param name="result">Return value</param>
        /// <returns>Succeeded, Failed or Irrelevant</returns>
        //************************************************************************
        public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            return ResultStatus.kOk;
        }


        //************************************************************************
        ///  <summary>
        /// Must be defined in any dialog that uses a property editor. Called from a
        /// RrxPropertyEditor when done, and if data value type is
        /// PropertyType.TypeArray, to get a data array. Should return the current data
        /// array in the data in data_arr
        /// </summary>
        /// <param name="data">Data source/sink</param>
        /// <param name="dataArr">Returned data array</param>
        /// <returns>Succeeded, Failed or Irrelevant</returns>
        //*************************************************************************
        public virtual ResultStatus getSubDataArray(RrxIDataProperties data, ref RrxArray dataArr)
        {
            // No array data belongs to this dialog, so callers get null back together with
            // Succeeded.
            dataArr = null;
            return ResultStatus.kOk;
        }
        #endregion // Dialog Methods

        #region Private Methods

        /// <summary>
        /// Recounts checked and unchecked items to enable Check All only when something is
        /// unchecked, and Uncheck All only when something is checked. Pass index -1 to read every
        /// item from the list as it stands; otherwise the item at index is counted as stateAtIndex
        /// instead of its current state.
        /// </summary>
        private void setButtonsEnableFlag(int index, CheckState stateAtIndex)
        {
            // If the state of the list item to be set is checked, the Check All button needs to
            // be recalculated and visa versa for the Uncheck All Button.
            int count = 0, uncheckedItemsCount = 0;
            FurnitureType ft;

            // Item positions match FurnitureType values, because setDataToDialog adds one item per
            // type in enum order starting at Arm_Chair. This loop starts at 0, so it assumes
            // Arm_Chair is 0.
            for (ft = 0; ft <= FurnitureType.kInvalid - 1; ++ft)
            {

                if ((int)ft == index)
                {

                    if (stateAtIndex == CheckState.Checked)
                    {

                        ++count;

                    }
                    else
                    {

                        ++uncheckedItemsCount;

                    }

                }
                else if (mCheckListFurnitureElements.GetItemChecked((int)ft))
                {

                    ++count;

                }
                else
                {

                    ++uncheckedItemsCount;

                }

            }

            // With an empty list both counts stay 0, so both buttons are disabled.
            var enableCheckAllButton = (byte)(uncheckedItemsCount > 0 ? 1 : 0);
            mButtonCheckAll.Enabled = enableCheckAllButton != 0;
            var enableUncheckAllButton = (byte)(count > 0 ? 1 : 0);
            mButtonCheckNone.Enabled = enableUncheckAllButton != 0;
        }


        #endregion //Private Methods

        #region Windows Form Designer generated code

        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogFurnitureElements));
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mGroupBoxAditionalButtons = new System.Windows.Forms.GroupBox();
            this.mChkLink = new System.Windows.Forms.CheckBox();
            this.mButtonCheckNone = new System.Windows.Forms.Button();
            this.mCheckListFurnitureElements = new System.Windows.Forms.CheckedListBox();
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
            this.mGroupBoxAditionalButtons.Controls.Add(this.mChkLink);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCheckNone);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mCheckListFurnitureElements);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCheckAll);
            this.mGroupBoxAditionalButtons.Name = "mGroupBoxAditionalButtons";
            this.mGroupBoxAditionalButtons.TabStop = false;
            // 
            // mChkLink
            // 
            resources.ApplyResources(this.mChkLink, "mChkLink");
            this.mChkLink.Name = "mChkLink";
            this.mChkLink.UseVisualStyleBackColor = true;
            // 
            // mButtonCheckNone
            // 
            resources.ApplyResources(this.mButtonCheckNone, "mButtonCheckNone");
            this.mButtonCheckNone.Name = "mButtonCheckNone";
            this.mButtonCheckNone.UseVisualStyleBackColor = true;
            this.mButtonCheckNone.Click += new System.EventHandler(this.mButtonCheckNone_Click);
            // 
            // mCheckListFurnitureElements
            // 
            resources.ApplyResources(this.mCheckListFurnitureElements, "mCheckListFurnitureElements");
            this.mCheckListFurnitureElements.CheckOnClick = true;
            this.mCheckListFurnitureElements.FormattingEnabled = true;
            this.mCheckListFurnitureElements.Name = "mCheckListFurnitureElements";
            this.mCheckListFurnitureElements.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mCheckListFurnitureElements_ItemCheck);
            // 
            // mButtonCheckAll
            // 
            resources.ApplyResources(this.mButtonCheckAll, "mButtonCheckAll");
            this.mButtonCheckAll.Name = "mButtonCheckAll";
            this.mButtonCheckAll.UseVisualStyleBackColor = true;
            this.mButtonCheckAll.Click += new System.EventHandler(this.mButtonCheckAll_Click);
            // 
            // RrxUiDialogFurnitureElements
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.mGroupBoxAditionalButtons);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Help);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiDialogFurnitureElements";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.mGroupBoxAditionalButtons.ResumeLayout(false);
            this.mGroupBoxAditionalButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        /**
         * Handles the Click event of the OK control.
         *
         */
        private void OK_Click(object sender, EventArgs e)
        {
            // Writes every checkbox back into the style on OK only, so Cancel leaves
            // m_CurrentCalculationType unchanged. Index (int)ft relies on the same order used in
            // setDataToDialog.
            for (FurnitureType ft = FurnitureType.kFirst; ft < FurnitureType.kInvalid; ft++)
            {
                var value = mCheckListFurnitureElements.GetItemChecked((int)ft);
                m_CurrentCalculationType.CalculationRangeStyle[ft] = value;
            }

            // The linked-model choice is saved together with the furniture flags.
            m_CurrentCalculationType.CalculationRangeStyle.IncludeLink = mChkLink.Checked;
        }

        private void mButtonCheckAll_Click(object sender, EventArgs e)
        {
            // Detached so that checking every item does not trigger one recount per item against a
            // half-updated list; a single recount follows below.
            this.mCheckListFurnitureElements.ItemCheck -= this.mCheckListFurnitureElements_ItemCheck;
            for (FurnitureType ft = 0; ft <= FurnitureType.kInvalid - 1; ++ft)
            {
                this.mCheckListFurnitureElements.SetItemChecked((int)ft, true);
            }

            this.mCheckListFurnitureElements.ItemCheck += this.mCheckListFurnitureElements_ItemCheck;
            // The list is now up to date, so -1 makes every item be read directly.
            setButtonsEnableFlag(-1, CheckState.Indeterminate);
        }

        private void mButtonCheckNone_Click(object sender, EventArgs e)
        {
            // Detached for the same reason as in mButtonCheckAll_Click: to skip a recount per
            // item.
            this.mCheckListFurnitureElements.ItemCheck -= this.mCheckListFurnitureElements_ItemCheck;
            for (FurnitureType ft = 0; ft <= FurnitureType.kInvalid - 1; ++ft)
            {
                this.mCheckListFurnitureElements.SetItemChecked((int)ft, false);
            }

            this.mCheckListFurnitureElements.ItemCheck += this.mCheckListFurnitureElements_ItemCheck;
            // Recount once now that every item is cleared.
            setButtonsEnableFlag(-1, CheckState.Indeterminate);
        }

        private void mCheckListFurnitureElements_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the item's state changes, so the new value is passed on
            // explicitly; reading GetItemChecked here would still return the old state of the
            // clicked item.
            setButtonsEnableFlag(e.Index, e.NewValue);
        }
    }
}
