namespace Jalranix.DrxEnums
{
   // Enums of the Drx family that part 005 uses and 006's DrxEnums.cs does not hold
   // (written after the Rrx family's copies).

   public enum UpdateStatus
   {
      kInvalid = -1,
      kUpdated = 0,
      kUpdating = 1,
      kNotUpdated = 2
   };

   public enum YesNo
   {
      kNone = -1,
      kNo = 0,
      kYes = 1
   };
}

namespace Jalranix.DrxEnums
{
   public enum WorkingElementDataContext
   {
      kClonedElements = 0,
      kImportData,
      kChangeStandard,
      kUpdateReferenceIds
   };

   /// <summary>
   /// What a standard manager's createData is asked to build.
   /// </summary>
   public enum LoadStandardDataWhat
   {
      kApplicationOptions = 0
   };
}
