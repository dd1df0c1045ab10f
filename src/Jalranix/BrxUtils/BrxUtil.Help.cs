namespace Jalranix.BrxUtils
{
    /// <summary>
    /// The help executor the building book dialogs are given: the offline help, whose topic keys
    /// are the building book dialogs' help ids.
    /// </summary>
    public partial class BrxUtil
    {
        private static BrxIHelpExecutor mHelpExecutor = null;

        public static BrxIHelpExecutor getHelpExecutor()
        {
            if (mHelpExecutor == null)
                mHelpExecutor = new BrxOfflineHelpExecutor();
            return mHelpExecutor;
        }
    }
}
