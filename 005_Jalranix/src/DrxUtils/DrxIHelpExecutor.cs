namespace Jalranix.DrxUtils
{
   /// <summary>
   /// Runs help for a given context identifier (written after the Rrx family's RrxIHelpExecutor).
   /// </summary>
   public interface DrxIHelpExecutor
   {
      void runHelp(string contextId);
   }
}
