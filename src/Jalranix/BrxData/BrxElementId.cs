using System;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
	///<summary>
	/// BrxElementId refers to a Revit element by its element id. This class is to be used, instead of Revit's native ElementId class, to refer to Revit elements.
	///</summary>
	public class BrxElementId : IComparable, BrxIPersistency, IDisposable
	{
		///<summary>
		/// Introduced constructor to create new BrxElementId with specified ElementId.
		///</summary>
		public BrxElementId(Autodesk.Revit.DB.ElementId id)
		{
			// A null Revit id is stored as id 0, which isNull treats as an empty reference, so the
			// instance never holds a null mElementId from this constructor.
			var currentId = 0;
			if (id != null)
			{
				currentId = id.IntegerValue;
			}
			// The id is copied into a new ElementId so later changes to the caller's object cannot
			// alter this reference.
			mElementId = new Autodesk.Revit.DB.ElementId(currentId);
		}

    		///<summary>
    		/// Introduced constructor to create new BrxElementId with specified ElementId.
    		///</summary>
        public BrxElementId(int id) => mElementId = new Autodesk.Revit.DB.ElementId(id);

    		///<summary>
    		/// Provides the possibility to create empty BrxElementId instance.
    		///</summary>
        public BrxElementId() => mElementId = null;

        private void release() {}

    		///<summary>
    		/// Overrides CompareTo method of the IComparable interface. Compares two elements by its IDs.
    		///</summary>
        public virtual int CompareTo(object obj)
        {
            // Any instance sorts after null, so null values go first in an ascending sort.
            if (obj == null) return 1;
            
            // Only the exact type matches here; a subclass of BrxElementId falls through to the
            // final return of 1.
            if (obj.GetType() == typeof(BrxElementId))
            {
                // both element ids can be null
                if ((mElementId == null || mElementId.IntegerValue < 0) && (((BrxElementId)obj).mElementId == null || ((BrxElementId)obj).mElementId.IntegerValue < 0))
                {
                    // Both sides count as empty, whether the id is null or negative, so all empty
                    // references compare equal. Id 0 is not included here even though isNull
                    // treats it as empty.
                    return 0;
                }
                if (mElementId == null)
                {
                	// ~0 is -1, so an empty reference sorts before a set one.
                	return ((BrxElementId)obj).mElementId == null ? 0 : ~0;
                }
                if (((BrxElementId)obj).mElementId == null)
                {
                    return 1;
                }
                return (mElementId.IntegerValue).CompareTo(((BrxElementId)obj).mElementId.IntegerValue);
            }
            // Elements are compared by their Id, so a BrxElementId can be searched against a list
            // of elements.
            if (obj.GetType() == typeof( Autodesk.Revit.DB.Element ) || obj.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.Element)))
            {
                if (mElementId == null)
                {
                    return ((Autodesk.Revit.DB.Element)obj).Id == null ? 0 : ~0;
                }
                if (((Autodesk.Revit.DB.Element)obj).Id == null)
                {
                    return 1;
                }
                return (mElementId.IntegerValue).CompareTo( ((Autodesk.Revit.DB.Element)obj).Id.IntegerValue );
            }
            // This branch matches only the exact ElementId type, and obj is already known to be
            // non-null here.
            if (obj.GetType()==typeof(Autodesk.Revit.DB.ElementId))
            {
                if (mElementId == null)
                {
                	return ((Autodesk.Revit.DB.ElementId)obj) == null ? 0 : ~0;
                }
                if (((Autodesk.Revit.DB.ElementId)obj)==null)
                {
                    return 1;
                }
                return (mElementId.IntegerValue).CompareTo( ((Autodesk.Revit.DB.ElementId)obj).IntegerValue );
            }
            // A boxed int is compared with IntegerValue. For example, id 12 against 7 gives 1.
            if (obj.GetType()==typeof(int))
            {
                var id = (int)obj;
                if (mElementId == null)
                {
                    // An empty reference sorts before any integer, including negative ones.
                    return -1;
                }
                return (mElementId.IntegerValue).CompareTo(id);
            }
            // Unsupported types always compare as greater, so they never report equality.
            return 1;
        }
        
        ///<summary>
        /// Get methods a parameter value from the persistency context and stores it in the internal variable mElementId. When the parameter can't be get from the passed persistency context it sets internal variable mElementId to null.
        ///</summary>
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            if (context == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            var pViewData = context.BufferData;
            if (pViewData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Autodesk.Revit.DB.Element pElement = null;
            // If the context yields no element, the reference becomes empty, yet the method still
            // returns eOk.
            if (pViewData.getParameter(ref pElement) == Jalranix.BrxEnums.ResultStatus.kOk)
            {
            	// setElement ignores an element whose Id is null and keeps the previous value in
            	// that case.
            	setElement(pElement);
            } 
            else
            {
                mElementId = null;
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

    		///<summary>
    		/// Set method writes the parameter value to persistency context.
    		///</summary>
        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            if (context == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            var pViewData = context.BufferData;
            if (pViewData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Autodesk.Revit.DB.Element pElement;
            // Empty references, meaning null, zero or negative ids, are written as a null element
            // so that reading back produces an empty reference.
            if (this.isNull()) pElement = null; else pElement = getElement(mElementId);
            return pViewData.addParameter(pElement);
        }

    		///<summary>
    		/// Gets revit element with the specified ElementId.
    		///</summary>
        public Autodesk.Revit.DB.Element getElement()
        {
            if (this.isNull() )
            {
                return null;
            }
            return getElement(mElementId);
        }
        
    		///<summary>
    		/// Gets revit element with the specified UniqueId.
    		///</summary>
        public static Autodesk.Revit.DB.Element getElement(string uniqueId)
        {
            if (uniqueId == null)
            {
                return null;
            }
            // The lookup always uses the document from the current context, so the result depends
            // on which document is active.
            var pElement = Jalranix.BrxUtils.BrxContext.currentContext().document().GetElement(uniqueId);
            if (pElement == null)
            {
                return null;
            }
            return pElement;
        }

    		///<summary>
    		/// Gets revit element with the specified integer id from the current document.
    		///</summary>
        public static Autodesk.Revit.DB.Element getElement(int id)
        {
            // The new ElementId is never null, so only the GetElement result decides whether null
            // is returned.
            var elemId = new Autodesk.Revit.DB.ElementId(id);
            if (elemId == null)
            {
                return null;
            }
            var pElement = Jalranix.BrxUtils.BrxContext.currentContext().document().GetElement(elemId);
            if (pElement == null)
            {
                return null;
            }
            return pElement;
        }
        
    		///<summary>
    		/// Gets revit element with the specified ElementId and with the specified document. When document isn't specified the current document is used.
    		///</summary>
        public static Autodesk.Revit.DB.Element getElement(Autodesk.Revit.DB.ElementId id, Autodesk.Revit.DB.Document document)
        {
            if (id == null)
            {
                return null;
            }
            Autodesk.Revit.DB.Element pElement;
            // A null document falls back to the current context's document.
            if (document != null)
            {
                pElement= document.GetElement(id);
            } 
            else
            {
                pElement = Jalranix.BrxUtils.BrxContext.currentContext().document().GetElement(id);
            }
            return pElement;
        }
        
        ///<summary>
        /// Gets revit element with the specified ElementId from the current document.
        ///</summary>
       	public static Autodesk.Revit.DB.Element getElement(Autodesk.Revit.DB.ElementId id)
        {
            if (id == null)
            {
                return null;
            }
            return Jalranix.BrxUtils.BrxContext.currentContext().document().GetElement(id);
        }
        
    		///<summary>
    		/// Gets room.
    		///</summary>
        public Autodesk.Revit.DB.Architecture.Room getElementRoom() => getElement() as Autodesk.Revit.DB.Architecture.Room;

    		///<summary>
    		/// Gets the annotation symbol type.
    		///</summary>
        public Autodesk.Revit.DB.AnnotationSymbolType getElementAnnotationSymbolType() => getElement() as Autodesk.Revit.DB.AnnotationSymbolType;

    		///<summary>
    		/// Gets level.
    		///</summary>
        public Autodesk.Revit.DB.Level getElementLevel() => getElement() as Autodesk.Revit.DB.Level;

    		///<summary>
    		/// Gets view.
    		///</summary>
        public Autodesk.Revit.DB.View getElementView() => getElement() as Autodesk.Revit.DB.View;

    		///<summary>
    		/// Gets room tag.
    		///</summary>
        public Autodesk.Revit.DB.Architecture.RoomTag getElementRoomTag() => getElement() as Autodesk.Revit.DB.Architecture.RoomTag;

    		///<summary>
    		/// Gets view3D.
    		///</summary>
        public Autodesk.Revit.DB.View3D getElementView3D() => getElement() as Autodesk.Revit.DB.View3D;

    		///<summary>
    		/// Gets opening.
    		///</summary>
        public Autodesk.Revit.DB.Opening getElementOpening() => getElement() as Autodesk.Revit.DB.Opening;

    		///<summary>
    		/// Gets element type.
    		///</summary>
        public Autodesk.Revit.DB.ElementType getElementType() => getElement() as Autodesk.Revit.DB.ElementType;
    		
    		///<summary>
    		/// Gets family.
    		///</summary>
        public Autodesk.Revit.DB.Family getElementFamily() => getElement() as Autodesk.Revit.DB.Family;

    		///<summary>
    		/// Gets wall.
    		///</summary>
        public Autodesk.Revit.DB.Wall getElementWall() => getElement() as Autodesk.Revit.DB.Wall;

    		///<summary>
    		/// Gets family symbol.
    		///</summary>
        public Autodesk.Revit.DB.FamilySymbol getElementFamilySymbol() => getElement() as Autodesk.Revit.DB.FamilySymbol;

    		///<summary>
    		/// Sets ElementId using another ElementId.
    		///</summary>
        public void setElement(Autodesk.Revit.DB.ElementId elemId)
        {
            if (elemId != null)
            {
                // A null argument leaves the current value unchanged; use reset to clear it.
                mElementId = new Autodesk.Revit.DB.ElementId(elemId.IntegerValue);
            }
        }

    		///<summary>
    		/// Sets ElementId using another BrxElementId.
    		///</summary>
        public void setElement(BrxElementId elemId)
        {
            if (elemId != null)
            {
                // An empty source, including zero or a negative id, clears this reference instead
                // of copying the non-positive id.
                if (!elemId.isNull())
                {
                    mElementId = new Autodesk.Revit.DB.ElementId(elemId.mElementId.IntegerValue);
                }
                else
                {
                    mElementId = null;
                }
            }
        }

    		///<summary>
    		/// Sets ElementId using Revit element.
    		///</summary>
        public void setElement(Autodesk.Revit.DB.Element elem)
        {
        	// A null element or a null Id leaves the current value unchanged.
        	if (elem != null && elem.Id != null)
            {
                mElementId = new Autodesk.Revit.DB.ElementId(elem.Id.IntegerValue);
            }
        }

    		///<summary>
    		/// Makes BrxElementId null.
    		///</summary>
        public void reset() => mElementId = null;

				///<summary>
    		/// Checks whether the element id is null or not.
    		///</summary>
        public bool isNull()
        {
            if (mElementId == null)
            {
                return true;
            }
            // Zero and negative ids count as null. CompareTo, however, treats only negative ids as
            // empty, so id 0 behaves differently there.
            return mElementId.IntegerValue <= 0 ? true : false;
        }

    		///<summary>
    		/// Gets internal element id.
    		///</summary>
        public Autodesk.Revit.DB.ElementId ElementId => mElementId;

        /// <summary>
        /// Only managed state exists here, so there is nothing to release when the finalizer path
        /// passes false.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        	if (disposing)
        	{
        		this.release();
        	}
        }

    		///<summary>
    		/// Provides explicit dispose method. 
    		///</summary>
        public void Dispose()
        {
        	this.Dispose(true);
        	GC.SuppressFinalize(this);
        }

	    Autodesk.Revit.DB.ElementId mElementId;
    }
}
