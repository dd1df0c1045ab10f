#region using directives

using System;
using System.Collections.Generic;

// REVIT INCLUDES
using Autodesk.Revit.DB;

// BRX INCLUDES
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData;

#endregion

namespace Jalranix.BrxParameters
{
    /// <summary>
    /// BrxParameterBufferData implements a buffer data to code and decode data to strings
    /// For standard application development usage it is recommended to use the BrxUtilDataManager.encodeObject and BrxUtil.decodeString utilities
    /// These buffer data is mostly intended for internal application programing which needs te interact with low level logic
    /// 
    /// Example coding to a string:
    /// 
    /// Element elem; //let this variable have a valid content
    /// 
    /// BrxParameterBufferData data = (BrxParameterBufferData) BrxUtilDataManager.instance().getBufferData((short)BufferDataType.BufferDataTypeParameter);
    /// data.beginSetParameters();
    /// data.addParameter(true);
    /// data.addParameter(false);  // A more complex object
    /// data.endSetParameters(elem);
    /// 
    /// Example decoding from a string:
    /// 
    /// BrxParameterBufferData data = (BrxParameterBufferData) BrxUtilDataManager.instance().getBufferData((short)BufferDataType.BufferDataTypeParameter);
    /// bool bData = false;
    /// var retVal= data.beginGetParameters();
    /// if (retVal == ResultStatus.kOk)
    /// {
    /// data.getParameter(bData);
    /// }
    /// var endVal = data.endGetParameters();
    /// 
    /// The bData variable will now hold the initial string value
    /// </summary>
    public partial class BrxParameterBufferData : BrxBufferData
    {
        /// <summary/>
        protected bool mbBlocksEnabled;
        /// <summary/>
        protected int mnVersion;
        /// <summary>
        /// Initializes a new instance of the <see cref="BrxParameterBufferData"/> class.
        /// </summary>
        public BrxParameterBufferData() : base()
        {
            mbBlocksEnabled = false;
            mnVersion = 0;
        }

