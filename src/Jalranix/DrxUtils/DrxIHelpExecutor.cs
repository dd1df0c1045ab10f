/*
 * Declares runHelp, which takes a context id string and returns nothing.
 */
namespace Jalranix.DrxUtils
{
   public interface DrxIHelpExecutor
   {
      void runHelp(string contextId);
   }
}
