/*
 * Serializes typed values into a flat byte buffer and reads them back in the same order. Each add
 * call queues a record (a storage-type byte plus payload) on mStack and counts its size.
 * buildBuffer then appends the queued records to mBuffer, which the get methods read at the cursor
 * mnDataIndex, checking the type byte and advancing by the record size. In coding version 102,
 * strings are kept in msBufferString and their record carries only an offset into it. Block
 * markers let getToBlock skip over records, including nested blocks, to reach the end of the
 * current block.
 */
using Autodesk.Revit.DB;

using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Jalranix.RrxEnums;
using StorageType = Jalranix.RrxEnums.StorageType;

namespace Jalranix.RrxUtils
{
    public partial class RrxBufferData : IDisposable
    {
        /// <summary>
        /// One-byte tags taken from the StorageType enum; every record starts with one of them and
        /// readers compare its first byte against these, so each enum value used must fit in a
        /// byte.
        /// </summary>
        protected static Byte mStorageTypeBool = System.Convert.ToByte(StorageType.kBool);
        protected static Byte mStorageTypeInt32 = System.Convert.ToByte(StorageType.kInt32);
        protected static Byte mStorageTypeDouble = System.Convert.ToByte(StorageType.kDouble);
        protected static Byte mStorageTypeElementId = System.Convert.ToByte(StorageType.kElementId);
        protected static Byte mStorageTypeString = System.Convert.ToByte(StorageType.kString);
        protected static Byte mStorageTypeByteArray = System.Convert.ToByte(StorageType.kByteArray);
        protected static Byte mStorageTypeBlockEnd = System.Convert.ToByte(StorageType.kBlockEnd);
        protected static Byte mStorageTypeBlockStart = System.Convert.ToByte(StorageType.kBlockStart);
        protected static Byte mStorageTypeGuid = System.Convert.ToByte(StorageType.kGuid);

        /// <summary>
        /// Holds the built bytes that the get methods read; in this class it is filled only by
        /// buildBuffer.
        /// </summary>
        protected readonly RrxHugeBufferData mBuffer = new RrxHugeBufferData();
        /// <summary>
        /// Sum of the record sizes queued by addParameter: one tag byte plus the payload arrays, so
        /// an Int32 adds 5 and a double 9. String text kept in msBufferString is not counted.
        /// </summary>
        protected int mnBufferLength;

        /// <summary>
        /// buildBuffer sets it to 0 and then adds the size of each record it appends.
        /// </summary>
        protected int mnDataIndex;          // index of next byte to be read from buffer

        /// <summary>
        /// Block nesting depth: getToBlock raises it on each block start it passes and lowers it on
        /// each block end.
        /// </summary>
        protected int mnBlockStartCount;

        /// <summary>
        /// Records queued by addParameter in write order, waiting for buildBuffer to turn them into
        /// bytes.
        /// </summary>
        protected readonly List<RrxBufferStackData> mStack = new List<RrxBufferStackData>();
        /// <summary>
        /// With 101, strings are read inline as UTF-16 with a 16-bit length; above 101 the record
        /// holds an Int32 and the text comes from msBufferString.
        /// </summary>
        protected int mnStringCodingVersion;
        protected StringBuilder msBufferString;
        /// <summary>
        /// Offset in msBufferString where the next string read begins.
        /// </summary>
        protected int mnBufferStringIndex;

        /// <summary>
        /// Strings are written to msBufferString, the layout of coding version 102, so a buffer
        /// reads back what was added to it.
        /// </summary>
        public RrxBufferData()
        {
            msBufferString = new StringBuilder();
            mnStringCodingVersion = 102;
        }

