/*
 * Holds a reference to a field definition together with a flag saying whether the field still
 * lacks a value. It does no calculation of its own and frees nothing on disposal.
 */
using Jalranix.BrxEnums;
using System;
using System.Runtime.InteropServices;

#region Namespace "Jalranix"

namespace Jalranix
{
    #region Namespace "BrxData"

    namespace BrxData
    {
        public class BrxFieldData : System.IDisposable
        {
            protected bool mbValueNotSet;
            protected BrxFieldDefinitionData mFieldDefinitionData;

            public BrxFieldData()
            {
                this.mFieldDefinitionData = null;
                // Starts true, unlike in BrxFieldCalculationData, so a new field counts as having
                // no value until a caller sets ValueNotSet to false.
                this.mbValueNotSet = true;
            }

            private void releaseResources()
            {
            }

            public BrxFieldDefinitionData FieldDefinitionData
            {
                get
                {
                    return this.mFieldDefinitionData;
                }

                set
                {
                    this.mFieldDefinitionData = value;
                }
            }

            public bool ValueNotSet
            {
                [return: MarshalAs(UnmanagedType.U1)] get
                {
                    return this.mbValueNotSet;
                }
                [param: MarshalAs(UnmanagedType.U1)] set
                {
                    this.mbValueNotSet = value;
                }
            }

            /// <summary>
            /// Disposal frees nothing here: Dispose(false) only keeps the object reachable, and
            /// Dispose() also suppresses finalization.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
            {
                if (!bDisposing)
                    System.GC.KeepAlive(this);
            }

            public void Dispose()
            {
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }
    }

    #endregion
}

#endregion
