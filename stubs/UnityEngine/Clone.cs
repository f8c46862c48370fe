// Stand-in for Unity's Instantiate: a deep copy of a hierarchy with its components' serialized
// fields (public and [SerializeField]); references inside the copied hierarchy point to the copies.
// Awake and OnEnable of the copy run inside the call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Clone
    {
        static readonly object Skip = new object();

        internal static Object Of(Object original, Vector3? position, Quaternion? rotation, Transform parent = null)
        {
            if (original is Component comp && !(original is Transform))
            {
                var go = (GameObject)Of(comp.gameObject, position, rotation, parent);
                int i = comp.gameObject.components.IndexOf(comp);
                return go.components[i];
            }
            var src = original as GameObject ?? ((Transform)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Host.BeginBuild();
            GameObject copy;
            try
            {
                copy = Make(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { Host.EndBuild(); }
            return original is Transform ? (Object)copy.transform : copy;
        }

        static GameObject Make(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfField = src.activeSelfField;
            map[src] = go;
            var t = go.transform;
            if (src.transform is RectTransform srt)
            {
                go.components.Remove(t);
                t = new RectTransform { rect = srt.rect };
                t.gameObject = go;
                go.components.Insert(0, t);
                go.transform = t;
            }
            t.localPosition = src.transform.localPosition;
            t.localScale = src.transform.localScale;
            t.localRotation = src.transform.localRotation;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                if (c is Behaviour b) ((Behaviour)n).enabledField = b.enabledField;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cc = Make(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        static bool Builtin(Type t) => t.Assembly == typeof(Clone).Assembly;

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            bool all = Builtin(type);
            for (var k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
            {
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    var v = Remap(f.GetValue(src), map, all);
                    if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map, bool all)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var t = v.GetType();
            // Structs are copied as they stand, so an object reference inside a [Serializable]
            // struct still points at the original hierarchy, whereas Unity remaps such references
            // to the copies.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array arr)
            {
                var et = t.GetElementType();
                var res = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) { var e = Remap(arr.GetValue(i), map, all); res.SetValue(ReferenceEquals(e, Skip) ? null : e, i); }
                return res;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var res = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var r = Remap(e, map, all); res.Add(ReferenceEquals(r, Skip) ? null : r); }
                return res;
            }
            // A [Serializable] class is copied here only if it has a public parameterless
            // constructor, and a null field stays null, whereas Unity copies such classes whatever
            // their constructors and puts a new instance in a null field.
            if (t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t))
            {
                var res = Activator.CreateInstance(t);
                CopyFields(v, res, t, map);
                return res;
            }
            return all ? v : Skip;
        }
    }
}
