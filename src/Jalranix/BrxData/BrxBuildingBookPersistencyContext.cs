using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Persistency context that holds the element, material and layer information of a building book element.
    /// </summary>
    public class BrxBuildingBookPersistencyContext : BrxPersistencyContext
    {
        #region Constructor-Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">The Persistency context type.</param>
        public BrxBuildingBookPersistencyContext(PersistencyType type) : base(type) {
            // If setting the defaults throws, the base is disposed before the exception goes on,
            // so a partly built context is not left open.
            try {
                // -1 stands for no quantity data id, and the layer index starts at zero.
                mnElementQuantityId = -1;
                mMaterialTags = null;
                mElement = null;
                mLayerMaterial = null;
                mnLayerIndex = 0;
                // This field is not declared in this class, so it comes from the base.
                mbUpdateSchedule = false;
            }
            catch {
                base.Dispose(true);
                throw;
            }
        }

        #endregion Constructor-Destructor

        #region Properties

        /// <summary>
        /// Gets or sets the element quantity data id.
        /// </summary>
        public int ElementQuantityId {
            get { return mnElementQuantityId; }
            set { mnElementQuantityId = value; }
        }

        /// <summary>
        /// Gets or sets the material list of the element.
        /// </summary>
        public ElementArray MaterialTags {
            get { return mMaterialTags; }
            set { mMaterialTags = value; }
        }

        /// <summary>
        /// Gets or sets the element selected.
        /// </summary>
        public Autodesk.Revit.DB.Element Element {
            get { return mElement; }
            set { mElement = value; }
        }

        /// <summary>
        /// Gets or sets the owner layered material.
        /// </summary>
        public Autodesk.Revit.DB.Element LayerMaterial {
            get { return mLayerMaterial; }
            set { mLayerMaterial = value; }
        }

        /// <summary>
        /// Gets or sets the owner layer index.
        /// </summary>
        public int LayerIndex {
            get { return mnLayerIndex; }
            set { mnLayerIndex = value; }
        }

        /// <summary>
        /// Gets or sets the element additional data object.
        /// </summary>
        public object AdditionalData {
            // AdditionalData is not set in the constructor and keeps the default null.
            get { return mAdditionalData; }
            set { mAdditionalData = value; }
        }

        #endregion Properties

        #region Members

        protected int mnElementQuantityId;
        protected Autodesk.Revit.DB.Element mElement;
        protected Autodesk.Revit.DB.Element mLayerMaterial;
        protected int mnLayerIndex;
        protected ElementArray mMaterialTags;
        protected object mAdditionalData;

        #endregion Members

        #region Class or Struct Tools: Destructor-Dispose

        private void releaseResources() {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #endregion Class or Struct Tools: Destructor-Dispose
    }
}
