/*
 * Serializes a sequence of typed values into a flat byte buffer and reads them back in the same
 * order. Each addParameter call records a one-byte StorageType tag and its payload bytes as a
 * pending entry, and grows the running length. When no buffer is set yet, the Buffer getter lays
 * all pending entries out end to end. Reading starts from a buffer given to the constructor or the
 * Buffer setter: each getParameter checks the tag at the cursor, decodes the payload and advances
 * the cursor, so values must be read with the same types and in the same order they were written.
 * String text lives outside the bytes in a shared text field, and block markers let a reader skip
 * forward over nested groups.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Text;
using Jalranix.DrxEnums;
using System.Runtime.InteropServices;
using StorageType = Jalranix.DrxEnums.StorageType;
namespace Jalranix.DrxUtils
{
    /// <summary>
    /// One pending entry: the tag plus up to two payload arrays, which the Buffer getter writes
    /// back to back after the tag; either array may be null.
    /// </summary>
    public class DrxBufferStackData
    {
        public StorageType mType;
        public Byte[] mByteArray1 = null;
        public Byte[] mByteArray2 = null;
    }

    public partial class DrxBufferData : IDisposable
    {
        /// <summary>
        /// Tag bytes compared against the first byte of each entry; Convert.ToByte takes the enum's
        /// numeric value, so each StorageType member used here must fit in a byte.
        /// </summary>
        protected static byte mStorageTypeBool = Convert.ToByte(StorageType.kBool);
        protected static byte mStorageTypeInt32 = Convert.ToByte(StorageType.kInt32);
        protected static byte mStorageTypeDouble = Convert.ToByte(StorageType.kDouble);
        protected static byte mStorageTypeElementId = Convert.ToByte(StorageType.kElementId);
        protected static byte mStorageTypeString = Convert.ToByte(StorageType.kString);
        protected static byte mStorageTypeByteArray = Convert.ToByte(StorageType.kByteArray);
        protected static byte mStorageTypeBlockEnd = Convert.ToByte(StorageType.kBlockEnd);
        protected static byte mStorageTypeBlockStart = Convert.ToByte(StorageType.kBlockStart);
        protected static byte mStorageTypeGuid = Convert.ToByte(StorageType.kGuid);

        /// <summary>
        /// Serialized bytes; once this is non-null, the Buffer getter returns it as is and no
        /// longer rebuilds from mStack.
        /// </summary>
        protected byte[] mBuffer;
        /// <summary>
        /// Total bytes the pending entries need: one tag byte per entry plus the lengths of both
        /// payload arrays.
        /// </summary>
        protected int mnBufferLength;
        /// <summary>
        /// Cursor into mBuffer: the next entry to read, and the next byte to write while the Buffer
        /// getter builds the buffer.
        /// </summary>
        protected int mnDataIndex;
        /// <summary>
        /// Block nesting depth kept by getToBlock: it rises on each block start passed or matched
        /// and falls on each block end.
        /// </summary>
        protected int mnBlockStartCount;
        /// <summary>
        /// Selects the string format: above 101 the end-offset format is read, otherwise the Int16
        /// count format; getToBlock skips with the count format only at exactly 101. Both
        /// constructors set 0.
        /// </summary>
        protected int mnStringCodingVersion;
        /// <summary>
        /// Concatenation of every string added; string entries in the buffer only store where their
        /// text ends in here.
        /// </summary>
        protected string msBufferString;
        /// <summary>
        /// Start in msBufferString of the next string to read in the end-offset format.
        /// </summary>
        protected int mnBufferStringIndex;

        /// <summary>
        /// Entries added so far, in call order; the Buffer getter writes them in this order.
        /// </summary>
        protected readonly List<DrxBufferStackData> mStack = new List<DrxBufferStackData>();
        /// <summary>
        /// Assigning through the Buffer setter stores the array and rewinds the cursor, ready for
        /// reading from offset 0.
        /// </summary>
        public DrxBufferData(Byte[] byteArray)
        {
            Buffer = byteArray;
            mnBufferLength = 0;
            mnDataIndex = 0;
            mnBlockStartCount = 0;
            msBufferString = string.Empty;
            mnBufferStringIndex = 0;
            mnStringCodingVersion = 0;
        }
        /// <summary>
        /// Starts empty for writing: entries collect in mStack until Buffer is read.
        /// </summary>
        public DrxBufferData()
        {
            mBuffer = null;
            mnBufferLength = 0;
            mnDataIndex = 0;
            mnBlockStartCount = 0;
            msBufferString = string.Empty;
            mnBufferStringIndex = 0;
            mnStringCodingVersion = 0;
        }

        /// <summary>
        /// Records one entry and grows mnBufferLength by 1 plus both array lengths. For example, an
        /// Int32 adds 1 + 4 = 5 bytes, and a 3-byte array adds 1 + 4 + 3 = 8. Nothing is written to
        /// mBuffer here.
        /// </summary>
        protected ResultStatus addParameter(StorageType type, Byte[] bytearr, Byte[] bytearr2)
        {
            DrxBufferStackData bufferStackData = new DrxBufferStackData();
            if (bufferStackData == null)
                return ResultStatus.kError;

            bufferStackData.mByteArray1 = bytearr;
            bufferStackData.mByteArray2 = bytearr2;
            bufferStackData.mType = type;
            mStack.Add(bufferStackData);

            int bufferLength = mnBufferLength + 1;
            mnBufferLength = bufferLength;
            if (bytearr != null)
            {
                mnBufferLength = bytearr.Length + bufferLength;
            }
            if (bytearr2 != null)
            {
                mnBufferLength = mnBufferLength + bytearr2.Length;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes three Double entries in x, y, z order, 27 bytes in all; getParameter(ref XYZ)
        /// reads them back in that order.
        /// </summary>
        public ResultStatus addParameter(Autodesk.Revit.DB.XYZ value)
        {
            if (value == null)
                return ResultStatus.kError;
            double x = value.X;
            addParameter(StorageType.kDouble, BitConverter.GetBytes(x), null);
            double y = value.Y;
            addParameter(StorageType.kDouble, BitConverter.GetBytes(y), null);
            double z = value.Z;
            addParameter(StorageType.kDouble, BitConverter.GetBytes(z), null);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Two Double entries, u then v, 18 bytes in all.
        /// </summary>
        public ResultStatus addParameter(Autodesk.Revit.DB.UV value)
        {
            if (value == null)
            {
                return ResultStatus.kError;
            }
            double u = value.U;
            addParameter(StorageType.kDouble, BitConverter.GetBytes(u), null);
            double v = value.V;
            addParameter(StorageType.kDouble, BitConverter.GetBytes(v), null);
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Writes the count as an Int32 entry, then one Int32 entry per item, so n items take 5 *
        /// (n + 1) bytes; an empty list writes only the count.
        /// </summary>
        public ResultStatus addParameter(List<int> value)
        {
            if (value == null)
            {
                return ResultStatus.kError;
            }
            int count = value.Count;
            addParameter(StorageType.kInt32, BitConverter.GetBytes(count), null);
            for (int i = 0; i < value.Count; i++)
            {
                int d = value[i];
                addParameter(StorageType.kInt32, BitConverter.GetBytes(d), null);
            }
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Count first, then one ElementId entry per item through addParameter(Element);
        /// getParameter(ref ElementArray) reads them back the same way.
        /// </summary>
        public ResultStatus addParameter(Autodesk.Revit.DB.ElementArray value)
        {
            if (value == null)
            {
                return ResultStatus.kError;
            }
            int size = value.Size;
            addParameter(StorageType.kInt32, BitConverter.GetBytes(size), null);
            for (int i = 0; i < value.Size; i++)
            {
                addParameter(value[i]);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Each element is stored by its UniqueId, compressed through
        /// DrxUtil.compressUniqueIdToBytes; the reader expects 20 bytes for this payload.
        /// </summary>
        public ResultStatus addParameter(Autodesk.Revit.DB.Element value)
        {
            Byte[] byteArray;
            if (value != null)
            {
                byteArray = DrxUtil.compressUniqueIdToBytes (value.UniqueId);
            }
            else
            {
                // A null element still writes an ElementId entry, built from a fixed id string, so
                // the entries after it keep their positions.
                byteArray = DrxUtil.compressUniqueIdToBytes ("00000000-0000-0000-0000-000000000000-00000000");
            }
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            return addParameter (StorageType.kElementId, byteArray, null);
        }
        /// <summary>
        /// Layout is tag, Int32 length, then the bytes themselves: the length goes in the first
        /// payload array and the data in the second.
        /// </summary>
        public ResultStatus addParameter(Byte[] value)
        {
            if (value == null)
                return ResultStatus.kError;
            Byte[] byteArray = BitConverter.GetBytes(value.Length);
            return addParameter(StorageType.kByteArray, byteArray, value);
        }
        /// <summary>
        /// Writes the 16 bytes from Guid.ToByteArray after the Guid tag.
        /// </summary>
        public ResultStatus addParameter(ref Guid value)
        {
            Byte[] byteArray = value.ToByteArray ();
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            return addParameter (StorageType.kGuid, byteArray, null);
        }

        /// <summary>
        /// The text goes into msBufferString, not the byte buffer. The entry holds the Int32 length
        /// of msBufferString after appending, which is where this string ends. For example, adding
        /// "ab" then "cde" stores 2 and 5.
        /// </summary>
        public ResultStatus addParameter(String value)
        {
            if (value == null)
            {
                return ResultStatus.kError;
            }
            string strA = msBufferString + value;
            msBufferString = strA;
            byte[] bytes = BitConverter.GetBytes(strA.Length);
            return addParameter(StorageType.kString, bytes, null);
        }
        public ResultStatus addParameter(double value)
        {
            return addParameter(StorageType.kDouble, BitConverter.GetBytes(value), null);
        }
        public ResultStatus addParameter(int value)
        {
            return addParameter(StorageType.kInt32, BitConverter.GetBytes(value), null);
        }
        /// <summary>
        /// BitConverter.GetBytes(bool) gives one byte, so the entry is 2 bytes.
        /// </summary>
        public ResultStatus addParameter([MarshalAs(UnmanagedType.U1)] bool value)
        {
            return addParameter(StorageType.kBool, BitConverter.GetBytes(value), null);
        }

        /// <summary>
        /// Block markers are a bare tag with no payload, one byte each; getBlockEnd finds the
        /// matching end by counting these start and end markers.
        /// </summary>
        public ResultStatus addBlockStart()
        {
            return addParameter(StorageType.kBlockStart, null, null);
        }
        public ResultStatus addBlockEnd()
        {
            return addParameter(StorageType.kBlockEnd, null, null);
        }

        /// <summary>
        /// Reads three Doubles in order. The status returned is that of the z read, and a failed x
        /// or y read leaves that coordinate at 0.
        /// </summary>
        public ResultStatus getParameter(ref XYZ value)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            getParameter(ref x);
            getParameter(ref y);

            ResultStatus status = getParameter(ref z);
            XYZ point = new XYZ(x, y, z);
            value = point;
            if (point == null)
            {
                return ResultStatus.kError;
            }
            return status;
        }
        /// <summary>
        /// Works like the XYZ read, with u then v; the status comes from the v read.
        /// </summary>
        public ResultStatus getParameter(ref UV value)
        {
            double u = 0;
            double v = 0;

            getParameter(ref u);
            ResultStatus status = getParameter(ref v);
            UV point = new UV(u, v);
            value = point;
            if (point == null)
            {
                return ResultStatus.kError;
            }
            return status;
        }
        /// <summary>
        /// Reads the Int32 count, then clears the list and reads that many Int32 entries. A failed
        /// item read leaves item at its previous value, which is still added. The status returned
        /// is that of the last item read, or of the count read when the count is 0.
        /// </summary>
        public ResultStatus getParameter(List<int> value)
        {
            if (value == null)
            {
                return ResultStatus.kError;
            }
            int item = 0;
            int count = 0;
            ResultStatus status = getParameter(ref count);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            value.Clear();
            for (int i = 0; i < count; i++)
            {
                status = getParameter(ref item);

                value.Add(item);
            }
            return status;
        }
        /// <summary>
        /// Null items are skipped rather than appended, so the array can end up shorter than the
        /// stored count. Any null item makes the result Failed while the loop still consumes every
        /// entry.
        /// </summary>
        /// <summary>
        /// Reads an element written by addParameter(Element): the ElementId tag and the 20 bytes of
        /// the compressed unique id, looked up in the current document.
        /// </summary>
        public ResultStatus getParameter(ref Element value)
        {
            // value is cleared first, so every failure path leaves it null.
            value = null;
            if (mBuffer == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            // 21 bytes: the tag plus the 20-byte compressed id.
            if (ptr + 21 > mBuffer.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            if (mBuffer[ptr] != mStorageTypeElementId)
            {
                return ResultStatus.kInvalidData;
            }
            Byte[] bytes = new Byte[20];
            Array.Copy(mBuffer, ptr + 1, bytes, 0, 20);
            // The cursor moves past the entry before the document lookup, so kNullReference and
            // kNotFound results still consume it.
            mnDataIndex = ptr + 21;
            // The lookup uses the document of the current DrxContext; with no context or no
            // document the result is kNullReference.
            Autodesk.Revit.DB.Document document = DrxContext.currentContext() != null ? DrxContext.currentContext().document() : null;
            if (document == null)
            {
                return ResultStatus.kNullReference;
            }
            value = document.GetElement(DrxUtil.decompressUniqueIdFromBytes(bytes));
            return (value != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// Requires an array from the caller, which is cleared only after the Int32 count reads
        /// successfully, so a bad count leaves its contents untouched.
        /// </summary>
        public ResultStatus getParameter(ref ElementArray value)
        {
            if (value == null)
            {
                return ResultStatus.kError;
            }
            ResultStatus result = ResultStatus.kOk;
            Element item = null;
            int count = 0;
            ResultStatus status = getParameter(ref count);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            value.Clear();
            for (int i = 0; i < count; i++)
            {
                // getParameter(ref Element) sets item to null first, so a failed read leaves it
                // null rather than holding the previous element; that null is what marks the
                // failure.
                getParameter(ref item);
                if (item != null)
                {
                    value.Append(item);
                }
                else
                {
                    result = ResultStatus.kFail;
                }
            }
            return result;
        }

        /// <summary>
        /// Entry layout is tag, Int32 byte count, then that many bytes, 5 + count in all; both the
        /// header and the whole payload are bounds-checked before any copy.
        /// </summary>
        public ResultStatus getParameter(Byte[] value)
        {
            Byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            if (ptr + 5 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            if (byteArray[ptr] != mStorageTypeByteArray)
            {
                return ResultStatus.kInvalidData;
            }
            int byteCount = BitConverter.ToInt32(mBuffer, mnDataIndex + 1);
            if (mnDataIndex + byteCount + 5 > mBuffer.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            Array.Resize<Byte>(ref value, byteCount);
            if (value == null)
            {
                return ResultStatus.kError;
            }
            Array.Copy(mBuffer, mnDataIndex + 5, value, 0, byteCount);
            // For example, a 3-byte payload moves the cursor 8 bytes.
            mnDataIndex = mnDataIndex + byteCount + 5;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Versions above 101 use the length-index format through getParameterStringByEndOffset. Otherwise
        /// the entry is read as an Int16 character count followed by UTF-16 bytes. For example, 3
        /// chars take 1+2+6=9 bytes.
        /// </summary>
        public ResultStatus getParameter(ref String value)
        {
            if (mnStringCodingVersion > 101)
            {
                return getParameterStringByEndOffset(ref value);
            }
            Byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            if (ptr + 3 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            // This local shadows the field of the same name, so reading a string never changes
            // Length.
            int mnBufferLength;
            if (byteArray[ptr] != mStorageTypeString)
            {
                return ResultStatus.kInvalidData;
            }
            // The count is in characters; UTF-16 uses 2 bytes for each, hence the doubling.
            short charCount = BitConverter.ToInt16(mBuffer, mnDataIndex + 1);
            byteArray = mBuffer;
            mnBufferLength = charCount * 2;
            ptr = mnDataIndex;
            if (mnBufferLength + ptr + 3 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            String text = Encoding.Unicode.GetString(byteArray, ptr + 3, mnBufferLength);
            value = text;
            if (text == null)
            {
                return ResultStatus.kError;
            }
            mnDataIndex = mnDataIndex + mnBufferLength + 3;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// The entry is the tag plus an 8-byte Double, 9 bytes. On any failure the cursor stays
        /// where it was.
        /// </summary>
        public ResultStatus getParameter(ref double value)
        {
            byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            if (ptr + 9 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            if (byteArray[ptr] != mStorageTypeDouble)
            {
                return ResultStatus.kInvalidData;
            }
            value = BitConverter.ToDouble(mBuffer, mnDataIndex + 1);
            mnDataIndex = mnDataIndex + 9;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// The entry is the tag plus a 4-byte Int32, 5 bytes; a failed read leaves the cursor
        /// unchanged.
        /// </summary>
        public ResultStatus getParameter(ref int value)
        {
            Byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            if (ptr + 5 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            if (byteArray[ptr] != mStorageTypeInt32)
            {
                return ResultStatus.kInvalidData;
            }
            value = BitConverter.ToInt32(mBuffer, mnDataIndex + 1);
            mnDataIndex = mnDataIndex + 5;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// The entry is the tag plus 1 byte, 2 bytes; BitConverter.ToBoolean treats any nonzero
        /// byte as true.
        /// </summary>
        public ResultStatus getParameter(ref bool value)
        {
            byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            if (ptr + 2 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            if (byteArray[ptr] != mStorageTypeBool)
            {
                return ResultStatus.kInvalidData;
            }
            value = BitConverter.ToBoolean(mBuffer, mnDataIndex + 1);
            mnDataIndex = mnDataIndex + 2;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// The entry is the tag plus an Int32 end offset, 5 bytes, and the text is the part of
        /// msBufferString from mnBufferStringIndex up to that offset. Each read continues where the
        /// previous one stopped, so strings must be read in the order they were added. Continuing
        /// the "ab", "cde" example, offsets 2 and 5 yield Substring(0, 2) and Substring(2, 3).
        /// </summary>
        private ResultStatus getParameterStringByEndOffset(ref String value)
        {
            int num;
            Byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return ResultStatus.kError;
            }
            int ptr = mnDataIndex;
            if (ptr + 5 > byteArray.Length)
            {
                return ResultStatus.kOutOfRange;
            }
            String text;
            if (byteArray[ptr] != mStorageTypeString)
            {
                return ResultStatus.kInvalidData;
            }
            int stringEnd = BitConverter.ToInt32(mBuffer, mnDataIndex + 1);
            if (msBufferString == null)
            {
                return ResultStatus.kError;
            }
            // An offset past the end of the stored text is rejected; an offset below
            // mnBufferStringIndex gives Substring a negative length, which throws.
            if (msBufferString.Length < stringEnd)
            {
                return ResultStatus.kInvalidData;
            }
            num = mnBufferStringIndex;
            text = msBufferString.Substring(num, stringEnd - num);
            value = text;
            if (text == null)
            {
                return ResultStatus.kError;
            }
            mnDataIndex = mnDataIndex + 5;
            mnBufferStringIndex = stringEnd;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Moves to just past the block start at the cursor and raises the nesting depth; returns
        /// kInvalidData if the cursor is not on a block start.
        /// </summary>
        public ResultStatus getBlockStart()
        {
            return getToBlock(true);
        }
        /// <summary>
        /// Skips forward past the end marker that closes the current block, passing over any nested
        /// blocks.
        /// </summary>
        public ResultStatus getBlockEnd()
        {
            return getToBlock(false);
        }

        /// <summary>
        /// The getter builds mBuffer from mStack only when it is read with no buffer set, so every
        /// addParameter call must come first; later adds are not included. An empty stack with no
        /// buffer gives null.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                DrxBufferStackData bufferStackDatum;
                if (mBuffer != null)
                {
                    return mBuffer;
                }
                if (mStack.Count == 0)
                {
                    return null;
                }
                // Array.Resize on a null array allocates a new array of mnBufferLength bytes.
                Array.Resize<Byte>(ref mBuffer, mnBufferLength);
                if (mBuffer == null)
                {
                    return null;
                }
                // The cursor serves as the write position here and is left at the end of the
                // written data.
                mnDataIndex = 0;
                foreach (DrxBufferStackData stackData in mStack)
                {
                    bufferStackDatum = stackData;
                    if (bufferStackDatum == null)
                        continue;
                    // Each entry is laid out as tag, first array, second array, with nothing
                    // between them.
                    mBuffer[mnDataIndex] = System.Convert.ToByte(bufferStackDatum.mType);
                    int num = mnDataIndex + 1;
                    mnDataIndex = num;
                    Byte[] mByteArray1 = bufferStackDatum.mByteArray1;
                    if (mByteArray1 != null)
                    {
                        Array.Copy(mByteArray1, 0, mBuffer, num, mByteArray1.Length);
                        mnDataIndex = bufferStackDatum.mByteArray1.Length + mnDataIndex;
                    }
                    Byte[] mByteArray2 = bufferStackDatum.mByteArray2;
                    if (mByteArray2 != null)
                    {
                        Array.Copy(mByteArray2, 0, mBuffer, mnDataIndex, mByteArray2.Length);
                        mnDataIndex = bufferStackDatum.mByteArray2.Length + mnDataIndex;
                    }
                }
                return mBuffer;
            }
            // The setter replaces the data, sets Length to its size (0 for null) and rewinds the
            // cursor, so reading starts from the first entry.
            set
            {
                mBuffer = value;
                if (value == null)
                {
                    mnBufferLength = 0;
                }
                else
                {
                    mnBufferLength = value.Length;
                }
                mnDataIndex = 0;
            }
        }

        /// <summary>
        /// Current cursor position in bytes.
        /// </summary>
        public int DataIndex
        {
            get
            {
                return mnDataIndex;
            }

        }
        /// <summary>
        /// Bytes the added entries need, or the size of the array passed to the Buffer setter.
        /// </summary>
        public int Length
        {
            get
            {
                return mnBufferLength;
            }
        }

        /// <summary>
        /// Scans from the cursor, entry by entry, to the next tag of the requested kind, skipping
        /// other entries by their encoded sizes. For a block start the cursor must already be on
        /// one, so the match is immediate. For a block end, nested starts raise mnBlockStartCount
        /// and each end lowers it, and the scan stops at the end that brings the depth below its
        /// starting value. For example, from depth 1 the sequence start, end, end stops at the
        /// second end with depth 0. If nothing matches, the result is kInvalidData with the cursor
        /// at or past the buffer end.
        /// </summary>
        protected ResultStatus getToBlock([MarshalAs(UnmanagedType.U1)] bool bBlockStart)
        {
            int num = 0;
            ResultStatus result = ResultStatus.kInvalidData;
            byte blockType = 0;
            if (bBlockStart)
            {
                blockType = DrxBufferData.mStorageTypeBlockStart;
            }
            else
            {
                blockType = DrxBufferData.mStorageTypeBlockEnd;
            }
            // The depth on entry, compared against the running depth to find the matching block
            // end.
            int blockStartCount = this.mnBlockStartCount;
            Byte[] byteArray = mBuffer;
            if (byteArray == null)
            {
                return  ResultStatus.kError;
            }
            if (bBlockStart && byteArray[mnDataIndex] != blockType)
            {
                return ResultStatus.kInvalidData;
            }
            int ptr = mnDataIndex;
            while (ptr < mBuffer.Length)
            {
                byteArray = mBuffer;
                if (ptr + 1 > byteArray.Length)
                {
                    return ResultStatus.kOutOfRange;
                }
                if (byteArray[ptr] == blockType)
                {
                    // The cursor moves to just past the marker.
                    mnDataIndex = ptr + 1;
                    if (!bBlockStart)
                    {
                        int mnBlockStartCount1 = this.mnBlockStartCount - 1;
                        this.mnBlockStartCount = mnBlockStartCount1;
                        if (blockStartCount >= mnBlockStartCount1 + 1)
                        {
                            result = ResultStatus.kOk;
                            break;
                        }
                    }
                    else
                    {
                        this.mnBlockStartCount = this.mnBlockStartCount + 1;
                        result = ResultStatus.kOk;
                        break;
                    }
                }
                else if (byteArray[ptr] == mStorageTypeBool)
                {
                    // These fixed skips match the entry sizes the readers use: bool 2, Int32 5,
                    // Double 9, ElementId 21.
                    mnDataIndex = mnDataIndex + 2;
                }
                else if (mBuffer[ptr] == mStorageTypeInt32)
                {
                    mnDataIndex = mnDataIndex + 5;
                }
                else if (mBuffer[ptr] == mStorageTypeDouble)
                {
                    mnDataIndex = mnDataIndex + 9;
                }
                else if (mBuffer[ptr] == mStorageTypeElementId)
                {
                    mnDataIndex = mnDataIndex + 21;
                }
                else if (mBuffer[ptr] == mStorageTypeString)
                {
                    byteArray = mBuffer;
                    if (ptr + 3 > byteArray.Length)
                    {
                        result = ResultStatus.kOutOfRange;
                        break;
                    }
                    else
                    {
                        // At version 101 the string's bytes are inline after an Int16 count, so
                        // the skip is 3 + 2 per character. Any other version uses the 5-byte
                        // end-offset entry, whose text lives in msBufferString.
                        if (mnStringCodingVersion == 101)
                        {
                            short charCount = BitConverter.ToInt16(byteArray, ptr + 1);
                            num = mnDataIndex + charCount * 2 + 3;
                            if (num > mBuffer.Length)
                            {
                                result = ResultStatus.kOutOfRange;
                                break;
                            }
                            else
                            {
                                mnDataIndex = num;
                            }
                        }
                        else
                        {
                            mnDataIndex = ptr + 5;
                        }
                    }
                }
                else if (mBuffer[ptr] != mStorageTypeByteArray)
                {
                    byteArray = mBuffer;
                    if (byteArray[ptr] == mStorageTypeBlockEnd)
                    {
                        // Markers of the other kind still count toward the nesting depth while
                        // being skipped.
                        mnDataIndex = mnDataIndex + 1;
                        mnBlockStartCount = mnBlockStartCount - 1;
                    }
                    else
                    {
                        byteArray = mBuffer;
                        if (byteArray[ptr] == mStorageTypeBlockStart)
                        {
                            mnDataIndex = mnDataIndex + 1;
                            mnBlockStartCount = mnBlockStartCount + 1;
                        }
                        else
                        {
                            int bufferLength = mBuffer.Length;
                            if (mnDataIndex + bufferLength > bufferLength)
                            {
                                result = ResultStatus.kOutOfRange;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Byte arrays are skipped by their Int32 length: 5 + count bytes.
                    byteArray = mBuffer;
                    if (ptr + 5 > byteArray.Length)
                    {
                        result = ResultStatus.kOutOfRange;
                        break;
                    }
                    else
                    {
                        int byteCount = BitConverter.ToInt32(byteArray, ptr + 1);
                        num = mnDataIndex + byteCount + 5;
                        if (num > mBuffer.Length)
                        {
                            result = ResultStatus.kOutOfRange;
                            break;
                        }
                        else
                        {
                            mnDataIndex = num;
                        }
                    }
                }
                // Each branch advances mnDataIndex, and the next entry starts there.
                ptr = mnDataIndex;
            }

            return result;
        }
        /// <summary>
        /// Releases nothing here; derived classes can override it to add cleanup.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        /// <summary>
        /// Calls Dispose(true) and tells the GC that no finalizer needs to run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
