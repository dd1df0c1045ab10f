using System;
using System.Windows.Forms;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Keeps the current dialog and progress dialog and shows the host's task dialogs (partial,
    /// so another part can add its callers' members).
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

        /// <summary>
        /// The entries of a combo box list as an array (the area calculation's type dialogs pass them
        /// to the duplicate and rename dialogs).
        /// </summary>
        public virtual Jalranix.DrxUtils.DrxArray convertFromComboListToArray(ComboBox.ObjectCollection items)
        {
            if (items == null)
                return null;
            Jalranix.DrxUtils.DrxArray array = new Jalranix.DrxUtils.DrxArray();
            for (int i = 0, max = items.Count; i < max; i++)
            {
                object o = items[i];
                if (o != null)
                    array.add(o as IComparable);
            }
            return array;
        }

        /// <summary>
        /// A dialog with a collapsible details section (the area calculation reports cloned elements
        /// so).
        /// </summary>
        public virtual TaskDialogButtons showTaskDialog_InstructionContentDetails(Form parentWnd, string sTitle,
            string sMainInstruction, string sContentText, string sDetailsText, TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainContent = sContentText;
            dialog.MainInstruction = sMainInstruction;
            dialog.ExpandedContent = sDetailsText;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            return convertDlgRes2TaskDlgRes(dialog.Show());
        }

        /// <summary>
        /// A dialog of up to four command links (a link only where its caption is given; its
        /// description line is optional).
        /// </summary>
        /// <summary>A button with an image is drawn in the standard style.</summary>
        public void fixButtonImage(Button btn)
        {
            if (btn != null && btn.Image != null)
                btn.FlatStyle = FlatStyle.Standard;
        }

        public virtual TaskDialogButtons showTaskDialog_OptionsCommandLinks(Form parentWnd, string sTitle,
            string sMainInstruction, string sContentText, TaskDialogButtons defaultOption,
            string sOption1Text, string sOption1ContentText, string sOption2Text, string sOption2ContentText,
            string sOption3Text, string sOption3ContentText, string sOption4Text, string sOption4ContentText,
            TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.MainContent = sContentText;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            string[] texts = { sOption1Text, sOption2Text, sOption3Text, sOption4Text };
            string[] contents = { sOption1ContentText, sOption2ContentText, sOption3ContentText, sOption4ContentText };
            Autodesk.Revit.UI.TaskDialogCommandLinkId[] ids = { Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1,
                Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink3,
                Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink4 };
            for (int i = 0; i < 4; i++)
            {
                if (string.IsNullOrEmpty(texts[i]))
                    continue;
                if (string.IsNullOrEmpty(contents[i]))
                    dialog.AddCommandLink(ids[i], texts[i]);
                else
                    dialog.AddCommandLink(ids[i], texts[i], contents[i]);
            }
            dialog.DefaultButton = convertTaskDlgRes2DlgRes(defaultOption);
            dialog.Id = "DrxTaskDialog";
            return convertDlgRes2TaskDlgRes(dialog.Show());
        }

        public virtual TaskDialogButtons showTaskDialog_OptionsCommandLinks(Form parentWnd, string sTitle,
            string sMainInstruction, string sContentText, TaskDialogButtons defaultOption,
            string sOption1Text, string sOption2Text, string sOption3Text, string sOption4Text, TaskDialogButtons dButtons)
        {
            return showTaskDialog_OptionsCommandLinks(parentWnd, sTitle, sMainInstruction, sContentText, defaultOption,
                sOption1Text, null, sOption2Text, null, sOption3Text, null, sOption4Text, null, dButtons);
        }

        /// <summary>
        /// The host's result for a button (the reverse of convertDlgRes2TaskDlgRes); anything else
        /// maps to None.
        /// </summary>
        public virtual Autodesk.Revit.UI.TaskDialogResult convertTaskDlgRes2DlgRes(TaskDialogButtons taskRes)
        {
            switch (taskRes)
            {
                case TaskDialogButtons.kOption1: return Autodesk.Revit.UI.TaskDialogResult.CommandLink1;
                case TaskDialogButtons.kOption2: return Autodesk.Revit.UI.TaskDialogResult.CommandLink2;
                case TaskDialogButtons.kOption3: return Autodesk.Revit.UI.TaskDialogResult.CommandLink3;
                case TaskDialogButtons.kOption4: return Autodesk.Revit.UI.TaskDialogResult.CommandLink4;
                case TaskDialogButtons.kOk: return Autodesk.Revit.UI.TaskDialogResult.Ok;
                case TaskDialogButtons.kYes: return Autodesk.Revit.UI.TaskDialogResult.Yes;
                case TaskDialogButtons.kNo: return Autodesk.Revit.UI.TaskDialogResult.No;
                case TaskDialogButtons.kRetry: return Autodesk.Revit.UI.TaskDialogResult.Retry;
                case TaskDialogButtons.kClose: return Autodesk.Revit.UI.TaskDialogResult.Close;
                case TaskDialogButtons.kCancel: return Autodesk.Revit.UI.TaskDialogResult.Cancel;
            }
            return Autodesk.Revit.UI.TaskDialogResult.None;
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
