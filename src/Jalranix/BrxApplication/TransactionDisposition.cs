/*
 * Lists the two outcomes of a transaction: Commit is zero and Rollback is one.
 */
namespace Jalranix.BrxApplication
{
   public enum TransactionDisposition
   {
      Commit = 0,
      Rollback = 1,
   } ;
}
