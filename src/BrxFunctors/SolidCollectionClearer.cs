/*
 * Holds a Revit solid collection and empties it when op_FunctionCall runs, printing a console line
 * first; with a null collection the call does nothing.
 */
using System.Collections.Generic ;
using Autodesk.Revit.DB           ;

namespace BrxFunctors
{
   internal class SolidCollectionClearer
   {
      ICollection<Solid> collection_ ;

      public SolidCollectionClearer( ICollection<Solid> coll )
      {
         collection_ = coll ;
      }

      public void op_FunctionCall()
      {
         if ( null != collection_ )
         {
            System.Console.WriteLine("Clearing collection!");
            collection_.Clear();
         }
      }
   }
}
