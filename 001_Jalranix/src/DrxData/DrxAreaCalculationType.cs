using System;
using System.Runtime.InteropServices;

using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
    /// <summary>
    /// An item of the area calculation type dictionary: what a calculation puts out (output type),
    /// in which form (output format and template), which rooms and room groups it takes
    /// (selection) and what it exports to schedules. Written from its callers.
    /// </summary>
    public class DrxAreaCalculationType : DrxDictionaryItemData
    {
        public enum EOutputFormat
        {
            kExcel = 0,
            kCSV = 1,
            kQTO = 2
        }

        /// <summary>The default item new dictionary items are copied from.</summary>
        public static DrxAreaCalculationType mDefaultData = new DrxAreaCalculationType();

        private EOutputType mOutputType;
        private EOutputFormat mOutputFormat;
        private DrxFileInfo mOutputTemplate;
        private readonly DrxAreaCalculationSelectionData mSelection;
        /// <summary>Export-to-schedule flags; bit 0 switches the export on.</summary>
        private readonly DrxBitFlag mExportToSchedule;

        public DrxAreaCalculationType()
        {
            mOutputType = EOutputType.kRoom;
            mOutputFormat = EOutputFormat.kExcel;
            // The plain template shipped beside the add-in.
            mOutputTemplate = new DrxFileInfo("Standard.xltx", DrxUtilDb.getRevitExtendedApplicationPath() + "Standard.xltx", ".xltx");
            mSelection = new DrxAreaCalculationSelectionData();
            mExportToSchedule = new DrxBitFlag(32u);
        }

        /// <summary>
        /// The default item takes its name from the resources of the current UI language, so it is
        /// made again whenever a command starts.
        /// </summary>
        public static void recreateDefaultData()
        {
            DrxAreaCalculationType defaultData = new DrxAreaCalculationType();
            defaultData.msName = DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_DefaultDictionaryItemName);
            mDefaultData = defaultData;
        }

        public override object createNew()
        {
            return new DrxAreaCalculationType();
        }

        public override void copyFrom(object obj, int context)
        {
            base.copyFrom(obj, context);
            DrxAreaCalculationType source = obj as DrxAreaCalculationType;
            if (source == null)
            {
                return;
            }
            mOutputType = source.mOutputType;
            mOutputFormat = source.mOutputFormat;
            mOutputTemplate = source.mOutputTemplate;
            mSelection.copyFrom(source.mSelection);
            mExportToSchedule.op_Assign(source.mExportToSchedule);
        }

        public override string dictionaryName()
        {
            return "JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE";
        }

        public EOutputType OutputType
        {
            get { return mOutputType; }
            set { mOutputType = value; }
        }

        public EOutputFormat OutputFormat
        {
            get { return mOutputFormat; }
            set { mOutputFormat = value; }
        }

        public DrxFileInfo OutputTemplate
        {
            get { return mOutputTemplate; }
            set { mOutputTemplate = value; }
        }

        public DrxAreaCalculationSelectionData Selection
        {
            get { return mSelection; }
        }

        public DrxBitFlag ExportToSchedule
        {
            get { return mExportToSchedule; }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                mSelection.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
