/*
 * Holds application options read from an XML configuration file: the UI culture and the room book
 * calculation standard. initFromXMLfile resolves the file path with getXMLConfigurationFile, sets
 * this object as the parser's data reader and runs the parser, which calls getParameters for the
 * records it reads. Both values stay kInvalid until a matching record is read, and setParameters
 * writes nothing back.
 */
using System;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Jalranix.RrxData
{
	public class RrxApplicationOptions : RrxIPersistency, IDisposable
	{
		private Jalranix.RrxEnums.RoomBookStandard mCalculationStandard;
		private Jalranix.RrxEnums.Culture mUiCulture;

		public RrxApplicationOptions()
		{
			// Both options start as kInvalid so a caller can tell a value that never came from the
			// configuration file.
			mCalculationStandard = Jalranix.RrxEnums.RoomBookStandard.kInvalid;
			mUiCulture = Jalranix.RrxEnums.Culture.kInvalid;
		}

		/// <summary>
		/// Called for every element start of the configuration file: the UI language comes from the
		/// Configuration element read at file level, the calculation standard from a Module
		/// element's DefaultStandard id.
		/// </summary>
		public virtual ResultStatus getParameters(RrxPersistencyContext context)
		{
			ResultStatus ret = ResultStatus.kOk;
			string strValue = null;
			int nValue = 0;
			if (context != null && context.XMLParser != null)
			{
				// Only the Configuration record is gated on parser status 0; a Module record is
				// accepted in any status.
				if (context.XMLParser.isStatus(0) && context.XMLParser.CurrentRecordName == "Configuration")
				{
					ret = context.XMLParser.getAttributeValue("UILanguage", ref strValue);
					if (ret == ResultStatus.kOk && strValue != null)
					{
						mUiCulture = RrxLocalisation.getCultureFromText(strValue);
					}
				}
				else if (context.XMLParser.CurrentRecordName == "Module")
				{
					// The status of the attribute read is returned to the caller, so a missing
					// attribute on a matched record is reported even though the field keeps its
					// old value.
					ret = context.XMLParser.getAttributeValue("DefaultStandard", ref nValue);
					if (ret == ResultStatus.kOk)
					{
						mCalculationStandard = getRoomBookStandardFromId(nValue);
					}
				}
			}
			return ret;
		}

		public virtual ResultStatus setParameters(RrxPersistencyContext context)
		{
			return ResultStatus.kOk;
		}

		public ResultStatus initFromXMLfile()
		{
			using (RrxXMLParser lConfigParser = new RrxXMLParser())
			{
				string lConfigFile = RrxApplicationOptions.getXMLConfigurationFile();
				try
				{
					lConfigParser.DataReader = this;
					// A null path from getXMLConfigurationFile returns kFileNotFound before the
					// parser is initialised; the using block still disposes the parser.
					if (lConfigFile == null)
					{
						return ResultStatus.kFileNotFound;
					}
					lConfigParser.init(lConfigFile);
					lConfigParser.getData();
				}
				catch (System.Exception)
				{
					// Any exception from init or getData is caught and reported as kOk, keeping
					// whatever fields were set before it was thrown.
					return ResultStatus.kOk;
				}
			}
			return ResultStatus.kOk;
		}

		public static string getXMLConfigurationFile()
		{
			string lConfigFilePath = Jalranix.RrxUtils.RrxUtilDb.getRevitExtendedApplicationPath();
			if (lConfigFilePath == null)
			{
				return null;
			}
			RrxEnums.Projects module = Jalranix.RrxDataManagers.RrxResourceManagerProvider.getCurrentProject();
			// Only the kRoomBook project appends a file name; for any other project the bare
			// application path is returned.
			switch (module)
			{
				case Projects.kRoomBook:
					lConfigFilePath += "RoombookConfig.xml";
					break;
			}
			return lConfigFilePath;
		}

		/// <summary>
		/// For example, 101 maps to kDeu, 102 to kInternational and every other id to kInvalid.
		/// getIdFromRoomBookStandard is the inverse: it sends kInvalid, or any other standard, to
		/// 0, which maps back to kInvalid here.
		/// </summary>
		public static RoomBookStandard getRoomBookStandardFromId(int id)
		{
			if (101 == id)
			{
				return Jalranix.RrxEnums.RoomBookStandard.kDeu;
			}
			if (102 == id)
			{
				return Jalranix.RrxEnums.RoomBookStandard.kInternational;
			}
			return Jalranix.RrxEnums.RoomBookStandard.kInvalid;
		}

		public static int getIdFromRoomBookStandard(RoomBookStandard standard)
		{
			if (Jalranix.RrxEnums.RoomBookStandard.kDeu == standard)
			{
				return 101;
			}
			if (Jalranix.RrxEnums.RoomBookStandard.kInternational == standard)
			{
				return 102;
			}
			return 0;
		}

		public Jalranix.RrxEnums.RoomBookStandard CalculationStandard
		{
			get { return mCalculationStandard; }
			set { mCalculationStandard = value; }
		}

		public Jalranix.RrxEnums.Culture UiCulture
		{
			get { return mUiCulture; }
			set { mUiCulture = value; }
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
