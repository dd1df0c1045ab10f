using System.Windows.Forms;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Keeps the current dialog and progress dialog and shows the host's task dialogs (written
    /// after the Rrx family's RrxUiManager and RrxUiManagerBase, with only the members the Drx
    /// callers use; partial, so another part can add its callers' members).
    /// </summary>
    public partial class DrxUiManager
    {
        private static DrxUiManager mpManager = null;

        protected Form mpDialog = null;
        protected Form mpDialogProgress = null;
        protected bool mbUpdateProgressFromUIOnly = false;

        /// <summary>
        /// Shared instance, created lazily on first call; no locking is done.
        /// </summary>
        public static DrxUiManager instance()
        {
            if (null == mpManager)
            {
                mpManager = new DrxUiManager();
            }
            return mpManager;
        }

        /// <summary>
        /// The progress dialog while one is shown, else the current dialog.
        /// </summary>
        public Form getCurrentDialog()
        {
            Form theDialog = mpDialogProgress;
            if (null == theDialog)
            {
                theDialog = mpDialog;
            }
            return theDialog;
        }

        public void setCurrentDialog(Form dlg)
        {
            mpDialog = dlg;
        }

        public virtual Form getCurrentProgressDialog()
        {
            return mpDialogProgress;
        }

        public virtual void setCurrentProgressDialog(Form prgDlg, bool bUIOnly)
        {
            mpDialogProgress = prgDlg;
            mbUpdateProgressFromUIOnly = bUIOnly;
        }

        /// <summary>
        /// Advances the progress dialog by one step. When progress is restricted to UI updates,
        /// calls with fromUi false are ignored and return false.
        /// </summary>
        public bool ProgressDialogPerfomStep(bool fromUi)
        {
            bool bRet = false;
            DrxUiProgressTaskDialog pgd = this.mpDialogProgress as DrxUiProgressTaskDialog;
            if (null != pgd)
            {
                if ((this.mbUpdateProgressFromUIOnly && fromUi) || !this.mbUpdateProgressFromUIOnly)
                {
                    bRet = pgd.performStep();
                }
            }
            return bRet;
        }

        /// <summary>
        /// Replaces the dialog's title, message, range and position under the same UI-only rule as
        /// stepping.
        /// </summary>
        public bool UpdateProgressDialog(bool fromUi, string title, string msg, int minVal, int maxVal, int position)
        {
            bool bRet = false;
            DrxUiProgressTaskDialog pgd = this.mpDialogProgress as DrxUiProgressTaskDialog;
            if (null != pgd)
            {
                if ((this.mbUpdateProgressFromUIOnly && fromUi) || !this.mbUpdateProgressFromUIOnly)
                {
                    bRet = pgd.refreshData(title, msg, minVal, maxVal, position);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Each showTaskDialog variant builds a new host task dialog, shows it modally and maps the
        /// result back. parentWnd is not used; the host owns the dialog.
        /// </summary>
        public virtual TaskDialogButtons showTaskDialog_InstructionContent(Form parentWnd, string sTitle,
            string sMainInstruction, string sContentText, TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainContent = sContentText;
            dialog.MainInstruction = sMainInstruction;
            // Cast by value: the TaskDialogButtons flags share their values with the host's
            // common-button flags.
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            return convertDlgRes2TaskDlgRes(dialog.Show());
        }

        /// <summary>
        /// An error dialog; Close is the only button offered.
        /// </summary>
        public virtual TaskDialogButtons showTaskDialog_Error(Form parentWnd, string sTitle,
            string sMainInstruction, string sContentText)
        {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.MainContent = sContentText;
            dialog.MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconWarning;
            dialog.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Close;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            return convertDlgRes2TaskDlgRes(dialog.Show());
        }

        public virtual TaskDialogButtons showTaskDialog_Instruction(Form parentWnd, string sTitle,
            string sMainInstruction, TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            return convertDlgRes2TaskDlgRes(dialog.Show());
        }

        /// <summary>
        /// Command-link results are checked first, then standard buttons; anything else maps to
        /// kNone.
        /// </summary>
        public virtual TaskDialogButtons convertDlgRes2TaskDlgRes(Autodesk.Revit.UI.TaskDialogResult dDlgRes)
        {
            switch (dDlgRes)
            {
                case Autodesk.Revit.UI.TaskDialogResult.CommandLink1: return TaskDialogButtons.kOption1;
                case Autodesk.Revit.UI.TaskDialogResult.CommandLink2: return TaskDialogButtons.kOption2;
                case Autodesk.Revit.UI.TaskDialogResult.CommandLink3: return TaskDialogButtons.kOption3;
                case Autodesk.Revit.UI.TaskDialogResult.CommandLink4: return TaskDialogButtons.kOption4;
                case Autodesk.Revit.UI.TaskDialogResult.Ok: return TaskDialogButtons.kOk;
                case Autodesk.Revit.UI.TaskDialogResult.Cancel: return TaskDialogButtons.kCancel;
                case Autodesk.Revit.UI.TaskDialogResult.No: return TaskDialogButtons.kNo;
                case Autodesk.Revit.UI.TaskDialogResult.Yes: return TaskDialogButtons.kYes;
                case Autodesk.Revit.UI.TaskDialogResult.Retry: return TaskDialogButtons.kRetry;
                case Autodesk.Revit.UI.TaskDialogResult.Close: return TaskDialogButtons.kClose;
            }
            return TaskDialogButtons.kNone;
        }
    }
}
