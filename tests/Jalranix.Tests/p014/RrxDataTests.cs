/*
 * Checks three utilities: a huge buffer built from raw and Base64 pieces, a sorted array of 64-bit
 * integers, and family instance placement, which must report failure as a status.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p014
{
    public class RrxDataTests
    {
        [Fact]
        public void HugeBufferReadsAcrossPiecesAndCodesBase64()
        {
            using (RrxHugeBufferData buffer = new RrxHugeBufferData())
            {
                // The pieces total 3 + 2 + 1 = 6 bytes; the length and the reads below show that
                // the Base64 text goes in as its decoded bytes 4 and 5.
                buffer.Append(new byte[] { 1, 2, 3 });
                buffer.Append(Convert.ToBase64String(new byte[] { 4, 5 }));
                buffer.Append(new byte[] { 6 });
                Assert.Equal(6, buffer.Length());
                // Substring(1, 5) spans all three pieces; Substring(4, 5) would need bytes 4 to 8
                // of a six-byte buffer, so it gives null.
                Assert.Equal(new byte[] { 2, 3, 4, 5, 6 }, buffer.Substring(1, 5));
                Assert.Null(buffer.Substring(4, 5));
                // Bytes at offsets 2 and 3 (values 3 and 4) straddle the first two pieces and come
                // back Base64-encoded.
                Assert.Equal(Convert.ToBase64String(new byte[] { 3, 4 }), buffer.SubStringCoded64bit(2, 2));
            }
        }

        [Fact]
        public void SortedInt64ArrayKeepsOrderAndRejectsDuplicates()
        {
            using (RrxInt64SortedArray array = new RrxInt64SortedArray())
            {
                array.addSorted(30);
                array.addSorted(10);
                // addSorted returns the insertion index: 20 lands between 10 and 30 at index 1,
                // and adding it again returns -1 and leaves it out.
                Assert.Equal(1, array.addSorted(20));
                Assert.Equal(-1, array.addSorted(20));
                Assert.Equal(new long[] { 10, 20, 30 }, array.ToArray());
                int index = 0;
                Assert.True(array.find(30, ref index));
                Assert.Equal(2, index);
                array.remove(10);
                Assert.Equal(new long[] { 20, 30 }, array.ToArray());
            }
        }

        // Placing an instance of a type that is not in the document throws inside; that is an
        // error, with no instance, not success.
        [Fact]
        public void PlacingAFamilyInstanceThatFailsReportsAnError()
        {
            Document doc = new Application().NewProjectDocument(null);
            using (new RrxContext(doc))
            {
                FamilyInstance instance = null;
                Assert.Equal(ResultStatus.kError, RrxUtil.createFamilyInstance(XYZ.Zero, new FamilySymbol(), null, StructuralType.NonStructural, ref instance));
                Assert.Null(instance);
            }
        }
    }
}
