/*
 * A Revit add-in's UI manager, used as a process-wide singleton, with several jobs. It reacts to
 * idling and document-changed events by checking whether the base project resources exist and
 * enabling or disabling a purge ribbon command to match. It wraps Revit's TaskDialog in several
 * shapes and maps the pressed button between Revit's TaskDialogResult and the add-in's
 * TaskDialogButtons enum in both directions. It forwards progress updates to a
 * BrxUiProgressTaskDialog held in mpDialogProgress, gated by mbUpdateProgressFromUIOnly. It
 * formats numbers with units, builds static range validators on first use, and lists UI cultures
 * by probing satellite assemblies on disk. The static singleton and the static validators are
 * shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;

using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

using Units = Jalranix.BrxEnums.Units;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Implements BrxIEvents so the event dispatcher can call onEvent and identify the handler
    /// through getEventHandlerId; BrxUiManagerBase supplies the dialog and progress state used
    /// below.
    /// </summary>
    public class BrxUiManager : BrxUiManagerBase, BrxIEvents
    {
        /// <summary>
        /// Set once in the constructor to a fresh Guid, so two instances never report the same
        /// handler id.
        /// </summary>
        protected System.Guid mId;

        public BrxUiManager() 
        {
            System.Guid iId = System.Guid.NewGuid();

            mId = iId;
        }

        /// <summary>
        /// Called only from Dispose(true), before the base class disposes.
        /// </summary>
        private void releaseResources()
        {
        }

        /// <summary>
        /// Always returns ResultStatus.kOk, whatever the event or arguments; event types other than
        /// idling and document-changed fall through with no effect.
        /// </summary>
        public virtual ResultStatus onEvent(
            object obj, 
            EventArgs args, 
            EventType eventType)
        {
            // The as-cast gives null when obj is not a UIApplication; the idling branch then skips
            // its check, and the document-changed branch may recover an application from the
            // document.
            UIApplication externalApplicationData = obj as UIApplication;
            BrxDocumentMap pDataArray = BrxCacheManager.instance().DocumentDataArray;

            switch (eventType)
            {
                case EventType.kIdling:
                    // Defaults to true so that when no document map is cached yet, the ribbon
                    // check still runs on each idling event.
                    bool bHasDocumentChanged = true;

                    if(pDataArray != null)
                        bHasDocumentChanged = pDataArray.hasDocumentChanged();

                    // Called only for its side effect of enabling or disabling the purge ribbon
                    // item; the returned flag is dropped.
                    if(externalApplicationData != null && bHasDocumentChanged)
                            isCommandPurgeBPQ2014Available(externalApplicationData);

                    break;
                // Reacts only when the document map reports that the last operation was an undo;
                // other document changes are ignored here.
                case EventType.kDocumentChanged:
                    {
                        // The as-cast gives null for other argument types, which leaves document,
                        // uIDocument and the application chain unset and keeps the undo branch
                        // from running.
                        DocumentChangedEventArgs documentChangedEventArgs = args as DocumentChangedEventArgs;
                        Document document = null;
                        UIDocument uIDocument = null;
                        if (documentChangedEventArgs != null)
                        {
                            document = documentChangedEventArgs.GetDocument();
                        }
                        if (document != null)
                        {
                            // Wraps the changed document only to reach its UIApplication, which
                            // replaces any application passed in through obj.
                            uIDocument = new UIDocument(document);
                        }
                        if (uIDocument != null)
                        {
                            externalApplicationData = uIDocument.Application;
                        }
                        // All three conditions are needed: a cached document map, an undo as the
                        // last operation, and real DocumentChangedEventArgs.
                        if (pDataArray != null && pDataArray.IsLastOperationUndo && documentChangedEventArgs != null)
                        {
                            // Runs before the recheck, so the ribbon state is worked out after the
                            // resource manager has handled the undo.
                            BrxProjectResourceManager.instance().onUndoOperation();
                            // If no document could be read, externalApplicationData may still be
                            // the one from obj or null; isCommandPurgeBPQ2014Available returns
                            // false at once on null.
                            this.isCommandPurgeBPQ2014Available(externalApplicationData);
                            
                        }
                        
                    }
                    break;
                default:
                    break;
            }
            return  ResultStatus.kOk;
        }

        public virtual System.Guid getEventHandlerId() 
        {
            return mId;
        }

        /// <summary>
        /// Creates the manager on first call and registers it with the base class through
        /// setInstanceBase; later calls return the same stored instance and do not register again.
        /// </summary>
        public static BrxUiManager instance() 
        {
            if (mpManager == null)
            {
                mpManager = new BrxUiManager();

                if (mpManager != null)
                {
                    BrxUiManagerBase.setInstanceBase(mpManager);
                }
            }
            return mpManager;
        }

        /// <summary>
        /// Returns -1 when there is no progress dialog or when mpDialogProgress is not a
        /// BrxUiProgressTaskDialog, so callers must treat -1 as "no position".
        /// </summary>
        public int getProgressDialogPosition() 
        {
            BrxUiProgressTaskDialog mpProgressDialog = mpDialogProgress as BrxUiProgressTaskDialog;

            if (mpProgressDialog != null)
                return mpProgressDialog.getPosition();
            else
                return -1;
        }

        /// <summary>
        /// Same -1 sentinel as getProgressDialogPosition when no BrxUiProgressTaskDialog is active.
        /// </summary>
        public int getProgressDialogMaxValue() 
        {
            BrxUiProgressTaskDialog mpProgressDialog = mpDialogProgress as BrxUiProgressTaskDialog;

            if (mpProgressDialog != null)
                return mpProgressDialog.getMaxValue();
            else
                return -1;
        }

        /// <summary>
        /// Advances the progress dialog by one step and returns false when there is no dialog or
        /// the call is filtered out.
        /// </summary>
        public bool ProgressDialogPerfomStep(bool fromUi)
        {
            BrxUiProgressTaskDialog mpProgressDialog = mpDialogProgress as BrxUiProgressTaskDialog;
            if (mpProgressDialog != null)
            {
                // The condition passes when UI-only mode is off, or when it is on and fromUi is
                // true. For example, with mbUpdateProgressFromUIOnly true and fromUi false, the
                // call returns false and does not step.
                if (!(mbUpdateProgressFromUIOnly && fromUi || !mbUpdateProgressFromUIOnly))
                    return false;

                return mpProgressDialog.performStep();
            }
            else
                return false;
        }

        /// <summary>
        /// Pushes new title, message, range and position to the progress dialog, using the same
        /// fromUi gate as ProgressDialogPerfomStep; returns false when there is no dialog or the
        /// call is filtered out.
        /// </summary>
        public bool UpdateProgressDialog(
            bool fromUi,
            string title,
            string msg,
            int minVal,
            int maxVal,
            int position) 
            {
                BrxUiProgressTaskDialog mpProgressDialog = mpDialogProgress as BrxUiProgressTaskDialog;
                if (mpProgressDialog != null)
                {
                    if (!(mbUpdateProgressFromUIOnly && fromUi || !mbUpdateProgressFromUIOnly))
                        return false;

                    return mpProgressDialog.refreshData(title, msg, minVal, maxVal, position);
                }
                else
                    return false;
            }

        /// <summary>
        /// Passes a null title, so how the title is handled is left to refreshData.
        /// </summary>
        public bool UpdateProgressDialog(
           bool fromUi,
           string msg,
           int minVal,
           int maxVal,
           int position) 
        {
            return UpdateProgressDialog(fromUi, null, msg, minVal, maxVal, position);
        }

        /// <summary>
        /// Formats a value without scaling: null gives an empty string, and a string is returned
        /// unchanged. A double or int goes through the unit converter, so an int 5 is formatted as
        /// 5.0 in the given format. Any other type is formatted as 0.0.
        /// </summary>
        public string convertObjectToStringNoScaling(object value, Units format) 
        {
            string result = null;

            if (value == null)
                return "";

            Type type = value.GetType();
            double dDoubleVal = 0.0;

            // Starts as an empty string because it is passed by ref to the converter below, which
            // fills it in.
            result = "";

            if (typeof(string) == type)
            {
                result = (string)value;
                return result;
            }
            else if (typeof(double) == type)
            {
                dDoubleVal = (double)value;
            }
            else if (typeof(int) == type)
            {
                int iIntVal = (int)value;

                dDoubleVal = iIntVal;
            }

            // The converter's own return value is not checked; result keeps whatever the converter
            // wrote, or stays empty if it wrote nothing.
            BrxUtilDb.unitConverter.toString(format, dDoubleVal, ref result);
            return result;
        }

        /// <summary>
        /// Shows a modal Revit TaskDialog with an instruction, content text and the caller's
        /// buttons, and returns the pressed button as TaskDialogButtons.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_InstructionContent(
            System.Windows.Forms.Form parentWnd,
            string sTitle,
            string sMainInstruction,
            string sContentText,
            TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog pDialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            pDialog.MainContent = sContentText;
            pDialog.MainInstruction = sMainInstruction;
            // The direct cast reuses TaskDialogButtons' numeric value as Revit's
            // TaskDialogCommonButtons flags, so the values of the two enums must line up bit for
            // bit.
            pDialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            pDialog.AllowCancellation = true;
            // With TitleAutoPrefix off, sTitle is shown exactly as given.
            pDialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dlgResult = pDialog.Show();

            return convertDlgRes2TaskDlgRes(dlgResult);
        }

        /// <summary>
        /// Same as showTaskDialog_InstructionContent, with sDetailsText placed in the dialog's
        /// expandable section.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_InstructionContentDetails(
            System.Windows.Forms.Form parentWnd,
            string sTitle,
            string sMainInstruction,
            string sContentText,
            string sDetailsText, 
            TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog pDialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            pDialog.MainContent = sContentText;
            pDialog.MainInstruction = sMainInstruction;
            pDialog.ExpandedContent = sDetailsText;
            pDialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            pDialog.AllowCancellation = true;
            pDialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dlgResult = pDialog.Show();

            return convertDlgRes2TaskDlgRes(dlgResult);
        }

        /// <summary>
        /// Uses fixed buttons: only Close with a warning icon, whatever buttons the caller might
        /// expect. The result is normally kClose, or kCancel if the dialog is cancelled.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_Error(
            System.Windows.Forms.Form parentWnd, 
            string sTitle, 
            string sMainInstruction, 
            string sContentText)
        {
            Autodesk.Revit.UI.TaskDialog pDialog = new Autodesk.Revit.UI.TaskDialog(sTitle);

            pDialog.MainInstruction = sMainInstruction;
            pDialog.MainContent = sContentText;

            pDialog.MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconWarning;
            pDialog.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Close;
            pDialog.AllowCancellation = true;
            pDialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dlgResult = pDialog.Show();

            return convertDlgRes2TaskDlgRes(dlgResult);
        }

        /// <summary>
        /// The simplest wrapper: title, instruction and caller-chosen common buttons, with no
        /// content text.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_Instruction(
            System.Windows.Forms.Form parentWnd, 
            string sTitle, 
            string sMainInstruction, 
            TaskDialogButtons dButtons)
        {
            Autodesk.Revit.UI.TaskDialog pDialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            pDialog.MainInstruction = sMainInstruction;
            pDialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            pDialog.AllowCancellation = true;
            pDialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dlgResult = pDialog.Show();

            return convertDlgRes2TaskDlgRes(dlgResult);
        }

        /// <summary>
        /// Adds up to four command links next to the common buttons. A link is added only if its
        /// label is non-empty, and its second-line text is used only if that is non-empty too.
        /// Choosing link N returns kOptionN.
        /// </summary>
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
            Autodesk.Revit.UI.TaskDialog pDialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            pDialog.MainInstruction = sMainInstruction;
            pDialog.MainContent = sContentText;

            pDialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            pDialog.AllowCancellation = true;
            pDialog.TitleAutoPrefix = false;

            if (!string.IsNullOrEmpty(sOption1Text))
            {
                if (!string.IsNullOrEmpty(sOption1ContentText))
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, sOption1Text, sOption1ContentText);
                }
                else
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, sOption1Text);
                }
            }
            if (!string.IsNullOrEmpty(sOption2Text))
            {
                if (!string.IsNullOrEmpty(sOption2ContentText))
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, sOption2Text, sOption2ContentText);
                }
                else
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, sOption2Text);
                }
            }
            if (!string.IsNullOrEmpty(sOption3Text))
            {
                if (!string.IsNullOrEmpty(sOption3ContentText))
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink3, sOption3Text, sOption3ContentText);
                }
                else
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink3, sOption3Text);
                }
            }
            if (!string.IsNullOrEmpty(sOption4Text))
            {
                if (!string.IsNullOrEmpty(sOption4ContentText))
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink4, sOption4Text, sOption4ContentText);
                }
                else
                {
                    pDialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink4, sOption4Text);
                }
            }

            // The default is mapped through convertTaskDlgRes2DlgRes. For example, kOption2
            // becomes CommandLink2, while a value with no mapping becomes TaskDialogResult.None.
            pDialog.DefaultButton = convertTaskDlgRes2DlgRes(defaultOption);
            Autodesk.Revit.UI.TaskDialogResult dlgResult = pDialog.Show();

            return convertDlgRes2TaskDlgRes(dlgResult);
        }

        /// <summary>
        /// Passes null for every link description, so each non-empty option is added with its label
        /// only.
        /// </summary>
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
            return showTaskDialog_OptionsCommandLinks(
                parentWnd,
                sTitle,
                sMainInstruction,
                sContentText,
                defaultOption,
                sOption1Text, null,
                sOption2Text, null,
                sOption3Text, null,
                sOption4Text, null,
                dButtons);
        }

        /// <summary>
        /// Builds the same dialog as showTaskDialog_Instruction: title, instruction and buttons
        /// only. The range and unit arguments do not change what is displayed.
        /// </summary>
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
            Autodesk.Revit.UI.TaskDialog pDialog = new Autodesk.Revit.UI.TaskDialog(sTitle);
            pDialog.MainInstruction = sMainInstruction;
            pDialog.CommonButtons = (Autodesk.Revit.UI.TaskDialogCommonButtons)dButtons;
            pDialog.AllowCancellation = true;
            pDialog.TitleAutoPrefix = false;
            Autodesk.Revit.UI.TaskDialogResult dlgResult = pDialog.Show();

            return convertDlgRes2TaskDlgRes(dlgResult);
        }

        /// <summary>
        /// Forwards directly to showTaskDialog_Instruction.
        /// </summary>
        public override TaskDialogButtons showTaskDialog_Validate(
            System.Windows.Forms.Form parentWnd, string sTitle,
            string sMainInstruction,
            TaskDialogButtons dButtons)
        {
            return showTaskDialog_Instruction(parentWnd, sTitle, sMainInstruction, dButtons);
        }

        /// <summary>
        /// Maps the ten handled Revit results one to one. Any other result, such as
        /// TaskDialogResult.None, gives kInvalid, so callers should check for kInvalid.
        /// </summary>
        public virtual TaskDialogButtons convertDlgRes2TaskDlgRes(Autodesk.Revit.UI.TaskDialogResult dDlgRes)
        {
            if (Autodesk.Revit.UI.TaskDialogResult.CommandLink1 == dDlgRes)
            {
                return TaskDialogButtons.kOption1;
            }
            else if (Autodesk.Revit.UI.TaskDialogResult.CommandLink2 == dDlgRes)
            {
                return TaskDialogButtons.kOption2;
            }
            else if (Autodesk.Revit.UI.TaskDialogResult.CommandLink3 == dDlgRes)
            {
                return TaskDialogButtons.kOption3;
            }
            else if (Autodesk.Revit.UI.TaskDialogResult.CommandLink4 == dDlgRes)
            {
                return TaskDialogButtons.kOption4;
            }
            else if (Autodesk.Revit.UI.TaskDialogResult.Ok == dDlgRes)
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
            return TaskDialogButtons.kInvalid;
        }

        /// <summary>
        /// Inverse of convertDlgRes2TaskDlgRes for the same ten values, so those round-trip
        /// unchanged; anything else, including kInvalid, maps to TaskDialogResult.None.
        /// </summary>
        public virtual Autodesk.Revit.UI.TaskDialogResult convertTaskDlgRes2DlgRes(TaskDialogButtons taskRes)
        {
            if (TaskDialogButtons.kOption1 == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink1;
            }
            else if (TaskDialogButtons.kOption2 == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink2;
            }
            else if (TaskDialogButtons.kOption3 == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink3;
            }
            else if (TaskDialogButtons.kOption4 == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.CommandLink4;
            }
            else if (TaskDialogButtons.kOk == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.Ok;
            }
            else if (TaskDialogButtons.kCancel == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.Cancel;
            }
            else if (TaskDialogButtons.kNo == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.No;
            }
            else if (TaskDialogButtons.kYes == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.Yes;
            }
            else if (TaskDialogButtons.kRetry == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.Retry;
            }
            else if (TaskDialogButtons.kClose == taskRes)
            {
                return Autodesk.Revit.UI.TaskDialogResult.Close;
            }
            return Autodesk.Revit.UI.TaskDialogResult.None;
        }
        /// <summary>
        /// Looks strStrName up in the base module's resource manager and returns null if no manager
        /// is registered for Modules.kBrxBase.
        /// </summary>
        public override System.String getCommonString(
            System.String strName)
        {
            BrxResourceManager pResManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (pResManager == null)
                return null;

            return pResManager.getString(strName);
        }

        /// <summary>
        /// Builds on first call and then returns the shared static length validator. It accepts
        /// values in (-1000000, 1000000], open on the left and closed on the right, after unit
        /// conversion for Units.kLength.
        /// </summary>
        public virtual BrxDataValidation getStdLengthValidator()
        {
            if (mpValidatorLength == null)
            {
                BrxErrorProvider pErrorProvider = new BrxErrorProvider();

                mpValidatorLength = new BrxDataValidationFloatRange {
                    RangeMin = -1000000.0, RangeMax = 1000000.0,
                    RangeType = ValidationRangeType.kLeftOpenedRightClosed,
                    UseUnitConversion = true, Unit = Units.kLength };
                if (pErrorProvider == null)
                    return null;

                if (mpValidatorLength == null)
                    return null;

                // Links validator and error provider in both directions, so each can reach the
                // other during validation.
                pErrorProvider.Validator = mpValidatorLength;
                mpValidatorLength.ErrorProvider = pErrorProvider;
            }

            return mpValidatorLength;
        }

        // BrxUiManager::getStdAreaValidator 
        public virtual BrxDataValidation getStdAreaValidator()
        {
            // Same lazy static pattern and range as getStdLengthValidator, but converts using
            // Units.kArea.
            if (mpValidatorArea == null)
            {
                BrxErrorProvider mpErrorProvider = new BrxErrorProvider();

                mpValidatorArea = new BrxDataValidationFloatRange {
                    RangeMin = -1000000.0, RangeMax = 1000000.0,
                    RangeType = ValidationRangeType.kLeftOpenedRightClosed,
                    UseUnitConversion = true, Unit = Units.kArea };

                if (mpErrorProvider == null)
                    return null;

                if (mpValidatorArea == null)
                    return null;

                mpValidatorArea.ErrorProvider = mpErrorProvider;
                mpErrorProvider.Validator = mpValidatorArea;
            }

            return mpValidatorArea;
        }

        // BrxUiManager::getStdVolumeValidator 
        public virtual BrxDataValidation getStdVolumeValidator()
        {
            // Same lazy static pattern and range as getStdLengthValidator, but converts using
            // Units.kVolume.
            if (mpValidatorVolume == null)
            {
                BrxErrorProvider pErrorProvider = new BrxErrorProvider();

                mpValidatorVolume = new BrxDataValidationFloatRange {
                    RangeMin = -1000000.0, RangeMax = 1000000.0,
                    RangeType = ValidationRangeType.kLeftOpenedRightClosed,
                    UseUnitConversion = true, Unit = Units.kVolume };

                if (pErrorProvider == null)
                    return null;

                if (mpValidatorVolume == null)
                    return null;

                mpValidatorVolume.ErrorProvider = pErrorProvider;
                pErrorProvider.Validator = mpValidatorVolume;
            }

            return mpValidatorVolume;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. Culture.kNeutral is always added
        /// first, followed by each culture whose BrxCommon.resources.dll satellite assembly exists.
        /// Returns kNullReference only when the list is null.
        /// </summary>
        public ResultStatus getAvailableUiCultures(
            List<Culture> availableCultures)
        {
            if (availableCultures == null)
                return ResultStatus.kNullReference;

            availableCultures.Add(Culture.kNeutral);

            // Paths are built by plain concatenation, so appPath must already end with a directory
            // separator. For example, appPath followed by "de-de/BrxCommon.resources.dll" is
            // checked for German.
            String appPath = BrxUtilDb.getRevitExtendedApplicationPath();
            String testPath = null;

            System.IO.FileInfo fileinfo = null;
            testPath = appPath + "de-de" + @"/" + "BrxCommon.resources.dll";

            fileinfo = new System.IO.FileInfo(testPath);

            // A missing file just skips that culture. The order of the checks below fixes the
            // order of the list: German, Russian, Polish, Brazilian Portuguese, French.
            if (fileinfo != null && fileinfo.Exists)
            {
                availableCultures.Add(Culture.kGerman);
            }
            testPath = appPath + "ru-ru" + @"/" + "BrxCommon.resources.dll";

            fileinfo = new System.IO.FileInfo(testPath);

            if (fileinfo != null && fileinfo.Exists)
            {
                availableCultures.Add(Culture.kRussian);
            }
            testPath = appPath + "pl-pl" + @"/" + "BrxCommon.resources.dll";

            fileinfo = new System.IO.FileInfo(testPath);

            if (fileinfo != null && fileinfo.Exists)
            {
                availableCultures.Add(Culture.kPolish);
            }
            testPath = appPath + "pt-br" + @"/" + "BrxCommon.resources.dll";

            fileinfo = new System.IO.FileInfo(testPath);

            if (fileinfo != null && fileinfo.Exists)
            {
                availableCultures.Add(Culture.kBrazil);
            }
            testPath = appPath + "fr-fr" + @"/" + "BrxCommon.resources.dll";

            fileinfo = new System.IO.FileInfo(testPath);

            if (fileinfo != null && fileinfo.Exists)
            {
                availableCultures.Add(Culture.kFrench);
            }

            return ResultStatus.kOk;
        }

        // BrxUiManager::isCommandPurgeBPQ2014Available 

        public bool isCommandPurgeBPQ2014Available(
            UIApplication applicationData)
        {
            // Works out whether the base project resources report an error, enables the purge
            // ribbon command only in that case, and returns the same flag. It also puts back the
            // shared parameters file path if the check changed it.
            String spath = "";
            String sBeforeParamPath = "";
            String sAfterParamPath = "";

            if (applicationData == null)
                return false;

            // Everything below runs inside a BrxContext for applicationData, which the using block
            // disposes on every return path.
            using (BrxContext ctx = new BrxContext(applicationData))
            {
                // The project culture is set to neutral before the project resource manager for
                // the common assembly is requested, so that lookup uses the neutral culture.
                BrxResourceManagerProvider.setProjectCulture(Culture.kNeutral);

                BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project,
                    BrxUtil.getCommonAssembly());

                //cache current parameter path
                sBeforeParamPath = BrxContext.currentContext().application().
                                            SharedParametersFilename;

                BrxProjectResourceManager.instance().init();
                ResultStatus eRes = BrxProjectResourceManager.instance().areProjectResourceCreated(Modules.kBrxBase);
                
                // True only for kError; kOk and any other status leave the purge command disabled.
                bool bShow = eRes == ResultStatus.kError ? true : false;
                // Done before the path check, so the ribbon is updated even when one of the early
                // returns below is taken.
                enableCommandPurgeBPQ2014(bShow);

                //for safety ..check if parameter file has invelidaly changed..and reset as possible
                sAfterParamPath = BrxContext.currentContext().application().
                                            SharedParametersFilename;

                // The path is put back only when both the before and after paths are non-empty and
                // BrxUtilDb.compare finds them different. For example, if "a.txt" became "b.txt"
                // it is set back to "a.txt"; if the path went from empty to "b.txt", it is left as
                // "b.txt".
                if (string.IsNullOrEmpty(sBeforeParamPath))
                    return bShow;

                if (string.IsNullOrEmpty(sAfterParamPath))
                    return bShow;

                if (BrxUtilDb.compare(sBeforeParamPath, sAfterParamPath) == CompareStatus.kEquals)
                    return bShow;

                //reset/or set what was there before
                BrxContext.currentContext().application().
                    SharedParametersFilename = sBeforeParamPath;
                // Returns the same flag on every branch once applicationData is non-null; the
                // restore step never changes the result.
                return bShow;
            }
        }

        // BrxUiManager::enableCommandPurgeBPQ2014 
        public void enableCommandPurgeBPQ2014(
            bool bEnableCommandRibbonItem)
        {
            // Finds the ribbon item registered for the purge command class and sets its Enabled
            // state; does nothing if the item is not found.
            BrxUiRibbonUtils pUtils = null;
            RibbonItem pFoundItem = null;

            using (pUtils = new BrxUiRibbonUtils())
            {
                pFoundItem = null;
                // init must run before getRibbonItemByName; the utility object is disposed by the
                // using block on both paths.
                pUtils.init();
                pUtils.getRibbonItemByName("Jalranix.BrxApplication.BrxPurgeBPQ2014Cmd", ref pFoundItem);

                if (pFoundItem == null)
                    return;

                pFoundItem.Enabled = bEnableCommandRibbonItem;
            }
        }

        // BrxUiManager::Dispose 
        protected override void Dispose(bool dispose)
        {
            // With dispose true, releaseResources runs first and base.Dispose(true) still runs in
            // the finally block even if it throws; with false, only the base class is disposed.
            if (dispose)
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(dispose);
                }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Singleton instance, set only by instance() on its first call.
        /// </summary>
        private static BrxUiManager mpManager = null;

        /// <summary>
        /// Shared by all instances and created lazily by the matching getStd*Validator method; once
        /// set, they are never rebuilt.
        /// </summary>
        private static BrxDataValidation mpValidatorLength = null;
        private static BrxDataValidation mpValidatorArea = null;
        private static BrxDataValidation mpValidatorVolume = null;
    }
}
