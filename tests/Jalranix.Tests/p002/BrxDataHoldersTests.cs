/*
 * Exercises the library's data holders with xUnit: the dictionary manager, quantity data built
 * from field definitions, dictionary items and handles, the geometry manager's profile cache,
 * element-id maps, parameter definitions, contour detection, the extensible-storage buffer and
 * family type dictionaries. Every quantity test builds its data the same way. A field definition
 * creates its field data, the field is linked back to its definition, and it is appended to the
 * data's FieldArray, so its position there is the index that setFieldValue and getFieldValue use.
 * Tests that need a model either write a small XML description to a uniquely named temp file and
 * open it, or hand such XML to Host.Open with a callback. They wrap their work in a BrxContext for
 * the document.
 */
using System.IO;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p002
{
    // The managers and data that hold what a job builds up: dictionaries, field values, cached
    // profiles, element-id maps.
    public class BrxDataHoldersTests
    {
        // A dictionary registered with the manager is found again under its name; an unknown
        // name finds none.
        [Fact]
        public void DictionaryManagerFindsARegisteredDictionaryByName()
        {
            // Only the name matters for registration and lookup, so the item prototype and family
            // arguments are left null.
            var dictionary = new BrxDictionaryFamilyTypeData("p002 finishes", null, null);
            // The manager is reached through instance() rather than constructed, so the dictionary
            // goes into the manager that any other instance() caller also gets.
            BrxDictionaryManager manager = BrxDictionaryManager.instance();
            Assert.Equal(ResultStatus.kOk, manager.registerDictionary(dictionary));
            // Assert.Same checks that the lookup returns the very object registered, not an equal
            // copy; false is passed as the second argument as it stands.
            Assert.Same(dictionary, manager.getDictionary("p002 finishes", false));
            // An unregistered name yields null rather than an error status.
            Assert.Null(manager.getDictionary("p002 unknown", false));
        }

        // Quantity data holds the values set into its fields, and a copy takes them over field by
        // field.
        [Fact]
        public void QuantityDataHoldsItsFieldValuesAndCopiesThem()
        {
            // A local factory gives source and copy the same field layout: index 0 is the string
            // field and index 1 the element-id field, in the order they are appended.
            BrxQuantityData withFields()
            {
                var data = new BrxQuantityData();
                // The Fields values are cast from plain integers, a different one for each
                // definition.
                var name = new BrxFieldDefinitionDataString { DataField = (Fields)1 };
                var host = new BrxFieldDefinitionDataElementId { DataField = (Fields)2 };
                foreach (BrxFieldDefinitionData definition in new BrxFieldDefinitionData[] { name, host })
                {
                    // createFieldData makes a value holder of the definition's kind; the next line
                    // links the holder back to its definition before it is appended.
                    BrxFieldData field = definition.createFieldData();
                    field.FieldDefinitionData = definition;
                    data.FieldArray.Add(field);
                }
                return data;
            }

            // The two instances are built separately, so copyFrom has to move values between
            // distinct field arrays that share one layout.
            BrxQuantityData source = withFields(), copy = withFields();
            Assert.Equal(ResultStatus.kOk, source.setFieldValue(0, "Wall 1"));
            // Index 1 takes an ElementId, which matches the element-id definition appended second.
            Assert.Equal(ResultStatus.kOk, source.setFieldValue(1, new ElementId(30)));
            // The second argument to copyFrom is passed as 0 as it stands.
            copy.copyFrom(source, 0);

            // Both targets start null and are filled through ref by getFieldValue.
            string text = null;
            ElementId id = null;
            Assert.Equal(ResultStatus.kOk, copy.getFieldValue(0, ref text));
            Assert.Equal(ResultStatus.kOk, copy.getFieldValue(1, ref id));
            Assert.Equal("Wall 1", text);
            // Comparing IntegerValue checks the copied id, 30, rather than the identity of the
            // ElementId object.
            Assert.Equal(30, id.IntegerValue);
            // Index 2 lies past the two fields, so the set reports kInvalidData instead of
            // throwing.
            Assert.Equal(ResultStatus.kInvalidData, copy.setFieldValue(2, "x"));
        }

        // A family type item whose model type is gone cannot be renamed, but stays in the
        // dictionary under its old name.
        [Fact]
        public void RenamingAFamilyTypeItemWithoutItsTypeKeepsTheItem()
        {
            // A TypeItem prototype is given but no family, so no model type stands behind any
            // item.
            var dictionary = new BrxDictionaryFamilyTypeData("p002 types", new TypeItem(), null);
            // createNewItem returns a fresh item that is not yet in the dictionary; it is named
            // and then added by hand.
            BrxDictionaryItemData item = dictionary.createNewItem();
            item.Name = "Type A";
            dictionary.getDictionaryItems().add(item);

            // kInvalidInput is expected even though an item named "Type A" is present.
            Assert.Equal(ResultStatus.kInvalidInput, dictionary.renameItem("Type A", "Type B"));
            // -2 is passed to get as it stands; the item is still found under its old key.
            Assert.Same(item, dictionary.getDictionaryItems().get("Type A", -2));
            // A size of 1 shows the failed rename neither added a "Type B" entry nor dropped the
            // old one.
            Assert.Equal(1, dictionary.getDictionaryItems().size());
        }

        // A copy of quantity data gets lists of its own: adding to the copy's lists leaves the
        // source's lists as they were.
        [Fact]
        public void CopiedQuantityDataHasListsOfItsOwn()
        {
            // Like the factory above, but the fields hold lists: index 0 is a double list and
            // index 1 an integer list.
            BrxQuantityData withLists()
            {
                var data = new BrxQuantityData();
                var widths = new BrxFieldDefinitionDataDoubleArray { DataField = (Fields)1 };
                // Sorted is set on the integer definition; the casts below expect this field's
                // list to be a BrxIntSortedArray.
                var ids = new BrxFieldDefinitionDataIntegerArray { DataField = (Fields)2, Sorted = true };
                foreach (BrxFieldDefinitionData definition in new BrxFieldDefinitionData[] { widths, ids })
                {
                    BrxFieldData field = definition.createFieldData();
                    field.FieldDefinitionData = definition;
                    data.FieldArray.Add(field);
                }
                return data;
            }

            BrxQuantityData source = withLists(), copy = withLists();
            BrxDoubleArray widthsSource = null, widthsCopy = null;
            BrxIntArray idsSource = null, idsCopy = null;
            // getFieldValue hands back the list the field itself holds: the 1.5 added to it below
            // later shows up in the copy.
            source.getFieldValue(0, ref widthsSource);
            source.getFieldValue(1, ref idsSource);
            // The values 1.5 and 7 go into the source before copyFrom, so the copy has to carry
            // them over.
            widthsSource.Add(1.5);
            ((BrxIntSortedArray)idsSource).addSorted(7);
            // After the copy, each field of the copy holds [1.5] and [7] respectively.
            copy.copyFrom(source, 0);

            Assert.Equal(ResultStatus.kOk, copy.getFieldValue(0, ref widthsCopy));
            Assert.Equal(ResultStatus.kOk, copy.getFieldValue(1, ref idsCopy));
            // Adding 2.5 and 3 to the copy's lists is the probe; if the lists were shared, the
            // source's lists would show them too.
            widthsCopy.Add(2.5);
            ((BrxIntSortedArray)idsCopy).addSorted(3);
            Assert.Equal(new[] { 1.5 }, widthsSource);
            Assert.Equal(new[] { 7 }, idsSource);
            Assert.Equal(new[] { 1.5, 2.5 }, widthsCopy);
            // addSorted keeps ascending order, so 3 lands before the copied 7, giving [3, 7].
            Assert.Equal(new[] { 3, 7 }, idsCopy);
        }

        // An object's handle set to refer to one item and then to another leads to the one set
        // last.
        [Fact]
        public void SetReferenceLeadsTheHandleToTheNewItem()
        {
            // One item owns the reference, and the other two are its successive targets.
            TypeItem owner = new TypeItem(), first = new TypeItem(), second = new TypeItem();
            foreach (TypeItem item in new[] { owner, first, second })
                item.getHandle().setNewId();
            // The handle to be set is made apart from any item; true is passed to its constructor
            // as it stands.
            var handle = new BrxHandle(true);

            // One setReference call sets both the handle's id and its ObjectData, as the next two
            // asserts check.
            Assert.Equal(ResultStatus.kOk, owner.setReference(handle, first));
            Assert.True(handle.equals(first.getHandle()));
            Assert.Same(first, handle.ObjectData);
            // The second call must replace both the id and ObjectData rather than keep the first
            // target.
            Assert.Equal(ResultStatus.kOk, owner.setReference(handle, second));
            Assert.True(handle.equals(second.getHandle()));
            Assert.Same(second, handle.ObjectData);
        }

        // Two quantities whose overridden fields hold different values do not compare as the
        // same, whichever side made the override.
        [Fact]
        public void QuantitiesWithDifferentOverriddenValuesDiffer()
        {
            // Builds an int-id quantity with area at index 0 and volume at index 1, and records
            // the given number in ModifiedFields.
            BrxQuantityIntIdData withValues(double area, double volume, int overridden)
            {
                var data = new BrxQuantityIntIdData();
                // DataIndex is set to match each field's position in FieldArray, 0 and 1.
                var areaField = new BrxFieldDefinitionDataDouble { DataField = (Fields)1, DataIndex = 0 };
                var volumeField = new BrxFieldDefinitionDataDouble { DataField = (Fields)2, DataIndex = 1 };
                foreach (BrxFieldDefinitionData definition in new BrxFieldDefinitionData[] { areaField, volumeField })
                {
                    BrxFieldData field = definition.createFieldData();
                    field.FieldDefinitionData = definition;
                    data.FieldArray.Add(field);
                }
                data.setFieldValue(0, area);
                data.setFieldValue(1, volume);
                // addSorted puts the given marker, 1 or 2, into the sorted ModifiedFields list.
                data.ModifiedFields.addSorted(overridden);
                return data;
            }

            // ours and theirs agree on area 10.0 but differ on volume, 5.0 against 8.0, and each
            // marks a different field.
            BrxQuantityIntIdData ours = withValues(10.0, 5.0, 1), theirs = withValues(10.0, 8.0, 2);
            // 1 means they differ, and the check is made from both sides because each side marks a
            // different field.
            Assert.Equal(1, ours.CompareOverrides(theirs));
            Assert.Equal(1, theirs.CompareOverrides(ours));
            // The same values, 10.0 and 5.0, with only the marker changed give 0, so a differing
            // marker alone does not make two quantities differ.
            Assert.Equal(0, ours.CompareOverrides(withValues(10.0, 5.0, 2)));
        }

        // The geometry manager caches an element's profile per level until it is initialised
        // again for the next calculation.
        [Fact]
        public void GeometryManagerCachesElementProfilesUntilInit()
        {
            // A new GUID in the name gives each run its own temp model file.
            string path = Path.Combine(Path.GetTempPath(), "p002_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // Two levels and one element, the material with id 30, are enough to cache a profile
            // per level for one element.
            File.WriteAllText(path, "<model title=\"p002\"><level id=\"1\" name=\"L1\"/><level id=\"2\" name=\"L2\"/>"
                + "<material id=\"30\" name=\"Brick\"/></model>");
            try
            {
                // The XML file is opened as a document, and ids 1, 2 and 30 find the elements
                // written above.
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                var level1 = (Level)document.GetElement(new ElementId(1));
                var level2 = (Level)document.GetElement(new ElementId(2));
                Element element = document.GetElement(new ElementId(30));
                BrxFullGeometryManager manager = BrxFullGeometryManager.instance();
                // init starts a calculation on the manager before any profile is added.
                manager.init();

                var profile = new BrxGeProfile();
                BrxGeProfile found = null;
                // The profile is stored under the pair of element and level1.
                Assert.Equal(ResultStatus.kOk, manager.addElementProfile(element, level1, profile));
                Assert.Equal(ResultStatus.kOk, manager.getElementProfile(element, level1, ref found));
                Assert.Same(profile, found);
                // Nothing is cached for the same element on level2, so the lookup reports kFail.
                Assert.Equal(ResultStatus.kFail, manager.getElementProfile(element, level2, ref found));

                // done ends the calculation and init starts the next one; after the pair, the
                // cached profile is gone.
                manager.done();
                manager.init();
                Assert.Equal(ResultStatus.kFail, manager.getElementProfile(element, level1, ref found));
                // A failed lookup also sets the ref argument to null instead of leaving the
                // earlier profile in it.
                Assert.Null(found);
            }
            finally
            {
                // The delete is in finally, so a failing assertion does not leave the temp file
                // behind.
                File.Delete(path);
            }
        }

        // The element-id maps keep what is added under its key, in key order.
        [Fact]
        public void ElementIdMapsKeepValuesUnderTheirKeys()
        {
            // Both maps and the id array are disposed by their using blocks.
            using (var map = new BrxElementIdToElementIdArrayMap())
            using (var ids = new BrxElementIdArray())
            {
                map.add(new ElementId(20), new ElementId(5));
                map.add(new ElementId(10), new ElementId(7));
                // Key 20 is added a second time with another value; the value joins that key's
                // list rather than making a new entry.
                map.add(new ElementId(20), new ElementId(6));
                // Three adds give only two keys, 10 and 20.
                Assert.Equal(2, map.Count);
                // Index 0 holds key 10 although it was added after 20, so keys are kept in
                // ascending order.
                Assert.Equal(10, map.getElementIdAt(0).IntegerValue);
                // getAt fills the given array with the two values stored under key 20, 5 and 6.
                Assert.Equal(ResultStatus.kOk, map.getAt(new ElementId(20), ids));
                Assert.Equal(2, ids.Count);
            }

            using (var map = new BrxElementIdToObjectMap())
            {
                // The values of this map are plain objects, strings here.
                map.add(new ElementId(20), "b");
                map.add(new ElementId(10), "a");
                Assert.Equal("b", map.getAt(new ElementId(20)));
                // remove reports kOk for a present key and drops it, leaving one entry.
                Assert.Equal(ResultStatus.kOk, map.remove(new ElementId(10)));
                Assert.Equal(1, map.Count);
            }
        }

        // A parameter group made on demand is found again by its name, and a family parameter
        // added for it is found by its name with its id and group.
        [Fact]
        public void ParameterDefinitionsAreFoundByNameWithTheirIdAndGroup()
        {
            using (var groups = new BrxParameterDefinitionGroupArray())
            {
                // true creates the group on demand; the lookup with false must then return that
                // same object rather than make another.
                BrxParameterDefinitionGroup group = groups.getGroupByName("p002 group", true);
                Assert.Same(group, groups.getGroupByName("p002 group", false));
                // The Parameters value is cast from 3; it and the group are stored on the new
                // definition.
                groups.ParameterDefinitionArray.addParameterDefinitionFamily("Finish", (Parameters)3, group);

                BrxParameterDefinition definition = groups.ParameterDefinitionArray.getParameterDefinitionByName("Finish");
                Assert.Equal("Finish", definition.Name);
                // Id1 carries the cast number, 3.
                Assert.Equal(3, definition.Id.Id1);
                Assert.Same(group, definition.ParameterGroup);
            }
        }

        // A family parameter found on one element is reported not found on an element that lacks
        // it, as it is before the first element was asked.
        [Fact]
        public void FamilyParameterIsNotFoundOnAnElementWithoutIt()
        {
            string path = Path.Combine(Path.GetTempPath(), "p002_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // Material 30 carries a Finish parameter set to Oak; material 31 has none.
            File.WriteAllText(path, "<model title=\"p002\"><material id=\"30\" name=\"Brick\"><param name=\"Finish\" value=\"Oak\"/></material>"
                + "<material id=\"31\" name=\"Glass\"/></model>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (var groups = new BrxParameterDefinitionGroupArray())
                {
                    groups.ParameterDefinitionArray.addParameterDefinitionFamily("Finish", (Parameters)3, groups.getGroupByName("p002 group", true));
                    BrxParameterDefinition definition = groups.ParameterDefinitionArray.getParameterDefinitionByName("Finish");
                    Parameter parameter = null;
                    // The element without Finish is asked first and gives kNotFound.
                    Assert.Equal(ResultStatus.kNotFound, definition.getParameter(document.GetElement(new ElementId(31)), false, ref parameter));
                    // On element 30 the parameter is found and returned through ref.
                    Assert.Equal(ResultStatus.kOk, definition.getParameter(document.GetElement(new ElementId(30)), false, ref parameter));
                    Assert.Equal("Oak", parameter.AsString());
                    // Asking element 31 again after 30 must not hand back the parameter found
                    // before: the status is kNotFound and the ref is reset to null.
                    Assert.Equal(ResultStatus.kNotFound, definition.getParameter(document.GetElement(new ElementId(31)), false, ref parameter));
                    Assert.Null(parameter);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Contour detection on a level with four walls around a room reports success, with the
        // four walls found and a profile for each.
        [Fact]
        public void ContourDetectionOnALevelWithWallsReportsSuccess()
        {
            string path = Path.Combine(Path.GetTempPath(), "p002_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // Four walls of type 30, each 10 high, run end to end round a 20 by 10 rectangle on
            // level 20.
            File.WriteAllText(path, "<model title=\"p002\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\"/></wallType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"20,0,0\"/></wall>"
                + "<wall id=\"101\" type=\"30\" level=\"20\" height=\"10\"><line from=\"20,0,0\" to=\"20,10,0\"/></wall>"
                + "<wall id=\"102\" type=\"30\" level=\"20\" height=\"10\"><line from=\"20,10,0\" to=\"0,10,0\"/></wall>"
                + "<wall id=\"103\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,10,0\" to=\"0,0,0\"/></wall></model>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                // The BrxContext covers every call that uses the document and is disposed
                // afterwards.
                using (new BrxContext(document))
                using (BrxElementIdArray elements = new BrxElementIdArray())
                {
                    // bottom and top are passed by ref, starting at 0 and 10, the wall height.
                    double bottom = 0, top = 10;
                    var profiles = new System.Collections.Generic.List<BrxGeProfile>();
                    // The fourth argument is null and the last is a fresh empty profile, both
                    // passed as they stand.
                    Assert.Equal(ResultStatus.kOk, BrxContourDetectionManager.instance().detectElementsCountoursOnLevel(
                        (Level)document.GetElement(new ElementId(20)), ref bottom, ref top, null, elements, profiles, new BrxGeProfile()));
                    // Each found wall is added to elements, and its profile to profiles.
                    Assert.Equal(4, elements.Count);
                    Assert.Equal(4, profiles.Count);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Four model lines round a 20 x 10 ft rectangle, drawn on a horizontal sketch plane whose
        // normal points down, give one contour where they lie.
        [Fact]
        public void CurvesOnADownwardFacingHorizontalPlaneGiveTheirContourWhereTheyLie()
        {
            // Host.Open runs the callback against the shared room model from BrxUtilsTests.
            Host.Open(BrxUtilsTests.RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new BrxContext(doc))
                {
                    // The plane passes through the origin with normal -Z, so it is horizontal but
                    // faces down.
                    SketchPlane plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, XYZ.Zero));
                    XYZ[] corners = { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 10, 0), new XYZ(0, 10, 0) };
                    ElementArray lines = new ElementArray();
                    for (int i = 0; i < 4; i++)
                        lines.Append(doc.Create.NewModelCurve(Line.CreateBound(corners[i], corners[(i + 1) % 4]), plane));
                    var curves = new System.Collections.Generic.List<ElementArray>();
                    var contours = new System.Collections.Generic.List<BrxGeRing>();
                    // filterCurveCountours fills curves and contours from the four model curves.
                    Assert.Equal(ResultStatus.kOk, BrxContourDetectionManager.instance().filterCurveCountours(lines, curves, contours));
                    Assert.Single(contours);
                    // (20,5,0) lies on the rectangle's east side, so a distance of 0 to six places
                    // shows the contour sits where the lines were drawn, not mirrored by the
                    // downward normal.
                    Assert.Equal(0.0, contours[0].distanceFromPointToRing(new XYZ(20, 5, 0)), 6);
                }
            });
        }

        // Data written through the extensible-storage buffer lands on the storage element given
        // at its end, which reads it back.
        [Fact]
        public void ExtensibleStorageBufferWritesToTheElementGiven()
        {
            Host.Open(BrxUtilsTests.RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new BrxContext(doc))
                {
                    // given keeps the created storage element, and elem is the ref variable handed
                    // to endSetParametersES, which is compared with given afterwards.
                    Element given = Autodesk.Revit.DB.ExtensibleStorage.DataStorage.Create(doc), elem = given;
                    using (var data = new BrxExtensibleStorageBufferData())
                    {
                        // Writing goes beginSetParameters, addParameter, endSetParameters and then
                        // endSetParametersES on the element; 1 is passed to the first call as it
                        // stands.
                        data.beginSetParameters(1);
                        Assert.Equal(ResultStatus.kOk, data.addParameter("Wall 1"));
                        data.endSetParameters();
                        Assert.Equal(ResultStatus.kOk, data.endSetParametersES(ref elem));
                    }
                    // The call leaves elem as the element given rather than putting in a new one.
                    Assert.Same(given, elem);
                    using (var data = new BrxExtensibleStorageBufferData())
                    {
                        int version = 0;
                        string text = null;
                        // Reading mirrors the write: beginGetParametersES on the element, then
                        // beginGetParameters for the version, then getParameter for the value.
                        data.beginGetParametersES(given);
                        Assert.Equal(ResultStatus.kOk, data.beginGetParameters(ref version));
                        Assert.Equal(ResultStatus.kOk, data.getParameter(ref text));
                        Assert.Equal("Wall 1", text);
                    }
                }
            });
        }

        // A family's type dictionary whose first type cannot be read, while the last one can, does
        // not report its opening as a success.
        [Fact]
        public void AFamilyTypeDictionaryWithATypeThatFailsToReadDoesNotOpenWithSuccess()
        {
            // Family 200 has two symbols, and Plain comes before Oak.
            Host.Open("<model title=\"p002 family\"><family id=\"200\" name=\"Panel\"><symbol id=\"201\" name=\"Plain\"/><symbol id=\"202\" name=\"Oak\"/></family></model>", uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new BrxContext(doc))
                {
                    // The family wrapper is made with the annotation symbol type and an invalid
                    // family id, as passed.
                    var family = new BrxFamily((Family)doc.GetElement(new ElementId(200)), BrxFamily.Type.kAnnotationSymbolType, FamilyId.kInvalid);
                    // OakItem is the item prototype, so each symbol is read through
                    // OakItem.getParameters.
                    var dictionary = new BrxDictionaryFamilyTypeData("p002 panels", new OakItem(), family);
                    // Plain fails to read while Oak succeeds, and open must report kFail rather
                    // than the last type's success.
                    Assert.Equal(ResultStatus.kFail, dictionary.open());
                }
            });
        }

        /// <summary>A dictionary item that reads only a type named "Oak".</summary>
        private sealed class OakItem : BrxDictionaryItemData
        {
            /// <summary>
            /// A fresh OakItem is returned whatever data type is asked for.
            /// </summary>
            public override object createNew(NewDataType newDataType) => new OakItem();
            /// <summary>
            /// Only an element named Oak reads with kOk, so in this family the Plain symbol's read
            /// fails.
            /// </summary>
            public override ResultStatus getParameters(BrxPersistencyContext context) =>
                context.Element.Name == "Oak" ? ResultStatus.kOk : ResultStatus.kFail;
        }

        /// <summary>A dictionary item with no data of its own.</summary>
        private sealed class TypeItem : BrxDictionaryItemData
        {
            /// <summary>
            /// A fresh TypeItem is returned whatever data type is asked for.
            /// </summary>
            public override object createNew(NewDataType newDataType) => new TypeItem();
        }
    }
}
