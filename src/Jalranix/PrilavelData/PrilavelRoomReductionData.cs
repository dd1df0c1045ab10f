using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;

namespace Jalranix.PrilavelData
{
    using System;
    using System.Collections.Generic;

    // Internal
    using Jalranix.DrxEnums;
    using Jalranix.DrxDataManagers;
    using Jalranix.DrxParameters;
    using Jalranix.DrxUtils;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Room's specific data (parameters)
    /// </summary>
    public class PrilavelRoomReductionData : DrxParametersData
    {
        /// <summary>
        /// Stored as read from or written to the room; the unit of the proportional value depends
        /// on the data version the room was saved with, so callers must not assume a range here.
        /// </summary>
        double mdProportionalReduction;
        double mdFixedReductionGlobal;
        RoomReductionType mReductionType;

        #region Construction/Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrilavelRoomReductionData()
        {
            // Stays false if a field initialiser throws, so the finally block disposes the base
            // part before the exception leaves the constructor.
            bool bDisposeOnException = false;
            try
            {
                mdProportionalReduction = 0.0;
                mdFixedReductionGlobal = 0.0;
                mReductionType = RoomReductionType.kNone;
                
                // Set as the last statement so that only a fully built object escapes the disposal
                // in finally.
                bDisposeOnException = true;
            }
            finally
            {
                if (bDisposeOnException == false)
                    Dispose(true);
            }
        }


        #endregion Construction/Destruction


        #region Overridable

        /// <summary>
        /// Gets the parameters of a room.
        /// </summary>
        /// <param name="context">This object contains the information required for getting the parameters.</param>
        /// <returns>Completion status of the operation.</returns>
        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            // Stays success when the context type is neither schema nor shared parameters; in that
            // case nothing is read and the fields keep their values.
            ResultStatus result = ResultStatus.kOk;
            string name = null;
            string nameImport = null;
            if (context == null)
                return ResultStatus.kNullReference;

            if (context.Type == PersistencyType.kXML)
            {
                name = null;
                Element room = context.Element;
                if (room == null)
                    return ResultStatus.kNullReference;

                // The base element is set before reading so that later writes on this data go to
                // the same room.
                base.Element = room;
                // The return status of the two numeric reads is ignored; a missing value leaves
                // the current field unchanged, and only the type read decides the result.
                DrxParametersManager.instance().getParameter(room, Parameters.kParACIRoomProportionalReduction, ref mdProportionalReduction);
                DrxParametersManager.instance().getParameter(room, Parameters.kParACIRoomFixedReductionGlobal, ref mdFixedReductionGlobal);
                result = DrxParametersManager.instance().getParameter(room, Parameters.kParACIRoomReductionType, ref name);
                // An empty or null type name is reported as EMPTY_STRING so the caller can treat
                // the room as unreadable and reset it to defaults.
                if (string.IsNullOrEmpty(name) == false)
                    mReductionType = getReductionTypeFromName(name);
                else
                {
                    mReductionType = RoomReductionType.kNone;
                    result = ResultStatus.kEmptyString;
                }
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                nameImport = null;
                Element room = context.Element as Element;
                if (room == null)
                    return ResultStatus.kNullReference;

                base.Element = room;
                // Shared-parameter imports use their own parameter set and the import name lookup,
                // which also accepts fixed English and German labels.
                DrxParametersManager.instance().getParameter(room, Parameters.kParACLRoomProportionalReduction, ref mdProportionalReduction);
                DrxParametersManager.instance().getParameter(room, Parameters.kParACLRoomFixedReductionGlobal, ref mdFixedReductionGlobal);
                result = DrxParametersManager.instance().getParameter(room, Parameters.kParACLRoomReductionType, ref nameImport);
                if (string.IsNullOrEmpty(nameImport) == false)
                    mReductionType = getReductionTypeFromNameImport(nameImport);
                else
                {
                    mReductionType = RoomReductionType.kNone;
                    result = ResultStatus.kEmptyString;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the parameters of a room.
        /// </summary>
        /// <param name="context">This object contains the information required for setting the parameters.</param>
        /// <returns>Completion status of the operation.</returns>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            // Only the schema context is written; for any other context this returns success
            // without touching the room.
            ResultStatus result = ResultStatus.kOk;
            string name;

            if (context == null)
                return ResultStatus.kNullReference;

            if (context.Type == PersistencyType.kXML)
            {
                Element room = context.Element;
                if (room == null)
                    return ResultStatus.kNullReference;

                DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomProportionalReduction, mdProportionalReduction);
                DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomFixedReductionGlobal, mdFixedReductionGlobal);
                // The type is stored as a localised name in the current UI culture, so reading it
                // back has to search every culture.
                name = getReductionNameFromType(mReductionType);
                // A null name means no resource manager or an unmapped type; the type parameter is
                // then left unwritten and OUT_OF_INDEX is returned.
                if (name != null)
                    result = DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomReductionType, name);
                else
                    result = ResultStatus.kOutOfRange;
            }

