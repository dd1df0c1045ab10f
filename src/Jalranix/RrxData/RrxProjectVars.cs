/*
 * Holds two project-wide values, the last used room group number (a string starting at "00") and a
 * yes/no flag for whether the area calculation has run once, and moves them to and from an
 * element's parameters through a parameter buffer. setParameters writes the string and then the
 * flag, and getParameters reads them back in that same order from the same pair of parameters.
 */
using Jalranix.RrxEnums;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.RrxData
{
    /// <summary>
    /// The Guid attribute fixes the GUID this type reports through Type.GUID.
    /// </summary>
    [Guid( "FCFB8C68-729A-4483-8E44-D5B93A39783D" )]
    public class RrxProjectVars : RrxParametersData
    {
        private string mRoomGroupLastUsedNumber;

        private YesNo mAreaCalculationFirstTimeExecuted;

        public RrxProjectVars()
            : base()
        {
            this.mRoomGroupLastUsedNumber = "00";
            this.mAreaCalculationFirstTimeExecuted = YesNo.kNo;
        }

        public string RoomGroupLastUsedNumber
        {
            get
            {
                return this.mRoomGroupLastUsedNumber;
            }
            set
            {
                this.mRoomGroupLastUsedNumber = value;
            }
        }

        public YesNo AreaCalculationFirstTimeExecuted
        {
            get
            {
                return this.mAreaCalculationFirstTimeExecuted;
            }
            set
            {
                this.mAreaCalculationFirstTimeExecuted = value;
            }
        }
        /// <summary>
        /// Reads the values stored in the project-vars parameter of the element (the project
        /// information). The defaults stay when the parameter holds nothing.
        /// </summary>
        public override ResultStatus getParameters(Autodesk.Revit.DB.Element elem)
        {
            this.Element = elem;
            int version = 0;
            int firstTimeExecuted = 0;
            string lastUsedNumber = null;
            using (Jalranix.RrxParameters.RrxParameterBufferData buffer = new Jalranix.RrxParameters.RrxParameterBufferData())
            {
                // The number is a string, so the write takes two slots: the string chunk and the coded one.
                ResultStatus status = buffer.beginGetParameters(elem, Parameters.kParProjProjectVars, Parameters.kParProjProjectVars + 1, ref version);
                // The conditions short-circuit, so the fields change and endGetParameters runs
                // only when the begin call and both reads succeed; otherwise the previous values
                // stay.
                if (status == ResultStatus.kOk && buffer.getParameter(ref lastUsedNumber) == ResultStatus.kOk && buffer.getParameter(ref firstTimeExecuted) == ResultStatus.kOk)
                {
                    this.mRoomGroupLastUsedNumber = lastUsedNumber;
                    // The stored int is cast straight back to YesNo.
                    this.mAreaCalculationFirstTimeExecuted = (YesNo)firstTimeExecuted;
                    status = buffer.endGetParameters();
                }
                return status;
            }
        }

        /// <summary>
        /// The addParameter order, the string and then the int, must match the read order in
        /// getParameters, or values would be read into the wrong slots.
        /// </summary>
        public override ResultStatus setParameters(Autodesk.Revit.DB.Element elem)
        {
            this.Element = elem;
            using (Jalranix.RrxParameters.RrxParameterBufferData buffer = new Jalranix.RrxParameters.RrxParameterBufferData())
            {
                buffer.beginSetParameters(0);
                buffer.addParameter(this.mRoomGroupLastUsedNumber);
                buffer.addParameter((int)this.mAreaCalculationFirstTimeExecuted);
                return buffer.endSetParameters(elem, Parameters.kParProjProjectVars, Parameters.kParProjProjectVars + 1);
            }
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// releaseResources frees nothing; base disposal sits in a finally, so it happens even if
        /// that call throws.
        /// </summary>
        protected override void Dispose(bool flag)
        {
            if (flag)
            {
                try
                {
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
    }
}
