/*
 * Edits a calculation-options object in a property-grid dialog and lets the user switch the room
 * book standard. setDataToDialog fills the grid from mData, which must be an RrxCalculationOptions
 * for anything to appear. The Restore Defaults and Change handlers alter or replace that data,
 * reset the grid and call setDataToDialog again. OK_Click writes the grid back into the options
 * and closes with OK only when that succeeds. getDataFromDialog does the same write and then calls
 * setParameters(null). Most property-editor interface members return fixed results.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    public class RrxUiRoomCalcOpt : RrxUiDialog, RrxData.RrxProperties.RrxIDataPropertiesEditor
    {
        #region Constructors
        /// <summary>
        /// The base dialog receives the name CalculationOptions with the prompt, and validation is
        /// wired to the OK, Cancel and Help buttons.
        /// </summary>
        public RrxUiRoomCalcOpt(RrxIFormatQuantityData prompt) : base("CalculationOptions", prompt)
        {
            InitializeComponent();
            initValidation(OK, Cancel, Help);
        }
        #endregion

        #region Public member functions
        /// <summary>
        /// Nothing is filled when the module's resource manager is missing. Properties are created
        /// and loaded first, then bound with edit mode, data and this dialog as editor. init runs
        /// only after that binding, and afterSetDataToDialog is called after init.
        /// </summary>
        public override void setDataToDialog()
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (resourceManager == null)
            {
                return;
            }
            RrxCalculationOptions calculationOptions = mData as RrxCalculationOptions;
            if (calculationOptions != null)
            {
                textActiveStandard.Text = RrxUiConvertRmq.standardToString(calculationOptions.CalculationStandard);
                calculationOptions.createProperties(mGrdOptions.PropertyArrayArray);
                calculationOptions.setDataToDialog(mGrdOptions.PropertyArrayArray, true);
                mGrdOptions.PropertyArrayArray.EditMode = EditMode.kInvalid;
                mGrdOptions.PropertyArrayArray.WorkWithData = calculationOptions;
                mGrdOptions.PropertyArrayArray.DataPropertyEditor = this;
                mGrdOptions.init();
                // Allow the rule to change the dialog behavior
                calculationOptions.afterSetDataToDialog(mGrdOptions.PropertyArrayArray);
                // Special messages when there are no options for a standard
                if (calculationOptions.CalculationStandard == Jalranix.RrxEnums.RoomBookStandard.kInternational)
                {
                    // The empty-grid message is shown only for the international standard. Because
                    // Restore Defaults follows ShowMessageWhenEmpty, the button is disabled only
                    // for that standard.
                    mGrdOptions.ShowMessageWhenEmpty = true;
                    mGrdOptions.MessageWhenEmpty = resourceManager.getString("Standard_Internation_No_Options");
                }
                else
                {
                    mGrdOptions.ShowMessageWhenEmpty = false;
                }
                // Disable the Restore Defaults button when there are no options
                btnRestoreDefaultsCalcOpt.Enabled = !mGrdOptions.ShowMessageWhenEmpty;
            }
        }

        public override void getDataFromDialog()
        {
            RrxCalculationOptions calculationOptions = mData as RrxCalculationOptions;
            if (calculationOptions != null)
            {
                calculationOptions.getDataFromDialog(mGrdOptions.PropertyArrayArray);
                calculationOptions.setParameters(null);
            }
        }

        public override void dialogShown()
        {
            mGrdOptions.parentShown();
        }

        /// <summary>
        /// helpPage is written only when the help file name is non-null. Otherwise helpFileName
        /// becomes null and helpPage keeps the caller's value.
        /// </summary>
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (resourceManager != null)
            {
                string fileName;
                fileName = resourceManager.getString("Help_FileName");
                helpFileName = fileName;
                if (fileName != null)
                {
                    string page;
                    page = resourceManager.getString("Help_CalculationOptions");
                    helpPage = page;
                }
            }
        }

        public override void addControlsToWindowState()
        {
            addControlToWindowState(mGrdOptions);
        }

        public override void doHighlight(object obj)
        {
        }

        public override void doSelection()
        {
        }

        public override void subdialogClosed(RrxUiDialog dlg, DialogResult res)
        {
        }

        /// <summary>
        /// Reports kNotImplementedYet and leaves data untouched.
        /// </summary>
        public virtual ResultStatus getCurrentData(ref RrxData.RrxProperties.RrxIDataProperties data)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            return ResultStatus.kOk;
        }

        // Compute the array of data info which serves as input to the property grid
        public virtual ResultStatus getSubDataArray(RrxData.RrxProperties.RrxIDataProperties data, ref RrxArray dataArr)
        {
            // The grid receives no sub-data array from this dialog.
            dataArr = null;
            return ResultStatus.kOk;
        }
        #endregion

        public override void onPropertyGridViewEvent(RrxUiPropertyGridView propertyGridView, object data, ControlEvent @event)
        {
        }

        /// <summary>
        /// The grid is reset before setDataToDialog rebuilds it, so its rows come from the restored
        /// defaults.
        /// </summary>
        private void btnRestoreDefaultsCalcOpt_Click(object sender, System.EventArgs e)
        {
            RrxCalculationOptions rrxCalculationOptions = mData as RrxCalculationOptions;
            if (rrxCalculationOptions != null)
            {
                rrxCalculationOptions.resetToDefault();
                mGrdOptions.reset();
                setDataToDialog();
            }
        }

        /// <summary>
        /// Nothing changes if the user cancels, if the options are missing, or if the chosen
        /// standard equals the current one.
        /// </summary>
        private void btnChange_Click(object sender, EventArgs e)
        {
            using (RrxUiDialogChangeRoomBookStandard standard = new RrxUiDialogChangeRoomBookStandard(RrxPrompt.mDefaultData))
            {
                if (standard.showDialog() != DialogResult.OK)
                    return;
                RrxCalculationOptions options = this.mData as RrxCalculationOptions;
                if (options == null)
                    return;
                if (options.CalculationStandard == standard.RoomBookStandard)
                    return;
                if (this.mGrdOptions == null)
                    return;
                this.textActiveStandard.Text = RrxUiConvertRmq.standardToString(standard.RoomBookStandard);
                // KeepSurfaceMaterials is raised only around resetRoomBookStandardByProject and
                // cleared afterwards. That call receives the old standard first and the new one
                // second, so CalculationStandard is assigned only after it. mData is then taken
                // from the manager's CalculationOptions and the grid is rebuilt from it.
                RrxRoomQuantityCalculationManager.instance().KeepSurfaceMaterials = standard.KeepSurfaceMaterials;
                RrxRoomQuantityCalculationManager.instance().resetRoomBookStandardByProject(options.CalculationStandard, standard.RoomBookStandard);
                options.CalculationStandard = standard.RoomBookStandard;
                this.mData = RrxRoomQuantityCalculationManager.instance().CalculationOptions;
                this.mGrdOptions.reset();
                RrxRoomQuantityCalculationManager.instance().KeepSurfaceMaterials = false;
                this.setDataToDialog();
            }
        }

        /// <summary>
        /// If getDataFromDialog returns anything but kOk, the dialog stays open with the user's
        /// values.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            RrxCalculationOptions calculationOptions = mData as RrxCalculationOptions;
            if (calculationOptions != null && 
                calculationOptions.getDataFromDialog(mGrdOptions.PropertyArrayArray) == ResultStatus.kOk)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #region Dispose
        /// <summary>
        /// components is disposed before base.Dispose, and the finally runs base.Dispose even if
        /// that throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    components?.Dispose();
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
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Method required for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Jalranix.RrxUi.RrxUiRoomCalcOpt));
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.btnRestoreDefaultsCalcOpt = new System.Windows.Forms.Button();
            this.mGrdOptions = new Jalranix.RrxUi.RrxUiPropertyListView();
            this.label2 = new System.Windows.Forms.Label();
            this.textActiveStandard = new System.Windows.Forms.TextBox();
            this.btnChange = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mGrdOptions)).BeginInit();
            this.SuspendLayout();
            // 
            // OK
            // 
            resources.ApplyResources(this.OK, "OK");
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.CausesValidation = false;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // Help
            // 
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.UseVisualStyleBackColor = true;
            // 
            // btnRestoreDefaultsCalcOpt
            // 
            resources.ApplyResources(this.btnRestoreDefaultsCalcOpt, "btnRestoreDefaultsCalcOpt");
            this.btnRestoreDefaultsCalcOpt.CausesValidation = false;
            this.btnRestoreDefaultsCalcOpt.Name = "btnRestoreDefaultsCalcOpt";
            this.btnRestoreDefaultsCalcOpt.UseVisualStyleBackColor = true;
            this.btnRestoreDefaultsCalcOpt.Click += new System.EventHandler(this.btnRestoreDefaultsCalcOpt_Click);
            // 
            // mGrdOptions
            // 
            this.mGrdOptions.AllowUserToAddRows = false;
            this.mGrdOptions.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mGrdOptions, "mGrdOptions");
            this.mGrdOptions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mGrdOptions.MessageWhenEmpty = "";
            this.mGrdOptions.Name = "mGrdOptions";
            this.mGrdOptions.ShowChangedCells = false;
            this.mGrdOptions.ShowMessageWhenEmpty = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textActiveStandard
            // 
            resources.ApplyResources(this.textActiveStandard, "textActiveStandard");
            this.textActiveStandard.Name = "textActiveStandard";
            this.textActiveStandard.ReadOnly = true;
            // 
            // btnChange
            // 
            resources.ApplyResources(this.btnChange, "btnChange");
            this.btnChange.Name = "btnChange";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // RrxUiRoomCalcOpt
            // 
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.textActiveStandard);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mGrdOptions);
            this.Controls.Add(this.btnRestoreDefaultsCalcOpt);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Help);
            this.Controls.Add(this.Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiRoomCalcOpt";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.mGrdOptions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Private member data
        private Button OK;
        private Button Cancel;
        private Button Help;
        private Button btnRestoreDefaultsCalcOpt;
        /// <summary>
        /// Its PropertyArrayArray holds the rows loaded from the options and read back on OK.
        /// </summary>
        private RrxUiPropertyListView mGrdOptions;
        private Label label2;
        private TextBox textActiveStandard;
        private Button btnChange;
        private RrxUiDialogChangeRoomBookStandard mDialogChangeStandard;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