        /// <summary>
        /// Queues one record; bytearr and bytearr2 are written back to back after the tag, so a
        /// byte-array record is tag, 4-byte length, then the data. The length counter grows by 1
        /// plus both array lengths.
        /// </summary>
        protected virtual ResultStatus addParameter(StorageType type, Byte[] bytearr, Byte[] bytearr2)
        {
            RrxBufferStackData bufstackdata = new RrxBufferStackData();

            if (bufstackdata == null) return ResultStatus.kInvalidInput;

            bufstackdata.mByteArray1 = bytearr;
            bufstackdata.mByteArray2 = bytearr2;
            bufstackdata.mType = type;

            mStack.Add(bufstackdata);

            ++mnBufferLength;
            if (bytearr != null) mnBufferLength += bytearr.Length;
            if (bytearr2 != null) mnBufferLength += bytearr2.Length;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes origin then normal as six doubles, the order getParameter(ref Plane) reads them
        /// in. The statuses of the inner calls are not checked, so a non-null plane always gives
        /// kOk.
        /// </summary>
        public virtual ResultStatus addParameter(Plane value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            addParameter(value.Origin);
            addParameter(value.Normal);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the origin and the three basis vectors, 12 doubles and 108 buffer bytes, in the
        /// order getParameter(ref Transform) reads them.
        /// </summary>
        public virtual ResultStatus addParameter(Transform value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            addParameter(value.Origin);
            addParameter(value.BasisX);
            addParameter(value.BasisY);
            addParameter(value.BasisZ);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Three double records, 27 bytes in all.
        /// </summary>
        public virtual ResultStatus addParameter(XYZ value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            addParameter(value.X);
            addParameter(value.Y);
            addParameter(value.Z);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus addParameter(UV value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            addParameter(value.U);
            addParameter(value.V);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A count record followed by one Int32 record per item, so a list of 3 adds 4 records and
        /// 20 bytes; an empty list writes only the count.
        /// </summary>
        public virtual ResultStatus addParameter(List<Int32> value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            addParameter(value.Count);
            for (int i = 0; i < value.Count; ++i)
                addParameter(value[i]);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A size record, then one element record per item.
        /// </summary>
        public virtual ResultStatus addParameter(ElementArray value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            addParameter(value.Size);
            for (int i = 0; i < value.Size; ++i)
                addParameter(value[i]);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Packs the element's unique id into bytes and stores it as an element record. A null
        /// element writes a fixed placeholder id instead, so the record keeps the same layout that
        /// the readers and getToBlock expect.
        /// </summary>
        public virtual ResultStatus addParameter(Element value)
        {
            String sUniqueId = String.Empty;
            Byte[] bytearr;
            if (value != null)
            {
                bytearr = RrxUtil.compressUniqueIdToBytes(value.UniqueId);
            }
            else
            {
                sUniqueId = "00000000-0000-0000-0000-000000000000-00000000";
                bytearr = RrxUtil.compressUniqueIdToBytes(sUniqueId);
            }

            // If the packing helper returns null, the result is kInvalidInput and nothing is
            // queued.
            if (bytearr == null) return ResultStatus.kInvalidInput;
            return addParameter(StorageType.kElementId, bytearr, null);
        }

        public virtual ResultStatus addParameter(Byte[] value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            // The Int32 length goes in the first array so the reader can size the payload: 10
            // bytes become a 15-byte record.
            return addParameter(StorageType.kByteArray, BitConverter.GetBytes(value.Length), value);
        }

        /// <summary>
        /// Sixteen Guid bytes follow the tag, matching the 17 bytes getToBlock skips for kGuid.
        /// </summary>
        public virtual ResultStatus addParameter(ref Guid value)
        {
            Byte[] bytearr = value.ToByteArray();
            if (bytearr == null) return ResultStatus.kInvalidInput;
            return addParameter(StorageType.kGuid, bytearr, null);
        }

        /// <summary>
        /// The text goes to msBufferString, and the record stores the builder's total length after
        /// the append, not the string's own length. Adding "ab" then "cde" stores 2 and then 5; in
        /// version 102, getParameterString2 reads each string as the span from the previous end up
        /// to this value.
        /// </summary>
        public virtual ResultStatus addParameter(String value)
        {
            if (value == null) return ResultStatus.kInvalidInput;
            msBufferString.Append(value);
            return addParameter(StorageType.kString, BitConverter.GetBytes(msBufferString.Length), null);
        }

        public virtual ResultStatus addParameter(Double value)
        {
            return addParameter(StorageType.kDouble, BitConverter.GetBytes(value), null);
        }

        public virtual ResultStatus addParameter(Int32 value)
        {
            return addParameter(StorageType.kInt32, BitConverter.GetBytes(value), null);
        }

        /// <summary>
        /// BitConverter writes a bool as one byte, giving a 2-byte record.
        /// </summary>
        public virtual ResultStatus addParameter([MarshalAs(UnmanagedType.U1)] Boolean value)
        {
            return addParameter(StorageType.kBool, BitConverter.GetBytes(value), null);
        }

        /// <summary>
        /// Writes a flag that is true when value is null, then writes the plane only when it is not
        /// null; getParameterNullable(ref Plane) reads the same shape.
        /// </summary>
        public virtual ResultStatus addParameterNullable(Plane value)
        {
            Boolean bVal = (value == null ? true : false);
            addParameter(bVal);
            if (bVal == true) return ResultStatus.kOk;
            addParameter(value);

            return ResultStatus.kOk;
        }

        public virtual ResultStatus addParameterNullable(Transform value)
        {
            Boolean bVal = (value == null ? true : false);
            addParameter(bVal);
            if (bVal == true) return ResultStatus.kOk;
            addParameter(value);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Same flag-then-value layout as the Plane overload: a null point costs 2 bytes, a present
        /// one 29.
        /// </summary>
        public virtual ResultStatus addParameterNullable(XYZ value)
        {
            Boolean bVal = (value == null ? true : false);
            addParameter(bVal);
            if (bVal == true) return ResultStatus.kOk;
            addParameter(value);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Block markers are a bare tag byte with no payload; getToBlock uses them to find or skip
        /// whole groups of records.
        /// </summary>
        public virtual ResultStatus addBlockStart()
        {
            return addParameter(StorageType.kBlockStart, null, null);
        }

        public virtual ResultStatus addBlockEnd()
        {
            return addParameter(StorageType.kBlockEnd, null, null);
        }

        /// <summary>
        /// Reads origin then normal, matching addParameter(Plane), and builds the plane from them.
        /// Only the status of the normal read is returned.
        /// </summary>
        public virtual ResultStatus getParameter(ref Plane value)
        {
            Plane planeval;
            ResultStatus err;
            XYZ normal = null;
            XYZ origin = null;

            getParameter(ref origin);
            err = getParameter(ref normal);

            planeval = Plane.CreateByNormalAndOrigin(normal, origin);
            value = planeval;
            if (value == null) return ResultStatus.kInvalidInput;

            return err;
        }

        /// <summary>
        /// Starts from a Transform.Identity instance and overwrites its origin and three basis
        /// vectors with the four points, read in write order; the status returned is that of the
        /// last read.
        /// </summary>
        public virtual ResultStatus getParameter(ref Transform value)
        {
            ResultStatus err;
            XYZ origin = null;
            XYZ basisX = null;
            XYZ basisY = null;
            XYZ basisZ = null;

            getParameter(ref origin);
            getParameter(ref basisX);
            getParameter(ref basisY);
            err = getParameter(ref basisZ);

            value = Transform.Identity;
            if (value == null) return ResultStatus.kInvalidInput;
            value.Origin = origin;
            value.BasisX = basisX;
            value.BasisY = basisY;
            value.BasisZ = basisZ;

            return err;
        }

        /// <summary>
        /// A coordinate stays 0 when its read fails; only the status of the z read is returned.
        /// </summary>
        public virtual ResultStatus getParameter(ref XYZ value)
        {
            ResultStatus err;
            Double x = 0;
            Double y = 0;
            Double z = 0;

            getParameter(ref x);
            getParameter(ref y);
            err = getParameter(ref z);

            value = new XYZ(x, y, z);
            if (value == null) return ResultStatus.kInvalidInput;

            return err;
        }

        public virtual ResultStatus getParameter(ref UV value)
        {
            ResultStatus err;
            Double u = 0;
            Double v = 0;

            getParameter(ref u);
            err = getParameter(ref v);

            value = new UV(u, v);
            if (value == null) return ResultStatus.kInvalidInput;

            return err;
        }

        /// <summary>
        /// Reads the count first and returns its status if that fails, leaving value unchanged;
        /// otherwise it clears value and appends sz items. The result is the status of the last
        /// item read, or the count's kOk when sz is 0 or negative.
        /// </summary>
        public virtual ResultStatus getParameter(List<Int32> value)
        {
            if (value == null) return ResultStatus.kInvalidInput;

            Int32 i = 0;
            Int32 sz = 0;
            Int32 val = 0;
            ResultStatus err;

            err = getParameter(ref sz);
            if (err != ResultStatus.kOk) return err;

            value.Clear();
            for (i = 0; i < sz; ++i)
            {
                err = getParameter(ref val);
                value.Add(val);
            }

            return err;
        }

        /// <summary>
        /// Reads an element record written by addParameter(Element): the type byte and the unique
        /// id packed into 20 bytes; the element is looked up in the current document. The cursor
        /// moves 21. The all-zero placeholder of a null element reads back as null.
        /// </summary>
        public virtual ResultStatus getParameter(ref Element value)
        {
            Byte[] bytearr;

            // value is cleared first so that every failure path returns a null element.
            value = null;
            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            bytearr = mBuffer.Substring(mnDataIndex, 21);
            if (bytearr == null) return ResultStatus.kOutOfRange;

            // A wrong tag gives kNotCompatible without moving the cursor.
            if (bytearr[0] != mStorageTypeElementId) return ResultStatus.kNotCompatible;

            Byte[] packedId = new Byte[20];
            Array.Copy(bytearr, 1, packedId, 0, 20);
            mnDataIndex += 21;

            // The status of the lookup is returned; the cursor has already moved past the record
            // even when the lookup fails.
            return RrxUtil.convert(RrxUtil.decompressUniqueIdFromBytes(packedId), RrxContext.currentContext().document(), ref value, true);
        }

        /// <summary>
        /// Reads the size record, clears value, then reads that many element records.
        /// </summary>
        public virtual ResultStatus getParameter(ref ElementArray value)
        {
            int size = 0;
            ResultStatus err2;
            Element elem = null;

            if (value == null) return ResultStatus.kInvalidInput;

            size = 0;

            err2 = getParameter(ref size);
            if (err2 != ResultStatus.kOk) return err2;

            value.Clear();

            // The loop runs size times: size counts down to zero and i is not used.
            for (int i = 0; 0 < size; ++i)
            {
                {
                    // A record that resolves to null, including a null element's placeholder, is
                    // not appended and sets kInvalidInput, but the loop goes on over the remaining
                    // count.
                    getParameter(ref elem);
                    if (elem != null)
                        value.Append(elem);
                    else
                        err2 = ResultStatus.kInvalidInput;
                }
                --size;
            }

            return err2;
        }

        /// <summary>
        /// Record layout is tag, Int32 length, then that many bytes; value is resized to the
        /// length, so 3 stored bytes give a 3-element array and move the cursor 8.
        /// </summary>
        public virtual ResultStatus getParameter(ref Byte[] value)
        {
            Byte[] bytearr;
            Int32 valLen = 0;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            bytearr = mBuffer.Substring(mnDataIndex, 5);
            if (bytearr == null) return ResultStatus.kOutOfRange;

            if (bytearr[0] != mStorageTypeByteArray) return ResultStatus.kNotCompatible;

            valLen = BitConverter.ToInt32(bytearr, 1);
            bytearr = mBuffer.Substring(mnDataIndex + 5, valLen);
            if (bytearr == null) return ResultStatus.kOutOfRange;

            // Array.Resize allocates value when it is null and otherwise grows or trims it; the
            // copy below then overwrites every byte.
            Array.Resize<Byte>(ref value, valLen);
            Byte[] valPtr = value;
            if (valPtr == null) return ResultStatus.kInvalidInput;

            Array.Copy(bytearr, 0, valPtr, 0, valLen);

            mnDataIndex += (valLen + 5);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Versions above 101 go to getParameterString2; the code below reads the 101 layout of
        /// tag, Int16 character count, then UTF-16 bytes.
        /// </summary>
        public virtual ResultStatus getParameter(ref String value)
        {
            if (mnStringCodingVersion > 101) return getParameterString2(ref value);
            
            Byte[] bytearr;
            Int32 strlen = 0;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            bytearr = mBuffer.Substring(mnDataIndex, 3);	// should have 1, 2 bytes for the string length
            if (bytearr == null) return ResultStatus.kOutOfRange;

            if (bytearr[0] != mStorageTypeString) return ResultStatus.kNotCompatible;

            // The stored count is in characters at two bytes each, so 4 characters read 8 bytes
            // and move the cursor 11.
            strlen = BitConverter.ToInt16(bytearr, 1) * 2;
            bytearr = mBuffer.Substring(mnDataIndex + 3, strlen);  // get string only
            if (bytearr == null) return ResultStatus.kOutOfRange;

            String strval = new String(System.Text.Encoding.Unicode.GetChars(bytearr, 0, strlen));
            value = strval;
            if (strval == null) return ResultStatus.kInvalidInput;

            mnDataIndex += (strlen + 3);

            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(ref Double value)
        {
            Byte[] bytearr;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            // should have 1, 8 bytes for the double value
            bytearr = mBuffer.Substring(mnDataIndex, 9);
            if (bytearr == null) return ResultStatus.kOutOfRange;

            if (bytearr[0] != mStorageTypeDouble) return ResultStatus.kNotCompatible;

            // BitConverter uses the machine byte order on both write and read.
            value = BitConverter.ToDouble(bytearr, 1);
            mnDataIndex += 9;

            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(ref Int32 value)
        {
            Byte[] bytearr;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            bytearr = mBuffer.Substring(mnDataIndex, 5);	// should have 1, 4 bytes for the integer value
            if (bytearr == null) return ResultStatus.kOutOfRange;

            if (bytearr[0] != mStorageTypeInt32) return ResultStatus.kNotCompatible;

            value = BitConverter.ToInt32(bytearr, 1);
            mnDataIndex += 5;

            return ResultStatus.kOk;
        }

        public virtual ResultStatus getParameter(ref Boolean value)
        {
            Byte[] bytearr;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            bytearr = mBuffer.Substring(mnDataIndex, 2);	// should have 1, 1 byte for the boolean value
            if (bytearr == null) return ResultStatus.kOutOfRange;

            if (bytearr[0] != mStorageTypeBool) return ResultStatus.kNotCompatible;

            value = BitConverter.ToBoolean(bytearr, 1);
            mnDataIndex += 2;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the Int32 from a 5-byte string record; the text itself lives in msBufferString, so
        /// only 5 bytes of the byte buffer are consumed.
        /// </summary>
        private ResultStatus getParameterString2(ref String value)
        {
            Byte[] bytearr;
            Int32 strlen = 0;
            Int32 end;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            bytearr = mBuffer.Substring(mnDataIndex, 5);
            if (bytearr == null) return ResultStatus.kOutOfRange;

            if (bytearr[0] != mStorageTypeString) return ResultStatus.kNotCompatible;

            strlen = BitConverter.ToInt32(bytearr, 1);
            
            // Version 102 stores cumulative end offsets: the string runs from mnBufferStringIndex
            // up to strlen, and strlen becomes the next start. A stored 5 after a previous end of
            // 2 returns the 3 characters starting at 2.
            if (mnStringCodingVersion == 102)
            {
                // This checks only that the end lies inside the builder.
                if (msBufferString.Length < strlen) return ResultStatus.kNotCompatible;

                end = mnBufferStringIndex;
                String strval = msBufferString.ToString(end, strlen - end);
                value = strval;
                if (strval == null) return ResultStatus.kInvalidInput;

                mnDataIndex += 5;
                mnBufferStringIndex = strlen;
            }
            else
            {
                // Versions other than 102 store each string's own length, so the start advances by
                // it: start 2 with length 3 reads characters 2 to 4 and moves the start to 5.
                end = mnBufferStringIndex;
                if (msBufferString.Length < (end + strlen)) return ResultStatus.kNotCompatible;
                String strval = msBufferString.ToString(end, strlen);
                value = strval;
                if (strval == null) return ResultStatus.kInvalidInput;

                mnDataIndex += 5;
                mnBufferStringIndex += strlen;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The flag defaults to true, so a failed flag read is treated as null. Any plane passed in
        /// is disposed and set to null before the new one is read, so the caller's old object
        /// cannot be reused.
        /// </summary>
        public virtual ResultStatus getParameterNullable(ref Plane value)
        {
            Boolean bVal = true;
            getParameter(ref bVal);
            if (value != null)
            {
                value.Dispose();
                value = null;
            }
            if (bVal == true) return ResultStatus.kOk;
            return getParameter(ref value);
        }

        public virtual ResultStatus getParameterNullable(ref Transform value)
        {
            Boolean bVal = true;
            getParameter(ref bVal);
            if (value != null)
            {
                value.Dispose();
                value = null;
            }
            if (bVal == true) return ResultStatus.kOk;
            return getParameter(ref value);
        }

        public virtual ResultStatus getParameterNullable(ref XYZ value)
        {
            Boolean bVal = true;
            getParameter(ref bVal);
            if (value != null)
            {
                // The point is disposed only if it implements IDisposable.
                if (value is IDisposable)
                    ((IDisposable)value).Dispose();
                value = null;
            }
            if (bVal == true) return ResultStatus.kOk;
            return getParameter(ref value);
        }

        /// <summary>
        /// Needs the cursor on a block-start tag; getToBlock steps over it and raises the depth.
        /// </summary>
        public virtual ResultStatus getBlockStart()
        {
            return getToBlock(true);
        }


        public virtual ResultStatus getBlockEnd()
        {
            return getToBlock(false);
        }

        /// <summary>
        /// Turns each queued record into its tag byte plus payload arrays and appends them to
        /// mBuffer in queue order, skipping null entries. mnDataIndex is set to 0 and then advanced
        /// by each record's size, so afterwards it equals the number of bytes appended in this
        /// call.
        /// </summary>
        public virtual void buildBuffer()
        {
            RrxBufferStackData bufstackdata;
            int ndx1 = 0;
            Byte[] bytearr = null;

            if (mStack.Count <= 0) return;
            mnDataIndex = 0;

            foreach (RrxBufferStackData item in mStack)
            {
                bufstackdata = item;
                bytearr = null;
                if (bufstackdata == null) continue;

                int newsize = 1;
                if (bufstackdata.mByteArray1 != null) newsize += bufstackdata.mByteArray1.Length;
                if (bufstackdata.mByteArray2 != null) newsize += bufstackdata.mByteArray2.Length;

                Array.Resize<Byte>(ref bytearr, newsize);
                if (bytearr == null) break;

                // The tag is the enum value narrowed to a byte; it must match the static tag bytes
                // the readers test.
                bytearr[0] = System.Convert.ToByte(bufstackdata.mType);

                ndx1 = 1;
                if (bufstackdata.mByteArray1 != null)
                {
                    Array.Copy(bufstackdata.mByteArray1, 0, bytearr, ndx1, bufstackdata.mByteArray1.Length);
                    ndx1 = bufstackdata.mByteArray1.Length + 1;
                }

                if (bufstackdata.mByteArray2 != null)
                {
                    Array.Copy(bufstackdata.mByteArray2, 0, bytearr, ndx1, bufstackdata.mByteArray2.Length);
                    ndx1 += bufstackdata.mByteArray2.Length;
                }

                mBuffer.Append(bytearr);
                mnDataIndex += ndx1;
            }
        }

        /// <summary>
        /// Current read cursor, in bytes from the start of the buffer.
        /// </summary>
        public int DataIndex
        {
            get { return mnDataIndex; }
        }

        /// <summary>
        /// Bytes queued through addParameter, as counted in mnBufferLength; string text kept in
        /// msBufferString is not included.
        /// </summary>
        public int Length
        {
            get { return mnBufferLength; }
        }

        /// <summary>
        /// In start mode the cursor must be on a block-start tag: it steps over it, raises the
        /// depth and returns kOk. In end mode it saves the depth at entry and walks forward record
        /// by record, using each type's fixed size or stored length, until a block end brings the
        /// depth below the saved value. With depth 1, a nested start (2), its end (1) and the outer
        /// end (0), the walk stops just after the outer end.
        /// </summary>
        protected virtual ResultStatus getToBlock([MarshalAs(UnmanagedType.U1)] Boolean bBlockStart)
        {
            Byte[] bytearr;
            ResultStatus err = ResultStatus.kError;
            Int32 idx1;
            Byte bystorage;
            if (bBlockStart) bystorage = mStorageTypeBlockStart;
            else bystorage = mStorageTypeBlockEnd;
            // Depth on entry; in end mode the walk stops once the depth falls below it.
            Int32 count = mnBlockStartCount;
            Int32 len;
            Int32 i;
            Int32 strlen;

            if (mBuffer.IsEmpty()) return ResultStatus.kInvalidInput;

            if (bBlockStart)
            {
                bytearr = mBuffer.Substring(mnDataIndex, 1);
                if (bytearr == null) return ResultStatus.kOutOfRange;

                if (bytearr[0] != bystorage) return ResultStatus.kError;
            }
        
            len = mBuffer.Length();
            // idx1 is refreshed from mnDataIndex on each pass, and each branch below moves
            // mnDataIndex past the record it recognises.
            for (idx1 = mnDataIndex; idx1 < len; idx1 = mnDataIndex)
            {
                bytearr = mBuffer.Substring(idx1, 1);
                if (bytearr == null) return ResultStatus.kOutOfRange;

                if (bytearr[0] == bystorage)
                {
                    ++mnDataIndex;
                    if (bBlockStart)
                    {
                        ++mnBlockStartCount;
                        err = ResultStatus.kOk;
                        break;
                    }
                    // Each block end lowers the depth; the walk stops only when it drops below the
                    // depth held on entry.
                    if (count > --mnBlockStartCount)
                    {
                        err = ResultStatus.kOk;
                        break;
                    }
                }
                else if (bytearr[0] == mStorageTypeBool) mnDataIndex += 2;
                else if (bytearr[0] == mStorageTypeInt32) mnDataIndex += 5;
                else if (bytearr[0] == mStorageTypeDouble) mnDataIndex += 9;
                else if (bytearr[0] == mStorageTypeElementId) mnDataIndex += 21;
                else if (bytearr[0] == mStorageTypeGuid) mnDataIndex += 17;
                else if (bytearr[0] == mStorageTypeString)
                {
                    // Version 101 strings are inline: the 2-byte character count is doubled to
                    // bytes and the text is skipped. Other versions keep the text in
                    // msBufferString, so only the 5-byte record is skipped, and its stored Int32
                    // becomes mnBufferStringIndex; for version 102 this is the skipped string's
                    // end offset, so the next string read starts after it.
                    bytearr = mBuffer.Substring(mnDataIndex, 3);
                    if (bytearr == null) { err = ResultStatus.kOutOfRange; break; }
                    if (mnStringCodingVersion == 101)
                    {
                        strlen = BitConverter.ToInt16(bytearr, 1) * 2;   // bytes are half, so need to double it
                        if (mBuffer.Substring(mnDataIndex + 3, strlen) == null) { err = ResultStatus.kOutOfRange; break; }

                        mnDataIndex += (strlen + 3);
                    }
                    else
                    {
                        bytearr = mBuffer.Substring(mnDataIndex, 5);
                        if (bytearr == null) { err = ResultStatus.kOutOfRange; break; }
                        mnBufferStringIndex = BitConverter.ToInt32(bytearr, 1);

                        mnDataIndex += 5;
                    }
                }
                else if (bytearr[0] == mStorageTypeByteArray)
                {
                    // Skips the tag, the 4-byte length and the payload, after checking that the
                    // payload lies inside the buffer.
                    bytearr = mBuffer.Substring(mnDataIndex, 5);   // this contains length of bytearray as integer
                    if (bytearr == null) { err = ResultStatus.kOutOfRange; break; }
                    i = BitConverter.ToInt32(bytearr, 1);

                    if (mBuffer.Substring(mnDataIndex + 5, i) == null) { err = ResultStatus.kOutOfRange; break; }
                    mnDataIndex += (i + 5);
                }
                else if (bytearr[0] == mStorageTypeBlockEnd)
                {
                    ++mnDataIndex;
                    --mnBlockStartCount;
                }
                else if (bytearr[0] == mStorageTypeBlockStart)
                {
                    // A nested block start met while looking for an end raises the depth, so its
                    // own end is not taken for the outer one.
                    ++mnDataIndex;
                    ++mnBlockStartCount;
                }
                else if (mnDataIndex > 0)
                {
                    err = ResultStatus.kOk;
                    break;
                }
            }

            // kError comes back when the buffer runs out before the wanted marker is reached.
            return err;
        }

        /// <summary>
        /// Disposes the byte buffer only when called through Dispose().
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                ((IDisposable)mBuffer).Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
