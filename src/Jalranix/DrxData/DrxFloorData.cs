using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.PrilavelData;

namespace Jalranix.DrxData
{
   /// <summary>
   /// The floor area of the area calculation (one floor area tag): its gross, construction and net
   /// floor area totals, the entries picked for each (selection) and the entries the calculation
   /// makes for each (formula).
   /// </summary>
   public class DrxFloorData : DrxParametersData
   {
      private readonly DrxFloorDataBase mGFAData;
      private readonly DrxFloorDataBase mCFAData;
      private readonly DrxFloorDataBase mNFAData;
      private readonly DrxFloorAreaGFADataArray mGFASelectionData = new DrxFloorAreaGFADataArray();
      private readonly DrxFloorAreaCFADataArray mCFASelectionData = new DrxFloorAreaCFADataArray();
      private readonly DrxFloorAreaNFADataArray mNFASelectionData = new DrxFloorAreaNFADataArray();
      private readonly DrxFloorAreaGFADataArray mGFAFormulaData = new DrxFloorAreaGFADataArray();
      private readonly DrxFloorAreaCFADataArray mCFAFormulaData = new DrxFloorAreaCFADataArray();
      private readonly DrxFloorAreaNFADataArray mNFAFormulaData = new DrxFloorAreaNFADataArray();

      public DrxFloorData()
      {
         // The totals carry the country data of the current standard where one is set.
         mGFAData = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
         mCFAData = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
         mNFAData = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
         mGFAData.GFAType = DrxFloorDataBase.EGFAType.kGFA;
         mCFAData.GFAType = DrxFloorDataBase.EGFAType.kCFA;
         mNFAData.GFAType = DrxFloorDataBase.EGFAType.kNRA;
      }

      /// <summary>
      /// Computes the three totals again through the floor area algorithm of the current
      /// standard, validating the selected entries first.
      /// </summary>
      public ResultStatus computeAreas(DrxFloorAreaCalculationContext context)
      {
         DrxAlgorithmStandard algorithm = null;
         ResultStatus status = DrxAreaCalculationManager.instance().createAlgorithm(ref algorithm, (int)AlgorithmType.kFloorData);
         DrxAlgorithmFloorAreaCompute floorAlgorithm = algorithm as DrxAlgorithmFloorAreaCompute;
         if (status != ResultStatus.kOk || floorAlgorithm == null)
            return ResultStatus.kFail;

         using (floorAlgorithm)
         {
            floorAlgorithm.set(context, true);
            status = floorAlgorithm.init();
            if (status == ResultStatus.kOk)
               status = floorAlgorithm.run();
            floorAlgorithm.end();
         }
         return status;
      }

      /// <summary>
      /// Validates the selected entries of the totals taken from a selection (one step of the
      /// algorithm for each gross and construction entry, one for the net rooms). Entries that no
      /// longer validate are dropped when bRemoveInvalid is set.
      /// </summary>
      public ResultStatus validateData(DrxAlgorithm algorithm, bool bRemoveInvalid)
      {
         ResultStatus status = ResultStatus.kOk;
         if (mGFAData.UseSelection == YesNo.kYes)
         {
            for (int i = mGFASelectionData.size() - 1; i >= 0; --i)
            {
               DrxFloorAreaGFAData item = mGFASelectionData.getAt(i) as DrxFloorAreaGFAData;
               if (item != null && item.validateData() != ResultStatus.kOk)
               {
                  status = ResultStatus.kNoSelection;
                  if (bRemoveInvalid)
                     mGFASelectionData.removeAt(i);
               }
               algorithm?.makeStep();
            }
         }
         if (mCFAData.UseSelection == YesNo.kYes)
         {
            // The construction entries carry no check of their own: one step each.
            for (int i = 0; i < mCFASelectionData.size(); ++i)
               algorithm?.makeStep();
         }
         if (mNFAData.UseSelection == YesNo.kYes)
         {
            for (int i = mNFASelectionData.size() - 1; i >= 0; --i)
            {
               PrilavelRoomData item = mNFASelectionData.getAt(i) as PrilavelRoomData;
               if (item != null && DrxFloorAreaNFADataArray.validateData(item) != ResultStatus.kOk)
               {
                  status = ResultStatus.kNoSelection;
                  if (bRemoveInvalid)
                     mNFASelectionData.removeAt(i);
               }
            }
            algorithm?.makeStep();
         }
         return status;
      }

      /// <summary>
      /// Attaches the country data of the current standard to every entry.
      /// </summary>
      public void checkCustomData()
      {
         mGFASelectionData.checkCustomData();
         mCFASelectionData.checkCustomData();
         mGFAFormulaData.checkCustomData();
         mCFAFormulaData.checkCustomData();
      }

