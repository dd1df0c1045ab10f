/*
 * Opens a Revit SubTransaction on the document of the current BrxContext and closes it on Dispose,
 * committing or rolling back as the disposition given at construction says. Without a context or
 * document, or when Start does not report Started or throws InvalidOperationException, no
 * sub-transaction is kept and Dispose changes nothing.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// A sub-transaction of the current document's open transaction that ends with its scope:
    /// committed or rolled back on Dispose as the disposition says. Without an open transaction
    /// it holds no sub-transaction (converts to null).
    /// </summary>
    public class BrxScopedSubtransaction : IDisposable
    {
        private SubTransaction mSubTransaction;
        private readonly TransactionDisposition mDisposition;

        public BrxScopedSubtransaction(TransactionDisposition disposition)
        {
            mDisposition = disposition;
            mSubTransaction = null;

            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
            {
                return;
            }

            SubTransaction subTransaction = new SubTransaction(document);
            try
            {
                // Only a started sub-transaction is kept, so Dispose never commits or rolls back
                // one that did not start.
                if (subTransaction.Start() == TransactionStatus.Started)
                {
                    mSubTransaction = subTransaction;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
            }
        }

        public SubTransaction op_Implicit()
        {
            return mSubTransaction;
        }

        /// <summary>
        /// A null wrapper and a wrapper without a started sub-transaction both convert to null.
        /// </summary>
        public static explicit operator SubTransaction(BrxScopedSubtransaction scoped)
        {
            return (scoped != null) ? scoped.mSubTransaction : null;
        }

        public void Dispose()
        {
            if (mSubTransaction != null)
            {
                if (mDisposition == TransactionDisposition.Commit)
                {
                    mSubTransaction.Commit();
                }
                else
                {
                    mSubTransaction.RollBack();
                }
                // Cleared so a second Dispose does not close it again.
                mSubTransaction = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
