using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxApplication
{
    public partial class BrxTransaction
    {
        /// <summary>
        /// Commits the started transaction; it then is no longer the active one. kNotCompatible
        /// when the commit does not go through.
        /// </summary>
        public ResultStatus commit()
        {
            if (mTransaction == null)
            {
                return ResultStatus.kNotSet;
            }
            mTransactionStatus = mTransaction.Commit();
            mTransaction = null;
            if (ReferenceEquals(mActiveTransaction, this))
            {
                mActiveTransaction = null;
            }
            dbgMessage("Committed");
            return (mTransactionStatus == TransactionStatus.Committed) ? ResultStatus.kOk : ResultStatus.kNotCompatible;
        }
    }
}
