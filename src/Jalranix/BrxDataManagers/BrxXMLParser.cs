using System;
using System.Xml;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers
{
    /// <summary>Parse Brx XML file and writes/reads data to/from Brx.</summary>
    public class BrxXMLParser : IDisposable
    {
        // Brx file name.
        protected string mFileName; 

        //XmlDocument
        protected XmlDocument mXMLDocument;

        // Brx data XMLreader.
        protected XmlTextReader mXMLReader; 

        // Stack containing left and right nodes.
        protected readonly Stack mStatus = new Stack();

        // Class object to write/read Brx data.
        protected BrxIPersistency mDataReader;

        // Context for data reader.
        protected readonly BrxPersistencyContext mContext = new BrxPersistencyContext(PersistencyType.kXML);

        // Name of the last record read from Brx data.
        protected string msCurrentRecordName; 

        // Value of the last record read from Brx data.
        protected string msCurrentRecordValue;

        // map of current record's attributes
        protected readonly BrxMap mAttributes = new BrxMap();

        /// <summary>Reads XML data.</summary>
        /// <returns>
        /// <c>ResultStatus.kOk</c> when success. otherwise returns <c>ResultStatus.kInvalidInput</c>
        /// </returns>
        public virtual ResultStatus getData()
        {
            if (null == mXMLReader)
                return ResultStatus.kInvalidInput;

            if (null == mDataReader)
                return ResultStatus.kInvalidInput;

            // The data reader reaches this parser through the context, so it must be set before
            // the first record is read.
            mContext.XMLParser = this;

            // Each call consumes one node; the body stays empty because all the work happens
            // inside readData, which returns false at end of input.
            while (this.readData())
            {
            }
            // The reader is closed after a full pass, so getData can run only once per init.
            mXMLReader.Close();

            return ResultStatus.kOk;
        }

        /// <summary>Initialize Brx XML parsing.</summary>
        /// <param name="fileName">Name of Brx file.</param>
        /// <returns><c>0</c> when success. otherwise returns <c>-1</c></returns>
        public int init(string fileName)
        {
            mFileName = fileName;

            // The XmlTextReader constructor only stores the file name; a missing or unreadable
            // file surfaces as an exception from the first Read, not here.
            XmlTextReader xmlreader = new XmlTextReader(fileName);
            mXMLReader = xmlreader;
            if (xmlreader == null)
                return -1;

            // The stack is seeded with status 0 at the reader's starting depth, so isStatus(0)
            // stays true until a deeper status is pushed.
            pushStatus(0);

            return 0;
        }

        /// <summary>This method interprete the check atribute from the XML file and return a <c>true</c>
        /// when the attribute is set to "YES" or <c>false</c> when is
        /// set to "NO".</summary>
        /// <param name="attributeName">Attribute name.</param>
        /// <param name="value">Output value.</param>
        /// <returns>The <c>ResultStatus</c>.</returns>
        /// <summary>
        /// The attribute as an integer; value changes only when the attribute exists and is a
        /// number.
        /// </summary>
        public ResultStatus getAttributeValue(string attributeName, ref int value)
        {
            string tempValue = null;
            ResultStatus retVal = getAttributeValue(attributeName, ref tempValue);
            if (tempValue == null)
                return ResultStatus.kInvalidInput;

            int parsed;
            if (!int.TryParse(tempValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                return ResultStatus.kNotNumeric;
            value = parsed;

            return retVal;
        }

        public ResultStatus getAttributeValue(string attributeName, ref bool value)
        {
            string tempValue = null;
            // The string overload's status is kept, but a missing attribute is caught here first
            // because tempValue stays null.
            ResultStatus retVal = getAttributeValue(attributeName, ref tempValue);
            if (tempValue == null)
                return ResultStatus.kInvalidInput;

            // value changes only when the attribute exists; otherwise the caller's value is left
            // as it was.
            value = BrxUiConvert.yesNoToBool(tempValue);

            return retVal;
        }

        /// <summary>This method return the value of the desired attribute in
        /// the current node.</summary>
        /// <param name="attributeName">Atribute name.</param>
        /// <param name="value">Output value.</param>
        /// <returns>The <c>ResultStatus</c>.</returns>
        public ResultStatus getAttributeValue(string attributeName, ref string value)
        {
            if (null == attributeName)
                return ResultStatus.kInvalidInput;

            // A non-string value in the map is treated the same as a missing attribute.
            string str = mAttributes.getValue(attributeName) as string;

            value = str;

            return str == null ? ResultStatus.kInvalidInput : ResultStatus.kOk;
        }

        /// <summary>Keep track of each opened node by pushing them in a stack.
        /// right node = 1
        /// wrong node = 2
        /// comparison node = 3
        /// others = 99</summary>
        /// <param name="value">Value to push in the stack.</param>
        public void pushStatus(int value)
        {
            if (null != mXMLReader)
            {
                // A text node sits one level below its element, so its depth is reduced by one to
                // record the element's own depth.
                var nDepth = mXMLReader.Depth;

                if (XmlNodeType.Text == mXMLReader.NodeType)
                    --nDepth;

                BrxIntIntId idValue = new BrxIntIntId(nDepth, value);
                if (null != idValue)
                    mStatus.Push(idValue);
            }
        }

        /// <summary>Checks if the status value is in the top status stack element
        /// There are 3 Status that we can use: 
        /// right node = 1
        /// wrong node = 2
        /// comparison node = 3.</summary>
        /// <param name="value">The value to compare.</param>
        /// <returns>
        ///   <c>true</c> if [is status] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isStatus(int value)
        {
            // An empty stack answers false for every status, including 0.
            if (mStatus.Count > 0)
            {
                BrxIntIntId mapEntry = mStatus.Peek() as BrxIntIntId;
                if (null == mapEntry)
                    return false;

                if (mapEntry.Id2 == value)
                    return true;
            }
            return false;
        }

        public BrxIPersistency DataReader { get { return mDataReader; } set { mDataReader = value; } }
        /// <summary>Gets or sets the last record read from Brx data.</summary>
        /// <value>The name of record.</value>
        public string CurrentRecordName { get { return msCurrentRecordName; } set { msCurrentRecordName = value; } }
        /// <summary>Gets or sets the Brx current record value.</summary>
        /// <value>The value of the record.</value>
        public string CurrentRecordValue { get { return msCurrentRecordValue; } set { msCurrentRecordValue = value; } }
        /// <summary>This methods read the next record from the XML file and return is
        /// value. In case of there is no more records returns a "".</summary>
        /// <value>The next data record.</value>
        public string NextRecordValue
        {
            get
            {
                if (this.readData())
                    return this.msCurrentRecordValue;
                else
                    return String.Empty;
            }
        }


        public BrxMap Attributes { get { return mAttributes; } }

        public XmlTextReader XMLReader { get { return mXMLReader; } }

        /// <summary>Pops from the stack all the elements that we already finish reading.</summary>
        protected void popStatus()
        {
            if (null != mXMLReader)
            {
                // The loop pops every entry recorded deeper than the current end tag; for example,
                // an entry at depth 3 is removed when the reader closes an element at depth 2,
                // while an entry at depth 2 stays.
                int i = mStatus.Count;
                if (i >= 0)
                {
                    do
                    {
                        BrxIntIntId sId = mStatus.Peek() as BrxIntIntId;
                        if (null == sId)
                            break;

                        // Entries at or above the current depth belong to elements that are still
                        // open.
                        if (sId.Id1 <= mXMLReader.Depth)
                            break;

                        mStatus.Pop();
                    } while (--i >= 0);
                }
            }
        }

        /// <summary>Reads one element and send it to be process.</summary>
        /// For each node execute a method
        /// Section 1: Is a start of an element node this module its calling to element type;
        /// Section 2: Empty Tag;
        /// Section 3: Is a end node and our module its calling to Element Node end method.
        /// <returns>
        ///   <c>true</c> when success. otherwise returns <c>false</c>
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool readData()
        {
            XmlTextReader xreader = mXMLReader;
            if (null == xreader)
                return false;

            if (null == mDataReader)
                return false;

            // Depth must be taken before Read moves the reader; after Read it describes the new
            // node.
            var nCurDepth = xreader.Depth;
            bool bSucess = xreader.Read();
            if (!bSucess)
                return false;
            

            int nDepth = xreader.Depth;
            var nType = xreader.NodeType;

            // Attributes are cleared for every node, so after a text or end node the map is empty
            // and attribute lookups fail.
            mAttributes.removeAll();

            msCurrentRecordName = xreader.Name;
            msCurrentRecordValue = xreader.Value;

            //Section 1
            if (XmlNodeType.Element == xreader.NodeType)
            {
                // Moving through the attributes leaves the reader on the last attribute; the next
                // Read still continues after the element.
                if (xreader.MoveToNextAttribute())
                {
                    do
                    {
                        var nNexType = xreader.NodeType;

                        mAttributes.add(xreader.Name, xreader.Value);
                    } while (xreader.MoveToNextAttribute());
                }

                // The data reader is called only for start elements, with the attributes of that
                // element in the map; an empty element tag also arrives here and never produces an
                // end node.
                mDataReader.getParameters(mContext);
            }
            //Section 3
            else if (XmlNodeType.EndElement == xreader.NodeType)
            {
                // End tags only trim the status stack; the data reader is not told about them.
                popStatus();
            }

            return true;
        }

        /// <summary>
        /// Loads the file through a reader for setAttributeValue; WriterSave closes the reader
        /// and writes the document back to the file.
        /// </summary>
        public int WriterInit(string fileName)
        {
            mFileName = fileName;
            mXMLReader = new XmlTextReader(fileName);
            mXMLDocument = new XmlDocument();
            mXMLDocument.XmlResolver = null;
            mXMLDocument.Load(mXMLReader);
            return 0;
        }

        public ResultStatus setAttributeValue(string strNode, string attrName, string attrVal)
        {
            ResultStatus ret = ResultStatus.kOk;
            // The path is evaluated relative to the root element, and only the first match is
            // changed.
            XmlElement elementRoot = mXMLDocument.DocumentElement.SelectSingleNode(strNode) as XmlElement;
            if (elementRoot != null)
            {
                elementRoot.SetAttribute(attrName, attrVal);
            }
            else
            {
                ret = ResultStatus.kFail;
            }
            
            return ret;
        }

        public ResultStatus WriterSave()
        {
            ResultStatus ret = ResultStatus.kOk;
            if (mXMLDocument != null && mXMLReader != null)
            {
                // The reader is closed first so the file is no longer held open when it is
                // written.
                mXMLReader.Close();
                // The document is saved under the same file name that init opened.
                mXMLDocument.Save(mFileName);
            }
            else
            {
                ret = ResultStatus.kFail;
            }

            return ret;
        }

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The reader is closed here too, for a parse that threw before getData closed it.
                    if (mXMLReader != null)
                        mXMLReader.Close();
                }
                finally
                {
                    try
                    {
                        // The nested finally blocks make sure the context is disposed even if
                        // disposing the attribute map throws.
                        mAttributes.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mContext.Dispose();
                        }
                        finally
                        {
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }

}
