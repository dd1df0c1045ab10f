#region using directives

using System;

// .NET INCLUDES
using System.Text;
using System.Runtime.InteropServices;

// RAC INCLUDES
using Autodesk.Revit.DB;

// BRX INCLUDES
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

using StorageType = Jalranix.BrxEnums.StorageType;

#endregion

namespace Jalranix.BrxParameters
{
    /// <summary>
    /// BrxExtensibleStorageBufferData implements a buffer data to write widestring data to a file based Revit extensible storage entity
    /// This class only implements the overwritten method functionally to write data to multiple elements
    /// Primarily only addParameter and getParameters are needed by the data using classes.
    /// Data is written to an extensible storage element. Larger data is written to multiple extensible storage elements.
    /// These buffer data is mostly intended for internal application programing which needs te interact with low level logic
    /// 
    /// Example coding to a string:
    /// 
    /// Element elem; //let this variable have a valid content
    /// 
    /// BrxExtensibleStorageBufferData data = (BrxExtensibleStorageBufferData) BrxUtilDataManager.instance().getBufferData((short)BufferDataType.BufferDataTypeExtensibleStorage);
    /// data.beginSetParameters();
    /// data.addParameter(true);
    /// data.addParameter(false);  // A more complex object
    /// data.endSetParameters(elem);
    /// 
    /// Example decoding from a string:
    /// 
    /// BrxExtensibleStorageBufferData data = (BrxExtensibleStorageBufferData) BrxUtilDataManager.instance().getBufferData((short)BufferDataType.BufferDataTypeExtensibleStorage);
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
    public class BrxExtensibleStorageBufferData : BrxParameterBufferData
    {
        /// <summary/>
        private Element mStorageElem;
        /// <summary/>
        private Element mStorageElemLast;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrxExtensibleStorageBufferData"/> class.
        /// </summary>
        public BrxExtensibleStorageBufferData() : base()
        {
            mStorageElem = null;
            mStorageElemLast = null;
        }

