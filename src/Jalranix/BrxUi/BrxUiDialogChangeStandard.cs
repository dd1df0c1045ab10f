using System;
using System.ComponentModel;

using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Lets the user pick the project's standard and optionally store it as the default in the XML
    /// configuration file.
    /// </summary>
    public class BrxUiDialogChangeStandard : BrxUiDialog
    {
        //Form-wide variables
        protected Button OK;
        protected Button Cancel;
        protected Button Help;
        protected Jalranix.CyvivikUi.CyvivikUiComboBoxExtended mComboBoxStandard;
        protected Label mLblStandard;
        protected CheckBox chkDefaultStandard;
        protected Button btnRestoreDefaults;
        protected TextBox txtPreviousStandard;
        protected Label lblWarning;
        protected TextBox txtStandardDescription;

        private System.ComponentModel.Container components;
        private string msStandardName;
        private BuildingBookStandard mBuildingBookStandard;
        private string msHelpPage;

        /// <summary>
        /// Constructor for the Change Building Code and Country dialog
        /// </summary>
        /// <param name="prompt">T3U_Prompt for formatting</param>
        /// <param name="helpExecutor">T3U_HelpHander for formatting</param>
        public BrxUiDialogChangeStandard(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor) :
            base("ChangeRoomBookStandard", prompt, helpExecutor)
        {
            try
            {
                using (BrxArray standardList = new BrxArray())
                {
                    // Required for Windows Form Designer support
                    InitializeComponent();
                    //When the dialog is done loading ok, Cancel, and help buttons are initialized
                    initValidation(OK, Cancel, Help);

                    // The standard in use when the dialog opens. BuildingBookStandard returns it
                    // unless the user confirms a change.
                    BuildingBookStandard currentStandard =
                        (BuildingBookStandard)BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard;
                    string name = BrxBuildingBookInternationalizationManager.instance().convertStandardToString((int)currentStandard);
                    msStandardName = name;
                    mBuildingBookStandard = currentStandard;

                    // Display only standard in dialog on startup
                    this.txtPreviousStandard.Text = name;

                    // Gets the available standards
                    BrxBuildingBookInternationalizationManager.instance().getStandardNames(standardList);

                    // fill standard combo box
                    for (int i = 0; i < standardList.size(); i++)
                    {
                        // Entries that are not strings are skipped.
                        string standardname = standardList.getAt(i) as String;
                        if (standardname == null)
                            continue;
                        this.mComboBoxStandard.addItem(standardname);
                    }

                    // Fills in combo box with the value for the current standard
                    this.mComboBoxStandard.Text = name;
                    msHelpPage = null;
                }
            }
            catch (Exception ex)
            {
                Dispose(true);
                throw ex;
            }
        }

        private void initData()
        {
        }

        /// <summary>
        /// Display name of the chosen standard. It is updated together with mBuildingBookStandard
        /// only on a confirmed change.
        /// </summary>
        public string StandardName
        {
            get { return msStandardName; }
            set { msStandardName = value; }
        }

        /// <summary>
        /// Help page for this dialog
        /// </summary>
        public string HelpPage
        {
            get { return msHelpPage; }
            set { msHelpPage = value; }
        }

        public override string getHelpContextId()
        {
            BrxResourceManager res =
                BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            return res.getString("Help_ChangeStandard");
        }

        public BuildingBookStandard BuildingBookStandard
        {
            get
            {
                return mBuildingBookStandard;
            }
        }

        /// <summary>
        /// Designer Code
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogChangeStandard));
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.mComboBoxStandard = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
            this.mLblStandard = new System.Windows.Forms.Label();
            this.txtStandardDescription = new System.Windows.Forms.TextBox();
            this.chkDefaultStandard = new System.Windows.Forms.CheckBox();
            this.btnRestoreDefaults = new System.Windows.Forms.Button();
            this.txtPreviousStandard = new System.Windows.Forms.TextBox();
            this.lblWarning = new System.Windows.Forms.Label();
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
            // mComboBoxStandard
            // 
            resources.ApplyResources(this.mComboBoxStandard, "mComboBoxStandard");
            this.mComboBoxStandard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxStandard.FormattingEnabled = true;
            this.mComboBoxStandard.ImgList = null;
            this.mComboBoxStandard.Name = "mComboBoxStandard";
            this.mComboBoxStandard.OwnerDraw = false;
            this.mComboBoxStandard.SelectedIndexChanged += new System.EventHandler(this.mComboBoxStandard_SelectedIndexChanged);
            // 
            // mLblStandard
            // 
            resources.ApplyResources(this.mLblStandard, "mLblStandard");
            this.mLblStandard.Name = "mLblStandard";
            // 
            // txtStandardDescription
            // 
            resources.ApplyResources(this.txtStandardDescription, "txtStandardDescription");
            this.txtStandardDescription.Name = "txtStandardDescription";
            this.txtStandardDescription.ReadOnly = true;
            // 
            // chkDefaultStandard
            // 
            resources.ApplyResources(this.chkDefaultStandard, "chkDefaultStandard");
            this.chkDefaultStandard.Name = "chkDefaultStandard";
            this.chkDefaultStandard.UseVisualStyleBackColor = true;
            // 
            // btnRestoreDefaults
            // 
            resources.ApplyResources(this.btnRestoreDefaults, "btnRestoreDefaults");
            this.btnRestoreDefaults.Name = "btnRestoreDefaults";
            this.btnRestoreDefaults.UseVisualStyleBackColor = true;
            this.btnRestoreDefaults.Click += new System.EventHandler(this.btnRestoreDefaults_Click);
            // 
            // txtPreviousStandard
            // 
            resources.ApplyResources(this.txtPreviousStandard, "txtPreviousStandard");
            this.txtPreviousStandard.Name = "txtPreviousStandard";
            this.txtPreviousStandard.ReadOnly = true;
            // 
            // lblWarning
            // 
            resources.ApplyResources(this.lblWarning, "lblWarning");
            this.lblWarning.Name = "lblWarning";
            // 
            // BrxUiDialogChangeStandard
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.txtPreviousStandard);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.btnRestoreDefaults);
            this.Controls.Add(this.chkDefaultStandard);
            this.Controls.Add(this.mComboBoxStandard);
            this.Controls.Add(this.mLblStandard);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Help);
            this.Controls.Add(this.txtStandardDescription);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrxUiDialogChangeStandard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

        }

        // disposes of Form
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the base is disposed even if initData throws.
            if (disposing)
            {
                try
                {
                    initData();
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

        // Runs when a building code or country is selected in the drop down lists of the dialog
        private void mComboBoxStandard_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Convert the display name to the index value
            int standard = BrxBuildingBookInternationalizationManager.instance().convertStringToStandard(this.mComboBoxStandard.Text);

            this.txtStandardDescription.Text = BrxBuildingBookInternationalizationManager.instance().convertStandardToDetailedString(standard);
        }

        private void OK_Click(object sender, EventArgs e)
        {
            bool doIt = true;
            BrxResourceManager res = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

            if (res != null)
            {
                TaskDialogButtons resultChangeProjectStd = 0;
                // Compares display names. The confirmation task dialog appears only when the
                // selection differs from the standard at startup.
                if (this.msStandardName != this.mComboBoxStandard.Text)
                {
                    resultChangeProjectStd = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(),
                        res.getString("TaskDialog_Title_ChangeProjectStandard"),
                        res.getString("WARNING_ChangeProjectStandard"),
                        null,
                        TaskDialogButtons.kClose,
                        res.getString("Task_Dialog_ContinueAndChange"),
                        res.getString("Task_Dialog_ContinueAndChangeDetailed"),
                        res.getString("Task_Dialog_ContinueAndKeep"),
                        res.getString("Task_Dialog_ContinueAndKeepDetailed"),
                        null,
                        null,
                        null,
                        null,
                        TaskDialogButtons.kCancel);

                    // Only this result adopts the selected standard. Any other result keeps the
                    // original value in mBuildingBookStandard.
                    if (TaskDialogButtons.kOption1 == resultChangeProjectStd)
                    {
                        String strActiveStandard = this.mComboBoxStandard.Text;
                        msStandardName = strActiveStandard;
                        mBuildingBookStandard = (BuildingBookStandard)BrxBuildingBookInternationalizationManager.instance().convertStringToStandard(strActiveStandard);
                    }
                }

                // doIt is always true, so this block runs exactly when "save as default" is
                // checked.
                if (doIt == this.chkDefaultStandard.Checked)
                {
                    // Cancel in the task dialog aborts without saving and keeps the dialog open.
                    if (resultChangeProjectStd == TaskDialogButtons.kCancel)
                    {
                        return;
                    }

                    using (BrxXMLParser parser = new BrxXMLParser())
                    {
                        String config = BrxApplicationOptions.getXMLConfigurationFile();
                        if (null != config)
                        {
                            if (config.Length > 0)
                            {
                                try
                                {
                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(config);
                                    // The read-only flag is cleared so the writer can overwrite
                                    // the file.
                                    fileInfo.IsReadOnly = false;
                                    parser.WriterInit(config);
                                    int iLocalStd = (int)mBuildingBookStandard;
                                    // DefaultStandard is written on the Module element whose UID
                                    // is 3.
                                    string xpath = string.Format("/Configuration/Module[@UID='{0}']", 3);
                                    if (xpath != null)
                                    {
                                        // Saves mBuildingBookStandard, which is the original
                                        // standard when the user kept it, or the selected one when
                                        // it was confirmed.
                                        int ivalue = iLocalStd;
                                        parser.setAttributeValue(xpath, "DefaultStandard", ivalue.ToString());
                                        ResultStatus status = parser.WriterSave();
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any failure while writing is reported in an error task
                                    // dialog. The dialog still closes afterwards unless the user
                                    // cancelled.
                                    BrxResourceManager xmlRes = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
                                    if (xmlRes != null)
                                    {
                                        BrxUiManager.instance().showTaskDialog_Error(BrxUiManager.instance().getCurrentDialog(),
                                            xmlRes.getString("Task_Dialog_Error_XML"),
                                            string.Format(xmlRes.getString("Task_Dialog_Error_XML"),
                                            xmlRes.getString("ModuleNameBase")), config + " " +
                                            xmlRes.getString("Task_Dialog_Error_XML_Desc"));
                                    }
                                }
                            }
                        }
                    }
                }

                // Closes with OK unless the task dialog was cancelled. Without the resource
                // manager, OK does nothing.
                if (TaskDialogButtons.kCancel != resultChangeProjectStd)
                {
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        /// <summary>
        /// Shows the default standard read from the configuration file in the combo box and
        /// unchecks "save as default". The project standard changes only after OK.
        /// </summary>
        private void btnRestoreDefaults_Click(object sender, EventArgs e)
        {
            using (BrxApplicationOptions options = new BrxApplicationOptions())
            {
                BrxBuildingBookInternationalizationManager.instance().readConfigurationXMLFile(options);
                mComboBoxStandard.Text = BrxBuildingBookInternationalizationManager.instance().convertStandardToString(options.Standard);
                chkDefaultStandard.CheckState = CheckState.Unchecked;
            }
        }
    }
}