      /// <summary>The three totals' country data, which the floor area tag keeps.</summary>
      System.Collections.Generic.IEnumerable<DrxCustomData> totalsCustomData()
      {
         foreach (DrxFloorDataBase total in new[] { mGFAData, mCFAData, mNFAData })
         {
            for (int i = 0; i < total.CustomDataArray.size(); i++)
               if (total.CustomDataArray.getAt(i) is DrxCustomData data)
                  yield return data;
         }
      }

      /// <summary>
      /// Reads the three totals back from the floor area tag (as setParameters writes them), with
      /// their country data.
      /// </summary>
      public override ResultStatus getParameters(DrxPersistencyContext context)
      {
         if (context == null || context.Element == null)
            return ResultStatus.kInvalidInput;
         if (context.Type != PersistencyType.kElementParameters)
            return ResultStatus.kOk;

         string text = null;
         DrxParametersManager.instance().getParameter(context.Element, Parameters.kParACIGenericAnnotationExtendedData, ref text);
         foreach (string entry in (text ?? "").Split(';'))
         {
            string[] pair = entry.Split('=');
            double area;
            if (pair.Length == 2 && double.TryParse(pair[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out area))
            {
               foreach (DrxFloorDataBase total in new[] { mGFAData, mCFAData, mNFAData })
                  if (pair[0].Trim() == total.GFAType.ToString().Substring(1))
                     total.Area = area;
            }
         }
         foreach (DrxCustomData data in totalsCustomData())
            data.getParameters(context);
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Writes the floor area to its tag: the three totals and the rows of gross, construction
      /// and net floor area (name and area, the gross ones with their sign, the net ones by room
      /// number) to the tag's generic annotation data, which every standard's tag has, as
      /// "GFA=326.25; CFA=0; NRA=0; GFA area1=+326.25" (square feet); the totals' country data to
      /// the parameters its family names (the DIN 277-2016 enclosure areas). The rows' schedule
      /// parameters are written by the calculation's schedule export onto the area schedule tags.
      /// </summary>
      public override ResultStatus setParameters(DrxPersistencyContext context)
      {
         if (context == null || context.Element == null)
            return ResultStatus.kInvalidInput;
         if (context.Type != PersistencyType.kElementParameters)
            return ResultStatus.kOk;

         System.Collections.Generic.List<string> entries = new System.Collections.Generic.List<string>();
         foreach (DrxFloorDataBase total in new[] { mGFAData, mCFAData, mNFAData })
            entries.Add(total.GFAType.ToString().Substring(1) + "=" + format(total.Area, false));
         for (int i = 0; i < mGFASelectionData.size(); i++)
            if (mGFASelectionData.getAt(i) is DrxFloorAreaGFAData row)
               entries.Add(row.Name + "=" + format(row.Sign == YesNo.kYes ? row.Area : -row.Area, true));
         for (int i = 0; i < mCFASelectionData.size(); i++)
            if (mCFASelectionData.getAt(i) is DrxFloorAreaCFAData row)
               entries.Add(row.Name + "=" + format(row.Area, false));
         for (int i = 0; i < mNFASelectionData.size(); i++)
            if (mNFASelectionData.getAt(i) is PrilavelRoomData room)
               entries.Add("NRA " + room.Number + "=" + format(room[AreaCalculationType.kReal], false));
         ResultStatus status = DrxParametersManager.instance().setParameter(context.Element, Parameters.kParACIGenericAnnotationExtendedData, string.Join("; ", entries));

         foreach (DrxCustomData data in totalsCustomData())
            data.setParameters(context);
         return status;
      }

      static string format(double area, bool bSigned)
      {
         string text = area.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
         return (bSigned && area >= 0.0) ? "+" + text : text;
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            mGFASelectionData.Dispose();
            mCFASelectionData.Dispose();
            mNFASelectionData.Dispose();
            mGFAFormulaData.Dispose();
            mCFAFormulaData.Dispose();
            mNFAFormulaData.Dispose();
         }
         base.Dispose(disposing);
      }

      public DrxFloorDataBase GFAData { get { return mGFAData; } }
      public DrxFloorDataBase CFAData { get { return mCFAData; } }
      public DrxFloorDataBase NFAData { get { return mNFAData; } }
      public DrxFloorAreaGFADataArray GFASelectionData { get { return mGFASelectionData; } }
      public DrxFloorAreaCFADataArray CFASelectionData { get { return mCFASelectionData; } }
      public DrxFloorAreaNFADataArray NFASelectionData { get { return mNFASelectionData; } }
      public DrxFloorAreaGFADataArray GFAFormulaData { get { return mGFAFormulaData; } }
      public DrxFloorAreaCFADataArray CFAFormulaData { get { return mCFAFormulaData; } }
      public DrxFloorAreaNFADataArray NFAFormulaData { get { return mNFAFormulaData; } }
   }
}
