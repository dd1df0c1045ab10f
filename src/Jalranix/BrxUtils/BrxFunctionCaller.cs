/*
 * Runs a SolidCollectionClearer when disposed, so a using block empties the collection on exit,
 * whether it leaves by return or by exception. The collection is left alone if dismiss was called
 * first.
 */
using System;                                                                       
using System.Runtime.InteropServices;

namespace Jalranix.BrxUtils
{
    using BrxFunctors;

    class BrxFunctionCaller : IDisposable
    {
       SolidCollectionClearer mFunctor ;
        bool mCallFunctor;



        public BrxFunctionCaller(SolidCollectionClearer functor)
        {
            mFunctor = functor;
            mCallFunctor = true;
        }

        private void callFunctor() {
            if ( mCallFunctor ) {
                if ( mFunctor != null ) {
                    mFunctor.op_FunctionCall();
                }
            }
        }

        public void dismiss() {
            mCallFunctor = false;
        }

        /// <summary>
        /// Only the disposing path calls the functor; with false the method does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.callFunctor();
                return;
            }
        }
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
}
