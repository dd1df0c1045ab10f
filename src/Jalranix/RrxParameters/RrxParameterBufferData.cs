/*
 * Serializes values into a shared buffer and moves that buffer to and from string parameters of a
 * Revit element, splitting it over several parameters when it is long. Writers call
 * beginSetParameters, add values, then an endSetParameters overload that closes the block and
 * stores the buffer. Readers call a beginGetParameters overload that loads and decodes the stored
 * strings, read the values back in the same order, then call endGetParameters. Arrays are stored
 * as a count followed by their elements, and nullable objects as a null flag followed by the
 * object, with nested objects written through a context pointed at this same buffer. Each stored
 * chunk ends with a one-character continuation flag: '1' means more follow and '0' marks the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxData;

namespace Jalranix.RrxParameters
{
    public partial class RrxParameterBufferData : RrxBufferData
    {
        /// <summary>
        /// Whether block start and end markers surround the data; beginSetParameters sets it on
        /// write, the element-loading beginGetParameters overloads set it from what the loaded
        /// buffer holds, and the other read methods check it.
        /// </summary>
        protected bool mbBlocksEnabled;
        protected int mnVersion;
        protected string mRemain;

        public RrxParameterBufferData()
        {
            try 
            {
                mbBlocksEnabled = false;
                mnVersion = 0;
            }
            catch
            {
                // If initialisation throws, the base part is disposed before rethrowing.
                base.Dispose(true); 
                throw;
            }
        }

        /// <summary>   Add an array of persist architectures. </summary>
        public ResultStatus addParameter(RrxArray value, RrxPersistencyContext context)
        {
            if (value == null)
                return ResultStatus.kInvalidInput;
            if (context == null)
                return ResultStatus.kInvalidInput;

            // The count goes in first so getParameter knows how many elements to rebuild; each
            // element implementing RrxIPersistency is then written through the context, which
            // points at this buffer so nested writes land after the count.
            int nCount = value.size();
            addParameter(nCount);
            context.BufferData = this;

            for (int i = 0; i < nCount; i++)
            {
                RrxIPersistency persistValue = value.getAt(i) as RrxIPersistency;
                if (persistValue != null)
                    persistValue.setParameters(context);
            }

            return ResultStatus.kOk;
        }

        /// <summary>   Add an array of persist architectures. </summary>
        public ResultStatus addParameter(RrxArray value)
        {
            // A temporary element-parameter context lives only for this call and is disposed when
            // it returns.
            using (RrxPersistencyContext context = new RrxPersistencyContext(PersistencyType.kElementParameters))
            { 
                return addParameter(value, context); 
            }
        }

        /// <summary>   Add a single instance of a persist architecture. </summary>
        public ResultStatus addParameterNullable(RrxIPersistency value)
        {
            RrxPersistencyContext context = null;

            // The flag is written before the object so getParameterNullable can read it first; for
            // null nothing else follows.
            bool bNull = (value == null);
            addParameter(bNull);
            if (bNull)
                return ResultStatus.kOk;

            using (context = new RrxPersistencyContext(PersistencyType.kElementParameters))
            {
                context.BufferData = this;
                value.setParameters(context);
            }

            return ResultStatus.kOk;
        }

        /// <summary>   get a RrxArray from the buffer. </summary>
        public ResultStatus getParameter(RrxArray value, RrxPersistencyContext context) 
        {
            if (value == null)
				{ return ResultStatus.kInvalidInput; }
            if (value.DefaultData == null)
				{ return ResultStatus.kInvalidInput; }
            if (context == null)
				{ return ResultStatus.kInvalidInput; }

            int nCount = 0;
            // Reads the count written by addParameter.
            getParameter(ref nCount);
            context.BufferData = this;

            // The array is cleared even when the count is zero, so earlier contents never survive
            // a read.
            value.removeAll();
            for (int i = 0; i < nCount; i++) 
            {
                // Each element is rebuilt from a fresh object made by the array's DefaultData
                // prototype and then filled from the buffer; elements whose read is not kOk, or
                // that are not RrxIData, are dropped, and the method still returns kOk.
                Object defaultValue = value.DefaultData.createNew();
                RrxIPersistency persistDefaultValue = defaultValue as RrxIPersistency;
                if (persistDefaultValue != null) 
                {
                    if (persistDefaultValue.getParameters(context) == ResultStatus.kOk)
                    {
                        RrxIData resultData = defaultValue as RrxIData;
                        if (resultData != null)
                            value.add(resultData);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>   get a RrxArray from the buffer. </summary>
        public ResultStatus getParameter(RrxArray value)
        {
            using (RrxPersistencyContext context = new RrxPersistencyContext(PersistencyType.kElementParameters))
            {
                return getParameter(value, context);
            }
        }

        /// <summary>   get a single, possibly null, persist architecture from the buffer. </summary>
        public ResultStatus getParameterNullable(RrxIData defaultData, ref RrxIPersistency value)
        {
            RrxPersistencyContext context = null;

            bool bNull = true;
            // Reads the flag written by addParameterNullable; when it is set, value keeps whatever
            // was passed in and kOk is returned.
            getParameter(ref bNull);
            if (bNull)
				{ return ResultStatus.kOk; }

            using (context = new RrxPersistencyContext(PersistencyType.kElementParameters))
            {
                context.BufferData = this;
                if (defaultData == null)
                    { return ResultStatus.kInvalidInput; }
                RrxIPersistency persistDefaultValue = defaultData.createNew() as RrxIPersistency;
                // value is assigned before the type check, so on this kInvalidInput path it comes
                // back null.
                value = persistDefaultValue;
                if (persistDefaultValue == null)
                    { return ResultStatus.kInvalidInput; }
                return persistDefaultValue.getParameters(context);
            }
        }
        
        /// <summary>
        /// The write order is block start, then version; beginGetParameters reads them back in the
        /// same order.
        /// </summary>
        public ResultStatus beginSetParameters(int version)
        {
            mbBlocksEnabled = true;
			addBlockStart();
            return addParameter(version);
        }

        public ResultStatus endSetParameters()
        {
            return addBlockEnd();
        }

        public virtual ResultStatus endSetParameters(Element elem, RrxParameterDefinitionShared parameterDefinition)
        {
            // The block is closed before the buffer is handed to storage, so the end marker is
            // part of what gets saved.
            addBlockEnd();
            return setParameters(elem, parameterDefinition);
        }

        public ResultStatus endSetParameters(Element elem, Parameters rangeStart, Parameters rangeEnd)
        {
            addBlockEnd();
            return setParameters(elem, rangeStart, rangeEnd);
        }

        public ResultStatus beginGetParameters(ref int version)
        {
            // A block start is read only when blocks were enabled before this call.
            if (mbBlocksEnabled)
                getBlockStart();
            return getParameter(ref version);
        }

        public ResultStatus beginGetParameters(Element elem, RrxParameterDefinitionShared parameterDefinition, ref int version)
        {
            ResultStatus status = ResultStatus.kOk;
            
            // Loading from the element comes first; kFileNotFound is passed straight back.
            status = getParameters(elem, parameterDefinition);
            if (status == ResultStatus.kFileNotFound)
                return ResultStatus.kFileNotFound;

            // An empty stored value leaves nothing to read, so blocks are enabled and version is
            // left untouched.
            if (status == ResultStatus.kOk && mnBufferLength == 0)
            {
                mbBlocksEnabled = true;
                return ResultStatus.kOk;
            }

            // A kError from getBlockStart is treated as data stored without block markers, so
            // blocks are switched off and the version is read directly; any status other than kOk
            // or kError is returned without reading the version.
            status = getBlockStart();
            if (status == ResultStatus.kError)
                mbBlocksEnabled = false;
            else if (status == ResultStatus.kOk)
                mbBlocksEnabled = true;
            else
                return status;

            return getParameter(ref version);
        }

        public ResultStatus beginGetParameters(Element elem, Parameters rangeStart, Parameters rangeEnd, ref int version)
        {
            // Same sequence as the definition-based overload, but here kFileNotFound gets no
            // special case.
            ResultStatus status = getParameters(elem, rangeStart, rangeEnd);
            if (status == ResultStatus.kOk && mnBufferLength == 0)
            {
                mbBlocksEnabled = true;
                return ResultStatus.kOk;
            }

            status = getBlockStart();
            if (status == ResultStatus.kError)
                mbBlocksEnabled = false;
            else if (status == ResultStatus.kOk)
                mbBlocksEnabled = true;
            else
                return status;

            return getParameter(ref version);
        }

        public ResultStatus endGetParameters()
        {
            ResultStatus status = ResultStatus.kOk;
            // Mirrors beginGetParameters: an end marker is consumed only when a start marker was.
            if (mbBlocksEnabled)
                status = getBlockEnd();
            return status;
        }

        protected virtual ResultStatus getParameters(Element elem, RrxParameterDefinitionShared parameterDefinition)
        {
            ResultStatus status = ResultStatus.kOk;
            string buffer = null;
            string next = string.Empty;
            Parameter param = null;
            int nOffset = 0;
            // Only an extended definition can step to further parameters; with a plain definition
            // the loop stops after the first.
            RrxParameterDefinitionExtended extParameterDefinition = parameterDefinition as RrxParameterDefinitionExtended;
            if (elem == null)                   
                return ResultStatus.kInvalidInput;
            if (parameterDefinition == null)
                return ResultStatus.kInvalidInput;

            // We can have a series of consequtive big parameters
            for (int i = 0; i <= 1000; i++)
            {
                // i runs from 0 to 1000, so at most 1001 chained parameters are read; the first
                // comes from the definition and the rest from stepping the extended definition
                // onward.
                if (i == 0)
                {   // First one
                    status = parameterDefinition.getParameter(elem, ref param);
                }
                else
                {   // Try to find the next one.
                    // Find the next parameter
                    // We don't bind as we want to keep the original
                    param = extParameterDefinition.getNextParameter(false);
                }
                // We don't have the parameter.
                if (param == null)
                    return ResultStatus.kInvalidInput;
                
                // A null value counts as empty and ends the chain. Otherwise the last character is
                // the continuation flag written by setParameters: for "abc1", the flag "1" is
                // split off, "abc" is decoded and appended, and the next parameter is read, while
                // a trailing "0" stops the loop.
                buffer = param.AsString() ?? "";
                if (buffer.Length > 0)
                {
                    //are there more to come?
                    next = buffer.Substring(buffer.Length - 1);
                    buffer = buffer.Remove(buffer.Length - 1);
                    // nOffset carries across chunks, and the last argument marks the first chunk,
                    // which setParameters prefixes with the header; on a decode error the read
                    // index is reset and the error is returned.
                    status = decodeBufferFromString(ref buffer, ref nOffset, i == 0);
                    if (status != ResultStatus.kOk)
                    {
                        mnDataIndex = 0;
                        return status;
                    }
                    try
                    {
                        mBuffer.Append(buffer);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Crashed" + ex.ToString());
                    }
                }
                else // Buffer is empty ... return
                    next = "0";

                // Are we at the end
                if (next == "0" | extParameterDefinition == null)
                    break;
            }
            // The read position is rewound and the length recorded, so later reads start at the
            // front of the assembled buffer; the status returned is that of the last decode, or of
            // the first lookup when its value was empty.
            mnDataIndex = 0;
            mnBufferLength = mBuffer.Length();
            return status;
        }

        protected virtual ResultStatus getParameters(Element elem, Parameters rangeStart, Parameters rangeEnd)
        {
            ResultStatus status;
            string buffer = null;
            string next = string.Empty;
            int nOffset = 0;

            if (elem == null)
				{ return ResultStatus.kInvalidInput; }

            // Only the definition of rangeStart is checked, then the loop walks the enum values
            // from rangeStart to rangeEnd inclusive.
            status = RrxParametersManager.instance().checkParameterDefinition(elem, rangeStart);
            if (status != ResultStatus.kOk)
				{ return status; }

            for (Parameters i = rangeStart; (int)i <= (int)rangeEnd; i++)
            {
                status = RrxParametersManager.instance().getParameter(elem, i, ref buffer);
                // A null value is skipped and the loop moves on to the next parameter, while an
                // empty value ends the loop like a '0' flag.
                if (buffer != null)
                {
                    if (buffer.Length > 0)
                    {

                        // are there more to come?
                        next = buffer.Substring(buffer.Length - 1);
                        buffer = buffer.Remove(buffer.Length - 1);
                        status = decodeBufferFromString(ref buffer, ref nOffset, i == rangeStart);
                        if (status != ResultStatus.kOk)
                        {
                            mnDataIndex = 0;
                            return status;
                        }
                        mBuffer.Append(buffer);
                    }
                    else
                        next = "0";

                    if (next == "0")
                        break;

                }
            }
            // status may come from the last getParameter call when that value was null.
            mnDataIndex = 0;
            mnBufferLength = mBuffer.Length();
            return status;
        }

        /// <summary>   Sets a group of parameters as a single channel. </summary>
        protected virtual ResultStatus setParameters(Element elem, Parameters rangeStart, Parameters rangeEnd)
        {
            if (elem == null)                   
				{ return ResultStatus.kInvalidInput; }

            buildBuffer();

            Parameters nStart;
            string buffer;
            int x;
            ResultStatus status;
            Parameters nEnd;
            string next;
            int aa;
            string remain;
            // The header is the base-64 of a two-byte short (4 characters) followed by the base-64
            // of the four-byte length of msBufferString (8 characters), 12 characters that go only
            // into the first parameter.
            byte[] aVersionType = BitConverter.GetBytes((short)102);
            int nyLen = msBufferString.Length;
            byte[] aBufferLen = BitConverter.GetBytes(nyLen);

            if (aVersionType == null)
                return ResultStatus.kInvalidInput;
            if (aBufferLen == null)
                return ResultStatus.kInvalidInput;
            
            int BufferSize = mBuffer.Length();
            // Each parameter holds at most 48999 payload characters. Example: nyLen 100000 gives
            // nBinsMax 3 (48999, 48999, 2002), and BufferSize 60000 gives nBins 2, so nEnd is
            // rangeStart + 4 and five parameters are written. When both are empty, nEnd falls one
            // below rangeStart and neither loop runs.
            int nBins = Convert.ToInt32(Math.Ceiling(BufferSize / (double)48999));
            int nBinsMax = Convert.ToInt32(Math.Ceiling(nyLen / (double)48999));

            nEnd = (Parameters)(nBinsMax + nBins + (int)rangeStart - 1);

            // The whole span from rangeStart to nEnd is checked before any parameter is written.
            status = RrxParametersManager.instance().checkParameterDefinitions(elem, rangeStart, nEnd);
            if (status != ResultStatus.kOk)
				{ return status; }

            nStart = rangeStart;
            x = 0;

            // Do the  conentionally stored parameters
            int y = nBinsMax + (int)rangeStart;
            for (int i = (int)rangeStart; i < y; i++)
            {
                int s = Math.Min(nyLen - x, 48999);
	
                // Only the first chunk carries the header, and later ones start with '|'; a first
                // chunk can therefore reach 12 + 48999 + 1 = 49012 characters.
                if (nStart == rangeStart)
                {
                    buffer = Convert.ToBase64String(aVersionType);
                    buffer = buffer + Convert.ToBase64String(aBufferLen);
                    buffer = buffer + msBufferString.ToString(x, s);
                }
                else
                {
                    buffer = "|";
                    buffer = buffer + msBufferString.ToString(x, s);
                }

                // The flag is '0' only at nEnd, and nEnd also counts the coded chunks, so plain
                // chunks end with '1' whenever any coded chunk follows.
                if (nStart == nEnd)
                    next = "0";
                else
                    next = "1";

                buffer = buffer + next;

                x = x + s;
                if (buffer != null)
                {
                    status = RrxParametersManager.instance().setParameter(elem, nStart, buffer);
                    if (status != ResultStatus.kOk)
                        return status;
                }
                nStart = nStart + 1;
            }

            // Do the 64bit stored parameters
            x = 0;
            // x restarts at zero because it now indexes mBuffer rather than msBufferString.
            for (Parameters j = nStart; (int)j <= (int)nEnd; j++)
            {
                aa = Math.Min(BufferSize - x, 48999);
                // Each coded chunk covers up to 48999 units of mBuffer starting at x, and the
                // chunk at nEnd ends in '0' so getParameters stops there.
                string subStr = mBuffer.SubStringCoded64bit(x, aa);
                
                if (j == nEnd)
                    remain = "0";
                else
                    remain = "1";

                subStr = subStr + remain;

                x = x + aa;
                if (subStr != null)
                {
                    status = RrxParametersManager.instance().setParameter(elem, j, subStr);
                    if (status != ResultStatus.kOk)
                        return status;
                }
            }
            // The first failing setParameter status is returned as soon as it occurs; otherwise
            // the status of the last call is returned.
            return status;
        }
    }
}
