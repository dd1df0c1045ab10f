using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Lets the user pick the UI language: DrxPrompt opens it, shows it and reads the chosen
    /// culture. The Drx family has no dialog base class, so it is a plain form.
    /// </summary>
    public class DrxUiLanguageSelectionDialog : Form
    {
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();
        private readonly ComboBox cmbLanguages = new ComboBox();
        private readonly Label lblLanguage = new Label();

        private readonly string mHelpID;
        private readonly string mHelpFile;

        /// <summary>
        /// Kept index-aligned with the combo box items, so getSelectedCulture can look one up by
        /// SelectedIndex.
        /// </summary>
        private readonly List<Culture> availableCultures = new List<Culture>();

        public DrxUiLanguageSelectionDialog(DrxIFormatQuantityData prompt, string helpFileName, string helpPage)
        {
            mHelpID = helpPage;
            mHelpFile = helpFileName;

            DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            string title = (resourceManager != null) ? resourceManager.getString("UI_DialogTitle_ChangeUILanguage") : null;
            if (title != null && resourceManager != null)
                title = String.Format(title, resourceManager.getString("ModuleNameAreaCalculation"));
            this.Text = title ?? string.Empty;

            lblLanguage.SetBounds(12, 15, 90, 20);
            cmbLanguages.SetBounds(105, 12, 170, 24);
            cmbLanguages.DropDownStyle = ComboBoxStyle.DropDownList;
            btnOK.SetBounds(105, 50, 80, 26);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.SetBounds(195, 50, 80, 26);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.CausesValidation = false;

            // The combo lists every culture the add-in knows, the current UI culture selected.
            Culture current = DrxLocalisation.getUiCulture();
            for (Culture culture = Culture.kFirst; culture <= Culture.kLast; culture++)
            {
                availableCultures.Add(culture);
                cmbLanguages.Items.Add(DrxLocalisation.getTextFromCulture(culture));
                if (culture == current)
                    cmbLanguages.SelectedIndex = cmbLanguages.Items.Count - 1;
            }

            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new System.Drawing.Size(290, 90);
            this.Controls.Add(lblLanguage);
            this.Controls.Add(cmbLanguages);
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
        }

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        public DialogResult showDialog()
        {
            return this.ShowDialog();
        }

        /// <summary>
        /// Returns Culture.kInvalid when nothing is selected; SelectedIndex is -1 in that case.
        /// </summary>
        public Culture getSelectedCulture()
        {
            if (this.cmbLanguages.SelectedIndex < 0)
            {
                return Culture.kInvalid;
            }
            return this.availableCultures[this.cmbLanguages.SelectedIndex];
        }

        public String HelpID
        {
            get { return mHelpID; }
        }

        public String HelpFile
        {
            get { return mHelpFile; }
        }
    }
}
