/*
 * Loads application options from an XML configuration file: the UI culture and, for one module,
 * its default standard. initFromXMLfile builds a DrxXMLParser, registers this object as its data
 * reader and runs getData. The parser then calls getParameters for each element it reads, and
 * getParameters picks values out of the current element's attributes. ModuleUID must be set before
 * loading, because only the Module element whose UID equals it supplies Standard. setParameters
 * writes nothing back.
 */
using System;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxData
{
	public class DrxApplicationOptions : DrxIPersistency, IDisposable
	{
		// constructor
		public DrxApplicationOptions() {
			// -1 and Culture.kInvalid mark values that no configuration has supplied.
			// initFromXMLfile only warns when ModuleUID is still negative.
			mnStandard = -1;
			mnModuleUID = -1;
			mUiCulture = Culture.kInvalid;
		} 

		private void cleanup()  {
		}
		public virtual ResultStatus getParameters(DrxPersistencyContext context) {
			ResultStatus result = ResultStatus.kOk;
			string stringData;
			int intData = 0;
			stringData = null;
			if (context != null && context.XMLParser != null) {
				// Configuration counts only while the top parser status is File, the status that
				// init pushes. The Module branch below has no such check.
				if (context.XMLParser.isStatus((int)ParserStatus.File) == true && context.XMLParser.CurrentRecordName == "Configuration") {
					result = context.XMLParser.getAttributeValue("UILanguage", ref stringData);
					if (result == ResultStatus.kOk && stringData != null) {
						mUiCulture = DrxLocalisation.getCultureFromText(stringData);
					}
				} else if (context.XMLParser.CurrentRecordName == "Module") {
					// For example, with ModuleUID 3, an element with UID="3" and
					// DefaultStandard="2" sets Standard to 2, while an element with UID="4" is
					// skipped. A missing UID leaves the error result as the value returned.
					result = context.XMLParser.getAttributeValue("UID", ref intData);
					if (result == ResultStatus.kOk && intData == mnModuleUID) {
						result = context.XMLParser.getAttributeValue("DefaultStandard", ref intData);
						if (result == ResultStatus.kOk) {
							mnStandard = intData;
						}
					}
				}
			}
			// The parser's readData discards this result, so a failed attribute read does not stop
			// parsing.
			return result;
		}
		public virtual ResultStatus setParameters(DrxPersistencyContext context) {
			return ResultStatus.kOk;
		}
		/// <summary>
		/// Read and parse failures are caught, so the result is Succeeded even when nothing was
		/// read, except when no configuration path exists; options then keep their defaults of -1
		/// and Culture.kInvalid.
		/// </summary>
		public ResultStatus initFromXMLfile() {
			using (DrxXMLParser parser = new DrxXMLParser()) {
				string configFilePath;
				configFilePath = getXMLConfigurationFile();
				try {
					if (mnModuleUID < 0) {
						DrxUtil.dbgMessage("DrxApplicationOptions::initFromXMLfile, Module XML UID is not initialized!");
					}
					// The data reader must be set before getData, which returns kError without
					// one.
					parser.DataReader = this;
					if (configFilePath == null) {
						// Returning here still disposes the parser through the using block.
						return ResultStatus.kError;
					}
					parser.init(configFilePath);
					ResultStatus result = parser.getData();
				} catch (Exception) {
				}
			}
			return ResultStatus.kOk;
		}
		public static string getXMLConfigurationFile() {
			string tmpStr = DrxUtilDb.getRevitExtendedApplicationPath();
			if (tmpStr == null) {
				return null;
			}
			// Plain concatenation, so the application path must already end in a directory
			// separator.
			return tmpStr + "AreabookConfig.xml";
		}

		#region Properties 

		public int Standard {
			get { return mnStandard; }
			set { mnStandard = value; }
		}
		public int ModuleUID {
			get { return mnModuleUID; }
			set { mnModuleUID = value; }
		}
		public Culture UiCulture {
			get { return mUiCulture; }
			set { mUiCulture = value; }
		}

		#endregion
		protected virtual void Dispose(bool disposing) {
			if (disposing)
			{
				cleanup();
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region Members

		private int mnStandard;
		private int mnModuleUID;
		private Culture mUiCulture;

		#endregion
	}
}
