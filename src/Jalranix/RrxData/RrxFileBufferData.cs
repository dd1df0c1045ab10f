using System;
using System.IO;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;

namespace Jalranix.RrxData
{
    /// <summary>
    /// This class is used to save a large volume of data in temporary files instead of holdling it in extensible storage.
    /// This can be necessary if we want to roll up large amounts of data in the project base point extensible storage for
    /// temporary storage during a transaction.
    /// </summary>
    public class RrxFileBufferData : RrxParameterBufferData
    {
        /// <summary>
        /// Staging array of 49000 bytes; it is flushed to the file when the next record would reach
        /// that size, and refilled from the file while reading.
        /// </summary>
        private byte[] mFileBuffer;
        private string msFileName;
        /// <summary>
        /// Opened lazily: for writing by writeToFile, for reading by readFromFile. A null stream
        /// makes the next read open the file from the start.
        /// </summary>
        private FileStream mFileStream;

        public RrxFileBufferData()
        {
            //This is used for setting data and it is a temporary class so we need to initialize the blocks so we have no
            //problem calling eBlockStart
            msFileName = null;
            mFileStream = null;
            this.mbBlocksEnabled = true;
        }

        // Summary:
        //     Get/Set the file name off the temporary file.
        public string FileName
        {
            set
            {
                msFileName = value;
            }
            get
            {
                return msFileName;
            }
        }

        // Summary:
        //     Add a parameter to this data buffer.
        //
        // Parameters:
        //   type:
        //     The type of this parameter.
        //
        //   bytearr:
        //     The value of the parameter in binary format.  Not all types require a byte array, e.g. in which case it will be null.
        //
        //   bytearr2:
        //     The value of the parameter in binary format.  Not all types require a byte array, in which case it will be null.
        protected override ResultStatus addParameter(StorageType type, byte[] bytearr, byte[] bytearr2)
        {
            // Every record starts with one type byte, so the size counts that byte plus both
            // payloads. Example: a 3-character string adds 1 + 4 + 6 = 11 bytes.
            int dataAdded = 1;

            if (mFileBuffer != null)
            {
                if (bytearr != null)
                    dataAdded += bytearr.Length;

                if (bytearr2 != null)
                    dataAdded += bytearr2.Length;

                // Flushing before the record is added keeps each record whole in one chunk of the
                // file. A record that alone exceeds 49000 bytes does not fit even in an empty
                // buffer, and Array.Copy throws.
                if ((mnDataIndex + dataAdded) >= 49000)
                {
                    // writeToFile sets the buffer to null, so the block below allocates a fresh
                    // one and restarts the index at 0.
                    writeToFile();
                }
            }

            if (mFileBuffer == null)
            {
                Array.Resize(ref mFileBuffer, 49000);
                if (mFileBuffer == null)
                    return ResultStatus.kError;

                mnBufferLength = 49000;
                mnDataIndex = 0;
            }

            mFileBuffer[mnDataIndex++] = (byte)type;

            if (bytearr != null)
            {
                Array.Copy(bytearr, 0, mFileBuffer, mnDataIndex, bytearr.Length);
                mnDataIndex += bytearr.Length;
            }

            if (bytearr2 != null)
            {
                Array.Copy(bytearr2, 0, mFileBuffer, mnDataIndex, bytearr2.Length);
                mnDataIndex += bytearr2.Length;
            }

            return ResultStatus.kOk;
        }

        // Summary:
        //     Add a String parameter to the data buffer.
        //
        // Parameters:
        //   value:
        //     The string parameter to add.
        public override ResultStatus addParameter(String value)
        {
            if (value == null)
                return ResultStatus.kError;
            // The stored length is the character count as 4 bytes; the text follows as UTF-16 with
            // 2 bytes per character, so the reader doubles the count.
            return addParameter(StorageType.kString, BitConverter.GetBytes(value.Length), System.Text.Encoding.Unicode.GetBytes(value));
        }

