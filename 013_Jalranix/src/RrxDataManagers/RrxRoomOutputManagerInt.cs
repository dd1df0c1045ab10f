using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxDataManagers
{
    public class RrxRoomOutputManagerInt : RrxIRoomOutputManager
    {
        protected static string sFormatLength;
        protected static string sFormatArea;
        protected static unsafe COleVariant* formatNumberLength = null;
        protected static unsafe COleVariant* formatNumberArea = null;

        protected static RrxIRoomOutputManager mInstance = null;

        public RrxRoomOutputManagerInt()
        {
        }
        /// <summary>
        /// The workbook output runs through Excel automation, which is outside code; the format
        /// strings start empty.
        /// </summary>
        public virtual void initData()
        {
            sFormatLength = string.Empty;
            sFormatArea = string.Empty;
        }

        public virtual ResultStatus doRoomQntOutput(string xltFile, RrxRoomQuantityCalculationStyle style)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual string getOutputFullPath()
        {
            // Builds ExportPath + "Excel\International\" + a folder per UI culture, e.g.
            // "...Excel\International\de"; no trailing separator is added.
            string outputPath = RrxUtil.getExportPath() + "Excel" + "\\" + "International" + "\\" + RrxLocalisation.getTextForConfigFromCulture(RrxLocalisation.getUiCulture());
            return outputPath;
        }
        /// <summary>
        /// Lazily creates one shared instance; not guarded for concurrent first calls.
        /// </summary>
        public static RrxIRoomOutputManager instance()
        {
            if (mInstance == null)
            {
                mInstance = new RrxRoomOutputManagerInt();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }
    }
}
