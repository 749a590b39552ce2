// Stand-in for the Unity engine (UnityEngine): Instantiate's copy of objects, components and their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies an Object for Instantiate. For a GameObject, Build recreates the hierarchy with one
    /// new instance per component and maps each source object to its copy. Clone then places the
    /// root, applies any given position and rotation, copies each component's fields through Fields
    /// and Copy, which re-point references to mapped objects, and carries over each behaviour's
    /// enabled state.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();
        internal static readonly HashSet<Type> bases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject)
        };

        internal static Object Clone(Object o, Transform parent, bool world, Vector3? pos, Quaternion? rot)
        {
            if (o == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = o is Component c ? c.go : o as GameObject;
            if (src == null)
            {
                Object copy = (Object)New(o.GetType());
                Fields(o, copy, map, 0);
                copy.name = o.name + "(Clone)";
                return copy;
            }
            GameObject g = Build(src, map);
            g.name = src.name + "(Clone)";
            g.inert = true;
            Transform t = g.transform, st = src.transform;
            if (parent == null || world)
            {
                t.lp = st.position;
                t.lr = st.rotation;
            }
            t.SetParent(parent, world);
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            foreach (KeyValuePair<object, object> p in map)
            {
                if (p.Key is Component k)
                {
                    Fields(k, p.Value, map, 0);
                    if (k is Behaviour b) ((Behaviour)p.Value).on = b.on;
                }
            }
            g.inert = false;
            Engine.Switch(g, false);
            return (Object)map[o];
        }

        private static GameObject Build(GameObject src, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, true) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = g;
            Transform st = src.transform;
            Transform t = st.GetType() == typeof(Transform) ? g.transform : (Transform)g.Attach((Component)New(st.GetType()));
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            map[st] = t;
            for (int i = 1; i < src.comps.Count; i++)
            {
                map[src.comps[i]] = g.Attach((Component)New(src.comps[i].GetType()));
            }
            foreach (Transform k in st.kids)
            {
                Transform kt = Build(k.go, map).transform;
                kt.par = t;
                t.kids.Add(kt);
            }
            g.inert = false;
            return g;
        }

        private static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        private static void Fields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !bases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Copies every instance field, private ones included, unless it is
                    // NonSerialized, readonly or a delegate. Unity copies only serialized fields
                    // (public or [SerializeField]), so other fields here take the source's values
                    // instead of their initial ones.
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(dst, Copy(f.GetValue(src), map, depth));
                    }
                }
            }
        }

        /// Unity objects re-pointed into the clone; arrays, lists and [Serializable] data deep-copied; other generic collections copied shallowly; the rest shared.
        private static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
            Type t = v.GetType();
            if (Plain(t)) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                if (Plain(t.GetElementType())) return a.Clone();
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(Copy(e, map, depth + 1));
                return l;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object r = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
                Fields(v, r, map, depth + 1);
                return r;
            }
            // A non-Serializable class is shared with the source here, while Unity does not copy
            // such a field and leaves the clone's own value.
            return t.IsGenericType && t.Namespace == "System.Collections.Generic" ? Activator.CreateInstance(t, v) : v;
        }

        private static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            if (!plain.TryGetValue(t, out bool p))
            {
                plain[t] = true;
                p = true;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    p &= Plain(f.FieldType);
                }
                plain[t] = p;
            }
            return p;
        }
    }
}