        // Summary:
        //     Get the byte array parameter value in this data buffer.
        //
        // Parameters:
        //   value:
        //     A string to store the parameter.
        public override ResultStatus getParameter(ref byte[] value)
        {
            // The first call has no stream yet and loads the first chunk from the file. Later
            // calls refill only when fewer than the requested bytes remain.
            checkBuffer(5);

            if (mFileBuffer == null)
                return ResultStatus.kError;

            if ((mnDataIndex + 5) > mFileBuffer.Length)
                return ResultStatus.kInvalidData;

            if (mFileBuffer[mnDataIndex] != RrxBufferData.mStorageTypeByteArray)
                return ResultStatus.kInvalidData;

            int length = BitConverter.ToInt32(mFileBuffer, mnDataIndex + 1);
            // Refill again once the payload length is known, so the whole array is in memory
            // before the bounds check below.
            checkBuffer(length + 5);

            if ((mnDataIndex + length + 5) > mFileBuffer.Length)
                return ResultStatus.kInvalidData;

            Array.Resize(ref value, length);
            if (value == null)
                return ResultStatus.kError;

            Array.Copy(mFileBuffer, mnDataIndex + 5, value, 0, length);
            mnDataIndex += length + 5;
            return ResultStatus.kOk;
        }

        // Summary:
        //     Get the string parameter value in this data buffer.
        //
        // Parameters:
        //   value:
        //     A string to store the parameter.
        public override ResultStatus getParameter(ref String value)
        {
            checkBuffer(5);

            if (mFileBuffer == null)
                return ResultStatus.kError;

            if ((mnDataIndex + 5) > mFileBuffer.Length)
                return ResultStatus.kInvalidData;

            if (mFileBuffer[mnDataIndex] != RrxBufferData.mStorageTypeString)
                return ResultStatus.kInvalidData;

            // The stored count is in characters; the byte length is twice that. Example: a stored
            // 10 means 20 bytes of text after the 5-byte header.
            int length = BitConverter.ToInt32(mFileBuffer, mnDataIndex + 1) * 2;
            checkBuffer(length + 5);

            if ((mnDataIndex + length + 5) > mFileBuffer.Length)
                return ResultStatus.kInvalidData;

            // Encoding.Unicode.GetChars never returns null, so the null check below cannot
            // trigger.
            String psvalue = new String(System.Text.Encoding.Unicode.GetChars(mFileBuffer, mnDataIndex + 5, length));
            value = psvalue;
            if (psvalue == null)
                return ResultStatus.kError;

            mnDataIndex += length + 5;
            return ResultStatus.kOk;
        }

        // Summary:
        //     Get the double parameter value in this data buffer.
        //
        // Parameters:
        //   value:
        //     A double to store the parameter.
        public override ResultStatus getParameter(ref double value)
        {
            checkBuffer(9);

            if (mFileBuffer == null)
                return ResultStatus.kError;

            if ((mnDataIndex + 9) > mFileBuffer.Length)     // one type byte + 8 bytes for an UInt64
                return ResultStatus.kInvalidData;

            if (mFileBuffer[mnDataIndex] != RrxBufferData.mStorageTypeDouble)
                return ResultStatus.kInvalidData;

            value = BitConverter.ToDouble(mFileBuffer, mnDataIndex + 1);
            mnDataIndex += 9;
            return ResultStatus.kOk;
        }

        // Summary:
        //     Get the integer parameter value in this data buffer.
        //
        // Parameters:
        //   value:
        //     An integer to store the parameter.
        public override ResultStatus getParameter(ref int value)
        {
            checkBuffer(5);

            if (mFileBuffer == null)
                return ResultStatus.kError;

            if ((mnDataIndex + 5) > mFileBuffer.Length)     // one type byte + 4 bytes for a 32bit int
                return ResultStatus.kInvalidData;

            if (mFileBuffer[mnDataIndex] != RrxBufferData.mStorageTypeInt32)
                return ResultStatus.kInvalidData;

            value = BitConverter.ToInt32(mFileBuffer, mnDataIndex + 1);
            mnDataIndex += 5;
            return ResultStatus.kOk;
        }

        // Summary:
        //     Get the boolean parameter value in this data buffer.
        //
        // Parameters:
        //   value:
        //     A boolean to store the parameter.
        public override ResultStatus getParameter(ref bool value)
        {
            checkBuffer(2);

            // Unlike the other getters there is no null check on the buffer here, so a failed
            // first read throws instead of returning Error.
            if ((mnDataIndex + 2) > mFileBuffer.Length)     // one type byte + 1 byte for 8 bit bool
                return ResultStatus.kInvalidData;

            if (mFileBuffer[mnDataIndex] != RrxBufferData.mStorageTypeBool)
                return ResultStatus.kInvalidData;

            value = BitConverter.ToBoolean(mFileBuffer, mnDataIndex + 1);
            mnDataIndex += 2;
            return ResultStatus.kOk;
        }

