using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
   /// <summary>
   /// Hands out the elements of one kind in the project.
   /// </summary>
   public interface DrxIElementHandler
   {
      /// <summary>
      /// Fills the caller's ElementArray in place with every element in the project.
      /// </summary>
      ResultStatus getAllElementsInProject(ElementArray elements);
   }
}
