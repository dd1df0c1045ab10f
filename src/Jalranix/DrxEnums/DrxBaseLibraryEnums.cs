namespace Jalranix.DrxEnums
{
   // Enums of the Drx family's base library.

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

namespace Jalranix.DrxEnums
{
   /// <summary>
   /// Task dialog buttons; combinations are bitwise ORs, e.g. kYesNoCancel 14 = 2 | 4 | 8.
   /// </summary>
   public enum TaskDialogButtons
   {
      kInvalid = -10,
      kNone = 0,
      kOk = 1,
      kYes = 2,
      kNo = 4,
      kCancel = 8,
      kRetry = 16,
      kClose = 32,
      kOption1 = 64,
      kOption2 = 128,
      kOption3 = 256,
      kOption4 = 512,
      kYesNo = 6,
      kYesNoCancel = 14,
      kRetryCancel = 24,
      kOkCancel = 9
   };
}

namespace Jalranix.DrxEnums
{
   /// <summary>
   /// Statuses the XML parser keeps on its stack; File is the file level, 0.
   /// </summary>
   public enum ParserStatus
   {
      File = 0
   };
}

namespace Jalranix.DrxEnums
{
   /// <summary>
   /// The kinds of body DrxBodyManager.BodyType selects; normal, 0, is the default.
   /// </summary>
   public enum BodyType
   {
      kBodyTypeNormal = 0
   };
}