        // Summary:
        //     Another block start tag has been read and we need to find the end or start tag for that block depending on
        //     our current status.  We are either looking for the start tag (if the tag last read was a second or later
        //     block start tag) or we are looking for the end tag of the block.  This done because sometimes the blocks
        //     are empty or we failed to write a parameter so we find the missing tags to maintain the correct block level
        //     for this parameter buffer.
        //
        // Parameters:
        //   bBlockStart:
        //     True if the last tag read was a block start tag.
        protected override ResultStatus getToBlock(bool bBlockStart)
        {
            // Walks records from the current position, skipping each by its encoded size and
            // tracking nesting in mnBlockStartCount, until the wanted tag is found.
            checkBuffer(1);

            ResultStatus status = ResultStatus.kNotFound;
            byte toFind;
            if (bBlockStart)
                toFind = RrxBufferData.mStorageTypeBlockStart;
            else
                toFind = RrxBufferData.mStorageTypeBlockEnd;

            // The block level at entry; an end tag counts as the match only once the walk comes
            // back out to this level.
            int nCurrentLevel = mnBlockStartCount;

            if (mFileBuffer == null)
                return ResultStatus.kError;

            if (bBlockStart)
            {
                // This is a block start so if the type of the parameter at the current position is not a block start
                // then the block cannot be found
                if (mFileBuffer[mnDataIndex] != toFind)
                    return ResultStatus.kNotFound;
            }

            int n = mnDataIndex;
            // The walk only covers the bytes currently loaded. It refills nothing, so a tag stored
            // in a later chunk of the file is not found.
            while (n < mFileBuffer.Length)
            {
                if ((n + 1) > mFileBuffer.Length)   // one type byte + 1 byte of data
                    return ResultStatus.kInvalidData;

                if (mFileBuffer[n] == toFind)
                {
                    // Moves past the tag byte so the next read starts at the record after it.
                    mnDataIndex = n + 1;
                    if (bBlockStart)
                    {
                        ++mnBlockStartCount;
                        status = ResultStatus.kOk;
                        break;
                    }
                    else
                    {
                        // The count is decremented before the comparison, so the match is the end
                        // tag that brings the level one below the level at entry.
                        if (nCurrentLevel - --mnBlockStartCount == 1)
                        {
                            status = ResultStatus.kOk;
                            break;
                        }
                    }
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeBool)
                {
                    mnDataIndex += 2;   // one type byte + 1 byte for 8 bit bool parameter
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeInt32)
                {
                    mnDataIndex += 5;   // one type byte + 4 bytes for a 32bit int
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeDouble)
                {
                    mnDataIndex += 9;   // one type byte + 8 bytes for an UInt64
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeElementId)
                {
                    mnDataIndex += 21;  // one type byte + 20 bytes for 5 UInt32 numbers in The Element Id
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeString)
                {
                    if ((n + 3) > mFileBuffer.Length)    // one type byte + byte array length should be at least 2 bytes
                        return ResultStatus.kInvalidData;

                    // With coding version 101 the string length is read as 2 bytes here, which
                    // differs from the 4-byte length that addParameter(String) writes.
                    if (mnStringCodingVersion == 101)      // unicode string
                    {
                        short nStringSize;
                        nStringSize = BitConverter.ToInt16(mFileBuffer, n + 1);

                        int nNewIndex = mnDataIndex + nStringSize * 2 + 3;
                        if (nNewIndex > mFileBuffer.Length) // one type byte + 2 bytes for string length and the string data converted from short
                            return ResultStatus.kInvalidData;

                        mnDataIndex = nNewIndex;
                    }
                    else    // ascii string
                    {
                        mnDataIndex += 5;
                    }
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeByteArray)
                {
                    if ((n + 5) > mFileBuffer.Length)     // one type byte + 4 bytes for the array length
                        return ResultStatus.kInvalidData;

                    int length = BitConverter.ToInt32(mFileBuffer, n + 1);
                    int nNext = mnDataIndex + length + 5;

                    if (nNext > mFileBuffer.Length) // on type byte + 4 bytes for the length and the length of the actual data
                        return ResultStatus.kInvalidData;
                    mnDataIndex = nNext;
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeBlockEnd)
                {
                    mnDataIndex += 1;
                    --mnBlockStartCount;
                }
                else if (mFileBuffer[n] == RrxBufferData.mStorageTypeBlockStart)
                {
                    mnDataIndex += 1;
                    ++mnBlockStartCount;
                }
                else        // invalid type
                {
                    if ((mnDataIndex + mFileBuffer.Length) > mFileBuffer.Length)
                        return ResultStatus.kInvalidData;
                }

                n = mnDataIndex;
            }

            return status;
        }

