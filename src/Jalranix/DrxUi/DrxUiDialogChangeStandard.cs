/*
 * A dialog for choosing the area calculation standard. It lists the standard names from the
 * internationalization manager, shows a detailed description of the selected one, and on OK can
 * also save the choice as the default in the XML configuration file. The constructor fills the
 * name list, the previous-standard box and two fields from the manager's current standard. The OK
 * handler asks for confirmation when the name has changed and updates those fields, which callers
 * read through StandardName and AreaCalculationStandard. Restore defaults re-reads the
 * configuration file and selects the standard stored there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using System.IO;
using Jalranix.DrxUtils;
using System.Reflection;

namespace Jalranix.DrxUi
{
    public class DrxUiDialogChangeStandard : DrxUiDialog
    {
        #region Constructors

        public DrxUiDialogChangeStandard(DrxIFormatQuantityData prompt)
            : base("ChangeStandard", prompt)
        {
            // The standardNames array is filled by getStandardNames and disposed when the
            // constructor ends.
            using (DrxArray standardNames = new DrxArray())
            using (var options = new DrxAreaCalculationOptionsData())
            {
                InitializeComponent();

                initValidation(OK, Cancel, Help);

                AreaCalculationStandard std = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard;
                string standardString = DrxAreaCalculationInternationalizationManager.instance().convertStandardToString((int)std);
                // Both fields start at the current standard, so pressing OK without changing
                // anything reports that same standard to the caller.
                msStandardName = standardString;
                mAreaCalculationStandard = std;
                txtPreviousStandard.Text = standardString;

                DrxAreaCalculationInternationalizationManager.instance().getStandardNames(standardNames);
                for (int i = 0; i < standardNames.size(); i++)
                {
                    // Entries that are not strings are skipped, so they never appear in the list.
                    String name = standardNames.getAt(i) as String;
                    if (name != null)
                    {
                        mComboBoxStandard.addItem(name);
                    }
                }

                // Choosing the current name makes it the starting selection. OK_Click compares the
                // combo text against msStandardName to detect whether the user changed it.
                mComboBoxStandard.Text = standardString;

                // init default values for help
                msHelpFileName = null;
                msHelpPage     = null;
            }
        }

        #endregion


        #region Properties

        public string StandardName
        {
            get
            {
                return msStandardName;
            }
            set
            {
                msStandardName = value;
            }
        }

        public string HelpFileName
        {
            set
            {
                msHelpFileName = value;
            }

            get
            {
                return msHelpFileName;
            }
        }

        public string HelpPage
        {
            set
            {
                msHelpPage = value;
            }

            get
            {
                return msHelpPage;
            }
        }

        #endregion


        #region Overriden Methods

        /// <summary>
        /// Reads the help file name from the area calculation resources. The page is looked up only
        /// when that name is not null. If there is no resource manager, both ref arguments keep the
        /// values the caller passed in.
        /// </summary>
        public override void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);

            if (null != resourceManager)
            {
                string fileName = resourceManager.getString("HELP_FILENAME");
                helpFileName = fileName;

                if (null != fileName)
                {
                    string helpPageString = resourceManager.getString("HELP_CALCULATION_OPTIONS_CHANGE_STANDARD");
                    helpPage = helpPageString;
                }
            }
        }

        #endregion


        #region Access Methods

        public AreaCalculationStandard AreaCalculationStandard
        {
            get
            {
                return mAreaCalculationStandard;
            }
        }

        #endregion


        #region Windows

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(DrxUiDialogChangeStandard));
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.mComboBoxStandard = new DrxUiComboBoxExtended();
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
            this.mComboBoxStandard.Name = "mComboBoxStandard";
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
            // DrxUiDialogChangeAreaCalculationStandard
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
            this.Name = "DrxUiDialogChangeAreaCalculationStandard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void mComboBoxStandard_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Turns the displayed name back into the enum, then shows that standard's detailed
            // text. This relies on the manager converting names both ways consistently.
            AreaCalculationStandard selectedStandard = (AreaCalculationStandard)DrxAreaCalculationInternationalizationManager.instance().convertStringToStandard(mComboBoxStandard.Text);
            txtStandardDescription.Text = DrxAreaCalculationInternationalizationManager.instance().convertStandardToDetailedString((int)selectedStandard);
        }

        private void OK_Click(object sender, EventArgs e)
        {
            // Only compared against the checkbox, so the default is written when the box is
            // ticked.
            bool bApplySettingToDefault = true;

            DrxResourceManager drxResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null != drxResourceManager)
            {
                // Stays kNone when the name is unchanged, so saving the default and closing the
                // dialog still go ahead without a prompt.
                TaskDialogButtons userChoice = TaskDialogButtons.kNone;

                // For example, if the dialog opened on one standard and the user picked a
                // different one, the texts differ and the confirmation task dialog is shown.
                if (msStandardName != mComboBoxStandard.Text)
                {
                    userChoice = DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(
                        DrxUiManager.instance().getCurrentDialog(), 
                        drxResourceManager.getString("Task_Dialog_Title_ChangeProjectStandard"),
                        drxResourceManager.getString("WARNING_ChangeProjectStandard"),
                        null, 
                        TaskDialogButtons.kOption2, 
                        drxResourceManager.getString("Task_Dialog_ContinueAndChange"),
                        drxResourceManager.getString("Task_Dialog_ContinueAndChangeDetailed"), 
                        drxResourceManager.getString("Task_Dialog_ContinueAndKeep"),
                        drxResourceManager.getString("Task_Dialog_ContinueAndKeepDetailed"), 
                        null, null, null, null,
                        TaskDialogButtons.kCancel);

                    // Only the first option adopts the new standard. The second option keeps the
                    // previous standard in both fields, yet the dialog still closes with OK below.
                    // Cancel leaves the dialog open.
                    if (TaskDialogButtons.kOption1 == userChoice)
                    {
                        String newStandardName = mComboBoxStandard.Text;
                        msStandardName = newStandardName;
                        mAreaCalculationStandard = (AreaCalculationStandard)DrxAreaCalculationInternationalizationManager.instance().convertStringToStandard(newStandardName);
                    }
                }
                // The value written here is mAreaCalculationStandard. It is the newly picked
                // standard only if option 1 was chosen; otherwise it is the previous one.
                if (chkDefaultStandard.Checked == bApplySettingToDefault)
                {
                    if (TaskDialogButtons.kCancel != userChoice)
                    {
                        using (var xmlParser = new DrxXMLParser())
                        {
                            // The write is attempted only when a configuration path exists and is
                            // not empty.
                            string vconfigFileName = DrxApplicationOptions.getXMLConfigurationFile();
                            if (vconfigFileName != null)
                            {
                                if (vconfigFileName.Length > 0)
                                {
                                    try
                                    {
                                        string vparentXpath = null;
                                        FileInfo fi = new FileInfo(vconfigFileName);
                                        // Targets the Module element whose UID attribute equals
                                        // the integer value of Modules.kDrxBase.
                                        vparentXpath = String.Format("/Configuration/Module[@UID='{0}']", (int)Modules.kDrxBase);
                                        // Clears the file's read-only attribute so that the save
                                        // below can overwrite it.
                                        fi.IsReadOnly = false;
                                        xmlParser.WriterInit(vconfigFileName);


                                        ResultStatus vresult = ResultStatus.kNotSet;

                                        // The standard is stored as its integer value in text
                                        // form, in the DefaultStandard attribute.
                                        var intValue = (int)mAreaCalculationStandard;
                                        xmlParser.setAttributeValue(vparentXpath, "DefaultStandard", intValue.ToString());


                                        vresult = xmlParser.WriterSave();

                                    }
                                    catch (Exception)
                                    {
                                        // Any exception from the file or XML steps is shown in an
                                        // error dialog using the base module's resources. The
                                        // dialog still closes afterwards unless the user
                                        // cancelled.
                                        DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
                                        if (null != resourceManager)
                                        {
                                            DrxUiManager.instance().showTaskDialog_Error(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("Task_Dialog_Error_XML"), String.Format(resourceManager.getString("Task_Dialog_Error_XML"), resourceManager.getString("ModuleNameBase")), vconfigFileName + " " + resourceManager.getString("Task_Dialog_Error_XML_Desc"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached whether or not the default was written. Only a Cancel in the
                // confirmation dialog keeps this dialog open.
                if (TaskDialogButtons.kCancel != userChoice)
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Reads the configuration file into a fresh options object and selects the standard it
        /// holds. The default checkbox is then cleared, so OK will not write that value back.
        /// </summary>
        private void btnRestoreDefaults_Click(object sender, EventArgs e)
        {
            using (DrxApplicationOptions options = new DrxApplicationOptions())
            {
                DrxAreaCalculationInternationalizationManager.instance().readConfigurationXMLFile(options);
                string standardString = DrxAreaCalculationInternationalizationManager.instance().convertStandardToString((int)options.Standard);
                mComboBoxStandard.Text = standardString;
                chkDefaultStandard.CheckState = CheckState.Unchecked;
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        protected System.Windows.Forms.Button OK;
        protected System.Windows.Forms.Button Cancel;
        protected System.Windows.Forms.Button Help;
        protected DrxUiComboBoxExtended    mComboBoxStandard;
        protected System.Windows.Forms.Label      mLblStandard;
        protected CheckBox chkDefaultStandard;
        protected Button btnRestoreDefaults;
        protected TextBox txtPreviousStandard;
        protected Label lblWarning;
        protected TextBox txtStandardDescription;



        /// <summary>
        /// The name last accepted by the dialog. OK_Click compares it with the combo text to decide
        /// whether to ask for confirmation.
        /// </summary>
        private string msStandardName;
        /// <summary>
        /// The enum value that goes with msStandardName. It is exposed through the
        /// AreaCalculationStandard property and is what gets written as the default.
        /// </summary>
        private AreaCalculationStandard mAreaCalculationStandard;

        private string msHelpFileName;
        private string msHelpPage;
        #endregion
    }
}
