using Autodesk.Revit.UI;

namespace Jalranix.RrxUtils
{
  public class RrxOnlineHelpExecutor : RrxIHelpExecutor
  {
    public RrxOnlineHelpExecutor()
    {
    }

    public virtual void runHelp(string contextId)
    {
      // With ContextId, Revit reads contextId as an online help topic identifier.
      ContextualHelp ha = new ContextualHelp(ContextualHelpType.ContextId, contextId);
      ha.Launch();

    }
  }
}
