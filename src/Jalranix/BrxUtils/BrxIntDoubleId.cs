/*
 * Holds an integer key and a double key and implements BrxIData so callers can compare, fetch,
 * create and copy such records by a numeric context, of which only context 10 (the double key)
 * supports comparison and key lookup.
 */
namespace Jalranix.BrxUtils
{
    public class BrxIntDoubleId : Jalranix.BrxData.BrxIData
    {
        public int mnId1;
        public double mdId2;

        public BrxIntDoubleId () 
        {
            mnId1 = 0;
            mdId2 = 0;
        }



        #region BrxIData implements
        public virtual int CompareTo(object obj, int context)
        {
            // Context -1 is checked before null, so a null obj with context -1 yields -1 from the
            // context-free overload rather than -2.
            if (context == -1)
            {
                return this.CompareTo(obj);
            }
            else if (obj == null)
            {
                return -2;
            }

            // 比较第二键值
            if (context == 10)
            {
                BrxIntDoubleId IntDoubleId = obj as BrxIntDoubleId;
                if (IntDoubleId != null)
                {
                    // 返回第二个值的比较结果
                    return (int)BrxUtilDb.compare(mdId2, IntDoubleId.mdId2);
                }
                else if (obj.GetType() == typeof(double))
                {
                    // A boxed double is accepted as the other side, so a caller can compare
                    // against a raw key without wrapping it in a record.
                    return (int)BrxUtilDb.compare(mdId2, (double)obj);
                }
            }

            return -2;  // obj 类型错误或无法比较
        }


        public virtual int CompareTo(object obj)
        {
            return -1; // 不支持这种比较方式
        }



        public virtual object getDataId(int context)
        {
            if (context == 10)
            {
                return mdId2;
            }

            return null; // 不支持同上下文以得到各比较键值对象
        }


        /// <summary>
        /// newDataType is ignored; the result is a fresh record with both keys zero.
        /// </summary>
        public virtual object createNew(Jalranix.BrxEnums.NewDataType newDataType)
        {
            return new BrxIntDoubleId();
        }



        /// <summary>
        /// Both keys are copied whatever the context; an obj of any other type leaves this record
        /// unchanged.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            BrxIntDoubleId objInt = obj as BrxIntDoubleId;
            if (objInt != null)
            {
                this.mnId1 = objInt.mnId1;
                this.mdId2 = objInt.mdId2;
            }
        }
        #endregion


        #region member funciton
        public int Id1
        {
            get { return this.mnId1; }
            set { this.mnId1 = value; }
        }

        public double Id2
        { 
            get { return this.mdId2; }
            set { this.mdId2 = value; } 
        }
        #endregion
    }
}
