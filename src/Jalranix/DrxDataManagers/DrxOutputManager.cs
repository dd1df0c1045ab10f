using System.Collections.Generic;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// The area calculation's output manager as its callers use it: the schedule text of a by-edges
   /// reduction, and a reset after each command.
   /// </summary>
   public class DrxOutputManager
   {
      private static DrxOutputManager mpManager = null;

      public static DrxOutputManager instance()
      {
         if (mpManager == null)
            mpManager = new DrxOutputManager();
         return mpManager;
      }

      /// <summary>
      /// The reduction of each edge of the subarea as lengths, in edge order, for a schedule.
      /// </summary>
      public string reduction2StringForSubarea(DrxSubRoomData subRoom)
      {
         if (subRoom == null || DrxUtilDb.unitConverter == null)
            return string.Empty;
         List<string> texts = new List<string>();
         foreach (double reduction in subRoom.ByEdgesReduction)
         {
            string text = null;
            DrxUtilDb.unitConverter.toString(Units.kLength, reduction, ref text);
            texts.Add(text);
         }
         return string.Join(" / ", texts);
      }

      /// <summary>
      /// The manager keeps nothing between commands.
      /// </summary>
      public void reset()
      {
      }
   }
}
