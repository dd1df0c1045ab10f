using System;
using System.Collections.Generic;
using System.Xml;

using Jalranix.RrxEnums;
using Jalranix.RrxData;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// Reads an XML file node by node and hands every element start, with its attributes, to the
    /// data reader through getParameters. Status values are kept on a stack with the element depth
    /// they were pushed at; the file-level status is 0.
    /// </summary>
    public class RrxXMLParser : IDisposable
    {
        #region Members

        protected string mFileName;
        protected XmlTextReader mXMLReader;
        protected XmlDocument mXMLDocument;
        protected readonly Stack<KeyValuePair<int, int>> mStatus = new Stack<KeyValuePair<int, int>>();
        protected RrxIPersistency mDataReader;
        protected readonly RrxPersistencyContext mContext = new RrxPersistencyContext(PersistencyType.kXML);
        protected string msCurrentRecordName;
        protected string msCurrentRecordValue;
        protected readonly Dictionary<string, string> mAttributes = new Dictionary<string, string>();

        #endregion

        /// <summary>
        /// Reads to the end of the file; the reader is closed afterwards, so a second call needs
        /// init again.
        /// </summary>
        public virtual ResultStatus getData()
        {
            if (mXMLReader == null)
                return ResultStatus.kNotSet;
            if (mDataReader == null)
                return ResultStatus.kNotSet;
            mContext.XMLParser = this;
            while (readData() == true)
            {
            }
            mXMLReader.Close();
            return ResultStatus.kOk;
        }

        public int init(string fileName)
        {
            mFileName = fileName;
            mXMLReader = new XmlTextReader(fileName);
            // No external entities or DTDs named in the file are fetched.
            mXMLReader.XmlResolver = null;
            pushStatus(0);
            return 0;
        }

        /// <summary>
        /// A missing attribute gives kNotFound and sets value to null.
        /// </summary>
        public ResultStatus getAttributeValue(string attributeName, ref string value)
        {
            if (attributeName == null)
                return ResultStatus.kNullReference;
            string attributeValue;
            mAttributes.TryGetValue(attributeName, out attributeValue);
            value = attributeValue;
            return attributeValue != null ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// value is left unchanged when the attribute is missing or not an integer.
        /// </summary>
        public ResultStatus getAttributeValue(string attributeName, ref int value)
        {
            string stringValue = null;
            ResultStatus status = getAttributeValue(attributeName, ref stringValue);
            if (status != ResultStatus.kOk)
                return status;
            int intValue;
            if (!int.TryParse(stringValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out intValue))
                return ResultStatus.kNotInteger;
            value = intValue;
            return ResultStatus.kOk;
        }

        public void pushStatus(int value)
        {
            if (mXMLReader != null)
            {
                int depth = mXMLReader.Depth;
                if (mXMLReader.NodeType == XmlNodeType.Text)
                    depth = depth - 1;
                mStatus.Push(new KeyValuePair<int, int>(depth, value));
            }
        }

        /// <summary>
        /// Only the top of the stack is checked.
        /// </summary>
        public bool isStatus(int value)
        {
            return mStatus.Count > 0 && mStatus.Peek().Value == value;
        }

        #region Properties

        public RrxIPersistency DataReader
        {
            get { return mDataReader; }
            set { mDataReader = value; }
        }

        public string CurrentRecordName
        {
            get { return msCurrentRecordName; }
            set { msCurrentRecordName = value; }
        }

        public string CurrentRecordValue
        {
            get { return msCurrentRecordValue; }
            set { msCurrentRecordValue = value; }
        }

        #endregion

        /// <summary>
        /// Pops every status pushed deeper than the reader's current depth.
        /// </summary>
        protected void popStatus()
        {
            if (mXMLReader != null)
            {
                while (mStatus.Count > 0 && mStatus.Peek().Key > mXMLReader.Depth)
                    mStatus.Pop();
            }
        }

        protected bool readData()
        {
            if (mXMLReader == null || mDataReader == null)
                return false;
            if (mXMLReader.Read() == false)
                return false;
            mAttributes.Clear();
            msCurrentRecordName = mXMLReader.Name;
            msCurrentRecordValue = mXMLReader.Value;
            XmlNodeType nodeType = mXMLReader.NodeType;
            if (nodeType == XmlNodeType.Element)
            {
                // Attributes are copied first so the data reader can look them up.
                if (mXMLReader.MoveToFirstAttribute())
                {
                    do
                    {
                        mAttributes[mXMLReader.Name] = mXMLReader.Value;
                    } while (mXMLReader.MoveToNextAttribute());
                    mXMLReader.MoveToElement();
                }
                mDataReader.getParameters(mContext);
            }
            else if (nodeType == XmlNodeType.EndElement)
            {
                popStatus();
            }
            return true;
        }

        /// <summary>
        /// Loads the whole file for editing; setAttributeValue changes it in memory and WriterSave
        /// writes it back.
        /// </summary>
        public int WriterInit(string fileName)
        {
            mFileName = fileName;
            mXMLDocument = new XmlDocument();
            mXMLDocument.XmlResolver = null;
            mXMLDocument.Load(fileName);
            return 0;
        }

        /// <summary>
        /// strNode is an XPath below the document; a node that is not found gives kNotFound.
        /// </summary>
        public ResultStatus setAttributeValue(string strNode, string attrName, string attrVal)
        {
            if (mXMLDocument == null || mXMLDocument.DocumentElement == null)
                return ResultStatus.kNotSet;
            XmlElement node = mXMLDocument.SelectSingleNode(strNode) as XmlElement;
            if (node == null)
                return ResultStatus.kNotFound;
            node.SetAttribute(attrName, attrVal);
            return ResultStatus.kOk;
        }

        public ResultStatus WriterSave()
        {
            if (mXMLDocument == null)
                return ResultStatus.kNotSet;
            mXMLDocument.Save(mFileName);
            return ResultStatus.kOk;
        }

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mXMLReader != null)
                    mXMLReader.Close();
                mContext.Dispose();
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
