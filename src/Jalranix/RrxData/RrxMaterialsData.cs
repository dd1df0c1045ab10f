/*
 * Holds one material assignment: a type, a source and a container of element ids for the
 * materials. It saves and loads these through RrxIPersistency, copies and compares them, and lets
 * a property grid show or edit them. For persistency, getParameters must read type, source and
 * materials in the same order that setParameters writes them. getProperty and setProperty convert
 * between the id container and a name string through the RrxMaterialsManager singleton. The static
 * methods look up the localized parameter names for each material type, and Dispose releases the
 * id container.
 */
using System;
using Jalranix.RrxEnums;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Jalranix.RrxData
{
    #region class RrxMaterialsData
    /// <summary>
    /// Materials are owned by the instance: the id container is created in the constructor, filled
    /// in place by load, copy and property reads, and disposed with the instance.
    /// </summary>
    public class RrxMaterialsData : RrxIPersistency, IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxMaterialsData()
        {
            mMaterials = new RrxElementIdArray();
        }

        /// <summary>
        /// Readonly, so it always points to the container created in the constructor; every
        /// operation clears or fills it in place rather than replacing it.
        /// </summary>
        private readonly RrxElementIdArray mMaterials;

        private MaterialType mType;

        private MaterialSource mSource;

        #region private methods
        private void cleanUp()
        {
        }
        #endregion
        #region RrxIPersistency interface implementation
        /// <summary>
        /// Reads the type, the source and the materials in the order setParameters writes them.
        /// </summary>
        public virtual ResultStatus getParameters(RrxPersistencyContext context)
        {
            if (context == null || context.BufferData == null)
                return ResultStatus.kInvalidInput;
            // The current values only seed the ref arguments, because getParameter fills them from
            // the buffer.
            int type = (int)mType;
            int source = (int)mSource;
            ResultStatus status = context.BufferData.getParameter(ref type);
            if (status != ResultStatus.kOk)
                return status;
            status = context.BufferData.getParameter(ref source);
            if (status != ResultStatus.kOk)
                return status;
            // Type and source are set only after both reads succeed, so a failed read leaves them
            // unchanged.
            mType = (MaterialType)type;
            mSource = (MaterialSource)source;
            // Cleared before reading so the loaded ids replace the old list rather than being
            // appended to it. If this read fails, type and source are already updated and the list
            // stays empty or partly filled.
            mMaterials.Clear();
            return mMaterials.getParameters(context);
        }

        /// <summary>
        /// Writes the type, the source and the materials.
        /// </summary>
        public virtual ResultStatus setParameters(RrxPersistencyContext context)
        {
            if (context == null || context.BufferData == null)
                return ResultStatus.kInvalidInput;
            // The enums are written as ints, which getParameters casts back, so the enum values
            // must stay stable for saved data to load.
            ResultStatus status = context.BufferData.addParameter((int)mType);
            if (status != ResultStatus.kOk)
                return status;
            status = context.BufferData.addParameter((int)mSource);
            if (status != ResultStatus.kOk)
                return status;
            return mMaterials.setParameters(context);
        }

        public virtual int CompareTo(object obj, int context)
        {
            // The context argument is ignored, so both overloads give the same ordering.
            return this.CompareTo(obj);
        }
        public virtual int CompareTo(object obj)
        {
            // Only the material type is compared; source and material ids do not affect the
            // ordering.
            RrxMaterialsData othermat = obj as RrxMaterialsData;
            // we expect returned values to be > -10 so no conflict with result codes
            if (othermat == null)
            {
                // Non-matching or null objects give -10, which sits below any type comparison
                // result if those stay above -10, as the comment says.
                return -10;
            }
            return this.Type.CompareTo(othermat.Type);
        }
        public virtual Object getDataId(int context)
        {
            // The material type serves as the identity, consistent with CompareTo.
            return Type;
        }
        public virtual Object createNew()
        {
            return new RrxMaterialsData();
        }
        public void copyFrom(Object obj)
        {
            // If obj is null or of another type, nothing is copied and this object keeps its
            // values.
            RrxMaterialsData othermat = obj as RrxMaterialsData;
            if (othermat != null)
            {
                mSource = othermat.mSource;
                mType = othermat.mType;

                // Clear first so the ids of the other object replace these ones instead of being
                // merged with them.
                mMaterials.Clear();
                mMaterials.add(othermat.mMaterials);
            }
        }
        #endregion
        /// <summary>
        /// Same result as copyFrom(Object); the context is unused.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            RrxMaterialsData othermat = obj as RrxMaterialsData;
            if (othermat != null)
            {
                mMaterials.Clear();
                mMaterials.add(othermat.mMaterials);
                this.mType = othermat.mType;
                this.mSource = othermat.mSource;
            }
        }
        public RrxMaterialsData clone()
        {
            RrxMaterialsData mat = new RrxMaterialsData();
            if (mat == null)
            {
                return null;
            }
            // Uses copyFrom, so the clone gets its own id container holding the same ids, not a
            // shared reference.
            mat.copyFrom(this);
            return mat;
        }
        public string toString()
        {
            string mstring = string.Empty;
            mMaterials.toString();
            return mstring;
        }
        #region static methods
        /// <summary>
        /// Reserves the next slot in the property array for a string-button property. The slot used
        /// is the incoming index, and index is advanced by one, e.g. index 3 creates the property
        /// at 3 and leaves index at 4. When propName is null it returns null and leaves index
        /// unchanged.
        /// </summary>
        public static RrxPropertyBase createProperty(RrxPropertyArray properties, string propName, ref int index)
        {
            RrxPropertyBase prop = null;
            if (propName == null)
            {
                return prop;
            }
            int tempVar = index;
            int j = tempVar;
            index = tempVar + 1;
            prop = RrxPropertyStringButton.createProperty(propName, properties, j, "...", true);
            return prop;
        }

        /// <summary>
        /// Reads the property's text and turns the material names into element ids inside
        /// mMaterials. Only a null array or name gives kFail; a failed read or a null value still
        /// returns kOk and leaves the ids as they were.
        /// </summary>
        public ResultStatus getProperty(RrxPropertyArray properties, string propName)
        {
            string propValueStr = null;
            if (properties == null)
            {
                return ResultStatus.kFail;
            }
            if (propName == null)
            {
                return ResultStatus.kFail;
            }
            if (RrxPropertyStringButton.getPropertyValue(ref propValueStr, propName, properties) == ResultStatus.kOk)
            {
                //convert string names to elementids
                if (propValueStr != null)
                {
                    RrxMaterialsManager.instance().convertMaterialNamesToElementArray(propValueStr, mMaterials);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Publishes the current ids as a name string on a text-button property. bAdd and bReadOnly
        /// are passed through unchanged. The using block disposes the parameter object on every
        /// return path, including the early kFail returns.
        /// </summary>
        public ResultStatus setProperty(RrxPropertyArray properties, string propName, bool bAdd, bool bReadOnly)
        {
            using (RrxPropertyParameters propValue = new RrxPropertyParameters())
            {
                if (properties == null)
                {
                    return ResultStatus.kFail;
                }
                if (propName == null)
                {
                    return ResultStatus.kFail;
                }
                string matNames = null;
                RrxMaterialsManager.instance().convertMaterialElementArrayToNames(mMaterials, ref matNames);
                propValue.setTextButtonValue(matNames, bAdd, bReadOnly, false, true, true);
                return RrxPropertyBase.setPropertyValue(propName, properties, propValue);
            }//using RrxPropertyParameters
        }


        /// <summary>
        /// Maps a material type to the localized name of its source parameter. kSlab uses the
        /// ceiling key. Any other type, or a missing resource manager, gives null.
        /// </summary>
        public static string getSourceParameterName(MaterialType materialType, Culture culture)
        {
            RrxResourceManager mgr = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly(), culture);
            if (mgr == null)
            {
                return null;
            }
            if (materialType == MaterialType.kWall)
            {

                return mgr.getString("ParamRoomMaterialTypeWallSource");

            }
            else if (materialType == MaterialType.kFloor)
            {
                return mgr.getString("ParamRoomMaterialTypeFloorSource");
            }
            else if (materialType == MaterialType.kSlab)
            {
                return mgr.getString("ParamRoomMaterialTypeCeilingSource");
            }
            else if (materialType == MaterialType.kCircumference)
            {
                return mgr.getString("ParamRoomMaterialTypeCircumferenceSource");
            }
            return null;

        }
        public static string getSourceParameterName(MaterialType materialType)
        {
            // Uses the project culture.
            return getSourceParameterName(materialType, RrxResourceManagerProvider.getProjectCulture());

        }
        /// <summary>
        /// Same mapping as getSourceParameterName, but with the material-name keys; unmatched types
        /// and a missing resource manager also give null.
        /// </summary>
        public static string getMaterialParameterName(MaterialType materialType, Culture culture)
        {
            RrxResourceManager mgr = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly(), culture);
            if (mgr == null)
            {
                return null;
            }
            if (materialType == MaterialType.kWall)
            {

                return mgr.getString("ParamRoomMaterialTypeWallMaterial");

            }
            else if (materialType == MaterialType.kFloor)
            {
                return mgr.getString("ParamRoomMaterialTypeFloorMaterial");
            }
            else if (materialType == MaterialType.kSlab)
            {
                return mgr.getString("ParamRoomMaterialTypeCeilingMaterial");
            }
            else if (materialType == MaterialType.kCircumference)
            {
                return mgr.getString("ParamRoomMaterialTypeCircumferenceMaterial");
            }
            return null;

        }
        public static string getMaterialParameterName(MaterialType materialType)
        {
            return getMaterialParameterName(materialType, RrxResourceManagerProvider.getProjectCulture());
        }
        #endregion
        #region Properties
        public MaterialType Type
        {
            get{ return mType;}
            set{ mType = value; }
        }

        /// <summary>
        /// No setter: callers get the live container and change its contents directly.
        /// </summary>
        public RrxElementIdArray Materials
        {
            get{ return mMaterials;}
        }

        public MaterialSource Source
        {
            get{ return mSource; }
			set { mSource = value; }
        }
        /// <summary>
        /// The name is looked up again on each read, using the current type and the project
        /// culture.
        /// </summary>
        public string SourceParameterName
        {
            get
            { return getSourceParameterName(mType, RrxResourceManagerProvider.getProjectCulture());
            }
        }

        public string MaterialParameterName
        {
            get
            { return getMaterialParameterName(mType, RrxResourceManagerProvider.getProjectCulture());
            }
        }

        #endregion
        /// <summary>
        /// When called with false (the finalizer path), nothing is released. The finally block
        /// makes sure the id container is disposed even if cleanUp throws.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            try
            {
                this.cleanUp();
            }
            finally
            {
                this.mMaterials.Dispose();
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Tells the GC not to run a finalizer, since the managed parts are already released.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    #endregion

}
