using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Base class of the Drx dialogs: data transfer, window state, validation buttons, help and the
    /// highlight/selection prompt that closes the stack of open dialogs and reopens it afterwards.
    /// </summary>
    public class DrxUiDialog : Form
    {
        /// <summary>Stack of open dialogs; the last entry is the current one and owns the next.</summary>
        private static readonly List<DrxUiDialog> mStackDialog = new List<DrxUiDialog>();

        public enum EPromptState { kNone, kOpenPrompt, kClosePrompt }

        public enum EPromptType { kNone, kHighlight, kSelection }

        protected object mData;
        protected readonly DrxWindowState mWindowState;
        protected DrxIFormatQuantityData mPrompt;
        protected DrxIHelpExecutor mHelpExecutor;

        private static EPromptState mPromptState;
        private static EPromptType mPromptType;

        /// <summary>Dialog whose window state is kept under registryName; prompt may be null.</summary>
        public DrxUiDialog(string registryName, DrxIFormatQuantityData prompt)
        {
            mPrompt = prompt;
            mWindowState = (registryName != null) ? new DrxWindowState(this, registryName) : new DrxWindowState();
        }

        /// <summary>As the two-argument dialog, with the help executor of its caller.</summary>
        public DrxUiDialog(string registryName, DrxIFormatQuantityData prompt, DrxIHelpExecutor helpExecutor)
            : this(registryName, prompt)
        {
            mHelpExecutor = helpExecutor;
        }

        public DrxUiDialog()
            : this(null, null)
        {
        }

        /// <summary>The data the dialog edits.</summary>
        public object Data
        {
            get { return mData; }
            set { mData = value; }
        }

        public DrxIFormatQuantityData Prompt
        {
            get { return mPrompt; }
        }

        public DrxIHelpExecutor getHelpExecutor()
        {
            return mHelpExecutor;
        }

        /// <summary>The help topic of the dialog; none by default.</summary>
        public virtual string getHelpContextId()
        {
            return null;
        }

        /// <summary>Transfer data to the dialog. Default is to do nothing.</summary>
        public virtual void setDataToDialog()
        {
        }

        /// <summary>Transfer data from the dialog; called when the dialog closes with OK.</summary>
        public virtual void getDataFromDialog()
        {
        }

        /// <summary>Called when the dialog is first shown.</summary>
        public virtual void dialogShown()
        {
        }

        /// <summary>Called after the dialog has been closed.</summary>
        public virtual void dialogClosed()
        {
        }

        /// <summary>Help file and page of the dialog; none by default.</summary>
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
        }

        /// <summary>
        /// Show the dialog modal; handles the stack of dialogs and the prompt for highlight or
        /// selection (the whole stack closes with Retry, the root runs the prompt, then reopens).
        /// </summary>
        public DialogResult showDialog()
        {
            addControlsToWindowState();
            CausesValidation = false;

            // A dialog already stacked is being reopened after a prompt: it keeps its values.
            if (!mStackDialog.Contains(this))
            {
                if (mStackDialog.Count > 0)
                {
                    Owner = mStackDialog[mStackDialog.Count - 1];
                }
                mStackDialog.Add(this);
                setDataToDialog();
            }

            DrxUiDialog parentDialog = Owner as DrxUiDialog;

            DialogResult dlgRes = DialogResult.None;
            while (true)
            {
                DrxUiManager.instance().setCurrentDialog(this);

                dlgRes = base.ShowDialog();

                if (mPromptState != EPromptState.kOpenPrompt)
                {
                    break;
                }
                // A nested dialog returns at once and stays on the stack; the root runs the prompt.
                if (parentDialog != null)
                {
                    DrxUiManager.instance().setCurrentDialog(getCurrentDialog());
                    return dlgRes;
                }

                if (mPromptType == EPromptType.kHighlight)
                {
                    getCurrentDialog().doHighlight();
                }
                else if (mPromptType == EPromptType.kSelection)
                {
                    getCurrentDialog().doSelection();
                }

                closePrompt();
            }

            mStackDialog.Remove(this);
            dialogClosed();

            if (DialogResult == DialogResult.OK)
            {
                getDataFromDialog();
            }

            if (parentDialog != null)
            {
                parentDialog.subdialogClosed(this, dlgRes);
            }
            else
            {
                mStackDialog.Clear();
            }
            DrxUiManager.instance().setCurrentDialog(getCurrentDialog());

            return dlgRes;
        }

        /// <summary>Override to register the controls whose state is saved with the window.</summary>
        public virtual void addControlsToWindowState()
        {
        }

        /// <summary>Register a control whose state is saved with the window.</summary>
        public void addControlToWindowState(Control ctrl)
        {
            if (ctrl != null)
            {
                mWindowState.AddControlForAutoSave(ctrl);
            }
        }

        /// <summary>Called on events from a property grid view in the dialog. Default is do nothing.</summary>
        public virtual void onPropertyGridViewEvent(DrxUiPropertyGridView propertyGridView, object data, ControlEvent controlEvent)
        {
        }

        /// <summary>Stop saving of window states for this dialog.</summary>
        public void suspendWindowStateSaving()
        {
            mWindowState.suspendSave();
        }

        /// <summary>Highlight what the dialog has selected. Default is do nothing.</summary>
        public virtual void doHighlight()
        {
        }

        /// <summary>Select in the model. Default is do nothing.</summary>
        public virtual void doSelection()
        {
        }

        /// <summary>Called after a sub-dialog has been closed. Default is do nothing.</summary>
        public virtual void subdialogClosed(DrxUiDialog dlg, DialogResult res)
        {
        }

        /// <summary>Close the dialogs and run <see cref="doHighlight"/>, then reopen them.</summary>
        public void startHighlight()
        {
            openPrompt(EPromptType.kHighlight);
        }

        /// <summary>Close the dialogs and run <see cref="doSelection"/>, then reopen them.</summary>
        public void startSelection()
        {
            openPrompt(EPromptType.kSelection);
        }

        /// <summary>Validation runs when OK is clicked; Help button and F1 open the help page.</summary>
        public void initValidation(Button btnOk, Button btnCancel, Button btnHelp)
        {
            if ((btnOk != null) && (btnCancel != null))
            {
                CausesValidation = false;
                btnCancel.CausesValidation = false;

                if (btnHelp != null)
                {
                    btnHelp.CausesValidation = false;
                    btnHelp.Click += OnHelpClick;
                }

                btnOk.CausesValidation = true;
                HelpRequested += HlpRequested;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (mPromptState == EPromptState.kClosePrompt)
            {
                closePromptShowNextDialog();
            }
            else
            {
                dialogShown();
            }
        }

        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            base.OnHelpButtonClicked(e);
            OnHelpClick(this, e);
        }

        protected void OnHelpClick(object sender, EventArgs e)
        {
            string helpFileName = null;
            string helpPage = null;
            getHelpPage(ref helpFileName, ref helpPage);
            if (String.IsNullOrEmpty(helpFileName))
            {
                return;
            }
            Help.ShowHelp(this, helpFileName, HelpNavigator.Topic, helpPage);
        }

        protected DrxUiDialog getCurrentDialog()
        {
            if (mStackDialog.Count == 0)
            {
                return null;
            }
            return mStackDialog[mStackDialog.Count - 1];
        }

        protected void openPrompt(EPromptType promptType)
        {
            mPromptType = promptType;
            mPromptState = EPromptState.kOpenPrompt;

            foreach (DrxUiDialog dlg in mStackDialog)
            {
                dlg.suspendWindowStateSaving();
                dlg.DialogResult = DialogResult.Retry;
            }

            mStackDialog[0].DialogResult = DialogResult.Retry;
            mStackDialog[0].Close();
        }

        protected void closePrompt()
        {
            mPromptType = EPromptType.kNone;
            mPromptState = EPromptState.kClosePrompt;
        }

        protected void closePromptShowNextDialog()
        {
            int nThisDlgIndex = mStackDialog.IndexOf(this);
            if ((nThisDlgIndex >= 0) && (nThisDlgIndex < mStackDialog.Count - 1))
            {
                mStackDialog[nThisDlgIndex + 1].showDialog();
            }
            else
            {
                mPromptState = EPromptState.kNone;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && CancelButton != null)
            {
                AutoValidate = AutoValidate.Disable;
                CancelButton.PerformClick();
                AutoValidate = AutoValidate.Inherit;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void HlpRequested(object sender, HelpEventArgs hlpevent)
        {
            OnHelpClick(sender, hlpevent);
            hlpevent.Handled = true;
        }
    }
}
