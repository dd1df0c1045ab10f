//============================================================================//
// Additional Namespaces Required for this Document
using System;
using Jalranix.RrxParameters;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Carries the state that one persistency operation shares among its items: buffer data, a
    /// Revit element, an XML parser, an integer data type and the PersistencyType given at
    /// construction. setParameters walks an RrxArray and hands this same context to every item that
    /// implements RrxIPersistency, so all of those items see the same fields. op_Assign takes over
    /// all five fields from another context at once. Dispose releases none of the fields.
    /// </summary>
    public class RrxPersistencyContext : IDisposable
    {
        #region constructor and destructor

        public RrxPersistencyContext(PersistencyType type)
        {
            mBufferData = null;
            mElement = null;
            mXMLParser = null;
            // -1 is the starting value until the DataType setter or op_Assign changes it.
            mDataType = -1;
            mType = type;
        }

        #endregion

        #region public methods

        public void op_Assign(RrxPersistencyContext data)
        {
            // A null source leaves every field as it was instead of throwing.
            if (null != data)
            {
                mBufferData = data.mBufferData;
                mElement = data.mElement;
                mXMLParser = data.mXMLParser;
                mDataType = data.mDataType;
                mType = data.mType;
            }
        }

        public ResultStatus setParameters(RrxArray arr)
        {
            // A null array gives kInvalidData. An empty array visits nothing and returns kOk.
            if (null == arr)
                return ResultStatus.kInvalidData;
            int index;
            for (index = 0; index < arr.size(); index = index + 1)
            {
                // Items that are not RrxIPersistency are skipped. The status each item returns is
                // not looked at, so the method returns kOk whatever the items report.
                RrxIPersistency persistency = arr.getAt(index) as RrxIPersistency;
                if (null != persistency)
                    persistency.setParameters(this);
            }
            return ResultStatus.kOk;
        }

        #endregion public methods

        #region properties

        public RrxParameterBufferData BufferData { get { return mBufferData; } set { mBufferData = value; } }
        public Autodesk.Revit.DB.Element Element { get { return mElement; } set { mElement = value; } }
        public RrxXMLParser XMLParser { get { return mXMLParser; } set { mXMLParser = value; } }
        public int DataType { get { return mDataType; } set { mDataType = value; } }
        public PersistencyType Type { get { return mType; } set { mType = value; } }

        #endregion

        #region data

        protected RrxParameterBufferData mBufferData;
        protected Autodesk.Revit.DB.Element mElement;
        protected RrxXMLParser mXMLParser;
        protected int mDataType;
        protected PersistencyType mType;

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Neither branch frees a field. With bDisposing true nothing happens here, and the public
        /// Dispose suppresses finalization itself.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!bDisposing)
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
