/*
 * Wraps a piece of geometry that is held either as a Revit Solid or as a native modeler body
 * pointer, with mbUseSolid choosing which form the other members read. Bodies are built from
 * elements (setGeometry and createBodyFromIdset, which unites the solids of an element and the
 * elements it references), from extrusions or from ready solids. They are then combined by boolean
 * operations, tested for interference, cut into touching profiles, projected onto planes or
 * triangulated over a face's UV box. Cached faces, edges, bounding box and curves must be dropped
 * whenever the solid changes, which setSolid and setIsModified do. RrxBodyManager's active-element
 * set stops recursive builds from revisiting an element, and the static mThreadBody is the only
 * input of doMergeCoplanarEntities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Jalranix.RrxData;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure.StructuralSections;


using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxGeometry;
using System.Threading;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.RrxUtils
{
    public partial class RrxBody : IComparable, RrxIUpdater, IDisposable
    {
        /// <summary>
        /// Orders bodies first by storage mode and then by content. Null and non-RrxBody arguments
        /// sort before this body, because 1 is returned for them. Two solid-mode bodies give only 0
        /// or 1, so this is an equality test rather than a full ordering. Two modeler-mode bodies
        /// are ordered by the pointer value cut down to 32 bits.
        /// </summary>
        public virtual unsafe int CompareTo(Object obj)
        {
            if (obj == null) return 1;

            if (!(obj is RrxBody)) return 1;

            int iResult;
            // A modeler-mode body (false) sorts before a solid-mode body (true), since
            // bool.CompareTo puts false first; bodies in different modes are never equal.
            iResult = mbUseSolid.CompareTo((obj as RrxBody).mbUseSolid);
            if (iResult != 0) return iResult;

            if (mbUseSolid)
            {
                // Solid.Equals decides equality here; any inequality reports 1 no matter which
                // side would be larger.
                if (!m_Solid.Equals((obj as RrxBody).m_Solid)) return 1;
                else return 0;
            }
            else
            {
                // The pointer is cast to long and then to int, so two addresses that differ only
                // in their upper 32 bits compare as equal.
                return ((int)(long)m_Body).CompareTo((int)(long)(obj as RrxBody).m_Body);
            }
        }

        #region RrxIUpdater Implementation
        public virtual UpdateStatus getUpdateStatus()
        {
            return mUpdateStatus;
        }
        /// <summary>
        /// Setting kNotUpdated marks every ancestor as not updated as well, because each parent's
        /// setUpdateStatus repeats this check. The climb stops at the first parent already in
        /// kNotUpdated. Other statuses are stored locally and never passed up.
        /// </summary>
        public virtual void setUpdateStatus(UpdateStatus status)
        {
            mUpdateStatus = status;
            if (mUpdateParent != null)
            {
                // Skipping a parent that is already kNotUpdated keeps a long chain from being
                // walked again and ends the recursion.
                if (status == UpdateStatus.kNotUpdated
                && mUpdateParent.getUpdateStatus() != UpdateStatus.kNotUpdated)
                {
                    mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
                }
            }
        }
        /// <summary>
        /// Resolves the element through the current context's document and rebuilds the geometry
        /// from it. A null ElementId gives kInvalidData, and the element found may itself be null
        /// when it is passed on.
        /// </summary>
        public virtual ResultStatus update(RrxUpdateContextData updateContext)
        {
            if (updateContext.ElementId == null) return ResultStatus.kInvalidData;
            Element pElem = RrxContext.currentContext().document().GetElement(updateContext.ElementId);
            return setGeometry(pElem, updateContext);
        }
        public virtual RrxIUpdater getUpdateParent()
        {
            return mUpdateParent;
        }

        public virtual void setUpdateParent(RrxIUpdater updater)
        {
            mUpdateParent = updater;
        }
        #endregion

        #region Operators
        //! \brief Operator.

        public unsafe void op_Assign(Solid solid)
        {
            // Replaces the content with the given solid and puts the body in solid mode. The
            // modeler pointer, bounding box, cached curves, transform and element id are all reset
            // first, so nothing from the old content survives. A null solid leaves the body
            // unchanged.
            unsafe
            {
                if (solid != null)
                {
                    // The pointer is only set to null here, without calling removeAmodelerBody.
                    this.m_Body = ((AModeler.Body*)0);
                    this.mbUseSolid = true;
                    this.mBoundingBox.reset();
                    this.mSolidCurves.Clear();
                    if (this.mbUseSolid)
                    {
                        this.mSolidTransform = (null);
                    }
                    this.mElementId.reset();
                    // setSolid also clears the cached face and edge arrays, so later getSolidFaces
                    // calls read the new solid.
                    setSolid(solid);
                }
            }
        }
        /// <summary>
        /// Turns the ring into a flat CurveArray and passes it to the CurveArray overload. A null
        /// ring gives kInvalidData, and a failing getCurves returns its status unchanged.
        /// </summary>
        public ResultStatus extrude(RrxGeRing ring, XYZ extrusionVector, double elevation)
        {
            CurveArray arr = new CurveArray();

            if (ring == null) return ResultStatus.kInvalidData;

            if (arr == null) return ResultStatus.kInvalidData;

            ResultStatus retStatus = ring.getCurves(arr);
            if (retStatus != ResultStatus.kOk) return retStatus;

            return extrude(arr, extrusionVector, elevation);
        }
        /*!
            \be extrudes the profiles into the direction of the given vector.
            \param profile input profile 
            \param extrusionVector input direction vector
            \param elevation input offset from sketch plane
            \return returns ResultStatus
        */
        public ResultStatus extrude(RrxGeProfile profile, XYZ extrusionVector, double elevation)
        {
            CurveArrArray arr = new CurveArrArray();
            if (profile == null) return ResultStatus.kInvalidData;

            if (arr == null) return ResultStatus.kInvalidData;

            ResultStatus retStatus = profile.getCurves(arr);
            if (retStatus != ResultStatus.kOk) return retStatus;

            return extrude(arr, extrusionVector, elevation);
        }

        /// <summary>
        /// The single-profile and multi-profile CurveArray forms both forward to the five-argument
        /// overload with the flags true and false.
        /// </summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true, false);
        }

        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector)
        {
            return extrude(xyzArray, extrusionVector, true);
        }

        public ResultStatus extrude(CurveArray arr, XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true, false);
        }

        /*
           Extrudes a sequence of CurveArrays (each containing a sequence of curves
           that project to a closed, contiguous 2d profile -- basically a closed, 
           contiguous group of curves from collections stored in BoundarySegment)
           and unions these extrusions using a series of operations akin to:
           Solid s = BooleanOperationsUtils.ExecuteBooleanOperation(
               s, <next extrusion>, BooleanOperationsType.Union);
           to construct a single Solid.  Unfortunately, unioning can be slow and 
           numerically finicky (causing unioning to fail).
        */
        public ResultStatus extrude(IList<IList<BoundarySegment>> bsaa, XYZ extrusionVector, double zOffset)
        {
            // Each non-null loop is extruded into a temporary body and united into this one. The
            // returned status is the one from the last processed loop, so an earlier failure can
            // be hidden by a later success. An empty or all-null outer list returns kOk and leaves
            // the body untouched.
            ResultStatus status = ResultStatus.kOk;

            foreach (IList<BoundarySegment> bsa in bsaa)
            {
                if (bsa == null) continue;

                RrxBody b = new RrxBody();

                // A loop whose extrusion fails is not united, but the loop continues with the next
                // one.
                status = b.extrude(bsa, extrusionVector, zOffset);

                if (b != null)
                {
                    // boolOper2 unites the temporary body into this one; the temporary body is
                    // then disposed so its geometry is released before the next loop.
                    if (status == ResultStatus.kOk)
                        status = boolOper2(b, RrxBoolOperType.kBoolOperUnite);
                    b.Dispose();
                    b = null;
                }
            }
            return status;
        }

        /// <summary>
        /// Gathers the curve of each boundary segment, skipping segments whose GetCurve returns
        /// null, and extrudes them as one CurveArray. The using block disposes the array only after
        /// the extrusion has run.
        /// </summary>
        public ResultStatus extrude(IList<BoundarySegment> bsa, XYZ extrusionVector, double zOffset)
        {
            CurveArray arr = null;

            using (arr = new CurveArray())
            {
                foreach (BoundarySegment bs in bsa)
                {
                    Curve c = bs.GetCurve();
                    if (c != null)
                    {
                        arr.Append(c);
                    }
                }
                ResultStatus status = extrude(arr, extrusionVector, zOffset);

                return status;
            }
        }
        #endregion

        #region Public Methods

        /*! 
            \brief Constructs a boudary representations of the specified class.
            \details description
            \param pElem \b input argument contains the class of the new boundary representation.
        */
        public virtual ResultStatus setGeometry(Element pElem)
        {
            // The list of referenced elements is filled by getReferences. When it stays null, the
            // element is built on its own; otherwise it is built together with its references.
            List<ElementId> pPathReferenceSet = null;

            if (pElem == null)
                return ResultStatus.kInvalidData;

            // Walls that RrxUtil flags as replacements of demolished filling get no geometry, and
            // the method still reports kOk.
            if (pElem.GetType() == typeof(Wall) && RrxUtil.isWallReplacementOfDemolishedFilling(pElem))
            {
                return ResultStatus.kOk;
            }

            // Registering the element before any nested work lets createBodyFromIdset skip it if
            // it shows up again among the references, which would otherwise recurse without end.
            RrxBodyManager.instance().ActiveElementsForSetGeometry.add(pElem);

            // BUGFIX: free previously created ModelBody;
            removeAmodelerBody();

            // Also fills mIsElemFromGroup, which is later copied to the bodies built for
            // referenced elements.
            RrxCacheManager.instance().getReferences(pElem, ref mIsElemFromGroup, ref pPathReferenceSet);
            if (pPathReferenceSet == null)
            {
                try
                {
                    // Any exception from the single-element build is caught and discarded, so the
                    // method still removes the element from the active set and returns kOk.
                    setGeometry(pElem, null);
                }
                catch (Exception) { }
            }
            else
            {
                // The references are stored in the cache before the combined body is built from
                // the element and its id set with the manager's geometry options.
                Options options = RrxBodyManager.instance().getGeometryOptions();
                RrxCacheManager.instance().setElementReferences(pElem, pPathReferenceSet);

                createBodyFromIdset(pElem.Id, pPathReferenceSet, options);
            }
            // Removed by integer id, while it was added as an element, so the active set must
            // accept both keys for the pair to match.
            RrxBodyManager.instance().ActiveElementsForSetGeometry.remove(pElem.Id.IntegerValue);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets solid mode and stores either a copy or the caller's own solid. Without a copy,
        /// later in-place operations such as boolOperSolid2 change the caller's solid too. kFail is
        /// returned only when the stored solid is null.
        /// </summary>
        public ResultStatus setGeometryFromSolid(Solid solid, bool makeSolidCopy)
        {
            if (solid == null) return ResultStatus.kInvalidData;
            ResultStatus status = ResultStatus.kOk;

            mbUseSolid = true;
            if (makeSolidCopy)
            {
                setSolid(RrxSolid.copySolid(solid));
            }
            else
            {
                setSolid(solid);
            }

            status = m_Solid == null ? ResultStatus.kFail : ResultStatus.kOk;

            return status;
        }
        /*!
            \brief Called in update to paint the Solid.
            \details Use Case: Diagnostic Purpose.
        */
        public unsafe void paintBody()
        {
            // Solid mode paints the solid with the value 1; modeler mode draws the body in light
            // gray without grouping faces.
            if (mbUseSolid)
                RrxUtil.PaintSolid(m_Solid, 1d);
            else
                drawAModelerBody(m_Body, Colors.kLightGray, false);
        }
        /*!
            \brief Aug_drawBodyWithColor: Draw the B-Rep.
            \details Called in update to visualize ModelBody.
            \param color \b input argument contains the color of the faces of the ModelBody.
            \return always returns null.
        */
        public unsafe Element drawBody(Colors color, bool groupFaces)
        {
            // Both branches end in null: the solid branch returns null itself, and
            // drawAModelerBody always returns null.
            if (mbUseSolid)
            {
                RrxUtil.addSolidToProject(m_Solid, color);
                return null;
            }
            else
                return drawAModelerBody(m_Body, color, groupFaces);
        }
        /// <summary>
        /// Same as the grouping overload with groupFaces false.
        /// </summary>
        public unsafe Element drawBody(Colors color)
        {
            if (mbUseSolid)
            {
                RrxUtil.addSolidToProject(m_Solid, color);
                return null;
            }
            else
                return drawAModelerBody(m_Body, color, false);
        }
        /*!
            \brief Gets information about the Solid's Faces..
            \details Is called in RrxModelBodyTest.getModelBodyFaceInfo.
            \param faceInfo \b output argument contains information about the Solid Faces.
        */
        public unsafe void getFaceInfo(ref string[,] faceInfo)
        {
            // Two passes over the face chain, started by getBodyFaces and followed by getNextFace: one counts faces
            // to size the array, the other fills it. Column 0 holds the index and column 1 the
            // value formatted in kSqm units. An empty chain gives a 0 by 2 array.
            AModeler.Face* pFace = null;
            pFace = global::Module1.getBodyFaces(this.m_Body);
            int j = 0;

            if (pFace != null)
            {
                do
                {
                    j = j + 1;
                    pFace = global::Module1.getNextFace((AModeler.Entity*)pFace);
                }
                while (pFace != null);
            }

            // j is the face count from the first pass, so each face gets exactly one row.
            string[,] faceInfo2 = new string[j, (2)];

            pFace = global::Module1.getBodyFaces(this.m_Body);
            int i = 0;
            if (pFace != null)
            {
                do
                {
                    string valueString = null;
                    // The face area from getFaceArea is formatted as an area by the shared unit
                    // converter into valueString.
                    RrxUtilDb.unitConverter.toString(Jalranix.RrxEnums.Units.kArea, ((double)global::Module1.getFaceArea(pFace)), ref valueString);

                    faceInfo2[i, (0)] = i.ToString();
                    faceInfo2[i, (1)] = valueString;

                    pFace = global::Module1.getNextFace((AModeler.Entity*)pFace);
                    i = i + 1;
                }
                while (pFace != null);
            }
            faceInfo = faceInfo2;
        }
        /*!
            \brief Performs a boolean operation on solids.
            \details Is called in RrxModelBodyTest.solidUnite and RrxModelBodyTest.solidSubtract which are used in for test purpose.
            \param solid  \b input argument contains the solid with which boolean operation should be performed.
            \param boolOperType  \b input argument contains the type of boolean operation to be performed.
            \param solidResult \b output will contain the product of the boolean operation.
        */
        public ResultStatus boolOperSolid(RrxBody solid, RrxBoolOperType boolOperType, ref RrxBody solidResult)
        {
            // Works only when both bodies are in solid mode and never changes either input,
            // because ExecuteBooleanOperation returns a new solid. On success any body already in
            // solidResult is disposed and replaced by a new body holding the result. The
            // RrxBoolOperType value is cast straight to BooleanOperationsType, so the two enums
            // must share their numeric values.
            if (solid == null) return ResultStatus.kInvalidData;

            // A modeler-mode body on either side gives kInvalidInput before any geometry is
            // touched.
            if (!this.mbUseSolid || !solid.mbUseSolid)
                return ResultStatus.kInvalidInput;

            Solid myresult = null;
            {
                // An exception from the Revit boolean call is caught and leaves myresult null,
                // which sends the call into the fallback below.
                try
                {
                    { if (this.m_Solid != null) if (solid.m_Solid != null) myresult = BooleanOperationsUtils.ExecuteBooleanOperation(this.m_Solid, solid.m_Solid, (BooleanOperationsType)boolOperType); };
                }
                catch (Exception e1) { }
                // For a union in which only one side has a solid, the result is a copy of that
                // side. With both solids null, with a failed union of two solids, or with any
                // failed non-union operation, the result is kFail and solidResult is left as it
                // was.
                if (myresult == null)
                {
                    if (boolOperType == RrxBoolOperType.kBoolOperUnite)
                    {
                        if (this.m_Solid != null && solid.m_Solid == null)
                        {
                            myresult = RrxSolid.copySolid(this.m_Solid);
                        }
                        else if (this.m_Solid == null && solid.m_Solid != null)
                        {
                            myresult = RrxSolid.copySolid(solid.m_Solid);
                        }
                    }

                    if (myresult == null)
                    {
                        return ResultStatus.kFail;
                    }
                }
                // The old result is disposed only once a new solid is certain, so a failing call
                // keeps the caller's previous body.
                if (solidResult != null)
                {
                    solidResult.Dispose();
                    solidResult = null;
                }
                RrxBody retSolid = new RrxBody();
                solidResult = retSolid;

                if (retSolid == null)
                {
                    return ResultStatus.kInvalidData;
                }
                // The result solid is stored without copying; ExecuteBooleanOperation created it,
                // so no other body shares it.
                retSolid.setSolid(myresult);
                return ResultStatus.kOk;
            }
        }
        /// <summary>
        /// Checks the first argument for null, then hands both the body and the operation type to
        /// the two-argument boolOper2.
        /// </summary>
        public ResultStatus boolOper2(RrxBody __unnamed000, RrxBoolOperType __unnamed001, bool doNotModifyInput)
        {
            if (__unnamed000 == null) return ResultStatus.kInvalidData;
            return boolOper2(__unnamed000, __unnamed001);
        }

        /// <summary>
        /// Runs the boolean operation in place on this body's solid through
        /// ExecuteBooleanOperationModifyingOriginalSolid. The other body's solid is passed as the
        /// second operand and this body receives the result. Both bodies must be in solid mode.
        /// </summary>
        public ResultStatus boolOperSolid2(RrxBody solid, RrxBoolOperType boolOperType)
        {
            ResultStatus retStatus = ResultStatus.kOk;
            if (solid == null) return ResultStatus.kInvalidData;

            if (!this.mbUseSolid || !solid.mbUseSolid)
                return ResultStatus.kInvalidInput;

            //in order to speed up the subtraction, check whether two boundingboxs intersect first
            RrxBoundingBoxXYZ thisbox = this.BoundingBox;
            RrxBoundingBoxXYZ thatbox = solid.BoundingBox;
            // For subtraction only, disjoint bounding boxes mean nothing can be removed, so the
            // call returns kOk without touching the solid. Unions and intersections always run the
            // Revit operation. A null box on either side skips this shortcut.
            if ( (thisbox != null) && (thatbox != null) && 
                    (boolOperType == RrxBoolOperType.kBoolOperSubtract) && !thisbox.intersect(thatbox))
            {
                return ResultStatus.kOk;
            }
            try
            {
                // Any exception becomes kFail; the caches are then kept as they were.
                BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(this.m_Solid, solid.m_Solid, (BooleanOperationsType)boolOperType);
            }
            catch (Exception e1)
            {
                retStatus = ResultStatus.kFail;
            }

            // The Solid object itself is unchanged while its geometry changed, so setSolid is not
            // called; the bounding box, curves, faces and edges are dropped by hand instead.
            if (retStatus == ResultStatus.kOk)
            {
                setIsModified();
                this.mFaceArray = (null);
                this.mEdgeArray = (null);
            }
            return retStatus;
        }

        /*!
            \brief Gets the interference status with a given object.
            \details  Called in RrxModelBodyTest.getModelBodyCompareTest which runs a series of test for comapring Bodies.
            \param pBody input argument represents the object boundary representation 
            \return kNotInterfere if they are not interfering or the input is bad\n
                    kInterfere if they are interfering.
        */
        public unsafe RrxBodyInterferenceType bodyInterfere(RrxArray bodyArray)
        {
            // Returns kBodiesInterfere as soon as one body in the array interferes, and
            // kBodiesTouch when at least one touches and none interferes. Entries that are not
            // RrxBody are skipped. A null modeler pointer or a null array gives
            // kBodiesDoNotInterfere without checking, so this body must already be in modeler
            // mode.
            if (this.m_Body != null && bodyArray != null)
            {
                RrxBodyInterferenceType retStatus = RrxBodyInterferenceType.kBodiesDoNotInterfere;
                int allbodies = 0;
                allbodies = 0;
                int nBody = bodyArray.size();
                while (allbodies < nBody)
                {
                    RrxBody body = bodyArray.getAt(allbodies) as RrxBody;
                    if (body != null)
                    {
                        RrxBodyInterferenceType retResult = this.bodyInterfere(body);
                        // Any other result, such as kBodiesDoNotInterfere, leaves retStatus as it
                        // was, so a touch found earlier is kept.
                        switch (retResult)
                        {
                            case RrxBodyInterferenceType.kBodiesInterfere:
                                return RrxBodyInterferenceType.kBodiesInterfere;
                            case RrxBodyInterferenceType.kBodiesTouch:
                                retStatus = RrxBodyInterferenceType.kBodiesTouch;
                                break;
                        }
                    }
                    allbodies++;
                }
                return retStatus;
            }
            return (RrxBodyInterferenceType.kBodiesDoNotInterfere);
        }
        public unsafe RrxBodyInterferenceType bodyInterfere(RrxBody body, bool bCheckWithSwitch)
        {
            // With the switch turned off this is the plain single-argument test, which uses
            // tolerance 1e-6 and may modify the body.
            if (!bCheckWithSwitch)
                return this.bodyInterfere(body);

            if (!this.BoundingBox.intersect(body.BoundingBox))
                return RrxBodyInterferenceType.kBodiesDoNotInterfere;

            // method must not change the instances
            // therefore two copies were generated
            RrxBody mycopy1;
            RrxBody mycopy2;
            RrxObjectInstance inst1 = null;
            RrxObjectInstance inst2 = null;
            using (inst1 = new RrxObjectInstance())
            using (inst2 = new RrxObjectInstance())
            {
                // A solid-mode body is converted to a modeler body. The pointer is then moved into
                // a temporary RrxBody owned by an RrxObjectInstance, so the using block frees it
                // when the test ends. The original gets its solid mode back and keeps no modeler
                // pointer.
                mycopy1 = this;
                if (mbUseSolid)
                {
                    switchToAModelerBody();

                    // switchToAModelerBody cleared the flag, and this sets it back so the original
                    // still reads its solid afterwards.
                    mbUseSolid = true;
                    mycopy1 = new RrxBody();
                    inst1.Instance = (mycopy1);
                    mycopy1.mbUseSolid = (false);
                    mycopy1.m_Body = (m_Body);
                    // Clearing the original's pointer gives the temporary copy sole ownership, so
                    // the body is freed once, by the copy's disposal.
                    m_Body = ((AModeler.Body*)0);
                }
                mycopy2 = body;
                if (body.mbUseSolid)
                {
                    body.switchToAModelerBody();
                    body.mbUseSolid = true;
                    mycopy2 = new RrxBody();
                    inst2.Instance = (mycopy2);
                    mycopy2.mbUseSolid = (false);
                    mycopy2.m_Body = (body.m_Body);
                    body.m_Body = ((AModeler.Body*)0);
                }
                // Both sides are now in modeler mode. Passing false selects the overload that runs
                // the plain test.
                return mycopy1.bodyInterfere(mycopy2, false);
            }
        }
        public RrxBodyInterferenceType bodyInterfere(RrxBody body, double dTol, bool bModifyBody)
        {
            return bodyInterfere(body, dTol, 0, bModifyBody, false);
        }
        public RrxBodyInterferenceType bodyInterfere(RrxBody body, double dTol)
        {
            return bodyInterfere(body, dTol, 0, true, false);
        }
        /// <summary>
        /// Every short overload calls the five-argument form with 0 as the third argument and false
        /// as the last. This one uses tolerance 1e-6 and allows the body to be modified;
        /// bodyInterfereConst uses the same tolerance but forbids it.
        /// </summary>
        public RrxBodyInterferenceType bodyInterfere(RrxBody body)
        {
            return bodyInterfere(body, 1e-6, 0, true, false);
        }
        public RrxBodyInterferenceType bodyInterfereConst(RrxBody body)
        {
            return bodyInterfere(body, 1e-6, 0, false, false);
        }

        /// <summary>
        /// Finds the distance with the extended overload, giving it false and an empty point list,
        /// so only the distance reaches the caller.
        /// </summary>
        public ResultStatus getMinimumDistance(RrxBody body, ref double dMinDistance)
        {
            List<XYZ> pnts = new List<XYZ>();

            return getMinimumDistance(body, false, ref dMinDistance, pnts);
        }

        /*!
            \brief Gets the Faces of a Solid.
            \details Is called in RrxUpdaterElementFilletData.process, RrxFaceMapResult.init and RrxFaceMap.compare.
            \param element \b input argument represents the object geometry representation 
            \param validator \b input argument represents the face selector
            \param faceArray \b output argument represents the array of Faces
            \return kSucceeded if everything went fine\n
                kNotValid if bad input.
        */
        public ResultStatus getFaces(Element element, RrxData.RrxProperties.RrxIDataValidation validator, FaceArray faceArray)
        {
            // Appends the solid's faces that pass the validator, or every face when the validator
            // is null, to the caller's array. It needs a solid but does not check mbUseSolid.
            // Faces already in faceArray stay there.
            if (faceArray == null) return ResultStatus.kInvalidData;

            if (m_Solid == null) return ResultStatus.kInvalidData;

            FaceArray fArray = getSolidFaces();
            if (fArray == null)
            {
                return ResultStatus.kInvalidData;
            }

            foreach (Face pFace in fArray)
            {
                if (pFace == null)
                    continue;

                if (validator != null)
                {
                    // The element is passed by reference as object. Anything the validator assigns
                    // to it is dropped, so each face is checked against the same element.
                    object o = element;
                    if (validator.validate(pFace, ref o) != ResultStatus.kOk)
                        continue;
                }

                faceArray.Append(pFace);
            }
            return ResultStatus.kOk;
        }

        /*!
            \brief Gets validity state of the body
            \details Is called in RrxUpdaterElementValidator.isValid, RrxUpdaterElementIESelection.validate, RrxUpdaterElementIEProject.needTransaction RrxRegion.getProjection and many other places.
            \param validityCheckingLevel \b input argument represents the level of validity checking, currently it should be 0
            \return true if the Body is valid\n
                    false if the Body is either invalid or degenerated.
        */
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isValid(int validityCheckingLevel)
        {
            // In solid mode the level is ignored. In modeler mode, level 0 skips the isBodyValid check,
            // and the body is valid only if getBodyVolume is greater than 0 within tolerance.
            if (mbUseSolid)
            {
                return RrxGeometryUtils.isValidSolid(m_Solid);
            }
            else
            {
                if (this.m_Body == null) return false;

                if (validityCheckingLevel != 0)
                {
                    if (!global::Module1.isBodyValid((AModeler.Entity*)this.m_Body, validityCheckingLevel))
                        return false;
                }

                return RrxUtilDb.isBigger(global::Module1.getBodyVolume((AModeler.Entity*)this.m_Body), 0);
            }
        }
        /*!
            \brief Repaires an invalid body.
            \details Is called in RrxUpdaterElementLOD.process.
            \param bEqualEdges if true, repairs the invalid edges
            \param bOverlappingEdges if true, repairs the overlapping edges
            \param bEqualFaces if true, repairs the invalid faces
            \param bNonPlanarVertices if true, repairs the contained vertices        
        */
        public unsafe void repairInvalidBody(bool bEqualEdges, bool bOverlappingEdges, bool bEqualFaces, bool bNonPlanarVertices)
        {
            // Both overloads hand the four repair flags to localRepairInvalidBody; the first uses
            // this body's modeler pointer.
            global::Module1.localRepairInvalidBody(this.m_Body, bEqualEdges, bOverlappingEdges, bEqualFaces, bNonPlanarVertices);
        }
        public unsafe void repairInvalidBody(AModeler.Body* pBody, bool bEqualEdges, bool bOverlappingEdges, bool bEqualFaces, bool bNonPlanarVertices)
        {
            global::Module1.localRepairInvalidBody(pBody, bEqualEdges, bOverlappingEdges, bEqualFaces, bNonPlanarVertices);
        }

        /*!
            \brief Gets the coplanar profiles of this body from a given object.
            \details Is called in RrxUpdaterElementFilletData.process, RrxFaceMapResult.init and RrxFaceMap.compare.
            \param obj \b input represents the wall for which the profiles of the body has to be retrieved
                   If the obj is a CurveArrayArray of a ModelCurveLoop, we suppose the CurveArrays are a CCW-loop
            \param computeMode \b input defines the mode of the function
            \param profiles \b output contains the touching profiles of the faces of a body with the given object
            \return kSucceeded if everything went fine\n
            kNotValid if bad input.
        */
        public unsafe ResultStatus getBodyTouchIntersection(object obj, BodyTouchComputeMode computeMode, RrxArray profiles)
        {
            // Collects this body's faces into profiles with the first-body flag true, then the
            // faces or loops of obj with the flag false. When obj is given, entries whose
            // BothBodyHaveFaces is false are removed at the end. The returned status is that of
            // the last addFace call, so earlier failures are not reported.
            if (profiles == null) return ResultStatus.kInvalidData;

            ResultStatus retStatus = ResultStatus.kOk;

            bool bHandleBodyTouchDataAsLoop = false;
            // kGetOuterContour makes addFace treat the data as loops.
            if ((computeMode & BodyTouchComputeMode.kGetOuterContour) != 0)
            {
                bHandleBodyTouchDataAsLoop = true;
            }

            if (mbUseSolid)
            {
                if (this.m_Solid == null) return ResultStatus.kInvalidData;

                FaceArray fArray = getSolidFaces();
                if (fArray == null)
                {
                    return ResultStatus.kInvalidData;
                }

                foreach (Face pFace in fArray)
                {
                    if (pFace == null)
                        continue;
                    // The compute mode is passed, with no reference solid, for this body's own
                    // faces; the modeler branch uses the shorter addFace overload.
                    retStatus = RrxBodyTouchData.addFace(pFace, profiles, true, bHandleBodyTouchDataAsLoop, computeMode, null);
                }
            }
            else
            {
                AModeler.Body* pBody = this.m_Body;
                if (pBody != null)
                {
                    do
                    {
                        // Both this body and, below, obj's body are changed in place (initiateBodyFaces and the
                        // coplanar merge) before their faces are read. The chain of bodies is
                        // followed through getNextBody.
                        global::Module1.initiateBodyFaces(pBody);
                        doThreadSafeMergeCoplanarEntities(pBody);

                        AModeler.Face* pFace = global::Module1.getBodyFaces(pBody);
                        if (pFace != null)
                            do
                        {
                            // Each face in each chained body is added with the first-body flag
                            // set.
                            retStatus = RrxBodyTouchData.addFace(pFace, profiles, true, bHandleBodyTouchDataAsLoop);

                            pFace = global::Module1.getNextFace(pFace);
                        }
                        while (pFace != null);

                        pBody = global::Module1.getNextBody(pBody);
                    }
                    while (pBody != null);
                }
            }

            // check the given object
            if (obj != null)
            {
                // The exact type must be RrxBody or RrxBodyPlanar; any other subclass of RrxBody
                // is not matched and adds nothing.
                if (obj.GetType() == typeof(RrxBody) || obj.GetType() == typeof(RrxBodyPlanar))
                {
                    RrxBody body = (obj as RrxBody);
                    if (body == null)
                        return ResultStatus.kInvalidData;

                    if (body.mbUseSolid)
                    {
                        if (body.m_Solid == null) return ResultStatus.kInvalidData;

                        FaceArray fArray = body.getSolidFaces();
                        if (fArray == null)
                        {
                            return ResultStatus.kInvalidData;
                        }

                        foreach (Face pFace in fArray)
                        {
                            if (pFace == null)
                                continue;

                            // for slope roof, we don't compute the normal of each face
                            if (pFace.GetType() != typeof(PlanarFace) && ((computeMode & BodyTouchComputeMode.kIgnoreUpFacesNPlan) != 0))
                            {
                                XYZ normal = null;

                                // With kIgnoreUpFacesNPlan set, non-planar faces whose normal
                                // points upward (positive Z beyond tolerance) are left out. Planar
                                // faces are always added.
                                RrxGeometryUtils.getFaceNormal(pFace, ref normal);
                                if (normal != null && RrxUtilDb.isBigger(normal.Z, 0))
                                    continue;
                            }

                            // Faces of obj are added with the second-body flag and with this
                            // body's solid as the reference solid.
                            retStatus = RrxBodyTouchData.addFace(pFace, profiles, false, bHandleBodyTouchDataAsLoop, computeMode, m_Solid);
                        }
                    }
                    else
                    {
                        AModeler.Body* pBody = body.m_Body;
                        if (pBody != null)
                        {
                            do
                            {
                                global::Module1.initiateBodyFaces(pBody);
                                doThreadSafeMergeCoplanarEntities(pBody);

                                AModeler.Face* pFace = global::Module1.getBodyFaces(pBody);
                                if (pFace != null)
                                    do
                                    {
                                        retStatus = RrxBodyTouchData.addFace(pFace, profiles, false, bHandleBodyTouchDataAsLoop);

                                        pFace = global::Module1.getNextFace(pFace);
                                    }
                                    while (pFace != null);

                                pBody = global::Module1.getNextBody(pBody);
                            }
                            while (pBody != null);
                        }
                    }
                }
                else if (obj.GetType() == typeof(CurveArrArray))
                {
                    // suppose the CurveArrArray is a CCW-loop
                    CurveArrArray curveArrArray = obj as CurveArrArray;
                    if (curveArrArray == null)
                        return ResultStatus.kInvalidData;

                    foreach (CurveArray curveArray in curveArrArray)
                    {
                        if (curveArray == null)
                            continue;

                        // Each CurveArray is added as one second-body profile. Null entries are
                        // skipped.
                        retStatus = RrxBodyTouchData.addFace(curveArray, profiles, false, bHandleBodyTouchDataAsLoop);
                    }
                }
                else if (obj.GetType() == typeof(Face) || obj.GetType().IsSubclassOf(typeof(Face)))
                {
                    Face pFace = obj as Face;
                    if (pFace == null)
                        return ResultStatus.kInvalidData;

                    // for slope roof, we don't compute the normal of each face

                    if (pFace.GetType() != typeof(PlanarFace) && ((computeMode & BodyTouchComputeMode.kIgnoreUpFacesNPlan) != 0))
                    {
                        XYZ normal = null;
                        RrxGeometryUtils.getFaceNormal(pFace, ref normal);
                        // An upward non-planar face is not skipped here but set to null, and the
                        // null is still passed to addFace.
                        if (normal != null && RrxUtilDb.isBigger(normal.Z, 0))
                            pFace = null;
                    }

                    // A single Face object is added as the second body's face with this body's
                    // solid as reference.
                    retStatus = RrxBodyTouchData.addFace(pFace, profiles, false, bHandleBodyTouchDataAsLoop, computeMode, m_Solid);
                }

                // Walking from the end keeps removeAt from shifting entries that have not yet been
                // checked.
                int index = profiles.size() - 1;
                for (; (index >= 0); index--)
                {
                    RrxBodyTouchData loop = (profiles.getAt(index) as RrxBodyTouchData);
                    if (loop == null) continue;

                    if (!loop.BothBodyHaveFaces)
                    {
                        loop.Dispose();
                        profiles.removeAt(index);
                    }
                }
            }

            // Update the arrays:
            return retStatus;
        }
        /*!
            \brief Get the touching profiles from a revit or AModeler geometry
            \details Is called in RrxUpdaterElementLOD.process and RrxUpdaterElementWpEa.process
            \param body \b input geometry
            \return kSucceeded if everything went fine\n
                    kNotValid if bad input.
        */
        public ResultStatus getTouchingProfiles(RrxBody body, RrxArray bodyTouchDataArray, bool planeFromInputGeometryIsOk)
        {
            return getTouchingProfiles(body, bodyTouchDataArray, BodyTouchComputeMode.kIgnoreHorizontal, planeFromInputGeometryIsOk);
        }
        public ResultStatus getTouchingProfiles(Object obj, RrxArray bodyTouchDataArray, BodyTouchComputeMode computeMode, bool planeFromInputGeometryIsOk)
        {
            using (RrxArray profiles = new RrxArray())
            {
                // A null obj is allowed only when kIgnoreInsideFaces is set. A CylindricalFace
                // whose axis is parallel to Z returns kOk with no profiles when kIgnoreVertical is
                // set. Once these checks pass, the method returns kOk whatever
                // getBodyTouchIntersection or processFace report.
                if ((computeMode & BodyTouchComputeMode.kIgnoreInsideFaces) == 0 && obj == null)
                    return ResultStatus.kInvalidData;

                // a vertical cylinder gives no profiles when vertical faces are ignored
                if ((computeMode & BodyTouchComputeMode.kIgnoreVertical) != 0
                    && obj != null
                    && obj.GetType() == typeof(CylindricalFace)
                    && RrxGeometryUtils.isVectorsParallel((obj as CylindricalFace).Axis, XYZ.BasisZ))
                    return ResultStatus.kOk;

                if (bodyTouchDataArray == null)
                    return ResultStatus.kInvalidData;

                // A tolerance of 1e-5 is held by the using block for the whole profile
                // computation.
                using (RrxTolerance tol = new RrxTolerance(1e-5))
                {
                    // Get the vertical profiles.
                    ResultStatus retStatus = ResultStatus.kOk;

                    // tessellation curved edges if obj (better be a planar face)  is specified.
                    getBodyTouchIntersection(obj, computeMode, profiles);
                    bool bTessellatedFace = false;

                    using (RrxAModelerOptions m_Options = new RrxAModelerOptions())
                    using (RrxBodyTouchDataOptions m_BodyTouchOptions = new RrxBodyTouchDataOptions())
                    {
                        m_Options.reset();
                        BodyTouchComputeMode m_ComputeMode = computeMode;

                        // Only a non-planar Face argument is marked as not to be tessellated here.
                        // Planar faces, bodies, curve arrays and a null obj all set the flag.
                        if ((obj != null) && (obj.GetType().IsSubclassOf(typeof(Face))) && (obj.GetType() != typeof(PlanarFace)))
                            bTessellatedFace = false;
                        else
                            bTessellatedFace = true;

                        // tessellation of curved edges for non-planar face has been applied while performing body touch, see RrxBodyTouchData::init
                        // for planar face, we have to tessellate only once
                        // here I am assuming the reference face(the tessellation of which should be performed once in the whole progress) computed from 
                        // this->getBodyTouchIntersection(obj, computeMode , profiles )     COMPUTE_MODE: kBODY_TOUCH_COMPUTE_MODE_WITH_TESSELLATION 
                        // is also included in profiles. And this should alwasy be true by far according to the existing implementation of background updater elements
                        // if it is false (i.e. the computing mode does not contains kBODY_TOUCH_COMPUTE_MODE_WITH_TESSEALTION)
                        // the BodyTouchData.TessellationBeenApplied should be set to true for computing this time !!
                        if ((computeMode & BodyTouchComputeMode.kIgnoreUpFacesNPlan) != 0)
                        {
                            // XOR clears kIgnoreUpFacesNPlan, since this branch is entered only
                            // when it is set, so processFace receives the mode without that flag
                            // in the tessellated case.
                            if (bTessellatedFace)
                                m_ComputeMode = computeMode ^ BodyTouchComputeMode.kIgnoreUpFacesNPlan;

                            // With this flag set, the output array may hold equal items more than
                            // once.
                            bodyTouchDataArray.UniqueItems = false;
                        }

                        int ii2;
                        // Reverse order lets failed profiles be disposed and removed without
                        // skipping the entry that follows.
                        for (ii2 = profiles.size() - 1; (ii2 >= 0); ii2--)
                        {
                            // vertical facets in ml are eliminated here
                            RrxBodyTouchData profile = (profiles.getAt(ii2) as RrxBodyTouchData);
                            if (profile == null) continue;

                            if (profile.processFace(m_ComputeMode) != ResultStatus.kOk)
                            {
                                profile.Dispose();
                                profiles.removeAt(ii2);
                                continue;
                            }

                            // for loops used to get nested profiles, planes must be given by GetHorizontalProfiles 
                            profile.PlaneIsFromElement = !planeFromInputGeometryIsOk;
                            // Profiles are untessellated only for the cases that set
                            // bTessellatedFace above.
                            if (bTessellatedFace)
                            {
                                profile.Profile.untessellate();
                            }
                            // Good profiles are appended to the caller's array and never cleared
                            // first, so several calls can share one output array.
                            bodyTouchDataArray.add(profile);

                            double lalala = profile.Profile.Area;
                        }

                        // Update the arrays:
                        return retStatus;
                    }
                }
            }
        }

        /*!
            \brief  Get the touching profiles of a revit or AModeler geometry array with another geometry

            \return kSucceeded if everything went fine\n
            kNotValid if bad input.
        */
        public ResultStatus getTouchingProfiles(RrxArray bodyArray, RrxArray bodyTouchDataArray, bool ignoreHorizontalProfiles, bool ignoreVerticalProfiles, bool planeFromInputGeometryIsOk)
        {
            if (bodyArray == null) return ResultStatus.kInvalidData;
            if (bodyTouchDataArray == null) return ResultStatus.kInvalidData;

            ResultStatus retStatus = ResultStatus.kOk;

            // Starts from kDefault. Example: ignoreHorizontalProfiles true and
            // ignoreVerticalProfiles true give kIgnoreHorizontal | kIgnoreVertical; both false
            // keep kDefault.
            BodyTouchComputeMode computeMode = BodyTouchComputeMode.kDefault;

            computeMode = ignoreHorizontalProfiles == true ? BodyTouchComputeMode.kIgnoreHorizontal : computeMode;
            if (ignoreVerticalProfiles == true)
                computeMode = computeMode | BodyTouchComputeMode.kIgnoreVertical;

            {
                int allbodies = 0;
                // Every body's profiles are appended to the same bodyTouchDataArray; entries that
                // are not RrxBody are skipped.
                for (; allbodies < bodyArray.size(); allbodies++)
                {
                    RrxBody body = bodyArray.getAt(allbodies) as RrxBody;
                    if (body != null)
                    {
                        retStatus = getTouchingProfiles(body, bodyTouchDataArray, computeMode, planeFromInputGeometryIsOk);
                    }
                }
                // returns the value of the last computed getTouchingProfiles;
                return retStatus;
            }
        }

        /*!
            \brief Gets the validity of a body by intersection.
            \details   Is called in RrxUpdaterElementLOD.process and undone in
            \return true if the body is valid otherwise false.
        */
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isValidByIntersect()
        {
            // Solid mode checks with level 1. Modeler mode uses the pointer overload of
            // isValidByIntersect.
            if (mbUseSolid)
                return isValid(1);
            else
                return isValidByIntersect(this.m_Body);
        }
        /*!
            \brief Gets the projection of the object on a plane.
            \details   Is called in RrxUpdaterElementLOD.process and undone in
            \param plane  \b input argument represents plane on which the object is to be projected.
            \param result \b output argument represents result of the projection, i.e. the projection contour of the whole solid body
            \param bUniteAllRings this variable decides how to do post element projection
                    true:   project all rings, and unify all rings to make it one (nested rings)
                    false:  only do projection of the outer ring
            \return kSucceeded if everything went fine\n
                kNotValid if bad input.
        */
        public unsafe ResultStatus projectOnPlane(Plane plane, bool bUniteAllRings, ref RrxGeProfile result)
        {
            // The solid is projected when present. A solid-mode body with a null solid falls
            // through to the modeler pointer, and kFail means neither form exists.
            if (mbUseSolid)
            {
                Solid work = m_Solid;
                if (work != null)
                {
                    return RrxUtil.projectOnPlane(work, plane, bUniteAllRings, ref result);
                   
                }
            }
            if (this.m_Body != null)
            {
                return RrxUtil.projectOnPlane(this.m_Body, plane, bUniteAllRings, ref result);
            }

            return ResultStatus.kFail;
        }
        public ResultStatus projectOnPlane(Plane plane, ref RrxGeProfile result)
        {
            return projectOnPlane(plane, true, ref result);
        }
        /// <summary>
        /// Converts in place: the mode flag is cleared, any old modeler body is freed, and a new
        /// one is built from the cached solid faces. m_Solid stays set, so the body then holds both
        /// forms. A modeler-mode body, or one without a solid, gets kNotImplementable.
        /// </summary>
        public ResultStatus switchToAModelerBody()
        {
            ResultStatus retStatus;
            if (mbUseSolid && m_Solid != null)
            {
                mbUseSolid = false;

                removeAmodelerBody();

                // getSolidFaces reads the still-set m_Solid, so clearing the flag first does not
                // affect the face source.
                retStatus = setGeometryFromFaceArray(getSolidFaces());
            }
            else
            {
                retStatus = ResultStatus.kNotImplementable;
            }
            return retStatus;
        }

        public Solid getSolid()
        {
            return m_Solid;
        }

        /*!
            \brief Checks whether the body is a Revit solid that has faces.
            \return true if the body uses a Revit solid with faces.
        */
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isRevitGeometryAndContainsSolids()
        {
            // A null face array means there is no solid. The flag check also returns false for a
            // body that still holds a solid after switching to modeler mode.
            FaceArray fa = getSolidFaces();
            if (fa == null) return false;

            if (this.mbUseSolid && m_Solid != null && !fa.IsEmpty)
            {
                return true;
            }
            return false;
        }

        /*!
           \brief Gets number of edges
           \return the number of edges of the AModeler body.
       */
        public unsafe int amodelerEdgeCount()
        {
            int iResult = 0;
            // Counts modeler edges only when no solid is held, so a body converted by
            // switchToAModelerBody returns 0 here.
            if (m_Solid == null)
            {
                AModeler.Body* pBody = m_Body;
                if (pBody != null)
                {
                    iResult = global::Module1.getBodyEdgeCount((AModeler.Entity*)(pBody));
                }
            }
            return iResult;
        }
        public unsafe int solidEdgeCount()
        {
            int nResult = 0;

            Solid pSolid = m_Solid;

            // Counts solid edges only when no modeler body exists, so each count treats a body
            // holding both forms as empty.
            if (pSolid != null && m_Body == null)
            {
                nResult = pSolid.Edges.Size;
            }
            return nResult;
        }

        public unsafe ResultStatus doThreadSafeMergeCoplanarEntities(AModeler.Body* body)
        {
            if (body == null) return ResultStatus.kFail;
            // A body with one face and at most four vertices, such as a single triangle or quad,
            // is left unmerged and reports kFail.
            if (global::Module1.getBodyFaceCount((AModeler.Entity*)(body)) == 1 && global::Module1.getBodyVertexCount((AModeler.Entity*)(body)) <= 4)
            {
                return ResultStatus.kFail;
            }

            // Coplanar entities are merged before bridges are marked, so the bridge pass sees the
            // merged loops.
            global::Module1.mergeCoplanarEntities((AModeler.Entity*)(body), false, false, (Module1.voidF*)0);
            setBodyBridges(body);

            return ResultStatus.kOk;
        }

        public static unsafe void doMergeCoplanarEntities()
        {
            // Works only on the static mThreadBody, which must be set before the call; it is
            // shared by every instance. Thread.Sleep(0) then gives up the rest of the thread's
            // time slice.
            if (mThreadBody != null)
            {
                global::Module1.mergeCoplanarEntities((AModeler.Entity*)(mThreadBody), false, false, (Module1.voidF*)0);
                setBodyBridges(mThreadBody);
            }

            Thread.Sleep(0);
        }

        public static unsafe ResultStatus boolOperUniteTouchingBodies(RrxArray bodies)
        {
            if (bodies == null)
                return ResultStatus.kInvalidData;

            int nBody = bodies.size();

            // Unites every modeler body that touches or interferes with another into the earlier
            // one. Example: [A, B, C] where only A–C and C–B touch. A–B fails, A–C unites and C is
            // removed; the restart then finds B touching A∪C, so one body remains. The union
            // statuses are not checked.
            for (int allbodies = 0; allbodies < nBody - 1; allbodies++)
            {
                RrxBody body1 = (bodies.getAt(allbodies) as RrxBody);
                if (body1 != null && body1.m_Body != null)
                {
                    int nextBody = allbodies + 1;
                    for (int j = nextBody; j < nBody; j++)
                    {
                        RrxBody body2 = (bodies.getAt(j) as RrxBody);
                        // Any result other than kBodiesDoNotInterfere, touching included, counts
                        // as a match.
                        if (body2 != null && body2.m_Body != null
                        && body2.bodyInterfere(body1) != RrxBodyInterferenceType.kBodiesDoNotInterfere)
                        {
                            body1.boolOper2(body2, RrxBoolOperType.kBoolOperUnite);
                            bodies.removeAt(j);
                            // Setting j to allbodies makes the loop's j++ restart at allbodies+1,
                            // so bodies checked before the union are tested again against the
                            // grown body.
                            j = allbodies;
                            nBody--;

                            body2.Dispose();
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }
        #endregion

        #region Property Members
        /*! 
            \brief gets and sets the inOut invariable.
            \details description
            \return inOut value.
        */
        public int Approx
        {
            get { return mApprox; }
            set { mApprox = value; }
        }
        /*! 
            \brief gets and sets the flag to keep input bodies when faild.
            \details description
            \return flag value.
        */
        public bool KeepInputBodiesWhenFail
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mKeepInputBodiesWhenFail; }
            [param:MarshalAs(UnmanagedType.U1)]
            set { mKeepInputBodiesWhenFail = value; }
        }
        /*! 
            \brief Sets the flag to update the geometry.
            \details description
        */
        public bool UpdateGeometry
        {   
            [return: MarshalAs(UnmanagedType.U1)]
            get{return mbUpdateGeometry;}
            [param:MarshalAs(UnmanagedType.U1)]
            set{mbUpdateGeometry = value;}
        }

        /*!
           \brief check if this body is cylindrical					   
        */
        public bool IsCylindrical
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbIsCylindrical; }
        }
        public bool HasCylindricalFaces
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbHasCylindricalFaces; }
        }
        public Transform SolidTransform
        {
            get
            {
                // Modeler-mode bodies always report the identity transform and ignore the setter,
                // so a transform set in solid mode is visible only while the body stays in solid
                // mode.
                if (mbUseSolid)
                {
                    return mSolidTransform;
                }
                else
                {
                    return Transform.Identity;
                }
            }
            set
            {
                if (mbUseSolid)
                {
                    mSolidTransform = value;
                }
            }
        }
        /*!
            \brief check if boundary rep body.
            \return true if the body uses a Revit solid.
        */
        public bool UseSolid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbUseSolid; }
        }
        public RrxElementId ElementId
        {
            get { return mElementId; }
        }
        #endregion

        #region Protected Methods

        public static unsafe AModeler.Point3d* XYZToAModelerPoint(AModeler.Point3d* a, XYZ pnt)
        {
            // Writes into caller-provided storage and returns the same pointer so the call can be
            // nested in an argument list; the vector form works the same way.
            global::Module1.setPoint(a, (double)pnt.X, (double)pnt.Y, (double)pnt.Z);
            return a;
        }
        public static unsafe AModeler.Vector3d* XYZToAModelerVector(AModeler.Vector3d* a, XYZ pnt)
        {
            global::Module1.setVector(a, pnt.X, pnt.Y, pnt.Z);
            return a;
        }

        /*!
            \brief Creates an AModeler face from a polygon
            \details   Is called in RrxBody.getPointsLoop
            \param points  \b input argument represents the points of the polygon.
            \param face  \b input argument represents UV surface face.
            \param aNorm  \b input argument represents the normal of the face
            \param pFace \b output argument returns the created face.
            \return kSucceeded if everything went fine\n
            otherwise an error message code.
        */
        protected unsafe ResultStatus pointListToAModelerFace(List<UV> points, Face face, AModeler.Vector3d aNorm, AModeler.Face** pFace)
        {
            // Each UV point is evaluated on the face into 3D, and a point within 1e-6 of the one
            // before it is dropped. The first and last points are not compared with each other.
            List<XYZ> aPoints = new List<XYZ>();
            foreach (UV pnt in points)
            {
                XYZ pnt3D = face.Evaluate(pnt);
                if (aPoints.Count > 0 && aPoints[aPoints.Count - 1].DistanceTo(pnt3D) < 1e-6)
                    continue;
                aPoints.Add(pnt3D);
            }

            return pointListToAModelerFace(aPoints, face, aNorm, pFace);
        }

        protected ResultStatus getArrangedPointsFromEdges(Face face, EdgeArray loop, ref List<UV> points)
        {
            // A list passed in is cleared and reused; a null one is replaced by a new list.
            if (points != null)
                points.Clear();
            else
                points = new List<UV>();

            // nEdges comes from the loop, and get_Item(0) is read next, so the loop must hold at
            // least one edge.
            int iCount = 1, j, nEdges = loop.Size;
            Edge pEdge = null;

            // get the first points
            pEdge = loop.get_Item(0);
            // All tessellated points of the first edge except its last are added; that last point
            // becomes the join point for the next edge.
            List<UV> retPoints = tessellateEdge(pEdge, face);
            if (retPoints == null) return ResultStatus.kInvalidData;
            for (int i = 0, o2 = retPoints.Count - 1; i < o2; i++)
            {
                points.Add(retPoints[i]);
            }
            if (retPoints is IDisposable)
                (retPoints as IDisposable).Dispose();

            // tmpLast holds the join point the next edge must start or end at.
            XYZ tmpLast = pEdge.Evaluate(1);
            int jEdgeIndex = 0;
            if (1 != nEdges)
            {
                while (1 != 0)
                {
                    bool bFlip = false;
                    // Candidate edges start at index 1, so the first edge is never chosen again.
                    // Only the edge joined in the step before is skipped besides it.
                    for (j = 1; j < nEdges; j++)
                    {
                        if (j == jEdgeIndex)
                            continue;

                        XYZ startPnt = loop.get_Item(j).Evaluate(0);
                        XYZ endPnt = loop.get_Item(j).Evaluate(1);

                        // bStart is true when the candidate's end lies on the join point within
                        // 1e-4, meaning the edge runs backwards and its points must be added in
                        // reverse.
                        bool bStart = endPnt.DistanceTo(tmpLast) < 0.0001 ? true : false;
                        bool bEnd = startPnt.DistanceTo(tmpLast) < 0.0001 ? true : false;

                        if (startPnt is IDisposable) ((IDisposable)(startPnt)).Dispose();
                        if (endPnt is IDisposable) ((IDisposable)(endPnt)).Dispose();

                        if (bEnd || bStart)
                        {
                            // bFlip starts false in each pass, so it only records whether the edge
                            // just found runs backwards.
                            bFlip = (bFlip || bStart) ? true : false;
                            jEdgeIndex = j;
                            break;
                        }
                    }
                    // When no edge connects, the loop cannot be closed: the points are cleared
                    // through clearObject and kFail is returned.
                    if (j == nEdges)
                    {
                        object pointsObject = points;
                        RrxUtil.clearObject(ref pointsObject);
                        return ResultStatus.kFail;
                    }

                    pEdge = loop.get_Item(jEdgeIndex);

                    retPoints = tessellateEdge(pEdge, face);

                    if (retPoints == null)
                        return ResultStatus.kInvalidData;

                    if (tmpLast is IDisposable)
                        ((IDisposable)(tmpLast)).Dispose();

                    // A reversed edge is walked from its end to its start, and its start becomes
                    // the next join point.
                    if (bFlip)
                    {
                        for (int i1 = retPoints.Count - 1; i1 >= 0; i1--)
                        {
                            points.Add(retPoints[i1]);
                        }
                        tmpLast = pEdge.Evaluate(0);
                    }
                    else
                    {
                        // A forward edge adds all but its last point, which is shared with the
                        // next edge, and its end becomes the next join point.
                        for (int i1 = 0, o5 = retPoints.Count - 1; i1 < o5; i1++)
                        {
                            points.Add(retPoints[i1]);
                        }
                        tmpLast = pEdge.Evaluate(1);
                    }

                    iCount++;
                    // iCount counts edges placed so far. The first edge counts as 1, so for a
                    // three-edge loop two joins end the walk.
                    if (iCount == nEdges)
                        break;
                }
            }

            if (tmpLast is IDisposable)
                ((IDisposable)(tmpLast)).Dispose();

            return ResultStatus.kOk;
        }

        /*!
           \brief stitchFaces restitches all faces to the body
            \details   Is called in RrxBody.segmentSplittingOptimization
           \param pBody  \b input argument represents the body to stitch.
           \return Returns stitching status
       */
        protected unsafe ResultStatus stitchFacesTolerant(AModeler.Body* pBody)
        {
            // Both short forms call the two-argument overload with null first; one uses the given
            // body and the other this body's modeler pointer.
            return stitchFacesTolerant(null, pBody);
        }
        protected unsafe ResultStatus stitchFacesTolerant()
        {
            return stitchFacesTolerant(null, this.m_Body);
        }

        protected List<List<XYZ>> triangulatedFaces(Face face, int approx)
        {
            // Covers the face's UV box with a grid, clips each cell against the face boundary
            // through triAddRectangle, and returns the triangles as lists of three 3D points. A
            // null face or one without edge loops gives an empty list. A failure while ordering a
            // boundary loop also returns an empty list.
            List<UV> points = null;
            List<List<UV>> facePoints = null;

            List<List<XYZ>> faces = new List<List<XYZ>>();

            if (face == null)
                return faces;

            EdgeArrayArray eaa = face.EdgeLoops;

            if (eaa.Size == 0)
                return faces;

            // find the face's bbox

            double minU = double.MaxValue;
            double minV = double.MaxValue;

            double maxU = double.MinValue;
            double maxV = double.MinValue;

            // The box is taken from each edge's start point on the face, so parts of curved edges
            // that bulge beyond their start points lie outside it.
            foreach (EdgeArray edges in eaa)
            {
                foreach (Edge e in edges)
                {
                    UV p = e.EvaluateOnFace(0, face);

                    // Find extremes:
                    
                    if (p.U < minU)
                        minU = p.U;

                    if (p.U > maxU)
                        maxU = p.U;

                    if (p.V < minV)
                        minV = p.V;

                    if (p.V > maxV)
                        maxV = p.V;
                }
            }
            double deltaU = maxU - minU;
            double deltaV = maxV - minV;

            // For other face types the cell count per cyclic direction is scaled by the covered
            // share of the period. Example: approx 8 on a face spanning half its U period gives
            // ceil(8·0.5) = 4 cells. Both directions are then cut into that many steps. When both
            // directions are cyclic, the V scaling uses the already scaled count.
            if (!(face.GetType() == typeof(CylindricalFace) || face.GetType() == typeof(ConicalFace)))
            {
                if (face.get_IsCyclic(0))
                {
                    // The result is rounded up so a small cyclic span still gets at least one
                    // cell.
                    approx = (int)System.Math.Ceiling(approx * deltaU / face.get_Period(0));
                }

                if (face.get_IsCyclic(1))
                {
                    approx = (int)System.Math.Ceiling(approx * deltaV / face.get_Period(1));
                }

                double flotapprox = approx;
                deltaU = deltaU / flotapprox;
                deltaV = deltaV / flotapprox;
            }
            else
            {		// CYLINFRICAL, CONICAL WALLS NEED TO BE SPECIAL HANDLED!!!!!!!!!!!!!
                // Cylinders and cones are cut only along their cyclic direction, at roughly ten
                // cells per approx unit. Example: deltaU = π, period 2π and approx 2 give
                // ceil(π·20/2π) = 10 steps of π/10. The other direction stays one cell wide.
                if (face.get_IsCyclic(0))
                    deltaU = deltaU / System.Math.Ceiling(deltaU * 10 * approx / face.get_Period(0));
                if (face.get_IsCyclic(1))
                    deltaV = deltaV / System.Math.Ceiling(deltaV * 10 * approx / face.get_Period(1));
            }

            EdgeArray ea;
            ea = eaa.get_Item(0);
            bool bUseTessellation = false;

            points = new List<UV>();

            // The four box corners are kept as a rectangle; the checks below use them to see
            // whether the boundary fills the whole box.
            points.Add(new UV(minU, minV));
            points.Add(new UV(maxU, minV));
            points.Add(new UV(maxU, maxV));
            points.Add(new UV(minU, maxV));

            #region // check the face is cylindical function

            // For a single three-edge loop, the box corners whose evaluated 3D points differ from
            // their neighbours are kept. When three remain and their triangle has the boundary's
            // area, no clipping is needed.
            if (eaa.Size == 1 && ea.Size == 3)
            {

                List<UV> pointVec = new List<UV>();

                for (int i = 0; i < 3; i++)
                {
                    XYZ p1, p2 = null;

                    p1 = face.Evaluate(points[i]);
                    p2 = face.Evaluate(points[i + 1 % points.Count]);
                    //check if p1 = p2, if not, add it to the collection
                    if (p1.DistanceTo(p2) >= 1e-6)
                        pointVec.Add(points[i]);
                }
                pointVec.Add(points[3]);

                if (pointVec.Count == 3)
                {
                    double areaBoundary = pointsArea(ea.get_Item(0).EvaluateOnFace(0, face),
                                ea.get_Item(1).EvaluateOnFace(0, face), ea.get_Item(2).EvaluateOnFace(0, face));

                    if (areaBoundary - pointsArea(pointVec[0], pointVec[1], pointVec[2]) < 1e-6)
                        bUseTessellation = true;
                }
            }

            // For a single four-edge loop, the boundary's area from two triangles is compared with
            // the box's area. Equal areas within 1e-6 mean the boundary is the box itself.
            if (eaa.Size <= 1 && ea.Size == 4)
            {
                double areaBoundary = pointsArea(ea.get_Item(0).EvaluateOnFace(0, face), ea.get_Item(1).EvaluateOnFace(0, face), ea.get_Item(2).EvaluateOnFace(0, face));
                areaBoundary += pointsArea(ea.get_Item(2).EvaluateOnFace(0, face), ea.get_Item(3).EvaluateOnFace(0, face), ea.get_Item(0).EvaluateOnFace(0, face));

                if (areaBoundary - pointsArea(points[0], points[1], points[2]) -
                        pointsArea(points[2], points[3], points[0]) < 1e-6)
                    bUseTessellation = true;
            }

            #endregion

            #region //   2. compute and sort the edges

            // Clipping needs the boundary as ordered UV polygons, so the loops are only arranged
            // when the boundary does not fill the box; otherwise facePoints stays null.
            if (bUseTessellation == false)
            {
                facePoints = new List<List<UV>>();

                foreach (EdgeArray loopEdge in eaa)
                {
                    points = new List<UV>();

                    if (ResultStatus.kOk != getArrangedPointsFromEdges(face, loopEdge, ref points))
                    {
                        return faces;
                    }
                    facePoints.Add(points);
                }
            }
            #endregion

            #region googlepoly down
            points = new List<UV>();

            double u = minU;
            double v;
            // The 1e-3 slack keeps a cell whose far edge lands just short of maxU or maxV through
            // rounding; a cell is started only while u + deltaU stays within maxU + 1e-3.
            while ((u - maxU + deltaU) < 1E-03)
            {
                v = minV;

                while ((v - maxV + deltaV) < 1E-03)
                {
                    double v1 = v + deltaV;

                    points.Clear();

                    points.Add(new UV(u, v));
                    points.Add(new UV(u + deltaU, v));
                    points.Add(new UV(u + deltaU, v1));
                    points.Add(new UV(u, v1));

                    // Each cell is handed over as a four-point polygon. A new list is built for
                    // the cell loop, so the corner list used for the box checks is not changed.
                    triAddRectangle(points, facePoints, face, faces);

                    v = v + deltaV;
                }
                u = u + deltaU;
            }
            #endregion

            return faces;
        }

        /*! 
            \brief test if a rectangle or part of it is on the face.
            \details if yes the points of the rectangle or the part of it will be added to the faces.
            \param points \b input point of the rectangle
            \param facePoints \b input the edge loops of the face, may be null
            \param face \b input contains the face that has to be tested
            \param faces \b output all faces
        */
        protected void triAddRectangle(List<UV> points, List<List<UV>> facePoints, Face face,
            List<List<XYZ>> faces)
        {
            // Only triangles and quads are handled; other sizes add nothing. With boundary loops
            // given, the cell is checked for a boundary crossing that enters through one side and
            // leaves through another. It is then cut into two polygons, which are split into
            // triangles and handled again. A cell with no crossing is split along its 0–2
            // diagonal, and each half whose inner test point lies on the face is output.
            if ( points.Count == 3 || points.Count == 4 )
            {
                if (facePoints != null)
                {
                    /********* cutting the rectangle with the edges of the face ***************/
                    List<UV> inters = null;
                    List<uint> cutIndexes = new List<uint>();

                    for (int i = 0, o10 = points.Count; i < o10; i++ )
                    {
                        UV nextStart = points[i];
                        UV nextEnd = points[0];

                        if (i < o10 - 1)
                            nextEnd = points[i + 1];

                        bool foundSide = false;
                        bool bPointInside = false;

                        // Every boundary loop is searched. Once a crossing opens a cut
                        // (foundSide), the walk follows the boundary until it leaves the cell
                        // again.
                        foreach (List<UV> edgePoints in facePoints)
                        {
                            int n = 0;
                            int o12 = edgePoints.Count;
                            while (foundSide || n < o12)
                            {
                                int iFirstSide = i;
                                bool bSideAdded = false;

                                UV start = edgePoints[n];
                                UV end = edgePoints[0];

                                if (n < o12 - 1)
                                    end = edgePoints[n + 1];

                                // While a cut is open, the inner loop goes round the cell's sides
                                // from the entry side, looking for where the current boundary
                                // segment leaves.
                                do
                                {
                                    if (foundSide)
                                    {
                                        nextStart = points[i];
                                        nextEnd = points[0];
                                        if (i < o10 - 1)
                                            nextEnd = points[i + 1];
                                    }

                                    UV pntInters = null;

                                    short result = intersect2DLines(start, end,
                                        nextStart, nextEnd, ref pntInters);

                                    if (pntInters != null)
                                    {
                                        if (foundSide && inters.Count > 0 &&
                                            inters[0].DistanceTo(pntInters) < 1e-10)
                                        {
                                            pntInters = null;
                                        }
                                        else if (result != 0 && !isPointInside((start + end) / 2, points, false))
                                        {
                                            // an edge touching the rectangle only counts if it crosses one of its sides
                                            UV pntCross = null;
                                            // A segment that only touches a corner or side, with
                                            // its midpoint outside the cell, is kept only if it
                                            // crosses some side strictly; otherwise the touch is
                                            // ignored.
                                            for (int k = 0; k < o10 && pntCross == null; k++)
                                            {
                                                UV sideEnd = points[0];
                                                if (k < o10 - 1)
                                                    sideEnd = points[k + 1];

                                                intersect2DLines(start, end, points[k], sideEnd, true, ref pntCross);
                                            }
                                            if (pntCross == null)
                                                pntInters = null;
                                        }

                                        if (pntInters != null)
                                        {
                                            bSideAdded = true;

                                            // While a cut is open, the end of the boundary segment
                                            // that lies inside the cell is recorded before the
                                            // exit point, so the cut follows the boundary's shape.
                                            if (foundSide)
                                            {
                                                UV tst;
                                                if (bPointInside)
                                                    tst = end;
                                                else
                                                    tst = start;

                                                if (isPointInside(tst, points, true))
                                                {
                                                    inters.Add(tst);
                                                }
                                            }
                                            else
                                            {
                                                inters = new List<UV>();
                                            }

                                            inters.Add(pntInters);
                                            cutIndexes.Add((uint)i);

                                            // Each accepted crossing toggles between entering and
                                            // leaving; its side index goes into cutIndexes.
                                            foundSide = !foundSide;

                                            if (!foundSide)
                                                break;

                                            if (isPointInside(start, points, false))
                                                bPointInside = true;
                                        }
                                    }

                                    if (!foundSide)
                                        break;

                                    i = i + 1;
                                    i = (i == o10 ? 0 : i);
                                }
                                while (foundSide && i != iFirstSide);

                                // Two recorded sides close the cut, and the searches stop.
                                if (cutIndexes.Count == 2)
                                    break;

                                if (foundSide && !bSideAdded)
                                {
                                    if (bPointInside == false)
                                        inters.Add(start);
                                    else
                                        inters.Add(end);
                                }

                                // During an open cut the walk steps along the boundary, going back
                                // two places when the boundary was entered from inside, and wraps
                                // the index at both ends of the loop.
                                n = n + 1;
                                if (foundSide)
                                {
                                    if (bPointInside)
                                    {
                                        n = n - 2;
                                        n = (n < 0 ? o12 - 1 : n);
                                    }
                                    n = (n == o12 ? 0 : n);
                                }
                            }

                            if (cutIndexes.Count == 2)
                                break;
                        }

                        if (cutIndexes.Count == 2)
                            break;
                    }

                    // The first polygon keeps the corners outside the span between the two cut
                    // sides and puts the crossing points in between. The second polygon keeps the
                    // corners inside that span and closes with the crossing points in the other
                    // direction.
                    if (cutIndexes.Count > 0)
                    {

                        List<List<UV>> cuttedPolys = new List<List<UV>>();

                        // After the first cut side, the walk jumps to the second cut side, so the
                        // corners between them are left out of seg1.
                        List<UV> seg1 = new List<UV>();
                        for (int i = 0; i < points.Count; ++i)
                        {
                            seg1.Add(points[i]);

                            if (i == cutIndexes[0])
                            {
                                // When both crossings lie on the same side, the points go in
                                // whichever direction starts nearest that side's first corner.
                                if (cutIndexes[0] == cutIndexes[1] 
                                    && points[i].DistanceTo(inters[0]) > points[i].DistanceTo(inters[inters.Count-1]))
                                {
                                    for (int j = inters.Count-1; j >= 0; --j)
                                    {
                                        seg1.Add(inters[j]);
                                    }
                                }
                                else
                                {
                                    foreach (UV inter in inters)
                                    {
                                        seg1.Add(inter);
                                    }
                                }
                                i = (int)cutIndexes[1];
                            }
                        }
                        removeDuplicatePoints(ref seg1, face);
                        cuttedPolys.Add(seg1);

                        // The corners after the first cut side up to and including the second make
                        // up seg2.
                        List<UV> seg2 = new List<UV>();

                        for (uint i = cutIndexes[0] + 1; i <= cutIndexes[1]; ++i)
                        {
                            seg2.Add(points[(int)i]);
                        }

                        if (cutIndexes[0] == cutIndexes[1] && (points[(int)cutIndexes[0]].DistanceTo(inters[0]) <
                            points[(int)cutIndexes[0]].DistanceTo(inters[inters.Count - 1])))
                        {
                            for (int i = 0, o14 = inters.Count; i < o14; ++i)
                            {
                                seg2.Add(inters[i]);
                            }

                        }
                        else
                        {
                            for (int i = inters.Count - 1; i >= 0; --i)
                            {
                                seg2.Add(inters[i]);
                            }
                        }
                        removeDuplicatePoints(ref seg2, face);
                        cuttedPolys.Add(seg2);

                        // Each triangle from the two cut polygons is handled again only if its
                        // inner test point lies on the face, so the parts outside the boundary are
                        // dropped.
                        for (int i = 0; i < 2; ++i)
                        {
                            foreach (List<UV> poly in triCutPolyToTriangles(cuttedPolys[i]))
                            {
                                if (poly.Count < 3)
                                    continue;

                                // The test point lies halfway from vertex 0 to the midpoint of the
                                // opposite side, which is always inside a non-degenerate triangle.
                                UV test = (poly[1] + poly[2]) / 2;
                                test = (poly[0] + test) / 2;
                                if (face.IsInside(test))
                                {
                                    triAddRectangle(poly, facePoints, face, faces);
                                }
                            }
                        }
                        return;
                    }
                }

                // Case: rectangle touches the face
                List<XYZ> rect = new List<XYZ>();

                // This test point lies inside triangle 0-1-2; the second half gets its own point
                // below.
                UV exampleUV = (points[1] + points[2])/2 ;
                UV testpoint = (points[0] + exampleUV) / 2;

                removeDuplicatePoints(ref points, face);

                if (points.Count >= 3)
                {
                    if (face.IsInside(testpoint))
                    {
                        rect.Add(face.Evaluate(points[0]));
                        rect.Add(face.Evaluate(points[1]));
                        rect.Add(face.Evaluate(points[2]));
                        faces.Add(rect);
                    }

                    // A quad gives a second triangle 0-2-3 when its own test point lies on the
                    // face; after duplicates are removed only triangles and quads reach here.
                    if (points.Count == 4)
                    {
                        exampleUV = (points[2] + points[3]) / 2;
                        testpoint = (points[0] + exampleUV) / 2;
                        if (face.IsInside(testpoint))
                        {
                            rect = new List<XYZ>();
                            rect.Add(face.Evaluate(points[0]));
                            rect.Add(face.Evaluate(points[2]));
                            rect.Add(face.Evaluate(points[3]));
                            faces.Add(rect);
                        }
                    }
                }
            }
        }

        /*! 
            \brief cuts any given polygon into thirangles.
            \details Is called in triAddRectangle
            \param poly \b input polygon
            \param output \b triangles
        */
        protected List<List<UV>> triCutPolyToTriangles(List<UV> poly)
        {
            // Ear clipping: the first vertex whose triangle with its next two neighbours has area
            // above 1e-10, with a diagonal midpoint inside the polygon and no strict crossing with
            // the polygon's edges, becomes an ear. The middle vertex is removed and the rest is
            // cut again. Example: square A,B,C,D gives ear ABC, then A,C,D. Triangles come back
            // unchanged; fewer than three points, or no ear found, give an empty list.
            List<List<UV>> output = new List<List<UV>>();

            if (poly.Count == 3)
            {
                output.Add(poly);
                return output;
            }

            if (poly.Count < 3)
                return output;

            int i;
            bool bFoundDiagonal = false;
            for (i = 0; i < poly.Count; ++i)
            {
                UV start = poly[i];

                UV mid;
                UV end;

                if (i < poly.Count - 1)
                {
                    mid = poly[i + 1];
                    if (i == poly.Count - 2)
                        end = poly[0];
                    else
                        end = poly[i + 2];
                }
                else
                {
                    mid = poly[0];
                    end = poly[1];
                }

                // isLineInside is false, so a diagonal whose midpoint lies on an edge is rejected.
                if ((pointsArea(start, mid, end) > 1e-10) && isPointInside((start + end) / 2, poly, false))
                {
                    UV pntInters = null;

                    int k = 0;
                    // fullIntersection true ignores the diagonal's end points, so the edges
                    // meeting at start and end do not block it.
                    for (; k < poly.Count - 1; ++k)
                    {
                        intersect2DLines(poly[k], poly[k + 1], start, end, true, ref pntInters);

                        if (pntInters != null)
                            break;
                    }

                    if (pntInters == null)
                    {
                        bFoundDiagonal = true;
                        break;
                    }
                }
            }

            if (!bFoundDiagonal)
                return output;

            // The ear is the three vertices from i; index is its middle vertex, which coll2 leaves
            // out.
            List<UV> coll1 = new List<UV>();

            int index = i + 1;
            index = index != poly.Count ? index : 0;
            for (uint j = 3; j > 0; j--)
            {
                coll1.Add(poly[i]);

                i++;
                i = (i != poly.Count ? i : 0);
            }
            output.Add(coll1);

            List<UV> coll2 = new List<UV>();
            for (int j = 0; j < poly.Count; ++j)
            {
                if (j != index)
                    coll2.Add(poly[j]);
            }

            // Recursion continues until four or more points are cut down to triangles; each step
            // removes one vertex.
            if (coll2.Count > 3)
            {
                output.AddRange(triCutPolyToTriangles(coll2));
            }
            else
            {
                output.Add(coll2);
            }

            return output;
        }
        #endregion

        #region Intersection Methods

        /* \brief calculates the intersection point based on a 2D method
         * \param p1 first point of line 1
         * \param p2 second point of line 1
         * \param p3 first point of line 2
         * \param p4 second point of line 2
         * \param inters intersection point
         * \return 1 if the lines only touch at an end point, otherwise 0
         */
        protected short intersect2DLines(
           UV p1, UV p2, UV p3, UV p4, bool fullIntersection, ref UV inters)
        {
            // Intersects segments p1–p2 and p3–p4 by their parameters nUA and nUB. Example:
            // (0,0)–(2,0) with (1,−1)–(1,1) gives a denominator of 4, nUA = nUB = 0.5, and the
            // point (1,0). Parallel or nearly parallel segments (|denominator| < 1e-8) give null
            // and 0.
            short iRC = default(short);
            inters = null;
            double nUA, nUB, nDenom;
            double dTmp1 = (p2.U - p1.U);
            double dTmp2 = (p4.V - p3.V);
            double dTmp3 = (p2.V - p1.V);
            nDenom = (dTmp2 * dTmp1) - ((p4.U - p3.U) * dTmp3);

            if (Math.Abs(nDenom) < 1E-8)
            {
                iRC = 0;
                return iRC;
            }

            double dTmp4 = (p1.V - p3.V) * (p4.U - p3.U);
            double dTmp5 = p1.U - p3.U;
            nUA = (dTmp4 - ((p4.V - p3.V) * dTmp5)) / nDenom;
            double dTmp6 = (p2.U - p1.U) * (p1.V - p3.V);
            double dTmp7 = p2.V - p1.V;
            nUB = (dTmp6 - ((p1.U - p3.U) * dTmp7)) / nDenom;

            // The default bounds accept parameters up to 1e-10 beyond each end, so end points
            // count. With fullIntersection the range shrinks by 1e-10 at each end, so only
            // interior crossings count and the return value is always 0.
            double var2gr = -1e-10, var1kl = 1 + 1e-10;
            if (fullIntersection)
            {
                var2gr = 1e-10;
                var1kl = 1 - 1e-10;
            }
            // With fullIntersection false, a parameter within 1e-10 of 0 or 1 returns 1 with the
            // point still filled in.
            if (nUA > var2gr && nUA < var1kl && nUB > var2gr && nUB < var1kl)
            {
                if (!fullIntersection)
                {
                    if (nUA < 1e-10 || nUA > 1 - 1e-10 || nUB < 1e-10
                        || nUB > 1 - 1e-10)
                    {
                        iRC = 1;
                    }
                }
                // Intersects
                //the intersection point

                double dUTmp = (p2.U - p1.U) * nUA;
                double dU = p1.U + dUTmp;
                double dVTmp = (p2.V - p1.V) * nUA;
                double dV = p1.V + dVTmp;
                // The point is built from the first segment's parameter.
                inters = new UV(dU, dV);
            }
            return iRC;
        }

        protected short intersect2DLines(
            UV p1, UV p2, UV p3, UV p4, ref UV inters)
        {
            return intersect2DLines(p1, p2, p3, p4, false, ref inters);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool isPointInside(UV point, List<UV> poly, bool isLineInside)
        {
            // Winding-angle test: the signed angles from the point to each pair of neighbouring
            // vertices are added up. Inside gives a total of ±2π. Example: the centre of a unit
            // square sees four angles of π/2. A point on an edge or within 1e-10 of a vertex
            // returns isLineInside instead.
            double sum = 0;
            for (int i = 0, o15 = poly.Count; i < o15; ++i)
            {
                UV start = poly[i];

                UV end = poly[0];

                if (i < poly.Count - 1)
                    end = poly[i + 1];

                // A near-zero triangle area together with the two distances adding up to the edge
                // length puts the point on that edge.
                if (pointsArea(start, end, point) < 1e-10)
                {
                    double sumTmp = end.DistanceTo(point) + start.DistanceTo(point);
                    if (sumTmp - start.DistanceTo(end) < 1e-10)
                    {
                        // on a line of the polygon
                        return isLineInside;
                    }
                }

                if (point.DistanceTo(start) < 1e-10 || point.DistanceTo(end) < 1e-10)
                {
                    // in very near of one polygon point
                    // needed if point has float error
                    return isLineInside;
                }

                sum = angle2D(start - point, end - point) + sum;
            }

            // Only a total within 1e-10 of 2π in magnitude counts as inside, so a polygon looping
            // twice around the point is outside.
            return Math.Abs(Math.Abs(sum) - 2 * Math.PI) < 1e-10 ? true : false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool isPointInside(UV point, List<UV> poly)
        {
            // Points on the boundary count as inside in this overload.
            return isPointInside(point, poly, true);
        }
        protected unsafe Element drawAModelerBody(AModeler.Body* pBody, Colors color, bool groupFaces)
        {
            // Draws each face of the modeler body. Group elements among the results are expanded
            // to their members, and those members plus any plain elements are coloured in the
            // current view. The drawn ids are then put in a new group. It always returns null.
            List<ElementId> elementIDs = new List<ElementId>();

            AModeler.Face* tmpFace = global::Module1.getBodyFaces(pBody);
            if (tmpFace != null)
                do
                {
                    drawAModelerFace(tmpFace, color, elementIDs, groupFaces);

                    tmpFace = global::Module1.getNextFace((AModeler.Entity*)tmpFace);
                }
                while (tmpFace != null);

            List<ElementId> allIDs = new List<ElementId>();
            foreach (ElementId idTmp in elementIDs)
            {
                Element elTmp = RrxContext.currentContext().document().GetElement(idTmp);
                if (elTmp.GetType() == typeof(Group))
                {
                    Group groupTmp = elTmp as Group;
                    allIDs.AddRange(groupTmp.GetMemberIds());
                }
                else
                    allIDs.Add(elTmp.Id);
            }
            if (allIDs.Count > 0)
            {
                RrxUtil.setElementsColor(allIDs, color, RrxContext.currentContext().view());
                if (elementIDs.Count > 0)
                {
                    // The group is made from the drawn ids themselves, not from the expanded
                    // member list.
                    RrxContext.currentContext().document().Create.NewGroup(elementIDs);
                }
            }
            
            return null;
        }

        protected ResultStatus createBodyFromIdset(ElementId elemId, ICollection<ElementId> idset,
            Autodesk.Revit.DB.Options options)
        {
            // Builds the main element's solid, then unites in the bodies of the referenced
            // elements. Curtain and stacked walls contribute no geometry of their own. A body the
            // updater manager already holds is used instead of reading geometry. A null element
            // gives kInvalidData and missing geometry gives kInvalidInput; otherwise kOk.
            Element elem = RrxContext.currentContext().document().GetElement(elemId);
            if (elem == null) return ResultStatus.kInvalidData;
            mElementId.setElement(elemId);

            if (elem.GetType() == typeof(Wall))
            {
                Wall wall = (elem as Wall);
                if (wall != null)
                {
                    if (wall.WallType.Kind == WallKind.Curtain || wall.WallType.Kind == WallKind.Stacked)
                        elem = null;
                }
            }

            // getBodyFromUpdaterManager fills the body itself when it succeeds, so geometry is
            // read only when it fails.
            if (elem != null && getBodyFromUpdaterManager(elem) != ResultStatus.kOk)
            {
                GeometryElement ge = elem.get_Geometry(options);
                if (ge == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                List<Solid> solids = new List<Solid>();

                Solid solidTemp = null;

                // The solids are united one by one into a copy of the first. A union that throws
                // is ignored and the result so far is kept, so a solid that fails to unite is left
                // out.
                RrxGeometryUtils.getSolidsOrdered(ge, false, 1e-6, null, solids);

                foreach (Solid solid in solids)
                {
                    if (solid == null)
                        continue;

                    if (solidTemp == null)
                    {
                        solidTemp = RrxSolid.copySolid(solid);
                    }
                    else
                    {
                        try
                        {
                            solidTemp = BooleanOperationsUtils.ExecuteBooleanOperation(solidTemp, solid, BooleanOperationsType.Union);
                        }
                        catch (Exception ex)
                        {
                            string s = ex.Message;
                        }
                    }
                }
                setSolid(solidTemp);
            }
            mElementId.setElement(elemId);

            // Family instances, tags and elements already being built are skipped; the last check
            // stops reference cycles from recursing.
            foreach (ElementId id in idset)
            {
                elem = RrxContext.currentContext().document().GetElement(id);
                if (elem == null)
                    continue;
                if ((elem.GetType() == typeof(FamilyInstance)) || (elem.GetType() == typeof(IndependentTag)))
                    continue;

                // ignore elements which are already updating
                int iDummy = 0;
                if (RrxBodyManager.instance().ActiveElementsForSetGeometry.find(elem, ref iDummy))
                    continue;

                RrxBody solidTemp = new RrxBody();
                using (RrxAModelerOptions options2 = new RrxAModelerOptions())
                {
                    if (solidTemp != null)
                    {
                        solidTemp.mIsElemFromGroup = this.mIsElemFromGroup;
                        // Builds the referenced element's body through setGeometry, which can
                        // itself pull in that element's references.
                        solidTemp.setGeometry(elem);

                        bool bSolidCopied = false;
                        // When this body has no solid yet, a copy of the referenced solid becomes
                        // it directly.
                        if (m_Solid == null)
                        {
                            Solid revitSolid = solidTemp.m_Solid;

                            if (revitSolid != null)
                            {
                                setSolid(RrxSolid.copySolid(revitSolid));
                                bSolidCopied = true;
                            }
                        }

                        if (!bSolidCopied)
                        {
                            RrxBody retBody = boolOper(solidTemp, RrxBoolOperType.kBoolOperUnite);
                            if (retBody != null)
                            {
                                // The union is accepted only when its volume is larger than the
                                // current one. Example: a reference inside this body leaves the
                                // volume unchanged, so the old solid is kept.
                                if (retBody.mbUseSolid && retBody.m_Solid != null && RrxUtilDb.isBigger(retBody.Volume, Volume))
                                    setSolid(RrxSolid.copySolid(retBody.m_Solid));

                                retBody.Dispose();
                                retBody = null;
                            }
                        }

                        solidTemp.Dispose();
                        solidTemp = null;
                    }
                }
            }
            
            return ResultStatus.kOk;
        }
        #endregion

        #region GooglePoly Helper Functions
        /*! 
            \brief The angle between two 2D vectors.
            \details Is called in isPointInside. Computes the angle between two vectors.
            \param p1 \b input point is the first point.
            \param p2 \b input point is the second point.
            \return the angle as a double.
        */
        private double angle2D(UV p1, UV p2)
        {
            // The angle between two vectors:
            // arg = arctan U2/V2     (p0 - origo)
            // arg = arctan (U2-U1) / (V2-V1)    (p0 - p1)
            double a1 = Math.Atan2(p1.V, p1.U);
            // Signed angle from p1 to p2, brought into [−π, π]. Example: p1 = (−1,1) at 3π/4 and
            // p2 = (−1,−1) at −3π/4 give −3π/2, which becomes π/2.
            double angle = Math.Atan2(p2.V, p2.U) - a1;

            while (angle > Math.PI)
                angle -= 2 * Math.PI;

            while (angle < -Math.PI)
                angle += 2 * Math.PI;

            return angle;
        }
        /*! 
            \brief The area of the 2D triangle computed from 3 points.
            \details Is called in isPointInside and triAddRectangle.
            \param p1 \b input point is the first point.
            \param p2 \b input point is the second point.
            \param p3 \b input point is the third point.
            \return the area as a double.
        */
        double pointsArea(UV p1, UV p2, UV p3)
        {
            // Half the absolute cross product of p1−p3 and p2−p3. Example: (0,0), (1,0), (0,1)
            // give 0.5. A null point gives 0.
            if (p1 != null && p2 != null && p3 != null)
            {
                double mat00 = p1.U - p3.U;
                double mat01 = p2.U - p3.U;
                double mat10 = p1.V - p3.V;
                double mat11 = p2.V - p3.V;

                double det = (mat11 * mat00 - mat10 * mat01) * 0.5;

                return Math.Abs(det);

            }
            return 0;
        }

        /*! 
            \brief removes points which are too close to each other
            \param points \b input/output points of the polygon
            \param face The points belong to this face.
        */
        private void removeDuplicatePoints(ref List<UV> points, Face face)
        {
            // Drops each point whose 3D image equals that of its cyclic successor, the last point
            // being compared with the first. Example: [a, a, b, c] becomes [a, b, c]. Distinct UV
            // points that meet in 3D, such as on a seam, are merged too. The caller's list is
            // replaced, not changed.
            List<UV> points2 = new List<UV>();
            for (int i = 0, o16 = points.Count; i < o16; ++i)
            {
                int nextId;
                if (i == points.Count - 1)
                    nextId = 0;
                else
                    nextId = i + 1;

                // Comparing in 3D through RrxUtil.compare uses that method's tolerance, not a UV
                // distance.
                if (RrxUtil.compare(face.Evaluate(points[i]), face.Evaluate(points[nextId])) !=
                    CompareStatus.kEquals)
                {
                    points2.Add(points[i]);
                }
            }
            points = points2;
        }

        #region dense triangulation function
        private List<XYZ> denseTriangleOnFace(Face face, int iteration, List<XYZ> triangles)
        {
            // Splits each triangle of a flat list of point triples into four through its edge
            // midpoints, projected back onto the face, and repeats this iteration times. Example:
            // one triangle with iteration 2 gives 16 triangles, or 48 points. Iteration 0 returns
            // the input list as it is.
            if (iteration == 0)
                return triangles;

            List<XYZ> newTriangles = new List<XYZ>();

            for (int i = 2, o17 = triangles.Count; i < o17; i += 3)
            {
                XYZ ap, np, pn;
                ap = (triangles[i - 2] + triangles[i - 1]) / 2;
                np = (triangles[i - 2] + triangles[i]) / 2;
                pn = (triangles[i - 1] + triangles[i]) / 2;

                // A midpoint whose projection fails keeps its straight-line position.
                IntersectionResult projectionEntry = face.Project(ap);

                if (projectionEntry != null && projectionEntry.XYZPoint != null)
                    ap = projectionEntry.XYZPoint;

                projectionEntry = face.Project(np);

                if (projectionEntry != null && projectionEntry.XYZPoint != null)
                    np = projectionEntry.XYZPoint;

                projectionEntry = face.Project(pn);

                if (projectionEntry != null && projectionEntry.XYZPoint != null)
                    pn = projectionEntry.XYZPoint;

                // The four sub-triangles: one at each original corner plus the middle one built
                // from the three midpoints.
                newTriangles.Add(triangles[i - 2]);
                newTriangles.Add(ap);
                newTriangles.Add(np);

                newTriangles.Add(ap);
                newTriangles.Add(triangles[i - 1]);
                newTriangles.Add(pn);

                newTriangles.Add(ap);
                newTriangles.Add(pn);
                newTriangles.Add(np);

                newTriangles.Add(np);
                newTriangles.Add(pn);
                newTriangles.Add(triangles[i]);
            }

            return denseTriangleOnFace(face, iteration - 1, newTriangles);
        }

        #endregion
        #endregion

        #region Solid Helper Functions
        /*!
            \brief Marks the edges of the body that run parallel to another edge of the same loop as bridges.
        */
        private static unsafe ResultStatus setBodyBridges(AModeler.Body* body)
        {
            // Walks every face's edge ring. For each edge not flagged by getEdgeMissing, it sets
            // bridgeFlag when another edge in the same loop has a vertex at the same point, with
            // distance equal to 0 under RrxUtilDb.compare. The face and edge walks stop at null or
            // when they come back to the first entity, so they work on rings as well as chains.
            if (body == null)
                return ResultStatus.kInvalidData;

            AModeler.Face* pFace = global::Module1.getBodyFaces(body);
            if (pFace == null)
                return ResultStatus.kOk;

            do
            {
                AModeler.Edge* pEdge = global::Module1.getFaceEdges(pFace);
                if (pEdge != null)
                {
                    do
                    {
                        // Edges already flagged by getEdgeMissing are skipped.
                        if (global::Module1.getEdgeMissing(pEdge))
                        {
                            pEdge = global::Module1.getNextEdge(pEdge);
                        }
                        else
                        {
                            // The search goes round the loop until it comes back to this edge; the
                            // first matching edge flags it.
                            AModeler.Edge* pOther = global::Module1.getNextEdgeInLoop(pEdge);
                            while (pOther != null && pOther != pEdge)
                            {
                                if (global::Module1.getEdgeVertex(pOther) != null && global::Module1.getEdgeVertex(pEdge) != null
                                    && RrxUtilDb.compare(global::Module1.getVectorsDistance((AModeler.Vector3d*)global::Module1.getVertexPoint(global::Module1.getEdgeVertex(pOther)),
                                        (AModeler.Vector3d*)global::Module1.getVertexPoint(global::Module1.getEdgeVertex(pEdge))), 0) == CompareStatus.kEquals)
                                {
                                    global::Module1.setEntityFlags((AModeler.Entity*)pEdge, global::Module1.bridgeFlag);
                                    break;
                                }
                                pOther = global::Module1.getNextEdgeInLoop(pOther);
                            }
                            pEdge = global::Module1.getNextEdge(pEdge);
                        }
                    }
                    while (pEdge != null && pEdge != global::Module1.getFaceEdges(pFace));
                }
                pFace = global::Module1.getNextFace(pFace);
            }
            while (pFace != null && pFace != global::Module1.getBodyFaces(body));

            return ResultStatus.kOk;
        }
        private unsafe ResultStatus setBodyBridges()
        {
            return setBodyBridges(m_Body);
        }

        /*!
            \brief Takes the body of the element from the updater manager if it is up to date.
            \return kSucceeded if a body was taken, otherwise an error code.
        */
        private ResultStatus getBodyFromUpdaterManager(Element pElem)
        {
            // Takes the element's body from the updater manager when it is marked kUpdated and
            // copies its solid in through op_Assign. The manager is asked only when BodyType is 0
            // or the category is one of the listed ids; other elements give kNotFound.
            ResultStatus retStatus;
            RrxUpdaterElementData elemData = null;

            if (pElem == null)
                return ResultStatus.kInvalidData;

            // An element without a category never matches this list.
            if (RrxBodyManager.instance().BodyType == 0
                || (pElem.Category != null
                    && (pElem.Category.Id.IntegerValue == -2000014
                        || pElem.Category.Id.IntegerValue == -2000023
                        || pElem.Category.Id.IntegerValue == -2000160
                        || pElem.Category.Id.IntegerValue == -2000181
                        || pElem.Category.Id.IntegerValue == -2000321
                        || pElem.Category.Id.IntegerValue == -2000170
                        || pElem.Category.Id.IntegerValue == -2000171)))
            {
                retStatus = RrxUpdaterManager.instance().getElementData(pElem, RrxUpdaterManager.EDataType.kElementBodyData, ref elemData);
                if (retStatus != ResultStatus.kOk)
                    return ResultStatus.kNotFound;
            }

            // A body that exists but is not yet updated is not used, so the caller reads the
            // element's geometry again.
            if (elemData != null && elemData.getUpdateStatus() == UpdateStatus.kUpdated)
            {
                RrxUpdaterElementBodyData bodyData = elemData as RrxUpdaterElementBodyData;
                if (bodyData == null)
                    return ResultStatus.kInvalidData;

                if (bodyData.Body == null)
                    return ResultStatus.kInvalidData;

                op_Assign(bodyData.Body);
                return ResultStatus.kOk;
            }

            return ResultStatus.kNotFound;
        }

        /*!
            \brief Checks if the faces describe a single cylinder closed by at most two planes.
        */
        public void checkIsCylindrical()
        {
            // Reads mFaces. The body counts as cylindrical while all planar faces lie on at most
            // two distinct planes and all cylindrical faces share axis and both radius vectors.
            // Other face types change nothing. A body of planar faces on two planes still counts
            // as cylindrical; HasCylindricalFaces tells the two cases apart. An empty mFaces
            // leaves both flags as they were.
            Plane plane1 = null;
            Plane plane2 = null;
            XYZ axis = null;
            XYZ radius0 = null;
            XYZ radius1 = null;

            if (mFaces.Size != 0)
            {
                mbIsCylindrical = true;
                mbHasCylindricalFaces = false;

                foreach (Face face in mFaces)
                {
                    if (face == null)
                        continue;

                    if (face.GetType() == typeof(PlanarFace) && mbIsCylindrical)
                    {
                        PlanarFace planarFace = face as PlanarFace;
                        if (planarFace == null)
                            continue;

                        // Two planes match only with equal origin and normal, so two faces on the
                        // same plane but with different origins count as different planes.
                        if (plane1 == null)
                        {
                            plane1 = Plane.CreateByNormalAndOrigin(planarFace.FaceNormal, planarFace.Origin);
                        }
                        else if (RrxUtil.compare(plane1.Origin, planarFace.Origin) != CompareStatus.kEquals
                            || RrxUtil.compare(plane1.Normal, planarFace.FaceNormal) != CompareStatus.kEquals)
                        {
                            if (plane2 == null)
                            {
                                plane2 = Plane.CreateByNormalAndOrigin(planarFace.FaceNormal, planarFace.Origin);
                            }
                            else if (RrxUtil.compare(plane2.Origin, planarFace.Origin) != CompareStatus.kEquals
                                || RrxUtil.compare(plane2.Normal, planarFace.FaceNormal) != CompareStatus.kEquals)
                            {
                                mbIsCylindrical = false;
                            }
                        }
                    }
                    else if (face.GetType() == typeof(CylindricalFace))
                    {
                        mbHasCylindricalFaces = true;
                        if (!mbIsCylindrical)
                            break;

                        CylindricalFace cylFace = face as CylindricalFace;
                        if (cylFace == null)
                            continue;

                        // The first cylindrical face sets the reference axis and radii; each later
                        // one must equal them.
                        if (axis != null)
                        {
                            if (RrxUtil.compare(axis, cylFace.Axis) != CompareStatus.kEquals
                                || RrxUtil.compare(radius0, cylFace.get_Radius(0)) != CompareStatus.kEquals
                                || RrxUtil.compare(radius1, cylFace.get_Radius(1)) != CompareStatus.kEquals)
                            {
                                mbIsCylindrical = false;
                            }
                        }
                        else
                        {
                            axis = cylFace.Axis;
                            radius0 = cylFace.get_Radius(0);
                            radius1 = cylFace.get_Radius(1);
                        }
                    }
                }

                if (plane1 != null)
                    ((IDisposable)plane1).Dispose();
                if (plane2 != null)
                    ((IDisposable)plane2).Dispose();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool hasOnlyPlanarFaces()
        {
            // Returns true unless a solid-mode body holds a non-planar face, so modeler-mode
            // bodies and bodies without a solid always report true.
            if (mbUseSolid && m_Solid != null)
            {
                FaceArray fArray = getSolidFaces();
                if (fArray == null)
                    return true;

                foreach (Face face in fArray)
                {
                    if (face != null && face.GetType() != typeof(PlanarFace))
                        return false;
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool hasDownwardNonPlanarFaces()
        {
            // Returns false as soon as a non-planar face is found that is not a cylinder with a
            // Z-parallel axis; modeler-mode bodies and bodies without a solid report true.
            if (mbUseSolid && m_Solid != null)
            {
                FaceArray fArray = getSolidFaces();
                if (fArray == null)
                    return true;

                foreach (Face face in fArray)
                {
                    if (face == null)
                        continue;

                    if (face.GetType() == typeof(PlanarFace))
                        continue;

                    if (face.GetType() == typeof(CylindricalFace))
                    {
                        CylindricalFace cylFace = face as CylindricalFace;
                        if (cylFace == null)
                            continue;

                        if (RrxGeometryUtils.isVectorsParallel(cylFace.Axis, XYZ.BasisZ))
                            continue;
                    }

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Drops the bounding box and cached curves so they are rebuilt from the current solid;
        /// face and edge caches are handled by the callers.
        /// </summary>
        private void setIsModified()
        {
            mBoundingBox.reset();
            mSolidCurves.Clear();
        }

        /// <summary>
        /// Stores the solid without copying and drops all caches, but leaves mbUseSolid unchanged,
        /// so callers set the mode themselves.
        /// </summary>
        public void setSolid(Solid solid)
        {
            m_Solid = solid;
            setIsModified();
            mFaceArray = null;
            mEdgeArray = null;
        }

        public FaceArray getSolidFaces()
        {
            Solid solid = m_Solid;
            if (solid == null)
                return null;

            // Faces are read once and cached until setSolid or an in-place boolean clears the
            // cache.
            if (mFaceArray == null)
                mFaceArray = solid.Faces;

            return mFaceArray;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool getApplyTransform(Element pElem, GeometryObject geometry)
        {
            // Panels and mullions always apply the transform, and family instances or category
            // -2001330 do so by default. For category -2000100 and the two framing ids, the result
            // is true only if the geometry holds a GeometryInstance with non-empty symbol
            // geometry. The Category is read without a null check once the element is neither
            // panel nor mullion.
            bool bApplyTransform = false;

            if (pElem == null)
                return false;

            if (pElem.GetType() == typeof(Autodesk.Revit.DB.Panel) || pElem.GetType() == typeof(Mullion))
                return true;

            if (pElem.GetType() == typeof(FamilyInstance) || pElem.Category.Id.IntegerValue == -2001330)
                bApplyTransform = true;

            bool bIsFraming = pElem.Category.Id.IntegerValue == -2001320 || pElem.Category.Id.IntegerValue == -2001327;

            if (pElem.Category.Id.IntegerValue == -2000100 || bIsFraming)
            {
                GeometryElement geomElem = geometry as GeometryElement;
                bApplyTransform = false;
                if (geomElem == null)
                    return false;

                foreach (GeometryObject geomObj in geomElem)
                {
                    GeometryInstance inst = geomObj as GeometryInstance;
                    if (inst != null && inst.SymbolGeometry != null)
                    {
                        GeometryElement symbolGeometry = inst.SymbolGeometry;
                        if (symbolGeometry != null && symbolGeometry.GetEnumerator().MoveNext())
                            bApplyTransform = true;
                    }
                }
            }
            return bApplyTransform;
        }

        public static Transform getTransform(Element pElem, GeometryElement geometry)
        {
            Transform transform = null;
            XYZ location = null;

            if (pElem == null)
                return null;

            if (pElem.GetType() == typeof(Autodesk.Revit.DB.Panel))
                return (pElem as Autodesk.Revit.DB.Panel).Transform;

            if (pElem.GetType() == typeof(Mullion))
            {
                if (geometry == null)
                    return null;

                // When several valid instances are present, the last one's transform is returned.
                foreach (GeometryObject geomObj in geometry)
                {
                    GeometryInstance inst = geomObj as GeometryInstance;
                    if (inst != null && RrxGeometryUtils.isGeometryInstanceValid(inst))
                        transform = inst.Transform;
                }
            }

            if (pElem.Location != null)
            {
                if (pElem.Location.GetType() == typeof(LocationCurve))
                {
                    Curve curve = (pElem.Location as LocationCurve).Curve;
                    if (curve != null)
                        location = curve.Evaluate(0.5, true);
                }
                else if (pElem.Location.GetType() == typeof(LocationPoint))
                {
                    LocationPoint locationPoint = pElem.Location as LocationPoint;
                    if (locationPoint != null)
                        location = locationPoint.Point;
                }
            }

            // The location serves only as a condition here: a family instance with a curve or
            // point location takes the transform of its last valid geometry instance. Other
            // elements get null, and so does a mullion without valid instances.
            if (location != null && pElem is FamilyInstance)
            {
                if (geometry == null)
                    return null;

                foreach (GeometryObject geomObj in geometry)
                {
                    GeometryInstance inst = geomObj as GeometryInstance;
                    if (inst != null && RrxGeometryUtils.isGeometryInstanceValid(inst))
                        transform = inst.Transform;
                }
            }
            return transform;
        }

        /// <summary>
        /// Nested finally blocks make sure each later member is still disposed when an earlier
        /// disposal throws. The modeler body is let go first. With disposing false nothing is released.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    removeAmodelerBody();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mFaces).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)mElementId).Dispose();
                        }
                        finally
                        {
                            ((IDisposable)mBoundingBox).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases everything through Dispose(true) and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Class Members

        /// <summary>
        /// Read and written through the updater interface; setUpdateStatus passes kNotUpdated up
        /// through mUpdateParent.
        /// </summary>
        protected UpdateStatus mUpdateStatus;
        protected RrxIUpdater mUpdateParent;
        public static Thread mThread;
        /// <summary>
        /// Static and shared by every RrxBody; doMergeCoplanarEntities works only on this pointer.
        /// </summary>
        public static unsafe AModeler.Body* mThreadBody;

        #region members
        /// <summary>
        /// Native modeler body pointer, freed by removeAmodelerBody when replaced or disposed. Only
        /// one RrxBody should hold a given pointer, which is why bodyInterfere clears the original
        /// after moving it.
        /// </summary>
        private unsafe AModeler.Body* m_Body;
        /// <summary>
        /// Revit solid used in solid mode; it can stay set after switchToAModelerBody, so code
        /// checks mbUseSolid and not m_Solid alone.
        /// </summary>
        private Solid m_Solid;

        // Faces from Revit Solid
        FaceArray mFaceArray;
        // Edges from Revit Solid
        EdgeArray mEdgeArray;

        /// <summary>
        /// Selects the active form: true reads m_Solid, false reads m_Body.
        /// </summary>
        bool mbUseSolid;

        int mApprox;
        bool mKeepInputBodiesWhenFail;

        bool mIsElemFromGroup;

        bool mbIsCylindrical;

        bool mbHasCylindricalFaces;

        /// <summary>
        /// Cleared by setIsModified whenever the solid changes.
        /// </summary>
        readonly RrxBoundingBoxXYZ mBoundingBox = new RrxBoundingBoxXYZ();
        readonly List<CurveArrArray> mSolidCurves = new List<CurveArrArray>();
        /// <summary>
        /// Returned by SolidTransform only in solid mode; op_Assign clears it.
        /// </summary>
        Transform mSolidTransform;
        readonly RrxElementId mElementId = new RrxElementId();
        #endregion
        #region Local Members
		/// <summary>
		/// Face set read by checkIsCylindrical and disposed in Dispose.
		/// </summary>
		readonly FaceArray mFaces = new FaceArray();
        int mnFaceIndex;
        bool mbUpdateGeometry;
        bool mbUpdateTransform;
        bool mbUpdateProcessFaces;
        bool mbUpdateStichFaces;

        bool mbApplyTransform;

        // Transform from Revit Solid
        Transform mTransform;

        double mdOrigTol;
        double mdOrigNorm;
        #endregion

        #endregion


    }
}
