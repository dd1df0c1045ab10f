using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
   /// <summary>
   /// One floor area total of the area calculation (gross, construction or net floor area): its
   /// area, share and whether it comes from the selection. The country data (DIN 277 ranges or
   /// enclosures) hangs in CustomDataArray and reads Area, Percent, UseSelection and GFAType from
   /// here.
   /// </summary>
   public class DrxFloorDataBase : DrxStandardData
   {
      public enum EGFAType
      {
         kGFA = 0,
         kCFA,
         kNRA
      }

      private double mdArea;
      private double mdAreaWOReduction;
      private int mnPieces;
      private double mdPercent;
      // A new floor area takes each total from its selection (the floor area dialog's selection
      // buttons are checked by default); the dialog lets one of the three become the formula.
      private YesNo mUseSelection = YesNo.kYes;
      private EGFAType mGFAType = EGFAType.kGFA;

      /// <summary>
      /// Created through the standard manager, which attaches the country's custom data; null when
      /// no standard manager is set.
      /// </summary>
      public static DrxFloorDataBase createInstance()
      {
         DrxIStandardManager manager = DrxAreaCalculationInternationalizationManager.instance().StandardManager;
         if (manager == null)
            return null;
         DrxStandardData outData = null;
         manager.createData(ref outData, (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kFloorData);
         return outData as DrxFloorDataBase;
      }

      public void reset()
      {
         mdArea = 0.0;
         mdAreaWOReduction = 0.0;
         mnPieces = 0;
      }

      public void addArea(double area)
      {
         mdArea += area;
      }

      public void addArea(double area, double areaWOReduction, int pieces)
      {
         mdArea += area;
         mdAreaWOReduction += areaWOReduction;
         mnPieces += pieces;
      }

      /// <summary>
      /// Sets this area to data1 plus or minus data2 (gross = construction + net, and so on).
      /// </summary>
      public void addAreas(DrxFloorDataBase data1, DrxFloorDataBase data2, bool bAdd)
      {
         if (data1 != null && data2 != null)
            mdArea = data1.Area + (bAdd ? data2.Area : -data2.Area);
      }

      public double getArea()
      {
         return mdArea;
      }

      public bool hasArea()
      {
         return DrxUtilDb.compare(mdArea, 0.0) != CompareStatus.kEquals;
      }

      public double Area
      {
         get { return mdArea; }
         set { mdArea = value; }
      }

      public double AreaWOReduction
      {
         get { return mdAreaWOReduction; }
      }

      public int Pieces
      {
         get { return mnPieces; }
      }

      public double Percent
      {
         get { return mdPercent; }
         set { mdPercent = value; }
      }

      public YesNo UseSelection
      {
         get { return mUseSelection; }
         set { mUseSelection = value; }
      }

      public EGFAType GFAType
      {
         get { return mGFAType; }
         set { mGFAType = value; }
      }
   }
}
