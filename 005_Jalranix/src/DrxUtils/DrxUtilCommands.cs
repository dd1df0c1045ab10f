using System;
using Autodesk.Revit.DB;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// DrxUtil's members that work through the cache manager and the active command (kept apart
    /// from the plain helpers in DrxUtil.cs, which the data classes need on their own).
    /// </summary>
    public partial class DrxUtil
    {
        public static bool isElementEmbededCurtainWall( Element elem )
            {
                if ( null == elem )
                    return false;
                if ( null == elem.Category )
                    return false;
    
                if ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_Walls )
                    return false;
    
                WallType type = DrxElementId.getElement( elem.GetTypeId() ) as WallType;
                if ( ( null != type ) && ( type.Kind == WallKind.Curtain ) )
                {
                    Element hostElem = null;
                    if ( ResultStatus.kOk == DrxCacheManager.instance().isEmbeddedCurtainWall( elem, ref hostElem ) )
                        return true;
                }
                return false;
            }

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
                        if ( false == DrxContext.currentContext().document().IsModified )
                            return ResultStatus.kOk;
    
                        // Warning suppression is attached before Commit, so that failures raised
                        // during commit go through the suppresser.
                        DrxWarningSuppresser.supressWarnings( oldTrans );
    
                        TransactionStatus transStatus = oldTrans.Commit();
                        status = ( ( transStatus == TransactionStatus.Committed ) ? status : ResultStatus.kError );
                    }
                }
                catch ( Exception )
                {
                    status = ResultStatus.kError;
                }
    
                // The command is detached from the old transaction before Start. If Start fails, the
                // command is left with no transaction.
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
