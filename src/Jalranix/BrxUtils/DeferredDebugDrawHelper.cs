/*
 * Queues geometry for debug display and draws it later in one pass. Each AddObjectToDraw overload
 * appends a tuple of draw delegate, object and color to a list held by the single lazily created
 * instance. DrawObjects replays that list in insertion order. Entries stay until Clear is called,
 * so calling DrawObjects again redraws the same items.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxGeometry;
using Jalranix.BrxApplication;
using Autodesk.Revit.DB;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUtils
{
    public class DeferredDebugDrawHelper
    {
        /// <summary>
        /// The private constructor leaves Get as the only way to obtain an instance. Each delegate
        /// is created once here, so every queued tuple of a kind shares the same delegate object.
        /// </summary>
        private DeferredDebugDrawHelper()
        {
            mQueuedDrawCalls = new List<Tuple<Func<object, Colors, bool>, object, Colors>>();
            mAABBDrawDelegate = DrawAABB;
            mCurveDrawDelegate = DrawCurve;
            mGeProfileDrawDelegate = DrawProfile;
            mSolidDrawDelegate = DrawSolid;
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static DeferredDebugDrawHelper Get()
        {
            if (mObjectInstance == null)
                mObjectInstance = new DeferredDebugDrawHelper();

            return mObjectInstance;
        }

        /// <summary>
        /// Each draw method casts obj with as, so an object of the wrong type or a null one is
        /// skipped without error. They all return true, and DrawObjects ignores the result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool DrawAABB(object obj, Colors displayColor)
        {
            BrxBoundingBoxXYZ aabb = obj as BrxBoundingBoxXYZ;
            if (aabb != null)
                aabb.Display(displayColor);

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool DrawCurve(object obj, Colors displayColor)
        {
            Curve crv = obj as Curve;
            if (crv != null)
            {
                BrxGeometryUtils.DrawCurve(crv, displayColor);
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool DrawProfile(object obj, Colors displayColor)
        {
            BrxGeProfile profile = obj as BrxGeProfile;
            if (profile != null)
            {
                // no data from arguments for drawing profile
                profile.dbgDisplayProfile(displayColor, Colors.kBlack, 0.0);
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool DrawSolid(object obj, Colors displayColor)
        {
            Autodesk.Revit.DB.Solid solid = obj as Autodesk.Revit.DB.Solid;
            if (solid != null)
            {
                BrxGeometryUtils.DrawSolidTesselated(solid, 0.1, displayColor);
            }
            return true;
        }

        /// <summary>
        /// Shows a plane as three lines from its origin, one vector long each: X in blue, Y in
        /// green and the normal in red. For example, origin (0,0,0) with normal (0,0,1) adds a red
        /// line to (0,0,1). A null plane adds nothing.
        /// </summary>
        public void AddObjectToDraw(Autodesk.Revit.DB.Plane plane)
        {
            if (plane != null)
            {
                var o = plane.Origin;

                var vecU = plane.XVec;
                var vecV = plane.YVec;
                var vecN = plane.Normal;

                var lineU = Autodesk.Revit.DB.Line.CreateBound(o, o + vecU);
                var lineV = Autodesk.Revit.DB.Line.CreateBound(o, o + vecV);
                var lineN = Autodesk.Revit.DB.Line.CreateBound(o, o + vecN);

                AddObjectToDraw(lineU, Colors.kBlue);
                AddObjectToDraw(lineV, Colors.kGreen);
                AddObjectToDraw(lineN, Colors.kRed);
            }
        }

        public void AddObjectToDraw(Autodesk.Revit.DB.Solid solid, Colors color)
        {
            // If wrapping the solid or reading it back throws a Revit ApplicationException, the
            // solid is dropped and nothing is queued.
            try
            {
                BrxSolid brxSolid = new BrxSolid(solid);
                mQueuedDrawCalls.Add(new Tuple<Func<object, Colors, bool>, object, Colors>(mSolidDrawDelegate, brxSolid.getSolid(), color));
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            { }
        }

        public void AddObjectToDraw(BrxSolid solid, Colors color)
        {
            AddObjectToDraw(solid.getSolid(), color);
        }

        public void AddObjectToDraw(BrxGeProfile profile, Colors color)
        {
            // A null profile is still queued, and DrawProfile then skips it at draw time. The same
            // holds for curves and bounding boxes.
            mQueuedDrawCalls.Add(new Tuple<Func<object, Colors, bool>, object, Colors>(mGeProfileDrawDelegate, profile, color));
        }

        public void AddObjectToDraw(Autodesk.Revit.DB.Curve curve, Colors color)
        {
            mQueuedDrawCalls.Add(new Tuple<Func<object, Colors, bool>, object, Colors>(mCurveDrawDelegate, curve, color));
        }

        public void AddObjectToDraw(BrxBoundingBoxXYZ aabb, Colors color)
        {
            mQueuedDrawCalls.Add(new Tuple<Func<object, Colors, bool>, object, Colors>(mAABBDrawDelegate, aabb, color));
        }

        public void Clear()
        {
            mQueuedDrawCalls.Clear();
        }

        public void DrawObjects()
        {
            // Draws in the order the objects were added. Entries with a null delegate are skipped.
            foreach (Tuple<Func<object, Colors, bool>, object, Colors> data in mQueuedDrawCalls)
            {
                if (data.Item1 != null)
                    data.Item1(data.Item2, data.Item3);
            }
        }

        private static DeferredDebugDrawHelper mObjectInstance = null;

        private readonly List<Tuple<Func<object, Colors, bool>, object, Colors>> mQueuedDrawCalls;
        private Func<object, Colors, bool> mAABBDrawDelegate;
        private Func<object, Colors, bool> mCurveDrawDelegate;
        private Func<object, Colors, bool> mGeProfileDrawDelegate;
        private Func<object, Colors, bool> mSolidDrawDelegate;
    }
}
