using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
   /// <summary>
   /// Data that reads and writes itself through a persistency context.
   /// </summary>
   public interface DrxIPersistency
   {
      ResultStatus getParameters(DrxPersistencyContext context);
      ResultStatus setParameters(DrxPersistencyContext context);
   }
}
