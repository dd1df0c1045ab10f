/*
 * Ties a persistency context to a named file: the constructor sets the binary-file persistency
 * type and installs a file buffer that carries the file name. The two end methods then finish a
 * write or a read pass on that buffer, and disposal releases the buffer before the base context.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData 
{
    public class RrxPersistencyContextFile : RrxPersistencyContext 
    {
        public RrxPersistencyContextFile(string fileName)
            : base(PersistencyType.kFileBinary)
        {
            try 
            {
                mBufferData = new RrxFileBufferData();
                if (mBufferData == null)
                    { return;}
                (mBufferData as RrxFileBufferData).FileName = fileName;
            }
            catch 
            {
                // If setup throws, the base part is disposed before rethrowing, so a half-built
                // context releases what the base holds.
                base.Dispose(true); 
                throw;
            }
        }

        #region Disposal
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && mBufferData != null)
                {
                    mBufferData.Dispose();
                    // Clearing the field makes both end methods return kInvalidInput after
                    // disposal, and a second Dispose skips the buffer.
                    mBufferData = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
      
        #endregion

        public ResultStatus endSetParameters()
        {
            // The as-cast yields null both when no buffer is set and when the buffer is not a file
            // buffer, and either case returns kInvalidInput.
            RrxFileBufferData buffer = mBufferData as RrxFileBufferData;
            if (buffer == null)
			    { return ResultStatus.kInvalidInput; }
            buffer.endSetParametersFile();
			return ResultStatus.kOk; 
        }

        public ResultStatus endGetParameters()
        {
            RrxFileBufferData buffer = mBufferData as RrxFileBufferData;
            if (buffer == null)
			    { return ResultStatus.kInvalidInput; }
            buffer.endGetParametersFile();
            return ResultStatus.kOk;
        }
    }
}
