using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Jalranix.RrxUtils
{
	/// <summary>
	/// Failure preprocessor for one Revit transaction; it only acts when the add-in's warnings
	/// switch is off, otherwise every failure goes to Revit's normal handling.
	/// </summary>
	public class RrxWarningSuppresser : IFailuresPreprocessor
    {
        
        /// <summary>
        /// This is the method that will be called by Revit's failures processing system used on the commands.
        /// </summary>
        /// <param name="a">FailuresAccessor cached by Revit.</param>
        /// <returns>FailureProcessingResult with the processing outcome.</returns>
        public virtual FailureProcessingResult PreprocessFailures(FailuresAccessor a)
        {
            if (!Jalranix.RrxApplication.RrxExternalCommand.isWarningsDisabled())
            {
                return FailureProcessingResult.Continue;
            }
            IList<FailureMessageAccessor> failures = a.GetFailureMessages();
            foreach (FailureMessageAccessor i in failures)
            {
                FailureDefinitionId fid = i.GetFailureDefinitionId();
                FailureSeverity severity = i.GetSeverity();
                if (severity == FailureSeverity.Warning)
                {
                    // Deleted warnings never reach the user, so no dialog appears for them.
                    a.DeleteWarning(i);
                }
                else if (severity == FailureSeverity.Error)
                {
                    // resolve and suppress the failure. Only catch the first error seen and bail (break) out of this FailuresPreProcessor method
                    // Doing more than one error results in entering this method multiple times.
                    // The last call will return Continue and Revit still causes a message about an error with no method for the code to confirm its been handled
                    // A Modal popup appearing to a user will interrupt/stop pyRevit from continuing. This is what we are trying to get around
                    a.ResolveFailure(i);
                    // Returning here leaves any later failures in this batch untouched; committing
                    // again re-enters this method, so each pass resolves at most one error.
                    return FailureProcessingResult.ProceedWithCommit;
                }
            }
            // Reached when only warnings, or nothing, were found; Continue lets the commit go on
            // without a dialog.
            return FailureProcessingResult.Continue;
        }
        public static Jalranix.RrxEnums.ResultStatus supressWarnings(Transaction t)
        {
            // suppress all warning and error dialogs
            FailureHandlingOptions fho; 
            Jalranix.RrxEnums.ResultStatus status = Jalranix.RrxEnums.ResultStatus.kOk;
            try
            {
                fho = t.GetFailureHandlingOptions();
                fho.SetFailuresPreprocessor(new RrxWarningSuppresser());
                // Failure messages are cleared if the transaction rolls back, so none are kept for
                // display later.
                fho.SetClearAfterRollback(true);
                t.SetFailureHandlingOptions(fho);
            }
            catch (Exception)
            {
                // Setting the handling options failed, so this transaction keeps Revit's default
                // failure dialogs.
                status = Jalranix.RrxEnums.ResultStatus.kCommittFailed;
            }
            return status;
        }
    }
}
