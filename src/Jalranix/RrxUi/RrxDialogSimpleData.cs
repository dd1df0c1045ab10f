/*
 * A modal Windows Forms dialog that shows the data held in the base dialog's mData in an editable
 * property grid and writes edits back on OK. setDataToDialog builds the grid's properties from the
 * data object, then fills them and initializes the rows. getDataFromDialog copies the grid values
 * back into the same object, and OK_Click runs it before closing with an OK result. Cancel is the
 * form's cancel button, returns DialogResult.Cancel and skips validation. Disposal releases the
 * component container first and then the base form.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Jalranix.RrxDataManagers;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    public class RrxDialogSimpleData : RrxUiDialog
    {
        private Button OK;
        private Button Cancel;
        private RrxUiPropertyListView mDataGridView;
        private Label label2;
        private IContainer components;

        /// <summary>
        /// If InitializeComponent throws, the half-built form is disposed before the exception
        /// leaves the constructor.
        /// </summary>
        public RrxDialogSimpleData() : base("Test dialog", null)
        {
            // The flag becomes true only after InitializeComponent returns. No catch is present,
            // so an exception still leaves the constructor after the disposal.
            bool flag = false;
            try
            {
                this.InitializeComponent();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
        public override void setDataToDialog()
        {
            // The grid is filled only when the module's resource manager exists. Without it the
            // dialog opens empty.
            if (RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase) != null)
            {
                // The as-cast gives null rather than throwing, so data that does not implement
                // RrxIDataProperties leaves the grid unfilled.
                RrxIDataProperties rrxIDataProperties = base.mData as RrxIDataProperties;
                if (rrxIDataProperties != null)
                {
                    RrxUiPropertyListView rrxUiPropertyListView = this.mDataGridView;
                    if (rrxUiPropertyListView != null)
                    {
                        // The properties must be created on the grid's array before values are
                        // written into them and before init builds the rows.
                        rrxIDataProperties.createProperties(rrxUiPropertyListView.PropertyArrayArray);
                        rrxIDataProperties.setDataToDialog(this.mDataGridView.PropertyArrayArray, true);
                        this.mDataGridView.PropertyArrayArray.EditMode = EditMode.kGridMultiEdit;
                        // WorkWithData points the grid back at the same object that supplied the
                        // values. Both settings are applied before init runs.
                        this.mDataGridView.PropertyArrayArray.WorkWithData = rrxIDataProperties;
                        this.mDataGridView.init();
                    }
                }
            }
        }
        public override void getDataFromDialog()
        {
            // Unlike setDataToDialog, this path does not check the resource manager, so it reads
            // the grid even when setDataToDialog left it unfilled.
            RrxIDataProperties rrxIDataProperties = base.mData as RrxIDataProperties;
            if (rrxIDataProperties != null)
            {
                RrxUiPropertyListView rrxUiPropertyListView = this.mDataGridView;
                if (rrxUiPropertyListView != null)
                {
                    rrxIDataProperties.getDataFromDialog(rrxUiPropertyListView.PropertyArrayArray);
                }
            }
        }
        /// <summary>
        /// This assumes mDataGridView exists, which InitializeComponent guarantees once
        /// construction succeeds.
        /// </summary>
        public override void dialogShown()
        {
            this.mDataGridView.parentShown();
        }
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
            if (resourceManager != null)
            {
                // helpFileName is overwritten with whatever getString returns, including null,
                // whenever the resource manager exists. If the manager is missing, both references
                // keep their incoming values.
                string @string = resourceManager.getString("Help_FileName");
                helpFileName = @string;
                // The help page is looked up only when a help file name was found. Otherwise
                // helpPage keeps its incoming value.
                if (@string != null)
                {
                    string string2 = resourceManager.getString("Help_CalculationOptions");
                    helpPage = string2;
                }
            }
        }
        /// <summary>
        /// This empty override adds no controls of this dialog to the window state.
        /// </summary>
        public override void addControlsToWindowState()
        {
        }
        #region Dispose
        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([In][MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finally block makes sure the base form disposal runs even if disposing the
            // component container fails.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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
        #region InitializeComponent
        /// <summary>
        /// Text, position and size come from this type's resources through ApplyResources.
        /// BeginInit and EndInit, along with SuspendLayout and ResumeLayout, bracket the setup so
        /// the grid and the layout settle once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(RrxDialogSimpleData));
            this.OK = new Button();
            this.Cancel = new Button();
            this.mDataGridView = new RrxUiPropertyListView();
            this.label2 = new Label();
            this.mDataGridView.BeginInit();
            base.SuspendLayout();
            componentResourceManager.ApplyResources(this.OK, "OK");
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new EventHandler(this.OK_Click);
            componentResourceManager.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.CausesValidation = false;
            this.Cancel.DialogResult = DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.mDataGridView.AllowUserToAddRows = false;
            this.mDataGridView.AllowUserToDeleteRows = false;
            this.mDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            componentResourceManager.ApplyResources(this.mDataGridView, "mDataGridView");
            this.mDataGridView.MessageWhenEmpty = "";
            this.mDataGridView.Name = "mDataGridView";
            this.mDataGridView.ShowChangedCells = false;
            this.mDataGridView.ShowMessageWhenEmpty = false;
            componentResourceManager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            base.AcceptButton = this.OK;
            base.CancelButton = this.Cancel;
            componentResourceManager.ApplyResources(this, "$this");
            base.Controls.Add(this.label2);
            base.Controls.Add(this.mDataGridView);
            base.Controls.Add(this.OK);
            base.Controls.Add(this.Cancel);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "RrxDialogSimpleData";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.mDataGridView.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
        #endregion
        #region EventHandlers
        /// <summary>
        /// Values are pulled back into the data before the dialog closes, so Cancel, which skips
        /// this, leaves the data untouched.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            this.getDataFromDialog();
            // Setting DialogResult before Close makes ShowDialog return OK to the caller.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }
        #endregion

    }
}
