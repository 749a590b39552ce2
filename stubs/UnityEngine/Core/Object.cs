// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        private static int lastId;
        private readonly int id = ++lastId;
        private string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }
        public override int GetHashCode() => id;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        private static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static void Destroy(Object o) { Destroy(o, 0); }
        public static void Destroy(Object o, float t) { if (o) Engine.QueueDestroy(o, t); }
        public static Object Instantiate(Object o, Vector3 p, Quaternion r, Transform parent) => Cloner.Clone(o, parent, true, p, r);
        public static T Instantiate<T>(T o, Vector3 p, Quaternion r, Transform parent) where T : Object => (T)Instantiate((Object)o, p, r, parent);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.All<T>(true).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, inert;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types) : this(name, false)
        {
            foreach (Type t in types)
            {
                AddComponent(t);
            }
        }
        internal GameObject(string name, bool inert)
        {
            this.name = name;
            this.inert = inert;
            Engine.objects.Add(this);
            Attach(new Transform());
        }
        public Transform transform => (Transform)comps[0];
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.par;
                return active && !inert && !destroyed && (p == null || p.go.activeInHierarchy);
            }
        }
        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Engine.Switch(this, was);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            c.msgs = Msgs.Of(c.GetType());
            if (c is Transform t && comps.Count > 0)
            {
                Transform old = transform;
                t.lp = old.lp; t.lr = old.lr; t.ls = old.ls; t.par = old.par; t.kids = old.kids;
                if (t.par != null) t.par.kids[t.par.kids.IndexOf(old)] = t;
                foreach (Transform k in t.kids) k.par = t;
                comps[0] = t;
                old.destroyed = true;
                Engine.comps[Engine.comps.IndexOf(old)] = t;
                return t;
            }
            comps.Add(c);
            Engine.comps.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t.IsInstanceOfType(transform))
            {
                return transform;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type rt in new[] { r.m_Type0, r.m_Type1 })
                {
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
                }
            }
            Component c = Attach((Component)Activator.CreateInstance(t, true));
            if (activeInHierarchy)
            {
                Engine.Wake(c);
            }
            return c;
        }
        public T GetComponent<T>() { foreach (Component c in comps) if (c is T r) return r; return default(T); }
        public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().ToArray();
        /// <summary>
        /// Walks up through inactive objects as well, whereas Unity's GetComponentInParent without
        /// includeInactive returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.par) { T r = t.go.GetComponent<T>(); if (r != null) return r; }
            return default(T);
        }
        internal IEnumerable<GameObject> Tree(bool all)
        {
            if (all || active)
            {
                yield return this;
                foreach (Transform k in transform.kids.ToArray())
                {
                    foreach (GameObject g in k.go.Tree(all)) yield return g;
                }
            }
        }
        public void SendMessage(string name, object value, SendMessageOptions o)
        {
            bool found = false;
            if (activeInHierarchy)
            {
                foreach (Component c in comps.ToArray())
                {
                    found |= Engine.Send(c, name, value);
                }
            }
            if (!found && o == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal Msgs msgs;
        internal bool awoken, started, live;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        internal virtual bool On => true;
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        internal override bool On => on;
        public bool isActiveAndEnabled => live;
        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (awoken && !destroyed && go.activeInHierarchy) Engine.Enable(this, value);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, it = routine };
            Engine.routines.Add(c);
            Engine.Resume(c);
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in Engine.routines) if (c.owner == this) c.done = true; }
    }
}
