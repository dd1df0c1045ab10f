// Revit API stand-in: shared-parameter files (DefinitionFile, groups, external definitions),
// read from and written to Revit's tab-separated text format (*META, *GROUP, *PARAM lines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class DefinitionFile
    {
        internal DefinitionFile(string path) { Filename = path; Groups = new DefinitionGroups(this); }
        public string Filename { get; }
        public DefinitionGroups Groups { get; }
        internal static DefinitionFile Open(string path)
        {
            var f = new DefinitionFile(path);
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(path))
            {
                var c = line.Split('\t');
                if (c[0] == "GROUP" && c.Length > 2) groups[c[1]] = f.Groups.Add(c[2]);
                else if (c[0] == "PARAM" && c.Length > 5 && groups.TryGetValue(c[5], out var g))
                    g.Definitions.Add(new ExternalDefinition
                    {
                        GUID = new Guid(c[1]), Name = c[2], ParameterType = ParseType(c[3]), OwnerGroup = g,
                        Visible = c.Length <= 6 || c[6] != "0", Description = c.Length > 7 ? c[7] : "", UserModifiable = c.Length <= 8 || c[8] != "0"
                    });
            }
            return f;
        }
        static ParameterType ParseType(string s)
        {
            switch (s) { case "TEXT": return ParameterType.Text; case "INTEGER": return ParameterType.Integer; case "NUMBER": return ParameterType.Number;
                case "LENGTH": return ParameterType.Length; case "AREA": return ParameterType.Area; case "VOLUME": return ParameterType.Volume;
                case "ANGLE": return ParameterType.Angle; case "YESNO": return ParameterType.YesNo; case "MATERIAL": return ParameterType.Material; case "URL": return ParameterType.URL; }
            return ParameterType.Text;
        }
        internal void Write()
        {
            var lines = new List<string>
            {
                "# This is a Revit shared parameter file.", "# Do not edit manually.",
                "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME"
            };
            var groups = Groups.ToList();
            for (int i = 0; i < groups.Count; i++) lines.Add("GROUP\t" + (i + 1) + "\t" + groups[i].Name);
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            for (int i = 0; i < groups.Count; i++)
                foreach (ExternalDefinition d in groups[i].Definitions)
                    lines.Add(string.Join("\t", "PARAM", d.GUID.ToString(), d.Name, d.ParameterType.ToString().ToUpperInvariant(), "", (i + 1).ToString(), d.Visible ? "1" : "0", d.Description, d.UserModifiable ? "1" : "0"));
            File.WriteAllLines(Filename, lines);
        }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly DefinitionFile mFile;
        readonly List<DefinitionGroup> mGroups = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile f) { mFile = f; }
        internal DefinitionGroup Add(string name) { var g = new DefinitionGroup(mFile, name); mGroups.Add(g); return g; }
        public int Size => mGroups.Count;
        public bool IsEmpty => mGroups.Count == 0;
        public DefinitionGroup get_Item(string name) => mGroups.FirstOrDefault(g => g.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Items")] public DefinitionGroup this[string name] => get_Item(name);
        public bool Contains(DefinitionGroup g) => mGroups.Contains(g);
        public DefinitionGroup Create(string name) { var g = get_Item(name) ?? Add(name); mFile.Write(); return g; }
        public IEnumerator<DefinitionGroup> GetEnumerator() => mGroups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile f, string name) { Name = name; Definitions = new Definitions(f, this); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        readonly DefinitionFile mFile; readonly DefinitionGroup mGroup;
        readonly List<Definition> mDefs = new List<Definition>();
        internal Definitions(DefinitionFile f, DefinitionGroup g) { mFile = f; mGroup = g; }
        internal void Add(Definition d) => mDefs.Add(d);
        public int Size => mDefs.Count;
        public bool IsEmpty => mDefs.Count == 0;
        public Definition get_Item(string name) => mDefs.FirstOrDefault(d => d.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Items")] public Definition this[string name] => get_Item(name);
        public bool Contains(Definition d) => mDefs.Contains(d);
        public Definition Create(ExternalDefinitionCreationOptions o)
        {
            var d = new ExternalDefinition { Name = o.Name, ParameterType = o.Type, GUID = o.GUID == Guid.Empty ? Guid.NewGuid() : o.GUID, OwnerGroup = mGroup, Visible = o.Visible, Description = o.Description ?? "", UserModifiable = o.UserModifiable };
            mDefs.Add(d); mFile?.Write();
            return d;
        }
        public Definition Create(string name, ParameterType type) => Create(new ExternalDefinitionCreationOptions(name, type));
        public Definition Create(string name, ParameterType type, bool visible) => Create(new ExternalDefinitionCreationOptions(name, type) { Visible = visible });
        public IEnumerator<Definition> GetEnumerator() => mDefs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ExternalDefinitionCreationOptions : IDisposable
    {
        public void Dispose() { }
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId type) { Name = name; Type = ParameterTypeOf(type); }
        internal static ParameterType ParameterTypeOf(ForgeTypeId t)
        {
            string s = t?.TypeId ?? "";
            return s.Contains("area") ? ParameterType.Area : s.Contains("length") ? ParameterType.Length : s.Contains("volume") ? ParameterType.Volume
                 : s.Contains("int") ? ParameterType.Integer : s.Contains("material") ? ParameterType.Material : ParameterType.Text;
        }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
        public Guid GUID { get; set; }
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public string Description { get; set; } = "";
    }
}
