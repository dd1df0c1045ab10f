/*
 * Typed array of category rows whose constructor points the base array's mDefaultData at the
 * shared static default row. Disposal runs the local cleanup and then always disposes the base
 * array.
 */
namespace Jalranix.BrxUi {
    using System.Runtime.ExceptionServices;
    
    
    public class BrxBbiGraphSelCategoryDataArray : Jalranix.BrxUtils.BrxArray {
        
        /// <summary>
        /// If the assignment throws, succeeded stays false and the finally block disposes the base
        /// array before the exception propagates.
        /// </summary>
        public BrxBbiGraphSelCategoryDataArray() {
            bool succeeded = false;
            try {
                this.mDefaultData = Jalranix.BrxUi.BrxBbiGraphSelCategoryData.mDefaultData;
                succeeded = true;
            }
            finally {
                if ((succeeded == false)) {
                    base.Dispose(true);
                }
            }
        }
        
        [HandleProcessCorruptedStateExceptionsAttribute()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            // The finally block makes base.Dispose(true) run even if callDestructor throws. The
            // false path skips the local cleanup and disposes only the base array.
            if ((disposing == true)) {
                try {
                    this.callDestructor();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        private void callDestructor() {
        }
    }
}
