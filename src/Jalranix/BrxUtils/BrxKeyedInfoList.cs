/*
 * Keeps a list of double keys beside a list of objects, with a unique-names flag that each new
 * list starts with set on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalranix.BrxUtils
{
    public class BrxKeyedInfoList : IDisposable
    {
        private bool mbUniqueNames;
        private readonly List<double> mKeys = new List<double>();
        private readonly List<object> mInfos = new List<object>();


        public BrxKeyedInfoList()
        {
            mbUniqueNames = true;
        }

        // Virtual dispose method.
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // Subclasses release their resources by overriding Dispose(bool), which this call
            // reaches with true.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
