// Revit API stand-in: Autodesk.Revit.ApplicationServices (Application, ControlledApplication) and
// Autodesk.Revit.Creation (Application, Document): the session, its open documents and events,
// the shared-parameter file, and element creation.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Structure = Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, German = 1, Spanish = 2, French = 3, Italian = 4, Dutch = 5, Chinese_Simplified = 6, Chinese_Traditional = 7, Japanese = 8, Korean = 9, Russian = 10, Czech = 11, Polish = 12, Hungarian = 13, Brazilian_Portuguese = 14, English_GB = 15 }
    public enum ProductType { Unknown, Revit, MEP, Architecture, Structure, LT }

    public partial class Application
    {
        internal readonly List<Document> mDocuments = new List<Document>();
        public Application() { Create = new Creation.Application(this); }
        public Creation.Application Create { get; }
        public DocumentSet Documents { get { var s = new DocumentSet(); foreach (var d in mDocuments) s.Insert(d); return s; } }
        /// <summary>
        /// Settable in this stub, unlike Revit, where VersionNumber is read-only and reports the
        /// running release.
        /// </summary>
        public string VersionNumber { get; set; } = "2021";
        public string VersionName => "Revit " + VersionNumber;
        public string VersionBuild { get; set; } = "stand-in";
        /// <summary>
        /// Always Revit in this stub, whereas Revit reports the product actually running.
        /// </summary>
        public ProductType Product => ProductType.Revit;
        public LanguageType Language { get; set; } = LanguageType.English_USA;
        public string SharedParametersFilename { get; set; } = "";
        /// <summary>
        /// The system temporary folder stands in for the current user's Revit data folder that
        /// Revit returns.
        /// </summary>
        public string CurrentUsersDataFolderPath => System.IO.Path.GetTempPath();
        public double ShortCurveTolerance => 1.0 / 256;
        /// <summary>
        /// Always true in this stub, unlike Revit, where an object reports false once it is no
        /// longer valid.
        /// </summary>
        public bool IsValidObject => true;

        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;
        public event EventHandler<DocumentPrintingEventArgs> DocumentPrinting;
        public event EventHandler<DocumentPrintedEventArgs> DocumentPrinted;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<FileImportingEventArgs> FileImporting;
        public event EventHandler<FileImportedEventArgs> FileImported;
        public event EventHandler<FileExportingEventArgs> FileExporting;
        public event EventHandler<FileExportedEventArgs> FileExported;
        public event EventHandler<ViewPrintingEventArgs> ViewPrinting;
        public event EventHandler<ViewPrintedEventArgs> ViewPrinted;
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        readonly List<string> mJournal = new List<string>();
        /// <summary>
        /// The comment is kept only in an in-memory list, unlike Revit, which writes it to the
        /// session's journal file.
        /// </summary>
        public void WriteJournalComment(string comment, bool timeStamp) => mJournal.Add((timeStamp ? DateTime.Now.ToString("s") + " " : "") + comment);
        /// <summary>Revit's library paths, and the building, room and area book libraries their installers
        /// register: the family files ship beside the add-in that asks (the folder ends with a separator,
        /// as the add-in joins file names to it).</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IDictionary<string, string> GetLibraryPaths()
        {
            string addin = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location) + System.IO.Path.DirectorySeparatorChar;
            return new Dictionary<string, string> { { "Imperial Library", System.IO.Path.GetTempPath() }, { "Buildingbook Library", addin },
                { "Roombook Library", addin }, { "Areabook Library", addin } };
        }
        internal void RaiseDocumentChanged(DocumentChangedEventArgs a) => DocumentChanged?.Invoke(this, a);
        /// <summary>The host calls this for a user's export of the document to path: FileExporting, then
        /// the export itself unless a handler cancelled it, then FileExported with its status (raised
        /// too when the export failed or was cancelled). True when the export was made.</summary>
        public bool ExportFile(Document doc, string path, Action export)
        {
            var a = new FileExportingEventArgs { Document = doc, Path = path };
            FileExporting?.Invoke(this, a);
            var status = RevitAPIEventStatus.Failed;
            try
            {
                if (a.IsCancelled()) status = RevitAPIEventStatus.Cancelled;
                else { export(); status = RevitAPIEventStatus.Succeeded; }
            }
            finally { FileExported?.Invoke(this, new FileExportedEventArgs { Document = doc, Path = path, Status = status }); }
            return status == RevitAPIEventStatus.Succeeded;
        }

        /// <summary>Opens a model from its plain XML file (see ModelReader); raises DocumentOpening/Opened.</summary>
        public Document OpenDocumentFile(string path)
        {
            DocumentOpening?.Invoke(this, new DocumentOpeningEventArgs { PathName = path });
            var doc = new Document(this, path);
            ModelReader.Read(doc, path);
            mDocuments.Add(doc);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs { Document = doc });
            return doc;
        }
        /// <summary>
        /// The template file name is ignored in this stub, unlike Revit, which builds the new
        /// project from that template; the document starts empty.
        /// </summary>
        public Document NewProjectDocument(string templateFileName)
        {
            DocumentCreating?.Invoke(this, new DocumentCreatingEventArgs());
            var doc = new Document(this, null);
            mDocuments.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs { Document = doc });
            return doc;
        }
        /// <summary>Closes a document; raises DocumentClosing/Closed.</summary>
        public bool CloseDocument(Document doc)
        {
            var a = new DocumentClosingEventArgs { Document = doc };
            DocumentClosing?.Invoke(this, a);
            if (a.IsCancelled()) return false;
            mDocuments.Remove(doc);
            DocumentClosed?.Invoke(this, new DocumentClosedEventArgs { DocumentId = a.DocumentId });
            return true;
        }

        /// <summary>Reads the shared-parameter file named by SharedParametersFilename; null when there is none on disk.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (!System.IO.File.Exists(SharedParametersFilename)) return null;
            return DefinitionFile.Open(SharedParametersFilename);
        }
    }

    /// <summary>The application as add-ins see it at start-up: the same session and events.</summary>
    public partial class ControlledApplication
    {
        internal readonly Application mApp;
        internal ControlledApplication(Application app) { mApp = app; }
        public Creation.Application Create => mApp.Create;
        public string VersionNumber => mApp.VersionNumber;
        public string VersionName => mApp.VersionName;
        public string VersionBuild => mApp.VersionBuild;
        public LanguageType Language => mApp.Language;
        public ProductType Product => mApp.Product;
        public string SharedParametersFilename { get => mApp.SharedParametersFilename; set => mApp.SharedParametersFilename = value; }
        public string CurrentUsersDataFolderPath => mApp.CurrentUsersDataFolderPath;
        public DefinitionFile OpenSharedParameterFile() => mApp.OpenSharedParameterFile();
        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating { add => mApp.DocumentCreating += value; remove => mApp.DocumentCreating -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => mApp.DocumentCreated += value; remove => mApp.DocumentCreated -= value; }
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening { add => mApp.DocumentOpening += value; remove => mApp.DocumentOpening -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => mApp.DocumentOpened += value; remove => mApp.DocumentOpened -= value; }
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add => mApp.DocumentSaving += value; remove => mApp.DocumentSaving -= value; }
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved { add => mApp.DocumentSaved += value; remove => mApp.DocumentSaved -= value; }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add => mApp.DocumentSavingAs += value; remove => mApp.DocumentSavingAs -= value; }
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs { add => mApp.DocumentSavedAs += value; remove => mApp.DocumentSavedAs -= value; }
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral { add => mApp.DocumentSynchronizingWithCentral += value; remove => mApp.DocumentSynchronizingWithCentral -= value; }
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral { add => mApp.DocumentSynchronizedWithCentral += value; remove => mApp.DocumentSynchronizedWithCentral -= value; }
        public event EventHandler<DocumentPrintingEventArgs> DocumentPrinting { add => mApp.DocumentPrinting += value; remove => mApp.DocumentPrinting -= value; }
        public event EventHandler<DocumentPrintedEventArgs> DocumentPrinted { add => mApp.DocumentPrinted += value; remove => mApp.DocumentPrinted -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => mApp.DocumentClosing += value; remove => mApp.DocumentClosing -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => mApp.DocumentClosed += value; remove => mApp.DocumentClosed -= value; }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => mApp.DocumentChanged += value; remove => mApp.DocumentChanged -= value; }
        public event EventHandler<FileImportingEventArgs> FileImporting { add => mApp.FileImporting += value; remove => mApp.FileImporting -= value; }
        public event EventHandler<FileImportedEventArgs> FileImported { add => mApp.FileImported += value; remove => mApp.FileImported -= value; }
        public event EventHandler<FileExportingEventArgs> FileExporting { add => mApp.FileExporting += value; remove => mApp.FileExporting -= value; }
        public event EventHandler<FileExportedEventArgs> FileExported { add => mApp.FileExported += value; remove => mApp.FileExported -= value; }
        public event EventHandler<ViewPrintingEventArgs> ViewPrinting { add => mApp.ViewPrinting += value; remove => mApp.ViewPrinting -= value; }
        public event EventHandler<ViewPrintedEventArgs> ViewPrinted { add => mApp.ViewPrinted += value; remove => mApp.ViewPrinted -= value; }
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing { add => mApp.FailuresProcessing += value; remove => mApp.FailuresProcessing -= value; }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class DocumentSet : ObjectSet<Document> { }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        readonly ApplicationServices.Application mApp;
        internal Application(ApplicationServices.Application app) { mApp = app; }
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet c) => new InstanceBinding(c);
        public InstanceBinding NewInstanceBinding() => new InstanceBinding();
        public CurveArray NewCurveArray() => new CurveArray();
        public XYZ NewXYZ(double x, double y, double z) => new XYZ(x, y, z);
        public Options NewGeometryOptions() => new Options();
        public UV NewUV(double u, double v) => new UV(u, v);
        public ViewSet NewViewSet() => new ViewSet();
    }

    /// <summary>Creates elements in a document.</summary>
    public partial class Document
    {
        readonly DB.Document mDoc;
        internal Document(DB.Document doc) { mDoc = doc; }
        public Floor NewFloor(CurveArray profile, bool structural) => NewFloor(profile, null, null, structural);
        /// <summary>
        /// The structural flag is ignored, and the profile is not checked for a closed loop, unlike
        /// Revit, which throws for an open profile.
        /// </summary>
        public Floor NewFloor(CurveArray profile, FloorType type, Level level, bool structural)
        {
            var f = mDoc.Add(new Floor { LevelId = level?.Id ?? mDoc.mElements.Values.OfType<Level>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId }, BuiltInCategory.OST_Floors);
            f.mSketch.Append(profile);
            f.mTypeId = type?.Id ?? mDoc.mElements.Values.OfType<FloorType>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            f.AddComputed(BuiltInParameter.HOST_AREA_COMPUTED, StorageType.Double, () => f.SketchArea());
            return f;
        }
        public ModelCurve NewModelCurve(Curve c, SketchPlane plane)
        {
            // Every curve that is not an Arc becomes a ModelLine, and the curve is not checked
            // against the sketch plane, unlike Revit, whose subclass follows the curve's kind and
            // which throws for a curve off the plane.
            ModelCurve m = c is Arc ? (ModelCurve)new ModelArc() : new ModelLine();
            mDoc.Add(m, BuiltInCategory.OST_Lines); m.GeometryCurve = c; m.SketchPlane = plane;
            return m;
        }
        public ModelCurveArray NewModelCurveArray(CurveArray curves, SketchPlane plane) { var a = new ModelCurveArray(); foreach (var c in curves) a.Append(NewModelCurve(c, plane)); return a; }
        public DetailCurve NewDetailCurve(View view, Curve c)
        {
            // Every curve that is not an Arc becomes a DetailLine, unlike Revit, whose detail
            // curve subclass follows the curve's kind.
            DetailCurve d = c is Arc ? (DetailCurve)new DetailArc() : new DetailLine();
            mDoc.Add(d, BuiltInCategory.OST_Lines); d.GeometryCurve = c; d.OwnerViewId = view.Id;
            return d;
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Structure.StructuralType type)
            => Place(new FamilyInstance { StructuralType = type }, location, symbol, null, null);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, Structure.StructuralType type)
            => Place(new FamilyInstance { StructuralType = type }, location, symbol, null, level);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Structure.StructuralType type)
            => Place(new FamilyInstance { StructuralType = type }, location, symbol, host, null);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, Structure.StructuralType type)
            => Place(new FamilyInstance { StructuralType = type }, location, symbol, host, level);
        /// <summary>A face-based instance: placed at the point, facing along the reference direction.</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            var f = Place(new FamilyInstance(), location, symbol, null, null);
            // The facing comes from the face normal at the face's UV origin, not at the placement
            // point as in Revit.
            f.HostFace = face.Reference; f.HandOrientation = referenceDirection.Normalize(); f.FacingOrientation = face.ComputeNormal(UV.Zero);
            return f;
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View view)
        { var f = Place(symbol is AnnotationSymbolType ? new AnnotationSymbol() : new FamilyInstance(), location, symbol, null, null); f.OwnerViewId = view.Id; return f; }
        FamilyInstance Place(FamilyInstance f, XYZ location, FamilySymbol symbol, Element host, Level level)
        {
            mDoc.Add(f, symbol.Category?.BuiltInCategory ?? BuiltInCategory.OST_GenericModel);
            f.mTypeId = symbol.Id; f.mHost = host; f.Location = new LocationPoint(location);
            f.LevelId = level?.Id ?? host?.LevelId ?? ElementId.InvalidElementId;
            f.mName = symbol.Name;
            symbol.Family?.AddInstanceParameters(f);
            return f;
        }
        /// <summary>A new instance of a group type at a point: copies of the type's members moved there.</summary>
        public Group PlaceGroup(XYZ location, GroupType type)
        {
            // The group gets no member elements in this stub, unlike Revit, which places copies of
            // the group type's members.
            var g = mDoc.Add(new Group(), BuiltInCategory.OST_IOSDetailGroups);
            g.mTypeId = type.Id; g.mName = type.Name; g.Location = new LocationPoint(location);
            return g;
        }
        public Group NewGroup(ICollection<ElementId> ids)
        {
            // Groups of any elements get the detail-group category here, unlike Revit, which puts
            // model groups under the model-groups category.
            var gt = mDoc.Add(new GroupType(), BuiltInCategory.OST_IOSDetailGroups);
            gt.mName = "Group " + gt.Id.IntegerValue;
            var g = mDoc.Add(new Group(), BuiltInCategory.OST_IOSDetailGroups);
            g.mTypeId = gt.Id; g.mName = gt.mName; g.mMembers.AddRange(ids);
            foreach (var id in ids) { var e = mDoc.GetElement(id); if (e != null) e.GroupId = g.Id; }
            return g;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ModelCurveArray : ObjectArray<ModelCurve> { }
}
