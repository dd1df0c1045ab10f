/*
 * Holds one shared registry of dictionaries and finds each by name, which works because a
 * dictionary compares itself with a plain string. getDictionary opens a dictionary on request, and
 * only if it is not open yet. reset empties every registered dictionary and clears its opened
 * flag, so the next request with open set loads it again.
 */
namespace Jalranix.RrxDataManagers {
    using System;
    using System.Runtime.InteropServices;
    using Jalranix.RrxData;
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    
    /// <summary>
    /// RrxDictionaryManager.
    /// Get and register the dictionaries
    /// </summary>
    public class RrxDictionaryManager : System.IDisposable {
        
        //RrxDictionaryManager instance
        static RrxDictionaryManager mInstance = null;
        
        //the registered dictionaries
        readonly RrxArray mDictionaries = new RrxArray();
        
        private void destroy() {
        }
        
        /// <summary>
        /// instance.
        /// instance thats returned to the code.
        /// </summary>
        public static RrxDictionaryManager instance() {
            // The instance is created on the first call and returned by every later call.
            if ((mInstance == null)) {
                mInstance = new RrxDictionaryManager();
            }
            return mInstance;
        }
        
        /// <summary>
        /// getDictionary. Gets the registered dictionary and opens it when requested
        /// and not yet opened.
        /// </summary>
        public RrxDictionaryBaseData getDictionary(string dictionaryName, int contextType, [MarshalAs(UnmanagedType.U1)] bool open) {
            // A null name or a name that is not registered gives null. The status of open is not
            // passed on: after a failed load the dictionary comes back with Opened false, and the
            // next call tries again. A contextType of -1 goes to open(), which is open(-1).
            if ((dictionaryName == null)) {
                return null;
            }
            RrxDictionaryBaseData dictionary = (this.mDictionaries.get(dictionaryName) as RrxDictionaryBaseData);
            if ((((dictionary == null) 
                        || (open == false)) 
                        || dictionary.Opened)) {
                return dictionary;
            }
            if ((contextType == -1)) {
                dictionary.open();
            }
            else {
                dictionary.open(contextType);
            }
            return dictionary;
        }
        
        /// <summary>
        /// Opens on request, which is what getDictionary(name, -1, true) does for the one-argument
        /// overload.
        /// </summary>
        public RrxDictionaryBaseData getDictionary(string dictionaryName, int contextType) {
            return this.getDictionary(dictionaryName, contextType, true);
        }
        
        public RrxDictionaryBaseData getDictionary(string dictionaryName) {
            return this.getDictionary(dictionaryName, -1, true);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isCreated(string dictionaryName) {
            if ((dictionaryName == null)) {
                return false;
            }
            RrxDictionaryBaseData dictionary = (this.mDictionaries.get(dictionaryName) as RrxDictionaryBaseData);
            if ((dictionary == null)) {
                return false;
            }
            return dictionary.isCreated();
        }
        
        /// <summary>
        /// Dictionaries stay registered; only their items and opened flags are cleared.
        /// </summary>
        public void reset() {
            int i;
            int count = this.mDictionaries.size();
            for (i = 0; (i < count); i = (i + 1)) {
                RrxDictionaryBaseData dictionary = (this.mDictionaries.getAt(i) as RrxDictionaryBaseData);
                if ((dictionary == null)) {
                    continue;
                }
                dictionary.reset();
            }
        }
        
        /// <summary>
        /// The array's add decides what counts as a duplicate, and its status is returned
        /// unchanged.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus registerDictionary(RrxDictionaryBaseData dictionary) {
            if ((dictionary == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            return this.mDictionaries.add(dictionary);
        }
        
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.destroy();
                } finally {
                    ((System.IDisposable)(this.mDictionaries)).Dispose();
                }
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
