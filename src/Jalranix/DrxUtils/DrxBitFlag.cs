using System;
using System.Runtime.InteropServices;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// A row of flags numbered from 0 up to a maximum bit. Bits above the maximum read false and
    /// writes to them are ignored.
    /// </summary>
    public class DrxBitFlag : IDisposable
    {
        private byte[] mpBits;
        private uint mMaxBit;
        private uint mBitSize;

        public DrxBitFlag(DrxBitFlag data)
        {
            init(0u, data);
        }

        public DrxBitFlag(uint maxBit)
        {
            init(maxBit, null);
        }

        /// <summary>
        /// The flags as stored, one bit a flag (the area calculation's subareas read them with their data).
        /// </summary>
        public byte[] Bits
        {
            get { return mpBits; }
        }

        /// <summary>
        /// Takes size and flags of data; assigning an object to itself changes nothing.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public DrxBitFlag op_Assign(DrxBitFlag data)
        {
            if (ReferenceEquals(this, data))
            {
                return this;
            }
            init(0u, data);
            return this;
        }

        public void setFlag(uint bit, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            if (bit <= mMaxBit && mpBits != null)
            {
                uint index = bit >> 3;
                byte mask = (byte)(1u << ((int)bit & 7));
                if (value)
                    mpBits[index] = (byte)(mpBits[index] | mask);
                else
                    mpBits[index] = (byte)(mpBits[index] & ~mask);
            }
        }

        public void setAllFlags([MarshalAs(UnmanagedType.U1)] bool value)
        {
            for (int i = (int)mBitSize - 1; i >= 0; i--)
            {
                mpBits[i] = value ? (byte)255 : (byte)0;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSetFlag(uint bit)
        {
            if (bit <= mMaxBit && mpBits != null)
            {
                return (mpBits[bit >> 3] & (byte)(1 << ((int)bit & 7))) != 0;
            }
            return false;
        }

        public void setModified(uint bit, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            setFlag(bit, value);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isModified(uint bit)
        {
            return isSetFlag(bit);
        }

        /// <summary>
        /// Without a source the flags start cleared; with one, its size and flags are copied.
        /// </summary>
        private void init(uint maxBit, DrxBitFlag source)
        {
            mpBits = null;
            mMaxBit = (source != null) ? source.mMaxBit : maxBit;
            if (mMaxBit > 0u)
            {
                mBitSize = (mMaxBit >> 3) + 1u;
                mpBits = new byte[mBitSize];
                if (source != null && source.mpBits != null)
                {
                    Array.Copy(source.mpBits, mpBits, (int)mBitSize);
                }
            }
            else
            {
                mBitSize = 0u;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                mpBits = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
