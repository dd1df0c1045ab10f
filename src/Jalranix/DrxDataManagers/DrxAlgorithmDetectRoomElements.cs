/*
 * Detects niches attached to rooms: a caller passes the room ids to set, then init reads the niche
 * options and sets one progress step per room, and run gathers candidate niche elements. run calls
 * four category-specific passes (generic model, wall insert, reveal, window) that share two
 * element arrays and two counters passed by reference. It then sizes a second progress bar from
 * those results, builds wall geometry without subtractions and finally calls getRoomNicheElements
 * on the host array. Dispose releases local resources before handing over to the base class.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Selection;

using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxEnums.DrxDeu;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers.DrxDeu;
using Jalranix.DrxUi;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// Implementation de la classe DrxAlgorithmDetectRoomElements
    /// Algorithme de detection des niches rattachees aux pieces
    /// </summary>
    public partial class DrxAlgorithmDetectRoomElements : DrxAlgorithmStandard
    {
        /// <summary>
        /// Minimum niche height; only the two German standards set it in init, otherwise it stays
        /// 0.0.
        /// </summary>
        protected double mdNichesHeightMin;
        /// <summary>
        /// Whether niches are ignored by depth; false unless a German standard supplies the option.
        /// </summary>
        protected bool mbIgnoreNichesByDepth;
        /// <summary>
        /// Rooms to process; null until set receives a non-null array.
        /// </summary>
        protected DrxElementIdArray mRoomIdArray;

        /// <summary>
        /// Constructeur.
        /// </summary>
        public DrxAlgorithmDetectRoomElements()
        {
            try
            {
                mRoomIdArray = null;
                mdNichesHeightMin = 0.0;
                mbIgnoreNichesByDepth = false;
            }
            catch
            {
                // A failure during construction disposes through the base class before the
                // exception propagates.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// methode d'initialisation
        /// </summary>
        /// <returns></returns>
        public override Jalranix.DrxEnums.ResultStatus init()
        {
            DrxAreaCalculationOptionsData apoOptions;
            object laoData = null;

            // set must run before init, otherwise init returns kInvalidInput.
            if (this.mRoomIdArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            //niches
            apoOptions = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            if (apoOptions != null)
            {
                // Only kDeu and kDeuDIN277_2016 supply niche parameters; any other standard, or
                // missing options, keeps the constructor defaults.
                if ((int)AreaCalculationStandard.kDeu == apoOptions.CurrentStandard || (int)AreaCalculationStandard.kDeuDIN277_2016 == apoOptions.CurrentStandard)
                {
                    laoData = null;
                    // The value comes back through the ref argument; null means the parameter is
                    // absent, and init stops with kInvalidInput.
                    DrxManagerDeu.instance().getCustomDataParameter(apoOptions, DeuParameters.kIgnoreNiches, ref laoData);
                    if (laoData == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    // The unboxing cast requires the stored value to be a bool, otherwise an
                    // InvalidCastException is thrown.
                    mbIgnoreNichesByDepth = (bool)laoData;
                    DrxManagerDeu.instance().getCustomDataParameter(apoOptions, DeuParameters.kNicheHeightMin, ref laoData);
                    if (laoData == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    mdNichesHeightMin = (double)laoData;
                }
            }

            // One progress step per room, used by the base algorithm's progress handling.
            mStepNumber = this.mRoomIdArray.Size;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// methode d'execution
        /// </summary>
        /// <returns></returns>
        public override Jalranix.DrxEnums.ResultStatus run()
        {
            DrxElementIdArray laoAllHosts = null;
            DrxElementIdArray laoAllInserts;
            Jalranix.DrxEnums.ResultStatus leRes;
            Int32 lnCount, lnInsertNumber;

            laoAllInserts = null;

            DrxLogManager.instance().WriteLine("algorithmDetectRoomElements::run");

            // An empty room list returns kOk before base.run and before any progress bar change.
            if (this.mRoomIdArray.Size == 0)
            {
                return Jalranix.DrxEnums.ResultStatus.kOk;
            }
            leRes = base.run();
            // kNotCompatible from the base counts as success with nothing to detect; any other
            // status continues, and leRes is later replaced by getRoomNicheElements' result.
            if (leRes == Jalranix.DrxEnums.ResultStatus.kNotCompatible)
            {
                return Jalranix.DrxEnums.ResultStatus.kOk;
            }
            // Both arrays live only until the end of these using blocks, after
            // getRoomNicheElements has used them.
            laoAllHosts = new DrxElementIdArray();
            using ((IDisposable)laoAllHosts)
            {
                laoAllInserts = new DrxElementIdArray();
                using ((IDisposable)laoAllInserts)
                {
                    // Shared by ref across the four passes; in the generic model pass
                    // lnInsertNumber ends as the largest opening count on any host wall and
                    // lnCount as the number of hosted elements found.
                    lnInsertNumber = 0;
                    lnCount = 0;

                    //GenericModel Niche detection
                    detectNicheElementOfGenericModelCategory(laoAllHosts, laoAllInserts, ref lnInsertNumber, ref lnCount);
                    detectNicheElementAsWallInsert(laoAllHosts, laoAllInserts, ref lnInsertNumber, ref lnCount);

                    // Reveal Niche detection
                    detectNicheElementOfRevealCategory(laoAllHosts, laoAllInserts, ref lnInsertNumber, ref lnCount);
                    // Window Niche detection
                    detectNicheElementOfWindowCategory(laoAllHosts, laoAllInserts, ref lnInsertNumber, ref lnCount);

                    Int32 lnRoomsAndNichesCount = this.mRoomIdArray.Size + laoAllInserts.Size;

                    // Example: 10 rooms, 4 entries in laoAllInserts and lnCount 3 give 3*2 + 14 =
                    // 20 progress units, and mdStep = 10/20 = 0.5.
                    Int32 lnNichesCount = lnCount * 2 + lnRoomsAndNichesCount;
                    resetProgressBar2(lnNichesCount, DrxUiConvertAreas.progressOperationString(Jalranix.DrxData.EProgressOperations.kNichesReading));
                    mdStep = (double)this.mRoomIdArray.Size / (double)lnNichesCount;

                    getWallsGeometryWithoutSubtractions(laoAllInserts, lnInsertNumber, lnCount);

                    // detection des niches proprement dites
                    leRes = getRoomNicheElements(laoAllHosts);

                    // Reached whatever getRoomNicheElements returned, so the bar is always closed
                    // once the passes have run.
                    completeProgressBar2();
                }
            }
            return leRes;
        }

        /// <summary>
        /// methode de terminaison
        /// </summary>
        /// <returns></returns>
        public override Jalranix.DrxEnums.ResultStatus end()
        {
            // The base result is discarded; end always reports kOk.
            base.end();

            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// valorisation des rooms
        /// </summary>
        /// <param name="rooms"></param>
        public void set(DrxElementIdArray rooms)
        {
            // A null argument leaves the previously set rooms unchanged.
            if (rooms != null)
            {
                this.mRoomIdArray = rooms;
            }
        }


        /// <summary>
        /// detecte les niches de GenericModel
        /// </summary>
        /// <param name="nicheIdArray"></param>
        /// <param name="hostIdArray"></param>
        /// <param name="nOpeningMaxCount"></param>
        /// <param name="nOpeningCount"></param>
        /// <returns></returns>
        protected Jalranix.DrxEnums.ResultStatus detectNicheElementOfGenericModelCategory(Jalranix.DrxData.DrxElementIdArray nicheIdArray, Jalranix.DrxData.DrxElementIdArray hostIdArray, ref Int32 nOpeningMaxCount, ref Int32 nOpeningCount)
        {
            DrxLogManager.instance().WriteLine("detectNicheElementOfGenericModelCategory");

            Autodesk.Revit.DB.Element host = null;
            Autodesk.Revit.DB.Element stackedWall = null;

            DrxCacheManager.instance();
            // Fills the first array with generic model elements from the cache; the loop below
            // reads its contents.
            DrxCacheManager.getElementsByCategory(BuiltInCategory.OST_GenericModel, true, false, nicheIdArray);

            foreach (Autodesk.Revit.DB.Element elem in nicheIdArray)
            {
                // Only family instances with a host are handled; other elements are skipped.
                if (elem is FamilyInstance)
                {
                    FamilyInstance fiElement = (FamilyInstance)elem;
                    host = fiElement.Host;
                    if (host != null)
                    {
                        // Counted before any cache check, so hosts without wall cache data
                        // (floors, for example) still raise the count.
                        nOpeningCount = nOpeningCount + 1;

                        // When the cache returns kOk and a stacked wall, that wall replaces the
                        // host for the array, the wall cache lookup and the insert cache.
                        if (DrxCacheManager.instance().getWallStackedWall(host, ref stackedWall) == ResultStatus.kOk && stackedWall != null)
                        {
                            host = stackedWall;
                        }

                        //ajoute host
                        hostIdArray.add (host);

                        //mis a jour du cache de l'host
                        DrxCacheWallData wallCache = DrxRoomManager.instance().getWallCacheData(host.Id);
                        // A host without wall cache data has already been added to the host array;
                        // only the cache updates are skipped.
                        if (wallCache == null)
                        {
                            //host d'un autre type (floor, ...)
                            continue;
                        }

                        Jalranix.DrxEnums.ResultStatus lResult = wallCache.addHostedElement(elem);

                        //mis a jour du cache de l'insert
                        DrxCacheInsertData insertCache = DrxRoomManager.instance().getInsertCacheData(elem.Id);
                        if (insertCache == null)
                        {
                            continue;
                        }
                        // Records the possibly substituted host on the insert's cache entry.
                        insertCache.Host.setElement(host);

                        //mis a jour de nOpeningMaxCount
                        if (nOpeningMaxCount < wallCache.Openings.Size)
                        {
                            // Keeps a running maximum, e.g. walls with 2, 5 and 3 openings leave
                            // 5.
                            nOpeningMaxCount = wallCache.Openings.Size;
                        }
                    }

                }
            }

            return ResultStatus.kOk;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // try/finally ensures base disposal runs even if releasing local resources
                    // throws.
                    this.releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void releaseResources()
        {
        }
    }
}
