// Stand-in for the game engine: game objects and their components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        readonly RectTransform rectTransform;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where the engine gives a plain Transform to
            // objects outside the UI.
            rectTransform = new RectTransform { go = this };
            components.Add(rectTransform);
            EngineLoop.objects.Add(this);
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !destroyed && (rectTransform.parentT == null || rectTransform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Refresh();
        }

        // Brings the life cycle of this object and its children in line with activeInHierarchy.
        internal void Refresh()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour m) m.Refresh();
            foreach (Transform child in rectTransform.children.ToArray()) child.gameObject.Refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                EngineLoop.behaviours.Add(m);
                m.Refresh();
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // The object itself is always searched; children only when active, unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in rectTransform.children)
                if (includeInactive || child.gameObject.activeSelf) child.gameObject.Collect(list, includeInactive);
        }

        /// <summary>
        /// Compares the whole name only; the engine also reads a name containing slashes as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in EngineLoop.objects)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        // Removes the object and its children at once.
        internal void Kill(bool detach)
        {
            if (destroyed) return;
            if (detach) rectTransform.Detach();
            foreach (Transform child in rectTransform.children.ToArray()) child.gameObject.Kill(false);
            foreach (Component c in components.ToArray()) c.Kill();
            destroyed = true;
            EngineLoop.objects.Remove(this);
        }
    }
}
