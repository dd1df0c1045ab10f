//============================================================================//
// Additional Namespaces Required for this Document
using System;

//============================================================================//

namespace Jalranix.RrxDiagnosis
{
    /// <summary>
    /// Brackets a block of work in the log through the shared RrxLogManager. The writer logs
    /// "Start" and a tab plus the header when it starts, and "End" and a tab plus the same header
    /// when it is disposed. Used in a using block, the two lines enclose the work. The
    /// parameterless constructor writes nothing until Start is called.
    /// </summary>
    public class RrxLogWriter : IDisposable
    {
        //--------------------------------------------------------------------//
        //  CONSTRUCTION
        //--------------------------------------------------------------------//
        public RrxLogWriter(String header)
        {
            m_Header = header;
            RrxLogManager.instance().WriteLine("Start\t" + header);
        }
        public RrxLogWriter()
        {
            m_Header = String.Empty;
        }

        /// <summary>
        /// Calling Start again replaces the header, so only the last header gets an End line.
        /// </summary>
        public void Start(String header)
        {
            m_Header = header;
            RrxLogManager.instance().WriteLine("Start\t" + header);
        }

        String m_Header;

        
        #region IDisposable Members

        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // An empty header writes no End line. This is the case for the parameterless
                // constructor when Start is never called.
                if( !String.IsNullOrEmpty( m_Header ) )
                    RrxLogManager.instance().WriteLine("End\t" + m_Header);
            }
            else
            {
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize (this);
        }

        #endregion
    }
}
