// Revit API stand-in: Autodesk.Revit.DB.ExtensibleStorage. Schemas are kept by GUID for the
// session; an Entity holds field values and is stored on (copied onto) an element by SetEntity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }

    public partial class SchemaBuilder
    {
        readonly Schema mSchema;
        public SchemaBuilder(Guid guid) { mSchema = new Schema(guid); }
        public SchemaBuilder SetSchemaName(string name) { mSchema.SchemaName = name; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel l) { mSchema.ReadAccessLevel = l; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel l) { mSchema.WriteAccessLevel = l; return this; }
        public SchemaBuilder SetVendorId(string id) { mSchema.VendorId = id; return this; }
        public SchemaBuilder SetApplicationGUID(Guid g) { mSchema.ApplicationGUID = g; return this; }
        public SchemaBuilder SetDocumentation(string d) { mSchema.Documentation = d; return this; }
        FieldBuilder Add(string name, Type t, Type key, ContainerType c) { var f = new Field(mSchema, name, t, key, c); mSchema.mFields.Add(f); return new FieldBuilder(f); }
        public FieldBuilder AddSimpleField(string name, Type t) => Add(name, t, null, ContainerType.Simple);
        public FieldBuilder AddArrayField(string name, Type t) => Add(name, t, null, ContainerType.Array);
        public Schema Finish() { Schema.sSchemas[mSchema.GUID] = mSchema; return mSchema; }
    }

    public partial class FieldBuilder
    {
        readonly Field mField;
        internal FieldBuilder(Field f) { mField = f; }
        public FieldBuilder SetDocumentation(string d) { mField.Documentation = d; return this; }
        /// <summary>
        /// The given spec is ignored and the unit type is always set to length; in Revit the field
        /// records the spec that was passed.
        /// </summary>
        public FieldBuilder SetSpec(ForgeTypeId spec) { mField.UnitType = UnitType.UT_Length; return this; }
        public FieldBuilder SetSubSchemaGUID(Guid g) { mField.SubSchemaGUID = g; return this; }
    }

    public enum ContainerType { Simple, Array, Map }

    public partial class Schema
    {
        internal static readonly Dictionary<Guid, Schema> sSchemas = new Dictionary<Guid, Schema>();
        internal readonly List<Field> mFields = new List<Field>();
        internal Schema(Guid g) { GUID = g; }
        public Guid GUID { get; }
        public string SchemaName { get; internal set; }
        public string VendorId { get; internal set; } = "";
        public Guid ApplicationGUID { get; internal set; }
        public string Documentation { get; internal set; } = "";
        public AccessLevel ReadAccessLevel { get; internal set; } = AccessLevel.Public;
        public AccessLevel WriteAccessLevel { get; internal set; } = AccessLevel.Public;
        public bool IsValidObject => true;
        public static Schema Lookup(Guid g) => sSchemas.TryGetValue(g, out var s) ? s : null;
        public Field GetField(string name) => mFields.FirstOrDefault(f => f.FieldName == name);
        /// <summary>
        /// Always true in this stub, whereas Revit checks the schema's write access level against
        /// the calling vendor and application.
        /// </summary>
        public bool WriteAccessGranted() => true;
    }

    public partial class Field
    {
        internal Field(Schema s, string name, Type t, Type key, ContainerType c) { Schema = s; FieldName = name; ValueType = t; KeyType = key; ContainerType = c; }
        public Schema Schema { get; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public Type KeyType { get; }
        public ContainerType ContainerType { get; }
        public string Documentation { get; internal set; } = "";
        public UnitType UnitType { get; internal set; } = UnitType.UT_Custom;
        public Guid SubSchemaGUID { get; internal set; }
        public bool IsValidObject => true;
    }

    public partial class Entity
    {
        internal readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema s) { Schema = s; }
        public Entity(Guid g) { Schema = Schema.Lookup(g); }
        public Entity(Entity other) { Schema = other.Schema; foreach (var kv in other.mValues) mValues[kv.Key] = kv.Value; }
        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;
        public bool IsValidObject => true;
        /// <summary>
        /// No check is made that the field belongs to the schema or that the value's type matches;
        /// Revit throws for an unknown field or a wrong type. Unit arguments are dropped.
        /// </summary>
        public void Set<T>(string field, T value) => mValues[field] = value;
        public void Set<T>(string field, T value, DisplayUnitType unit) => mValues[field] = value;
        public void Set<T>(string field, T value, ForgeTypeId unit) => mValues[field] = value;
        public void Set<T>(Field field, T value) => mValues[field.FieldName] = value;
        public void Set<T>(Field field, T value, DisplayUnitType unit) => mValues[field.FieldName] = value;
        public void Set<T>(Field field, T value, ForgeTypeId unit) => mValues[field.FieldName] = value;
        public T Get<T>(string field) => mValues.TryGetValue(field, out var v) && v is T t ? t : Default<T>();
        /// <summary>
        /// The unit is ignored, so the stored value comes back unconverted, unlike Revit, which
        /// converts from internal units into the given unit.
        /// </summary>
        public T Get<T>(string field, DisplayUnitType unit) => Get<T>(field);
        public T Get<T>(string field, ForgeTypeId unit) => Get<T>(field);
        public T Get<T>(Field field) => Get<T>(field.FieldName);
        public T Get<T>(Field field, DisplayUnitType unit) => Get<T>(field.FieldName);
        public T Get<T>(Field field, ForgeTypeId unit) => Get<T>(field.FieldName);
        public void Clear(string field) => mValues.Remove(field);
        public void Clear(Field field) => mValues.Remove(field.FieldName);
        /// <summary>Empty value of a field's type: empty lists and maps, "" for strings, invalid ids.</summary>
        static T Default<T>()
        {
            var t = typeof(T);
            if (t == typeof(string)) return (T)(object)"";
            if (t == typeof(ElementId)) return (T)(object)ElementId.InvalidElementId;
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(IList<>) || t.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
            {
                var args = t.GetGenericArguments();
                var impl = args.Length == 1 ? typeof(List<>).MakeGenericType(args) : typeof(Dictionary<,>).MakeGenericType(args);
                return (T)Activator.CreateInstance(impl);
            }
            if (t == typeof(Entity)) return (T)(object)new Entity();
            return default(T);
        }
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.DB.ExtensibleStorage;
    public partial class Element
    {
        internal readonly Dictionary<Guid, Entity> mEntities = new Dictionary<Guid, Entity>();
        public Entity GetEntity(Schema s) => s != null && mEntities.TryGetValue(s.GUID, out var e) ? new Entity(e) : new Entity();
        /// <summary>
        /// An entity with no schema is stored under Guid.Empty instead of being rejected, whereas
        /// Revit throws for an invalid entity.
        /// </summary>
        public void SetEntity(Entity entity)
        {
            var g = entity.SchemaGUID;
            mEntities.TryGetValue(g, out var old);
            mDoc?.Changed(this, () => { if (old == null) mEntities.Remove(g); else mEntities[g] = old; });
            mEntities[g] = new Entity(entity);
        }
    }

    public partial class ForgeTypeId
    {
        public ForgeTypeId() { TypeId = ""; }
        public ForgeTypeId(string id) { TypeId = id; }
        public string TypeId { get; }
        public bool Empty() => string.IsNullOrEmpty(TypeId);
        public override bool Equals(object o) => o is ForgeTypeId f && f.TypeId == TypeId;
        public override int GetHashCode() => TypeId.GetHashCode();
    }
    public static partial class SpecTypeId
    {
        public static ForgeTypeId Area => new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Volume => new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static partial class Int { public static ForgeTypeId Integer => new ForgeTypeId("autodesk.spec:int.integer-2.0.0"); }
        public static partial class String { public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:string.text-2.0.0"); }
        public static partial class Reference { public static ForgeTypeId Material => new ForgeTypeId("autodesk.spec:reference.material-2.0.0"); }
    }
    public static partial class UnitTypeId
    {
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
    }
}
