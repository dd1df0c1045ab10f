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
      // With ChmFile, Revit reads contextId as the path of a compiled help file.
      ContextualHelp ha = new ContextualHelp(ContextualHelpType.ChmFile, contextId);
      ha.Launch();

    }
  }
}
