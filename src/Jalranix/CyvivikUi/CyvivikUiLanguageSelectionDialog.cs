/*
 * Shows a modal language picker built on BrxUiDialog. The constructor fills the combo box with
 * every culture value from kFirst through kLast and adds each one to availableCultures at the same
 * moment, so both stay in the same order. getSelectedCulture later uses the combo's selected index
 * to read that list back. The help file and page passed to the constructor are stored and handed
 * back through getHelpPage.
 */
using Jalranix.BrxUi;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.CyvivikUi;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Jalranix.CyvivikUi
{
    /// <summary>
    /// Lets the user pick the interface language from a combo box that shows a flag image next to
    /// each entry.
    /// </summary>
    public class CyvivikUiLanguageSelectionDialog : BrxUiDialog
    {
        private Button btnOK;
        private Button btnCancel;
        private Button btnHelp;
        private CyvivikUiComboBoxExtended cmbLanguages;
        private Label lblLanguage;
        private ImageList imgFlags;
        private IContainer components;

        private bool mbFirstStart;
        private string mHelpID;
        private string mHelpFile;
        private bool mbUpdatingUI;

        private readonly List<Culture> availableCultures;

        public CyvivikUiLanguageSelectionDialog(BrxIFormatQuantityData prompt, string helpFileName, string helpPage) : base("UILanguageSelection", prompt)
        {
            availableCultures = new List<Culture>();

            try
            {
                mbUpdatingUI = false;
                mbFirstStart = true;

                InitializeComponent();

                mHelpID = helpPage;
                mHelpFile = helpFileName;

                initValidation(btnOK, btnCancel, btnHelp);

                // Owner drawing is switched on only after setup, overriding the false set in
                // InitializeComponent.
                cmbLanguages.OwnerDraw = true;

                // The combo lists every culture the add-in knows, each with its flag, the current
                // UI culture selected.
                Culture current = BrxLocalisation.getUiCulture();
                // Every integer value from kFirst through kLast inclusive is visited, so each
                // value in that range gets its own combo entry.
                for (Culture culture = Culture.kFirst; culture <= Culture.kLast; culture++)
                {
                    string text = BrxLocalisation.getTextFromCulture(culture);
                    availableCultures.Add(culture);
                    // The image is bound to the item's display text before the item is added. For
                    // example, kGerman's text gets image 1.
                    cmbLanguages.setImageIndexToItem(text, getImageIndexForCulture(culture));
                    // Each pass makes exactly one availableCultures.Add and one addItem call, so
                    // the two stay in step.
                    int index = cmbLanguages.addItem(text);
                    if (culture == current)
                        cmbLanguages.SelectedIndex = index;
                }
            }

            catch
            {
                // If setup fails, the half-built dialog is disposed before the exception is passed
                // on.
                base.Dispose(true);
                // A bare throw passes the original exception on with its stack trace intact.
                throw;
            }
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // imgFlags was created inside this container, so disposing it also releases
                    // the flag images. The null check covers a constructor that failed before
                    // InitializeComponent ran.
                    components?.Dispose();
                }

                finally
                {
                    // This sits in the finally block so the base dialog is disposed even if
                    // disposing the components throws.
                    base.Dispose(true);
                }
            }
            else { base.Dispose(false); }
        }
        /// <summary>
        /// Nothing is copied out here; callers read the choice through getSelectedCulture.
        /// </summary>
        public override void getDataFromDialog()
        { }

        public override void dialogShown()
        { }

        public override void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            // Returns the constructor's values unless HelpID or HelpFile were set later.
            helpFileName = mHelpFile;
            helpPage = mHelpID;
        }

        public override void addControlsToWindowState()
        { }

        /// <summary>
        /// availableCultures must be in the same order as the combo box items, because the selected
        /// index is used to read it.
        /// </summary>
        public Culture getSelectedCulture()
        {
            // In WinForms, SelectedIndex is -1 when no item is selected, for example when the
            // current UI culture lies outside the listed range.
            if (cmbLanguages.SelectedIndex < 0)
            {
                return Culture.kInvalid;
            }

            return availableCultures[cmbLanguages.SelectedIndex];
        }

        /// <summary>
        /// These indexes must match the order of the flag images in imgFlags; any culture not
        /// listed gets image 0.
        /// </summary>
        protected int getImageIndexForCulture(Jalranix.BrxEnums.Culture cult)
        {
            // For example, kPolish returns 3, which is the fourth image that InitializeComponent
            // names in imgFlags.
            if (cult == Culture.kNeutral)
                return 0;
            if (cult == Culture.kGerman)
                return 1;
            if (cult == Culture.kRussian)
                return 2;
            if (cult == Culture.kPolish)
                return 3;
            if (cult == Culture.kBrazil)
                return 4;
            if (cult == Culture.kFrench)
                return 5;
            return 0;
        }

        public string HelpID { get { return mHelpID; } set { mHelpID = value; } }
        public string HelpFile { get { return mHelpFile; } set { mHelpFile = value; } }

        /// <summary>
        /// Control sizes, positions and texts come from the form's resources. The flag images are
        /// loaded from the stored image stream.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Jalranix.CyvivikUi.CyvivikUiLanguageSelectionDialog));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.cmbLanguages = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
            this.imgFlags = new System.Windows.Forms.ImageList(this.components);
            this.lblLanguage = new System.Windows.Forms.Label();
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
            this.cmbLanguages.OwnerDraw = false;
            // 
            // imgFlags
            // 
            this.imgFlags.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgFlags.ImageStream")));
            this.imgFlags.TransparentColor = System.Drawing.Color.Transparent;
            this.imgFlags.Images.SetKeyName(0, "flag-en-us.png");
            this.imgFlags.Images.SetKeyName(1, "flag-de-de.png");
            this.imgFlags.Images.SetKeyName(2, "flag-ru-ru.png");
            this.imgFlags.Images.SetKeyName(3, "flag-pl-pl.png");
            this.imgFlags.Images.SetKeyName(4, "flag-pt-br.png");
            this.imgFlags.Images.SetKeyName(5, "flag-fr-fr.png");
            // 
            // lblLanguage
            // 
            resources.ApplyResources(this.lblLanguage, "lblLanguage");
            this.lblLanguage.Name = "lblLanguage";
            // 
            // CyvivikUiLanguageSelectionDialog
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
            this.Name = "CyvivikUiLanguageSelectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
