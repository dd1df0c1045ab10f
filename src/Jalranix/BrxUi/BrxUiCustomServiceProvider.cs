using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Service provider a property grid's view gets from BrxUiUtil.enablePropGridTaskDialog: it
    /// supplies only IUIService, whose error messages and error dialog are shown as the module's
    /// error task dialog. Requests for any other service return null.
    /// </summary>
    internal class BrxUiCustomServiceProvider : IServiceProvider
    {
        private readonly BrxUiCustomService mService;

        internal BrxUiCustomServiceProvider(PropertyGrid grid)
        {
            mService = new BrxUiCustomService(grid);
        }

        public virtual object GetService(Type serviceType)
        {
            return (serviceType == typeof(IUIService)) ? mService : null;
        }
    }

    internal class BrxUiCustomService : IUIService
    {
        private readonly PropertyGrid mPropertyGrid;
        private readonly IDictionary mStyles = new Hashtable();

        internal BrxUiCustomService(PropertyGrid grid)
        {
            mPropertyGrid = grid;
        }

        public IDictionary Styles
        {
            get { return mStyles; }
        }

        public bool CanShowComponentEditor(object component)
        {
            return false;
        }

        public IWin32Window GetDialogOwnerWindow()
        {
            return mPropertyGrid;
        }

        public void SetUIDirty()
        {
        }

        public bool ShowComponentEditor(object component, IWin32Window parent)
        {
            return false;
        }

        /// <summary>
        /// The grid's own error dialog gives way to the task dialog (its text is the form's);
        /// every other form is shown normally, owned by the grid.
        /// </summary>
        public DialogResult ShowDialog(Form form)
        {
            if (form == null)
                return DialogResult.Cancel;
            if (string.Compare(form.GetType().FullName, "System.Windows.Forms.PropertyGridInternal.GridErrorDlg", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                ShowError(form.Text);
                return DialogResult.OK;
            }
            return form.ShowDialog(mPropertyGrid);
        }

        public void ShowError(string message)
        {
            BrxUiManager.instance().showTaskDialog_Error(mPropertyGrid.FindForm(), message, message, null);
        }

        public void ShowError(Exception ex)
        {
            ShowError(ex != null ? ex.Message : null);
        }

        public void ShowError(Exception ex, string message)
        {
            ShowError(message ?? (ex != null ? ex.Message : null));
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(mPropertyGrid, message);
        }

        public void ShowMessage(string message, string caption)
        {
            MessageBox.Show(mPropertyGrid, message, caption);
        }

        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(mPropertyGrid, message, caption, buttons);
        }

        public bool ShowToolWindow(Guid toolWindow)
        {
            return false;
        }
    }
}
