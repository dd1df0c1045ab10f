/*
 * Revit helpers for transactions and family loading. When a global flag is set, a failures
 * preprocessor deletes warnings, then resolves the first error and forces a commit. A container
 * disposes the objects it has collected, in reverse order of addition. Family-load options decline
 * to reload a family that is already loaded. supressWarnings attaches the preprocessor to a
 * transaction's failure handling options, so the preprocessor only sees failures from that
 * transaction.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using System.Collections;
using System.Windows;
using Jalranix.BrxApplication;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB.Structure;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUtils
{
    public class BrxWarningSuppresser : IFailuresPreprocessor
    {
        public virtual FailureProcessingResult PreprocessFailures(FailuresAccessor a)
        {
 
            // When warnings are not disabled, every failure is passed on untouched to Revit's
            // normal handling.
            if (BrxExternalCommand.isWarningsDisabled() == false)
                return FailureProcessingResult.Continue;
 
            IList<FailureMessageAccessor> failures = a.GetFailureMessages();
 
            foreach (FailureMessageAccessor f in failures)
            {
                FailureDefinitionId failID = f.GetFailureDefinitionId();
                FailureSeverity fseverity = f.GetSeverity();
 
                if (fseverity == FailureSeverity.Warning)
                {
                    a.DeleteWarning(f);
                }
 
                // Warnings earlier in the list are already deleted by the time an error is
                // reached. The first error is resolved and the method returns at once, so any
                // messages after it are left unprocessed.
                if (fseverity == FailureSeverity.Error)
                {
                    a.ResolveFailure(f);
                    return FailureProcessingResult.ProceedWithCommit;
                }
            }
 
            return FailureProcessingResult.Continue;
        }
 
        public static ResultStatus supressWarnings(Transaction t)
        {
            ResultStatus res = ResultStatus.kOk;
            try
            {
                FailureHandlingOptions failOptions = t.GetFailureHandlingOptions();
                failOptions.SetFailuresPreprocessor(new BrxWarningSuppresser());
                // Warnings are cleared if the transaction is rolled back.
                failOptions.SetClearAfterRollback(true);
                t.SetFailureHandlingOptions(failOptions);
            }
            catch (Exception)
            {
                // An exception while setting the options is reported as kFail instead of being
                // thrown to the caller.
                res = ResultStatus.kFail;
            }
            return res;
        }
 
    }

    public class BrxObjectInstance : IDisposable
    {
        /// <summary>
        /// Null is never stored here, and only entries that implement IDisposable are disposed.
        /// </summary>
        protected readonly List<object> mInstances = new List<object>();

        public BrxObjectInstance(object instance)
        {
            if (instance != null)
            {
                mInstances.Add(instance);
            }
        }

        public BrxObjectInstance()
        {
        }

        private void DisposeInstances()
        {
            // Walks from the last index down to 0, so later additions are disposed first: with A,
            // B, C added, C goes, then B, then A. An empty list skips the loop.
            int index = mInstances.Count - 1;
            if (index >= 0)
            {
                do
                {
                    object obj = mInstances[index];
                    if (obj != null)
                    {
                        IDisposable disposable = obj as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    index += -1;
                }
                while (index >= 0);
            }
            // After clearing, a second Dispose finds nothing and disposes nothing twice.
            mInstances.Clear();
        }

        public void add(object obj)
        {
            if (obj != null)
            {
                mInstances.Add(obj);
            }
        }

        /// <summary>
        /// Contents are released only when disposing is true. With false nothing happens.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeInstances();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class BrxFamilyLoadOptions : IFamilyLoadOptions
    {
        public BrxFamilyLoadOptions()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool OnFamilyFound([MarshalAs(UnmanagedType.U1)] bool familyInUse, out bool overwriteParameterValues)
        {
            // Returning false keeps the family already in the document and does not reload it.
            // Existing parameter values are not overwritten.
            overwriteParameterValues = false;
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool OnSharedFamilyFound(Family sharedFamily, [MarshalAs(UnmanagedType.U1)] bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
        {
            // Shared families are refused in the same way.
            source = FamilySource.Family;
            overwriteParameterValues = false;
            return false;
        }


    }

}