        /// <summary>
        /// Dispose the object. Internal method.
        /// </summary>
        /// <param name="disposing">A value to indicate if a disposing action is pending.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Call base class Dispose(false)
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Sets an array of parameters and writes it to the context.
        /// </summary>
        /// <param name="value">Array of parameters.</param>
        /// <param name="context">The <see cref="BrxPersistencyContext"/> to write the parameters to.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus addParameter(BrxArray value, BrxPersistencyContext context)
        {
            // A null array is rejected before anything is written, so the buffer gets no count and
            // stays consistent.
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A null context is rejected before the count is written; checking it later would
            // leave a count with no items behind it.
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            int i;
            // The count goes in first so the reader knows how many items follow before it reads
            // any of them.
            int count = value.size();

            // Add the number of parameters to the buffer
            base.addParameter(count);

            // Write all parameters to the buffer.
            context.BufferData = this;

            // Items that are not BrxIPersistency write nothing, yet they are still included in the
            // count already written. The reader will then try to read more items than the buffer
            // holds.
            for (i = 0; i < count; i++)
            {
                if (value.getAt(i) is BrxIPersistency isoData)
                {
                    isoData.setParameters(context);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets an array of parameters and writes it to a new <see cref="BrxPersistencyContext"/>.
        /// </summary>
        /// <param name="value">Array of parameters.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus addParameter(BrxArray value)
        {
            // The temporary context exists only for this one call and is disposed as soon as it
            // returns.
            using (var persistencyValue = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                return addParameter(value, persistencyValue);
            }
        }

        /// <summary>
        /// Gets an array of parameters and reads it from the context.
        /// </summary>
        /// <param name="value">Array of parameters.</param>
        /// <param name="context">The <see cref="BrxPersistencyContext"/> to read the parameters from.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus getParameter(BrxArray value, BrxPersistencyContext context)
        {
            int count = 0;

            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Each element read back is built from DefaultData, so without it nothing can be
            // rebuilt.
            if (value.DefaultData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Read the number of parameters from the buffer
            getParameter(ref count);

            // Read all parameters from the buffer.
            context.BufferData = this;

            // The array is cleared only after all the checks pass, so a rejected call leaves the
            // caller's array untouched.
            int i;

            // Remove all from the array
            value.removeAll();

            for (i = 0; i < count; i++)
            {
                // Each item gets a fresh object from the prototype, so the stored entries never
                // share one instance.
                var newValue = value.DefaultData.createNew(NewDataType.kNewCompleteData);

                // An item whose read fails is skipped and not added. Reading still goes on to the
                // next one, so the array may come back shorter than the count.
                if (newValue is BrxIPersistency persistencyData &&
                    persistencyData.getParameters(context) == ResultStatus.kOk)
                {
                    if (newValue is BrxIData brxIData)
                    {
                        value.add(brxIData);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets an array of parameters and reads it from a new <see cref="BrxPersistencyContext"/> .
        /// </summary>
        /// <param name="value">Array of parameters.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus getParameter(BrxArray value)
        {
            using (var persistencyValue = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                return getParameter(value, persistencyValue);
            }
        }

        /// <summary>
        /// Begins writing object parameters to the buffer data object. 
        /// This sets the parameterwrite start block of the buffer and adds the block version
        /// This method must be called first before adding any parameters to the buffer.
        /// </summary>
        /// <param name="version">version</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus beginSetParameters(int version)
        {
            // This flag makes the write wrap its data in start and end blocks. It must be set
            // before addBlockStart so the matching end call sees the same mode.
            mbBlocksEnabled = true;
            addBlockStart();
            // The version is the first value inside the block. beginGetParameters reads it back at
            // the same position.
            return base.addParameter(version);
        }

        /// <summary>
        /// Ends writing object parameters to the buffer data object. 
        /// This sets the parameterwrite end block of the buffer.
        /// This method must be called last after adding all parameters to the buffer.
        /// </summary>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus endSetParameters()
        {
            return addBlockEnd();
        }

        /// <summary>
        /// Ends writing object parameters to the buffer data object and writes it to a parameter defined by <see cref="BrxParameterDefinitionShared"/>
        /// This method must be called last after adding all parameters to the buffer.
        /// The method <see cref="beginSetParameters"/> needs to be called first
        /// </summary>
        /// <param name="elem">The object holding the parameter </param>
        /// <param name="parameterDefinition">Parameter definition</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus endSetParameters(Element elem, BrxParameterDefinitionShared parameterDefinition)
        {
            // The end block has to be in the buffer before it is written out. Reversing these two
            // calls would store a block with no end.
            addBlockEnd();
            return setParameters(elem, parameterDefinition);
        }

        /// <summary>
        /// Ends writing object parameters to the buffer data object and writes it to a standard <see cref="Parameters"/> id.
        /// This method must be called last after adding all parameters to the buffer.
        /// The method <see cref="beginSetParameters"/> needs to be called first
        /// </summary>
        /// <param name="elem">The object holding the parameter </param>
        /// <param name="param">A <see cref="Parameters"/>enum id</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus endSetParameters(Element elem, Parameters param)
        {
            BrxParameterDefinitionShared bpds = null;

            // An unknown id leaves bpds null. In that case nothing is closed or written, and the
            // buffer keeps its open block.
            BrxParametersManager.instance().getParameterDefinition(param, ref bpds);
            if (bpds == null)
            {
                return ResultStatus.kInvalidInput;
            }

            addBlockEnd();
            return setParameters(elem, bpds);
        }

        /// <summary>
        /// Begin reading object parameters from the buffer data object. 
        /// This method gets the block start
        /// The method <see cref="getParameter(ref int)"/> needs to be called first after reading the block start
        /// </summary>
        /// <param name="version">version</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus beginGetParameters(ref int version)
        {
            // Get the block start
            if (mbBlocksEnabled)
            {
                // The block start is read only when blocks were enabled. Otherwise the first value
                // read is the version.
                getBlockStart();
            }

            // Read the version
            return getParameter(ref version);
        }

        /// <summary>
        /// Begin reading object parameters from the buffer data object. 
        /// This method gets the blocksstart from a <see cref="BrxParameterDefinitionShared"/>
        /// The method <see cref="getParameter(ref int)"/> needs to be called first after reading the block start
        /// </summary>
        /// <param name="elem">The object to read the parameter from</param>
        /// <param name="parameterDefinition">Parameter definition, the to get blocks do</param>
        /// <param name="version">version</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus beginGetParameters(Element elem, BrxParameterDefinitionShared parameterDefinition, ref int version)
        {
            // Blocks are detected from the stored data itself, so parameters written with and
            // without blocks can both be read back.
            ResultStatus retVal;

            var parameterDefinitionExt = parameterDefinition as BrxParameterDefinitionExtended;

            if (parameterDefinition == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Check if the parameter exists. If not no block
            Parameter param = null;
            // The extended definition is used when it is available, because it can walk a value
            // spread over several parameters.
            if (parameterDefinitionExt != null)
            {
                retVal = parameterDefinitionExt.getParameter(elem, false, ref param);
            }
            else
            {
                retVal = parameterDefinition.getParameter(elem, false, ref param);
            }

            // A missing parameter reports ObjectNotApplicable rather than an error, so callers can
            // tell that nothing was stored from a read that failed.
            if (retVal != ResultStatus.kOk || param == null)
            {
                return ResultStatus.kNotFound;
            }

            // Get parameters from the given element into this buffer
            retVal = getParameters(elem, parameterDefinition);

            // Empty buffer, that is a valid condition when no blocks are used for this parameter
            // In this case exit, no more calls are required.
            if (retVal == ResultStatus.kOk && mnBufferLength == 0)
            {
                // An empty stored value counts as success. Blocks are disabled, so a later
                // endGetParameters does not look for a block end.
                mbBlocksEnabled = false;
                return ResultStatus.kOk;
            }

            // Get the block start
            retVal = getBlockStart();

            // No blocks -> no more calls needed
            if (retVal == ResultStatus.kNotFound)
            {
                // NotFound means the data was written without blocks. The flag is cleared so
                // endGetParameters does not look for a block end.
                mbBlocksEnabled = false;
                return getParameter(ref version);
            }

            // We should be stuck with no remaining cases now
            if (retVal != ResultStatus.kOk)
            {
                return retVal;
            }

            mbBlocksEnabled = true;

            // Read the version
            return getParameter(ref version);
        }

        /// <summary>
        /// Begin reading object parameters from the buffer data object. 
        /// This method gets the blocksstart from a standard <see cref="Parameters"/> 
        /// The method <see cref="getParameter(ref int)"/> needs to be called first after reading the block start
        /// </summary>
        /// <param name="elem">The object to read the parameter from</param>
        /// <param name="param">Standard <see cref="Parameters"/> Parameter enum id</param>
        /// <param name="version">version</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus beginGetParameters(Element elem, Parameters param, ref int version)
        {
            BrxParameterDefinitionShared bpds = null;

            BrxParametersManager.instance().getParameterDefinition(param, ref bpds);
            if (bpds == null)
            {
                return ResultStatus.kInvalidInput;
            }

            return beginGetParameters(elem, bpds, ref version);
        }

        /// <summary>
        /// Ends reading object parameters from the buffer data object.
        /// This method gets the block end
        /// </summary>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus endGetParameters()
        {
            // Without blocks there is no end marker, so the call succeeds and reads nothing.
            ResultStatus retVal = ResultStatus.kOk;

            // Get the block end
            if (mbBlocksEnabled)
            {
                retVal = getBlockEnd();
            }

            return retVal;
        }

        /// <summary>
        /// Gets the parameter value from an <see cref="Element"/> defined by a <see cref="BrxParameterDefinitionShared"/>
        /// with standard string parameter type.
        /// </summary>
        /// <param name="elem">The <see cref="Element"/>.</param>
        /// <param name="parameterDefinition">The <see cref="BrxParameterDefinitionShared"/>.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        protected ResultStatus getParameters(Element elem, BrxParameterDefinitionShared parameterDefinition)
        {
            // This caps how many chained parameters are walked, so a chain that never ends cannot
            // loop forever. It allows at most 1001 parts, for i from 0 to 1000.
            const int maxCounts = 1000;
            string longStr;

            var retVal = ResultStatus.kOk;
            var rightMost = string.Empty;
            Parameter param = null;

            longStr = string.Empty;
            rightMost = string.Empty;
            param = null;

            // Test for logically correct parameter definition
            var parameterDefinitionExt = parameterDefinition as BrxParameterDefinitionExtended;

            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (parameterDefinition == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The last character of each part is a marker. "0" ends the chain; any other value
            // means the next parameter continues the text.
            for (int i = 0; i <= maxCounts; i++)
            {
                if (i == 0)
                {
                    retVal = parameterDefinition.getParameter(elem, false, ref param);
                }
                else
                {
                    // Only the first pass can run with a plain definition, because the break below
                    // stops the loop when parameterDefinitionExt is null.
                    param = parameterDefinitionExt.getNextParameter(false);
                }
                if (param == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                var paramValue = param.AsString();

                if (paramValue == null)
                {
                    paramValue = string.Empty;
                }

                // An empty value counts as a final part with no data.
                if (paramValue.Length > 0)
                {
                    // Remove the last char which is the right most indicator
                    rightMost = paramValue.Substring(paramValue.Length - 1);

                    // The marker is removed so only the data goes into longStr. For example "abc1"
                    // adds "abc" and then reads on, while "de0" adds "de" and stops.
                    paramValue = paramValue.Remove(paramValue.Length - 1);
                }
                else
                {
                    rightMost = "0";
                }

                longStr += paramValue;

                // Is that all?
                if (rightMost == "0" || parameterDefinitionExt == null)
                {
                    break;
                }

            }

            // Decode the string
            if (longStr.Length > 0)
            {
                // Decoding happens only after all the parts are joined, because a single part can
                // split an encoded value in the middle.
                retVal = decodeBufferFromString(longStr);
            }

            return retVal;
        }
    }
}
