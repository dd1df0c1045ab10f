/*
 * Looks up finish material data in an array by owner type and owner element, and counts the
 * material tags held by entries ahead of a given index. The lookup returns kInvalidInput for a
 * null array and kNotFound when no entry matches. Otherwise it returns kFound and passes the
 * matching entry back through the ref argument.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p010
{
    public class RrxFinishMaterialDataTests
    {
        [Fact]
        public void MaterialTagsAreFoundByTheirOwnerAndCountedBeforeAnIndex()
        {
            Document doc = new Application().NewProjectDocument(null);
            using (new RrxContext(doc))
            {
                Level level = Level.Create(doc, 0);
                Wall wall = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, false);
                RrxArray tags = new RrxArray();
                RrxFinishMaterialData data = null;
                Assert.Equal(ResultStatus.kInvalidInput, RrxFinishMaterialData.getMaterialTagData(null, RrxFinishMaterialData.EOwnerType.kElement, wall, null, -1, -1, ref data));
                Assert.Equal(ResultStatus.kNotFound, RrxFinishMaterialData.getMaterialTagData(tags, RrxFinishMaterialData.EOwnerType.kElement, wall, null, -1, -1, ref data));
                Assert.Null(data);

                // Index 1 places this entry for the counts at the end; the level is added as its
                // only material tag.
                RrxFinishMaterialData onWall = new RrxFinishMaterialData { OwnerType = RrxFinishMaterialData.EOwnerType.kElement, Index = 1 };
                onWall.ElementId.setElement(wall);
                onWall.MaterialTags.add(level);
                int index = 0;
                tags.add(onWall, ref index);
                Assert.Equal(ResultStatus.kFound, RrxFinishMaterialData.getMaterialTagData(tags, RrxFinishMaterialData.EOwnerType.kElement, wall, null, -1, -1, ref data));
                Assert.Same(onWall, data);
                // The same wall with kFilling as owner type is not found, because both owner type
                // and element must match.
                Assert.Equal(ResultStatus.kNotFound, RrxFinishMaterialData.getMaterialTagData(tags, RrxFinishMaterialData.EOwnerType.kFilling, wall, null, -1, -1, ref data));
                Assert.Equal(0, RrxFinishMaterialData.countPrecedingMaterialTags(tags, 1));
                // Only entries before the index count: for 1 none precede, giving 0; for 2 the
                // entry at Index 1 with its one tag gives 1.
                Assert.Equal(1, RrxFinishMaterialData.countPrecedingMaterialTags(tags, 2));
            }
        }
    }
}
