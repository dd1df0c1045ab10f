/*
 * Identifies data by a Guid that starts empty and gets a value from setNewId or from another
 * handle, and can point to a BrxObjectData. Handles compare and order by that Guid alone, and
 * persistence reads and writes only the Guid through the context's buffer. BrxHandleArray is a
 * BrxArray subclass whose disposal runs its own cleanup before the base one.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
   public partial class BrxHandle : BrxIData, BrxIPersistency, IDisposable
   {
       /// <summary>
       /// Reads the id from the context's buffer (as the element id arrays read theirs).
       /// </summary>
       public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
       {
           if (context == null || context.BufferData == null)
               return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
           return context.BufferData.getParameter(ref mId);
       }

       /// <summary>
       /// Writes only mId; the reference flag, object data id and object data are not persisted, so
       /// a handle read back by getParameters carries just the id.
       /// </summary>
       public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
       {
           if (context == null || context.BufferData == null)
               return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
           return context.BufferData.addParameter(mId);
       }

      //
      // Constructor
      //
      public BrxHandle([MarshalAs(UnmanagedType.U1)]bool bReference)
      {
         // A new handle counts as null for isNull until setNewId, setHandle, copyFrom or
         // getParameters gives it an id.
         mbIsReference = bReference;
         mObjectData = null;
         mId = Guid.Empty;
      }

      //
      // Destructor
      //
      private void destroy()
      {
      }

      public virtual int CompareTo(object obj, int context)
      {
         return CompareTo(obj);
      }

      /// <summary>
      /// Orders handles by their Guid; a bare Guid is compared with this handle's id.
      /// </summary>
      public virtual int CompareTo(object obj)
      {
         BrxHandle other = obj as BrxHandle;
         if (other != null)
         {
            return mId.CompareTo(other.mId);
         }
         if (obj is Guid)
         {
            return mId.CompareTo((Guid)obj);
         }
         // Any other object, null included, gives 1, so the handle sorts after it; equals(null) is
         // therefore false.
         return 1;
      }
      public virtual object getDataId(int context)
      {
         return mId;
      }
      public virtual object createNew(Jalranix.BrxEnums.NewDataType newDataType)
      {
         return null;
      }
      /// <summary>
      /// Copies all four fields, unlike setHandle, which copies only the id and object data and
      /// keeps this handle's reference flag and object data id.
      /// </summary>
      public virtual void copyFrom(object obj, int context)
      {
         BrxHandle handle = obj as BrxHandle;
         if (handle != null)
         {
            mbIsReference = handle.mbIsReference;
            mId = handle.mId;
            mObjectDataId = handle.mObjectDataId;
            mObjectData = handle.mObjectData;
         }
      }

      //
      // operators
      // 
      public BrxHandle op_Assign(BrxHandle data)
      {
         // Returns this so assignments can be chained; a null argument leaves the handle
         // unchanged.
         setHandle(data);
         return this;
      }

      //
      // methods
      //
      [return: MarshalAs(UnmanagedType.U1)]
      public bool isNull()
      {
         return mId == Guid.Empty;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public bool equals(BrxHandle handle)
      {
         // Two handles are equal when their Guids match, whatever object data they point to.
         return (CompareTo(handle) == 0) ? true : false;
      }
      public void setHandle(BrxHandle handle)
      {
         if (handle != null)
         {
            mId = handle.mId;
            mObjectData = handle.mObjectData;
         }
      }
      public void reset()
      {
         // Clears only the id; object data and the other fields remain.
         mId = Guid.Empty;
      }
      public void setNewId()
      {
         // Guid.NewGuid gives a random id, so after this call the handle no longer equals handles
         // that shared its old id.
         mId = Guid.NewGuid();
      }
      public override string ToString()
      {
         return string.Format("Id: {0}\nObjectDataId: {1}\nIsReference: {2}", mId, mObjectDataId, mbIsReference);
      }
      //
      // properties
      //
      public BrxObjectData ObjectData
      {
         get { return mObjectData; }
         set { mObjectData = value; }
      }
      /// <summary>
      /// Returns the Guid boxed as ValueType, so callers cast it back to Guid.
      /// </summary>
      public ValueType Id
      {
         get { return mId; }
      }
      //
      // members
      //
      private bool mbIsReference;
      private Guid mId;
      /// <summary>
      /// Set only through copyFrom in this class; otherwise it stays Guid.Empty.
      /// </summary>
      private Guid mObjectDataId;
      private BrxObjectData mObjectData;

      //
      // protected
      //
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
      {
         if (disposing)
         {
            destroy();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }  // End of class BrxHandle

   //
   // Helper class to overrule Compare method
   //
   public class BrxHandleArray : Jalranix.BrxUtils.BrxArray
   {
      public BrxHandleArray()
      {
      }

      private void destroy()
      {
      }
      
      //
      // protected
      //

      // methods
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
      {
         // Own cleanup runs first, and base disposal follows in finally so it happens even if
         // destroy throws; on the finalizer path only the base class is called.
         if (disposing == true)
         {
            try
            {
               destroy();
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
            base.Dispose(false);
      }
   }  // End of class BrxHandleArray
}  // End of namespace Jalranix.BrxData
