using System;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Runtime.ExceptionServices;

using Jalranix.RrxEnums;
using Jalranix.RrxDiagnosis;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Dialog for switching the project's room book standard, with options to keep surface
    /// materials and to save the choice as the default.
    /// </summary>
    public class RrxUiDialogChangeRoomBookStandard : RrxUiDialog
    {
    #region Contructor and Destructor

    public RrxUiDialogChangeRoomBookStandard(RrxIFormatQuantityData prompt)
            : base("ChangeRoomBookStandard", prompt)
    {
        InitializeComponent();
        initValidation(OK, Cancel, Help);

        // Setting the current standard to the default:
        // get current standard
        RrxRoomQuantityCalculationManager theCalculationManager = RrxRoomQuantityCalculationManager.instance();
        // The project's current standard is both the starting selection and the value compared
        // against in OK_Click to detect a change.
        RrxEnums.RoomBookStandard currentStandard = theCalculationManager.RoomBookStandardByProject;
        string currentStandardName = RrxUiConvertRmq.standardToString(currentStandard);
        // Set it as default standard
        msStandardName = currentStandardName;
        mRoomBookStandard = currentStandard;
        // Set it as the Previous standard
        txtPreviousStandard.Text = currentStandardName;

        // Adding options to the RoomBookStandard comboBox
        using (RrxArray arrayStandardNames = new RrxArray())
        using (RrxCalculationOptions theOptions = new RrxCalculationOptions())
        {
          theOptions.getRoomBookStandardNames(arrayStandardNames);
          for (int i = 0; i < arrayStandardNames.size(); i++)
          {
            if (arrayStandardNames.getAt(i) as string != null)
              mComboBoxStandard.addItem(arrayStandardNames.getAt(i) as string);
          }
          // setting current standard from the preset
          mComboBoxStandard.Text = currentStandardName;
        }
        
        // Setting the helpFile
        msHelpFileName = null;
        msHelpPage = null; // no specific chapter

        // KeepSurfaceMaterials and the associated checkbox
        chkKeepSurfaceMaterials.CheckState = CheckState.Checked;
        // Keep surface materials defaults to on, the same as the restore-defaults button sets.
        mKeepSurfaceMaterials = true;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    private void cleanup()
    {
    }

    #endregion

    #region Member variables

    protected System.Windows.Forms.Button OK;
    protected System.Windows.Forms.Button Cancel;
    protected System.Windows.Forms.Button Help;

    protected RrxUiComboBoxExtended mComboBoxStandard;
    protected System.Windows.Forms.Label mLblStandard;

    protected System.Windows.Forms.CheckBox chkDefaultStandard;
    protected System.Windows.Forms.Button btnRestoreDefaults;
    protected System.Windows.Forms.TextBox txtPreviousStandard;
    protected System.Windows.Forms.Label lblWarning;

    protected System.Windows.Forms.TextBox txtStandardDescription;
    private System.ComponentModel.Container components = null;
    private string msStandardName;
    private RrxEnums.RoomBookStandard mRoomBookStandard;
    private bool mKeepSurfaceMaterials;

    private string msHelpFileName;
    private string msHelpPage;
    protected System.Windows.Forms.CheckBox chkKeepSurfaceMaterials;
    #endregion

    #region Properties

        public string StandardName
        {
            get { return msStandardName; }
            set { msStandardName = value; }
        }

        public string HelpFileName
        {
            get { return msHelpFileName; }
            set {msHelpFileName = value; }
        }

        public string HelpPage
        {
            get { return msHelpPage; }
            set {msHelpPage = value;}
        }

        public RrxEnums.RoomBookStandard RoomBookStandard
        {
            get { return mRoomBookStandard; }
        }

        public bool KeepSurfaceMaterials
        {
            get { return mKeepSurfaceMaterials; }
        }

        #endregion

    #region Methods

        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager theResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

            if (theResourceManager == null)
                return;

            string localHelpFileName;
            string localHelpPage;

            localHelpFileName = theResourceManager.getString("Help_FileName");
            helpFileName = localHelpFileName;
            // When the help file name is null the help page is left unchanged.
            if (localHelpFileName == null)
                return;

            localHelpPage = theResourceManager.getString("Help_ChangeStandard");
            helpPage = localHelpPage;
        }

        public override void getDataFromDialog()
        {
        }

    #endregion

    #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogChangeRoomBookStandard));
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.mComboBoxStandard = new Jalranix.RrxUi.RrxUiComboBoxExtended();
            this.mLblStandard = new System.Windows.Forms.Label();
            this.txtStandardDescription = new System.Windows.Forms.TextBox();
            this.chkDefaultStandard = new System.Windows.Forms.CheckBox();
            this.btnRestoreDefaults = new System.Windows.Forms.Button();
            this.txtPreviousStandard = new System.Windows.Forms.TextBox();
            this.lblWarning = new System.Windows.Forms.Label();
            this.chkKeepSurfaceMaterials = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.Cancel, "Cancel");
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
            this.mComboBoxStandard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxStandard.FormattingEnabled = true;
            this.mComboBoxStandard.ImgList = null;
            resources.ApplyResources(this.mComboBoxStandard, "mComboBoxStandard");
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
            // chkKeepSurfaceMaterials
            // 
            resources.ApplyResources(this.chkKeepSurfaceMaterials, "chkKeepSurfaceMaterials");
            this.chkKeepSurfaceMaterials.Name = "chkKeepSurfaceMaterials";
            this.chkKeepSurfaceMaterials.UseVisualStyleBackColor = true;
            // 
            // RrxUiDialogChangeRoomBookStandard
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.chkKeepSurfaceMaterials);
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
            this.Name = "RrxUiDialogChangeRoomBookStandard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    #region Handlers

        private void mComboBoxStandard_SelectedIndexChanged(object sender, EventArgs e)
        {
            RrxResourceManager theResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

            if (theResourceManager == null)
                return;

            // Only kRomsDeu2004 gets the German description; every other standard shows the
            // international text.
            if (RrxUiConvertRmq.stringToStandard(mComboBoxStandard.Text) == RrxEnums.RoomBookStandard.kDeu)
            {
                txtStandardDescription.Text = theResourceManager.getString("Standard_PropDeuDetailed");
                return;
            }
            else
            {
                txtStandardDescription.Text = theResourceManager.getString("Standard_PropInternationalDetailed");
                return;
            }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            TaskDialogButtons localResult = default(TaskDialogButtons);
            RrxResourceManager theResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

            // the data is passed back to the caller and checked in its OK_Click, except
            // the change of the standard, which is handled by this dialog


            if (theResourceManager == null)
                return;

            // The confirmation is asked for only when the selection differs from the stored
            // standard name.
            if (msStandardName != mComboBoxStandard.Text)
            {
                // logic to ask if continue
                localResult = RrxUiManager.instance().showTaskDialog_OptionsCommandLinks(RrxUiManager.instance().getCurrentDialog(),
                 theResourceManager.getString("TaskDialog_Title_ChangeProjectStandard"), // dialog title
                 theResourceManager.getString("WARNING_ChangeProjectStandard"),          // dialog text
                 null,                                                                   // string   ContentText
                 TaskDialogButtons.kClose,                                               // button to the left and aligned horizontally
                 theResourceManager.getString("Task_Dialog_ContinueAndChange"),          // new command link button 1st line
                 theResourceManager.getString("Task_Dialog_ContinueAndChangeDetailed"),  // new command link button description text
                 theResourceManager.getString("Task_Dialog_ContinueAndKeep"),            // new command link button 1st line
                 theResourceManager.getString("Task_Dialog_ContinueAndKeepDetailed"),    // new command link button description text
                 null,                                                                   // new command link button 1st line
                 null,                                                                   // new command link button description text
                 null,                                                                   // new command link button 1st line
                 null,                                                                   // new command link button description text
                 TaskDialogButtons.kCancel);                                             // default command

                // Only the second command link takes the new standard and the checkbox value. Any
                // other result leaves the old standard in place.
                if (localResult == TaskDialogButtons.kOption2)
                {
                    string sName = mComboBoxStandard.Text;
                    msStandardName = sName;
                    mRoomBookStandard = RrxUiConvertRmq.stringToStandard(sName);

                    // if user chose to keep the current surface materials
                    int tempKSM = (this.chkKeepSurfaceMaterials.CheckState == CheckState.Checked ? 1 : 0);
                    mKeepSurfaceMaterials = tempKSM == 1;
                }
            }

            if (chkDefaultStandard.Checked == true)
            {
                // A cancelled confirmation skips saving the default and also keeps the dialog
                // open.
                if (localResult == TaskDialogButtons.kCancel)
                    return;

                // Default behaviour: Save as Default Standard by writing the value in the XML:
                using (RrxXMLParser myParser = new RrxXMLParser())
                {
                    // get the full path to the file name
                    string strXMLFullName = RrxApplicationOptions.getXMLConfigurationFile();
                    if ((strXMLFullName != null) && strXMLFullName.Length > 0)
                    {
                        // write attribute value to xml configuration file
                        try
                        {
                            System.IO.FileInfo file = new System.IO.FileInfo(strXMLFullName);
                            // The read-only flag is cleared before writing, because the
                            // configuration file may be write-protected.
                            file.IsReadOnly = false;

                            // Initializing the serializer for the file:
                            myParser.WriterInit(strXMLFullName);  // used for writing

                            // prepare value for writing
                            string strValue = (RrxApplicationOptions.getIdFromRoomBookStandard(mRoomBookStandard)).ToString();

                            // Writing the preference for the next time:
                            myParser.setAttributeValue("/Configuration/Module[@UID='1']", "DefaultStandard", strValue);

                            // Saving and dispose of the serializer object:
                            myParser.WriterSave();
                        }
                        catch (Exception)
                        {
                            // inform the user about such problem
                            RrxResourceManager theResourceManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                            if (theResourceManager1 != null)
                            {
                                RrxUiManager.instance().showTaskDialog_Error(RrxUiManager.instance().getCurrentDialog(),
                                    theResourceManager1.getString("Task_Dialog_Error_XML"),
                                    String.Format(theResourceManager1.getString("Task_Dialog_Error_XML"), theResourceManager1.getString("ModuleNameBase")),
                                    strXMLFullName + " " + theResourceManager1.getString("Task_Dialog_Error_XML_Desc"));
                            }
                        }
                    }
                }
            }

            // Any result other than kCancel closes with OK, including kClose and the first command
            // link. In those cases the standard stays as it was.
            if (TaskDialogButtons.kCancel != localResult)
            {
                // close the dialog
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Restores the defaults: 
        /// - the standard used is the one from the limitation about the app
        /// - neither in the XML nor in the standard currently displayed
        /// - the surface materials will be copied over
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRestoreDefaults_Click(object sender, EventArgs e)
        {
            // Restoring the Standard to the limiting one:
            RrxEnums.RoomBookStandard defaultStandard = RrxRoomQuantityCalculationManager.instance().RoomBookStandardByApplication;
            // The application-limited standard is selected in the list only. Nothing is applied
            // until OK, and the saved default is not changed.
            mComboBoxStandard.Text = RrxUiConvertRmq.standardToString(defaultStandard);

            // Not the default standard for the next time:
            chkDefaultStandard.CheckState = CheckState.Unchecked;

            // Restoring the keep surface materials:
            chkKeepSurfaceMaterials.CheckState = CheckState.Checked;
        }

    #endregion

    #region IDisposable Support

        /// <summary>
        /// Releases unmanaged and optionally - managed resources
        /// </summary>
        /// <param name="disposing">Dispose managed resources (true) or not (false)</param>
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

        #endregion
    }
}
