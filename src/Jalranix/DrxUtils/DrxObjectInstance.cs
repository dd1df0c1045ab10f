/*
 * Wraps one object so that disposing the wrapper releases it. Dispose(true) passes the held object
 * to DrxUtil.clearObject, and if that leaves it set, disposes it when it implements IDisposable
 * and then drops the reference.
 */
using System;

namespace Jalranix.DrxUtils
{
	public class DrxObjectInstance: IDisposable
	{
        #region// variable
        protected Object mInstance;
        #endregion

		public DrxObjectInstance( Object obj )
		{
            mInstance = obj;
		}

		public DrxObjectInstance()
		{
            mInstance = null;
		}

        /// <summary>
        /// A null instance makes this a no-op, and the reference is null afterwards, so later
        /// Dispose calls do nothing.
        /// </summary>
        private void destruction()
        {
            if(null != mInstance)
            {
                DrxUtil.clearObject(ref mInstance);
                if (null != mInstance)
                {
                    if(mInstance is IDisposable)
                    {
                        ((IDisposable)mInstance).Dispose() ; ;
                    }
                    mInstance = null;
                }
            }
        }

        #region// Accessors
        /// <summary>
        /// Setting Instance replaces the reference without disposing the old object.
        /// </summary>
        public Object Instance
        {
            get{ return mInstance; }
            set{ mInstance = value; }
        }
        #endregion

        #region// IDisposable Support
        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destruction();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
