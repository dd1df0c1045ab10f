/*
 * Wraps a Revit Transaction in a named, numbered object and keeps one static "active" transaction
 * that all instances share. Starting first asks the current active transaction to commit. It then
 * takes the document from the current BrxContext if none was set and starts the Revit transaction.
 * Next it applies optional warning suppression and failure-handling options. It becomes the new
 * active transaction only if Revit reports Started. Disposal only reports a transaction that is
 * still held.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxApplication
{
    [System.Reflection.DefaultMember("Item")]
    public class BrxSubTransactionArray : System.Collections.Generic.List<BrxSubTransaction>
    {
    }

    public partial class BrxTransaction :
        System.IDisposable
    {
        protected Document mDocument;
        protected Transaction mTransaction = null;
        protected TransactionStatus mTransactionStatus = TransactionStatus.Uninitialized;
        protected string msName;
        protected string msDbgText;
        protected bool mbSupressWarnings;
        protected bool mbFailureHandlingOptionsSetClearAfterRollback;
        /// <summary>
        /// Taken from a static counter that every constructor and every getIdNext call advance;
        /// used here only in debug text.
        /// </summary>
        protected int mnId;
        protected readonly BrxSubTransactionArray mSubTransactionArray = new BrxSubTransactionArray();


        public BrxTransaction( string name )
        {
            msName = name;
            mTransaction = null;
            mTransactionStatus = TransactionStatus.Uninitialized;
            mbSupressWarnings = false;
            mbFailureHandlingOptionsSetClearAfterRollback = false;

            mDocument = null;
            // Post-increment: the first instance gets 0 and the next gets 1, and ids consumed by
            // getIdNext are never reused.
            mnId = mnIdNext++;
        }

        /// <summary>
        /// Only emits a debug message when a Revit transaction is still referenced; it neither
        /// commits nor rolls it back.
        /// </summary>
        private void destroy()
        {
            if( mTransaction != null ) { dbgMessage( "transaction not closed!" ); }
        }

        public ResultStatus start()
        {
            if( msName == null )
            {
                dbgMessage( "Start failed, invalid name" );
                return ResultStatus.kError;
            }

            // Commits the previously active transaction before this one can replace it as active.
            transactionComit();

            if(Document == null )
            {
                // A document set beforehand through the Document property wins; the context is
                // consulted only when none was given.
                Document = BrxContext.currentContext().document() ;

                if (Document == null)
                {
                    dbgMessage("Start failed, invalid document");
                    return ResultStatus.kError;
                }
            }

            Transaction transaction = new Transaction(Document, msName);

            mTransaction = transaction;
            if( transaction == null ) { return ResultStatus.kError; }

            mTransactionStatus = transaction.Start();
            dbgMessage( "Started" );

            if(mbSupressWarnings)
            {
                BrxWarningSuppresser.supressWarnings(mTransaction);
            }
            // These options are applied right after Start and before the status check, so they are
            // set even when the method then returns kNotCompatible.
            if(mbFailureHandlingOptionsSetClearAfterRollback)
            {
                    mTransaction.SetFailureHandlingOptions(
                      mTransaction
                      .GetFailureHandlingOptions()
                      .SetClearAfterRollback(true)
                    );
            }

            // On failure the wrapper keeps mTransaction but is not made active, so a later
            // transactionComit will not reach it.
            if( mTransactionStatus != TransactionStatus.Started )
            {
                return ResultStatus.kNotCompatible;
            }
            mActiveTransaction = this;
            // Suppression runs here only when SupressWarnings is set, as above.
            if( mbSupressWarnings )
                BrxWarningSuppresser.supressWarnings( mTransaction );
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds and starts a new transaction and returns start's status; the commit of the
        /// previous active transaction happens inside start.
        /// </summary>
        public static ResultStatus transactionComitAndNew(
          string name,bool bSupressWarnings
          )
        {
            BrxTransaction brxTransaction;
            brxTransaction = new BrxTransaction(name);

            if(brxTransaction == null)
            {
                BrxUtil.dbgMessage("JALRANIX invalid transaction");
                return ResultStatus.kError;
            }
            brxTransaction.mbSupressWarnings = bSupressWarnings;

            return brxTransaction.start();
        }

        public static ResultStatus transactionComit()
        {
            if( mActiveTransaction != null ) { return mActiveTransaction.commit(); }
            return ResultStatus.kOk;
        }

        public static BrxTransaction getActiveTransaction()
        {
            return mActiveTransaction;
        }

        /// <summary>
        /// Consumes an id: with the counter at 3 this returns 3, and the next constructed
        /// transaction gets 4.
        /// </summary>
        public static int getIdNext()
        {
            return mnIdNext++;
        }

        public Transaction Transaction
        {
            get { return mTransaction; }
        }
        public TransactionStatus TransactionStatus
        {
            get { return mTransactionStatus; }
        }
        public   Document    Document
        {
            get { return mDocument; }
            set { mDocument = value; }
        }

        public bool SupressWarnings
        {
            get { return mbSupressWarnings; }
            set { mbSupressWarnings = value; }
        }
        public bool FailureHandlingOptionsSetClearAfterRollback
        {
            get { return mbFailureHandlingOptionsSetClearAfterRollback; }
            set { mbFailureHandlingOptionsSetClearAfterRollback = value; }
        }
        public BrxSubTransactionArray SubTransactionArray
        {
            get { return mSubTransactionArray; }
        }

        protected void dbgMessage(string str)
        {
            // The prefix is built once on first use from the name and id, and reused for every
            // later message.
            if (msDbgText == null)
                msDbgText = string.Format("JALRANIX transaction name: {0}, id: {1}; ",
                  msName, mnId);
            if (msDbgText != null)
                BrxUtil.dbgMessage(msDbgText + str);
        }

        /// <summary>
        /// Static, so it is shared by all instances and all documents in the process.
        /// </summary>
        protected static BrxTransaction mActiveTransaction = null;
        protected static int mnIdNext = 0;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
