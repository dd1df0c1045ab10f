using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// A working-element data manager that can fix up the data of an element that was cloned.
   /// </summary>
   public interface DrxIClonedElements : DrxIWorkingElementData
   {
      /// <summary>
      /// Fixes up the parameters data of an element that was cloned.
      /// </summary>
      ResultStatus fixClonedElementData(DrxParametersData data);
   }
}
