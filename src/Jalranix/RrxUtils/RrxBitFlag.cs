/*
 * Keeps a fixed-size set of boolean flags packed eight per byte, addressed by bit index 0 through
 * mMaxBit inclusive. Every constructor, the copying op_Assign and resize go through init, which
 * sizes the byte array from mMaxBit and either copies another instance's bytes or starts all
 * clear. A maxBit of zero leaves no storage, so reads return false and writes do nothing.
 * Single-bit access goes through setFlag and isSetFlag, which ignore out-of-range indexes; the
 * bulk, swap, integer and string methods are built on them or on whole-byte loops.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxBitFlag : IDisposable
    {
        //
        // Fields
        //
        private byte[] mpBits;

        /// <summary>
        /// Highest addressable bit index; valid indexes run from 0 up to and including this value,
        /// and zero means no storage.
        /// </summary>
        private uint mMaxBit;

        /// <summary>
        /// Length of mpBits in bytes, (mMaxBit &gt;&gt; 3) + 1, or 0 when there is no storage; the
        /// byte-wise loops are bounded by it.
        /// </summary>
        private uint mBitSize;

        //
        // Constructors
        //
        public RrxBitFlag(RrxBitFlag data)
        {
            // Takes the size and bytes of data; a null data yields an empty instance.
            init(0u, data);
        }

        public RrxBitFlag(uint maxBit)
        {
            mpBits = null;
            init(maxBit, null);
        }

        //
        // Instance Methods
        //
        private void releaseBits()
        {
            mpBits = null;
        }

        public bool op_Equality(RrxBitFlag data)
        {
            if (ReferenceEquals(this, data))
            {
                return true;
            }

            if (data == null)
            {
                return false;
            }

            if (mMaxBit != data.mMaxBit)
            {
                return false;
            }

            // Compares whole bytes, padding bits of the last byte included; if either side has no
            // storage, as with two empty instances, the result is false.
            byte[] array = mpBits;
            if (array != null)
            {
                byte[] otherBits = data.mpBits;
                if (otherBits != null)
                {
                    for (int num = (int)mBitSize - 1; num >= 0; num--)
                    {
                        if (array[num] != otherBits[num])
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        public void op_Assign(int data)
        {
            if (data == 0)
            {
                setAllFlags(false);

                return;
            }

            // Count of significant bits in data, e.g. 5 gives floor(log2 5) + 1 = 3.
            uint width = (uint)(int)Math.Floor(Math.Log(data, 2.0)) + 1u;
            uint maxBit = mMaxBit;
            // An empty instance is resized to fit data; otherwise the current size is kept and
            // setFlag drops bits above mMaxBit. E.g. mMaxBit 10 and data 5: width becomes 10, bits
            // 0 and 2 are set, bits 1 and 3 to 9 cleared, bit 10 untouched.
            if (maxBit == 0)
            {
                init(width, null);
            }
            else
            {
                uint larger;
                if (width >= maxBit)
                {
                    larger = width;
                }
                else
                {
                    larger = maxBit;
                }

                width = larger;
            }

            uint nBit = 0u;
            if (0u < width)
            {
                do
                {
                    byte b;
                    if (((1 << (int)nBit) & data) != 0)
                    {
                        b = 1;
                    }
                    else
                    {
                        b = 0;
                    }

                    setFlag(nBit, b != 0);
                    nBit++;
                } while (nBit < width);
            }
        }

        public RrxBitFlag op_Assign(RrxBitFlag data)
        {
            // Without this check init would null mpBits and then find no source bits, leaving
            // every flag cleared.
            if (ReferenceEquals(this, data))
            {
                return this;
            }

            init(0u, data);

            return this;
        }

        public void setFlag(uint bit, bool value)
        {
            if (bit <= mMaxBit)
            {
                byte[] array = mpBits;
                if (array != null)
                {
                    // E.g. bit 11 lands in byte 1 with mask 0x08.
                    uint byteIndex = bit >> 3;
                    uint mask = 1u << ((int)bit & 7);

                    if (value)
                    {
                        array[byteIndex] = (byte)(array[byteIndex] | (byte)mask);

                        return;
                    }

                    array[byteIndex] = (byte)(array[byteIndex] & ~mask);
                }
            }
        }

        public void setAllFlags(bool value)
        {
            // Writes whole bytes, so with true the padding bits above mMaxBit in the last byte are
            // set too; with no storage mBitSize is 0 and nothing is written.
            for (int i = (int)mBitSize - 1; i >= 0; i--)
            {
                int byteValue;
                if (!value)
                {
                    byteValue = 0;
                }
                else
                {
                    byteValue = 255;
                }

                mpBits[i] = (byte)byteValue;
            }
        }

        public bool isSetFlag(uint bit)
        {
            // Out-of-range indexes and missing storage read as false.
            if (bit <= mMaxBit)
            {
                byte[] array = mpBits;
                if (array != null)
                {
                    int num;
                    if ((array[(int)bit >>> 3] & (byte)(1 << ((int)bit & 7))) == 0)
                    {
                        num = 0;
                    }
                    else
                    {
                        num = 1;
                    }

                    return num != 0;
                }
            }

            return false;
        }

        public bool isSetAllFlags(bool value)
        {
            uint bit = 0u;
            // All bytes but the last are compared whole, then the rest are checked bit by bit up
            // to mMaxBit so padding bits are ignored. E.g. mMaxBit 10: byte 0 is compared, then
            // bits 8 through 10. An empty instance returns true.
            uint fullBytes = mBitSize > 0u ? mBitSize - 1u : 0u;
            byte expected = value ? byte.MaxValue : (byte)0;

            for (uint i = 0u; i < fullBytes; i++)
            {
                if (mpBits[i] != expected)
                {
                    return false;
                }

                bit += 8u;
            }

            for (; mpBits != null && bit <= mMaxBit; bit++)
            {
                if (isSetFlag(bit) != value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The Modified methods forward directly to the flag methods.
        /// </summary>
        public void setModified(uint bit, bool value)
        {
            setFlag(bit, value);
        }

        public virtual void setAllModified(bool value)
        {
            setAllFlags(value);
        }

        public bool isModified(uint bit)
        {
            return isSetFlag(bit);
        }

        public bool isAllModified(bool value)
        {
            return isSetAllFlags(value);
        }

        public void switchModified(uint firstBit, uint secondBit)
        {
            bool secondValue;
            // Both values are read before either write so the bits swap; an out-of-range index
            // reads as false, so the in-range bit ends up cleared.
            bool firstValue = isSetFlag(firstBit);
            secondValue = isSetFlag(secondBit);
            setFlag(firstBit, secondValue);
            setFlag(secondBit, firstValue);
        }

        public int toInt()
        {
            int result = 0;
            // Covers bits 0 to min(32, mMaxBit) - 1, so bit mMaxBit is left out; a set bit 31
            // makes the result negative. E.g. bits 0 and 2 set give 5.
            int nFlags = Math.Min(32, (int)mMaxBit);
            int bit;
            for (bit = 0; bit < nFlags; bit++)
            {
                if (isSetFlag((uint)bit))
                {
                    result += 1 << bit;
                }
            }

            return result;
        }

        public void get(ref string text)
        {
            // Each bit is inserted at the front, so bit 0 ends rightmost, with a '|' before each
            // new group of eight. E.g. mMaxBit 10 with bits 0 and 9 set gives "10|00000001"; bit
            // mMaxBit is not printed.
            text = string.Empty;
            uint num = 0u;
            if (0u < mMaxBit)
            {
                do
                {
                    if (num > 0u && (num & 7u) == 0)
                    {
                        text = text.Insert(0, "|");
                    }

                    if (isSetFlag(num))
                    {
                        text = text.Insert(0, "1");
                    }
                    else
                    {
                        text = text.Insert(0, "0");
                    }

                    num++;
                } while (num < mMaxBit);
            }
        }

        public void resize(uint maxBit)
        {
            // Old contents are discarded; the new storage starts all clear.
            mpBits = null;
            init(maxBit, null);
        }

        //
        // Properties
        //
        public byte[] Bits
        {
            get
            {
                // Returns the internal array itself, so writes through it change the flags; null
                // when there is no storage.
                return mpBits;
            }
        }

        //
        // Methods
        //
        private void init(uint maxBit, RrxBitFlag source)
        {
            mpBits = null;
            mMaxBit = maxBit;
            if (source != null)
            {
                mMaxBit = source.mMaxBit;
            }

            if (mMaxBit > 0u)
            {
                // E.g. mMaxBit 10 gives 2 bytes, room for bits 0 to 15.
                uint nBytes = (mMaxBit >> 3) + 1u;
                mBitSize = nBytes;
                byte[] array = new byte[nBytes];
                mpBits = array;
                if (array != null)
                {
                    if (source != null)
                    {
                        byte[] sourceBits = source.mpBits;
                        if (sourceBits != null)
                        {
                            // The source array was sized from the same mMaxBit, so it has exactly
                            // nBytes.
                            Array.Copy(sourceBits, array, (int)nBytes);

                            return;
                        }
                    }

                    // Reached when there is no source or the source has no storage.
                    for (int i = (int)nBytes - 1; i >= 0; i--)
                    {
                        mpBits[i] = 0;
                    }

                    return;
                }
            }
            else
            {
                mBitSize = 0u;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the array reference is dropped; mMaxBit and mBitSize keep their values.
                releaseBits();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
