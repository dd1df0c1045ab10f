using System;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// Owns the dissection tag and dissection number families (and their legacy copies) and hands
   /// their pairs to cloning and legacy import, as the floor manager does for the floor area tag.
   /// </summary>
   public class DrxDissectionManager : DrxIClonedElements, DrxIImportData, IDisposable
   {
      private readonly DrxFamily mDissectionTagFamily = new DrxFamily();
      private readonly DrxFamily mDissectionNumberFamily = new DrxFamily();
      private readonly DrxFamily mDissectionTagFamilyACL = new DrxFamily();
      private readonly DrxFamily mDissectionNumberFamilyACL = new DrxFamily();
      private static DrxDissectionManager mpManager = null;

      public static DrxDissectionManager instance()
      {
         if (mpManager == null)
            mpManager = new DrxDissectionManager();
         return mpManager;
      }

      /// <summary>
      /// Cloning maps each family to itself, legacy import maps each legacy family onto the current one.
      /// </summary>
      public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData)
      {
         if (elementHandlerManagerData == null)
            return ResultStatus.kInvalidData;
         if (context == WorkingElementDataContext.kClonedElements)
         {
            elementHandlerManagerData.add(mDissectionTagFamily, mDissectionTagFamily);
            elementHandlerManagerData.add(mDissectionNumberFamily, mDissectionNumberFamily);
         }
         else if (context == WorkingElementDataContext.kImportData)
         {
            elementHandlerManagerData.add(mDissectionTagFamilyACL, mDissectionTagFamily);
            elementHandlerManagerData.add(mDissectionNumberFamilyACL, mDissectionNumberFamily);
         }
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Dissection tags carry no data of their own.
      /// </summary>
      public virtual ResultStatus getData(WorkingElementDataContext context, Element elem, ref object data)
      {
         data = null;
         return ResultStatus.kNotExecutable;
      }

      /// <summary>
      /// A cloned dissection number that lost its room is deleted (as the height-under-roof
      /// manager does with its cloned symbols); one that still has its room stays.
      /// </summary>
      public virtual ResultStatus fixClonedElementData(DrxParametersData data)
      {
         if (data == null || data.Element == null)
            return ResultStatus.kInvalidData;
         DrxDissectionNumberData numberData = data as DrxDissectionNumberData;
         if (data.GetType() != typeof(DrxDissectionNumberData))
            return ResultStatus.kNotCompatible;
         return numberData.Room == null ? DrxUtil.deleteElement(data.Element, true) : ResultStatus.kOk;
      }

      /// <summary>
      /// Places a dissection number for imported number data at its stored location, in its
      /// owner view, and writes the number's parameters onto it (as the room group and floor
      /// managers do for their tags).
      /// </summary>
      public virtual ResultStatus setData(WorkingElementDataContext context, DrxImportData data)
      {
         if (data == null)
            return ResultStatus.kInvalidData;
         if (context != WorkingElementDataContext.kImportData || !(data.ParametersData is DrxDissectionNumberData))
            return ResultStatus.kOk;
         mDissectionNumberFamily.getFamilyTypes();
         return DrxElementFactory.instance().newInstance(data, mDissectionNumberFamily.FirstAnnotationSymbolType);
      }

      public virtual ResultStatus validateData(WorkingElementDataContext context, object data)
      {
         return ResultStatus.kOk;
      }

      public virtual ResultStatus endSetData(WorkingElementDataContext context)
      {
         return ResultStatus.kOk;
      }

      public void reset()
      {
         mDissectionTagFamily.reset();
         mDissectionNumberFamily.reset();
         mDissectionTagFamilyACL.reset();
         mDissectionNumberFamilyACL.reset();
      }

      public DrxFamily DissectionTagFamily { get { return mDissectionTagFamily; } }
      public DrxFamily DissectionNumberFamily { get { return mDissectionNumberFamily; } }
      public DrxFamily DissectionTagFamilyACL { get { return mDissectionTagFamilyACL; } }
      public DrxFamily DissectionNumberFamilyACL { get { return mDissectionNumberFamilyACL; } }

      public void Dispose()
      {
         mDissectionTagFamily.Dispose();
         mDissectionNumberFamily.Dispose();
         mDissectionTagFamilyACL.Dispose();
         mDissectionNumberFamilyACL.Dispose();
      }
   }
}
