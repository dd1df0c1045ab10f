/*
 * Holds six arrays for the room edit dialog on top of the base properties context: type,
 * accountability, comments, and three reduction arrays. The constructor starts all six as null.
 * They are then set one by one through the properties, or all at once from another context through
 * op_Assign. DrxRoomCategoryData.createProperties reads Comments from such a context to seed the
 * room edit comments list.
 */
namespace Jalranix.DrxData {
    using System;
    using Jalranix.DrxData.DrxProperties;
    using Jalranix.DrxUtils;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    public class DrxPropertiesContextRoomEdit : DrxPropertiesContext {
        protected Jalranix.DrxUtils.DrxArray mType;
        protected Jalranix.DrxUtils.DrxArray mAccountability;
        protected Jalranix.DrxUtils.DrxArray mComments;
        protected Jalranix.DrxUtils.DrxArray mReductionTypes;
        protected Jalranix.DrxUtils.DrxArray mReductionFixed;
        protected Jalranix.DrxUtils.DrxArray mReductionProp;

        public DrxPropertiesContextRoomEdit (DrxProperties.DrxPropertyArrayArray properties) : base(properties) {
            // The flag is set only as the last step of the try, so an exception before it makes
            // the finally block dispose the half-built object instead of leaking it.
            bool runtimeWrapperCreated = false;
            try {
                mType = null;
                mAccountability = null;
                mComments = null;
                mReductionTypes = null;
                mReductionFixed = null;
                mReductionProp = null;
                runtimeWrapperCreated = true;
            }
            finally {
                if ( runtimeWrapperCreated == false ) {
                    this.Dispose(true);
                }
            }
    
        }

        /// <summary>
        /// A null source is ignored, leaving every field as it was.
        /// </summary>
        public void op_Assign (DrxPropertiesContextRoomEdit data) {
            if ( data != null ) {
                // The base part is assigned first, through the base class's own op_Assign.
                base.op_Assign((DrxPropertiesContext) data );
                // Only references are copied, so both contexts then share the same array objects
                // and a change made through one shows in the other.
                mType = data.mType;
                mAccountability = data.mAccountability;
                mComments = data.mComments;
                mReductionTypes = data.mReductionTypes;
                mReductionFixed = data.mReductionFixed;
                mReductionProp = data.mReductionProp;
            }
        }

        public Jalranix.DrxUtils.DrxArray Type {
            get {
                return mType;
            }
            set {
                mType = value;
            }
        }

        public Jalranix.DrxUtils.DrxArray Accountability {
            get {
                return mAccountability;
            }
            set {
                mAccountability = value;
            }
        }

        public Jalranix.DrxUtils.DrxArray Comments {
            get {
                return mComments;
            }
            set {
                mComments = value;
            }
        }

        public Jalranix.DrxUtils.DrxArray ReductionTypes {
            get {
                return mReductionTypes;
            }
            set {
                mReductionTypes = value;
            }
        }

        public Jalranix.DrxUtils.DrxArray ReductionFixed {
            get {
                return mReductionFixed;
            }
            set {
                mReductionFixed = value;
            }
        }

        public Jalranix.DrxUtils.DrxArray ReductionProp {
            get {
                return mReductionProp;
            }
            set {
                mReductionProp = value;
            }
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if ( disposing ) {
                try {
                    this.DisposeManagedResources();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Holds no work of its own; Dispose(true) still calls it before the base.
        /// </summary>
        private void DisposeManagedResources() {
        }


    }



}
