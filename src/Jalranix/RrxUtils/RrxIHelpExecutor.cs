/*
 * Declares the callback that opens help for a given context id.
 */
namespace Jalranix.RrxUtils;

public interface RrxIHelpExecutor
{
    void runHelp(string contextId);
}
