using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
   /// <summary>
   /// Holds resources in the project that follow the project's culture.
   /// </summary>
   public interface DrxIProjectResourceHandler
   {
      ResultStatus resetProjectResource();
      ResultStatus setCultureToProjectResource(Culture culture);
   }
}
