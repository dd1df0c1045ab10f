namespace Jalranix.BrxApplication
{
    /// <summary>
    /// An entry of a transaction's sub-transaction list (BrxTransaction.SubTransactionArray).
    /// </summary>
    public class BrxSubTransaction
    {
    }
}
