using System;

namespace Jalranix.DrxData
{
   /// <summary>
   /// Data object that can be compared, identified, created and copied within a given context
   /// </summary>
   public interface DrxIData : IComparable
   {
      /// <summary>
      /// The extra context value selects which fields take part in ordering, so the same pair can
      /// compare differently under another context.
      /// </summary>
      int CompareTo(object obj, int context);
      object getDataId(int context);
      object createNew();
      /// <summary>
      /// Copies the state of obj into this instance. The context picks which members are copied, as
      /// with CompareTo.
      /// </summary>
      void copyFrom(object obj, int context);
   }

   public interface DrxIMembers
   {
      string getMemberString(int context);
   }
}
