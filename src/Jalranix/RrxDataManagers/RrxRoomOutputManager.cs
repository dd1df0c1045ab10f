/*
 * Routes room quantity output calls to an output manager chosen by the project's room book
 * standard. initData, getOutputFullPath and doRoomQntOutput each look up that manager on every
 * call and forward to it, so the choice follows the project's current standard. The class is
 * reached as a lazily created singleton through instance().
 */
using System;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;


namespace Jalranix.RrxDataManagers
{
    public class RrxRoomOutputManager : RrxIRoomOutputManager
    {
        public RrxRoomOutputManager()
        {
        }

        public virtual void initData()
        {
            RrxIRoomOutputManager outputManager = getOutputManagerForStandard();

            if (outputManager != null)
            {
                outputManager.initData();
            }
        }

        public virtual string getOutputFullPath()
        {
            RrxIRoomOutputManager outputManager = getOutputManagerForStandard();

            // With no manager for the project's standard, the path is an empty string rather than
            // null.
            if (outputManager == null)
            {
                return String.Empty;
            }

            return outputManager.getOutputFullPath();
        }

        public virtual ResultStatus doRoomQntOutput(String xltFile, RrxRoomQuantityCalculationStyle style)
        {
            RrxIRoomOutputManager outputManager = getOutputManagerForStandard();

            // Without a matching manager no output is attempted and kInvalidData is returned.
            if (outputManager == null)
            {
                return ResultStatus.kInvalidData;
            }

            return outputManager.doRoomQntOutput(xltFile, style);
        }

        /// <summary>
        /// Gets the prefix of the surface subarea with the name surSubarea.
        /// </summary>
        /// <param name="sSubarea">
        /// [in] RrxSurfaceSubareaData type object, to get the name prefix of ths subarea.
        /// </param>
        /// <returns>
        /// @c System.String type object
        /// Name of surface subarea surface
        /// </returns>
        public string getDescriptionPrefix(RrxSurfaceSubareaData sSubarea)
        {
            // The prefix is the text before the first colon, so "Floor:Tiles" gives "Floor" and
            // ":Tiles" gives an empty string; a name without a colon falls back to the subarea's
            // surface name parameter.
            int i = sSubarea.Name.IndexOf(":");
            if (i >= 0 && i <= sSubarea.Name.Length)
            {
                return sSubarea.Name.Substring(0, i);
            }
            else
            {
                return sSubarea.getSubAreaSurfaceNameParameter();
            }
        }

        ///
        /// @brief
        /// Instance of the existing singleton object
        /// 
        public static RrxRoomOutputManager instance()
        {
            if (mInstance == null)
            {
                mInstance = new RrxRoomOutputManager();

                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }

        /// <summary>
        /// Both branches read the standard from the calculation manager's singleton; any standard
        /// other than international or German yields null, which every caller here checks before
        /// forwarding.
        /// </summary>
        private RrxIRoomOutputManager getOutputManagerForStandard()
        {
            RrxIRoomOutputManager outputManager = null;

            if (RoomBookStandard.kInternational == RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject)
            {
                outputManager = RrxRoomOutputManagerInt.instance();
            }
            else if (RoomBookStandard.kDeu == RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject)
            {
                outputManager = RrxRoomOutputManagerDeu.instance();
            }

            return outputManager;
        }

        ///singleton
        private static RrxRoomOutputManager mInstance = null;
    }
}
