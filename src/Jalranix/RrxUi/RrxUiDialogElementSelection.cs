using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Trans = Autodesk.Revit.DB.Transaction;

namespace Jalranix.RrxUi
{
    // Summary:
    //     Extends the scope of RrxUiDialog to RrxElementIArray.
    public class RrxUiDialogElementSelection : RrxUiDialogElementSelectionBase
    {
        /// <summary>
        /// Maps the id strings held in the selection list to their elements; it is disposed
        /// together with the dialog.
        /// </summary>
        private readonly RrxMap mDocumentMaterialsMap = new RrxMap();

        private String mHelpFileName;
        private String mHelpPage;

        /// <summary>
        /// A picker titled title, with the help page given. The list captions titleAll and
        /// titleSelection have no place in the base dialog, whose labels are its own.
        /// </summary>
        public RrxUiDialogElementSelection(RrxPrompt prompt, String title, String titleAll, String titleSelection, String helpFileName, String helpPage)
        {
            Text = title;
            mHelpFileName = helpFileName;
            mHelpPage = helpPage;
        }

        public override void getDataFromDialog()
        {
            // The collected elements replace whatever the array held before.
            RrxElementIdArray data = mData as RrxElementIdArray;
            if (data != null)
            {
                data.clear();
                for (int n = 0; n < mDataTo.size(); ++n)
                {
                    // Entries that are not strings, or whose id has no element in the map, are
                    // skipped without notice.
                    string odbID = mDataTo.getAt(n) as String;
                    if (odbID != null)
                    {
                        Element e = mDocumentMaterialsMap.getValue(odbID) as Element;
                        if (e != null)
                            data.Append(e);
                    }
                }
            }
            else
                RrxUtil.dbgMessage("RrxUiDialogElementSelection Data member is not of RrxElementIdArray type!");
        }

        // Summary:
        //     Get the help page associated with this dialog.
        //
        // Parameters:
        //   helpFileName:
        //     A string reference to store the parameters of the dialog.
        //
        //   helpPage:
        //     A string reference to store the parameters of the dialog.
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            helpFileName = mHelpFileName;
            helpPage = mHelpPage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Base disposal runs first; the finally makes sure the map is disposed even if
                    // that base disposal throws.
                    base.Dispose(true);
                }
                finally
                {
                    mDocumentMaterialsMap.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
