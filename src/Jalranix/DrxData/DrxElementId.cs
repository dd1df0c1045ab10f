/*
 * Keeps a private copy of a Revit element id, resolves it to an Element through the document of
 * DrxContext.currentContext(), and moves it in and out of a persistency buffer as an Element. The
 * id may be missing, and any id of zero or below also counts as null for isNull, setParameters and
 * getElement, while CompareTo treats only a missing id as empty. Every setter builds a new
 * ElementId from the integer value rather than storing the caller's object. The static getElement
 * overloads let other classes resolve raw ids the same way.
 */
using System;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.DrxData
{
    public class DrxElementId : IComparable, DrxIPersistency, IDisposable
    {
        #region Private Members

        /// <summary>
        /// A null field means no element; a non-null id of zero or below is still reported as null
        /// by isNull.
        /// </summary>
        protected Autodesk.Revit.DB.ElementId mElementId;

        #endregion

        #region Constructor & Destructor

        public DrxElementId(Autodesk.Revit.DB.ElementId id)
        {
            // A null id becomes ElementId(0), not a null field, so isNull reports true but
            // CompareTo orders it as the integer 0.
            int iValue = 0;
            if(id != null)
            {
                iValue = id.IntegerValue;
            }
            mElementId = new Autodesk.Revit.DB.ElementId(iValue);
        }
        public DrxElementId(int id)
        {
            mElementId = new Autodesk.Revit.DB.ElementId(id);
        }

        /// <summary>
        /// Starts empty; setElement or getParameters must fill it before getElement returns
        /// anything.
        /// </summary>
        public DrxElementId()
        {
            mElementId = null;
        }

        private void disposeManaged()
        {
        }


        #endregion

        #region Implementation of IComparable

        /// <summary>
        /// Orders by the integer value of the id against another DrxElementId, any Element, an
        /// ElementId or a boxed int. A missing id sorts before a present one. A null argument or
        /// any other type makes this instance sort after it. Example: ids 5 and 9 give
        /// 5.CompareTo(9) = -1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            // Exact type test: a derived instance such as DrxElementIdIntId does not match here
            // and falls through to the last branch, which returns 1.
            if (obj.GetType() == typeof(DrxElementId))
            {
                if (mElementId == null)
                {
                    // ~0 is -1, so an empty wrapper sorts before one that holds an id and equals
                    // another empty one.
                    return (((DrxElementId)obj).mElementId == null) ? (int)0 : ~(int)0;
                }
                else
                {
                    if (((DrxElementId)obj).mElementId == null)
                        return 1;
                    else
                        return mElementId.IntegerValue.CompareTo(((DrxElementId)obj).mElementId.IntegerValue);
                }
            }
            else if (obj.GetType() == typeof(Element) || obj.GetType().IsSubclassOf(typeof(Element)))
            {
                if (mElementId == null)
                {
                    return (((Element)obj).Id == null) ? (int)0 : ~(int)0;
                }
                else
                {
                    if (((Element)obj).Id == null)
                        return 1;
                    else
                        return mElementId.IntegerValue.CompareTo(((Element)obj).Id.IntegerValue);
                }
            }
            else if (obj.GetType() == typeof(Autodesk.Revit.DB.ElementId))
            {
                if (mElementId == null)
                {
                    return ((Autodesk.Revit.DB.ElementId)obj == null) ? (int)0 : ~(int)0;
                }
                else
                {
                    if ((Autodesk.Revit.DB.ElementId)obj == null)
                        return 1;
                    else
                        return mElementId.IntegerValue.CompareTo(((Autodesk.Revit.DB.ElementId)obj).IntegerValue);
                }
            }
            else if (obj.GetType() == typeof(int))
            {
                int valueInside = (int)obj;
                if (mElementId == null)
                {
                    // An empty wrapper sorts before every integer, including 0 and negatives.
                    return -1;
                }
                else
                    return mElementId.IntegerValue.CompareTo(valueInside);
            }
            else
            {
                return 1;
            }
        }


        #endregion

        #region Implementation of IPersistency

        /// <summary>
        /// Populate the object with context set from transaction
        /// </summary>
        /// <param name="context">Current context.</param>
        public virtual ResultStatus getParameters(DrxPersistencyContext context)
        {
            if (context == null)
                return ResultStatus.kNullReference;

            DrxParameterBufferData data = context.BufferData;
            if (data == null)
                return ResultStatus.kNullReference;

            Autodesk.Revit.DB.Element element = null;
            // If the buffer yields no element, the id is cleared. If it yields a null element with
            // kOk, setElement(Element) ignores it and the previous id stays. Either way kOk is
            // returned.
            if (data.getParameter(ref element) == ResultStatus.kOk)
            {
                this.setElement(element);
            }
            else
            {
                this.mElementId = null;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets element data in the current context.
        /// </summary>
        /// <param name="context">Current context.</param>
        /// <returns>Success or reason of fail.</returns>
        public virtual ResultStatus setParameters(DrxPersistencyContext context)
        {
            if (context == null)
                return ResultStatus.kNullReference;

            Autodesk.Revit.DB.Element element;
            DrxParameterBufferData data = context.BufferData;
            if (data == null)
                return ResultStatus.kNullReference;
            // Ids of zero or below are written as a null element instead of being resolved.
            if (isNull())
                element = null;
            else
                element = getElement(this.mElementId);
            // The buffer is cast to DrxBufferData to append the element, and the status of that
            // add is returned.
            return ((DrxBufferData)data).addParameter(element);
        }

        #endregion

        #region Public Members

        public Autodesk.Revit.DB.Element getElement()
        {
            if (isNull())
                return null;

            return getElement(this.mElementId);
        }

        /// <summary>
        /// Looks up by unique id string in the current context's document; null input gives null
        /// without touching the context.
        /// </summary>
        public static Autodesk.Revit.DB.Element getElement(string uniqueId)
        {
            if (uniqueId == null)
                return null;

            Autodesk.Revit.DB.Element item = DrxContext.currentContext().document().GetElement(uniqueId);
            if (item == null)
                return null;
            return item;
        }
        /// <summary>
        /// Builds a fresh ElementId from the integer and resolves it in the current document;
        /// unknown ids yield null.
        /// </summary>
        public static Autodesk.Revit.DB.Element getElement(int id)
        {
            Autodesk.Revit.DB.ElementId elemId = new Autodesk.Revit.DB.ElementId(id);
            if (elemId == null)
                return null;

            Autodesk.Revit.DB.Element item = DrxContext.currentContext().document().GetElement(elemId);
            if (item == null)
                return null;
            return item;
        }
        public static Autodesk.Revit.DB.Element getElement(Autodesk.Revit.DB.ElementId id)
        {
            if (id == null)
                return null;

            return DrxContext.currentContext().document().GetElement(id);
        }
        /// <summary>
        /// Each typed getter resolves the element and casts it with as, so a wrong type, an empty
        /// id or an unresolved id all give null.
        /// </summary>
        public Room getElementRoom()
        {
            return this.getElement() as Room;
        }
        public AnnotationSymbolType getElementAnnotationSymbolType()
        {
            return this.getElement() as AnnotationSymbolType;
        }

        public Level getElementLevel()
        {
            return this.getElement() as Level;
        }
        public View getElementView()
        {
            return this.getElement() as View;
        }
        public RoomTag getElementRoomTag()
        {
            return this.getElement() as RoomTag;
        }
        public View3D getElementView3D()
        {
            return this.getElement() as View3D;
        }
        public Opening getElementOpening()
        {
            return this.getElement() as Opening;
        }
        public ElementType getElementType()
        {
            return this.getElement() as ElementType;
        }
        public Family getElementFamily()
        {
            return this.getElement() as Family;
        }
        public Wall getElementWall()
        {
            return this.getElement() as Wall;
        }

        /// <summary>
        /// Sets the pointer of this element
        /// </summary>
        public void setElement(Autodesk.Revit.DB.ElementId elemId)
        {
            // A null id is ignored, keeping whatever id was stored before; reset is the way to
            // clear it.
            if (elemId == null)
                return;
            this.mElementId = new Autodesk.Revit.DB.ElementId(elemId.IntegerValue);
        }
        /// <summary>
        /// Sets the pointer of this element
        /// </summary>
        public void setElement(DrxElementId elemId)
        {
            if (elemId != null)
            {
                // An empty source (null field or id at or below zero) clears this id rather than
                // copying its value, while a null source changes nothing.
                if (!elemId.isNull())
                {
                    this.mElementId = new Autodesk.Revit.DB.ElementId(elemId.mElementId.IntegerValue);
                }
                else
                {
                    mElementId = null;
                }
            }
        }

        public void setElement(Autodesk.Revit.DB.Element elem)
        {
            // Null elements are ignored, leaving the current id in place.
            if (elem == null || elem.Id == null)
                return;

            this.mElementId = new Autodesk.Revit.DB.ElementId(elem.Id.IntegerValue);
        }

        public void reset()
        {
            this.mElementId = null;
        }

        /// <summary>
        /// Check if the Entity is Null
        /// </summary>
        public bool isNull()
        {
            if (mElementId == null)
                return true;
            // Example: ids 0 and -1 both report null; 1 and above do not.
            return mElementId.IntegerValue > 0 ? false : true;
        }

        #endregion

        #region Properties

        public Autodesk.Revit.DB.ElementId ElementId { get { return this.mElementId; } }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// disposeManaged is empty, so disposing releases nothing beyond the finalization
        /// suppression done in Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposeManaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }



}
