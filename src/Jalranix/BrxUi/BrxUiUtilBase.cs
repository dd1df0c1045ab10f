/*
 * Provides one lazily created shared instance with virtual hooks that do nothing here:
 * writeJournalText discards its text and doHighlight reports kNotImplementable, leaving real
 * behaviour to derived classes.
 */
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
    public class BrxUiUtilBase : System.IDisposable
    {
        protected static BrxUiUtilBase mInstance = null;

        public BrxUiUtilBase() { }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
            else
            {
                System.Diagnostics.Debug.Print("[ERROR] Some unmanaged resources were not but should have been Disposed()!");
            }
        }

        #region: Public Members

        /// <summary>
        /// Creates a plain BrxUiUtilBase on the first call and returns the same object afterwards;
        /// the protected field lets a derived class place its own instance there first.
        /// </summary>
        public static BrxUiUtilBase instance()
        {
            if (mInstance == null)
            {
                mInstance = new BrxUiUtilBase();
                if (mInstance == null) return null;
            }

            return mInstance;
        }

        public virtual void writeJournalText(string txt)
        {
        }

        public virtual ResultStatus doHighlight(object dialog)
        {
            return ResultStatus.kNotImplementable;
        }

        #endregion

        #region: IDisposable Member
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
