// Stand-in for the Unity engine's serializer: field defaults at component creation and field copies on Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives new components empty values for null serialized fields and copies component fields for
    /// Instantiate. It keeps references shared within one copy, which Unity does not do for plain
    /// serializable classes.
    /// </summary>
    internal static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> AllFields(Type type, Type stopAt)
        {
            for (var t = type; t != null && t != stopAt; t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericType;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>
        /// As Unity's serializer does: null serialized fields (public or [SerializeField]) of a string, List, array or
        /// [Serializable] class start as empty instances.
        /// </summary>
        internal static void InitializeFields(object target, int depth)
        {
            if (depth > 7) return;
            foreach (var f in AllFields(target.GetType(), typeof(Object)))
            {
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (IsList(t)) value = Activator.CreateInstance(t);
                else if (IsSerializableClass(t))
                {
                    value = New(t);
                    InitializeFields(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        /// <summary>Copies a component's fields into its copy; references into the copied hierarchy point to the copy's own objects.</summary>
        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (IsEngineBase(t) && f.Name != nameof(Behaviour.enabledFlag)) continue;
                    // Private fields without [SerializeField] are copied too, whereas Unity's
                    // Instantiate copies only serialized fields.
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(target, Clone(f.GetValue(source), map));
                }
        }

        static object Clone(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value;
            var t = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Clone(array.GetValue(i), map), i);
                return copy;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (var item in (IList)value) copy.Add(Clone(item, map));
                return copy;
            }
            // Objects of any other class are shared with the copy, where Unity would not copy such
            // a field at all.
            if (!IsSerializableClass(t)) return value;
            var clone = New(t);
            map[value] = clone;
            foreach (var f in AllFields(t, null))
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(clone, f.IsNotSerialized ? f.GetValue(clone) : Clone(f.GetValue(value), map));
            return clone;
        }

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)New(original.GetType());
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
