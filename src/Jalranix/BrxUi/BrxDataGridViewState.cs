using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
   /// <summary>
   /// Saved grid layout: column widths, order and visibility, and sort state. -1 in either sort
   /// field means no sort is recorded.
   /// </summary>
   public class BrxDataGridViewState
   {
      public BrxIntArray mColWidths = null;
      public BrxIntArray mColOrder = null;
      public BrxIntArray mColVisibility = null;
      public int mSortColumn = -1;
      public int mSortOrder = -1;

      public BrxDataGridViewState()
      {
         mColWidths = new BrxIntArray();
         mColOrder = new BrxIntArray();
         mColVisibility = new BrxIntArray();
         mSortColumn = -1;
         mSortOrder = -1;
      }
   }
}
