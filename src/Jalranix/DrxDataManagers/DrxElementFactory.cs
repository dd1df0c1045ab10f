/*
 * Shared factory that creates the plug-in's Revit elements in the current document: detail curves
 * on a level's plan view, and annotation symbols placed in a view, each optionally coloured. The
 * overloads that take a level or imported data first look up the view, then call the view-based
 * annotation overload, which does the creation. Failures come back as ResultStatus values, and
 * exceptions are turned into kFail. Creation modifies the document through NewDetailCurve and
 * NewFamilyInstance, so it needs an open transaction.
 */
using System;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
    public class DrxElementFactory : IDisposable
    {
        public DrxElementFactory()
        {
        }

        private void destroy()
        {
        }

        /// <summary>
        /// Creates the one shared instance on the first call and returns it from then on; it lives
        /// in the static mpManager, and Dispose leaves that reference in place.
        /// </summary>
        public static DrxElementFactory instance()
        {
            if (mpManager == null)
                mpManager = new DrxElementFactory();

            if (mpManager == null)
                return null;

            return mpManager;
        }

        #region methods

        public ResultStatus newInstance(Curve geometryCurve, Level level, Colors color, ref DetailCurve detailCurve)
        {
            if (geometryCurve == null)
                return ResultStatus.kInvalidInput;

            if (level == null)
                return ResultStatus.kInvalidInput;

            ViewPlan vp = null;

            // The active plan view comes from the level plan view data in the area calculation
            // options; a level without one gives kInvalidInput, whatever status the lookup
            // returned.
            ResultStatus rs = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.LevelPlanViewData.getActiveViewPlanForLevel(level, ref vp);
            if (vp == null)
                return ResultStatus.kInvalidInput;

            try
            {

                // The curve is moved straight up or down so its start point lies at the sketch
                // plane's height, or at the level elevation when the view has no sketch plane. For
                // example, a plane origin at Z 10 and a start point at Z 3 give an offset of 7,
                // and the curve is lifted by 7. A sketch plane that returns no plane leaves the
                // curve where it is.
                if (vp.SketchPlane != null)
                {
                    Plane plane = vp.SketchPlane.GetPlane();
                    if (plane != null)
                    {
                        double offset = plane.Origin.Z - geometryCurve.GetEndPoint(0).Z;

                        Transform tr = Transform.CreateTranslation(offset * XYZ.BasisZ);

                        geometryCurve = geometryCurve.CreateTransformed(tr);
                    }
                }
                else
                {
                    double offset = level.Elevation - geometryCurve.GetEndPoint(0).Z;
                    Transform tr = Transform.CreateTranslation(offset * XYZ.BasisZ);

                    geometryCurve = geometryCurve.CreateTransformed(tr);
                }
                DetailCurve dc = null;

                dc = DrxContext.currentContext().document().Create.NewDetailCurve(vp, geometryCurve);

                detailCurve = dc;

                // The new curve is registered in the cache under its level, and this status is
                // what the method returns on success.
                rs = DrxCacheManager.instance().insertElementToElementArray(dc, level);
            }
            catch (Exception)
            {
                // Any exception thrown inside the try, including one from the creation call or the
                // cache, ends the method with kFail and no colour applied.
                return ResultStatus.kFail;
            }

            // Reads detailCurve back through ref; here it holds the curve just created.
            DetailCurve detCurve = detailCurve;
            if (detCurve == null)
                return ResultStatus.kInvalidInput;

            // Colors.kNone keeps the curve's default look; any other colour is set in the plan
            // view vp.
            if (color != Colors.kNone)
                DrxUtil.setElementColor(detCurve, color, vp);

            return rs;
        }

        public ResultStatus newInstance(XYZ location, AnnotationSymbolType annotationSymbolType, Level level,
                                        Colors color, ref AnnotationSymbol annotationSymbol)
        {
            ViewPlan vp = null;
            // The lookup status is ignored; a missing view reaches the next overload as null and
            // comes back as kInvalidInput.
            DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.LevelPlanViewData.getActiveViewPlanForLevel(level, ref vp);

            return this.newInstance(location, annotationSymbolType, level, color, vp, ref annotationSymbol);
        }

        /// <summary>
        /// Places a symbol of the type for imported data at its stored location, in its owner
        /// view, and writes the data's parameters onto it.
        /// </summary>
        public ResultStatus newInstance(DrxImportData data, AnnotationSymbolType annotationSymbolType)
        {
            if (annotationSymbolType == null)
                return ResultStatus.kFail;
            // The owner view supplies both the view and, through GenLevel, the level; a missing
            // view passes nulls, the symbol stays null, and the method returns kFail.
            View view = data.OwnerViewId.getElementView();
            AnnotationSymbol symbol = null;
            this.newInstance(data.Location, annotationSymbolType, view != null ? view.GenLevel : null, Colors.kLightGray, view, ref symbol);
            if (symbol == null)
                return ResultStatus.kFail;
            // The imported data's parameters are written onto the new symbol as element
            // parameters, and their status is the result.
            using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                persistencyContext.Element = symbol;
                return data.setParameters(persistencyContext);
            }
        }

        public ResultStatus newInstance(XYZ location, AnnotationSymbolType annotationSymbolType, Level level,
                                          Colors color, View view, ref AnnotationSymbol outAS)
        {
            ResultStatus rs = ResultStatus.kOk;

            // Each of the four object inputs must be non-null; the first null one gives
            // kInvalidInput.
            if (location == null)
                return ResultStatus.kInvalidInput;

            if (annotationSymbolType == null)
                return ResultStatus.kInvalidInput;

            if (level == null)
                return ResultStatus.kInvalidInput;

            if (view == null)
                return ResultStatus.kInvalidInput;

            try
            {
                ElementId viewElementId = view.Id;
                if (viewElementId == null)
                    return ResultStatus.kFail;

                // The symbol is created as a family instance in the given view at the given
                // location. The element is then fetched again by id and must be an
                // AnnotationSymbol; otherwise the method returns kFail and outAS is left
                // unchanged.
                ElementId createdElementId = DrxContext.currentContext().document().Create.NewFamilyInstance(location, annotationSymbolType, view).Id;

                if (createdElementId == null)
                    return ResultStatus.kFail;

                Element createdElement = DrxContext.currentContext().document().GetElement(createdElementId);

                AnnotationSymbol outAS2  = createdElement as AnnotationSymbol;

                if (outAS2 == null)
                    return ResultStatus.kFail;

                outAS = outAS2;

                // Here the colour is set without a view argument, unlike on the detail curve path.
                if (color != Colors.kNone)
                    DrxUtil.setElementColor(createdElement, color);
            }
            catch (Exception)
            {
                return ResultStatus.kFail;
            }
            return ResultStatus.kOk;
        }
        #endregion

        #region protected methods 

        /// <summary>
        /// Explicit disposal only runs the empty destroy; the static instance reference is kept.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
                destroy();
        }

        #endregion

        #region public methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region static members
        private static DrxElementFactory mpManager = null;
        #endregion
    };
}
