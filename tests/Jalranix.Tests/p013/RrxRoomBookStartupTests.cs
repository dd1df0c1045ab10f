using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxRoomBookStartupTests
    {
        const string Model = "<model title=\"p013\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wall id=\"100\" name=\"Wall\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall></model>";

        // The host starts the framework module first; its resources (the base ones) stay
        // registered after it shuts down again.
        static RrxRoomBookStartupTests()
        {
            RrxCommonApp common = new RrxCommonApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            common.OnStartup(host);
            common.OnShutdown(host);
        }

        // The Room Book module starts in the host and puts its commands on its ribbon panel.
        [Fact]
        public void StartupPutsTheRoomBookCommandsOnItsPanel()
        {
            RrxRoomBookInternationalApp app = new RrxRoomBookInternationalApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            Assert.Same(app, RrxRoomBookInternationalApp.getApplication());
            List<string> classes = new List<string>();
            foreach (RibbonPanel panel in host.Panels)
                foreach (RibbonItem item in panel.GetItems())
                {
                    if (item is PushButton)
                        classes.Add(((PushButton)item).ClassName);
                    if (item is PulldownButton)
                        foreach (PushButton button in ((PulldownButton)item).GetItems())
                            classes.Add(button.ClassName);
                }
            foreach (string cmd in new[] { "RrxCalculationStyleCmd", "RrxCalculationOptionsCmd", "RrxApplyMaterialStyleCmd", "RrxMaterialStyleCmd",
                "RrxCalculationToggleQIDCmd", "RrxCalculationToggleFinishSymCmd", "RrxChangeUILanguageRBICmd" })
                Assert.Contains("Jalranix.RrxApplication." + cmd, classes);
            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
        }

        // The toggle commands run through the module: started, run in the active document, ended;
        // with no calculation there is nothing placed to show or hide.
        [Fact]
        public void ToggleCommandsRunThroughTheModule()
        {
            Host.Open(Model, app =>
            {
                string message = "";
                Assert.Equal(Result.Failed, new RrxCalculationToggleQIDCmd().Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                Assert.Equal(Result.Failed, new RrxCalculationToggleFinishSymCmd().Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                Assert.Null(RrxExternalCommand.getActiveCommand());
            }, new RrxRoomBookInternationalApp());
        }

        // Quantity ids made while a dialog records are taken back when it is cancelled; a manual
        // area keeps one id per element it counts. Run outside a command, the test clears the
        // caches as a command's end does (the plan views it cached, none, would stand for the
        // next test's model).
        [Fact]
        public void QuantityIdsFollowRecordingAndTheCountOfAManualArea()
        {
            Host.Open(Model, app =>
            {
                using (new RrxContext(app.ActiveUIDocument.Document))
                    try
                    {
                        checkQuantityIds(app.ActiveUIDocument.Document);
                    }
                    finally
                    {
                        RrxCacheManager.instance().reset();
                    }
            });
        }

        static void checkQuantityIds(Document document)
        {
            RrxQuantityIdManager manager = RrxQuantityIdManager.instance();
            manager.resetIdsCache();
            Element wall = document.GetElement(new ElementId(100));

            manager.startRecordingNewIds();
            RrxQuantityIdData data = null;
            Assert.Equal(ResultStatus.kOk, manager.createQuantityId(7, wall, null, ref data));
            RrxQuantityIdData found = null;
            Assert.Equal(ResultStatus.kNotModified, manager.getQuantityId(7, wall, null, ref found));
            Assert.Same(data, found);
            manager.endRecordingNewIds(true);
            Assert.Equal(ResultStatus.kNotFound, manager.getQuantityId(7, wall, null, ref found));

            List<int> ids = new List<int>();
            manager.updateQidsForManualAreas(ids, wall, 3, null);
            Assert.Equal(3, new HashSet<int>(ids).Count);
            manager.updateQidsForManualAreas(ids, wall, 1, null);
            Assert.Single(ids);
            manager.resetIdsCache();
        }

        // Applying a material style lists each room of the project once; the rooms handed in
        // start selected.
        [Fact]
        public void MaterialStyleRowsListEachRoomWithItsSelection()
        {
            Host.Open("<model title=\"p013\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>" + room(200, 0) + room(201, 15) + "</model>", app =>
            {
                Document document = app.ActiveUIDocument.Document;
                using (new RrxContext(document))
                using (RrxRoomMaterialStyleDataArray rows = new RrxRoomMaterialStyleDataArray())
                {
                    ElementArray selected = new ElementArray();
                    selected.Append(document.GetElement(new ElementId(200)));
                    RrxRoomManagerBase.instanceBase().reset();
                    Assert.Equal(ResultStatus.kOk, RrxMaterialsManager.instance().getAllRoomMaterialStyleData(rows, RrxRoomMaterialStyleData.EStatus.kRoomSelection, selected));
                    Assert.Equal(2, rows.size());
                    for (int i = 0; i < rows.size(); i++)
                    {
                        RrxRoomMaterialStyleData data = (RrxRoomMaterialStyleData)rows.getAt(i);
                        Assert.Equal(data.Room.Id.IntegerValue == 200, data.Selected);
                    }
                }
            });
        }

        static string room(int id, int x)
        {
            string[] p = { x + ",0,0", (x + 15) + ",0,0", (x + 15) + ",15,0", x + ",15,0" };
            string loop = "";
            for (int i = 0; i < 4; i++)
                loop += "<segment><line from=\"" + p[i] + "\" to=\"" + p[(i + 1) % 4] + "\"/></segment>";
            return "<room id=\"" + id + "\" name=\"R" + id + "\" number=\"" + id + "\" level=\"20\" height=\"10\"><loop>" + loop + "</loop></room>";
        }

        // Schedule values go only to the schedule parameters of their kind.
        [Fact]
        public void ScheduleParametersTakeOnlyValuesOfTheirKind()
        {
            Host.Open(Model, app =>
            {
                Element wall = app.ActiveUIDocument.Document.GetElement(new ElementId(100));
                RrxScheduleParametersManager schedule = RrxScheduleParametersManager.instance();
                Assert.Equal(ResultStatus.kNotFound, schedule.setParameter(wall, Parameters.kRbiScheduleRoomName, 1.0));
                Assert.Equal(ResultStatus.kNotFound, schedule.setParameter(wall, Parameters.kRbiScheduleSurfaceNet, "text"));
                Assert.Equal(ResultStatus.kNullReference, schedule.setParameter(null, Parameters.kRbiScheduleSurfaceNet, 1.0));
            });
        }

        // Walls are stretched upwards only: the bottom stays, the top rises by the factor.
        [Fact]
        public void StretchGrowsTheBodyOnOneSideOnly()
        {
            RrxBody body = new RrxBody();
            body.extrude(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(0, 1, 0) }, new XYZ(0, 0, 10));
            Assert.Equal(ResultStatus.kOk, body.stretch(XYZ.BasisZ, 1.1));
            List<XYZ> points = new List<XYZ>();
            body.getVertices(points);
            double min = double.MaxValue, max = double.MinValue;
            foreach (XYZ p in points) { min = System.Math.Min(min, p.Z); max = System.Math.Max(max, p.Z); }
            Assert.Equal(0.0, min, 6);
            Assert.Equal(11.0, max, 6);
            Assert.Equal(22.0, body.Volume, 6);
        }

        // The language chosen in the Language dialog is kept in the module's configuration file
        // (Cancel leaves it) and is in force at the next start: read back there, the dialog shows
        // it selected.
        [Fact]
        public void ChosenLanguageIsKeptAndInForceAtTheNextStart()
        {
            RrxRoomBookInternationalApp module = new RrxRoomBookInternationalApp();
            Culture before = Culture.kInvalid;
            string config = null, saved = null, message = "", shown = null;
            try
            {
                Host.Open(Model, app =>
                {
                    // The module's file is known once it has started (the Room Book is the current project).
                    config = RrxApplicationOptions.getXMLConfigurationFile();
                    saved = System.IO.File.ReadAllText(config);
                    before = RrxLocalisation.getUiCulture();
                    Dialogs.Answer(form => { Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem = "German"; Dialogs.Press(form, "OK"); },
                        form => { Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem = "French"; Dialogs.Press(form, "Cancel"); });
                    Assert.Equal(Result.Succeeded, new RrxChangeUILanguageRBICmd().Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                    Assert.Equal(Result.Succeeded, new RrxChangeUILanguageRBICmd().Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                    Assert.Contains("UILanguage=\"deu\"", System.IO.File.ReadAllText(config));
                }, module);

                // The next start stands for a new process: no culture is held and the file is read once more.
                RrxLocalisation.setUiCulture(Culture.kInvalid);
                Host.Open(Model, app =>
                {
                    Dialogs.Answer(form => { shown = (string)Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem; Dialogs.Press(form, "Cancel"); });
                    Assert.Equal(Result.Succeeded, new RrxChangeUILanguageRBICmd().Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                }, module);
                Assert.Equal("German", shown);
                RrxLocalisation.setUiCulture(before);
            }
            finally
            {
                if (saved != null)
                    System.IO.File.WriteAllText(config, saved);
            }
        }

        // A room's circumferences are listed under the room circumference surface type.
        [Fact]
        public void CircumferencesAreListedAsRoomCircumference()
        {
            string file = System.IO.Path.GetTempFileName();
            Host.Open(Model, app =>
            {
                using (new RrxContext(app.ActiveUIDocument.Document))
                using (RrxSurfaceDataArray circumferences = new RrxSurfaceDataArray())
                using (RrxStreamWriterText stream = new RrxStreamWriterText())
                {
                    circumferences.add(new RrxRoomCircumferenceData());
                    stream.createText(file);
                    circumferences.listAllParameters(stream);
                    stream.close();
                }
            });
            string listing = System.IO.File.ReadAllText(file);
            System.IO.File.Delete(file);
            Assert.Contains("RoomSurfaceType: " + Jalranix.RrxUi.RrxUiConvertRmq.roomSurfaceTypeToString(RoomSurfaceType.kRoomCircumference), listing);
        }
    }
}
