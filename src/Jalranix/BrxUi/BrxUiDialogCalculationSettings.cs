using System;
using System.Drawing;

using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Dialog for reviewing and editing the building book calculation options. It also lets the
    /// user switch the project's standard through a sub dialog.
    /// </summary>
    public class BrxUiDialogCalculationSettings : BrxUiDialog, BrxIDataPropertiesEditor
    {
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button Help;
        
        private Button btnRestoreDefaultsCalcOpt;
        private BrxUiPropertyListView mGrdOptions;

        private System.ComponentModel.IContainer components;

        BrxUiDialogChangeStandard mDialogChangeStandard;
		
        public BrxUiDialogCalculationSettings(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
			:base("CalculationOptions", prompt, helpExecutor)
		{
			try
			{
				// Required for Windows Form Designer support
				InitializeComponent();

                applyScreenScaleFactor();

				// OK | Cancel | Help
				initValidation(OK, Cancel, Help);
			}
			catch (Exception ex)
			{
				// Releases controls already created before rethrowing, so a half built form does
				// not linger.
				Dispose(true);
				throw ex;
			}
		}

        /// <summary>
        /// Fills the grid from mData. Without the resource manager or options data, the dialog is
        /// left as it is.
        /// </summary>
        public override void setDataToDialog()
        {
            BrxResourceManager resMngr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resMngr == null)
            {
                return;
            }

            BrxBuildingBookOptionsData data = mData as BrxBuildingBookOptionsData;
            // Get the context for calculation options
            using (BrxPropertiesContext optionsContext = new BrxPropertiesContext(mGrdOptions.getPropertyArrayArray()))
            {
                if (data != null)
                {
                    // When Loading dialog, fill the current standard so it knows what properties to populate
                    textActiveStandard.Text = BrxBuildingBookInternationalizationManager.instance().convertStandardToString(data.CurrentStandard);

                    // Add mode makes createProperties append new rows to the grid's property
                    // array. Callers refilling the grid reset it first so rows are not doubled.
                    optionsContext.Add = true;
                    data.createProperties(optionsContext);

                    mGrdOptions.getPropertyArrayArray().EditMode = EditMode.kConstrained;
                    mGrdOptions.getPropertyArrayArray().WorkWithData = data;
                    mGrdOptions.getPropertyArrayArray().DataPropertyEditor = this;

                    // Values are pushed only after EditMode, data and editor are attached, so the
                    // grid knows what it edits.
                    data.setDataToDialog(optionsContext);
                    mGrdOptions.init();

                    // For standard 201 the grid shows the localized "no options" message whenever
                    // it is empty.
                    if (data.CurrentStandard == 201)
                    {
                        mGrdOptions.ShowMessageWhenEmpty = true;
                        mGrdOptions.MessageWhenEmpty = resMngr.getString("Standard_Internation_No_Options");
                    }
                    else
                    {
                        mGrdOptions.ShowMessageWhenEmpty = false;
                    }

                    // Restore defaults is available only when no empty message is shown.
                    btnRestoreDefaultsCalcOpt.Enabled = !mGrdOptions.ShowMessageWhenEmpty;
                 }
            }
        }

        public override void dialogShown()
        {
            // complete dialog initialization is performed here
            mGrdOptions.parentShown();
        }

        public override string getHelpContextId()
        {
            BrxResourceManager res = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (res == null)
            {
                return null;
            }
            return res.getString("Help_CalculationOptions");
        }

        public override void addControlsToWindowState()
        {
            base.addControlToWindowState(mGrdOptions);
        }

        // IBrxUiDialog
        public override void doHighlight(object obj)
		{
		}
        
		// IBrxUiDialog
		public override void doSelection()
		{
		}

		public override void subdialogClosed(BrxUiDialog dlg, System.Windows.Forms.DialogResult res)
		{
		}

		public virtual ResultStatus getCurrentData(ref BrxIDataProperties data)
		{
			return ResultStatus.kNotExecutable;
		}

		public virtual ResultStatus startSubdialog(object value)
		{
			return ResultStatus.kNotExecutable;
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

		override public void onPropertyGridViewEvent(BrxUiPropertyGridView propertyGridView, object data, ControlEvent @event)
		{
		}

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textActiveStandard;
        private Button btnChange;

        /// <summary>
        /// Widens only the restore defaults button by the DPI ratio. For example, 144 dpi gives
        /// 1.5, so a width of 100 becomes 150. At 96 dpi the width is left unchanged.
        /// </summary>
        private void applyScreenScaleFactor()
        {
            double scaleFactor = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero).DpiX / 96.0;
            double delta = Math.Abs(scaleFactor - 1.0);
            if (delta < 0.00001)
                return; // no scaling needed

            btnRestoreDefaultsCalcOpt.Width = (int)(btnRestoreDefaultsCalcOpt.Width * scaleFactor);
        }

        private void btnRestoreDefaultsCalcOpt_Click(object sender, EventArgs e)
        {
            BrxBuildingBookOptionsData optionsData = mData as BrxBuildingBookOptionsData;
            if (optionsData != null)
            {
                // Defaults are applied to the data first, then the grid is cleared and rebuilt
                // from it.
                optionsData.resetToDefault();
                mGrdOptions.reset();
                setDataToDialog();
            }
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            using (BrxUiDialogChangeStandard dlgChangeStd = new BrxUiDialogChangeStandard(BrxPrompt.mDefaultData, BrxUtil.getHelpExecutor()))
            {
                if (dlgChangeStd.showDialog() != DialogResult.OK)
                {
                    return;
                }
                var optionsData = mData as BrxBuildingBookOptionsData;

                if (optionsData == null)
                {
                    return;
                }

                // Selecting the standard already in use changes nothing.
                if (optionsData.CurrentStandard == (int)dlgChangeStd.BuildingBookStandard)
                {
                    return; // no change
                }
                if (mGrdOptions == null)
                {
                    return;
                }

                {
                    this.textActiveStandard.Text = BrxBuildingBookInternationalizationManager.instance().convertStandardToString((int)dlgChangeStd.BuildingBookStandard);

                    // Resets the standard for the project, then reads mData back from the manager
                    // so the grid shows the options of the new standard.
                    BrxBuildingBookInternationalizationManager.instance().resetStandardByProject((int)dlgChangeStd.BuildingBookStandard);
                    
                    mData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;

                    // Clears the grid before the refill, because setDataToDialog adds rows.
                    mGrdOptions.reset();
                    setDataToDialog();
                }
            }
        }

        //---------------------------------------------
        private void OK_Click(object sender, EventArgs e)
		{
            BrxBuildingBookOptionsData optionsData = mData as BrxBuildingBookOptionsData;

            using (BrxPropertiesContext optionsContext = new BrxPropertiesContext(mGrdOptions.getPropertyArrayArray()))
			{
                if (optionsData != null)
                {
                    // If the grid values are not accepted, the dialog stays open for correction.
                    if (optionsData.getDataFromDialog(optionsContext) != ResultStatus.kOk)
                    {
                        return;
                    }

                    this.DialogResult = DialogResult.OK;
                    Close();
                }
			}
		}

		// Dispose
		protected override void Dispose( bool disposing ) 
		{
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}


		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogCalculationSettings));
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.btnRestoreDefaultsCalcOpt = new System.Windows.Forms.Button();
            this.mGrdOptions = new Jalranix.BrxUi.BrxUiPropertyListView();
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
            // BrxUiDialogCalculationSettings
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
            this.Name = "BrxUiDialogCalculationSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.mGrdOptions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
