/*
 * Tests whether elements interfere with one reference body, caching each element's body by element
 * id so that repeat tests reuse it. setBodyReference installs the reference body. elementInterfere
 * rejects elements cheaply by bounding box when it can and otherwise runs a body interference
 * test. getElementBody exposes the cached bodies. The object owns the reference body and every
 * cached body, and disposes them when it is disposed.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUtils
{
    public class RrxElementGeometry : IDisposable
    {
        /// <summary>
        /// Fetched lazily from RrxViewsManager as a temporary 3D view at the body manager's detail
        /// level, then reused for every bounding box lookup.
        /// </summary>
        protected View mView;
        /// <summary>
        /// Margin added to each side of an element's box before the prefilter. While it is null the
        /// prefilter is skipped.
        /// </summary>
        protected XYZ mPoint;
        protected readonly RrxBoundingBoxXYZ mBoxReference = new RrxBoundingBoxXYZ();
        /// <summary>
        /// Keyed by Element.Id.IntegerValue; the values are RrxBody objects owned by this instance.
        /// </summary>
        protected readonly RrxIntInfoSortedArray mElementBodyList = new RrxIntInfoSortedArray();
        protected RrxBody mBodyReference;

        /// <summary>
        /// Walks the cache from last entry to first, disposing each stored value that is
        /// IDisposable, then disposes the reference body. Entries whose getAt fails are skipped,
        /// and the list itself is left for Dispose.
        /// </summary>
        private void disposeElementBodies()
        {
            int i;
            object pvUserData = null;
            i = mElementBodyList.Count - 1;
            {
                int nId = 0;
                pvUserData = null;
                if (i >= 0)
                {
                    do
                    {
                        if ((mElementBodyList.getAt(i, ref nId, ref pvUserData) == ResultStatus.kOk) && (pvUserData != null))
                        {
                            IDisposable tempDisposable = pvUserData as IDisposable;
                            if (tempDisposable != null)
                            {
                                tempDisposable.Dispose();
                            }
                            pvUserData = null;
                        }
                        i--;
                    }
                    while (i >= 0);
                }
            }
            RrxBody body = mBodyReference;
            if (body != null)
            {
                 body.Dispose();
                 mBodyReference = null;
            }
        }

        /// <summary>
        /// A null body leaves the current reference in place. Otherwise the old reference is
        /// disposed and replaced, either by a new RrxBody built from body or by its lifted body
        /// when dLiftedBodyElevation is positive. The body passed in is never disposed here.
        /// </summary>
        public void setBodyReference(RrxBody body, double dLiftedBodyElevation)
        {
            if (body != null)
            {
                RrxBody Body = mBodyReference;
                if (Body != null)
                {
                    Body.Dispose();
                    mBodyReference = null;
                }
                if (dLiftedBodyElevation > 0)
                {
                    mBodyReference = body.getLiftedBody(dLiftedBodyElevation);
                }
                else
                {
                    mBodyReference = new RrxBody(body);
                }

                RrxBody body1 = mBodyReference;
                if (body1 != null)
                {
                    body1.switchToAModelerBody();
                }
            }
        }

        /// <summary>
        /// Returns kBodiesDoNotInterfere for a null element, when no view is available, when the
        /// box test fails, or when no body can be obtained.
        /// </summary>
        public RrxBodyInterferenceType elementInterfere(Element element, RrxBody elementBody, double dCheckVolumeMinim)
        {
            RrxBody Body;
            BoundingBoxXYZ box;
            View view = null;
            int nElementId = 0;


            if (element == null)
            {
                return RrxBodyInterferenceType.kBodiesDoNotInterfere;
            }

            if (mView == null)
            {
                RrxViewsManager rrxViewsManger = RrxViewsManager.instance();
                View tempView = null;
                rrxViewsManger.getTemporary3DView(ref tempView, RrxBodyManager.instance().DetailLevel);
                mView = tempView;
            }

            view = mView;
            if(view == null)
            {
                 return RrxBodyInterferenceType.kBodiesDoNotInterfere;
            }

            box = element.get_BoundingBox(view);
            if( box != null && mPoint != null && mBodyReference != null)
            {
                mBoxReference.reset();
                // Grows the box by mPoint on each side. With mPoint (1,1,1) and a box from (0,0,0)
                // to (2,2,2), the test box runs from (-1,-1,-1) to (3,3,3).
                mBoxReference.add(box.Min - mPoint);
                mBoxReference.add(box.Max + mPoint);
                if (!mBodyReference.BoundingBox.intersect(mBoxReference))
                {
                    return RrxBodyInterferenceType.kBodiesDoNotInterfere;
                }
            }

            // A cached body wins over elementBody, so a body passed on a later call for the same
            // element is ignored.
            Body = mElementBodyList.getAt(element.Id.IntegerValue, ref nElementId) as RrxBody;
            if (Body == null)
            {
                // With a positive minimum, an elementBody smaller than that minimum is replaced by
                // its lifted body at the fixed amount 0.463436. Otherwise a new RrxBody from
                // elementBody is used, or the body manager's body when none is passed.
                if (dCheckVolumeMinim > 0)
                {
                    if (elementBody != null && elementBody.Volume< dCheckVolumeMinim)
                    {
                        Body = elementBody.getLiftedBody(0.463436);
                    }
                    else
                    {
                        Body = elementBody != null ? new RrxBody(elementBody) : RrxBodyManager.instance().getBody(element);
                    }
                }
                else if (elementBody != null)
                {
                    Body = new RrxBody(elementBody);
                }
                else
                {
                    Body =  RrxBodyManager.instance().getBody(element);
                }

                if (Body == null)
                {
                    return RrxBodyInterferenceType.kBodiesDoNotInterfere;
                }
                // Cached before use, so later calls for the same element skip building it.
                mElementBodyList.insertSorted(element.Id.IntegerValue, Body);
                Body.switchToAModelerBody();
            }
            return Body.bodyInterfere(mBodyReference, 0.000001, 0, true, true);
        }

        /// <summary>
        /// Passes -1, so no volume check runs.
        /// </summary>
        public RrxBodyInterferenceType elementInterfere(Element element, RrxBody elementBody)
        {
            return elementInterfere(element, elementBody, -1);
        }

        /// <summary>
        /// Returns only a body already cached by elementInterfere, or null, and that body stays
        /// owned by this object.
        /// </summary>
        public RrxBody getElementBody(Element element)
        {
            int nElementId = 0;
            if (element == null)
            {
                return null;
            }
            return mElementBodyList.getAt(element.Id.IntegerValue, ref nElementId) as RrxBody;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeElementBodies();
                }
                finally
                {
                    try
                    {
                        mElementBodyList.Dispose();
                    }
                    finally
                    {
                        mBoxReference.Dispose();
                    }
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
