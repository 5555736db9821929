/*
 * Reads and writes element parameters by display name or built-in id, converting numbers to the
 * parameter's storage type. It also stores string fields on elements through Revit extensible
 * storage. Schemas are keyed by a GUID hashed from their name, and fields by identifiers derived
 * the same way. A name written with AddElementEntity is therefore found again by GetElementEntity
 * in any session, without keeping schema objects around. Writes need an open transaction, as for
 * any Revit model change.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RevitTool
{
    // 参数读写与扩展存储标记
    public static class Hi_TPara
    {
        // 按显示名读参数的内部值（长度英尺、角度弧度）；T 为 ElementId、double 或 int
        // 参数不存在时返回 ElementId.InvalidElementId 或 0
        public static T GetParaValue<T>(this Element e, string paraName)
        {
            Parameter p = e == null ? null : e.LookupParameter(paraName);
            object value;
            // The result is boxed as object and cast to T at the end. That cast works because each
            // branch stores exactly the type T names.
            if (typeof(T) == typeof(ElementId))
            {
                value = p != null && p.StorageType == StorageType.ElementId ? p.AsElementId() : ElementId.InvalidElementId;
            }
            else if (typeof(T) == typeof(double))
            {
                double d = 0.0;
                if (p != null && p.StorageType == StorageType.Double)
                    d = p.AsDouble();
                else if (p != null && p.StorageType == StorageType.Integer)
                    d = p.AsInteger();
                value = d;
            }
            else if (typeof(T) == typeof(int))
            {
                int n = 0;
                // Double values round half away from zero (2.5 → 3, −2.5 → −3), and ElementIds
                // give their integer value.
                if (p != null && p.StorageType == StorageType.Integer)
                    n = p.AsInteger();
                else if (p != null && p.StorageType == StorageType.Double)
                    n = (int)Math.Round(p.AsDouble(), MidpointRounding.AwayFromZero);
                else if (p != null && p.StorageType == StorageType.ElementId)
                    n = p.AsElementId().IntegerValue;
                value = n;
            }
            else
            {
                throw new NotSupportedException("GetParaValue: 不支持的类型 " + typeof(T).Name);
            }
            return (T)value;
        }

        // 按内置参数写值；T 为 double、int、ElementId 或 string；参数不存在时不做任何事
        public static void SetParaValue<T>(this Element e, BuiltInParameter bip, T value)
        {
            SetValue(e == null ? null : e.get_Parameter(bip), value);
        }

        // 按显示名写值；T 为 double、int、ElementId 或 string；参数不存在时不做任何事
        public static void SetParaValue<T>(Element e, string paraName, T value)
        {
            SetValue(e == null ? null : e.LookupParameter(paraName), value);
        }

        // 写入扩展存储标记：字符串字段，架构 GUID 由架构名确定
        // 同名架构只建一次，字段以首次写入时的为准（调用者总是传同一组字段）
        public static void AddElementEntity(Element e, string schemaName, List<string> fieldNames, List<string> values)
        {
            Guid guid = NameGuid(schemaName);
            Schema schema = Schema.Lookup(guid);
            // The builder runs only when no schema with this GUID is known yet; later calls reuse
            // the registered field set.
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(guid);
                builder.SetSchemaName(Identifier(schemaName));
                foreach (string field in fieldNames)
                    builder.AddSimpleField(Identifier(field), typeof(string));
                schema = builder.Finish();
            }
            Entity entity = new Entity(schema);
            for (int i = 0; i < fieldNames.Count; i++)
            {
                // Missing or null values are written as empty strings; values beyond the field
                // count are ignored.
                string value = i < values.Count ? values[i] : null;
                entity.Set<string>(Identifier(fieldNames[i]), value ?? "");
            }
            // SetEntity replaces any entity of the same schema already on the element.
            e.SetEntity(entity);
        }

        // 读扩展存储标记；架构未注册或图元无此标记时返回 "NULL"；字段不存在时抛出异常
        public static string GetElementEntity(Element e, string schemaName, string fieldName)
        {
            Schema schema = Schema.Lookup(NameGuid(schemaName));
            if (schema == null)
                return "NULL";
            Entity entity = e.GetEntity(schema);
            if (entity == null || !entity.IsValid())
                return "NULL";
            // Writes turn null into an empty string, so a stored field never reads as null. A
            // stored text "NULL" looks the same as the no-mark result.
            return entity.Get<string>(Identifier(fieldName));
        }

        // 按运行时类型调用 Parameter.Set；数值按参数的存储类型换算
        static void SetValue<T>(Parameter p, T value)
        {
            // A missing parameter returns before the type check, so in that case even an
            // unsupported T does nothing.
            if (p == null)
                return;
            object v = value;
            if (v is ElementId)
            {
                p.Set((ElementId)v);
            }
            else if (v is int)
            {
                if (p.StorageType == StorageType.Double)
                    p.Set((double)(int)v);
                else
                    p.Set((int)v);
            }
            else if (v is double)
            {
                if (p.StorageType == StorageType.Integer)
                    p.Set((int)Math.Round((double)v, MidpointRounding.AwayFromZero));
                else
                    p.Set((double)v);
            }
            else if (v is string || (v == null && typeof(T) == typeof(string)))
            {
                // A null string has no runtime type, so the typeof(T) check is what routes it to
                // Set(string).
                p.Set((string)v);
            }
            else
            {
                throw new NotSupportedException("SetParaValue: 不支持的类型 " + typeof(T).Name);
            }
        }

        // 名称的 MD5 作为 GUID，各次运行一致
        static Guid NameGuid(string name)
        {
            using (MD5 md5 = MD5.Create())
            {
                // MD5 yields exactly the 16 bytes the Guid constructor needs, and a null name
                // hashes the same as an empty one.
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name ?? "")));
            }
        }

        // 任意名称（可含中文、空格）对应的合法标识符：NORRATRO_ + GUID 的十六进制
        static string Identifier(string name)
        {
            // The "N" format gives 32 hex digits without hyphens, and the fixed prefix puts a
            // letter first. Any name therefore maps to the same valid schema or field identifier
            // every time.
            return "NORRATRO_" + NameGuid(name).ToString("N");
        }
    }
}
