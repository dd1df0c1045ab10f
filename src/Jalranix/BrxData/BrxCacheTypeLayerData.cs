/*
 * Describes one layer of a type's structure: whether it is a plain layer or a sweep, plus its
 * name, thickness, function and deck type, and two owned element ids, MaterialId and
 * NewMaterialId. The ids are readonly and exposed without setters, so callers change them through
 * the same instance, as the type cache does with setElement.
 */
using Jalranix.BrxDataManagers;
using Autodesk.Revit.DB;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    using System.Runtime.InteropServices;

    public class BrxCacheTypeLayerData : IDisposable
    {
        public enum EType
        {
            kLayer,
            kSweep
        }

        private EType mType;
        private string msName;
        private double mdThickness;
        private MaterialFunctionAssignment mFunction;
        private StructDeckEmbeddingType mDeckType;
        private readonly BrxElementId mMaterialId = new BrxElementId();
        private readonly BrxElementId mNewMaterialId = new BrxElementId();

        private void cleanup()
        {
        }

        /// <summary>
        /// Disposes NewMaterialId before MaterialId, each in a finally so the second still runs if
        /// the first throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    try
                    {
                        mNewMaterialId.Dispose();
                    }
                    finally
                    {
                        mMaterialId.Dispose();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both tests require kLayer, so a sweep never counts as a structural deck or a membrane,
        /// whatever its function.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isStructuralDeck()
        {
            return this.mType == EType.kLayer && 
                   this.mFunction == MaterialFunctionAssignment.StructuralDeck;
        }

        /// <summary>
        /// A plain layer with the Membrane function.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isMembraneLayer()
        {
            return this.mType == EType.kLayer &&
                   this.mFunction == MaterialFunctionAssignment.Membrane;
        }

        public string Name
        {
            get => msName;
            set => msName = value;
        }

        /// <summary>
        /// Filled from the Revit layer Width, which is in Revit's internal length units.
        /// </summary>
        public double Thickness
        {
            get => mdThickness;
            set => mdThickness = value;
        }

        public BrxElementId MaterialId => mMaterialId;

        public BrxElementId NewMaterialId => mNewMaterialId;

        public EType Type
        {
            get => mType;
            set => mType = value;
        }
        public MaterialFunctionAssignment Function
        {
            get => mFunction;
            set => mFunction = value;
        }
        public StructDeckEmbeddingType DeckType
        {
            get => mDeckType;
            set => mDeckType = value;
        }
    }
}
