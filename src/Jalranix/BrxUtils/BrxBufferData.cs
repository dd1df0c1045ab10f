using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using StorageType = Jalranix.BrxEnums.StorageType;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Byte buffer of typed entries: each entry is a one-byte StorageType tag followed by its
    /// value (strings and byte arrays with a 4-byte length first). Entries are written at
    /// mnDataIndex and read back in the same order; blocks (start and end tags) let a reader skip
    /// what a later version added. The buffer travels as a base-64 string.
    /// </summary>
    public partial class BrxBufferData : IDisposable
    {
        /// <summary>
        /// Tags are cached as bytes to compare against buffer bytes; each must equal the (byte)type
        /// that addParameter writes for the same kind.
        /// </summary>
        protected static byte mStorageTypeBool = (byte)StorageType.kBool;
        protected static byte mStorageTypeInt32 = (byte)StorageType.kInt32;
        protected static byte mStorageTypeDouble = (byte)StorageType.kDouble;
        protected static byte mStorageTypeElementId = (byte)StorageType.kElementId;
        protected static byte mStorageTypeString = (byte)StorageType.kString;
        protected static byte mStorageTypeByteArray = (byte)StorageType.kByteArray;
        protected static byte mStorageTypeBlockStart = (byte)StorageType.kBlockStart;
        protected static byte mStorageTypeBlockEnd = (byte)StorageType.kBlockEnd;
        protected static byte mStorageTypeGuid = (byte)StorageType.kGuid;
        protected static byte mStorageTypeInt8 = (byte)StorageType.kInt8;
        protected static byte mStorageTypeFloat = (byte)StorageType.kFloat;
        protected static byte mStorageTypeInt16 = (byte)StorageType.kInt16;
        protected static byte mStorageTypeInt64 = (byte)StorageType.kInt64;

        /// <summary>The bytes; its length can exceed the data held (mnBufferLength).</summary>
        protected byte[] mBuffer;

        /// <summary>Number of valid bytes in mBuffer.</summary>
        protected int mnBufferLength;

        /// <summary>Index of the next byte to write or read.</summary>
        protected int mnDataIndex;

        public BrxBufferData()
        {
            mBuffer = null;
            mnBufferLength = 0;
            mnDataIndex = 0;
        }

        #region writing

        /// <summary>
        /// Writes one entry: the tag, then bytearr, then bytearr2.
        /// </summary>
        public virtual ResultStatus addParameter(StorageType type, byte[] bytearr, byte[] bytearr2)
        {
            // Tag byte plus both parts. Example: the string "ab" takes 1 + 4 (length) + 4 (two
            // UTF-16 chars) = 9 bytes.
            int nSize = 1 + (bytearr != null ? bytearr.Length : 0) + (bytearr2 != null ? bytearr2.Length : 0);
            int nNeeded = mnDataIndex + nSize;
            if (mBuffer == null || mBuffer.Length < nNeeded)
            {
                // Starts at 256 bytes and at least doubles after that. Example: length 256, index
                // 250, 9 bytes needed gives 512.
                Array.Resize(ref mBuffer, Math.Max(nNeeded, (mBuffer == null ? 256 : mBuffer.Length * 2)));
            }

            // Writing happens at mnDataIndex, so writing after a decode or a read overwrites from
            // that point instead of appending.
            mBuffer[mnDataIndex++] = (byte)type;
            if (bytearr != null)
            {
                Array.Copy(bytearr, 0, mBuffer, mnDataIndex, bytearr.Length);
                mnDataIndex += bytearr.Length;
            }
            if (bytearr2 != null)
            {
                Array.Copy(bytearr2, 0, mBuffer, mnDataIndex, bytearr2.Length);
                mnDataIndex += bytearr2.Length;
            }
            // mnBufferLength keeps the highest index ever written; overwriting earlier entries
            // never shortens it.
            if (mnDataIndex > mnBufferLength)
            {
                mnBufferLength = mnDataIndex;
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus addParameter([MarshalAs(UnmanagedType.U1)] bool value)
        {
            return addParameter(StorageType.kBool, new byte[] { (byte)(value ? 1 : 0) }, null);
        }

        public virtual ResultStatus addParameter(byte value)
        {
            return addParameter(StorageType.kInt8, new byte[] { value }, null);
        }

        public virtual ResultStatus addParameter(short value)
        {
            // BitConverter uses the machine's byte order, and the reader decodes with BitConverter
            // as well, so writer and reader must share it.
            return addParameter(StorageType.kInt16, BitConverter.GetBytes(value), null);
        }

        public virtual ResultStatus addParameter(int value)
        {
            return addParameter(StorageType.kInt32, BitConverter.GetBytes(value), null);
        }

        public virtual ResultStatus addParameter(long value)
        {
            return addParameter(StorageType.kInt64, BitConverter.GetBytes(value), null);
        }

        public virtual ResultStatus addParameter(float value)
        {
            return addParameter(StorageType.kFloat, BitConverter.GetBytes(value), null);
        }

        public virtual ResultStatus addParameter(double value)
        {
            return addParameter(StorageType.kDouble, BitConverter.GetBytes(value), null);
        }

        public virtual ResultStatus addParameter(string value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The length prefix counts UTF-16 code units, not bytes; the payload is twice that.
            // Example: "abc" stores 3, then 6 bytes.
            return addParameter(StorageType.kString, BitConverter.GetBytes(value.Length), Encoding.Unicode.GetBytes(value));
        }

        public virtual ResultStatus addParameter(Guid value)
        {
            return addParameter(StorageType.kGuid, value.ToByteArray(), null);
        }

        public virtual ResultStatus addParameter(byte[] value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return addParameter(StorageType.kByteArray, BitConverter.GetBytes(value.Length), value);
        }

        /// <summary>
        /// An element is stored by its id; null stores the invalid id.
        /// </summary>
        public virtual ResultStatus addParameter(Element value)
        {
            // Ids are stored as their 32-bit IntegerValue.
            int id = (value != null) ? value.Id.IntegerValue : ElementId.InvalidElementId.IntegerValue;
            return addParameter(StorageType.kElementId, BitConverter.GetBytes(id), null);
        }

        public virtual ResultStatus addParameter(ElementId value)
        {
            int id = (value != null) ? value.IntegerValue : ElementId.InvalidElementId.IntegerValue;
            return addParameter(StorageType.kElementId, BitConverter.GetBytes(id), null);
        }

        /// <summary>
        /// The count, then each element's id.
        /// </summary>
        public virtual ResultStatus addParameter(ElementArray value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The count comes first so the reader knows how many ids follow. A null element still
            // writes the invalid id, so the count stays exact.
            addParameter(value.Size);
            foreach (Element element in value)
            {
                addParameter(element);
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus addParameter(XYZ value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // X, Y, Z as three double entries, the order getParameter(ref XYZ) reads them back.
            addParameter(value.X);
            addParameter(value.Y);
            return addParameter(value.Z);
        }

        /// <summary>
        /// The count, then each value.
        /// </summary>
        public virtual ResultStatus addParameter(List<int> value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            addParameter(value.Count);
            foreach (int i in value)
            {
                addParameter(i);
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus addParameter(List<double> value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            addParameter(value.Count);
            foreach (double d in value)
            {
                addParameter(d);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Block tags carry no value bytes.
        /// </summary>
        public virtual ResultStatus addBlockStart()
        {
            return addParameter(StorageType.kBlockStart, null, null);
        }

        public virtual ResultStatus addBlockEnd()
        {
            return addParameter(StorageType.kBlockEnd, null, null);
        }

        #endregion

        #region reading

        /// <summary>
        /// Checks that the next entry has the tag and nSize value bytes; returns the index of its
        /// first value byte, or -1.
        /// </summary>
        protected int checkEntry(byte tag, int nSize, ref ResultStatus status)
        {
            if (mBuffer == null)
            {
                status = ResultStatus.kInvalidInput;
                return -1;
            }
            // The tag byte plus nSize value bytes must lie within the valid bytes. Example: at
            // index 10 an int needs 10 + 1 + 4 = 15 ≤ mnBufferLength. On any failure mnDataIndex
            // is left unchanged, so the caller can try another type.
            if (mnDataIndex + 1 + nSize > mnBufferLength)
            {
                status = ResultStatus.kOutOfRange;
                return -1;
            }
            if (mBuffer[mnDataIndex] != tag)
            {
                status = ResultStatus.kNotCompatible;
                return -1;
            }
            status = ResultStatus.kOk;
            int index = mnDataIndex + 1;
            // Only the tag and the fixed part are consumed here; callers advance past variable
            // payloads themselves.
            mnDataIndex += 1 + nSize;
            return index;
        }

        public virtual ResultStatus getParameter(ref bool value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeBool, 1, ref status);
            if (i >= 0) value = mBuffer[i] != 0;
            return status;
        }

        public virtual ResultStatus getParameter(ref byte value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeInt8, 1, ref status);
            if (i >= 0) value = mBuffer[i];
            return status;
        }

        public virtual ResultStatus getParameter(ref short value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeInt16, 2, ref status);
            if (i >= 0) value = BitConverter.ToInt16(mBuffer, i);
            return status;
        }

        public virtual ResultStatus getParameter(ref int value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeInt32, 4, ref status);
            if (i >= 0) value = BitConverter.ToInt32(mBuffer, i);
            return status;
        }

        public virtual ResultStatus getParameter(ref long value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeInt64, 8, ref status);
            if (i >= 0) value = BitConverter.ToInt64(mBuffer, i);
            return status;
        }

        public virtual ResultStatus getParameter(ref float value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeFloat, 4, ref status);
            if (i >= 0) value = BitConverter.ToSingle(mBuffer, i);
            return status;
        }

        public virtual ResultStatus getParameter(ref double value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeDouble, 8, ref status);
            if (i >= 0) value = BitConverter.ToDouble(mBuffer, i);
            return status;
        }

        public virtual ResultStatus getParameter(ref Guid value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeGuid, 16, ref status);
            if (i >= 0)
            {
                byte[] bytes = new byte[16];
                Array.Copy(mBuffer, i, bytes, 0, 16);
                value = new Guid(bytes);
            }
            return status;
        }

        public virtual ResultStatus getParameter(ref string value)
        {
            ResultStatus status = ResultStatus.kOk;
            // nStart lets a bad length rewind to the tag, so the whole entry stays unread.
            int nStart = mnDataIndex;
            int i = checkEntry(mStorageTypeString, 4, ref status);
            if (i < 0) return status;
            int nLength = BitConverter.ToInt32(mBuffer, i);
            // The stored length is in characters, so the payload needs nLength * 2 bytes.
            if (nLength < 0 || mnDataIndex + nLength * 2 > mnBufferLength)
            {
                mnDataIndex = nStart;
                return ResultStatus.kOutOfRange;
            }
            value = Encoding.Unicode.GetString(mBuffer, mnDataIndex, nLength * 2);
            mnDataIndex += nLength * 2;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads a byte-array entry into value; value must have the stored length.
        /// </summary>
        public virtual ResultStatus getParameter(byte[] value)
        {
            ResultStatus status = ResultStatus.kOk;
            int nStart = mnDataIndex;
            int i = checkEntry(mStorageTypeByteArray, 4, ref status);
            if (i < 0) return status;
            int nLength = BitConverter.ToInt32(mBuffer, i);
            // A size mismatch rewinds to the tag and leaves value untouched.
            if (value == null || value.Length != nLength || mnDataIndex + nLength > mnBufferLength)
            {
                mnDataIndex = nStart;
                return ResultStatus.kInvalidInput;
            }
            Array.Copy(mBuffer, mnDataIndex, value, 0, nLength);
            mnDataIndex += nLength;
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(ref byte[] value)
        {
            ResultStatus status = ResultStatus.kOk;
            int nStart = mnDataIndex;
            int i = checkEntry(mStorageTypeByteArray, 4, ref status);
            if (i < 0) return status;
            int nLength = BitConverter.ToInt32(mBuffer, i);
            if (nLength < 0 || mnDataIndex + nLength > mnBufferLength)
            {
                mnDataIndex = nStart;
                return ResultStatus.kOutOfRange;
            }
            // A fresh array of the stored length; a zero length gives an empty array.
            value = new byte[nLength];
            Array.Copy(mBuffer, mnDataIndex, value, 0, nLength);
            mnDataIndex += nLength;
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(ref ElementId value)
        {
            ResultStatus status = ResultStatus.kOk;
            int i = checkEntry(mStorageTypeElementId, 4, ref status);
            if (i >= 0) value = new ElementId(BitConverter.ToInt32(mBuffer, i));
            return status;
        }

        /// <summary>
        /// The element is looked up by its stored id in the active document; an id that no
        /// element has gives null.
        /// </summary>
        public virtual ResultStatus getParameter(ref Element value)
        {
            ElementId id = null;
            ResultStatus status = getParameter(ref id);
            // If the id read fails, value is left as it was.
            if (status != ResultStatus.kOk) return status;
            BrxContext context = BrxContext.currentContext();
            Document doc = (context != null) ? context.document() : null;
            // Without a current context or document, value becomes null while the status is still
            // kOk.
            value = (doc != null && id.IntegerValue != ElementId.InvalidElementId.IntegerValue) ? doc.GetElement(id) : null;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the stored elements that still stand in the document to value.
        /// </summary>
        public virtual ResultStatus getParameter(ref ElementArray value)
        {
            int count = 0;
            ResultStatus status = getParameter(ref count);
            if (status != ResultStatus.kOk) return status;
            // An existing array is kept and appended to. If a read fails partway, the elements
            // appended so far stay in it.
            if (value == null) value = new ElementArray();
            for (int n = 0; n < count; n++)
            {
                Element element = null;
                status = getParameter(ref element);
                if (status != ResultStatus.kOk) return status;
                if (element != null) value.Append(element);
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(ref XYZ value)
        {
            // On failure value is untouched, but the coordinates already read stay consumed.
            // Example: if y fails, x has already advanced the index.
            double x = 0, y = 0, z = 0;
            ResultStatus status = getParameter(ref x);
            if (status == ResultStatus.kOk) status = getParameter(ref y);
            if (status == ResultStatus.kOk) status = getParameter(ref z);
            if (status == ResultStatus.kOk) value = new XYZ(x, y, z);
            return status;
        }

        public virtual ResultStatus getParameter(List<int> value)
        {
            int count = 0;
            if (value == null) return ResultStatus.kInvalidInput;
            ResultStatus status = getParameter(ref count);
            if (status != ResultStatus.kOk) return status;
            // The list is cleared only after the count reads correctly. A later failure leaves it
            // partly filled.
            value.Clear();
            for (int n = 0; n < count; n++)
            {
                int v = 0;
                status = getParameter(ref v);
                if (status != ResultStatus.kOk) return status;
                value.Add(v);
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(List<double> value)
        {
            int count = 0;
            if (value == null) return ResultStatus.kInvalidInput;
            ResultStatus status = getParameter(ref count);
            if (status != ResultStatus.kOk) return status;
            value.Clear();
            for (int n = 0; n < count; n++)
            {
                double v = 0;
                status = getParameter(ref v);
                if (status != ResultStatus.kOk) return status;
                value.Add(v);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// kNotFound, reading nothing, when the next entry is no block start.
        /// </summary>
        public virtual ResultStatus getBlockStart()
        {
            return getToBlock(true);
        }

        /// <summary>
        /// Skips what is left of the current block, nested blocks included, and reads its end.
        /// </summary>
        public virtual ResultStatus getBlockEnd()
        {
            return getToBlock(false);
        }

        /// <summary>
        /// Block start: reads it when it is the next entry, else kNotFound. Block end: skips
        /// entries (and nested blocks) up to the end of the current block and reads it.
        /// </summary>
        public virtual ResultStatus getToBlock([MarshalAs(UnmanagedType.U1)] bool bBlockStart)
        {
            // At or past the end of valid data, nothing remains to find.
            if (mBuffer == null || mnDataIndex >= mnBufferLength)
            {
                return ResultStatus.kNotFound;
            }
            if (bBlockStart)
            {
                if (mBuffer[mnDataIndex] != mStorageTypeBlockStart)
                {
                    return ResultStatus.kNotFound;
                }
                mnDataIndex++;
                return ResultStatus.kOk;
            }

            // depth counts nested block starts; only an end at depth 0 closes the current block.
            // Example: Int32, Start, Bool, End, End skips the int and the nested block and stops
            // after the second End.
            int depth = 0;
            int index = mnDataIndex;
            while (index < mnBufferLength)
            {
                byte tag = mBuffer[index++];
                if (tag == mStorageTypeBlockEnd)
                {
                    if (depth == 0)
                    {
                        mnDataIndex = index;
                        return ResultStatus.kOk;
                    }
                    depth--;
                    continue;
                }
                if (tag == mStorageTypeBlockStart)
                {
                    depth++;
                    continue;
                }
                // index is a local copy, so kInvalidData for an unknown tag, or kNotFound at the
                // end, leaves mnDataIndex where it was.
                int size = entrySize(tag, index);
                if (size < 0)
                {
                    return ResultStatus.kInvalidData;
                }
                index += size;
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Number of value bytes of an entry with the tag whose value starts at index; -1 for an
        /// unknown tag.
        /// </summary>
        protected int entrySize(byte tag, int index)
        {
            switch ((StorageType)tag)
            {
                case StorageType.kBool:
                case StorageType.kInt8:
                    return 1;
                case StorageType.kInt16:
                    return 2;
                case StorageType.kInt32:
                case StorageType.kFloat:
                case StorageType.kElementId:
                    return 4;
                case StorageType.kDouble:
                case StorageType.kInt64:
                    return 8;
                case StorageType.kGuid:
                    return 16;
                case StorageType.kString:
                    // The length prefix plus two bytes per character. Example: a stored length of
                    // 3 gives 4 + 6 = 10.
                    return (index + 4 <= mnBufferLength) ? 4 + BitConverter.ToInt32(mBuffer, index) * 2 : -1;
                case StorageType.kByteArray:
                    return (index + 4 <= mnBufferLength) ? 4 + BitConverter.ToInt32(mBuffer, index) : -1;
            }
            return -1;
        }

        #endregion

        #region string form

        /// <summary>
        /// The written bytes as a base-64 string.
        /// </summary>
        public virtual string encodeBufferToString()
        {
            // Nothing written gives an empty string.
            if (mBuffer == null || mnBufferLength == 0)
            {
                return string.Empty;
            }
            return Convert.ToBase64String(mBuffer, 0, mnBufferLength);
        }

        /// <summary>
        /// Takes the bytes from a base-64 string and starts reading at the first of them.
        /// </summary>
        public virtual ResultStatus decodeBufferFromString(string value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            try
            {
                // On a FormatException the old buffer, length and index stay as they were.
                mBuffer = Convert.FromBase64String(value);
            }
            catch (FormatException)
            {
                return ResultStatus.kInvalidData;
            }
            // The whole decoded array counts as valid data. Reading, and any writing, restart at
            // the first byte.
            mnBufferLength = mBuffer.Length;
            mnDataIndex = 0;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Empties the buffer for a new write or read.
        /// </summary>
        public virtual void reset()
        {
            mBuffer = null;
            mnBufferLength = 0;
            mnDataIndex = 0;
        }

        #endregion

        public int DataIndex
        {
            get { return mnDataIndex; }
        }

        public int Length
        {
            get { return mnBufferLength; }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // After disposal, reads return a failure status rather than throwing.
                mBuffer = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
