/*
 * Wraps a Revit document as a sortable key. Two complete keys are equal when both the project
 * information UniqueId and the path name agree. A key without a document, project information or
 * path sorts before every complete one. DrxDocumentMap stores these keys, compares them against
 * plain Document objects, and sets Document on its active key to switch or clear the active
 * document. Disposing releases nothing and leaves the wrapped document alone.
 */
using System;

using Autodesk.Revit.Attributes;

using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;

using Document = Autodesk.Revit.DB.Document;
using DrxCmdData = Autodesk.Revit.UI.ExternalCommandData;

namespace Jalranix
{
    namespace DrxData
    {
        public class DrxDocumentId : System.IComparable, System.IDisposable
        {
            /// <summary>
            /// May be null, which the parameterless constructor leaves it as, and the Document
            /// setter can change it at any time, so CompareTo checks it on every call.
            /// </summary>
            private Document mDocument;

            public DrxDocumentId(Document document)
            {
                mDocument = document;
            }

            public DrxDocumentId()
            {
                mDocument = null;
            }

            public virtual int CompareTo(object obj)
            {
                if (obj == null)
                    return 1;

                int nResult;

                // A key with no document, no project information or no path sorts before
                // every complete key; two such keys compare by path name, a missing document first.
                if (mDocument == null || mDocument.ProjectInformation == null || mDocument.PathName == null)
                {
                    Document otherDoc = null;
                    // These are exact type tests: an object of a class derived from DrxDocumentId
                    // does not match, and the method returns -1.
                    if (obj.GetType() == typeof(DrxDocumentId))
                        otherDoc = ((DrxDocumentId)obj).mDocument;
                    else if (obj.GetType() == typeof(Document))
                        otherDoc = (Document)obj;
                    else
                        return -1;
                    if (otherDoc != null && otherDoc.ProjectInformation != null && otherDoc.PathName != null)
                        return -1;
                    if (mDocument == null || otherDoc == null)
                        return (mDocument == null ? 0 : 1) - (otherDoc == null ? 0 : 1);
                    return string.CompareOrdinal(mDocument.PathName, otherDoc.PathName);
                }

                // From here this key is complete. An incomplete DrxDocumentId on the other side
                // yields 1, the mirror of the -1 returned in the branch above, so both directions
                // of a comparison agree.
                if (obj.GetType() == typeof(DrxDocumentId))
                {
                    Document objDoc = ((DrxDocumentId)obj).mDocument;
                    if (objDoc == null)
                        return 1;
                    if (objDoc.ProjectInformation == null)
                        return 1;
                    if (((DrxDocumentId)obj).mDocument.PathName == null)
                        return 1;

                    // The UniqueId decides first, and the path only separates documents whose
                    // project information UniqueId is the same. Both use culture-aware string
                    // CompareTo, unlike the ordinal compare used between incomplete keys.
                    nResult = mDocument.ProjectInformation.UniqueId.CompareTo(((DrxDocumentId)obj).mDocument.ProjectInformation.UniqueId);
                    if (nResult != 0)
                        return nResult;

                    return mDocument.PathName.CompareTo(((DrxDocumentId)obj).mDocument.PathName);
                }

                if (obj.GetType() == typeof(Document))
                {
                    if (((Document)obj).ProjectInformation == null)
                        return 1;
                    if (((Document)obj).PathName == null)
                        return 1;

                    nResult = mDocument.ProjectInformation.UniqueId.CompareTo(((Document)obj).ProjectInformation.UniqueId);
                    if (nResult != 0)
                        return nResult;

                    return mDocument.PathName.CompareTo(((Document)obj).PathName);
                }

                // Any other argument type sorts before a complete key.
                return 1;
            }

            public Document Document
            {
                get
                {
                    return mDocument;
                }
                set
                {
                    mDocument = value;
                }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
