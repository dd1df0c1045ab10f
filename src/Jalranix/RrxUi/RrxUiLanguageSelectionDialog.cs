/*
 * Shows a picker listing every culture from Culture.kFirst through Culture.kLast by its display
 * text, with the current UI culture preselected and a title chosen for the current project. The
 * constructor fills the combo and the parallel availableCultures list in the same order, so a
 * combo index maps straight to a culture. getSelectedCulture reads that mapping back.
 * getDataFromDialog and the other overrides do nothing, so callers must ask getSelectedCulture for
 * the choice. The help file and page are passed in and exposed through getHelpPage and the HelpID
 * and HelpFile properties.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
    // Summary:
    //     This dialog shows a list of options to the user, with satisfactory result based on the option chosen.
    public class RrxUiLanguageSelectionDialog : RrxUiDialog
    {
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private RrxUiComboBoxExtended cmbLanguages;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.ImageList imgFlags;
        private System.ComponentModel.IContainer components;

        private bool mbFirstStart;
        private string mHelpID;
        private string mHelpFile;
        private bool mbUpdatingUI;

        /// <summary>
        /// Kept in step with cmbLanguages: entry i holds the culture whose text was added as combo
        /// item i, so the two must be filled together and never reordered apart.
        /// </summary>
        private readonly List<Culture> availableCultures = new List<Culture>();

        public RrxUiLanguageSelectionDialog(RrxIFormatQuantityData prompt, string helpFileName, string helpPage)
            : base("UILanguageSelection", prompt)
        {
            this.mbUpdatingUI = false;
            this.mbFirstStart = true;

            // Must run before initValidation and the combo setup below, since it creates btnOK,
            // btnCancel, btnHelp and cmbLanguages; called later, those references would still be
            // null.
            InitializeComponent();
            this.mHelpID = helpPage;
            this.mHelpFile = helpFileName;

            base.initValidation(this.btnOK, this.btnCancel, this.btnHelp);
            this.cmbLanguages.OwnerDraw = true;

            // The combo lists every culture the add-in knows, the current UI culture selected.
            Culture current = RrxLocalisation.getUiCulture();
            // Steps through every integer value from kFirst to kLast, adding one culture and one
            // combo item each time, e.g. three cultures give index 0, 1 and 2 in both lists.
            for (Culture culture = Culture.kFirst; culture <= Culture.kLast; culture++)
            {
                availableCultures.Add(culture);
                int index = this.cmbLanguages.addItem(RrxLocalisation.getTextForUiFromCulture(culture));
                // If no culture equals current, SelectedIndex keeps its default of -1 and nothing
                // is preselected.
                if (culture == current)
                    this.cmbLanguages.SelectedIndex = index;
            }

            Projects currentProject = RrxResourceManagerProvider.getCurrentProject();
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational_Excel);

            // The resource string is a format template; for the two known projects the module name
            // fills its placeholder, and for any other project the template is shown unformatted.
            String title = resourceManager.getString("UI_DialogTitle_ChangeUILanguage");
            if(currentProject == Projects.kAreaCalculation)
            {
                title = String.Format(title, resourceManager.getString("ModuleNameAreaCalculation"));
            }
            else if (currentProject == Projects.kRoomBook)
            {
                title = String.Format(title, resourceManager.getString("ModuleNameRoomBookInternational"));
            }

            this.Text = title;
        }


        // Summary:
        //     Get the data from the dialog.
        public override void getDataFromDialog()
        {
        }

        // Summary:
        //     Do UI event processing after the dialog is shown/
        public override void dialogShown()
        {
        }

        // Summary:
        //     Get the help page associated with this dialog.
        //
        // Parameters:
        //   helpFileName:
        //     A string reference to store the parameters of the dialog.
        //
        //   helpPage:
        //     A string reference to store the parameters of the dialog.
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            helpFileName = this.mHelpFile;
            helpPage = this.mHelpID;
        }

        // Summary:
        //     Override this method to add a UI element to the window state objects.
        public override void addControlsToWindowState()
        {
        }

        // Summary:
        //     Gets the HelpID associated with this dialog.
        public String HelpID
        {
            set { mHelpID = value; }
            get { return mHelpID; }
        }

        // Summary:
        //     Gets the file name.
        public String HelpFile
        {
            set { mHelpFile = value; }
            get { return mHelpFile; }
        }

        /// <summary>
        /// Returns Culture.kInvalid when nothing is selected; SelectedIndex is -1 in that case.
        /// </summary>
        public Culture getSelectedCulture()
        {
            // Checked before indexing availableCultures, where -1 would throw
            // ArgumentOutOfRangeException.
            if(this.cmbLanguages.SelectedIndex < 0)
            {
                return Culture.kInvalid;
            }
            // Valid only because availableCultures and the combo items share indices.
            return this.availableCultures[this.cmbLanguages.SelectedIndex];
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // components owns imgFlags, created with it in InitializeComponent, so disposing
                // it releases the flag images; base.Dispose still runs in the finally block if
                // this throws.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiLanguageSelectionDialog));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.cmbLanguages = new RrxUiComboBoxExtended();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.imgFlags = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.CausesValidation = false;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // cmbLanguages
            // 
            resources.ApplyResources(this.cmbLanguages, "cmbLanguages");
            this.cmbLanguages.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguages.FormattingEnabled = true;
            this.cmbLanguages.ImgList = this.imgFlags;
            this.cmbLanguages.Name = "cmbLanguages";
            this.cmbLanguages.OwnerDraw = true;
            // 
            // lblLanguage
            // 
            resources.ApplyResources(this.lblLanguage, "lblLanguage");
            this.lblLanguage.Name = "lblLanguage";
            // 
            // imgFlags
            // 
            this.imgFlags.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgFlags.ImageStream")));
            this.imgFlags.TransparentColor = System.Drawing.Color.Transparent;
            this.imgFlags.Images.SetKeyName(0, "flag-en-us.png");
            this.imgFlags.Images.SetKeyName(1, "flag-de-de.png");
            this.imgFlags.Images.SetKeyName(2, "flag-ru-ru.png");
            this.imgFlags.Images.SetKeyName(3, "flag-pt-br.png");
            this.imgFlags.Images.SetKeyName(4, "flag-fr-fr.png");
            // 
            // RrxUiLanguageSelectionDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.cmbLanguages);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiLanguageSelectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
