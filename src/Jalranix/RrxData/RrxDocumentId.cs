/*
 * Wraps a Revit Document so it can be ordered against another wrapper or a bare Document. Order
 * compares the project information's unique id first and the path second, after settling missing
 * documents or paths. Disposal releases nothing and never closes the wrapped document.
 */
namespace Jalranix.RrxData
{
    using System;
    using System.Runtime.CompilerServices;
    using Autodesk.Revit.DB;

    public class RrxDocumentId : IComparable, IDisposable
    {
        private Document mDocument;

        public RrxDocumentId(Document document)
        {
            this.mDocument = document;
        }

        public RrxDocumentId()
        {
            this.mDocument = null;
        }

        /// <summary>
        /// A wrapper whose document or path is missing sorts before any non-null argument, even
        /// another such wrapper, because this check runs before the argument is inspected.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            int num;
            if (obj == null)
            {
                return 1;
            }
            if ((this.mDocument == null) || (this.mDocument.PathName == null))
            {
                return -1;
            }
            // Exact type match, so subclasses of this wrapper or of Document fall through to the
            // final return of 1.
            if (obj.GetType() == typeof(RrxDocumentId))
            {
                Document mDocument = ((RrxDocumentId) obj).mDocument;
                if (mDocument == null)
                {
                    return 1;
                }
                if (mDocument.PathName == null)
                {
                    return 1;
                }
                // Equal ids fall back to paths, so "A.rvt" against "B.rvt" gives a negative
                // result.
                num = this.mDocument.ProjectInformation.UniqueId.CompareTo(((RrxDocumentId) obj).mDocument.ProjectInformation.UniqueId);
                if (num != 0)
                {
                    return num;
                }
                return this.mDocument.PathName.CompareTo(((RrxDocumentId) obj).mDocument.PathName);
            }
            if (obj.GetType() == typeof(Document))
            {
                if (((Document) obj).PathName == null)
                {
                    return 1;
                }
                num = this.mDocument.ProjectInformation.UniqueId.CompareTo(((Document) obj).ProjectInformation.UniqueId);
                if (num != 0)
                {
                    return num;
                }
                return this.mDocument.PathName.CompareTo(((Document) obj).PathName);
            }
            return 1;
        }

        /// <summary>
        /// Empty in the base; overrides add their own cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Document Document
        {
            get
            {
                return this.mDocument;
            }
            set
            {
                this.mDocument = value;
            }
        }
    }
}
