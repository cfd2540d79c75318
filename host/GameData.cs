// The host's loader of the game data file (src/Data/gamedata.json): what Unity would deserialize into the inspector fields.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Host
{
    public static class GameData
    {
        /// <summary>
        /// Cache of the parsed data file, filled by the first Section call and reused by every
        /// later one for the rest of the process.
        /// </summary>
        static JsonDocument doc;

        // src/Game.csproj copies src/Data beside the assemblies
        public static JsonElement Section(string name)
        {
            // The file is read from Data/gamedata.json under the application's base directory; a
            // missing file or bad JSON throws here and leaves doc null, so the next call tries
            // again.
            if (doc == null) doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "gamedata.json")));
            // GetProperty throws when the root object has no property with this exact name.
            return doc.RootElement.GetProperty(name);
        }

        // Fills the fields of `target` named like the properties of the JSON object (case-insensitive).
        public static void Fill(object target, JsonElement obj)
        {
            foreach (var p in obj.EnumerateObject())
            {
                // Properties with no matching field are skipped, and fields the JSON does not
                // mention keep the values they had.
                var f = FindField(target.GetType(), p.Name);
                if (f != null) f.SetValue(target, To(p.Value, f.FieldType));
            }
        }

        static FieldInfo FindField(Type t, string name)
        {
            // Each level is searched with DeclaredOnly, from the runtime type up through its
            // bases, so a field declared on the derived type wins over a base field with the same
            // name.
            for (; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        public static object To(JsonElement v, Type t)
        {
            // JSON null gives the type's default, for example 0 for an int field and null for a
            // string or class field.
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray)
            {
                var et = t.GetElementType();
                // The array gets the JSON array's length, and each element is converted with the
                // element type, so nested arrays and objects recurse.
                var arr = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (var e in v.EnumerateArray()) arr.SetValue(To(e, et), i++);
                return arr;
            }
            if (t == typeof(AudioClip)) return new AudioClip(v.GetString());
            if (t == typeof(Sprite)) return new Sprite(v.GetString());
            // The string names a resource; if what loads is not a GameObject, the `as` cast yields
            // null.
            if (t == typeof(GameObject)) return Resources.Load(v.GetString()) as GameObject;
            // A string field accepts any JSON value: a number 5 becomes the text "5", and an
            // object becomes its raw JSON text.
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (v.ValueKind == JsonValueKind.Object)
            {
                // Any other target given a JSON object needs a parameterless constructor, and its
                // fields are then filled recursively through Fill.
                var o = Activator.CreateInstance(t);
                Fill(o, v);
                return o;
            }
            // A number that fits in a long becomes a long, and anything else becomes a double, so
            // 3 gives 3L and 2.5 gives 2.5.
            object raw = v.ValueKind switch
            {
                JsonValueKind.String => v.GetString(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => v.TryGetInt64(out var l) ? (object)l : v.GetDouble(),
            };
            // A double is narrowed to float for float fields and for non-primitive targets such as
            // enums; a double field keeps the double.
            if (raw is double d && (t == typeof(float) || !t.IsPrimitive)) raw = (float)d;
            // A long is narrowed to int only for non-primitive, non-enum targets; integer and enum
            // fields receive the long and Ui.Convert turns it into the field type.
            if (raw is long n && !t.IsPrimitive && !t.IsEnum) raw = (int)n;
            return Ui.Convert(raw, t);
        }
    }
}