        // Summary:
        //     Make sure there are more than n bytes in the buffer so we can move forward with getting data from the buffer
        //
        // Parameters:
        //   n:
        //     The minimum number of bytes we need in the buffer to proceed with what we are doing
        private ResultStatus checkBuffer(int n)
        {
            // Refill when fewer than n bytes remain in the loaded chunk, or on the first read when
            // no stream is open.
            if (mFileStream == null || (mnDataIndex + n) >= mnBufferLength)
            {
                readFromFile();
            }
            return ResultStatus.kOk;
        }

        // Summary:
        //     Write the current buffer in memory to the file
        private ResultStatus writeToFile()
        {
            if (mFileBuffer == null)
                return ResultStatus.kError;

            if (mFileStream == null)
                mFileStream = File.OpenWrite(msFileName);

            if (mFileStream == null)
                return ResultStatus.kError;

            try
            {
                // Only bytes up to mnDataIndex are written; the unused tail of the 49000-byte
                // array is never written.
                mFileStream.Write(mFileBuffer, 0, mnDataIndex);
            }
            catch (Exception)
            {
                RrxUtil.dbgMessage("RrxFileBufferData::addParameter");
            }

            // Dropping the buffer forces addParameter to allocate a new chunk and start again at
            // index 0.
            mFileBuffer = null; ;
            mnDataIndex = 0;
            return ResultStatus.kOk;
        }

        private ResultStatus readFromFile()
        {
            int nByteMove = 0;
            int nbufferLength = 49000;
            if (mFileStream == null)
            {
                mFileStream = File.OpenRead(msFileName);
            }
            else
            {
                // Carries the unread tail of the previous chunk to the front so a record split
                // across two chunks stays contiguous. Example: with 48990 valid bytes and the
                // index at 48980, 10 bytes move and up to 48990 new bytes are read behind them.
                nByteMove = mnBufferLength - mnDataIndex;
                Array.Copy(mFileBuffer, mnDataIndex, mFileBuffer, 0, nByteMove);
                nbufferLength = 49000 - nByteMove;
            }

            if (mFileStream == null)
                return ResultStatus.kError;

            try
            {
                if (mFileBuffer == null)
                {
                    Array.Resize(ref mFileBuffer, 49000);
                    if (mFileBuffer == null)
                        return ResultStatus.kError;

                    mnBufferLength = 49000;
                    mnDataIndex = 0;
                }

                // The valid length is the carried tail plus what was actually read. At end of file
                // Read returns 0 and only the carried bytes remain.
                mnBufferLength = mFileStream.Read(mFileBuffer, nByteMove, nbufferLength) + nByteMove;
                mnDataIndex = 0;
            }
            catch (Exception)
            {
                RrxUtil.dbgMessage("RrxFileBufferData::addParameter");
            }

            return ResultStatus.kOk;
        }

        public ResultStatus endSetParametersFile()
        {
            // Writes the last partial chunk, which was not yet written because addParameter
            // flushes only when full.
            writeToFile();
            if (mFileStream == null)
                return ResultStatus.kError;
            mFileStream.Flush();
            mFileStream.Close();
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Only closes the stream; the field keeps the closed stream rather than being set to null.
        /// </summary>
        public ResultStatus endGetParametersFile()
        {
            if (mFileStream == null)
                return ResultStatus.kError;
            mFileStream.Close();
            return ResultStatus.kOk;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && mFileStream != null)
                {
                    mFileStream.Dispose();
                    mFileStream = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
