/*
 * Keeps a sorted list of integer keys, held by the base class, alongside mInfos, a parallel list
 * where mInfos[i] is the info for the key at position i. Inserts and removes here touch both lists
 * at the same index so the pairing holds. An info may be a nested BrxIntInfoSortedArray or a
 * BrxStringArray, giving a two-level index: the _IntInfoSortedArray and _StringArray methods find
 * the outer key with getAt, create the nested container at the key's insert position on a miss,
 * then delegate to it.
 */
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxUtils
{
    // 类型 object 可以使如下类型：
    // 1. object 可以于包含 Info 信息
    // 2. object 可以为一个BrxIntInfoSortedArray，实现层级的包含关系：即可以创建整型数的索引表
    // 3. object 可以为一个 BrxStringArray，实现整型到字符串索引数组
    [System.Reflection.DefaultMember("Item")]
    public class BrxIntInfoSortedArray : BrxIntSortedArray
    {
        /// <summary>
        /// Its count and order must track the keys, since index i in the key list is read as index
        /// i here.
        /// </summary>
        private readonly System.Collections.Generic.List<object>
            mInfos = new System.Collections.Generic.List<object>();
        public BrxIntInfoSortedArray() 
        { }

        // override the destructor of BrxIntSortedArray
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        #region 实现 BrxIntInfoSortedArray
        // 插入信息到排序数组
        public Jalranix.BrxEnums.ResultStatus insertSorted(int insert, object info)
        {
            // The empty case appends directly instead of searching; both lists grow together.
            if (this.Count == 0)
            {
                this.Add(insert);
                this.mInfos.Add(info);
            }
            else
            {
                int nIndex = -1;
                // When find fails, nIndex is used as the position that keeps keys ordered; a key
                // already present keeps its existing info and the call still returns kOk.
                if (!this.find(insert, 0, ref nIndex))
                {
                    this.Insert(nIndex, insert);
                    this.mInfos.Insert(nIndex, info); // Info 与 该 id 对应
                }
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }


        // 类型 nIdArray1, nIdArray2 均为整型
        public Jalranix.BrxEnums.ResultStatus insertSorted_IntInfoSortedArray(int nIdArray1, int nIdArray2, object info)
        {
            BrxIntInfoSortedArray sortedArray;
            int nIndex = 0;
            // On a miss getAt returns null and leaves nIndex at the key's insert position, which
            // the outer insert below reuses.
            object obj = this.getAt(nIdArray1, ref nIndex);
            if (obj == null)
            {
                sortedArray = new BrxIntInfoSortedArray();
                if (sortedArray == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }
                this.Insert(nIndex, nIdArray1);
                this.mInfos.Insert(nIndex, sortedArray);
            }
            else
            {
                // An outer key whose info is not a nested int array is refused with kNullReference
                // rather than replaced.
                sortedArray = obj as BrxIntInfoSortedArray;
                if (sortedArray == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }
            }

            // The nested array's own insertSorted ends the chain, so only two levels are built;
            // e.g. (5, 7, x) stores x under key 7 in the array held by key 5.
            return sortedArray.insertSorted(nIdArray2, info); // 只支持二层嵌入
        }


        // 插入字符串附加信息
        public Jalranix.BrxEnums.ResultStatus insertSorted_StringArray(int nId, string str, object info)
        {
            BrxStringArray stringArray;
            int nIndex = 0;
            object obj = this.getAt(nId, ref nIndex);
            if (obj == null)
            {
                stringArray = new BrxStringArray();
                if (stringArray == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }
                this.Insert(nIndex, nId);
                this.mInfos.Insert(nIndex, stringArray);
            }
            else
            {
                stringArray = obj as BrxStringArray;
                if (stringArray == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }
            }

            // Ordering of the strings is left to the nested BrxStringArray with its
            // getStringComparer; getAt_StringArray reads entries back through that same nested
            // array.
            return stringArray.insertSorted(str, info, BrxStringArray.getStringComparer());
        }
        

        // 移出所有同时满足条件的信息
        public Jalranix.BrxEnums.ResultStatus remove_IntInfoSortedArray(int nIdArray1, int nIdArray2)
        {
            BrxIntInfoSortedArray arr;
            Jalranix.BrxEnums.ResultStatus retStatus = Jalranix.BrxEnums.ResultStatus.kOk;
            int nIndex = 0;
            object obj = this.getAt(nIdArray1, ref nIndex);
            // A missing outer key is not treated as an error: the method returns kOk with nothing
            // removed.
            if (obj != null)
            {
                // 只支持二层嵌入
                arr = obj as BrxIntInfoSortedArray;
                if (arr == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }

                retStatus = arr.removeAt(nIdArray2);
                // Once the inner array is empty, the outer key and its info go too, and
                // kEmptyArray replaces whatever the inner remove reported.
                if (arr.Count <= 0)
                {
                    this.removeAt(nIdArray1);
                    retStatus = Jalranix.BrxEnums.ResultStatus.kEmptyArray; // Info 为空
                }
            }
            return retStatus;
        }
        #endregion
        

        #region BrxInetInfoSortedArray member function
        // 按给定的索引查找附加信息
        public object getAt(int str, ref int index)
        {
            index = 0;
            if (!this.find(str, 0, ref index))
            {
                return null;
            }

            return this.mInfos[index];
        }


        // 遍历所有表中探索所有的 Info 信息
        public Jalranix.BrxEnums.ResultStatus getAt(int index, ref int str, ref object info)
        {
            // This overload walks by position, not by key: index 0 to Count-1 visits every pair in
            // key order, and anything outside that range gives kInvalidInput.
            if (index >= 0 && index < this.Count)
            {
                str = this[index]; // 利用符号重载
                info = this.mInfos[index];
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }

            return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        }


        // 移出排序数组
        public Jalranix.BrxEnums.ResultStatus removeAt(int item)
        {
            // item is a key value located with find, not a position; a missing key gives
            // kInvalidInput.
            int nIndex = 0;
            if (!this.find(item, 0, ref nIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            this.RemoveAt(nIndex);
            this.mInfos.RemoveAt(nIndex);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }


        public object getAt_IntInfoSortedArray(int nIdArray1, int nIdArray2)
        {
            int nIndex = 0;
            if (!this.find(nIdArray1, 0, ref nIndex))
            {
                return null;
            }

            BrxIntInfoSortedArray infoArray = this.mInfos[nIndex] as BrxIntInfoSortedArray;
            if (infoArray == null)
            {
                return null;
            }

            // nIndex is reused for the inner search, and the returned info comes from the nested
            // array's own mInfos.
            if (!infoArray.find(nIdArray2, 0, ref nIndex))
            {
                return null;
            }

            return infoArray.mInfos[nIndex];
        }


        public object getAt_StringArray(int nId, string str)
        {
            int nIndex = 0;
            if (!this.find(nId, 0, ref nIndex))
            {
                return null;
            }

            BrxStringArray sortedArray = this.mInfos[nIndex] as BrxStringArray;
            if (sortedArray == null)
            {
                return null;
            }

            return sortedArray.getAt(str);
        }

        /// <summary>
        /// Adds the value with a null info at the same index; returns its index, or -1 when it
        /// is already present (its info kept).
        /// </summary>
        public override int addSorted(int value)
        {
            // Inserting null only for a non-negative index keeps mInfos the same length as the key
            // list.
            int index = base.addSorted(value);
            if (index >= 0)
                mInfos.Insert(index, null);
            return index;
        }

        /// <summary>
        /// Removes the value and its info at the same index; returns the former index of the
        /// value (its insert position on a miss).
        /// </summary>
        public override int remove(int value)
        {
            int index = 0;
            if (find(value, 0, ref index))
            {
                RemoveAt(index);
                mInfos.RemoveAt(index);
            }
            return index;
        }

        public virtual void reset()
        {
            this.Clear();
            // Both lists are cleared together so a later insert starts aligned.
            this.mInfos.Clear();
        }


        public void copyFrom(BrxIntInfoSortedArray arr)
        {
            int i;
            if (arr != null)
            {
                // reset drops this array's own content first; a null arr leaves it untouched.
                reset();
                int nCount = arr.Count;
                for (i = 0; i < nCount; i++)
                {
                    this.Add(arr[i]);
                    if (i < arr.mInfos.Count)
                    {
                        // Nested int arrays are deep-copied recursively through this same method,
                        // so the copy does not share them with arr.
                        BrxIntInfoSortedArray intInfo = arr.mInfos[i] as BrxIntInfoSortedArray;
                        if (intInfo != null)
                        {
                            BrxIntInfoSortedArray info = new BrxIntInfoSortedArray();
                            if (info != null)
                            {
                                info.copyFrom(intInfo);
                                this.mInfos.Add(info); // 数据拷贝
                            }
                        }
                        else
                        {
                            // mInfos可能指向 BrxStringArray 指针，因此无法拷贝
                            this.mInfos.Add(arr.mInfos[i]); // 浅拷贝
                        }
                    }                    
                }
            }
        }
        #endregion
    }
}
