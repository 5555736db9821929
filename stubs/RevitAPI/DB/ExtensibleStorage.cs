// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Extensible storage: schemas registered for the session, and entities holding field values by name.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        // 已注册的架构：如 Revit 一样，在整个会话(进程)内有效
        static readonly Dictionary<Guid, Schema> s_Registry = new Dictionary<Guid, Schema>();
        internal readonly Dictionary<string, Type> m_Fields;

        internal Schema(Guid guid, string name, Dictionary<string, Type> fields)
        {
            GUID = guid;
            SchemaName = name;
            m_Fields = fields;
        }

        internal Guid GUID { get; private set; }
        internal string SchemaName { get; private set; }

        public static Schema Lookup(Guid guid)
        {
            lock (s_Registry)
            {
                Schema schema;
                return s_Registry.TryGetValue(guid, out schema) ? schema : null;
            }
        }

        internal static void Register(Schema schema)
        {
            lock (s_Registry)
            {
                if (s_Registry.ContainsKey(schema.GUID))
                    throw new InvalidOperationException("A schema with the GUID " + schema.GUID + " already exists.");
                s_Registry[schema.GUID] = schema;
            }
        }
    }

    public class SchemaBuilder
    {
        // 简单字段允许的值类型
        static readonly Type[] s_SimpleTypes =
        {
            typeof(bool), typeof(short), typeof(int), typeof(float), typeof(double), typeof(string),
            typeof(Guid), typeof(ElementId), typeof(XYZ), typeof(UV), typeof(Entity)
        };

        readonly Guid m_Guid;
        readonly Dictionary<string, Type> m_Fields = new Dictionary<string, Type>();
        string m_Name;
        bool m_Finished;

        public SchemaBuilder(Guid guid)
        {
            if (guid == Guid.Empty)
                throw new ArgumentException("The GUID is not valid.", "guid");
            if (Schema.Lookup(guid) != null)
                throw new ArgumentException("A schema with the GUID " + guid + " already exists.", "guid");
            m_Guid = guid;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                throw new ArgumentException("The schema name is empty.", "schemaName");
            // Only a null or empty name is refused here; Revit also refuses schema names that are
            // not valid identifiers.
            m_Name = schemaName;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            CheckNotFinished();
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentException("The field name is empty.", "fieldName");
            if (Array.IndexOf(s_SimpleTypes, fieldType) < 0)
                throw new ArgumentException("The type " + fieldType + " cannot be stored in a simple field.", "fieldType");
            if (m_Fields.ContainsKey(fieldName))
                throw new ArgumentException("The field " + fieldName + " already exists in the schema.", "fieldName");
            m_Fields[fieldName] = fieldType;
            // The returned builder has nothing to set in this stub. In Revit, fields of
            // floating-point, XYZ or UV type must be given a unit spec through the FieldBuilder,
            // or Finish throws.
            return new FieldBuilder();
        }

        public Schema Finish()
        {
            CheckNotFinished();
            if (m_Name == null)
                throw new InvalidOperationException("The schema has no name.");
            Schema schema = new Schema(m_Guid, m_Name, new Dictionary<string, Type>(m_Fields));
            Schema.Register(schema);
            m_Finished = true;
            return schema;
        }

        void CheckNotFinished()
        {
            if (m_Finished)
                throw new InvalidOperationException("The schema has already been finished.");
        }
    }

    // 字段的构建器(替身中无可设置的内容)
    public class FieldBuilder
    {
        internal FieldBuilder()
        {
        }
    }

    public class Entity
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        // 无效的实体(元素上没有该架构的数据时得到)
        internal Entity()
        {
        }

        public Entity(Schema schema)
        {
            if (schema == null)
                throw new ArgumentNullException("schema");
            Schema = schema;
        }

        internal Schema Schema { get; private set; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            CheckField(fieldName, typeof(FieldType));
            m_Values[fieldName] = value;
        }

        /// <summary>
        /// Any field is read without units here. In Revit, reading a floating-point or XYZ field
        /// that has a unit spec needs the overload that names the unit.
        /// </summary>
        public FieldType Get<FieldType>(string fieldName)
        {
            CheckField(fieldName, typeof(FieldType));
            object value;
            if (m_Values.TryGetValue(fieldName, out value))
                return (FieldType)value;
            // 未赋值的字段：字符串为空串，其余为默认值
            return typeof(FieldType) == typeof(string) ? (FieldType)(object)"" : default(FieldType);
        }

        void CheckField(string fieldName, Type type)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            Type fieldType;
            if (fieldName == null || !Schema.m_Fields.TryGetValue(fieldName, out fieldType))
                throw new ArgumentException("The schema " + Schema.SchemaName + " has no field named " + fieldName + ".", "fieldName");
            if (fieldType != type)
                throw new ArgumentException("The field " + fieldName + " holds " + fieldType.Name + ", not " + type.Name + ".");
        }
    }
}
