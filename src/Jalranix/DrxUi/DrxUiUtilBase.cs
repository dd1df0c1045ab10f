namespace Jalranix.DrxUi
{
    using System;

    public class DrxUiUtilBase : IDisposable
    {
        
        #region PRIVATE
        private void cleanup() { }
        #endregion

        #region PROTECTED
        /// <summary>
        /// a subclass may store its own object here before the first instance() call, so that call
        /// returns it instead of a base helper.
        /// </summary>
        protected static DrxUiUtilBase mInstance = null;
        #endregion

        #region PUBLIC

        public DrxUiUtilBase() { }

        /// <summary>
        /// gets the one and only instance of this class
        /// </summary>
        public static DrxUiUtilBase instance()
        {
            // the base helper is only created when nothing was stored.
            if (mInstance == null)
            {
                mInstance = new DrxUiUtilBase();
                if (mInstance == null)
                    return null;
            }
            return mInstance;
        }

        /// <summary>
        ///  overload this method to have stuff written to the journal file
        /// </summary>
        public virtual void writeJournalText(string txt) { }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                cleanup();
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }

    
}
