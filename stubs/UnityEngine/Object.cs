// Stand-in for the game engine: base object, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate copies a GameObject tree in two passes: CopyTree builds inactive copies and maps
    /// each original object and component to its copy, then CopyFields copies fields through Remap,
    /// which swaps references into the tree for their copies.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !EngineLoop.toDestroy.Contains(obj)) EngineLoop.toDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject g) g.Kill(true);
            else if (obj is Component c) c.Kill();
            else if (obj != null) obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject g in EngineLoop.objects.ToArray())
                if (g.activeInHierarchy)
                {
                    if (g is T tg) list.Add(tg);
                    foreach (Component c in g.components) if (c is T t) list.Add(t);
                }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent, false);
            copy.activeSelfValue = src.activeSelf;
            copy.Refresh();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name);
            g.activeSelfValue = false;
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            var rs = (RectTransform)st; var rt = (RectTransform)t;
            rt.anchorMin = rs.anchorMin; rt.anchorMax = rs.anchorMax; rt.pivot = rs.pivot; rt.sizeDelta = rs.sizeDelta;
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = g.AddComponent(c.GetType());
            foreach (Transform child in st.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.SetParent(t, false);
                cg.activeSelfValue = child.gameObject.activeSelf;
            }
            return g;
        }

        /// <summary>
        /// Unlike Unity, which copies only serialized fields and keeps the persistent listeners of
        /// UnityEvents, this stub copies private fields too and gives each UnityEvent field a new,
        /// empty instance.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object && map.TryGetValue(v, out object m)) return m;
            if (v is UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) nl.Add(e is Object && map.TryGetValue(e, out object me) ? me : e);
                return nl;
            }
            return v;
        }
    }
}
