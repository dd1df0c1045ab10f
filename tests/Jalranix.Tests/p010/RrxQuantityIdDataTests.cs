/*
 * Stores a quantity id on a wall and reads it back, checks that writing with no element reports an
 * error, finds ids in a list by owning element, and round-trips material tags with the id. Each
 * test makes a new project document and works inside an RrxContext on it. Writing goes through
 * setParameters on the element and reading through getParameters into a fresh RrxQuantityIdData,
 * so each round trip compares two separate objects.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p010
{
    public class RrxQuantityIdDataTests
    {
        /// <summary>
        /// Makes a level at elevation 0 and a non-structural straight wall 10 units long along X on
        /// it, to own the stored data.
        /// </summary>
        private static Wall newWall(Document doc)
        {
            Level level = Level.Create(doc, 0);
            return Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, false);
        }

        [Fact]
        public void QuantityIdIsStoredOnItsElementAndReadBack()
        {
            Document doc = new Application().NewProjectDocument(null);
            using (new RrxContext(doc))
            {
                Wall wall = newWall(doc);
                RrxQuantityIdData stored = new RrxQuantityIdData { Id = 17, OwningElement = wall, OwningUniqueId = 5 };
                // The segment runs from the origin to (10,0,0), so its midpoint is (5,0,0), which
                // the read-back check compares with a tolerance of 1e-9.
                stored.OwningSegment = new RrxCurveCore(XYZ.Zero, new XYZ(10, 0, 0));
                stored.setTagParameters(new XYZ(5, 2, 0), new XYZ(5, 0, 0), null, null, null);
                // Before anything is stored, reading from the wall gives kNotFound, not kError, so
                // an absent entry is told apart from a failure.
                Assert.Equal(ResultStatus.kNotFound, new RrxQuantityIdData().getParameters(wall));
                Assert.Equal(ResultStatus.kOk, stored.setParameters(wall));

                RrxQuantityIdData read = new RrxQuantityIdData();
                Assert.Equal(ResultStatus.kOk, read.getParameters(wall));
                Assert.Equal(17, read.Id);
                Assert.Equal(5, read.OwningUniqueId);
                // Only OwningElement was set on the stored data, yet the read data gives back the
                // wall's id as OwningElementId.
                Assert.Equal(wall.Id, read.OwningElementId);
                Assert.Equal(RrxCurveType.kLine, read.OwningSegment.type);
                Assert.True(read.OwningSegment.midPoint.IsAlmostEqualTo(new XYZ(5, 0, 0), 1e-9));
                Assert.True(read.IsValid);
            }
        }

        // With no element to write onto (Element gives null once the element is gone), writing
        // the entity throws inside: nothing is stored, and that is an error, not success.
        [Fact]
        public void QuantityIdThatCannotBeWrittenReportsAnError()
        {
            Document doc = new Application().NewProjectDocument(null);
            using (new RrxContext(doc))
            {
                RrxQuantityIdData data = new RrxQuantityIdData { Id = 17 };
                Assert.Equal(ResultStatus.kError, data.setParameters(null));
            }
        }

        [Fact]
        public void QuantityIdsAreFoundByTheirOwnerUntilRemoved()
        {
            Document doc = new Application().NewProjectDocument(null);
            using (new RrxContext(doc))
            {
                Wall wall = newWall(doc);
                RrxQuantityIdData first = new RrxQuantityIdData { OwningElement = wall };
                RrxQuantityIdData second = new RrxQuantityIdData { OwningElement = wall };
                // The list is disposable and is released when the using block ends.
                using (RrxQuantityIdDataList list = new RrxQuantityIdDataList())
                {
                    list.Add(first);
                    list.Add(second);
                    // Two entries with the same owner are both kept and both found by that owner's
                    // integer id.
                    Assert.Equal(2, list.getByOwningElementId(wall.Id.IntegerValue).size());
                    list.Remove(first);
                    Assert.Equal(1, list.Count);
                    Assert.Same(second, list.getByOwningElementId(wall.Id.IntegerValue).getAt(0));
                    // An id that owns no entry gives null rather than an empty list.
                    Assert.Null(list.getByOwningElementId(wall.Id.IntegerValue + 1));
                }
            }
        }

        [Fact]
        public void MaterialTagsAreStoredWithTheQuantityIdAndReadBack()
        {
            Document doc = new Application().NewProjectDocument(null);
            using (new RrxContext(doc))
            {
                Wall wall = newWall(doc);
                RrxQuantityIdData stored = new RrxQuantityIdData { Id = 3, OwningElement = wall };
                RrxFinishMaterialData tag = new RrxFinishMaterialData { OwnerType = RrxFinishMaterialData.EOwnerType.kElement, Index = 2 };
                tag.ElementId.setElement(wall);
                int index = 0;
                // add takes the index by reference; the value it holds afterwards is not checked
                // here.
                stored.MaterialTags.add(tag, ref index);
                Assert.Equal(ResultStatus.kOk, stored.setParameters(wall));

                RrxQuantityIdData read = new RrxQuantityIdData();
                Assert.Equal(ResultStatus.kOk, read.getParameters(wall));
                // Exactly the one tag comes back, with its owner type, its index 2 and the wall's
                // id as it was stored.
                Assert.Equal(1, read.MaterialTags.size());
                RrxFinishMaterialData readTag = read.MaterialTags.getAt(0) as RrxFinishMaterialData;
                Assert.Equal(RrxFinishMaterialData.EOwnerType.kElement, readTag.OwnerType);
                Assert.Equal(2, readTag.Index);
                Assert.Equal(wall.Id, readTag.ElementId.ElementId);
            }
        }
    }
}
