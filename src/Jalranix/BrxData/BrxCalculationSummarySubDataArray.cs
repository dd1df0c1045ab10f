/*
 * Keeps a list of summary records whose area and volume can be accumulated, plus a list of
 * per-column flags. The constructor takes its default data from the record type and fills the
 * flags with zeros, disposing itself if setup throws. addTotalsFrom merges another list into this
 * one by adding each source record's area and volume to its match here.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
   public class BrxCalculationSummarySubDataArray : BrxArray
   {
      #region -- properties --
      public readonly BrxIntArray ColumnContainsData;
      #endregion

      #region -- constructors and destructor --
      public BrxCalculationSummarySubDataArray()
      {
         ColumnContainsData = new BrxIntArray();
         // Stays false if a step below throws, so the finally block disposes the partly built
         // object.
         bool return_ = false;
         try
         {
            mDefaultData = BrxCalculationSummarySubData.mDefaultData;
            resetColumnVisibilityState();
            return_ = true;
         }
         finally
         {
            if (!return_)
            {
               Dispose();
            }
         }
      }
      #endregion

      #region -- methods --
      public BrxEnums.ResultStatus addTotalsFrom(BrxCalculationSummarySubDataArray totalsSrc)
      {
         if (totalsSrc == null)
         {
            return BrxEnums.ResultStatus.kNullReference;
         }

         for (int i = 0, c = totalsSrc.size(); i < c; ++ i)
         {
            BrxCalculationSummarySubData tmpSrcRecordC = totalsSrc.getAt(i) as BrxCalculationSummarySubData;
            // Entries that are not summary records are skipped.
            if (tmpSrcRecordC == null)
            {
               continue;
            }
            int tmpCurRecordIndex = 0;
            BrxCalculationSummarySubData tmpCurRecord;
            if (!find(tmpSrcRecordC, ref tmpCurRecordIndex))
            {
               // When find gives no match, a record with the source's name is appended and then
               // receives the source totals below.
               tmpCurRecord = new BrxCalculationSummarySubData(tmpSrcRecordC.Name, 0);
               add(tmpCurRecord);
            }
            else
            {
               tmpCurRecord = getAt(tmpCurRecordIndex) as BrxCalculationSummarySubData;
            }
            if (tmpCurRecord != null)
            {
               tmpCurRecord.Area += tmpSrcRecordC.Area;
               tmpCurRecord.Volume += tmpSrcRecordC.Volume;
            }
         }

         return BrxEnums.ResultStatus.kOk;
      }

      public void resetColumnVisibilityState()
      {
         ColumnContainsData.Clear();
         // Always leaves exactly 23 flags, each 0.
         for (int i = 0; i < 23; ++ i)
         {
            ColumnContainsData.Add(0);
         }
      }
      #endregion
   };
}
