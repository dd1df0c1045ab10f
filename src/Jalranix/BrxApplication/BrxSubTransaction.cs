/*
 * Ties a Revit sub-transaction to the active BrxTransaction: start opens it on the parent's
 * document and adds this object to the parent's SubTransactionArray, and commit or rollBack end it
 * through close, which takes it off that list and clears both fields. Dispose rolls back one that
 * is still open.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// A sub-transaction inside the active BrxTransaction; an entry of its sub-transaction list
    /// (BrxTransaction.SubTransactionArray) while it runs.
    /// </summary>
    public class BrxSubTransaction :
        System.IDisposable
    {
        protected SubTransaction mSubTransaction = null;
        protected BrxTransaction mParent = null;

        public ResultStatus start()
        {
            mParent = BrxTransaction.getActiveTransaction();
            // Needs an active transaction with an open Revit transaction and a document; otherwise
            // kError and nothing is registered.
            if( mParent == null || mParent.Transaction == null || mParent.Document == null )
            {
                return ResultStatus.kError;
            }
            mSubTransaction = new SubTransaction( mParent.Document );
            if( mSubTransaction.Start() != TransactionStatus.Started )
            {
                mSubTransaction = null;
                return ResultStatus.kError;
            }
            mParent.SubTransactionArray.Add( this );
            return ResultStatus.kOk;
        }

        public ResultStatus commit()
        {
            // close runs even when nothing was started or Commit fails, so the entry always leaves
            // the parent's list; the result is kError then.
            return close( mSubTransaction != null && mSubTransaction.Commit() == TransactionStatus.Committed );
        }

        public ResultStatus rollBack()
        {
            return close( mSubTransaction != null && mSubTransaction.RollBack() == TransactionStatus.RolledBack );
        }

        private ResultStatus close( bool bDone )
        {
            if( mParent != null ) { mParent.SubTransactionArray.Remove( this ); }
            mSubTransaction = null;
            mParent = null;
            return bDone ? ResultStatus.kOk : ResultStatus.kError;
        }

        public void Dispose()
        {
            // commit and rollBack null mSubTransaction, so only a sub-transaction still open is
            // rolled back here.
            if( mSubTransaction != null ) { rollBack(); }
        }
    }
}