            return result;
        }

        /// <summary>
        /// Copy method of the class.
        /// </summary>
        /// <param name="data">Data to be copied from.</param>
        public virtual void copyFrom(DrxParametersData data)
        {
            // The base part is copied even when the source is of another type; the reduction
            // fields are copied only from a PrilavelRoomReductionData.
            PrilavelRoomReductionData roomReductionData = data as PrilavelRoomReductionData;
            base.copyFrom(data, -1);  // to make sure that anybody calls overrided method, but the corectly initialized data are copied
            if (roomReductionData != null)
            {
                mdProportionalReduction = roomReductionData.mdProportionalReduction;
                mdFixedReductionGlobal = roomReductionData.mdFixedReductionGlobal;
                mReductionType = roomReductionData.mReductionType;
            }
        }

        #endregion Overridable

        #region Static methods

        /// <summary>
        ///  Gets the reduction type according the localized name given.
        /// </summary>
        /// <param name="name">The localized name of the reduction type.</param>
        /// <returns>The reduction type.</returns>
        public static RoomReductionType getReductionTypeFromName(string name)
        {
            Culture culture = Culture.kNeutral;
            DrxResourceManager resManager;

            List<Culture> cultures = new List<Culture>();
            // The UI culture goes first because it matches in most cases and ends the search
            // early.
            Culture uiCulture = DrxLocalisation.getUiCulture();

            cultures.Add(uiCulture);

            // Find localisation for given name. Itterate over all cultures (including the UI-culture, which
            //  in most cases will be the right one. However, there can be cultures where names are not syntactically acceptable, so we have
            //  to check all cultures.)
            for (culture = Culture.kNeutral; culture <= Culture.kNeutral; ++culture)
            {
                if (culture != uiCulture)
                    cultures.Add(culture);
            }

            for (int i = 0; i < cultures.Count; i++)
            {
                culture = cultures[i];
                resManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, culture);
                // A culture without room resources is skipped instead of ending the search.
                if (resManager == null)
                    continue;

                if (name == resManager.getString("StrRoomReductionTypeNone"))
                    return RoomReductionType.kNone;
                if (name == resManager.getString("StrRoomReductionTypeProportional"))
                    return RoomReductionType.kProportional;
                if (name == resManager.getString("StrRoomReductionTypeFixedGlobal"))
                    return RoomReductionType.kFixedGlobal;
                if (name == resManager.getString("StrRoomReductionTypeFixedBySubareas"))
                    return RoomReductionType.kFixedBySubareas;
            }

            // No culture matched; callers check for this value to tell an unknown name from NONE.
            return RoomReductionType.kInvalid;
        }

        /// <summary>
        ///  Gets the reduction type according the localized name given.
        /// </summary>
        /// <param name="name">The localized name of the reduction type.</param>
        /// <returns>The reduction type.</returns>
        public static RoomReductionType getReductionTypeFromNameImport(string name)
        {
            // Localised names are tried first; the fixed literals below only catch labels that are
            // not in the resources.
            RoomReductionType eType = getReductionTypeFromName(name);
            if (eType != RoomReductionType.kInvalid)
                return eType;

            // Each type accepts one English and one German label, compared with exact case.
            if (name == "No reduction" || name == "kein Putzabzug")
                return RoomReductionType.kNone;
            else if (name == "Proportional" || name == "Putzabzug in Prozent")
                return RoomReductionType.kProportional;
            else if (name == "Fixed Global" || name == "Putzabzug Fertigmaß global")
                return RoomReductionType.kFixedGlobal;
            else if (name == "Fixed By Subareas" || name == "Putzabzug Fertigmaß nach Teilflächen")
                return RoomReductionType.kFixedBySubareas;

            return RoomReductionType.kInvalid;
        }

        /// <summary>
        ///  Gets the localized name according the reduction type given.
        /// </summary>
        /// <param name="type">The reduction type.</param>
        /// <returns>The localized name of the reduction type.</returns>
        public static string getReductionNameFromType(RoomReductionType type)
        {
            // Uses the current UI culture only, so the name written depends on the language active
            // at save time.
            DrxResourceManager resManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (resManager == null)
                return null;

            switch (type)
            {
                case RoomReductionType.kNone:
                    return resManager.getString("StrRoomReductionTypeNone");
                case RoomReductionType.kProportional:
                    return resManager.getString("StrRoomReductionTypeProportional");
                case RoomReductionType.kFixedGlobal:
                    return resManager.getString("StrRoomReductionTypeFixedGlobal");
                case RoomReductionType.kFixedBySubareas:
                    return resManager.getString("StrRoomReductionTypeFixedBySubareas");
                // _ENUM_ERROR_REPRESENTATIVE and any other value have no name and give null.
                default:
                    return null;
            }
        }
        

        #endregion Static methods

        #region Public methods

        /// <summary>
        /// Gets or sets the proportional reduction.
        /// </summary>
        public double ProportionalReduction
        {
            get { return mdProportionalReduction; }
            set { mdProportionalReduction = value; }
        }

        /// <summary>
        /// Gets or sets the fixed reduction - global.
        /// </summary>
        public double FixedReductionGlobal
        {
            get { return mdFixedReductionGlobal; }
            set { mdFixedReductionGlobal = value; }
        }

        /// <summary>
        /// Gets or sets the reduction type.
        /// </summary>
        /// <summary>
        /// The factor a subarea's area is multiplied by: less the proportional reduction (a
        /// percentage) for a proportionally reduced room, 1 otherwise.
        /// </summary>
        public double getReduction(Jalranix.DrxData.DrxSubRoomData subRoom)
        {
            return mReductionType == RoomReductionType.kProportional ? 1.0 - mdProportionalReduction / 100.0 : 1.0;
        }

        public RoomReductionType ReductionType
        {
            get { return mReductionType; }
            set { mReductionType = value; }
        }

        #endregion Public methods
    }
}
