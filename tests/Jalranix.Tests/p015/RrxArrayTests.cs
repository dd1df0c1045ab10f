/*
 * Checks the sorted containers: RrxArray with unique and with repeated keys, RrxMap keeping values
 * beside their keys, RrxPropertyArray finding properties by control name, and the int and Int64
 * info arrays keeping each info at its key's index.
 */
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p015
{
    public class RrxArrayTests
    {
        [Fact]
        public void SortedArrayKeepsOrderRejectsDuplicatesAndRemoves()
        {
            using (RrxArray array = new RrxArray())
            {
                // Keys go in out of order and getAt reads them back sorted; the second 20 is
                // answered kFound without being stored, which is why two keys are left after one
                // remove.
                array.add(30);
                array.add(10);
                Assert.Equal(ResultStatus.kOk, array.add(20));
                Assert.Equal(ResultStatus.kFound, array.add(20));
                Assert.Equal(new object[] { 10, 20, 30 }, new object[] { array.getAt(0), array.getAt(1), array.getAt(2) });
                int index = 0;
                // 25 is absent, and index is set to 2, the slot between 20 and 30 where it would
                // go.
                Assert.False(array.find(25, ref index));
                Assert.Equal(2, index);
                Assert.Equal(ResultStatus.kOk, array.remove(20));
                Assert.Equal(ResultStatus.kNotFound, array.remove(20));
                Assert.Equal(2, array.size());
            }
        }

        [Fact]
        public void NonUniqueArrayGivesTheRunOfEqualKeys()
        {
            // Set up this way the array keeps repeated keys, so all five adds stay.
            RrxArray array = new RrxArray(true, false, -1);
            foreach (int key in new[] { 2, 1, 2, 3, 2 })
                array.add(key);
            int start = -1, end = -1;
            // Sorted, the keys are 1, 2, 2, 2, 3; the 2s sit at indexes 1 to 3, and both ends are
            // given inclusively.
            Assert.Equal(ResultStatus.kOk, array.getInterval(2, ref start, ref end));
            Assert.Equal(1, start);
            Assert.Equal(3, end);
        }

        [Fact]
        public void MapKeepsEachValueWithItsKeyThroughAddAndRemove()
        {
            RrxMap map = new RrxMap(true);
            map.add("b", 2);
            map.add("a", 1);
            map.add("c", 3);
            // setValue on an existing key replaces its value; after "a" is removed, "b" and "c"
            // still give their own values, so values moved with their keys.
            Assert.Equal(ResultStatus.kFound, map.setValue("c", 4));
            Assert.Equal(ResultStatus.kOk, map.remove("a"));
            Assert.Null(map.getValue("a"));
            Assert.Equal(2, map.getValue("b"));
            Assert.Equal(4, map.getValue("c"));
        }

        [Fact]
        public void PropertyGroupFindsItsPropertiesByControlNameAndNumbersThem()
        {
            RrxPropertyArray group = new RrxPropertyArray();
            RrxPropertyBase width = new RrxPropertyBase { ControlName = "txtWidth" };
            RrxPropertyBase height = new RrxPropertyBase { ControlName = "txtHeight" };
            Assert.Equal(ResultStatus.kOk, group.add(width));
            Assert.Equal(ResultStatus.kOk, group.add(height));
            Assert.Equal(ResultStatus.kNullReference, group.add("txtDepth"));
            Assert.Same(height, group.get("txtHeight"));
            // getAt follows the order of control names, where txtHeight sorts before txtWidth,
            // while Index keeps the order of adding, so height is at position 0 yet numbered 1.
            Assert.Same(height, group.getAt(0));
            Assert.Same(group, height.Parent);
            Assert.Equal(0, width.Index);
            Assert.Equal(1, height.Index);
        }

        // A key added without info gets a null info at its own index, so the keys after it keep
        // theirs.
        [Fact]
        public void InfoSortedArraysKeepInfosWithTheirKeysOnAddSorted()
        {
            int index = 0;
            RrxIntInfoSortedArray infos = new RrxIntInfoSortedArray();
            infos.insertSorted(10, "a");
            infos.insertSorted(30, "c");
            // addSorted gives the insert position of a new key, 1 between 10 and 30, and -1 for a
            // key already present.
            Assert.Equal(1, infos.addSorted(20));
            Assert.Equal(-1, infos.addSorted(30));
            Assert.Null(infos.getAt(20, ref index));
            Assert.Equal("c", infos.getAt(30, ref index));
            RrxInt64InfoSortedArray infos64 = new RrxInt64InfoSortedArray();
            infos64.insertSorted(10L, "a");
            infos64.insertSorted(30L, "c");
            Assert.Equal(1, infos64.addSorted(20L));
            Assert.Null(infos64.getAt(20L, ref index));
            Assert.Equal("c", infos64.getAt(30L, ref index));
        }
    }
}
