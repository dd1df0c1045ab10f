/*
 * Reads an XML file node by node with XmlTextReader. For each element it collects the attributes
 * into a map and calls the registered DrxIPersistency's getParameters, which reads them back by
 * name through the typed getAttributeValue overloads. A stack of (depth, status) pairs tracks
 * context: init pushes File at depth 0, data readers may push more, and end tags pop the entries
 * deeper than the reader. The required order is init, then DataReader, then getData. For editing,
 * WriterInit loads the whole document, setAttributeValue changes it and WriterSave writes it back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxUi;
using Jalranix.DrxData;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxDataManagers
{
	public class DrxXMLParser : IDisposable
	{
		#region Members
		
		protected string mFileName;
		protected XmlDocument mXMLDocument;
		protected XmlTextReader mXMLReader;
		protected readonly Stack mStatus = new Stack();
		protected DrxIPersistency mDataReader;
		protected readonly DrxPersistencyContext mContext = new DrxPersistencyContext(PersistencyType.kXML);
		protected string msCurrentRecordName;
		protected string msCurrentRecordValue;
		protected readonly DrxMap mAttributes = new DrxMap();
		#endregion
		
		private void cleanup() {
			if (mXMLReader != null) {
				mXMLReader.Close();
			}
		}
 		public virtual ResultStatus getData()  {
			if (mXMLReader == null) {
				return ResultStatus.kError;
			}
			if (mDataReader == null) {
				return ResultStatus.kError;
			}
			// The context carries the parser, which lets the data reader reach the current record
			// and its attributes.
			mContext.XMLParser = this;
			while (readData() == true) {
			}
			mXMLReader.Close();
			return ResultStatus.kOk;
		}
		public int init(string fileName) {
			mFileName = fileName;
			mXMLReader = new XmlTextReader(fileName);
			if (mXMLReader == null) {
				return -1;
			}
			// With no resolver, external DTDs and entities are not fetched.
			mXMLReader.XmlResolver = null;
			pushStatus((int)ParserStatus.File);
			return 0;
		}
		public ResultStatus getAttributeValue(string attributeName,
											ref bool value) {
			string stringValue = null;
			ResultStatus output = getAttributeValue(attributeName, ref stringValue);
			// A missing attribute returns kError and leaves value unchanged. Any present text goes
			// through yesNoToBool.
			if (stringValue == null) {
				return ResultStatus.kError;
			}
			value = DrxUiConvert.yesNoToBool(stringValue);
			return output;
		}
		/// <summary>
		/// value is left unchanged when the attribute is missing or not an integer.
		/// </summary>
		/// <summary>
		/// value is left unchanged when the attribute is missing or not a number (as the integer
		/// overload; the area calculation options read their heights so).
		/// </summary>
		public ResultStatus getAttributeValue(string attributeName, ref double value) {
			string stringValue = null;
			ResultStatus status = getAttributeValue(attributeName, ref stringValue);
			if (status != ResultStatus.kOk) {
				return status;
			}
			double doubleValue;
			// Parsing uses the invariant culture, so "1.5" parses while "1,5" fails with
			// kNotNumeric.
			if (!double.TryParse(stringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleValue)) {
				return ResultStatus.kNotNumeric;
			}
			value = doubleValue;
			return ResultStatus.kOk;
		}
		public ResultStatus getAttributeValue(string attributeName, ref int value) {
			string stringValue = null;
			ResultStatus status = getAttributeValue(attributeName, ref stringValue);
			if (status != ResultStatus.kOk) {
				return status;
			}
			int intValue;
			// "12" parses, while "12.0" or "1e3" fails with kNotInteger.
			if (!int.TryParse(stringValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out intValue)) {
				return ResultStatus.kNotInteger;
			}
			value = intValue;
			return ResultStatus.kOk;
		}
		/// <summary>
		/// Opens the file and loads it whole for editing; setAttributeValue changes it in memory and
		/// WriterSave closes the reader and writes it back.
		/// </summary>
		public int WriterInit(string fileName) {
			if (init(fileName) != 0) {
				return -1;
			}
			mFileName = fileName;
			mXMLDocument = new XmlDocument();
			mXMLDocument.XmlResolver = null;
			mXMLDocument.Load(mXMLReader);
			return 0;
		}
		public ResultStatus getAttributeValue(string attributeName,
											ref string value) {
			if (attributeName == null) {
				return ResultStatus.kError;
			}
			var attributeValue = mAttributes.getValue(attributeName) as string;
			// A missing attribute sets value to null.
			value = attributeValue;
			return attributeValue != null ? ResultStatus.kOk : ResultStatus.kError;
		}
		/// <summary>
		/// Stores the reader's depth with the status so popStatus can unwind to it. A data reader
		/// pushes from getParameters on an element with attributes, where the reader still stands
		/// on the last attribute, one deeper than the element, so the status is popped at that
		/// element's end tag; on a text node the reader's depth is one deeper than its element, so
		/// one is subtracted.
		/// </summary>
		public void pushStatus(int value) {
			int depth;
			DrxIntIntId stackLevel;
			if (mXMLReader != null) {
				depth = mXMLReader.Depth;
				// For example, inside an element at depth 1, its text node reports depth 2, so the
				// status is stored at 1.
				if (mXMLReader.NodeType == XmlNodeType.Text) {
					depth = depth - 1;
				}
				stackLevel = new DrxIntIntId(depth, value);
				if (stackLevel != null) {
					mStatus.Push(stackLevel);
				}
			}
		}
		public bool isStatus(int value) {
			// Only the top of the stack is checked, so an outer status is hidden by any status
			// pushed above it.
			if (mStatus.Count > 0) {
				var status = mStatus.Peek() as DrxIntIntId;
				if (status == null) { 
					return false;
				}
				if (status.Id2 == value) {
					return true;
				}
			}
			return false;
		}
		#region Properties

		public DrxIPersistency DataReader {
			get { return mDataReader; }
			set { mDataReader = value; }
		}
		public string CurrentRecordName {
			get { return msCurrentRecordName; }
			set { msCurrentRecordName = value; }
		}
		public string CurrentRecordValue {
			get { return msCurrentRecordValue; }
			set { msCurrentRecordValue = value; }
		}
		public String NextRecordValue { get {
				// This advances the reader one node, which may itself call getParameters or
				// popStatus. For example, right after the Name element in "<Name>abc</Name>", it
				// returns "abc". At the end of the file it returns an empty string.
				if (readData()) {
					return msCurrentRecordValue;
				}
				return string.Empty;
			} }		
		public DrxMap Attributes {
			get { return mAttributes; }
		}
		public System.Xml.XmlTextReader XMLReader {
			get { return mXMLReader; }
		}

		#endregion
		protected void popStatus() {
			int level;
			if (mXMLReader != null) {
				level = mStatus.Count ;
				for (; level >= 0; level--) {
					var stackLevel = mStatus.Peek() as DrxIntIntId;
					if (stackLevel == null || 
						stackLevel.Id1 <= mXMLReader.Depth) {
						break ;
					}
					mStatus.Pop();
				}
			}
		}
		protected bool readData() {
			if (mXMLReader == null) {
				return false;
			}
			if (mDataReader == null) {
				return false;
			}
			var nodeDepth = mXMLReader.Depth;
			if (mXMLReader.Read() == false) {
				return false;
			}
			var nextNodeDepth = mXMLReader.Depth;
			var nextNodeType = mXMLReader.NodeType;
			// The attributes map is cleared on every node, so an element's attributes are visible
			// only during its own getParameters call.
			mAttributes.removeAll();
			// The name and value are captured before the attribute walk moves the reader onto the
			// attributes.
			msCurrentRecordName = mXMLReader.Name;
			msCurrentRecordValue = mXMLReader.Value;
			var nodeType = mXMLReader.NodeType;
			if (nodeType == XmlNodeType.Element) {
				if (mXMLReader.MoveToNextAttribute()) {
					do {
						var nextnodeType = mXMLReader.NodeType;
						mAttributes.add(mXMLReader.Name, mXMLReader.Value);
					} while (mXMLReader.MoveToNextAttribute());
				}
				// The reader still stands on the last attribute here, which is the depth that
				// pushStatus records.
				mDataReader.getParameters(mContext);
			} else if (nodeType == XmlNodeType.EndElement) {
				// XmlTextReader reports no end tag for an empty element such as "<a/>". A status
				// pushed on one is therefore popped only at an enclosing end tag.
				popStatus();
			}
			return true;
		}
		public ResultStatus setAttributeValue(string strNode, string attrName,
											string attrVal) {
			XmlElement pNode;
			ResultStatus rs = ResultStatus.kOk;
			// The XPath is evaluated from the root element, so "Module" selects its first Module
			// child. SetAttribute adds the attribute when it is absent. WriterInit must have run
			// first.
			pNode = mXMLDocument.DocumentElement.SelectSingleNode(strNode) as XmlElement;
			if (pNode != null) {
				pNode.SetAttribute(attrName,attrVal);
			} else {
				rs = ResultStatus.kError;
			}
			return rs;
		}


		public ResultStatus WriterSave() {
			ResultStatus rs = ResultStatus.kOk;
			if (mXMLDocument != null && mXMLReader != null)	{
				// Closing the reader releases the file it holds open before Save writes to the
				// same path.
				mXMLReader.Close();
				mXMLDocument.Save(mFileName);
			} else {
				rs = ResultStatus.kError;
			}
			return rs;
		}
		#region destructor
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// The nested finally blocks make each later disposal run even when an earlier one
				// throws.
				try {
					cleanup();
				} finally {
					try
					{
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
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