        /// <summary>
        /// Adds a parameter of a specific type to the extensible storage buffer.
        /// </summary>
        /// <param name="type">The <see cref="StorageType"/>.</param>
        /// <param name="bytearr">The byte array to write.</param>
        /// <param name="bytearr2">An additional byte array to write.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus addParameter(StorageType type, byte[] bytearr, byte[] bytearr2)
        {
            // The type tag always takes one byte, so an entry with no arrays still needs 1 byte.
            int nSize = 1;

            if (mBuffer != null)
            {
                if (bytearr != null)
                {
                    nSize = bytearr.Length + 1;
                }

                if (bytearr2 != null)
                {
                    nSize += bytearr2.Length;
                }

                int nByteIndex = mnDataIndex;

                // Buffers are 65536 bytes each. When an entry would reach that size, the filled
                // part is flushed to the current storage element first. For example, writing 10
                // bytes at index 65530 starts a new buffer.
                if ((nByteIndex + nSize) >= 65536)
                {
                    // Write previous buffer
                    Element elem = null;

                    elem = mStorageElemLast;
                    // The first flush writes to mStorageElem. After that, each flush writes to the
                    // next element in the chain, which createEntity returns through
                    // mStorageElemLast.
                    bool bUseStorageElem = (elem == null);

                    if (bUseStorageElem)
                    {
                        elem = mStorageElem;
                    }

                    // Passing true asks createEntity for a next storage element, so the reader can
                    // follow the chain on to the rest of the data.
                    BrxExtensibleStorageManager.instance().createEntity(null, ref elem, mBuffer, nByteIndex, true, ref mStorageElemLast);

                    if (bUseStorageElem)
                    {
                        mStorageElem = elem;
                    }

                    // Dropping the buffer makes the code below start a fresh, empty 65536-byte
                    // buffer.
                    mBuffer = null;
                }
            }

            if (mBuffer == null)
            {
                // Array.Resize on a null reference allocates a new zeroed array of that size.
                Array.Resize(ref mBuffer, 65536);

                if (mBuffer == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                mnBufferLength = 65536;
                mnDataIndex = 0;
            }

            // Each entry is laid out as a 1-byte type tag, then bytearr, then bytearr2. No single
            // entry is split across two buffers.
            mBuffer[mnDataIndex] = (byte)type;

            int nByteI = mnDataIndex + 1;

            mnDataIndex = nByteI;

            if (bytearr != null)
            {
                System.Array.Copy(bytearr, 0, mBuffer, nByteI, bytearr.Length);
                mnDataIndex += bytearr.Length;
            }

            if (bytearr2 != null)
            {
                System.Array.Copy(bytearr2, 0, mBuffer, mnDataIndex, bytearr2.Length);
                mnDataIndex += bytearr2.Length;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds a string parameter to the extensible storage buffer.
        /// </summary>
        /// <param name="value">The <see cref="string"/> to write.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus addParameter(string value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The layout is a 4-byte character count followed by UTF-16 bytes, 2 per character.
            // For example "ab" becomes tag, 2, then 4 bytes, which is 9 bytes in all.
            return addParameter(StorageType.kString, BitConverter.GetBytes(value.Length), Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// Gets an <see cref="Element"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The element to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref Element value)
        {
            // checkBuffer loads the first buffer, or moves to the next chained one when the
            // current buffer is used up. This must happen before every read.
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets a byte array from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The byte array to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(byte[] value)
        {
            checkBuffer();
            return base.getParameter(value);
        }

        /// <summary>
        /// Gets a <see cref="Guid"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The Guid to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref Guid value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets a <see cref="string"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The string to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref string value)
        {
            // Is the buffer valid?
            checkBuffer();

            if (mBuffer == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Despite its name, this holds the current read offset. The 5 added below is the tag
            // byte plus the 4-byte length.
            int nRemainingSize = mnDataIndex;

            if ((nRemainingSize + 5) > mBuffer.Length)
            {
                return ResultStatus.kOutOfRange;
            }

            if (mBuffer[mnDataIndex] != mStorageTypeString)
            {
                return ResultStatus.kInvalidData;
            }

            int nStringLength = BitConverter.ToInt32(mBuffer, mnDataIndex + 1);

            // This is the end offset of the string data. For example, 3 characters at offset 10
            // need 10 + 6 + 5 = 21 bytes.
            nRemainingSize = (nStringLength * 2);
            nRemainingSize += mnDataIndex;

            if ((nRemainingSize + 5) > mBuffer.Length)
            {
                return ResultStatus.kOutOfRange;
            }

            var val = new string(Encoding.Unicode.GetChars(mBuffer, mnDataIndex + 5, nStringLength * 2));

            value = val;

            if (val == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The offset moves past the tag, the length and the character bytes, ready for the
            // next entry.
            mnDataIndex += (nStringLength * 2) + 5;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets a <see cref="float"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The float to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref float value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets a <see cref="double"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The double to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref double value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets a <see cref="short"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The short to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref short value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets an <see cref="int"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The int to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref int value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets a <see cref="byte"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The byte to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref byte value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Gets a <see cref="bool"/> from the extensible storage buffer.
        /// </summary>
        /// <param name="value">The bool to read.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getParameter(ref bool value)
        {
            checkBuffer();
            return base.getParameter(ref value);
        }

        /// <summary>
        /// Moves the parameterstream to the start or end of the next block.
        /// </summary>
        /// <param name="bBlockStart">a value to indicate block start or block end.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public override ResultStatus getToBlock([MarshalAs(UnmanagedType.U1)] bool bBlockStart)
        {
            checkBuffer();
            return base.getToBlock(bBlockStart);
        }

        /// <summary>
        /// Ends writing parameters to the extensible storage buffer.
        /// </summary>
        /// <param name="elem">The <see cref="Element"/> to write.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus endSetParametersES(ref Element elem)
        {
            // The final write goes to the last element in the chain, or to elem when nothing was
            // flushed before; elem then holds the first element of the chain.
            Element storageElem = mStorageElemLast;

            bool bUseStorageElem = (storageElem == null);

            if (bUseStorageElem)
            {
                storageElem = elem;
            }

            // Passing false means no further element is chained. createEntity deletes any old
            // follow-on elements left from an earlier, longer write.
            BrxExtensibleStorageManager.instance().createEntity(null, ref storageElem, mBuffer, mnDataIndex, false, ref mStorageElemLast);

            if (bUseStorageElem)
            {
                mStorageElem = storageElem;
            }

            elem = mStorageElem;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Begins reading parameters from the extensible storage buffer.
        /// </summary>
        /// <param name="elem">The <see cref="Element"/>.</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus beginGetParametersES(Element elem)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Only the starting element is stored here. The buffer is loaded lazily by checkBuffer
            // on the first read.
            mStorageElem = elem;
            // Extensible storage data is always read as a block.
            mbBlocksEnabled = true;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets or sets the first storage element.
        /// </summary>
        public Element StorageElem
        {
            get
            {
                return mStorageElem;
            }
            set
            {
                mStorageElem = value;
            }
        }

        /// <summary>
        /// Gets or sets the next storage element.
        /// </summary>
        public Element StorageElemLast
        {
            get
            {
                return mStorageElemLast;
            }
            set
            {
                mStorageElemLast = value;
            }
        }

        /// <summary>
        /// Checks the buffer to perform buffer operations.
        /// </summary>
        private ResultStatus checkBuffer()
        {
            // A null buffer means nothing has been read yet, so the first element in the chain is
            // loaded.
            if (mBuffer == null)
            {
                var elem = mStorageElem;
                if (elem == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                BrxExtensibleStorageManager.instance().getEntity(elem, ref mBuffer, ref mStorageElemLast);

                if (mBuffer == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                mnDataIndex = 0;
                mnBufferLength = mBuffer.Length;
            }
            else if (mnDataIndex >= mnBufferLength)
            {
                Element elem = mStorageElemLast;

                BrxExtensibleStorageManager.instance().getEntity(elem, ref mBuffer, ref mStorageElemLast);

                if (mBuffer == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                mnDataIndex = 0;
                mnBufferLength = mBuffer.Length;
            }

            return ResultStatus.kOk;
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
                    // Dispose base class here
                    base.Dispose(true);
                }
            }
            else
            {
                // Call base class Dispose(false)
                base.Dispose(false);
            }
        }
    }
}
