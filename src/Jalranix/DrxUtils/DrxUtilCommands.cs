/*
 * Commits the active command's running transaction and opens a new one with the given name on the
 * current context's document, then hands the new one to the command so later steps run inside it.
 * Both transactions get DrxWarningSuppresser as failure preprocessor, the old one before its
 * commit and the new one after its start.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// DrxUtil's member that works through the active command (kept apart
    /// from the plain helpers in DrxUtil.cs, which the data classes need on their own).
    /// </summary>
    public partial class DrxUtil
    {
        /// <summary>
        /// Returns kOk when the switch succeeds, kError when the commit fails or throws, and
        /// kTransactionAborted when the new transaction does not start.
        /// </summary>
        public static ResultStatus transactionComitAndNew( string name )
            {
                DrxExternalCommand command = DrxExternalCommand.getActiveCommand();
                ResultStatus status = ResultStatus.kOk;
                Transaction oldTrans = null;
    
                Transaction newTrans = new Transaction( DrxContext.currentContext().document(), name );
                if ( null == newTrans )
                    return ResultStatus.kInvalidInput;
    
                try
                {
                    if ( null != command )
                        oldTrans = command.Transaction;
                    if ( ( null != oldTrans ) && ( true == oldTrans.HasStarted() ) )
                    {
                        // When nothing has changed, the old transaction stays open and stays with
                        // the command, the new one is never started, and kOk is returned.
                        if ( false == DrxContext.currentContext().document().IsModified )
                            return ResultStatus.kOk;
    
                        DrxWarningSuppresser.supressWarnings( oldTrans );
    
                        // A failed commit does not stop the method: it still opens the new
                        // transaction, and the result is kError.
                        TransactionStatus transStatus = oldTrans.Commit();
                        status = ( ( transStatus == TransactionStatus.Committed ) ? status : ResultStatus.kError );
                    }
                }
                catch ( Exception )
                {
                    status = ResultStatus.kError;
                }
    
                // Cleared before the start, so the command holds no transaction when starting
                // fails.
                if ( null != command )
                    command.Transaction = null;
    
    
                try
                {
                    TransactionStatus newTransStatus = newTrans.Start();
                    if ( newTransStatus != TransactionStatus.Started )
                    {
                        status = ResultStatus.kTransactionAborted;
                        return ResultStatus.kTransactionAborted;
                    }
    
                    DrxWarningSuppresser.supressWarnings( newTrans );
    
                    // Only a started transaction is handed to the command.
                    if ( null != command )
                        command.Transaction = newTrans;
                }
                catch ( Exception )
                {
                    status = ResultStatus.kError;
                }
    
                return status;
            }
    }
}
