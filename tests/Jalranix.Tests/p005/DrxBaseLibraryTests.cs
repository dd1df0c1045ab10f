/*
 * Tests for the base library built on the Revit API: the XML parser reading and writing the add-in
 * configuration into DrxApplicationOptions, the persistency helpers (unique id packing, sorted
 * element id and info arrays, culture-coded strings), document helpers that need an open document,
 * and parameter access by name. Document tests write a small XML model to a temp file, open it
 * through Application.OpenDocumentFile and delete the file in finally. DrxContext makes the open
 * document the one that DrxUtil and the parameters manager work on inside its using block, and no
 * context is current after it is disposed. Edits run inside a Transaction that is rolled back at
 * the end.
 */
using System;
using System.IO;
using System.Xml;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p005
{
    public class DrxConfigurationTests
    {
        private static string WriteTemp(string xml)
        {
            // Each call gets its own file through a GUID in N form, 32 hex digits without hyphens;
            // the caller deletes it.
            string path = Path.Combine(Path.GetTempPath(), "p005_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, xml);
            return path;
        }

        // The add-in's configuration: the UI language of the Configuration element and the default
        // standard of the module whose UID matches.
        [Fact]
        public void ApplicationOptionsReadLanguageAndTheirModulesStandard()
        {
            // With ModuleUID 8 the second Module element is the one read, giving Standard 5 and
            // not 2.
            string path = WriteTemp("<Configuration UILanguage=\"deu\"><Module UID=\"7\" DefaultStandard=\"2\"/><Module UID=\"8\" DefaultStandard=\"5\"/></Configuration>");
            try
            {
                using (DrxApplicationOptions options = new DrxApplicationOptions())
                using (DrxXMLParser parser = new DrxXMLParser())
                {
                    options.ModuleUID = 8;
                    // DataReader is set before init and getData, so getData fills this options
                    // object.
                    parser.DataReader = options;
                    // init returns 0 when the file loads.
                    Assert.Equal(0, parser.init(path));
                    Assert.Equal(ResultStatus.kOk, parser.getData());
                    // The language code deu reads as kGerman.
                    Assert.Equal(Culture.kGerman, options.UiCulture);
                    Assert.Equal(5, options.Standard);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Changing the UI language writes the new language back into the configuration file.
        [Fact]
        public void ParserWritesAnAttributeBackToTheFile()
        {
            string path = WriteTemp("<Configuration UILanguage=\"enu\"><Module UID=\"8\"/></Configuration>");
            try
            {
                using (DrxXMLParser parser = new DrxXMLParser())
                {
                    // WriterInit opens the file for editing; the result is checked on disk only
                    // after WriterSave.
                    Assert.Equal(0, parser.WriterInit(path));
                    Assert.Equal(ResultStatus.kOk, parser.setAttributeValue("/Configuration", "UILanguage", "fra"));
                    // A path that selects no element gives kError.
                    Assert.Equal(ResultStatus.kError, parser.setAttributeValue("/Missing", "UILanguage", "fra"));
                    Assert.Equal(ResultStatus.kOk, parser.WriterSave());
                }
                XmlDocument written = new XmlDocument();
                written.Load(path);
                Assert.Equal("fra", written.DocumentElement.GetAttribute("UILanguage"));
                // Elements that were not touched, such as Module, stay in the written file.
                Assert.NotNull(written.SelectSingleNode("/Configuration/Module"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        // An attribute that is not a number leaves the value and reports it.
        [Fact]
        public void NonNumericAttributeLeavesTheStandard()
        {
            string path = WriteTemp("<Configuration><Module UID=\"8\" DefaultStandard=\"x\"/></Configuration>");
            try
            {
                using (DrxApplicationOptions options = new DrxApplicationOptions())
                using (DrxXMLParser parser = new DrxXMLParser())
                {
                    options.ModuleUID = 8;
                    // The value from before parsing is kept, since x cannot be read as a number.
                    int before = options.Standard;
                    parser.DataReader = options;
                    parser.init(path);
                    parser.getData();
                    Assert.Equal(before, options.Standard);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class DrxPersistencyTests
    {
        // Elements are stored by their unique id packed into 20 bytes, and read back from them.
        [Fact]
        public void UniqueIdPacksIntoTwentyBytesAndBack()
        {
            string uniqueId = "0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0-000004d2";
            byte[] packed = DrxUtil.compressUniqueIdToBytes(uniqueId);
            Assert.Equal(20, packed.Length);
            Assert.Equal(uniqueId, DrxUtil.decompressUniqueIdFromBytes(packed));
            // A string not in the unique id form gives null rather than a shorter array.
            Assert.Null(DrxUtil.compressUniqueIdToBytes("too-short"));
        }

        // Element id sets stay sorted without duplicates, so find and intersect work.
        [Fact]
        public void ElementIdArrayKeepsIdsSortedAndUnique()
        {
            using (DrxElementIdArray ids = new DrxElementIdArray())
            {
                ids.add(30);
                ids.add(10);
                ids.add(20);
                // The repeated 10 is dropped, so Count is 3 and the ids read back in ascending
                // order.
                ids.add(10);
                Assert.Equal(3, ids.Count);
                Assert.Equal(new[] { 10, 20, 30 }, new[] { ids.op_Subscript(0), ids.op_Subscript(1), ids.op_Subscript(2) });
                int index = -1;
                Assert.True(ids.find(20, ref index));
                // find reports true and the position, 1 for 20 in 10, 20, 30.
                Assert.Equal(1, index);
                ids.remove(20);
                Assert.False(ids.find(20, ref index));
                // An index past the end, 5 here, gives -1 instead of throwing.
                Assert.Equal(-1, ids.op_Subscript(5));
            }
        }

        // A string coded per culture gives the text of the culture it is reset to.
        [Fact]
        public void StringCodedByCultureFollowsTheCulture()
        {
            using (DrxStringResource text = new DrxStringResource())
            {
                // The first text is the one shown while no other culture is selected; German is
                // added next to it.
                text.setCodedStringByCulture("Room");
                text.addCodedStringByCulture("Raum", Culture.kGerman);
                Assert.Equal("Room", text.StringValue);
                text.reset(Culture.kGerman);
                // reset switches which culture's text StringValue gives, and kFirst brings back
                // Room.
                Assert.Equal("Raum", text.StringValue);
                text.reset(Culture.kFirst);
                Assert.Equal("Room", text.StringValue);
            }
        }

        // A key added without info gets a null info at its own index, so the keys after it keep
        // theirs.
        [Fact]
        public void InfoSortedArraysKeepInfosWithTheirKeysOnAddSorted()
        {
            int index = 0;
            using (DrxIntInfoSortedArray infos = new DrxIntInfoSortedArray())
            {
                infos.insertSorted(10, "a");
                infos.insertSorted(30, "c");
                // The 32-bit and 64-bit versions behave alike: addSorted returns the new index, 1
                // between 10 and 30, or -1 for a key already present.
                Assert.Equal(1, infos.addSorted(20));
                Assert.Equal(-1, infos.addSorted(30));
                Assert.Null(infos.getAt(20, ref index));
                Assert.Equal("c", infos.getAt(30, ref index));
            }
            using (DrxInt64InfoSortedArray infos = new DrxInt64InfoSortedArray())
            {
                infos.insertSorted(10L, "a");
                infos.insertSorted(30L, "c");
                Assert.Equal(1, infos.addSorted(20L));
                Assert.Null(infos.getAt(20L, ref index));
                Assert.Equal("c", infos.getAt(30L, ref index));
            }
        }
    }

    public class DrxDocumentTests
    {
        // Families of the open document are found by name, with or without the file extension.
        [Fact]
        public void LoadedFamilyIsFoundByItsFileName()
        {
            string path = Path.Combine(Path.GetTempPath(), "p005_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p005\"><family name=\"RoomTag\" category=\"OST_RoomTags\"><symbol name=\"Standard\"/></family></model>");
            try
            {
                // The model file holds one family, RoomTag, with one symbol, and is opened as the
                // document.
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                // While this block runs, DrxContext makes the document the one DrxUtil works on.
                using (new DrxContext(document))
                {
                    Family family = null;
                    // The .rfa extension is ignored in the comparison, so RoomTag.rfa finds the
                    // family named RoomTag.
                    Assert.Equal(ResultStatus.kOk, DrxUtil.isFamilyLoaded("RoomTag.rfa", ref family));
                    Assert.Equal("RoomTag", family.Name);
                    Assert.True(DrxUtil.isFamilyLoaded("RoomTag"));
                    // A miss gives kFamilyNotFound and sets family back to null, clearing the
                    // value of the earlier hit.
                    Assert.Equal(ResultStatus.kFamilyNotFound, DrxUtil.isFamilyLoaded("AreaTag.rfa", ref family));
                    Assert.Null(family);
                }
                // Disposing the context leaves no current context.
                Assert.Null(DrxContext.currentContext());
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Numbers are shown in the open document's units through the family's unit converter
        // (12.5 square feet, the internal unit, are 1.16 square metres).
        [Fact]
        public void AreasAreShownInTheDocumentUnits()
        {
            string path = Path.Combine(Path.GetTempPath(), "p005_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p005\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/></model>");
            try
            {
                using (new DrxContext(new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path)))
                {
                    string text = null;
                    // 12.5 square feet times 0.09290304 is 1.1613 square metres, shown rounded to
                    // two decimals as 1.16.
                    Assert.Equal(ResultStatus.kOk, DrxUtilDb.unitConverter.toString(Jalranix.DrxEnums.Units.kArea, 12.5, ref text));
                    Assert.Equal("1.16", text);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        // A wall that carries its constraints is a wall of its own, no infill of a demolished door.
        [Fact]
        public void ConstrainedWallIsNoInfill()
        {
            string path = Path.Combine(Path.GetTempPath(), "p005_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p005\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/><wallType id=\"30\" name=\"W\"/>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall></model>");
            try
            {
                // The wall is read straight from the opened document by its id, 100; no DrxContext
                // is set up for this check.
                Element wall = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path).GetElement(new ElementId(100));
                Assert.False(DrxUtil.isWallReplacementOfDemolishedFilling(wall));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

namespace Jalranix.Tests.p005
{
    using Autodesk.Revit.DB.Architecture;
    using Jalranix.DrxParameters;

    public class DrxParameterTests
    {
        /// <summary>
        /// Writes a model with one level and one room that carries a text parameter Comments and an
        /// integer parameter Seats of 4, then opens it; the caller deletes the file at path.
        /// </summary>
        private static Document Open(out string path)
        {
            path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p005_" + System.Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(path, "<model title=\"p005\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
                + "<room id=\"20\" level=\"10\" name=\"Office\" number=\"1\"><param name=\"Comments\" value=\"north side\"/><param name=\"Seats\" type=\"int\" value=\"4\"/></room></model>");
            return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
        }

        // Parameters are read and written by name through the parameters manager.
        [Fact]
        public void ParametersManagerReadsAndWritesByName()
        {
            string path;
            Document document = Open(out path);
            try
            {
                using (new DrxContext(document))
                using (Transaction transaction = new Transaction(document, "p005"))
                {
                    // Changing a parameter needs an open transaction; it is rolled back at the
                    // end, so the document's values stay as loaded.
                    transaction.Start();
                    Element room = document.GetElement(new ElementId(20));
                    string comments = null;
                    Assert.Equal(ResultStatus.kOk, DrxParametersManager.instance().getParameter(room, "Comments", ref comments));
                    Assert.Equal("north side", comments);
                    // setParameter writes by name, and the next getParameter sees the new text at
                    // once.
                    Assert.Equal(ResultStatus.kOk, DrxParametersManager.instance().setParameter(room, "Comments", "south side"));
                    DrxParametersManager.instance().getParameter(room, "Comments", ref comments);
                    Assert.Equal("south side", comments);
                    // An unknown parameter name gives kNotFound.
                    Assert.Equal(ResultStatus.kNotFound, DrxParametersManager.instance().getParameter(room, "Missing", ref comments));
                    transaction.RollBack();
                }
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        // An element's parameters are captured before an import and written back after it.
        [Fact]
        public void ParameterDataArrayRestoresCapturedValues()
        {
            string path;
            Document document = Open(out path);
            try
            {
                using (new DrxContext(document))
                using (Transaction transaction = new Transaction(document, "p005"))
                using (DrxParameterDataArray captured = new DrxParameterDataArray())
                using (DrxPersistencyContext context = new DrxPersistencyContext(PersistencyType.kElementParametersImport))
                {
                    transaction.Start();
                    Element room = document.GetElement(new ElementId(20));
                    // The context carries the element whose parameters are captured and later
                    // restored.
                    context.Element = room;
                    // getParameters copies the room's current values, so later changes to the room
                    // leave the copy as it was.
                    captured.getParameters(context);
                    Assert.NotNull(captured.get("Comments"));

                    room.LookupParameter("Comments").Set("changed");
                    room.LookupParameter("Seats").Set(9);
                    // setParameters writes the captured values back, restoring both the text and
                    // the integer.
                    captured.setParameters(context);
                    Assert.Equal("north side", room.LookupParameter("Comments").AsString());
                    Assert.Equal(4, room.LookupParameter("Seats").AsInteger());
                    transaction.RollBack();
                }
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
