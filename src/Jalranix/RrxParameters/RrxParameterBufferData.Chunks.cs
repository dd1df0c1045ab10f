using System;

using Autodesk.Revit.DB;

using Jalranix.RrxEnums;

namespace Jalranix.RrxParameters
{
    /// <summary>
    /// Reading back the chunks setParameters writes. The first chunk starts with the header: the
    /// Base64 of the short 102 and of the Int32 length of the string part. String chunks carry the
    /// text of the string part, every one after the first marked by a leading "|". The chunks
    /// after the string part hold the Base64 of the buffer bytes.
    /// </summary>
    public partial class RrxParameterBufferData
    {
        private static readonly string msHeaderVersion102 = Convert.ToBase64String(BitConverter.GetBytes((short)102));

        /// <summary>
        /// Takes the header and the string text out of buffer; what is left is Base64 buffer bytes
        /// for mBuffer, or empty for a string chunk. nStringRemaining carries the count of string
        /// characters still to come from one chunk to the next.
        /// </summary>
        protected ResultStatus decodeBufferFromString(ref string buffer, ref int nStringRemaining, bool bFirstChunk)
        {
            if (buffer == null)
                return ResultStatus.kNullReference;

            if (bFirstChunk)
            {
                msBufferString.Length = 0;
                mnBufferStringIndex = 0;
                nStringRemaining = 0;
                if (buffer.Length >= 12 && buffer.StartsWith(msHeaderVersion102, StringComparison.Ordinal))
                {
                    int nStringLength;
                    try
                    {
                        nStringLength = BitConverter.ToInt32(Convert.FromBase64String(buffer.Substring(4, 8)), 0);
                    }
                    catch (FormatException)
                    {
                        return ResultStatus.kInvalidData;
                    }
                    mnStringCodingVersion = 102;
                    nStringRemaining = nStringLength;
                    buffer = buffer.Substring(12);
                    return takeStringPart(ref buffer, ref nStringRemaining);
                }
                return ResultStatus.kOk;
            }

            if (nStringRemaining > 0)
            {
                if (!buffer.StartsWith("|", StringComparison.Ordinal))
                    return ResultStatus.kInvalidData;
                buffer = buffer.Substring(1);
                return takeStringPart(ref buffer, ref nStringRemaining);
            }
            return ResultStatus.kOk;
        }

        private ResultStatus takeStringPart(ref string buffer, ref int nStringRemaining)
        {
            int nTake = Math.Min(nStringRemaining, buffer.Length);
            msBufferString.Append(buffer, 0, nTake);
            nStringRemaining -= nTake;
            buffer = buffer.Substring(nTake);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the built buffer as a chain of parameters: the definition's own parameter first,
        /// then, for an extended definition, its numbered parameters, created where missing. The
        /// last character of every chunk is "1" when another follows and "0" on the last one.
        /// </summary>
        protected virtual ResultStatus setParameters(Element elem, RrxParameterDefinitionShared parameterDefinition)
        {
            if (elem == null || parameterDefinition == null)
                return ResultStatus.kInvalidInput;

            buildBuffer();

            const int nChunkSize = 48999;
            int nStringLength = msBufferString.Length;
            int nBufferSize = mBuffer.Length();
            int nStringChunks = (int)Math.Ceiling(nStringLength / (double)nChunkSize);
            int nBufferChunks = (int)Math.Ceiling(nBufferSize / (double)nChunkSize);
            int nChunks = Math.Max(1, nStringChunks + nBufferChunks);
            RrxParameterDefinitionExtended extParameterDefinition = parameterDefinition as RrxParameterDefinitionExtended;
            if (nChunks > 1 && extParameterDefinition == null)
                return ResultStatus.kOutOfRange;

            string header = msHeaderVersion102 + Convert.ToBase64String(BitConverter.GetBytes(nStringLength));
            ResultStatus status = ResultStatus.kOk;
            int nStringOffset = 0;
            int nBufferOffset = 0;
            for (int nChunk = 0; nChunk < nChunks; nChunk++)
            {
                string chunk;
                if (nChunk < nStringChunks)
                {
                    int nLength = Math.Min(nStringLength - nStringOffset, nChunkSize);
                    chunk = (nChunk == 0 ? header : "|") + msBufferString.ToString(nStringOffset, nLength);
                    nStringOffset += nLength;
                }
                else
                {
                    int nLength = Math.Min(nBufferSize - nBufferOffset, nChunkSize);
                    chunk = nLength > 0 ? mBuffer.SubStringCoded64bit(nBufferOffset, nLength) : string.Empty;
                    nBufferOffset += nLength;
                    if (nChunk == 0)
                        chunk = header + chunk;
                }
                chunk += (nChunk == nChunks - 1) ? "0" : "1";

                Parameter param = null;
                // The first one through the definition's own lookup, which an extended definition
                // also starts its numbered walk from (getNextParameter goes on from that element).
                if (nChunk == 0)
                    parameterDefinition.getParameter(elem, ref param);
                else
                    param = extParameterDefinition.getNextParameter(true);
                if (param == null)
                    return ResultStatus.kNotFound;
                if (param.IsReadOnly)
                    return ResultStatus.kNotCompatible;
                param.Set(chunk);
            }
            return status;
        }
    }
}
