using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;

using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    // wrapper class for ElementId using RrxPersistency interface to store/return Revit.DB.Element
    public class RrxElementId : IComparable, RrxIPersistency, IDisposable
    {
        // local constant members
        private static Schema msPersistencySchema = null;

        // local data members
        private ElementId mElementId = null;           // Revit.DB.ElementId
        private Document mDocument;                 // needed to return Revit.Element
        private String mProjectTitle;               // used when Revit.Document is closed

        /// <summary>
        /// public constructor for an object
        /// </summary>
        /// <param name="id"></param>
        public RrxElementId(ElementId id)
        {
            // The id must name an element in the current document; otherwise GetElement returns
            // null and reading its Id throws.
            Element pElem = RrxContext.currentContext().document().GetElement(id);
            mElementId = new ElementId(pElem.Id.IntegerValue);
            // The document is captured here, so later lookups go to this document even after
            // another becomes current.
            mDocument = RrxContext.currentContext().document();
            // The title is kept in the same extension-free form that getElement(String, String,
            // String) compares against, e.g. "Tower.rvt" becomes "Tower".
            mProjectTitle = removeExt(RrxContext.currentContext().document().Title);
        }
        /// <summary>
        /// public constructor for an object
        /// </summary>
        /// <param name="id"></param>
        public RrxElementId(int id)
        {
            Element pElem = RrxContext.currentContext().document().GetElement(new ElementId(id));
            mElementId = new ElementId(pElem.Id.IntegerValue);
            mDocument = RrxContext.currentContext().document();
            mProjectTitle = removeExt(RrxContext.currentContext().document().Title);
        }
        /// <summary>
        /// default public constructor
        /// </summary>     
        public RrxElementId()
        {
            // An unset instance: isNull is true and getElement returns null without touching
            // mDocument.
            mElementId = null;
            mDocument = null;
            mProjectTitle = string.Empty;
        }
        /// <summary>
        /// destructor
        /// </summary>
        private void destroy()
        {
            // not needed
        }

        /// <summary>
        /// IComparable implementation
        /// </summary>
        /// <param name="obj">ElementId, RrxElementId or Element</param>
        /// <returns></returns>
        public virtual int CompareTo(Object obj)
        {
            // trap null object
            if (obj == null) return 1;

            // check if we have no data
            // return less
            if (this.mElementId == null) return -1;

            // compare two RrxElementId's
            if (obj.GetType() == typeof(RrxElementId))
            {
                // This is an exact type test, so a subclass of RrxElementId falls through to the
                // final return 1. An unset argument sorts below a set instance.
                if (((RrxElementId)obj).mElementId == null)
                    return 1;
                return this.mElementId.IntegerValue.CompareTo(((RrxElementId)obj).mElementId.IntegerValue);
            }

            // compare abstract Element
            if (obj.GetType() == typeof(Element)
                || obj.GetType().IsSubclassOf(typeof(Element)))
            {
                // Any Element subclass lands here. Only integer ids are compared, so elements from
                // different documents with the same id compare equal.
                if (((Element)obj).Id == null)
                    return 1;
                else
                    return this.mElementId.IntegerValue.CompareTo(((Element)obj).Id.IntegerValue);
            }

            // compare ElementId to this
            if (obj.GetType() == typeof(ElementId))
            {
                Element pElem = RrxContext.currentContext().document().GetElement((ElementId)obj);
                if (pElem == null)
                    return 1;
                else
                    return mElementId.IntegerValue.CompareTo(pElem.Id.IntegerValue);
            }

            // compare int to this
            if (obj.GetType() == typeof(int))
            {
                // The int is resolved in the current document, not in mDocument, before comparing.
                ElementId newElemId = new ElementId((int)obj);
                Element pElem = RrxContext.currentContext().document().GetElement(newElemId);
                if (pElem == null)
                    return 1;
                return mElementId.IntegerValue.CompareTo(pElem.Id.IntegerValue);
            }

            // treat everything else as just greater
            return 1;
        }

        /// <summary>
        /// get parameters from storage buffer
        /// </summary>
        /// <param name="context">current context</param>
        /// <returns></returns>
        public virtual ResultStatus getParameters(RrxPersistencyContext context)
        {
            // check for a valid storage buffer at this location
            if (context == null)
                return ResultStatus.kNullReference;
            RrxParameterBufferData pBuffer = context.BufferData;
            if (pBuffer == null)
                return ResultStatus.kNullReference;

            // read from storage buffer
            Element dummy = null;
            // A failed read resets the object, yet the method still reports SUCCESS. Only a
            // missing context or buffer is reported as an error.
            if (pBuffer.getParameter(ref dummy) == ResultStatus.kOk)
                setElement(dummy);
            else
                reset();

            return ResultStatus.kOk;
        }
        /// <summary>
        /// set parameters to storage buffer
        /// </summary>
        /// <param name="context">current context</param>
        /// <returns></returns>   
        public virtual ResultStatus setParameters(RrxPersistencyContext context)
        {
            // check for a valid storage buffer at this location
            if (context == null)
                return ResultStatus.kNullReference;
            RrxParameterBufferData pBuffer = context.BufferData;
            if (pBuffer == null)
                return ResultStatus.kNullReference;

            // add a single parameter
            Element elem = this.getElement();
            // An unset instance passes null here, because getElement returns null.
            return pBuffer.addParameter(elem);
        }

        /// <summary>
        /// create the entity and fill in the version and the unique id of the element
        /// </summary>
        /// <param name="entity">entity to fill out</param>
        public virtual void fillOutSchema(ref Entity entity)
        {
            Schema schema = getPersistencySchema();
            // Any entity passed in is replaced by a new one built on the persistency schema.
            entity = new Entity(schema);

            // version
            Field versionField = schema.GetField("Version");
            entity.Set(versionField, 100);

            // elementId
            Field elemIdField = schema.GetField("ElementID");
            // This marker string stands for "no element" and must match the one tested in
            // fillInSchema. The UniqueId is stored so that getElement(String) can resolve it
            // again, including in other open documents.
            string elemId = "00000000-0000-0000-0000-000000000000-00000000";
            Element pElem = getElement();
            if (pElem != null)
                elemId = pElem.UniqueId;
            entity.Set(elemIdField, elemId);
        }
        /// <summary>
        /// read the element from its unique id stored in the entity
        /// </summary>
        /// <param name="entity">entity to read from</param>
        public virtual void fillInSchema(Entity entity)
        {
            Schema schema = getPersistencySchema();

            // version
            Field versionField = schema.GetField("Version");
            entity.Get<int>(versionField);

            // elementId
            Field elemIdField = schema.GetField("ElementID");
            string elemId = entity.Get<string>(elemIdField);
            // The marker clears only mElementId; mDocument and mProjectTitle keep their values. If
            // the unique id no longer resolves, setElement(Element) ignores the null and the
            // previous state stays.
            if (elemId.CompareTo("00000000-0000-0000-0000-000000000000-00000000") == 0)
                mElementId = null;          // nothing to do
            else
                setElement(RrxElementId.getElement(elemId));
        }

        /// <summary>
        /// return schema for persistency - specify parameters to be copied to a buffer
        /// </summary>
        /// <returns></returns>
        public static Schema getPersistencySchema()
        {
            // This GUID must equal the one in getSchemaGUID and must not change, or entities
            // already saved in drawings can no longer be looked up.
            Guid guid = new Guid("3AE21D3C-54F2-4cd9-8B35-5D7430C2B847");

            // check if we already created the schema
            // note that this will flag an error if the same schema has
            // been created with different contents
            Schema schema = Schema.Lookup(guid);
            if (schema != null) return schema;

            // create new schema
            SchemaBuilder builder = new SchemaBuilder(guid);
            builder.SetSchemaName("RrxElementId");
            builder.SetReadAccessLevel(AccessLevel.Public);
            // Anyone may read the entity, but only an add-in with the vendor id set below may
            // write it.
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("JALRANIX");
            Guid appGUID = new Guid("00000000-0000-0000-0000-000000000000");
            builder.SetApplicationGUID(appGUID);

            // Field names must match the strings used in fillOutSchema and fillInSchema.
            FieldBuilder fieldBuilderInt = builder.AddSimpleField("Version", typeof(int));
            fieldBuilderInt.SetDocumentation("Version of the structure");

            FieldBuilder fieldBuilderString = builder.AddSimpleField("ElementID", typeof(string));
            fieldBuilderString.SetDocumentation("Id of the element");

            return builder.Finish();
        }
        /// <summary>
        /// return schema GUID
        /// </summary>
        /// <returns></returns>
        public static Guid getSchemaGUID()
        {
            Guid guid = new Guid("3AE21D3C-54F2-4cd9-8B35-5D7430C2B847");
            return guid;
        }

        /// <summary>
        /// return the Revit.DB.Element
        /// </summary>
        /// <returns></returns>
        public Element getElement()
        {
            ElementId elemId = mElementId;
            if (elemId == null) return null;
            // The lookup uses the stored document, not the current one. An element deleted since
            // then yields null.
            return mDocument.GetElement(elemId);
        }

        /// <summary>
        /// static method
        /// return the Revit.Element from its unique id and Document guid and project title
        /// important to be static because can be used for document other than local.
        /// </summary>
        /// <param name="elemUID"></param>
        /// <param name="docUID"></param>
        /// <param name="docTitle"></param>
        /// <returns></returns>
        public static Element getElement(String elemUID, String docUID, String docTitle)
        {
            Element elem = null;

            // get a list of matches on document title and doc UID
            List<Document> docMatchList = new List<Document>();
// Documents are filtered only when a title is given; a null or empty title goes straight to the
// current document.
if (false == String.IsNullOrEmpty(docTitle))
{
            foreach (Document doc in RrxContext.currentContext().application().Documents)
            {
                // A match needs a project document whose project information UniqueId equals
                // docUID and whose extension-free title equals docTitle.
                if (false == doc.IsFamilyDocument
                    && doc.ProjectInformation.UniqueId == docUID
                    && removeExt(doc.Title) == docTitle)
                {
                    docMatchList.Add(doc);
                }
            }
}
            // With no match, only the current document is searched. Otherwise the first matching
            // document that resolves the id wins, in Documents order.
            if (docMatchList.Count == 0)
                docMatchList.Add(RrxContext.currentContext().document());    // use local

            // check each one of the matches to see if we have a hit
            foreach (Document doc in docMatchList)
            { elem = doc.GetElement(elemUID); if (elem != null) break; }

            return elem;
        }

        /// <summary>
        /// get the Revit.DB.Element from its unique elementId.
        /// This could be optimized by restricting the search using the unique id, e.g., by xtracting
        /// the docId and titleProject, then finding a Document based upon that information than doing
        /// a complete search.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public static Element getElement(String uniqueId)
        {
            // The current document is tried first. Other open project documents are searched only
            // if that fails, and the first hit in Documents order wins. Family documents are
            // skipped.
            Element elem = RrxContext.currentContext().document().GetElement(uniqueId);

            // element wasn't local, do a search
            if (elem == null)
            {
                foreach (Document doc in RrxContext.currentContext().application().Documents)
                {
                    if (false == doc.IsFamilyDocument)
                    {
                        elem = null;
                        elem = doc.GetElement(uniqueId);
                        if (elem != null) break;
                    }
                }
                if (elem == null)
                    return null;
            }

            return elem;
        }

        /// <summary>
        /// get the Revit.DB.Element from the ElementId Interegr Value
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Element getElement(int id)
        {
            // create ElementId
            ElementId elemId = new ElementId(id);
            if (elemId == null) return null;

            // return the Revit.DB.Element
            Element elem = RrxContext.currentContext().document().GetElement(elemId);
            // Integer ids resolve only in the current document; no other open document is
            // searched.
            if (elem == null) return null;

            return elem;
        }
        
        /// <summary>
        /// return element from an ElementId
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Element getElement(Document doc, ElementId id)
        {
            if (id == null)
                return null;
            return doc.GetElement(id);
        }
        /// <summary>
        /// get element from current document with ElementId
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Element getElement(ElementId id)
        {
            Document doc = RrxContext.currentContext().document();
            return id == null ? null : doc.GetElement(id);
        }

        /// <summary>
        /// return the Revit.DB.Architecture.Room
        /// </summary>    
        /// <returns></returns>
        public Room getElementRoom()
        {
            return this.getElement() as Room;
        }
        /// <summary>
        /// return the Revit.AnnotationSymbolType
        /// </summary>    
        /// <returns></returns>
        public AnnotationSymbolType getElementAnnotationSymbolType()
        {
            return this.getElement() as AnnotationSymbolType;
        }
        /// <summary>
        /// return the Revit.Level
        /// </summary>    
        /// <returns></returns>
        public Level getElementLevel()
        {
            return this.getElement() as Level;
        }
        /// <summary>
        /// return the Revit.Revit.DB.View
        /// </summary>    
        /// <returns></returns>
        public View getElementView()
        {
            return this.getElement() as View;
        }
        /// <summary>
        /// return the Revit.RoomTag
        /// </summary>    
        /// <returns></returns>
        public RoomTag getElementRoomTag()
        {
            return this.getElement() as RoomTag;
        }
        /// <summary>
        /// return the Revit.View3D
        /// </summary>    
        /// <returns></returns>
        public View3D getElementView3D()
        {
            return this.getElement() as View3D;
        }
        /// <summary>
        /// return Revit.Opening
        /// </summary>    
        /// <returns></returns>
        public Opening getElementOpening()
        {
            return this.getElement() as Opening;
        }   
        /// <summary>
        /// return Revit.ElementType
        /// </summary>    
        /// <returns></returns>
        public ElementType getElementType()
        {
            return this.getElement() as ElementType;
        }       
        /// <summary>
        /// return Revit.FamilySymbol
        /// </summary>    
        /// <returns></returns>
        public FamilySymbol getElementFamilySymbol()
        {
            return this.getElement() as FamilySymbol;
        }

        /// <summary>
        /// set Revit.DB.Element members
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elemId"></param>
        public void setElement(Document doc, ElementId elemId)
        {
            // Null arguments leave the current state unchanged rather than clearing it; call reset
            // to clear.
            if (elemId != null && doc != null)
            {
                // A fresh ElementId is built from the integer value instead of keeping the
                // caller's instance.
                mElementId = new ElementId(elemId.IntegerValue);
                mDocument = doc;
                mProjectTitle = removeExt(doc.Title);
            }
        }
        /// <summary>
        /// set Revit.DB.Element members
        /// </summary>
        /// <param name="elemId"></param>
        public void setElement(ElementId elemId)
        {
            setElement(RrxContext.currentContext().document(), elemId);
        }
        /// <summary>
        /// set Revit.DB.Element members
        /// </summary>
        /// <param name="elem"></param>
        public void setElement(RrxElementId elemId)
        {
            if (elemId != null && elemId.mElementId != null)
            {
                mElementId = new ElementId(elemId.mElementId.IntegerValue);
                // Both instances then refer to the same Document object.
                mDocument = elemId.mDocument;
mProjectTitle = removeExt( elemId.mProjectTitle );
            }
        }
        /// <summary>
        /// set Revit.DB.Element members
        /// </summary>
        /// <param name="elem"></param>
        public void setElement(Element elem)
        {
            // A null element or id leaves the current state unchanged.
            if (elem != null && elem.Id != null)
            {
                mElementId = new ElementId(elem.Id.IntegerValue);
                mDocument = elem.Document;
                mProjectTitle = removeExt(elem.Document.Title);
            }
        }

        // purge the ".rvt" extension
        public static String removeExt( String s ) { return s.Replace( ".rvt", "" ).Replace( ".RVT", "" ); }

        /// <summary>
        /// reset object to null
        /// </summary>
        public void reset()
        { mElementId = null; mDocument = null; mProjectTitle = string.Empty; }

        /// <summary>
        /// return true if the RrxElementId is null (i.e., not set)
        /// </summary>
        /// <returns></returns>
        public bool isNull()
        {
            // Only the stored id decides this. A set instance whose element was deleted still
            // reports false, while getElement returns null.
            return mElementId == null;
        }       
        /// <summary>
        /// compare two RrxElementIds
        /// </summary>
        /// <param name="elemId"></param>
        public int compareTo(ElementId elemId)
        {
            // The argument is tested first, so an unset instance still compares greater than null.
            if (elemId == null)
                return 1;
            ElementId id = this.mElementId;
            if (id == null)
                return -1;
            return id.IntegerValue.CompareTo(elemId.IntegerValue);
        }
        /// <summary>
        /// compare two RrxElementIds
        /// </summary>
        /// <param name="elem"></param>
        public int compareTo(Element elem)
        {
            if (elem == null)
                return 1;
            if (this.mElementId == null)
                return -1;
            if (elem.Id == null)
                return 1;
            return this.mElementId.IntegerValue.CompareTo(elem.Id.IntegerValue);
        }

        /// <summary>
        /// return the ElementId member
        /// </summary>
        public ElementId ElementId
        {
            get
            {
                ElementId id = null;
                // The id is returned only while the element still resolves in the stored document;
                // otherwise this is null even when isNull is false.
                Element elem = this.getElement();
                if (elem != null)
                    id = elem.Id;
                return id;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // destroy holds nothing to release.
                destroy();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }   
    }
}
