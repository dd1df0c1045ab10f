/*
 * Writes a dashed START/END banner to the debug output around a named section. The header comes
 * from the constructor or from Start. Disposing writes the END banner with whatever header is
 * current at that time, and an empty or null header writes nothing. Debug.WriteLine only emits in
 * builds where DEBUG is defined.
 */
using Jalranix.RrxUi;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Jalranix.RrxUtils
{
    public class RrxJournalHelper : IDisposable
    {
        string m_Header;


        public RrxJournalHelper(string header)
        {
            m_Header = header;

        }
        public RrxJournalHelper()
        {

            m_Header = string.Empty;

        }
        public void Start(string header)
        {
            // Replaces the header used by the END banner; this call writes no START line itself.
            m_Header = header;
        }
        private void writeStartHeader()
        {
            if (!string.IsNullOrEmpty(m_Header))
            {

                Debug.WriteLine("\n\n---------------  " + m_Header + " START --------------------");
            }
            GC.KeepAlive(this);
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (!string.IsNullOrEmpty(m_Header))
                {

                    Debug.WriteLine("\n\n---------------  " + m_Header + " END --------------------");
                }
                GC.KeepAlive(this);
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }




}
