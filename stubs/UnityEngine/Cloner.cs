// Stand-in for the engine's Instantiate: copies a hierarchy and the fields the engine serializes,
// pointing references inside the copied hierarchy at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace StandIn
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Cloner).Assembly;

        internal static UnityEngine.Object Clone(UnityEngine.Object original, Vector3 position, Quaternion rotation)
        {
            if (!(original is GameObject) && !(original is Component))
                return CloneAsset(original);
            var rootGo = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            bool wasLoading = Engine.loading;
            Engine.loading = true;
            var copy = CopyTree(rootGo, map);
            copy.name = rootGo.name + "(Clone)";
            copy.isAsset = false;
            var old = copy.activeFlag;
            copy.activeFlag = false;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, (Component)pair.Value, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Transform t)
                {
                    var ct = (Transform)pair.Value;
                    ct.localPosition = t.localPosition;
                    ct.localRotation = t.localRotation;
                    ct.localScale = t.localScale;
                    if (t is RectTransform rt) ((RectTransform)ct).sizeDelta = rt.sizeDelta;
                }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.loading = wasLoading;
            copy.activeFlag = false;
            if (old) copy.SetActive(true);
            return (UnityEngine.Object)map[original];
        }

        static UnityEngine.Object CloneAsset(UnityEngine.Object original)
        {
            // Every field at every level is copied here, not only the serialized fields Unity
            // would carry over.
            var copy = (UnityEngine.Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            for (var t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Copy(f.GetValue(original), map, true));
            return copy;
        }

        // A script's serialized fields start as the engine would load them: strings empty, lists and
        // arrays empty, serializable classes made.
        internal static void Defaults(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType || (ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null))
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var types = src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var go = new GameObject(src.name, types) { tag = src.tag };
            go.activeFlag = src.activeFlag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in src.transform.children.ToList())
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(UnityEngine.Object); t = t.BaseType)
            {
                bool all = t.Assembly == engine || t.Namespace?.StartsWith("UnityEngine") == true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!all && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) ) continue;
                    if (!all && !Serializable(f.FieldType)) continue;
                    if (all && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, all));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == engine && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        // Engine objects are referenced (remapped inside the copy); plain data is copied by value.
        static object Copy(object value, Dictionary<object, object> map, bool all)
        {
            switch (value)
            {
                // A null string, array, list or serializable-class field of a script stays null in
                // the copy here, while Unity's serializer gives an empty string, an empty array or
                // list, or a new instance.
                case null: return null;
                case string _: return value;
                case UnityEngine.Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Delegate _: return null;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            // A plain object met twice, or in a cycle, maps to one copy here, so shared references
            // stay shared. Unity serializes such objects inline per field, so each field would get
            // its own copy.
            if (map.TryGetValue(value, out var seen)) return seen;
            if (value is Array arr)
            {
                var a = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[value] = a;
                for (int i = 0; i < arr.Length; i++) a.SetValue(Copy(arr.GetValue(i), map, all), i);
                return a;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                map[value] = l;
                foreach (var item in list) l.Add(Copy(item, map, all));
                return l;
            }
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType) map[value] = copy;
            // Every field of a nested plain object is copied here, including private fields
            // without SerializeField, while Unity carries over only its public or SerializeField
            // fields.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Copy(f.GetValue(value), map, all));
            return copy;
        }
    }
}
