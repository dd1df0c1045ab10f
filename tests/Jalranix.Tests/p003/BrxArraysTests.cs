/*
 * Unit tests for the sorted containers: BrxArray used as a sorted set and as a sorted list with
 * repeats, BrxMap as a key-sorted map, BrxPropertyArrayArray as groups found by name or by their
 * own index, BrxIntSortedArray set operations, and the info sorted arrays that pair each key with
 * an info object. Each test builds one container, drives it through adds and removes, and checks
 * both the returned status codes and the resulting order.
 */
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p003
{
    public class BrxArraysTests
    {
        [Fact]
        public void SortedArrayKeepsOrderAndRejectsDuplicates()
        {
            var arr = new BrxArray();
            Assert.Equal(ResultStatus.kOk, arr.add(30));
            Assert.Equal(ResultStatus.kOk, arr.add(10));
            Assert.Equal(ResultStatus.kOk, arr.add(20));
            // A second add of 10 is refused with kFound and leaves the array at three items.
            Assert.Equal(ResultStatus.kFound, arr.add(10));
            // toString puts a space after each separator, so "," yields "10, 20, 30"; the values
            // come out sorted although 30 was added first.
            Assert.Equal("10, 20, 30", arr.toString(","));
            Assert.Equal(ResultStatus.kOk, arr.remove(20));
            // Removing a value that is already gone reports kNotFound instead of failing.
            Assert.Equal(ResultStatus.kNotFound, arr.remove(20));
            Assert.Equal("10, 30", arr.toString(","));
        }

        [Fact]
        public void IntervalCoversAllEqualKeys()
        {
            // With these constructor arguments the repeated 3s are all kept, so the sorted keys
            // are 1, 3, 3, 3, 5, 9.
            var arr = new BrxArray(true, false, -1);
            foreach (int k in new[] { 5, 1, 3, 3, 9, 3 })
                arr.add(k);
            int start = -1, end = -1;
            // getInterval gives the first and last index of the run of equal keys, both inclusive:
            // the three 3s sit at indices 1 to 3.
            Assert.Equal(ResultStatus.kOk, arr.getInterval(3, ref start, ref end));
            Assert.Equal(1, start);
            Assert.Equal(3, end);
            // A key with no entry reports kNotFound; start and end are not checked after it.
            Assert.Equal(ResultStatus.kNotFound, arr.getInterval(4, ref start, ref end));
        }

        [Fact]
        public void MapKeepsValuesWithTheirKeys()
        {
            var map = new BrxMap();
            map.add("b", 2);
            map.add("c", 3);
            map.add("a", 1);
            Assert.Equal(1, map.getValue("a"));
            Assert.Equal(ResultStatus.kOk, map.remove("b"));
            Assert.Null(map.getValue("b"));
            Assert.Equal(3, map.getValue("c"));
            System.IComparable key = null; object value = null;
            // Keys stay sorted whatever the insert order, so after "b" is removed the keys are a,
            // c and index 1 holds "c" with its value 3.
            map.getAt(1, ref key, ref value);
            Assert.Equal("c", key);
            Assert.Equal(3, value);
        }

        [Fact]
        public void ContextArraysOrderGroupsByNameAndByIndex()
        {
            var groups = new BrxPropertyArrayArray();
            BrxPropertyArray b = null, a = null, found = null;
            groups.createPropertyArray(ref b, "B", 0);
            groups.createPropertyArray(ref a, "A", 1);
            Assert.Equal(ResultStatus.kOk, groups.getPropertyArray(ref found, "A"));
            Assert.Same(a, found);
            // getAt with one argument follows name order, so "A" comes first; getAt(0, 0) looks up
            // by the index given at creation, which was 0 for "B".
            Assert.Same(a, groups.getAt(0));
            Assert.Same(b, groups.getAt(0, 0));
            // Creating a name that already exists hands back the existing group and ignores the
            // new index 5, so the count stays 2.
            groups.createPropertyArray(ref found, "A", 5);
            Assert.Same(a, found);
            Assert.Equal(2, groups.size());
        }

        [Fact]
        public void IntSortedArrayIntersectsAndSubtracts()
        {
            var a = new BrxIntSortedArray();
            foreach (int v in new[] { 7, 1, 5, 3, 5 })
                a.addSorted(v);
            // addSorted skips the second 5, leaving four values.
            Assert.Equal(new[] { 1, 3, 5, 7 }, a.ToArray());
            var b = new BrxIntArray { 3, 4, 7 };
            var result = new BrxIntArray();
            a.intersect(b, result);
            Assert.Equal(new[] { 3, 7 }, result.ToArray());
            // difference overwrites result rather than adding to the intersection left in it: 1,
            // 3, 5, 7 minus 3, 4, 7 is 1, 5.
            a.difference(b, result);
            Assert.Equal(new[] { 1, 5 }, result.ToArray());
        }

        // A key added without info gets a null info at its own index, so the keys after it keep
        // theirs.
        [Fact]
        public void InfoSortedArraysKeepInfosWithTheirKeysOnAddSorted()
        {
            int index = 0;
            var infos = new BrxIntInfoSortedArray();
            infos.insertSorted(10, "a");
            infos.insertSorted(30, "c");
            // addSorted returns the index the new key went to, 1 between 10 and 30, and -1 for a
            // key already present.
            Assert.Equal(1, infos.addSorted(20));
            Assert.Equal(-1, infos.addSorted(30));
            Assert.Null(infos.getAt(20, ref index));
            Assert.Equal("c", infos.getAt(30, ref index));
            var infos64 = new BrxInt64InfoSortedArray();
            infos64.insertSorted(10L, "a");
            infos64.insertSorted(30L, "c");
            // The 64-bit array also takes a whole array of keys in one call.
            infos64.addSorted(new BrxInt64Array { 20L });
            Assert.Null(infos64.getAt(20L, ref index));
            Assert.Equal("c", infos64.getAt(30L, ref index));
        }
    }
}
