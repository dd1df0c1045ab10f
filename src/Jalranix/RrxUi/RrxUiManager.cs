/*
 * A Revit-backed singleton UI manager that serves as the shared instance of RrxUiManagerBase. It
 * forwards progress updates to the inherited progress dialog and raises sendProcEvent when the
 * reported percent changes. It builds Revit TaskDialogs for the base class's dialog methods, and
 * two converters map results and defaults between Revit's TaskDialogResult and the module's
 * TaskDialogButtons. It also keeps cached static range validators for length, area and volume. It
 * lists the UI cultures whose resource assemblies exist under the application path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;

using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;

using Jalranix.RrxDataManagers;


namespace Jalranix.RrxUi
    {
    /// <summary>
    /// Fills in the dialog, progress, string and validator services declared by RrxUiManagerBase,
    /// using the Revit UI API.
    /// </summary>
    public class RrxUiManager : RrxUiManagerBase
        {


        /// <summary>
        /// Holds the single instance; instance() creates it on its first call and returns the same
        /// object after that.
        /// </summary>
        private static RrxUiManager mpManager = null;
        

        public RrxUiManager() 
            : base()
            {
            }


        /// <summary>
        /// The three validators below are static, so every instance shares them. Each
        /// getStd*Validator method creates its validator on first use and returns the cached object
        /// after that.
        /// </summary>
        private static RrxDataValidation mpValidatorLength = null;
        private static RrxDataValidation mpValidatorArea = null;
        private static RrxDataValidation mpValidatorVolume = null;
        /// <summary>
        /// Holds the last percent passed to sendProcEvent. It is static and starts at 0, so a first
        /// reading of 0 raises no event.
        /// </summary>
        private static Int32 mLastValue = 0;

        /// <summary>
        /// Signature of listeners to sendProcEvent; they receive the current percent read from the
        /// progress dialog.
        /// </summary>
        public delegate void delegateGetProcent(Int32 procent);

        /// <summary>
        /// Raised by sendProcent only when the progress dialog's percent differs from the last one
        /// sent.
        /// </summary>
        public event delegateGetProcent sendProcEvent;

        private void releaseManagedResources()
            {
            }

        /// <summary>
        /// Standard dispose pattern. With disposing set, this class releases its managed resources
        /// before the base cleanup; on the finalizer path only the base cleanup runs.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean disposing)
            {
            if (disposing)
                {
                try
                    {
                    // Runs inside try so that base.Dispose in the finally block still runs if this
                    // cleanup throws.
                    releaseManagedResources();
                    }
                finally
                    {
                    base.Dispose(disposing);
                    }
                }
            else
                {
                // On the finalizer path managed objects must not be touched, so only the base
                // class cleans up.
                base.Dispose(disposing);
                }
            }

        /// <summary>
        /// Lazy singleton accessor. On the first call it creates the manager and registers it with
        /// the base class, so code that reaches the manager through RrxUiManagerBase gets this same
        /// object.
        /// </summary>
        public static RrxUiManager instance()
            {
            if (null == mpManager)
                {
                mpManager = new RrxUiManager();
                if(null != mpManager)
                    {
                    RrxUiManagerBase.setInstanceBase(mpManager);
                    }
                }
            return mpManager;
            }

        /// <summary>
        /// Reads the percent from the progress dialog and passes it to listeners only when it
        /// changed. Example: readings 10, 10, 11 raise the event twice, with 10 and then 11. Does
        /// nothing when no RrxUiProgressTaskDialog is open.
        /// </summary>
        public void sendProcent()
            {
            Int32 iProcent;
            // The as cast gives null both when no progress dialog exists and when the inherited
            // dialog is of another type, and both cases skip the update.
            RrxUiProgressTaskDialog pgd = (this.mpDialogProgress as RrxUiProgressTaskDialog);
            if (null != pgd)
                {
                iProcent = pgd.getProcent();
                if (iProcent != mLastValue)
                    {
                    // The stored value is updated before listeners run, so a listener that calls
                    // back into sendProcent with the same percent does not raise the event again.
                    mLastValue = iProcent;
                    raise_sendProcEvent( iProcent );
                    }
                }
            }

        protected void raise_sendProcEvent(Int32 value0)
            {
            // The delegate is copied to a local first, so a listener that unsubscribes between the
            // null check and the call cannot leave a null delegate to invoke.
            delegateGetProcent eventListeners = this.sendProcEvent;
            if (eventListeners != null)
                {
                eventListeners( value0);
                }
            }

        /// <summary>
        /// Returns the progress dialog's current position, or -1 when no RrxUiProgressTaskDialog is
        /// present.
        /// </summary>
        public int getProgressDialogPosition()
            {
            RrxUiProgressTaskDialog pgd = (this.mpDialogProgress as RrxUiProgressTaskDialog);
            if (null != pgd)
                {
                return pgd.getPosition();
                }
            return -1;
            }

        /// <summary>
        /// Advances the progress dialog by one step and then reports the new percent through
        /// sendProcent. Returns the dialog's own result, or false when no dialog is present or the
        /// update is filtered out.
        /// </summary>
        public bool ProgressDialogPerfomStep(bool fromUi)
            {
            bool bRet = false;
            RrxUiProgressTaskDialog pgd = (this.mpDialogProgress as RrxUiProgressTaskDialog);
            if (null != pgd)
                {
                // The update passes when the inherited UI-only flag is off, or when it is on and
                // the caller is the UI. For example, with the flag on and fromUi false, nothing
                // happens and the method returns false.
                if (( this.mbUpdateProgressFromUIOnly && fromUi) || !this.mbUpdateProgressFromUIOnly)
                    {
                    bRet = pgd.performStep();
                    // Runs only after a step was actually performed, so listeners are told only
                    // about percent values the dialog has really reached.
                    sendProcent();
                    }
                }
            return bRet;
            }

        /// <summary>
        /// Pushes the title, message, range and position into the progress dialog, with the same
        /// UI-only filter as the step method. Returns false when no dialog is present or the call
        /// is filtered out.
        /// </summary>
        public bool UpdateProgressDialog(bool fromUi, string title , string msg, int minVal, int maxVal, int position)
            {
            bool bRet = false;
            RrxUiProgressTaskDialog pgd = (this.mpDialogProgress as RrxUiProgressTaskDialog);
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
        /// Passes a null title to the full overload, which hands it on to refreshData with the rest
        /// of the data.
        /// </summary>
        public bool UpdateProgressDialog(bool fromUi, string msg, int minVal, int maxVal, int position)
            {
            return UpdateProgressDialog(fromUi, null, msg, minVal, maxVal, position);
            }

        /// <summary>
        /// Formats a value in the given unit format without any unit scaling. Null gives "" and a
        /// string comes back unchanged. A Double or Int32 is converted to double and given to the
        /// unit converter. Any other type leaves d at 0.0, so the value is formatted as zero.
        /// </summary>
        public string convertObjectToStringNoScaling(object value, Jalranix.RrxEnums.Units format)
            {
            string sRet = null;
            if (null == value)
                {
                return "";
                }

            Type type = value.GetType();
            // The result is set to "" before the by-ref call, so "" is what comes back if the
            // converter leaves it unchanged.
            sRet = "";
            Double d = 0.0;

            if (typeof(String) == type)
                {
                sRet = (String)value;
                return sRet;
                }
            else if (typeof(Double) == type)
                {
                d = ((Double)value);
                }
            else if (typeof(Int32) == type)
                {
                // The Int32 is widened to double. For example, 5 becomes 5.0 before it is
                // formatted in the given format.
                d = ((Int32)value);
                }

            RrxUtilDb.unitConverter.toString(format, d, ref sRet);
            return sRet;
            }



        /// <summary>
        /// Shows a modal Revit TaskDialog with a title, main instruction, body text and the
        /// requested buttons. The clicked button is mapped back through convertDlgRes2TaskDlgRes.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_InstructionContent(
                                                                            System.Windows.Forms.Form parentWnd,
                                                                            string sTitle,
                                                                            string sMainInstruction,
                                                                            string sContentText,
                                                                            TaskDialogButtons dButtons)
            {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainContent = sContentText;
            dialog.MainInstruction = sMainInstruction;
            // An enum cast keeps the numeric value, so the flags in dButtons must match the bit
            // values of Revit's TaskDialogCommonButtons.
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            // AllowCancellation lets the user close the dialog without pressing a button, which
            // gives a Cancel result.
            dialog.AllowCancellation = true;
            // Keeps Revit from adding its own prefix to the given title.
            dialog.TitleAutoPrefix = false;
            // Show blocks until the dialog is closed and returns the result it was closed with.
            Autodesk.Revit.UI.TaskDialogResult dDlgRes = dialog.Show();
            return convertDlgRes2TaskDlgRes(dDlgRes);
            }



        public override TaskDialogButtons showTaskDialog_InstructionContentDetails(
                                                                            System.Windows.Forms.Form parentWnd,
                                                                            string sTitle,
                                                                            string sMainInstruction,
                                                                            string sContentText,
                                                                            string sDetailsText,
                                                                            TaskDialogButtons dButtons)
            {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainContent = sContentText;
            dialog.MainInstruction = sMainInstruction;
            // The details text goes into the expandable section, which stays hidden until the user
            // expands it.
            dialog.ExpandedContent = sDetailsText;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dDlgRes = dialog.Show();
            return convertDlgRes2TaskDlgRes(dDlgRes);
            }




        /// <summary>
        /// Show an error dialog with he specified parameters. The button Close is the only one offered.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_Error(
                                                                System.Windows.Forms.Form parentWnd,
                                                                string sTitle,
                                                                string sMainInstruction,
                                                                string sContentText)
            {
            // The caller cannot choose the buttons: this dialog always has a warning icon and only
            // the Close button.
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.MainContent = sContentText;
            dialog.MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconWarning;
            dialog.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Close;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dDlgRes = dialog.Show();
            return convertDlgRes2TaskDlgRes(dDlgRes);
            }




        /// <summary>
        /// The simplest dialog: a title, an instruction and the given buttons, with no body text.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_Instruction(
                                                                        System.Windows.Forms.Form parentWnd,
                                                                        string sTitle,
                                                                        string sMainInstruction,
                                                                        TaskDialogButtons dButtons)
            {
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dDlgRes = dialog.Show();
            return convertDlgRes2TaskDlgRes(dDlgRes);
            }



        public override TaskDialogButtons showTaskDialog_OptionsCommandLinks(
                                                                System.Windows.Forms.Form parentWnd,
                                                                string sTitle,
                                                                string sMainInstruction,
                                                                string sContentText,
                                                                TaskDialogButtons defaultOption,
                                                                string sOption1Text,
                                                                string sOption1ContentText,
                                                                string sOption2Text,
                                                                string sOption2ContentText,
                                                                string sOption3Text,
                                                                string sOption3ContentText,
                                                                string sOption4Text,
                                                                string sOption4ContentText,
                                                                TaskDialogButtons dButtons)
            {
            // Shows up to four command links besides the common buttons. A link is added only when
            // its text is non-empty, and its description only when that is non-empty too. A chosen
            // link maps to kOption1..kOption4.
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.MainContent = sContentText;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;


            // The option slots are independent. For example, if option 1 is empty and option 2 is
            // set, only CommandLink2 appears and kOption1 can never be returned.
            if (false == string.IsNullOrEmpty(sOption1Text))
                {
                if (false == string.IsNullOrEmpty(sOption1ContentText))
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, sOption1Text, sOption1ContentText);
                    }
                else
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, sOption1Text);
                    }
                }
            if (false == string.IsNullOrEmpty(sOption2Text))
                {
                if (false == string.IsNullOrEmpty(sOption2ContentText))
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, sOption2Text, sOption2ContentText);
                    }
                else
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, sOption2Text);
                    }
                }
            if (false == string.IsNullOrEmpty(sOption3Text))
                {
                if (false == string.IsNullOrEmpty(sOption3ContentText))
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink3, sOption3Text, sOption3ContentText);
                    }
                else
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink3, sOption3Text);
                    }
                }
            if (false == string.IsNullOrEmpty(sOption4Text))
                {
                if (false == string.IsNullOrEmpty(sOption4ContentText))
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink4, sOption4Text, sOption4ContentText);
                    }
                else
                    {
                    dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink4, sOption4Text);
                    }
                }

            // The default is translated back to Revit's result type. An option value becomes its
            // command link, and a value with no mapping becomes TaskDialogResult.None.
            dialog.DefaultButton = convertTaskDlgRes2DlgRes(defaultOption);


            // Every dialog built by this method gets the same fixed identifier, whatever its
            // content.
            dialog.Id = "RrxTaskDialog";
            Autodesk.Revit.UI.TaskDialogResult dDlgRes = dialog.Show();
            return convertDlgRes2TaskDlgRes(dDlgRes);
            }



        public override TaskDialogButtons showTaskDialog_OptionsCommandLinks(
                                                                System.Windows.Forms.Form parentWnd,
                                                                string sTitle,
                                                                string sMainInstruction,
                                                                string sContentText,
                                                                TaskDialogButtons defaultOption,
                                                                string sOption1Text,
                                                                string sOption2Text,
                                                                string sOption3Text,
                                                                string sOption4Text,
                                                                TaskDialogButtons dButtons)
            {
            // Passes null for every description, so each non-empty option appears as a link with
            // text only.
            return showTaskDialog_OptionsCommandLinks(parentWnd, sTitle, sMainInstruction, sContentText, defaultOption,
                                                        sOption1Text, null,
                                                        sOption2Text, null,
                                                        sOption3Text, null,
                                                        sOption4Text, null,
                                                        dButtons);
            }




        public override TaskDialogButtons showTaskDialog_Validate(
                                                                System.Windows.Forms.Form parentWnd,
                                                                string sTitle,
                                                                string sMainInstruction,
                                                                object rangeStart,
                                                                object rangeEnd,
                                                                ValidationRangeType rangeType,
                                                                Units unit,
                                                                TaskDialogButtons dButtons)
            {
            // Shows the title, instruction and given buttons the same way as the other dialogs,
            // and maps the result back through convertDlgRes2TaskDlgRes.
            Autodesk.Revit.UI.TaskDialog dialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            dialog.MainInstruction = sMainInstruction;
            dialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            dialog.AllowCancellation = true;
            dialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dDlgRes = dialog.Show();
            return convertDlgRes2TaskDlgRes(dDlgRes);
            }




        public override TaskDialogButtons showTaskDialog_Validate(
                                                                System.Windows.Forms.Form parentWnd,
                                                                string sTitle,
                                                                string sMainInstruction,
                                                                TaskDialogButtons dButtons)
            {
            // Without range data this is the same as a plain instruction dialog.
            return showTaskDialog_Instruction(parentWnd, sTitle, sMainInstruction, dButtons);
            }

        /// <summary>
        /// Maps a Revit dialog result to a TaskDialogButtons value. Command links 1 to 4 become
        /// kOption1 to kOption4, the common buttons map one to one, and any other result gives
        /// kNone.
        /// </summary>
        public virtual TaskDialogButtons convertDlgRes2TaskDlgRes(Autodesk.Revit.UI.TaskDialogResult dDlgRes)
            {
            if (Autodesk.Revit.UI.TaskDialogResult.CommandLink1 == dDlgRes)
                {
                return TaskDialogButtons.kOption1;
                }
            if (Autodesk.Revit.UI.TaskDialogResult.CommandLink2 == dDlgRes)
                {
                return TaskDialogButtons.kOption2;
                }
            if (Autodesk.Revit.UI.TaskDialogResult.CommandLink3 == dDlgRes)
                {
                return TaskDialogButtons.kOption3;
                }
            if (Autodesk.Revit.UI.TaskDialogResult.CommandLink4 == dDlgRes)
                {
                return TaskDialogButtons.kOption4;
                }

            if (Autodesk.Revit.UI.TaskDialogResult.Ok == dDlgRes)
                {
                return TaskDialogButtons.kOk;
                }
            else if (Autodesk.Revit.UI.TaskDialogResult.Cancel == dDlgRes)
                {
                return TaskDialogButtons.kCancel;
                }
            else if (Autodesk.Revit.UI.TaskDialogResult.No == dDlgRes)
                {
                return TaskDialogButtons.kNo;
                }
            else if (Autodesk.Revit.UI.TaskDialogResult.Yes == dDlgRes)
                {
                return TaskDialogButtons.kYes;
                }
            else if (Autodesk.Revit.UI.TaskDialogResult.Retry == dDlgRes)
                {
                return TaskDialogButtons.kRetry;
                }
            else if (Autodesk.Revit.UI.TaskDialogResult.Close == dDlgRes)
                {
                return TaskDialogButtons.kClose;
                }

            // Reached for any result not matched above, so callers should treat kNone as "no
            // recognised choice".
            return TaskDialogButtons.kNone;
            }




        /// <summary>
        /// The reverse of convertDlgRes2TaskDlgRes, used to set a dialog's default button. The
        /// options go to command links, the common buttons map one to one, and anything else gives
        /// TaskDialogResult.None.
        /// </summary>
        public virtual Autodesk.Revit.UI.TaskDialogResult convertTaskDlgRes2DlgRes(TaskDialogButtons taskRes)
            {
            if (TaskDialogButtons.kOption1 == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink1;
                }
            if (TaskDialogButtons.kOption2 == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink2;
                }
            if (TaskDialogButtons.kOption3 == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink3;
                }
            if (TaskDialogButtons.kOption4 == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink4;
                }

            if (TaskDialogButtons.kOk == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.Ok;
                }
            else if (TaskDialogButtons.kYes == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.Yes;
                }
            else if (TaskDialogButtons.kNo == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.No;
                }
            else if (TaskDialogButtons.kRetry == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.Retry;
                }
            else if (TaskDialogButtons.kClose == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.Close;
                }
            else if (TaskDialogButtons.kCancel == taskRes)
                {
                return Autodesk.Revit.UI.TaskDialogResult.Cancel;
                }

            return Autodesk.Revit.UI.TaskDialogResult.None;
            }

        /// <summary>
        /// Looks the name up in the base-UI module's resources. Returns null when that module has
        /// no resource manager; otherwise it returns whatever getString gives.
        /// </summary>
        public override string getCommonString(String strName)
            {
            RrxResourceManager rsm = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (null == rsm)
                {
                return null;
                }
            return rsm.getString(strName);
            }




        /// <summary>
        /// Returns the shared length validator, creating it on first call. It accepts a closed
        /// range of ±1.0e6 divided by the length scale in effect at that moment. Later calls return
        /// the cached object, so its bounds do not follow later scale changes.
        /// </summary>
        public virtual RrxDataValidation getStdLengthValidator()
            {
            if (null == mpValidatorLength)
                {
                RrxErrorProviderBase erp = new RrxErrorProvider();
                // Example: with getScaleLength returning 1000, the bounds are -1000 and 1000, and
                // both ends are included.
                mpValidatorLength = new RrxDataValidationFloatRange(
                                                                    (-1.0e6 / RrxContext.currentContext().units().getScaleLength()),
                                                                    (1.0e6 / RrxContext.currentContext().units().getScaleLength()),
                                                                    ValidationRangeType.kLeftClosedRightClosed,
                                                                    true,
                                                                    Units.kLength);
                if (null == erp)
                    {
                    return null;
                    }
                else if (null == mpValidatorLength)
                    {
                    return null;
                    }
                else
                    {
                    // The error provider is attached only when the validator is first created, so
                    // every later caller shares the same provider.
                    mpValidatorLength.ErrorProvider = erp;
                    }
                }

            return mpValidatorLength;
            }




        /// <summary>
        /// Works like getStdLengthValidator, except that the ±1.0e6 bounds are divided by the area
        /// scale read on the first call.
        /// </summary>
        public virtual RrxDataValidation getStdAreaValidator()
            {
            if (null == mpValidatorArea)
                {
                RrxErrorProviderBase erp = new RrxErrorProvider();
                mpValidatorArea = new RrxDataValidationFloatRange(
                                                                (-1.0e6 / RrxContext.currentContext().units().getScaleArea()),
                                                                (1.0e6 / RrxContext.currentContext().units().getScaleArea()),
                                                                ValidationRangeType.kLeftClosedRightClosed,
                                                                true,
                                                                Units.kArea);
                if (null == erp)
                    {
                    return null;
                    }
                else if (null == mpValidatorArea)
                    {
                    return null;
                    }
                else
                    {
                    mpValidatorArea.ErrorProvider = erp;
                    }
                }

            return mpValidatorArea;
            }




        /// <summary>
        /// Works like getStdLengthValidator, except that the ±1.0e6 bounds are divided by the
        /// volume scale read on the first call.
        /// </summary>
        public virtual RrxDataValidation getStdVolumeValidator()
            {
            if (null == mpValidatorVolume)
                {
                RrxErrorProviderBase erp = new RrxErrorProvider();
                mpValidatorVolume = new RrxDataValidationFloatRange(
                                                                    (-1.0e6 / RrxContext.currentContext().units().getScaleVolume()),
                                                                    (1.0e6 / RrxContext.currentContext().units().getScaleVolume()),
                                                                    ValidationRangeType.kLeftClosedRightClosed,
                                                                    true,
                                                                    Units.kVolume);
                if (null == erp)
                    {
                    return null;
                    }
                else if (null == mpValidatorVolume)
                    {
                    return null;
                    }
                else
                   {
                    mpValidatorVolume.ErrorProvider = erp;
                    }
                }

            return mpValidatorVolume;
            }

        /// <summary>
        /// Appends the cultures the current project can show to the caller's list and returns kOk,
        /// or kInvalidInput for a null list. The list is not cleared first, so calling twice with
        /// the same list adds every entry twice.
        /// </summary>
        public ResultStatus getAvailableUiCultures(List<Culture> availableCultures)
            {
            if (null == availableCultures)
                {
                return ResultStatus.kInvalidInput;
                }
            FileInfo fi;
            string fileName = "UnKnOwN.PrOjEcT.dll";
            // Only the RoomBook project changes the file name, so other projects probe for the
            // initial name.
            Projects currentProject = RrxResourceManagerProvider.getCurrentProject();
            if(Projects.kRoomBook == currentProject)
            {
                fileName = "RoomBookInternational.resources.dll";
            }
            // The neutral culture is always added first, even when no culture folder exists.
            availableCultures.Add(Culture.kNeutral);
            string path = RrxUtilDb.getRevitExtendedApplicationPath();
            // Nothing is inserted between the application path and the folder name, so the path
            // must already end with a separator for the probe to find the file.
            fi = new FileInfo(path + "de-de" + "/" + fileName);
            if (null != fi && fi.Exists)
                {
                // A culture is offered only if its folder holds the project's resource assembly.
                // The list keeps the order of the checks: German, Russian, Polish, Brazilian
                // Portuguese, French.
                availableCultures.Add(Culture.kGerman);
                }
            fi = new FileInfo(path + "ru-ru" + "/" + fileName);
            if (null != fi && fi.Exists)
                {
                availableCultures.Add(Culture.kRussian);
                }
            fi = new FileInfo(path + "pl-pl" + "/" + fileName);
            if (null != fi && fi.Exists)
                {
                availableCultures.Add(Culture.kPolish);
                }
            fi = new FileInfo(path + "pt-br" + "/" + fileName);
            if (null != fi && fi.Exists)
                {
                availableCultures.Add(Culture.kBrazil);
                }
            fi = new FileInfo(path + "fr-fr" + "/" + fileName);
            if (null != fi && fi.Exists)
                {
                availableCultures.Add(Culture.kFrench);
                }
            // Missing resource files do not cause an error; they only leave those cultures out of
            // the list.
            return ResultStatus.kOk;
            }
        }
    }
