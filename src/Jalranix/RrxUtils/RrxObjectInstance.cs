/*
 * Wraps one object so that disposing the wrapper passes it to RrxUtil.clearObject, disposes it if
 * it is IDisposable, then drops the reference.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxObjectInstance : IDisposable
    {
        protected object mInstance;

        public RrxObjectInstance(object obj)
        {
            this.mInstance = obj;
        }
        public RrxObjectInstance()
        {
            this.mInstance = null;
        }

        /// <summary>
        /// With nothing held this does nothing, and because the field ends up null, a second call
        /// also does nothing.
        /// </summary>
        private  void DisposeInstance()
        {
            if (this.mInstance != null)
            {
                RrxUtil.clearObject(ref this.mInstance);
                IDisposable temp = mInstance as IDisposable;
                if (temp != null)
                {
                    temp.Dispose();
                }
                this.mInstance = null;
            }
        }

        public object Instance
        {
            get { return this.mInstance; }
            set { this.mInstance = value; }
        }

        /// <summary>
        /// Only the disposing=true path releases the instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // cleanup resource
                this.DisposeInstance();
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            // true means normal dispose.
            Dispose(true);
            // Tells the runtime not to finalize this wrapper, since cleanup already ran.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
