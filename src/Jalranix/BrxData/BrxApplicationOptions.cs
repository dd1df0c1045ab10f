/*
 * Loads application options from an XML configuration file by acting as the data reader for a
 * BrxXMLParser. initFromXMLfile hands this object to the parser, which calls getParameters once
 * for each element it reads. From the Configuration record it takes the UI culture, and from the
 * Module record whose UID equals ModuleUID it takes the default standard. ModuleUID must therefore
 * be set before initFromXMLfile is called. Values not found in the file keep their -1 or kInvalid
 * defaults.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
    public class BrxApplicationOptions : BrxIPersistency, IDisposable
    {
        private int mnStandard;
        private int mnModuleUID;
        private Jalranix.BrxEnums.Culture mUiCulture;

        /// <summary>
        /// The defaults of -1 and kInvalid mean that no value has been read yet.
        /// </summary>
        public BrxApplicationOptions()
        {
            mnStandard = -1;
            mnModuleUID = -1;
            mUiCulture = Jalranix.BrxEnums.Culture.kInvalid;
        }

        public virtual ResultStatus getParameters(BrxPersistencyContext context)
        {
            ResultStatus ret = ResultStatus.kOk;

            string strValue = null;
            int nValue = 0;

            if (context != null && context.XMLParser != null)
            {
                // The UI language is read only while the parser's top status is 0, the status that
                // init pushes.
                if (context.XMLParser.isStatus(0) && context.XMLParser.CurrentRecordName == "Configuration")
                {
                    ret = context.XMLParser.getAttributeValue("UILanguage", ref strValue);
                    if (ret == ResultStatus.kOk && strValue != null)
                    {
                        mUiCulture = BrxLocalisation.getCultureFromText(strValue);
                    }
                }
                else if (context.XMLParser.CurrentRecordName == "Module")
                {
                    ret = context.XMLParser.getAttributeValue("UID", ref nValue);
                    // Only the Module record whose UID matches is used. For example, with
                    // ModuleUID 5, the record UID="5" DefaultStandard="2" sets Standard to 2, and
                    // a record with UID="7" is skipped. A missing or non-numeric UID gives a
                    // status other than kOk, so that record is skipped too.
                    if (ret == ResultStatus.kOk && nValue == mnModuleUID)
                    {
                        ret = context.XMLParser.getAttributeValue("DefaultStandard", ref nValue);
                        if (ret == ResultStatus.kOk)
                        {
                            mnStandard = nValue;
                        }
                    }
                }
            }

            // The parser's readData ignores this returned status.
            return ret;
        }

        public virtual ResultStatus setParameters(BrxPersistencyContext context)
        {
            // Writing options back is not done, so this returns kOk with no effect.
            return ResultStatus.kOk;
        }

        public ResultStatus initFromXMLfile()
        {
            using (var parser = new BrxXMLParser())
            {
                string fileName = getXMLConfigurationFile();
                try
                {
                    // With the default UID of -1, no Module record matches unless the file itself
                    // contains UID -1.
                    if (mnModuleUID < 0)
                    {
                        BrxUtil.dbgMessage("BrxApplicationOptions::initFromXMLfile, Module XML UID is not initialized!");
                    }

                    parser.DataReader = this;
                    if (fileName == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    parser.init(fileName);
                    var result = parser.getData();
                }
                catch (Exception)
                {
                }
            }

            // Exceptions thrown while opening or parsing the file are caught, so kOk is returned
            // and the fields keep whatever values were read before the exception.
            return ResultStatus.kOk;
        }

        public static string getXMLConfigurationFile()
        {
            string path = Jalranix.BrxUtils.BrxUtilDb.getRevitExtendedApplicationPath();
            if (path == null)
                return null;

            // The path is joined by plain concatenation, so it must already end with a path
            // separator.
            return path + @"BuildingbookConfig.xml";
        }

        public int Standard
        {
            get
            {
                return mnStandard;
            }

            set
            {
                mnStandard = value;
            }
        }

        public int ModuleUID
        {
            get
            {
                return mnModuleUID;
            }

            set
            {
                mnModuleUID = value;
            }
        }
        public Jalranix.BrxEnums.Culture UiCulture
        {
            get
            {
                return mUiCulture;
            }

            set
            {
                mUiCulture = value;
            }
        }
        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
