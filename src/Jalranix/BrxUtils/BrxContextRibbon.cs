using System.Threading;
using Autodesk.Revit.UI;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// The part of BrxContext that creates ribbon tabs and ends a context.
    /// </summary>
    public partial class BrxContext
    {
        /// <summary>
        /// Creates the ribbon tab unless it stands already; the UI application takes priority
        /// over the UI controlled application.
        /// </summary>
        public void CreateRibbonTab(string tabName)
        {
            try
            {
                if (mUIApplication != null)
                    mUIApplication.CreateRibbonTab(tabName);
                else if (mUIControlledApplication != null)
                    mUIControlledApplication.CreateRibbonTab(tabName);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                // The tab stands already.
            }
        }

        /// <summary>
        /// Ends the context: the UI culture saved by setUiCulture comes back, and the context
        /// leaves the stack when it is the current one.
        /// </summary>
        private void destroy()
        {
            if (mUiCultureOld != null)
            {
                Thread.CurrentThread.CurrentUICulture = mUiCultureOld;
                mUiCultureOld = null;
            }
            if (mContextStack.Count > 0 && ReferenceEquals(mContextStack.Peek(), this))
                mContextStack.Pop();
        }
    }
}
